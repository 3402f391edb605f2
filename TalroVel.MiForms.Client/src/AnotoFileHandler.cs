using System;
using System.Collections;
using System.IO;

using TalroVel.MiForms.Storage;
using TalroVel.MiForms.Storage.Database;

namespace TalroVel.MiForms.Client
{
	/// <summary>
	/// Turns the digital-pen files the pen plug-in leaves in the Anoto folder (*.txt) into
	/// sessions: the pen processor replays each file's ink onto the templates it names, and each
	/// resulting session goes into the user's session folder and database.
	/// </summary>
	internal class AnotoFileHandler
	{
		/// <summary>
		/// Adds the record of every session made or updated from pen data; a session already
		/// stored comes back as its existing record. Each processed file is deleted.
		/// </summary>
		internal void ProcessFiles(ref ArrayList records)
		{
			if (!Directory.Exists(Globals.AnotoDir))
				return;

			Hashtable locations = new Hashtable();
			for (int i = 0; i < Globals.TemplateDatabase.NumRecords; i++)
			{
				TemplateRecord template = (TemplateRecord)Globals.TemplateDatabase.GetRecord(i);
				if (template.FutureDeploymentDate == 0)
					locations[template.FormID] = Globals.TemplateDir + template.FileName;
			}

			FormManager fm = new FormManager(Globals.Logger);
			string[] files = Directory.GetFiles(Globals.AnotoDir, "*.txt");
			Array.Sort(files);
			string strTempFile = Globals.BaseDir + "anoto.mfs";
			foreach (string strFile in files)
			{
				SessionInfo info = Globals.AnotoProcessor.ProcessInkFile(strFile, locations, null);
				if (info == null)
				{
					Globals.Logger.LogMessage("Pen file not processed: " + strFile + " -- " + Globals.AnotoProcessor.LastError);
					continue;
				}
				foreach (string strXML in info.XMLList)
				{
					File.WriteAllText(strTempFile, strXML);
					SessionRecord record = fm.ImportSession(Globals.SessionDatabase, Globals.SessionDir, Globals.SessionThumbnailDir, Globals._OverrideDir ? "Mi-Forms User" : Globals.Username, strTempFile, null, null, null, false, Globals.AllowEncryption);
					File.Delete(strTempFile);
					if (record == null)
						continue;
					record.Temporary = info.Temporary;
					record.AnotoInkFile = info.AnotoInkFile;
					record.LockedMachine = info.LockedMachine;
					record.UseNonPODPattern = info.UseNonPODPattern;
					if (!records.Contains(record))
						records.Add(record);
				}
				File.Delete(strFile);
			}
		}
	}
}
