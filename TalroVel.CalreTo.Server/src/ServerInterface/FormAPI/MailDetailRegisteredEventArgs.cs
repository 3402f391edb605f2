/*
 * RegisterMailDetail fills this with the notification ID and detail, then passes it to
 * MailDetailRegistered handlers.
 */
using System;

namespace TalroVel.CalreTo.Server.ServerInterface.FormAPI
{
	[Serializable]
	public class MailDetailRegisteredEventArgs : EventArgs
	{
		public int MailNotificationId { get; set; }
		public MailDetail MailDetail { get; set; }
	}
}
