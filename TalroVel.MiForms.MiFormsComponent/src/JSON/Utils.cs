using System;
using System.Globalization;

namespace TalroVel.MiForms.JSON
{
    /// <summary>
    /// Conversions between the form model and the JSON text: dates as ISO 8601 round-trip text,
    /// colours as hex "#RRGGBB" or "#RRGGBBAA".
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Form units are centimetres; the scaled Location and Size are CSS pixels (96 per inch).
        /// </summary>
        public const float scaleFactor = 96f / 2.54f;

        public static string DateToString(DateTime? date)
        {
            if (!date.HasValue)
            {
                return null;
            }
            return date.Value.ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null or empty text gives null.
        /// </summary>
        public static DateTime? StringToDate(string date)
        {
            if (string.IsNullOrEmpty(date))
            {
                return null;
            }
            return DateTime.Parse(date, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public static string ColorToHex(System.Drawing.Color color)
        {
            return ColorToHex3(color) + color.A.ToString("X2");
        }

        public static string ColorToHex3(System.Drawing.Color color)
        {
            return "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        /// <summary>
        /// The alpha channel as a fraction: 255 gives 1.0.
        /// </summary>
        public static double ColorOpacity(System.Drawing.Color color)
        {
            return color.A / 255.0;
        }

        public static int TransparencyFromOpacity(double opacity)
        {
            return (int)Math.Round(opacity * 255.0);
        }

        public static TalroVel.MiForms.Color ColorFromHex(string hex)
        {
            return new TalroVel.MiForms.Color(SystemColorFromHex(hex));
        }

        /// <summary>
        /// Reads "#RRGGBB" (opaque) or "#RRGGBBAA"; the "#" may be left out.
        /// </summary>
        public static System.Drawing.Color SystemColorFromHex(string hex)
        {
            string digits = hex.TrimStart('#');
            int alpha = 255;
            if (digits.Length == 8)
            {
                alpha = int.Parse(digits.Substring(6, 2), NumberStyles.HexNumber);
            }
            return System.Drawing.Color.FromArgb(alpha,
                                                 int.Parse(digits.Substring(0, 2), NumberStyles.HexNumber),
                                                 int.Parse(digits.Substring(2, 2), NumberStyles.HexNumber),
                                                 int.Parse(digits.Substring(4, 2), NumberStyles.HexNumber));
        }
    }
}
