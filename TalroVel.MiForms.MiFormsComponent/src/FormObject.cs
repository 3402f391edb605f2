/*
 * Base class for the objects of a form. It holds the links to the parent object and form, the
 * contents and description text, and a free Tag, and it defines virtual hooks for reading and
 * writing XML. The defaults handle only the DESCRIPTION attribute, create no children, accept no
 * added objects, return the object itself when finished and write nothing. BuildXML returns false
 * until a subclass overrides it.
 */
using System;
using System.Windows;
using System.Xml.Serialization;

namespace TalroVel.MiForms
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
	public class FormObject : MarshalByRefObject
	{
		protected FormObject m_xParent = null;
		protected Form m_xParentForm = null;
		private object _xTag = null;
        protected string m_strContents = "";
        protected string m_strDescription = "";
        protected bool _IncludeInXML = true;

        [XmlIgnore]
        public virtual string Contents
        {
            get { return m_strContents; }
            internal set { m_strContents = value; }

        }
        /// <summary>
        /// Gives internal code read and write access to the same text as Contents.
        /// </summary>
        internal virtual string ContentsRW
        {
            get { return m_strContents; }
            set { m_strContents = value; }

        }

        [XmlIgnore]
		public virtual string Description
		{
			get { return m_strDescription; } 
			set { m_strDescription = value; }
		}

		[XmlIgnore]
		public FormObject Parent
		{
			get{ return m_xParent; }
			internal set{ m_xParent = value; }
		}

		[XmlIgnore]
		public Form ParentForm
		{
			get{ return m_xParentForm; }
			internal set { m_xParentForm = value; }
		}

        [XmlIgnore]
		public object Tag
		{
			get{ return _xTag; }
			set{ _xTag = value; }
		}

        [XmlIgnore]
        public bool IncludeInXML
        {
            get { return _IncludeInXML; }
            set { _IncludeInXML = value; }
        }

		internal FormObject()
		{			
		}

		/// <summary>
		/// Clears the parent, form and tag links. Contents becomes null instead of the initial
		/// empty string, while Description and IncludeInXML keep their values.
		/// </summary>
		internal virtual void Close()
		{
			m_xParent = null;
			m_xParentForm = null;
			_xTag = null;
            m_strContents = null;
		}

		/// <summary>
		/// Copies the description, contents and both links from the given object, so this object
		/// gets the same parent as that object rather than becoming its child. The tag and
		/// IncludeInXML are not copied.
		/// </summary>
		protected void CopyAttributesFromParentFormObject(FormObject xParent)
		{
			m_strDescription = xParent.m_strDescription;
			m_strContents = xParent.m_strContents;
			m_xParent = xParent.m_xParent;
			m_xParentForm = xParent.m_xParentForm;
		}

		//Virtual function overridden by FormObject subclasses
		internal virtual FormObject CreateChild(string strObjectType)
		{
			return null;
		}

		//Virtual function overridden by FormObject subclasses
		internal virtual bool AddAttribute(ref string strName, string strValue)
		{
			// The upper-cased name is written back through ref, so overrides that call this first
			// can compare against upper-case names only.
			strName = strName.ToUpper();

			if (strName == "DESCRIPTION")
				m_strDescription = strValue;
			else
				return false;

			return true;
		}

		//Virtual function overridden by FormObject subclasses
		internal virtual FormObject FinishObject()
		{
			return this;
		}

		//Virtual function overridden by FormObject subclasses
		internal virtual void MergeFrom(FormObject xObj)
		{
		}

		//Virtual function overridden by FormObject subclasses
		internal virtual bool AddObject(FormObject xObj)
		{
			return false;
		}

		//Virtual function overridden by FormObject subclasses
        internal virtual bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			return true;
		}

		//Virtual function overridden by FormObject subclasses
        internal virtual bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			return true;
		}

		//Virtual function overridden by FormObject subclasses
		internal virtual bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// Returns false, so a subclass that doesn't override this reports that it wrote no
			// element.
			return false;
		}
	}
}
