/*
 * Holds one session entry tagged SentSession with a descriptor, form name and finish time, and
 * each setter raises the change event.
 */
using System;

namespace TalroVel.MiForms.Storage.Database
{
	public class SentSessionRecord : MiFormsDatabaseRecord
	{
		public SentSessionRecord()
		{
			_strType = "SentSession";
		}

		public string Descriptor	{	get	{	return _strDescriptor;	}	set	{	_strDescriptor = value;	TriggerEvent();	}	}
		public string FormName	{	get	{	return _strFormName;	}	set	{	_strFormName = value;	TriggerEvent();	}	}
		public System.DateTime	TimeFinish	{	get	{	return _dateTimeFinish;	}	set	{	_dateTimeFinish = value;	TriggerEvent();	}	}
		private string _strDescriptor		="";
		private string _strFormName		="";
		/// <summary>
		/// Starts at construction time, and Read replaces it only when the file has a TimeFinish
		/// element.
		/// </summary>
		private System.DateTime	_dateTimeFinish = System.DateTime.Now;
	}
}
