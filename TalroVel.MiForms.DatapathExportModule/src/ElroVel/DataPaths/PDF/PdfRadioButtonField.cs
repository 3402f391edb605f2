namespace TalroVel.ElroVel.DataPaths.PDF
{
	/// <summary>
	/// Summary description for PdfRadioButtonField.
	/// </summary>
	internal class PdfRadioButtonField : PdfBtnField
	{
		public PdfRadioButtonField(int objNumber, int generationNumber, PdfDict fieldDictionary) : base(objNumber, generationNumber, fieldDictionary) {}
		/// <summary>
		/// Get and/or set the name of the item that is selected.
		/// </summary>
		public string SelectedItem {
			get{
				// Only a name value counts as a selection; a missing entry or any other type reads
				// as empty.
				if(FieldDictionary.Dictionary.ContainsKey(PdfField.VName) && FieldDictionary.Dictionary[PdfField.VName].GetType() == typeof(PdfName)){
					PdfName val = (PdfName)FieldDictionary.Dictionary[PdfField.VName];
					// Strips the leading slash, e.g. /Yes gives Yes.
					return val.ToString().Substring(1);
				}
				else{
					return "";
				}
			}
			set{
				// The setter adds the slash, so pass the bare item name.
				PdfName val = new PdfName("/"+value);
				FieldDictionary.SetElement(VName, val);
			}
		}
		/// <summary>
		/// NoToggleToOff - If set prevents the user from deselecting the current
		/// selection by clicking on it again (only applies to radio buttons).
		/// </summary>
		public bool NoToggleToOff {
			get{return GetBit(15);}
			set{ SetBit(15, value);}
		}
	}
}
