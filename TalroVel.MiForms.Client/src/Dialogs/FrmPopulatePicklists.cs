/*
 * Shows a modal progress dialog that refreshes a form's picklists, caches the results in the
 * picklist database as base64-encoded rows, and then fills each picklist control from that cached
 * data. On load, a one-shot thread-pool timer marshals PopulatePicklists onto the UI thread with
 * Invoke. PopulatePicklists gets its candidates from GetPicklistsToPopulate, turns off database
 * auto-commit, and runs PopulatePicklist for each one while advancing the progress bar. It then
 * commits and closes the dialog. Form must be set before the dialog loads, and Success,
 * ContainsInvalidData and InvalidDataText can be read after it closes.
 */
namespace TalroVel.MiForms.Client.Dialogs
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Threading;

    using TalroVel.MiForms;
    using TalroVel.MiForms.Storage.Database;
    using TalroVel.MiForms.DataPaths;

    internal class FrmPopulatePicklists : System.Windows.Forms.Form
    {
        //
        // Form Locals
        //

        #region Form Locals

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblPicklist;
        private System.Windows.Forms.ProgressBar pbPicklists;

        private System.ComponentModel.Container components = null;

        private TalroVel.MiForms.Form _Form = null;
        private bool _bSuccess = false;
        /// <summary>
        /// Only ever goes from false to true, so one CSV import with invalid data marks the whole
        /// run.
        /// </summary>
        private bool _bContainsInvalidData = false;

        /// <summary>
        /// Kept in a field for the life of the dialog, and it fires once.
        /// </summary>
        private System.Threading.Timer _PopulateTimer;
        private delegate bool PopulatePicklistsDelegate();
        PopulatePicklistsDelegate populatePicklists;

        /// <summary>
        /// Overwritten by each CSV import, so it holds the text from the last CSV picklist handled
        /// and stays empty if there was none.
        /// </summary>
        private string _strInvalidDataText = string.Empty;

        #endregion
        // ----------------------------------------------------------------------------

        //
        // Init/Cleanup
        //

        #region Init Cleanup

        internal FrmPopulatePicklists()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        // ----------------------------------------------------------------------------

        //
        // Initialize the Components of this Form
        //

        #region InitializeComponent

        private void InitializeComponent()
        {
            label1 = new System.Windows.Forms.Label();
            lblPicklist = new System.Windows.Forms.Label();
            pbPicklists = new System.Windows.Forms.ProgressBar();
            SuspendLayout();

            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(8, 8);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(100, 16);
            label1.TabIndex = 0;
            label1.Text = "Populating Picklist: ";

            // 
            // lblPicklist
            // 
            lblPicklist.Location = new System.Drawing.Point(108, 8);
            lblPicklist.Name = "lblPicklist";
            lblPicklist.Size = new System.Drawing.Size(200, 16);
            lblPicklist.TabIndex = 1;

            // 
            // pbPicklists
            // 
            pbPicklists.Location = new System.Drawing.Point(16, 40);
            pbPicklists.Name = "pbPicklists";
            pbPicklists.Size = new System.Drawing.Size(384, 23);
            pbPicklists.TabIndex = 2;

            // 
            // Form1
            // 
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            ClientSize = new System.Drawing.Size(418, 87);
            ControlBox = false;
            Controls.Add(pbPicklists);
            Controls.Add(lblPicklist);
            Controls.Add(label1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Name = "FrmPopulatePicklists";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Populating Picklists";
            Load += new EventHandler(FrmPopulatePicklists_Load);
            ResumeLayout(false);
        }

        #endregion
        // ----------------------------------------------------------------------------

        //
        // Form Properties
        //

        #region Form Properties

        internal TalroVel.MiForms.Form Form
        {
            get
            {
                return _Form;
            }
            set
            {
                _Form = value;
            }
        }

        internal bool Success
        {
            get
            {
                return _bSuccess;
            }
        }

        internal bool ContainsInvalidData
        {
            get
            {
                return _bContainsInvalidData;
            }
        }

        // Used to hold the text that will be replaced/added to the picklist if the data
        // contains invalid characters
        internal string InvalidDataText
        {
            get
            {
                return _strInvalidDataText;
            }
        }

        #endregion
        // ----------------------------------------------------------------------------

        //
        // Form Methods
        //

        #region Form Methods

        internal ArrayList GetPicklistsToPopulate()
        {
            ArrayList xPicklists = new ArrayList();

            foreach (FormPage xFormPage in _Form.Pages)
            {
                foreach (FormControl control in xFormPage.Controls)
                {
                    var picklist = control as Picklist;
                    if (picklist != null)
                    {
                        // A KeepAlive picklist that already holds values is skipped, while every
                        // other picklist is a candidate.
                        if (!picklist.KeepAlive || picklist.ValueTuples.Count <= 0)
                        {
                            // Check to ensure the data path is valid
                            DataPath xDataPath = (DataPath)picklist.DataPaths[0];
                            // Only the first data path decides: a CSV path needs a non-empty file
                            // name, and any other path type is always added.
                            if (xDataPath.Type != DataPathType.CSV)
                            {
                                xPicklists.Add(picklist);
                            }
                            else if (!string.IsNullOrEmpty(((CSVDataPath)xDataPath).FileName))
                            {
                                xPicklists.Add(picklist);
                            }
                        }
                    }
                }
            }

            return xPicklists;
        }

        void FrmPopulatePicklists_Load(System.Object sender, System.EventArgs e)
        {
            // Due time 500 ms with an infinite period gives a single callback, so the work starts
            // after Load has returned.
            _PopulateTimer = new System.Threading.Timer(HandlePopulateTimer, null, 500, System.Threading.Timeout.Infinite);
        }

        void HandlePopulateTimer(Object state)
        {
            populatePicklists = new PopulatePicklistsDelegate(PopulatePicklists);
            // The callback runs on a thread-pool thread, and Invoke blocks it while
            // PopulatePicklists runs on the UI thread, which it needs because it updates controls
            // and calls Close.
            Invoke(populatePicklists);
        }

        private bool PopulatePicklist(Picklist xPicklist)
        {
            var bRepopulate = false;
            var bLogRepopulate = false;
            bool bPopulateFailed = false;
            var xPicklistRecord = Globals.PicklistDatabase.GetRecordByFormPicklist(
                _Form.FormID,
                _Form.Revision,
                xPicklist.Name);

            // With no cached record, there is nothing to fall back on, so a failed fetch makes
            // this picklist fail.
            if (xPicklistRecord == null)
            {
                bRepopulate = true;
            }
            else if (xPicklist.TTL > 0)
            {
                // Populate again if the current time is greater than the last download
                // time + the time to live
                var dtDownload = new DateTime(xPicklistRecord.LastDownloadTime);
                // For example, with a TTL of 3600 and a last download at 10:00, data counts as
                // expired after 11:00.
                dtDownload = dtDownload.AddSeconds(xPicklist.TTL);
                if (dtDownload < DateTime.Now)
                {
                    bRepopulate = true;
                }

                // Populate again if the current time is greater than the last download
                // time + the half the time to live
                dtDownload = new DateTime(xPicklistRecord.LastDownloadTime);
                // TTL / 2 is integer division, so 3600 gives 1800. Between 10:30 and 11:00, a
                // refresh is tried, but if it fails the cached data is still used. A TTL of zero
                // or less never refreshes an existing record.
                dtDownload = dtDownload.AddSeconds(xPicklist.TTL / 2);
                if (dtDownload < DateTime.Now)
                {
                    bLogRepopulate = true;
                }
            }

            if (bRepopulate || bLogRepopulate)
            {
                ArrayList xTuples = null;
                var xDataPath = (DataPath)xPicklist.DataPaths[0];
                // Only client-scope paths are fetched here, and a server-scope path counts as a
                // failed fetch.
                if (xDataPath.Scope == DataPathScope.Client)
                {
                    Globals.Logger.LogMessage(
                        "Populating picklist on client: " +
                        _Form.FormID +
                        " -- v" +
                        Convert.ToString(_Form.Revision) + " -- " + xPicklist.Name);
                    if (xDataPath.Type == DataPathType.CSV)
                    {
                        bool bContainsInvalidData = false;

                        var xCsvReader = new CSVImporter();
                        // Taken from the importer before the import runs, whatever the import's
                        // outcome.
                        _strInvalidDataText = xCsvReader.InvalidPicklistValidText;
                        xTuples = xCsvReader.ImportFromCSV(_Form, (CSVDataPath)xDataPath, ref bContainsInvalidData);
                        if (xTuples == null)
                        {
                            bPopulateFailed = true;
                            Globals.Logger.LogMessage("Populating from CSV failed");
                        }

                        // The local flag is reset for each picklist, and the field keeps the first
                        // true.
                        if (bContainsInvalidData && !_bContainsInvalidData)
                        {
                            _bContainsInvalidData = true;
                            Globals.Logger.LogMessage("Imported picklist data contained invalid data.");
                        }
                    }
                    else if (xDataPath.Type == DataPathType.ODBC)
                    {
                        var xOdbcReader = new ODBCImporter();
                        xTuples = xOdbcReader.ImportFromODBC(_Form, (ODBCDataPath)xDataPath);
                        if (xTuples == null)
                        {
                            bPopulateFailed = true;
                            Globals.Logger.LogMessage("Populating from ODBC failed");
                        }
                    }
                }
                else
                {
                    bPopulateFailed = true;
                }

                // update the database if we successfully received tuples
                if (!bPopulateFailed)
                {
                    Globals.Logger.LogMessage("Population succeeded");
                    // A picklist found in the cache keeps its one record.
                    if (xPicklistRecord == null)
                    {
                        // The new record is added to the database first and then filled in below.
                        xPicklistRecord = new PicklistRecord();
                        Globals.PicklistDatabase.AddRecord(xPicklistRecord);
                    }

                    xPicklistRecord.TTL = xPicklist.TTL;
                    xPicklistRecord.FormID = _Form.FormID;
                    xPicklistRecord.FormRevision = _Form.Revision;
                    xPicklistRecord.PicklistName = xPicklist.Name;
                    // Only client-scope paths get this far, so this is false here.
                    xPicklistRecord.ServerPopulated = (xDataPath.Scope == DataPathScope.Server);

                    // Stored as local ticks and read back with new DateTime(ticks) for the TTL
                    // check above.
                    xPicklistRecord.LastDownloadTime = DateTime.Now.Ticks;

                    // Set the picklist record's data equal to the content of the tuples
                    var sCsv = "";
                    // Each item is encoded as UTF-8 then base64, items are joined with commas and
                    // rows with newlines. Base64 has neither character, so the split below is
                    // unambiguous; for example, the row ["a","b"] becomes "YQ==,Yg==".
                    foreach (ArrayList sTuple in xTuples)
                    {
                        foreach (string sItem in sTuple)
                        {
                            sCsv += System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(sItem));
                            sCsv += ",";
                        }

                        if (!string.IsNullOrEmpty(sCsv))
                        {
                            // Removes the comma after the last item of the row.
                            sCsv = sCsv.Substring(0, sCsv.Length - 1);
                        }

                        sCsv += "\n";
                    }

                    if (sCsv.Length > 0)
                    {
                        // Removes the newline after the last row.
                        sCsv = sCsv.Substring(0, sCsv.Length - 1);
                    }

                    xPicklistRecord.Data = sCsv;
                }
            }

            // Only a missing or fully expired record turns a failed fetch into failure. A failed
            // early refresh falls through and shows the cached data.
            if (bRepopulate)
            {
                if (bPopulateFailed)
                {
                    return false;
                }
            }

            // The record exits
            string[] sTuples = xPicklistRecord.Data.Split('\n');
            // Clears the picklist and rebuilds it from the record between BeginUpdate and
            // EndUpdate.
            xPicklist.BeginUpdate();
            xPicklist.ClearItems();
            foreach (string sTuple in sTuples)
            {
                string[] sValues = sTuple.Split(',');
                var xTuple = new ArrayList();
                foreach (string sValue in sValues)
                {
                    // Reverses the encoding. Empty data splits into one row holding one empty
                    // value, which decodes to an empty string.
                    xTuple.Add(System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(sValue)));
                }

                xPicklist.AddItem(xTuple);
            }

            xPicklist.EndUpdate();

            return true;
        }

        internal bool PopulatePicklists()
        {
            var xPicklists = GetPicklistsToPopulate();
            if (xPicklists.Count == 0)
            {
                // With nothing to populate, the dialog closes as a success without touching the
                // database.
                _bSuccess = true;
                Close();

                return true;
            }

            // Writes are batched, then committed once at the end or when a picklist fails.
            Globals.PicklistDatabase.AutoCommit = false;

            pbPicklists.Minimum = 0;
            // One extra step is taken before the loop so the bar shows progress at once. For
            // example, 3 picklists give a maximum of 4, start at 1 and finish at 4.
            pbPicklists.Maximum = xPicklists.Count + 1;
            pbPicklists.Step = 1;
            pbPicklists.PerformStep();

            foreach (Picklist xPicklist in xPicklists)
            {
                lblPicklist.Text = xPicklist.Name;
                // The UI thread is busy in this loop, so the label is repainted at once.
                lblPicklist.Update();
                if (!PopulatePicklist(xPicklist))
                {
                    _bSuccess = false;
                    // The first failing picklist stops the rest, and the records already written
                    // are still committed below.
                    Close();

                    Globals.PicklistDatabase.Commit();
                    // Auto-commit is turned back on on both exit paths so later database use
                    // behaves as before.
                    Globals.PicklistDatabase.AutoCommit = true;

                    return false;
                }

                pbPicklists.PerformStep();
            }

            _bSuccess = true;

            Globals.PicklistDatabase.Commit();
            Globals.PicklistDatabase.AutoCommit = true;

            Close();
            return true;
        }

        #endregion
    }
}
