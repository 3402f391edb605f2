/*
 * Integer and string helpers: an unsigned right shift on int, and a case-insensitive string
 * comparison using the invariant culture.
 */
using System.Globalization;

namespace System.util
{
    internal class Util
    {
        public static int USR(int op1, int op2)
        {
            // Shift counts below 1 return op1 unchanged.
            if (op2 < 1)
            {
                return op1;
            }
            else
            {
                return (int)((uint)op1 >> op2);
            }
        }

        public static bool EqualsIgnoreCase(string s1, string s2)
        {
            return CultureInfo.InvariantCulture.CompareInfo.Compare(s1, s2, CompareOptions.IgnoreCase) == 0;
        }
    }
}
