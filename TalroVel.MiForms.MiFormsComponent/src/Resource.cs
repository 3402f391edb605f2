/*
 * Holds a three-level tree of form objects: a DataResource owns DataResourceEntity children, and
 * each entity owns DataResourceBinding children. When XML is read in, AddAttribute is called for
 * each attribute, CreateChild builds a child object from its element name, and AddObject attaches
 * that child to the matching list. When XML is written out, BuildXML opens the element, writes its
 * attributes, then asks each child to build itself, and closes the element. A false result from
 * any step stops the later steps at that level and is passed up to the caller.
 */
using System;
using System.Collections.Generic;
#pragma warning disable 1591
namespace TalroVel.MiForms
{
    /// <summary>
    /// Root of the tree; its Entities list is filled by AddObject during parsing and written back
    /// out in list order by WriteXMLChildren.
    /// </summary>
    public class DataResource : FormObject
    {
        private String _Name = "";
        private List<DataResourceEntity> _Entities = new List<DataResourceEntity>();

        public String Name { get { return _Name; } set { _Name = value; } }
        public List<DataResourceEntity> Entities { get { return _Entities; } }

        /// <summary>
        /// The base class gets the first chance at each attribute; only when it returns false is
        /// NAME taken here, and any other attribute name makes this method return false.
        /// </summary>
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            bool success = base.AddAttribute(ref strName, strValue);
            if (!success)
            {
                if (strName == "NAME")
                {
                    Name = strValue;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        internal override FormObject CreateChild(string strObjectType)
        {
            // Upper-casing makes the element match case-insensitive, so "DataResourceEntity" and
            // "dataresourceentity" both build an entity; the base class also receives the
            // upper-cased name.
            strObjectType = strObjectType.ToUpper();
            if (strObjectType == "DATARESOURCEENTITY")
                return new DataResourceEntity();
            return base.CreateChild(strObjectType);
        }

        internal override bool AddObject(FormObject xObj)
        {
            if (!base.AddObject(xObj))
            {
                // The test is on the exact runtime type, so an object of a class derived from
                // DataResourceEntity is not added and the method returns false.
                if (xObj.GetType() == typeof(DataResourceEntity))
                {
                    _Entities.Add((DataResourceEntity)xObj);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // An object left out of the XML writes no element at all, yet returns true so that its
            // parent and any later siblings are still written.
            if (!_IncludeInXML)
                return true;

            xXMLWriter.WriteStartElement("DATARESOURCE");
            bool success = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            if (success)
            {
                success = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            }

            xXMLWriter.WriteEndElement();
            return success;
        }

        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool success = true;
            // After one entity fails, the loop keeps running but builds no more entities, so
            // success stays false; BuildXML still closes this element.
            if (_Entities != null)
                foreach (DataResourceEntity dre in _Entities)
                {
                    if (success)
                        success = dre.BuildXML(ref xXMLWriter, bMergeableVersion);
                }
            return success;
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool success = base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (!success)
                return false;

            xXMLWriter.WriteAttributeString("NAME", Name);

            return true;
        }
    }

    /// <summary>
    /// Leaf of the tree: an integer Id and a Type, both read from and written to attributes, with
    /// no child objects handled here.
    /// </summary>
    public class DataResourceBinding : FormObject
    {
        private int _Id = 0;
        private DataResourceBindingType _Type = DataResourceBindingType.Read;

        public int Id { get { return _Id; } set { _Id = value; } }
        public DataResourceBindingType Type { get { return _Type; } set { _Type = value; } }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            bool success = base.AddAttribute(ref strName, strValue);
            if (!success)
            {
                // A value that does not parse, such as "12a", leaves _Id at its earlier value (0
                // if never set), and the attribute still counts as handled, so the method returns
                // true.
                int nId = 0;

                if (strName == "ID")
                {
                    if (Int32.TryParse(strValue, out nId))
                    {
                        _Id = nId;
                    }
                }
                else if (strName == "TYPE")
                {
                    // The match is case-sensitive: "read" or any unknown text leaves _Type
                    // unchanged (Read by default), and the method still returns true.
                    if (strValue == "READ")
                    {
                        _Type = DataResourceBindingType.Read;
                    }
                    else if (strValue == "READWRITE")
                    {
                        _Type = DataResourceBindingType.ReadWrite;
                    }
                    else if (strValue == "WRITE")
                    {
                        _Type = DataResourceBindingType.Write;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!_IncludeInXML)
                return true;

            xXMLWriter.WriteStartElement("DATARESOURCEBINDING");
            bool success = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            if (success)
            {
                success = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            }

            xXMLWriter.WriteEndElement();
            return success;
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool success = base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (!success)
                return false;

            // Id is written in the current culture's number format; a negative Id keeps its minus
            // sign and is parsed again by TryParse when the XML is read back.
            xXMLWriter.WriteAttributeString("ID", Id.ToString());

            string s = "";
            // A value outside the three known members writes an empty TYPE attribute, which
            // AddAttribute later ignores, so the type falls back to Read on reload.
            switch (_Type)
            { 
                case DataResourceBindingType.Read:
                    s = "READ";
                    break;
                case DataResourceBindingType.ReadWrite:
                    s = "READWRITE";
                    break;
                case DataResourceBindingType.Write:
                    s = "WRITE";
                    break;
                default:
                    break;
            }

            xXMLWriter.WriteAttributeString("TYPE", s);

            return true;
        }
    }

    /// <summary>
    /// Middle level of the tree: a named entity that owns the bindings parsed beneath it.
    /// </summary>
    public class DataResourceEntity : FormObject
    {
        private String _Name = "";
        private List<DataResourceBinding> _Bindings = new List<DataResourceBinding>();

        public String Name { get { return _Name; } set { _Name = value; } }
        public List<DataResourceBinding> Bindings { get { return _Bindings; } }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            bool success = base.AddAttribute(ref strName, strValue);
            if (!success)
            {
                if (strName == "NAME")
                {
                    Name = strValue;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        internal override FormObject CreateChild(string strObjectType)
        {
            // As in DataResource, upper-casing lets any casing of DATARESOURCEBINDING build a
            // binding.
            strObjectType = strObjectType.ToUpper();
            if (strObjectType == "DATARESOURCEBINDING")
                return new DataResourceBinding();
            return base.CreateChild(strObjectType);
        }

        internal override bool AddObject(FormObject xObj)
        {
            if (!base.AddObject(xObj))
            {
                // Only objects whose exact type is DataResourceBinding are kept; any other type,
                // derived types included, makes the method return false.
                if (xObj.GetType() == typeof(DataResourceBinding))
                {
                    _Bindings.Add((DataResourceBinding)xObj);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!_IncludeInXML)
                return true;

            xXMLWriter.WriteStartElement("DATARESOURCEENTITY");
            bool success = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            if (success)
            {
                success = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            }

            xXMLWriter.WriteEndElement();
            return success;
        }

        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool success = true;
            // Bindings are written in the order they were added during parsing; the first failure
            // stops any further bindings from being written.
            if (_Bindings != null)
                foreach (DataResourceBinding drb in _Bindings)
                {
                    if (success)
                        success = drb.BuildXML(ref xXMLWriter, bMergeableVersion);
                }
            return success;
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool success = base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (!success)
                return false;

            xXMLWriter.WriteAttributeString("NAME", Name);

            return true;
        }
    }
}
#pragma warning restore 1591
