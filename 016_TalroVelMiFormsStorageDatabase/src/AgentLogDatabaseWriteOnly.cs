namespace TalroVel.MiForms.Storage.Database
{
	/// <summary>
	/// The agent's log as its worker writes it: opened without failing on a damaged file (Error and
	/// ErrorMessage tell), records added and saved at the agent log's commit interval.
	/// </summary>
	public class AgentLogDatabaseWriteOnly : AgentLogDatabase
	{
		public AgentLogDatabaseWriteOnly(string strFile) : base("AgentLog", strFile, true)
		{
		}

		public string FileName	{	get	{	return File;	}	}
	}
}
