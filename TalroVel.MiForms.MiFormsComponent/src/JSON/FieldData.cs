using System;
using System.Collections.Generic;

namespace TalroVel.MiForms.JSON
{
    /// <summary>
    /// One entry of a control's value history. Timestamp is written by Utils.DateToString.
    /// </summary>
    public class Data
    {
        public DataEntryMode EntryMode { get; set; }
        public double RecoConfidence { get; set; }
        public string RecoEngine { get; set; }
        public string Tag { get; set; }
        public string Timestamp { get; set; }
        public string User { get; set; }
        public string Value { get; set; }
    }

    public class InkData
    {
        public InkDataEntryMode EntryMode { get; set; }
        public string Timestamp { get; set; }
        public InkDataType Type { get; set; }
        public string User { get; set; }
        public List<Stroke> Strokes { get; set; }
    }

    /// <summary>
    /// Color is the RGB hex colour; the stroke's transparency travels apart as Opacity (0 to 1).
    /// </summary>
    public class Stroke
    {
        public string Color { get; set; }
        public double Opacity { get; set; }
        public double Width { get; set; }
        public bool Deleted { get; set; }
        public string DeletedDate { get; set; }
        public string DeletedUser { get; set; }
        public string Timestamp { get; set; }
        public List<Point> Points { get; set; }
    }

    public class Point
    {
        public double X { get; set; }
        public double Y { get; set; }
        public int Pressure { get; set; }
    }

    /// <summary>
    /// Grid cell and position of a control or page, copied from the form model's Geometry.
    /// </summary>
    public class Geometry
    {
        public int Row { get; set; }
        public int RowHeight { get; set; }
        public int Column { get; set; }
        public int ColumnWidth { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public Geometry()
        {
        }

        public Geometry(MiForms.Geometry geometry)
        {
            Row = geometry.Row;
            RowHeight = geometry.RowHeight;
            Column = geometry.Column;
            ColumnWidth = geometry.ColumnWidth;
            X = geometry.X;
            Y = geometry.Y;
            Width = geometry.Width;
            Height = geometry.Height;
        }
    }

    public class ImageData
    {
        public string AttachmentID { get; set; }
        public string AttachmentContent { get; set; }
        public bool Current { get; set; }
        public string AddedDate { get; set; }
        public string AddedUser { get; set; }
        public string RemovedDate { get; set; }
        public string RemovedUser { get; set; }
        public int Rotation { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string Caption { get; set; }
        public List<ImageTag> Tags { get; set; }
        public List<InkData> InkData { get; set; }
    }

    public class ImageTag
    {
        public string Date { get; set; }
        public string Type { get; set; }
        public string User { get; set; }
        public string Value { get; set; }
    }

    public class FileData
    {
        public string AttachmentID { get; set; }
        public string AddedDate { get; set; }
        public string AddedUser { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Length is the attachment length as invariant text.
    /// </summary>
    public class AudioData
    {
        public string AttachmentID { get; set; }
        public string Date { get; set; }
        public string Length { get; set; }
    }

    /// <summary>
    /// A grid's table: column names, and each row's cells as text in column order.
    /// </summary>
    public class GridData
    {
        public List<string> Columns { get; set; }
        public List<List<string>> Rows { get; set; }
    }
}
