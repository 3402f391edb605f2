using System;
using System.Text;
using System.Collections;
using System.Data.Common;
using System.Data.Odbc;
#pragma warning disable 1591
namespace TalroVel.MiForms
{
    /// <summary>
    /// What all the subclass Path classes extend.
    /// </summary>
    /// <seealso cref="TalroVel.MiForms.ODBCDataPath">ODBCDataPath</seealso>
    /// <seealso cref="TalroVel.MiForms.MSJetDataPath">MSJetDataPath</seealso>
    /// <seealso cref="TalroVel.MiForms.CSVDataPath">CSVDataPath</seealso>
    /// <seealso cref="TalroVel.MiForms.XMLDataPath">XMLDataPath</seealso>
    /// <seealso cref="TalroVel.MiForms.ImageDataPath">ImageDataPath</seealso>
    /// <seealso cref="TalroVel.MiForms.InkMLDataPath">InkMLDataPath</seealso>
    /// <seealso cref="SendToServerDataPath">SendToServerDataPath</seealso>
    /// <seealso cref="OutlookMailDataPath">OutlookMailDataPath</seealso>
    /// <seealso cref="SessionExportDataPath">SessionExportDataPath</seealso>
    /// <seealso cref="PDFDataPath">PDFDataPath</seealso>
    /// <seealso cref="XPathDataPath">XPathDataPath</seealso>
    /// <seealso cref="SQLDataPath">SQLDataPath</seealso>
    [Serializable]
    public class DataPath : FormObject
    {
        /// <summary>
        /// The name.
        /// </summary>
        protected String m_strName = "";
        /// <summary>
        /// The scope.
        /// </summary>
        protected DataPathScope m_xScope;
        /// <summary>
        /// The type.
        /// </summary>
        protected DataPathType m_xType;
        /// <summary>
        /// The database name.
        /// </summary>
        protected String m_strDatabaseName = "";
        /// <summary>
        /// The username by which to impersonate.
        /// </summary>
        protected String m_strImpersUsername = "";
        /// <summary>
        /// The domain by which to impersonate.
        /// </summary>
        protected String m_strImpersDomain = "";
        /// <summary>
        /// The password by which to impersonate.
        /// </summary>
        protected String m_strImpersPassword = "";
        /// <summary>
        /// The auto commit.
        /// </summary>
        protected Boolean m_bAutoCommit = true;
        /// <summary>
        /// If records should be inserted, or just updated
        /// </summary>
        protected Boolean m_bComplete;

        /// <summary>
        /// The arraylist of datamaps
        /// </summary>
        protected ArrayList m_xDataMaps = new ArrayList();
        /// <summary>
        /// The arraylist of image maps
        /// </summary>
        protected ArrayList m_xImageMaps = new ArrayList();
        /// <summary>
        /// The hostname
        /// </summary>
        protected String _strHostname = "";
        /// <summary>
        /// The key query
        /// </summary>
        protected String m_strKeyQuery = "";
        /// <summary>
        /// The extension's name for the extensions paths.
        /// </summary>
        protected String m_strExtensionName = "";
        /// <summary>
        /// The arraylist of business rules
        /// </summary>
        protected ArrayList m_xBusinessRules = new ArrayList();

        // Used for centralized data outlets
        internal Hashtable _AttributeHash;

        /// <summary>
        /// Gets the name of the DataPath
        /// </summary>
        /// <returns>name of DataPath.</returns>
        public String Name
        {
            get { return m_strName; }
            internal set { m_strName = value; }
        }

        /// <summary>
        /// The name of the advanced path. <para>Defined in .mfDesign</para>
        /// </summary>
        public String AdvancedPathName
        {
            get { return _AdvancedPathName; }
            internal set { _AdvancedPathName = value; }
        } // ADVANCED_PATH_NAME
        /// <summary>
        /// The name of the advanced file. <para>Defined in .mfDesign</para>
        /// </summary>
        public String AdvancedFileName
        {
            get { return _AdvancedFileName; }
            internal set { _AdvancedFileName = value; }
        } // ADVANCED_FILE_NAME

        #region Variables
        /// <summary>
        /// The advanced path name.
        /// </summary>
        protected string _AdvancedPathName = "";
        /// <summary>
        /// The advanced file name.
        /// </summary>
        protected string _AdvancedFileName = "";
        #endregion


        /// <summary>
        /// Configuration information for the location of the data/folder that is the storage location
        /// </summary>
        public String DataBaseName
        {
            get { return m_strDatabaseName; }
            set { m_strDatabaseName = value; }
        }



        /// <summary>
        /// The username by which to impersonate.
        /// </summary>
        public String ImpersonationUsername
        {
            get { return m_strImpersUsername; }
            internal set { m_strImpersUsername = value; }
        }
        /// <summary>
        /// The domain by which to impersonate.
        /// </summary>
        public String ImpersonationDomain
        {
            get { return m_strImpersDomain; }
            internal set { m_strImpersDomain = value; }
        }
        /// <summary>
        /// The password by which to impersonate.
        /// </summary>
        public String ImpersonationPassword
        {
            get { return m_strImpersPassword; }
            internal set { m_strImpersPassword = value; }
        }

        /// <summary>
        /// Scope of the DataPath object.<para>Scopes can be used to separate DataPath objects by whether they should reside on the Client device or Server.</para>
        /// </summary>
        public DataPathScope Scope
        {
            get { return m_xScope; }
            internal set
            {
                m_xScope = value;

            }
        }
        /// <summary>
        /// The type of datapath used to store the data.<para>Type is defined on the design surface</para>
        /// </summary>
        public DataPathType Type
        {
            get { return m_xType; }
            internal set
            {
                m_xType = value;

            }
        }
        /// <summary>
        /// Whether the data should be committed as new data is added to the datapath.
        /// </summary>
        public Boolean AutoCommit
        {
            get { return m_bAutoCommit; }
            internal set { m_bAutoCommit = value; }
        }

        /// <summary>
        /// Whether data path's commitment is complete.
        /// </summary>
        public Boolean Complete
        {
            get { return m_bComplete; }
            set {  m_bComplete = value; }
        }

        /// <summary>
        /// All the DataMap objects for manipulating the database of this datapath.
        /// </summary>
        public ArrayList DataMaps
        {
            get { return ArrayList.ReadOnly(m_xDataMaps); }
        }
        /// <summary>
        /// Adds the specified datamap.
        /// </summary>
        /// <param name="dm">The datamap.</param>
        internal void AddDataMap(DataMap dm)
        {
            m_xDataMaps.Add(dm);
        }
        /// <summary>
        /// All the ImageMap objects for manipulating the database of this image datapath.
        /// </summary>
        public ArrayList ImageMaps
        {
            get { return ArrayList.ReadOnly(m_xImageMaps); }
        }
        /// <summary>
        /// Adds the specified image map.
        /// </summary>
        /// <param name="im">The im.</param>
        internal void AddImageMap(ImageMap im)
        {
            m_xImageMaps.Add(im);
        }

        /// <summary>
        /// The hostname of the server to connect to.
        /// </summary>
        /// <value>The hostname.</value>
        /// <exclude />
        [Obsolete("This property is deprecated, do not use.")]
        public virtual String Hostname
        {
            get { return _strHostname; }
        }

        /// <summary>
        /// The name of the database containing the table and/or file.
        /// </summary>
        /// <value>The name of the database.</value>
        [Obsolete("This property is deprecated for the base class. Use child class's DatabaseName or FileName properties.")]
        public virtual String DatabaseName
        {
            get
            {
                switch (m_xType)
                {
                    case DataPathType.ODBC: return ((ODBCDataPath)this).DatabaseName;
                    case DataPathType.MSJet: return ((MSJetDataPath)this).DatabaseName;
                    case DataPathType.CSV: return ((CSVDataPath)this).FileName;
                    case DataPathType.XML: return ((XMLDataPath)this).FileName;
                    case DataPathType.Image: return ((ImageDataPath)this).FileName;
                    case DataPathType.InkML: return ((InkMLDataPath)this).FileName;
                    case DataPathType.MiFormsExport: return ((SessionExportDataPath)this).FileName;
                    case DataPathType.PDF: return ((PDFDataPath)this).FileName;
                    case DataPathType.XPath: return ((XPathDataPath)this).FileName;
                    case DataPathType.CDISC: return ((CDISC_ODMDataPath)this).FileName;
                    case DataPathType.WorkplaceForms: return ((WorkplaceFormsDataPath)this).FileName;
                    case DataPathType.SQL: return ((SQLDataPath)this).FileName;
                    default: return "";
                }
            }
        }

        /// <summary>
        /// The table name within the database that the records should be stored in.
        /// </summary>
        /// <value>The name of the table.</value>
        [Obsolete("This property is deprecated for the base class. Use child class's Table property.")]
        public virtual String Table
        {
            get
            {
                switch (m_xType)
                {
                    case DataPathType.ODBC: return ((ODBCDataPath)this).Table;
                    case DataPathType.MSJet: return ((MSJetDataPath)this).Table;
                    default: return "";
                }
            }
        }

        /// <summary>
        /// The username by which to connect to the database server.
        /// </summary>
        /// <value>The username.</value>
        [Obsolete("This property is deprecated for the base class. Use ODBCDatapath's Username property.")]
        public virtual String Username
        {
            get
            {
                if (m_xType == DataPathType.ODBC)
                    return ((ODBCDataPath)this).Username;
                else
                    return "";
            }
        }

        /// <summary>
        /// The password with which to connect to the database server.
        /// </summary>
        /// <value>The password.</value>
        [Obsolete("This property is deprecated for the base class. Use ODBCDatapath's Password property.")]
        public virtual String Password
        {
            get
            {
                if (m_xType == DataPathType.ODBC)
                    return ((ODBCDataPath)this).Password;
                else
                    return "";
            }
        }

        /// <summary>
        /// Gets the key query.
        /// </summary>
        /// <value>The key query.</value>
        /// <exclude />
        [Obsolete("This property is deprecated, do not use.")]
        public String KeyQuery
        {
            get
            {
                return m_strKeyQuery;
            }
        }

        /// <summary>
        /// The WHERE clause to be used when appending a record.
        /// </summary>
        /// <value>The where.</value>
        [Obsolete("This property is deprecated for the base class. Use child class's Where property.")]
        public virtual String Where
        {
            get
            {
                switch (m_xType)
                {
                    case DataPathType.ODBC: return ((ODBCDataPath)this).Where;
                    case DataPathType.MSJet: return ((MSJetDataPath)this).Where;
                    default: return "";
                }
            }
        }

        /// <summary>
        /// The value to be used when sorting the database.
        /// </summary>
        /// <value>The order by.</value>
        [Obsolete("This property is deprecated for the base class. Use ODBCDataPath's OrderBy property.")]
        public virtual String OrderBy
        {
            get
            {
                if (m_xType == DataPathType.ODBC)
                    return ((ODBCDataPath)this).OrderBy;
                else
                    return "";
            }
        }

        /// <summary>
        /// Gets the name of the extension.
        /// </summary>
        /// <value>The name of the extension.</value>
        /// <exclude />
        [Obsolete("This property is deprecated, do not use.")]
        internal String ExtensionName
        {
            get
            {
                return m_strExtensionName;
            }
        }

        /// <summary>
        /// Gets the list of business rules.
        /// </summary>
        /// <value>The business rules.</value>
        /// <exclude />
        [Obsolete("This property is deprecated, do not use.")]
        internal ArrayList BusinessRules
        {
            get
            {
                return ArrayList.ReadOnly(m_xBusinessRules);
            }
        }

        /// <summary>
        /// Whether to include headers when exporting to CSV.
        /// </summary>
        /// <exclude />
        [Obsolete("This property is deprecated, use CSVDataPath's IncludeHeaders property", false)]
        public Boolean IncludeCSVHeaders
        {
            get
            {
                return m_xType == DataPathType.CSV && ((CSVDataPath)this).IncludeHeaders;
            }
            set
            {
                if (m_xType == DataPathType.CSV)
                    ((CSVDataPath)this).IncludeHeaders = value;
            }
        }

        /// <summary>
        /// Whether the export should include the background images.
        /// </summary>
        /// <exclude />
        [Obsolete("This property is deprecated, use SessionExportDataPaths's IncludeBackgroundImages property", false)]
        public virtual Boolean IncludeBackgroundImages
        {
            get
            {
                return m_xType == DataPathType.MiFormsExport && ((SessionExportDataPath)this).IncludeBackgroundImages;
            }
        }

        /// <summary>
        /// Initializes a new instance of the DataPath class.
        /// </summary>
        /// <exclude />
        internal DataPath() : base()
        {
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        internal override void Close()
        {
            // The base object is closed first, then every data map and image map; the lists are
            // set to null afterwards, so this instance must not be used again once closed.
            base.Close();

            foreach (DataMap dm in m_xDataMaps)
                dm.Close();

            m_xDataMaps.Clear();
            // Other DataPath instances built from this one through
            // CopyAttributesFromParentDataPath hold the same list object, so clearing it here
            // empties their maps as well.
            m_xDataMaps = null;
            foreach (ImageMap im in m_xImageMaps)
                im.Close();

            m_xImageMaps.Clear();
            m_xImageMaps = null;
        }

        /// <summary>
        /// Merges attributes of one object into another one.
        /// </summary>
        /// <param name="xObj">The xObj.</param>
        internal override void MergeFrom(FormObject xObj)
        {
            // Only another DataPath is merged; any other FormObject is ignored and leaves this
            // instance unchanged.
            DataPath datapath = xObj as DataPath;

            if (datapath != null)
            {
                m_xType = datapath.Type;
                m_xScope = datapath.Scope;
                m_bAutoCommit = datapath.AutoCommit;

                // Maps are paired by SeqNumber. A map here with no partner in the source keeps its
                // values, and a source map with no partner here is not added, so merging never
                // changes how many maps there are.
                foreach (DataMap dm in m_xDataMaps)
                {
                    foreach (DataMap newdm in datapath.DataMaps)
                    {
                        // The first match wins; if two source maps share a SeqNumber, the later
                        // one is never merged.
                        if (dm.SeqNumber == newdm.SeqNumber)
                        {
                            dm.MergeFrom(newdm);
                            break;
                        }
                    }
                }

                foreach (ImageMap im in m_xImageMaps)
                {
                    foreach (ImageMap newim in datapath.ImageMaps)
                    {
                        if (im.SeqNumber == newim.SeqNumber)
                        {
                            im.MergeFrom(newim);
                            break;
                        }
                    }
                }

                AdvancedPathName = datapath.AdvancedPathName;
                AdvancedFileName = datapath.AdvancedFileName;
            }
        }

        /// <summary>
        /// Writes the XML attributes.
        /// </summary>
        /// <param name="xXMLWriter">The xml writer to use</param>
        /// <param name="bMergeableVersion">Whether the file will be loaded into an existing tree to be merged together.</param>
        /// <returns>True if successful</returns>
        internal override Boolean WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, Boolean bMergeableVersion)
        {
            // Reused below for the scope text. An unrecognised type writes an empty TYPE, and an
            // unrecognised scope then writes an empty SCOPE.
            String typestr = "";

            xXMLWriter.WriteAttributeString("NAME", m_strName);
            xXMLWriter.WriteAttributeString("DATABASENAME", DataBaseName);
            xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
            // Each impersonation value is passed through EncryptPassword, then its UTF-8 bytes are
            // written as Base64, so the attribute holds only Base64 characters.
            xXMLWriter.WriteAttributeString("IMPERSONATION_USERNAME", Convert.ToBase64String(Encoding.UTF8.GetBytes(MiFormsComponent.Encryption.EncryptPassword(m_strImpersUsername).ToCharArray())));
            xXMLWriter.WriteAttributeString("IMPERSONATION_DOMAIN", Convert.ToBase64String(Encoding.UTF8.GetBytes(MiFormsComponent.Encryption.EncryptPassword(m_strImpersDomain).ToCharArray())));
            xXMLWriter.WriteAttributeString("IMPERSONATION_PASSWORD", Convert.ToBase64String(Encoding.UTF8.GetBytes(MiFormsComponent.Encryption.EncryptPassword(m_strImpersPassword).ToCharArray())));

            // These strings must match the ones AddAttribute accepts for TYPE, or a saved path
            // reloads with a different type. Reading also accepts "SENDTOSERVER", but writing
            // always uses "SEND_TO_SERVER".
            switch (m_xType)
            {
                case DataPathType.CSV: typestr = "CSV"; break;
                case DataPathType.Extension: typestr = "EXTENSION"; break;
                case DataPathType.Image: typestr = "IMAGE"; break;
                case DataPathType.InkML: typestr = "INKML"; break;
                case DataPathType.MiFormsExport: typestr = "MIFORMS_EXPORT"; break;
                case DataPathType.MSJet: typestr = "MSJet"; break;
                case DataPathType.ODBC: typestr = "ODBC"; break;
                case DataPathType.OutlookAppointment: typestr = "Outlook.Appointment"; break;
                case DataPathType.OutlookContact: typestr = "Outlook.Contact"; break;
                case DataPathType.OutlookMail: typestr = "Outlook.Mail"; break;
                case DataPathType.OutlookTask: typestr = "Outlook.Task"; break;
                case DataPathType.SendToServer: typestr = "SEND_TO_SERVER"; break;
                case DataPathType.Teleform: typestr = "TELEform"; break;
                case DataPathType.XML: typestr = "XML"; break;
                case DataPathType.PDF: typestr = "PDF"; break;
                case DataPathType.XPath: typestr = "XPath"; break;
                case DataPathType.WorkplaceForms: typestr = "WorkplaceForms"; break;
                case DataPathType.CDISC: typestr = "CDISC"; break;
                case DataPathType.SQL: typestr = "SQL"; break;
                default: break;
            }
            xXMLWriter.WriteAttributeString("TYPE", typestr);

            // A mergeable file is loaded into an existing tree, so it leaves out scope and
            // auto-commit and the values already in that tree are kept.
            if (!bMergeableVersion)
            {
                switch (m_xScope)
                {
                    case DataPathScope.Client: typestr = "CLIENT"; break;
                    case DataPathScope.Server: typestr = "SERVER"; break;
                    default: break;
                }
                xXMLWriter.WriteAttributeString("SCOPE", typestr);
                xXMLWriter.WriteAttributeString("AUTO_COMMIT", XMLBuilder.BoolToYesNo(m_bAutoCommit));
            }



		    xXMLWriter.WriteAttributeString("COMPLETE", XMLBuilder.BoolToYesNo(this.m_bComplete));
            xXMLWriter.WriteAttributeString("ADVANCED_PATH_NAME", AdvancedPathName);
            xXMLWriter.WriteAttributeString("ADVANCED_FILE_NAME", _AdvancedFileName);

            return true;
        }

        /// <summary>
        /// Writes the XML children.
        /// </summary>
        /// <param name="xXMLWriter">The xml writer to use</param>
        /// <param name="bMergeableVersion">Whether the file will be loaded into an existing tree to be merged together.</param>
        /// <returns>True if successful</returns>
        internal override Boolean WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, Boolean bMergeableVersion)
        {
            // Write Business Rules
            bool bSuccess = true;
            // Once one child fails, the rest are skipped. The loops still run to the end, but no
            // further XML is written.
            foreach (BusinessRule br in m_xBusinessRules)
            {
                if (bSuccess)
                    bSuccess = br.BuildXML(ref xXMLWriter, bMergeableVersion);
            }

            // Write DataMaps
            if (bSuccess)
                foreach (DataMap dm in m_xDataMaps)
                {
                    if (bSuccess)
                        bSuccess = dm.BuildXML(ref xXMLWriter, bMergeableVersion);
                }

            // Write ImageMaps
            if (bSuccess)
                foreach (ImageMap im in m_xImageMaps)
                {
                    if (bSuccess)
                        bSuccess = im.BuildXML(ref xXMLWriter, bMergeableVersion);
                }
            return bSuccess;
        }

        /// <summary>
        /// Builds the XML.
        /// </summary>
        /// <param name="xXMLWriter">The XML writer.</param>
        /// <param name="bMergeableVersion">if set to <c>true</c> [b mergeable version].</param>
        /// <returns>Boolean.</returns>
        internal override Boolean BuildXML(ref XmlTextWriterMF xXMLWriter, Boolean bMergeableVersion)
        {
            // An object left out of the XML counts as success, so the parent's writing carries on.
            if (!_IncludeInXML)
                return true;

            xXMLWriter.WriteStartElement("DATAPATH");
            bool bSuccess = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            if (bSuccess)
            {
                bSuccess = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            }

            // The element is closed even when writing its content failed, so the writer's nesting
            // stays balanced.
            xXMLWriter.WriteEndElement();
            return bSuccess;
        }

        /// <summary>
        /// Finishes the object.
        /// </summary>
        /// <returns>FormObject.</returns>
        internal override FormObject FinishObject()
        {
            // Parsing builds a plain DataPath. This step replaces it with the subclass named by
            // TYPE, and the parser must use the returned object from here on.
            FormObject newobj = null;

            switch (m_xType)
            {
                case DataPathType.CSV:
                    newobj = new CSVDataPath(this);
                    break;
                case DataPathType.XML:
                    newobj = new XMLDataPath(this);
                    break;
                case DataPathType.MSJet:
                    newobj = new MSJetDataPath(this);
                    break;
                case DataPathType.ODBC:
                    newobj = new ODBCDataPath(this);
                    break;
                case DataPathType.Image:
                    // An image path whose DATABASENAME ends in ".pdf" (any case) becomes a bitmap
                    // PDF path. For example, "scan.PDF" gives a PDFDataPath and "scan.png" gives
                    // an ImageDataPath.
                    if (_AttributeHash.ContainsKey("DATABASENAME") && ((String)_AttributeHash["DATABASENAME"]).EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                    {
                        PDFDataPath pdpNew = new PDFDataPath(this);
                        pdpNew._Type = PDFType.Bitmap;
                        newobj = pdpNew;
                    }
                    else
                    {
                        newobj = new ImageDataPath(this);
                    }
                    break;
                case DataPathType.InkML:
                    newobj = new InkMLDataPath(this);
                    break;
                case DataPathType.SendToServer:
                    newobj = new SendToServerDataPath(this);
                    break;
                case DataPathType.MiFormsExport:
                    newobj = new SessionExportDataPath(this);
                    break;
                case DataPathType.OutlookAppointment:
                    newobj = new OutlookAppointmentDataPath(this);
                    break;
                case DataPathType.OutlookContact:
                    newobj = new OutlookContactDataPath(this);
                    break;
                case DataPathType.OutlookMail:
                    newobj = new OutlookMailDataPath(this);
                    break;
                case DataPathType.OutlookTask:
                    newobj = new OutlookTaskDataPath(this);
                    break;
                case DataPathType.PDF:
                    newobj = new PDFDataPath(this);
                    break;
                case DataPathType.XPath:
                    newobj = new XPathDataPath(this);
                    break;
                case DataPathType.WorkplaceForms:
                    newobj = new WorkplaceFormsDataPath(this);
                    break;
                case DataPathType.CDISC:
                    newobj = new CDISC_ODMDataPath(this);
                    break;
                case DataPathType.SQL:
                    newobj = new SQLDataPath(this);
                    break;
                default:
                    break;
            }

            // Types with no subclass, such as Extension, Teleform or an unrecognised TYPE, keep
            // this base instance.
            if (newobj == null)
                newobj = this;

            // The subclass constructors read _AttributeHash, so it may only be cleared after they
            // have run. After this the hash is null, and calling FinishObject a second time would
            // fail on it.
            _AttributeHash.Clear();
            _AttributeHash = null;

            // The new object shares this instance's map lists, so the maps are pointed at it as
            // their parent.
            foreach (DataMap dm in DataMaps)
                dm.Parent = newobj;

            foreach (ImageMap im in ImageMaps)
                im.Parent = newobj;

            return newobj;
        }

        /// <summary>
        /// Copies the attributes from parent data path.
        /// </summary>
        /// <param name="xDataPath">The parent's datapath.</param>
        protected void CopyAttributesFromParentDataPath(DataPath xDataPath)
        {
            // The map lists are shared by reference, not copied, so both objects see the same
            // DataMap and ImageMap instances. m_strDatabaseName, the key query, the extension name
            // and the business rules are not copied.
            CopyAttributesFromParentFormObject(xDataPath);

            this.m_strName = xDataPath.m_strName;
            this.m_xType = xDataPath.m_xType;
            this.m_xScope = xDataPath.m_xScope;
            this.m_strImpersUsername = xDataPath.m_strImpersUsername;
            this.m_strImpersDomain = xDataPath.m_strImpersDomain;
            this.m_strImpersPassword = xDataPath.m_strImpersPassword;
            this.m_bAutoCommit = xDataPath.m_bAutoCommit;
            this.m_bComplete = xDataPath.m_bComplete;
            this.m_xDataMaps = xDataPath.m_xDataMaps;
            this.m_xImageMaps = xDataPath.m_xImageMaps;

            this._strHostname = xDataPath._strHostname;
            this.AdvancedPathName = xDataPath.AdvancedPathName;
            this.AdvancedFileName = xDataPath.AdvancedFileName;
        }

        /// <summary>
        /// Adds the attribute to the attribute hash.
        /// </summary>
        /// <param name="strName">Name of the attribute.</param>
        /// <param name="strValue">The string value.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        internal override Boolean AddAttribute(ref String strName, String strValue)
        {
            // The hash is created when the first attribute arrives, and it collects every
            // attribute the base class did not handle, including ones not recognised below, so
            // subclass constructors can read them in FinishObject.
            if (_AttributeHash == null)
                _AttributeHash = new Hashtable();

            // Attributes the base FormObject handles are not added to the hash.
            if (!base.AddAttribute(ref strName, strValue))
            {
                // Hashtable.Add throws when the same key is added twice, so a repeated attribute
                // on one element raises an exception here.
                _AttributeHash.Add(strName, strValue);

                switch (strName)
                {
                    case "NAME": m_strName = strValue; break;
                    case "DATABASENAME": m_strDatabaseName = strValue; break;
                    case "DESCRIPTION": m_strDescription = strValue; break;
                    // The stored value is Base64 text encoding UTF-8 bytes;
                    // Convert.FromBase64String throws on input that is not valid Base64.
                    case "IMPERSONATION_USERNAME": m_strImpersUsername = MiFormsComponent.Encryption.EncryptPassword(Encoding.UTF8.GetString(Convert.FromBase64String(strValue))); break;
                    case "IMPERSONATION_DOMAIN": m_strImpersDomain = MiFormsComponent.Encryption.EncryptPassword(Encoding.UTF8.GetString(Convert.FromBase64String(strValue))); break;
                    case "IMPERSONATION_PASSWORD": m_strImpersPassword = MiFormsComponent.Encryption.EncryptPassword(Encoding.UTF8.GetString(Convert.FromBase64String(strValue))); break;
                    case "SCOPE":
                        // SCOPE is compared without regard to case. Any other value leaves the
                        // scope as it was, and the attribute still counts as handled.
                        String strVal = strValue.ToUpper();
                        if (strVal == "CLIENT")
                            m_xScope = DataPathScope.Client;
                        else if (strVal == "SERVER")
                            m_xScope = DataPathScope.Server;
                        break;
                    case "TYPE":
                        // TYPE is compared with exact case, so "odbc" does not match "ODBC". An
                        // unknown value leaves the type as it was, and FinishObject then keeps the
                        // base class.
                        if (strValue == "ODBC")
                            m_xType = DataPathType.ODBC;
                        else if (strValue == "CSV")
                            m_xType = DataPathType.CSV;
                        else if (strValue == "XML")
                            m_xType = DataPathType.XML;
                        else if (strValue == "IMAGE")
                            m_xType = DataPathType.Image;
                        else if (strValue == "INKML")
                            m_xType = DataPathType.InkML;
                        else if (strValue == "TELEform")
                            m_xType = DataPathType.Teleform;
                        else if (strValue == "Outlook.Task")
                            m_xType = DataPathType.OutlookTask;
                        else if (strValue == "Outlook.Mail")
                            m_xType = DataPathType.OutlookMail;
                        else if (strValue == "Outlook.Contact")
                            m_xType = DataPathType.OutlookContact;
                        else if (strValue == "Outlook.Appointment")
                            m_xType = DataPathType.OutlookAppointment;
                        else if (strValue == "MSJet")
                            m_xType = DataPathType.MSJet;
                        else if (strValue == "EXTENSION")
                            m_xType = DataPathType.Extension;
                        else if ((strValue == "SENDTOSERVER") || (strValue == "SEND_TO_SERVER"))
                            m_xType = DataPathType.SendToServer;
                        else if (strValue == "MIFORMS_EXPORT")
                            m_xType = DataPathType.MiFormsExport;
                        else if (strValue == "PDF")
                            m_xType = DataPathType.PDF;
                        else if (strValue == "XPath")
                            m_xType = DataPathType.XPath;
                        else if (strValue == "WorkplaceForms")
                            m_xType = DataPathType.WorkplaceForms;
                        else if (strValue == "SQL")
                            m_xType = DataPathType.SQL;
                        else if (strValue == "CDISC")
                            m_xType = DataPathType.CDISC;
                        break;
                    case "HOSTNAME": _strHostname = strValue; break;
                    case "AUTO_COMMIT": m_bAutoCommit = XMLParser.YesNoToBool(strValue); break;
                    case "KEY_QUERY": m_strKeyQuery = strValue; break;
                    case "EXTENSION_NAME": m_strExtensionName = strValue; break;
                    case "COMPLETE": m_bComplete=XMLParser.YesNoToBool(strValue);break;
                    case "ADVANCED_PATH_NAME": AdvancedPathName = strValue; break;
                    case "ADVANCED_FILE_NAME": AdvancedFileName = strValue; break;
                    // Returning false tells the caller this attribute was not recognised, although
                    // its value is already stored in the hash for subclasses.
                    default: return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates the child of a <see cref="DataPath">DataPath</see> object.
        /// </summary>
        /// <param name="strObjectType">Type of the objectthat is the parent.</param>
        /// <returns>FormObject.</returns>
        internal override FormObject CreateChild(String strObjectType)
        {
            // Child element names are compared without regard to case.
            if (String.Compare(strObjectType, "DATAMAP", StringComparison.OrdinalIgnoreCase) == 0)
                return new DataMap();
            else if ((String.Compare(strObjectType, "IMAGEMAP", StringComparison.OrdinalIgnoreCase) == 0))
                return new ImageMap();
            else if (String.Compare(strObjectType, "BUSINESS_RULE", StringComparison.OrdinalIgnoreCase) == 0)
                return new BusinessRule();
            else
                return base.CreateChild(strObjectType);
        }

        /// <summary>
        /// Adds the plausible child object to the object model on the parsed XML tree model.
        /// </summary>
        /// <param name="xObj">A DataMap, ImageMap or BusinessRule object.</param>
        /// <returns><c>true</c> if successfully added, else <c>false</c>.</returns>
        internal override Boolean AddObject(FormObject xObj)
        {
            if (!base.AddObject(xObj))
            {
                Type t = xObj.GetType();

                // The type must match exactly, so an object of a subclass of DataMap, ImageMap or
                // BusinessRule is rejected and false is returned.
                if (t == typeof(DataMap))
                    m_xDataMaps.Add((DataMap)xObj);
                else if (t == typeof(ImageMap))
                    m_xImageMaps.Add((ImageMap)xObj);
                else if (t == typeof(BusinessRule))
                    m_xBusinessRules.Add((BusinessRule)xObj);
                else
                    return false;

            }
            return true;
        }

    }

    /// <summary>
    /// An SQL data path.
    /// </summary>
    [Serializable]
    public class SQLDataPath : DataPath
    {
        /// <summary>
        /// The filename
        /// </summary>
        private String _strFileName = "";
        /// <summary>
        /// The data connection
        /// </summary>
        private String _DataConnection = "";
        /// <summary>
        /// The update field
        /// </summary>
        private String _UpdateField = "";

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public String FileName
        {
            get { return _strFileName; }
        }

        /// <summary>
        /// Gets the data connection.
        /// </summary>
        /// <value>The data connection.</value>
        public String DataConnection
        {
            get { return _DataConnection; }
            internal set { _DataConnection = value; }
        }

        /// <summary>
        /// Gets the update field.
        /// </summary>
        /// <value>The update field.</value>
        public String UpdateField
        {
            get { return _UpdateField; }
            internal set { _UpdateField = value; }
        }

        /// <summary>
        /// Initializes a new instance of the SQLDataPath class.
        /// </summary>
        /// <param name="xParent">The parent.</param>
        internal SQLDataPath(DataPath xParent)
        {
            // This must run before the hash is read; the constructor is only called from
            // FinishObject, while _AttributeHash is still populated.
            CopyAttributesFromParentDataPath(xParent);

            // DATABASENAME also fills the base's m_strDatabaseName during parsing; here it is kept
            // again as FileName.
            if (xParent._AttributeHash.ContainsKey("DATABASENAME"))
                _strFileName = (String)xParent._AttributeHash["DATABASENAME"];
            if (xParent._AttributeHash.ContainsKey("DATA_CONNECTION"))
                _DataConnection = (String)xParent._AttributeHash["DATA_CONNECTION"];
            if (xParent._AttributeHash.ContainsKey("UPDATE_FIELD"))
                _UpdateField = (String)xParent._AttributeHash["UPDATE_FIELD"];
        }

        /// <summary>
        /// Merges attributes of one object into another one.
        /// </summary>
        /// <param name="obj">The FormObject to be merge</param>
        internal override void MergeFrom(FormObject obj)
        {
            // The base merge runs only when the source is also an SQLDataPath, so a plain DataPath
            // source merges nothing into this one.
            SQLDataPath datapath = obj as SQLDataPath;
            if (datapath != null)
            {
                base.MergeFrom(obj);
                this._strFileName = datapath.FileName;
                this._DataConnection = datapath.DataConnection;
                this._UpdateField = datapath.UpdateField;
            }
        }

        /// <summary>
        /// Write the XML atrributes.
        /// </summary>
        /// <param name="xXMLWriter">The xml writer to use.</param>
        /// <param name="isMergeable">Whether the file will be loaded into an existing tree to be merged together.</param>
        /// <returns>True if successful or false.</returns>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool isMergeable)
        {
            bool success = base.WriteXMLAttributes(ref xXMLWriter, isMergeable);

            // The SQL-specific attributes are left out of a mergeable file.
            if (success && !isMergeable)
            {
                xXMLWriter.WriteAttributeString("DATABASENAME", this._strFileName);
                xXMLWriter.WriteAttributeString("DATA_CONNECTION", this._DataConnection);
                xXMLWriter.WriteAttributeString("UPDATE_FIELD", this._UpdateField);
            }
            return success;
        }

        public string ConnectionString { get; set; }
    }
}
#pragma warning restore 1591
