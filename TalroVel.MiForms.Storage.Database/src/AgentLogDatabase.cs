/*
 * Database whose automatic commits are throttled: adding, removing or changing a record within 300
 * seconds of the last write skips the file write, while an explicit Commit still writes.
 */
namespace TalroVel.MiForms.Storage.Database
{
	public class AgentLogDatabase : MiFormsDatabase
	{
		private AgentLogDatabase()
		{
			_AutoCommitInterval = 300;
		}

		public AgentLogDatabase(string strName) : base(strName)
		{
			_AutoCommitInterval = 300;
		}

		public AgentLogDatabase(string strName, string strFile) : base(strName, strFile)
		{
			_AutoCommitInterval = 300;
		}

		public AgentLogDatabase(string strName, string strFile, bool ignoreErrors) : base(strName, strFile, ignoreErrors)
		{
			_AutoCommitInterval = 300;
		}
	}
}
