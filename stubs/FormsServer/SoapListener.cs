// Stand-in for the forms server's web host (the real server can't be had): listens on 127.0.0.1 only and answers
// SOAP 1.1 document/literal calls to <path>/ServerInterfaceEx.asmx and <path>/PODInterfaceEx.asmx, in the
// namespaces of the client proxies, plus the client download GET <path>/client/<file>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

using TalroVel.MiForms.Server;

namespace FormsServer
{
	/// <summary>
	/// One SOAP call: the wrapper element of the body and readers for its parameters.
	/// </summary>
	public class SoapRequest
	{
		private XmlElement _Call;

		public SoapRequest(XmlElement call)
		{
			_Call = call;
		}

		public string Method { get { return _Call.LocalName; } }

		private XmlElement Param(string name)
		{
			foreach (XmlNode n in _Call.ChildNodes)
			{
				if (n is XmlElement && n.LocalName == name)
				{
					return (XmlElement)n;
				}
			}
			return null;
		}

		public string Str(string name)
		{
			XmlElement e = Param(name);
			return e == null ? null : e.InnerText;
		}

		public int Int(string name)
		{
			return XmlConvert.ToInt32(Str(name));
		}

		public double Dbl(string name)
		{
			return XmlConvert.ToDouble(Str(name));
		}

		public byte[] Bytes(string name)
		{
			string s = Str(name);
			return s == null ? null : Convert.FromBase64String(s);
		}

		public List<string> Strings(string name)
		{
			List<string> list = new List<string>();
			XmlElement e = Param(name);
			if (e != null)
			{
				foreach (XmlNode n in e.ChildNodes)
				{
					if (n is XmlElement)
					{
						list.Add(n.InnerText);
					}
				}
			}
			return list;
		}

		public ServerCredentials Credentials()
		{
			XmlElement e = Param("serverCredentials");
			if (e == null)
			{
				return new ServerCredentials();
			}
			XmlSerializer xs = SoapListener.Serializer(typeof(ServerCredentials), "serverCredentials", e.NamespaceURI);
			return (ServerCredentials)xs.Deserialize(new XmlNodeReader(e));
		}
	}

	public class SoapListener : IDisposable
	{
		public const string ServerNamespace = "http://www.formsvendor.example/FormsServer/ServerInterfaceEx/";
		public const string PODNamespace = "http://www.vendor.example/Forms/PODInterfaceEx/";
		private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

		private static Dictionary<string, XmlSerializer> _Serializers = new Dictionary<string, XmlSerializer>();

		private HttpListener _Listener = new HttpListener();
		private Thread _Thread;
		private ServerService _Server;
		private PodService _POD;
		private int _Port;
		private string _Path;

		/// <summary>
		/// Port 0 takes any free port; Port tells which one.
		/// </summary>
		public SoapListener(string dataFolder, int port, string path)
		{
			State state = new State(dataFolder);
			_Server = new ServerService(state);
			_POD = new PodService(state, _Server);
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			_Port = port;
			_Path = path.Trim('/');
			_Listener.Prefixes.Add("http://127.0.0.1:" + _Port + "/" + _Path + "/");
			_Listener.Start();
			_Thread = new Thread(Serve);
			_Thread.IsBackground = true;
			_Thread.Start();
		}

		public int Port { get { return _Port; } }

		public string Path { get { return _Path; } }

		internal static XmlSerializer Serializer(Type type, string root, string ns)
		{
			string key = type.FullName + "|" + root + "|" + ns;
			lock (_Serializers)
			{
				XmlSerializer xs;
				if (!_Serializers.TryGetValue(key, out xs))
				{
					xs = new XmlSerializer(type, null, new Type[0], new XmlRootAttribute(root) { Namespace = ns }, ns);
					_Serializers[key] = xs;
				}
				return xs;
			}
		}

		private void Serve()
		{
			while (_Listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = _Listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					lock (_Server)
					{
						Handle(ctx);
					}
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex);
				}
				finally
				{
					ctx.Response.Close();
				}
			}
		}

		private void Handle(HttpListenerContext ctx)
		{
			string local = ctx.Request.Url.AbsolutePath.Substring(_Path.Length + 1).Trim('/');
			if (ctx.Request.HttpMethod == "GET" && local.StartsWith("client/", StringComparison.OrdinalIgnoreCase))
			{
				// The client puts the Base64 password into the query unescaped, so '+' must stay '+'.
				Dictionary<string, string> query = new Dictionary<string, string>();
				foreach (string pair in ctx.Request.Url.Query.TrimStart('?').Split('&'))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0)
					{
						query[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
					}
				}
				string customer, user, password;
				query.TryGetValue("CustomerName", out customer);
				query.TryGetValue("Username", out user);
				query.TryGetValue("Password", out password);
				byte[] file = _Server.ClientDownload(local.Substring(7), customer, user, password);
				if (file == null)
				{
					ctx.Response.StatusCode = 403;
					return;
				}
				ctx.Response.ContentType = "application/octet-stream";
				ctx.Response.OutputStream.Write(file, 0, file.Length);
				return;
			}

			string ns;
			if (string.Compare(local, "ServerInterfaceEx.asmx", true) == 0)
			{
				ns = ServerNamespace;
			}
			else if (string.Compare(local, "PODInterfaceEx.asmx", true) == 0)
			{
				ns = PODNamespace;
			}
			else
			{
				ctx.Response.StatusCode = 404;
				return;
			}

			XmlDocument doc = new XmlDocument();
			doc.Load(ctx.Request.InputStream);
			XmlNamespaceManager nm = new XmlNamespaceManager(doc.NameTable);
			nm.AddNamespace("soap", SoapNamespace);
			XmlElement call = null;
			XmlNode body = doc.SelectSingleNode("/soap:Envelope/soap:Body", nm);
			if (body != null)
			{
				foreach (XmlNode n in body.ChildNodes)
				{
					if (n is XmlElement)
					{
						call = (XmlElement)n;
						break;
					}
				}
			}
			if (call == null || call.NamespaceURI != ns)
			{
				Fault(ctx, "soap:Client", "No call in the namespace " + ns);
				return;
			}

			SoapRequest req = new SoapRequest(call);
			ServerResponse result = ns == ServerNamespace ? _Server.Call(req) : _POD.Call(req);
			if (result == null)
			{
				Fault(ctx, "soap:Client", "Unknown or unsupported operation " + req.Method);
				return;
			}

			XmlWriterSettings ws = new XmlWriterSettings();
			ws.Encoding = new UTF8Encoding(false);
			MemoryStream ms = new MemoryStream();
			using (XmlWriter w = XmlWriter.Create(ms, ws))
			{
				w.WriteStartElement("soap", "Envelope", SoapNamespace);
				w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
				w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
				w.WriteStartElement("Body", SoapNamespace);
				w.WriteStartElement(req.Method + "Response", ns);
				Serializer(result.GetType(), req.Method + "Result", ns).Serialize(w, result);
				w.WriteEndElement();
				w.WriteEndElement();
				w.WriteEndElement();
			}
			Send(ctx, 200, ms.ToArray());
		}

		private static void Fault(HttpListenerContext ctx, string code, string text)
		{
			string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SoapNamespace + "\"><soap:Body><soap:Fault><faultcode>"
				+ code + "</faultcode><faultstring>" + System.Security.SecurityElement.Escape(text) + "</faultstring></soap:Fault></soap:Body></soap:Envelope>";
			Send(ctx, 500, Encoding.UTF8.GetBytes(xml));
		}

		private static void Send(HttpListenerContext ctx, int status, byte[] data)
		{
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = "text/xml; charset=utf-8";
			ctx.Response.ContentLength64 = data.Length;
			ctx.Response.OutputStream.Write(data, 0, data.Length);
		}

		public void Dispose()
		{
			_Listener.Close();
		}
	}
}
