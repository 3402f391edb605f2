/*
 * Exercises the processor's storage and pattern map, form look-up from pen text files, the
 * instance cache and the per-instance split, all in a fresh temp folder set as the processor's
 * Path. Setting Path creates the storage, and installing the one template maps its pattern ranges
 * and flush pattern. A second processor on the same folder reads back that stored map. Look-ups
 * run on text made by the plug-in's converter or written by hand, and the POD case adds a web
 * service client from a test server fixture.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Anoto.Service;
using Microsoft.Win32;
using PGC2TXT;
using TalroVel.MiForms;
using Xunit;

namespace TalroVel.Tests.AnotoProcessor
{
	// The ink replay itself (ProcessInkInternal) needs MiFormsComponent and Stroke, which hold WPF
	// types: Mono cannot load them, so only the storage, map, look-up, cache and split jobs run here.
	public class AnotoProcessorTests : IDisposable
	{
		const string Template =
			"<MI-FORM FORM_ID=\"F7\" NAME=\"Visit\" REVISION=\"3\">\n" +
			"  <ANOTO_INFO NOTEBOOK_MODE=\"No\" CACHE_INK=\"Yes\" CACHE_NAME=\"visits\" CACHE_FLUSH_PATTERN=\"9.9.9.1\">\n" +
			"    <ANOTO_PATTERN_MAP PAGE_NUM=\"1\" PATTERNS=\"1.2.3.10-12\" />\n" +
			"    <ANOTO_PATTERN_MAP PAGE_NUM=\"2\" PATTERNS=\"1.2.3.20-24/2\" />\n" +
			"    <ANOTO_PAD_FILE PATTERNS=\"1.2.3.10-12\">UEFE</ANOTO_PAD_FILE>\n" +
			"  </ANOTO_INFO>\n" +
			"  <PAGE SEQ_NUM=\"1\" NAME=\"P1\" SIZE=\"8.5,11\" />\n" +
			"  <PAGE SEQ_NUM=\"2\" NAME=\"P2\" SIZE=\"8.5,11\" />\n" +
			"</MI-FORM>";

		readonly string _Dir = Path.Combine(Path.GetTempPath(), "anoto-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(_Dir)) Directory.Delete(_Dir, true);
		}

		/// <summary>
		/// Setting Path both configures the processor and creates its storage; a processor without
		/// it refuses work, as the unconfigured cases show.
		/// </summary>
		TalroVel.MiForms.AnotoProcessor Configured()
		{
			TalroVel.MiForms.AnotoProcessor p = new TalroVel.MiForms.AnotoProcessor();
			p.Path = _Dir;
			return p;
		}

		string WriteFile(string name, string text)
		{
			string file = Path.Combine(_Dir, name);
			File.WriteAllText(file, text);
			return file;
		}

		TalroVel.MiForms.AnotoProcessor Installed()
		{
			TalroVel.MiForms.AnotoProcessor p = Configured();
			Assert.True(p.InstallForm(WriteFile("visit.mft", Template)));
			return p;
		}

		static Form Parse(string xml)
		{
			Form form = new Form();
			Assert.True(form.Load(new StringReader(xml)));
			return form;
		}

		[Fact]
		public void Path_CreatesStorageWithEmptyMapAndCache()
		{
			TalroVel.MiForms.AnotoProcessor p = Configured();

			// The map file exists but stays empty until a form is installed, and Path is kept with
			// a trailing backslash.
			Assert.Equal(0, new FileInfo(Path.Combine(_Dir, "idmap.xml")).Length);
			Assert.True(Directory.Exists(Path.Combine(_Dir, "Cache")));
			Assert.EndsWith("\\", p.Path);
			Assert.Empty(p.ListInstalledForms());
		}

		[Fact]
		public void InstallForm_MapsEveryPatternOfTheRanges_AndNextProcessorReadsTheMap()
		{
			Installed();

			TalroVel.MiForms.AnotoProcessor again = Configured();
			Assert.Equal(new[] { "F7" }, again.ListInstalledForms().Cast<string>());
			Assert.Equal(new[] { "1.2.3.10", "1.2.3.11", "1.2.3.12", "1.2.3.20", "1.2.3.22", "1.2.3.24", "9.9.9.1" },
				again.ListPatternsForForm("F7").Cast<string>().OrderBy(s => s));
			Assert.True(Directory.Exists(Path.Combine(_Dir, "Cache", "visits")));
			Assert.True(again.isPatternNonPODAllocated(new System.Collections.Generic.List<string> { "1.2.3.22" }));
			Assert.False(again.isPatternNonPODAllocated(new System.Collections.Generic.List<string> { "7.7.7.7" }));
		}

		[Fact]
		public void InstallForm_FetchesTemplateByURL()
		{
			// Binding to port 0 gets a free port from the system, which is then released for the
			// HTTP listener. The callback serves the template text to a single request.
			System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			free.Start();
			int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			using (System.Net.HttpListener web = new System.Net.HttpListener())
			{
				web.Prefixes.Add("http://127.0.0.1:" + port + "/");
				web.Start();
				web.BeginGetContext(ar =>
				{
					System.Net.HttpListenerContext ctx = web.EndGetContext(ar);
					byte[] body = System.Text.Encoding.UTF8.GetBytes(Template);
					ctx.Response.OutputStream.Write(body, 0, body.Length);
					ctx.Response.Close();
				}, null);

				TalroVel.MiForms.AnotoProcessor p = Configured();
				Assert.True(p.InstallForm("http://127.0.0.1:" + port + "/visit.mft"));
				Assert.Equal(7, p.ListPatternsForForm("F7").Count);
			}
		}

		[Fact]
		public void InstallForm_WritesPadAndIndexIntoThePenSoftwarePadFolder()
		{
			// The pad folder comes from a registry value. The finally block removes the key so the
			// other tests do not see it.
			string pads = Path.Combine(_Dir, "pads");
			Directory.CreateDirectory(pads);
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Anoto\\StorageHandler"))
			{
				key.SetValue("PadPath", pads);
			}
			try
			{
				Installed();
			}
			finally
			{
				Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Anoto", false);
			}

			Assert.Equal("PAD", File.ReadAllText(Path.Combine(pads, "Mi-Forms-1.2.3.10-12.pad")));
			// The index lists each pattern of the range on its own LF-terminated line, and both
			// files are named after the range.
			Assert.Equal("1.2.3.10\n1.2.3.11\n1.2.3.12\n", File.ReadAllText(Path.Combine(pads, "Mi-Forms-1.2.3.10-12.idx")));
		}

		[Fact]
		public void LookupFormIDsAndPenID_ReadThePenTextFile()
		{
			TalroVel.MiForms.AnotoProcessor p = Installed();
			Assert.True(p.InstallForm(Parse("<MI-FORM FORM_ID=\"G8\" REVISION=\"1\"><ANOTO_INFO>" +
				"<ANOTO_PATTERN_MAP PAGE_NUM=\"1\" PATTERNS=\"5.5.5.1\" /></ANOTO_INFO><PAGE SEQ_NUM=\"1\" /></MI-FORM>")));

			// The plug-in's converter writes the strokes in time order: G8's page was written first.
			PenRequest req = new PenRequestClass();
			// G8 maps only 5.5.5.1. Its stroke 99 comes first in the converted text, so G8 is
			// listed before F7.
			req.Initialize("PEN AJX-123\nPAGE 1.2.3.22\nSTROKE 100 500 100\n0 0 10\n10 0 20\n" +
				"PAGE 5.5.5.1\nSTROKE 99 250 50\n5 5 30\n5 6 40\n");
			string ink = WriteFile("pen.txt", new PGCConverter().RequestToText(req));

			Assert.Equal(new[] { "G8", "F7" }, p.LookupFormIDs(ink).Cast<string>());
			Assert.Equal("AJX-123", p.LookupPenID(ink));
		}

		[Fact]
		public void LookupFormIDs_Rules()
		{
			TalroVel.MiForms.AnotoProcessor p = Installed();

			// a cache-clear pattern names no form; a FORM line ends the look-up
			Assert.Empty(p.LookupFormIDs(WriteFile("clear.txt", "PEN A\nPATTERN 9.9.9.1\n")));
			Assert.Equal(new[] { "F7", "X1" }, p.LookupFormIDs(WriteFile("form.txt", "PATTERN 1.2.3.10\nFORM X1\nFORM X2\n")).Cast<string>());
			// an unknown pattern without POD fails the file
			Assert.Null(p.LookupFormIDs(WriteFile("unknown.txt", "PATTERN 7.7.7.7\n")));
			// Null marks failure: a missing file and a processor with no Path give null, not an
			// empty list.
			Assert.Null(p.LookupFormIDs(Path.Combine(_Dir, "missing.txt")));
			Assert.Null(new TalroVel.MiForms.AnotoProcessor().LookupFormIDs(WriteFile("unconfigured.txt", "FORM X1\n")));
		}

		[Fact]
		public void LookupFormIDs_UnknownPatternIsAskedOfPOD()
		{
			using (TalroVel.Tests.Server.FormsServerFixture server = new TalroVel.Tests.Server.FormsServerFixture())
			{
				File.WriteAllText(Path.Combine(server.Folder, "pod.xml"),
					"<POD Enabled='true'><Allocation FormID='P1' FormRevision='2' PreviousSessionID='-1' AllowPODInkMerging='false'>" +
					"<Page Number='1' Pattern='4.4.4.1'/><Page Number='2' Pattern='4.4.4.2'/></Allocation></POD>");
				TalroVel.MiForms.POD.PODWebserviceInterfaceEx pod = server.Client<TalroVel.MiForms.POD.PODWebserviceInterfaceEx>("anna", "secret", true);

				TalroVel.MiForms.AnotoProcessor p = Installed();
				string ink = WriteFile("pod.txt", "PEN A\nPATTERN 1.2.3.10\nPATTERN 4.4.4.2\n");
				Assert.Null(p.LookupFormIDs(ink));
				p.UsePOD = true;
				p.POD = pod;

				Assert.Equal(new[] { "F7", "P1" }, p.LookupFormIDs(ink).Cast<string>());
				// the allocation's pages are mapped for this run, as POD patterns
				Assert.Equal(new[] { "4.4.4.1", "4.4.4.2" }, p.ListPatternsForForm("P1").Cast<string>().OrderBy(s => s));
				// Patterns mapped from a POD allocation do not count as non-POD allocations.
				Assert.False(p.isPatternNonPODAllocated(new System.Collections.Generic.List<string> { "4.4.4.1" }));
			}
		}

		[Fact]
		public void ProcessInkFile_RefusesMissingFileAndUnconfiguredProcessor()
		{
			TalroVel.MiForms.AnotoProcessor p = Configured();
			Assert.Null(p.ProcessInkFile(Path.Combine(_Dir, "missing.txt"), new Hashtable(), ""));
			// Failures return null and leave the reason in LastError.
			Assert.StartsWith("File not found", p.LastError);

			TalroVel.MiForms.AnotoProcessor fresh = new TalroVel.MiForms.AnotoProcessor();
			Assert.Null(fresh.ProcessInkFile(WriteFile("ink.txt", "FORM X1\n"), new Hashtable(), ""));
			Assert.Equal("Processor is not configured", fresh.LastError);
		}

		[Fact]
		public void CachedSession_FoundByPatternOfItsInstance_AndFlushed()
		{
			TalroVel.MiForms.AnotoProcessor p = Installed();
			// pattern 1.2.3.11 is the second instance of page 1
			string instance = Path.Combine(_Dir, "Cache", "visits", "F7_3.0", "2");
			Directory.CreateDirectory(instance);
			File.WriteAllText(Path.Combine(instance, "S-42.xml"), "<MI-FORM />");

			Assert.Equal("S-42", p.GetCachedSessionIDByPattern("1.2.3.11"));
			Assert.Equal("", p.GetCachedSessionIDByPattern("1.2.3.10"));
			Assert.Single(p.ListCaches());

			Assert.True(p.FlushCacheByPattern("1.2.3.22"));
			Assert.Equal("", p.GetCachedSessionIDByPattern("1.2.3.11"));

			// Flushing by name removes the form folder under that cache; an unknown cache name
			// gives false.
			Assert.True(p.FlushCacheByName("visits"));
			Assert.False(Directory.Exists(Path.Combine(_Dir, "Cache", "visits", "F7_3.0")));
			Assert.False(p.FlushCacheByName("nothing"));
		}

		[Fact]
		public void SplitFurtherByInstance_WritesOneFilePerFormInstance()
		{
			TalroVel.MiForms.AnotoProcessor p = Installed();
			string split = WriteFile("a.split",
				"PEN P1\nPATTERN 1.2.3.10\nSTROKE 1 0 0\nPOINT 1 1 1\nPATTERN 1.2.3.20\nSTROKE 2 0 0\n" +
				"PATTERN 1.2.3.11\nSTROKE 3 0 0\nPATTERN 1.2.3.10\nSTROKE 4 0 0\n");

			// Each output is named from the input's base name plus the instance number, takes the
			// .resplit extension and repeats the PEN line first.
			Assert.True(p.splitFurtherByInstance(split));

			Assert.Equal(new[] { "PEN P1", "PATTERN 1.2.3.10", "STROKE 1 0 0", "POINT 1 1 1", "PATTERN 1.2.3.20", "STROKE 2 0 0",
				"PATTERN 1.2.3.10", "STROKE 4 0 0" }, File.ReadAllLines(Path.Combine(_Dir, "a(1).resplit")));
			Assert.Equal(new[] { "PEN P1", "PATTERN 1.2.3.11", "STROKE 3 0 0" }, File.ReadAllLines(Path.Combine(_Dir, "a(2).resplit")));
			// The instance is read from the file, giving the second pattern of each page range: 11
			// on page 1 and 22 on page 2.
			Assert.Equal(new[] { "1.2.3.11", "1.2.3.22" },
				p.ListPatternsForFormInstance("F7", Path.Combine(_Dir, "a(2).resplit")).Cast<string>().OrderBy(s => s));
		}

		[Fact]
		public void UninstallForm_RemovesItsPatternsFromTheStoredMap()
		{
			TalroVel.MiForms.AnotoProcessor p = Installed();
			// A second uninstall of the same ID reports false, and a new processor on the same
			// folder no longer sees the form in the stored map.
			Assert.True(p.UninstallForm("F7"));
			Assert.False(p.UninstallForm("F7"));

			Assert.Empty(Configured().ListInstalledForms());
		}
	}
}
