using System;

namespace TalroVel.MiForms
{
    /// <summary>
    /// Inbuilt class for implementing most common batch behaviours in ElroVel software.
    /// 
    /// A "batch" is used to link any number of forms by a unique integer ID.
    /// 
    /// The batch mechanism in ElroVel software allows a SAVE form to increment a form-level
    /// counter for the most recent batch scan.  Since ElroVel does most of the hard work
    /// automatically, provided you set it up right, you do not need to work with properties
    /// or methods of this component directly.
    /// 
    /// If you would like to customize, you can:
    /// <list type="bullet">
    /// <item>
    /// Set a constant BatchID after a SCAN form or other form to pre-populate the next forms for a template
    /// with a common batch ID.
    /// </item>
    /// <item>
    /// Create a dynamic expression to populate the BatchID on SCAN forms and other forms.
    /// This expression will replace the above logic IF it generates a value.
    /// </item>
    /// <item>
    /// Create a permission to use the lookup dialog when SAVEing a form that expects batching.
    /// </item>
    /// </list>
    /// 
    /// </summary>
    [Serializable()]
    class BatchData : FormObject
    {
        #region "Declarations"
        /// <summary>
        /// Both values are unsigned and are set only by AddAttribute, since the public properties
        /// have no setters.
        /// </summary>
        private uint m_nBatchID;
        private uint m_nBatchCounter;
        #endregion
        #region "Properties public"
        /// <summary>
        /// The ID carried on a form to indicate unique scan batch.
        /// </summary>
        public uint BatchID { get { return m_nBatchID; } }
        /// <summary>
        /// A common counter for the batch, carried on all forms.
        /// </summary>
        public uint BatchCounter { get { return m_nBatchCounter; } }
        #endregion
        #region "Constructors & Destructors"
        internal BatchData()
        {
            // This object should not be user-created.
        }
        #endregion
        #region "Methods Internal"

        /// <summary>
        /// Written as decimal text so that Convert.ToUInt32 in AddAttribute can read them back
        /// unchanged.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            xXMLWriter.WriteAttributeString("BATCH_ID", m_nBatchID.ToString());
            xXMLWriter.WriteAttributeString("BATCH_COUNTER", m_nBatchCounter.ToString());
            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!_IncludeInXML) return true;

            xXMLWriter.WriteStartElement("BATCH_DATA");
            bool bWrite = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            xXMLWriter.WriteEndElement();

            return bWrite;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                // Convert.ToUInt32 throws FormatException on non-numeric text, and
                // OverflowException on a negative value or one above 4294967295.
                if (strName == "BATCH_ID")
                    m_nBatchID = Convert.ToUInt32(strValue);

                else if (strName == "BATCH_COUNTER")
                    m_nBatchCounter = Convert.ToUInt32(strValue);

                else
                    return false;
            }
            return true;
        }
        #endregion

    }
}
