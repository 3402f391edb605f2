/*
 * Builds web-service interface objects from stored connection preferences, calls server operations
 * on them by name, and turns failed responses into dialogs. NetworkRequest creates a fresh
 * WebserviceInterfaceEx, fills it through SetupNetworkRequest, then invokes the method named by a
 * Method value with the caller's arguments. On success it copies the server's name and email
 * fields into Globals.CurrentUser; on a password-change or password-expired authentication error
 * it shows FrmChangePassword and retries; any other failure ends the attempt. A failure can then
 * be reported through ShowNetworkErrorMessage, which picks the detail text from the error's type
 * and hands it to MsgBox.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using TalroVel.MiForms.Server;
using TalroVel.MiForms.Server.Error;
using TalroVel.MiForms.Client.Dialogs;
using TalroVel.MiForms.Client.Resources;

namespace TalroVel.MiForms.Client
{
	// ------- static utility class for network operations -----------------
	class NetworkUtil
	{
		private NetworkUtil() {}

		/// <summary>
		/// Each member's name is turned into a string and passed to InvokeMember, so it must match
		/// a method name on WebserviceInterfaceEx exactly; renaming a member changes or breaks the
		/// call it makes.
		/// </summary>
		internal enum Method {
			VerifyServer,
			VerifyLogin,
			UploadFormTemplate,
			GetFormTemplatesForUser,
			GetFormTemplateRevisionDescription,
			GetFormTemplateRevisionSize,
			GetFormTemplateRevision,
			GetFormTemplateRevisionChunk,
			GetRelatedFile,
			GetFormTemplatePageBackgroundImage,
			UploadSession,
			ConfirmUploadedSession,
			GetActiveSessionsForUser,
			LockSession,
			UnlockSession,
			GetSessionThumbnail,
			GetSessionThumbnails,
			GetSessionSize,
			GetSession,
			GetSessionChunk,
			GetUsers,
			GetGroups,
			AllowPasswordChanges,
            ChangePassword,
			IsAdmin,
			GetGroupsForUser,
			GetUserDemographicFields,
			GetGroupDemographicFields,
			AddUser,
			AddGroup,
			LicenseUpdate_Supported,
            LicenseUpdate_Expiration,
            LicenseUpdate_GetLicense,
            ClientUpdate_Supported,
            ClientUpdate_Version,
            CheckConnection,
			ChangeSessionQueue,
            AgentConfig_Date,
            AgentConfig_Get,
            ClientUpdate_GetClient,
		}

		/// <summary>
		/// The ref parameter is never reassigned; a null interface is left untouched, and user
		/// credentials are filled only when Globals.CurrentUser is set.
		/// </summary>
		internal static void SetupNetworkRequest(ref POD.PODWebserviceInterfaceEx serverInterfaceEx) {
			if (serverInterfaceEx != null) {
                serverInterfaceEx.NetworkSettings.Server = Globals.SuperPrefs.Get("Network_HostName");
                serverInterfaceEx.NetworkSettings.SSL = Globals.SuperPrefs.GetBool("Network_UseHTTPS");
                // The port follows the HTTPS flag: Network_SecurePort when it is true,
                // Network_Port otherwise.
                if (serverInterfaceEx.NetworkSettings.SSL)
                {
                    serverInterfaceEx.NetworkSettings.Port = Globals.SuperPrefs.GetNumber("Network_SecurePort");
                }
                else
                {
                    serverInterfaceEx.NetworkSettings.Port = Globals.SuperPrefs.GetNumber("Network_Port");
                }
                serverInterfaceEx.NetworkSettings.URLPrefix = Globals.SuperPrefs.Get("Network_Path", "MFS");
                // set the logon credentials
                if (Globals.CurrentUser != null)
                {
                    serverInterfaceEx.Credentials.User = Globals.CurrentUser.UserName;
                    // Only the encrypted form goes onto the request; Globals.CurrentUser keeps the
                    // plain password, which later retries encrypt again.
                    serverInterfaceEx.Credentials.Password = TalroVel.MiForms.Server.Encryption.EncryptPassword(Globals.CurrentUser.Password);
                }
                serverInterfaceEx.Credentials.CustomerName = Globals.SuperPrefs.Get("Network_CustomerName");
                // set the time limit
                serverInterfaceEx.NetworkSettings.Timeout = Globals.SuperPrefs.GetNumber("Network_Timeout", 90);
                // set the proxy info
                if (!Globals.SuperPrefs.GetBool("Network_DefaultProxy", true))
                {
                    // An explicit proxy server and port are used only when Network_DefaultProxy is
                    // false; the proxy user name and password below are copied in both cases.
                    serverInterfaceEx.NetworkSettings.UseDefaultProxySettings = false;
                    serverInterfaceEx.NetworkSettings.ProxyServer = Globals.SuperPrefs.Get("Network_ProxyServer");
                    serverInterfaceEx.NetworkSettings.ProxyPort = Globals.SuperPrefs.GetNumber("Network_ProxyPort");
                }
                else
                {
                    serverInterfaceEx.NetworkSettings.UseDefaultProxySettings = true;
                }
                serverInterfaceEx.NetworkSettings.ProxyUsername = Globals.SuperPrefs.Get("Network_ProxyUsername");
                serverInterfaceEx.NetworkSettings.ProxyPassword = Globals.SuperPrefs.Get("Network_ProxyPassword");
            }
		}

		/// <summary>
		/// The prefs overload sets CustomerName but no user name or password, so this overload adds
		/// them afterwards; calling the prefs overload directly gives a request without user
		/// credentials.
		/// </summary>
		internal static void SetupNetworkRequest(ref WebserviceInterfaceEx serverInterfaceEx)
		{
			SetupNetworkRequest(Globals.SuperPrefs, ref serverInterfaceEx);
			// set the logon credentials
			if (serverInterfaceEx != null && Globals.CurrentUser != null)
			{
				serverInterfaceEx.Credentials.User = Globals.CurrentUser.UserName;
				serverInterfaceEx.Credentials.Password = TalroVel.MiForms.Server.Encryption.EncryptPassword(Globals.CurrentUser.Password);
			}
		}

		// The connection settings of a preferences store: the client's SuperPrefs, or the agent's
		// prefs.xml (its password change).
		internal static void SetupNetworkRequest(XMLValueStore prefs, ref WebserviceInterfaceEx serverInterfaceEx)
		{
			// A null interface makes this a no-op, matching the other overload.
			if (serverInterfaceEx != null)
			{
				serverInterfaceEx.NetworkSettings.Server = prefs.Get("Network_HostName");
				serverInterfaceEx.NetworkSettings.SSL = prefs.GetBool("Network_UseHTTPS");
                if (serverInterfaceEx.NetworkSettings.SSL)
                {
                    serverInterfaceEx.NetworkSettings.Port = prefs.GetNumber("Network_SecurePort");
                }
                else
                {
                    serverInterfaceEx.NetworkSettings.Port = prefs.GetNumber("Network_Port");
                }
				serverInterfaceEx.NetworkSettings.URLPrefix = prefs.Get("Network_Path", "MFS");
				serverInterfaceEx.Credentials.CustomerName = prefs.Get("Network_CustomerName");
				// set the time limit
				serverInterfaceEx.NetworkSettings.Timeout = prefs.GetNumber("Network_Timeout", 90);
				// set the proxy info
				if (!prefs.GetBool("Network_DefaultProxy", true))
				{
					serverInterfaceEx.NetworkSettings.UseDefaultProxySettings = false;
					serverInterfaceEx.NetworkSettings.ProxyServer = prefs.Get("Network_ProxyServer");
					serverInterfaceEx.NetworkSettings.ProxyPort = prefs.GetNumber("Network_ProxyPort");
				}
				else
				{
					serverInterfaceEx.NetworkSettings.UseDefaultProxySettings = true;
				}
				serverInterfaceEx.NetworkSettings.ProxyUsername = prefs.Get("Network_ProxyUsername");
				serverInterfaceEx.NetworkSettings.ProxyPassword = prefs.Get("Network_ProxyPassword");
			}
		}

		// method to call the network interface for a dynamic call

		// GENERIC NETWORK CALLING METHOD ....  PLEASE USE THIS
		internal static ServerResponse NetworkRequest(Method funcCall, System.Windows.Forms.Form form, string errorString, bool showError, bool useErrorInsteadOfAlert, params object [] paramArray)
		{
			// The loop repeats only after the user accepts the change-password dialog; every other
			// outcome clears this flag or returns.
			bool keepAsking = true;
			ServerResponse response = null;
			// A new interface is built per request, so preference changes take effect on the next
			// call.
			WebserviceInterfaceEx serverInterfaceEx = new WebserviceInterfaceEx();
			SetupNetworkRequest(ref serverInterfaceEx);

			// paramArray must match the invoked method's parameters in count and type, and the
			// result is cast to ServerResponse, so a target returning another type throws here
			// rather than returning.
			do
			{
				// make the call
				response = (ServerResponse)serverInterfaceEx.GetType().InvokeMember(funcCall.ToString(), BindingFlags.InvokeMethod, null, serverInterfaceEx, paramArray);

				// if it succeeded
				if (response.Success)
				{
					// update the current user
					if ((response.ServerCredentials != null) && (Globals.CurrentUser != null))
					{
						// Only profile fields are refreshed; the user name and password are left
						// as they were.
						Globals.CurrentUser.FirstName = response.ServerCredentials.FirstName;
						Globals.CurrentUser.MiddleName = response.ServerCredentials.MiddleName;
						Globals.CurrentUser.LastName = response.ServerCredentials.LastName;
						Globals.CurrentUser.Email = response.ServerCredentials.Email;
						if (Globals.Component != null)
						{
							// The component's credentials are replaced with a new object built
							// from the refreshed user, and only when Globals.Component exists.
							Credentials cred = new Credentials(Globals.SuperPrefs.Get("Network_CustomerName"), Globals.CurrentUser.UserName, Globals.CurrentUser.Password, "", Globals.CurrentUser.FirstName, Globals.CurrentUser.MiddleName, Globals.CurrentUser.LastName, Globals.CurrentUser.Email);
							Globals.Component.CurrentCredentials = cred;
						}
					}

					// return being done
					return response;
				}
				// else, update the user and continue
				else
				{
					// Only an AuthenticationError with PasswordChangeRequired or PasswordExpired
					// can lead to a retry; network, internal and other errors fall through to
					// reporting.
					AuthenticationError authErr = response.Error as AuthenticationError;
					if (authErr != null) {
						
						// check for the change password conditions
						if (authErr.PasswordChangeRequired || authErr.PasswordExpired)
						{
							FrmChangePassword frm = new FrmChangePassword();

							if (authErr.PasswordChangeRequired) {
								frm.SetLabel(Messages.Get("You_must_change_your_password") + ".");
							} else if (authErr.PasswordExpired) {
								frm.SetLabel(Messages.Get("You_must_change_your_password") + ". " + Messages.Get("You_must_change_your_password") + ".");
							}

							// Cancel stops the loop and the error is reported; any other result
							// retries with Globals.CurrentUser.Password re-encrypted, so the new
							// password reaches the server only if it has been stored there.
							if (frm.ShowDialog() == DialogResult.Cancel)
							{
								// the user gave up
								keepAsking = false;
							}
							// else - update credentials
							else
							{
								// retry with the updated password
								serverInterfaceEx.Credentials.Password = Server.Encryption.EncryptPassword(Globals.CurrentUser.Password);
							}
						}
						else
						{
							// some other authentication shenanigan
							keepAsking = false;
						}
					}
					else
					{
						// non-authentication shenanigan
						keepAsking = false;
					}
				}
			} while (keepAsking);

			// log the error - if it should be
			if (showError)
			{
				// With showError false the caller gets the failed response and no dialog; the
				// response is returned either way.
				ShowNetworkErrorMessage(form, errorString, useErrorInsteadOfAlert, response);
			}

			// return to the caller
			return response;
		}

		/// <summary>
		/// The error is checked against four types in turn and each match overwrites netErrDetails,
		/// so with no match the details stay empty. serverResponse must not be null.
		/// </summary>
		internal static void ShowNetworkErrorMessage(System.Windows.Forms.Form form, string errorString, bool error, ServerResponse serverResponse) {

			NetworkError netErr = serverResponse.Error as NetworkError;
			String netErrDetails = "";
			if (netErr != null) {
				// The error's status is appended to a message key, so each status needs its own
				// entry in Messages.
				netErrDetails = Messages.Get("WebExceptionStatus." + netErr.Status);
			}
			ExpectedError expErr = serverResponse.Error as ExpectedError;
			if (expErr != null) {
				netErrDetails = expErr.Details;
			}
			AuthenticationError authErr = serverResponse.Error as AuthenticationError;
			if (authErr != null) {

				// The flags are tested in this order and the first true one wins; for example, a
				// locked account that also needs a password change shows the locked message.
				if (authErr.AccountInactive)
				{
					netErrDetails = Messages.Get("AuthError_AccountInactive");
				}
				else if (authErr.AccountLocked)
				{
					netErrDetails = Messages.Get("AuthError_AccountLocked");
				}
				else if (authErr.CustomerNotFound)
				{
					netErrDetails = Messages.Get("AuthError_CustomerNotFound");
				}
				else if (authErr.NotAdmin)
				{
					netErrDetails = Messages.Get("AuthError_NotAdmin");
				}
				else if (authErr.NotAuthorized)
				{
					netErrDetails = Messages.Get("AuthError_NotAuthorized");
				}
				else if (authErr.PasswordChangeRequired)
				{
					netErrDetails = Messages.Get("AuthError_PasswordChangeRequired");
				}
				else if (authErr.PasswordExpired)
				{
					netErrDetails = Messages.Get("AuthError_PasswordExpired");
				}
				else if (authErr.UsernamePasswordFailure)
				{
					netErrDetails = Messages.Get("AuthError_UserPasswordFailure");
				}
				else
				{
					netErrDetails = Messages.Get("AuthError_Other");
				}
			}
			InternalError intErr = serverResponse.Error as InternalError;
			if (intErr != null)
			{
				// An InternalError shows the wrapped exception's own message text.
				netErrDetails = intErr.Exception.Message;
			}

			// With a form, the form's text becomes the caption and errorString leads the message;
			// without one, errorString is the caption and the generic network-communications text
			// leads instead. The error flag picks the error icon over the warning icon.
			if (form != null) {
				if (error) {
					MsgBox.ShowError(form, errorString + ":\n\n" + netErrDetails);
				} else {
					MsgBox.ShowAlert(form, errorString + ":\n\n" + netErrDetails);
				}
			} else {
				if (error) {
					MsgBox.ShowError(errorString, Messages.Get("Error_NetworkCommunications") + "\n\n" + netErrDetails);
				} else {
					MsgBox.ShowAlert(errorString, Messages.Get("Error_NetworkCommunications") + "\n\n" + netErrDetails);
				}
			}
		}
	}
}
