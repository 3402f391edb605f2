/*
 * One rendered report page: page number, an image string, width, height and DPI.
 */
namespace TalroVel.CalreTo.Server
{
	public class ReportPageImage
	{
		/// <summary>
		/// No initializers here: the ints start at 0 and Image at null, so an unset instance reads
		/// as page 0.
		/// </summary>
		private int _Page;
		private string _Image;
		private int _ImageWidth;
		private int _ImageHeight;
		private int _DPI;

		public int Page
		{
			get
			{
				return _Page;
			}
			set
			{
				_Page = value;
			}
		}

		public string Image
		{
			get
			{
				return _Image;
			}
			set
			{
				_Image = value;
			}
		}

		public int ImageWidth
		{
			get
			{
				return _ImageWidth;
			}
			set
			{
				_ImageWidth = value;
			}
		}

		public int ImageHeight
		{
			get
			{
				return _ImageHeight;
			}
			set
			{
				_ImageHeight = value;
			}
		}

		public int DPI
		{
			get
			{
				return _DPI;
			}
			set
			{
				_DPI = value;
			}
		}
	}
}
