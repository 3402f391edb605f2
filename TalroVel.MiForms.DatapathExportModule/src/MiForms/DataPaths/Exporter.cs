/*
 * Resolves export file paths for a completed form and reads the form values that exports map to
 * columns. ExpandPath is the entry point. When an advanced path or file name is configured, it
 * defers to ExpandAdvancedPath, which expands form, user, date and control tokens through
 * ExpandAdvancedSubstitutions. Otherwise it expands special-folder, session and strftime-style
 * date tokens in the plain path and records the result on the ExportResult. Form-derived values
 * pass through RemoveInvalidChars so they cannot add path separators. GetDataMapValue resolves a
 * column value from a designer constant, from session metadata through GetMetaValue, or from a
 * named control.
 */
using System;
using System.IO;
using TalroVel.MiForms;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using log4net;

namespace TalroVel.MiForms.DataPaths
{
    public class Exporter
    {
        /// <summary>
        /// Only code in this assembly, such as the public FileExporter constructor, can create
        /// instances.
        /// </summary>
        internal Exporter()
        { }

        /// <summary>
        /// Replaces newline and each character that Windows forbids in file names (\ / : * ? " &lt;
        /// &gt; |) with replacement, so the value fits in a single path segment. With replacement
        /// "-", underscores also become dashes, so "a_b:c" becomes "a-b-c"; with the default "_" it
        /// becomes "a_b_c".
        /// </summary>
        protected static string RemoveInvalidChars(string strBase, string replacement = "_")
        {
            string strResult = strBase;
            strResult = strResult.Replace("\\", replacement);
            strResult = strResult.Replace("/", replacement);
            strResult = strResult.Replace(":", replacement);
            strResult = strResult.Replace("*", replacement);
            strResult = strResult.Replace("?", replacement);
            strResult = strResult.Replace("\"", replacement);
            strResult = strResult.Replace("<", replacement);
            strResult = strResult.Replace(">", replacement);
            strResult = strResult.Replace("|", replacement);
            strResult = strResult.Replace("\n", replacement);
            if (replacement == "-") strResult = strResult.Replace("_", replacement);
            return strResult;
        }

        /// <summary>
        /// Sanitizes one substituted value for use as a directory segment. Null or empty is
        /// returned unchanged, so its token is replaced by nothing. A value made only of dots and
        /// spaces, such as "..", has its dots turned into underscores ("__") so it is not read as a
        /// current or parent directory reference.
        /// </summary>
        private static string PathSegmentValue(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            string segment = RemoveInvalidChars(value);
            if (segment.Trim().Trim('.').Length == 0) segment = segment.Replace(".", "_");
            return segment;
        }

        /// <summary>
        /// When removeInvalidChars is false, each inserted value is sanitized on its own with
        /// PathSegmentValue, which leaves the separators written in the template intact; this is
        /// how directories are built. When true, values go in raw and the whole result is sanitized
        /// with "-" afterwards, which also turns template separators and underscores into dashes;
        /// this is how file names are built. "MMM" gives the culture's abbreviated month name.
        /// </summary>
        private string ExpandAdvancedSubstitutions(Form xForm, string originalString, bool removeInvalidChars)
        {
            DateTime dToday = DateTime.Now;

            originalString = originalString.Replace("[Completed Form Name]", removeInvalidChars ? xForm.GetSessionDescriptor() : PathSegmentValue(xForm.GetSessionDescriptor()));
            originalString = originalString.Replace("[User Name]", removeInvalidChars ? xForm.CurrentCredentials.Username : PathSegmentValue(xForm.CurrentCredentials.Username));
            originalString = originalString.Replace("[Form Name]", removeInvalidChars ? xForm.Name : PathSegmentValue(xForm.Name));
            originalString = originalString.Replace("[Date:Year]", dToday.ToString("yyyy"));
            originalString = originalString.Replace("[Date:Month]", dToday.ToString("MMM"));
            originalString = originalString.Replace("[Date:Day]", dToday.ToString("dd"));

            // Each control on each page is a token named "[ControlName]". These run after the
            // fixed tokens, so a control whose name matches a fixed token such as "Form Name"
            // finds nothing left to replace.
            foreach (FormPage xFormPage in xForm.Pages)
            {
                foreach (FormControl xControl in xFormPage.Controls)
                {
                    string fieldName = "[" + xControl.Name + "]";
                    originalString = originalString.Replace(fieldName, removeInvalidChars ? xControl.Value : PathSegmentValue(xControl.Value));
                }
            }

            if (removeInvalidChars) return RemoveInvalidChars(originalString, "-");
            else return originalString;
        }

        /// <summary>
        /// The directory template keeps its own separators, while the file name is flattened into
        /// one segment.
        /// </summary>
        private string ExpandAdvancedPath(Form xForm, string advancedPath, string advancedFileName, ref ExportResult xResult)
        {
            string exportPath = ExpandAdvancedSubstitutions(xForm, advancedPath, false);
            string exportFile = ExpandAdvancedSubstitutions(xForm, advancedFileName, true);

            // If we are NOT specifying an azure account, and we don't see a ':' in the advanced path for a drive, then the advanced path is relative
            if (string.IsNullOrEmpty(DataPathExportModule.AzureAccount) && exportPath.Contains(":") == false)
            {
                // Example: with DefaultPath "D:\Exports" and the template "Forms\[Form Name]" for
                // a form named Intake, this gives "D:\Exports\Forms\Intake". With an Azure account
                // set, the path stays relative and FileExporter uses it as a blob name.
                exportPath = System.IO.Path.Combine(DataPathExportModule.DefaultPath, exportPath);
            }

            // The file name has had \, / and : replaced, so Path.Combine always appends it under
            // exportPath and never treats it as a rooted path.
            return System.IO.Path.Combine(exportPath, exportFile);
        }

        /// <summary>
        /// Any non-empty advanced path or file name selects the advanced route, and strPath is then
        /// ignored. Otherwise strPath's tokens are expanded, its folder is created and the result
        /// is stored in xResult.ExpandedFilePath.
        /// </summary>
        protected string ExpandPath(Form xForm, string advancedPath, string advancedFileName, string strPath, ref ExportResult xResult)
        {
            if (!string.IsNullOrEmpty(advancedPath) || !string.IsNullOrEmpty(advancedFileName))
            {
                return ExpandAdvancedPath(xForm, advancedPath, advancedFileName, ref xResult);
            }

            string expandedPath = strPath;

            // Special-folder tokens expand to the current user's or the machine's folder paths.
            // These are the only substitutions here whose values may contain separators.
            expandedPath = expandedPath.Replace("[DIR:CSIDL_APPDATA]", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_PERSONAL]", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_PROGRAMS]", Environment.GetFolderPath(Environment.SpecialFolder.Programs));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_STARTMENU]", Environment.GetFolderPath(Environment.SpecialFolder.StartMenu));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_STARTUP]", Environment.GetFolderPath(Environment.SpecialFolder.Startup));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_COMMON_FAVORITES]", Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_COMMON_APPDATA]", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_COMMON_PROGRAMS]", Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_COOKIES]", Environment.GetFolderPath(Environment.SpecialFolder.Cookies));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_DESKTOP]", Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_HISTORY]", Environment.GetFolderPath(Environment.SpecialFolder.History));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_INTERNET_CACHE]", Environment.GetFolderPath(Environment.SpecialFolder.InternetCache));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_LOCAL_APPDATA]", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_MYMUSIC]", Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_MYPICTURES]", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_PROGRAM_FILES]", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_RECENT]", Environment.GetFolderPath(Environment.SpecialFolder.Recent));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_SENDTO]", Environment.GetFolderPath(Environment.SpecialFolder.SendTo));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_SYSTEM]", Environment.GetFolderPath(Environment.SpecialFolder.System));
            expandedPath = expandedPath.Replace("[DIR:CSIDL_TEMPLATES]", Environment.GetFolderPath(Environment.SpecialFolder.Templates));

            expandedPath = expandedPath.Replace("[DESCRIPTOR]", RemoveInvalidChars(xForm.GetSessionDescriptor()));
            // Session tokens come from the first session entry. [SESSIONID] becomes empty when
            // there is none, and [PENID] stays in the path literally when the first session or its
            // DeviceState is missing.
            SessionData sessionData = xForm.SessionData.Count > 0 ? (SessionData)xForm.SessionData[0] : null;
            expandedPath = expandedPath.Replace("[SESSIONID]", RemoveInvalidChars(GetSessionID(xForm)));
            if (sessionData != null && sessionData.DeviceState != null)
            {
                expandedPath = expandedPath.Replace("[PENID]", RemoveInvalidChars(sessionData.DeviceState.PadDeviceID));
            }

            // Only the first "[DATE-...]" token (found case-insensitively) is formatted, though
            // every exact copy of it is replaced at the end. The token must be closed by "]";
            // otherwise dirEndOffset is -1 and Substring throws.
            int dirOffset = expandedPath.IndexOf("[DATE-", StringComparison.OrdinalIgnoreCase);
            if (dirOffset > -1)
            {
                int dirEndOffset = expandedPath.IndexOf("]", dirOffset, StringComparison.OrdinalIgnoreCase);
                string dirString = expandedPath.Substring(dirOffset, dirEndOffset - dirOffset + 1);

                string formatString = dirString;
                DateTime dtNow = System.DateTime.Now;
                formatString = formatString.Replace("%a", dtNow.ToString("ddd"));
                formatString = formatString.Replace("%A", dtNow.ToString("dddd"));
                formatString = formatString.Replace("%b", dtNow.ToString("MMM"));
                formatString = formatString.Replace("%B", dtNow.ToString("MMMM"));
                formatString = formatString.Replace("%d", dtNow.ToString("dd"));
                formatString = formatString.Replace("%H", dtNow.ToString("HH"));
                formatString = formatString.Replace("%I", dtNow.ToString("hh"));
                // %j is the day of the year without padding, e.g. 5 rather than 005.
                formatString = formatString.Replace("%j", dtNow.DayOfYear.ToString());
                formatString = formatString.Replace("%m", dtNow.ToString("MM"));
                formatString = formatString.Replace("%M", dtNow.ToString("mm"));
                formatString = formatString.Replace("%p", dtNow.Hour < 12 ? "AM" : "PM");
                formatString = formatString.Replace("%S", dtNow.ToString("ss"));

                int iDateNum;
                System.Globalization.GregorianCalendar calender = new System.Globalization.GregorianCalendar();
                // CalendarWeekRule.FirstDay makes week 1 start on January 1, with each new week
                // starting on a Sunday for %U or on a Monday for %W; both are padded to two
                // digits.
                iDateNum = calender.GetWeekOfYear(dtNow, System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                formatString = formatString.Replace("%U", iDateNum.ToString("00"));
                formatString = formatString.Replace("%w", ((int)dtNow.DayOfWeek).ToString());
                iDateNum = calender.GetWeekOfYear(dtNow, System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Monday);
                formatString = formatString.Replace("%W", iDateNum.ToString("00"));
                formatString = formatString.Replace("%y", dtNow.ToString("yy"));
                formatString = formatString.Replace("%Y", dtNow.ToString("yyyy"));
                if (System.TimeZone.CurrentTimeZone.IsDaylightSavingTime(dtNow))
                {
                    formatString = formatString.Replace("%Z", System.TimeZone.CurrentTimeZone.DaylightName);
                }
                else
                {
                    formatString = formatString.Replace("%Z", System.TimeZone.CurrentTimeZone.StandardName);
                }
                TimeSpan tsLocTime = System.TimeZone.CurrentTimeZone.GetUtcOffset(dtNow);
                // %z packs the UTC offset as hours*100+minutes. For +05:30 this is 500+30=530,
                // written "0530"; for -03:30 it is -300-30=-330, written "-0330".
                int iLocTimeNum = tsLocTime.Hours * 100;
                iLocTimeNum += tsLocTime.Minutes;
                formatString = formatString.Replace("%z", iLocTimeNum.ToString("0000"));
                formatString = formatString.Replace("%%", "%");
                formatString = formatString.Replace("[DATE-", "");
                formatString = formatString.Replace("]", "");
                // The wrapper has been stripped, and RemoveInvalidChars turns characters such as
                // ":" into "_", so "[DATE-%H:%M]" yields e.g. "14_05".
                expandedPath = expandedPath.Replace(dirString, RemoveInvalidChars(formatString));
            }

            // create the directory if it does not exist
            try
            {
                if (!string.IsNullOrEmpty(expandedPath))
                {
                    // Creates everything before the last backslash. A path with no backslash makes
                    // Substring throw; that and any I/O error are swallowed, and the path is still
                    // recorded and returned.
                    System.IO.Directory.CreateDirectory(expandedPath.Substring(0, expandedPath.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase)));
                }
            }
            catch { }

            xResult.ExpandedFilePath = expandedPath;
            return expandedPath;
        }

        /// <summary>
        /// Returns the first session's ID, or "" when the form has no sessions.
        /// </summary>
        protected static string GetSessionID(Form xForm)
        {
            // If we are grabbing metadata fields, populate the reference to the session according to first/last
            SessionData tsdSessionData = null;
            if (xForm.SessionData.Count > 0)
            {
                tsdSessionData = (SessionData)xForm.SessionData[0];
                return tsdSessionData.SessionID;
            }

            return ("");
        }

        /// <summary>
        /// Field names are matched case-insensitively. Session ID and start time come from the
        /// first session; end, transmit and submitted times, device ID and submitting user come
        /// from the last, so with one session both refer to the same entry. MF:submitted_time
        /// returns the same value as MF:end_time. Unknown fields, no sessions or missing
        /// Credentials yield "".
        /// </summary>
        protected static string GetMetaValue(Form xForm, DataMap xDataMap)
        {
            // If we are grabbing metadata fields, populate the reference to the session according to first/last
            SessionData tsdSessionData = null;
            SessionData tsdLastSessionData = null;
            if (xForm.SessionData.Count > 0)
            {
                tsdSessionData = (SessionData)xForm.SessionData[0];
                tsdLastSessionData = (SessionData)xForm.SessionData[xForm.SessionData.Count - 1];
            }

            if (string.Compare(xDataMap.MiField, "MF:id_session", true) == 0)
            {
                if (tsdSessionData != null) return tsdSessionData.SessionID;
            }
            else if (string.Compare(xDataMap.MiField, "MF:start_time", true) == 0)
            {
                if (tsdSessionData != null) return DateTimeUtils.DateTimeToUnixTimestamp(tsdSessionData.StartTime).ToString();
            }
            else if (string.Compare(xDataMap.MiField, "MF:end_time", true) == 0)
            {
                if (tsdLastSessionData != null) return DateTimeUtils.DateTimeToUnixTimestamp(tsdLastSessionData.EndTime).ToString();
            }
            else if (string.Compare(xDataMap.MiField, "MF:transmit_time", true) == 0)
            {
                if (tsdLastSessionData != null) return DateTimeUtils.DateTimeToUnixTimestamp(tsdLastSessionData.TransmitTime).ToString();
            }
            else if (string.Compare(xDataMap.MiField, "MF:digitizer_id", true) == 0)
            {
                if (tsdLastSessionData != null && tsdLastSessionData.Credentials != null) return tsdLastSessionData.Credentials.DeviceID;
            }
            else if (string.Compare(xDataMap.MiField, "MF:submitting_user", true) == 0)
            {
                if (tsdLastSessionData != null && tsdLastSessionData.Credentials != null) return tsdLastSessionData.Credentials.Username;
            }
            else if (string.Compare(xDataMap.MiField, "MF:submitted_time", true) == 0)
            {
                if (tsdLastSessionData != null) return DateTimeUtils.DateTimeToUnixTimestamp(tsdLastSessionData.EndTime).ToString();
            }

            return ("");
        }

        /// <summary>
        /// Precedence: a non-empty designer value, then an "MF:" metadata field (the prefix must be
        /// at the start, any case), then the value of the control named by MiField. An unknown
        /// control yields "".
        /// </summary>
        protected string GetDataMapValue(Form xForm, DataMap xDataMap)
        {
            // If there is a designer value, just use the designer value
            if (!string.IsNullOrEmpty(xDataMap.DesignerValue))
            {
                return xDataMap.DesignerValue;
            }

            // Is this a metadata column?
            if (xDataMap.MiField.IndexOf("MF:", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return GetMetaValue(xForm, xDataMap);
            }

            // Default to page values
            FormControl xCurFormControl = xForm.GetFormControlByName(xDataMap.MiField);
            if (xCurFormControl == null)
            {
                return ("");
            }

            string outputValue = xCurFormControl.Value;
            // An empty Freeform control reports whether it holds ink, as "1" or "0", so a
            // drawing-only field still exports a value.
            if (string.IsNullOrEmpty(outputValue) && xCurFormControl is Freeform)
            {
                outputValue = xCurFormControl.HasInk() ? "1" : "0";
            }

            return (outputValue);
        }
    }
}
