/*
 * A single tag on an image, recording when, by whom, a type and a value. It serializes as
 * IMAGE_TAG, converting the date to a Unix timestamp, and reads its attributes back through
 * AddAttribute. MergeFrom takes all four values from another tag.
 */
using System;

namespace TalroVel.MiForms
{
    [Serializable()]
    public class ImageTag : FormObject
    {
        public DateTime Date { get { return _Date; } internal set { _Date = value; } }
        public string User { get { return _User; } internal set { _User = value; } }
        public string Type { get { return _Type; } internal set { _Type = value; } }
        public string Value { get { return _Value; } internal set { _Value = value; } }

        /// <summary>
        /// Defaults are MinValue and empty strings, so a tag built without attributes still writes
        /// all four attributes.
        /// </summary>
        DateTime _Date = DateTime.MinValue;
        string _User = "";
        string _Type = "";
        string _Value = "";

        public ImageTag() {}

        /// <summary>
        /// Copies the four values only when the source is an ImageTag; any other object is ignored,
        /// and the base MergeFrom is not called.
        /// </summary>
        internal override void MergeFrom(FormObject xObj)
        {
            ImageTag xTag = xObj as ImageTag;
            if (xTag != null)
            {
                this._Date = xTag.Date;
                this._User = xTag.User;
                this._Type = xTag.Type;
                this._Value = xTag.Value;
            }
        }

        /// <summary>
        /// This tag's own attributes come before the inherited ones; the result is what the base
        /// write returns.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            xXMLWriter.WriteAttributeString("DATE", DateTimeUtils.DateTimeToUnixTimestamp(this._Date).ToString());
            xXMLWriter.WriteAttributeString("USER", this._User);
            xXMLWriter.WriteAttributeString("TYPE", this._Type);
            xXMLWriter.WriteAttributeString("VALUE", this._Value);

            return base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // An excluded tag writes nothing but reports success.
            if (!this._IncludeInXML)
                return true;

            xXMLWriter.WriteStartElement("IMAGE_TAG");

            bool bResult = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (bResult)
                bResult = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

            xXMLWriter.WriteEndElement();

            return bResult;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            // Base attributes win; names must match exactly, so "date" is not recognised and false
            // is returned.
            if (!base.AddAttribute(ref strName, strValue))
            {
                //Look for attributes specific to this node.
                if (strName == "DATE")
                    _Date = DateTimeUtils.UnixTimestampToDateTime(strValue);
                else if (strName == "USER")
                    _User = strValue;
                else if (strName == "TYPE")
                    _Type = strValue;
                else if (strName == "VALUE")
                    _Value = strValue;
                else
                    return false;
            }

            return true;
        }
    }
}
