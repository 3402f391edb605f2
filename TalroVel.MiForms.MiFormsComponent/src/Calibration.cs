/*
 * Holds two scale pairs and three integer offsets for a form and round-trips them through a
 * CALIBRATION element. Each value is stored as an X,Y pair; WriteXMLAttributes joins the two
 * halves with a comma and AddAttribute splits them at the first comma. Scales are doubles
 * defaulting to 1,1 and go through the Culture helpers, while offsets are integer points
 * defaulting to 0,0.
 */
using System;

namespace TalroVel.MiForms
{
    /// <summary>
    /// Calibration scalar
    /// </summary>
    [Serializable()]
    class CalibrationScale
    {
        /// <summary>
        /// The fields are public and mutable and the class is a reference type, so the object
        /// returned by DocumentSourceScale or SessionScale can be changed in place by callers.
        /// </summary>
        public double X;
        public double Y;
        public CalibrationScale (double x, double y)
        {
            this.X = x;
            this.Y = y;
        }
    }

    /// <summary>
    /// Compound object that represents different functions for mapping initial values and their positions throughout reproduction.
    /// </summary>
    [Serializable()]
    class Calibration : FormObject
	{
        #region "Declarations"
        /// <summary>
        /// These defaults stand when the matching attribute is absent or has no comma.
        /// </summary>
        private CalibrationScale		m_xDocumentSourceScale			= new CalibrationScale(1,1);
        /// <summary>
        /// Point is a value type, so the offset properties hand out copies; only AddAttribute
        /// changes these fields.
        /// </summary>
        private System.Drawing.Point	m_xDocumentSourceOffset			= new System.Drawing.Point(0,0);
        private System.Drawing.Point	m_xUserOffset					= new System.Drawing.Point(0,0);
        private CalibrationScale		m_xSessionScale					= new CalibrationScale(1,1);
        private System.Drawing.Point	m_xSessionOffset				= new System.Drawing.Point(0,0);
        #endregion
        #region "Constructors & Destructors"
        internal Calibration()
		{
            // This object should not be user-created.
        }
        #endregion
        #region "Properties Public"
        /// <summary>
        /// Scalar mapping of original input to currently reproduced input.
        /// </summary>
        public CalibrationScale DocumentSourceScale { get { return m_xDocumentSourceScale; } }
        /// <summary>
        /// Reference at which the input originated.
        /// </summary>
        public System.Drawing.Point DocumentSourceOffset { get { return m_xDocumentSourceOffset; } }
        /// <summary>
        /// Offset off the reference from which the input originated.
        /// </summary>
        public System.Drawing.Point UserOffset { get { return m_xUserOffset; } }
        /// <summary>
        /// Scalar mapping of session (e.g. an editing session) inputs to currently reproduced input.
        /// </summary>
        public CalibrationScale SessionScale { get { return m_xSessionScale; } }
        /// <summary>
        /// Session reference from which the input originated.
        /// </summary>
        public System.Drawing.Point SessionOffset { get { return m_xSessionOffset; } }
		#endregion

        #region "Methods Internal"
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
            // Each scale is two Culture-formatted doubles joined by a comma, matching the
            // Culture.ConvertToDouble parsing in AddAttribute.
            xXMLWriter.WriteAttributeString("DOCUMENT_SOURCE_SCALE", Culture.DoubleToString(m_xDocumentSourceScale.X) + "," + Culture.DoubleToString(m_xDocumentSourceScale.Y) );

			// Offsets use plain integer ToString, e.g. a point of 12,-3 is written as 12,-3.
			xXMLWriter.WriteAttributeString("DOCUMENT_SOURCE_OFFSET", m_xDocumentSourceOffset.X.ToString() + "," + m_xDocumentSourceOffset.Y.ToString());
			xXMLWriter.WriteAttributeString("USER_OFFSET", m_xUserOffset.X.ToString() + "," + m_xUserOffset.Y.ToString());

            xXMLWriter.WriteAttributeString("SESSION_SCALE", Culture.DoubleToString(m_xSessionScale.X) + "," + Culture.DoubleToString(m_xSessionScale.Y) );
            
			xXMLWriter.WriteAttributeString("SESSION_OFFSET", m_xSessionOffset.X.ToString() + "," + m_xSessionOffset.Y.ToString());

			return true;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if( _IncludeInXML == false) return true;

			// Calibration has no children, so the element carries only attributes.
			xXMLWriter.WriteStartElement("CALIBRATION");
			bool bWrite = WriteXMLAttributes( ref xXMLWriter, bMergeableVersion);
			xXMLWriter.WriteEndElement();
  
			return bWrite;
		}

		internal override bool AddAttribute(ref string strName, string strValue)
		{
			// Names the base class does not handle are matched here; false means none matched.
			if(!base.AddAttribute(ref strName, strValue))
			{
                int nPos = 0;
                if ( strName == "DOCUMENT_SOURCE_SCALE" )
				{
					// Splits at the first comma: 1.5,2 gives X from 1.5 and Y from 2, everything
					// after the comma. Without a comma the attribute is ignored and the scale
					// keeps its previous value.
					nPos = strValue.IndexOf(",", StringComparison.OrdinalIgnoreCase);
					if (nPos > -1)
					{
						m_xDocumentSourceScale.X = Culture.ConvertToDouble(strValue.Substring(0, nPos));
						m_xDocumentSourceScale.Y = Culture.ConvertToDouble(strValue.Substring(nPos+1, strValue.Length-nPos-1));
					}
				}

                else if (strName == "DOCUMENT_SOURCE_OFFSET")
					{
						nPos = strValue.IndexOf(",");
						if (nPos > -1)
						{
							// Convert.ToInt32 throws on a half that is not an integer, e.g. 3.5,
							// and the exception leaves this method.
							m_xDocumentSourceOffset.X = Convert.ToInt32(strValue.Substring(0, nPos));
							m_xDocumentSourceOffset.Y = Convert.ToInt32(strValue.Substring(nPos + 1, strValue.Length - nPos - 1));
						}
					}

                else if ( strName == "USER_OFFSET" )
					{
						nPos = strValue.IndexOf(",");
						if (nPos > -1)
						{
							m_xUserOffset.X = Convert.ToInt32(strValue.Substring(0, nPos));
							m_xUserOffset.Y = Convert.ToInt32(strValue.Substring(nPos + 1, strValue.Length - nPos - 1));
						}
					}


                else if ( strName == "SESSION_SCALE" )
                    {
                        nPos = strValue.IndexOf(",");
                        if ( nPos > -1 )
                        {
                            // Same split as DOCUMENT_SOURCE_SCALE, parsed through
                            // Culture.ConvertToDouble.
                            m_xSessionScale.X = Culture.ConvertToDouble( strValue.Substring( 0, nPos));
                            m_xSessionScale.Y = Culture.ConvertToDouble( strValue.Substring( nPos + 1, strValue.Length - nPos - 1));
                        }
                    }


                else if ( strName == "SESSION_OFFSET" )
					{
						nPos = strValue.IndexOf(",");
						if (nPos > -1)
						{
							m_xSessionOffset.X = Convert.ToInt32(strValue.Substring(0, nPos));
							m_xSessionOffset.Y = Convert.ToInt32(strValue.Substring(nPos + 1, strValue.Length - nPos - 1));
						}
					}
                
                else
					return false;
			}
			// True when either the base class or one of the five names here consumed the
			// attribute.
			return true;
		}
		#endregion
	}
}
