/*
 * Holds one audio clip of a form, made of a name, a format of WAV or MP3, and text contents.
 * AddAttribute reads the attributes and WriteXMLAttributes writes them back. BuildXML wraps them,
 * together with the contents, in an AUDIO_DATA element.
 */
using System;
using System.Diagnostics;

namespace TalroVel.MiForms
{
    [Serializable]
    internal class AudioData : FormObject
    {
        private string m_strName = "";
        /// <summary>
        /// Stays at the enum's default until a FORMAT attribute names WAV or MP3.
        /// </summary>
        private AudioDataFormat m_xFormat;

        public AudioData() : base()
	    {
	    }

        public string Name
        {
            get { return m_strName; }
        }

        public AudioDataFormat Format
        {
            get { return m_xFormat; }
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                // Attribute names are compared as given, without upper-casing, so only an exact
                // "NAME" or "FORMAT" matches here.
                if (strName == "NAME")
                {
                    m_strName = strValue;
                }
                else if (strName == "FORMAT")
                {
                    // The value is compared case-insensitively, so "mp3" selects MP3. Any other
                    // value is ignored, yet the attribute is still reported as handled.
                    string strType = strValue.ToUpper();
                    if (strType == "WAV")
                    {
                        m_xFormat = AudioDataFormat.WAV;
                    }
                    else if (strType == "MP3")
                    {
                        m_xFormat = AudioDataFormat.MP3;
                    }
                }
                else
                {
                    Debug.Assert(false, "Unknown attribute");
                    return false;
                }
            }

            return true;
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            xXMLWriter.WriteAttributeString("NAME", m_strName);

            // A format value other than WAV or MP3 writes no FORMAT attribute at all.
            switch (Format)
            {
                case AudioDataFormat.WAV:
                    xXMLWriter.WriteAttributeString("FORMAT", "WAV");
                    break;

                case AudioDataFormat.MP3:
                    xXMLWriter.WriteAttributeString("FORMAT", "MP3");
                    break;

            }
            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!_IncludeInXML) { return true; }

            xXMLWriter.WriteStartElement("AUDIO_DATA");
            bool bSuccess = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            // Empty or null contents add no text node, which leaves an element with attributes
            // only.
            if (bSuccess && !String.IsNullOrEmpty(m_strContents))
            {
                xXMLWriter.WriteString(m_strContents);
            }

            xXMLWriter.WriteEndElement();
            return bSuccess;
        }
    }
}
