namespace TalroVel.ElroVel.DataPaths.PDF
{
	/// <summary>
	/// Summary description for PdfPushButtonField.
	/// </summary>
	internal class PdfPushButtonField : PdfBtnField
	{
		/// <summary>
		/// Adds nothing over PdfBtnField; the type itself marks a push button.
		/// </summary>
		public PdfPushButtonField(int objNumber, int generationNumber, PdfDict fieldDictionary) : base(objNumber, generationNumber, fieldDictionary) {}
	}
}
