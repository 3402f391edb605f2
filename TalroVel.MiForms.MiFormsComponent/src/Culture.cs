using System;
using System.Globalization;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Number and date conversions for form files, preferences and exports. They always use the
	/// invariant culture, so a file written on one machine reads back the same on any other.
	/// </summary>
	public class Culture
	{
		private Culture()
		{
		}

		public static double ConvertToDouble(string strValue)
		{
			return Convert.ToDouble(strValue, CultureInfo.InvariantCulture);
		}

		public static string DoubleToString(double dValue)
		{
			return dValue.ToString(CultureInfo.InvariantCulture);
		}

		public static string DoubleToString(double dValue, string strFormat)
		{
			return dValue.ToString(strFormat, CultureInfo.InvariantCulture);
		}

		public static string FloatToString(float fValue)
		{
			return fValue.ToString(CultureInfo.InvariantCulture);
		}

		public static string IntToString(int nValue)
		{
			return nValue.ToString(CultureInfo.InvariantCulture);
		}

		public static string DateTimeToString(DateTime xValue)
		{
			return xValue.ToString(CultureInfo.InvariantCulture);
		}

		public static DateTime ParseDate(string strValue)
		{
			return DateTime.Parse(strValue, CultureInfo.InvariantCulture);
		}
	}
}
