/*
 * Stores one cross-reference entry: object number, generation number, an offset and an active
 * flag, all set together by the constructor.
 */
namespace TalroVel.ElroVel.DataPaths.PDF
{
	/// <summary>
	/// Summary description for PdfCrossReferenceEntry.
	/// </summary>
	internal class PdfCrossReferenceEntry
	{
		public int ObjectNumber;
		public int GenerationNumber;
		public int Offset;
		public bool Active;
		public PdfCrossReferenceEntry(int objNumber, int generationNumber, int offset, bool active)
		{
			this.ObjectNumber = objNumber;
			this.GenerationNumber = generationNumber;
			this.Offset = offset;
			this.Active = active;
		}
	}
}
