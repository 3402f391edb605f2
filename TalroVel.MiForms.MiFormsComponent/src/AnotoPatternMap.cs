/*
 * Holds one ANOTO_PATTERN_MAP entry, which pairs a page number with a pattern range; both are read
 * from attributes and written back as the same two attributes. The notebook flag is never parsed
 * or written here. AnotoInfo.AddObject sets it when the owning info object is in notebook mode.
 */
using System;
using System.Diagnostics;

namespace TalroVel.MiForms
{
    [Serializable]
    public class AnotoPatternMap : FormObject
    {
        private string m_strPatterns = "";
        private int m_nPageNum;
        /// <summary>
        /// Internal so the owning AnotoInfo can set it directly; it stays false unless that
        /// happens.
        /// </summary>
        internal bool m_bNotebookMode;

        internal AnotoPatternMap() : base()
        {
        }

        public int PageNum
        {
            get { return m_nPageNum; }
        }

        public bool NotebookMode
        {
            get { return m_bNotebookMode; }
        }

        public string PatternRange
        {
            get { return m_strPatterns; }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // PAGE_NUM and PATTERNS are written in the mergeable version too, unlike the parent's
            // settings.
            xXMLWriter.WriteAttributeString("PAGE_NUM", m_nPageNum.ToString());
            xXMLWriter.WriteAttributeString("PATTERNS", m_strPatterns);

            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!_IncludeInXML) { return true; }

            xXMLWriter.WriteStartElement("ANOTO_PATTERN_MAP");
            bool bSuccess = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            xXMLWriter.WriteEndElement();
            return bSuccess;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                strName = strName.ToUpper();
                if (strName == "PAGE_NUM")
                {
                    // Convert.ToInt32 throws FormatException on non-numeric text such as "3a" and
                    // OverflowException beyond the int range, while a null value gives 0.
                    m_nPageNum = Convert.ToInt32(strValue);
                }
                else if (strName == "PATTERNS")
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
