/*
 * Carries the session ID that GetRegisteredMailDetailsForSession passes to GetMailDetails
 * handlers.
 */
using System;

namespace TalroVel.CalreTo.Server.ServerInterface.FormAPI
{
	[Serializable]
	public class GetMailDetailsEventArgs : EventArgs
	{
		public string SessionId { get; set; }
	}
}
