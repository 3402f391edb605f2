/*
 * Describes one grid column (name, visibility, width, header font and colors, editability,
 * picklist, type and data type) and moves it to and from XML. BuildXML wraps the output of
 * WriteXMLAttributes in a COLUMN_PROPERTY element. AddAttribute is called once per attribute name
 * and value to rebuild the object, so each name written on one side must have a matching case on
 * the other. Column width lives in a separate GridWidth object packed into one comma-separated
 * attribute, and the picklist is stored as a whole XML document inside a single attribute. The
 * file also declares a hotspot subclass that is built from an existing hotspot.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.IO;
using System.Drawing;

namespace TalroVel.MiForms
{
    [Serializable]
    public class GridColumnProperty : TalroVel.MiForms.FormObject
    {
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; }
        }

        public bool Wrap
        {
            get { return _Wrap; }
            set { _Wrap = value; }
        }

        public string ImageWidth
        {
            get { return _ImageWidth; }
            set { _ImageWidth = value; }
        }

        public string ImageHeight
        {
            get { return _ImageHeight; }
            set { _ImageHeight = value; }
        }

        public GridWidth Width
        {
            get { return _Width; }
            set { _Width = value; }
        }

        /// <summary>
        /// Read-only, so callers change the list's contents in place; only the PICKLIST_ITEMS case
        /// of AddAttribute swaps in a new list.
        /// </summary>
        public List<string> PicklistItems
        {
            get { return _PicklistItems; }
        }

        public System.Drawing.Color HeaderTextColor
        {
            get { return _HeaderTextColor; }
            set { _HeaderTextColor = value; }
        }

        public string HeaderFontFace
        {
            get { return _HeaderFontFace; }
            set { _HeaderFontFace = value; }
        }

        public double HeaderFontSize
        {
            get { return _HeaderFontSize; }
            set { _HeaderFontSize = value; }
        }

        public bool HeaderFontBold
        {
            get { return _HeaderFontBold; }
            set { _HeaderFontBold = value; }
        }

        public bool HeaderFontItalic
        {
            get { return _HeaderFontItalic; }
            set { _HeaderFontItalic = value; }
        }

        public System.Drawing.Color BackgroundColor
        {
            get { return _BackgroundColor; }
            set { _BackgroundColor = value; }
        }

        public bool Editable
        {
            get { return _Editable; }
            set { _Editable = value; }
        }

        public GridColumnType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        /// <summary>
        /// Defaults to false and is stored as the USE_IMG_LIB attribute.
        /// </summary>
        public bool UseImageLibrary { get; set; }

        /// <summary>
        /// True only when both the column type is Image and UseImageLibrary is set; an Image column
        /// without the flag, or any other type with it, gives false.
        /// </summary>
        public bool IsImageLibraryColumn { get { return this.Type == GridColumnType.Image && this.UseImageLibrary; } }

        public DataType DataType
        {
            get { return _DataType; }
            set
            {
                _DataType = value;
            }
        }

        /// <summary>
        /// Writes each column setting as an attribute on the element the caller already has open,
        /// such as the COLUMN_PROPERTY element from BuildXML, and always returns true.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            xXMLWriter.WriteAttributeString("NAME", _Name);
            xXMLWriter.WriteAttributeString("BACKGROUND_COLOR", XMLBuilder.ColorToRGBA(_BackgroundColor));
            xXMLWriter.WriteAttributeString("EDITABLE", XMLBuilder.BoolToYesNo(_Editable));
            xXMLWriter.WriteAttributeString("HEADER_FONT_FACE", _HeaderFontFace);
            // Font size is formatted with the pattern 0.00, two decimal places, and read back with
            // Culture.ConvertToDouble.
            xXMLWriter.WriteAttributeString("HEADER_FONT_SIZE", Culture.DoubleToString(_HeaderFontSize, "0.00"));
            xXMLWriter.WriteAttributeString("HEADER_FONT_COLOR", XMLBuilder.ColorToRGBA(_HeaderTextColor));
            xXMLWriter.WriteAttributeString("HEADER_FONT_BOLD", XMLBuilder.BoolToYesNo(_HeaderFontBold));
            xXMLWriter.WriteAttributeString("HEADER_FONT_ITALIC", XMLBuilder.BoolToYesNo(_HeaderFontItalic));

            #region SERIALIZE PICKLIST ITEMS
            //SERIALIZE PICKLIST ITEMS
            XmlSerializer xSerializer = new XmlSerializer(_PicklistItems.GetType());
            using (StringWriter sw = new StringWriter())
            {
                xSerializer.Serialize(sw, PicklistItems);
                xXMLWriter.WriteAttributeString("PICKLIST_ITEMS", sw.ToString());

            }

            #endregion

            xXMLWriter.WriteAttributeString("TYPE", Type.ToString());
            xXMLWriter.WriteAttributeString("VISIBLE", XMLBuilder.BoolToYesNo(_Visible));
            // Packs three GridWidth fields in a fixed order: the yes/no form of Automatic, the
            // width with two decimals, and the WidthType enum name. The WIDTH case of AddAttribute
            // splits on commas and reads them back by position.
            xXMLWriter.WriteAttributeString("WIDTH", XMLBuilder.BoolToYesNo(_Width.Automatic) + "," + Culture.DoubleToString(_Width.Width, "0.00") + "," + _Width.WidthType.ToString());
            xXMLWriter.WriteAttributeString("WRAP", XMLBuilder.BoolToYesNo(_Wrap));
            // Image sizes are stored as plain strings, not parsed numbers, so any text round-trips
            // unchanged.
            xXMLWriter.WriteAttributeString("IMAGE_WIDTH", ImageWidth);
            xXMLWriter.WriteAttributeString("IMAGE_HEIGHT", ImageHeight);
            xXMLWriter.WriteAttributeString("DATA_TYPE", this.DataType.ToString());
            xXMLWriter.WriteAttributeString("USE_IMG_LIB", XMLBuilder.BoolToYesNo(this.UseImageLibrary));

            return true;
        }

        /// <summary>
        /// Opens COLUMN_PROPERTY, fills its attributes through WriteXMLAttributes, closes the
        /// element and passes on that method's result.
        /// </summary>
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            xXMLWriter.WriteStartElement("COLUMN_PROPERTY");
            bool b_return = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            xXMLWriter.WriteEndElement();//COLUMN_PROPERTY

            return b_return;

        }

        /// <summary>
        /// Called once per XML attribute while loading. The base class gets the first chance at
        /// each name, and if it claims the attribute this class leaves it alone. Names that match
        /// no case are ignored, and the method returns true either way.
        /// </summary>
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (base.AddAttribute(ref strName, strValue))
                return true;

            switch (strName)
            {
                case "NAME":
                {_Name = strValue;break;}
                case "BACKGROUND_COLOR":
                {_BackgroundColor = XMLParser.ARGBStringToColor(strValue);break;}
                case "EDITABLE":
                {_Editable = XMLParser.YesNoToBool(strValue);break;}
                case "HEADER_FONT_FACE":
                {_HeaderFontFace = strValue;break;}
                case "HEADER_FONT_SIZE":
                {_HeaderFontSize = Culture.ConvertToDouble(strValue);break;}
                case "HEADER_FONT_COLOR":
                {_HeaderTextColor = XMLParser.ARGBStringToColor(strValue);break;}
                case "HEADER_FONT_BOLD":
                {_HeaderFontBold = XMLParser.YesNoToBool(strValue);break;}
                case "HEADER_FONT_ITALIC":
                {_HeaderFontItalic = XMLParser.YesNoToBool(strValue);break;}
                // Deserializes the string written by WriteXMLAttributes and replaces the whole
                // list, so any items present before loading are dropped.
                case "PICKLIST_ITEMS":
                {
                    XmlSerializer xSerializer = new XmlSerializer(_PicklistItems.GetType());

                    using (TextReader tr = new StringReader(strValue))
                    {
                        _PicklistItems = (List<string>)xSerializer.Deserialize(tr);
                    }

                    break;
                }
                // Enum.Parse matches the stored enum name case-sensitively, and a name that is not
                // a GridColumnType member throws.
                case "TYPE":
                {Type = (GridColumnType)System.Enum.Parse(typeof(GridColumnType), strValue);break;}
                case "VISIBLE":
                {_Visible = XMLParser.YesNoToBool(strValue);break;}
                // Expects the three parts WriteXMLAttributes writes, for example a yes/no flag,
                // 120.00 and a WidthType name. With fewer parts the array indexing throws. The
                // values go into the existing GridWidth rather than a new one.
                case "WIDTH":
                {
                    string[] strWidths = strValue.Split(',');
                    this._Width.Automatic = XMLParser.YesNoToBool(strWidths[0]);
                    this._Width.Width = Culture.ConvertToDouble(strWidths[1]);
                    this._Width.WidthType = (GridWidthType)System.Enum.Parse(typeof(GridWidthType), strWidths[2]);
                    
                    break;
                }
                case "WRAP":
                {_Wrap = XMLParser.YesNoToBool(strValue);break;}
                case "IMAGE_WIDTH":
                { _ImageWidth = strValue; break; }
                case "IMAGE_HEIGHT":
                { _ImageHeight = strValue; break; }
                case "DATA_TYPE":
                {
                    DataType = (DataType)System.Enum.Parse(typeof(DataType), strValue);
                    break;
                }
                case "USE_IMG_LIB":
                {UseImageLibrary = XMLParser.YesNoToBool(strValue);break;}
                default:
                {
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Field initializers give a new column these defaults: visible, not wrapping, not
        /// editable, automatic width and an empty picklist. The header uses Arial 10 in the system
        /// window-text color on the system app-workspace background, and _Type and _DataType start
        /// at their enums' zero value.
        /// </summary>
        private string _Name = "";
        private bool _Visible = true;
        private bool _Wrap = false;
        private string _ImageWidth = "";
        private string _ImageHeight = "";

        private GridWidth _Width = new GridWidth();
        private List<string> _PicklistItems = new List<string>();
        private System.Drawing.Color _HeaderTextColor = System.Drawing.SystemColors.WindowText;
        private string _HeaderFontFace = "Arial";
        private double _HeaderFontSize = 10;
        private bool _HeaderFontBold = false;
        private bool _HeaderFontItalic = false;
        private System.Drawing.Color _BackgroundColor = System.Drawing.SystemColors.AppWorkspace;
        private bool _Editable = false;
        private GridColumnType _Type;
        private DataType _DataType;

    }

    /// <summary>
    /// Holds a column's width as an Automatic flag (true by default), a numeric Width (0 by
    /// default) and a WidthType (its enum's zero value by default); GridColumnProperty writes all
    /// three into one WIDTH attribute.
    /// </summary>
    [Serializable]
    public class GridWidth : MarshalByRefObject
    {
        private bool _Automatic = true;
        private GridWidthType _WidthType;

        public bool Automatic
        {
            get { return _Automatic; }
            set { _Automatic = value; }
        }

        public double Width { get; set; }

        public GridWidthType WidthType
        {
            get { return _WidthType; }
            set { _WidthType = value; }
        }

    }

    [Serializable]
    public class WebValidationHotspot : TalroVel.MiForms.Hotspot
    {
        /// <summary>
        /// Initializes itself by passing the given hotspot to CopyAttributesFromParentHotSpot. The
        /// constructor is internal, so only code in this assembly can create one.
        /// </summary>
        internal WebValidationHotspot(TalroVel.MiForms.Hotspot xParent)
        {
            CopyAttributesFromParentHotSpot(xParent);
        }
    }
}
