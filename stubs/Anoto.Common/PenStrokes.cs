// Stand-in for the digital-pen SDK's Anoto.Common interop (a device SDK that no registry serves): pen strokes only.
using System.Collections;
using System.Collections.Generic;

namespace Anoto.Common
{
	/// <summary>One stroke as the pen recorded it: start time, duration and its samples.</summary>
	public class PenStroke
	{
		public int StartSecond;
		public int StartMillisecond;
		public int Duration;
		public double[] X = new double[0];
		public double[] Y = new double[0];
		public byte[] Force = new byte[0];
	}

	/// <summary>The strokes of one page.</summary>
	public class PenStrokes : IEnumerable
	{
		internal readonly List<PenStroke> _Strokes = new List<PenStroke>();

		public void Add(PenStroke stroke)
		{
			_Strokes.Add(stroke);
		}

		public IEnumerator GetEnumerator()
		{
			return _Strokes.GetEnumerator();
		}
	}
}
