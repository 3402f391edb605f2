// Stand-in for WPFMediaKit's DirectShow video capture element: a camera can't be had here, so no video input device is listed and the element shows nothing.
using System.Collections.Generic;
using System.Windows;
using DirectShowLib;

namespace WPFMediaKit.DirectShow.Controls
{
	public static class MultimediaUtil
	{
		/// <summary>
		/// The video input devices present: none.
		/// </summary>
		public static DsDevice[] VideoInputDevices
		{
			get { return new DsDevice[0]; }
		}
	}

	/// <summary>
	/// Element that would show the live picture of VideoCaptureDevice. Without a camera it draws
	/// nothing.
	/// </summary>
	public class VideoCaptureElement : FrameworkElement
	{
		public static readonly DependencyProperty VideoCaptureDeviceProperty = DependencyProperty.Register(
			"VideoCaptureDevice", typeof(DsDevice), typeof(VideoCaptureElement));

		public DsDevice VideoCaptureDevice
		{
			get { return (DsDevice)GetValue(VideoCaptureDeviceProperty); }
			set { SetValue(VideoCaptureDeviceProperty, value); }
		}
	}
}
