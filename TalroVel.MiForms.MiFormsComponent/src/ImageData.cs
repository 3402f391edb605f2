using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TalroVel.MiForms
{
    /// <summary>
    /// Inbuilt object that represents an attachment.
    /// 
    /// Typically you should be interacting with one of the pooled versions of the object - eg <see cref="LoadedForm.NextImageData"/>.
    /// 
    /// Typical Scenario: You are creating a document and need to attach an image, for example a coloured jpeg.  Follow these steps:
    /// <list type="number">
    /// <item>Obtain the bytes of the image.</item>
    /// <item>Encode to base-64.</item>
    /// <item>Create a new ImageData object using <see cref="LoadedForm.NextImageData"/>, or load an empty form template with attachment capability using
    /// <see cref="FormsManager.LoadFormTemplate(string,bool,string)"/>.</item>
    /// <item>Set the height and width of the image.</item>
    /// <item>Add the content using <see cref="AttachmentContent"/>.</item>
    /// <item>Save the form using <see cref="LoadedForm.SaveForm(string)"/> or similar.</item>    
    ///</list>
    /// </summary>
    [Serializable()]
    public class ImageData : FormObject
    {
        #region "Declarations"
        /// <summary>
        /// The three lists start empty and are never null, so the writers and the merge can iterate
        /// them without checks.
        /// </summary>
        private List<Data> _Data = new List<Data>();
        private List<ImageTag> _Tags = new List<ImageTag>();
        private List<InkData> _InkData = new List<InkData>();
        
        /// <summary>
        /// see <see cref="ImageData.AttachmentID"/>
        /// </summary>
        private string _AttachmentID;
        /// <summary>
        /// see <see cref="ImageData.AttachmentContent"/>
        /// </summary>
        private string _AttachmentContent;
        /// <summary>
        /// see <see cref="ImageData.AddedTimestamp"/>
        /// </summary>
        private DateTime _AddedTimestamp = DateTime.MinValue;
        /// <summary>
        /// see <see cref="ImageData.RemovedTimestamp"/>
        /// </summary>
        private DateTime? _RemovedTimestamp = null;
        /// <summary>
        /// see <see cref="ImageData.Current"/>
        /// </summary>
        private bool _Current = true;
        /// <summary>
        /// see <see cref="ImageData.Rotation"/>
        /// </summary>
        private int _Rotation;
        /// <summary>
        /// see <see cref="ImageData.Width"/>
        /// </summary>
        private int _Width;
        /// <summary>
        /// see <see cref="ImageData.Height"/>
        /// </summary>
        private int _Height;
        /// <summary>
        /// see <see cref="ImageData.AddedUser"/>
        /// </summary>
        private string _AddedUser;
        /// <summary>
        /// see <see cref="ImageData.Caption"/>
        /// </summary>
        private string _Caption;
        /// <summary>
        /// see <see cref="ImageData.RemovedUser"/>
        /// </summary>
        private string _RemovedUser;

        /// <summary>
        /// Used for "slot"-like items in the document.
        /// </summary>
        public ReadOnlyCollection<Data> Data { get { return _Data.AsReadOnly(); } }
        /// <summary>
        /// The RW accessors hand out the live list for the parser and merge to change. The public
        /// read-only views wrap that same list, so they show later changes.
        /// </summary>
        internal List<Data> DataRW { get { return _Data; } }

        /// <summary>
        /// Allows you to associate semantic information with the Image
        /// </summary>
        public ReadOnlyCollection<ImageTag> Tags { get { return _Tags.AsReadOnly(); } }
        internal List<ImageTag> TagsRW { get { return _Tags; } }

        /// <summary>
        /// List of all ink data associated with this object.
        /// </summary>
        public ReadOnlyCollection<InkData> InkData { get { return _InkData.AsReadOnly(); } }
        internal List<InkData> InkDataRW { get { return _InkData; } }
        /// <summary>
        /// Used internally by the ePad InkXfer DLL to store the ePad attachment ID.
        /// (If your object is set up correctly in the template, then as long as the person
        /// signing this form signs it in ePad, we will have an InkData object with this
        /// Attachment ID corresponding to the rubber-stamped "sig" imagedata.
        /// 
        /// In particular, ensure that the template object is defined with the 
        /// ep:type attribute set to the value of ep:feature from EPadInterface.
        /// (See <see href="TalroVel.CalreTo.Server.ServerInterface.EPadInterface"></see>) 
        /// </summary>
        public string AttachmentID { get { return _AttachmentID; } internal set { _AttachmentID = value; } }
        /// <summary>
        /// The base-64 encoded content. Set this to provide the image.
        /// </summary>
        public string AttachmentContent { get { return _AttachmentContent; } internal set { _AttachmentContent = value; } }
        /// <summary>
        /// Gets the timestamp representing when this image was added to the document.
        /// </summary>
        public DateTime AddedTimestamp { get { return _AddedTimestamp; } internal set { _AddedTimestamp = value; } }
        /// <summary>
        /// Gets the timestamp representing when this image was removed from the document..
        /// </summary>
        public DateTime? RemovedTimestamp { get { return _RemovedTimestamp; } internal set { _RemovedTimestamp = value; } }
        /// <summary>
        /// Indicates whether or not this image is still on the document.
        /// </summary>
        public bool Current { get { return _Current; } internal set { _Current = value; } }
        /// <summary>
        /// The clockwise rotation in degrees, 0 to 359.
        /// </summary>
        public int Rotation { get { return _Rotation; } internal set { _Rotation = value; } }
        /// <summary>
        /// Width in pixels.
        /// </summary>
        public int Width { get { return _Width; } set { _Width = value; } }
        /// <summary>
        /// Height in pixels.
        /// </summary>
        public int Height { get { return _Height; } set { _Height = value; } }
        /// <summary>
        /// The user that added this image to the document.
        /// </summary>
        public string AddedUser { get { return _AddedUser; } internal set { _AddedUser = value; } }
        /// <summary>
        /// Optional caption. Not checked for validity.
        /// </summary>
        public string Caption { get { return _Caption; } set { _Caption = value; } }
        
        /// <summary>
        /// The user that removed this image from the document.
        /// </summary>
        public string RemovedUser { get { return _RemovedUser; } internal set { _RemovedUser = value; } }
        #endregion
        #region "Constructors"
        /// <summary>
        /// Internal so that instances come only from the library's loading and pooling paths.
        /// </summary>
        internal ImageData()
        {
            // This object should not be user-created.
        }
        #endregion
        #region "Methods Internal"
        /// <summary>
        /// A merge source that is not an ImageData is ignored. Data and ink are combined and
        /// re-sorted by the parent form, but tags are not merged.
        /// </summary>
        internal override void MergeFrom(FormObject xObj)
        {
            ImageData xImg = xObj as ImageData;
            if (xImg != null)
            {
                _Data = ParentForm.MergeAndSortData(_Data, xImg.DataRW);
                _InkData = ParentForm.MergeAndSortInkData(_InkData, xImg.InkDataRW);
                // This takes the incoming object's tag list itself, so this object's own tags are
                // dropped. Both objects then share one list.
                _Tags = xImg.TagsRW;
            }
        }

        /// <summary>
        /// Writes the image-specific attributes first, then the base attributes. The result of the
        /// base call is the method's result.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            xXMLWriter.WriteAttributeString("ATTACHMENT_ID", _AttachmentID);
            xXMLWriter.WriteAttributeString("CURRENT", XMLBuilder.BoolToYesNo(_Current));
            // An image that was never stamped still writes a value here, because the default is
            // DateTime.MinValue converted to a Unix timestamp.
            xXMLWriter.WriteAttributeString("ADDED_TIMESTAMP", DateTimeUtils.DateTimeToUnixTimestamp(_AddedTimestamp).ToString());
            xXMLWriter.WriteAttributeString("ADDED_USER", _AddedUser);
            xXMLWriter.WriteAttributeString("ROTATION", _Rotation.ToString());
            // When this attribute is absent, nothing is read back for it, so RemovedTimestamp
            // stays null after a round trip.
            if (_RemovedTimestamp != null)
            {
                // It was on the page; add it.
                xXMLWriter.WriteAttributeString("REMOVED_TIMESTAMP", DateTimeUtils.DateTimeToUnixTimestamp(_RemovedTimestamp.Value).ToString());
            }
            if (_RemovedUser != "")
            {
                // If it was on the page, remember whodunnit.
                xXMLWriter.WriteAttributeString("REMOVED_USER", _RemovedUser);
            }

            // Width and height are plain decimal integers. AddAttribute reads them back with
            // Convert.ToInt32.
            xXMLWriter.WriteAttributeString("WIDTH", _Width.ToString());
            xXMLWriter.WriteAttributeString("HEIGHT", _Height.ToString());
            xXMLWriter.WriteAttributeString("ATTACHMENT_CONTENT", _AttachmentContent);
            xXMLWriter.WriteAttributeString("CAPTION", this.Caption);
            return base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
        }

        /// <summary>
        /// This is an exact type match, so subclasses of InkData or ImageTag are not accepted.
        /// Returning false lets the caller deal with any other child.
        /// </summary>
        internal override bool AddObject(FormObject xObj)
        {
            if (xObj.GetType() == typeof(InkData))
                _InkData.Add((InkData)xObj);

            else if (xObj.GetType() == typeof(ImageTag))
                _Tags.Add((ImageTag)xObj);

            else
                return false;
            return true;
        }

        /// <summary>
        /// Child element names are matched case-insensitively. Anything else is passed to the base
        /// class.
        /// </summary>
        internal override FormObject CreateChild(string strObjectType)
        {
            if (string.Compare(strObjectType, "INK_DATA_XML", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new InkData();
            }
            else if (string.Compare(strObjectType, "IMAGE_TAG", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new ImageTag();
            }
            else
            {
                return base.CreateChild(strObjectType);
            }
        }


        /// <summary>
        /// Ink is written before tags. After the first child that returns false, no further
        /// children are written.
        /// </summary>
        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bWrite = true;

            if (bWrite)
                foreach (InkData xInkData in _InkData)
                {
                    if (bWrite)
                        bWrite = xInkData.BuildXML(ref xXMLWriter, bMergeableVersion);
                }

            //Image Tags
            if (bWrite)
                foreach (ImageTag xTag in _Tags)
                {
                    if (bWrite)
                        bWrite = xTag.BuildXML(ref xXMLWriter, bMergeableVersion);
                }

            return bWrite;
        }

        /// <summary>
        /// An object excluded from XML counts as a successful write. The end element is written
        /// even after a failure, so the element stays balanced.
        /// </summary>
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!_IncludeInXML) return true;

            xXMLWriter.WriteStartElement("IMAGE_DATA");
            bool bWrite = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (bWrite)
            {
                // add ink DataRW etc
                bWrite =  WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            }
            xXMLWriter.WriteEndElement();
            return bWrite;
        }


        /// <summary>
        /// The base class gets the first claim on each name. Names here are case-sensitive. A
        /// non-integer ROTATION, WIDTH or HEIGHT throws from Convert.ToInt32. False is returned
        /// only for unknown names.
        /// </summary>
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                if (strName == "ATTACHMENT_ID")
                    _AttachmentID = strValue;

                else if (strName == "CURRENT")
                    _Current = XMLParser.YesNoToBool(strValue);

                else if (strName == "ROTATION")
                    _Rotation = Convert.ToInt32(strValue);

                else if (strName == "ADDED_TIMESTAMP")
                    _AddedTimestamp = DateTimeUtils.UnixTimestampToDateTime(strValue);

                else if (strName == "REMOVED_TIMESTAMP")
                    _RemovedTimestamp = DateTimeUtils.UnixTimestampToDateTime(strValue);

                else if (strName == "ADDED_USER")
                    _AddedUser = strValue;

                else if (strName == "REMOVED_USER")
                    _RemovedUser = strValue;

                else if (strName == "ATTACHMENT_CONTENT")
                    _AttachmentContent = strValue;

                else if (strName == "WIDTH")
                    _Width = Convert.ToInt32(strValue);

                else if (strName == "HEIGHT")
                    _Height = Convert.ToInt32(strValue);

                else if (strName == "CAPTION")
                    _Caption = strValue;

                else
                    return false;
            }
            return true;
        }
        #endregion

    }
}
