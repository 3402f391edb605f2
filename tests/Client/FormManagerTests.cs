/*
 * Exercises FormManager's template and session storage directly, with databases and folders under
 * a per-test temp folder that Dispose removes. The template test imports the same form and
 * revision twice, then deletes it. The session test builds sessions in memory from the template
 * plus a hidden Name field, imports them twice and then discards them. Opening a new database over
 * the same XML file after a change checks that the change reached disk, not just memory.
 */
using System;
using System.IO;
using TalroVel.MiForms;
using TalroVel.MiForms.Storage;
using TalroVel.MiForms.Storage.Database;
using Xunit;

namespace TalroVel.Tests.Client
{
	// The client's storage jobs, through FormManager as the client calls it (forms without ink:
	// the component itself can't be created under Mono).
	public class FormManagerTests : IDisposable
	{
		/// <summary>
		/// The [Name] placeholder in DESCRIPTOR is filled from the field of that name, which is how
		/// the session descriptor becomes "Visit Bob".
		/// </summary>
		const string Template =
			"<MI-FORM FORM_ID=\"F7\" NAME=\"Visit\" REVISION=\"3\" DESCRIPTOR=\"Visit [Name]\">\n" +
			"  <ANOTO_INFO NOTEBOOK_MODE=\"No\">\n" +
			"    <ANOTO_PATTERN_MAP PAGE_NUM=\"1\" PATTERNS=\"1.2.3.10\" />\n" +
			"  </ANOTO_INFO>\n" +
			"  <PAGE SEQ_NUM=\"1\" NAME=\"P1\" SIZE=\"8.5,11\" />\n" +
			"</MI-FORM>";

		readonly string _Dir = Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
		readonly FormManager _Manager;

		public FormManagerTests()
		{
			Directory.CreateDirectory(_Dir);
			_Manager = new FormManager(new Logger(_Dir + "log.txt"));
		}

		public void Dispose()
		{
			Directory.Delete(_Dir, true);
		}

		string Write(string name, string text)
		{
			File.WriteAllText(_Dir + name, text);
			return _Dir + name;
		}

		// A started session whose hidden field Name holds the value.
		static string Session(string name)
		{
			Form form = new Form();
			// The Replace turns the self-closing PAGE into one that holds a hidden Name field, so
			// the template tests can keep using the constant without any field.
			Assert.True(form.Load(Template.Replace("SIZE=\"8.5,11\" />", "SIZE=\"8.5,11\"><HIDDEN NAME=\"Name\" /></PAGE>")));
			form.StartSession(new Credentials("", "anna", "", "pc1"));
			Data data = form.CreateData();
			data.Value = name;
			form.GetFormControlByName("Name").Data_RW.Add(data);
			string xml = "";
			// xml starts empty and receives the session XML by reference; the return value reports
			// success.
			Assert.True(form.BuildXMLString(ref xml));
			return xml;
		}

		[Fact]
		public void ImportTemplate_StoresFileAndRecord_ReplacesSameRevision_AndPenProcessorLearnsIt()
		{
			TemplateDatabase tdb = new TemplateDatabase("Template", _Dir + "template.xml");
			TalroVel.MiForms.AnotoProcessor processor = new TalroVel.MiForms.AnotoProcessor();
			processor.Path = _Dir + "Anoto" + Path.DirectorySeparatorChar;
			string templates = _Dir + "Templates" + Path.DirectorySeparatorChar;
			TemplateRecord record;

			// One folder serves as the template, background-image and thumbnail folder here. The
			// second import of the same form ID and revision must replace the first rather than
			// add to it.
			Assert.True(_Manager.ImportTemplate(null, processor, tdb, templates, templates, templates, Write("visit.mft", Template), out record, false));
			Assert.True(_Manager.ImportTemplate(null, processor, tdb, templates, templates, templates, Write("visit.mft", Template), out record, false));

			TemplateDatabase reread = new TemplateDatabase("Template", _Dir + "template.xml");
			TemplateRecord stored = (TemplateRecord)Assert.Single(new[] { reread.GetRecord(0) });
			Assert.Equal(1, reread.NumRecords);
			Assert.Equal("F7", stored.FormID);
			Assert.Equal("Visit", stored.FormName);
			Assert.Equal(3, stored.FormRevision);
			// The template has no RELEASE_TIME, so no future deployment date is set.
			Assert.Equal(0, stored.FutureDeploymentDate);
			// The stored file equals the imported text, so on this path the template is kept
			// unencrypted.
			Assert.Equal(Template, File.ReadAllText(templates + stored.FileName));
			// The pen processor lists F7 once the template's pattern map has been installed in its
			// folder.
			Assert.Contains("F7", processor.ListInstalledForms().ToArray());

			// Deletion finds the template by form ID and revision and removes both its record and
			// its file.
			Assert.True(_Manager.DeleteTemplate("F7", 3, tdb, templates, templates, templates));
			Assert.Equal(0, tdb.NumRecords);
			Assert.False(File.Exists(templates + stored.FileName));
		}

		[Fact]
		public void ImportSession_SameSessionAgain_UpdatesItsRecord_EncryptedForItsUserOnly()
		{
			SessionDatabase sdb = new SessionDatabase("Session", _Dir + "session.xml");
			string sessions = _Dir + "Sessions" + Path.DirectorySeparatorChar;

			string ann = Session("Ann");
			Assert.True(_Manager.ImportSession(null, sdb, sessions, sessions, "anna", Write("s.mfs", ann), null, _Dir, null, false, true));
			SessionRecord first = (SessionRecord)sdb.GetRecord(0);
			string id = first.SessionID;
			// Same session ID with a new Name value: the existing record object is updated in
			// place, as Assert.Same checks, rather than being replaced.
			Assert.True(_Manager.ImportSession(null, sdb, sessions, sessions, "anna", Write("s.mfs", ann.Replace(">Ann<", ">Bob<")), null, _Dir, null, true, true));

			Assert.Equal(1, sdb.NumRecords);
			Assert.Same(first, sdb.GetRecord(0));
			Assert.False(string.IsNullOrEmpty(id));
			Assert.Equal(id, first.SessionID);
			// The file name is the session ID plus ".mfse".
			Assert.Equal(id + ".mfse", first.FileName);
			Assert.Equal("Visit Bob", first.Descriptor);
			Assert.True(first.ReadOnly);
			// Encryption is keyed by user name. Reading as the owner yields the session XML;
			// reading as another user yields no MI-FORM text, and a null result counts as empty.
			Assert.Contains("Bob", new Encryption(null, "anna").ReadStringFromFile(sessions + first.FileName));
			Assert.DoesNotContain("MI-FORM", new Encryption(null, "bert").ReadStringFromFile(sessions + first.FileName) ?? "");

			_Manager.DiscardSession(sdb, first, sessions);
			// A fresh database over the same file finds nothing, so DiscardSession also wrote the
			// removal to disk.
			Assert.Equal(0, new SessionDatabase("Session", _Dir + "session.xml").NumRecords);
			Assert.False(File.Exists(sessions + first.FileName));
		}
	}
}
