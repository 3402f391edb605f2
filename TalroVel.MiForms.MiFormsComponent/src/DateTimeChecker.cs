/*
 * Checks a date/time string laid out character by character like its format, for example
 * "03/15/2008" against "MM/dd/yyyy". The constructor runs the check at once, and the properties
 * only report the results: whether the value forms a real DateTime, whether input stops part-way,
 * and whether the format has date or time tokens. Each token's text is cut from the input at the
 * index where that token appears in the format and is turned into a number by
 * ProcessDateTimeToken. The numbers are then combined into one DateTime.
 */
using System;

namespace TalroVel.MiForms
{
    internal class DateTimeChecker
    {
        #region Fields

        private string _strDateTime;
        private string _strFormat;
        private DateTime _xDateTime;

        private bool _bValid;
        private bool _bIsIncomplete;
        private bool _bDateTokens;
        private bool _bTimeTokens;

        #endregion

        #region Properties

        public string DateTimeString
        {
            get 
            {
                // A valid, non-empty input is rebuilt from the parsed value, so " 3/15/2008" with
                // "MM/dd/yyyy" comes back with the month as "03"; otherwise the raw input is
                // returned.
                if (_bValid && !String.IsNullOrEmpty(_strDateTime))
                    return _xDateTime.ToString(_strFormat);
                else
                    return _strDateTime;
            }
        }

        public string Format
        {
            get { return _strFormat; }
        }

        public DateTime DateTimeValue
        {
            get { return _xDateTime; }
        }

        public bool Valid
        {
            get { return _bValid; }
        }

        public bool IsIncomplete
        {
            get { return _bIsIncomplete; }
        }

        public bool DateTokens
        {
            get { return _bDateTokens; }
        }

        public bool TimeTokens
        {
            get { return _bTimeTokens; }
        }
        #endregion

        public DateTimeChecker(string strDateTime, string strFormat)
        {
            _strDateTime = strDateTime;
            _strFormat = strFormat;
            CheckDateTime();
        }

        private void CheckDateTime()
        {
            // Empty input is valid and complete, and only the format is scanned to set the date
            // and time flags.
            if (String.IsNullOrEmpty(_strDateTime))
            {
                if (_strFormat.IndexOf("MM", StringComparison.Ordinal) > -1 ||
                   _strFormat.IndexOf("dd", StringComparison.Ordinal) > -1 ||
                   _strFormat.IndexOf("yy", StringComparison.Ordinal) > -1)
                {
                    _bDateTokens = true;
                }

                if (_strFormat.IndexOf("HH", StringComparison.Ordinal) > -1 ||
                    _strFormat.IndexOf("mm", StringComparison.Ordinal) > -1 ||
                    _strFormat.IndexOf("ss", StringComparison.Ordinal) > -1)
                {
                    _bTimeTokens = true;
                }

                _bValid = true;
                _bIsIncomplete = false;
                return;
            }

            try
            {
                bool bGoodDateTime = true;
                _bDateTokens = false;
                _bTimeTokens = false;
                _bIsIncomplete = false;

                int nMonth = 0;
                int nDay = 0;
                int nYear = 0;
                int nHour = 0;
                int nMinute = 0;
                int nSecond = 0;

                int nTokenLocation = 0;
                string strToken = "";

                int nMaxFilledField = -1;
                int nMinEmptyField = -1;

                bool bMissingDigits = false;

                // A missing month or day defaults to 1 and a missing year to the current one, so
                // "02/29" with "MM/dd" is valid only in a leap year.
                nTokenLocation = _strFormat.IndexOf("MM");
                if (nTokenLocation > -1)
                {
                    // Substring throws when the input is shorter than the token's position in the
                    // format requires; the outer catch then marks the input invalid.
                    strToken = _strDateTime.Substring(nTokenLocation, 2);
                    ProcessDateTimeToken(ref strToken,
                        ref bMissingDigits, ref nMonth, nTokenLocation,
                        ref nMaxFilledField, ref nMinEmptyField);
                    _bDateTokens = true;
                }
                else
                    nMonth = 1;

                nTokenLocation = _strFormat.IndexOf("dd");
                if (nTokenLocation > -1)
                {
                    strToken = _strDateTime.Substring(nTokenLocation, 2);
                    ProcessDateTimeToken(ref strToken,
                        ref bMissingDigits, ref nDay, nTokenLocation,
                        ref nMaxFilledField, ref nMinEmptyField);
                    _bDateTokens = true;
                }
                else
                    nDay = 1;

                // yyyy is tried before yy because yy is also found inside yyyy.
                nTokenLocation = _strFormat.IndexOf("yyyy");
                if (nTokenLocation > -1)
                {
                    strToken = _strDateTime.Substring(nTokenLocation, 4);
                    ProcessDateTimeToken(ref strToken,
                        ref bMissingDigits, ref nYear, nTokenLocation,
                        ref nMaxFilledField, ref nMinEmptyField);
                    // A four-wide year holding one or two characters, such as "08  ", is treated
                    // as a two-digit year.
                    if (strToken.Trim().Length < 3)
                    {
                        nYear = ProcessShortYear(nYear);
                    }
                    // Using four-digit years here.
                    _bDateTokens = true;
                }
                else
                {
                    nTokenLocation = _strFormat.IndexOf("yy");
                    if (nTokenLocation > -1)
                    {
                        strToken = _strDateTime.Substring(nTokenLocation, 2);
                        ProcessDateTimeToken(ref strToken,
                            ref bMissingDigits, ref nYear, nTokenLocation,
                            ref nMaxFilledField, ref nMinEmptyField);
                        nYear = ProcessShortYear(nYear);
                        _bDateTokens = true;
                    }
                    else
                    {
                        nYear = DateTime.Now.Year;
                    }
                }
                // Hour, minute and second stay 0 when their tokens are absent.
                nTokenLocation = _strFormat.IndexOf("HH");
                if (nTokenLocation > -1)
                {
                    strToken = _strDateTime.Substring(nTokenLocation, 2);
                    ProcessDateTimeToken(ref strToken,
                        ref bMissingDigits, ref nHour, nTokenLocation,
                        ref nMaxFilledField, ref nMinEmptyField);
                    //Using 24hour time here
                    _bTimeTokens = true;
                }
                nTokenLocation = _strFormat.IndexOf("mm");
                if (nTokenLocation > -1)
                {
                    strToken = _strDateTime.Substring(nTokenLocation, 2);
                    ProcessDateTimeToken(ref strToken,
                        ref bMissingDigits, ref nMinute, nTokenLocation,
                        ref nMaxFilledField, ref nMinEmptyField);
                    _bTimeTokens = true;
                }
                nTokenLocation = _strFormat.IndexOf("ss");
                if (nTokenLocation > -1)
                {
                    strToken = _strDateTime.Substring(nTokenLocation, 2);
                    ProcessDateTimeToken(ref strToken,
                        ref bMissingDigits, ref nSecond, nTokenLocation,
                        ref nMaxFilledField, ref nMinEmptyField);
                    _bTimeTokens = true;
                }

                // Input counts as complete when the rightmost filled token lies past the leftmost
                // blank one, or when no token is blank, because nMinEmptyField then stays -1. With
                // "MM/dd/yyyy", "03/15/    " has filled offsets 0 and 3 and a blank one at 6;
                // since 3 is not greater than 6, it is incomplete. "  /15/2008" has a blank offset
                // 0 and a filled offset 6, so it is not.
                if (nMaxFilledField > nMinEmptyField)
                {
                    _bIsIncomplete = false;
                }
                else
                {
                    _bIsIncomplete = true;
                }
                
                try
                {
                    // A time-only format is given the date 1/1/1 so the DateTime can be built;
                    // when date tokens exist, the defaults above stay.
                    if (_bTimeTokens && !_bDateTokens)
                    {
                        nYear = 1;
                        nMonth = 1;
                        nDay = 1;
                    }
                    // A -1 from a blank or non-numeric token, or an impossible combination such as
                    // 31 February, makes this constructor throw.
                    _xDateTime = new DateTime(nYear, nMonth, nDay, nHour, 
                        nMinute, nSecond);
                }
                catch
                {
                    //Put in some garbage so conversion later doesn't fail
                    //Even though we have an invalid date-time
                    _xDateTime = DateTime.MinValue;
                    bGoodDateTime = false;
                }

                // A format with no known tokens never counts as valid and is not reported as
                // incomplete.
                if (!_bDateTokens && !_bTimeTokens)
                {
                    bGoodDateTime = false;
                    _bIsIncomplete = false;
                }

                _bValid = bGoodDateTime;
            }
            catch (Exception)
            {
                _bValid = false;
            }
        }

        private static int ProcessShortYear(int nYear)
        {
            // A negative year, such as the -1 marker, passes straight through so the DateTime
            // build fails.
            if (nYear < 0)
                return -1;

            // Parsing "01/01/yy" lets the current culture's two-digit-year rule pick the century;
            // with a maximum of 2029, for example, 8 becomes 2008 and 45 becomes 1945. A failure
            // is logged and returns -1.
            string inputYear = "01/01/" + nYear.ToString("00");

            try
            {
                DateTime tempDate = DateTime.ParseExact(inputYear,
                    "MM/dd/yy", null);

                return tempDate.Year;
            }
            catch (Exception ex)
            {
                Globals.LogException(ex);
                return -1;
            }
        }


        /// <summary>
        /// Sets nVal to -1 when the token is blank or not a number. That value makes the later
        /// DateTime construction fail, so the input is marked invalid.
        /// </summary>
        private static void ProcessDateTimeToken(ref string strTok,
                                                  ref bool bIsMissingDigits,
                                                  ref int nVal,
                                                  int offset,
                                                  ref int nMaxFilled,
                                                  ref int nMinEmpty)
        {
            nVal = -1; //Assume we're garbage
            
            // Blank tokens lower nMinEmpty to the smallest blank offset, and filled ones raise
            // nMaxFilled to the largest filled offset; CheckDateTime compares the two to set
            // IsIncomplete.
            if (strTok.Trim().Length == 0)
            {
                if (nMinEmpty == -1 || offset < nMinEmpty)
                    nMinEmpty = offset;
            }
            else if (offset > nMaxFilled)
            {
                nMaxFilled = offset;
            }

            //Just a space inside doesn't count because we could have Total Blank
            //March 2008 = " 3/2008" For example.
            if (strTok.IndexOf(' ', 0) > -1)
                bIsMissingDigits = true;

            strTok = strTok.Trim();
            
            if (String.IsNullOrEmpty(strTok))
                return;

            try
            {
                // Text such as "1a" makes Convert.ToInt32 throw, and the catch leaves -1.
                nVal = Convert.ToInt32(strTok);
            }
            catch
            {
                //Garbage
                nVal = -1;
            }
        }
    }
}
