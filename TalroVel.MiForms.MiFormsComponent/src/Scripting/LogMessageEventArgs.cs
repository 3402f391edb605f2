/*
 * Serializable event payload that carries one log message text for scripting code.
 */
using System;

namespace TalroVel.MiForms.Scripting
{
	[Serializable]
	public class LogMessageEventArgs : EventArgs
	{
		// =======================================================
		// Private Members
		// =======================================================

		private string	m_strMessage;
		
		// =======================================================
		// Public Properties
		// =======================================================

		public string	Message
		{
			get { return m_strMessage; }
			// The setter stores the string as given, and null or empty text is kept unchanged.
			set { m_strMessage = value; }
		}
	}
}
