/*
 * Builds forms with data paths from XML and runs DataPathExportModule.ExportAllDataPaths over a
 * LoadedForm wrapper, checking the results, events and files written into a temp folder. Each test
 * gets its own class instance, so the constructor makes a fresh folder and xUnit's call to Dispose
 * deletes it afterwards. Load always adds two hidden fields: Name, whose value holds quotes, and
 * City, which is bound to an attribute XPath; the CSV, XPath and CDISC paths export these. Judged
 * by the outcomes, the four flags of ExportAllDataPaths act as re-export, stop on error, run
 * client paths and run server paths.
 */
using System;
using System.Collections;
using System.IO;
using TalroVel.MiForms;
using TalroVel.MiForms.DataPaths;
using Xunit;

namespace TalroVel.Tests.DataPaths
{
	// The client's finish-session call: DataPathExportModule.ExportAllDataPaths over a parsed form
	// (no ink: Mono cannot load the WPF type that strokes hold).
	public class DataPathExportTests : IDisposable
	{
		readonly string m_strDir = Path.Combine(Path.GetTempPath(), "dp-" + Guid.NewGuid().ToString("N"));

		public DataPathExportTests() { Directory.CreateDirectory(m_strDir); }

		/// <summary>
		/// Delete failures are swallowed so that cleanup cannot fail a test that has already
		/// finished.
		/// </summary>
		public void Dispose() { try { Directory.Delete(m_strDir, true); } catch { } }

		/// <summary>
		/// strDataPaths goes between SESSION_DATA and the PAGE, and strPageExtra goes inside the
		/// page before the two hidden fields; S-42 is the value that MF:id_session exports.
		/// </summary>
		LoadedForm Load(string strDataPaths, string strPageExtra = "")
		{
			string xml =
				"<MI-FORM FORM_ID=\"F1\" NAME=\"Intake\" REVISION=\"1\" DESCRIPTOR=\"[Name]\">\n" +
				"  <SESSION_DATA SESSION_ID=\"S-42\" />\n" + strDataPaths +
				"  <PAGE SEQ_NUM=\"1\" NAME=\"P1\" SIZE=\"2,1\">\n" + strPageExtra +
				"    <HIDDEN NAME=\"Name\" XPATH=\"/PATIENT/NAME\"><DATA>Ann \"A\" Lee</DATA></HIDDEN>\n" +
				"    <HIDDEN NAME=\"City\" XPATH=\"/PATIENT/@city\"><DATA>Oslo</DATA></HIDDEN>\n" +
				"  </PAGE>\n" +
				"</MI-FORM>";
			Form form = new Form();
			Assert.True(form.Load(xml));
			LoadedForm xLoaded = new LoadedForm(null, null);
			xLoaded.SetForm = form;
			return xLoaded;
		}

		/// <summary>
		/// Maps Name to NAME and the session id to SID with headers on; DATABASENAME names the
		/// output file.
		/// </summary>
		string Csv(string strName, string strFile, string strScope = "CLIENT") =>
			"  <DATAPATH NAME=\"" + strName + "\" TYPE=\"CSV\" SCOPE=\"" + strScope + "\" DATABASENAME=\"" + strFile + "\" INCLUDE_CSV_HEADERS=\"YES\">\n" +
			"    <DATAMAP MI_FIELD=\"Name\" CUST_FIELD=\"NAME\" />\n" +
			"    <DATAMAP MI_FIELD=\"MF:id_session\" CUST_FIELD=\"SID\" />\n" +
			"  </DATAPATH>\n";

		[Fact]
		public void CsvPathWritesHeaderOnceThenOneRowPerExport()
		{
			string strFile = Path.Combine(m_strDir, "out.csv");
			LoadedForm xLoaded = Load(Csv("csv", strFile));
			DataPathExportModule dpm = new DataPathExportModule();
			ArrayList aRun = new ArrayList();
			dpm.BeforeDataPathRun += (s, e) => aRun.Add("before " + e.DataPath.Name);
			dpm.AfterDataPathRun += (s, e) => aRun.Add("after " + e.Result.ID + " " + e.Result.Success);

			// Re-export off, stop on error off, client paths on, server paths off.
			ArrayList aResults = dpm.ExportAllDataPaths(xLoaded, false, false, true, false);

			ExportResult xResult = Assert.IsType<ExportResult>(Assert.Single(aResults));
			Assert.True(xResult.Success, xResult.ResultMessage);
			Assert.Equal(new[] { "before csv", "after csv True" }, aRun.ToArray());
			Assert.Same(xResult, Assert.Single(xLoaded.Form.Validator.ExportResults));
			Assert.True(((DataPath)xLoaded.Form.DataPaths[0]).Complete);
			// Every field is quoted and embedded quotes are doubled, so Ann "A" Lee is written as
			// "Ann ""A"" Lee".
			Assert.Equal(new[] { "\"NAME\",\"SID\"", "\"Ann \"\"A\"\" Lee\",\"S-42\"" }, File.ReadAllLines(strFile));

			// A completed path runs again only when re-export is asked for; then the row is appended.
			Assert.Empty(dpm.ExportAllDataPaths(xLoaded, false, false, true, false));
			// The path is still Complete from the first run, so the plain call yields nothing;
			// with re-export a second data row is appended and no header is rewritten, leaving 3
			// lines.
			Assert.Single(dpm.ExportAllDataPaths(xLoaded, true, false, true, false));
			Assert.Equal(3, File.ReadAllLines(strFile).Length);
		}

		[Fact]
		public void ScopeFiltersCancelAndStopOnError()
		{
			string strClient = Path.Combine(m_strDir, "client.csv"), strServer = Path.Combine(m_strDir, "server.csv");
			// This path has no DATAMAP elements, which the export rejects.
			string strBad = "  <DATAPATH NAME=\"bad\" TYPE=\"CSV\" SCOPE=\"CLIENT\" DATABASENAME=\"" + Path.Combine(m_strDir, "bad.csv") + "\" />\n";
			LoadedForm xLoaded = Load(strBad + Csv("client", strClient) + Csv("server", strServer, "SERVER"));
			DataPathExportModule dpm = new DataPathExportModule();

			// The path without maps fails with its message, recorded under its name; the run stops there.
			ArrayList aResults = dpm.ExportAllDataPaths(xLoaded, true, true, true, true);
			// Stop on error is on, so the client path listed after bad never runs and gives no
			// result.
			ExportResult xBad = (ExportResult)Assert.Single(aResults);
			Assert.False(xBad.Success);
			Assert.Equal("bad", xBad.ID);
			Assert.Equal("No datamaps or imagemaps in datapath and all fields was not specified.", xBad.DescriptionShort);
			Assert.False(File.Exists(strClient));
			Assert.False(File.Exists(Path.Combine(m_strDir, "bad.csv")));

			// Without stopping, only the client path runs when server paths are not asked for.
			aResults = dpm.ExportAllDataPaths(xLoaded, true, false, true, false);
			Assert.Equal(2, aResults.Count);
			Assert.True(File.Exists(strClient));
			Assert.False(File.Exists(strServer));

			// A handler's cancel skips the path without a result.
			dpm.BeforeDataPathRun += (s, e) => e.Cancel = e.DataPath.Name == "server";
			Assert.Empty(dpm.ExportAllDataPaths(xLoaded, true, false, false, true));
			Assert.False(File.Exists(strServer));
		}

		[Fact]
		public void XPathPathWritesEachControlAtItsPathKeepingTheFilesOtherNodes()
		{
			string strFile = Path.Combine(m_strDir, "out.xml");
			// The existing file holds an ID node that the form does not map; the export must keep
			// it, replace NAME's text and add the city attribute to PATIENT.
			File.WriteAllText(strFile, "<PATIENT><ID>7</ID><NAME>old</NAME></PATIENT>");
			// Unlike the CSV path, this XPath path succeeds with no DATAMAP elements, writing each
			// control at its own XPATH attribute.
			LoadedForm xLoaded = Load("  <DATAPATH NAME=\"xpath\" TYPE=\"XPath\" SCOPE=\"CLIENT\" DATABASENAME=\"" + strFile + "\" />\n");

			ExportResult xResult = (ExportResult)Assert.Single(new DataPathExportModule().ExportAllDataPaths(xLoaded, true, false, true, false));

			Assert.True(xResult.Success, xResult.ResultMessage);
			System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
			xDoc.Load(strFile);
			Assert.Equal("<PATIENT city=\"Oslo\"><ID>7</ID><NAME>Ann \"A\" Lee</NAME></PATIENT>", xDoc.DocumentElement.OuterXml);
		}

		[Fact]
		public void CdiscPathWritesTheOdmClinicalDataOfItsGroups()
		{
			string strControls = "";
			// Six hidden fields are added to the page, and the ODM output takes its identifiers
			// from them, as StudyOID-1 and FormOID-1 show below.
			foreach (string strName in new[] { "FileOID", "Description_ODM", "StudyOID", "MetaDataVersionOID", "StudyEventOID", "FormOID" })
				strControls += "    <HIDDEN NAME=\"" + strName + "\"><DATA>" + strName + "-1</DATA></HIDDEN>\n";
			// All three paths share this one map, Name under item group DEMOG; the string also
			// closes the DATAPATH element.
			string strMap = "    <DATAMAP MI_FIELD=\"Name\" GROUP_ID=\"DEMOG\" />\n  </DATAPATH>\n";
			LoadedForm xLoaded = Load(
				"  <DATAPATH NAME=\"odm\" TYPE=\"CDISC\" SCOPE=\"CLIENT\" DATABASENAME=\"" + m_strDir + "\">\n" + strMap +
				"  <DATAPATH NAME=\"file\" TYPE=\"CDISC\" SCOPE=\"CLIENT\" DATABASENAME=\"" + m_strDir + "/sub/odm.xml\">\n" + strMap +
				"  <DATAPATH NAME=\"attached\" TYPE=\"CDISC\" SCOPE=\"CLIENT\" DATABASENAME=\"" + m_strDir + "\" ATTACHMENT_ID=\"A1\">\n" + strMap +
				"  <ATTACHMENT_DATA ID=\"A1\" />\n", strControls);

			ArrayList aResults = new DataPathExportModule().ExportAllDataPaths(xLoaded, true, false, true, false);

			Assert.Equal(3, aResults.Count);
			ExportResult xResult = (ExportResult)aResults[0];
			Assert.True(xResult.Success, xResult.ResultMessage);
			// A file path with forward slashes is written there; an attachment with no contents fails the path.
			Assert.True(((ExportResult)aResults[1]).Success, ((ExportResult)aResults[1]).ResultMessage);
			// Equal lengths show that sub/odm.xml holds a document of the same size as the folder
			// path's Intake.xml.
			Assert.Equal(File.ReadAllText(Path.Combine(m_strDir, "Intake.xml")).Length, File.ReadAllText(Path.Combine(m_strDir, "sub", "odm.xml")).Length);
			Assert.False(((ExportResult)aResults[2]).Success);
			System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
			xDoc.Load(Path.Combine(m_strDir, "Intake.xml"));
			System.Xml.XmlNamespaceManager xNs = new System.Xml.XmlNamespaceManager(xDoc.NameTable);
			// The ODM elements are in this namespace, so the queries need the prefix bound to it
			// to match anything.
			xNs.AddNamespace("o", "http://www.cdisc.org/ns/odm/v1.2");
			Assert.Equal("StudyOID-1", xDoc.SelectSingleNode("/o:ODM/o:ClinicalData/@StudyOID", xNs).Value);
			System.Xml.XmlNode xItem = xDoc.SelectSingleNode("//o:FormData[@FormOID='FormOID-1']/o:ItemGroupData[@ItemGroupOID='DEMOG']/o:ItemData", xNs);
			Assert.Equal("Name", xItem.Attributes["ItemOID"].Value);
			// ItemOID takes the form field's name and Value takes its text, with the quotes kept
			// as plain characters.
			Assert.Equal("Ann \"A\" Lee", xItem.Attributes["Value"].Value);
		}

		[Fact]
		public void ServerRunGeneratesTheOverlayReportUntilMonoStopsAtAWpfType()
		{
			// Builds a one-page PDF in memory with iTextSharp to serve as the overlay template; it
			// is placed in the report element as base64.
			MemoryStream xPdf = new MemoryStream();
			iTextSharp.text.Document xDoc = new iTextSharp.text.Document();
			iTextSharp.text.pdf.PdfWriter.GetInstance(xDoc, xPdf);
			xDoc.Open();
			xDoc.Add(new iTextSharp.text.Paragraph("Template"));
			xDoc.Close();
			LoadedForm xLoaded = Load(
				"  <PDF_OVERLAY_REPORT NAME=\"Summary\"><PDF_OVERLAY_REPORT_PAGE PAGE_NUMBER=\"1\">\n" +
				"    <PDF_OVERLAY_REPORT_TEXT_BINDING X=\"10\" Y=\"10\" WIDTH=\"50\" HEIGHT=\"5\" FIELD_GUID=\"g-ward\" />\n" +
				"  </PDF_OVERLAY_REPORT_PAGE>" + Convert.ToBase64String(xPdf.ToArray()) + "</PDF_OVERLAY_REPORT>\n",
				"    <HIDDEN NAME=\"Ward\" GUID=\"g-ward\"><DATA>Ward 7</DATA></HIDDEN>\n");
			// DefaultPath is set on the type, not on an instance; it points any saved report at
			// the temp folder, which the last assertion checks is still empty.
			DataPathExportModule.DefaultPath = m_strDir;

			// The client's run (no server-side paths) leaves reports alone.
			Assert.Empty(new DataPathExportModule().ExportAllDataPaths(xLoaded, false, false, true, false));

			// The server's run opens the template; then Mono can't compile the page stamping, which tests each
			// bound field for an ImageAnnotation (WPF fields). The report's result shows that stop; no PDF is saved.
			ExportResult xResult = (ExportResult)Assert.Single(new DataPathExportModule().ExportAllDataPaths(xLoaded, false, false, false, true));
			Assert.Equal("Report - Summary", xResult.ID);
			Assert.False(xResult.Success);
			Assert.Contains("TalroVel.MiForms.ImageAnnotation", xResult.DescriptionShort);
			Assert.Same(xResult, Assert.Single(xLoaded.Form.Validator.ExportResults));
			// AllDirectories covers subfolders too, so nothing was written anywhere under the
			// folder.
			Assert.Empty(Directory.GetFiles(m_strDir, "*", SearchOption.AllDirectories));
		}

		[Fact]
		public void PicklistImportReadsMappedColumnsAndMarksShortRows()
		{
			string strFile = Path.Combine(m_strDir, "list.csv");
			// Three lines: a header, a row whose quoted second cell holds a comma and doubled
			// quotes, and a row with only one cell.
			File.WriteAllLines(strFile, new[] { "Code,Name", "1,\"Lee, \"\"Ann\"\"\"", "2" });
			LoadedForm xLoaded = Load(
				"  <DATAPATH NAME=\"list\" TYPE=\"CSV\" SCOPE=\"CLIENT\" DATABASENAME=\"" + strFile + "\">\n" +
				"    <DATAMAP MI_FIELD=\"Name\" CUST_FIELD=\"NAME\" />\n" +
				"    <DATAMAP MI_FIELD=\"City\" CUST_FIELD=\"code\" />\n" +
				"  </DATAPATH>\n");
			bool bInvalid = false;

			// bInvalid is passed by ref and comes back true once a row is marked invalid.
			ArrayList aRows = new CSVImporter().ImportFromCSV(xLoaded.Form, (CSVDataPath)xLoaded.Form.DataPaths[0], ref bInvalid);

			Assert.Equal(2, aRows.Count);
			// Values follow the map order, NAME then code; the quoted cell is unquoted to Lee,
			// "Ann".
			Assert.Equal(new object[] { "Lee, \"Ann\"", "1" }, ((ArrayList)aRows[0]).ToArray());
			// The short row has no Name cell, so an invalid-value message takes its place while
			// the code 2 is still read.
			Assert.Equal(new object[] { "Picklist value is invalid - 3", "2" }, ((ArrayList)aRows[1]).ToArray());
			Assert.True(bInvalid);
		}
	}
}
