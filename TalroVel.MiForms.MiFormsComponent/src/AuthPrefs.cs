/*
 * Carries three yes/no flags that say whether authentication is asked for when a form is started,
 * finished and transmitted. The flags come from the AUTH_ON_START, AUTH_ON_FINISH and
 * AUTH_ON_TRANSMIT attributes through XMLParser.YesNoToBool. MergeFrom can overwrite them from
 * another AuthPrefs, and they are written back through XMLBuilder.BoolToYesNo inside an AUTH_PREFS
 * element, which stays empty in the mergeable version.
 */
using System;
using System.Diagnostics;

namespace TalroVel.MiForms
{
    /// <summary>
    /// Contains information about the authentication preferences
    /// associated with a form.
    /// </summary>
    [Serializable]
    public class AuthPrefs : FormObject
    {
        /// <summary>
        /// All three flags start false until an attribute, an internal setter or MergeFrom sets
        /// them.
        /// </summary>
        private bool m_bAuthenticateOnStart;
        private bool m_bAuthenticateOnFinish;
        private bool m_bAuthenticateOnTransmit;

        internal AuthPrefs() : base()
	    {
	    }

        public bool AuthenticateOnStart
        {
            get { return m_bAuthenticateOnStart; }
            internal set { m_bAuthenticateOnStart = value; }
        }

        public bool AuthenticateOnFinish
        {
            get { return m_bAuthenticateOnFinish; }
            internal set { m_bAuthenticateOnFinish = value; }
        }

        public bool AuthenticateOnTransmit
        {
            get { return m_bAuthenticateOnTransmit; }
            internal set { m_bAuthenticateOnTransmit = value; }
        }

        internal override void MergeFrom(FormObject xObj)
        {
            // Anything that is not an AuthPrefs, including null, leaves the flags untouched;
            // otherwise all three are replaced rather than combined.
            AuthPrefs xAuthPrefs = xObj as AuthPrefs;

            if (xAuthPrefs != null)
            {
                m_bAuthenticateOnStart = xAuthPrefs.AuthenticateOnStart;
                m_bAuthenticateOnFinish = xAuthPrefs.m_bAuthenticateOnFinish;
                m_bAuthenticateOnTransmit = xAuthPrefs.m_bAuthenticateOnTransmit;
            }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Flags are written only for the full version, so an AuthPrefs parsed from a mergeable
            // document keeps all three at false.
            if (!bMergeableVersion)
            {
                xXMLWriter.WriteAttributeString("AUTH_ON_START", XMLBuilder.BoolToYesNo(m_bAuthenticateOnStart));
                xXMLWriter.WriteAttributeString("AUTH_ON_FINISH", XMLBuilder.BoolToYesNo(m_bAuthenticateOnFinish));
                xXMLWriter.WriteAttributeString("AUTH_ON_TRANSMIT", XMLBuilder.BoolToYesNo(m_bAuthenticateOnTransmit));
            }

            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Excluded prefs write nothing and report success.
            if (!_IncludeInXML) { return true; }

            xXMLWriter.WriteStartElement("AUTH_PREFS");
            bool bSuccess = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            xXMLWriter.WriteEndElement();
            return bSuccess;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                // The base class is asked first, and upper-casing through the ref parameter also
                // changes the caller's copy of the name.
                strName = strName.ToUpper();
                if (strName == "AUTH_ON_START")
                {
                    m_bAuthenticateOnStart = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "AUTH_ON_FINISH")
                {
                    m_bAuthenticateOnFinish = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "AUTH_ON_TRANSMIT")
                {
                    m_bAuthenticateOnTransmit = XMLParser.YesNoToBool(strValue);
                }
                else
                {
                    // Unknown names trip the debug assertion and return false without changing any
                    // flag.
                    Debug.Assert(false, "A different attribute");
                    return false;
                }
            }

            return true;
        }
    }
}
