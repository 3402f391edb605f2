/*
 * Plain holder for one attachment's ID, name, modified date and content, all strings. Fields start
 * as empty strings, so a new instance returns "" rather than null until a setter stores null. The
 * class has no serialization attributes.
 */
namespace TalroVel.CalreTo.Server
{
	/// <summary>
	/// Summary description for AttachmentDescription.
	/// </summary>
	public class AttachmentDescription
	{
		private string _ID = "";
		private string _Name = "";
		private string _ModifiedDate = "";
		private string _Content = "";

		public string ID
		{
			get
			{
				return _ID;
			}
			set
			{
				_ID = value;
			}
		}

		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}

		public string ModifiedDate
		{
			get
			{
				return _ModifiedDate;
			}
			set
			{
				_ModifiedDate = value;
			}
		}

		public string Content
		{
			get
			{
				return _Content;
			}
			set
			{
				_Content = value;
			}
		}
	}
}
