/*
 * MailNotification holds recipients, sender, subject, body, form ID, target date and groups;
 * MailDetail holds a session's substitution target and value plus exports.
 * FormInterface.RegisterMail and RegisterMailDetail hand them to their handlers.
 */
using System;

namespace TalroVel.CalreTo.Server
{
	[Serializable]
	public class MailDetail : MarshalByRefObject
	{
		public string SessionID { get; set; }
		public string SubstitutionTarget { get; set; }
		public string SubstitutionValue { get; set; }
		public string[] Exports { get; set; }
	}

	[Serializable]
	public class MailNotification : MarshalByRefObject
	{
		public string To { get; set; }
		public string CC { get; set; }
		public string BCC { get; set; }
		public string SendingUser { get; set; }
		public string From { get; set; }
		public string Subject { get; set; }
		public string FormID { get; set; }
		public string Body { get; set; }
		public string TargetDate { get; set; }
		public string[] Groups { get; set; }
	}
}
