/*
 * Describes what one character position of an input template may hold: a character class (alpha,
 * numeric and their extended variants), a custom set written with ranges such as "A-F", or one
 * literal character. GetCharSpecs turns a template string into a list of these, one per position,
 * and the CTextBox constructor builds one from a box's type. ExpandedCustomCharSet turns the range
 * notation into a flat run of characters, which IsNumeric and IsNumericOrNegativeSign inspect for
 * Custom specs.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Text.RegularExpressions;

namespace TalroVel.MiForms
{
    /// <summary>
    /// Summary description for CharSpec.
    /// </summary>
    [Serializable]
    public class CharSpec
    {
        #region Shadow ENUM

        /// <summary>
        /// No member has the value 0, so the field below is set explicitly to Alpha.
        /// </summary>
        public enum CharFormat
        {
            Alpha = 1,
            Numeric = 2,
            Alphanumeric = 3,
            AlphaExt = 4,
            NumericExt = 5,
            AlphaExtNumeric = 6,
            Literal = 7,
            Custom = 8
        }

        #endregion
        #region Private Variables

        private CharFormat m_xCharFormat = CharFormat.Alpha;
        /// <summary>
        /// Range notation such as "A-Z0-9", in which a backslash before a dash keeps that dash
        /// literal; SetCharFmt fills it for each standard format.
        /// </summary>
        private string m_strCustomCharSet = "";
        /// <summary>
        /// Used only when the format is Literal.
        /// </summary>
        private char m_cLiteral;

        #endregion

        #region Properties

        public CharFormat CharFmt
        {
            get { return m_xCharFormat; }
            set { m_xCharFormat = value; }
        }

        public string CustomCharSet
        {
            get { return m_strCustomCharSet; }
            set { m_strCustomCharSet = value; }
        }

        public string ExpandedCustomCharSet
        {
            get
            {
                // Expands one range at a time and searches again after each replacement. For
                // example, "A-C0-2" first matches "A-C" and becomes "ABC0-2", then "0-2" gives
                // "ABC012". A dash at the very start has no character before it and is left as is,
                // and a dash after a backslash is skipped.
                string strcharset = m_strCustomCharSet;
                Match mch = null;

                mch = Regex.Match(strcharset, @"([^\\])-(.)");
                while (mch.Success)
                {
                    string strMatch = null;
                    string strRange = null;
                    int nFrom = 0;
                    int nTo = 0;

                    strMatch = mch.Groups[0].Value;
                    char c1 = mch.Groups[1].Value.ToCharArray()[0];
                    char c2 = mch.Groups[2].Value.ToCharArray()[0];

                    nFrom = (int)c1;
                    nTo = (int)c2;

                    // A range whose start is not below its end, such as "Z-A" or "A-A", abandons
                    // the expansion and returns the stored set unexpanded.
                    if (nFrom >= nTo)
                        return m_strCustomCharSet; //Regular expression error

                    for (int i = nFrom; i <= nTo; i++)
                    {
                        strRange += (char)i;
                    }

                    // Replace swaps every occurrence of the matched text, so a range written twice
                    // is expanded in one pass.
                    strcharset = strcharset.Replace(strMatch, strRange);
                    mch = Regex.Match(strcharset, @"([^\\])-(.)");
                }

                // Escaped dashes become plain dashes only after all ranges are expanded, so they
                // are never read as range markers.
                strcharset = Regex.Replace(strcharset, @"\\-", "-");
                
                return strcharset;
            }
        }

        public bool IsNumericOrNegativeSign
        {
            get
            {
                // Numeric always qualifies, while NumericExt and every other fixed format do not.
                // For Custom, each expanded character must pass char.IsNumber or equal the current
                // culture's negative sign, so an empty custom set counts as numeric.
                if (m_xCharFormat == CharFormat.Numeric)
                    return true;

                if (m_xCharFormat == CharFormat.Custom)
                {
                    string exCharSet = this.ExpandedCustomCharSet;
                    foreach (char c in exCharSet.ToCharArray())
                    {
                        if (c.ToString() != NumberFormatInfo.CurrentInfo.NegativeSign
                                && !char.IsNumber(c))
                        {
                            return false;
                        }
                    }
                    return true;
                }

                return false;
            }
        }

        public bool IsNumeric
        {
            get
            {
                // Same rule without the negative sign: "0-9-" expands to the ten digits plus "-",
                // which fails here but passes IsNumericOrNegativeSign where the negative sign is
                // "-".
                if (m_xCharFormat == CharFormat.Numeric)
                    return true;

                if (m_xCharFormat == CharFormat.Custom)
                {
                    string exCharSet = this.ExpandedCustomCharSet;
                    foreach (char c in exCharSet.ToCharArray())
                    {
                        if (!char.IsNumber(c))
                        {
                            return false;
                        }
                    }
                    return true;
                }

                return false;
            }
        }

        public char Literal
        {
            get { return m_cLiteral; }
            set { m_cLiteral = value; }
        }

        #endregion

        #region Constructors/Destructors
        public CharSpec()
        {
        }

        public CharSpec(char xChar)
        {
            m_xCharFormat = CharFormat.Literal;
            m_cLiteral = xChar;
        }

        public CharSpec(CTextBox xbox)
        {
            // Each listed box type maps to its SetCharFmt letter; Unicode and any other type
            // become Custom with the box's CustomCharset.
            switch (xbox.Type)
            {
                case CTextBoxType.Alpha:
                    {
                        this.SetCharFmt('A');   //SetCharFormat
                    }
                    break;
                case CTextBoxType.AlphaExt:
                    {
                        this.SetCharFmt('a');   //SetCharFormat
                    }
                    break;
                case CTextBoxType.AlphaExtNumeric:
                    {
                        this.SetCharFmt('x');   //SetCharFormat
                    }
                    break;
                case CTextBoxType.AlphaNumeric:
                    {
                        this.SetCharFmt('X');   //SetCharFormat
                    }
                    break;
                case CTextBoxType.Numeric:
                    {
                        this.SetCharFmt('N');  //SetCharFormat
                    }
                    break;
                case CTextBoxType.NumericExt:
                    {
                        this.SetCharFmt('n');  //SetCharFormat
                    }
                    break;
                default:
                    {
                        m_xCharFormat = CharFormat.Custom;
                        m_strCustomCharSet = xbox.CustomCharset;
                    }
                    break;
            }
        }

        #endregion

        public void SetCharFmt(char xChar)
        {
            // Upper-case letters give the plain formats and lower-case letters the extended ones,
            // each with its charset in range notation. Any other character becomes a Literal and
            // leaves the charset untouched.
            if (xChar == 'A')
            {
                m_xCharFormat = CharFormat.Alpha;
                m_strCustomCharSet = "A-Z";
                return;
            }
            else if (xChar == 'N')
            {
                m_xCharFormat = CharFormat.Numeric;
                m_strCustomCharSet = "0-9";
                return;
            }
            else if (xChar == 'X')
            {
                m_xCharFormat = CharFormat.Alphanumeric;
                m_strCustomCharSet = "A-Z0-9";
                return;
            }
            else if (xChar == 'a')
            {
                m_xCharFormat = CharFormat.AlphaExt;
                // The dash in this set is written as an escaped dash, so expansion keeps it as a
                // literal character.
                m_strCustomCharSet = "A-Z!#$%&\'()*+,\\-_./:;<=>?@[\\]^{}~€¢£¥§×\"µ±÷|";
                return;
            }
            else if (xChar == 'n')
            {
                m_xCharFormat = CharFormat.NumericExt;
                m_strCustomCharSet = "0-9!#$%&\'()*+,\\-_./:;<=>?@[\\]^{}~€¢£¥§×\"µ±÷|";
                return;
            }
            else if (xChar == 'x')
            {
                m_xCharFormat = CharFormat.AlphaExtNumeric;
                m_strCustomCharSet = "A-Z0-9!#$%&\'()*+,\\-_./:;<=>?@[\\]^{}~€¢£¥§×\"µ±÷|";
                return;
            }
            else
            {
                m_xCharFormat = CharFormat.Literal;
                m_cLiteral = xChar;
            }
        }

        internal static void AddCharSpecs(ref ArrayList xary, ref CharSpec xcs, int n)
        {
            // Appends n separate CharSpec objects copied from xcs; an n of zero adds nothing.
            for (int i = 0; i < n; i++)
            {
                CharSpec xCharSpec = new CharSpec();
                xCharSpec.CharFmt = xcs.CharFmt;
                xCharSpec.CustomCharSet = xcs.CustomCharSet;
                xCharSpec.Literal = xcs.Literal;
                xary.Add(xCharSpec);
            }
        }

        //FIRE43318
        public static ArrayList GetCharSpecs(string strOriginalTemplate)
        {
            // Reads the template left to right. A run of digits is a repeat count for the next
            // specifier or bracket group. A SetCharFmt letter adds that format, any other plain
            // character adds a literal, each character inside double quotes is a literal, and [..]
            // builds one Custom spec from its contents. For example, "3N-2[A-F]" gives three
            // Numeric specs, a literal '-', and two Custom specs with set "A-F", six in all.
            int i = 0;
            string strNum = null;
            bool bFoundNum = false;
            bool bInDQ = false;
            bool bInBrackets = false;
            int nLoopCount = 0;
            CharSpec xCsCurrent = null;

            ArrayList xArCharSpec = new ArrayList();

            bInDQ = false; bFoundNum = false; 
            bInBrackets = false; 

            for (i = 0; i < strOriginalTemplate.Length; i++)
            {
                if (nLoopCount > 100)
                {
                    // infinit loop break
                    ArithmeticException xex = 
                        new ArithmeticException();
                    throw (xex);
                }

                char cc = strOriginalTemplate[i];

                // A quote toggles literal mode outside brackets; inside brackets it is just
                // another character of the custom set.
                if (cc == '\"') //DOUBLE QUOTE
                {
                    if (!bInBrackets)
                        bInDQ = !bInDQ;
                    else
                    {
                        xCsCurrent.CustomCharSet += cc.ToString();
                    }
                    continue;
                }

                // Outside quotes an opening bracket starts a new Custom spec; inside quotes it is
                // a literal.
                if (cc == '[')
                {
                    if (!bInDQ)
                    {
                        bInBrackets = true;
                        xCsCurrent = new CharSpec();
                        xCsCurrent.CharFmt = CharSpec.CharFormat.Custom;
                        continue;
                    }
                    else
                    {
                        xArCharSpec.Add(
                            new CharSpec(cc));
                        continue;
                    }
                }

                if (cc == ']')
                {
                    if (!bInDQ)
                    {
                        // A closing bracket with no open group is dropped. Otherwise the group is
                        // added, repeated when a count came before it.
                        if (bInBrackets)
                        {
                            bInBrackets = false;
                            if (bFoundNum)
                            {
                                bFoundNum = false;

                                AddCharSpecs(ref xArCharSpec,
                                    ref xCsCurrent, Int32.Parse(strNum));

                                strNum = "";
                                continue;
                            }
                            else
                            {
                                xArCharSpec.Add(xCsCurrent);
                                continue;
                            }
                        }
                        continue;
                    }
                    else
                    {
                        xArCharSpec.Add(new CharSpec(cc));
                        continue;
                    }
                }


                // Inside brackets every character, digits included, goes into the custom set.
                if (bInBrackets)
                {
                    //Add it to the CharSet.
                    xCsCurrent.CustomCharSet += cc.ToString();
                    continue;
                }

                if (char.IsNumber(cc))
                {
                    // Digits outside quotes accumulate, so "12A" means twelve Alpha specs; inside
                    // quotes a digit is a literal.
                    if (!bInDQ)
                    {
                        bFoundNum = true;
                        strNum += cc.ToString();
                    }
                    else
                    {
                        xArCharSpec.Add(new CharSpec(cc));
                    }
                    continue;
                }

                if (bInDQ)
                {
                    xArCharSpec.Add(new CharSpec(cc));
                    continue;
                }

                xCsCurrent = new CharSpec();

                // First See if one of the standard formats has been passed in  
                xCsCurrent.SetCharFmt(cc);

                // A pending count is used here and then cleared. A count at the very end of the
                // template, with nothing after it, adds no spec.
                if (bFoundNum)
                {
                    bFoundNum = false;

                    AddCharSpecs(ref xArCharSpec,
                        ref xCsCurrent, Int32.Parse(strNum));

                    strNum = "";
                }
                else
                    xArCharSpec.Add(xCsCurrent);

            }
            return xArCharSpec;
        }  
    }
}
