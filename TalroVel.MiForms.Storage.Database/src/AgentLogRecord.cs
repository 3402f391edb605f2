/*
 * Holds one log entry with a date, priority, event type, success flag and message, tagged AgentLog
 * so Read rebuilds it as this class. Each setter raises the change event that drives auto-commit.
 * The message is stored with &, < and > escaped; Message unescapes it when read, while
 * MessageXMLFormatted returns the stored escaped text.
 */
using System;

namespace TalroVel.MiForms.Storage.Database
{
	public class AgentLogRecord : MiFormsDatabaseRecord
	{
		public enum LogPriority { High = 100, Normal = 50, Low = 0 };

		public AgentLogRecord()
		{
			_strType = "AgentLog";
		}

		private DateTime			_Date = DateTime.Now;
		private LogPriority		_Priority;

		private string			_EventType	=	"";
		private bool				_Success;

		private string			_Message = "";

		public System.DateTime	Date	{	get	{	return _Date;	}	
												    set	{	_Date = value;	
											    		TriggerEvent();	}	}

		public LogPriority	Priority	{	get	{	return _Priority;	}	set	{	_Priority = value;	TriggerEvent();	}	}
		public string			EventType	{	get	{	return _EventType;		}	set	{	_EventType = value;		TriggerEvent();	}	}
		public bool			Success		{	get	{	return _Success;		}	set	{	_Success = value;		TriggerEvent();	}	}

		public string			Message
		{	
			get	
			{			
				string str = _Message;   

				str = str.Replace("&amp;", "&").Replace("&lt;", "<").Replace("&gt;", ">");
				return str;	
			}
			set	
			{
				string str = value;     // use a local copy of the string being manipulated so we don't  hose up the event
									    // that refers to the format of the string.

				str = str.Replace("&", "&amp;");
				// Runs after the & step so the & in the new &lt; and &gt; is not escaped again;
				// for example, "a<b" is stored as "a&lt;b".
				str = str.Replace("<", "&lt;").Replace(">", "&gt;");
				_Message = str;

				TriggerEvent();	
			}
		}

		public string MessageXMLFormatted
		{
			get{ return _Message; }
		}
	}
}
