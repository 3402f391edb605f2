/*
 * Holds the text of a PDF comment and writes it as a percent sign, the text and a newline.
 */
namespace TalroVel.ElroVel.DataPaths.PDF
{
	/// <summary>
	/// Summary description for PdfComment.
	/// </summary>
	internal class PdfComment : PdfObject
	{
		private string comment;
		public PdfComment(string comment) {this.comment = comment;}
		public override string ToString() {return "%"+Comment+"\n";}
		public string Comment {get{return comment;} set{comment = value;}}
	}
}
