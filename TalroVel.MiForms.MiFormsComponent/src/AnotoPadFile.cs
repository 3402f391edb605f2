/*
 * Holds one pad-file entry of an ANOTO_INFO element, made of its PATTERNS attribute and its text
 * contents. AnotoInfo matches entries by PatternRange when merging and then calls MergeFrom here,
 * which takes over only the contents. BuildXML always writes the PATTERNS attribute but writes the
 * contents only outside the mergeable version.
 */
using System;
using System.Diagnostics;

namespace TalroVel.MiForms
{
    /// <summary>
    /// Contains information about the registration of paper data.
    /// </summary>
    [Serializable]
    public class AnotoPadFile : FormObject
    {
        private string m_strPatterns = "";

        internal AnotoPadFile() : base()
	    {
	    }

        public string PatternRange
        {
            get { return m_strPatterns; }
        }

        internal override void MergeFrom(FormObject xObj)
        {
            // Any non-null FormObject is accepted, and only its Contents is copied, while the
            // pattern range stays as parsed.
            if (xObj != null)
            {
                m_strContents = xObj.Contents;
            }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            xXMLWriter.WriteAttributeString("PATTERNS", m_strPatterns);

            return true;
        }
        
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!_IncludeInXML) { return true; }

            xXMLWriter.WriteStartElement("ANOTO_PAD_FILE");
            bool bSuccess = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            if (!bMergeableVersion)
            {
                // Pad contents are left out of the mergeable version, so a mergeable document
                // holds only the pattern range of each pad.
                xXMLWriter.WriteString(m_strContents);
            }

            xXMLWriter.WriteEndElement();
            return bSuccess;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                // The name is upper-cased for the caller as well, and any name other than PATTERNS
                // trips the debug assertion and returns false.
                strName = strName.ToUpper();
                if (strName == "PATTERNS")
                {
                    m_strPatterns = strValue;
                }
                else
                {
                    Debug.Assert(false, "Unknown attribute");
                    return false;
                }
            }

            return true;
        }
    }
}
