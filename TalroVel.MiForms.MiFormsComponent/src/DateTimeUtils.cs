using System;
using System.Globalization;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Unix timestamps (whole seconds since 1970-01-01 UTC), as the form XML stores its dates.
	/// Local times are turned into UTC on the way out and back into local time on the way in.
	/// </summary>
	public class DateTimeUtils
	{
		private static readonly DateTime _UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private DateTimeUtils()
		{
		}

		public static long DateTimeToUnixTimestamp(DateTime xDateTime)
		{
			DateTime xUtc = xDateTime.Kind == DateTimeKind.Utc ? xDateTime : xDateTime.ToUniversalTime();
			return (long)Math.Floor((xUtc - _UnixEpoch).TotalSeconds);
		}

		public static DateTime UnixTimestampToDateTime(long nTimestamp)
		{
			return _UnixEpoch.AddSeconds(nTimestamp).ToLocalTime();
		}

		/// <summary>
		/// Reads the text that DateTimeToUnixTimestamp(...).ToString() wrote.
		/// </summary>
		public static DateTime UnixTimestampToDateTime(string strTimestamp)
		{
			return UnixTimestampToDateTime(Convert.ToInt64(strTimestamp.Trim(), CultureInfo.InvariantCulture));
		}
	}
}
