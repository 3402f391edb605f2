using System;
using System.Drawing;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Defines a rectangle consisting of location (x, y) and size (width, height).
	/// </summary>
	[Serializable()]
	public class Rect: MarshalByRefObject 
	{
		/// <summary>
		/// Location and Size are reference objects. Setting them shares the instance, and Clone is
		/// what makes copies.
		/// </summary>
		private Point _Location = new Point(0, 0);
		private Size _Size = new Size(0, 0);

		/// <summary>
		/// Gets or sets the location (x, y).
		/// </summary>
		public Point Location
		{
			get 
			{
				return _Location;
			}
			set 
			{
				_Location = value;
			}
		}

		/// <summary>
		/// Gets or sets the size (width, height).
		/// </summary>
		public Size Size
		{
			get 
			{
				return _Size;
			}
			set 
			{
				_Size = value;
			}
		}

		/// <summary>
		/// Gets a System.Drawing.Rectangle, to alow to interact with the ms tablet SDK.
		/// </summary>
		internal System.Drawing.Rectangle DrawingRect
		{
			get 
			{
				// Scaled by 100 and truncated like DrawingPoint. For example, location (1.5, 2)
				// with size (3, 4) becomes (150, 200, 300, 400).
				return new System.Drawing.Rectangle{Location = new System.Drawing.Point((int)(Location.X * 100), (int)(Location.Y * 100)), Size = new System.Drawing.Size((int)(Size.Width * 100), (int)(Size.Height * 100))};
			}
		}

		/// <summary>
		/// Deep copy the values of the passed Rect to a new instance.
		/// </summary>
		/// <param name="xrect">Rect</param>
		/// <returns>new rect instance</returns>
		internal static Rect Clone(Rect xrect)
		{
			// Clone copies both the location and the size. It throws on a null rect, and a null
			// location clones to (0,0).
			return new Rect{Location = Point.Clone(xrect.Location), Size = Size.Clone(xrect.Size)};
		}
	}
}
