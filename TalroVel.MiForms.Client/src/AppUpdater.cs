/*
 * Checks a server for a newer client build and, if the user agrees, downloads and launches it.
 * UpdateApp walks a chain of server calls: it asks whether updates are supported, then for the
 * server's version, then for the client file. Each step runs only if the one before it succeeded.
 * The outcome is left in Success, Updated, Version and ErrorDetails, which the caller reads after
 * UpdateApp returns.
 */
using System;
using System.Windows.Forms;

using TalroVel.MiForms.Server;
using TalroVel.MiForms.Client.Resources;
using System.IO;

namespace TalroVel.MiForms.Client
{
    class AppUpdater
    {
        /// <summary>
        /// Stays empty unless a server call fails; it then holds that response's exception message.
        /// </summary>
        private string _ErrorDetails = "";
        private string _Version = "";
        private bool _Silent = false;
        /// <summary>
        /// Success means no server call failed. Declining the update, or there being nothing to
        /// update, also counts as success.
        /// </summary>
        private bool _Success = false;
        /// <summary>
        /// Set to true only after the downloaded client has been started.
        /// </summary>
        private bool _Updated = false;

        public bool Silent
        {
            get { return _Silent; }
            set { _Silent = value; }
        }

        public bool Success
        {
            get { return _Success; }
        }

        public bool Updated
        {
            get { return _Updated; }
        }

        public string ErrorDetails
        {
            get { return _ErrorDetails; }
        }

        public string Version
        {
            get { return _Version; }
        }

        /// <summary>
        /// Every path through this method sets _Success, so its value reflects only the latest
        /// call.
        /// </summary>
        internal void UpdateApp()
        {

            // If we get about the network, just exit
            if (!Globals.SuperPrefs.GetBool("Network_UseServer"))
            {
                // With the server option turned off there is nothing to check, so this counts as a
                // success with no update.
                _Success = true;
                return;
            }

            WebserviceInterfaceEx serverInterfaceEx = new WebserviceInterfaceEx();
            // The interface is configured here, before its first request is made.
            NetworkUtil.SetupNetworkRequest(ref serverInterfaceEx);

            // Check to see if remote supports update
            ServerResponse response = serverInterfaceEx.ClientUpdate_Supported();

            // A failed support query ends the check as an error. If the server answers but reports
            // no support, the later branch treats that as success.
            if (response.Success)
            {

                // Check to see if remote supports updating
                if (response.BoolData)
                {
                    // check version - if different, value is filename of new version
                    response = serverInterfaceEx.ClientUpdate_Version();
                    if (response.Success)
                    {
                        if (response.StringData != Application.ProductVersion.ToString())
                        {
                            // The server's version is recorded before the prompt, so Version is
                            // filled in even if the user declines.
                            _Version = response.StringData;
                            if (MsgBox.ShowYesNoQuestion(Messages.Get("AppUpdate_Available"), String.Format(Messages.Get("AppUpdate_Question"), Branding.Get("Product_Name"), Application.ProductVersion.ToString(), _Version)) == System.Windows.Forms.DialogResult.Yes)
                            {
                                // New version available - get 
                                string localVersionFilename = System.IO.Path.GetTempFileName();
                                try {
                                    // GetTempFileName creates an empty placeholder file to reserve
                                    // a unique name. It is removed because the download goes to
                                    // that name plus ".exe". A failed delete is ignored.
                                    File.Delete(localVersionFilename);
                                }
                                catch
                                {
                                }
                                response = serverInterfaceEx.ClientUpdate_GetClient(localVersionFilename + ".exe");
                                if (response.Success)
                                {
                                    // The new client is launched as a separate process, and this
                                    // method then returns.
                                    System.Diagnostics.Process.Start(localVersionFilename + ".exe");
                                    _Success = true;
                                    _Updated = true;
                                }
                                else
                                {
                                    _Success = false;
                                    _ErrorDetails = response.Error.Exception.Message;
                                }
                            }
                            else
                            {
                                // The user declined, which is recorded as a success with Updated
                                // left unchanged.
                                _Success = true;
                            }
                        }
                        else
                        {
                            // Versions match, so there is nothing to do.
                            _Success = true;
                        }
                    }
                    else
                    {
                        _Success = false;
                        _ErrorDetails = response.Error.Exception.Message;
                    }
                }
                else
                {
                    _Success = true;
                }
            }
            else
            {
                _Success = false;
                _ErrorDetails = response.Error.Exception.Message;
            }
        }
    }
}
