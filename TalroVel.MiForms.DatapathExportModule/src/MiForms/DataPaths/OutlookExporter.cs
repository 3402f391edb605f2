/*
 * Turns a form's mapped field values into a new Outlook mail, task, appointment or contact item,
 * saves it and opens it for the user. Each Export method first calls BuildFieldHash, which fills
 * _xFieldHash with uppercased target-field names and their values. The method then copies the
 * non-empty entries onto the matching item properties, and the Get* helpers turn text such as
 * "High" or "Private" into Outlook enumeration values. The body takes a separate path: mail gets
 * HTML plus the image files from BuildHTMLImageList, and the other item types get RTF built by
 * RTFBuilder on a dedicated thread. After OutlookUtils writes the body, each method keeps the
 * item's EntryID, releases the item, reloads it by that ID, displays it and reports the outcome in
 * an ExportResult.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using TalroVel.MiForms;
using System.Runtime.InteropServices;
using System.Threading;
using TalroVel.MiForms.DataPaths;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace TalroVel.MiForms.DataPaths
{
    /// <summary>
    /// An exporter which sends data to a Microsoft Outlook folder.
    /// </summary>
    internal class OutlookExporter : Exporter
    {
        /// <summary>
        /// Lookup table for one export run. Keys are each data map's CustField in upper case, and
        /// values are what GetDataMapValue produced for the form. Every Export call replaces the
        /// table rather than clearing it, so values from an earlier export never carry over into
        /// the next item.
        /// </summary>
        private Hashtable _xFieldHash;

        /// <summary>
        /// Nothing is set up here; _xFieldHash stays null until an Export method calls
        /// BuildFieldHash.
        /// </summary>
        internal OutlookExporter()
        {
        }

        /// <summary>
        /// Builds the hashtable of fields.
        /// </summary>
        /// <param name="xForm"></param>
        /// <param name="xDataPath"></param>
        private void BuildFieldHash(Form xForm, DataPath xDataPath)
        {
            // build a hash table of the fields with the key being the CustField and the value being the mapped value
            _xFieldHash = new System.Collections.Hashtable();
            // Every data map in the path is read, including maps whose keys none of the Export
            // methods looks up; those entries are simply never used.
            foreach (DataMap map in xDataPath.DataMaps)
            {
                // Keys are uppercased so that a map named "Subject" is found by the "SUBJECT"
                // lookups. Hashtable.Add throws ArgumentException on a duplicate key, so two maps
                // such as "cc" and "CC" make this method throw. Each Export method calls this
                // outside its try block, so that exception reaches the caller rather than becoming
                // a failed ExportResult.
                _xFieldHash.Add(map.CustField.ToUpper(), GetDataMapValue(xForm, map));
            }
        }

        /// <summary>
        /// Build a list of all the images that need to be sent with the mail.
        /// </summary>
        /// <param name="xForm"></param>
        /// <param name="xDataPath"></param>
        /// <returns></returns>
        private static ArrayList BuildHTMLImageList(Form xForm, DataPath xDataPath)
        {
            // The list holds file paths, not bitmaps; each entry names a temporary image file that
            // is later handed to SaveHTMLMailMessage with the body text.
            ArrayList blobs = new ArrayList();
            // With no image maps the empty list returns at once, and no ImageMapExporter is
            // created.
            if (xDataPath.ImageMaps.Count < 1)
                return blobs;

            // One exporter instance serves every image map of this path.
            ImageMapExporter exporter = new ImageMapExporter(xForm);

            foreach (ImageMap map in xDataPath.ImageMaps)
            {
                // Only image maps whose CustField is exactly "BODY" are embedded. Unlike
                // BuildFieldHash, this comparison is case-sensitive, so a map named "Body" is
                // skipped.
                if (map.CustField == "BODY")
                {
                    // The bitmap exists only long enough to be written to disk; it is disposed
                    // right after Save, and only the file path is kept.
                    Bitmap imageBitmap = exporter.ExportImage(xForm, map, true, null);

                    // PNG is the fallback. If map.Format matches none of the five cases, the
                    // bitmap is still saved as PNG, but under the bare temporary name with no
                    // image extension appended.
                    ImageFormat imgFormat = ImageFormat.Png;
                    // GetTempFileName creates an empty file and returns its path. Each case below
                    // appends an extension, so the image goes to a second path such as
                    // "name.tmp.gif" beside that empty file.
                    string sTempFileName = Path.GetTempFileName();
                    switch(map.Format)
                    {
                        case ImageMapFormat.BMP:
                            sTempFileName = sTempFileName + ".bmp";
                            imgFormat = ImageFormat.Bmp;
                            break;
                        case ImageMapFormat.GIF:
                            sTempFileName = sTempFileName + ".gif";
                            imgFormat = ImageFormat.Gif;
                            break;
                        case ImageMapFormat.JPEG:
                            sTempFileName = sTempFileName + ".jpg";
                            imgFormat = ImageFormat.Jpeg;
                            break;
                        case ImageMapFormat.PNG:
                            sTempFileName = sTempFileName + ".png";
                            imgFormat = ImageFormat.Png;
                            break;
                        case ImageMapFormat.TIFF:
                            sTempFileName = sTempFileName + ".tif";
                            imgFormat = ImageFormat.Tiff;
                            break;
                    }
                    // The encoder is chosen by imgFormat, not by the file name, so the extension
                    // and the content agree only because each case sets both together.
                    imageBitmap.Save(sTempFileName, imgFormat);
                    imageBitmap.Dispose();
                    // Nothing in this class deletes these files; they must still exist when
                    // SaveHTMLMailMessage reads them.
                    blobs.Add(sTempFileName);
                }
            }

            return blobs;
        }

        /// <summary>
        /// Matches are case-insensitive: "high" or "HIGH" gives high importance and "Low" gives
        /// low. Null, or any other text such as "urgent", gives normal.
        /// </summary>
        private static Outlook.OlImportance GetImportance(string strImportance)
        {
            if(strImportance == null)
                return Outlook.OlImportance.olImportanceNormal;

            // Null was handled above, so ToUpper here cannot meet a null string.
            if(strImportance.ToUpper() == "HIGH")
                return Outlook.OlImportance.olImportanceHigh;

            if(strImportance.ToUpper() == "LOW")
                return Outlook.OlImportance.olImportanceLow;

            return Outlook.OlImportance.olImportanceNormal;
        }

        /// <summary>
        /// Follows the same pattern as GetImportance. "confidential", "personal" and "private", in
        /// any letter case, map to their Outlook values; null or anything else gives normal.
        /// </summary>
        private static Outlook.OlSensitivity GetSensitivity(string strSensitivity)
        {
            if(strSensitivity == null)
                return Outlook.OlSensitivity.olNormal;

            if(strSensitivity.ToUpper() == "CONFIDENTIAL")
                return Outlook.OlSensitivity.olConfidential;

            if(strSensitivity.ToUpper() == "PERSONAL")
                return Outlook.OlSensitivity.olPersonal;

            if(strSensitivity.ToUpper() == "PRIVATE")
                return Outlook.OlSensitivity.olPrivate;

            return Outlook.OlSensitivity.olNormal;
        }

        private static Outlook.OlTaskStatus GetTaskStatus(string strStatus)
        {
            // Unlike the other helpers, this one also treats an empty string as the default value.
            if(string.IsNullOrEmpty(strStatus) || (strStatus.ToUpper() == "NOTSTARTED"))
                return Outlook.OlTaskStatus.olTaskNotStarted;

            if(strStatus.ToUpper() == "COMPLETE")
                return Outlook.OlTaskStatus.olTaskComplete;

            if(strStatus.ToUpper() == "DEFERRED")
                return Outlook.OlTaskStatus.olTaskDeferred;

            // Both "INPROGRESS" and "PROGRESS" mean in progress. "In Progress" with a space
            // uppercases to "IN PROGRESS", matches nothing and falls through to not started.
            if((strStatus.ToUpper() == "INPROGRESS") || (strStatus.ToUpper() == "PROGRESS"))
                return Outlook.OlTaskStatus.olTaskInProgress;

            if(strStatus.ToUpper() == "WAITING")
                return Outlook.OlTaskStatus.olTaskWaiting;

            return Outlook.OlTaskStatus.olTaskNotStarted;
        }

        /// <summary>
        /// Null and unrecognised text both yield an ordinary meeting.
        /// </summary>
        private static Outlook.OlMeetingStatus GetMeetingStatus(string strStatus)
        {
            if(strStatus == null)
                return Outlook.OlMeetingStatus.olMeeting;

            // Only the spelling "CANCELED" is recognised, so "Cancelled" reaches the final return
            // and becomes an ordinary meeting.
            if(strStatus.ToUpper() == "CANCELED")
                return Outlook.OlMeetingStatus.olMeetingCanceled;

            if(strStatus.ToUpper() == "RECEIVED")
                return Outlook.OlMeetingStatus.olMeetingReceived;

            if(strStatus.ToUpper() == "NONMEETING")
                return Outlook.OlMeetingStatus.olNonMeeting;

            return Outlook.OlMeetingStatus.olMeeting;
        }

        /// <summary>
        /// Null, and any text other than "male" or "female" in some letter case, gives unspecified
        /// gender.
        /// </summary>
        private static Outlook.OlGender GetGender(string strGender)
        {
            if(strGender == null)
                return Outlook.OlGender.olGenderUnspecified;

            if(strGender.ToUpper() == "MALE")
                return Outlook.OlGender.olGenderMale;

            if(strGender.ToUpper() == "FEMALE")
                return Outlook.OlGender.olGenderFemale;

            return Outlook.OlGender.olGenderUnspecified;
        }

        /// <summary>
        /// Export the data as an email.
        /// </summary>
        /// <param name="xForm"></param>
        /// <param name="xDataPath"></param>
        /// <returns></returns>
        internal ExportResult ExportEmail(Form xForm, DataPath xDataPath)
        {
            // Success starts true and is cleared only by the catch below, so a result reports
            // failure only when an exception escaped the Outlook steps.
            ExportResult result = new ExportResult();
            result.Success = true;
            result.DataPathName = xDataPath.Name;
            // The field table is built before the try. An exception here, such as one from a
            // duplicate CustField, propagates to the caller instead of being turned into a failed
            // result.
            BuildFieldHash(xForm, xDataPath);

            try
            {
                // Each export creates its own Application object and logs on to the MAPI namespace
                // before creating the item. The local session is used only for this logon; later
                // lookups go through olookApp.Session.
                Outlook.Application olookApp = new Outlook.ApplicationClass();
                Outlook.NameSpace session = olookApp.GetNamespace("MAPI");
                session.Logon(null,null,null,null);
                // The cast matches the item type requested from CreateItem.
                Outlook.MailItem newEmail = (Outlook.MailItem)olookApp.CreateItem(Outlook.OlItemType.olMailItem);

                // Every property line follows one rule: the key must be present and its value must
                // not be the empty string, otherwise the property keeps Outlook's default. A null
                // value passes this check, because null is not equal to "".
                if(_xFieldHash.Contains("BCC") && (string)_xFieldHash["BCC"] != "") newEmail.BCC = (string)_xFieldHash["BCC"];
                if(_xFieldHash.Contains("BILLING_INFO") && (string)_xFieldHash["BILLING_INFO"] != "") newEmail.BillingInformation = (string)_xFieldHash["BILLING_INFO"];
                string body = "";
                // The body is held back instead of being assigned here, because it is passed
                // together with the image list to SaveHTMLMailMessage.
                if (_xFieldHash.Contains("BODY") && (string)_xFieldHash["BODY"] != "") body = (string)_xFieldHash["BODY"];
                if(_xFieldHash.Contains("CATEGORY") && (string)_xFieldHash["CATEGORY"] != "") newEmail.Categories = (string)_xFieldHash["CATEGORY"];
                if(_xFieldHash.Contains("CC") && (string)_xFieldHash["CC"] != "") newEmail.CC = (string)_xFieldHash["CC"];
                if(_xFieldHash.Contains("COMPANY") && (string)_xFieldHash["COMPANY"] != "") newEmail.Companies = (string)_xFieldHash["COMPANY"];
                if(_xFieldHash.Contains("FLAG_REQUEST") && (string)_xFieldHash["FLAG_REQUEST"] != "") newEmail.FlagRequest = (string)_xFieldHash["FLAG_REQUEST"];
                // Importance and sensitivity go through the helpers, so unrecognised text becomes
                // normal instead of failing the export.
                if(_xFieldHash.Contains("IMPORTANCE") && (string)_xFieldHash["IMPORTANCE"] != "") newEmail.Importance = GetImportance((string)_xFieldHash["IMPORTANCE"]);
                if(_xFieldHash.Contains("MILEAGE") && (string)_xFieldHash["MILEAGE"] != "") newEmail.Mileage = (string)_xFieldHash["MILEAGE"];
                // Any non-empty value other than "yes" in some letter case turns the receipt
                // request off; for example, "Y" and "true" both set false.
                if(_xFieldHash.Contains("READ_RECEIPT") && (string)_xFieldHash["READ_RECEIPT"] != "") newEmail.ReadReceiptRequested = ((string)_xFieldHash["READ_RECEIPT"]).ToUpper() == "YES";
                // RECIPIENT fills the To line exactly as given. For tasks, the same key goes
                // through OutlookUtils.SetTaskRecipient instead.
                if(_xFieldHash.Contains("RECIPIENT") && (string)_xFieldHash["RECIPIENT"] != "") newEmail.To = (string)_xFieldHash["RECIPIENT"];
                if(_xFieldHash.Contains("REMINDER_SOUND_FILE") && (string)_xFieldHash["REMINDER_SOUND_FILE"] != "") newEmail.ReminderSoundFile = (string)_xFieldHash["REMINDER_SOUND_FILE"];
                if(_xFieldHash.Contains("SENSITIVITY") && (string)_xFieldHash["SENSITIVITY"] != "") newEmail.Sensitivity = GetSensitivity((string)_xFieldHash["SENSITIVITY"]);
                if(_xFieldHash.Contains("SENT_ON_BEHALF") && (string)_xFieldHash["SENT_ON_BEHALF"] != "") newEmail.SentOnBehalfOfName = (string)_xFieldHash["SENT_ON_BEHALF"];
                if(_xFieldHash.Contains("SUBJECT") && (string)_xFieldHash["SUBJECT"] != "") newEmail.Subject = (string)_xFieldHash["SUBJECT"];
                if(_xFieldHash.Contains("VOTING_OPTIONS") && (string)_xFieldHash["VOTING_OPTIONS"] != "") newEmail.VotingOptions = (string)_xFieldHash["VOTING_OPTIONS"];

                // The image files are produced only after all properties are set, immediately
                // before the body is written, so each mail gets its own set of files.
                ArrayList images = OutlookExporter.BuildHTMLImageList(xForm, xDataPath);

                // The body text and the image file paths go to OutlookUtils together; this class
                // never builds HTML itself.
                OutlookUtils.SaveHTMLMailMessage(newEmail, body, images);

                // The EntryID is read before the item is released, because it is the only handle
                // kept for finding the same item again.
                string newMailEntryID = newEmail.EntryID;
                // After release, and with the variable set to null, no .NET reference to this
                // first item object remains. GC.Collect then lets the runtime finalise any other
                // wrappers that are no longer reachable.
                Marshal.ReleaseComObject(newEmail);
                newEmail = null;

                GC.Collect();

                // Reloading by EntryID gives a fresh item object for the stored mail, and this
                // second object is the one shown to the user.
                newEmail = (Outlook.MailItem)olookApp.Session.GetItemFromID(newMailEntryID,null);

                // present the new item in full screen mode
                // in Outlook this is Inspector - in MSWord this is DocumentWindow
                newEmail.Display(false);

                // Display(false) opens the window without waiting for it to close. The reloaded
                // object is released as soon as that call returns.
                Marshal.ReleaseComObject(newEmail);
                newEmail = null;
            }
            catch(Exception e)
            {
                // The message goes to the console and into ResultMessage. The exception is not
                // rethrown, so callers must check Success.
                System.Console.WriteLine(e.Message);
                result.Success = false;
                result.ResultMessage = e.Message;
            }

            // The same result object is returned on both paths; DataPathName is set before
            // anything can fail.
            return result;
        }

        /// <summary>
        /// Export the data as a task.
        /// </summary>
        /// <param name="xForm"></param>
        /// <param name="xDataPath"></param>
        /// <returns></returns>
        internal ExportResult ExportTask(Form xForm, DataPath xDataPath)
        {
            ExportResult result = new ExportResult();
            result.Success = true;
            result.DataPathName = xDataPath.Name;
            // Follows the same order as ExportEmail: the field table is built outside the try, and
            // the Outlook session and item are created inside it.
            BuildFieldHash(xForm, xDataPath);

            try
            {
                Outlook.Application olookApp = new Outlook.ApplicationClass();
                Outlook.NameSpace session = olookApp.GetNamespace("MAPI");
                session.Logon(null,null,null,null);
                Outlook.TaskItem newTask = (Outlook.TaskItem)olookApp.CreateItem(Outlook.OlItemType.olTaskItem);

                // Collects the BODY value for RTFBuilder; the task body is never assigned from it
                // directly.
                string body = "";
                // Numeric fields go through Int32.Parse, which accepts whole numbers such as "90",
                // with an optional sign and surrounding spaces. "2.5" or "ninety" throws
                // FormatException, and a value above Int32.MaxValue throws OverflowException. The
                // empty catch swallows both, so the property keeps its default and the export
                // continues.
                if(_xFieldHash.Contains("ACTUAL_WORK") && (string)_xFieldHash["ACTUAL_WORK"] != "")
                {
                    string val = (string)_xFieldHash["ACTUAL_WORK"];
                    try
                    {
                        int i = Int32.Parse(val);
                        newTask.ActualWork = i;
                    }
                    catch {}
                }
                if(_xFieldHash.Contains("BILLING_INFO") && (string)_xFieldHash["BILLING_INFO"] != "") newTask.BillingInformation = (string)_xFieldHash["BILLING_INFO"];
                if(_xFieldHash.Contains("BODY") && (string)_xFieldHash["BODY"] != "") body = (string)_xFieldHash["BODY"];
                if(_xFieldHash.Contains("CARD_DATA") && (string)_xFieldHash["CARD_DATA"] != "") newTask.CardData = (string)_xFieldHash["CARD_DATA"];
                if(_xFieldHash.Contains("CATEGORY") && (string)_xFieldHash["CATEGORY"] != "") newTask.Categories = (string)_xFieldHash["CATEGORY"];
                if(_xFieldHash.Contains("COMPANY") && (string)_xFieldHash["COMPANY"] != "") newTask.Companies = (string)_xFieldHash["COMPANY"];
                if(_xFieldHash.Contains("CONTACT_NAMES") && (string)_xFieldHash["CONTACT_NAMES"] != "") newTask.ContactNames = (string)_xFieldHash["CONTACT_NAMES"];
                if(_xFieldHash.Contains("IMPORTANCE") && (string)_xFieldHash["IMPORTANCE"] != "") newTask.Importance = GetImportance((string)_xFieldHash["IMPORTANCE"]);
                if(_xFieldHash.Contains("MILEAGE") && (string)_xFieldHash["MILEAGE"] != "") newTask.Mileage = (string)_xFieldHash["MILEAGE"];
                // ORDINAL follows the same rule as ACTUAL_WORK: any value that Int32.Parse rejects
                // is dropped without an error.
                if(_xFieldHash.Contains("ORDINAL") && (string)_xFieldHash["ORDINAL"] != "")
                {
                    string val = (string)_xFieldHash["ORDINAL"];
                    try
                    {
                        int i = Int32.Parse(val);
                        newTask.Ordinal = i;
                    }
                    catch {}
                }
                // Dates are parsed by Culture.ParseDate. There is no local catch, unlike for the
                // integer fields, so if that call throws, the outer catch ends the whole export as
                // a failure.
                if(_xFieldHash.Contains("DUE_DATE") && (string)_xFieldHash["DUE_DATE"] != "") newTask.DueDate = Culture.ParseDate((string)_xFieldHash["DUE_DATE"]);
                // Recipients are not set through a property here. OutlookUtils.SetTaskRecipient
                // receives the task and the raw text.
                if (_xFieldHash.Contains("RECIPIENT") && (string)_xFieldHash["RECIPIENT"] != "") OutlookUtils.SetTaskRecipient(newTask, (string)_xFieldHash["RECIPIENT"]);
                if(_xFieldHash.Contains("REMINDER_SOUND_FILE") && (string)_xFieldHash["REMINDER_SOUND_FILE"] != "") newTask.ReminderSoundFile = (string)_xFieldHash["REMINDER_SOUND_FILE"];
                if(_xFieldHash.Contains("ROLE") && (string)_xFieldHash["ROLE"] != "") newTask.Role = (string)_xFieldHash["ROLE"];
                if(_xFieldHash.Contains("SCHEDULE_PLUS_PRIORITY") && (string)_xFieldHash["SCHEDULE_PLUS_PRIORITY"] != "") newTask.SchedulePlusPriority = (string)_xFieldHash["SCHEDULE_PLUS_PRIORITY"];
                if(_xFieldHash.Contains("SENSITIVITY") && (string)_xFieldHash["SENSITIVITY"] != "") newTask.Sensitivity = GetSensitivity((string)_xFieldHash["SENSITIVITY"]);
                // Status text goes through GetTaskStatus, so "Waiting" becomes waiting and unknown
                // text becomes not started.
                if(_xFieldHash.Contains("STATUS") && (string)_xFieldHash["STATUS"] != "") newTask.Status = GetTaskStatus((string)_xFieldHash["STATUS"]);
                if(_xFieldHash.Contains("STATUS_ON_COMPLETION_RECIPIENTS") && (string)_xFieldHash["STATUS_ON_COMPLETION_RECIPIENTS"] != "") newTask.StatusOnCompletionRecipients = (string)_xFieldHash["STATUS_ON_COMPLETION_RECIPIENTS"];
                if(_xFieldHash.Contains("STATUS_UPDATE_RECIPIENTS") && (string)_xFieldHash["STATUS_UPDATE_RECIPIENTS"] != "") newTask.StatusUpdateRecipients = (string)_xFieldHash["STATUS_UPDATE_RECIPIENTS"];
                if(_xFieldHash.Contains("SUBJECT") && (string)_xFieldHash["SUBJECT"] != "") newTask.Subject = (string)_xFieldHash["SUBJECT"];
                // Only "yes" in some letter case makes this a team task; any other non-empty value
                // sets false.
                if(_xFieldHash.Contains("TEAM_TASK") && (string)_xFieldHash["TEAM_TASK"] != "") newTask.TeamTask = ((string)_xFieldHash["TEAM_TASK"]).ToUpper() == "YES";
                // TOTAL_WORK uses the same parse-or-skip rule as ACTUAL_WORK and ORDINAL.
                if(_xFieldHash.Contains("TOTAL_WORK") && (string)_xFieldHash["TOTAL_WORK"] != "")
                {
                    string val = (string)_xFieldHash["TOTAL_WORK"];
                    try
                    {
                        int i = Int32.Parse(val);
                        newTask.TotalWork = i;
                    }
                    catch {}
                }

                Thread rtfThread = null;

                // RTFBuilder is given the form, the data path and the plain BODY text through
                // properties; its output is read from RTFString afterwards.
                RTFBuilder rtfBuilder = new RTFBuilder();
                rtfBuilder.Form = xForm;
                rtfBuilder.DataPath = xDataPath;
                rtfBuilder.BodyString = body;

                // BuildRTF runs on a new thread rather than the caller's.
                rtfThread = new Thread(new ThreadStart(rtfBuilder.BuildRTF));
                // The apartment must be set before Start. The new thread runs in a single-threaded
                // apartment, whatever apartment the calling thread uses.
                rtfThread.SetApartmentState(ApartmentState.STA);
                rtfThread.Start();
                // Join blocks until BuildRTF returns, so RTFString is read only after it has been
                // produced. An exception thrown inside BuildRTF is raised on that thread, so this
                // method's catch never sees it.
                rtfThread.Join();
                string newBody = rtfBuilder.RTFString;

                // The built RTF text, not the plain BODY value, becomes the task body.
                OutlookUtils.SaveRTFTask(newTask, newBody);

                // As with mail, the EntryID is kept, the first object is released and collected,
                // and the item is reloaded before it is shown.
                string newTaskEntryID = newTask.EntryID;
                Marshal.ReleaseComObject(newTask);
                newTask = null;

                GC.Collect();

                newTask = (Outlook.TaskItem)olookApp.Session.GetItemFromID(newTaskEntryID,null);

                // present the new item in full screen mode
                // in Outlook this is Inspector - in MSWord this is DocumentWindow
                newTask.Display(false);

                Marshal.ReleaseComObject(newTask);
            }
            catch(Exception e)
            {
                // Failures are reported only through the result, in the same way as in
                // ExportEmail.
                System.Console.WriteLine(e.Message);
                result.Success = false;
                result.ResultMessage = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Export the data as an appointment.
        /// </summary>
        /// <param name="xForm"></param>
        /// <param name="xDataPath"></param>
        /// <returns></returns>
        internal ExportResult ExportAppointment(Form xForm, DataPath xDataPath)
        {
            ExportResult result = new ExportResult();
            result.Success = true;
            result.DataPathName = xDataPath.Name;
            // Same sequence as the other exporters; only the item type and the field keys differ.
            BuildFieldHash(xForm, xDataPath);

            try
            {
                Outlook.Application olookApp = new Outlook.ApplicationClass();
                Outlook.NameSpace session = olookApp.GetNamespace("MAPI");
                session.Logon(null,null,null,null);
                string body = "";
                Outlook.AppointmentItem newAppt = (Outlook.AppointmentItem)olookApp.CreateItem(Outlook.OlItemType.olAppointmentItem);

                // "yes" in any letter case makes an all-day event; any other non-empty text clears
                // the flag.
                if(_xFieldHash.Contains("ALL_DAY_EVENT") && (string)_xFieldHash["ALL_DAY_EVENT"] != "") newAppt.AllDayEvent = ((string)_xFieldHash["ALL_DAY_EVENT"]).ToUpper() == "YES";
                if(_xFieldHash.Contains("BILLING_INFO") && (string)_xFieldHash["BILLING_INFO"] != "") newAppt.BillingInformation = (string)_xFieldHash["BILLING_INFO"];
                if(_xFieldHash.Contains("BODY") && (string)_xFieldHash["BODY"] != "") body = (string)_xFieldHash["BODY"];
                if(_xFieldHash.Contains("CATEGORY") && (string)_xFieldHash["CATEGORY"] != "") newAppt.Categories = (string)_xFieldHash["CATEGORY"];
                if(_xFieldHash.Contains("COMPANY") && (string)_xFieldHash["COMPANY"] != "") newAppt.Companies = (string)_xFieldHash["COMPANY"];
                // DURATION must be a whole number; any value that Int32.Parse rejects leaves the
                // duration unchanged.
                if(_xFieldHash.Contains("DURATION") && (string)_xFieldHash["DURATION"] != "")
                {
                    string val = (string)_xFieldHash["DURATION"];
                    try
                    {
                        int i = Int32.Parse(val);
                        newAppt.Duration = i;
                    }
                    catch {}
                }
                if(_xFieldHash.Contains("IMPORTANCE") && (string)_xFieldHash["IMPORTANCE"] != "") newAppt.Importance = GetImportance((string)_xFieldHash["IMPORTANCE"]);
                if(_xFieldHash.Contains("LOCATION") && (string)_xFieldHash["LOCATION"] != "") newAppt.Location = (string)_xFieldHash["LOCATION"];
                // GetMeetingStatus maps unknown text to a plain meeting.
                if(_xFieldHash.Contains("MEETING_STATUS") && (string)_xFieldHash["MEETING_STATUS"] != "") newAppt.MeetingStatus = GetMeetingStatus((string)_xFieldHash["MEETING_STATUS"]);
                if(_xFieldHash.Contains("MILEAGE") && (string)_xFieldHash["MILEAGE"] != "") newAppt.Mileage = (string)_xFieldHash["MILEAGE"];
                if(_xFieldHash.Contains("NET_MEETING_AUTO_START") && (string)_xFieldHash["NET_MEETING_AUTO_START"] != "") newAppt.NetMeetingAutoStart = ((string)_xFieldHash["NET_MEETING_AUTO_START"]).ToUpper() == "YES";
                if(_xFieldHash.Contains("NET_MEETING_DOC_FULL_PATH") && (string)_xFieldHash["NET_MEETING_DOC_FULL_PATH"] != "") newAppt.NetMeetingDocPathName = (string)_xFieldHash["NET_MEETING_DOC_FULL_PATH"];
                // Spaces in the organiser alias become underscores, so "sales team" is stored as
                // "sales_team". Other characters pass through unchanged.
                if(_xFieldHash.Contains("NET_MEETING_ORGANIZER_ALIAS") && (string)_xFieldHash["NET_MEETING_ORGANIZER_ALIAS"] != "")
                {
                    string val = (string)_xFieldHash["NET_MEETING_ORGANIZER_ALIAS"];
                    newAppt.NetMeetingOrganizerAlias = val.Replace(" ","_");
                }
                if(_xFieldHash.Contains("NET_MEETING_SERVER") && (string)_xFieldHash["NET_MEETING_SERVER"] != "") newAppt.NetMeetingServer = (string)_xFieldHash["NET_MEETING_SERVER"];
                if(_xFieldHash.Contains("NET_SHOW_URL") && (string)_xFieldHash["NET_SHOW_URL"] != "") newAppt.NetShowURL = (string)_xFieldHash["NET_SHOW_URL"];
                // ONLINE_MEETING, NET_MEETING_AUTO_START and RESPONSE_REQUESTED all use the same
                // case-insensitive "yes" test.
                if(_xFieldHash.Contains("ONLINE_MEETING") && (string)_xFieldHash["ONLINE_MEETING"] != "") newAppt.IsOnlineMeeting = ((string)_xFieldHash["ONLINE_MEETING"]).ToUpper() == "YES";
                if(_xFieldHash.Contains("OPTIONAL_ATTENDEES") && (string)_xFieldHash["OPTIONAL_ATTENDEES"] != "") newAppt.OptionalAttendees = (string)_xFieldHash["OPTIONAL_ATTENDEES"];
                if(_xFieldHash.Contains("REMINDER_SOUND_FILE") && (string)_xFieldHash["REMINDER_SOUND_FILE"] != "") newAppt.ReminderSoundFile = (string)_xFieldHash["REMINDER_SOUND_FILE"];
                if(_xFieldHash.Contains("REQUIRED_ATTENDEES") && (string)_xFieldHash["REQUIRED_ATTENDEES"] != "") newAppt.RequiredAttendees = (string)_xFieldHash["REQUIRED_ATTENDEES"];
                if(_xFieldHash.Contains("RESOURCES") && (string)_xFieldHash["RESOURCES"] != "") newAppt.Resources = (string)_xFieldHash["RESOURCES"];
                if(_xFieldHash.Contains("RESPONSE_REQUESTED") && (string)_xFieldHash["RESPONSE_REQUESTED"] != "") newAppt.ResponseRequested = ((string)_xFieldHash["RESPONSE_REQUESTED"]).ToUpper() == "YES";
                if(_xFieldHash.Contains("SENSITIVITY") && (string)_xFieldHash["SENSITIVITY"] != "") newAppt.Sensitivity = GetSensitivity((string)_xFieldHash["SENSITIVITY"]);
                if(_xFieldHash.Contains("SUBJECT") && (string)_xFieldHash["SUBJECT"] != "") newAppt.Subject = (string)_xFieldHash["SUBJECT"];
                // START and END are parsed by Culture.ParseDate and applied after every other
                // property, including DURATION. A parse exception ends the export through the
                // outer catch.
                if(_xFieldHash.Contains("START") && (string)_xFieldHash["START"] != "") newAppt.Start = Culture.ParseDate((string)_xFieldHash["START"]);
                if(_xFieldHash.Contains("END") && (string)_xFieldHash["END"] != "") newAppt.End = Culture.ParseDate((string)_xFieldHash["END"]);

                Thread rtfThread = null;
                // The body is built by the same steps as in ExportTask: an RTFBuilder on a
                // single-threaded-apartment thread, joined before RTFString is read.
                RTFBuilder rtfBuilder = new RTFBuilder();
                rtfBuilder.Form = xForm;
                rtfBuilder.DataPath = xDataPath;
                rtfBuilder.BodyString = body;
                rtfThread = new Thread(new ThreadStart(rtfBuilder.BuildRTF));
                rtfThread.SetApartmentState(ApartmentState.STA);
                rtfThread.Start();
                rtfThread.Join();
                string newBody = rtfBuilder.RTFString;

                // The appointment and its RTF body go to OutlookUtils.SaveRTFAppointment, the
                // counterpart of SaveRTFTask.
                OutlookUtils.SaveRTFAppointment(newAppt, newBody);

                // The EntryID is captured before the release and GC.Collect, and the appointment
                // is reloaded by that ID.
                string newAppointmentEntryID = newAppt.EntryID;
                Marshal.ReleaseComObject(newAppt);
                newAppt = null;

                GC.Collect();

                newAppt = (Outlook.AppointmentItem)olookApp.Session.GetItemFromID(newAppointmentEntryID,null);

                // present the new item in full screen mode
                // in Outlook this is Inspector - in MSWord this is DocumentWindow
                newAppt.Display(false);

                Marshal.ReleaseComObject(newAppt);
            }
            catch(Exception e)
            {
                // As in the other exporters, the caller learns of a failure only through Success
                // and ResultMessage.
                System.Console.WriteLine(e.Message);
                result.Success = false;
                result.ResultMessage = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Export the data in the form as a contact record.
        /// </summary>
        /// <param name="xForm"></param>
        /// <param name="xDataPath"></param>
        /// <returns></returns>
        internal ExportResult ExportContact(Form xForm, DataPath xDataPath)
        {
            ExportResult result = new ExportResult();
            result.Success = true;
            result.DataPathName = xDataPath.Name;
            BuildFieldHash(xForm, xDataPath);

            try
            {
                Outlook.Application olookApp = new Outlook.ApplicationClass();
                Outlook.NameSpace session = olookApp.GetNamespace("MAPI");
                session.Logon(null,null,null,null);
                // body only gathers the BODY value here; the contact receives it as RTF further
                // down.
                string body = "";
                Outlook.ContactItem newContact = (Outlook.ContactItem)olookApp.CreateItem(Outlook.OlItemType.olContactItem);

                // Every contact field follows the present-and-non-empty rule, so a field left
                // blank on the form keeps Outlook's default.
                if(_xFieldHash.Contains("ACCOUNT") && (string)_xFieldHash["ACCOUNT"] != "") newContact.Account = (string)_xFieldHash["ACCOUNT"];
                if(_xFieldHash.Contains("ASSISTANT_NAME") && (string)_xFieldHash["ASSISTANT_NAME"] != "") newContact.AssistantName = (string)_xFieldHash["ASSISTANT_NAME"];
                if(_xFieldHash.Contains("ASSISTANT_TELEPHONE_NUMBER") && (string)_xFieldHash["ASSISTANT_TELEPHONE_NUMBER"] != "") newContact.AssistantTelephoneNumber = (string)_xFieldHash["ASSISTANT_TELEPHONE_NUMBER"];
                if(_xFieldHash.Contains("BILLING_INFO") && (string)_xFieldHash["BILLING_INFO"] != "") newContact.BillingInformation = (string)_xFieldHash["BILLING_INFO"];
                if(_xFieldHash.Contains("BODY") && (string)_xFieldHash["BODY"] != "") body = (string)_xFieldHash["BODY"];
                if(_xFieldHash.Contains("BUSINESS_ADDRESS") && (string)_xFieldHash["BUSINESS_ADDRESS"] != "") newContact.BusinessAddress = (string)_xFieldHash["BUSINESS_ADDRESS"];
                if(_xFieldHash.Contains("BUSINESS_ADDRESS_CITY") && (string)_xFieldHash["BUSINESS_ADDRESS_CITY"] != "") newContact.BusinessAddressCity = (string)_xFieldHash["BUSINESS_ADDRESS_CITY"];
                if(_xFieldHash.Contains("BUSINESS_ADDRESS_COUNTRY") && (string)_xFieldHash["BUSINESS_ADDRESS_COUNTRY"] != "") newContact.BusinessAddressCountry = (string)_xFieldHash["BUSINESS_ADDRESS_COUNTRY"];
                if(_xFieldHash.Contains("BUSINESS_ADDRESS_POST_OFFICE_BOX") && (string)_xFieldHash["BUSINESS_ADDRESS_POST_OFFICE_BOX"] != "") newContact.BusinessAddressPostOfficeBox = (string)_xFieldHash["BUSINESS_ADDRESS_POST_OFFICE_BOX"];
                if(_xFieldHash.Contains("BUSINESS_ADDRESS_POSTAL_CODE") && (string)_xFieldHash["BUSINESS_ADDRESS_POSTAL_CODE"] != "") newContact.BusinessAddressPostalCode = (string)_xFieldHash["BUSINESS_ADDRESS_POSTAL_CODE"];
                if(_xFieldHash.Contains("BUSINESS_ADDRESS_STATE") && (string)_xFieldHash["BUSINESS_ADDRESS_STATE"] != "") newContact.BusinessAddressState = (string)_xFieldHash["BUSINESS_ADDRESS_STATE"];
                if(_xFieldHash.Contains("BUSINESS_ADDRESS_STREET") && (string)_xFieldHash["BUSINESS_ADDRESS_STREET"] != "") newContact.BusinessAddressStreet = (string)_xFieldHash["BUSINESS_ADDRESS_STREET"];
                if(_xFieldHash.Contains("BUSINESS_FAX_NUMBER") && (string)_xFieldHash["BUSINESS_FAX_NUMBER"] != "") newContact.BusinessFaxNumber = (string)_xFieldHash["BUSINESS_FAX_NUMBER"];
                if(_xFieldHash.Contains("BUSINESS_HOME_PAGE") && (string)_xFieldHash["BUSINESS_HOME_PAGE"] != "") newContact.BusinessHomePage = (string)_xFieldHash["BUSINESS_HOME_PAGE"];
                if(_xFieldHash.Contains("BUSINESS_TELEPHONE_NUMBER") && (string)_xFieldHash["BUSINESS_TELEPHONE_NUMBER"] != "") newContact.BusinessTelephoneNumber = (string)_xFieldHash["BUSINESS_TELEPHONE_NUMBER"];
                // Key names do not always mirror property names: BUSINESS_TELEPHONE_NUMBER2 fills
                // Business2TelephoneNumber, and HOME_TELEPHONE_NUMBER2 fills Home2TelephoneNumber.
                if(_xFieldHash.Contains("BUSINESS_TELEPHONE_NUMBER2") && (string)_xFieldHash["BUSINESS_TELEPHONE_NUMBER2"] != "") newContact.Business2TelephoneNumber = (string)_xFieldHash["BUSINESS_TELEPHONE_NUMBER2"];
                if(_xFieldHash.Contains("CALLBACK_TELEPHONE_NUMBER") && (string)_xFieldHash["CALLBACK_TELEPHONE_NUMBER"] != "") newContact.CallbackTelephoneNumber = (string)_xFieldHash["CALLBACK_TELEPHONE_NUMBER"];
                if(_xFieldHash.Contains("CAR_TELEPHONE") && (string)_xFieldHash["CAR_TELEPHONE"] != "") newContact.CarTelephoneNumber = (string)_xFieldHash["CAR_TELEPHONE"];
                if(_xFieldHash.Contains("CATEGORY") && (string)_xFieldHash["CATEGORY"] != "") newContact.Categories = (string)_xFieldHash["CATEGORY"];
                if(_xFieldHash.Contains("CHILDREN") && (string)_xFieldHash["CHILDREN"] != "") newContact.Children = (string)_xFieldHash["CHILDREN"];
                // COMPANY and COMPANY_NAME are separate keys: the first fills Companies and the
                // second fills CompanyName.
                if(_xFieldHash.Contains("COMPANY") && (string)_xFieldHash["COMPANY"] != "") newContact.Companies = (string)_xFieldHash["COMPANY"];
                if(_xFieldHash.Contains("COMPANY_MAIN_TELEPHONE_NUMBER") && (string)_xFieldHash["COMPANY_MAIN_TELEPHONE_NUMBER"] != "") newContact.CompanyMainTelephoneNumber = (string)_xFieldHash["COMPANY_MAIN_TELEPHONE_NUMBER"];
                if(_xFieldHash.Contains("COMPANY_NAME") && (string)_xFieldHash["COMPANY_NAME"] != "") newContact.CompanyName = (string)_xFieldHash["COMPANY_NAME"];
                if(_xFieldHash.Contains("COMPUTER_NETWORK_NAME") && (string)_xFieldHash["COMPUTER_NETWORK_NAME"] != "") newContact.ComputerNetworkName = (string)_xFieldHash["COMPUTER_NETWORK_NAME"];
                if(_xFieldHash.Contains("CUSTOMER_ID") && (string)_xFieldHash["CUSTOMER_ID"] != "") newContact.CustomerID = (string)_xFieldHash["CUSTOMER_ID"];
                if(_xFieldHash.Contains("DEPARTMENT") && (string)_xFieldHash["DEPARTMENT"] != "") newContact.Department = (string)_xFieldHash["DEPARTMENT"];
                // EMAIL_ADDRESS without a suffix fills the first address slot. EMAIL_ADDRESS2 and
                // EMAIL_ADDRESS3 fill slots two and three, and each slot has its own _TYPE key.
                if(_xFieldHash.Contains("EMAIL_ADDRESS") && (string)_xFieldHash["EMAIL_ADDRESS"] != "") newContact.Email1Address = (string)_xFieldHash["EMAIL_ADDRESS"];
                if(_xFieldHash.Contains("EMAIL_ADDRESS_TYPE") && (string)_xFieldHash["EMAIL_ADDRESS_TYPE"] != "") newContact.Email1AddressType = (string)_xFieldHash["EMAIL_ADDRESS_TYPE"];
                if(_xFieldHash.Contains("EMAIL_ADDRESS_TYPE2") && (string)_xFieldHash["EMAIL_ADDRESS_TYPE2"] != "") newContact.Email2AddressType = (string)_xFieldHash["EMAIL_ADDRESS_TYPE2"];
                if(_xFieldHash.Contains("EMAIL_ADDRESS_TYPE3") && (string)_xFieldHash["EMAIL_ADDRESS_TYPE3"] != "") newContact.Email3AddressType = (string)_xFieldHash["EMAIL_ADDRESS_TYPE3"];
                if(_xFieldHash.Contains("EMAIL_ADDRESS2") && (string)_xFieldHash["EMAIL_ADDRESS2"] != "") newContact.Email2Address = (string)_xFieldHash["EMAIL_ADDRESS2"];
                if(_xFieldHash.Contains("EMAIL_ADDRESS3") && (string)_xFieldHash["EMAIL_ADDRESS3"] != "") newContact.Email3Address = (string)_xFieldHash["EMAIL_ADDRESS3"];
                if(_xFieldHash.Contains("FILE_AS") && (string)_xFieldHash["FILE_AS"] != "") newContact.FileAs = (string)_xFieldHash["FILE_AS"];
                if(_xFieldHash.Contains("FIRST_NAME") && (string)_xFieldHash["FIRST_NAME"] != "") newContact.FirstName = (string)_xFieldHash["FIRST_NAME"];
                if(_xFieldHash.Contains("FTP_SITE") && (string)_xFieldHash["FTP_SITE"] != "") newContact.FTPSite = (string)_xFieldHash["FTP_SITE"];
                if(_xFieldHash.Contains("FULL_NAME") && (string)_xFieldHash["FULL_NAME"] != "") newContact.FullName = (string)_xFieldHash["FULL_NAME"];
                // GENDER goes through GetGender, so anything other than male or female becomes
                // unspecified.
                if(_xFieldHash.Contains("GENDER") && (string)_xFieldHash["GENDER"] != "") newContact.Gender = GetGender((string)_xFieldHash["GENDER"]);
                if(_xFieldHash.Contains("GOVERNMENT_ID_NUMBER") && (string)_xFieldHash["GOVERNMENT_ID_NUMBER"] != "") newContact.GovernmentIDNumber = (string)_xFieldHash["GOVERNMENT_ID_NUMBER"];
                if(_xFieldHash.Contains("HOBBY") && (string)_xFieldHash["HOBBY"] != "") newContact.Hobby = (string)_xFieldHash["HOBBY"];
                if(_xFieldHash.Contains("HOME_ADDRESS") && (string)_xFieldHash["HOME_ADDRESS"] != "") newContact.HomeAddress = (string)_xFieldHash["HOME_ADDRESS"];
                if(_xFieldHash.Contains("HOME_ADDRESS_CITY") && (string)_xFieldHash["HOME_ADDRESS_CITY"] != "") newContact.HomeAddressCity = (string)_xFieldHash["HOME_ADDRESS_CITY"];
                if(_xFieldHash.Contains("HOME_ADDRESS_COUNTRY") && (string)_xFieldHash["HOME_ADDRESS_COUNTRY"] != "") newContact.HomeAddressCountry = (string)_xFieldHash["HOME_ADDRESS_COUNTRY"];
                if(_xFieldHash.Contains("HOME_ADDRESS_POST_OFFICE_BOX") && (string)_xFieldHash["HOME_ADDRESS_POST_OFFICE_BOX"] != "") newContact.HomeAddressPostOfficeBox = (string)_xFieldHash["HOME_ADDRESS_POST_OFFICE_BOX"];
                if(_xFieldHash.Contains("HOME_ADDRESS_POSTAL_CODE") && (string)_xFieldHash["HOME_ADDRESS_POSTAL_CODE"] != "") newContact.HomeAddressPostalCode = (string)_xFieldHash["HOME_ADDRESS_POSTAL_CODE"];
                if(_xFieldHash.Contains("HOME_ADDRESS_STATE") && (string)_xFieldHash["HOME_ADDRESS_STATE"] != "") newContact.HomeAddressState = (string)_xFieldHash["HOME_ADDRESS_STATE"];
                if(_xFieldHash.Contains("HOME_ADDRESS_STREET") && (string)_xFieldHash["HOME_ADDRESS_STREET"] != "") newContact.HomeAddressStreet = (string)_xFieldHash["HOME_ADDRESS_STREET"];
                if(_xFieldHash.Contains("HOME_FAX_NUMBER") && (string)_xFieldHash["HOME_FAX_NUMBER"] != "") newContact.HomeFaxNumber = (string)_xFieldHash["HOME_FAX_NUMBER"];
                if(_xFieldHash.Contains("HOME_TELEPHONE_NUMBER") && (string)_xFieldHash["HOME_TELEPHONE_NUMBER"] != "") newContact.HomeTelephoneNumber = (string)_xFieldHash["HOME_TELEPHONE_NUMBER"];
                if(_xFieldHash.Contains("HOME_TELEPHONE_NUMBER2") && (string)_xFieldHash["HOME_TELEPHONE_NUMBER2"] != "") newContact.Home2TelephoneNumber = (string)_xFieldHash["HOME_TELEPHONE_NUMBER2"];
                if(_xFieldHash.Contains("IMPORTANCE") && (string)_xFieldHash["IMPORTANCE"] != "") newContact.Importance = GetImportance((string)_xFieldHash["IMPORTANCE"]);
                if(_xFieldHash.Contains("INITIALS") && (string)_xFieldHash["INITIALS"] != "") newContact.Initials = (string)_xFieldHash["INITIALS"];
                if(_xFieldHash.Contains("INTERNET_FREE_BUSY_ADDRESS") && (string)_xFieldHash["INTERNET_FREE_BUSY_ADDRESS"] != "") newContact.InternetFreeBusyAddress = (string)_xFieldHash["INTERNET_FREE_BUSY_ADDRESS"];
                if(_xFieldHash.Contains("ISDN_NUMBER") && (string)_xFieldHash["ISDN_NUMBER"] != "") newContact.ISDNNumber = (string)_xFieldHash["ISDN_NUMBER"];
                if(_xFieldHash.Contains("JOB_TITLE") && (string)_xFieldHash["JOB_TITLE"] != "") newContact.JobTitle = (string)_xFieldHash["JOB_TITLE"];
                if(_xFieldHash.Contains("LANGUAGE") && (string)_xFieldHash["LANGUAGE"] != "") newContact.Language = (string)_xFieldHash["LANGUAGE"];
                if(_xFieldHash.Contains("LAST_NAME") && (string)_xFieldHash["LAST_NAME"] != "") newContact.LastName = (string)_xFieldHash["LAST_NAME"];
                if(_xFieldHash.Contains("MAILING_ADDRESS") && (string)_xFieldHash["MAILING_ADDRESS"] != "") newContact.MailingAddress = (string)_xFieldHash["MAILING_ADDRESS"];
                if(_xFieldHash.Contains("MAILING_ADDRESS_CITY") && (string)_xFieldHash["MAILING_ADDRESS_CITY"] != "") newContact.MailingAddressCity = (string)_xFieldHash["MAILING_ADDRESS_CITY"];
                if(_xFieldHash.Contains("MAILING_ADDRESS_COUNTRY") && (string)_xFieldHash["MAILING_ADDRESS_COUNTRY"] != "") newContact.MailingAddressCountry = (string)_xFieldHash["MAILING_ADDRESS_COUNTRY"];
                if(_xFieldHash.Contains("MAILING_ADDRESS_POST_OFFICE_BOX") && (string)_xFieldHash["MAILING_ADDRESS_POST_OFFICE_BOX"] != "") newContact.MailingAddressPostOfficeBox = (string)_xFieldHash["MAILING_ADDRESS_POST_OFFICE_BOX"];
                if(_xFieldHash.Contains("MAILING_ADDRESS_POSTAL_CODE") && (string)_xFieldHash["MAILING_ADDRESS_POSTAL_CODE"] != "") newContact.MailingAddressPostalCode = (string)_xFieldHash["MAILING_ADDRESS_POSTAL_CODE"];
                if(_xFieldHash.Contains("MAILING_ADDRESS_STATE") && (string)_xFieldHash["MAILING_ADDRESS_STATE"] != "") newContact.MailingAddressState = (string)_xFieldHash["MAILING_ADDRESS_STATE"];
                if(_xFieldHash.Contains("MAILING_ADDRESS_STREET") && (string)_xFieldHash["MAILING_ADDRESS_STREET"] != "") newContact.MailingAddressStreet = (string)_xFieldHash["MAILING_ADDRESS_STREET"];
                if(_xFieldHash.Contains("MANAGER_NAME") && (string)_xFieldHash["MANAGER_NAME"] != "") newContact.ManagerName = (string)_xFieldHash["MANAGER_NAME"];
                if(_xFieldHash.Contains("MILEAGE") && (string)_xFieldHash["MILEAGE"] != "") newContact.Mileage = (string)_xFieldHash["MILEAGE"];
                if(_xFieldHash.Contains("MOBILE_TELEPHONE_NUMBER") && (string)_xFieldHash["MOBILE_TELEPHONE_NUMBER"] != "") newContact.MobileTelephoneNumber = (string)_xFieldHash["MOBILE_TELEPHONE_NUMBER"];
                // As with the appointment organiser alias, spaces become underscores before the
                // alias is stored.
                if(_xFieldHash.Contains("NET_MEETING_ALIAS") && (string)_xFieldHash["NET_MEETING_ALIAS"] != "")
                {
                    string val = (string)_xFieldHash["NET_MEETING_ALIAS"];
                    newContact.NetMeetingAlias = val.Replace(" ","_");
                }
                if(_xFieldHash.Contains("NET_MEETING_SERVER") && (string)_xFieldHash["NET_MEETING_SERVER"] != "") newContact.NetMeetingServer = (string)_xFieldHash["NET_MEETING_SERVER"];
                if(_xFieldHash.Contains("NICK_NAME") && (string)_xFieldHash["NICK_NAME"] != "") newContact.NickName = (string)_xFieldHash["NICK_NAME"];
                if(_xFieldHash.Contains("OFFICE_LOCATION") && (string)_xFieldHash["OFFICE_LOCATION"] != "") newContact.OfficeLocation = (string)_xFieldHash["OFFICE_LOCATION"];
                // ORGANIZATION_ID_NUMBER fills OrganizationalIDNumber.
                if(_xFieldHash.Contains("ORGANIZATION_ID_NUMBER") && (string)_xFieldHash["ORGANIZATION_ID_NUMBER"] != "") newContact.OrganizationalIDNumber = (string)_xFieldHash["ORGANIZATION_ID_NUMBER"];
                if(_xFieldHash.Contains("OTHER_ADDRESS") && (string)_xFieldHash["OTHER_ADDRESS"] != "") newContact.OtherAddress = (string)_xFieldHash["OTHER_ADDRESS"];
                if(_xFieldHash.Contains("OTHER_ADDRESS_CITY") && (string)_xFieldHash["OTHER_ADDRESS_CITY"] != "") newContact.OtherAddressCity = (string)_xFieldHash["OTHER_ADDRESS_CITY"];
                if(_xFieldHash.Contains("OTHER_ADDRESS_COUNTRY") && (string)_xFieldHash["OTHER_ADDRESS_COUNTRY"] != "") newContact.OtherAddressCountry = (string)_xFieldHash["OTHER_ADDRESS_COUNTRY"];
                if(_xFieldHash.Contains("OTHER_ADDRESS_POST_OFFICE_BOX") && (string)_xFieldHash["OTHER_ADDRESS_POST_OFFICE_BOX"] != "") newContact.OtherAddressPostOfficeBox = (string)_xFieldHash["OTHER_ADDRESS_POST_OFFICE_BOX"];
                if(_xFieldHash.Contains("OTHER_ADDRESS_POSTAL_CODE") && (string)_xFieldHash["OTHER_ADDRESS_POSTAL_CODE"] != "") newContact.OtherAddressPostalCode = (string)_xFieldHash["OTHER_ADDRESS_POSTAL_CODE"];
                if(_xFieldHash.Contains("OTHER_ADDRESS_STATE") && (string)_xFieldHash["OTHER_ADDRESS_STATE"] != "") newContact.OtherAddressState = (string)_xFieldHash["OTHER_ADDRESS_STATE"];
                if(_xFieldHash.Contains("OTHER_ADDRESS_STREET") && (string)_xFieldHash["OTHER_ADDRESS_STREET"] != "") newContact.OtherAddressStreet = (string)_xFieldHash["OTHER_ADDRESS_STREET"];
                if(_xFieldHash.Contains("OTHER_FAX_NUMBER") && (string)_xFieldHash["OTHER_FAX_NUMBER"] != "") newContact.OtherFaxNumber = (string)_xFieldHash["OTHER_FAX_NUMBER"];
                if(_xFieldHash.Contains("OTHER_TELEPHONE_NUMBER") && (string)_xFieldHash["OTHER_TELEPHONE_NUMBER"] != "") newContact.OtherTelephoneNumber = (string)_xFieldHash["OTHER_TELEPHONE_NUMBER"];
                if(_xFieldHash.Contains("PAGER_NUMBER") && (string)_xFieldHash["PAGER_NUMBER"] != "") newContact.PagerNumber = (string)_xFieldHash["PAGER_NUMBER"];
                if(_xFieldHash.Contains("PERSONAL_HOME_PAGE") && (string)_xFieldHash["PERSONAL_HOME_PAGE"] != "") newContact.PersonalHomePage = (string)_xFieldHash["PERSONAL_HOME_PAGE"];
                if(_xFieldHash.Contains("PRIMARY_TELEPHONE_NUMBER") && (string)_xFieldHash["PRIMARY_TELEPHONE_NUMBER"] != "") newContact.PrimaryTelephoneNumber = (string)_xFieldHash["PRIMARY_TELEPHONE_NUMBER"];
                if(_xFieldHash.Contains("PROFESSION") && (string)_xFieldHash["PROFESSION"] != "") newContact.Profession = (string)_xFieldHash["PROFESSION"];
                if(_xFieldHash.Contains("RADIO_TELEPHONE_NUMBER") && (string)_xFieldHash["RADIO_TELEPHONE_NUMBER"] != "") newContact.RadioTelephoneNumber = (string)_xFieldHash["RADIO_TELEPHONE_NUMBER"];
                if(_xFieldHash.Contains("REFERRED_BY") && (string)_xFieldHash["REFERRED_BY"] != "") newContact.ReferredBy = (string)_xFieldHash["REFERRED_BY"];
                if(_xFieldHash.Contains("SENSITIVITY") && (string)_xFieldHash["SENSITIVITY"] != "") newContact.Sensitivity = GetSensitivity((string)_xFieldHash["SENSITIVITY"]);
                if(_xFieldHash.Contains("SPOUSE") && (string)_xFieldHash["SPOUSE"] != "") newContact.Spouse = (string)_xFieldHash["SPOUSE"];
                if(_xFieldHash.Contains("SUBJECT") && (string)_xFieldHash["SUBJECT"] != "") newContact.Subject = (string)_xFieldHash["SUBJECT"];
                if(_xFieldHash.Contains("SUFFIX") && (string)_xFieldHash["SUFFIX"] != "") newContact.Suffix = (string)_xFieldHash["SUFFIX"];
                if(_xFieldHash.Contains("TELEX_NUMBER") && (string)_xFieldHash["TELEX_NUMBER"] != "") newContact.TelexNumber = (string)_xFieldHash["TELEX_NUMBER"];
                if(_xFieldHash.Contains("TTYTDD_TELEPHONE_NUMBER") && (string)_xFieldHash["TTYTDD_TELEPHONE_NUMBER"] != "") newContact.TTYTDDTelephoneNumber = (string)_xFieldHash["TTYTDD_TELEPHONE_NUMBER"];
                if(_xFieldHash.Contains("WEB_PAGE") && (string)_xFieldHash["WEB_PAGE"] != "") newContact.WebPage = (string)_xFieldHash["WEB_PAGE"];

                Thread rtfThread = null;

                // The contact body is built by the same joined single-threaded-apartment thread
                // used for tasks and appointments.
                RTFBuilder rtfBuilder = new RTFBuilder();
                rtfBuilder.Form = xForm;
                rtfBuilder.DataPath = xDataPath;
                rtfBuilder.BodyString = body;

                rtfThread = new Thread(new ThreadStart(rtfBuilder.BuildRTF));
                rtfThread.SetApartmentState(ApartmentState.STA);
                rtfThread.Start();
                rtfThread.Join();
                string newBody = rtfBuilder.RTFString;

                // The RTF text produced by BuildRTF, rather than the plain BODY value, is what
                // SaveRTFContact writes to the contact.
                OutlookUtils.SaveRTFContact(newContact, newBody);

                // Reload-and-display works as in the other exporters: capture the EntryID,
                // release, collect, then fetch the contact again by that ID.
                string newContactEntryID = newContact.EntryID;
                Marshal.ReleaseComObject(newContact);
                newContact = null;

                GC.Collect();

                newContact = (Outlook.ContactItem)olookApp.Session.GetItemFromID(newContactEntryID,null);

                // present the new item in full screen mode
                // in Outlook this is Inspector - in MSWord this is DocumentWindow
                newContact.Display(false);

                // The window opened by Display remains with Outlook; only this .NET reference is
                // released.
                Marshal.ReleaseComObject(newContact);
            }
            catch(Exception e)
            {
                // Any exception from Outlook or from the property assignments ends up here and
                // becomes a failed result with its message.
                System.Console.WriteLine(e.Message);
                result.Success = false;
                result.ResultMessage = e.Message;
            }

            return result;
        }
    }
}
