/*
 * Holds a form's script: its language, its text contents, a list of assembly references and a
 * script log. When XML is read, CreateChild builds a ScriptReference or a ScriptLog for a
 * REFERENCE or SCRIPT_LOG element, AddObject stores it, and AddAttribute takes the LANGUAGE value.
 * BuildXML writes everything back as one SCRIPT_WM element. The mergeable version leaves out the
 * language, the references and the contents, but it still writes the log. MergeFrom takes another
 * script's language and contents and adds only the references it lacks.
 */
using System;
using System.Collections;

namespace TalroVel.MiForms
{
    [Serializable]
    public class ScriptWM : FormObject
    {
        private ArrayList m_xReferences = new ArrayList();

        private ScriptLog _ScriptLog = new ScriptLog();

        internal ScriptLog ScriptLog
        {
            get { return _ScriptLog; }
        }

        private string m_strLanguage;
        internal string Language
        {
            get { return m_strLanguage; }
        }

        public ArrayList References
        {
            // The read-only wrapper sits over the same list, so callers can see later additions
            // but cannot add anything.
            get { return ArrayList.ReadOnly(m_xReferences); }
        }

        internal ArrayList References_RW
        {
            get { return m_xReferences; }
        }

        internal ScriptWM()
        {
        }

        /// <summary>
        /// Closes each reference first, then the log.
        /// </summary>
        internal override void Close()
        {
            foreach (ScriptReference xRef in m_xReferences)
            {
                xRef.Close();
            }

            _ScriptLog.Close();
        }

        /// <summary>
        /// Does nothing if xObj is not a ScriptWM. The language and contents are overwritten, and
        /// references are matched by AssemblyName.
        /// </summary>
        internal override void MergeFrom(FormObject xObj)
        {
            ScriptWM xScript = xObj as ScriptWM;

            if (xScript != null)
            {

                m_strLanguage = xScript.Language;

                foreach (ScriptReference xRef in xScript.References)
                {
                    bool bFound = false;

                    // References is a live view of m_xReferences. If the source has two references
                    // with the same AssemblyName, the first is added and the second is then found
                    // and skipped.
                    foreach (ScriptReference xCurrRef in this.References)
                    {
                        if (xRef.AssemblyName == xCurrRef.AssemblyName)
                        {
                            bFound = true;
                        }
                    }

                    if (!bFound)
                    {
                        ScriptReference xNewRef = new ScriptReference();

                        xNewRef.AssemblyName = xRef.AssemblyName;
                        xNewRef.DLLName = xRef.DLLName;


                        // The bytes go into a new array, so the merged reference does not share
                        // storage with the source. A null DLL is not copied.
                        if (xRef.DLL != null)
                        {
                            xNewRef.DLL = new byte[xRef.DLL.Length];

                            Array.Copy(xRef.DLL, xNewRef.DLL, xRef.DLL.Length);
                        }

                        this.m_xReferences.Add(xNewRef);
                    }
                }


                this.m_strContents = xScript.Contents;
            }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!bMergeableVersion)
            {
                xXMLWriter.WriteAttributeString("LANGUAGE", m_strLanguage);
            }
            return true;
        }

        /// <summary>
        /// References are written in order, and after the first failure none of the rest are
        /// written. The log is written only if every reference succeeded.
        /// </summary>
        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bRes = true;

            if (!bMergeableVersion)
            {
                foreach (ScriptReference xRef in m_xReferences)
                {
                    if (bRes == true)
                    {
                        bRes = xRef.BuildXML(ref xXMLWriter, bMergeableVersion);
                    }
                }
            }

            if (bRes == true)
            {
                // Before writing, the log's Persistent flag is updated from the form behavior, but
                // only when the whole chain is present.
                if (ParentForm.LoadedForm != null && ParentForm.LoadedForm.EvtDispatcher != null && ParentForm.LoadedForm.EvtDispatcher.FormBehavior != null)
                {
                    _ScriptLog.Persistent = ParentForm.LoadedForm.EvtDispatcher.FormBehavior.ScriptLogPersistent;
                }

                bRes = _ScriptLog.BuildXML(ref xXMLWriter, bMergeableVersion);
            }

            return bRes;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // An excluded script writes nothing and still counts as success.
            if (!_IncludeInXML)
            {
                return true;
            }

            bool bRes = true;

            xXMLWriter.WriteStartElement("SCRIPT_WM");

            bRes = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            if (bRes == true)
            {
                bRes = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            }

            if (!bMergeableVersion)
            {
                // The contents become the element's text after its children, and they are written
                // even if a child failed.
                xXMLWriter.WriteString(m_strContents);
            }

            xXMLWriter.WriteEndElement();

            return bRes;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            // LANGUAGE is handled only when the base class did not take the attribute. Any other
            // unknown name returns false.
            if (!base.AddAttribute(ref strName, strValue))
            {
                switch (strName)
                {
                    case "LANGUAGE":
                        m_strLanguage = strValue;
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }

        internal override FormObject CreateChild(string strObjectType)
        {
            // The match ignores case, so "reference" also creates a ScriptReference.
            if (String.Compare(strObjectType, "REFERENCE", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new ScriptReference();
            }

            if (String.Compare(strObjectType, "SCRIPT_LOG", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new ScriptLog();
            }

            return base.CreateChild(strObjectType);
        }

        internal override bool AddObject(FormObject xObj)
        {
            if (!base.AddObject(xObj))
            {
                // The check is on the exact type. A parsed ScriptLog replaces the one created by
                // the field initializer.
                if (xObj.GetType() == typeof(ScriptReference))
                {
                    m_xReferences.Add((ScriptReference)xObj);
                }
                else if (xObj.GetType() == typeof(ScriptLog))
                {
                    this._ScriptLog = (ScriptLog)xObj;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }
}
