using System;
using System.Xml;

namespace TalroVel.MiForms
{
	/// <summary>
	/// SessionCapture
	/// 
	/// This class holds the SESSION_CAPTURE flattened XML element and it's children.
	/// </summary>
    [Serializable]
    public class SessionCapture : FormObject
	{

		/// <summary>
		/// Get the line color
		/// </summary>
		public byte LineColor{
			get{return m_LineColor;}
			set{ m_LineColor = value;}
		}

        /// <summary>
        /// Get the selection color
        /// </summary>
        public byte SelectionColor
        {
            get { return m_SelectionColor; }
            set { m_SelectionColor = value; }
        }

		/// <summary>
		/// Get the width
		/// </summary>
		public int LineWidth{
			get{return m_LineWidth;}
			set{ m_LineWidth = value;}
		}

		/// <summary>
		/// Get the inkResolution
		/// </summary>
		public string InkResolution{
			get{return m_InkResolution;}
			set{ m_InkResolution = value;}
		}

		/// <summary>
		/// Get the smartPen
		/// </summary>
		public string SmartPen{
			get{return m_SmartPen;}
			set{ m_SmartPen = value;}
		}

		/// <summary>
		/// Get the DefaultInputMode
		/// </summary>
		public TalroVel.MiForms.FormEnums.SessionCaptureDefaultModeEnum DefaultInputMode{
			get{return m_DefaultInputMode;}
			set{ m_DefaultInputMode = value;}
		}

		/// <summary>
		/// Get the PenDownText
		/// </summary>
		public string PenDownText{
			get{return m_PenDownText;}
			set{ m_PenDownText = value;}
		}

		/// <summary>
		/// Get the DocumentSerial
		/// </summary>
		public string DocumentSerial{
			get{ return m_DocumentSerial;}
			set{ m_DocumentSerial = value;}
		}

		/// <summary>
		/// Get the RetrySerial
		/// </summary>
		public string RetrySerial{
			get{ return m_RetrySerial;}
			set{ m_RetrySerial = value;}
		}

		/// <summary>
		/// Get the XMLFileName
		/// </summary>
		public string XMLFileName{
			get{ return m_XMLFileName;}
			set{ m_XMLFileName = value;}
		}

		/// <summary>
		/// Get the GlobalTraceFormat
		/// </summary>
		internal InkML.TraceFormat GlobalTraceFormat{
			get{ return m_GlobalTraceFormat;}
			set{ m_GlobalTraceFormat = value;}
		}

        #region Member variables

        private byte m_LineColor = 0;
        private byte m_SelectionColor = 0;
        private int m_LineWidth = 1;
        private string m_InkResolution = "400";
        private string m_SmartPen = "0";
        private TalroVel.MiForms.FormEnums.SessionCaptureDefaultModeEnum m_DefaultInputMode = TalroVel.MiForms.FormEnums.SessionCaptureDefaultModeEnum.GESTURE;
        private string m_PenDownText = "";
        private string m_DocumentSerial = "";
        private string m_RetrySerial = "";
        private string m_XMLFileName = "";
        private TalroVel.MiForms.InkML.TraceFormat m_GlobalTraceFormat = new TalroVel.MiForms.InkML.TraceFormat();
        #endregion

        #region Methods

        /// <summary>
       /// Constructor
       /// </summary>
		public SessionCapture()
		{
		}	// end Constructor


		/// <summary>
		/// WriteXMLAttributes
		/// 
		/// </summary>
		/// <param name="xXMLWriter"></param>
		/// <param name="bMergeableVersion"></param>
		/// <returns></returns>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if( false == bMergeableVersion )
			{
				// The attribute name "SELCTION_COLOR" must stay identical to the one AddAttribute
				// matches, or the value will not read back.
				xXMLWriter.WriteAttributeString("LINE_COLOR", m_LineColor.ToString());
                xXMLWriter.WriteAttributeString("SELCTION_COLOR", m_SelectionColor.ToString());
				xXMLWriter.WriteAttributeString("LINE_WIDTH", m_LineWidth.ToString());
				xXMLWriter.WriteAttributeString("INK_RESOLUTION", m_InkResolution.ToString());
				xXMLWriter.WriteAttributeString("SMART_PEN", m_SmartPen.ToString());

				string strDefaultInputMode = "";

				// Only NORMAL and GESTURE map to text; any other enum value is written as an empty
				// DEFAULT_INPUTMODE.
				switch(m_DefaultInputMode)
				{
					case TalroVel.MiForms.FormEnums.SessionCaptureDefaultModeEnum.NORMAL:
						strDefaultInputMode = "NORMAL";
						break;
					case TalroVel.MiForms.FormEnums.SessionCaptureDefaultModeEnum.GESTURE:
						strDefaultInputMode = "GESTURE";
						break;
				}

				xXMLWriter.WriteAttributeString("DEFAULT_INPUTMODE", strDefaultInputMode);
				xXMLWriter.WriteAttributeString("PENDOWN_TEXT", m_PenDownText);
				xXMLWriter.WriteAttributeString("DOCUMENT_SERIAL", m_DocumentSerial);
				xXMLWriter.WriteAttributeString("RETRY_SERIAL", m_RetrySerial);
				xXMLWriter.WriteAttributeString("XML_FILENAME", m_XMLFileName);
			}

			return true;
		}


		/// <summary>
		/// WriteXMLChildren
		/// 
		/// Calls the InkML Trace Format child element WriteXML () function to produce flattened XML data.
		/// </summary>
		/// <param name="xXMLWriter">ref XmlTextWriter</param>
		/// <param name="bMergeableVersion"></param>
		/// <returns>true - success, false - failure</returns>
		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// the only child element is the global trace format

			bool bResult = true;

			// The global trace format is written only in the non-mergeable form.
			if( false == bMergeableVersion ) 
				bResult = ( null == m_GlobalTraceFormat ? true : m_GlobalTraceFormat.BuildXML( ref xXMLWriter, bMergeableVersion ) );

			return bResult;
		}	// end WriteXMLChildren()
		
		/// <summary>
		/// BuildXML
		/// 
		///  Writes the flattened XML string to the passed XmlTextWriter.
		/// </summary>
		/// <param name="xXMLWriter">ref XmlTextWriter</param>
		/// <param name="bMergeableVersion"></param>
		/// <returns>true - success, false - failure</returns>
		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if( false == _IncludeInXML )
				return true;

			bool bSuccess = true;

			xXMLWriter.WriteStartElement("SESSION_CAPTURE");
			bSuccess = this.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if (bSuccess)
				bSuccess = this.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			xXMLWriter.WriteEndElement();

			return bSuccess;
		}	// end BuildXML()

		/// <summary>
		/// AddAttribute
		/// 
		/// Parses attributes for this SessionCapture instance and stores them in this instance.
		/// </summary>
		/// <param name="strName">String name that is associated with the string variables below</param>
		/// <param name="strValue">String value that is associated with the string variables above</param>
		/// <returns>true - success, false - failure</returns>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!base.AddAttribute(ref strName, strValue))
			{
				if (strName == "LINE_COLOR")
				{
					//Byte.Parse can only convert numeric values
					int realVal;
					// Values that are out of range or not numeric fall back to the default session
					// color instead of throwing; for example "300" becomes the default.
					m_LineColor = (Int32.TryParse(strValue, out realVal) && realVal >= 0 && realVal <= 255) ? (byte)realVal : FormConstants.DEFAULT_SESSION_CAPTURE_COLOR;
				}
                else if (strName == "SELCTION_COLOR")
                {
                    //Byte.Parse can only convert numeric values
                    int realVal;
                    // Invalid selection colors fall back to 0, unlike the line color, which uses
                    // the constant.
                    m_SelectionColor = (Int32.TryParse(strValue, out realVal) && realVal >= 0 && realVal <= 255) ? (byte)realVal : (byte)0;
                }
				else if (strName == "LINE_WIDTH")
				{
					// Int32.Parse throws on non-numeric input, unlike the guarded color
					// attributes.
					m_LineWidth = Int32.Parse(strValue);
				}
				else if (strName == "INK_RESOLUTION")
				{
					m_InkResolution = strValue;
				}
				else if (strName == "SMART_PEN")
				{
					m_SmartPen = strValue;
				}
				else if (strName == "DEFAULT_INPUTMODE")
				{
					// The mode is compared case-insensitively; unknown values leave the current
					// mode in place, with GESTURE as the default.
					strValue = strValue.ToUpper();
					switch(strValue)
					{
						case  "NORMAL":
							m_DefaultInputMode = TalroVel.MiForms.FormEnums.SessionCaptureDefaultModeEnum.NORMAL;
							break;
						case "GESTURE":
							m_DefaultInputMode = TalroVel.MiForms.FormEnums.SessionCaptureDefaultModeEnum.GESTURE;
							break;
					}
				}
				else if (strName == "PENDOWN_TEXT")
				{
					m_PenDownText = strValue;
				}
				else if (strName == "DOCUMENT_SERIAL")
				{
					m_DocumentSerial = strValue;
				}
				else if (strName == "RETRY_SERIAL")
				{
					m_RetrySerial = strValue;
				}
				else if (strName == "XML_FILENAME")
				{
					m_XMLFileName = strValue;
				}
				else
				{
					return false;
				}
			}
			return true;
		}	// end AddAttribute()
		
		/// <summary>
		/// CreateChild
		/// 
		/// Creates the InkML child element.
		/// </summary>
		/// <param name="strObjectType">String object name</param>
		/// <returns>TalroVel.MiForms.FormObject</returns>
		internal override TalroVel.MiForms.FormObject CreateChild(string strObjectType)
		{
			// The match is exact and case-sensitive on "INKML".
			if(strObjectType == "INKML")
			{
                return new InkML.InkMLEx();
			}
			return base.CreateChild(strObjectType);
		}	// end CreateChild()
		
		/// <summary>
		/// AddObject
		/// 
		/// Adds a child object (InkMLEx).
		/// </summary>
		/// <param name="xObj">MifForms.FormObject xObj</param>
		/// <returns>true - success, false - failure</returns>
		internal override bool AddObject(TalroVel.MiForms.FormObject xObj)
		{
			if (!base.AddObject(xObj))
			{
				Type type = xObj.GetType();
				// An exact InkMLEx is accepted. The IsSubclassOf test is true only when xObj's
				// type is a base class of InkMLEx.
				if (typeof(InkML.InkMLEx).IsSubclassOf(type) || type == typeof(InkML.InkMLEx))
				{
					// The previous trace format is closed before it is replaced by the one parsed
					// out of the InkML element.
					m_GlobalTraceFormat.Close();
                    m_GlobalTraceFormat = ((InkML.InkMLEx)xObj).TraceFormat;

                    return true;
				}
				else
				{	// invalid
					return false;
				}
			}
			return true;
		}	// end AddObject()
		#endregion

	}	// end class SessionCapture
    
	/// <summary>
	/// ServerPrefs
	/// 
	/// This class holds SERVER_PREFS flattened XML element and it's children.
	/// </summary>
	[Serializable]
    public class ServerPrefs : FormObject
    {

		/// <summary>
		/// Get the Hostname
		/// </summary>
		public string HostName{
			get { return m_strHostName;}
		}

		/// <summary>
		/// Get the HTTP port
		/// </summary>
		public UInt32 HTTPPort{
			get { return m_nHTTPPort;}
		}

		/// <summary>
		/// Get the HTTPS Port
		/// </summary>
		public UInt32 HTTPSPort{
			get { return m_nHTTPSPort;}
		}

    #region Member variables
    private string m_strHostName = "";
    private UInt32 m_nHTTPPort = 80;
	private UInt32 m_nHTTPSPort = 443;
    #endregion

    #region Methods

        internal ServerPrefs() { }

		/// <summary>
		/// MergeFrom
		/// 
		/// This function merges attributes from a FormObject into this instance.
		/// It copies over exact attributes by setting the correct properties.
		/// </summary>
		/// <param name="xObj">FormObject</param>
		/// <returns></returns>
		internal override void MergeFrom( FormObject xObj )
		{
			// A non-ServerPrefs source is ignored and leaves this instance unchanged.
			ServerPrefs xPrefs = xObj as ServerPrefs;
			if (xPrefs != null) 
			{
				this.m_strHostName = xPrefs.HostName;
				this.m_nHTTPPort = xPrefs.HTTPPort;
				this.m_nHTTPSPort = xPrefs.HTTPSPort;
			}
		}	// end MergeFrom()
		

		/// <summary>
		/// WriteXMLAttributes
		/// 
		/// Prepares the ServerPrefs attributes for the XML by writing these attributes and their values
		/// to XMLWriter using the XMLWriter.WriteAttributeString()  method.
		/// </summary>
		/// <param name="xXMLWriter">ref XmlTextWriter</param>
		/// <param name="bMergeableVersion"></param>
		/// <returns>true - success, false - failure</returns>
		internal override bool WriteXMLAttributes( ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// The server settings are written only in the non-mergeable form.
			if( false == bMergeableVersion )
			{
				xXMLWriter.WriteAttributeString("HOSTNAME", m_strHostName);
				xXMLWriter.WriteAttributeString("HTTP_PORT", m_nHTTPPort.ToString());
				xXMLWriter.WriteAttributeString("HTTPS_PORT", m_nHTTPSPort.ToString());
			}

			return true;
		}

		/// <summary>
		/// BuildXML
		/// 
		///  Writes the flattened XML string to the passed XmlTextWriter.
		/// </summary>
		/// <param name="xXMLWriter">ref XmlTextWriter</param>
		/// <param name="bMergeableVersion"></param>
		/// <returns>true - success, false - failure</returns>
		internal override bool BuildXML( ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if( false == _IncludeInXML )
				return true;

			bool bSuccess = true;

			xXMLWriter.WriteStartElement("SERVER_PREFS");
			bSuccess = WriteXMLAttributes( ref xXMLWriter, bMergeableVersion );
			xXMLWriter.WriteEndElement();

			return bSuccess;
		}

		/// <summary>
		/// AddAttribute
		/// 
		/// Parses attributes for this ServerPrefs instance and stores them in this instance.
		/// </summary>
		/// <param name="strName">String name that is associated with the string variables below</param>
		/// <param name="strValue">String value that is associated with the string variables above</param>
		/// <returns>true - success, false - failure</returns>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!base.AddAttribute(ref strName, strValue))
			{
				if (strName == "HOSTNAME")
				{
					m_strHostName = strValue;
				}
				else if (strName == "HTTP_PORT")
				{
					// Convert.ToUInt32 throws on text that is not numeric or is negative; a null
					// value gives 0.
					m_nHTTPPort = Convert.ToUInt32(strValue);
				}
				else if (strName == "HTTPS_PORT")
				{
					m_nHTTPSPort = Convert.ToUInt32(strValue);
				}
				else
				{
					return false;
				}
			}
			return true;
		}	// end AddAttribute

		#endregion

	}	// end ServerPrefs
}
