/*
 * These tests run a forms-server SoapListener on a loopback port against a data folder that the
 * fixture writes once. They then drive it through the WebserviceInterfaceEx and
 * PODWebserviceInterfaceEx clients. The fixture writes the XML and files that set up users,
 * templates, template pages and POD allocations, and it builds clients for any user. Every test in
 * the class shares that one fixture and its server. Sessions, locks and dockings that one test
 * creates therefore persist for later tests, unless that test removes them itself.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using FormsServer;
using TalroVel.CalreTo.DataReplication;
using TalroVel.MiForms.POD;
using TalroVel.MiForms.Server;
using TalroVel.MiForms.Server.Error;
using Xunit;

namespace TalroVel.Tests.Server
{
	/// <summary>
	/// The forms-server replacement on 127.0.0.1 with a small data folder: customer acme with anna (of
	/// group field) and bob, template F1 (revision 2 current, revision 1 kept; its sessions go into the
	/// queue field) with one page and a related file, bob's template G9 (its sessions go into anna's
	/// queue), and a POD allocation of two patterns.
	/// </summary>
	public class FormsServerFixture : IDisposable
	{
		/// <summary>
		/// Each fixture gets its own folder under the temp path, so parallel or repeated runs do
		/// not share data.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "formsserver-" + Guid.NewGuid().ToString("N"));
		public readonly SoapListener Server;
		public const string Template = "<MI-FORM FORM_ID=\"F1\" REVISION=\"2\"><PAGE>Prüfung ✓</PAGE></MI-FORM>";
		/// <summary>
		/// Page is set in the constructor to the PNG bytes written as the page image, so tests can
		/// compare a download byte for byte.
		/// </summary>
		public readonly byte[] Page, Related = Encoding.UTF8.GetBytes("related ✓");

		public FormsServerFixture()
		{
			// Templates are stored as templates/<FormID>/<revision>/template.xml, and related
			// files as templates/<FormID>/files.
			Directory.CreateDirectory(Path.Combine(Folder, "templates", "F1", "2"));
			Directory.CreateDirectory(Path.Combine(Folder, "templates", "F1", "files"));
			Directory.CreateDirectory(Path.Combine(Folder, "templates", "G9", "1"));
			File.WriteAllText(Path.Combine(Folder, "users.xml"),
				"<Users><User Customer='acme' Name='anna' Password='secret' Groups='field' FirstName='Anna' LastName='Lind'/>" +
				"<User Customer='acme' Name='bob' Password='hunter2'/></Users>");
			File.WriteAllText(Path.Combine(Folder, "templates.xml"),
				"<Templates><Template FormID='F1' Name='Inspection' Revision='2' Resolution='150' Customer='acme' Queue='field'>" +
				"<RelatedFile ID='7' FileName='help.txt' UploadDate='2024-01-02T03:04:05'/></Template>" +
				"<Template FormID='G9' Name='Bob only' Customer='acme' Users='bob' Queue='anna'/></Templates>");
			File.WriteAllText(Path.Combine(Folder, "templates", "F1", "2", "template.xml"), Template);
			File.WriteAllText(Path.Combine(Folder, "templates", "G9", "1", "template.xml"), "<MI-FORM FORM_ID=\"G9\"/>");
			// A blank 240 by 120 bitmap is saved as PNG and used as page 1 of F1 revision 2.
			using (Bitmap b = new Bitmap(240, 120))
			{
				MemoryStream ms = new MemoryStream();
				b.Save(ms, ImageFormat.Png);
				Page = ms.ToArray();
			}
			File.WriteAllBytes(Path.Combine(Folder, "templates", "F1", "2", "page1.png"), Page);
			File.WriteAllBytes(Path.Combine(Folder, "templates", "F1", "files", "help.txt"), Related);
			File.WriteAllText(Path.Combine(Folder, "pod.xml"),
				"<POD Enabled='true'><Allocation FormID='F1' FormRevision='2' PreviousSessionID='41' AllowPODInkMerging='false'>" +
				"<Page Number='1' Pattern='1.2.3.4'/><Page Number='2' Pattern='1.2.3.5'/><Field Name='Name' Value='Anna'/></Allocation></POD>");
			// The listener is started only after every file is written. It is given port 0, and
			// clients read Server.Port back, so they connect to whatever port the listener
			// reports.
			Server = new SoapListener(Folder, 0, "MFS");
		}

		/// <summary>
		/// Clients take the password in plain text and encrypt it with Encryption.EncryptPassword,
		/// which is the form the server expects in the credentials.
		/// </summary>
		public T Client<T>(string user, string password, bool compression) where T : WebserviceInterfaceEx, new()
		{
			T ws = new T();
			ws.NetworkSettings.Server = "127.0.0.1";
			ws.NetworkSettings.Port = Server.Port;
			ws.NetworkSettings.URLPrefix = "MFS";
			ws.NetworkSettings.UseCompression = compression;
			ws.Credentials.CustomerName = "acme";
			ws.Credentials.User = user;
			ws.Credentials.Password = Encryption.EncryptPassword(password);
			return ws;
		}

		public void Dispose()
		{
			// The server is disposed before the folder is deleted.
			Server.Dispose();
			Directory.Delete(Folder, true);
		}
	}

	/// <summary>
	/// IClassFixture gives all tests in this class one fixture instance, so one server and one data
	/// folder serve every test.
	/// </summary>
	public class FormsServerTests : IClassFixture<FormsServerFixture>
	{
		private readonly FormsServerFixture _Fx;

		public FormsServerTests(FormsServerFixture fx)
		{
			_Fx = fx;
		}

		/// <summary>
		/// Builds a client for the fixture's user in group field, with compression off by default.
		/// </summary>
		private WebserviceInterfaceEx Anna(bool compression = false)
		{
			return _Fx.Client<WebserviceInterfaceEx>("anna", "secret", compression);
		}

		[Fact]
		public void VerifyServerAndLogin_GoodPasswordPasses_BadPasswordGetsAuthenticationError()
		{
			Assert.True(Anna().VerifyServer().Success);

			ServerResponse good = Anna().VerifyLogin();
			Assert.True(good.Success);
			// FirstName comes from the User element in users.xml.
			Assert.Equal("Anna", good.ServerCredentials.FirstName);

			ServerResponse bad = _Fx.Client<WebserviceInterfaceEx>("anna", "wrong", false).VerifyLogin();
			Assert.False(bad.Success);
			AuthenticationError ae = Assert.IsType<AuthenticationError>(bad.Error);
			Assert.True(ae.UsernamePasswordFailure);
			Assert.NotNull(bad.Error.Exception.Message);

			WebserviceInterfaceEx other = Anna();
			other.Credentials.CustomerName = "nobody";
			// An unknown customer name gives an AuthenticationError flagged CustomerNotFound, not
			// UsernamePasswordFailure.
			Assert.True(Assert.IsType<AuthenticationError>(other.VerifyServer().Error).CustomerNotFound);
		}

		[Fact]
		public void EncryptedPasswordKeepsEveryByte_DecryptsBack_AndOneLetterOffIsRefused()
		{
			// RC4Engine must decrypt back to the same clear text, so no byte is lost in the round
			// trip.
			RC4Engine rc4 = new RC4Engine();
			rc4.EncryptionKey = "key";
			rc4.ClearText = "secret";
			Assert.True(rc4.Encrypt());
			Assert.True(rc4.Decrypt());
			Assert.Equal("secret", rc4.ClearText);

			// Each of these passwords differs from the stored one in a single letter, and both
			// must be refused.
			Assert.False(_Fx.Client<WebserviceInterfaceEx>("anna", "aecret", false).VerifyLogin().Success);
			Assert.False(_Fx.Client<WebserviceInterfaceEx>("anna", "sexret", false).VerifyLogin().Success);
		}

		[Fact]
		public void NoServerListening_GivesNetworkError()
		{
			WebserviceInterfaceEx ws = Anna();
			// Moves the client to a port where no server is expected, so the call fails at the
			// network level with NetworkError, not an authentication error.
			ws.NetworkSettings.Port = 9;
			ServerResponse sr = ws.VerifyServer();
			Assert.False(sr.Success);
			Assert.IsType<NetworkError>(sr.Error);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void DownloadTemplate_RevisionPageImageAndRelatedFile(bool compression)
		{
			WebserviceInterfaceEx ws = Anna(compression);
			ServerResponse list = ws.GetFormTemplatesForUser();
			Assert.True(list.Success);
			// Exactly one template is listed, because G9 carries Users='bob' and this user is not
			// bob.
			FormTemplateDescription form = Assert.Single(list.FormTemplates);
			Assert.Equal("F1", form.FormID);
			Assert.Equal(2, form.Revision);
			Assert.Equal(1, form.Pages);
			// Pages and ImageResolutions come from the single page1.png and the Resolution
			// attribute in templates.xml.
			Assert.Equal(new[] { 150.0 }, form.ImageResolutions);
			Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), form.RelatedFiles[0].UploadDate);

			Assert.Equal(FormsServerFixture.Template, ws.GetFormTemplateRevision("F1", 2).StringData);
			Assert.Equal(_Fx.Page, ws.GetFormTemplatePageBackgroundImage("F1", 2, 1, 150).BinaryData);
			Assert.Equal(_Fx.Related, ws.GetRelatedFile(form.RelatedFiles[0].ID).BinaryData);
			// The opening tag of Template is 35 characters long, so a chunk at offset 35 with
			// length 6 is exactly "<PAGE>".
			Assert.Equal("<PAGE>", ws.GetFormTemplateRevisionChunk("F1", 2, 35, 6).StringData);

			ServerResponse old = ws.GetFormTemplateRevision("F1", 1);
			Assert.False(old.Success);
			Assert.Contains("F1 revision 1", Assert.IsType<ExpectedError>(old.Error).Details);
			// G9's template file exists on disk, but this user may not fetch it.
			Assert.False(ws.GetFormTemplateRevision("G9", 1).Success);
		}

		[Fact]
		public void UploadedSession_IsConfirmedSharedAndLocked()
		{
			// The uploader is bob, with compression on. The second client belongs to the group
			// user, whose group field is the queue of F1.
			WebserviceInterfaceEx bob = _Fx.Client<WebserviceInterfaceEx>("bob", "hunter2", true), anna = Anna();
			string xml = "<MI-FORM FORM_ID=\"F1\" REVISION=\"2\" DESCRIPTOR=\"Inspection of pump ✓\"><DATA/></MI-FORM>";
			ServerResponse up = bob.UploadSession(xml);
			Assert.True(up.Success);
			string id = up.StringData;
			// Until the uploader confirms it, an uploaded session is not listed for other users,
			// and another user cannot confirm it.
			Assert.DoesNotContain(anna.GetActiveSessionsForUser().Sessions, s => s.SessionID == id);
			Assert.False(anna.ConfirmUploadedSession(id).Success);
			Assert.True(bob.ConfirmUploadedSession(id).Success);

			SessionDescription seen = anna.GetActiveSessionsForUser().Sessions.Single(s => s.SessionID == id);
			// The descriptor comes from the DESCRIPTOR attribute of the uploaded XML, and FormName
			// comes from the template's Name in templates.xml.
			Assert.Equal("Inspection of pump ✓", seen.Descriptor);
			Assert.Equal("Inspection", seen.FormName);
			Assert.Equal(xml, anna.GetSession(id).StringData);
			Assert.Equal(xml, bob.GetSession(id).StringData);
			byte[] thumb = anna.GetSessionThumbnails(new[] { id }, 1).BinaryDataArray[0];
			using (Bitmap b = new Bitmap(new MemoryStream(thumb)))
			{
				// The page is 120 pixels high, and the thumbnail comes back 60 pixels high.
				Assert.Equal(60, b.Height);
			}

			Assert.True(bob.LockSession(id).Success);
			seen = anna.GetActiveSessionsForUser().Sessions.Single(s => s.SessionID == id);
			Assert.True(seen.Locked);
			Assert.Equal("bob", seen.LockUser);
			// While bob holds the lock, another user can neither take it nor release it. Once bob
			// unlocks, another user can lock the session.
			Assert.Contains("locked by bob", Assert.IsType<ExpectedError>(anna.LockSession(id).Error).Details);
			Assert.False(anna.UnlockSession(id).Success);
			Assert.True(bob.UnlockSession(id).Success);
			Assert.True(anna.LockSession(id).Success);

			// An upload whose FORM_ID matches no template is refused.
			Assert.False(bob.UploadSession("<MI-FORM FORM_ID=\"NOPE\"/>").Success);
		}

		[Fact]
		public void LicenceUpdateIsRefused_ConnectionCheckAnswers()
		{
			WebserviceInterfaceEx ws = Anna();
			// All three licence-update calls must fail with LicenseError.
			foreach (ServerResponse sr in new[] { ws.LicenseUpdate_Supported(), ws.LicenseUpdate_Expiration(), ws.LicenseUpdate_GetLicense() })
			{
				Assert.False(sr.Success);
				Assert.IsType<LicenseError>(sr.Error);
			}
			ServerResponse check = ws.CheckConnection(new byte[8192]);
			Assert.True(check.Success);
			// The server answers CheckConnection with the number of bytes it received, here 8192.
			Assert.Equal(8192, check.IntegerData);
		}

		[Fact]
		public void ClientUpdate_OnlyWhenAClientIsPlaced_DownloadsIt()
		{
			WebserviceInterfaceEx ws = Anna();
			// Client updates are offered only while a client folder holds an executable.
			Assert.False(ws.ClientUpdate_Supported().BoolData);

			Directory.CreateDirectory(Path.Combine(_Fx.Folder, "client"));
			File.WriteAllText(Path.Combine(_Fx.Folder, "client", "9.1.0.exe"), "new client");
			Assert.True(ws.ClientUpdate_Supported().BoolData);
			// The version is the executable's file name without its extension.
			Assert.Equal("9.1.0", ws.ClientUpdate_Version().StringData);
			string file = Path.Combine(_Fx.Folder, "downloaded.exe");
			Assert.True(ws.ClientUpdate_GetClient(file).Success);
			Assert.Equal("new client", File.ReadAllText(file));
			Assert.False(_Fx.Client<WebserviceInterfaceEx>("anna", "wrong", false).ClientUpdate_GetClient(file + "2").Success);
			// The client folder is removed again, so the shared data folder is back to how the
			// fixture made it.
			Directory.Delete(Path.Combine(_Fx.Folder, "client"), true);
		}

		[Fact]
		public void POD_EnabledPrefillAndDocksOfASession()
		{
			PODWebserviceInterfaceEx pod = _Fx.Client<PODWebserviceInterfaceEx>("anna", "secret", true);
			Assert.True(pod.PODEnabled().BoolData);

			PODServerResponse prefill = pod.GetPrefillDataForPattern("1.2.3.5");
			Assert.True(prefill.Success);
			Assert.Equal("F1", prefill.PrefillData.FormID);
			Assert.Equal(41, prefill.PrefillData.PreviousSessionID);
			Assert.False(prefill.PrefillData.AllowPODInkMerging);
			Assert.Equal(new[] { "1.2.3.4", "1.2.3.5" }, prefill.PrefillData.Patterns.Select(p => p.Pattern));
			Assert.Equal("Anna", prefill.PrefillData.FieldValues[0].Value);
			Assert.IsType<ExpectedError>(pod.GetPrefillDataForPattern("9.9.9.9").Error);

			// Two dockings are added on the same pattern from different pens and machines. The
			// queue lists them in the order they were added.
			string first = pod.AddNewDocking(new[] { "1.2.3.4" }.ToList(), "PEN1", "pc-1", "a.pgc").StringData;
			pod.AddNewDocking(new[] { "1.2.3.4" }.ToList(), "PEN2", "pc-2", "b.pgc");
			PatternDocks queue = pod.GetPatternQueueXML().PatternDocksList.Single(d => d.Pattern == "1.2.3.4");
			Assert.Equal(2, queue.Docks.Count);
			Assert.Equal("a.pgc", pod.GetAnotoInkFileNameByDock(queue.Docks[0]).StringData);
			Assert.Equal(first, queue.Docks[0]);
			// The previous session ID comes from the allocation the docked pattern belongs to.
			Assert.Equal(41, pod.GetPreviousSessionID("b.pgc").IntegerData);

			PODServerResponse leading = pod.IsSessionLeading("b.pgc");
			Assert.False(leading.BoolData);
			// The second docking does not lead while the first is still docked. StringData names
			// the machine of the docking that leads.
			Assert.Equal("pc-1", leading.StringData);
			Assert.True(pod.RemoveDocksOnSession("a.pgc").BoolData);
			Assert.True(pod.IsSessionLeading("b.pgc").BoolData);
			// Both dockings are removed, so the shared server keeps no docks for later tests.
			Assert.True(pod.RemoveDocksOnSession("b.pgc").BoolData);
		}
	}
}
