using System;
using System.Drawing;
using System.Resources;

namespace TalroVel.MiForms.Client.Resources
{
	/// <summary>
	/// The product's branding: names, registry key, storage folder, executables, disabled menus
	/// (Branding.resx), and its logos and icons (Resources\Branding).
	/// </summary>
	public static class Branding
	{
		private static ResourceManager _Strings = new ResourceManager("TalroVel.MiForms.Client.Resources.Branding", typeof(Branding).Assembly);

		public static string Get(string strKey)
		{
			return _Strings.GetString(strKey);
		}

		public static Bitmap GetBitmap(string strName)
		{
			return new Bitmap(Messages.GetStream("TalroVel.MiForms.Client.Resources.Branding.", strName));
		}

		public static Icon GetIcon(string strName)
		{
			return new Icon(Messages.GetStream("TalroVel.MiForms.Client.Resources.Branding.", strName));
		}

		public static System.Windows.Media.Imaging.BitmapImage GetBitmapImage(string strName)
		{
			return Messages.GetBitmapImage("TalroVel.MiForms.Client.Resources.Branding.", strName);
		}
	}
}
