/*
 * Polls the template database on a timer and imports any template whose future deployment time has
 * passed. The template's XML is read through Encryption, written to a temporary file and handed to
 * FormManager for import. After a successful import, the old record, its template file and its
 * thumbnail are deleted. Nothing is polled until Start is called, and Stop halts polling.
 */
using System;
using System.IO;
using TalroVel.MiForms.Storage;
using TalroVel.MiForms.Storage.Database;

namespace TalroVel.MiForms.Client
{
	class FutureDeploymentTemplateImporter
	{
		#region private global vars
		private System.Threading.Timer _ImportTimer;
		#endregion
		#region constructor
		internal FutureDeploymentTemplateImporter()
		{
			// The timer is created with infinite due time and period, so it stays idle until
			// Start.
			_ImportTimer = new System.Threading.Timer(new System.Threading.TimerCallback(HandleImportTimer), null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
		}
		#endregion
		#region public functions
		internal void Start()
		{
			// The first check runs after one second, then every ten seconds.
			_ImportTimer.Change(1000, 10000);
		}
		internal void Stop()
		{
			_ImportTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
		}
		#endregion
		#region event delegates
		private void HandleImportTimer(System.Object state)
		{
			for (int i = 0; i < Globals.TemplateDatabase.NumRecords; i++)
			{
				TemplateRecord record = (TemplateRecord)Globals.TemplateDatabase.GetRecord(i);
				// A value of zero or less means no deployment is scheduled.
				if (record.FutureDeploymentDate > 0)
				{
					// The stored date is compared with local-time ticks.
					if (record.FutureDeploymentDate < DateTime.Now.Ticks)
					{
						Globals.Logger.LogMessage("Future deployment time realized for template: " + record.FileName);
						Encryption E = new Encryption(Globals.Logger);
						string templateXml = E.ReadStringFromFile(Globals.TemplateDir + record.FileName);
						TextWriter TW = File.CreateText(Globals.BaseDir + "future.mft");
						TW.WriteLine(templateXml);
						TW.Close();

						FormManager FM = new FormManager(Globals.Logger);
						TemplateRecord outRecord;
						bool imported = FM.ImportTemplate(Globals.Component, Globals.AnotoProcessor, Globals.TemplateDatabase, Globals.TemplateDir, Globals.BackgroundImagesDir, Globals.TemplateThumbnailDir, Globals.BaseDir + "future.mft", out outRecord, Globals.AllowEncryption);
						// The temporary file is deleted whether or not the import succeeded.
						File.Delete(Globals.BaseDir + "future.mft");
						if (imported)
						{
							File.Delete(Globals.TemplateDir + record.FileName);
							File.Delete(Globals.TemplateThumbnailDir + record.ThumbnailFileName);
							Globals.TemplateDatabase.RemoveRecord(record);
							i = 0;
						}
					}
				}
			}
		}
		#endregion
	}
}
