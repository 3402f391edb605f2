/*
 * Collects the ink strokes on each page of a form, turns them into an InkML document with the
 * form's BuildInkMLString, and writes one UTF-8 file per page through the inherited ExpandPath and
 * SaveFile helpers. The page number is inserted into each file name. The first page whose file
 * can't be written stops the export and marks the single returned ExportResult as failed.
 */
using System;
using System.Collections;
using System.Text;


namespace TalroVel.MiForms.DataPaths
{
    /// <summary>
    /// Exports InkML data paths.
    /// </summary>
	internal class InkMLExporter : FileExporter
    {
        #region Export InkML
        /// <summary>
        /// Exports the form's ink as InkML files. Creates one file per page.
        /// </summary>
        /// <param name="xForm">The form to export.</param>
        /// <param name="xDataPath">The data path to use in the export.</param>
        /// <returns>The result of the export process.</returns>
        internal ExportResult ExportInkML(Form xForm, InkMLDataPath xDataPath)
        {
            ExportResult xResult = new ExportResult();
            xResult.Success = true;
            xResult.DataPathName = xDataPath.Name;
            foreach (FormPage xPage in xForm.Pages)
            {
                // Before the page number is added, the path is made to end in ".xml". For example,
                // "report" becomes "report-1.xml", while "data.txt" becomes "data.txt.xml" and
                // then "data.txt-1.xml". The check is case-sensitive, so a path ending in ".XML"
                // also gets ".xml" appended.
                string strPath = ExpandPath(xForm, xDataPath.AdvancedPathName, xDataPath.AdvancedFileName, xDataPath.FileName, ref xResult);
                if (!string.IsNullOrEmpty(strPath))
                {
                    if (strPath.LastIndexOf(".", StringComparison.OrdinalIgnoreCase) == -1)
                        strPath += ".xml";
                    if (strPath.Substring(strPath.Length - 4, 4) != ".xml")
                        strPath += ".xml";
                    strPath = strPath.Insert(strPath.LastIndexOf("."), "-" + xPage.Number); //Insert the page number before the file extension
                }

                //Gather the strokes of every control on the page
                ArrayList xStrokes = new ArrayList();
                // Text fields and checkbox groups contribute only the strokes of their boxes,
                // because the continue skips the control's own InkData for them. Any other control
                // contributes its own InkData.
                foreach (FormControl xControl in xPage.Controls)
                {
                    CTextField xTextField = xControl as CTextField;
                    if (xTextField != null)
                    {
                        foreach (CTextBox xBox in xTextField.Boxes)
                        {
                            foreach (InkData xInk in xBox.InkData)
                            {
                                foreach (Stroke xStroke in xInk.Strokes)
                                    xStrokes.Add(xStroke);
                            }
                        }
                        continue;
                    }

                    CheckboxGroup xGroup = xControl as CheckboxGroup;
                    if (xGroup != null)
                    {
                        foreach (Checkbox xBox in xGroup.Boxes)
                        {
                            foreach (InkData xInk in xBox.InkData)
                            {
                                foreach (Stroke xStroke in xInk.Strokes)
                                    xStrokes.Add(xStroke);
                            }
                        }
                        continue;
                    }

                    foreach (InkData xInk in xControl.InkData)
                    {
                        foreach (Stroke xStroke in xInk.Strokes)
                            xStrokes.Add(xStroke);
                    }
                }

                //Add the ink drawn on the page itself
                foreach (InkData xInk in xPage.InkData)
                {
                    foreach (Stroke xStroke in xInk.Strokes)
                        xStrokes.Add(xStroke);
                }

                // Control strokes come first, followed by the page's own ink, in the order they
                // were gathered.
                string strInkML = xForm.BuildInkMLString(xStrokes);
                try
                {
                    // ExpandedFilePath is replaced on every page, so after the loop it holds the
                    // last file written.
                    xResult.ExpandedFilePath = SaveFile(strPath, xForm, "xml", "-" + xPage.Number,
                        Encoding.UTF8.GetBytes(strInkML), "");
                }
                catch (Exception exc)
                {
                    // The error goes to the console and into the result message, and the remaining
                    // pages are skipped.
                    Console.WriteLine(exc.Message);
                    xResult.Success = false;
                    xResult.ResultMessage = string.Format(DataPathExportModule.rm.GetString("Could not write to output file"), strPath,
                        exc.Message);
                    break;
                }
            }
            // The timestamp is set after the loop whether the export succeeded or stopped early.
            xResult.Timestamp = new DateTime(DateTime.Now.Ticks);
            return xResult;
        }
        #endregion
    }
}
