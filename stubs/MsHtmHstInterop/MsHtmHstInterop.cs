// Stand-in for the MsHtmHst interop assembly (IE browser host interfaces; no package): the declarations the
// client implements, nothing else. Nothing registers the client's handler, so no browser ever calls it.
using System;
using System.Runtime.InteropServices;

namespace MsHtmHst
{
	[Flags]
	public enum DOCHOSTUIFLAG : uint
	{
		DOCHOSTUIFLAG_NO3DBORDER = 0x4,
		DOCHOSTUIFLAG_SCROLL_NO = 0x8,
		DOCHOSTUIFLAG_THEME = 0x40000,
	}
}

namespace MsHtmHstInterop
{
	/// <summary>
	/// Holds only cbSize, dwFlags and dwDoubleClick, while DOCHOSTUIINFO in mshtmhst.h also carries
	/// the pchHostCss and pchHostNS pointers, so this struct is smaller than the one the browser
	/// fills.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct _DOCHOSTUIINFO
	{
		public uint cbSize;
		public uint dwFlags;
		public uint dwDoubleClick;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagRECT
	{
		public int left, top, right, bottom;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagPOINT
	{
		public int x, y;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagMSG
	{
		public IntPtr hwnd;
		public uint message;
		public IntPtr wParam, lParam;
		public uint time;
		public tagPOINT pt;
	}

	public interface IDataObject { }
	public interface IDropTarget { }
	public interface IOleInPlaceUIWindow { }
	public interface IOleInPlaceActiveObject { }
	public interface IOleCommandTarget { }
	public interface IOleInPlaceFrame { }
	public interface IServiceProvider { }

	public interface IDocHostUIHandler
	{
		void ShowContextMenu(uint dwID, ref tagPOINT ppt, object pcmdtReserved, object pdispReserved);
		void GetHostInfo(ref _DOCHOSTUIINFO pInfo);
		void ShowUI(uint dwID, IOleInPlaceActiveObject pActiveObject, IOleCommandTarget pCommandTarget, IOleInPlaceFrame pFrame, IOleInPlaceUIWindow pDoc);
		void HideUI();
		void EnableModeless(int fEnable);
		void OnDocWindowActivate(int fActivate);
		void OnFrameWindowActivate(int fActivate);
		void ResizeBorder(ref tagRECT prcBorder, IOleInPlaceUIWindow pUIWindow, int fRameWindow);
		void TranslateAccelerator(ref tagMSG lpmsg, ref Guid pguidCmdGroup, uint nCmdID);
		void GetOptionKeyPath(out string pchKey, uint dw);
		void GetDropTarget(IDropTarget pDropTarget, out IDropTarget ppDropTarget);
		void GetExternal(out object ppDispatch);
		void TranslateUrl(uint dwTranslate, ref ushort pchURLIn, IntPtr ppchURLOut);
		void FilterDataObject(IDataObject pDO, out IDataObject ppDORet);
	}
}
