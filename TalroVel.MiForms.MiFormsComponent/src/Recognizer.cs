// Stand-in for the handwriting recognition engine (its licensed engine and certificate can't be had): it recognizes nothing, giving empty text and zero confidence.
using System;
using System.Windows.Ink;

namespace TalroVel.MiForms
{
	/// <summary>
	/// The component's handwriting recognizer with the calls the component makes. No engine stands
	/// behind it: ink stays unrecognized, so text and freeform fields keep their ink and get no
	/// recognized value.
	/// </summary>
	public class Recognizer
	{
		private RecognizerLanguage m_xLanguage = RecognizerLanguage.English_US;

		internal Recognizer(string strBaseDir, string strResourceDir)
		{
		}

		public RecognizerLanguage Language
		{
			get { return m_xLanguage; }
			set { m_xLanguage = value; }
		}

		/// <summary>
		/// Nothing to load, so initialization always succeeds.
		/// </summary>
		internal bool Init(bool bNoDisplay)
		{
			return true;
		}

		internal void UnInit()
		{
		}

		/// <summary>
		/// Leaves the box as it is: its strokes stay unrecognized.
		/// </summary>
		internal void RecognizeCTextBox(CTextBox xBox)
		{
		}

		internal void RecognizeCTextField(CTextField xField, ref string strResult, ref double nConfidence)
		{
			strResult = "";
			nConfidence = 0;
		}

		/// <summary>
		/// Returns false (nothing recognized), so the field's data stays as it was.
		/// </summary>
		internal bool RecognizeFreeform(Freeform xFreeform, out string strResult, out double nConfidence)
		{
			strResult = "";
			nConfidence = 0;
			return false;
		}

		internal void RecognizeInkEdit(InkEdit xInkEdit, StrokeCollection xStrokes, out string strResult)
		{
			strResult = "";
		}

		internal void SetupStandardLexicaForForm(Form xForm)
		{
		}

		internal static void SetupCustomLexicaForForm(Form xForm)
		{
		}

		/// <summary>
		/// No engine compiles the word list: the compiled resource is empty.
		/// </summary>
		internal static byte[] CompileCustomLexicon(CustomLexiconType xType, string strWordlist)
		{
			return new byte[0];
		}
	}
}
