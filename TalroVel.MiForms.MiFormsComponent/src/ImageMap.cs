/*
 * Maps form content to an image output. It records which field, page or region to render, its
 * page, size and position, the image format, resolution, colour depth, ink view mode and
 * background, and whether the result goes out as a file name, binary or MIME data. The parser
 * creates it empty and passes each XML attribute to AddAttribute, which defers to the base class
 * first. BuildXML writes an IMAGEMAP element through WriteXMLAttributes using the same attribute
 * names and enum spellings. MergeFrom copies settings from another ImageMap.
 */
using System;

namespace TalroVel.MiForms
{
	[Serializable()]

	public class ImageMap : FormObject
	{
		/// <summary>
		/// Written as SEQ_NUM in both XML versions and never copied by MergeFrom.
		/// </summary>
		private uint	m_nSeqNumber		= 0;
		private	String	m_strMiField		= "";
		private	String	m_strCustField		= "";
        private ImageMapType m_xType        = ImageMapType.Field;
		private uint	m_nPageNumber		= 0;
		private double	m_dHeight			= 0;
		private double	m_dWidth			= 0;
		private double	m_X					= 0;
		private double	m_Y					= 0;
		/// <summary>
		/// These initial values are what a parsed map keeps when its XML omits an attribute: JPEG,
		/// all ink, background on and file name output. The public constructor sets different ones.
		/// </summary>
		private ImageMapFormat				m_xFormat			= ImageMapFormat.JPEG;
		private ImageMapViewMode			m_xViewMode			= ImageMapViewMode.AllInk;
		private bool m_bBackground			= true;
		private double							m_dResolution		= 0;
		private uint							m_nColorDepth		= 0;
		private	ImageMapOutputType				m_xOutputType		= ImageMapOutputType.Filename;
		private	String	m_strImagePath		= "";
		
		//========================================================
		//accessors
		//========================================================

		public UInt32 SeqNumber
		{
			get {return m_nSeqNumber;}
			internal set {m_nSeqNumber=value;}
		}
		
		public String MiField
		{
			get {return m_strMiField;}
			internal set {m_strMiField=value;}
		}
		
		public String CustField
		{
			get {return m_strCustField;}
			internal set {m_strCustField=value;}
		}
		
		public ImageMapType Type 
		{
			get {return m_xType;}
			internal set {m_xType=value;}
		}
		
		public UInt32 PageNumber 
		{
			get {return m_nPageNumber;}
			internal set {m_nPageNumber= value;}
		}
		
		public double Height 
		{
			get {return m_dHeight;}
			internal set {m_dHeight=value;}
		}
		
		public double Width 
		{
			get {return m_dWidth;}
			internal set {m_dWidth=value;}
		}
		
		public double X
		{
			get {return m_X;}
			internal set {m_X=value;}
		}

		public double Y
		{
			get {return m_Y;}
			internal set {m_Y=value;}
		}

		public ImageMapFormat Format
		{
			get {return m_xFormat;}
			internal set {m_xFormat=value;}
		}
		
		public ImageMapViewMode ViewMode
		{
			get {return m_xViewMode;}
			internal set {m_xViewMode=value;}
		}
		
		public bool Background
		{
			get {return m_bBackground;}
			internal set {m_bBackground=value;}
		}
		
		public double Resolution
		{
			get {return m_dResolution;}
			internal set {m_dResolution=value;}
		}
		
		public UInt32 ColorDepth
		{
			get {return m_nColorDepth;}
			internal set {m_nColorDepth=value;}
		}
		
		public ImageMapOutputType OutputType
		{
			get {return m_xOutputType;}
			internal set {m_xOutputType=value;}
		}
		
		public String ImagePath
		{
			get {return m_strImagePath;}
			internal set {m_strImagePath=value;}
		}

		//========================================================
		//internal methods
		//========================================================

		//---- Constructors

		internal ImageMap()
		{
		}

		/// <summary>
		/// Maps built in code differ from parsed ones: PNG instead of JPEG, background off, and
		/// MIME instead of file name output. Page number, size, position, colour depth and image
		/// path stay 0 or empty.
		/// </summary>
		public ImageMap(String miField, String custField)
		{
			Background		= false;
			CustField		= custField;
			Format			= ImageMapFormat.PNG;
			MiField			= miField;
			OutputType		= ImageMapOutputType.MIME;
			Type			= ImageMapType.Field;
			ViewMode		= ImageMapViewMode.AllInk;
			Resolution		= 59.05511811023622;
		}

		internal override void MergeFrom(FormObject xObj)
		{
			// Copies every setting except the sequence number and does not call the base
			// MergeFrom; a null or non-ImageMap source changes nothing.
			ImageMap im= xObj as ImageMap;
			if (im!=null)
			{
				m_strMiField	= im.MiField;
				m_strCustField	= im.CustField;
				m_xType			= im.Type;
				m_nPageNumber	= im.PageNumber;
				m_dHeight		= im.Height;
				m_dWidth		= im.Width;
				m_xFormat		= im.Format;
				m_dResolution	= im.Resolution;
				m_nColorDepth	= im.ColorDepth;
				m_xViewMode		= im.ViewMode;
				m_bBackground	= im.Background;
				m_xOutputType	= im.OutputType;
				m_strImagePath	= im.ImagePath;
				m_X				= im.X;
				m_Y				= im.Y;
			}
		}
		
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			String	str = "";

			// SEQ_NUM is the only attribute of the mergeable version.
			xXMLWriter.WriteAttributeString("SEQ_NUM", m_nSeqNumber.ToString());
			
			if(!bMergeableVersion)
			{
				xXMLWriter.WriteAttributeString("MI_FIELD", m_strMiField);
				xXMLWriter.WriteAttributeString("CUST_FIELD", m_strCustField);

				switch(m_xType)
				{
					case ImageMapType.Field:
						str= "FIELD";
						break;

					case ImageMapType.Page:
						str= "PAGE";
						break;

					case ImageMapType.Region:
						str= "REGION";
						break;
				}
				xXMLWriter.WriteAttributeString("TYPE", str);
				xXMLWriter.WriteAttributeString("PAGE_NUM", m_nPageNumber.ToString());
				// Doubles are written with Culture.DoubleToString, and AddAttribute reads them
				// back with Culture.ConvertToDouble, so keep the two paired when changing either
				// side.
				xXMLWriter.WriteAttributeString("HEIGHT", Culture.DoubleToString(m_dHeight));
				xXMLWriter.WriteAttributeString("WIDTH", Culture.DoubleToString(m_dWidth));

				xXMLWriter.WriteAttributeString("X", Culture.DoubleToString(m_X));
				xXMLWriter.WriteAttributeString("Y", Culture.DoubleToString(m_Y));

				// Each spelling written here must match a string that AddAttribute compares
				// against after upper-casing, or the value would not read back.
				switch(m_xFormat)
				{
					case ImageMapFormat.BMP:
						str = "BMP";
						break;

					case ImageMapFormat.GIF:
						str = "GIF";
						break;

					case ImageMapFormat.JPEG:
						str = "JPEG";
						break;

					case ImageMapFormat.PNG:
						str = "PNG";
						break;

					case ImageMapFormat.TIFF:
						str = "TIFF";
						break;
				}
				xXMLWriter.WriteAttributeString("FORMAT", str);
				xXMLWriter.WriteAttributeString("RESOLUTION", Culture.DoubleToString(m_dResolution));
				xXMLWriter.WriteAttributeString("COLORDEPTH", m_nColorDepth.ToString());

				switch(m_xViewMode)
				{
					case ImageMapViewMode.AllInk:
						str = "ALL_INK";
						break;

					case ImageMapViewMode.CleanInk:
						str = "CLEAN_INK";
						break;

					case ImageMapViewMode.FieldValues:
						str = "FIELD_VALUES";
						break;
				}

				xXMLWriter.WriteAttributeString("VIEW_MODE", str);
				xXMLWriter.WriteAttributeString("BACKGROUND", XMLBuilder.BoolToYesNo(m_bBackground));

				switch(m_xOutputType)
				{
					case ImageMapOutputType.Binary:
						str = "BINARY";
						break;

					case ImageMapOutputType.Filename:
						str = "FILENAME";
						break;

					case ImageMapOutputType.MIME:
						str = "MIME";
						break;
				}

				xXMLWriter.WriteAttributeString("OUTPUT_TYPE", str);
				xXMLWriter.WriteAttributeString("IMAGE_PATH", m_strImagePath);
			}
			return true;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// Excluded maps write no element and still report success.
			if (!_IncludeInXML)
				return true;

			xXMLWriter.WriteStartElement("IMAGEMAP");
			// The attributes are written between the start and the end of the element so that they
			// belong to IMAGEMAP.
			bool ok = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			xXMLWriter.WriteEndElement();
			return ok;
		}

		internal override bool AddAttribute(ref String strName, String strValue)
		{
			// Names handled by the base class stop here. False is returned only when neither the
			// base class nor this method knows the name.
			if( ! base.AddAttribute(ref strName, strValue) )
			{
				// base didn't like this thing
				if (strName == "SEQ_NUM")
				{
					// Convert.ToUInt32 gives 0 for null and throws for text such as "-5" or "abc";
					// PAGE_NUM and COLORDEPTH behave the same way.
					m_nSeqNumber = Convert.ToUInt32(strValue);
				}
				else if (strName == "MI_FIELD")
				{
					m_strMiField = strValue;
				}
				else if (strName == "CUST_FIELD")
				{
					m_strCustField = strValue;
				}
				else if (strName == "TYPE")
				{
					// Matching ignores case, so "region" becomes Region. An unknown value keeps
					// the current type and still counts as handled; FORMAT, VIEW_MODE and
					// OUTPUT_TYPE behave the same way.
					String strTemp = strValue.ToUpper();

					if (strTemp == "PAGE" ) 
					{
						m_xType = ImageMapType.Page;
					} 
					else if (strTemp == "FIELD") 
					{
						m_xType = ImageMapType.Field;
					}
					else if (strTemp == "REGION") 
					{
						m_xType = ImageMapType.Region;
					}
				}
				else if (strName == "PAGE_NUM")
				{
					m_nPageNumber = Convert.ToUInt32(strValue);
				}
				else if (strName == "HEIGHT")
				{
					// HEIGHT, WIDTH, X, Y and RESOLUTION are read with Culture.ConvertToDouble,
					// the counterpart of the DoubleToString used when writing.
					m_dHeight = Culture.ConvertToDouble(strValue);;
				}
				else if (strName == "WIDTH")
				{
					m_dWidth = Culture.ConvertToDouble(strValue);;
				}
				else if (strName == "X")
				{
					m_X = Culture.ConvertToDouble(strValue);
				}
				else if (strName == "Y")
				{
					m_Y = Culture.ConvertToDouble(strValue);
				}
				else if (strName == "FORMAT")
				{
					String strTemp = strValue.ToUpper();

					if (strTemp == "JPEG" ) 
					{
						m_xFormat = ImageMapFormat.JPEG;
					} 
					else if (strTemp == "BMP") 
					{
						m_xFormat = ImageMapFormat.BMP;
					}
					else if (strTemp == "TIFF") 
					{
						m_xFormat = ImageMapFormat.TIFF;
					}
					else if (strTemp == "PNG") 
					{
						m_xFormat = ImageMapFormat.PNG;
					}
					else if (strTemp == "GIF") 
					{
						m_xFormat = ImageMapFormat.GIF;
					}
				}
				else if (strName == "RESOLUTION")
				{
					m_dResolution = Culture.ConvertToDouble(strValue);
				}
				else if (strName == "COLORDEPTH")
				{
					m_nColorDepth = Convert.ToUInt32(strValue);
				}
				else if (strName == "VIEW_MODE")
				{
					String strTemp = strValue.ToUpper();

					if (strTemp == "FIELD_VALUES" ) 
					{
						m_xViewMode = ImageMapViewMode.FieldValues;
					} 
					else if (strTemp == "ALL_INK") 
					{
						m_xViewMode = ImageMapViewMode.AllInk;
					}
					else if (strTemp == "CLEAN_INK") 
					{
						m_xViewMode = ImageMapViewMode.CleanInk;
					}
				}
				else if (strName == "BACKGROUND")
				{
					// BACKGROUND is read from the same yes/no text that WriteXMLAttributes
					// produces with BoolToYesNo.
					m_bBackground = XMLParser.YesNoToBool(strValue);
				}
				else if (strName == "OUTPUT_TYPE")
				{
					String strTemp = strValue.ToUpper();

					if (strTemp == "FILENAME" ) 
					{
						m_xOutputType = ImageMapOutputType.Filename;
					} 
					else if (strTemp == "BINARY") 
					{
						m_xOutputType = ImageMapOutputType.Binary;
					}
					else if (strTemp == "MIME") 
					{
						m_xOutputType = ImageMapOutputType.MIME;
					}
				}
				else if (strName == "IMAGE_PATH")
				{
					m_strImagePath = strValue;
				}
				else
				{
					return false;
				}
			}
			return true;
		}
	}
}
