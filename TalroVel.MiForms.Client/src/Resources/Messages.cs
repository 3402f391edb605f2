/*
 * Looks up the client's message texts in a resource table and loads embedded images, icons and WPF
 * bitmaps from manifest resources named by a prefix plus a file name. Every image method opens its
 * data through GetStream, which throws ArgumentException when no resource has that name. Branding
 * calls GetStream and the two-argument GetBitmapImage with its own prefix.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;

namespace TalroVel.MiForms.Client.Resources
{
	/// <summary>
	/// The client's message texts (Messages.resx) and its images (Resources\Images); the agent
	/// uses them too.
	/// </summary>
	public static class Messages
	{
		private static ResourceManager _Strings = new ResourceManager("TalroVel.MiForms.Client.Resources.Messages", typeof(Messages).Assembly);

		public static string Get(string strKey)
		{
			return _Strings.GetString(strKey);
		}

		public static Bitmap GetBitmap(string strName)
		{
			return new Bitmap(GetStream("TalroVel.MiForms.Client.Resources.Images.", strName));
		}

		public static Icon GetIcon(string strName)
		{
			return new Icon(GetStream("TalroVel.MiForms.Client.Resources.Images.", strName));
		}

		public static System.Windows.Media.Imaging.BitmapImage GetBitmapImage(string strName)
		{
			return GetBitmapImage("TalroVel.MiForms.Client.Resources.Images.", strName);
		}

		internal static Stream GetStream(string strPrefix, string strName)
		{
			// The prefix is joined as is, so it must end with a dot, e.g.
			// "TalroVel.MiForms.Client.Resources.Images." + "logo.png".
			Stream stream = typeof(Messages).Assembly.GetManifestResourceStream(strPrefix + strName);
			if (stream == null)
				throw new ArgumentException("No such resource: " + strName, "strName");
			return stream;
		}

		internal static System.Windows.Media.Imaging.BitmapImage GetBitmapImage(string strPrefix, string strName)
		{
			System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
			image.BeginInit();
			image.StreamSource = GetStream(strPrefix, strName);
			// Set between BeginInit and EndInit; OnLoad makes EndInit decode the whole stream at
			// once.
			image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
			image.EndInit();
			return image;
		}
	}
}
