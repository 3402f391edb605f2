/*
 * Represents a PDF array as a list of PdfObject items, parsed from text or built from given
 * objects, and written back as bracketed, space-separated text.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;

namespace TalroVel.ElroVel.DataPaths.PDF
{
	/// <summary>
	/// Summary description for PdfArray.
	/// </summary>
	internal class PdfArray : PdfObject
	{
		private static readonly Regex endRegex = new Regex(@"^\s*\]",RegexOptions.Singleline);
		private ArrayList array = new ArrayList();
		/// <summary>
		/// Parses elements with GetPdfObject until a closing bracket, which it strips, or until
		/// input runs out; input is left just after what was read.
		/// </summary>
		public PdfArray(ref string input)
		{
			input = input.TrimStart();
			bool matched = input.StartsWith("]");
			while (!matched && input.Length > 0){
				array.Add(PdfObject.GetPdfObject(ref input));
				input = input.TrimStart();				
				matched = input.StartsWith("]");
			}
			if (matched)
				input = input.Substring(1);
		}
		public PdfArray(params PdfObject[] items)
		{
			if (items != null)
				array.AddRange(items);
		}
		public override string ToString()
		{
			// Elements 1 and 2 produce [ 1 2 ].
			string returnVal = "[ ";
			foreach(PdfObject obj in array)
				returnVal += obj.ToString()+" ";
			returnVal += "]";
			return returnVal;
		}
		public ArrayList Elements {get{return array;}}
		public PdfObject this[int index] {get{return (PdfObject)array[index];} set{array[index] = value;}}
	}
}
