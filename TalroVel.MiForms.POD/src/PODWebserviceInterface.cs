using TalroVel.MiForms;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;


namespace TalroVel.MiForms.POD
{
    #region Documentation
    /// <summary>
    /// <para>This class is a wrapper around all the web calls available in the POD web service</para>
    ///                 
    /// <para>The POD Compatibility Mode web service (PODInterface.asmx) provides SOAP HTTP server interface to
    ///      be called from the client application.</para>
    /// </summary>
    #endregion
    [Obsolete("This class has been supersceded by the PODInterfaceEx class. While the function calls in this class remain live for now, it is advised to use the new class as more information about failures is returned and all future functionality will only be contained in that class.")]
    public class PODWebserviceInterface
    {
        #region Members


        //Server running the Web service
        private static TalroVel.MiForms.Server.ServerFeatures _ServerFeatures = null;
        /// <summary>
        /// Static, so the cached features and the URL they came from are shared by every instance;
        /// the cache is refreshed only when the service address changes.
        /// </summary>
        private static String _ServerFeaturesURL = "";


        #endregion
        #region Public Web Interface Specifications

        #region Members

        //Server running the Web service
        private string _Server = "";
        private bool _SSL;
        private int _Port = 80;
        private int _ProxyPort = 0;
        private String _URLPrefix = "MFS";
        private int _Timeout = 90;
        private bool _UseDefaultProxySettings = true;
        private String _ProxyServer = "";
        private String _ProxyUsername = "";
        private String _ProxyPassword = "";
        private bool _UseCompression = true;


        #endregion

        #region Observers

        public String Server
        {
            get { return _Server; }
            set { _Server = value; }
        }
        public int Port
        {
            get { return _Port; }
            set { _Port = value; }
        }
        public bool SSL
        {
            get { return _SSL; }
            set { _SSL = value; }
        }
        public String URLPrefix
        {
            get { return _URLPrefix; }
            set { _URLPrefix = value; }
        }
        public int Timeout
        {
            get { return _Timeout; }
            set { _Timeout = value; }
        }
        public bool UseDefaultProxySettings
        {
            get { return this._UseDefaultProxySettings; }
            set { this._UseDefaultProxySettings = value; }
        }
        public String ProxyServer
        {
            get { return this._ProxyServer; }
            set { this._ProxyServer = value; }
        }
        public int ProxyPort
        {
            get { return this._ProxyPort; }
            set { this._ProxyPort = value; }
        }
        public String ProxyUsername
        {
            get { return this._ProxyUsername; }
            set { this._ProxyUsername = value; }
        }
        public String ProxyPassword
        {
            get { return this._ProxyPassword; }
            set { this._ProxyPassword = value; }
        }
        public bool UseCompression
        {
            get { return this._UseCompression; }
            set { this._UseCompression = value; }
        }
        #endregion
        #endregion
        #region Private Web Interface Specifications


        #region Members

        private PODInterface _PODInterface = new PODInterface();
        private String _User = "";
        private String _CID = "";
        private String _Password = "";
        private String _EncryptedPassword = "";

        #endregion
        #region Observers

        public String User
        {
            get { return _User; }
            set { _User = value; }
        }
        public String CustomerName
        {
            get { return _CID; }
            set { _CID = value; }
        }
        /// <summary>
        /// Setting the password also fixes the value sent on every call: the encrypted password, as
        /// UTF-8 bytes, then Base64. The plain password is kept only for the getter.
        /// </summary>
        public String Password
        {
            get { return _Password; }
            set
            {
                _Password = value;
                // The encrypted form is produced here and not at call time, so changing Password
                // is the only way to change what is sent.
                _EncryptedPassword = Encryption.EncryptPassword(_Password);
                _EncryptedPassword = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(_EncryptedPassword));
            }
        }
        #endregion
        #endregion


        #region Construction and Destruction

        /// <summary>
        /// Every instance needs a valid licence; construction fails with a licence exception when
        /// the check does not pass.
        /// </summary>
        public PODWebserviceInterface()
        {
            // Check for a valid license
            if (!PODLicense.CheckLicense())
            {
                // Throw an exception
                PODLicense.ThrowPODLicenseException();
            }
        }
        #endregion
        #region Private Messages

        /// <summary>
        /// This method sets up the url and proxy settings before communicating with the server
        /// </summary>
        private void SetupURL()
        {
            // Protocol
            string url;
            if (_SSL)
            {
                url = "https://";
            }
            else
            {
                url = "http://";
            }

            // Server

            if (string.IsNullOrEmpty(_Server))
            {
                // An empty or null server name falls back to the local machine.
                url += "localhost";
            }
            else
            {
                url += _Server;
            }

            // Port
            if (_Port != 80) url = url + ":" + _Port.ToString();

            // URL Prefix
            url += "/";
            // Should the prefix be empty, the address ends up with a double slash before the
            // service page.
            url += _URLPrefix;

            // Webservice location
            url += "/PODInterface.asmx";

            // Configure the web service
            _PODInterface.Url = url;
            // Timeout is stored in seconds, but the SOAP client needs milliseconds; the default 90
            // becomes 90000.
            _PODInterface.Timeout = this._Timeout * 1000;

            // Configure proxy settings if necessary
            if (!this._UseDefaultProxySettings || !string.IsNullOrEmpty(this._ProxyUsername))
            {
                IWebProxy iWebProxy = null;
                if (this._UseDefaultProxySettings)
                {
                    // Default proxy settings with a username attach the credentials to the system
                    // default proxy.
                    iWebProxy = WebRequest.DefaultWebProxy;
                }
                else
                {
                    // With the default settings off, ProxyServer and ProxyPort (0 by default) must
                    // be set before any call.
                    iWebProxy = new WebProxy(this._ProxyServer, this._ProxyPort);
                }
                if (!string.IsNullOrEmpty(this._ProxyUsername))
                {
                    ICredentials iCredentials = new NetworkCredential(this._ProxyUsername, this._ProxyPassword);
                    iWebProxy.Credentials = iCredentials;
                }
                _PODInterface.Proxy = iWebProxy;
            }
            else
            {
                _PODInterface.Proxy = WebRequest.DefaultWebProxy;
            }
        }
        #endregion
        #region Public Messages




        #region Pod Enabled
        #region Documentation
        /// <summary>
        /// <para>This method supports the web service call <code>PODEnabled</code> to Check if POD can be
        ///     performed on the server. It is possible that the server thinks that it is unable to perform POD putting
        ///     it into "read only mode". This can occur if the server can't determine if when last it ran a POD session
        ///     it corrupted the POD store. This feature is there to prevent the POD event from overwriting pattern data
        ///     on the server by another POD pattern event before the server can determine that it has done this.</para>
        /// </summary>
        /// <returns>Returns true if POD is enable, false otherwise</returns>
        #endregion
        public bool PODEnabled()
        {
            // Every public call rebuilds the URL and proxy first, so property changes made between
            // calls take effect on the next call.
            SetupURL();

            // Any failure, including an unreachable server, is reported as false, so "disabled"
            // and "unreachable" look the same here.
            try
            {
                return _PODInterface.PODEnabled();
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Allocate New Pattern And Store Prefill
        #region Documentation
        /// <summary>
        /// <para>This method supports the web service call <code>AllocateNewPatternAndStorePrefill</code> to allocate a unique pattern for a revision of a form
        /// and to optionally store at the same time the prefill data for each field in a form.</para>
        ///
        /// <para>Storing the prefill against the pattern on the server simplifies the process of prior population journaling
        /// as prefill data can also easily be retrieved using the pattern as the key. This is especially useful for on-paper
        /// prior population.</para>
        /// </summary>
        /// <param name="formID">contains the form ID of the form (.form) as it appears in the Form decription file</param>
        /// <param name="formRevision">contains the specific revision (.xml) of the form that should have single pattern allocated</param>
        /// <param name="keyData">contains user specific key such as JobNumber</param>
        /// <param name="prefillData">contains the prefill field/value pairs.</param>
        /// <returns>Returns the pattern the client application should use to generate the output file.</returns>
        #endregion
        public PatternAllocation AllocateNewPatternAndStorePrefill(String formID, int formRevision, String keyData, List<PrefillFieldValuePair> prefillData)
        {
            SetupURL();

            //copy it across
            PrefillFieldValuePair[] temp = new PrefillFieldValuePair[prefillData.Count];
            int i = 0;
            foreach (PrefillFieldValuePair ff in prefillData)
            {
                temp[i] = ff;
                i++;
            }


            PatternAllocation patternAllocation = _PODInterface.AllocateNewPatternAndStorePrefill(this._CID, this._User, this._EncryptedPassword, formID, formRevision, keyData, temp);
            return patternAllocation;
        }

        public PatternAllocation AllocateNewPatternAndStorePrefillForCurrentRevision(String formID, String keyData, List<PrefillFieldValuePair> prefillData)
        {
            SetupURL();

            //copy it across
            PrefillFieldValuePair[] temp = new PrefillFieldValuePair[prefillData.Count];
            int i = 0;
            foreach (PrefillFieldValuePair ff in prefillData)
            {
                temp[i] = ff;
                i++;
            }


            PatternAllocation patternAllocation = _PODInterface.AllocateNewPatternAndStorePrefillForCurrentRevision(this._CID, this._User, this._EncryptedPassword, formID, keyData, temp);
            return patternAllocation;
        }

        #endregion
        #region Retrieve Pattern Allocation
        #region Documentation
        /// <summary>
        /// <para>This method supports the web service call <code>RetrievePatternAllocation</code> to retrieve key information
        /// about a pattern allocation using the key data as the look up.</para>
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns>Returns the pattern associated with the key</returns>
        #endregion
        public PatternAllocation RetrievePatternAllocation(String keyData)
        {
            SetupURL();
            PatternAllocation patternAllocation = _PODInterface.RetrievePatternAllocation(this._CID, this._User, this._EncryptedPassword, keyData);
            return patternAllocation;
        }
        #endregion
        #region Update Prefill
        #region Documentation
        /// <summary>
        /// <para>This method supports the web service call <code>UpdatePrefill</code> to update the prefill data
        /// stored on the server for each field in a form.</para>
        ///
        /// <para>Storing the prefill against the key on the server simplifies the process of prior population journaling
        /// as prefill data can also easily be retrieved using the key as the pattern as the key. This is especially useful for on-paper
        /// prior population.</para>
        /// </summary>
        /// <param name="keyData">contains user specific key such as JobNumber</param>
        /// <param name="prefillData">contains the prefill field/value pairs.</param>
        /// <returns>Returns the updated pattern allocation</returns>
        #endregion
        public PatternAllocation UpdatePrefill(String keyData, List<PrefillFieldValuePair> prefillData)
        {
            SetupURL();

            PrefillFieldValuePair[] temp = new PrefillFieldValuePair[prefillData.Count];
            int i = 0;
            foreach (PrefillFieldValuePair ff in prefillData)
            {
                temp[i] = ff;
                i++;
            }


            PatternAllocation patternAllocation = _PODInterface.UpdatePrefill(this._CID, this._User, this._EncryptedPassword, keyData, temp);
            return patternAllocation;
        }
        #endregion
        #region Get Prefill Data For Pattern
        #region Documentation
        /// <summary>
        /// <para>This method supports the web service call <code>GetPrefillDataForPattern</code> to get the prefill
        /// from a pattern previously uploaded to the server.</para>
        /// </summary>
        /// <param name="pattern">contains the pattern to retrieve Prefill Data for</param>
        /// <returns>Returns the prefill data for the pattern</returns>
        #endregion
        public PrefillData GetPrefillDataForPattern(String pattern)
        {
            SetupURL();
            PrefillData prefill = _PODInterface.GetPrefillDataForPattern(this._CID, this._User, this._EncryptedPassword, pattern);
            return prefill;
        }
        #endregion
        #region Upload PAD File
        #region Documentation
        /// <summary>
        /// <para>This method supports the web service call <code>UploadPADFile</code> to upload a new pad file.</para>
        /// </summary>
        /// <param name="patterns">contains list of patterns in order (Page,Pattern)</param>
        /// <param name="padFile">contains the full path to the static pad file</param>
        #endregion
        public void UploadPADFile(List<PagePatternPair> patterns, String padFile)
        {
            // Configure our web call
            SetupURL();

            // Open the pad file
            TextReader textReader = File.OpenText(padFile);
            String fileContents = textReader.ReadToEnd();
            textReader.Close();


            PagePatternPair[] temp = new PagePatternPair[patterns.Count];
            for (int i = 0; i < patterns.Count; i++)
            {
                temp[i] = patterns[i];
            }

            // Make the call
            _PODInterface.UploadPadFile(this._CID, this._User, this._EncryptedPassword, temp, fileContents);
        }
        #endregion
        #region List All PAD File
        #region Documentation
        /// <summary>
        /// <para>This method supports the web service call <code>ListAllPADFiles</code> to list all available 
        ///     PAD Files</para>
        /// </summary>
        /// <returns>Returns PAD List</returns>
        #endregion
        public List<String> ListAllPADFiles()
        {
            // Configure our web call
            SetupURL();

            // Make the call
            String[] ids = _PODInterface.ListAllPadFiles(this._CID, this._User, this._EncryptedPassword);
            List<String> result = new List<String>();
            // A null array from the service would throw here; an empty one gives an empty list.
            foreach (String item in ids)
            {
                result.Add(item);
            }

            return result;
        }
        #endregion
        #region Download PAD File
        #region Documentation
        /// <summary>
        /// <para>This method supports the web service call <code>DownloadPad</code> to download a
        ///     PAD File</para>
        /// </summary>
        /// <param name="padFile">contains the name of the pad file to download</param>
        /// <returns>Returns the PAD file contents</returns>
        #endregion
        public String DownloadPADFile(String padFile)
        {
            // Configure our web call
            SetupURL();
            // Make the call
            String pad = _PODInterface.DownloadPad(this._CID, this._User, this._EncryptedPassword, padFile);
            return pad;
        }
        #endregion
        #region Process PGC
        #region Documentation
        /// <summary>
        /// <para>This method supports the web service call <code>ProcessPGC</code> to process PGC file.</para>
        /// </summary>
        /// <param name="pgcFile">contains the full path to the PGC file</param>
        #endregion
        public void ProcessPGC(String pgcFile)
        {
            // Configure our web call
            SetupURL();

            // Open the pgc file
            FileStream fs = File.Open(pgcFile, FileMode.Open);
            byte[] pgcData = new byte[fs.Length];
            fs.Read(pgcData, 0, (int)fs.Length);
            fs.Close();

            // Make the call
            _PODInterface.ProcessPGC(this._CID, this._User, this._EncryptedPassword, pgcData);
        }
        #endregion
        #region Server Business Logic Features
        #region Documentation
        /// <summary>
        /// <para>This method supports the web service call <code>GetServerFeatures</code> to get the features.</para>
        ///
        /// <para>If Compression is enabled, GetSession will automatically use the compressed channel.</para>
        /// </summary>
        /// <returns>ServerFeatures Class</returns>
        #endregion
        public TalroVel.MiForms.Server.ServerFeatures GetFeatures()
        {
            // SetupURL runs first so that the URL compared against the cache is the one built from
            // the current settings.
            SetupURL();
            // Features are fetched at most once per service URL, so repeated GetSession calls
            // don't each cost an extra round trip to the server.
            if (_ServerFeatures == null || _ServerFeaturesURL != this._PODInterface.Url)
            {
                _ServerFeaturesURL = this._PODInterface.Url;
                _ServerFeatures = new TalroVel.MiForms.Server.ServerFeatures();
                // A failed call still leaves a new features object with Compression false, cached
                // against this URL, so later calls won't retry until the URL changes.
                try
                {
                    string features = _PODInterface.GetFeatures(this._CID, this._User, this._EncryptedPassword);
                    // Compression is switched on only when the returned feature string contains
                    // this exact marker; any other content leaves it off.
                    if (features.Contains("^COMPRESSION"))
                    {
                        _ServerFeatures.Compression = true;
                    }
                }
                catch
                {
                    //ignore
                }
            }
            return _ServerFeatures;
        }

        #endregion
        #region Get Session
        #region Documentation
        /// <summary>
        /// <para>This method supports the web service call <code>GetSession</code> to get a existing previously completed POD Event.</para>
        ///
        /// <para>If Compression is enabled the data is retrieved compressed via GetSession_Compressed.</para>
        /// </summary>
        /// <returns>The session content</returns>
        #endregion
        public String GetSession(int sessionID)
        {
            // The compressed channel is used only when the client asks for it and the server
            // reports support; otherwise the plain call is made.
            if (this._UseCompression && GetFeatures().Compression)
            {
                return GetSession_Compressed(sessionID);
            }

            SetupURL();
            return _PODInterface.GetSession(this._CID, this._User, this._EncryptedPassword, sessionID);
        }

        private String GetSession_Compressed(int sessionID)
        {
            SetupURL();
            byte[] compressedData = _PODInterface.GetSession_Compressed(this._CID, this._User, this._EncryptedPassword, sessionID);

            MemoryStream compressedStream = new MemoryStream(compressedData);
            MemoryStream decompressedStream = new MemoryStream();

            // Closing the gzip stream also closes the wrapped compressed memory stream.
            System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(compressedStream, System.IO.Compression.CompressionMode.Decompress);
            byte[] buffer = new byte[65535];
            int bytesRead = 1;
            while (bytesRead > 0)
            {
                // Reading stops at the first zero-byte read, the end of the gzip stream; partial
                // reads are appended as they come.
                bytesRead = gzip.Read(buffer, 0, 65535);
                if (bytesRead > 0)
                {
                    decompressedStream.Write(buffer, 0, bytesRead);
                }
            }

            gzip.Close();

            // The decompressed bytes are read as UTF-16, so the server's compressed payload must
            // be Unicode-encoded text. GetBuffer can be longer than the data, hence the explicit
            // length.
            String xml = System.Text.Encoding.Unicode.GetString(decompressedStream.GetBuffer(), 0, (int)decompressedStream.Length);
            decompressedStream.Close();
            decompressedStream = null;
            buffer = null;
            compressedData = null;

            return xml;
        }
        #endregion
        #endregion
    }
}
