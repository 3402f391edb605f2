using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;


//New XML model classes

namespace TalroVel.MiForms.DataPaths
{
    /// <summary>
    /// Summary description for ODBCExporter.
    /// </summary>
    internal class ODBCExporter : Exporter
    {
        /// <summary>
        /// Exporter constructor.
        /// </summary>
        internal ODBCExporter()
        {
        }

        /// <summary>
        /// Exports a form's data to an ODBC compatible database.
        /// </summary>
        /// <param name="xForm">Form instance whose data needs to be exported.</param>
        /// <param name="xDataPath">ODBCDataPath containing DataMaps specifying which data paths are to be exported.</param>
        /// <returns>Export result object.</returns>
        internal ExportResult ExportODBC(TalroVel.MiForms.Form xForm, ODBCDataPath xDataPath)
        {
            StringBuilder sbSQL = null;
            StringBuilder sbMapNames = null;
            StringBuilder sbMapValues = null;
            List<string> insertValues = null;
            ExportResult er = new ExportResult();
            bool blnDuplicate = false;

            er.Success = true;
            er.DataPathName = xDataPath.Name;

            //-------------------------------------------------------
            // Data maps exist? Test whether export of images matters.
            //-------------------------------------------------------
            if ((xDataPath.DataMaps.Count + xDataPath.ImageMaps.Count) == 0)
            {
                // Success false skips every later stage, but the connection is still attempted in
                // the block below.
                er.Success = false;
                er.ResultMessage = DataPathExportModule.rm.GetString ("No datamaps or imagemaps in datapath.");
            }

            //---------------------
            // OPEN DATA CONNECTION
            //---------------------
            OdbcConnection odbcConn = null;
            {
                try
                {
                    // The DSN, user and password are concatenated straight into the connection
                    // string, so a ";" inside any of them splits into another connection
                    // attribute.
                    odbcConn = new OdbcConnection("DSN=" + xDataPath.DatabaseName + ";UID=" + xDataPath.Username + ";PWD=" + xDataPath.Password + ";");
                    odbcConn.Open();
                }

                // This catches *any* remaining error yet to be trapped, as ODBC
                // can throw hundreds of error possibilities.
                // This way we don't have to worry about adding a
                // prior check for every database where device might have issues. (i.e. read-only device)
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    er.Success = false;
                    er.ResultMessage = String.Format(DataPathExportModule.rm.GetString ("Could not open ODBC connection:"), ex.Message);
                }
            }

            if (er.Success)
            {
                sbSQL = new StringBuilder();

                sbSQL.Append("SELECT * FROM ");
                // Quote table names having spaces on parsing.
                if (xDataPath.Table.IndexOf(" ", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    sbSQL.Append("\""); sbSQL.Append(xDataPath.Table); sbSQL.Append("\"");
                }
                else {
                    sbSQL.Append(xDataPath.Table);
                }
                sbSQL.Append(" WHERE ");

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
                        // Column names are wrapped in double quotes, the ODBC/ANSI quoting form,
                        // where the MSJet exporter uses brackets.
                        sbSQL.Append("\"");
                        sbSQL.Append(dm.CustField);
                        sbSQL.Append("\" = ?");

                        // Override datamap value with designer value if not null or empty string.
                        string dmValue = "";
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
                        OdbcCommand odbcCmd = new OdbcCommand(sbSQL.ToString(), odbcConn);
                        foreach (string value in uniqueValues)
                            odbcCmd.Parameters.AddWithValue("?", (object)value ?? DBNull.Value);
                        OdbcDataReader dr = odbcCmd.ExecuteReader();
                        if (dr.HasRows)
                        {
                            er.Success = false;
                            blnDuplicate = true;
                            er.ResultMessage = String.Format(DataPathExportModule.rm.GetString ("Data to insert was not unique."), sbSQL.ToString());
                        }
                        dr.Close();
                        odbcCmd.Dispose();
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
                else
                    Console.WriteLine("No unique datamaps");
            }

            if (er.Success)
            {
                sbSQL = new StringBuilder();

                sbSQL.Append("INSERT INTO ");
                // Quote table names having spaces on parsing.
                if (xDataPath.Table.IndexOf(" ", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    sbSQL.Append("\""); sbSQL.Append(xDataPath.Table); sbSQL.Append("\"");
                }
                else {
                    sbSQL.Append(xDataPath.Table);
                }
                sbSQL.Append(" ");

                sbMapValues = new StringBuilder();
                sbMapNames = new StringBuilder();
                insertValues = new List<string>();

                bool blnFirst = true;
                foreach (DataMap dm in xDataPath.DataMaps)
                {
                    string dmValue = "";

                    // Override datamap value with designer value if not null or empty string.
                    if (!String.IsNullOrEmpty(dm.DesignerValue))
                        dmValue = dm.DesignerValue;
                    else
                        dmValue = GetDataMapValue(xForm, dm);

                    if ((dmValue != "") && (dmValue != null))
                    {
                        if (blnFirst == false)
                        {
                            sbMapNames.Append(", ");
                            sbMapValues.Append(", ");
                        }
                        else
                            blnFirst = false;

                        // Quote column names with spaces on parsing
                        if (dm.CustField.IndexOf(" ") != -1)
                        {
                            sbMapNames.Append("\"");
                            sbMapNames.Append(dm.CustField);
                            sbMapNames.Append("\"");
                        }
                        else
                        {
                            sbMapNames.Append(dm.CustField);
                        }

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
                        // export filename string
                        // Method returns with success=false, if an error occurred.
                        string sFile = "";
                        // Errors are reported through er, so the loop can keep going after a
                        // failure while the insert is blocked by er.Success.
                        sFile = ime.ExportImage(xForm, xDataPath, im, xForm.FormID + "-" + i.ToString(), ref er);

                        // datamap name to insert list
                        if (blnFirst == false)
                        {
                            sbMapNames.Append(", ");
                            sbMapValues.Append(", ");
                        }
                        else
                            blnFirst = false;

                        // Quote column names with spaces on parsing
                        if (im.CustField.IndexOf(" ") != -1)
                        {
                            sbMapNames.Append("\"");
                            sbMapNames.Append(im.CustField);
                            sbMapNames.Append("\"");
                        }
                        else
                        {
                            sbMapNames.Append(im.CustField);
                        }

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

            // No INSERT is run when every value was empty and there were no image maps, and the
            // result stays successful.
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
                    OdbcCommand odbcCmd = new OdbcCommand(sbSQL.ToString(), odbcConn);
                    foreach (string value in insertValues)
                        odbcCmd.Parameters.AddWithValue("?", (object)value ?? DBNull.Value);

                    int rowsAffected = odbcCmd.ExecuteNonQuery();

                    if (rowsAffected == 0)
                    {
                        er.Success = false;
                        er.ResultMessage = String.Format(DataPathExportModule.rm.GetString ("Error inserting data -- no rows updated."), sbSQL.ToString());
                    }

                    odbcCmd.Dispose();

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

            // A duplicate row is treated as success, but the "not unique" message is kept in the
            // result.
            if (blnDuplicate == true)
            {
                // No duplicate errors.
                er.Success = true;
            }

            // --------------------------
            // CLOSE CONNECTION
            // --------------------------
            if (odbcConn != null && odbcConn.State == System.Data.ConnectionState.Open)
            {
                try
                {
                    odbcConn.Close();
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    //Success was always returned as false since ignoring exception messages related to close connection did not matter.
                    if (er.Success)
                    {
                        er.Success = false;
                        er.ResultMessage = String.Format(DataPathExportModule.rm.GetString ("Could not close ODBC connection:"), ex.Message);
                    }
                }
            }

            er.Timestamp = new DateTime(DateTime.Now.Ticks);

            return er;
        }
    }
}
