// Stand-in for the data-replication (DRS) REST server that 007 syncs from and 008 imports into. State is kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using TalroVel.CalreTo.DataReplication.Messages;

namespace DataReplicationServer
{
	/// <summary>
	/// Listens on 127.0.0.1 only. Routes: GET /_cert; PUT, GET and DELETE /_schema/{customer}/{resource};
	/// GET, PUT, PATCH and DELETE /{customer}/{resource}. Every route but /_cert checks X-Auth-Token once a
	/// user has been added.
	/// </summary>
	public class ReplicationServer : IDisposable
	{
		/// <summary>
		/// Equal to 008's Constants.DataImportUriPath.
		/// </summary>
		public const string SCHEMA_PATH = "_schema";

		private readonly HttpListener m_Listener = new HttpListener();
		private readonly RSACryptoServiceProvider m_Key = new RSACryptoServiceProvider(2048);
		private readonly EncryptionCertificate m_Certificate;
		private readonly Dictionary<string, string> m_Users = new Dictionary<string, string>();
		private readonly Dictionary<string, Resource> m_Resources = new Dictionary<string, Resource>();
		private readonly object m_Lock = new object();
		private DateTime m_LastVersion = DateTime.MinValue;

		public ReplicationServer(int port)
		{
			BaseUri = new Uri("http://127.0.0.1:" + port + "/");
			m_Listener.Prefixes.Add(BaseUri.ToString());
			m_Certificate = new EncryptionCertificate { PEM = createCertificate(m_Key), Guid = Guid.NewGuid().ToString() };
		}

		public Uri BaseUri { get; }

		public void AddUser(string name, string password)
		{
			lock (m_Lock)
				m_Users[name] = password;
		}

		public void Start()
		{
			m_Listener.Start();
			Task.Run(listen);
		}

		public void Dispose()
		{
			m_Listener.Close();
		}

		/// <summary>
		/// A self-signed certificate over the server's RSA key; the PEM is its DER form in base64.
		/// </summary>
		private static string createCertificate(RSACryptoServiceProvider key)
		{
			AsymmetricCipherKeyPair pair = DotNetUtilities.GetRsaKeyPair(key);
			var name = new X509Name("CN=DataReplicationServer");
			var generator = new X509V3CertificateGenerator();
			generator.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
			generator.SetIssuerDN(name);
			generator.SetSubjectDN(name);
			generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
			generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
			generator.SetPublicKey(pair.Public);
			var certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private));
			return Convert.ToBase64String(certificate.GetEncoded());
		}

		private async Task listen()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await m_Listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				var _ = Task.Run(() => handle(context));
			}
		}

		private void handle(HttpListenerContext context)
		{
			Reply reply;
			try
			{
				string body;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					body = reader.ReadToEnd();
				string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
				lock (m_Lock)
					reply = route(context.Request, path, body);
			}
			catch (JsonException ex)
			{
				reply = new Reply(400, ex.Message);
			}
			catch (Exception ex)
			{
				reply = new Reply(500, ex.ToString());
			}
			try
			{
				write(context.Response, reply);
			}
			catch (Exception)
			{
				// the client went away
			}
		}

		private Reply route(HttpListenerRequest request, string[] path, string body)
		{
			if (path.Length == 1 && path[0] == "_cert" && request.HttpMethod == "GET")
				return Reply.Json(200, m_Certificate);

			Reply denied = authenticate(request);
			if (denied != null)
				return denied;

			if (path.Length == 3 && path[0] == SCHEMA_PATH)
				return schema(request.HttpMethod, path[1] + "/" + path[2], body);
			if (path.Length == 2 && path[0] != SCHEMA_PATH)
				return data(request, path[0] + "/" + path[1], body);
			return new Reply(404, "no such route");
		}

		/// <summary>
		/// Null lets the request in. No token: 401. A token the server can't read: 401 with X-Auth-Message.
		/// An unknown user or a wrong password: 403.
		/// </summary>
		private Reply authenticate(HttpListenerRequest request)
		{
			if (m_Users.Count == 0)
				return null;

			string header = request.Headers[CustomHeaders.AUTH_HEADER];
			if (header == null)
				return new Reply(401, "credentials required");

			AuthToken token;
			string password;
			try
			{
				token = JsonConvert.DeserializeObject<AuthToken>(header);
			}
			catch (JsonException)
			{
				return authMethodFailed("unreadable auth token");
			}
			if (token.TokenGuid != m_Certificate.Guid)
				return authMethodFailed("unknown key id");
			try
			{
				password = new RSAHelper(m_Key).DecryptPassword(token.EncryptedPassword);
			}
			catch (Exception)
			{
				return authMethodFailed("password cannot be decrypted");
			}

			string expected;
			if (!m_Users.TryGetValue(token.UserName, out expected) || expected != password)
				return new Reply(403, "wrong user name or password");
			return null;
		}

		private static Reply authMethodFailed(string message)
		{
			var reply = new Reply(401, message);
			reply.Headers[CustomHeaders.AUTH_MESSAGE] = message;
			return reply;
		}

		private Reply schema(string method, string name, string body)
		{
			Resource resource;
			m_Resources.TryGetValue(name, out resource);
			switch (method)
			{
				case "GET":
					return resource == null ? new Reply(404, "no schema") : Reply.Json(200, resource.Schema);
				case "DELETE":
					if (resource == null)
						return new Reply(404, "no schema");
					m_Resources.Remove(name);
					return new Reply(200, null);
				case "PUT":
					var schema = JsonConvert.DeserializeObject<ResourceSchema>(body);
					if (schema?.Tables == null || schema.Tables.Any(t => string.IsNullOrEmpty(t.Name) || t.Columns == null || !t.Columns.Any()))
						return new Reply(400, "every table needs a name and columns");
					bool created = resource == null;
					if (created)
						m_Resources[name] = resource = new Resource();
					resource.SetSchema(schema, nextVersion());
					return new Reply(created ? 201 : 200, null);
			}
			return new Reply(405, method + " not allowed");
		}

		private Reply data(HttpListenerRequest request, string name, string body)
		{
			Resource resource;
			if (!m_Resources.TryGetValue(name, out resource))
				return new Reply(404, "no such resource");
			switch (request.HttpMethod)
			{
				case "GET":
					return get(request, resource);
				case "DELETE":
					resource.ReplaceRows(new Dictionary<string, List<Dictionary<string, object>>>(), nextVersion());
					return new Reply(200, null);
				case "PUT":
					var tables = JsonConvert.DeserializeObject<Dictionary<string, List<Dictionary<string, object>>>>(body);
					string unknown = tables.Keys.FirstOrDefault(t => resource.Table(t) == null);
					if (unknown != null)
						return new Reply(400, "no table " + unknown + " in the schema");
					resource.ReplaceRows(tables, nextVersion());
					return new Reply(200, null);
				case "PATCH":
					var patch = JsonConvert.DeserializeObject<Dictionary<string, EntityPatchRequest>>(body);
					unknown = patch.Keys.FirstOrDefault(t => resource.Table(t) == null);
					if (unknown != null)
						return new Reply(400, "no table " + unknown + " in the schema");
					resource.Patch(patch, nextVersion());
					return new Reply(200, null);
			}
			return new Reply(405, request.HttpMethod + " not allowed");
		}

		/// <summary>
		/// A database client (Accept full+schema) gets full+schema the first time or after a schema change,
		/// full after the rows were replaced, else the changes since If-Modified-Since. Any other client gets
		/// the tables as JSON.
		/// </summary>
		private Reply get(HttpListenerRequest request, Resource resource)
		{
			DateTime since;
			bool conditional = DateTime.TryParse(request.Headers["If-Modified-Since"], CultureInfo.InvariantCulture,
				DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out since);
			var accept = (request.Headers["Accept"] ?? "").Split(',').Select(a => a.Split(';')[0].Trim()).ToList();

			Reply reply;
			if (conditional && resource.LastModified <= since)
				reply = new Reply(304, null);
			else if (!accept.Contains(ResourceDataPlusSchema.MIME_TYPE))
				reply = Reply.Json(200, resource.AllRowsAsTables());
			else if (!conditional || resource.SchemaVersion > since || !accept.Contains(ResourceDelta.MIME_TYPE)
				|| (resource.RowsVersion > since && !accept.Contains(ResourceData.MIME_TYPE)))
				reply = Reply.Json(200, new ResourceDataPlusSchema { Schema = resource.Schema, Data = new ResourceData { Rows = resource.AllRows() } }, ResourceDataPlusSchema.MIME_TYPE);
			else if (resource.RowsVersion > since)
				reply = Reply.Json(200, new ResourceData { Rows = resource.AllRows() }, ResourceData.MIME_TYPE);
			else
				reply = Reply.Json(200, new ResourceDelta { Rows = resource.ChangesSince(since) }, ResourceDelta.MIME_TYPE);

			reply.Headers["Last-Modified"] = resource.LastModified.ToString("r", CultureInfo.InvariantCulture);
			reply.Headers[CustomHeaders.SYNC_DATE] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
			return reply;
		}

		/// <summary>
		/// HTTP dates count whole seconds, so each change gets its own second, later than every one before.
		/// </summary>
		private DateTime nextVersion()
		{
			DateTime now = DateTime.UtcNow;
			DateTime version = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
			if (version <= m_LastVersion)
				version = m_LastVersion.AddSeconds(1);
			return m_LastVersion = version;
		}

		private static void write(HttpListenerResponse response, Reply reply)
		{
			response.StatusCode = reply.Status;
			foreach (var header in reply.Headers)
				response.Headers[header.Key] = header.Value;
			if (reply.Body != null && reply.Status != 304)
			{
				byte[] bytes = Encoding.UTF8.GetBytes(reply.Body);
				response.ContentType = reply.ContentType;
				response.ContentLength64 = bytes.Length;
				response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			response.Close();
		}

		private class Reply
		{
			public Reply(int status, string body, string contentType = "text/plain")
			{
				Status = status;
				Body = body;
				ContentType = contentType;
			}

			public static Reply Json(int status, object value, string contentType = "application/json")
			{
				return new Reply(status, JsonConvert.SerializeObject(value), contentType);
			}

			public int Status { get; }
			public string Body { get; }
			public string ContentType { get; }
			public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
		}
	}
}
