using Microsoft.Win32;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Data.OleDb;

namespace TalroVel.MiForms.DataPaths
{
	/// <summary>
	/// Builds the RTF body of a data path from its image maps and body text.
	/// </summary>
	internal class RTFBuilder
	{
		#region Constructors and Destructors
		internal RTFBuilder() {}
		#endregion

		#region Properties

		internal string BodyString="";

		internal string RTFString="";

		internal Form Form;
		
		internal DataPath DataPath;
		#endregion

		#region Private Methods
		/// <summary>
		/// Safely gets clipboard data object.
		/// </summary>
		private IDataObject SafeGetClipboardData() { return SafeGetClipboardData(5); }
		/// <summary>
		/// Tries up to nRetries times, sleeping 100 ms times the attempt number after each failure
		/// (100, 200, 300, 400, 500 ms for the default 5); returns null if every attempt throws or
		/// nRetries is zero or less.
		/// </summary>
		private IDataObject SafeGetClipboardData(int nRetries) {
			for(int nCount=1;nCount<=nRetries;++nCount) {
				try {return Clipboard.GetDataObject();}
				catch {System.Threading.Thread.Sleep(100 * nCount);}
			}
			return null;
		}
		/// <summary>
		/// Safely sets the clipboard data object.
		/// </summary>
		private bool SafeSetClipboardData(object xObj,bool bCopy) { return SafeSetClipboardData(xObj,bCopy,5); }
		/// <summary>
		/// Same retry schedule as the getter; returns false when every attempt throws, so callers
		/// can tell the clipboard was not set.
		/// </summary>
		private bool SafeSetClipboardData(object xObj,bool bCopy,int nRetries) {
			for(int nCount=1;nCount<=nRetries;++nCount) {
				try {Clipboard.SetDataObject(xObj,bCopy);return true;}
				catch { System.Threading.Thread.Sleep(100 * nCount);}
			}
			return false;
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Renders an RTF image of the data path by pasting data path's image maps and text into a RichTextBox
		/// and then extracting the RTF.
		/// </summary>
		internal void BuildRTF()
		{
			// create a rich text box into which to paste the image maps
			var xtf = new RichTextBox();

			// save the current clipboard in case we need to alter it for pasting the image maps
			IDataObject xdoClipboard = SafeGetClipboardData();

			// loop over the image maps, pasting the ones intended for the body
			ImageMapExporter xime = new ImageMapExporter(Form);
			// Images are pasted in ImageMaps order, each at the current insertion point, so that
			// order is the order they appear in the RTF.
			foreach (ImageMap xim in DataPath.ImageMaps)
			{
				// Only image maps whose CustField is exactly "BODY" go into the message body; all
				// others are skipped.
				if (xim.CustField == "BODY")
				{
					// render and copy the image to the clipboard
					Bitmap xbm = xime.ExportImage(Form,xim,true,null);
					// Pasting into the RichTextBox goes through the system clipboard, which is why
					// the caller's clipboard is saved first and put back afterwards.
					Clipboard.SetDataObject(xbm);
					// paste the image into the RichTextBox, this will put it at the current insertion point in the RTF
                    xtf.Paste();
					// The bitmap is disposed only after the paste has taken its content from the
					// clipboard.
					xbm.Dispose();
				}
			}

			// paste any body text from the templates
			if (BodyString!="")
			{
				// first move down a couple of lines
				SafeSetClipboardData("\n\n"+BodyString,false);
				// The text lands after any pasted images, two line breaks below them.
				xtf.Paste();
			}

			// put the clipboard back
			try
			{
				// If the earlier read failed, xdoClipboard is null here and that null is what gets
				// passed back to the clipboard.
				SafeSetClipboardData(xdoClipboard,false);
			}
			catch (Exception xe)
			{
				Console.WriteLine(xe.Message);
			}
			// assign the RTF to the return string
			RTFString = xtf.Rtf;
		}
        #endregion
    }
}
