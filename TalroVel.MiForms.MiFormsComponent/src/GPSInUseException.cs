/*
 * Plain exception type that carries only a message supplied by the caller.
 */
using System;
using System.IO.Ports;
using System.Windows.Threading;


namespace TalroVel.MiForms
{
    [Serializable()]
    internal class GPSInUseException:Exception
    {
        public GPSInUseException(string strMessage):base(strMessage)
        {

        }
    }
}
