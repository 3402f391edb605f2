namespace TalroVel.MiForms.Storage.Database
{
	/// <summary>
	/// The agent's log as its worker writes it: opened without failing on a damaged file (Error and
	/// ErrorMessage tell), records added and saved at the agent log's commit interval. A save writes
	/// the file as it is on disk followed by the records added since the last save, so records others
	/// removed from it (the Logs page's trim) are not written back.
	/// </summary>
	public class AgentLogDatabaseWriteOnly : AgentLogDatabase
	{
		private int _Saved;

		public AgentLogDatabaseWriteOnly(string strFile) : base("AgentLog", strFile, true)
		{
			_Saved = _Records.Count;
		}

		public string FileName	{	get	{	return File;	}	}

		public override bool Commit(bool bAutoCommit)
		{
			lock(this)
			{
				if(bAutoCommit && _AutoCommitInterval > 0 && System.DateTime.Now < _LastCommit.AddSeconds(_AutoCommitInterval))
					return true;

				AgentLogDatabase onDisk = new AgentLogDatabase("AgentLog", File, true);
				onDisk.AutoCommit = false;
				for(; _Saved < _Records.Count; _Saved++)
					onDisk.AddRecord((MiFormsDatabaseRecord)_Records[_Saved]);

				_LastCommit = System.DateTime.Now;
				return onDisk.Close();
			}
		}
	}
}
