/*
 * Holds the colours, font and flat style used to draw a button, and raises PropertyChanged with
 * null args when they are set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


 
namespace TalroVel.MiForms
{
	[Serializable]
	public class ButtonProperties : MarshalByRefObject
	{
		public event System.EventHandler PropertyChanged;

		private System.Drawing.Color _BackColor = SystemColors.Control;
		private System.Drawing.Color _ForeColor = SystemColors.ControlText;

		private System.Drawing.Font _Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);

		public System.Drawing.Color BackColor
		{
			get
			{
				return _BackColor;
			}
			set
			{
				_BackColor = value;
				if(PropertyChanged != null)
					PropertyChanged(this,null);
			}
		}

		public System.Drawing.Color ForeColor
		{
			get
			{
				return _ForeColor;
			}
			set
			{
				_ForeColor = value;
				if(PropertyChanged != null)
					PropertyChanged(this,null);
			}
		}


		public System.Drawing.Font Font
		{
			get
			{
				return _Font;
			}
			set
			{
				// Keeps its own font copied from name, size and style, so the caller's instance
				// can be disposed. Close disposes this copy and leaves Font null.
				_Font = new System.Drawing.Font(value.Name,value.Size,value.Style);
				if(PropertyChanged != null)
					PropertyChanged(this,null);
			}
		}

		private FlatStyle _FlatStyle;
		public FlatStyle FlatStyle
		{
			get
			{
				return _FlatStyle;
			}
			set
			{
				// Only FlatStyle checks for a real change. The colour and font setters raise
				// PropertyChanged on every assignment.
				if(value != _FlatStyle)
				{
					_FlatStyle = value;
					if(PropertyChanged != null)
						PropertyChanged(this,null);
				}
			}
		}




		internal ButtonProperties()
		{}

		internal void Close()
		{
			_Font.Dispose();
			_Font = null;
		}



	}
}
