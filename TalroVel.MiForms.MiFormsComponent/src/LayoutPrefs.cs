/*
 * Holds a form's layout preferences: a column limit and a device type and orientation. The device
 * settings are stored as one DEVICE_INFO attribute in the form "TYPE, ORIENTATION".
 * WriteXMLAttributes builds that string and AddAttribute splits it back. A mergeable version
 * writes no attributes at all, and MergeFrom takes both values from another LayoutPrefs.
 */
using TalroVel.MiForms.JSON;
using System;

namespace TalroVel.MiForms
{
    public class LayoutPrefs : FormObject
    {
        public int MaxColumns { get { return _MaxColumns; } internal set { _MaxColumns = value; } }
        public DeviceInformation DeviceInfo { get { return _DeviceInfo; } internal set { _DeviceInfo = value; } }

        /// <summary>
        /// Defaults when no attributes are read: 12 columns, tablet in portrait.
        /// </summary>
        int _MaxColumns = 12;
        DeviceInformation _DeviceInfo = new DeviceInformation(DeviceType.Tablet, DeviceOrientation.Portrait);

        internal LayoutPrefs() { }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                //Look for attributes specific to this node.
                if (strName == "MAX_COLUMNS")
                    MaxColumns = Convert.ToInt32(strValue);
                else if (strName == "DEVICE_INFO")
                {
                    // The comma separates type from orientation; with no comma the attribute is
                    // ignored but still counts as handled.
                    int splitterIndex = strValue.IndexOf(",", StringComparison.OrdinalIgnoreCase);

                    if (splitterIndex > -1)
                    {
                        // Type
                        if (strValue.Substring(0, splitterIndex) == "TABLET")
                            DeviceInfo.Type = DeviceType.Tablet;
                        else if (strValue.Substring(0, splitterIndex) == "PHONE")
                            DeviceInfo.Type = DeviceType.Phone;
                        
                        // Orientation
                        if (strValue.Substring(splitterIndex + 2, strValue.Length - splitterIndex - 2) == "PORTRAIT")
                            DeviceInfo.Orientation = DeviceOrientation.Portrait;
                        else if (strValue.Substring(splitterIndex + 2, strValue.Length - splitterIndex - 2) == "LANDSCAPE")
                            DeviceInfo.Orientation = DeviceOrientation.Landscape;
                    }
                }
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The base MergeFrom is not called, and a source that is not a LayoutPrefs changes
        /// nothing.
        /// </summary>
        internal override void MergeFrom(FormObject xObj)
        {
            LayoutPrefs xLayout = xObj as LayoutPrefs;
            if (xLayout != null)
            {
                MaxColumns = xLayout.MaxColumns;
                // The reference is assigned, so both objects then point at the same
                // DeviceInformation.
                DeviceInfo = xLayout.DeviceInfo;
            }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            string deviceInfo = "";
            // The mergeable version omits both attributes, and the base attributes are not written
            // in either case.
            if (!bMergeableVersion)
            {
                xXMLWriter.WriteAttributeString("MAX_COLUMNS", MaxColumns.ToString());
                switch (DeviceInfo.Type)
                {
                    case DeviceType.Tablet: deviceInfo = "TABLET"; break;
                    case DeviceType.Phone: deviceInfo = "PHONE"; break;
                }

                switch (DeviceInfo.Orientation)
                {
                    case DeviceOrientation.Portrait: deviceInfo += ", PORTRAIT"; break;
                    case DeviceOrientation.Landscape: deviceInfo += ", LANDSCAPE"; break;
                }

                xXMLWriter.WriteAttributeString("DEVICE_INFO", deviceInfo);
            }

            // Always reports success.
            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!this._IncludeInXML)
                return true;

            xXMLWriter.WriteStartElement("LAYOUT_PREFS");

            bool bResult = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (bResult)
                bResult = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

            xXMLWriter.WriteEndElement();

            return bResult;

        }
    }
}
