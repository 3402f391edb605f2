/*
 * Wraps a field dictionary and sets /NeedAppearances to true in it as soon as it is constructed.
 */
namespace TalroVel.ElroVel.DataPaths.PDF
{
	/// <summary>
	/// Summary description for PdfForm.
	/// </summary>
	internal class PdfForm : PdfField
	{
		public PdfForm(int objNumber, int generationNumber, PdfDict fieldDictionary) : base(objNumber, generationNumber, fieldDictionary)
		{
			FieldDictionary.SetElement(NAName, new PdfBool(true));
		}
		private static PdfName NAName = new PdfName("/NeedAppearances");
	}
}
