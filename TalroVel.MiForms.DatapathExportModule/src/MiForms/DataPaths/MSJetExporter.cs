using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Data.OleDb;


//New XML model classes

namespace TalroVel.MiForms.DataPaths
{
    /// <summary>
    /// Summary description for MSJetExporter.
    /// </summary>
    internal class MSJetExporter : Exporter
    {
        /// <summary>
        /// Exporter constructor.
        /// </summary>
        internal MSJetExporter()
        {
        }

        /// <summary>
        /// P/Invoke into the ODBC installer library; the return value only says whether the request
        /// succeeded, with no error detail.
        /// </summary>
        [DllImport("ODBCCP32.dll")]
        private static extern bool SQLConfigDataSource(
          IntPtr hwndParent, int fRequest,
          string lpszDriver, string lpszAttributes);

        /// <summary>
        /// Creates an empty MS Access database.
        /// For details, see the SQLConfigDataSource API in C++.
        /// </summary>
        /// <param name="strFileName">MDB file name.</param>
        internal static bool CreateDB(string strFileName)
        {
            // Request code passed as fRequest, named here as adding a system data source; the
            // CREATE_DB attribute in the string below is what makes the driver create the file.
            const int ODBC_ADD_SYS_DSN = 4; // Add system data source

            // The attribute list is a sequence of null-terminated strings ended by an extra null,
            // so the string needs the trailing "\0\0". The driver name is taken from the resource
            // table, so a changed resource entry changes which driver is asked.
            return SQLConfigDataSource(IntPtr.Zero, ODBC_ADD_SYS_DSN, DataPathExportModule.rm.GetString("MICROSOFT ACCESS DRIVER (*.mdb)"), "CREATE_DB=\"" + strFileName + "\"\0\0");
        }

        /// <summary>
        /// Exports a form's data to an ODBC compatible database.
        /// </summary>
        /// <param name="xForm">Form instance whose data needs to be exported.</param>
        /// <param name="xDataPath">MSJetDataPath containing DataMaps specifying which data paths are to be exported.</param>
        /// <returns>Export result object.</returns>
        internal ExportResult ExportMSJet(TalroVel.MiForms.Form xForm, MSJetDataPath xDataPath)
        {
            // These stay null until the insert stage builds them, and the INSERT step near the end
            // reads sbMapValues, so that stage must run whenever er.Success still holds there.
            StringBuilder sbSQL = null;
            StringBuilder sbMapNames = null;
            StringBuilder sbMapValues = null;
            List<string> insertValues = null;
            ExportResult er = new ExportResult();
            // Set only when the uniqueness query finds a matching row; it turns the failure back
            // into success near the end, so a duplicate is skipped without being reported as an
            // error.
            bool blnDuplicate = false;

            er.Success = true;
            er.DataPathName = xDataPath.Name;

            //-------------------------------------------------------
            // Data maps exist? Test whether export of images matters.
            //-------------------------------------------------------
            if ((xDataPath.DataMaps.Count + xDataPath.ImageMaps.Count) == 0)
            {
                // Execution carries on with Success false, so every later stage is skipped, and
                // the connection is never opened.
                er.Success = false;
                er.ResultMessage = DataPathExportModule.rm.GetString ("No datamaps or imagemaps in datapath.");
            }

            // ExpandPath receives er by reference and may record its own failure; the file check
            // below still runs on whatever path comes back.
            string dbFile = ExpandPath(xForm, xDataPath.AdvancedPathName, xDataPath.AdvancedFileName, xDataPath.DatabaseName, ref er);

            //-------------------
            // Create EMPTY,
            // IF IT DOES NOT
            // EXIST.
            //-------------------
            if (!File.Exists (dbFile))
            {
                try
                {
                    // Only runs when the file is missing, so an existing database is never
                    // recreated or emptied.
                    if (!CreateDB(dbFile))
                    {
                        er.Success = false;
                        er.ResultMessage = DataPathExportModule.rm.GetString ("Could not create MSJet database.");
                    }

                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);

                    er.Success = false;
                    er.ResultMessage = String.Format(DataPathExportModule.rm.GetString ("Could not create MSJet database:"), ex.Message);

                }

            }
            //--------------------
            // OPEN CONNECTION
            //--------------------
            OleDbConnection oleConn = null;
            if (er.Success)
            {
                // The provider prefix comes from the resource table and the file path is appended
                // straight after "Data Source=", so the resource text must end exactly there.
                string sConn = DataPathExportModule.rm.GetString ("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=") + dbFile;

                oleConn = new OleDbConnection(sConn);

                try
                {
                    oleConn.Open();
                }
                catch (System.Exception ex)
                {
                    // This catches *any* remaining error yet to be trapped, as ODBC
                    // can throw hundreds of error possibilities.
                    // This way we don't have to worry about adding a
                    // prior check for every database where device might have issues. (i.e. read-only device)
                    Console.WriteLine(ex.Message);
                    // oleConn stays non-null but closed, so the close step at the end skips it.
                    er.Success = false;
                    er.ResultMessage = String.Format(DataPathExportModule.rm.GetString ("Could not open MSJet connection:"), ex.Message);
                }
            }
            //---------------
            // CREATE TABLE
            //---------------
            OleDbCommand oleCmd;
            if (er.Success)
            {
                // Runs on every export, and the failure below is ignored when the table already
                // exists, so adding a map later does not add its column to an existing table.
                string sSQL = "CREATE TABLE ";

                sSQL += "[" + xDataPath.Table + "]";
                sSQL += " (";
                foreach (DataMap dm in xDataPath.DataMaps)
                {
                    sSQL += "[" + dm.CustField + "] ";

                    switch (dm.FieldType)
                    {
                        case DataMapFieldType.Bit:
                            sSQL += "bit";
                            break;

                        case DataMapFieldType.Integer:
                            sSQL += "integer";
                            break;

                        case DataMapFieldType.Text:
                            sSQL += "text";
                            break;

                        default:
                            // Any field type other than BOOLEAN, INTEGER or STRING becomes a memo
                            // column.
                            sSQL += "memo";
                            break;
                    }

                    // A size is appended only when positive, for example FieldSize 50 on a STRING
                    // map gives "text(50)"; zero or a negative size leaves the type bare.
                    if (dm.FieldSize > 0)
                    {
                        sSQL += "(" + dm.FieldSize.ToString() + ")";
                    }

                    sSQL += ", ";
                }

                foreach (ImageMap im in xDataPath.ImageMaps)
                {
                    sSQL += "[" + im.CustField + "] ";
                    // Image columns hold the exported file name, not the image itself, so memo is
                    // used.
                    sSQL += "memo, ";
                }

                // Remove trailing comma + space
                sSQL = sSQL.Substring(0, sSQL.Length - 2);

                // With no data maps and no image maps the earlier check has already stopped the
                // export, so the Substring above always has a trailing ", " to remove.
                sSQL += ")";

                try
                {
                    oleCmd = new OleDbCommand(sSQL, oleConn);
                    oleCmd.ExecuteNonQuery();
                }
                catch (OleDbException ex)
                {
                    // This catches *any* remaining error yet to be trapped, as ODBC
                    // can throw hundreds of error possibilities.
                    // This way we don't have to worry about adding a
                    // prior check for every database where device might have issues. (i.e. read-only device)

                    // Ignore the error, when the table already exists.
                    if (ex.Errors[0].SQLState != "3010")
                    {
                        Console.WriteLine(ex.Message);
                        er.Success = false;
                        // The format string receives both the message and the SQL, so the resource
                        // text may show either.
                        er.ResultMessage = String.Format(DataPathExportModule.rm.GetString ("Could not create MSJet table."), ex.Message, sSQL);
                    }
                }
            }

            if (er.Success)
            {
                sbSQL = new StringBuilder();

                sbSQL.Append("SELECT * FROM [");
                sbSQL.Append(xDataPath.Table);
                // A WHERE with no condition is harmless here because the query only runs when at
                // least one map is marked unique.
                sbSQL.Append("] WHERE ");

                bool blnFirst = true;
                bool blnAnyUnique = false;
                List<string> uniqueValues = new List<string>();
                foreach (DataMap dm in xDataPath.DataMaps)
                {
                    if (dm.Unique == true)
                    {
                        if (blnFirst == false)
                            sbSQL.Append(" AND ");
                        else
                            blnFirst = false;

                        blnAnyUnique = true;
                        sbSQL.Append("[");
                        sbSQL.Append(dm.CustField);
                        sbSQL.Append("] = ?");

                        // Override datamap value with designer value if not null or empty string.
                        string dmValue = "";
                        // A non-empty designer value takes precedence over the form's value for
                        // the uniqueness check; GetDataMapValue gives the insert below the same value.
                        if (!String.IsNullOrEmpty (dm.DesignerValue))
                            dmValue = dm.DesignerValue;
                        else
                            dmValue = GetDataMapValue(xForm, dm);

                        uniqueValues.Add(dmValue);
                    }
                }

                // See whether any unique DataMaps
                if (blnAnyUnique)
                {
                    // Run query for uniqueness
                    Console.WriteLine("Unique SQL:");
                    Console.WriteLine("  " + sbSQL.ToString());

                    try
                    {
                        oleCmd = new OleDbCommand(sbSQL.ToString(), oleConn);
                        foreach (string value in uniqueValues)
                            oleCmd.Parameters.AddWithValue("?", (object)value ?? DBNull.Value);
                        OleDbDataReader dr = oleCmd.ExecuteReader();
                        // Any row matching all unique fields together counts as a duplicate; the
                        // fields are joined with AND, not OR.
                        if (dr.HasRows)
                        {
                            er.Success = false;
                            blnDuplicate = true;
                            er.ResultMessage = String.Format(DataPathExportModule.rm.GetString ("Data to insert was not unique."), sbSQL.ToString());
                        }
                        dr.Close();
                        oleCmd.Dispose();
                    }
                    // This catches *any* remaining error yet to be trapped, as ODBC
                    // can throw hundreds of error possibilities.
                    // This way we don't have to worry about adding a
                    // prior check for every database where device might have issues. (i.e. read-only device)
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        er.Success = false;
                        er.ResultMessage = String.Format(DataPathExportModule.rm.GetString ("Error running uniqueness query."), ex.Message, sbSQL.ToString());
                    }
                }
            }

            if (er.Success)
            {
                sbSQL = new StringBuilder();

                sbSQL.Append("INSERT INTO ");
                sbSQL.Append("[");
                sbSQL.Append(xDataPath.Table);
                sbSQL.Append("]");
                sbSQL.Append(" ");

                sbMapValues = new StringBuilder();
                sbMapNames = new StringBuilder();
                insertValues = new List<string>();

                bool blnFirst = true;
                foreach (DataMap dm in xDataPath.DataMaps)
                {
                    string dmValue = "";

                    dmValue = GetDataMapValue(xForm, dm);

                    // Empty and null values are left out of the column list entirely, so the
                    // column gets the database default instead of an empty string.
                    if ((dmValue != "") && (dmValue != null))
                    {
                        if (blnFirst == false)
                        {
                            sbMapNames.Append(", ");
                            sbMapValues.Append(", ");
                        }
                        else
                            blnFirst = false;

                        sbMapNames.Append("[");
                        sbMapNames.Append(dm.CustField);
                        sbMapNames.Append("]");

                        // Newlines are flattened to spaces before storing; a "\r" from a "\r\n"
                        // pair is left in place.
                        dmValue = dmValue.Replace("\n", " ");

                        sbMapValues.Append("?");
                        insertValues.Add(dmValue);
                    }
                }

                //---------------------
                // EXPORT IMAGE FILES
                //---------------------
                try
                {
                    ImageMapExporter ime = new ImageMapExporter(xForm);

                    int i = 0;
                    foreach (ImageMap im in xDataPath.ImageMaps)
                    {
                        // export double-quoted filename string for MSJet
                        // Method returns with success=false, if an error occurred.
                        string sFile = "";
                        // ExportImage reports failure through er rather than by throwing, so sFile
                        // is still added even if er.Success turned false. Files are named from the
                        // FormID plus an index, for example FormID 17 gives "17-0", "17-1".
                        sFile = ime.ExportImage(xForm, xDataPath, im, xForm.FormID + "-" + i.ToString(), ref er);

                        // datamap name to insert list
                        if (blnFirst == false)
                        {
                            sbMapNames.Append(", ");
                            sbMapValues.Append(", ");
                        }
                        else
                            blnFirst = false;

                        sbMapNames.Append("[");
                        sbMapNames.Append(im.CustField);
                        sbMapNames.Append("]");

                        // filename to insert list
                        sbMapValues.Append("?");
                        insertValues.Add(sFile);

                        i++;
                    }
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    er.Success = false;
                    er.ResultMessage = DataPathExportModule.rm.GetString ("Could not export imagemaps.") + " " + ex.Message;
                }
            }

            // sbMapValues is empty only when every data value was empty and there were no image
            // maps; then no INSERT is run and the result stays successful.
            if (er.Success && !String.IsNullOrEmpty (sbMapValues.ToString()))
            {
                sbSQL.Append("(");
                sbSQL.Append(sbMapNames.ToString());
                sbSQL.Append(")");
                sbSQL.Append(" VALUES ");
                sbSQL.Append("(");
                sbSQL.Append(sbMapValues.ToString());
                sbSQL.Append(")");

                Console.WriteLine("Insert SQL:");
                Console.WriteLine("  " + sbSQL.ToString());

                try
                {
                    oleCmd = new OleDbCommand(sbSQL.ToString(), oleConn);
                    foreach (string value in insertValues)
                        oleCmd.Parameters.AddWithValue("?", (object)value ?? DBNull.Value);

                    // The number of affected rows; zero means nothing was written even though no
                    // exception was thrown.
                    int rowsAffected = oleCmd.ExecuteNonQuery();

                    if (rowsAffected == 0)
                    {
                        er.Success = false;
                        er.ResultMessage = String.Format(DataPathExportModule.rm.GetString ("Error inserting data -- no rows updated."), sbSQL.ToString());
                    }

                    oleCmd.Dispose();

                }
                // This catches *any* remaining error yet to be trapped, as ODBC
                // can throw hundreds of error possibilities.
                // This way we don't have to worry about adding a
                // prior check for every database where device might have issues. (i.e. read-only device)
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    er.Success = false;
                    er.ResultMessage = String.Format(DataPathExportModule.rm.GetString ("Error inserting data."), ex.Message, sbSQL.ToString());
                }
            }

            // A duplicate is reported as success, but ResultMessage still holds the "not unique"
            // text.
            if (blnDuplicate == true)
            {
                // No duplicate errors.
                er.Success = true;
            }

            // --------------------------
            // CLOSE CONNECTION
            // --------------------------
            if (oleConn != null && oleConn.State == System.Data.ConnectionState.Open)
            {
                try
                {
                    oleConn.Close();
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    //Success was always returned as false since ignoring exception messages related to close connection did not matter.
                    if (er.Success)
                    {
                        er.Success = false;
                        er.ResultMessage = String.Format(DataPathExportModule.rm.GetString("Could not close MSJet connection:"), ex.Message);
                    }
                }
            }

            // Copying the ticks produces a DateTime with Kind Unspecified instead of Local.
            er.Timestamp = new DateTime(DateTime.Now.Ticks);

            return er;
        }
    }
}
