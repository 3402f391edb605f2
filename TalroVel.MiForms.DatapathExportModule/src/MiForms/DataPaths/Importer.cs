/*
 * Expands placeholder tokens in a configured path, then reads a CSV file whose first line names
 * the columns and turns each later line into a list of values ordered by a data path's maps.
 * CSVImporter.ImportFromCSV resolves the file name through the base ExpandPath, may impersonate a
 * Windows account taken from the data path for the read, splits lines with SplitString, and
 * matches header names to each map's CustField. The impersonation context lives in the wic field:
 * startImpersonation sets it, and stopImpersonation undoes it on each return path after the
 * attempt. The per-line lists are collected into one ArrayList for the caller.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;

namespace TalroVel.MiForms.DataPaths
{
    /// <summary>
    /// Base class for import routines
    /// </summary>
    public class Importer
    {
        /// <summary>
        /// Substitutions run in a fixed order: folder tokens, then the session descriptor, the
        /// first session's ID and one date token. After that, creation of the containing folder is
        /// attempted. Each token is matched by String.Replace, which is case-sensitive.
        /// </summary>
        protected static string ExpandPath(Form xForm,string strPath)
        {
            string strNewPath = strPath;
            // Each "[DIR:...]" token becomes the full path of a special folder. A token written in
            // another case, such as "[dir:csidl_appdata]", is left in the path unchanged.
            strNewPath = strNewPath.Replace("[DIR:CSIDL_APPDATA]", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_COMMON_APPDATA]", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_COMMON_PROGRAMS]", Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_COOKIES]", Environment.GetFolderPath(Environment.SpecialFolder.Cookies));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_DESKTOP]", Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_COMMON_FAVORITES]", Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_HISTORY]", Environment.GetFolderPath(Environment.SpecialFolder.History));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_INTERNET_CACHE]", Environment.GetFolderPath(Environment.SpecialFolder.InternetCache));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_LOCAL_APPDATA]", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_MYMUSIC]", Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_MYPICTURES]", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_PERSONAL]", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_PROGRAM_FILES]", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_PROGRAMS]", Environment.GetFolderPath(Environment.SpecialFolder.Programs));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_RECENT]", Environment.GetFolderPath(Environment.SpecialFolder.Recent));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_SENDTO]", Environment.GetFolderPath(Environment.SpecialFolder.SendTo));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_STARTMENU]", Environment.GetFolderPath(Environment.SpecialFolder.StartMenu));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_STARTUP]", Environment.GetFolderPath(Environment.SpecialFolder.Startup));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_SYSTEM]", Environment.GetFolderPath(Environment.SpecialFolder.System));
            strNewPath = strNewPath.Replace("[DIR:CSIDL_TEMPLATES]", Environment.GetFolderPath(Environment.SpecialFolder.Templates));


            strNewPath = strNewPath.Replace("[DESCRIPTOR]", xForm.GetSessionDescriptor());
            // "[SESSIONID]" is expanded only when the form has at least one session entry, and
            // then from the first entry. With no sessions the token text stays in the path.
            if (xForm.SessionData.Count > 0)
            {
                SessionData sd = (SessionData)xForm.SessionData[0];
                strNewPath = strNewPath.Replace("[SESSIONID]", sd.SessionID);
            }
            // Only the first "[DATE-...]" token is expanded. A "[DATE-" with no closing "]" makes
            // iEnd -1, and Substring then throws.
            int iPostion = strNewPath.IndexOf("[DATE-", StringComparison.OrdinalIgnoreCase);
            if (iPostion > -1)
            {
                // The search starts at the token's own position, so the "]" found is the one that
                // closes this token and not an earlier bracket in the path.
                int iEnd = strNewPath.IndexOf("]", iPostion, StringComparison.OrdinalIgnoreCase);
                // For example, "[DATE-%Y%m%d]" at 5 Mar 2024 becomes "20240305". %U, %w, %W and %Z
                // expand to nothing.
                string dateFormat = strNewPath.Substring(iPostion, iEnd - iPostion + 1);
                // format starts as the whole token, brackets included. The codes are replaced
                // inside it, then the "[DATE-" prefix and the "]" are stripped to leave only the
                // expanded text.
                string format = dateFormat;
                DateTime dt = DateTime.Now;
                format = format.Replace("%a", dt.ToString("ddd"));
                format = format.Replace("%A", dt.ToString("dddd"));
                format = format.Replace("%b", dt.ToString("MMM"));
                format = format.Replace("%B", dt.ToString("MMMM"));
                format = format.Replace("%d", dt.ToString("dd"));
                format = format.Replace("%H", dt.ToString("HH"));
                format = format.Replace("%I", dt.ToString("hh"));
                // Day of year is written without zero padding. For example, 5 Feb gives "36" (31 +
                // 5), not "036".
                format = format.Replace("%j", dt.DayOfYear.ToString());
                format = format.Replace("%m", dt.ToString("MM"));
                format = format.Replace("%M", dt.ToString("mm"));
                // The AM/PM marker comes from the 24-hour value: hours 0 to 11 give "AM" and 12 to
                // 23 give "PM". This text is fixed and does not follow the culture.
                format = format.Replace("%p", dt.Hour < 12 ? "AM" : "PM");
                format = format.Replace("%S", dt.ToString("ss"));
                format = format.Replace("%U", "");
                format = format.Replace("%w", "");
                format = format.Replace("%W", "");
                format = format.Replace("%y", dt.ToString("yy"));
                format = format.Replace("%Y", dt.ToString("yyyy"));
                format = format.Replace("%Z", "");
                // "%%" is replaced only after the other codes, so a "%%d" has already had its "%d"
                // replaced by the day.
                format = format.Replace("%%", "%");
                format = format.Replace("[DATE-", "");
                format = format.Replace("]", "");
                // Every occurrence of this exact token text is replaced, so a repeated identical
                // token expands everywhere. A second date token with a different format stays
                // unexpanded.
                strNewPath = strNewPath.Replace(dateFormat, format);
            }
            try
            {
                // This creates the folder above the file. A path with no backslash, or any other
                // failure, is ignored by the empty catch.
                Directory.CreateDirectory(strNewPath.Substring(0, strNewPath.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase)));
            }
            catch
            {

            }
            return strNewPath;
        }
    }

    /// <summary>
    /// Import form data from a csv file
    /// </summary>
    public class CSVImporter : Importer
    {
        #region Impersonation
        [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);
        System.Security.Principal.WindowsImpersonationContext wic = null;
        #endregion

        /// <summary>
        /// This text is read once per instance and is used as the value for a data map whose column
        /// is missing or whose row is too short. It can be replaced through
        /// InvalidPicklistValidText.
        /// </summary>
        string strPicklistValueIsInvalid = DataPathExportModule.rm.GetString("Picklist_value_is_invalid");

        public CSVImporter() : base() { }

        public string InvalidPicklistValidText
        {
            get { return strPicklistValueIsInvalid; }
            set { strPicklistValueIsInvalid = value; }
        }

        /// <summary>
        /// Splits one line on commas outside quotes. A doubled quote inside a quoted field becomes
        /// one quote, and each field is trimmed. A trailing empty field is kept: "a,b," gives
        /// [a, b, ""], and "a,,b" gives [a, "", b]. An empty line gives no fields.
        /// </summary>
        private static string[] SplitString(string strInput)
        {
            // RFC 4180 Compliant
            ArrayList al = new ArrayList();

            bool InsideQuote = false;
            StringBuilder sbToken = new StringBuilder();

            // Outside quotes, a comma closes the current field and a quote switches to quoted mode
            // without being kept. A quote can open in the middle of a field. For example, ab"c,d"
            // yields the single field "abc,d", because the comma falls inside the quotes.
            for (int cx = 0; cx < strInput.Length; cx++)
            {
                char ch = strInput[cx];
                if (InsideQuote)
                {
                    if (ch == '"')
                    {
                        // A quote as the last character simply closes the field. Checking this
                        // first keeps the look-ahead at strInput[cx + 1] from reading past the
                        // end.
                        if (cx == strInput.Length - 1)
                        {
                            InsideQuote = false;
                        }
                        else if (strInput[cx + 1] == '"')
                        {
                            sbToken.Append(ch);
                            // This skips the second quote of a doubled pair, so that it does not
                            // reopen or close quoted mode.
                            cx++;
                        }
                        else
                        {
                            InsideQuote = false;
                        }
                    }
                    else
                    {
                        sbToken.Append(ch);
                    }
                }
                else
                {
                    if (ch == ',')
                    {
                        al.Add(sbToken.ToString());
                        sbToken = new StringBuilder();
                    }
                    else if (ch == '"')
                    {
                        InsideQuote = true;
                    }
                    else
                    {
                        sbToken.Append(ch);
                    }
                }
            }

            if (sbToken.Length > 0 || strInput.Length > 0)
            {
                al.Add(sbToken.ToString());
            }
           
            string[] retvals = new string[al.Count];
            for (int ix = 0; ix < al.Count; ix++)
            {
                // Trimming happens after unquoting, so spaces inside the quotes are lost too. For
                // example, " " a " " gives "a".
                retvals[ix] = ((string)al[ix]).Trim();
            }

            return retvals;
        }

        public ArrayList ImportFromCSV(Form xForm, CSVDataPath xDataPath)
        {
            bool bPicklistContainsInvalidData = false;
            // This overload discards the invalid-data flag for callers that only need the rows.
            return ImportFromCSV(xForm, xDataPath, ref bPicklistContainsInvalidData);
        }

        /// <summary>
        /// The first line is read as the header. Each later line becomes a list with one value per
        /// data map, in DataMaps order, matched to header names without regard to case. A missing
        /// column or short row yields the invalid-picklist text plus the line number. Only a short
        /// row sets the out flag. Returns null if the file is absent or reading fails.
        /// </summary>
        public ArrayList ImportFromCSV(Form xForm, CSVDataPath xDataPath, ref bool bPicklistContainsInvalidData)
        {
            bool bContainsInvalidData = false;
            // Impersonation is attempted only when a user name is configured. The domain and
            // password are passed to the logon exactly as stored on the data path.
            if (!String.IsNullOrEmpty(xDataPath.ImpersonationUsername))
            {
                string username = xDataPath.ImpersonationUsername;
                string domain = xDataPath.ImpersonationDomain;
                string password = xDataPath.ImpersonationPassword;
                // If the logon fails, the file is still read under the current account.
                if (!startImpersonation(username, domain, password))
                {
                    System.Console.WriteLine("Impersonation failed.");
                }
            }
            ArrayList xResults = new ArrayList();
            string strFileName = "";
            // The path is expanded after impersonation begins. When the logon succeeded, the
            // folder creation inside ExpandPath therefore runs under the impersonated account.
            strFileName = ExpandPath(xForm, xDataPath.FileName);
            if (File.Exists(strFileName) == false)
            {
                stopImpersonation();
                return null;
            }
            try
            {
                // Counting starts at 1 for the header line and goes up once per line read, so the
                // first data line is reported as record 2 in placeholder values.
                int iCurrentRecord = 1;
                TextReader xReader = File.OpenText(strFileName);
                string strImportLine = "";
                strImportLine = xReader.ReadLine();

                bool bIsFirstLine = true;
                string strColumns = "";
                string[] xColumnNames = null;
                // For an empty file the first ReadLine returns null, so the loop never runs and an
                // empty list is returned with the flag cleared.
                while (strImportLine != null)
                {
                    if (bIsFirstLine)
                    {
                        strColumns = strImportLine;
                        // The header is split once, and every later line is matched against these
                        // names by index.
                        xColumnNames = SplitString(strColumns);
                        bIsFirstLine = false;
                    }
                    else
                    {
                        ArrayList xList = new ArrayList();
                        string[] xValues = SplitString(strImportLine);
                        // Values are gathered per data map, so each list follows DataMaps order
                        // whatever the column order in the file. For example, with header
                        // "Name,Age", a map with CustField "age" and the line "Bob", the matched
                        // index 1 is beyond the one value, so "<invalid text> - 2" is added and
                        // the flag is set.
                        foreach (DataMap xDataMap in xDataPath.DataMaps)
                        {
                            bool bFound = false;
                            for (int i = 0; i < xColumnNames.Length; i++)
                            {
                                // Each column whose name matches adds an entry. A header that
                                // repeats a name, ignoring case, therefore adds more than one
                                // value for a single map.
                                if (String.Compare(xColumnNames[i], xDataMap.CustField, true) == 0)
                                {
                                    if (xValues.Length > i)
                                        xList.Add(xValues[i]);
                                    else
                                    {
                                        xList.Add(strPicklistValueIsInvalid + " - " + iCurrentRecord.ToString());
                                        bContainsInvalidData = true;
                                    }
                                    bFound = true;
                                }
                            }
                            // A column absent from the header adds the same placeholder text but
                            // does not set the invalid-data flag.
                            if (!bFound)
                                xList.Add(strPicklistValueIsInvalid + " - " + iCurrentRecord.ToString());
                        }
                        xResults.Add(xList);
                    }
                    strImportLine = xReader.ReadLine();
                    iCurrentRecord++;
                }
                xReader.Close();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                // On an exception, the reader is not closed and the out flag is left unchanged.
                return null;
            }
            finally
            {
                stopImpersonation();
            }
            // The flag is written back only after the whole file has been read without an
            // exception.
            bPicklistContainsInvalidData = bContainsInvalidData;
            return xResults;
        }

        /// <summary>
        /// Performs an interactive logon and impersonates the resulting token until
        /// stopImpersonation runs. The token handle is not closed here.
        /// </summary>
        private bool startImpersonation(string username, string domain, string password)
        {
            IntPtr accessToken = new System.IntPtr(0);
            // Logon type 2 requests an interactive logon through the default provider. On success,
            // accessToken receives the token handle used for impersonation below.
            bool loggedOn = LogonUser(
                    username,
                    domain,
                    password,
                    2 /*LOGON32_LOGON_INTERACTIVE*/, // type of logon operation,
                    0 /*LOGON32_PROVIDER_DEFAULT*/, // which logon provider
                    ref accessToken);
            if (loggedOn)
            {

                System.Security.Principal.WindowsIdentity wi = new System.Security.Principal.WindowsIdentity(accessToken);
                // The impersonation context is kept in wic until stopImpersonation calls Undo on
                // it.
                wic = wi.Impersonate();

            }

            return loggedOn;
        }

        private bool stopImpersonation()
        {
            try
            {
                // This returns false only when Undo throws. When no impersonation was started, wic
                // is null and it returns true without doing anything.
                if (wic != null)
                    wic.Undo();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
