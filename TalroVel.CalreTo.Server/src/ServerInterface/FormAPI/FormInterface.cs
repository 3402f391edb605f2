using System;

namespace TalroVel.CalreTo.Server.ServerInterface.FormAPI
{
	/// <summary>
	/// Interface implemented by the Mobile Engine for use by mobile forms.
	/// </summary>
	[Serializable]
	public sealed class FormInterface : MarshalByRefObject
	{
		/// <summary>
		/// Every mail handler returns the ServerResponse that is handed back to the form script.
		/// </summary>
		public delegate ServerResponse MailRegisteredEventHandler(object sender, MailRegisteredEventArgs e);
		public delegate ServerResponse MailDetailRegisteredEventHandler(object sender, MailDetailRegisteredEventArgs e);
		public delegate ServerResponse GetMailNotificationsEventHandler(object sender, GetMailNotificationsEventArgs e);
		public delegate ServerResponse GetMailDetailsEventHandler(object sender, GetMailDetailsEventArgs e);
		/// <summary>
		/// Returns the raw bytes of the requested assembly.
		/// </summary>
		public delegate byte[] ScriptReferenceRequestedEventHandler(object sender, ScriptReferenceRequestedEventArgs e);

		/// <summary>
		/// Set once in the constructor; the property below has no setter.
		/// </summary>
		private string _ServerBinPath = "";

		//Constructors
		public FormInterface(string serverBinPath)
		{
			_ServerBinPath = serverBinPath;
		}

		#region Properties

		/// <summary>
		/// Path to the Server bin Directory.
		/// </summary>
		public string ServerBinPath
		{
			get
			{
				return _ServerBinPath;
			}
		}

		#endregion

		/// <summary>
		/// Converts to UTC first, so the written offset is always +00:00. Unspecified kinds count
		/// as local time; 14:30 local at UTC+2 becomes "...T12:30:00+00:00".
		/// </summary>
		public static string ToISO8601(DateTime dateTime)
		{
			return dateTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss+00:00");
		}

		/// <summary>
		/// Never throws. Any unparsable or null string yields DateTime.MinValue, so callers must
		/// test for that value instead of catching.
		/// </summary>
		public static DateTime FromISO8601(string dateString)
		{
			try
			{
				// Parsing uses the current culture, and a string with an offset is converted to
				// local time.
				return DateTime.Parse(dateString);
			}
			catch
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Notification that an complete mail notification has been registered with the server.  Only valid from Form.AfterScript().
		/// </summary>
		/// <remarks>
		///		<para>Only valid from Forrm context.  Null/error-returning value returned outside of Form context.</para>
		/// </remarks>
		public event MailRegisteredEventHandler MailRegistered;

		/// <summary>
		/// Notificaiton that mail detail has been registered with the server.  Only valid from Form.AfterScript().
		/// </summary>
		/// <remarks>
		///		<para>Only valid from Forrm context.  Null/error-returning value returned outside of Form context.</para>
		/// </remarks>
		public event MailDetailRegisteredEventHandler MailDetailRegistered;

		/// <summary>
		/// Notification that the server is requesting the list of registered mail notifications for a form instance.  Only valid from Form.AfterSave().
		/// </summary>
		/// <remarks>
		///		<para>Only valid from Form context.  Null/error-returning value returned outside of Form context.</para>
		/// </remarks>
		public event GetMailNotificationsEventHandler GetMailNotifications;

		/// <summary>
		/// Notification that the server is requesting the list of registered mail details for a session.  Only valid from Form.AfterSave().
		/// </summary>
		/// <remarks>
		///		<para>Only valid from Form context.  Null/error-returning value returned outside of Form context.</para>
		/// </remarks>
		public event GetMailDetailsEventHandler GetMailDetails;

		/// <summary>
		/// Registers a mail notification with the server.  Only valid from Form.AfterScript().
		/// </summary>
		/// <param name="mailNotification"></param>
		/// <returns>ServerResponse</returns>
		public ServerResponse RegisterMail(MailNotification mailNotification)
		{
			// Same as the two-argument call with duplicates allowed.
			return RegisterMail(mailNotification, false);
		}

		/// <summary>
		/// Registers a mail notification with the server.  Only valid from Form.AfterScript().
		/// </summary>
		/// <param name="mailNotification"></param>
		/// <param name="forceUnique">Force the system to reject duplicate emails</param>
		/// <returns>ServerResponse</returns>
		public ServerResponse RegisterMail(MailNotification mailNotification, bool forceUnique)
		{
			// With no handler attached, the call falls back to HandleNotConfigured instead of
			// failing.
			if (MailRegistered != null)
			{
				MailRegisteredEventArgs eventArgs = new MailRegisteredEventArgs();
				eventArgs.MailNotification = mailNotification;
				eventArgs.ForceUnique = forceUnique;

				// With several handlers attached, only the last one's return value reaches the
				// caller.
				return MailRegistered(this, eventArgs);
			}
			else
			{
				return HandleNotConfigured();
			}
		}

		/// <summary>
		/// Registers mail detail with the server.  Only valid from Form.AfterScript().
		/// </summary>
		/// <param name="mailNotificationId"></param>
		/// <param name="mailDetail"></param>
		/// <returns>ServerResponse</returns>
		public ServerResponse RegisterMailDetail(int mailNotificationId, MailDetail mailDetail)
		{
			if (MailDetailRegistered != null)
			{
				MailDetailRegisteredEventArgs eventArgs = new MailDetailRegisteredEventArgs();
				eventArgs.MailNotificationId = mailNotificationId;
				eventArgs.MailDetail = mailDetail;

				// With several handlers attached, the caller gets the last handler's response.
				return MailDetailRegistered(this, eventArgs);
			}
			else
			{
				return HandleNotConfigured();
			}
		}

		/// <summary>
		/// Request a list of any queued mail notifications for the specified form from the server.  Only valid from Form.AfterSave().
		/// </summary>
		/// <param name="formId"></param>
		/// <returns>ServerResponse</returns>
		public ServerResponse GetRegisteredMailNotificationsForForm(string formId)
		{
			if (GetMailNotifications != null)
			{
				GetMailNotificationsEventArgs eventArgs = new GetMailNotificationsEventArgs();
				eventArgs.FormId = formId;

				// The reply comes entirely from the attached handler, which is invoked
				// synchronously.
				return GetMailNotifications(this, eventArgs);
			}
			else
			{
				return HandleNotConfigured();
			}
		}

		/// <summary>
		/// Request a list of any queued mail details for the specified session from the server.  Only valid from Form.AfterSave().
		/// </summary>
		/// <param name="sessionId"></param>
		/// <returns>ServerResponse</returns>
		public ServerResponse GetRegisteredMailDetailsForSession(string sessionId)
		{
			if (GetMailDetails != null)
			{
				GetMailDetailsEventArgs eventArgs = new GetMailDetailsEventArgs();
				eventArgs.SessionId = sessionId;

				// The reply comes from the attached handler; an exception it throws reaches the
				// form script.
				return GetMailDetails(this, eventArgs);
			}
			else
			{
				return HandleNotConfigured();
			}
		}

		/// <summary>
		/// Notification that a referenced script assembly is being requested.
		/// </summary>
		public event ScriptReferenceRequestedEventHandler ScriptReferenceRequested;

		/// <summary>
		/// Returns null when no handler is attached, so callers must treat null as "assembly not
		/// available".
		/// </summary>
		public byte[] RequestScriptReference(string assemblyName)
		{
			if (ScriptReferenceRequested != null)
			{
				ScriptReferenceRequestedEventArgs eventArgs = new ScriptReferenceRequestedEventArgs();
				eventArgs.AssemblyName = assemblyName;

				// With several handlers attached, the caller gets the bytes returned by the last
				// one.
				return ScriptReferenceRequested(this, eventArgs);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Builds the reply used when no mail handler is attached: not a success, with an ExpectedError.
		/// </summary>
		private ServerResponse HandleNotConfigured()
		{
			ServerResponse response = new ServerResponse("", null, null, "");

			Error.ExpectedError e = new Error.ExpectedError();
			e.Details = "Server is not configured to handle mail";
			response.Error = e;

			return response;
		}
	}
}
