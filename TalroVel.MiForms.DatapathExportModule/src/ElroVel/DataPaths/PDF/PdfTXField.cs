namespace TalroVel.ElroVel.DataPaths.PDF
{
	/// <summary>
	/// Summary description for PdfTXField.
	/// </summary>
	internal class PdfTXField : PdfField
	{
		public PdfTXField(int objNumber, int generationNumber, PdfDict fieldDictionary) : base(objNumber, generationNumber, fieldDictionary)
		{
			// Drops the appearance entry. With NeedAppearances set on the form, the viewer builds
			// the appearance from the stored value instead.
			FieldDictionary.Dictionary.Remove(APName);
		}
		public string Text{
			get{
				// A missing or non-string value reads as empty text.
				if(FieldDictionary.Dictionary.ContainsKey(VName) && FieldDictionary.Dictionary[VName].GetType() == typeof(PdfString)){
					PdfString val = (PdfString)FieldDictionary.Dictionary[VName];
					return val.Text;
				}
				else{
					return "";
				}
			}
			set{
				// The parsing constructor of PdfString takes the text up to a closing parenthesis,
				// so one is appended to end it.
				string text = value+")";
				PdfString val = new PdfString(false, ref text);
				FieldDictionary.SetElement(VName, val);
			}
		}
		/// <summary>
		/// Multiline - If set, the field may contain multiple lines of text; if 
		/// clear, the field’s text is restricted to a single line.
		/// </summary>
		public bool Multiline{
			get{return GetBit(13);}
			set{SetBit(13, value);}
		}
		/// <summary>
		/// Password - If set, the field is intended for entering a secure password 
		/// that should not be echoed visibly to the screen. Characters typed from 
		/// the keyboard should instead be echoed in some unreadable form
		/// </summary>
		public bool Password{
			get{return GetBit(14);}
			set{SetBit(14, value);}
		}
		/// <summary>
		/// FileSelect - The text entered in the field represents the pathname of a file 
		/// whose contents are to be submitted as the value of the field.(PDF 1.4)
		/// </summary>
		public bool FileSelect{
			get{return GetBit(21);}
			set{SetBit(21, value);}
		}
		/// <summary>
		/// Comb - If set, the field is automatically divided into as many equally spaced
		/// position, or combs, as the value of MaxLen, and the text is layed out
		/// into those combs(PDF 1.5).
		/// </summary>
		public bool Comb{
			get{return GetBit(25);}
			set{SetBit(25, value);}
		}
		/// <summary>
		/// DoNotSpellCheck - If set, text entered in the field is not spell-checked (PDF 1.4)
		/// </summary>
		public bool DoNotSpellCheck{
			get{return GetBit(23);}
			set{SetBit(23, value);}
		}
		/// <summary>
		/// DoNotScroll - If set, the field does not scroll and will only accept 
		/// the amount of text that fits within the given rectangle (PDF 1.4).
		/// </summary>
		public bool DoNotScroll{
			get{return GetBit(24);}
			set{SetBit(24, value);}
		}
		/// <summary>
		/// MaxLen - The maximum length of the field’s text, in characters.
		/// </summary>
		public int MaxLen{
			get{
				PdfObject objMaxLen = FieldDictionary.GetElement(new PdfName("/MaxLen"));
				string returnString = objMaxLen.ToString();
				// An entry that does not parse as an integer yields 0.
				try{
					return int.Parse(returnString);
				}
				catch {
					return 0;
				}
			}
			set{
				PdfNumber val = new PdfNumber(value);
				FieldDictionary.SetElement(new PdfName("/MaxLen"),val);
			}
		}
	}
}
