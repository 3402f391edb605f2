using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;

namespace TalroVel.MiForms
{
	[Serializable]
    public class PicklistValueTuple : FormObject
    {
        public ArrayList Tuple
	    {
		    get 
		    { 
			    return m_tuple; 
		    }
		    set 
		    {
                // If the first element is already a PicklistValueTupleItem, the whole list
                // replaces m_tuple. Plain strings are instead wrapped and placed in a new
                // tuple, and every element is cast to string.
                m_tuple = new ArrayList();
                foreach (var i in value)
                {
                    if (i is PicklistValueTupleItem)
                    {
                        // Returning on the first item means a mixed list is taken as it is once
                        // any element is an item.
                        m_tuple = value;
                        return;
                    }
                    else
                    {
                        PicklistValueTupleItem nItem = new PicklistValueTupleItem();
                        nItem.Value = (string)i;
                        m_tuple.Add(nItem);
                    }
                }
            }
	    }

        public string DisplayValue
        {
            get
            {
                return m_DisplayValue;
            }
            set
            {
                m_DisplayValue = value;
            }
        }

        internal override void Close()
        {
            base.Close();

            // Every element is assumed to be a PicklistValueTupleItem; any other type throws
            // InvalidCastException here.
            foreach (PicklistValueTupleItem i in m_tuple)
            {
                i.Close();
            }

            m_tuple.Clear();
            m_tuple = null;
        }

        /// <summary>
        /// Split a string deliminated by commas, while handling quoted data that may contain delinitators commas
        /// </summary>
        /// <param name="strInput"></param>
        /// <returns></returns>
        private static string[] SplitString(string strInput)
        {
            // return-value
            ArrayList rv = new ArrayList();

            bool inQuote = false;
            String currField = "";

            for (int i = 0; i < strInput.Length; i++)
            {
                char ca = strInput[i];

                if (!inQuote)
                {
                    // Commas outside quotes end a field; a leading comma produces an empty first
                    // field.
                    if (ca == ',')
                    {
                        // Flush.
                        rv.Add(currField);
                        currField = "";
                    }
                    else if (ca == '\"')
                        // open quote
                        inQuote = true;
                    else
                        // normal char.
                        currField = currField + ca;
                }
                else
                {
                    if (ca == '\"')
                    {
                        // A quote as the last character closes the quote instead of being read as
                        // the first half of an escaped quote.
                        if (i == strInput.Length - 1)
                            // close quote.
                            inQuote = false;
                        else if (strInput[i + 1] == '\"')
                        {
                            // this is a quote containing a quote, normal character
                            currField = currField + ca;
                            // A doubled quote inside a quoted field stands for one literal quote;
                            // for example "a""b" gives a"b.
                            i++;  // skip the next character.
                        }
                        else
                        {
                            // close quote
                            inQuote = false;
                        }
                    }
                    else
                    {
                        // Normal char.
                        currField = currField + ca;
                    }
                }
            }

            // Flush the last fiekld
            if (String.IsNullOrEmpty(currField) == false)
                rv.Add(currField);

            // make the array.
            String[] fields = new String[rv.Count];
            for (int j = 0; j < rv.Count; j++)
                fields[j] = (String)rv[j];

            return fields;
        }

        private ArrayList m_tuple = new ArrayList();
        private string m_DisplayValue = String.Empty;

        internal override string ContentsRW
        {
            set
            {
                // Items are appended rather than replacing the tuple, so setting the contents
                // twice accumulates values.
                String[] values = SplitString(value);

                foreach (String s in values)
                {
                    PicklistValueTupleItem nItem = new PicklistValueTupleItem();
                    nItem.Value = s;
                    m_tuple.Add(nItem);
                }
            }
        }

        /// <summary>
        /// BuildXML
        /// 
        /// This function writes the tuple and its items to the XML.
        /// </summary>
        /// <param name="xXMLWriter">XmlTextWriter</param>
        /// <param name="bMergeableVersion">Bool</param>
        /// <returns>Bool, Always true</returns>
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (false == _IncludeInXML)
                return true;

            bool bSuccess = true;

            xXMLWriter.WriteStartElement("PICKLIST_VALUETUPLE");

            foreach (PicklistValueTupleItem i in m_tuple)
            {
                // After the first item fails, the remaining items are skipped, yet the method
                // still returns true.
                if (bSuccess == true)
                    bSuccess = i.BuildXML(ref xXMLWriter, bMergeableVersion);
            }

            xXMLWriter.WriteEndElement();

            return true;
        }
        


        /// <summary>
        /// CreateChild
        /// 
        /// This function creates child object for the PicklistValueTuple.
        /// 
        /// </summary>
        /// <param name="strObjectType">String name of the object to be created</param>
        /// <returns>FormObject</returns>
        internal override FormObject CreateChild(string strObjectType)
        {
            if (String.Compare(strObjectType, "PICKLIST_VALUETUPLE_ITEM", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new PicklistValueTupleItem();
            }
            return base.CreateChild(strObjectType);
        }	// end CreateChild()

        /// <summary>
        /// AddObject
        /// 
        /// This function adds child items to the PicklistValueTuple.
        /// </summary>
        /// <param name="xObj">FormObject</param>
        /// <returns>true - success, false - failure</returns>
        internal override bool AddObject(FormObject xObj)
        {
            if (!base.AddObject(xObj))
            {
                Type type = xObj.GetType();
                if (type == typeof(PicklistValueTupleItem))
                {
                    m_tuple.Add((PicklistValueTupleItem)xObj);
                }
                else
                {	// invalid
                    return false;
                }
            }
            return true;
        }
    }
}
