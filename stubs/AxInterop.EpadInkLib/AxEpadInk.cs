// Stand-in for the signature pad's ActiveX wrapper (AxInterop.EpadInkLib): a device that can't be had here, so no pad is ever connected.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxEpadInkLib
{
	public delegate void _DEpadInkEvents_FirePadDataEventHandler(object sender, _DEpadInkEvents_FirePadDataEvent e);

	/// <summary>
	/// One pen sample from the pad: fTouch above 0 while the pen is down, abs_x/abs_y in the pad's
	/// data range.
	/// </summary>
	public class _DEpadInkEvents_FirePadDataEvent
	{
		public int fTouch;
		public int abs_x;
		public int abs_y;
	}

	/// <summary>
	/// The pad control. OpenConnection answers 0 (no pad), so FirePadData is never raised and the
	/// draw calls have nothing to draw on.
	/// </summary>
	public class AxEpadInk : Control, ISupportInitialize
	{
		private AxHost.State m_xOcxState;

		public event _DEpadInkEvents_FirePadDataEventHandler FirePadData;

		public AxHost.State OcxState
		{
			get { return m_xOcxState; }
			set { m_xOcxState = value; }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>
		/// Returns the number of pads connected: always 0 here.
		/// </summary>
		public int OpenConnection(int nDevice)
		{
			return 0;
		}

		public int CloseConnection()
		{
			return 0;
		}

		public int connGetDataRangeMinX() { return 0; }
		public int connGetDataRangeMinY() { return 0; }
		public int connGetDataRangeMaxX() { return 0; }
		public int connGetDataRangeMaxY() { return 0; }
		public int connGetPhysicalX() { return 0; }
		public int connGetPhysicalY() { return 0; }

		public int connStartDraw() { return 0; }
		public int connStopDraw(int nUpdate) { return 0; }
		public int connClearScreen() { return 0; }

		public int connLoadBitmapToDevice(short nLayer, string strFileName, short nLength, short nScaleToFit, int x, int y)
		{
			return 0;
		}
	}
}
