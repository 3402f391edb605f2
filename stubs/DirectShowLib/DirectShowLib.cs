// Stand-in for DirectShowLib (the DirectShow camera interop): no capture devices and no filter graph exist here, so every graph call finds nothing.
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
	/// <summary>
	/// A capture device as the system lists it.
	/// </summary>
	public class DsDevice
	{
		private IMoniker m_xMon;
		private string m_strName = "";

		public IMoniker Mon
		{
			get { return m_xMon; }
		}

		public string Name
		{
			get { return m_strName; }
		}
	}

	public interface IBaseFilter
	{
	}

	public interface IPin
	{
		int EnumMediaTypes(out IEnumMediaTypes ppEnum);
	}

	public interface IEnumMediaTypes
	{
		int Next(int cMediaTypes, AMMediaType[] ppMediaTypes, IntPtr pcFetched);
	}

	public interface IFilterGraph2
	{
		int AddSourceFilterForMoniker(IMoniker pMoniker, IBindCtx pCtx, string lpcwstrFilterName, out IBaseFilter ppFilter);
	}

	/// <summary>
	/// A filter graph with no DirectShow behind it: no source filter can be added.
	/// </summary>
	public class FilterGraph : IFilterGraph2
	{
		private const int E_FAIL = unchecked((int)0x80004005);

		public int AddSourceFilterForMoniker(IMoniker pMoniker, IBindCtx pCtx, string lpcwstrFilterName, out IBaseFilter ppFilter)
		{
			ppFilter = null;
			return E_FAIL;
		}
	}

	public class AMMediaType
	{
		public IntPtr formatPtr;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct BitmapInfoHeader
	{
		public int Size;
		public int Width;
		public int Height;
		public short Planes;
		public short BitCount;
	}

	[StructLayout(LayoutKind.Sequential)]
	public class VideoInfoHeader
	{
		public BitmapInfoHeader BmiHeader;
	}

	public static class PinCategory
	{
		public static readonly Guid Capture = new Guid("1e53d535-2e5f-490d-90f7-d16169d60c73");
	}

	public static class DsFindPin
	{
		/// <summary>
		/// Finds the filter's pin of the given category; a missing filter has none.
		/// </summary>
		public static IPin ByCategory(IBaseFilter vSource, Guid PinCategory, int iIndex)
		{
			return null;
		}
	}
}
