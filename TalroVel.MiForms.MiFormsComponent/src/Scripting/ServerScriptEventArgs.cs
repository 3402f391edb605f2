/*
 * Declares four argument objects for events raised on behalf of the forms server. Each carries the
 * server-side context in read-only properties filled by its constructor, and takes the handler's
 * answer through public setters: a response string, a user level and token cost, a target queue
 * with details and a wait time, or a reprocess request. Answer strings start empty and wait times
 * at DateTime.MinValue, so a handler that sets nothing passes those defaults back.
 */
using System;
using System.Collections.Generic;

namespace TalroVel.MiForms.Scripting
{
	// Arguments of the events the forms server raises through the component (TriggerServer*,
	// AllowQueueChange). Passed by reference like the other script event arguments.

	public class ServerContactedEventArgs : MarshalByRefObject
	{
		/// <summary>
		/// The command and the StateUpdated flag are fixed at construction; ServerResponse is the
		/// only writable value.
		/// </summary>
		private string _strServerCommand;
		private bool _bStateUpdated;
		private string _strServerResponse = "";

		public ServerContactedEventArgs(string strServerCommand, bool bStateUpdated)
		{
			_strServerCommand = strServerCommand;
			_bStateUpdated = bStateUpdated;
		}

		public string ServerCommand { get { return _strServerCommand; } }
		public bool StateUpdated { get { return _bStateUpdated; } }
		/// <summary>What the handler answers the server; empty when it has nothing to say.</summary>
		public string ServerResponse { get { return _strServerResponse; } set { _strServerResponse = value; } }
	}

	/// <summary>
	/// There is no constructor, so both values read 0 until something writes them through the
	/// public setters.
	/// </summary>
	public class ServerProcessingCostEventArgs : MarshalByRefObject
	{
		private int _nRequiredUserLevel;
		private int _nTokenCost;

		/// <summary>Starts as the form's own PROCESS_LEVEL; a handler may change it.</summary>
		public int RequiredUserLevel { get { return _nRequiredUserLevel; } set { _nRequiredUserLevel = value; } }
		/// <summary>Starts as the form's own PROCESS_COST; a handler may change it.</summary>
		public int TokenCost { get { return _nTokenCost; } set { _nTokenCost = value; } }
	}

	public class ServerQueuingEventArgs : MarshalByRefObject
	{
		/// <summary>
		/// Each list is stored as the reference passed in, without copying or null checks, and the
		/// getters return those same references.
		/// </summary>
		private List<String> _Users;
		private List<String> _Groups;
		private List<List<String>> _GroupMembers;
		private List<String> _Queues;
		private List<String> _PreviousQueues;
		private string _strTriggeringUser;
		private string _strServerSessionID;
		/// <summary>
		/// NewQueue, NewQueueDetails and WaitToProcessUntil are the only values a handler can
		/// write; they start empty, empty and DateTime.MinValue, and everything else is read-only.
		/// </summary>
		private string _strNewQueue = "";
		private string _strNewQueueDetails = "";
		private DateTime _WaitToProcessUntil = DateTime.MinValue;

		public ServerQueuingEventArgs(List<String> users, List<String> groups, List<List<String>> groupmembers, List<String> queues, List<String> previousQueues, String triggeringUser, String serverSessionID)
		{
			_Users = users;
			_Groups = groups;
			_GroupMembers = groupmembers;
			_Queues = queues;
			_PreviousQueues = previousQueues;
			_strTriggeringUser = triggeringUser;
			_strServerSessionID = serverSessionID;
		}

		public List<String> Users { get { return _Users; } }
		public List<String> Groups { get { return _Groups; } }
		/// <summary>The members of each group, in the order of Groups.</summary>
		public List<List<String>> GroupMembers { get { return _GroupMembers; } }
		public List<String> Queues { get { return _Queues; } }
		public List<String> PreviousQueues { get { return _PreviousQueues; } }
		public string TriggeringUser { get { return _strTriggeringUser; } }
		public string ServerSessionID { get { return _strServerSessionID; } }
		/// <summary>The queue the session moves to; empty keeps it where it is.</summary>
		public string NewQueue { get { return _strNewQueue; } set { _strNewQueue = value; } }
		public string NewQueueDetails { get { return _strNewQueueDetails; } set { _strNewQueueDetails = value; } }
		public DateTime WaitToProcessUntil { get { return _WaitToProcessUntil; } set { _WaitToProcessUntil = value; } }
	}

	/// <summary>
	/// This takes the same seven context values as ServerQueuingEventArgs, in the same order,
	/// followed by the error flags and details.
	/// </summary>
	public class ServerErrorEventArgs : MarshalByRefObject
	{
		private List<String> _Users;
		private List<String> _Groups;
		private List<List<String>> _GroupMembers;
		private List<String> _Queues;
		private List<String> _PreviousQueues;
		private string _strTriggeringUser;
		private string _strServerSessionID;
		/// <summary>
		/// SystemError and ExportError are separate flags, so both can be true for one error.
		/// </summary>
		private bool _bSystemError;
		private bool _bExportError;
		/// <summary>
		/// Unlike the answer strings, this has no empty default and holds whatever the constructor
		/// was given, null included.
		/// </summary>
		private string _strErrorDetails;
		/// <summary>
		/// Reprocess starts false and WaitToProcessUntil at DateTime.MinValue; these two are the
		/// only values a handler can write here.
		/// </summary>
		private bool _bReprocess;
		private DateTime _WaitToProcessUntil = DateTime.MinValue;

		public ServerErrorEventArgs(List<String> users, List<String> groups, List<List<String>> groupmembers, List<String> queues, List<String> previousQueues, String triggeringUser, String serverSessionID, bool systemError, bool exportError, string errorDetails)
		{
			_Users = users;
			_Groups = groups;
			_GroupMembers = groupmembers;
			_Queues = queues;
			_PreviousQueues = previousQueues;
			_strTriggeringUser = triggeringUser;
			_strServerSessionID = serverSessionID;
			_bSystemError = systemError;
			_bExportError = exportError;
			_strErrorDetails = errorDetails;
		}

		public List<String> Users { get { return _Users; } }
		public List<String> Groups { get { return _Groups; } }
		public List<List<String>> GroupMembers { get { return _GroupMembers; } }
		public List<String> Queues { get { return _Queues; } }
		public List<String> PreviousQueues { get { return _PreviousQueues; } }
		public string TriggeringUser { get { return _strTriggeringUser; } }
		public string ServerSessionID { get { return _strServerSessionID; } }
		public bool SystemError { get { return _bSystemError; } }
		public bool ExportError { get { return _bExportError; } }
		public string ErrorDetails { get { return _strErrorDetails; } }
		/// <summary>A handler sets this to have the server process the session again.</summary>
		public bool Reprocess { get { return _bReprocess; } set { _bReprocess = value; } }
		public DateTime WaitToProcessUntil { get { return _WaitToProcessUntil; } set { _WaitToProcessUntil = value; } }
	}
}
