using System;
using System.Drawing;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Defines a width/height.
	/// </summary>
	[Serializable()]
	public class Size: MarshalByRefObject 
	{
		/// <summary>
		/// Private value of the width.
		/// </summary>
		private double _Width;
		/// <summary>
		/// Private value of the height.
		/// </summary>
		private double _Height;

		/// <summary>
		/// Gets or sets the the width.
		/// </summary>
		public double Width
		{
			get 
			{
				return _Width;
			}
			set 
			{
				_Width = value;
			}
		}

		/// <summary>
		/// Gets or sets the the height.
		/// </summary>
		public double Height
		{
			get 
			{
				return _Height;
			}
			set 
			{
				_Height = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of Size.
		/// </summary>
		public Size()
		{
			Width = 0;
			Height = 0;
		}

		/// <summary>
		/// Initializes a new instance of Size.
		/// </summary> 
		/// <param name="width">width</param>
		/// <param name="height">height</param>
		public Size(double width, double height)
		{
			Width = width;
			Height = height;
		}

		/// <summary>
		/// Clones property width and height of the passed Size to a new instance.
		/// </summary> 
		/// <param name="xSize">System size</param>
		/// <returns>new instance of Size</returns>
		internal static Size Clone(Size xSize)
		{
			// Clone and DeepCopy produce the same result. Both throw on null, since xSize is read
			// directly.
			Size retval = new Size();
			retval.Height = xSize.Height;
			retval.Width = xSize.Width;

			return retval;
		}

		/// <summary>
		/// Clones property width and height of the passed Size to a new instance.
		/// </summary> 
		/// <param name="xSize">System size</param>
		/// <returns>new instance of Size</returns>
		internal static Size DeepCopy(Size xSize)
		{
			Size retval = new Size();
			retval.Height = xSize.Height;
			retval.Width = xSize.Width;

			return retval;
		}

		/// <summary>
		/// Converts a size into an System.Drawing size.
		/// </summary>
		internal System.Drawing.Size DrawingSize
		{
			get
			{
				// Convert the height/width values to non-floating point
				int nWidth = (int)(Width*100);
				// Same scaling as Point.DrawingPoint: times 100, truncated. For example, 2.5
				// becomes 250.
				int nHeight = (int)(Height*100);

				// Re-create the createpacket point
				return new System.Drawing.Size(nWidth,nHeight);
			}
		}

		/// <summary>
		/// Casts a MiForms size to a MiForms point
		/// </summary>
		public static implicit operator TalroVel.MiForms.Point(Size xSize)
		{
			// Converts by value, so Width becomes X and Height becomes Y. The new point keeps the
			// default pressure.
			return new Point {X = xSize.Width, Y = xSize.Height};
		}

		/// <summary>
		/// Returns the width and height as a comma separated string.
		/// </summary>
		/// <returns>A System.String containing width and height.</returns>
		public override string ToString()
		{
			// This comma-separated form is what FormPage writes as SIZE and parses back.
			return Culture.DoubleToString(_Width) + "," + Culture.DoubleToString(_Height);
		}
	}
}
