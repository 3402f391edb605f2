/*
 * Imports a template whose RELEASE_TIME lies about two seconds ahead, then calls the importer's
 * private timer handler through reflection, once before and once after that time. Before release,
 * the record stays in place and its file shows no plain form ID. After release, a record without a
 * future date and with a plain file replaces it, and the scheduled file is gone. The test waits on
 * the real clock for about three seconds.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using TalroVel.MiForms;
using TalroVel.MiForms.Client;
using TalroVel.MiForms.Storage;
using TalroVel.MiForms.Storage.Database;
using Xunit;
using Globals = TalroVel.MiForms.Client.Globals;

namespace TalroVel.Tests.Client
{
	// A template released later is kept encrypted; the future-deployment importer's timer imports
	// it once its release time has passed.
	[Collection("Client windows")]
	public class FutureDeploymentTests : ClientFolder
	{
		[Fact]
		public void ScheduledTemplate_IsImportedOnceReleased()
		{
			DateTime release = DateTime.UtcNow.AddSeconds(2);
			// RELEASE_TIME is whole seconds since the Unix epoch: ten seconds past the epoch would
			// be written as 10. The cast drops fractions, so the written time can be up to a
			// second before release.
			string xml = "<MI-FORM FORM_ID=\"F9\" NAME=\"Later\" REVISION=\"1\" RELEASE_TIME=\"" + (long)(release - new DateTime(1970, 1, 1)).TotalSeconds + "\" />";
			File.WriteAllText(_Dir + "later.mft", xml);
			TemplateRecord scheduled;
			Assert.True(new FormManager(Globals.Logger).ImportTemplate(null, Globals.AnotoProcessor, Globals.TemplateDatabase, Globals.TemplateDir,
				Globals.BackgroundImagesDir, Globals.TemplateThumbnailDir, _Dir + "later.mft", out scheduled, true));
			Assert.True(scheduled.FutureDeploymentDate > 0);
			// The form ID is absent from the stored file, so the scheduled template is kept
			// encrypted.
			Assert.DoesNotContain("F9", File.ReadAllText(Globals.TemplateDir + scheduled.FileName));
			MethodInfo tick = typeof(FutureDeploymentTemplateImporter).GetMethod("HandleImportTimer", BindingFlags.Instance | BindingFlags.NonPublic);
			FutureDeploymentTemplateImporter importer = new FutureDeploymentTemplateImporter();

			// The handler's single argument is passed as null; before release it must leave the
			// record untouched.
			tick.Invoke(importer, new object[] { null });
			Assert.Same(scheduled, Globals.TemplateDatabase.GetRecord(0));

			// The extra second covers the truncated release time.
			while (DateTime.UtcNow < release.AddSeconds(1))
				Thread.Sleep(100);
			tick.Invoke(importer, new object[] { null });

			TemplateRecord released = (TemplateRecord)Assert.Single(new[] { Globals.TemplateDatabase.GetRecord(0) });
			Assert.Equal(1, Globals.TemplateDatabase.NumRecords);
			Assert.Equal(0, released.FutureDeploymentDate);
			Assert.Contains("F9", File.ReadAllText(Globals.TemplateDir + released.FileName));
			Assert.False(File.Exists(Globals.TemplateDir + scheduled.FileName));
		}
	}
}
