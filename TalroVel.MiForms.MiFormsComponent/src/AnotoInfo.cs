/*
 * Holds the pen-and-paper settings of a form, which are read from and written back to an
 * ANOTO_INFO XML element with pattern-map and pad-file children. While loading, AddAttribute takes
 * the element's flags and cache settings, CreateChild builds a child object from its element name,
 * and AddObject files that child into one of two lists. BuildXML writes the attributes and then
 * the children, with maps before pads. MergeFrom copies settings from another instance into this
 * one, and Close releases both lists, after which the object must not be used again.
 */
using System;
using System.Collections;
using System.Diagnostics;

namespace TalroVel.MiForms
{
    [Serializable]
    public class AnotoInfo : FormObject
    {
        /// <summary>
        /// Pattern maps are kept in the order AddObject received them, and the same order is used
        /// when writing XML.
        /// </summary>
        private ArrayList m_xAnotoPatternMaps = new ArrayList();
        /// <summary>
        /// Set only through the NOTEBOOK_MODE attribute or MergeFrom, and copied into each pattern
        /// map as AddObject adds it.
        /// </summary>
        private bool m_bNotebookMode;
        private ArrayList m_xAnotoPadFiles = new ArrayList();

        private bool _bCacheInk;
        private string _strCacheName = "";
        private string _strCacheFlushPattern = "";

        internal AnotoInfo() : base()
	    {
	    }

        public bool NotebookMode
        {
            get { return m_bNotebookMode; }
        }

        public ArrayList AnotoPatternMaps
        {
            // ArrayList.ReadOnly returns a wrapper over the live list, so callers see later
            // additions but cannot add or remove entries themselves.
            get { return ArrayList.ReadOnly(m_xAnotoPatternMaps); }
        }

        public ArrayList AnotoPadFiles
        {
            get { return ArrayList.ReadOnly(m_xAnotoPadFiles); }
        }

        public bool CacheInk
        {
            get { return _bCacheInk; }
        }

        public string CacheName
        {
            get { return _strCacheName; }
        }

        public string CacheFlushPattern
        {
            get { return _strCacheFlushPattern; }
        }

        internal override void Close()
        {
            base.Close();

            // Each child is closed before the list is cleared and set to null, so any later call
            // that iterates the lists, such as BuildXML, throws a NullReferenceException.
            foreach (AnotoPatternMap m in m_xAnotoPatternMaps)
            {
                m.Close();
            }
            m_xAnotoPatternMaps.Clear();
            m_xAnotoPatternMaps = null;

            foreach (AnotoPadFile f in m_xAnotoPadFiles)
            {
                f.Close();
            }
            m_xAnotoPadFiles.Clear();
            m_xAnotoPadFiles = null;
        }

        internal override void MergeFrom(FormObject xObj)
        {
            AnotoInfo xIn = xObj as AnotoInfo;

            if (xIn != null)
            {
                // Scalar settings are taken over outright from the incoming object, while pattern
                // maps are not merged at all.
                m_bNotebookMode = xIn.NotebookMode;

                _bCacheInk = xIn.CacheInk;
                _strCacheName = xIn.CacheName;
                _strCacheFlushPattern = xIn.CacheFlushPattern;

                // We're unable to add information from pad file, but their
                // existence may update the device settings.
                foreach (AnotoPadFile xPad in m_xAnotoPadFiles)
                {
                    // Only pads already present here are updated, each from the first incoming pad
                    // whose PatternRange string is equal, and incoming pads with no partner are
                    // not added. For example, local ranges "A" and "B" against incoming "B" and
                    // "C" update only "B".
                    foreach (AnotoPadFile xPadIn in xIn.AnotoPadFiles)
                    {
                        if (xPad.PatternRange == xPadIn.PatternRange)
                        {
                            xPad.MergeFrom(xPadIn);
                            break;
                        }
                    }
                }
            }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!bMergeableVersion)
            {
                // The mergeable version leaves these attributes out, so the element carries only
                // its children.
                xXMLWriter.WriteAttributeString("NOTEBOOK_MODE", XMLBuilder.BoolToYesNo(m_bNotebookMode));
                xXMLWriter.WriteAttributeString("CACHE_INK", XMLBuilder.BoolToYesNo(_bCacheInk));
                xXMLWriter.WriteAttributeString("CACHE_NAME", _strCacheName);
                xXMLWriter.WriteAttributeString("CACHE_FLUSH_PATTERN", _strCacheFlushPattern);
            }

            return true;
        }

        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bSuccess = true;

            // Once one child fails, the remaining children in both loops are skipped, but the
            // loops still run to the end.
            foreach (AnotoPatternMap m in m_xAnotoPatternMaps)
            {
                if (bSuccess) { bSuccess = m.BuildXML(ref xXMLWriter, bMergeableVersion); }
            }

            foreach (AnotoPadFile f in m_xAnotoPadFiles)
            {
                if (bSuccess) { bSuccess = f.BuildXML(ref xXMLWriter, bMergeableVersion); }
            }

            return bSuccess;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // An excluded object writes nothing and still reports success, so it never stops its
            // parent's output.
            if (!_IncludeInXML) { return true; }

            xXMLWriter.WriteStartElement("ANOTO_INFO");
            bool bSuccess = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            if (bSuccess)
            {
                bSuccess = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            }

            // The end element is written even when a step failed, which keeps the XML nesting
            // balanced.
            xXMLWriter.WriteEndElement();
            return bSuccess;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                // The base class gets the first chance at every name, and upper-casing through the
                // ref parameter also changes the caller's copy.
                strName = strName.ToUpper();
                if (strName == "NOTEBOOK_MODE")
                {
                    m_bNotebookMode = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "CACHE_INK")
                {
                    _bCacheInk = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "CACHE_NAME")
                {
                    _strCacheName = strValue;
                }
                else if (strName == "CACHE_FLUSH_PATTERN")
                {
                    _strCacheFlushPattern = strValue;
                }
                else
                {
                    // An unknown name returns false after the debug assertion and leaves all
                    // settings unchanged.
                    Debug.Assert(false, "A different attribute");
                    return false;
                }
            }

            return true;
        }

        internal override FormObject CreateChild(String strObjectType)
        {
            // Element names match regardless of case, and any other name is passed on to the base
            // class.
            if (String.Compare(strObjectType, "ANOTO_PATTERN_MAP", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new AnotoPatternMap();
            }
            if (String.Compare(strObjectType, "ANOTO_PAD_FILE", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new AnotoPadFile();
            }
            return base.CreateChild(strObjectType);
        }

        internal override bool AddObject(FormObject xObj)
        {
            Type xType = xObj.GetType();

            if (xType == typeof(AnotoPatternMap))
            {
                // The flag is copied only at the moment of adding, so a map added before
                // NOTEBOOK_MODE is set, or before MergeFrom changes it, keeps its own value.
                if (m_bNotebookMode)
                {
                    ((AnotoPatternMap)xObj).m_bNotebookMode = true;
                }
                m_xAnotoPatternMaps.Add((AnotoPatternMap)xObj);
            }
            else if (xType == typeof(AnotoPadFile))
            {
                m_xAnotoPadFiles.Add((AnotoPadFile)xObj);
            }
            else
            {
                // Any other child type is rejected, and because the type is compared exactly, a
                // subclass of either child type also lands here.
                Debug.Assert(false);
                return false;
            }

            return true;
        }
    }
}
