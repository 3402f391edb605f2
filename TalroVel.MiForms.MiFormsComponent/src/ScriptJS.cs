/*
 * Holds a script's text as inherited form content and writes it inside a SCRIPT_JS element.
 */
namespace TalroVel.MiForms
{
    public class ScriptJS : FormObject
    {
        #region "Methods Internal"
        /// <summary>
        /// Only the setter is overridden; reads fall through to the base getter.
        /// </summary>
        internal override string ContentsRW
        {
            set
            {
                base.ContentsRW = value;
            }
        }


        internal override void MergeFrom(FormObject xObj)
        {
            ScriptJS xScriptJS = xObj as ScriptJS;
            if (xScriptJS != null)
            {
                // Writes the field directly, skipping the ContentsRW setter.
                m_strContents = xScriptJS.Contents;
            }
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!_IncludeInXML) return true;

            xXMLWriter.WriteStartElement("SCRIPT_JS");
            bool bWrite = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (bWrite)
            {
                bWrite = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            }
            // The mergeable version leaves the script text out, writing only attributes and
            // children.
            if (!bMergeableVersion)
            {
                xXMLWriter.WriteString(this.Contents);
            }
            xXMLWriter.WriteEndElement();

            return bWrite;
        }
        #endregion

    }
}
