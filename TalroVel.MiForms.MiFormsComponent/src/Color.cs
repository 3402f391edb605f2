/*
 * Holds an RGB color as three unsigned components and converts it to and from
 * System.Drawing.Color, a comma-separated string, and a packed uint with red in the low byte.
 * Equality compares only the three components, and the hash code and both operators follow that
 * comparison. No setter or constructor limits components to 0–255.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace TalroVel.MiForms
{
    [Serializable()]
    public class Color : System.MarshalByRefObject
    {
        uint _Red;
        uint _Green;
        uint _Blue;
        public uint Red
        {
            get { return _Red; }
            set { _Red = value; }
        }
        public uint Green
        {
            get { return _Green; }
            set { _Green = value; }
        }
        public uint Blue
        {
            get { return _Blue; }
            set { _Blue = value; }
        }
        public Color() { }
        public System.Drawing.Color ToSystemColor()
        {
            // FromArgb throws ArgumentException when any cast component falls outside 0–255.
            return System.Drawing.Color.FromArgb((int)this.Red, (int)this.Green, (int)this.Blue);
        }
        static internal Color Clone(Color xcolor)
        {
            return new Color()
            {
                Red = xcolor.Red,
                Blue = xcolor.Blue,
                Green = xcolor.Green
            };
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            Color p = obj as Color;
            if (p != null)
            {
                if (this.Red == p.Red && this.Green == p.Green && this.Blue == p.Blue)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        public bool IsEqual(System.Drawing.Color xcolor)
        {
            if (this.Red == xcolor.R && this.Green == xcolor.G && this.Blue == xcolor.B)
                return true;
            else
                return false;
        }

        public override int GetHashCode()
        {
            // Red 1, Green 2, Blue 3 gives 1 ^ 512 ^ 196608 = 197121.
            return unchecked((int)(this.Red ^ (this.Green << 8) ^ (this.Blue << 16)));
        }

        public Color(Color xColor)
        {
            this.Red = xColor.Red;
            this.Green = xColor.Green;
            this.Blue = xColor.Blue;
        }
        public Color(System.Drawing.Color xColor)
        {
            this.Red = xColor.R;
            this.Green = xColor.G;
            this.Blue = xColor.B;
        }
        public Color(int Red, int Green, int Blue)
        {
            // A negative argument wraps to a large uint here.
            _Red = (uint)Red;
            _Green = (uint)Green;
            _Blue = (uint)Blue;
        }
        public static bool operator ==(Color xColor1, Color xColor2)
        {
            // Static object.Equals returns true for two nulls and false for one null, and
            // otherwise calls the Equals override.
            return Equals((object)xColor1, (object)xColor2);
        }

        public static bool operator !=(Color xColor1, Color xColor2)
        {
            return !(xColor1 == xColor2);
        }
        public void SetFromString(string strValue)
        {
            string[] ss = strValue.Split(',');
            // Fewer than three parts leaves the color unchanged, and extra parts are ignored;
            // "255,128,0" sets red 255, green 128, blue 0.
            if (ss.Length >= 3)
            {
                this.Red = Convert.ToUInt32(ss[0]);
                this.Green = Convert.ToUInt32(ss[1]);
                this.Blue = Convert.ToUInt32(ss[2]);
            }

        }
        public void SetFromUInt(uint nColor)
        {
            // Each byte cast keeps the low 8 bits, so 0x00FF8000 gives red 0, green 128, blue 255
            // and the top byte is dropped.
            this.Red = (byte)(nColor);
            this.Green = (byte)(nColor >> 8);
            this.Blue = (byte)(nColor >> 16);
        }
        public uint GetUInt()
        {
            // Shifts bind tighter than |, so red 255 and green 128 give 255 | 32768 = 33023.
            return this.Red | this.Green << 8 | this.Blue << 16;
        }
    }
}
