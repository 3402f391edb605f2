using System;
using System.IO;
using Microsoft.Win32;

namespace TalroVel.MiForms
{
    /// <summary>
    /// Data class holding attachment data.
    /// </summary>
    [Serializable]
    public class AttachmentData : FormObject, IDisposable
    {
        #region Properties

        /// <summary>
        /// The unique identifier of the attachment
        /// </summary>
        public String ID
        {
            // Read-only here. It is assigned through ID_RW or the XML "ID" attribute and stays ""
            // until then.
            get { return m_strID; }
        }

        /// <summary>
        /// Gets or sets the ID of the attachment. Obsolete. For backwards compatibility only (CalreTo 10.x). Uses <see cref="ID"/> instead.
        /// </summary>
        internal String ID_RW
        {
            get { return m_strID; }
            set { m_strID = value; }
        }

        /// <summary>
        /// The name of the attachment
        /// </summary>
        public String Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        /// <summary>
        /// The length of the binary data. Used as a fall back if binary data is not accessible.
        /// </summary>
        public double Length
        {
            // Not updated when data is stored. It is set by callers or from the LENGTH attribute.
            get { return m_dLength; }
            set { m_dLength = value; }
        }

        /// <summary>
        /// The timestamp of the attachment
        /// </summary>
        public DateTime Timestamp
        {
            // Rebuilding from Ticks gives a DateTime whose Kind is Unspecified.
            get { return new DateTime(m_xTimestamp.Ticks); }
        }

        /// <summary>
        /// Gets or sets the timestamp of the attachment. Obsolete. For backwards compatibility only (CalreTo 10.x). Uses <see cref="Timestamp"/> instead.
        /// </summary>
        internal DateTime Timestamp_RW
        {
            get { return new DateTime(m_xTimestamp.Ticks); }
            set { m_xTimestamp = value; }
        }

        /// <summary>
        /// The user of the attachment, i.e. the one who created or modified it
        /// </summary>
        public String User
        {
            get { return m_strUser; }
            set { m_strUser = value; }
        }


        /// <summary>
        /// Temp file containing the binary data for the attachment
        /// </summary>
        public string TempFile
        {
            // "" until the first store and null after Close or Dispose deletes the file. Both
            // count as absent.
            get { return tempFile; }
        }

        /// <summary>
        /// The binary data of the attachment
        /// </summary>
        public byte[] BinaryData
        {
            // Every get reads the data again from the store or temp file. The setter discards
            // StoreData's result.
            get => RetrieveData();
            set => StoreData(value);
        }

        /// <summary>
        /// Flag indicating whether this attachment cannot be removed from the form
        /// </summary>
        public bool Locked
        {
            get { return _bLocked; }
            set { _bLocked = value; }
        }

        /// <summary>
        /// The MIME type of the attachment
        /// </summary>
        public String MIMEType
        {
            get { return m_strMIMEType; }
            set { m_strMIMEType = value; }
        }

        /// <summary>
        /// The file name of the original file the attachment was created with, if applicable. This is used to determine the MIME type.
        /// </summary>
        public String OriginalFilename
        {
            get { return m_strOriginalFilename; }
            set { m_strOriginalFilename = value; }
        }

        /// <summary>
        /// If true, the attachment data was added to the form by MiForms. This is done, for example, while generating the form preview.
        /// </summary>
        public bool SystemAdded
        {
            get { return _bSystemAdded; }
        }

        /// <summary>
        /// If true, the attachment data was added to the form by MiForms. Obsolete. For backwards compatibility only (CalreTo 10.x). Uses <see cref="SystemAdded"/> instead.
        /// </summary>
        internal bool SystemAdded_RW
        {
            get { return _bSystemAdded; }
            set { _bSystemAdded = value; }
        }

        #endregion

        #region Constructors/Deconstructors

        /// <summary>
        /// Creates a new instance of the <see cref="AttachmentData"/> class
        /// </summary>
        internal AttachmentData()
        {
            // Local time is stored with Kind Unspecified.
            m_xTimestamp = new DateTime(DateTime.Now.Ticks);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="AttachmentData"/> class, with the given file providing the binary data.
        /// </summary>
        internal AttachmentData(string strFilename)
        {
            m_xTimestamp = new DateTime(DateTime.Now.Ticks);
            // Failures while loading the file are swallowed, so the instance is created even
            // without data.
            SetBinaryDataFromFile(strFilename);
        }
        #endregion

        #region Methods

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.UsageRules", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "Excluded since method in question is overwritten and handles disposal via base call and additional code")]
        internal override void Close()
        {
            base.Close();
            // Delete failures are swallowed. The path is cleared only after a successful delete,
            // so Dispose can still try again later.
            if (!string.IsNullOrEmpty(tempFile))
            {
                try
                {
                    File.Delete(tempFile);
                    tempFile = null;
                }
                catch { }
            }
        }

        /// <summary>
        /// Sets a value of the MIMEType parameter based on file extension
        /// </summary>
        /// <param name="strFilename">Name of the file from which this method fetches an extension</param>
        /// <returns>True if a MIME type was successfully retrieved</returns>
        public bool SetMIMETypeFromFile(string strFilename)
        {
            RegistryKey key = Registry.ClassesRoot;
            var info = new FileInfo(strFilename);
            // FileInfo.Extension includes the leading dot, e.g. "C:\a\Report.PDF" gives ".pdf".
            // Registry values are lowercased before comparing.
            string ext = info.Extension.ToLower();
            RegistryKey rk = key.OpenSubKey(@"MIME\Database\Content Type");
            string extension;
            foreach (string subkey in rk.GetSubKeyNames())
            {
                RegistryKey k = key.OpenSubKey(@"MIME\Database\Content Type\" + subkey);
                try
                {
                    var oExtension = k.GetValue("Extension");
                    if (oExtension != null)
                        extension = k.GetValue("Extension").ToString().ToLower();
                    else
                        extension = "";
                }
                catch (Exception) { continue; }

                // The first matching content type wins. When nothing matches, MIMEType is left
                // unchanged and false is returned.
                if (extension == ext)
                {
                    m_strMIMEType = subkey;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the proper file extension based on MIME type
        /// </summary>
        /// <returns>File extension of the type determined by MIMEType</returns>
        public string GetExtensionFromMIMEType()
        {
            RegistryKey key = Registry.ClassesRoot;
            RegistryKey rk = key.OpenSubKey(@"MIME\Database\Content Type");
            foreach (string subkey in rk.GetSubKeyNames())
            {
                // This is an exact, case-sensitive match on the subkey name. Returns "" when the
                // type is unknown or its Extension value cannot be read.
                if (subkey == m_strMIMEType)
                {
                    RegistryKey k;
                    string extension;
                    try
                    {
                        k = key.OpenSubKey(@"MIME\Database\Content Type\" + subkey);
                        extension = k.GetValue("Extension").ToString();
                    }
                    catch (Exception)
                    {
                        extension = "";
                    }
                    return extension;
                }
            }
            return "";
        }

        /// <summary>
        /// Sets the binary data from the given file. Sets the MIMEType member variable based on the extension of the given file.
        /// </summary>
        /// <param name="strFilename">File that will serve as the source of the data</param>
        /// <returns>True if the attachment's data was successfully set from the file.</returns>
        public bool SetBinaryDataFromFile(String strFilename)
        {
            try
            {
                FileInfo info = new FileInfo(strFilename);
                // OriginalFilename is set before reading, so it stays set even if the read fails.
                m_strOriginalFilename = info.FullName;
                SetMIMETypeFromFile(strFilename);
                // The MIME lookup result is ignored, so data is stored even when no type is found.
                // Any exception, e.g. a missing file, is reported as false.
                return StoreData(File.ReadAllBytes(strFilename));
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies all necessary member variables from the given object into this object.
        /// </summary>
        /// <param name="xObj">Object that is being copied into this object</param>
        internal override void MergeFrom(FormObject xObj)
        {
            if (xObj is AttachmentData xAttachmentData)
            {
                m_strName = xAttachmentData.Name;
                m_xTimestamp = xAttachmentData.Timestamp;
                m_strUser = xAttachmentData.User;
                m_strMIMEType = xAttachmentData.MIMEType;
                m_strOriginalFilename = xAttachmentData.OriginalFilename;
                m_dLength = xAttachmentData.Length;
                _bSystemAdded = xAttachmentData.SystemAdded;
                _bLocked = xAttachmentData.Locked;

                // Metadata is copied first. Data is read through the source's retrieval and stored
                // under this object's ID, which is not copied.
                byte[] data = xAttachmentData.BinaryData;
                if (data != null)
                    StoreData(data);
            }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            xXMLWriter.WriteAttributeString("ID", m_strID);
            // A mergeable version with an empty user writes only the ID attribute.
            if (!bMergeableVersion || !string.IsNullOrEmpty(m_strUser))
            {
                xXMLWriter.WriteAttributeString("NAME", m_strName);
                // Written as a Unix timestamp. AddAttribute converts it back when reading
                // TIMESTAMP.
                xXMLWriter.WriteAttributeString("TIMESTAMP", DateTimeUtils.DateTimeToUnixTimestamp(m_xTimestamp).ToString());
                xXMLWriter.WriteAttributeString("USER", m_strUser);
                xXMLWriter.WriteAttributeString("MIME_TYPE", m_strMIMEType);
                xXMLWriter.WriteAttributeString("ORIGINAL_FILENAME", m_strOriginalFilename);
                xXMLWriter.WriteAttributeString("LENGTH", Culture.DoubleToString(m_dLength));
                xXMLWriter.WriteAttributeString("SYSTEM_ADDED", XMLBuilder.BoolToYesNo(_bSystemAdded));
                xXMLWriter.WriteAttributeString("LOCKED", XMLBuilder.BoolToYesNo(_bLocked));
            }
            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // An excluded attachment writes nothing but still reports success.
            if (!_IncludeInXML)
                return true;
            xXMLWriter.WriteStartElement("ATTACHMENT_DATA");

            bool bXMLStatus = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            if (bXMLStatus)
            {
                // Update attachments will come from the subform returned from the backend.
                // Except that that doesn't currently work right for signatures, which still need to be merged.
                // So, in short, include the contents unless it's an updatable image that came from the backend.
                var isUpdateAttachment = false;
                foreach (SubformTemplate subformTemplate in ParentForm.SubformTemplates)
                {
                    if (subformTemplate.AttachmentID == ID)
                    {
                        isUpdateAttachment = true;
                        break;
                    }
                }
                // A mergeable version with no user omits the contents unless a subform template
                // refers to this attachment's ID.
                if(isUpdateAttachment || !bMergeableVersion || !string.IsNullOrEmpty(m_strUser))
                {
                    byte[] data = RetrieveData();
                    if (data != null)
                    {
                        // With a store function, the contents are pushed to the store instead of
                        // being embedded, so the element carries attributes only.
                        if (ParentForm.AttachmentStoreFunction == null)
                            xXMLWriter.WriteString(Convert.ToBase64String(data));
                        else
                            StoreData(data);
                    }
                }
            }

            xXMLWriter.WriteEndElement();
            return bXMLStatus;
        }

        internal override bool AddAttribute(ref String strName, String strValue)
        {
            // The base class gets the first chance at each attribute. Names unknown to both return
            // false.
            if (!base.AddAttribute(ref strName, strValue))
            {
                if (strName == "ID")
                    m_strID = strValue;
                else if (strName == "NAME")
                    m_strName = strValue;
                else if (strName == "TIMESTAMP")
                    m_xTimestamp = DateTimeUtils.UnixTimestampToDateTime(strValue);
                else if (strName == "USER")
                    m_strUser = strValue;
                else if (strName == "MIME_TYPE")
                    m_strMIMEType = strValue;
                else if (strName == "ORIGINAL_FILENAME")
                    m_strOriginalFilename = strValue;
                else if (strName == "LENGTH")
                    m_dLength = Culture.ConvertToDouble(strValue);
                else if (strName == "SYSTEM_ADDED")
                    _bSystemAdded = XMLParser.YesNoToBool(strValue);
                else if (strName == "LOCKED")
                    _bLocked = XMLParser.YesNoToBool(strValue);
                else
                    return false;
            }
            return true;
        }

        internal override string ContentsRW
        {
            // The value must be base64. Anything else makes Convert.FromBase64String throw a
            // FormatException.
            set { StoreData(Convert.FromBase64String(value)); }
        }

        private byte[] RetrieveData()
        {
            // The retrieval function takes precedence over any temp file. Returns null when
            // neither source is available, and each call yields a freshly read array.
            if (ParentForm.AttachmentRetrievalFunction != null)
            {
                return ParentForm.AttachmentRetrievalFunction(ParentForm, ID);
            }
            else if (!string.IsNullOrEmpty(tempFile))
            {
                return File.ReadAllBytes(tempFile);
            }

            return null;
        }

        private bool StoreData(byte[] data)
        {
            // When the form supplies a store function, data goes only to that store under this
            // attachment's ID and no temp file is created. The retrieval function is checked
            // separately in RetrieveData, so the two delegates should be set together.
            if (ParentForm.AttachmentStoreFunction != null)
            {
                return ParentForm.AttachmentStoreFunction(ParentForm, ID, data);
            }
            else
            {
                // The temp file is created on the first store and reused for every later store.
                // Each store overwrites the whole file.
                if (string.IsNullOrEmpty(tempFile))
                    tempFile = Path.GetTempFileName();
                File.WriteAllBytes(tempFile, data);
            }

            return true;
        }

        #endregion

        // To detect redundant calls
        private bool disposedValue = false;

        /// <summary>
        /// Disposes of this instance.
        /// https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose
        /// </summary>
        /// <param name="disposing">Flag indicating whether this is being call from the public Dispose method or not</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Runs from both Dispose and the finalizer. The File.Exists check covers a file
                // already removed by Close, and disposedValue limits cleanup to one run.
                if (!string.IsNullOrEmpty(tempFile) && File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                    tempFile = null;
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Finalizer for an instance of this class.
        /// https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose
        /// </summary>
        ~AttachmentData()
        {
            Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        /// <summary>
        /// Disposes of this instance.
        /// https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // Cleanup has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        #region Member Variables
        private String m_strID = "";
        private String m_strName = "";
        private double m_dLength;
        private DateTime m_xTimestamp;
        private String m_strUser = "";
        string tempFile = "";
        private bool _bLocked;
        private String m_strMIMEType = "";
        private String m_strOriginalFilename = "";
        private bool _bSystemAdded;

        #endregion
    }
}
