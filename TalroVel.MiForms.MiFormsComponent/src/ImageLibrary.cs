/*
 * Keeps image content strings indexed two ways, by a generated GUID and by the content itself, so
 * equal content is stored once and can be fetched back by GUID. Store returns the GUID for some
 * content and adds an item only when that content is new; Load turns a GUID back into content or
 * null. Both dictionaries must hold the same items, and Add enforces this by undoing its first
 * insert if the second fails. The library serializes as IMAGE_LIBRARY with one ITEM child per
 * entry, and rebuilds itself through CreateChild and AddObject when parsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TalroVel.MiForms
{
    /// <summary>
    /// Manages a dictionary of images.
    /// </summary>
    public class ImageLibrary : FormObject, IEnumerable<ImageLibraryItem>
    {
        /// <summary>
        /// Primary index; enumeration and XML output walk its values.
        /// </summary>
        private readonly Dictionary<string, ImageLibraryItem> ItemsByGuid;
        /// <summary>
        /// Reverse index used by Store to find existing content; each content string maps to
        /// exactly one item.
        /// </summary>
        private readonly Dictionary<string, ImageLibraryItem> ItemsByContent;

        public ImageLibrary()
        {
            ItemsByGuid = new Dictionary<string, ImageLibraryItem>();
            ItemsByContent = new Dictionary<string, ImageLibraryItem>();
        }

        /// <summary>
        /// ToDictionary throws ArgumentException if two items share a GUID or a content string, so
        /// the input must have neither kind of duplicate; the sequence is enumerated twice.
        /// </summary>
        public ImageLibrary(IEnumerable<ImageLibraryItem> items)
        {
            ItemsByGuid = items.ToDictionary(item => item.Guid);
            ItemsByContent = items.ToDictionary(item => item.Content);
        }

        public string Load(string guid)
        {
            ImageLibraryItem item;
            // An unknown GUID yields null rather than an exception, but a null GUID still throws
            // ArgumentNullException from the dictionary.
            if (ItemsByGuid.TryGetValue(guid, out item))
            {
                return item.Content;
            }
            
            return null;
        }

        public string Store(string imgContent)
        {
            ImageLibraryItem item;

            // Content that is already stored returns the existing GUID: storing "abc" twice leaves
            // one item and gives the same GUID both times.
            if (ItemsByContent.TryGetValue(imgContent, out item))
            {
                return item.Guid;
            }

            // The new item gets a fresh GUID from its field initializer.
            item = new ImageLibraryItem()
            {
                Content = imgContent,
            };

            Add(item);
            return item.Guid;
        }

        public void Clear()
        {
            ItemsByGuid.Clear();
            ItemsByContent.Clear();
        }

        public void Add(ImageLibraryItem item)
        {
            // A duplicate GUID throws here, before anything has changed.
            ItemsByGuid.Add(item.Guid, item);
            try
            {
                // A duplicate content string throws here; the GUID entry just added is removed
                // before rethrowing, so both dictionaries still hold the same items.
                ItemsByContent.Add(item.Content, item);
            }
            catch (ArgumentException)
            {
                ItemsByGuid.Remove(item.Guid);
                throw;
            }
        }

        public IEnumerator<ImageLibraryItem> GetEnumerator()
        {
            return ItemsByGuid.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Does not call the base; stops at the first item whose write fails and returns false.
        /// </summary>
        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bResult = true;

            foreach (var item in this)
            {
                if (!bResult)
                    break;

                bResult = item.BuildXML(ref xXMLWriter, bMergeableVersion);
            }

            return bResult;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!this._IncludeInXML)
                return true;

            xXMLWriter.WriteStartElement("IMAGE_LIBRARY");

            bool bResult = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (bResult)
                bResult = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

            xXMLWriter.WriteEndElement();

            return bResult;
        }

        internal override FormObject CreateChild(string strObjectType)
        {
            if (String.Compare(strObjectType, "ITEM", StringComparison.OrdinalIgnoreCase) == 0)
                return new ImageLibraryItem();
            else
                return base.CreateChild(strObjectType);
        }

        /// <summary>
        /// Only an ImageLibraryItem that the base did not take is added, and Add throws if its GUID
        /// or content is already present.
        /// </summary>
        internal override bool AddObject(FormObject xObj)
        {
            if (!base.AddObject(xObj))
            {
                if (xObj is ImageLibraryItem)
                {
                    Add((ImageLibraryItem)xObj);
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
