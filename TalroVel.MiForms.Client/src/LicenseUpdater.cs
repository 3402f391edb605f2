/*
 * Replaces the local client license with a newer one from the server when the server's license
 * expires later. UpdateLicense makes up to three requests in order: whether license updates are
 * supported, the server license's expiration, and the license text itself. Each request runs only
 * if the previous one succeeded. InstallLicense validates the received XML and writes it to disk
 * only if it is valid. Results are left in Success, Updated and ErrorDetails for the caller.
 */
using System;
using System.Windows.Forms;

using TalroVel.MiForms.Server;
using TalroVel.MiForms.Client.Resources;
using System.IO;

namespace TalroVel.MiForms.Client
{
    class LicenseUpdater
    {
        /// <summary>
        /// Filled with either a server exception message or the invalid-license message when
        /// something fails.
        /// </summary>
        private string _ErrorDetails = "";
        /// <summary>
        /// Starts at DateTime.MinValue and is not assigned anywhere in this class.
        /// </summary>
        private DateTime _NewLicenseExpiration = DateTime.MinValue;
        private bool _Silent = false;
        private bool _Success = false;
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

        public DateTime NewLicenseExpiration
        {
            get { return _NewLicenseExpiration; }
        }

        /// <summary>
        /// Parsing, validation and writing errors are all caught and turned into ErrorDetails, so
        /// nothing is thrown to the caller.
        /// </summary>
        private void InstallLicense(string licenseXML)
        {
            try
            {
                License newLic = new License(licenseXML);
                newLic.ValidateLicense();
                // Only a license that passes validation reaches disk, so an invalid one never
                // overwrites the existing client.xml.
                if (newLic.Valid)
                {
                    // Write on success
                    TextWriter tw = File.CreateText(Path.Combine(License.DefaultLicensePath(), "client.xml"));
                    tw.Write(licenseXML);
                    tw.Close();
                    _Success = true;
                    _Updated = true;
                }
                else
                {
                    _Success = false;
                    _Updated = false;
                    _ErrorDetails = Messages.Get("License_InvalidLicense");
                }
            }
            catch (Exception E)
            {
                _Success = false;
                _Updated = false;
                _ErrorDetails = E.Message;
            }
        }

        /// <summary>
        /// Success and Updated follow the same meanings as in the app updater: Success is true when
        /// no server call failed, and Updated is true only after a valid license was written.
        /// </summary>
        internal void UpdateLicense()
        {
            // If we get about the network, just exit
            // If we don't have a local client license, exit
            if ((!Globals.SuperPrefs.GetBool("Network_UseServer")) || (!Globals.Component.License.Expires))
            {
                _Success = true;
                _Updated = false;
                return;
            }

            ServerResponse response = NetworkUtil.NetworkRequest(NetworkUtil.Method.LicenseUpdate_Supported, null, "", false, false);

            if (response.Success)
            {

                // Check to see if remote supports updating license
                if (response.BoolData)
                {
                    // Update 
                    response = NetworkUtil.NetworkRequest(NetworkUtil.Method.LicenseUpdate_Expiration, null, "", false, false);
                    if (response.Success)
                    {
                        // The update is fetched only if the server's expiration is strictly later.
                        // For example, a server date one day past the local expiration fetches it,
                        // while an equal or earlier date ends here as success with no update.
                        if (response.DateTimeData > Globals.Component.License.Expiration)
                        {
                            // update 
                            response = NetworkUtil.NetworkRequest(NetworkUtil.Method.LicenseUpdate_GetLicense, null, "", false, false);
                            if (response.Success)
                            {
                                // InstallLicense sets both result flags itself, including when the
                                // received XML is invalid.
                                InstallLicense(response.StringData);
                            }
                            else
                            {
                                _Success = false;
                                // This failure path leaves _Updated as it was.
                                _ErrorDetails = response.Error.Exception.Message;
                            }
                        }
                        else
                        {
                            _Success = true;
                            _Updated = false;
                        }
                    }
                    else
                    {
                        _Success = false;
                        _ErrorDetails =response.Error.Exception.Message;
                    }
                }
                else
                {
                    _Success = true;
                    _Updated = false;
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
