using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using TalroVel.MiForms.Storage.Database;

namespace TalroVel.MiForms.Storage
{
	/// <summary>
	/// Keeps the user's template and session files and their database records: imports
	/// templates (FormID_Revision_Ticks.mft) and sessions (SessionID.mfs), saves and discards
	/// sessions, deletes templates and loads a stored file into the component. Templates and
	/// sessions are stored as their whole XML (background images inline); with encryption they
	/// are written through Encryption (sessions as .mfse under the user's key). A template's page
	/// images are also kept as files of the images folder, listed in its record: a session that
	/// comes without page images (as uploaded on finishing) takes them from there.
	/// </summary>
	public class FormManager
	{
		private static Dictionary<string, Mutex> _FinishMutexes = new Dictionary<string, Mutex>();

		private Logger _Logger;

		public FormManager(Logger logger)
		{
			_Logger = logger;
		}

		/// <summary>
		/// Reads a template or session file (a .mfse one decrypted with the user's key) and opens
		/// it in the component, its pages without background images given their template's
		/// (AddBackgroundImages); null when it can't be read or opened.
		/// </summary>
		public LoadedForm LoadFileIntoComponent(MiFormsComponent mfc, TemplateDatabase tdb, string strBackgroundImagesDir, string strFile, bool bSession, string strUser, string strTemplateDir)
		{
			try
			{
				string strXML = ReadFile(strFile, strUser);
				Form form = new Form();
				if (strXML == null || !form.Load(strXML))
					return null;
				AddBackgroundImages(form, tdb, strBackgroundImagesDir, null);
				return mfc.OpenForm(form, false);
			}
			catch (Exception ex)
			{
				Log(ex);
				return null;
			}
		}

		/// <summary>
		/// Writes the form's XML to its session file and brings its record up to date; a form
		/// saved for the first time gets a new record (file named by its session ID).
		/// </summary>
		public bool SaveSession(SessionDatabase sdb, ref SessionRecord record, LoadedForm lf, string strUser, string strSessionDir, string strThumbnailDir, bool bEncrypt)
		{
			return SaveSession(sdb, ref record, lf.Form, strUser, strSessionDir, strThumbnailDir, bEncrypt);
		}

		internal bool SaveSession(SessionDatabase sdb, ref SessionRecord record, Form form, string strUser, string strSessionDir, string strThumbnailDir, bool bEncrypt)
		{
			try
			{
				string strXML = "";
				if (!form.BuildXMLString(ref strXML))
					return false;

				bool bNew = record == null;
				if (bNew)
				{
					record = new SessionRecord();
					string strID = SessionID(form);
					record.SessionID = strID;
					record.FileName = SafeName(strID) + (bEncrypt ? ".mfse" : ".mfs");
				}
				Directory.CreateDirectory(strSessionDir);
				if (!WriteFile(strSessionDir + record.FileName, strXML, bEncrypt, strUser))
					return false;

				FillRecord(record, form);
				record.ThumbnailFileName = Path.GetFileNameWithoutExtension(record.FileName) + ".png";
				WriteThumbnail(form, strThumbnailDir + record.ThumbnailFileName);
				record.SaveDate = DateTime.Now;
				if (bNew)
					sdb.AddRecord(record);
				return sdb.Commit();
			}
			catch (Exception ex)
			{
				Log(ex);
				return false;
			}
		}

		/// <summary>
		/// Copies a session file into the session folder. A session already stored (same session
		/// ID) is replaced in place; otherwise a new record is appended (last in the database).
		/// Pages without background images are stored with the given page images (page 1 first),
		/// or else with their template's (AddBackgroundImages).
		/// </summary>
		public bool ImportSession(MiFormsComponent mfc, SessionDatabase sdb, string strSessionDir, string strThumbnailDir, string strUser, string strFile, TemplateDatabase tdb, string strBackgroundImagesDir, List<string> backgroundImages, bool bReadOnly, bool bEncrypt)
		{
			return ImportSession(sdb, strSessionDir, strThumbnailDir, strUser, strFile, tdb, strBackgroundImagesDir, backgroundImages, bReadOnly, bEncrypt) != null;
		}

		/// <summary>
		/// The record the session file went into (the stored one when the session ID is known), or null.
		/// </summary>
		internal SessionRecord ImportSession(SessionDatabase sdb, string strSessionDir, string strThumbnailDir, string strUser, string strFile, TemplateDatabase tdb, string strBackgroundImagesDir, List<string> backgroundImages, bool bReadOnly, bool bEncrypt)
		{
			try
			{
				Form form = new Form();
				if (!form.Load(File.ReadAllText(strFile)))
					return null;
				AddBackgroundImages(form, tdb, strBackgroundImagesDir, backgroundImages);

				string strID = SessionID(form);
				SessionRecord record = null;
				for (int i = 0; i < sdb.NumRecords; i++)
				{
					SessionRecord rec = (SessionRecord)sdb.GetRecord(i);
					if (rec.SessionID == strID)
					{
						record = rec;
						break;
					}
				}
				if (!SaveSession(sdb, ref record, form, strUser, strSessionDir, strThumbnailDir, bEncrypt))
					return null;
				record.ReadOnly = bReadOnly;
				return sdb.Commit() ? record : null;
			}
			catch (Exception ex)
			{
				Log(ex);
				return null;
			}
		}

		public bool ImportTemplate(MiFormsComponent mfc, AnotoProcessor anotoProcessor, TemplateDatabase tdb, string strTemplateDir, string strBackgroundImagesDir, string strThumbnailDir, string strFile, out TemplateRecord record, bool bEncrypt)
		{
			return ImportTemplate(mfc, anotoProcessor, tdb, strTemplateDir, strBackgroundImagesDir, strThumbnailDir, strFile, null, out record, bEncrypt);
		}

		/// <summary>
		/// Stores a template file and its record, replacing the same revision. A template
		/// released in the future is kept encrypted and marked with its release time until the
		/// future-deployment importer imports it again. The pen processor learns the template's
		/// patterns.
		/// </summary>
		public bool ImportTemplate(MiFormsComponent mfc, AnotoProcessor anotoProcessor, TemplateDatabase tdb, string strTemplateDir, string strBackgroundImagesDir, string strThumbnailDir, string strFile, ProgressBar pb, out TemplateRecord record, bool bEncrypt)
		{
			record = null;
			try
			{
				string strXML = File.ReadAllText(strFile);
				Form form = new Form();
				if (!form.Load(strXML))
					return false;
				Step(pb);

				DeleteTemplate(form.FormID, form.Revision, tdb, strTemplateDir, strBackgroundImagesDir, strThumbnailDir);
				Step(pb);

				record = new TemplateRecord();
				record.FormID = form.FormID;
				record.FormName = form.Name;
				record.FormRevision = form.Revision;
				record.FormVersion = form.SystemVersion;
				record.DownloadDate = DateTime.Now.Ticks;
				// A name of its own for each import: replacing a revision (a scheduled one being
				// released) leaves the old file to its caller.
				record.FileName = SafeName(form.FormID + "_" + form.Revision + "_" + DateTime.Now.Ticks) + ".mft";
				Directory.CreateDirectory(strTemplateDir);
				string strTarget = strTemplateDir + record.FileName;
				if (form.ReleaseTime > DateTime.Now)
				{
					record.FutureDeploymentDate = form.ReleaseTime.Ticks;
					if (!new Encryption(_Logger).WriteStringToFile(strTarget, strXML))
						return false;
				}
				else
				{
					File.WriteAllText(strTarget, strXML);
					if (anotoProcessor != null)
						anotoProcessor.InstallForm(strTarget);
					record.SetImageList(StoreImages(form, strBackgroundImagesDir, Path.GetFileNameWithoutExtension(record.FileName)));
				}
				record.ThumbnailFileName = Path.GetFileNameWithoutExtension(record.FileName) + ".png";
				WriteThumbnail(form, strThumbnailDir + record.ThumbnailFileName);
				Step(pb);

				tdb.AddRecord(record);
				bool bResult = tdb.Commit();
				Step(pb);
				return bResult;
			}
			catch (Exception ex)
			{
				Log(ex);
				record = null;
				return false;
			}
		}

		public bool DeleteTemplate(string strFormID, int iRevision, TemplateDatabase tdb, string strTemplateDir, string strBackgroundImagesDir, string strThumbnailDir)
		{
			try
			{
				for (int i = tdb.NumRecords - 1; i >= 0; i--)
				{
					TemplateRecord rec = (TemplateRecord)tdb.GetRecord(i);
					if (rec.FormID == strFormID && rec.FormRevision == iRevision)
					{
						DeleteFile(strTemplateDir, rec.FileName);
						DeleteFile(strThumbnailDir, rec.ThumbnailFileName);
						foreach (ImageEntry entry in rec.GetImageList())
							DeleteFile(strBackgroundImagesDir, entry.FileName);
						tdb.RemoveRecord(rec);
					}
				}
				return tdb.Commit();
			}
			catch (Exception ex)
			{
				Log(ex);
				return false;
			}
		}

		public void DiscardSession(SessionDatabase sdb, SessionRecord record, string strSessionDir)
		{
			try
			{
				DeleteFile(strSessionDir, record.FileName);
				sdb.RemoveRecord(record);
				sdb.Commit();
			}
			catch (Exception ex)
			{
				Log(ex);
			}
		}

		/// <summary>
		/// Serializes finishing one session (a named mutex per session ID, also seen by the agent
		/// sending the outbox).
		/// </summary>
		public void FinishSession_GetMutex(string strSessionID)
		{
			Mutex mutex;
			lock (_FinishMutexes)
			{
				if (!_FinishMutexes.TryGetValue(strSessionID, out mutex))
				{
					mutex = new Mutex(false, "FinishSession " + SafeName(strSessionID));
					_FinishMutexes[strSessionID] = mutex;
				}
			}
			try
			{
				mutex.WaitOne();
			}
			catch (AbandonedMutexException)
			{
			}
		}

		public void FinishSession_ReleaseMutex(string strSessionID)
		{
			Mutex mutex;
			lock (_FinishMutexes)
			{
				if (!_FinishMutexes.TryGetValue(strSessionID, out mutex))
					return;
				_FinishMutexes.Remove(strSessionID);
			}
			try
			{
				mutex.ReleaseMutex();
			}
			catch (ApplicationException)
			{
			}
			mutex.Close();
		}

		/// <summary>
		/// A template's page images are the files ImportTemplate wrote (StoreImages); a closed form
		/// adds no downsampled ones, so only the image list entries gone from the folder are dropped.
		/// </summary>
		public static void StoreDownsampledImages(TemplateDatabase tdb, string strBackgroundImagesDir, Form form)
		{
			if (tdb == null || form == null)
				return;
			for (int i = 0; i < tdb.NumRecords; i++)
			{
				TemplateRecord rec = (TemplateRecord)tdb.GetRecord(i);
				if (rec.FormID != form.FormID || rec.FormRevision != form.Revision)
					continue;
				System.Collections.ArrayList images = new System.Collections.ArrayList();
				foreach (ImageEntry entry in rec.GetImageList())
					if (File.Exists(strBackgroundImagesDir + entry.FileName))
						images.Add(entry);
				rec.SetImageList(images);
			}
		}

		/// <summary>
		/// The template's page images written to the images folder, as its record lists them.
		/// </summary>
		private static ArrayList StoreImages(Form form, string strBackgroundImagesDir, string strName)
		{
			ArrayList images = new ArrayList();
			Directory.CreateDirectory(strBackgroundImagesDir);
			for (int i = 0; i < form.Pages.Count; i++)
			{
				foreach (BackgroundImage image in ((FormPage)form.Pages[i]).BackgroundImages)
				{
					ImageEntry entry = new ImageEntry { Page = i + 1, Resolution = image.Resolution, Width = image.Width, Height = image.Height, Original = true };
					entry.FileName = strName + "_" + entry.Page + "_" + images.Count + ".png";
					File.WriteAllBytes(strBackgroundImagesDir + entry.FileName, Convert.FromBase64String(image.Contents));
					images.Add(entry);
				}
			}
			return images;
		}

		/// <summary>
		/// Pages that have no background image get theirs, written into the form's XML: from the
		/// given image files (page 1 first) or, without them, from the images of the stored
		/// template of the same form and revision.
		/// </summary>
		private static void AddBackgroundImages(Form form, TemplateDatabase tdb, string strBackgroundImagesDir, List<string> backgroundImages)
		{
			ArrayList images = new ArrayList();
			for (int i = 0; backgroundImages != null && i < backgroundImages.Count; i++)
				images.Add(new ImageEntry { Page = i + 1, FileName = backgroundImages[i] });
			for (int i = 0; backgroundImages == null && tdb != null && i < tdb.NumRecords; i++)
			{
				TemplateRecord rec = (TemplateRecord)tdb.GetRecord(i);
				if (rec.FormID != form.FormID || rec.FormRevision != form.Revision)
					continue;
				foreach (ImageEntry entry in rec.GetImageList())
				{
					entry.FileName = strBackgroundImagesDir + entry.FileName;
					images.Add(entry);
				}
			}
			bool[] bHasImage = new bool[form.Pages.Count];
			for (int i = 0; i < bHasImage.Length; i++)
				bHasImage[i] = ((FormPage)form.Pages[i]).BackgroundImages.Count > 0;
			// GDI+ opens the image by its name, which MONO_IOMAP does not map: '\' joins are made '/' there.
			foreach (ImageEntry entry in images)
				if (!bHasImage[entry.Page - 1])
					form.SetPageBackgroundImage(entry.Page, entry.FileName.Replace('\\', Path.DirectorySeparatorChar), true, false);
		}

		/// <summary>
		/// The first page drawn 128 pixels wide; a page that can't be drawn (no background
		/// image) leaves no thumbnail, and the lists show their blank one.
		/// </summary>
		private void WriteThumbnail(Form form, string strFile)
		{
			try
			{
				if (form.Pages.Count == 0)
					return;
				FormPage page = (FormPage)form.Pages[0];
				RenderEngine engine = new RenderEngine();
				using (System.Drawing.Bitmap bitmap = engine.RenderPage(page, 128.0 / page.Size.Width))
				{
					if (bitmap == null)
						return;
					Directory.CreateDirectory(Path.GetDirectoryName(strFile));
					bitmap.Save(strFile, System.Drawing.Imaging.ImageFormat.Png);
				}
			}
			catch (Exception ex)
			{
				Log(ex);
			}
		}

		private static string SessionID(Form form)
		{
			if (form.SessionData.Count > 0)
			{
				string strID = ((SessionData)form.SessionData[form.SessionData.Count - 1]).SessionID;
				if (!string.IsNullOrEmpty(strID))
					return strID;
			}
			return Guid.NewGuid().ToString();
		}

		private static void FillRecord(SessionRecord record, Form form)
		{
			record.FormID = form.FormID;
			record.FormName = form.Name;
			record.FormRevision = form.Revision;
			record.FormVersion = form.SystemVersion;
			record.Descriptor = form.GetSessionDescriptor();
			record.HasValidationErrors = form.HasValidationErrors(false);
			record.HasCriticalValidationErrors = form.HasValidationErrors(true);
			record.HasNonCriticalValidationErrors = record.HasValidationErrors && !record.HasCriticalValidationErrors;
			if (form.SessionPrefs != null)
			{
				record.AllowShare = form.SessionPrefs.AllowSharedSession;
				record.AutoExport = form.SessionPrefs.AutoExport;
				record.AutoShare = form.SessionPrefs.AutoShare;
			}
			record.LastModifiedTime = DateTime.Now.Ticks;
		}

		/// <summary>
		/// A stored file's XML (a .mfse one decrypted with the user's key). The agent reads the
		/// outbox's session files and writes the sessions it downloads with these two as well.
		/// </summary>
		public string ReadFile(string strFile, string strUser)
		{
			if (strFile.EndsWith(".mfse", StringComparison.OrdinalIgnoreCase))
				return new Encryption(_Logger, strUser).ReadStringFromFile(strFile);
			return File.ReadAllText(strFile);
		}

		public bool WriteFile(string strFile, string strXML, bool bEncrypt, string strUser)
		{
			if (bEncrypt)
				return new Encryption(_Logger, strUser).WriteStringToFile(strFile, strXML);
			File.WriteAllText(strFile, strXML);
			return true;
		}

		private static void DeleteFile(string strDir, string strName)
		{
			if (string.IsNullOrEmpty(strName))
				return;
			string strFile = strDir + strName;
			if (File.Exists(strFile))
				File.Delete(strFile);
		}

		private static string SafeName(string strName)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
				strName = strName.Replace(c, '_');
			return strName;
		}

		private static void Step(ProgressBar pb)
		{
			if (pb != null)
				pb.PerformStep();
		}

		private void Log(Exception ex)
		{
			if (_Logger != null)
				_Logger.LogException(ex);
		}
	}
}
