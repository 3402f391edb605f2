/*
 * Drives Importers through command-line arguments, in the fresh client folder and Globals that
 * ClientFolder sets up. The template import runs on a window thread so that its modal result box
 * can be read and closed. The session imports, one from a single file and one from an archive, run
 * directly and hand back the stored record through an out parameter. Each test then checks the
 * shared Globals databases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalroVel.MiForms.Client;
using TalroVel.MiForms.Client.Dialogs;
using TalroVel.MiForms.Storage.Database;
using Xunit;
using Globals = TalroVel.MiForms.Client.Globals;

namespace TalroVel.Tests.Client
{
	// "/import_template:<file>" as the command line hands it to Importers: the import dialog
	// imports and closes, then the result box tells success or failure.
	[Collection("Client windows")]
	public class CommandLineTests : ClientFolder
	{
		// Runs the import on a window thread; each result box is noted and closed.
		List<string> ImportTemplate(string file)
		{
			// Run collects the label text of every FrmModalMsgBox open during the import, so the
			// returned list holds one entry per box shown.
			return WindowThread.Run<FrmModalMsgBox>("import", () =>
			{
				Importers importers = new Importers();
				importers.Args = new CommandLineArgs(new[] { "/import_template:" + file });
				importers.ImportMFT(null, false);
			}, box => box.lblMessage.Text);
		}

		[Fact]
		public void ImportTemplate_StoresItAndTellsSuccess_ABrokenFileTellsFailure()
		{
			File.WriteAllText(_Dir + "visit.mft", "<MI-FORM FORM_ID=\"F7\" NAME=\"Visit\" REVISION=\"3\" />");
			File.WriteAllText(_Dir + "broken.mft", "<MI-FORM FORM_ID=");

			// A success names the template by name and revision; a failure names the file by its
			// full path.
			Assert.Equal(new[] { "The form template was imported:\n\nVisit - Rev.3" }, ImportTemplate(_Dir + "visit.mft"));
			Assert.Equal(new[] { "The form template could not be imported:\n\n" + _Dir + "broken.mft" }, ImportTemplate(_Dir + "broken.mft"));

			// The broken file leaves no record, so the template database holds exactly one.
			TemplateRecord record = (TemplateRecord)Assert.Single(new[] { Globals.TemplateDatabase.GetRecord(0) });
			Assert.Equal(1, Globals.TemplateDatabase.NumRecords);
			Assert.Equal("F7", record.FormID);
		}

		[Fact]
		public void ImportSession_ASessionStoredBefore_IsTheOneHandedOnToOpen()
		{
			SessionRecord record = null;
			// S-1, S-2, then S-1 again, which replaces its record in place.
			foreach (string id in new[] { "S-1", "S-2", "S-1" })
			{
				File.WriteAllText(_Dir + "s.mfs", "<MI-FORM FORM_ID=\"F7\" REVISION=\"3\"><SESSION_DATA SESSION_ID=\"" + id + "\" /></MI-FORM>");
				Importers importers = new Importers();
				importers.Args = new CommandLineArgs(new[] { "/import_session:" + _Dir + "s.mfs" });
				Assert.True(importers.ImportMFS(null, out record));
			}

			// Importing S-1 a second time replaces its record, so three imports leave two records;
			// the out record comes from the last import.
			Assert.Equal(2, Globals.SessionDatabase.NumRecords);
			Assert.Equal("S-1", record.SessionID);
		}

		[Fact]
		public void ImportSessions_AnArchiveWithAnotherFileBesideTheSession_IsImported()
		{
			string src = _Dir + "zipsrc" + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(src);
			File.WriteAllText(src + "s.mfs", "<MI-FORM FORM_ID=\"F7\" REVISION=\"3\"><SESSION_DATA SESSION_ID=\"S-1\" /></MI-FORM>");
			File.WriteAllText(src + "readme.txt", "sessions for anna");
			// CreateFromDirectory stores entries relative to src, so both files sit at the archive
			// root and the extra text file must not stop the import.
			System.IO.Compression.ZipFile.CreateFromDirectory(src, _Dir + "s.mfsz");

			Importers importers = new Importers();
			importers.Args = new CommandLineArgs(new[] { "/import_sessions:" + _Dir + "s.mfsz", "/donotopen" });
			SessionRecord record;
			Assert.True(importers.ImportMFSZ(null, out record));

			Assert.Equal("S-1", record.SessionID);
			Assert.Equal(1, Globals.SessionDatabase.NumRecords);
		}
	}
}
