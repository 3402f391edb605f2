using System;
using System.Collections.Generic;

using TalroVel.CalreTo.Server;

namespace TalroVel.MiForms.Client
{
	/// <summary>
	/// Collects the data-path results of one finish and logs them as data exchanges (the forms
	/// server's web service has no call that takes them, so they go to the client log).
	/// </summary>
	internal class DataExchangeClient
	{
		private List<Tuple<ExportResult, DataPath>> _Results = new List<Tuple<ExportResult, DataPath>>();

		internal void Add(Tuple<ExportResult, DataPath> result)
		{
			_Results.Add(result);
		}

		/// <summary>
		/// Logs each collected result as a data exchange of the session, at most until the timeout.
		/// </summary>
		internal void LogDataExchanges(TimeSpan timeout, string strSessionID)
		{
			DateTime end = DateTime.Now + timeout;
			foreach (Tuple<ExportResult, DataPath> result in _Results)
			{
				if (DateTime.Now > end)
					break;
				DataExchange exchange = new DataExchange();
				exchange.Event_Time = result.Item1.Timestamp.ToString("s");
				exchange.User = Globals.Username;
				exchange.Event_Type = result.Item2 != null ? result.Item2.GetType().Name : result.Item1.DataPathName;
				exchange.Success = result.Item1.Success;
				exchange.ResultMessage = result.Item1.ResultMessage;
				exchange.FileName = result.Item1.ExpandedFilePath;
				Globals.Logger.LogMessage("Data exchange of session " + strSessionID + ": " + exchange.Event_Type + " " + exchange.FileName + " " + (exchange.Success ? "succeeded" : "failed") + " " + exchange.ResultMessage);
			}
			_Results.Clear();
		}
	}
}
