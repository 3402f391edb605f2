using System;
using System.Collections.Generic;

using TalroVel.MiForms.Server;

namespace TalroVel.MiForms.POD
{
    /// <summary>
    /// Reply of every PODInterfaceEx call: the forms-server reply plus the POD data.
    /// </summary>
    [Serializable]
    public class PODServerResponse : ServerResponse
    {
        private PrefillData _PrefillData;
        public PrefillData PrefillData
        {
            get { return _PrefillData; }
            set { _PrefillData = value; }
        }

        private List<PatternDocks> _PatternDocksList = new List<PatternDocks>();
        public List<PatternDocks> PatternDocksList
        {
            get { return _PatternDocksList; }
            set { _PatternDocksList = value; }
        }
    }
}
