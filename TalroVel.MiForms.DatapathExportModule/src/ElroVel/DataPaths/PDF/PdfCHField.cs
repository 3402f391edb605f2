namespace TalroVel.ElroVel.DataPaths.PDF
{
	/// <summary>
	/// Summary description for PdfCHField.
	/// </summary>
	internal class PdfCHField : PdfField
	{
		public PdfCHField(int objNumber, int generationNumber, PdfDict fieldDictionary) : base(objNumber, generationNumber, fieldDictionary) {}
		/// <summary>
		/// Combo - If set, the field is a combo box; if clear, the field is a list box.
		/// </summary>
		public bool Combo{
			get{return GetBit(18);}
			set{SetBit(18, value);}
		}
		/// <summary>
		/// Edit - If set, the combo box includes an editable text box as well as a 
		/// drop-down list; if clear, it includes only a drop-down list. This flag is
		/// meaningful only if the Combo flag is set.
		/// </summary>
		public bool Edit{
			get{return GetBit(19);}
			set{SetBit(19, value);}
		}
		/// <summary>
		/// Sort - If set, the field’s option items should be sorted alphabetically (PDF 1.4)
		/// </summary>
		public bool Sort{
			get{return GetBit(20);}
			set{SetBit(20, value);}
		}
		/// <summary>
		/// MultiSelect - If set, more than one of the field’s option items may be selected 
		/// simultaneously; if clear, at most one item may be selected at any time (PDF 1.4)
		/// </summary>
		public bool MultiSelect{
			get{return GetBit(22);}
			set{SetBit(22, value);}
		}
		/// <summary>
		/// DoNotSpellCheck - If set, text entered in the field is not spell-checked
		/// </summary>
		public bool DoNotSpellCheck{
			get{return GetBit(23);}
			set{SetBit(23, value);}
		}
		/// <summary>
		/// Key for the selected option indexes.
		/// </summary>
		private static PdfName IName = new PdfName("/I");
		/// <summary>
		/// SetSelectedIndexes - Select the values that are the indexes provided.
		/// </summary>
		public void SetSelectedIndexes(params int[] indexes)
		{
			// Null or empty indexes clear the selection by writing a PDF null.
			if(indexes != null && indexes.Length > 0)
			{
				// One index is stored as a plain number and several as an array, e.g. (2, 5)
				// becomes "[ 2 5 ]". GetSelectedIndexes reads both forms.
				if(indexes.Length == 1)
				{
					PdfNumber index = new PdfNumber((double)indexes[0]);
					FieldDictionary.SetElement(IName, index);
				}
				else
				{
					PdfNumber[] arr = new PdfNumber[indexes.Length];
					int i = 0;
					foreach(int j in indexes)
					{
						arr[i] = new PdfNumber((double)j);
						i++;
					}
					PdfArray val = new PdfArray(arr);
					FieldDictionary.SetElement(IName, val);
				}
			}
			else
			{
				//Clear all known values
				FieldDictionary.SetElement(IName, new PdfNull());

			}
		}
		/// <summary>
		/// GetSelectedIndexes - returns an array of indexes that are currently selected.
		/// This list is 0 based indexing and represents the the index of the options array.
		/// </summary>
		public int[] GetSelectedIndexes()
		{
			// A missing key or a null value means no selection and gives an empty array.
			PdfObject val = FieldDictionary.GetElement(IName);
			if(val == null || val.GetType() == typeof(PdfNull))
			{
				return new int[0];
			}
			else if(val.GetType() == typeof(PdfNumber))
			{
				// The stored double is truncated to an int.
				return new int[]{(int)((PdfNumber)val).Number};
			}
			else
			{
				//assume an array
				PdfArray vals = (PdfArray)val;
				// Any other type throws InvalidCastException, and so does an array element that is
				// not a number.
				int[] returnVal = new int[vals.Elements.Count];
				for(int i = 0; i < vals.Elements.Count; i++)
				{
					returnVal[i] = (int)((PdfNumber)vals[i]).Number;
				}
				return returnVal;
			}
		}
	}
}
