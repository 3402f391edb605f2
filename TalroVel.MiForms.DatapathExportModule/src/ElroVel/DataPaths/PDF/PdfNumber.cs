/*
 * Holds a PDF number as a double, parsing and printing it with US English number formatting so the
 * decimal separator is a period whatever the current culture.
 */
using System.Globalization;

namespace TalroVel.ElroVel.DataPaths.PDF
{
	/// <summary>
	/// Summary description for PdfNumber.
	/// </summary>
	internal class PdfNumber : PdfObject
	{
		private double number;
		private static readonly NumberFormatInfo numberFormat = new CultureInfo("en-US").NumberFormat;
		public PdfNumber(string num) {number = double.Parse(num,numberFormat);}
		public PdfNumber(double num) {number = num;}
		public override string ToString() {return number.ToString(numberFormat);}
		public double Number{get{return number;} set{number = value;}}
	}
}
