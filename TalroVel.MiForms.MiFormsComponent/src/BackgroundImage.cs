/*
 * Represents a page background image held either as a file on disk or as base-64 text in the
 * inherited Contents, and serializes it as a BACKGROUND_IMAGE element. AddAttribute and the
 * ContentsRW setter fill it while parsing, MergeFrom copies another instance into a fresh temp
 * file, and BuildXML writes the image back out as base-64. The HadContents and DeleteOnCleanup
 * flags link these paths: setting contents turns both on, which makes BuildXML write attributes
 * with the data and lets the finalizer delete the temp file.
 */
using System;
using System.IO;

namespace TalroVel.MiForms
{
    /// <summary>
    /// Inbuilt object that represents a new background image for a form page.
    /// </summary>
    [Serializable()]
    public class BackgroundImage : FormObject
    {
        #region "Declarations"
        /// <summary>
        /// Path of the image on disk; empty means no file, and both BuildXML and the finalizer test
        /// this before touching the file system.
        /// </summary>
        private string m_strImageFile = "";
        private double m_dResolution;
        private int _nWidth;
        private int _nHeight;
        /// <summary>
        /// When true, the finalizer deletes the file at m_strImageFile; it is set together with
        /// m_bHadContents whenever the image came from base-64 contents.
        /// </summary>
        private bool _bDeleteOnCleanup;
        private bool m_bHadContents = false;
        #endregion
        #region "Properties Public"
        /// <summary>
        /// Filename of the image.
        /// </summary>
        public string ImageFile { get { return m_strImageFile; } }
        internal string ImageFile_RW { set { m_strImageFile = value; } }
        /// <summary>
        /// Resolution of the image, in DPI.
        /// </summary>
        public double Resolution { get { return m_dResolution; } }
        internal double Resolution_RW { set { m_dResolution = value; } }
        /// <summary>
        /// Width of the image.
        /// </summary>
        public int Width { get { return _nWidth; } }
        internal int Width_RW { set { _nWidth = value; } }
        /// <summary>
        /// Height of the image.
        /// </summary>
        public int Height { get { return _nHeight; } }
        internal int Height_RW { set { _nHeight = value; } }
        /// <summary>
        /// Indicates whether or not the ElroVel runtime should  delete the object on cleanup.
        /// </summary>
        internal bool DeleteOnCleanup { get { return _bDeleteOnCleanup; } set { _bDeleteOnCleanup = value; } }
        /// <summary>
        /// Indicates whether or not the image had contents when loaded.
        /// </summary>
        internal bool HadContents {
            get { return m_bHadContents; }
            set { m_bHadContents = value; }
        }
        #endregion
        #region "Constructors & Destructors"
        internal BackgroundImage()
        {
            // This object should not be user-created.
        }
        /// <summary>
        /// Runs on garbage collection, so the file is removed only once nothing references this
        /// object; a failed delete is ignored and the file stays on disk.
        /// </summary>
        ~BackgroundImage()
        {
            if (_bDeleteOnCleanup && m_strImageFile.Length > 0 && System.IO.File.Exists(m_strImageFile))
            {
                try
                {
                    System.IO.File.Delete(m_strImageFile);
                }
                catch (Exception)
                {
                    // Do we care about not removing a temp file?
                }
            }
        }
        #endregion

        #region "Methods Internal"
        internal override void MergeFrom(FormObject xObj)
        {
            BackgroundImage xBgImg = xObj as BackgroundImage;
            if (xBgImg != null)
            {
                Resolution_RW = xBgImg.Resolution;
                Width_RW = xBgImg.Width;
                Height_RW = xBgImg.Height;

                // A file-backed source is copied rather than shared, so each instance owns its own
                // file; GetTempFileName creates an empty file, which is why the copy must
                // overwrite.
                if (xBgImg.ImageFile != "")
                {
                    ImageFile_RW = System.IO.Path.GetTempFileName();

                    System.IO.File.Copy(xBgImg.ImageFile, this.ImageFile, true);
                }
                else if (!string.IsNullOrEmpty(xBgImg.Contents))
                {
                    ImageFile_RW = System.IO.Path.GetTempFileName();

                    System.IO.File.WriteAllBytes(this.ImageFile, Convert.FromBase64String(xBgImg.Contents));

                    this.HadContents = true;
                    this.DeleteOnCleanup = true;
                }
            }

        }
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            // The base class is tried first; RESOLUTION is the only name handled here, and false
            // tells the caller the attribute was not claimed.
            if (!base.AddAttribute(ref strName, strValue))
            {
                if (strName == "RESOLUTION")
                    m_dResolution = Culture.ConvertToDouble(strValue);

                else
                    return false;
            }
            return true;
        }

        internal override string ContentsRW
        {
            get { return base.ContentsRW; }
            set
            {
                base.ContentsRW = value;
                    
                // Missing dimensions are derived as resolution times the parent page size, e.g. a
                // resolution of 200 with a page width of 8.5 gives a Width of 1700. Parent must be
                // a FormPage or the cast throws, and RESOLUTION must already be set or the product
                // uses 0.
                if (!string.IsNullOrEmpty(this.Contents))
                {
                    if (this.Width == 0 || this.Height == 0)
                    {
                        _nWidth = (int)Math.Round(m_dResolution * ((FormPage)this.Parent).Size.Width);
                        _nHeight = (int)Math.Round(m_dResolution * ((FormPage)this.Parent).Size.Height);
                    }
                }
                // Both flags are set even when the new value is empty.
                m_bHadContents = true;
                _bDeleteOnCleanup = true;
            }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Resolution is the only attribute written; dimensions and file path are not
            // serialized.
            xXMLWriter.WriteAttributeString("RESOLUTION", Culture.DoubleToString(m_dResolution));
            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!_IncludeInXML) return true;

            bool bWrite = true;
            // Images that came from contents get the RESOLUTION attribute and their data, read
            // from the file if a path is set, otherwise taken from Contents as-is since it is
            // already base-64.
            if (m_bHadContents == true)
            {
                xXMLWriter.WriteStartElement("BACKGROUND_IMAGE");
                bWrite = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
                if (bWrite)
                {
                    try
                    {
                        if (ImageFile != "")
                        {
                            byte[] bImgBytes;
                            using (FileStream xFileStream = new System.IO.FileStream(m_strImageFile, FileMode.Open, FileAccess.Read))
                            {
                                bImgBytes = new byte[xFileStream.Length];
                                xFileStream.Seek(0, SeekOrigin.Begin);
                                xFileStream.Read(bImgBytes, 0, (int)xFileStream.Length);
                                xFileStream.Close();
                                xXMLWriter.WriteBase64(bImgBytes, 0, bImgBytes.Length);
                                bImgBytes = null;
                            }
                        }
                        else if (this.Contents != "")
                        {
                            xXMLWriter.WriteString(this.Contents);
                        }
                    }
                    catch (Exception e)
                    {
                        // A read failure is reported on the console and becomes a false return,
                        // but the element is still closed below so the XML stays well formed.
                        Console.WriteLine(e.Message);
                        bWrite = false;
                    }
                }
                xXMLWriter.WriteEndElement();
            }
            else
            {
                try
                {
                    // File-only images are written without attributes; the element is opened only
                    // after the file opens, so an empty path or missing file yields no element at
                    // all and a false return.
                    using (FileStream xFileStream = new System.IO.FileStream(m_strImageFile, FileMode.Open, FileAccess.Read))
                    { 
                        xXMLWriter.WriteStartElement("BACKGROUND_IMAGE");
                        byte[] bImgBytes = new byte[xFileStream.Length];
                        xFileStream.Seek(0, SeekOrigin.Begin);
                        xFileStream.Read(bImgBytes, 0, (int)xFileStream.Length);
                        xFileStream.Close();
                        xXMLWriter.WriteBase64(bImgBytes, 0, bImgBytes.Length);
                        bImgBytes = null;
                        xXMLWriter.WriteEndElement();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    bWrite = false;
                }
            }
            

            return bWrite;
        }
        #endregion

    }
}
