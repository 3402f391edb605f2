/*
 * Imports Mi-Forms files named in a shared CommandLineArgs object: form data (.mfl), sessions
 * (.mfs and encrypted .mfse) and templates (.mft), plus zipped bundles of each. The zip variants
 * extract into a new folder under the system temp path. They point the matching file-name property
 * of Args at each extracted file in turn, call the single-file importer, then delete the folder.
 * Single-file importers read their input path from Args, not a parameter, so Args must be set
 * before any call. After a bundle import, Args holds the last extracted path. Results go into the
 * global template and session databases and the shared form component.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TalroVel.MiForms.Client.Dialogs;
using TalroVel.MiForms.Client.Resources;
using TalroVel.MiForms.Server;
using TalroVel.MiForms.Storage;
using TalroVel.MiForms.Storage.Database;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows;

namespace TalroVel.MiForms.Client
{
    /// <summary>
    /// Keeps no state of its own besides Args; each Import method reads its input path from Args
    /// and writes its results into the globals.
    /// </summary>
    internal class Importers
    {
        /// <summary>
        /// Must be set before any Import call; the bundle importers overwrite its single-file name
        /// properties as they go.
        /// </summary>
        private CommandLineArgs _Args;
        internal CommandLineArgs Args
        {
            get { return this._Args; }
            set { this._Args = value; }
        }

        /// <summary>
        /// Returns false when the archive is missing or a contained .mfl fails to import. A missing
        /// archive shows no alert here, unlike the session and template bundles. Imports stop at
        /// the first failure, and the files after it are still deleted with the folder.
        /// </summary>
        internal bool ImportMFLZ(object winForm)
        {
            // worked gates each later step, so a failure skips the rest of the work but still
            // reaches the cleanup and the return.
            var worked = true;
            if (!File.Exists(this._Args.MFLZFileName))
            {
                worked = false;
            }

            // Stays empty unless the folder was created, which is how the cleanup step knows
            // whether there is anything to delete.
            var tempDir = "";
            if (worked)
            {
                tempDir = Path.GetTempPath();
                // The folder is named with the current DateTime tick count, giving each call its
                // own subfolder of the system temp path.
                tempDir = Path.Combine(tempDir, DateTime.Now.Ticks.ToString());
                Directory.CreateDirectory(tempDir);
            }

            if (worked)
            {
                var zipper = new FastZip();
                // An empty file filter extracts every entry of the archive into tempDir.
                zipper.ExtractZip(this._Args.MFLZFileName, tempDir, "");
            }

            if (worked)
            {
                // The worked check inside the loop turns every file after a failed one into a
                // no-op.
                foreach (var file in Directory.GetFiles(tempDir, "*.mfl"))
                    if (worked)
                    {
                        // ImportMFL takes its input from Args, so the path is handed over by
                        // overwriting MFLFileName, which keeps the last extracted path after this
                        // method returns.
                        this._Args.MFLFileName = file;
                        worked = ImportMFL(winForm);
                    }
            }

            // The folder is removed with the extracted files and anything else the archive held.
            if (tempDir.Length > 0)
            {
                Directory.Delete(tempDir, true);
            }

            return worked;
        }

        /// <summary>
        /// Reads a form-data text file, takes the form ID from its first f href attribute, and
        /// finds a deployable template with that ID in the local database. It then loads that
        /// template into the global component and fills it with the file's data. With DoNotOpen the
        /// filled form is saved as a session and closed at once; otherwise it stays open as the
        /// active form. Returns false at the first step that fails.
        /// </summary>
        internal bool ImportMFL(object winForm)
        {
            var worked = true;
            if (!File.Exists(this._Args.MFLFileName))
            {
                worked = false;
            }

            var xfdf = "";
            if (worked)
                try
                {
                    // The whole file is kept in memory because both the ID search and LoadXFDF
                    // need the full text.
                    var sr = File.OpenText(this._Args.MFLFileName);
                    xfdf = sr.ReadToEnd();
                    sr.Close();
                }
                catch (Exception e)
                {
                    Globals.Logger.LogException(e);
                    worked = false;
                }

            var strFormId = "";
            if (worked)
            {
                // The search ignores case and takes the first match. Adding 8 skips the seven
                // characters of f href= plus the opening quote, then characters are copied up to
                // the closing quote: for <f href="ABC123"/> the ID is ABC123.
                var fNameStart = xfdf.IndexOf(@"f href=", StringComparison.OrdinalIgnoreCase);
                if (fNameStart > -1)
                {
                    fNameStart += 8;
                    for (; xfdf[fNameStart] != '"'; fNameStart++)
                        strFormId += xfdf[fNameStart];
                }

                // Covers both a missing attribute and an empty one such as href="".
                if (string.IsNullOrEmpty(strFormId))
                {
                    if (!this._Args.Silent)
                        MsgBox.ShowAlert(winForm, Messages.Get("MFL_UnspecifiedForm"));
                    worked = false;
                }
            }

            if (worked)
            {
                var doesExistOnMiSpace = false;
                var fetchedFromServer = false;
                // With server use on, the user's template list is requested, and on success the
                // download dialog runs before the ID is checked against that list. A server miss
                // only warns; the local lookup below still decides the result.
                if (Globals.SuperPrefs.GetBool("Network_UseServer"))
                {
                    var response = NetworkUtil.NetworkRequest(NetworkUtil.Method.GetFormTemplatesForUser, null,
                        Messages.Get("Err_SyncTemplates_ServerErrorList"), true, true, null);
                    if (!response.Success)
                    {
                        Globals.Logger.LogMessage("Sync Templates Failed: " + response.Error.Exception.Message);
                    }
                    else
                    {
                        var formTemplates = response.FormTemplates;
                        var frmDownloadTemplates = new FrmDownloadTemplates();
                        frmDownloadTemplates.ShowDialog();
                        // A cancelled download dialog skips the refresh, but the ID check against
                        // the fetched list still runs.
                        if (!frmDownloadTemplates.Cancelled)
                            RefreshTemplates();

                        // The FormID comparison is exact and case-sensitive.
                        foreach (var form in formTemplates)
                            if (strFormId == form.FormID)
                            {
                                doesExistOnMiSpace = true;
                                break;
                            }

                        if (!doesExistOnMiSpace && !this._Args.Silent)
                            MsgBox.ShowAlert(winForm,
                                string.Format(Messages.Get("MFL_SpecifiedFormNotAvailable"), strFormId));
                    }

                    // Set whenever server use is on, even after a failed request, which keeps the
                    // local not-found alert below from showing in that case.
                    fetchedFromServer = true;
                }

                // Only the local template database decides whether the import goes on; a template
                // whose deployment date has not yet come counts as absent.
                var template = CheckTemplateDatabase(strFormId);
                if (template == null)
                {
                    if (!this._Args.Silent && !fetchedFromServer)
                        MsgBox.ShowAlert(winForm,
                            string.Format(Messages.Get("MFL_SpecifiedFormDoesNotExist"), strFormId));
                    worked = false;
                }
                else
                {
                    LoadedForm form = null;
                    var manager = new FormManager(Globals.Logger);

                    // The template path is TemplateDir and the record's FileName joined by plain
                    // concatenation, so TemplateDir has to end with a separator.
                    form = manager.LoadFileIntoComponent(Globals.Component, Globals.TemplateDatabase,
                        Globals.BackgroundImagesDir, Globals.TemplateDir + template.FileName, false,
                        Globals.Username, Globals.TemplateDir);

                    if (form != null)
                    {
                        // The loaded form becomes active before LoadXFDF, which is given that same
                        // form as its target.
                        Globals.Component.ActiveForm = form;
                        worked = Globals.Component.LoadXFDF(xfdf, Globals.Component.ActiveForm);
                        if (worked)
                        {
                            if (this._Args.DoNotOpen)
                            {
                                // A null record passed by ref lets SaveSession fill in the record
                                // it stored.
                                SessionRecord sessionRecord = null;
                                // With the override flag the session is stored under the fixed
                                // Mi-Forms User name instead of the logged-in user, as the session
                                // importers do.
                                if (!Globals._OverrideDir)
                                    manager.SaveSession(Globals.SessionDatabase, ref sessionRecord, form, Globals.Username,
                                        Globals.SessionDir, Globals.SessionThumbnailDir, Globals.AllowEncryption);
                                else
                                    manager.SaveSession(Globals.SessionDatabase, ref sessionRecord, form,
                                        "Mi-Forms User",
                                        Globals.SessionDir, Globals.SessionThumbnailDir, Globals.AllowEncryption);
                                // Closing right after saving means DoNotOpen leaves no form open
                                // in the component.
                                Globals.Component.CloseForm(form);
                            }
                        }
                        else
                        {
                            if (!this._Args.Silent)
                                MsgBox.ShowAlert(winForm, Messages.Get("MFL_CouldNotLoadPrefill"));

                            // In DoNotOpen mode a form whose prefill failed is closed; otherwise
                            // it stays open as the active form despite the failure.
                            if (this._Args.DoNotOpen)
                                Globals.Component.CloseForm(form);
                        }
                    }
                    else
                    {
                        if (!this._Args.Silent)
                            MsgBox.ShowAlert(winForm, Messages.Get("MFL_CouldNotLoadTemplate"));

                        worked = false;
                    }
                }
            }

            return worked;
        }

        /// <summary>
        /// Linear scan that returns the first record whose FormID matches exactly and whose
        /// FutureDeploymentDate tick value is earlier than now. A record with zero or a past date
        /// qualifies. A match with a later date is passed over, so a later record with the same ID
        /// can still be returned. Returns null when none qualifies.
        /// </summary>
        private static TemplateRecord CheckTemplateDatabase(string strFormID)
        {
            for (var i = 0; i < Globals.TemplateDatabase.NumRecords; i++)
            {
                var templateRecord = (TemplateRecord)Globals.TemplateDatabase.GetRecord(i);

                if (templateRecord.FormID == strFormID)
                {
                    if (templateRecord.FutureDeploymentDate < DateTime.Now.Ticks)
                    {
                        return templateRecord;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Extracts a zipped session bundle and imports each session in it, stopping after the
        /// first failure. sessionRecord ends as the record of the last file imported. It is null
        /// when the archive is missing, holds no session file or an import failed. Unlike
        /// ImportMFLZ, a missing archive raises an alert whenever winForm is a WinForms Form, even
        /// with Silent set.
        /// </summary>
        internal bool ImportMFSZ(object winForm, out SessionRecord sessionRecord)
        {
            var worked = true;
            if (!File.Exists(this._Args.MFSZFileName))
            {
                worked = false;

                if (winForm is System.Windows.Forms.Form)
                    MsgBox.ShowAlert((System.Windows.Forms.Form)winForm, Messages.Get("MFSZ_Not_Found") + "\n\n" + this._Args.MFSZFileName);
            }

            var tempDir = "";
            if (worked)
            {
                tempDir = Path.GetTempPath();
                tempDir = Path.Combine(tempDir, DateTime.Now.Ticks.ToString());
                Directory.CreateDirectory(tempDir);
            }

            if (worked)
            {
                var zipper = new FastZip();
                zipper.ExtractZip(this._Args.MFSZFileName, tempDir, "");
            }

            sessionRecord = null;
            if (worked)
            {
                // When the pattern has a three-letter extension, Directory.GetFiles also returns
                // files whose extension merely starts with it, so .mfse files come back from *.mfs
                // and reach the second branch below.
                foreach (var file in Directory.GetFiles(tempDir, "*.mfs"))
                {
                    // Reset on every pass, so once an import fails, any later iteration leaves the
                    // record null.
                    sessionRecord = null;
                    if (worked)
                    {
                        // A name ending in .mfse doesn't end in .mfs, so the two branches never
                        // overlap.
                        if (file.ToLower().EndsWith(".mfs"))
                        {
                            this._Args.MFSFileName = file;
                            worked = ImportMFS(winForm, out sessionRecord);
                        }
                        else if (file.ToLower().EndsWith(".mfse"))
                        {
                            this._Args.MFSEFileName = file;
                            worked = ImportMFSE(winForm, out sessionRecord);
                        }
                    }
                }
            }

            // The folder is removed with the extracted sessions and anything else the archive held.
            if (tempDir.Length > 0)
            {
                Directory.Delete(tempDir, true);
            }

            return worked;
        }

        /// <summary>
        /// Walks the template database twice. The first pass opens each non-hidden template's
        /// thumbnail, or the built-in no-thumbnail image when the file is missing or unreadable,
        /// then disposes it. The second pass builds a list row for each non-hidden record with no
        /// future deployment date.
        /// </summary>
        void RefreshTemplates()
        {
            for (var i = 0; i < Globals.TemplateDatabase.NumRecords; i++)
            {
                var templateRecord = (TemplateRecord)Globals.TemplateDatabase.GetRecord(i);

                if (templateRecord.Hide)
                    continue;

                System.Drawing.Bitmap pic;
                // The thumbnail path is TemplateThumbnailDir and ThumbnailFileName joined by plain
                // concatenation.
                if (File.Exists(Globals.TemplateThumbnailDir + templateRecord.ThumbnailFileName))
                {
                    try
                    {
                        pic = new System.Drawing.Bitmap(Globals.TemplateThumbnailDir + templateRecord.ThumbnailFileName);
                    }
                    catch (Exception e)
                    {
                        Globals.Logger.LogException(e);
                        // An unreadable thumbnail is logged and replaced, so one bad file doesn't
                        // abort the loop.
                        pic = Messages.GetBitmap("nothumbnail.png");
                    }
                }
                else
                {
                    pic = Messages.GetBitmap("nothumbnail.png");
                }

                pic.Dispose();
            }

            var item = 0;
            for (var i = 0; i < Globals.TemplateDatabase.NumRecords; i++)
            {
                var templateRecord = (TemplateRecord)Globals.TemplateDatabase.GetRecord(i);

                // No future deployment date - Not a hidden template
                if ((templateRecord.FutureDeploymentDate <= 0) && (!templateRecord.Hide))
                {
                    // Row columns are name, ID right-aligned in 10 characters, revision in 6,
                    // description, and the download date formatted from its tick value; an ID of
                    // 42 becomes eight spaces followed by 42.
                    string[] items =
                    {
                        templateRecord.FormName, templateRecord.FormID.PadLeft(10, ' '),
                        templateRecord.FormRevisionString().PadLeft(6, ' '), templateRecord.FormDescription,
                        new DateTime(templateRecord.DownloadDate).ToString("yyyy-MM-dd HH:mm:ss")
                    };
                    // The running counter is passed as the second argument and advances only for
                    // rows that are actually built.
                    var listItem = new XPListview.XPListViewItem(items, item++);
                    listItem.Tag = templateRecord;

                    if (templateRecord.Hide)
                    {
                        listItem.ForeColor = System.Drawing.Color.Gray;
                        var newFont = new System.Drawing.Font(listItem.Font, System.Drawing.FontStyle.Italic);
                        listItem.Font = newFont;
                        foreach (ListViewItem.ListViewSubItem subItem in listItem.SubItems)
                        {
                            subItem.ForeColor = System.Drawing.Color.Gray;
                            subItem.Font = newFont;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Imports the plain session file named by Args.MFSFileName into the session database.
        /// Unless DoNotOpen is set, it then opens the stored copy in the global component. Returns
        /// true with the record on success. On failure sessionRecord is null and an alert shows
        /// unless Silent is set.
        /// </summary>
        internal bool ImportMFS(object winForm, out SessionRecord sessionRecord)
        {
            var manager = new FormManager(Globals.Logger);
            var username = "";
            // The override flag stores the session under the fixed Mi-Forms User name instead of
            // the logged-in user.
            if (!Globals._OverrideDir)
                username = Globals.Username;
            else
                username = "Mi-Forms User";

            // The record the session went into: a session already stored is replaced in place.
            sessionRecord = manager.ImportSession(Globals.SessionDatabase, Globals.SessionDir,
                    Globals.SessionThumbnailDir, username, this._Args.MFSFileName, Globals.TemplateDatabase,
                    Globals.BackgroundImagesDir, null, this._Args.ReadOnly, Globals.AllowEncryption);
            if (sessionRecord != null)
            {
                if (!this._Args.DoNotOpen)
                {
                    var user = Globals.Username;
                    if (Globals._OverrideDir)
                        user = "Mi-Forms User";

                    // Opens the copy stored in SessionDir rather than the source file, passing
                    // true where the form-data import passes false for a template.
                    manager.LoadFileIntoComponent(Globals.Component, Globals.TemplateDatabase, Globals.BackgroundImagesDir,
                    Globals.SessionDir + sessionRecord.FileName, true, user, Globals.TemplateDir);
                }

                return true;
            }
            else
            {
                sessionRecord = null;

                if (!this._Args.Silent)
                {
                    MsgBox.ShowAlert(winForm,
                        Messages.Get("Import_Session_Failure") + "\n\n" + this._Args.MFSFileName);
                }

                return false;
            }
        }
        /// <summary>
        /// Decrypts an encrypted session to a plain file under BaseDir and reopens the session
        /// database. It checks that the session's customer matches the configured network customer
        /// name, then imports the plain file as ImportMFS does and deletes it. A customer mismatch
        /// aborts and shows an alert when winForm is a WinForms Form, regardless of Silent.
        /// </summary>
        internal bool ImportMFSE(object winForm, out SessionRecord sessionRecord)
        {
            var manager = new FormManager(Globals.Logger);
            var username = "";
            if (!Globals._OverrideDir)
                username = Globals.Username;
            else
                username = "Mi-Forms User";

            string strXML = string.Empty;
            // A fixed file name, so each call overwrites the previous decrypted copy; both the
            // mismatch path and the import path delete it.
            string strDecryptedFile = Globals.BaseDir + "targetfile.mfs";
            TalroVel.MiForms.Storage.Encryption encryptor = null;
            // The encryptor is built with the current Globals.Username, even when the override
            // flag stores the session under the fixed user name.
            encryptor = new TalroVel.MiForms.Storage.Encryption(Globals.Logger, Globals.Username);
            strXML = encryptor.ReadStringFromFile(this._Args.MFSEFileName);
            TextWriter sw = File.CreateText(strDecryptedFile);
            sw.WriteLine(strXML);
            sw.Close();
            try
            {
                // The session database is reloaded from session.xml in the user's folder under
                // BaseDir. If loading throws, that file is deleted and the database is opened
                // again from scratch, so its previous entries are lost.
                Globals.SessionDatabase = new SessionDatabase("Session", Globals.BaseDir + "\\" + Globals.Username + "\\session.xml");
            }
            catch (Exception)
            {
                File.Delete(Globals.BaseDir + "\\" + Globals.Username + "\\session.xml");
                Globals.SessionDatabase = new SessionDatabase("Session", Globals.BaseDir + "\\" + Globals.Username + "\\session.xml");
            }

            // If the decrypted file can't be loaded as a form, the customer check is skipped and
            // ImportSession below decides the outcome.
            LoadedForm targetForm = Globals.Component.LoadFormFromFile(strDecryptedFile, true);
            if (targetForm!=null)
            {
              // Only the last SessionData entry is checked. The comparison is case-sensitive, so
              // abc and ABC count as a mismatch.
              SessionData currentSessionData = (SessionData)targetForm.Form.SessionData[targetForm.Form.SessionData.Count - 1];
                if (String.Compare(currentSessionData.Credentials.CustomerID, Globals.SuperPrefs.Get("Network_CustomerName")) != 0)
                {
                    if (winForm is System.Windows.Forms.Form)
                        MsgBox.ShowAlert((System.Windows.Forms.Form)winForm,
                            Messages.Get("Import_Session_Failure") + "\n\n" + this._Args.MFSEFileName);

                    sessionRecord = null;
                    File.Delete(strDecryptedFile);

                    return false;
                }
            }
            
            // As in ImportMFS, the record the session went into.
            sessionRecord = manager.ImportSession(Globals.SessionDatabase, Globals.SessionDir,
                    Globals.SessionThumbnailDir, username, strDecryptedFile, Globals.TemplateDatabase,
                    Globals.BackgroundImagesDir, null, this._Args.ReadOnly, Globals.AllowEncryption);
            // The plain copy of the decrypted session is removed once the import is done.
            File.Delete(strDecryptedFile);
            if (sessionRecord != null)
            {
                if (!this._Args.DoNotOpen)
                {
                    var user = Globals.Username;
                    if (Globals._OverrideDir)
                        user = "Mi-Forms User";

                    manager.LoadFileIntoComponent(Globals.Component, Globals.TemplateDatabase, Globals.BackgroundImagesDir,
                    Globals.SessionDir + sessionRecord.FileName, true, user, Globals.TemplateDir);
                }
                return true;
            }
            else
            {
                sessionRecord = null;

                if (!this._Args.Silent)
                {
                    if (winForm is System.Windows.Forms.Form)
                        MsgBox.ShowAlert((System.Windows.Forms.Form)winForm,
                            Messages.Get("Import_Session_Failure") + "\n\n" + this._Args.MFSEFileName);
                }

                return false;
            }
        }

        /// <summary>
        /// Imports the template file named by Args.MFTFileName. With Silent set, the FormManager
        /// imports it directly and the outcome isn't reported. Otherwise FrmImportTemplate takes
        /// the path, and a modal box reports either success with the form name and revision or
        /// failure with the file path.
        /// </summary>
        internal void ImportMFT(object winForm, bool bCloseApp)
        {
            if (winForm is System.Windows.Forms.Form)
            {
                // Only a WinForms host gets its border removed; any other winForm object is left
                // alone here.
                if (bCloseApp)
                    ((System.Windows.Forms.Form)winForm).FormBorderStyle = FormBorderStyle.None;
            }

            if (this._Args.Silent)
            {
                var manager = new FormManager(Globals.Logger);
                // The out template is not used afterwards.
                manager.ImportTemplate(Globals.Component, Globals.AnotoProcessor, Globals.TemplateDatabase,
                    Globals.TemplateDir, Globals.BackgroundImagesDir, Globals.TemplateThumbnailDir, this._Args.MFTFileName, out var template, Globals.AllowEncryption);
            }
            else
            {
                var dlg = new FrmImportTemplate();
                // The dialog receives the path through its _TemplateFile field; its _Success field
                // decides which message follows.
                dlg._TemplateFile = this._Args.MFTFileName;

                dlg.ShowDialog();

                if (dlg._Success)
                {
                    // Takes the new template to be the last record, so this depends on the import
                    // appending to the template database.
                    var template = (TemplateRecord)Globals.TemplateDatabase.GetRecord(Globals.TemplateDatabase.NumRecords - 1);

                    var result = new FrmModalMsgBox();
                    result.pbIcon.Image = Messages.GetBitmap("info.png");
                    result.lblMessage.Text = Messages.Get("Import_Template_Success") + "\n\n" + template.FormName + " - Rev." +
                                             template.FormRevision;
                    result.Text = TalroVel.MiForms.Client.Resources.Branding.Get("Product_Name");
                    result.ShowDialog();
                }
                else
                {
                    var result = new FrmModalMsgBox();
                    result.pbIcon.Image = Messages.GetBitmap("alert.png");
                    result.lblMessage.Text = Messages.Get("Import_Template_Failure") + "\n\n" + this._Args.MFTFileName;
                    result.Text = TalroVel.MiForms.Client.Resources.Branding.Get("Product_Name");
                    result.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Extracts a zipped template bundle and imports each .mft through ImportMFT with bCloseApp
        /// false. The return value only reflects whether the archive existed, since ImportMFT
        /// returns nothing. A missing archive shows an alert when winForm is a WinForms Form.
        /// </summary>
        internal bool ImportMFTZ(object winForm, bool closeApp)
        {
            var worked = true;
            if (!File.Exists(this._Args.MFTZFileName))
            {
                worked = false;

                if (winForm is System.Windows.Forms.Form)
                    MsgBox.ShowAlert((System.Windows.Forms.Form)winForm, Messages.Get("MFTZ_Not_Found") + "\n\n" + this._Args.MFTZFileName);
            }

            var tempDir = "";
            if (worked)
            {
                tempDir = Path.GetTempPath();
                tempDir = Path.Combine(tempDir, DateTime.Now.Ticks.ToString());
                Directory.CreateDirectory(tempDir);
            }

            if (worked)
            {
                var zipper = new FastZip();
                zipper.ExtractZip(this._Args.MFTZFileName, tempDir, "");
            }

            if (worked)
            {
                foreach (var file in Directory.GetFiles(tempDir, "*.mft"))
                    if (worked)
                    {
                        // ImportMFT reads its input from Args, so each extracted path is handed
                        // over by overwriting MFTFileName.
                        this._Args.MFTFileName = file;
                        ImportMFT(winForm, false);
                    }
            }

            if (tempDir.Length > 0)
            {
                foreach (var file in Directory.GetFiles(tempDir, "*.mft"))
                    File.Delete(file);
                // This delete is non-recursive, so it succeeds only when the deletions above have
                // left the folder empty.
                Directory.Delete(tempDir);
            }

            return worked;
        }
    }
}
