/*
 * RegisterMail copies the notification and the forceUnique flag here before raising
 * MailRegistered.
 */
using System;

namespace TalroVel.CalreTo.Server.ServerInterface.FormAPI
{
	[Serializable]
	public class MailRegisteredEventArgs : EventArgs
	{
		public MailNotification MailNotification { get; set; }

		public bool ForceUnique { get; set; }
	}
}
