// Stand-in for the forms server's ServerInterfaceEx service (the real server can't be had): the operations its
// clients call, done from the State in the data folder. Licence updates always refuse.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Text;

using TalroVel.MiForms.Server;
using TalroVel.MiForms.Server.Error;

namespace FormsServer
{
	/// <summary>
	/// Call answers VerifyServer from the customer name alone, then authenticates the caller
	/// against users.xml before dispatching by method name; PodService reuses Authenticate,
	/// FindSession, SessionText and Text. A template is visible to a user of its customer whose
	/// name is in its comma-separated Users list, or to the whole customer when that list is blank.
	/// Template files sit under templates/FormID/revision, and pages are counted by probing
	/// page1.png, page2.png and so on until one is missing. Uploaded sessions stay unconfirmed, and
	/// so are left out of GetSession and queue listings, until their owner confirms them.
	/// </summary>
	public class ServerService
	{
		private State _State;
		private const int ThumbnailWidth = 120;

		public ServerService(State state)
		{
			_State = state;
		}

		#region | Replies |

		internal static T Fail<T>(ServerError error, string message) where T : ServerResponse, new()
		{
			T sr = new T();
			sr.Success = false;
			error.Exception = new ServerException(new Exception(message));
			ExpectedError expected = error as ExpectedError;
			if (expected != null)
			{
				expected.Details = message;
			}
			sr.Error = error;
			return sr;
		}

		internal static T Ok<T>() where T : ServerResponse, new()
		{
			T sr = new T();
			sr.Success = true;
			return sr;
		}

		internal static byte[] GZip(byte[] data)
		{
			MemoryStream ms = new MemoryStream();
			using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true))
			{
				gz.Write(data, 0, data.Length);
			}
			return ms.ToArray();
		}

		internal static byte[] GUnzip(byte[] data)
		{
			MemoryStream ms = new MemoryStream();
			using (GZipStream gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
			{
				gz.CopyTo(ms);
			}
			return ms.ToArray();
		}

		#endregion
		#region | Users |

		/// <summary>
		/// The user the credentials name, or null with the AuthenticationError to answer. The password
		/// must arrive as ServerCredentials carries it, so the stored one is put through ServerCredentials too.
		/// </summary>
		internal User Authenticate(ServerCredentials cred, out ServerResponse error)
		{
			error = null;
			List<User> users = _State.Load<UserList>("users.xml").Items;
			bool customerFound = false;
			foreach (User u in users)
			{
				if (string.Compare(u.Customer, cred.CustomerName ?? "", true) != 0)
				{
					continue;
				}
				customerFound = true;
				if (string.Compare(u.Name, cred.User ?? "", true) == 0)
				{
					ServerCredentials expected = new ServerCredentials();
					expected.Password = Encryption.EncryptPassword(u.Password);
					if ((u.EncryptedPassword.Length > 0 ? u.EncryptedPassword : expected.EncryptedPassword) == cred.EncryptedPassword)
					{
						return u;
					}
					break;
				}
			}
			AuthenticationError ae = new AuthenticationError();
			ae.CustomerNotFound = !customerFound;
			ae.UsernamePasswordFailure = customerFound;
			error = Fail<ServerResponse>(ae, customerFound ? "Wrong user name or password" : "Unknown customer " + cred.CustomerName);
			return null;
		}

		/// <summary>
		/// Replaces the user's password with the new one, in the form the client sends it, unless users.xml
		/// turns password changes off.
		/// </summary>
		private ServerResponse ChangePassword(User user, string newEncryptedPassword)
		{
			UserList users = _State.Load<UserList>("users.xml");
			if (!users.AllowPasswordChanges)
			{
				AuthenticationError ae = new AuthenticationError();
				ae.NotAuthorized = true;
				return Fail<ServerResponse>(ae, "Password changes are not allowed");
			}
			User u = users.Items.Find(x => string.Compare(x.Customer, user.Customer, true) == 0 && string.Compare(x.Name, user.Name, true) == 0);
			u.EncryptedPassword = newEncryptedPassword;
			u.Password = "";
			_State.Save("users.xml", users);
			ServerResponse sr = Ok<ServerResponse>();
			sr.BoolData = true;
			return sr;
		}

		/// <summary>
		/// Whether the comma-separated names hold the name (case ignored).
		/// </summary>
		private static bool Names(string names, string name)
		{
			return Array.FindIndex(names.Split(','), n => string.Compare(n.Trim(), name, true) == 0) >= 0;
		}

		#endregion
		#region | Templates |

		private List<Template> TemplatesFor(User user)
		{
			List<Template> list = new List<Template>();
			foreach (Template t in _State.Load<TemplateList>("templates.xml").Items)
			{
				if (string.Compare(t.Customer, user.Customer, true) != 0)
				{
					continue;
				}
				if (t.Users.Trim().Length > 0 && !Names(t.Users, user.Name))
				{
					continue;
				}
				list.Add(t);
			}
			return list;
		}

		private Template FindTemplate(User user, string formID)
		{
			return TemplatesFor(user).Find(t => string.Compare(t.FormID, formID, true) == 0);
		}

		private FormTemplateDescription Describe(Template t, int revision)
		{
			FormTemplateDescription d = new FormTemplateDescription();
			d.FormID = t.FormID;
			d.Name = t.Name;
			d.Description = t.Description;
			d.Revision = revision;
			d.ServerID = _State.Load<TemplateList>("templates.xml").Items.FindIndex(x => x.FormID == t.FormID) + 1;
			while (File.Exists(_State.PathOf("templates", t.FormID, revision.ToString(), "page" + (d.Pages + 1) + ".png")))
			{
				d.Pages++;
			}
			d.ImageResolutions.Add(t.Resolution);
			foreach (RelatedFile f in t.RelatedFiles)
			{
				RelatedFileDescription rf = new RelatedFileDescription();
				rf.ID = f.ID;
				rf.FileName = f.FileName;
				rf.UploadDate = f.UploadDate;
				d.RelatedFiles.Add(rf);
			}
			return d;
		}

		/// <summary>
		/// The text of a template revision, or null with the error to answer.
		/// </summary>
		private string TemplateText(User user, string formID, int revision, out ServerResponse error)
		{
			error = null;
			Template t = FindTemplate(user, formID);
			string file = t == null ? null : _State.PathOf("templates", t.FormID, revision.ToString(), "template.xml");
			if (file == null || !File.Exists(file))
			{
				error = Fail<ServerResponse>(new ExpectedError(), "Unknown form template " + formID + " revision " + revision);
				return null;
			}
			return File.ReadAllText(file);
		}

		private byte[] PageImage(User user, string formID, int revision, int page)
		{
			Template t = FindTemplate(user, formID);
			string file = t == null ? null : _State.PathOf("templates", t.FormID, revision.ToString(), "page" + page + ".png");
			return file != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
		}

		private byte[] RelatedFileData(User user, int id)
		{
			foreach (Template t in TemplatesFor(user))
			{
				RelatedFile f = t.RelatedFiles.Find(x => x.ID == id);
				if (f != null && File.Exists(_State.PathOf("templates", t.FormID, "files", f.FileName)))
				{
					return File.ReadAllBytes(_State.PathOf("templates", t.FormID, "files", f.FileName));
				}
			}
			return null;
		}

		#endregion
		#region | Sessions |

		internal Session FindSession(User user, string sessionID)
		{
			return _State.Load<SessionList>("sessions.xml").Items.Find(s => s.ID == sessionID && string.Compare(s.Customer, user.Customer, true) == 0);
		}

		private string SessionFile(string sessionID)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
			{
				sessionID = sessionID.Replace(c, '_');
			}
			return _State.PathOf("sessions", sessionID + ".xml");
		}

		internal string SessionText(Session s)
		{
			return File.ReadAllText(SessionFile(s.ID));
		}

		/// <summary>
		/// Loads the session as the client does (the form model of 013): its form, revision, descriptor and its own
		/// session ID, under which it is stored unconfirmed in the queue its template names (an upload of a stored
		/// session replaces it). Answers the ID in StringData.
		/// </summary>
		private ServerResponse Upload(User user, string sessionXML)
		{
			TalroVel.MiForms.Form form = new TalroVel.MiForms.Form();
			if (!form.Load(sessionXML))
			{
				return Fail<ServerResponse>(new ExpectedError(), "The session is not a form");
			}
			Template t = FindTemplate(user, form.FormID);
			if (t == null)
			{
				return Fail<ServerResponse>(new ExpectedError(), "Unknown form template " + form.FormID);
			}
			SessionList sessions = _State.Load<SessionList>("sessions.xml");
			Session s = new Session();
			s.ID = form.SessionData.Count > 0 ? ((TalroVel.MiForms.SessionData)form.SessionData[form.SessionData.Count - 1]).SessionID : "";
			if (string.IsNullOrEmpty(s.ID))
			{
				s.ID = Guid.NewGuid().ToString();
			}
			sessions.Items.RemoveAll(x => x.ID == s.ID);
			s.Customer = user.Customer;
			s.Owner = user.Name;
			s.Queue = t.Queue;
			s.FormID = t.FormID;
			s.FormName = t.Name;
			s.FormRevision = form.Revision;
			s.Descriptor = form.GetSessionDescriptor();
			if (s.Descriptor.Length == 0)
			{
				s.Descriptor = t.Name + " " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			}
			File.WriteAllText(SessionFile(s.ID), sessionXML);
			sessions.Items.Add(s);
			_State.Save("sessions.xml", sessions);
			ServerResponse sr = Ok<ServerResponse>();
			sr.StringData = s.ID;
			return sr;
		}

		/// <summary>
		/// Changes one session of the user's customer: confirm it, lock or unlock it for the user.
		/// A session locked by someone else can't be locked or unlocked.
		/// </summary>
		private ServerResponse ChangeSession(User user, string sessionID, string change)
		{
			SessionList sessions = _State.Load<SessionList>("sessions.xml");
			Session s = sessions.Items.Find(x => x.ID == sessionID && string.Compare(x.Customer, user.Customer, true) == 0);
			if (s == null || (change != "confirm" && !s.Confirmed))
			{
				return Fail<ServerResponse>(new ExpectedError(), "Unknown session " + sessionID);
			}
			if (change == "confirm")
			{
				if (string.Compare(s.Owner, user.Name, true) != 0)
				{
					return Fail<ServerResponse>(new ExpectedError(), "Session " + sessionID + " was uploaded by another user");
				}
				s.Confirmed = true;
			}
			else if (s.LockUser.Length > 0 && string.Compare(s.LockUser, user.Name, true) != 0)
			{
				return Fail<ServerResponse>(new ExpectedError(), "Session " + sessionID + " is locked by " + s.LockUser);
			}
			else if (change == "lock")
			{
				s.LockUser = user.Name;
				s.LockDate = DateTime.Now;
			}
			else
			{
				s.LockUser = "";
				s.LockDate = DateTime.MinValue;
			}
			_State.Save("sessions.xml", sessions);
			ServerResponse sr = Ok<ServerResponse>();
			sr.BoolData = true;
			return sr;
		}

		/// <summary>
		/// The confirmed sessions of the user's customer in the user's own queue or a queue of one of the user's groups.
		/// </summary>
		private SessionDescription[] ActiveSessions(User user)
		{
			List<SessionDescription> list = new List<SessionDescription>();
			foreach (Session s in _State.Load<SessionList>("sessions.xml").Items)
			{
				if (!s.Confirmed || string.Compare(s.Customer, user.Customer, true) != 0 || s.Queue.Length == 0
					|| (string.Compare(s.Queue, user.Name, true) != 0 && !Names(user.Groups, s.Queue)))
				{
					continue;
				}
				SessionDescription d = new SessionDescription();
				d.SessionID = s.ID;
				d.FormID = s.FormID;
				d.FormName = s.FormName;
				d.FormRevision = s.FormRevision;
				d.Descriptor = s.Descriptor;
				d.Queue = s.Queue;
				d.Locked = s.LockUser.Length > 0;
				d.LockUser = s.LockUser;
				d.LockDate = s.LockDate;
				list.Add(d);
			}
			return list.ToArray();
		}

		/// <summary>
		/// A small PNG of the page's background image of the session's template revision, or null.
		/// </summary>
		private byte[] Thumbnail(User user, string sessionID, int page)
		{
			Session s = FindSession(user, sessionID);
			byte[] image = s == null ? null : PageImage(user, s.FormID, s.FormRevision, page);
			if (image == null)
			{
				return null;
			}
			using (Bitmap full = new Bitmap(new MemoryStream(image)))
			using (Bitmap thumb = new Bitmap(full, ThumbnailWidth, Math.Max(1, full.Height * ThumbnailWidth / full.Width)))
			{
				MemoryStream ms = new MemoryStream();
				thumb.Save(ms, ImageFormat.Png);
				return ms.ToArray();
			}
		}

		#endregion
		#region | Client update |

		private string ClientFile()
		{
			string dir = _State.PathOf("client");
			string best = null;
			Version bestVersion = null;
			if (Directory.Exists(dir))
			{
				foreach (string f in Directory.GetFiles(dir))
				{
					Version v;
					if (Version.TryParse(Path.GetFileNameWithoutExtension(f), out v) && (bestVersion == null || v > bestVersion))
					{
						best = f;
						bestVersion = v;
					}
				}
			}
			return best;
		}

		internal byte[] ClientDownload(string file, string customer, string user, string encryptedPassword)
		{
			ServerCredentials cred = new ServerCredentials();
			cred.CustomerName = customer ?? "";
			cred.User = user;
			cred.EncryptedPassword = encryptedPassword;
			ServerResponse error;
			string path = ClientFile();
			if (Authenticate(cred, out error) == null || path == null || string.Compare(Path.GetFileName(path), file, true) != 0)
			{
				return null;
			}
			return File.ReadAllBytes(path);
		}

		#endregion

		/// <summary>
		/// Answers one call, or null for an operation this replacement doesn't hold.
		/// </summary>
		public ServerResponse Call(SoapRequest req)
		{
			ServerCredentials cred = req.Credentials();
			ServerResponse sr;
			if (req.Method == "VerifyServer")
			{
				if (!_State.Load<UserList>("users.xml").Items.Exists(u => string.Compare(u.Customer, cred.CustomerName ?? "", true) == 0))
				{
					AuthenticationError ae = new AuthenticationError();
					ae.CustomerNotFound = true;
					return Fail<ServerResponse>(ae, "Unknown customer " + cred.CustomerName);
				}
				sr = Ok<ServerResponse>();
				sr.BoolData = true;
				return sr;
			}
			if (req.Method.StartsWith("LicenseUpdate_"))
			{
				LicenseError le = new LicenseError();
				le.NotAuthorized = true;
				return Fail<ServerResponse>(le, "This server gives out no licences");
			}

			ServerResponse error;
			User user = Authenticate(cred, out error);
			if (user == null)
			{
				return error;
			}
			sr = Ok<ServerResponse>();
			string text;
			byte[] data;
			Session session;
			switch (req.Method)
			{
				case "VerifyLogin":
					sr.BoolData = true;
					sr.ServerCredentials = new ServerCredentials();
					sr.ServerCredentials.User = user.Name;
					sr.ServerCredentials.CustomerName = user.Customer;
					sr.ServerCredentials.FirstName = user.FirstName;
					sr.ServerCredentials.MiddleName = user.MiddleName;
					sr.ServerCredentials.LastName = user.LastName;
					sr.ServerCredentials.Email = user.Email;
					return sr;
				case "GetFeatures":
					sr.ServerFeatures = new ServerFeatures();
					sr.ServerFeatures.Compression = true;
					return sr;
				case "AllowPasswordChanges":
					sr.BoolData = _State.Load<UserList>("users.xml").AllowPasswordChanges;
					return sr;
				case "ChangePassword":
					return ChangePassword(user, req.Str("newEncryptedPassword"));
				case "CheckConnection":
					data = req.Bytes("inData");
					sr.BoolData = true;
					sr.IntegerData = data == null ? 0 : data.Length;
					return sr;
				case "GetFormTemplatesForUser":
					sr.FormTemplates = TemplatesFor(user).ConvertAll(t => Describe(t, t.Revision)).ToArray();
					return sr;
				case "GetFormTemplateRevisionDescription":
				case "GetFormTemplateRevisionSize":
				case "GetFormTemplateRevision":
				case "GetFormTemplateRevision_Compressed":
				case "GetFormTemplateRevisionPiece":
				case "GetFormTemplateRevisionPiece_Compressed":
					text = TemplateText(user, req.Str("formID"), req.Int("revision"), out error);
					if (text == null)
					{
						return error;
					}
					if (req.Method == "GetFormTemplateRevisionDescription")
					{
						sr.FormTemplates = new FormTemplateDescription[] { Describe(FindTemplate(user, req.Str("formID")), req.Int("revision")) };
						return sr;
					}
					return Text(sr, req, text);
				case "GetFormTemplatePageBackgroundImage":
				case "GetFormTemplatePageBackgroundImage_Compressed":
				case "GetRelatedFile":
				case "GetRelatedFile_Compressed":
					data = req.Method.StartsWith("GetRelatedFile") ? RelatedFileData(user, req.Int("relatedFileID")) : PageImage(user, req.Str("formID"), req.Int("revision"), req.Int("page"));
					if (data == null)
					{
						return Fail<ServerResponse>(new ExpectedError(), req.Method.StartsWith("GetRelatedFile") ? "Unknown related file " + req.Str("relatedFileID") : "No page " + req.Str("page") + " image for " + req.Str("formID") + " revision " + req.Str("revision"));
					}
					sr.BinaryData = req.Method.EndsWith("_Compressed") ? GZip(data) : data;
					return sr;
				case "UploadSession":
					return Upload(user, req.Str("sessionXML"));
				case "UploadSession_Compressed":
					return Upload(user, Encoding.Unicode.GetString(GUnzip(req.Bytes("sessionData"))));
				case "ConfirmUploadedSession":
					return ChangeSession(user, req.Str("serverSessionID"), "confirm");
				case "LockSession":
					return ChangeSession(user, req.Str("sessionID"), "lock");
				case "UnlockSession":
					return ChangeSession(user, req.Str("sessionID"), "unlock");
				case "GetActiveSessionsForUser":
					sr.Sessions = ActiveSessions(user);
					return sr;
				case "GetSessionThumbnails":
					sr.BinaryDataArray = req.Strings("sessionIDS").ConvertAll(id => Thumbnail(user, id, req.Int("page"))).ToArray();
					return sr;
				case "GetSessionThumbnail":
					sr.BinaryData = Thumbnail(user, req.Str("sessionID"), req.Int("page"));
					return sr;
				case "GetSessionSize":
				case "GetSession":
				case "GetSession_Compressed":
				case "GetSessionPiece":
				case "GetSessionPiece_Compressed":
					session = FindSession(user, req.Str("sessionID"));
					if (session == null || !session.Confirmed)
					{
						return Fail<ServerResponse>(new ExpectedError(), "Unknown session " + req.Str("sessionID"));
					}
					return Text(sr, req, SessionText(session));
				case "ClientUpdate_Supported":
					sr.BoolData = ClientFile() != null;
					return sr;
				case "ClientUpdate_Version":
				case "ClientUpdate_GetClientURL":
					text = ClientFile();
					if (text == null)
					{
						return Fail<ServerResponse>(new ExpectedError(), "No client update is available");
					}
					sr.StringData = req.Method == "ClientUpdate_Version" ? Path.GetFileNameWithoutExtension(text) : "client/" + Path.GetFileName(text);
					return sr;
				case "AgentConfig_Date":
				case "AgentConfig_Get":
					text = _State.PathOf("agentconfig.xml");
					if (!File.Exists(text))
					{
						return Fail<ServerResponse>(new ExpectedError(), "No agent configuration");
					}
					if (req.Method == "AgentConfig_Date")
					{
						sr.DateTimeData = File.GetLastWriteTime(text);
					}
					else
					{
						sr.StringData = File.ReadAllText(text);
					}
					return sr;
			}
			return null;
		}

		/// <summary>
		/// Answers a text for the Size, plain, Piece and _Compressed forms of a call; compressed text
		/// is gzip of its UTF-16 bytes.
		/// </summary>
		internal static ServerResponse Text(ServerResponse sr, SoapRequest req, string text)
		{
			if (req.Method.EndsWith("Size"))
			{
				sr.IntegerData = text.Length;
				return sr;
			}
			if (req.Method.Contains("Piece"))
			{
				int start = Math.Min(Math.Max(0, req.Int("startPos")), text.Length);
				text = text.Substring(start, Math.Min(Math.Max(0, req.Int("length")), text.Length - start));
			}
			if (req.Method.EndsWith("_Compressed"))
			{
				sr.BinaryData = GZip(Encoding.Unicode.GetBytes(text));
			}
			else
			{
				sr.StringData = text;
			}
			return sr;
		}
	}
}
