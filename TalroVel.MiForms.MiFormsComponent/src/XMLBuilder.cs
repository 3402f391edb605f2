/*
 * Serializes a Form to XML through XmlTextWriterMF, either into a StringBuilder or into a file. It
 * also supplies helpers that turn booleans and colors into attribute text. Form.BuildXML writes
 * the actual content; these methods only create the writer, set its formatting and pass on its
 * success flag.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;

namespace TalroVel.MiForms
{
	internal class XMLBuilder
	{
		internal XMLBuilder()
		{
		}

		#region Internal Conversion
		/// <summary>
		/// XMLParser.YesNoToBool reads this back case-insensitively and treats any text other than
		/// "YES" as false.
		/// </summary>
		internal static string BoolToYesNo(bool bVal)
		{
			string str="NO";

			if (bVal)
			{
				str="YES";
			}

			return str;
		}

		internal static string ColorToRGB(System.Drawing.Color color)
		{
			return Convert.ToString(color.R) + "," + Convert.ToString(color.G) + "," + Convert.ToString(color.B);
		}

		/// <summary>
		/// Alpha comes last: A = 128, R = 255, G = 0, B = 0 gives "255,0,0,128", and
		/// ARGBStringToColor reads index 3 as the alpha value.
		/// </summary>
		internal static string ColorToRGBA(System.Drawing.Color color)
		{
			return Convert.ToString(color.R) + "," + Convert.ToString(color.G) + "," + Convert.ToString(color.B) + "," + Convert.ToString(color.A);
		}
		#endregion

		/// <summary>
		/// Uses indented output and the non-mergeable form.
		/// </summary>
		internal static bool BuildXMLString(Form	xForm, ref StringBuilder	strXML)
		{
			return BuildXMLString(xForm, ref strXML, Formatting.Indented, false);
		}


		internal static bool BuildXMLString(Form			xForm,
											ref StringBuilder	strXML,
											Formatting			xFormat,
											bool				bMergeableVersion)
		{
			// The StringWriter is created outside the try so that every outcome, including an
			// exception, can hand back whatever text was written so far.
			StringWriter	sw  = new StringWriter();

			try
			{		    
				XmlTextWriterMF	xmlWriter;
				xmlWriter = new XmlTextWriterMF(sw);
				xmlWriter.Formatting = xFormat;
				if (xForm.BuildXML(ref xmlWriter, bMergeableVersion))
				{		
					// The replacement builder holds the output plus 8192 characters of spare
					// capacity for callers that append to it.
					strXML = new StringBuilder(sw.ToString(), sw.ToString().Length + 8192);
					return true;
				}
				else
				{
					strXML = new StringBuilder(sw.ToString(), sw.ToString().Length + 8192);
					return false;
				}
			}
			catch (Exception exc)
			{
				strXML = new StringBuilder(sw.ToString(), sw.ToString().Length + 8192);
				Globals.LogException(exc);
				return false;
			}
		}

		// write the XML for a given form to a given file
		internal static bool WriteXMLFile(Form xForm, string fileName)
		{
			bool	bResult = false;
			string	actualFileName = fileName;

			try
			{		    
				// create a stream and XML text writer; use larger
				// bufferSize to improve this function's performance
				const int bufferSize = 65536;
				// FileMode.Create replaces any existing file, and FileShare.None keeps other
				// openers out while it is written.
				FileStream  fileStream = new FileStream(actualFileName, FileMode.Create,
					FileAccess.Write, FileShare.None, bufferSize);
				XmlTextWriterMF  xmlWriter = new XmlTextWriterMF(fileStream, System.Text.Encoding.UTF8);

				xmlWriter.Formatting = Formatting.Indented;
				// write the XML to the file
				if (xForm.BuildXML(ref xmlWriter, false))
				{			
					// success
					bResult = true;
				}
				else
				{
					// write failed
					bResult = false;
				}
				// close the stream and writer			
				xmlWriter.Close();
				fileStream.Close();
			}
			catch(Exception exc)
			{
				// Unlike BuildXMLString, this reports the exception message on the console instead
				// of through Globals.LogException.
				Console.WriteLine(exc.Message);
				bResult = false;
			}

			return bResult;
		}
	}
}
