// Stand-in for the Tablet PC SDK's Microsoft.Ink InkEdit control: a RichTextBox that takes typed text; no handwriting.
using System.Windows.Forms;

namespace Microsoft.Ink
{
	public enum InkMode
	{
		Disabled = 0,
		Ink = 1,
		InkAndGesture = 2
	}

	/// <summary>
	/// Pen colour and width for new ink. Kept so that a later reader sees what was set.
	/// </summary>
	public class DrawingAttributes
	{
		private System.Drawing.Color m_xColor = System.Drawing.Color.Black;
		private float m_fWidth = 53f;

		public System.Drawing.Color Color
		{
			get { return m_xColor; }
			set { m_xColor = value; }
		}

		public float Width
		{
			get { return m_fWidth; }
			set { m_fWidth = value; }
		}
	}

	/// <summary>
	/// Text box that would also take handwriting. With no tablet engine it takes typed text only;
	/// InkMode and DrawingAttributes are kept as set.
	/// </summary>
	public class InkEdit : RichTextBox
	{
		private InkMode m_xInkMode = InkMode.InkAndGesture;
		private DrawingAttributes m_xDrawingAttributes = new DrawingAttributes();

		public InkMode InkMode
		{
			get { return m_xInkMode; }
			set { m_xInkMode = value; }
		}

		public DrawingAttributes DrawingAttributes
		{
			get { return m_xDrawingAttributes; }
			set { m_xDrawingAttributes = value; }
		}
	}
}
