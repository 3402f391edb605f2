/*
 * Carries the form ID that GetRegisteredMailNotificationsForForm passes to GetMailNotifications
 * handlers.
 */
using System;

namespace TalroVel.CalreTo.Server.ServerInterface.FormAPI
{
	[Serializable]
	public class GetMailNotificationsEventArgs : EventArgs
	{
		public string FormId { get; set; }
	}
}
