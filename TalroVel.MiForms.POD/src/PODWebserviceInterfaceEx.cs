/*
 * Wraps each call of a PODInterfaceEx web service proxy so that it returns a PODServerResponse
 * instead of throwing. Every public method first rebuilds the proxy's URL, timeout and proxy
 * settings from the inherited _NetworkSettings through SetupURL. It then forwards its arguments,
 * mostly along with the inherited Credentials, and routes any exception through HandleException
 * into a failed response. Some methods prepare the payload locally first: prefill lists are copied
 * into arrays, PAD files are read as text and PGC files as bytes. GetSession can switch to a
 * compressed transfer and unpacks the result before returning it.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Net;
using TalroVel.MiForms.Server;
using TalroVel.MiForms.Server.Error;

namespace TalroVel.MiForms.POD
{
    public class PODWebserviceInterfaceEx : WebserviceInterfaceEx
    {
        /// <summary>
        /// Every call uses this one proxy instance. SetupURL overwrites its Url, Timeout and Proxy
        /// before each use, so settings changed between calls take effect on the next call.
        /// </summary>
        private PODInterfaceEx _PODInterfaceEx = new PODInterfaceEx();

        private void SetupURL()
        {
            StringBuilder returnString = new StringBuilder();
            if (_NetworkSettings.SSL)
                returnString.Append("https://");
            else
                returnString.Append("http://");
            if (string.IsNullOrEmpty(_NetworkSettings.Server))
                returnString.Append("localhost");
            else
                returnString.Append(_NetworkSettings.Server);
            // The port is left out only when it equals 80. This check does not look at SSL, so an
            // https address on port 443 still gets ":443" appended.
            if (_NetworkSettings.Port != 80)
            {
                returnString.Append(":");
                returnString.Append(_NetworkSettings.Port.ToString());
            }
            returnString.Append("/");
            returnString.Append(_NetworkSettings.URLPrefix);
            returnString.Append("/PODInterfaceEx.asmx");

            _PODInterfaceEx.Url = returnString.ToString();
            // The Timeout setting is multiplied by 1000 before it is handed to the proxy, so a
            // setting of 30 becomes 30000.
            _PODInterfaceEx.Timeout = _NetworkSettings.Timeout * 1000;

            // A custom proxy is built when custom proxy settings are chosen or proxy
            // credentials are given. Otherwise the default proxy is used.
            if (!_NetworkSettings.UseDefaultProxySettings || !string.IsNullOrEmpty(_NetworkSettings.ProxyUsername))
            {
                IWebProxy proxyObject = null;
                // If default settings are chosen and this branch is reached, a proxy username was
                // given, so the credentials below are attached to the object
                // WebRequest.DefaultWebProxy returns rather than to a new proxy.
                if (_NetworkSettings.UseDefaultProxySettings)
                    proxyObject = WebRequest.DefaultWebProxy;
                else
                    proxyObject = new WebProxy(_NetworkSettings.ProxyServer, _NetworkSettings.ProxyPort);
                if (!string.IsNullOrEmpty(_NetworkSettings.ProxyUsername))
                {
                    ICredentials credentials = new NetworkCredential(_NetworkSettings.ProxyUsername,
                        _NetworkSettings.ProxyPassword);
                    proxyObject.Credentials = credentials;
                }
                _PODInterfaceEx.Proxy = proxyObject;
            }
            else
                _PODInterfaceEx.Proxy = WebRequest.DefaultWebProxy;
        }

        #region Error Handling

        /// <summary>
        /// Turns any exception into a response with Success false. A WebException becomes a
        /// NetworkError that also keeps the WebException's Status. Anything else, such as a missing
        /// local file or a non-numeric session ID, becomes an InternalError. Both wrap the original
        /// exception in a ServerException.
        /// </summary>
        private PODServerResponse HandleException(Exception ex)
        {
            PODServerResponse returnData = new PODServerResponse();
            returnData.Success = false;

            System.Net.WebException webex = ex as System.Net.WebException;
            if (webex != null)
            {
                NetworkError error = new NetworkError();
                error.Exception = new ServerException(ex);
                returnData.Error = error;
                error.Status = webex.Status;
            }
            else
            {
                InternalError error = new InternalError();
                error.Exception = new ServerException(ex);
                returnData.Error = error;
            }
            return returnData;
        }

        #endregion

        public PODServerResponse GetPatternQueueXML()
        {
            try
            {
                // SetupURL is called inside the try, so an exception while building the URL or
                // proxy also comes back as a failed response instead of escaping to the caller.
                SetupURL();
                return _PODInterfaceEx.GetPatternQueueXML(Credentials);
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        public PODServerResponse IsSessionLeading(string anotoResplitFile)
        {
            try
            {
                SetupURL();
                return _PODInterfaceEx.IsSessionLeading(anotoResplitFile, Credentials);
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        public PODServerResponse RemoveDocksOnSession(string anotoResplitFile)
        {
            try
            {
                SetupURL();
                return _PODInterfaceEx.RemoveDocksOnSession(anotoResplitFile, Credentials);
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        public PODServerResponse GetPreviousSessionID(string anotoResplitFile)
        {
            try
            {
                SetupURL();
                return _PODInterfaceEx.GetPreviousSessionID(anotoResplitFile, Credentials);
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        public PODServerResponse AddNewDocking(List<string> patternList, string penID, string machineName, string anotoInkFile)
        {
            try
            {
                SetupURL();
                return _PODInterfaceEx.AddNewDocking(Credentials, patternList, penID, machineName, anotoInkFile);
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        public PODServerResponse GetAnotoInkFileNameByDock(string dockingName)
        {
            try
            {
                SetupURL();
                return _PODInterfaceEx.GetAnotoInkFileNameByDock(Credentials, dockingName);
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        public PODServerResponse PODEnabled()
        {
            try
            {
                SetupURL();
                // This is the only call in the class that passes no Credentials to the service.
                return _PODInterfaceEx.PODEnabled();
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        public PODServerResponse AllocateNewPatternAndStorePrefill(string formID, int formRevision, string keyData, PrefillFieldValuePair[] prefillData)
        {
            try
            {
                SetupURL();
                return _PODInterfaceEx.AllocateNewPatternAndStorePrefill(Credentials, formID, formRevision, keyData, prefillData);
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        public PODServerResponse AllocateNewPatternAndStorePrefillForCurrentRevision(string formID, string keyData, List<PrefillFieldValuePair> prefillData)
        {
            try
            {
                SetupURL();
                // The list is copied item by item into an array of the same size for the service
                // call. An empty list sends an empty array, and a null list throws on Count and
                // comes back as an InternalError.
                PrefillFieldValuePair[] data = new PrefillFieldValuePair[prefillData.Count];
                int count = 0;
                foreach (PrefillFieldValuePair item in prefillData)
                {
                    data[count] = item;
                    count++;
                }
                return _PODInterfaceEx.AllocateNewPatternAndStorePrefillForCurrentRevision(Credentials, formID, keyData, data);
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        public PODServerResponse RetrievePatternAllocation(string keyData)
        {
            try
            {
                SetupURL();
                return _PODInterfaceEx.RetrievePatternAllocation(Credentials, keyData);
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        public PODServerResponse UpdatePrefill(string keyData, List<PrefillFieldValuePair> prefillData)
        {
            try
            {
                SetupURL();
                // Same list-to-array copy as in
                // AllocateNewPatternAndStorePrefillForCurrentRevision, with the same results for
                // empty and null lists.
                PrefillFieldValuePair[] data = new PrefillFieldValuePair[prefillData.Count];
                int count = 0;
                foreach (PrefillFieldValuePair item in prefillData)
                {
                    data[count] = item;
                    count++;
                }
                return _PODInterfaceEx.UpdatePrefill(Credentials, keyData, data);
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        public PODServerResponse GetPrefillDataForPattern(string pattern)
        {
            try
            {
                SetupURL();
                return _PODInterfaceEx.GetPrefillDataForPattern(Credentials, pattern);
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        /// <summary>
        /// The PAD file is sent as its text content, not as a path, so it must exist locally. A
        /// missing or unreadable file is returned as an InternalError.
        /// </summary>
        public PODServerResponse UploadPADFile(PagePatternPair[] patterns, string padFile)
        {
            try
            {
                SetupURL();
                //Use a text reader to read the file.  Use native text chars
                System.IO.TextReader reader = System.IO.File.OpenText(padFile);
                //Read in entire file and return.  No need to track which file as the file name isn't
                //really needed since the pattern will be in the file
                string padBuffer = reader.ReadToEnd();
                //Shut down the text reader
                reader.Close();
                return _PODInterfaceEx.UploadPadFile(Credentials, patterns, padBuffer);
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        public PODServerResponse ListAllPADFiles()
        {
            try
            {
                SetupURL();
                return _PODInterfaceEx.ListAllPadFiles(Credentials);
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        public PODServerResponse DownloadPADFile(string padFile)
        {
            try
            {
                SetupURL();
                return _PODInterfaceEx.DownloadPad(Credentials, padFile);
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        public PODServerResponse ProcessPGC(string pgcFile)
        {
            try
            {
                SetupURL();

                // The whole PGC file is read into one byte array sized to the file's length and
                // sent as raw bytes.
                System.IO.FileStream stream = System.IO.File.Open(pgcFile, System.IO.FileMode.Open);
                byte[] pgcData = new byte[stream.Length];
                stream.Read(pgcData, 0, (int)(stream.Length));
                stream.Close();

                return _PODInterfaceEx.ProcessPGC(Credentials, pgcData);
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }

        /// <summary>
        /// Takes the compressed transfer when compression is enabled in the settings and the
        /// server's features report Compression. Otherwise it uses the plain call.
        /// </summary>
        public PODServerResponse GetSession(string sessionID)
        {
            try
            {
                // Because of the &&, the server features are queried only when compression is
                // switched on locally.
                if (_NetworkSettings.UseCompression && GetFeatures_Internal().Compression)
                {
                    return GetSession_Compressed(sessionID);
                }

                SetupURL();
                // The session ID arrives as a string but is sent as an int. A non-numeric value
                // throws a FormatException and comes back as an InternalError, and a null ID
                // converts to 0.
                return _PODInterfaceEx.GetSession(Credentials, Convert.ToInt32(sessionID));
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
        /// <summary>
        /// Fetches the session as gzip data in BinaryData, unpacks it and returns the same response
        /// object with the text placed in StringData. It has its own catch, so failures while
        /// unpacking become responses here rather than in GetSession.
        /// </summary>
        private PODServerResponse GetSession_Compressed(string sessionID)
        {
            try
            {
                SetupURL();
                PODServerResponse returnData = _PODInterfaceEx.GetSession_Compressed(Credentials,
                        Convert.ToInt32(sessionID));

                // A failed response is passed back untouched, with no attempt to decompress.
                if (!returnData.Success)
                    return returnData;

                byte[] compressedData = returnData.BinaryData;
                System.IO.MemoryStream compressedStream = new System.IO.MemoryStream(compressedData);
                System.IO.MemoryStream uncompressedStream = new System.IO.MemoryStream();

                System.IO.Compression.GZipStream stream =
                        new System.IO.Compression.GZipStream(compressedStream, System.IO.Compression.CompressionMode.Decompress);

                Byte[] buffer = new Byte[65535];
                // Starting at 1 makes the loop run at least once. It ends when Read returns 0 at
                // the end of the gzip data, and each chunk of up to 65535 bytes is appended in
                // order.
                int bytesRead = 1;
                while (bytesRead > 0)
                {
                    bytesRead = stream.Read(buffer, 0, 65535);

                    if (bytesRead > 0)
                        uncompressedStream.Write(buffer, 0, bytesRead);
                }
                stream.Close();

                // GetBuffer can return an array longer than the data written, so only Length bytes
                // are decoded. They are read as UTF-16 text (Encoding.Unicode).
                returnData.StringData = System.Text.Encoding.Unicode.GetString(
                        uncompressedStream.GetBuffer(), 0, (int)uncompressedStream.Length);

                uncompressedStream.Close();
                uncompressedStream = null;
                buffer = null;
                compressedData = null;
                // BinaryData is cleared so the returned response carries the session only as
                // StringData.
                returnData.BinaryData = null;

                return returnData;
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }
    }
}
