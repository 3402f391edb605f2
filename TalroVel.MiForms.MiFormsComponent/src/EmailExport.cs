/*
 * Holds an email export (To, CC, subject, body, optional target date and a list of attachments)
 * and moves it to and from XML through the FormObject overrides. BuildXML writes an EMAIL_EXPORT
 * element whose attributes come from WriteXMLAttributes and whose children are each attachment's
 * own element. Reading goes the other way: AddAttribute maps attribute names back onto properties,
 * CreateChild makes an EmailExportAttachment for its tag, and AddObject puts that child into
 * Attachments. The base class gets the first chance at each attribute and object.
 */
using System;
using System.Collections.Generic;

namespace TalroVel.MiForms
{
    public class EmailExport : FormObject
    {
        private string _To = "";
        public string To
        {
            get { return _To; }
            set { _To = value; }
        }
        private string _CC = "";
        public string CC
        {
            get { return _CC; }
            set { _CC = value; }
        }
        private string _Subject = "";
        public string Subject
        {
            get { return _Subject; }
            set { _Subject = value; }
        }
        private string _Body = "";
        public string Body
        {
            get { return _Body; }
            set { _Body = value; }
        }
        /// <summary>
        /// Attachments has no setter, so the list is only filled in place, as AddObject does when
        /// reading.
        /// </summary>
        private List<EmailExportAttachment> _Attachments = new List<EmailExportAttachment>();
        public List<EmailExportAttachment> Attachments
        {
            get { return _Attachments; }
        }
        /// <summary>
        /// Null means no target date, and then no TARGET_DATE attribute is written at all.
        /// </summary>
        private DateTime? _TargetDate = null;
        public DateTime? TargetDate
        {
            get { return _TargetDate; }
            set { _TargetDate = value; }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
                return false;

            xXMLWriter.WriteAttributeString("TO", To);
            xXMLWriter.WriteAttributeString("CC", CC);
            xXMLWriter.WriteAttributeString("SUBJECT", Subject);
            xXMLWriter.WriteAttributeString("BODY", Body);
            // The date goes out as a Unix timestamp string via DateTimeUtils, and AddAttribute
            // turns it back with the matching call.
            if (TargetDate != null)
            {
                xXMLWriter.WriteAttributeString("TARGET_DATE", DateTimeUtils.DateTimeToUnixTimestamp(TargetDate.Value).ToString());
            }
            return true;
        }

        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bStatus = true; // assume success

            if (Attachments != null)
            {
                // After one attachment fails, the remaining ones are skipped and false is
                // returned.
                foreach (EmailExportAttachment xObj in Attachments)
                    if (bStatus)
                        bStatus = xObj.BuildXML(ref xXMLWriter, bMergeableVersion);
            }

            return bStatus;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // An object left out of the XML counts as success, so the caller's chain goes on.
            if (!_IncludeInXML)
                return true;

            xXMLWriter.WriteStartElement("EMAIL_EXPORT");

            bool bStatus = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            if (bStatus)
            {
                bStatus = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            }


            // The end element is written even when attributes or children failed, so the writer's
            // nesting stays balanced.
            xXMLWriter.WriteEndElement();

            return bStatus;
        }
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            // Add the attribute

            if (
                !base.AddAttribute(ref strName, strValue)
                )
            {
                // Reached only when the base class did not take the name; names match
                // case-sensitively here, unlike the tag in CreateChild.
                if (strName == "TO")
                    To = strValue;
                else if (strName == "CC")
                    CC = strValue;
                else if (strName == "SUBJECT")
                    Subject = strValue;
                else if (strName == "BODY")
                    Body = strValue;
                else if (strName == "TARGET_DATE")
                    TargetDate = DateTimeUtils.UnixTimestampToDateTime(strValue);
                else
                    return false;
            }

            return true;
        }
        internal override FormObject CreateChild(string strObjectType)
        {
            if (String.Compare(strObjectType, "EMAIL_EXPORT_ATTACHMENT", StringComparison.OrdinalIgnoreCase) == 0)
                return new EmailExportAttachment();

            return base.CreateChild(strObjectType);
        }

        internal override bool AddObject(FormObject xObj)
        {
            if (!base.AddObject(xObj))
            {
                System.Type t = xObj.GetType();

                // Exact type check: a subclass of EmailExportAttachment would not match, and false
                // is returned.
                if (t == typeof(EmailExportAttachment))
                    Attachments.Add((EmailExportAttachment)xObj);
                else
                    return false;
            }

            return true;
        }
    }
}
