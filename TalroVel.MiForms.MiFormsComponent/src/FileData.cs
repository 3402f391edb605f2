/*
 * Holds the record of one attached file: its attachment id, who added it and when, and its name.
 * It moves this record to and from a FILE_DATA XML element. BuildXML opens the element, writes
 * these four values as attributes through WriteXMLAttributes, and then writes the inherited
 * children. While reading, each attribute is passed to AddAttribute. The setters are internal, so
 * outside the assembly the values can only be read.
 */
using System;

namespace TalroVel.MiForms
{
    [Serializable()]
    public class FileData : FormObject
    {
        public string AttachmentID { get { return _AttachmentID; } internal set { _AttachmentID = value; } }
        public DateTime AddedTimestamp { get { return _AddedTimestamp; } internal set { _AddedTimestamp = value; } }
        public string AddedUser { get { return _AddedUser; } internal set { _AddedUser = value; } }
        public string Name { get { return _Name; } internal set { _Name = value; } }

        string _AttachmentID;
        /// <summary>
        /// Stays MinValue until a timestamp is assigned or read from ADDED_TIMESTAMP, and is
        /// written through the Unix timestamp conversion like any other value.
        /// </summary>
        DateTime _AddedTimestamp = DateTime.MinValue;
        string _AddedUser;
        string _Name;

        internal FileData() {}

        /// <summary>
        /// This object's own attributes are written before the inherited ones, and the result is
        /// whatever the base write returns.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            xXMLWriter.WriteAttributeString("ATTACHMENT_ID", this._AttachmentID);
            xXMLWriter.WriteAttributeString("ADDED_TIMESTAMP", DateTimeUtils.DateTimeToUnixTimestamp(this._AddedTimestamp).ToString());
            xXMLWriter.WriteAttributeString("ADDED_USER", this._AddedUser);
            xXMLWriter.WriteAttributeString("NAME", this._Name);

            return base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // An excluded object writes nothing yet reports success, so a parent's serialization
            // carries on.
            if (!this._IncludeInXML)
                return true;

            xXMLWriter.WriteStartElement("FILE_DATA");

            bool bResult = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            // Children are written only if the attributes succeeded, but the end element is
            // written either way so the XML stays balanced.
            if (bResult)
                bResult = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

            xXMLWriter.WriteEndElement();

            return bResult;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            // The base class gets first claim on each attribute; names here must match exactly,
            // and false tells the caller the name is unknown.
            if (!base.AddAttribute(ref strName, strValue))
            {
                //Look for attributes specific to this node.
                if (strName == "ATTACHMENT_ID")
                    _AttachmentID = strValue;
                else if (strName == "ADDED_TIMESTAMP")
                    _AddedTimestamp = DateTimeUtils.UnixTimestampToDateTime(strValue);
                else if (strName == "ADDED_USER")
                    _AddedUser = strValue;
                else if (strName == "NAME")
                    _Name = strValue;
                else
                    return false;
            }

            return true;
        }
    }
}
