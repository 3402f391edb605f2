/*
 * Represents an indirect object reference and writes it as object number, generation number and R;
 * object 12, generation 0 gives 12 0 R. Both numbers stay settable after construction.
 */
using System.Globalization;

namespace TalroVel.ElroVel.DataPaths.PDF
{
	/// <summary>
	/// Summary description for PdfReference.
	/// </summary>
	internal class PdfReference : PdfObject
	{
		private int objNumber, generationNumber;
		public PdfReference(int objNumber, int generationNumber) {this.objNumber = objNumber; this.generationNumber = generationNumber;}
		public override string ToString() {return objNumber.ToString(CultureInfo.InvariantCulture)+" "+generationNumber+" R";}
		public int ObjectNumber{get{return objNumber;} set{objNumber = value;}}
		public int GenerationNumber{get{return generationNumber;} set{generationNumber = value;}}
	}
}
