/*
 * Turns nullable DateTime values into round-trip "O" text and back, and null maps to null both
 * ways.
 */
using System;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL
{
    public class DALUtils
    {
        public static string SerializeNullableDateTime(DateTime? dt)
        {
            return dt?.ToString("O");
        }

        public static DateTime? DeserializeNullableDateTime(string str)
        {
            // RoundtripKind restores the Kind the text records, so a value read back keeps it.
            return str == null ? null : (DateTime?)DateTime.ParseExact(str, "O", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
        }
    }
}
