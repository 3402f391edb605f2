using System;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Definesa pen with which can write.
	/// </summary>
	[Serializable()]
	public class Pen: MarshalByRefObject 
	{
		#region Fields

		/// <summary>
		/// private instance of a color
		/// </summary>
		private Color m_xColor = new Color();
		/// <summary>
		/// private default strike width.
		/// </summary>
		private float m_fWidth = 53;
		/// <summary>
		/// private transparency value
		/// </summary>
		private byte m_nTransparency = 0;
		/// <summary>
		/// Highlighter mode for highlighter pens
		/// </summary>
		private bool m_bHighlighterMode = false;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the color of the pen.
		/// </summary>
		public Color Color
		{
			get 
			{
				return m_xColor;
			}
			set 
			{
				m_xColor = value;
			}
		}
		/// <summary>
		/// Gets ors ets the width of the pen.
		/// </summary>
		public float Width
		{
			get 
			{
				return m_fWidth;
			}
			set 
			{
				m_fWidth = value;
			}
		}
		/// <summary>
		/// Gets or sets the transparency of the pen.
		/// </summary>
		public byte Transparency
		{
			get 
			{
				return m_nTransparency;
			}
			set 
			{
				m_nTransparency = value;
			}
		}

		/// <summary>
		/// Gets or sets whether or not highlighter mode should be used.
		/// </summary>
		public bool HighlighterMode
		{
			get 
			{
				return m_bHighlighterMode;
			}
			set 
			{
				m_bHighlighterMode = value;
			}
		}
		#endregion

		#region Static Functions

		/// <summary>
		/// Creates a deep copy of the passed Pen
		/// </summary>
		internal static Pen DeepCopy(Pen xpen)
		{
			Pen retval = new Pen();
			// DeepCopy uses the Color copy constructor while Clone uses Color.Clone. Both leave
			// the new pen separate from the source color.
			retval.Color = new Color(xpen.Color);
			retval.Width = xpen.Width;
			retval.Transparency = xpen.Transparency;
			retval.HighlighterMode = xpen.HighlighterMode;

			return retval;
		}

		/// <summary>
		/// Clones the passed pen.
		/// </summary>
		internal static Pen Clone(Pen xpen)
		{
			Pen retval = new Pen();
			retval.m_bHighlighterMode = xpen.HighlighterMode;
			retval.m_fWidth = xpen.Width;
			retval.m_nTransparency = xpen.Transparency;
			retval.m_xColor = Color.Clone(xpen.Color);

			return retval;
		}
		#endregion
	}
}
