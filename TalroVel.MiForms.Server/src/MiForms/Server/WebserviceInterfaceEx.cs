/*
 * Wraps a web service client object so that each public call rebuilds the endpoint URL, timeout
 * and proxy from NetworkSettings, passes the stored Credentials, and turns any thrown exception
 * into a failed ServerResponse instead of letting it propagate. Because SetupURL runs on every
 * call, settings changed between calls take effect on the next one. Several downloads and the
 * session upload switch to a gzip variant when UseCompression is on and the server's feature list
 * reports Compression. They then decompress or compress locally, so callers get the same response
 * shape either way. The feature list is cached in static fields keyed by the endpoint URL, so all
 * instances share it.
 */
using System;
using System.Text;
using System.Web.Services;
using System.Xml.Serialization;
using TalroVel.MiForms.Server.Error;
using System.Security.Cryptography;
using System.Net;
using System.IO;

namespace TalroVel.MiForms.Server
{
	/// <summary>
	///MiFormServer web service client interface
	/// </summary>
    public class WebserviceInterfaceEx : IDisposable
    {
		#region | Subclasses |

		/// <summary>
		/// Mutable bag of connection options that SetupURL reads on every call. The defaults are
		/// port 80, plain HTTP, prefix "MFS", a 90 second timeout, the system proxy, and
		/// compression requested.
		/// </summary>
		public class NetworkSettingsClass
		{
			public string Server {get{return _Server;} set{_Server = value;}}
			public int Port {get{return _Port;} set{_Port = value;}}
			public bool SSL {get{return _SSL;} set{_SSL = value;}}
			public string URLPrefix {get{return _URLPrefix;} set{_URLPrefix = value;}}
			/// <summary>
			/// Kept in seconds; SetupURL multiplies by 1000, so the default 90 becomes a proxy
			/// Timeout of 90000 milliseconds.
			/// </summary>
			public int Timeout {get { return _Timeout; } set { _Timeout = value; } }

			// Proxy Settings
			public bool UseDefaultProxySettings { get { return _UseDefaultProxySettings; } set { _UseDefaultProxySettings = value; } }
			public string ProxyServer { get { return _ProxyServer; } set { _ProxyServer = value; } }
			public int ProxyPort { get { return _ProxyPort; } set { _ProxyPort = value; } }
			public string ProxyUsername { get { return _ProxyUsername; } set { _ProxyUsername = value; } }
			public string ProxyPassword { get { return _ProxyPassword; } set { _ProxyPassword = value; } }

			/// <summary>
			/// Only a request: a compressed method variant is used only when the server also
			/// reports Compression through GetFeatures_Internal.
			/// </summary>
			public bool UseCompression { get { return _UseCompression; } set { _UseCompression = value; } }

			private string _Server = "";
			/// <summary>
			/// 80 is the one port SetupURL leaves out of the URL; any other value, including 443
			/// with SSL, is written explicitly.
			/// </summary>
			private int _Port = 80;
			private bool _SSL = false;
			private string _URLPrefix = "MFS";
			private int _Timeout = 90; // 90 Seconds

			private bool _UseDefaultProxySettings = true; // Use the system proxy settings by default
			private string _ProxyServer = "";
			private int _ProxyPort = 0;
			private string _ProxyUsername = "";
			private string _ProxyPassword = "";

			private bool _UseCompression = true;
		}

		#endregion
		#region | Properties |

		/// <summary>
		/// Read-only reference: callers change settings by mutating the returned object, not by
		/// replacing it.
		/// </summary>
		public NetworkSettingsClass NetworkSettings
		{
			get
			{
				return _NetworkSettings;
			}
		}
		/// <summary>
		/// Created with the instance, so NetworkSettings can be configured before the first call.
		/// </summary>
		protected NetworkSettingsClass _NetworkSettings = new NetworkSettingsClass();

		/// <summary>
		/// Passed as the first argument of every server call; a replacement is used from the next
		/// call on.
		/// </summary>
		public ServerCredentials Credentials
		{
			get
			{
				return _Credentials;
			}
			set
			{
				_Credentials = value;
			}
		}

		#endregion
		#region | Private data |

		private ServerCredentials _Credentials = new ServerCredentials();
		/// <summary>
		/// Its Url, Timeout and Proxy are overwritten by SetupURL before each request, so values
		/// set on it elsewhere do not survive a call.
		/// </summary>
		private ServerInterfaceEx _ServerInterfaceEx = new ServerInterfaceEx();

		#endregion

		#region | SetupURL - Build URL for webservice call |

		private void SetupURL()
		{
			// Ensure TLS 1.1 and TLS 1.2 are available
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

			// Build URL
			StringBuilder sb = new StringBuilder();
			// The scheme comes only from SSL; the port is never inferred from it.
			if (_NetworkSettings.SSL)
			{
				sb.Append("https://");
			}
			else
			{
				sb.Append("http://");
			}
			// A null or empty Server falls back to localhost rather than producing a URL without a
			// host.
			if (string.IsNullOrEmpty(_NetworkSettings.Server))
			{
				sb.Append("localhost");
			}
			else
			{
				sb.Append(_NetworkSettings.Server);
			}
			// When SSL is on and Port stays at 80, no port is written, so the request goes to the
			// scheme's default port.
			if (_NetworkSettings.Port != 80)
			{
				sb.Append(":");
				sb.Append(_NetworkSettings.Port.ToString());
			}
			sb.Append("/");
			// The prefix is inserted verbatim as the path segment, without trimming or adding
			// slashes.
			sb.Append(_NetworkSettings.URLPrefix);
			sb.Append("/ServerInterfaceEx.asmx");
			// This string is also the cache key that GetFeatures_Internal compares against.
			_ServerInterfaceEx.Url = sb.ToString();

			// Setup Timeout, convert seconds to milliseconds
			_ServerInterfaceEx.Timeout = _NetworkSettings.Timeout * 1000;

			// Setup Proxy Settings
			if ((_NetworkSettings.UseDefaultProxySettings == false) || (string.IsNullOrEmpty(_NetworkSettings.ProxyUsername) == false))
			{
				// Reached when a custom proxy is requested or proxy credentials are given. With
				// default settings plus a username, the system default proxy is used but gets
				// those credentials attached.
				IWebProxy proxy = null;
				if (_NetworkSettings.UseDefaultProxySettings)
				{
					proxy = WebRequest.DefaultWebProxy;
				}
				else
				{
					// Built from ProxyServer and ProxyPort as entered; no validation happens here.
					proxy = new WebProxy(_NetworkSettings.ProxyServer, _NetworkSettings.ProxyPort);
				}

				// Setup Credentials
				if (string.IsNullOrEmpty(_NetworkSettings.ProxyUsername) == false)
				{
					System.Net.ICredentials cred = new NetworkCredential(_NetworkSettings.ProxyUsername, _NetworkSettings.ProxyPassword);
					proxy.Credentials = cred;
				}

				// Setup proxy for web parser
				_ServerInterfaceEx.Proxy = proxy;
			}
			else
			{
				// Assigned explicitly so that a custom proxy set by an earlier call with different
				// settings does not remain on the client object.
				_ServerInterfaceEx.Proxy = WebRequest.DefaultWebProxy;
			}
		}
		#endregion

		#region | Handle Exceptions |

		/// <summary>
		/// Converts any exception into a response with Success false. A WebException becomes a
		/// NetworkError carrying its WebExceptionStatus, such as Timeout or NameResolutionFailure,
		/// so callers can tell transport failures apart. Every other exception becomes an
		/// InternalError. Both wrap the original exception in ServerException.
		/// </summary>
		private static ServerResponse HandleException(Exception ex)
		{
			ServerResponse sr = new ServerResponse();
			sr.Success = false;

			if (ex is WebException)
			{
				NetworkError error = new NetworkError();
				error.Exception = new ServerException(ex);
				sr.Error = error;
				// Setting Status after assigning sr.Error is fine because sr.Error refers to the
				// same object.
				error.Status = ((WebException)ex).Status;
			}
			else
			{
				ServerError error = new InternalError();
				error.Exception = new ServerException(ex);
				sr.Error = error;
			}

			return sr;
		}

		#endregion
		#region | Webservice Methods |

		#region | Server |

		/// <summary>
		/// Every public wrapper has this shape: SetupURL, delegate with the current credentials,
		/// and catch everything into HandleException. Callers therefore check Success instead of
		/// catching exceptions.
		/// </summary>
		public ServerResponse VerifyServer()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.VerifyServer(_Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse VerifyLogin()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.VerifyLogin(_Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}
                
        #endregion | Server |
		#region | FormTemplates |

		/// <summary>
		/// The XML string is sent unchanged; this upload has no compressed variant.
		/// </summary>
		public ServerResponse UploadFormTemplate(string formTemplateXML)
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.UploadFormTemplate(_Credentials, formTemplateXML);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse GetFormTemplatesForUser()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.GetFormTemplatesForUser(_Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse GetFormTemplateRevisionDescription(string formID, int revision)
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.GetFormTemplateRevisionDescription(_Credentials, formID, revision);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse GetFormTemplateRevisionSize(string formID, int revision)
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.GetFormTemplateRevisionSize(_Credentials, formID, revision);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// The compression check itself calls SetupURL and, the first time for a URL, makes an
		/// extra GetFeatures round trip before the actual request. Both paths return the revision
		/// in StringData.
		/// </summary>
		public ServerResponse GetFormTemplateRevision(string formID, int revision)
		{
			try
			{
				// Determine if we should use compression
				if (_NetworkSettings.UseCompression && GetFeatures_Internal().Compression)
				{
					return GetFormTemplateRevision_Compressed(formID, revision);
				}

				// Normal, uncompressed call
				SetupURL();
				return _ServerInterfaceEx.GetFormTemplateRevision(_Credentials, formID, revision);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// The server returns gzip bytes in BinaryData. These are decompressed and decoded as
		/// UTF-16 little-endian (Encoding.Unicode) into StringData. A failed server response is
		/// returned untouched, before any decompression is attempted.
		/// </summary>
		private ServerResponse GetFormTemplateRevision_Compressed(string formID, int revision)
		{
			try
			{
				SetupURL();
				ServerResponse sr = _ServerInterfaceEx.GetFormTemplateRevision_Compressed(_Credentials, formID, revision);
				if (sr.Success == false)
				{
					return sr;
				}

				// Decompress the data we got back
				byte[] compressedData = sr.BinaryData;
				MemoryStream ms = new MemoryStream(compressedData);
				MemoryStream decompressedMS = new MemoryStream();
				System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress);
				// bytesRead starts at 1 only so the loop body runs once; reading stops when Read
				// returns 0 at the end of the gzip data.
				byte[] buffer = new byte[65535];
				int bytesRead = 1;
				while (bytesRead > 0)
				{
					bytesRead = gz.Read(buffer, 0, 65535);
					if (bytesRead > 0)
					{
						decompressedMS.Write(buffer, 0, bytesRead);
					}
				}
				// Closing the GZipStream also closes ms. GetBuffer on the decode line returns the
				// internal array, which can be larger than the data, so decoding stops at Length.
				// For example, 10 bytes written into a 256-byte buffer decode as 5 characters,
				// with no trailing zeros.
				gz.Close();

				// Load into response out
				sr.StringData = Encoding.Unicode.GetString(decompressedMS.GetBuffer(), 0, (int)decompressedMS.Length);
				decompressedMS.Close();

				// Cleanup!
				decompressedMS = null;
				buffer = null;
				compressedData = null;
				// Clearing BinaryData leaves the payload only in StringData, which matches what
				// the uncompressed call returns.
				sr.BinaryData = null;

				return sr;
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// startPos and length are forwarded unchanged to whichever piece method is chosen; their
		/// meaning is defined by the server.
		/// </summary>
		public ServerResponse GetFormTemplateRevisionChunk(string formID, int revision, int startPos, int length)
		{
			try
			{
				// Determine if we should use compression
				if (_NetworkSettings.UseCompression && GetFeatures_Internal().Compression)
				{
					return GetFormTemplateRevisionChunk_Compressed(formID, revision, startPos, length);
				}

				// Normal, uncompressed call
				SetupURL();
				return _ServerInterfaceEx.GetFormTemplateRevisionPiece(_Credentials, formID, revision, startPos, length);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// Decompresses exactly as GetFormTemplateRevision_Compressed does, with the chunk returned
		/// as UTF-16 text in StringData.
		/// </summary>
		private ServerResponse GetFormTemplateRevisionChunk_Compressed(string formID, int revision, int startPos, int length)
		{
			try
			{
				SetupURL();
				ServerResponse sr = _ServerInterfaceEx.GetFormTemplateRevisionPiece_Compressed(_Credentials, formID, revision, startPos, length);
				if (sr.Success == false)
				{
					return sr;
				}

				// Decompress the data we got back
				byte[] compressedData = sr.BinaryData;
				MemoryStream ms = new MemoryStream(compressedData);
				MemoryStream decompressedMS = new MemoryStream();
				System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress);
				byte[] buffer = new byte[65535];
				int bytesRead = 1;
				while (bytesRead > 0)
				{
					bytesRead = gz.Read(buffer, 0, 65535);
					if (bytesRead > 0)
					{
						decompressedMS.Write(buffer, 0, bytesRead);
					}
				}
				gz.Close();

				// Load into response out
				sr.StringData = Encoding.Unicode.GetString(decompressedMS.GetBuffer(), 0, (int)decompressedMS.Length);
				decompressedMS.Close();

				// Cleanup!
				decompressedMS = null;
				buffer = null;
				compressedData = null;
				sr.BinaryData = null;

				return sr;
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// The result is binary, so the compressed variant puts its output back into BinaryData
		/// rather than into StringData.
		/// </summary>
		public ServerResponse GetRelatedFile(int relatedFileID)
		{
			try
			{
				// Determine if we should use compression
				if (_NetworkSettings.UseCompression && GetFeatures_Internal().Compression)
				{
					return GetRelatedFile_Compressed(relatedFileID);
				}

				// Normal, uncompressed call
				SetupURL();
				return _ServerInterfaceEx.GetRelatedFile(_Credentials, relatedFileID);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// Decompresses the gzip payload into a fresh byte array of exactly the decompressed
		/// length. For example, data arriving as reads of 65535 and 4465 bytes yields a BinaryData
		/// of 70000 bytes, without the unused tail of the MemoryStream buffer.
		/// </summary>
		private ServerResponse GetRelatedFile_Compressed(int relatedFileID)
		{
			try
			{
				SetupURL();
				ServerResponse sr = _ServerInterfaceEx.GetRelatedFile_Compressed(_Credentials, relatedFileID);
				if (sr.Success == false)
				{
					return sr;
				}

				// Decompress the data we got back
				byte[] compressedData = sr.BinaryData;
				MemoryStream ms = new MemoryStream(compressedData);
				MemoryStream decompressedMS = new MemoryStream();
				System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress);
				byte[] buffer = new byte[65535];
				int bytesRead = 1;
				while (bytesRead > 0)
				{
					bytesRead = gz.Read(buffer, 0, 65535);
					if (bytesRead > 0)
					{
						decompressedMS.Write(buffer, 0, bytesRead);
					}
				}
				gz.Close();

				// Load into response out
				buffer = null;
				sr.BinaryData = new byte[decompressedMS.Length];
				Array.Copy(decompressedMS.GetBuffer(), sr.BinaryData, decompressedMS.Length);
				decompressedMS.Close();

				// Cleanup!
				decompressedMS = null;

				return sr;
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// page and resolution are forwarded unchanged; the image bytes come back in BinaryData on
		/// both paths.
		/// </summary>
		public ServerResponse GetFormTemplatePageBackgroundImage(string formID, int revision, int page, double resolution)
		{
			try
			{
				// Determine if we should use compression
				if (_NetworkSettings.UseCompression && GetFeatures_Internal().Compression)
				{
					return GetFormTemplatePageBackgroundImage_Compressed(formID, revision, page, resolution);
				}

				// Normal, uncompressed call
				SetupURL();
				return _ServerInterfaceEx.GetFormTemplatePageBackgroundImage(_Credentials, formID, revision, page, resolution);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// Uses the same binary decompression as GetRelatedFile_Compressed.
		/// </summary>
		private ServerResponse GetFormTemplatePageBackgroundImage_Compressed(string formID, int revision, int page, double resolution)
		{
			try
			{
				SetupURL();
				ServerResponse sr = _ServerInterfaceEx.GetFormTemplatePageBackgroundImage_Compressed(_Credentials, formID, revision, page, resolution);
				if (sr.Success == false)
				{
					return sr;
				}

				// Decompress the data we got back
				byte[] compressedData = sr.BinaryData;
				MemoryStream ms = new MemoryStream(compressedData);
				MemoryStream decompressedMS = new MemoryStream();
				System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress);
				byte[] buffer = new byte[65535];
				int bytesRead = 1;
				while (bytesRead > 0)
				{
					bytesRead = gz.Read(buffer, 0, 65535);
					if (bytesRead > 0)
					{
						decompressedMS.Write(buffer, 0, bytesRead);
					}
				}
				gz.Close();

				// Load into response out
				buffer = null;
				sr.BinaryData = new byte[decompressedMS.Length];
				Array.Copy(decompressedMS.GetBuffer(), sr.BinaryData, decompressedMS.Length);
				decompressedMS.Close();

				// Cleanup!
				decompressedMS = null;

				return sr;
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		#endregion
		#region | FormSessions |

		/// <summary>
		/// Here compression runs in the other direction: the client compresses the upload instead
		/// of decompressing a download.
		/// </summary>
		public ServerResponse UploadSession(string sessionXML)
		{
			try
			{
				// Determine if we should use compression
				if (_NetworkSettings.UseCompression && GetFeatures_Internal().Compression)
				{
					return UploadSession_Compressed(sessionXML);
				}

				// Normal, uncompressed call
				SetupURL();
				return _ServerInterfaceEx.UploadSession(_Credentials, sessionXML);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// Encodes the XML as UTF-16 little-endian, gzips it, and sends the bytes. A null
		/// sessionXML makes GetBytes throw ArgumentNullException, which is returned as an
		/// InternalError. Despite its name, uncompressedStream receives the compressed output.
		/// </summary>
		private ServerResponse UploadSession_Compressed(string sessionXML)
		{
			try
			{
				SetupURL();

				using (MemoryStream uncompressedStream = new MemoryStream())
				{
					// leaveOpen is true so the MemoryStream is still readable after the gzip
					// stream is closed.
					using (System.IO.Compression.GZipStream zipStream = new System.IO.Compression.GZipStream(uncompressedStream, System.IO.Compression.CompressionMode.Compress, true))
					{
						// Load uncompressed data into the stream
						byte[] uncompressedData = Encoding.Unicode.GetBytes(sessionXML);
						// Close must run before ToArray. GZipStream writes its final block and
						// trailer only when closed, so reading the MemoryStream earlier would send
						// incomplete gzip data.
						zipStream.Write(uncompressedData, 0, uncompressedData.Length);

						// Ensure the stream is closed
						zipStream.Close();

						// Make request
						return _ServerInterfaceEx.UploadSession_Compressed(_Credentials, uncompressedStream.ToArray());
					}
				}
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse ConfirmUploadedSession(string serverSessionID)
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.ConfirmUploadedSession(_Credentials, serverSessionID);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse GetActiveSessionsForUser()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.GetActiveSessionsForUser(_Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse LockSession(string sessionID)
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.LockSession(_Credentials, sessionID);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse UnlockSession(string sessionID)
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.UnlockSession(_Credentials, sessionID);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse GetSessionThumbnail(string sessionID, int page)
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.GetSessionThumbnail(_Credentials, sessionID, page);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// All session IDs go to the server in one request for the same page number.
		/// </summary>
		public ServerResponse GetSessionThumbnails(string[] sessionIDs, int page)
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.GetSessionThumbnails(_Credentials, sessionIDs, page);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse GetSessionSize(string sessionID)
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.GetSessionSize(_Credentials, sessionID);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// Chooses between the plain and compressed download in the same way as
		/// GetFormTemplateRevision; the session comes back in StringData either way.
		/// </summary>
		public ServerResponse GetSession(string sessionID)
		{
			try
			{
				// Determine if we should use compression
				if (_NetworkSettings.UseCompression && GetFeatures_Internal().Compression)
				{
					return GetSession_Compressed(sessionID);
				}

				// Normal, uncompressed call
				SetupURL();
				return _ServerInterfaceEx.GetSession(_Credentials, sessionID);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// Same decompression and UTF-16 decoding as GetFormTemplateRevision_Compressed.
		/// </summary>
		private ServerResponse GetSession_Compressed(string sessionID)
		{
			try
			{
				SetupURL();
				ServerResponse sr = _ServerInterfaceEx.GetSession_Compressed(_Credentials, sessionID);
				if (sr.Success == false)
				{
					return sr;
				}

				// Decompress the data we got back
				byte[] compressedData = sr.BinaryData;
				MemoryStream ms = new MemoryStream(compressedData);
				MemoryStream decompressedMS = new MemoryStream();
				System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress);
				byte[] buffer = new byte[65535];
				int bytesRead = 1;
				while (bytesRead > 0)
				{
					bytesRead = gz.Read(buffer, 0, 65535);
					if (bytesRead > 0)
					{
						decompressedMS.Write(buffer, 0, bytesRead);
					}
				}
				gz.Close();

				// Load into response out
				sr.StringData = Encoding.Unicode.GetString(decompressedMS.GetBuffer(), 0, (int)decompressedMS.Length);
				decompressedMS.Close();

				// Cleanup!
				decompressedMS = null;
				buffer = null;
				compressedData = null;
				sr.BinaryData = null;

				return sr;
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// startPos and length are forwarded unchanged to whichever piece method is selected.
		/// </summary>
		public ServerResponse GetSessionChunk(string sessionID, int startPos, int length)
		{
			try
			{
				// Determine if we should use compression
				if (_NetworkSettings.UseCompression && GetFeatures_Internal().Compression)
				{
					return GetSessionChunk_Compressed(sessionID, startPos, length);
				}

				// Normal, uncompressed call
				SetupURL();
				return _ServerInterfaceEx.GetSessionPiece(_Credentials, sessionID, startPos, length);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// Same decompression and UTF-16 decoding as the other text-returning compressed methods.
		/// </summary>
		private ServerResponse GetSessionChunk_Compressed(string sessionID, int startPos, int length)
		{
			try
			{
				SetupURL();
				ServerResponse sr = _ServerInterfaceEx.GetSessionPiece_Compressed(_Credentials, sessionID, startPos, length);
				if (sr.Success == false)
				{
					return sr;
				}

				// Decompress the data we got back
				byte[] compressedData = sr.BinaryData;
				MemoryStream ms = new MemoryStream(compressedData);
				MemoryStream decompressedMS = new MemoryStream();
				System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress);
				byte[] buffer = new byte[65535];
				int bytesRead = 1;
				while (bytesRead > 0)
				{
					bytesRead = gz.Read(buffer, 0, 65535);
					if (bytesRead > 0)
					{
						decompressedMS.Write(buffer, 0, bytesRead);
					}
				}
				gz.Close();

				// Load into response out
				sr.StringData = Encoding.Unicode.GetString(decompressedMS.GetBuffer(), 0, (int)decompressedMS.Length);
				decompressedMS.Close();

				// Cleanup!
				decompressedMS = null;
				buffer = null;
				compressedData = null;
				sr.BinaryData = null;

				return sr;
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}
        #endregion
		#region | UserAdmin |

		public ServerResponse GetUsers()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.GetUsers(_Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse GetGroups()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.GetGroups(_Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse AllowPasswordChanges()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.AllowPasswordChanges(_Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// The new password goes through Encryption.EncryptPassword, and its string result is UTF-8
		/// encoded and then Base64 encoded before sending. For example, a result of "ab" becomes
		/// bytes 0x61 0x62 and is sent as "YWI=".
		/// </summary>
		public ServerResponse ChangePassword(string newPassword)
		{
			try
			{
				SetupURL();
                string pass = Encryption.EncryptPassword(newPassword);
                pass = Convert.ToBase64String(Encoding.UTF8.GetBytes(pass));
				return _ServerInterfaceEx.ChangePassword(_Credentials, pass);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse IsAdmin()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.IsAdmin(_Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse GetGroupsForUser()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.GetGroupsForUser(_Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// Reads the Credentials property rather than the field; both refer to the same object.
		/// </summary>
		public ServerResponse GetGroupsForAUser(string userName)
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.GetGroupsForAUser(Credentials, userName);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse GetUsersInGroup(string groupName)
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.GetUsersInGroup(Credentials, groupName);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse GetUserDemographicFields()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.GetUserDemographicFields(Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse GetGroupDemographicFields()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.GetGroupDemographicFields(Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// The new user's password gets the same EncryptPassword-then-Base64 treatment as in
		/// ChangePassword. An exception from the encryption step is caught and returned like any
		/// other.
		/// </summary>
		public ServerResponse AddUser(string newUserName, string newUserPassword, string newUserFirstName, string newUserMiddleName, string newUserLastName, DemographicField[] newUserDemographics, string[] newUserGroups)
		{
			try
			{
				string encryptedPassword = null;
				SetupURL();

                encryptedPassword = Encryption.EncryptPassword(newUserPassword);
                encryptedPassword = Convert.ToBase64String(Encoding.UTF8.GetBytes(encryptedPassword));
				return _ServerInterfaceEx.AddUser(Credentials, newUserName, encryptedPassword, newUserFirstName, newUserMiddleName, newUserLastName, newUserDemographics, newUserGroups);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		/// <summary>
		/// The demographic, privilege, user and template arrays are forwarded unchanged.
		/// </summary>
		public ServerResponse AddGroup(string groupName, DemographicField[] groupDemographics, string[] privilegeList, string[] userList, string[] templateList)
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.AddGroup(Credentials, groupName, groupDemographics, privilegeList, userList, templateList);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		#endregion
		#region | Update Methods |

		/// <summary>
		/// The license and client update queries are plain pass-through calls with no extra
		/// handling.
		/// </summary>
		public ServerResponse LicenseUpdate_Supported()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.LicenseUpdate_Supported(Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse LicenseUpdate_Expiration()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.LicenseUpdate_Expiration(Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse LicenseUpdate_GetLicense()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.LicenseUpdate_GetLicense(Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse ClientUpdate_Supported()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.ClientUpdate_Supported(Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse ClientUpdate_Version()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.ClientUpdate_Version(Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		#endregion
		#region | Server Features / Version |

		/// <summary>
		/// Static, so the cache is shared by all instances in the process. It is keyed only by URL,
		/// not by credentials.
		/// </summary>
		private static ServerFeatures _ServerFeatures = null;
		private static string _ServerFeaturesURL = "";

		/// <summary>
		/// Returns the cached features for the current URL and fetches them only when nothing is
		/// cached or the URL has changed. The URL is recorded and a default ServerFeatures stored
		/// before the fetch. If the server gives no features, that default stays cached for this
		/// URL, and no retry happens until the URL changes. The empty catch keeps fetch exceptions
		/// from reaching the compression checks.
		/// </summary>
		protected ServerFeatures GetFeatures_Internal()
		{
			SetupURL();
			// For example, changing NetworkSettings.Server between calls changes Url and triggers
			// exactly one refetch on the next compressed-capable call.
			if (_ServerFeatures == null || _ServerFeaturesURL != _ServerInterfaceEx.Url)
			{
				_ServerFeaturesURL = _ServerInterfaceEx.Url;
				_ServerFeatures = new ServerFeatures();
				try
				{
					ServerResponse sr = GetFeatures();
					if (sr.ServerFeatures != null)
					{
						_ServerFeatures = sr.ServerFeatures;
					}
				}
				catch (Exception) { }
			}
			return _ServerFeatures;
		}

		/// <summary>
		/// Public and uncached: every call goes to the server, and the cache in
		/// GetFeatures_Internal is not updated.
		/// </summary>
		public ServerResponse GetFeatures()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.GetFeatures(Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		#endregion
		#region | CheckConnection |

		/// <summary>
		/// The byte array is passed through unchanged.
		/// </summary>
		public ServerResponse CheckConnection(byte[] inData)
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.CheckConnection(Credentials, inData);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		#endregion

		#region | Extended Methods |

		/// <summary>
		/// The external session ID, queue name and details are forwarded as given.
		/// </summary>
		public ServerResponse ChangeSessionQueue(string externalSessionID, string newQueue, string details)
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.ChangeSessionQueue(Credentials, externalSessionID, newQueue, details);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse AgentConfig_Date()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.AgentConfig_Date(Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

		public ServerResponse AgentConfig_Get()
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.AgentConfig_Get(Credentials);
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

        #region | MFL |

		/// <summary>
		/// mflFile is a local path; its text is read with File.ReadAllText and sent as content. A
		/// missing or unreadable file raises an IOException, which comes back as an InternalError
		/// rather than a NetworkError.
		/// </summary>
		public ServerResponse ProcessMFL(string mflFile)
		{
			try
			{
				SetupURL();
				return _ServerInterfaceEx.ProcessMFL(Credentials, System.IO.File.ReadAllText(mflFile));
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

        #endregion | MFL |

		public ServerResponse ClientUpdate_GetClient(string clientFile)
		{
			try
			{
				SetupURL();

				// Get URL
				ServerResponse sr = _ServerInterfaceEx.ClientUpdate_GetClientURL(_Credentials);
				// If the path request fails, its response is returned and no download is
				// attempted.
				if (sr.Success == false)
				{
					return sr;
				}
				string url = sr.StringData;

				// Build URL
				string fullURL = "http";
				if (_NetworkSettings.SSL)
				{
					fullURL += "s";
				}
				fullURL += "://";
				fullURL += _NetworkSettings.Server;
				fullURL += ":";
				fullURL += _NetworkSettings.Port;
				fullURL += "/";
				fullURL += _NetworkSettings.URLPrefix;
				fullURL += "/";
				fullURL += url;

				// Make a request to download the file
				System.Net.WebClient wc = new System.Net.WebClient();
				// The download uses the WebClient defaults, not the proxy and timeout that
				// SetupURL applied to the service client. Identity is sent as query string values,
				// and CustomerName is added only when it is non-empty.
				if (!string.IsNullOrEmpty(_Credentials.CustomerName))
				{
					wc.QueryString.Add("CustomerName", _Credentials.CustomerName);
				}
				wc.QueryString.Add("Username", _Credentials.User);
				wc.QueryString.Add("Password", _Credentials.EncryptedPassword);
				// DownloadFile writes to clientFile. A download failure throws a WebException,
				// which HandleException turns into a NetworkError.
				wc.DownloadFile(fullURL, clientFile);

				// Return success
				sr = new ServerResponse();
				// A fresh response replaces the one holding the path, so on success only Success
				// and BoolData are set.
				sr.Success = true;
				sr.BoolData = true;
				return sr;
			}
			catch (Exception ex)
			{
				return HandleException(ex);
			}
		}

        #endregion

		#endregion

		/// <summary>
		/// Disposes the client object. The field is not cleared afterwards, so a second Dispose
		/// call disposes it again.
		/// </summary>
		public void Dispose()
		{
			if (_ServerInterfaceEx != null)
			{
				_ServerInterfaceEx.Dispose();
			}
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only includeManaged true does anything, and it forwards to the public Dispose; false
		/// leaves everything as is.
		/// </summary>
		protected virtual void Dispose(bool includeManaged)
		{
			if (includeManaged)
			{
				Dispose();
			}
		}
    }
}
