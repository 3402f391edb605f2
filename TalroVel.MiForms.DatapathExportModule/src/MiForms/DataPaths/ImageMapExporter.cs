using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;


namespace TalroVel.MiForms.DataPaths
{
    /// <summary>
    /// Exports image map data paths.
    /// </summary>
	internal class ImageMapExporter : FileExporter
    {
        #region Member Variables
        /// <summary>
        /// A cache of images for major speed improvement.
        /// </summary>
        private Hashtable _PageImages = new Hashtable();

		/// <summary>
		/// The form that the image map will interact with.
		/// </summary>
		private Form _Form;
        #endregion
        #region Constructors
        /// <summary>
		/// Creates the image map exporter.
		/// </summary>
		/// <param name="xForm">The form that the image map will interact with.</param>
		internal ImageMapExporter(Form xForm)
        {
			// Every page lookup and field search uses this form, not the xForm passed to
			// ExportImage.
			_Form = xForm;
		}
		#endregion
		#region Export Image
		/// <summary>
		/// Exports a possibly ephemeral image.
		/// </summary>
		/// <param name="xForm">The form that the image comes from.</param>
		/// <param name="xImageMap">The instructions for how to crop and export the image.</param>
        /// <param name="shouldCache">If true, the rendered page is kept in the cache.</param>
        /// <param name="singleControl">If set, only this control is rendered.</param>
		/// <returns>The exported image. If no image data, an image is rendered.</returns>
		internal Bitmap ExportImage(Form xForm, ImageMap xImageMap, bool shouldCache = true, string singleControl = null) {
			//Determine the view modes to use
			RenderEngine xEngine = new RenderEngine();
			xEngine.RenderBackground = xImageMap.Background;
			if (xImageMap.ViewMode == ImageMapViewMode.FieldValues) //Show data only.
				xEngine.Type = RenderType.FieldValues;
			if (xImageMap.ViewMode == ImageMapViewMode.CleanInk)
				xEngine.Type = RenderType.CleanInk;
			if (xImageMap.ViewMode == ImageMapViewMode.AllInk)
				xEngine.Type = RenderType.AllInk;
			double dResolution = xImageMap.Resolution;

			//Render the base image
			FormPage xPage = null;
			// Field maps render the page that holds the named control. PageNumber and Region maps
			// use a 1-based page number, so page 1 is Pages[0].
			switch (xImageMap.Type)
			{
				case ImageMapType.Field:
					xPage = _Form.GetFormControlByName(xImageMap.MiField).ParentPage;
					break;
				case ImageMapType.Page:
				case ImageMapType.Region:
					xPage =  (FormPage)_Form.Pages[((int)xImageMap.PageNumber) - 1];
					break;
			}
			//Decide if the image is already cached
			string strPageKey = xPage.Number.ToString() + xImageMap.ViewMode + xEngine.RenderBackground + Culture.DoubleToString(dResolution);
			Bitmap xBitmap;
			if (!_PageImages.ContainsKey(strPageKey)) {
				// A render limited to singleControl is only partial, which is why the field
				// overload passes shouldCache as false.
				xBitmap = xEngine.RenderPage(xPage, dResolution, singleControl); //Optimization: Only draw one control, if one is given.
				if (shouldCache)
				{
					// Cached bitmaps are shared. A PageNumber map returns the cached instance
					// itself, uncropped.
					_PageImages.Add(strPageKey, xBitmap);
				}
			}
			else
				xBitmap = (Bitmap)_PageImages[strPageKey];

			//Crop to the right area
			switch (xImageMap.Type)
			{
				// PageNumber maps match no case here and return the whole rendered page.
				case ImageMapType.Field:
					xBitmap = xEngine.CropField(xBitmap, _Form.GetFormControlByName(xImageMap.MiField));
					break;
				case ImageMapType.Region:
					Rect xRegion = new Rect();
					xRegion.Location.X = xImageMap.X;
					xRegion.Location.Y = xImageMap.Y;
					xRegion.Size.Width = xImageMap.Width;
					xRegion.Size.Height = xImageMap.Height;
					xBitmap = xEngine.CropRegion(xBitmap, xRegion);
					break;
			}

			xEngine.Cleanup();
			return xBitmap;
		}

		/// <summary>
		/// Saves an image using a file export method to a data path and returns the appropriate string value.
		/// </summary>
		/// <param name="xForm">The form providing the data.</param>
		/// <param name="xDataPath">The data path to use, for when the path to the images needs to be enhanced with data fields.</param>
		/// <param name="xImageMap">The image map used to grab the correct settings.</param>
		/// <param name="strUniqueID">A unique ID for associating data files and images together. This can also be used as part of the file name.</param>
        /// <param name="xResult">The result of the export process.</param>
		/// <returns>A string value representing the export data.</returns>
		internal string ExportImage(Form xForm, DataPath xDataPath, ImageMap xImageMap, string strUniqueID, ref ExportResult xResult)
		{
			Bitmap xBitmap;
			// Field maps draw only their own control and bypass the cache. Other map types use the
			// shared page cache.
			if (xImageMap.Type == ImageMapType.Field) {
				xBitmap = ExportImage(xForm, xImageMap,false,xImageMap.MiField);
			}
            else {
				xBitmap = ExportImage(xForm, xImageMap);
			}



            //Determine the file path to save to.
            string strImagePath = "";
			// Folder precedence: the map's own ImagePath first, then a folder beside a file-based
			// data path's file, then the system temp folder.
			if (!string.IsNullOrEmpty(xImageMap.ImagePath))
			{
				strImagePath = ExpandPath(xForm, xDataPath.AdvancedPathName, xDataPath.AdvancedFileName, xImageMap.ImagePath, ref xResult);
            }
			else if (xImageMap.OutputType == ImageMapOutputType.Filename) { //Generate a file name/path.

				//base it on the data file's name
				if (xDataPath is MSJetDataPath)
				{
					strImagePath = ExpandPath(xForm, xDataPath.AdvancedPathName, xDataPath.AdvancedFileName, ((MSJetDataPath)xDataPath).DatabaseName, ref xResult);
				}
				else if (xDataPath is ODBCDataPath)
				{
					strImagePath = ExpandPath(xForm, xDataPath.AdvancedPathName, xDataPath.AdvancedFileName, ((ODBCDataPath)xDataPath).DatabaseName, ref xResult);
				}
				else if (xDataPath is CSVDataPath)
				{
					strImagePath = ExpandPath(xForm, xDataPath.AdvancedPathName, xDataPath.AdvancedFileName, ((CSVDataPath)xDataPath).FileName, ref xResult);
				}
				else if (xDataPath is XMLDataPath)
				{
					strImagePath = ExpandPath(xForm, xDataPath.AdvancedPathName, xDataPath.AdvancedFileName, ((XMLDataPath)xDataPath).FileName, ref xResult);
				}

				// Example: a data file at C:\out\data.csv gives C:\out\ followed by the folder
				// named by the "images" resource string.
				if (strImagePath.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase) > -1)
				{
					strImagePath = strImagePath.Substring(0, strImagePath.LastIndexOf("\\"));
					strImagePath = strImagePath + "\\" + DataPathExportModule.rm.GetString("images") + "\\";
				}
			}

			//Put the temp files in the Windows temp directory
			else
            {
				// Reached for Binary and any other non-File output. Binary output is returned as
				// Base64, and no file is written here.
				strImagePath = Path.GetTempPath();

			}

			//Buld the directory
			if (!String.IsNullOrEmpty(strImagePath))
			{
                if (!strImagePath.EndsWith("\\", StringComparison.OrdinalIgnoreCase))
                    strImagePath += "\\";
                //Use the CreateDirectory function so that we can
                //throw an exception if the file can't be written to.

                Directory.CreateDirectory(strImagePath);
			}

			//Figure out the file name
			string strFileName = "";
			// The name pattern is {uniqueID}-MMddyyyy-HHmmssfff-{suffix}. The suffix is the first
			// session's ID when session data exists, otherwise the machine name.
			strFileName = strFileName + strUniqueID + "-";
			strFileName += DateTime.Now.Month.ToString("00");
			strFileName += DateTime.Now.Day.ToString("00");
			strFileName += DateTime.Now.Year.ToString("0000");
			strFileName += "-";
			strFileName += DateTime.Now.Hour.ToString("00");
			strFileName += DateTime.Now.Minute.ToString("00");
			strFileName += DateTime.Now.Second.ToString("00");
			strFileName += DateTime.Now.Millisecond.ToString("000");
			strFileName += "-";
			if ((xForm.SessionData == null) || (xForm.SessionData.Count == 0))
				strFileName += Environment.MachineName;
			else
				strFileName += ((SessionData)xForm.SessionData[0]).SessionID;
			// When no folder was resolved, the path stays empty and no name or extension is
			// appended to it.
			if (!string.IsNullOrEmpty(strImagePath))
				strImagePath += strFileName;

			string strExt = "";
			ImageFormat xFormat = ImageFormat.Png;
			// An unlisted format leaves the extension empty while the encoder stays PNG.
			switch (xImageMap.Format)
			{
				case ImageMapFormat.BMP:
					strExt = strExt + "bmp";
					xFormat = ImageFormat.Bmp;
					break;
				case ImageMapFormat.GIF:
					strExt = strExt + "gif";
					xFormat = ImageFormat.Gif;
					break;
				case ImageMapFormat.JPEG:
					strExt = strExt + "jpg";
					xFormat = ImageFormat.Jpeg;
					break;
				case ImageMapFormat.PNG:
					strExt = strExt + "png";
					break;
				case ImageMapFormat.TIFF:
					strExt = strExt + "tiff";
					xFormat = ImageFormat.Tiff;
					break;
			}

			if (!string.IsNullOrEmpty(strImagePath))
				strImagePath = strImagePath + "." + strExt;
			//Time drift is an insignificant possibility.
			MemoryStream fi = new MemoryStream();
			try
			{
				string strReturnValue;
				xBitmap.Save(fi, xFormat);
				// File output returns SaveFile's value and Binary returns the image as Base64. Any
				// other output type returns an empty string.
				if (xImageMap.OutputType == ImageMapOutputType.Filename)
					strReturnValue = SaveFile(strImagePath, xForm, strExt, strFileName, fi.ToArray(), "");
				else if (xImageMap.OutputType == ImageMapOutputType.Binary)
					strReturnValue = Convert.ToBase64String(fi.ToArray());
				else
					return "";
				return strReturnValue;
			}
			finally
			{
				if (fi != null)
                    fi.Dispose();
            }
		}
		#endregion
	}
}
