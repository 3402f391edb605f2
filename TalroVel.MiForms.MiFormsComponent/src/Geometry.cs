/*
 * Geometry stores where a form field sits: a grid cell given by row and column with their spans,
 * plus X, Y, Width and Height coordinates. The type writes these as one GEOMETRY element, and
 * while parsing it reads them back one attribute at a time through AddAttribute. Clone makes an
 * independent copy, which FileAttachment.MergeFrom uses to take over another version's placement.
 * The Position and Size strings are built separately from the XML output and follow
 * current-culture formatting.
 */
using System;
using System.Globalization;

namespace TalroVel.MiForms
{
    [Serializable]
    public class Geometry : FormObject
    {
        public int Row { get { return _Row; } internal set { _Row = value; } }
        public int RowHeight { get { return _RowHeight; } internal set { _RowHeight = value; } }
        public int Column { get { return _Column; } internal set { _Column = value; } }
        public int ColumnWidth { get { return _ColumnWidth; } internal set { _ColumnWidth = value; } }
        /// <summary>
        /// The four coordinates have no initializer, so a new geometry starts with all of them at
        /// 0.0 until attributes or Clone set them.
        /// </summary>
        public double X { get; internal set; }
        public double Y { get; internal set; }
        public double Width { get; internal set; }
        public double Height { get; internal set; }

        /// <summary>
        /// The value is built with current-culture number formatting, so for example X=10.5 and
        /// Y=20 gives "10.5,20" in one culture and "10,5,20" in a culture that uses a comma as the
        /// decimal mark.
        /// </summary>
        public string Position { get { return X + "," + Y; } }
        /// <summary>
        /// Built the same way as Position, so Width=100 and Height=25 gives "100,25".
        /// </summary>
        public string Size { get { return Width + "," + Height; } }

        private int _Row = 1;
        private int _RowHeight = 1;
        private int _Column = 1;
        /// <summary>
        /// A new geometry starts at row 1, column 1, one row high and six columns wide.
        /// </summary>
        private int _ColumnWidth = 6;

        public Geometry()
            : base()
        {
        }
        /// <summary>
        /// The same eight attributes are written whether or not a mergeable version is requested,
        /// no child elements follow, and the result is always true.
        /// </summary>
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            xXMLWriter.WriteStartElement("GEOMETRY");

            xXMLWriter.WriteAttributeString("COLUMN", Column.ToString());
            xXMLWriter.WriteAttributeString("COLUMNWIDTH", ColumnWidth.ToString());
            xXMLWriter.WriteAttributeString("ROW", Row.ToString());
            xXMLWriter.WriteAttributeString("ROWHEIGHT", RowHeight.ToString());
            // Coordinates are formatted through Culture.DoubleToString here, not by the string
            // concatenation that Position and Size use.
            xXMLWriter.WriteAttributeString("X", Culture.DoubleToString(X));
            xXMLWriter.WriteAttributeString("Y", Culture.DoubleToString(Y));
            xXMLWriter.WriteAttributeString("WIDTH", Culture.DoubleToString(Width));
            xXMLWriter.WriteAttributeString("HEIGHT", Culture.DoubleToString(Height));
            
            xXMLWriter.WriteEndElement();
            return true;
        }
        /// <summary>
        /// Every member is a value type copied one by one, so the new instance shares nothing with
        /// g; a null g throws NullReferenceException.
        /// </summary>
        internal static Geometry Clone(Geometry g)
        {
            return new Geometry()
            {
                Column = g.Column,
                ColumnWidth = g.ColumnWidth,
                Row = g.Row,
                RowHeight = g.RowHeight,
                X = g.X,
                Y = g.Y,
                Width = g.Width,
                Height = g.Height
            };
        }
        /// <summary>
        /// Names are matched exactly, case included, and only after the base class has declined
        /// them; a name that matches no branch returns false.
        /// </summary>
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                if (strName == "COLUMN")
                {
                    // Convert.ToInt32 throws on text that is not a number, and this stops the
                    // parsing of the attribute.
                    Column = Convert.ToInt32(strValue);
                }
                else if (strName == "COLUMNWIDTH")
                {
                    ColumnWidth = Convert.ToInt32(strValue);
                }
                else if (strName == "ROW")
                {
                    Row = Convert.ToInt32(strValue);
                }
                else if (strName == "ROWHEIGHT")
                {
                    RowHeight = Convert.ToInt32(strValue);
                }
                else if (strName == "X")
                {
                    // Parsing uses the invariant culture, so "10.5" reads as 10.5 whatever the
                    // current culture is.
                    X = Convert.ToDouble(strValue, CultureInfo.InvariantCulture);
                }
                else if (strName == "Y")
                {
                    Y = Convert.ToDouble(strValue, CultureInfo.InvariantCulture);
                }
                else if (strName == "WIDTH")
                {
                    Width = Convert.ToDouble(strValue, CultureInfo.InvariantCulture);
                }
                else if (strName == "HEIGHT")
                {
                    Height = Convert.ToDouble(strValue, CultureInfo.InvariantCulture);
                }
                else
                    return false;
            }
            // Reached both when the base class handled the name and when one of the branches above
            // stored a value.
            return true;
        }

    }
}
