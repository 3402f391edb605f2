namespace TalroVel.ElroVel.DataPaths.PDF
{
	/// <summary>
	/// Summary description for PdfBool.
	/// </summary>
	internal class PdfBool : PdfObject
	{
		private bool val;
		public PdfBool(bool truthValue) {
			val = truthValue;
		}
		public override string ToString() {
			// PDF boolean keywords are lowercase, so the value is written as true or false.
			return	(val)?"true":"false";
		}
	}
}
