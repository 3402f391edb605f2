using System;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Defines a point x/y with an optional pressure value
	/// </summary>
	[Serializable()]
	public class Point: MarshalByRefObject 
	{
		/// <summary>
		/// Default pressure value. Used when no value is present
		/// </summary>
		public const int DefaultPressure = 255;

		#region Fields
		/// <summary>
		/// Private value of X axis.
		/// </summary>
		private double _X;
		/// <summary>
		/// Private value of Y axis.
		/// </summary>
		private double _Y;
		/// <summary>
		/// private integer of Pressure.
		/// </summary>
		private int _Pressure;
		#endregion

		/// <summary>
		/// Gets or sets x position.
		/// </summary>
		public double X
		{
			get 
			{
				return _X;
			}
			set 
			{
				_X = value;
			}
		}

		/// <summary>
		/// Gets or sets y position.
		/// </summary>
		public double Y
		{
			get 
			{
				return _Y;
			}
			set 
			{
				_Y = value;
			}
		}

		/// <summary>
		/// Gets or sets pressure.
		/// </summary>
		public int Pressure
		{
			get 
			{
				return _Pressure;
			}
			set 
			{
				_Pressure = value;
			}
		}

		/// <summary>
		/// Inits a new instance of point.
		/// </summary>
		public Point()
		{
			_X = 0;
			_Y = 0;
			// Points built without a pressure get DefaultPressure, which is 255.
			_Pressure = DefaultPressure;
		}

		/// <summary>
		/// Inits a new instance of point with the passed parameters x and y.
		/// </summary>
		public Point(double x, double y)
		{
			X = x;
			Y = y;
			_Pressure = DefaultPressure;
		}

		/// <summary>
		/// Inits a new instance of point with the passed parameters x, y and pressure.
		/// </summary>
		public Point(double x, double y, int pressure)
		{
			_X = x;
			_Y = y;
			_Pressure = pressure;
		}

		/// <summary>
		/// Clones properties of class point to new instance.
		/// </summary>
		internal static Point Clone(Point xpoint)
		{
            // A null point clones to (0,0) with the default pressure instead of throwing.
            return xpoint != null ? new Point(xpoint.X, xpoint.Y, xpoint.Pressure) : new Point();
		}

		#region MS Tablet SDK - specific code
		/// <summary>
		/// Converts a point into an integer usable for the Tablet SDK.
		/// </summary>
		internal System.Drawing.Point DrawingPoint
		{
			get
			{
				// Convert the x/y values to non-floating point
				int nX = (int)(this.X * 100);
				// The Tablet SDK takes integer coordinates, so the values are scaled by 100 and
				// truncated toward zero. For example, 1.237 becomes 123.
				int nY = (int)(this.Y * 100);

				// Re-create the createpacket point
				return new System.Drawing.Point(nX,nY);
			}
		}
		#endregion

		/// <summary>
		/// Casts a MiForms point to a MiForms size.
		/// </summary>
		public static implicit operator TalroVel.MiForms.Size(Point xPoint)
		{
			// Converts by value, so X becomes Width and Y becomes Height in a new object.
			return new Size {Width = xPoint.X, Height = xPoint.Y};
		}

		/// <summary>
		/// Returns the coordinates as a comma separated string.
		/// </summary>
		/// <returns>A System.String containing x and y.</returns>
		public override string ToString()
		{
			return Culture.DoubleToString(X) + "," + Culture.DoubleToString(Y);
		}
	}
}
