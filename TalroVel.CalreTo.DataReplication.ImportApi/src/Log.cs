/*
 * Exposes one shared NLog logger, created once by the static constructor.
 */
using NLog;

namespace TalroVel.CalreTo.DataReplication.ImportApi
{
	public static class Log
	{
		public static Logger Instance { get; private set;}

		static Log()
		{
			Instance = LogManager.GetCurrentClassLogger();
		}
	}
}
