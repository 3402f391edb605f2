using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Net;
using System.IO;
using System.IO.Compression;
using TalroVel.MiForms.Server.Exceptions;
using System.Web.Services.Protocols;


namespace TalroVel.MiForms.Server
{
    [Obsolete("This class has been supersceded by the WebserviceInterfaceEx class. While the function calls in this class remain live for now, it is advised to use the new class as more information about failures is returned and all future functionality will only be contained in that class.")]
    public sealed class WebserviceInterface : IDisposable
    {

        #region Server Values.
        /// <summary>
        /// This is the URL/domain of the MiForms server.
        /// </summary>
        public string Server { get { return _Server; } set { _Server = value; } }
        private string _Server = "";

        /// <summary>
        /// This is the port of the MiForms server.  The default value is 80.
        /// </summary>
        public int Port { get { return _Port; } set { _Port = value; } }
        private int _Port = 80;

        private bool _SSL;

        /// <summary>
        /// This value represents whether the SSL (Secure Sockets Layer) protocol will be
        /// used to communicate to the server when a web call is made.
        /// </summary>
        public bool SSL { get { return _SSL; } set { _SSL = value; } }

        /// <summary>
        /// This value represents the URL segment that appears before the ServerInterface.asmx
        /// web service call.  The default value is MFS.
        /// </summary>
        public string URLPrefix { get { return _URLPrefix; } set { _URLPrefix = value; } }
        private string _URLPrefix = "MFS";


        /// <summary>
        /// This value represents the amount of time to wait for a response from the web service
        /// call before cancelling the call, and triggering an exception.  The default is 90 seconds.
        /// </summary>
        public int Timeout { get { return _Timeout; } set { _Timeout = value; } }
        private int _Timeout = 90;

        /// <summary>
        /// This value represents whether the system's default proxy (if any is configured) will be used.
        /// </summary>
        public bool UseDefaultProxySettings { get { return _UseDefaultProxySettings; } set { _UseDefaultProxySettings = value; } }
        private bool _UseDefaultProxySettings = true;

        /// <summary>
        /// This value represents the proxy server that will be used to communicate with the MiForms server.
        /// This can be a domain name or IP address as a string.
        /// </summary>
        public string ProxyServer { get { return _ProxyServer; } set { _ProxyServer = value; } }
        private string _ProxyServer = "";

        /// <summary>
        /// This value represents the proxy port that will be used to communicate with the MiForms server.
        /// </summary>
        public int ProxyPort { get { return _ProxyPort; } set { _ProxyPort = value; } }
        int _ProxyPort = 0;

        /// <summary>
        /// This value represents the username that will be used to connect to the proxy server.
        /// </summary>
        public string ProxyUsername { get { return _ProxyUsername; } set { _ProxyUsername = value; } }
        private string _ProxyUsername = "";

        /// <summary>
        /// This value represents the password that will be used to connect to the proxy server.
        /// </summary>
        public string ProxyPassword { get { return _ProxyPassword; } set { _ProxyPassword = value; } }
        private string _ProxyPassword = "";

        /// <summary>
        /// Determines whether compression will be used during file transfers (Default is True)
        /// </summary>
        public bool UseCompression { get { return _UseCompression; } set { _UseCompression = value; } }
        private bool _UseCompression = true;

        /// <summary>
        /// This is the actual web service interface.
        /// </summary>
        ServerInterface _ServerInterface = new ServerInterface();

        /// <summary>
        /// This value represents the username that will be supplied to any subsequent web service call.
        /// </summary>
        public string User { get { return _User; } set { _User = value; } }
        private string _User = "";

        private string _CID = "";
        public string CustomerName { get { return _CID; } set { _CID = value; } }


        /// <summary>
        /// This value represents the password that will be supplied to any subsequent web service call.
        /// </summary>
        public string Password
        {
            get { return _Password; }
            set
            {
                _Password = value;
                _EncryptedPassword = Encryption.EncryptPassword(_Password);
                _EncryptedPassword = Convert.ToBase64String(Encoding.UTF8.GetBytes(_EncryptedPassword));
            }
        }

        private string _Password = "";
        private string _EncryptedPassword = "";

        #endregion  // Server Values.
        #region Server Functions.

        public WebserviceInterface() { }

        /// <summary>
        /// This function is called when any web service call is made to set all of the communication parameters.
        /// </summary>
        private void SetupURL()
        {
            string strURLType;
            if (_SSL) { strURLType = "https://"; }
            else { strURLType = "http://"; }

            string strFullURL;

            // Setup the URL to connect to.
            if (string.IsNullOrEmpty(_Server))
            {
                strFullURL = strURLType + "localhost";
            }
            else
            {
                strFullURL = strURLType + _Server;
            }

            if (_Port != 80) { strFullURL = strFullURL + ":" + _Port.ToString(); }
            strFullURL = strFullURL + "/";
            strFullURL = strFullURL + _URLPrefix;
            strFullURL = strFullURL + "/ServerInterface.asmx";

            _ServerInterface.Url = strFullURL;
            _ServerInterface.Timeout = _Timeout * 1000;

            // Setup the proxy if it is to be used.
            if (!_UseDefaultProxySettings || !string.IsNullOrEmpty(_ProxyUsername))
            {
                IWebProxy myProxy = null;
                if (_UseDefaultProxySettings)
                    myProxy = WebRequest.DefaultWebProxy;
                else
                {
                    myProxy = new WebProxy(_ProxyServer, _ProxyPort);
                }
                if (!string.IsNullOrEmpty(_ProxyUsername))
                {
                    ICredentials myCredentials = new NetworkCredential(_ProxyUsername, _ProxyPassword);
                    myProxy.Credentials = myCredentials;
                }
                _ServerInterface.Proxy = myProxy;
            }
            else
                _ServerInterface.Proxy = WebRequest.DefaultWebProxy;

        }

        /// <summary>
        /// This function verifies the that server is running and configured correctly.
        /// </summary>
        public bool VerifyServer(out Exception ex)
        {
            try
            {
                SetupURL();
                ex = null;
                return _ServerInterface.VerifyServer(_CID);
            }
            catch(Exception ex2)
            {
                ex = ex2;
                return false;
            }
        }

        /// <summary>
        /// This function verifies that the username and password is correct, as well as the linkage to the
        /// form template revision.  Since all other functions have this login information
        /// in the parameter list, this function is specifically useful when downloading individual session files.
        /// </summary>
        public void VerifyLogin()
        {
            SetupURL();
            _ServerInterface.VerifyLogin(_CID, _User, _EncryptedPassword);
        }

        /// <summary>
        /// This function is used to upload a form template to the MiForms server.  Should the form already
        /// exist on the server, then the revision number will automatically be changed to the revision of
        /// the form template on the server, plus 1.  The original form revision is returned by the call.
        /// The formTemplateXML may require a password.
        /// </summary>
        public int UploadFormTemplate(string formTemplateXML)
        {
            SetupURL();
            return _ServerInterface.UploadFormTemplate(_CID, _User, _EncryptedPassword, formTemplateXML);
        }

        /// <summary>
        /// This function will return all of the form templates that are accessible to the user. The FormTemplateDescription
        /// class contains partial information about a specific form and its latest revision. This function is required
        /// ahead of the GetFormTemplateRevision call.
        /// </summary>
        public FormTemplateDescription[] GetFormTemplatesForUser()
        {
            SetupURL();
            return _ServerInterface.GetFormTemplatesForUser(_CID, _User, _EncryptedPassword);
        }

        /// <summary>
        /// This function will return a specific FormTemplateDescription for a form ID and revision.
        /// This function is redundant to what can be obtained in the GetFormTemplatesForUser call.
        /// </summary>
        public FormTemplateDescription GetFormTemplateRevisionDescription(string formID, int revision)
        {
            SetupURL();
            return _ServerInterface.GetFormTemplateRevisionDescription(_CID, _User, _EncryptedPassword, formID, revision);
        }

        /// <summary>
        /// Returns the size of the specified FormTemplate in the RevisionNumber provided. Doing this and using the Extended Piece calls
        /// </summary>
        public int GetFormTemplateRevisionSize(string formID, int revision)
        {
            SetupURL();
            return _ServerInterface.GetFormTemplateRevisionSize(_CID, _User, _EncryptedPassword, formID, revision);
        }

        /// <summary>
        /// This function returns the XML for a specific FormTemplateRevision.
        /// </summary>
        public string GetFormTemplateRevision(string formID, int revision)
        {
            if (_UseCompression && GetFeatures().Compression)
            {
                return GetFormTemplateRevision_Compressed(formID, revision);
            }
            SetupURL();
            return _ServerInterface.GetFormTemplateRevision(_CID, _User, _EncryptedPassword, formID, revision);
        }

        private string GetFormTemplateRevision_Compressed(string formID, int revision)
        {
            SetupURL();
            byte[] buffer = _ServerInterface.GetFormTemplateRevision_Compressed(_CID, _User, _EncryptedPassword, formID, revision);
            
            MemoryStream ms = new MemoryStream(buffer);
            MemoryStream outstream = new MemoryStream();

            GZipStream gzip = new GZipStream(ms, CompressionMode.Decompress);

            byte[] readBuffer = new byte[65535];
            int n = 1;
            while (n > 0)
            {
                n = gzip.Read(readBuffer, 0, 65535);
                if (n > 0)
                {
                    outstream.Write(readBuffer, 0, n);
                }
            }

            gzip.Close();

            string s = Encoding.Unicode.GetString(outstream.GetBuffer(), 0, (int)outstream.Length);
            outstream.Close();
            outstream = null;
            readBuffer = null;
            buffer = null;

            return s;
        }

        public byte[] GetRelatedFile(int relatedFileID)
        {
            if (_UseCompression && GetFeatures().Compression)
            {
                return GetRelatedFile_Compressed(relatedFileID);
            }
            SetupURL();
            return _ServerInterface.GetRelatedFile(_CID, _User, _EncryptedPassword, relatedFileID);
        }

        private byte[] GetRelatedFile_Compressed(int relatedFileID)
        {
            SetupURL();
            byte[] buffer = _ServerInterface.GetRelatedFile_Compressed(_CID, _User, _EncryptedPassword, relatedFileID);
            
            MemoryStream ms = new MemoryStream(buffer);
            MemoryStream outstream = new MemoryStream();

            GZipStream gzip = new GZipStream(ms, CompressionMode.Decompress);

            byte[] readBuffer = new byte[65535];
            int n = 1;
            while (n > 0)
            {
                n = gzip.Read(readBuffer, 0, 65535);
                if (n > 0)
                {
                    outstream.Write(readBuffer, 0, n);
                }
            }

            gzip.Close();

            byte[] buf = new byte[outstream.Length];
            Array.Copy(outstream.GetBuffer(), buf, outstream.Length);
            outstream.Close();
            outstream = null;

            return buf;
        }

        private string GetFormTemplateRevision_Compressed(string formID, int revision, int startPos, int length)
        {
            SetupURL();
            byte[] buffer = _ServerInterface.GetFormTemplateRevisionPiece_Compressed(_CID, _User, _EncryptedPassword, formID, revision, startPos, length);
            
            MemoryStream ms = new MemoryStream(buffer);
            MemoryStream outstream = new MemoryStream();

            GZipStream gzip = new GZipStream(ms, CompressionMode.Decompress);

            byte[] readBuffer = new byte[65535];
            int n = 1;
            while (n > 0)
            {
                n = gzip.Read(readBuffer, 0, 65535);
                if (n > 0)
                {
                    outstream.Write(readBuffer, 0, n);
                }
            }

            gzip.Close();

            string s = Encoding.Unicode.GetString(outstream.GetBuffer(), 0, (int)outstream.Length);
            outstream.Close();
            outstream = null;
            readBuffer = null;
            buffer = null;

            return s;
        }

        /// <summary>
        /// This function returns a portion of the form template.  Normally, this is not used, instead the
        /// GetFormTemplateRevision function is used since most of the time only one form template should be
        /// downloaded (the files are small).  However, file synchronization to a mobile device where bandwidth
        /// is a concern can utilize this function. This function makes the next two functions' calls unnecessary.
        /// </summary>
        /// <param name="formID">The form's/Template's ID</param>
        /// <param name="revision">The form's/Template's revision to download</param>
        /// <param name="startPos">The starting position of the bytes to download from the server</param>
        /// <param name="length">The numbers of bytes to download from the staring position.</param>
        public string GetFormTemplateRevision(string formID, int revision, int startPos, int length)
        {
            if (_UseCompression && GetFeatures().Compression)
            {
                return GetFormTemplateRevision_Compressed(formID, revision, startPos, length);
            }

            SetupURL();
            return _ServerInterface.GetFormTemplateRevisionPiece(_CID, _User, _EncryptedPassword, formID, revision, startPos, length);
        }

        /// <summary>
        /// This function returns a background image for a particular page. If the revision doesn't exist, then nothing will be returned
        /// (meaning the byte array will be empty). Resolution is represented in dots per inch.
        /// </summary>
        public byte[] GetFormTemplatePageBackgroundImage(string formID, int revision, int page, double resolution)
        {
            if (_UseCompression && GetFeatures().Compression)
            {
                return GetFormTemplatePageBackgroundImage_Compressed(formID, revision, page, resolution);
            }

            SetupURL();
            return _ServerInterface.GetFormTemplatePageBackgroundImage(_CID, _User, _EncryptedPassword, formID, revision, page, resolution);
        }

        private byte[] GetFormTemplatePageBackgroundImage_Compressed(string formID, int revision, int page, double resolution)
        {
            SetupURL();
            byte[] buffer = _ServerInterface.GetFormTemplatePageBackgroundImage_Compressed(_CID, _User, _EncryptedPassword, formID, revision, page, resolution);
            MemoryStream ms = new MemoryStream(buffer);
            MemoryStream outstream = new MemoryStream();

            GZipStream gzip = new GZipStream(ms, CompressionMode.Decompress);

            byte[] readBuffer = new byte[65535];
            int n = 1;
            while (n > 0)
            {
                n = gzip.Read(readBuffer, 0, 65535);
                if (n > 0)
                {
                    outstream.Write(readBuffer, 0, n);
                }
            }
            gzip.Close();
            byte[] buf = new byte[outstream.Length];
            Array.Copy(outstream.GetBuffer(), buf, outstream.Length);
            outstream.Close();
            outstream = null;

            return buf;
        }

        /// <summary>
        /// This function will upload a session XML for storage on the server.  The return value is the ID associated with the server -- which is
        /// primarily to be used by file synchronization in the event that the external SessionID is colliding with another session on the server.
        /// </summary>
        public string UploadSession(string sessionXML)
        {
            if (_UseCompression && GetFeatures().Compression)
            {
                return UploadSession_Compressed(sessionXML);
            }
            SetupURL();
            return _ServerInterface.UploadSession(_CID, _User, _EncryptedPassword, sessionXML);
        }

        /// <summary>
        /// This function will upload a session XML for storage on the server.  The return value is the ID associated with the server -- which is
        /// primarily to be used by file synchronization in the event that the external SessionID is colliding with another session on the server.
        /// </summary>
        private string UploadSession_Compressed(string sessionXML)
        {
            SetupURL();

            MemoryStream outstream = new MemoryStream();
            GZipStream gzip = new GZipStream(outstream, CompressionMode.Compress, true);
            byte[] thebytes = Encoding.Unicode.GetBytes(sessionXML);
            gzip.Write(thebytes, 0, thebytes.Length);
            gzip.Close();

            byte[] buf = new byte[outstream.Length];
            Array.Copy(outstream.GetBuffer(), buf, outstream.Length);

            return _ServerInterface.UploadSession_Compressed(_CID, _User, _EncryptedPassword, buf);
        }

        /// <summary>
        /// This function confirms to the server that the session has been properly downloaded.
        /// </summary>
        public void ConfirmUploadedSession(string serverSessionID)
        {
            SetupURL();
            _ServerInterface.ConfirmUploadedSession(_CID, _User, _EncryptedPassword, serverSessionID);
        }

        /// <summary>
        /// This function gets all of the session descriptions for all of the active Sessions that are accessible to the user.
        /// </summary>
        public SessionDescription[] GetActiveSessionsForUser()
        {
            SetupURL();
            return _ServerInterface.GetActiveSessionsForUser(_CID, _User, _EncryptedPassword);
        }

        /// <summary>
        /// Locks the session so no one else can work on it.
        /// If the session is in use, this function will throw an exception.
        /// </summary>
        public void LockSession(string sessionID)
        {
            SetupURL();
            _ServerInterface.LockSession(_CID, _User, _EncryptedPassword, sessionID);

        }

        /// <summary>
        /// Unlocks a session that may have been previously locked.
        /// </summary>
        public void UnlockSession(string sessionID)
        {
            SetupURL();
            _ServerInterface.UnlockSession(_CID, _User, _EncryptedPassword, sessionID);
        }

        /// <summary>
        /// Retrieves a thumbnail to the first page of a session.  This function definitely doesn't retrieve
        /// an entire session from the server, just this small image.
        /// </summary>
        public byte[] GetSessionThumbnail(string sessionID, int page)
        {
            SetupURL();
            return _ServerInterface.GetSessionThumbnail(_CID, _User, _EncryptedPassword, sessionID, page);
        }

        public List<byte[]> GetSessionThumbnails(List<string> sessionIDs, int page)
        {
            SetupURL();
            string[] list = new string[sessionIDs.Count];
            for (int i = 0; i < sessionIDs.Count; i++)
            {
                list[i] = sessionIDs[i];
            }
            byte[][] thumbnails = _ServerInterface.GetSessionThumbnails(_CID, _User, _EncryptedPassword, list, page);
            List<byte[]> returnList = new List<byte[]>();
            if (thumbnails != null)
            {
                foreach (byte[] b in thumbnails)
                {
                    returnList.Add(b);
                }
            }
            return returnList;

        }

        /// <summary>
        /// This will return the size of the Session specified by sessionID. It will be one less than it's
        /// actual length due to the way JAVA bytes are passed. You will need the full length to make sure you have
        /// the entire file. Doing this and using the Extended Piece calls
        /// </summary>
        public int GetSessionSize(string sessionID)
        {
            SetupURL();
            return _ServerInterface.GetSessionSize(_CID, _User, _EncryptedPassword, sessionID);
        }

        /// <summary>
        /// This function will download a session XML from the server.  This SessionID can either be the
        /// server's ID or the xternal session ID identified on the mobile device.  If that external
        /// session ID is not unique within the server, then there will likely be conflits in the synchronization.
        /// </summary>
        public string GetSession(string sessionID)
        {
            if (_UseCompression && GetFeatures().Compression)
            {
                return GetSession_Compressed(sessionID);
            }
            SetupURL();
            return _ServerInterface.GetSession(_CID, _User, _EncryptedPassword, sessionID);
        }

        private string GetSession_Compressed(string sessionID)
        {
            SetupURL();
            byte[] buffer = _ServerInterface.GetSession_Compressed(_CID, _User, _EncryptedPassword, sessionID);
            
            MemoryStream ms = new MemoryStream(buffer);
            MemoryStream outstream = new MemoryStream();

            GZipStream gzip = new GZipStream(ms, CompressionMode.Decompress);

            byte[] readBuffer = new byte[65535];
            int n = 1;
            while (n > 0)
            {
                n = gzip.Read(readBuffer, 0, 65535);
                if (n > 0)
                {
                    outstream.Write(readBuffer, 0, n);
                }
            }

            gzip.Close();

            string s = Encoding.Unicode.GetString(outstream.GetBuffer(), 0, (int)outstream.Length);
            outstream.Close();
            outstream = null;
            readBuffer = null;
            buffer = null;

            return s;
        }

        private string GetSession_Compressed(string sessionID, int startPos, int length)
        {
            SetupURL();
            byte[] buffer = _ServerInterface.GetSessionPiece_Compressed(_CID, _User, _EncryptedPassword, sessionID, startPos, length);
            MemoryStream ms = new MemoryStream(buffer);
            MemoryStream outstream = new MemoryStream();

            GZipStream gzip = new GZipStream(ms, CompressionMode.Decompress);

            byte[] readBuffer = new byte[65535];
            int n = 1;
            while (n > 0)
            {
                n = gzip.Read(readBuffer, 0, 65535);
                if (n > 0)
                {
                    outstream.Write(readBuffer, 0, n);
                }
            }
            gzip.Close();

            string s = Encoding.Unicode.GetString(outstream.GetBuffer(), 0, (int)outstream.Length);
            outstream.Close();
            outstream = null;
            readBuffer = null;
            buffer = null;

            return s;
        }

        /// <summary>
        /// As with other downloading calls for this interface, this function was designed to eliminate the
        /// GetSessionSize and GetSessionPieceCount functions.  Often times, an actual session file may be
        /// large and the use of this function can help retreive the file in chunks.  However, because of
        /// overhead the standard GetSession call may be more efficient.
        /// </summary>
        public string GetSession(string sessionID, int startPos, int length)
        {
            if (_UseCompression && GetFeatures().Compression)
            {
                return GetSession_Compressed(sessionID, startPos, length);
            }
            else
            {
                SetupURL();
                return _ServerInterface.GetSessionPiece(_CID, _User, _EncryptedPassword, sessionID, startPos, length);
            }

        }

        /// <summary>
        /// This function gets a list of all possible users on the server.
        /// </summary>
        public string[] GetUsers()
        {
            SetupURL();
            return _ServerInterface.GetUsers(_CID, _User, _EncryptedPassword);
        }

        /// <summary>
        /// This function gets a list of all possible groups on the server.
        /// </summary>
        public string[] GetGroups()
        {
            SetupURL();
            return _ServerInterface.GetGroups(_CID, _User, _EncryptedPassword);
        }

        /// <summary>
        /// This function determines whether a user is permitted to change their password
        /// </summary>
        public bool AllowPasswordChanges()
        {
            SetupURL();
            return _ServerInterface.AllowPasswordChanges(_CID);
        }

        /// <summary>
        /// This function changes the user's password
        /// </summary>
        public void ChangePassword(string newPassword)
        {
            SetupURL();
            _ServerInterface.ChangePassword(_CID, _User, _EncryptedPassword, Convert.ToBase64String(Encoding.UTF8.GetBytes(Encryption.EncryptPassword(newPassword))));
        }

        /// <summary>
        /// This function determines whether a user has administrator privileges.
        /// </summary>
        public bool IsAdmin()
        {
            SetupURL();
            return _ServerInterface.IsAdmin(_CID, _User, _EncryptedPassword);
        }

        /// <summary>
        /// This function gets a list of groups that the user is listed in.
        /// </summary>
        public string[] GetGroupsForUser()
        {
            SetupURL();
            return _ServerInterface.GetGroupsForUser(_CID, _User, _EncryptedPassword);
        }

        /// <summary>
        /// This function gets a list of all demographic fields used for user data.
        /// </summary>
        public DemographicField[] GetUserDemographicFields()
        {
            SetupURL();
            return _ServerInterface.GetUserDemographicFields(_CID, _User, _EncryptedPassword);
        }

        /// <summary>
        /// This function gets a list of all demographic fields used for group data.
        /// </summary>
        public DemographicField[] GetGroupDemographicFields()
        {
            SetupURL();
            return _ServerInterface.GetGroupDemographicFields(_CID, _User, _EncryptedPassword);
        }

        /// <summary>
        /// This function adds the user to the server.
        /// </summary>
        public void AddUser(string newUserName, string newUserPassword, string newUserFirstName, string newUserMiddleName,
                            string newUserLastName, DemographicField[] newUserDemographics, string[] newUserGroups)
        {
            string strPassword = null;

            SetupURL();
            strPassword = Encryption.EncryptPassword(newUserPassword);
            strPassword = Convert.ToBase64String(Encoding.UTF8.GetBytes(strPassword));
            _ServerInterface.AddUser(_CID, _User, _EncryptedPassword, newUserName, strPassword, newUserFirstName,
                                     newUserMiddleName,
                                     newUserLastName, newUserDemographics, newUserGroups);
        }


        /// <summary>
        /// This function adds a group to the server.
        /// </summary>
        public void AddGroup(string groupName, DemographicField[] groupDemographics, List<string> privilegeList, List<string> userList, List<string> templateList)
        {
            SetupURL();
            
            string[] _privlist = new string[privilegeList.Count];
            for (int i = 0; i < privilegeList.Count; i++)
            {
                _privlist[i] = privilegeList[i];
            }
            string[] _userlist = new string[userList.Count];
            for (int i = 0; i < userList.Count; i++)
            {
                _userlist[i] = userList[i];
            }
            string[] _templatelist = new string[templateList.Count];
            for (int i = 0; i < templateList.Count; i++)
            {
                _templatelist[i] = templateList[i];
            }            
            
            _ServerInterface.AddGroup(_CID, _User, _EncryptedPassword, groupName, groupDemographics, _privlist, _userlist, _templatelist);   
        }

        public bool LicenseUpdate_Supported()
        {
            SetupURL();
            return _ServerInterface.LicenseUpdate_Supported(_CID, _User, _EncryptedPassword);
        }

        public DateTime LicenseUpdate_Expiration()
        {
            SetupURL();
            return _ServerInterface.LicenseUpdate_Expiration(_CID, _User, _EncryptedPassword);
        }

        // Returns  string version of license. Use Pipe character to separate each end point result
        // PIPE shall be CHR(1) so that it is not ambiguous with XML Data 
        public string LicenseUpdate_GetLicense()
        {
            SetupURL();
            return _ServerInterface.LicenseUpdate_GetLicense(_CID, _User, _EncryptedPassword);
        }

        public bool ClientUpdate_Supported()
        {
            SetupURL();
            return _ServerInterface.ClientUpdate_Supported(_CID, _User, _EncryptedPassword);
        }

        public string ClientUpdate_Version()
        {
            SetupURL();
            return _ServerInterface.ClientUpdate_Version(_CID, _User, _EncryptedPassword);
        }

        static private ServerFeatures _ServerFeatures = null;
        static private string _ServerFeaturesURL = "";
        public ServerFeatures GetFeatures()
        {
            SetupURL();
            
            if (_ServerFeatures == null || _ServerFeaturesURL != _ServerInterface.Url)
            {
                _ServerFeaturesURL = _ServerInterface.Url;
                _ServerFeatures = new ServerFeatures();
                try
                {
                    string s = _ServerInterface.GetFeatures(_CID, _User, _EncryptedPassword);
                    if (s.Contains("^COMPRESSION")) { _ServerFeatures.Compression = true; }   
                }
                catch (Exception)
                {
                }
            }
            return _ServerFeatures;
        }

        public byte[] CheckConnection(byte[] inData)
        {
            SetupURL();
            return _ServerInterface.CheckConnection(_CID, _User, _EncryptedPassword, inData);
        }

        public void ChangeSessionQueue(string externalSessionID, string newQueue, string details)
        {
            SetupURL();
            _ServerInterface.ChangeSessionQueue(_CID, _User, _EncryptedPassword, externalSessionID, newQueue, details);
        }


        public DateTime AgentConfig_Date()
        {
            SetupURL();
            return _ServerInterface.AgentConfig_Date(_CID, _User, _EncryptedPassword);
        }

        public string AgentConfig_Get()
        {
            SetupURL();
            return _ServerInterface.AgentConfig_Get(_CID, _User, _EncryptedPassword);
        }
        /// <summary>
        /// http://localhost/MFS/WindowsClients/WindowsClient.msi
        /// </summary>
        public void ClientUpdate_GetClient(string strFile)
        {
            SetupURL();
            
            string clientPath = "";
            clientPath = _ServerInterface.ClientUpdate_GetClientURL(_CID, _User, _EncryptedPassword);

            string url = "http";
            if (_SSL) { url = url + "s"; }
            url = url + "://";
            url = url + _Server;
            url = url + ":";
            url = url + _Port;
            url = url + "/";
            url = url + _URLPrefix ;
            url = url + "/" ;
            url = url + clientPath;

            WebClient wc = new WebClient();
            if (!string.IsNullOrEmpty(_CID)) { wc.QueryString.Add("CustomerName", _CID); }
            wc.QueryString.Add("Username", _User);
            wc.QueryString.Add("Password", _EncryptedPassword);
            wc.DownloadFile(url, strFile);
       }

        public static string TranslateError(Exception ex)
        {
            string strError;
            if (ex is UserLockedException) { return ex.Message; } 
            else if (ex is SoapException || ex.InnerException is SoapException )
            {
                strError = ex.Message.Replace("System.Web.Services.Protocols.SoapException: ", "");
                if (strError.Contains("--->"))
                {
                    strError = strError.Substring(0, strError.IndexOf("--->", StringComparison.OrdinalIgnoreCase));
                }
                else if (ex.InnerException != null)
                {
                    strError = ex.InnerException.Message.Replace("System.Web.Services.Protocols.SoapException: ", "");
                    if (strError.Contains("--->")) { strError = strError.Substring(0, strError.IndexOf("--->", StringComparison.OrdinalIgnoreCase)); }
                }

                return strError;
            }



            if(ex.Message.Length > 255) { return ex.Message.Substring(0, 255); }
            return ex.Message;

        }

        public void Dispose()
        {
            if (_ServerInterface != null)
            {
                _ServerInterface.Dispose();
                _ServerInterface = null;
            }
        }
        #endregion  // Server Functions.

    }
}
