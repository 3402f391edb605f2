using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using System.Threading;

using TalroVel.MiForms;

namespace TalroVel.MiForms.DataPaths
{
    /// <summary>
    /// Xpath based Exporter
    /// </summary>
    internal class XPathExporter : Exporter
    {
        #region Declarations
        private XmlDocument _XDoc = new XmlDocument();
        private XPathNavigator _XNav;
        private string _strXMLEncoding = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
        private Mutex _XMLFileMutex;
        /// <summary>
        /// Maps each node inserted with a sequence number to that number. AddNode uses it to keep
        /// siblings in order. It is cleared by Cleanup after each export.
        /// </summary>
        private Hashtable _NodePlacementHash = new Hashtable();	// includes new sequence num node value as defined by user
        /// <summary>
        /// Records the value written for each XPath in this export. A path that already has a
        /// non-empty value is not overwritten.
        /// </summary>
        private StringDictionary _XPathEncounteredHash = new StringDictionary();
        #endregion Declarations

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="XPathExporter"/> class.
        /// </summary>
        internal XPathExporter()
        {

        }

        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// Loads the existing.
        /// </summary>
        /// <param name="strFileName">Name of the string file.</param>
        /// <returns></returns>
        private bool LoadExisting(string strFileName)
        {
            try
            {
                // A per-file named mutex, as in XMLExporter. ':' and '\' are replaced because a
                // backslash in a mutex name is read as a namespace prefix. It is held until
                // ExportXPathXML has saved.
                _XMLFileMutex = new Mutex(false, "TalroVel.MiForms.DatapathExportModule.XPathExporter.XMLFileMutex-" + strFileName.Replace(":", "_").Replace("\\", "_"));
                _XMLFileMutex.WaitOne();
                _XDoc.Load(strFileName);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds the node.
        /// </summary>
        /// <param name="xParent">The x parent.</param>
        /// <param name="xNewNode">The x new node.</param>
        /// <param name="nSeq">The n seq.</param>
        private void AddNode(XmlNode xParent, XmlNode xNewNode, int nSeq)
        {
            // A positive nSeq places the node before the first sibling with a higher recorded
            // sequence, or at the end if there is none, because InsertBefore with null appends.
            // Siblings without a recorded sequence count as 0. For example, with siblings at 1 and
            // 3, a node with sequence 2 goes between them.
            if (nSeq > 0)
            {
                bool nodeToInsertBeforeFound = false;
                XmlNode nodeToInsertBeforeThisOne = null;

                foreach (XmlNode xSearchNode in xParent.ChildNodes)
                {
                    if (nodeToInsertBeforeFound == false)
                    {
                        int nChildSeq = 0;
                        if (_NodePlacementHash.Contains(xSearchNode))
                            nChildSeq = (int)_NodePlacementHash[xSearchNode];
                        if (nChildSeq > nSeq)
                        {
                            nodeToInsertBeforeFound = true;
                            nodeToInsertBeforeThisOne = xSearchNode;
                        }
                    }
                }
                xParent.InsertBefore(xNewNode, nodeToInsertBeforeThisOne);
                // Hashtable.Add throws if the same node is added twice. Each node is only inserted
                // once here.
                _NodePlacementHash.Add(xNewNode, nSeq);
            }
            else
            {
                xParent.AppendChild(xNewNode);
            }
        }

        /// <summary>
        /// Creates the node.
        /// </summary>
        /// <param name="strXPath">The string x path.</param>
        /// <returns></returns>
        private XmlNode CreateNode(string strXPath)
        {
            XmlNode xResult;
            string newxPath = "";
            // Text inside angle brackets is a sequence marker, not valid XPath. It is stripped
            // before the lookup, so for example "/A/B<2>" is looked up as "/A/B".
            if (strXPath.IndexOf("<", StringComparison.OrdinalIgnoreCase) > -1)
            {
                // strip the sequence markers (<n>) from the path
                bool bAttribute = false;
                foreach (char strChar in strXPath)
                {
                    if (strChar == '<')
                        bAttribute = true;
                    else if (strChar == '>')
                        bAttribute = false;
                    else if (bAttribute == false)
                        newxPath += strChar;
                }
            }
            else
            {
                newxPath = strXPath;
            }
            xResult = _XDoc.SelectSingleNode(newxPath);
            if (xResult == null)
            {
                // A path with only one '/' names the root. A missing root replaces the whole
                // document with a new one holding only that element.
                if (strXPath.IndexOf("/", StringComparison.OrdinalIgnoreCase) == strXPath.LastIndexOf("/", StringComparison.OrdinalIgnoreCase))
                {
                    string strRoot = strXPath;
                    strRoot = Regex.Replace(strRoot, @"\<.*\>", "");
                    _XDoc.LoadXml(_strXMLEncoding + "<" + strRoot.Substring(1) + "></" + strRoot.Substring(1) + ">");
                    xResult = _XDoc.DocumentElement;
                }
                else
                {
                    // in/out vars for finding the right child node to insert before
                    int nInputIndex = 0;    // the index of our input node (i.e: <NODE>value</NODE> == 1 and <NODE_FOO name="4" seq="1">value</NODE_FOO> == 4
                    // The index and the sequence are separate. [n] selects the nth same-named
                    // sibling, and <m> only decides where new siblings are placed among the
                    // parent's children.
                    int nSeqNum = 0;        // the desired placement of our new node - which will be greater than or equal to 1 (as indexing in XPath is 1 as the first node
                    if (strXPath.EndsWith("]", StringComparison.OrdinalIgnoreCase))
                    {
                        // we have the basename/index we now expected an attribute notifying the actual node base name and its sequence/placement order
                        string num = strXPath.Substring(strXPath.LastIndexOf("[") + 1, strXPath.LastIndexOf("]") - strXPath.LastIndexOf("[") - 1);
                        nInputIndex = Convert.ToInt32(num);

                        string nodeName = strXPath.Substring(0, strXPath.LastIndexOf("["));
                        nodeName = nodeName.Substring(nodeName.LastIndexOf("/") + 1);

                        // see if our attr exist - insert seq sentinel, strip attr from xpath to create working node
                        if (nodeName.IndexOf("<") > -1)
                        {
                            // we want to remove attrs from names to avoid issues
                            num = nodeName.Substring(nodeName.LastIndexOf("<") + 1, nodeName.LastIndexOf(">") - nodeName.LastIndexOf("<") - 1);
                            nSeqNum = Convert.ToInt32(num);
                            nodeName = Regex.Replace(nodeName, @"\<.*\>", "");
                        }

                        // Parents are created recursively first, so the whole chain of missing
                        // ancestors is built from the top down.
                        XmlNode parentNode = CreateNode(strXPath.Substring(0, strXPath.LastIndexOf("/")));
                       
                        // create the nodes, including the leading 'padding' nodes up to the requested index
                        for (int i = 1; i <= nInputIndex; i++)
                        {
                            string path = newxPath.Substring(0, newxPath.LastIndexOf("[") + 1);
                            path += i;
                            path += "]";
                            xResult = _XDoc.SelectSingleNode(path);
                            if (xResult == null)
                            {
                                xResult = _XDoc.CreateElement(nodeName);
                                AddNode(parentNode, xResult, nSeqNum);
                            }
                        }
                    }
                    else
                    {
                        string nodeName = strXPath;
                        nodeName = nodeName.Substring(nodeName.LastIndexOf("/") + 1);

                        // normal/common base node attribute intepretation
                        if (nodeName.IndexOf("<") > -1)
                        {
                            // we have a seq node value defined - strip attr from nodeName to create node and grab seqNumForInsertCompare
                            string num = nodeName.Substring(nodeName.LastIndexOf("<") + 1, nodeName.LastIndexOf(">") - nodeName.LastIndexOf("<") - 1);
                            nSeqNum = Convert.ToInt32(num);
                            nodeName = Regex.Replace(nodeName, @"\<.*\>", "");
                        }

                        XmlNode xParent = CreateNode(strXPath.Substring(0, strXPath.LastIndexOf("/")));
                        xResult = _XDoc.CreateElement(nodeName);
                        AddNode(xParent, xResult, nSeqNum);
                    }
                }
            }
            return xResult;
        }

        /// <summary>
        /// Adds the control value.
        /// </summary>
        /// <param name="strXPath">The string x path.</param>
        /// <param name="strValue">The string value.</param>
        /// <returns></returns>
        private bool AddControlValue(string strXPath, string strValue)
        {
            // An empty XPath counts as failure, which makes the export fail with "Could not add
            // value for control:".
            if (string.IsNullOrEmpty(strXPath)) return false;
            if (_XPathEncounteredHash.ContainsKey(strXPath))
            {
                if (!string.IsNullOrEmpty(_XPathEncounteredHash[strXPath]))
                {
                    return true;
                }
                else
                {
                    _XPathEncounteredHash[strXPath] = strValue;
                }
            }
            else
            {
                _XPathEncounteredHash.Add(strXPath, strValue);
            }
            string node;
            string strAttribute = "";
            // A path containing '@' targets an attribute on the element that comes before the last
            // '/'. For example, "/A/B/@id" sets the id attribute on /A/B.
            if (strXPath.IndexOf("@", StringComparison.OrdinalIgnoreCase) > -1)
            {
                node = strXPath.Substring(0, strXPath.LastIndexOf("/", StringComparison.OrdinalIgnoreCase));
                strAttribute = strXPath.Substring(strXPath.IndexOf("@", StringComparison.OrdinalIgnoreCase) + 1);
            }
            else
            {
                node = strXPath;
            }
            XmlNode xmlNode = CreateNode(node);
            // the node is exported even when the value is blank
            if (xmlNode != null)
            {
                if (string.IsNullOrEmpty(strAttribute))
                {
                    xmlNode.InnerText = strValue;
                }
                else
                {
                    bool attrExists = false;
                    foreach (XmlAttribute xAttr in xmlNode.Attributes)
                    {
                        if (xAttr.Name == strAttribute)
                        {
                            attrExists = true;
                            // update the exist value
                            xAttr.InnerText = strValue;
                        }
                    }
                    if (!attrExists)
                    {
                        XmlAttribute xmlAttribute = _XDoc.CreateAttribute(strAttribute);
                        xmlAttribute.InnerText = strValue;
                        xmlNode.Attributes.Append(xmlAttribute);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Clears state between calls - required for our multi-threaded applications.
        /// </summary>
        private void Cleanup()
        {
            _NodePlacementHash.Clear();
            _XPathEncounteredHash.Clear();
            _XDoc = new XmlDocument();
        }

        /// <summary>
        /// Collects the empty elements below the given node.
        /// </summary>
        /// <param name="xNode">The x node.</param>
        /// <param name="xRemovableNodes">The removable nodes.</param>
        private void PruneNode(XmlNode xNode, ArrayList xRemovableNodes)
        {
            if (xNode is XmlElement)
            {
                XmlNodeList xChildNodes = xNode.ChildNodes;
                foreach (XmlNode xChildNode in xChildNodes)
                {
                    PruneNode(xChildNode, xRemovableNodes);
                }
                // Removes elements with no children, no text and no attributes. Children are
                // visited first, so a parent left empty by a removed child stays in the document.
                if ((xNode.ChildNodes.Count == 0) &&
                    string.IsNullOrEmpty(xNode.InnerText) &&
                    xNode.Attributes.Count == 0)
                {
                    xRemovableNodes.Add(xNode);
                }
            }
        }

        /// <summary>
        /// Prunes the empty nodes.
        /// </summary>
        private void PruneEmptyNodes()
        {
            // Nodes are collected first and removed afterwards, because removing nodes while
            // enumerating ChildNodes would disturb the enumeration.
            XmlNodeList xChildNodes = _XDoc.ChildNodes;
            ArrayList arlRemove = new ArrayList();
            foreach (XmlNode xChildNode in xChildNodes)
            {
                PruneNode(xChildNode, arlRemove);
            }
            foreach (XmlNode xRemoveNode in arlRemove)
            {
                xRemoveNode.ParentNode.RemoveChild(xRemoveNode);
            }
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Exports the X form XML.
        /// </summary>
        /// <param name="xForm">The x form.</param>
        /// <param name="xDataPath">The x data path.</param>
        /// <returns></returns>
        internal ExportResult ExportXPathXML(Form xForm, XPathDataPath xDataPath)
        {
            ExportResult xResult = new ExportResult();
            xResult.Success = true;
            xResult.DataPathName = xDataPath.Name;
            // The path is expanded before the null-form check, so ExpandPath receives the form
            // before it is checked.
            string strFileName = ExpandPath(xForm, xDataPath.AdvancedPathName, xDataPath.AdvancedFileName, xDataPath.FileName, ref xResult);
            if (xForm == null)
            {
                xResult.Success = false;
                xResult.ResultMessage = DataPathExportModule.rm.GetString("Form must not be null.");
                Cleanup();
            }
            // The existing file is loaded only if it exists on the local file system. Without it,
            // the document is built from the XPaths alone.
            if (xResult.Success && File.Exists(strFileName) && !LoadExisting(strFileName))
            {
                xResult.Success = false;
                xResult.ResultMessage = DataPathExportModule.rm.GetString("Could not load existing file.");
                Cleanup();
            }
            if (xResult.Success)
            {
                try
                {
                    _XNav = _XDoc.CreateNavigator();
                    foreach (FormPage xPage in xForm.Pages)
                    {
                        foreach (FormControl xField in xPage.Controls)
                        {
                            if (!string.IsNullOrEmpty(xField.XPath))
                            {
                                // A failed control sets Success to false, but the loop goes on
                                // with the remaining controls.
                                if (!AddControlValue(xField.XPath, xField.Value))
                                {
                                    xResult.Success = false;
                                    xResult.ResultMessage = String.Format(
                                        DataPathExportModule.rm.GetString("Could not add value for control:"),
                                        xField.Name);
                                    Cleanup();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    xResult.Success = false;
                    xResult.ResultMessage = ex.Message;
                    Cleanup();
                }
            }
            if (xResult.Success)
            {
                // Pruning runs just before saving, which removes empty padding and placeholder
                // elements.
                PruneEmptyNodes();
                try
                {
                    _XDoc.Save(strFileName);
                }
                catch (Exception ex)
                {
                    xResult.Success = false;
                    xResult.ResultMessage = ex.Message;
                    Cleanup();
                }
            }
            // The file mutex is released after the save. It was taken only when an existing file
            // was loaded.
            if (_XMLFileMutex != null)
            {
               _XMLFileMutex.ReleaseMutex();
                _XMLFileMutex = null;
            }
            xResult.Timestamp = new DateTime(System.DateTime.Now.Ticks);
            Cleanup();
            return xResult;
        }

        #endregion Public Methods
    }
}
