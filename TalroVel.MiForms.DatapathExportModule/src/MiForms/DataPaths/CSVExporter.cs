/*
 * Appends one form as a CSV row to a file, writing a header line first when the file is new and
 * headers are requested. ExportCSV resolves the file name, takes a named mutex for that file, and
 * builds the text in a StringWriter. AddColumnHeaders writes the header line, while WriteData and
 * ExportImages append quoted, comma-terminated cells to a shared StringBuilder, which becomes the
 * row once its last comma is removed. The text is then saved as a new file or appended, as UTF-8
 * bytes, through the base class before the mutex is released, and each step runs only while the
 * result still reports success.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace TalroVel.MiForms.DataPaths
{
    /// <summary>
    /// Exports data to a CSV file
    /// </summary>
    class CSVExporter : FileExporter
    {
        internal CSVExporter() : base() { }

        /// <summary>
        /// In the mapped case the header holds the CustField of each DataMap and then each
        /// ImageMap; otherwise it holds the Name of every control with ShouldExportData, page by
        /// page. Each name is quoted and followed by a comma, and the last comma is removed. With
        /// no columns the Remove call throws on the empty builder, and the catch returns false.
        /// </summary>
        private static bool AddColumnHeaders(TalroVel.MiForms.CSVDataPath xDataPath, Form miForm, TextWriter xWriter)
        {
            try
            {
                StringBuilder LineString = new StringBuilder();
                if (xDataPath.IncludeAllFields == false)
                {
                    foreach (DataMap xDataMap in xDataPath.DataMaps)
                    {
                        LineString.Append("\"");
                        LineString.Append(xDataMap.CustField);
                        LineString.Append("\",");
                    }
                    foreach (ImageMap xImageMap in xDataPath.ImageMaps)
                    {
                        LineString.Append("\"");
                        LineString.Append(xImageMap.CustField);
                        LineString.Append("\",");
                    }
                }
                else
                {
                    foreach (FormPage miPage in miForm.Pages)
                    {
                        foreach (FormControl miControl in miPage.Controls)
                        {
                            if (miControl.ShouldExportData)
                            {
                                LineString.Append("\"");
                                LineString.Append(miControl.Name);
                                LineString.Append("\",");
                            }
                        }
                    }
                }
                LineString.Remove(LineString.Length - 1, 1);
                xWriter.WriteLine(LineString.ToString());
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends one quoted cell per column to LineString, not to xWriter; ExportCSV writes the
        /// finished line. Embedded quotes are doubled, so He said "hi" becomes "He said ""hi""".
        /// Mapped values are also trimmed, while all-fields values are not. With no DataMaps it
        /// adds nothing and reports success, so an image-only row can still be built.
        /// </summary>
        private bool WriteData(Form xForm, CSVDataPath xDataPath, TextWriter xWriter, ref StringBuilder LineString)
        {
            try
            {
                if (xDataPath.IncludeAllFields == false)
                {
                    if(xDataPath.DataMaps.Count == 0)
                        return true;
                    foreach (DataMap xDataMap in xDataPath.DataMaps)
                    {
                        string strValue = GetDataMapValue(xForm, xDataMap);
                        LineString.Append("\"");
                        LineString.Append(strValue.Trim().Replace("\"", "\"\""));
                        LineString.Append("\",");
                    }
                }
                else
                {
                    foreach (FormPage miPage in xForm.Pages)
                    {
                        foreach (FormControl miControl in miPage.Controls)
                        {
                            if (miControl.ShouldExportData)
                            {
                                LineString.Append("\"");
                                LineString.Append(miControl.Value.Replace("\"", "\"\""));
                                LineString.Append("\",");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Exports each image map through ImageMapExporter under the name FormID-index, e.g. F1-0
        /// and F1-1 for a form with ID F1, and appends the returned path as a quoted cell. The
        /// first empty path stops the loop and returns false, leaving the cells added so far in
        /// LineString. Exceptions from ExportImage reach the catch in ExportCSV.
        /// </summary>
        private static bool ExportImages(Form xForm, DataPath xDataPath, TextWriter xWriter, ref StringBuilder LineString, ref ExportResult xResult)
        {
            int iImageIndex = 0;
            ImageMapExporter ime = new ImageMapExporter(xForm);
            foreach (ImageMap xImageMap in xDataPath.ImageMaps)
            {
                string strPath ="";
                strPath = ime.ExportImage(xForm, xDataPath, xImageMap, xForm.FormID + "-" + iImageIndex.ToString(), ref xResult);
                if (String.IsNullOrEmpty(strPath))
                    return false;
                LineString.Append("\"");
                LineString.Append(strPath);
                LineString.Append("\",");
                iImageIndex++;
            }

            return true;
        }

        internal TalroVel.MiForms.ExportResult ExportCSV(Form xForm, CSVDataPath xDataPath)
        {
            TalroVel.MiForms.ExportResult xResult = new TalroVel.MiForms.ExportResult();
            xResult.Success = true;
            xResult.DataPathName = xDataPath.Name;
            
            bool bNewFile = true;
            string strFileName = ExpandPath(xForm, xDataPath.AdvancedPathName, xDataPath.AdvancedFileName, xDataPath.FileName, ref xResult);
          
            StringWriter xWriter = new StringWriter();
            // A path with no maps and IncludeAllFields off fails here, but the mutex is still
            // taken and released below. Every later step is skipped because it checks Success.
            if ((xDataPath.DataMaps.Count + xDataPath.ImageMaps.Count == 0) && (xDataPath.IncludeAllFields == false))
            {
                xResult.Success = false;
                xResult.ResultMessage = DataPathExportModule.rm.GetString("No datamaps or imagemaps in datapath and all fields was not specified.");
            }

            System.Threading.Mutex FileMutex = null;
            // The name embeds the file name with : and \ replaced by _, so C:\data\out.csv gives
            // ...CSVFileMutex-C__data_out.csv. Exports to the same file share one named mutex,
            // which other processes can also open, and WaitOne blocks until it is free.
            FileMutex = new System.Threading.Mutex(false,  "TalroVel.MiForms.DatapathExportModule.CSVExporter.CSVFileMutex-" + strFileName.Replace(":","_").Replace("\\","_"));
            FileMutex.WaitOne();

             try
            {
                // bNewFile is true when the file does not exist yet. In that case the headers are
                // written and SaveFile creates the file. False means the row is appended.
                if (!String.IsNullOrEmpty(strFileName) && FileExists(xForm.CurrentCredentials.CustomerID, strFileName))
                {
                    bNewFile = false;
                }
             }
             catch (Exception ex)
             {
                 System.Console.WriteLine(ex.Message);
                 xResult.ResultMessage = String.Format(DataPathExportModule.rm.GetString("Could not create/open file."), ex.Message);
                 xResult.Success = false;
             }

            if(xResult.Success)
            {
                // Headers go only into a new file, so appended rows never repeat them.
                if (bNewFile)
                {
                    if((xDataPath.IncludeHeaders == true))
                    {
                        if(!AddColumnHeaders(xDataPath, xForm, xWriter))
                        {
                            xResult.Success = false;
                            xResult.ResultMessage = DataPathExportModule.rm.GetString("Could not add column headers.");
                        }
                    }
                
                }
            }

            StringBuilder LineString = new StringBuilder();
            if (xResult.Success && !WriteData(xForm, xDataPath, xWriter, ref LineString))
            {
                xResult.Success = false;
                xResult.ResultMessage = DataPathExportModule.rm.GetString("Could not export data fields.");
            }

            if (xResult.Success)
            {
                try
                {
                    if (!ExportImages(xForm, xDataPath, xWriter, ref LineString, ref xResult))
                    {
                        xResult.Success = false;
                        xResult.ResultMessage = DataPathExportModule.rm.GetString("Could not export imagepaths.");
                    }

                }
                catch (Exception ex)
                {
                xResult.Success = false;
                xResult.ResultMessage = DataPathExportModule.rm.GetString("Could not export imagepaths.") + " " + ex.Message;
                }
            }

            if (xResult.Success)
            {
                // Drops the trailing comma of the last cell; an empty row is written as an empty
                // line.
                if (LineString.Length > 0)
                    LineString.Remove(LineString.Length - 1, 1);

                xWriter.WriteLine(LineString.ToString());
            }

            if (xWriter != null)
            {
                // Closing a StringWriter leaves its text available through ToString, which the
                // save below reads.
                xWriter.Close();
            }

            // The mutex is released after SaveFile or AppendFile runs, so the existence check and
            // the write are covered by it as one step.
            if (xResult.Success)
            try
            {
                if (bNewFile)
                {
                    // A new file goes through SaveFile with the csv extension, while an existing
                    // one gets the bytes appended. Both calls return the expanded path stored in
                    // the result.
                    xResult.ExpandedFilePath = SaveFile(strFileName, xForm, "csv", "", UTF8Encoding.UTF8.GetBytes(xWriter.ToString()),"");
                }
                else
                {
                    xResult.ExpandedFilePath = AppendFile(strFileName, xForm, UTF8Encoding.UTF8.GetBytes(xWriter.ToString()));
                }
            }
            catch (Exception ex)
            {
                xResult.Success = false;
                xResult.ResultMessage = String.Format(DataPathExportModule.rm.GetString("Could not write to output file"), strFileName, ex.Message);
            }

            if (FileMutex != null)
                FileMutex.ReleaseMutex();

            xResult.Timestamp = new DateTime(DateTime.Now.Ticks);
            return xResult;
        }

    }
}
