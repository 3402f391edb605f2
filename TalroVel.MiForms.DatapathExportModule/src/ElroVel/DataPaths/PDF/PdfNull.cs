namespace TalroVel.ElroVel.DataPaths.PDF
{
	/// <summary>
	/// Summary description for PdfNull.
	/// </summary>
	internal class PdfNull : PdfObject
	{
		/// <summary>
		/// Written as the PDF null keyword; SetSelectedIndexes uses it to clear a selection.
		/// </summary>
		public override string ToString()
		{
			return "null";
		}
	}
}
