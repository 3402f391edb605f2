/*
 * Renders every page of a form with its background and all ink, then writes each page as its own
 * image file through the inherited ExpandPath and SaveFile helpers. The output path and image
 * format both come from the image data path, and the page number is added to each file name so
 * that pages don't overwrite each other. The first page that fails to render or save stops the
 * loop, and the single returned ExportResult reports that failure.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;


namespace TalroVel.MiForms.DataPaths
{
    /// <summary>
    /// Exports image data paths.
    /// </summary>
	internal class ImageExporter : FileExporter
    {
        #region URI
        /// <summary>
        /// Exports the form's background images as image files. Creates one file per page.
        /// </summary>
        /// <param name="xForm">The form to export.</param>
        /// <param name="xDataPath">The data path to use in the export.</param>
        /// <returns>The result of the export process.</returns>
        internal ExportResult ExportImages(Form xForm, ImageDataPath xDataPath)
        {
            // The result starts as a success and only becomes a failure when a page can't be
            // rendered or saved.
            ExportResult xResult = new ExportResult();
            xResult.Success = true;
            xResult.DataPathName = xDataPath.Name;
            RenderEngine xRender = new RenderEngine();
            foreach (FormPage xPage in xForm.Pages)
            {
                // The path is expanded again for each page. If it has no dot, ".png" is added, and
                // then the page number goes before the last dot, so "C:\out\form" on page 2
                // becomes "C:\out\form-2.png".
                string strPath = ExpandPath(xForm, xDataPath.AdvancedPathName, xDataPath.AdvancedFileName, xDataPath.FileName, ref xResult);
                if (!string.IsNullOrEmpty(strPath))
                {
                    if (strPath.LastIndexOf(".", StringComparison.OrdinalIgnoreCase) == -1)
                        strPath += ".png";
                    strPath = strPath.Insert(strPath.LastIndexOf("."), "-" + xPage.Number); //Insert the page number before the file extension
                }

                xRender.RenderBackground = true;
                xRender.Type = RenderType.AllInk;
                // The page is rendered at the highest resolution among its background images. A
                // page with no background images stays at 0.
                double dResolution = 0;
                foreach (BackgroundImage xImage in xPage.BackgroundImages)
                {
                    if (xImage.Resolution > dResolution)
                        dResolution = xImage.Resolution;
                }
                Bitmap xBitmap = xRender.RenderPage(xPage, dResolution, null); //Use the same resolution as the image.

                if (xBitmap != null)
                {
                    string strExt = "png";
                    ImageFormat xFormat = ImageFormat.Png;

                    // The format is picked from the ending of the data path's FileName, not from
                    // the expanded path, and PNG is used when no ending matches. Both "jpg" and
                    // "jpeg" are written with the "jpg" extension.
                    if (xDataPath.FileName.EndsWith("bmp", StringComparison.OrdinalIgnoreCase))
                    {
                        xFormat = ImageFormat.Bmp;
                        strExt = "bmp";
                    }
                    else if (xDataPath.FileName.EndsWith("gif", StringComparison.OrdinalIgnoreCase))
                    {
                        xFormat = ImageFormat.Gif;
                        strExt = "gif";
                    }
                    else if (xDataPath.FileName.EndsWith("jpg", StringComparison.OrdinalIgnoreCase))
                    {
                        xFormat = ImageFormat.Jpeg;
                        strExt = "jpg";
                    }
                    else if (xDataPath.FileName.EndsWith("jpeg", StringComparison.OrdinalIgnoreCase))
                    {
                        xFormat = ImageFormat.Jpeg;
                        strExt = "jpg";
                    }

                    if (xDataPath.FileName.EndsWith("tiff", StringComparison.OrdinalIgnoreCase) || xDataPath.FileName.EndsWith("tif", StringComparison.OrdinalIgnoreCase))
                    {
                        xFormat = ImageFormat.Tiff;
                        strExt = "tiff";
                    }

                    try
                    {
                        // The bitmap is encoded in memory, and the bytes are passed to SaveFile
                        // with the extension and the "-N" page suffix. Each page overwrites
                        // ExpandedFilePath, so it ends up holding the last page saved.
                        using (MemoryStream fi = new MemoryStream())
                        {
                            xBitmap.Save(fi, xFormat);
                            xResult.ExpandedFilePath = SaveFile(strPath, xForm, strExt, "-" + xPage.Number,
                                fi.ToArray(), "");
                        }
                    }
                    catch (Exception exc)
                    {
                        // A write error ends the export, and the later pages are not attempted.
                        xResult.ResultMessage = string.Format(DataPathExportModule.rm.GetString("Could not write file for page"), xPage.Number,
                            exc.Message);
                        xResult.Success = false;
                        break;
                    }
                }
                else
                {
                    xResult.ResultMessage = string.Format(DataPathExportModule.rm.GetString("Render failed for page"), xPage.Number);
                    xResult.Success = false;
                    break;
                }
            }
            xResult.Timestamp = new DateTime(DateTime.Now.Ticks);

            xRender.Cleanup();
            return xResult;
        }
        #endregion
    }
}
