/*
 * Carries descriptive data about one form template, such as identifiers, name, revision, page
 * count, image resolutions and related files, as settable properties with defaults.
 */
using System.Collections.Generic;

namespace TalroVel.MiForms.Server
{
	/// Defines a FormTemplateDescription object which provides information about a form
	/// template.
	public class FormTemplateDescription
	{
		/// <summary>
		/// Leaves every default in place: empty strings, Revision -1, Pages and ServerID 0, and
		/// empty lists.
		/// </summary>
		public FormTemplateDescription()
		{
		}


		/**************** Properties ****************/

		public string FormID
		{
			get { return _FormID; }
			set { _FormID = value; }
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}

		public int Revision{
			get { return _Revision; }
			set { _Revision = value; }
		}

		public int Pages
		{
			get { return _Pages; }
			set { _Pages = value;}
		}

		/// <summary>
		/// The getter hands out the live list, so a caller adding to it changes this object; the
		/// setter stores any list given, null included.
		/// </summary>
		public List<double> ImageResolutions
		{
			get { return _ImageResolutions; }
			set { _ImageResolutions = value; }
		}

		public List<RelatedFileDescription> RelatedFiles
		{
			get { return _RelatedFiles; }
			set { _RelatedFiles = value; }
		}

		public int ServerID
		{
			get { return _ServerID; }
			set { _ServerID = value; }
		}

		// Private member variables
		private string                          _FormID      = "";
		private string                          _Name        = "";
		private string							_Description = "";
		private int								_Revision		= -1;
		private int								_Pages		= 0;
		private List<double>					_ImageResolutions = new List<double>();
		private int                             _ServerID   = 0;
		private List<RelatedFileDescription>    _RelatedFiles = new List<RelatedFileDescription>();
	}
}
