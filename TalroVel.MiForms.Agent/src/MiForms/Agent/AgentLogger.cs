/*
 * Exposes one static log4net logger shared across the agent; the private constructor prevents
 * instances.
 */
using System.Windows.Forms;

using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Config;
using log4net.Filter;

namespace TalroVel.MiForms.Agent
{
    /// <summary>
    /// Summary description for AgentLogger.
    /// </summary>
    sealed class AgentLogger
    {
        /// <summary>
        /// Not assigned in this class; set it before logging.
        /// </summary>
        public static ILog Log;

        private AgentLogger()
        {
        }
    }
}
