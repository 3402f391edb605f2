/*
 * Writes recipients, HTML or RTF bodies and embedded images into mail, task, appointment and
 * contact items through late-bound COM calls on Redemption safe-item wrappers. Every method except
 * SetAttachments creates a wrapper from a ProgID, binds it to the caller's item through its Item
 * property, makes its calls and releases the wrapper; most of them then force a garbage
 * collection. SaveHTMLMailMessage is the only method that calls another. It hands its wrapper to
 * SetAttachments, which attaches each image and appends a matching cid IMG tag to a shared
 * StringBuilder before the body text is added. No state is kept between calls.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.VisualBasic.CompilerServices;

namespace TalroVel.MiForms.DataPaths
{
    public class OutlookUtils
    {
        //<summary>
        // Set the attachment for the mail message using the CDO embeded graphic technique.
        // This draft message is modified to include the graphic objects.
        // ref xSafeMailItem is the Redemption safe mail item by reference.
        //</summary>
        public static void SetAttachments(ref object xSafeMailItem, ArrayList xImages, ref StringBuilder xsb)
        {

            object addResult;
            string path;
            string filename;
            object msg;
            object attachments;
            // Each entry is converted to a string path, and both the attachment name and the cid
            // are its file name alone, so C:\pics\logo.png gives logo.png. An empty list leaves
            // the item and xsb untouched.
            foreach (var image in xImages)
            {
                path = Conversions.ToString(image);
                filename = Path.GetFileName(path);
                // Attachments is fetched again on every pass and released at the end of that pass,
                // so no reference to the collection outlives one image.
                attachments = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(xSafeMailItem, null, "Attachments", new object[0], null, null, null));
                object[] addArguments = new object[] { path, 1, 0, filename };
                // These flags let the late binder write back by-reference argument values. Where a
                // flag is still set after the call, the local takes the value left in the argument
                // array, so the cid below uses the filename as Add left it.
                bool[] copyBack = new bool[] { true, false, false, true };
                addResult = NewLateBinding.LateGet(attachments, null, "Add", addArguments, null, null, copyBack);
                if (copyBack[0])
                    path = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(addArguments[0]), typeof(string));
                if (copyBack[3])
                    filename = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(addArguments[3]), typeof(string));
                msg = RuntimeHelpers.GetObjectValue(addResult);
                // The object Add returns is released at once, and the new attachment is fetched
                // again below through the collection.
                Marshal.ReleaseComObject(RuntimeHelpers.GetObjectValue(msg));
                msg = null;
                object attachment;
                object field;
                // The attachment just added is the last one, so its 1-based index is the current
                // count of attachments, whatever the item held before the loop.
                object[] itemArguments = new object[] { RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(attachments, null, "Count", new object[0], null, null, null)) };
                object itemResult = NewLateBinding.LateGet(attachments, null, "item", itemArguments, null, null, null);
                attachment = RuntimeHelpers.GetObjectValue(itemResult);
                // 0x3712001E is the attachment's content id
                object[] fieldArguments = new object[] { 923926558 };
                field = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(attachment, null, "Fields", fieldArguments, null, null, null));
                // The same tag is written with the file name, so the cid reference appended next
                // names this attachment.
                NewLateBinding.LateSet(attachment, null, "Fields", new object[] { 923926558, filename }, null, null);
                // Each image adds one line to xsb. For example, logo.png appends <IMG
                // SRC="cid:logo.png"><BR> followed by CRLF, and the caller decides where these
                // lines go in the body.
                xsb.Append("<IMG SRC=\"cid:");
                xsb.Append(filename);
                xsb.Append("\"><BR>");
                xsb.Append(Constants.vbCrLf);
                // Both references are released only after Count and item have been read through
                // them, because releasing attachments earlier would leave those calls without a
                // live collection.
                Marshal.ReleaseComObject(RuntimeHelpers.GetObjectValue(attachments));
                Marshal.ReleaseComObject(RuntimeHelpers.GetObjectValue(attachment));
                field = null;
                attachment = null;
                attachments = null;
                // A forced collection runs once per image, after that pass's references have been
                // released and set to null.
                GC.Collect();
            }
        }
        /// <summary>
        /// Binds a SafeMailItem to xMailItem, adds strRecipient through the wrapper's Recipients
        /// collection, then releases the returned recipient, the collection and the wrapper in that
        /// order.
        /// </summary>
        public static void AddRecipient(object xMailItem, string strRecipient)
        {
            object addResult;
            object recip;
            object safeItem = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("Redemption.SafeMailItem", ""));
            object[] itemArguments = new object[] { RuntimeHelpers.GetObjectValue(xMailItem) };
            // Assigning Item binds the wrapper to the caller's object, so every later call on
            // safeItem acts on that item. The other methods use the same step.
            NewLateBinding.LateSet(safeItem, null, "Item", itemArguments, null, null);
            recip = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(safeItem, null, "Recipients", new object[0], null, null, null));
            object[] addArguments = new object[] { strRecipient };
            bool[] copyBack = new bool[] { true };
            addResult = NewLateBinding.LateGet(recip, null, "Add", addArguments, null, null, copyBack);
            if (copyBack[0])
                strRecipient = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(addArguments[0]), typeof(string));
            addResult = RuntimeHelpers.GetObjectValue(addResult);
            Marshal.ReleaseComObject(RuntimeHelpers.GetObjectValue(addResult));
            Marshal.ReleaseComObject(RuntimeHelpers.GetObjectValue(recip));
            Marshal.ReleaseComObject(RuntimeHelpers.GetObjectValue(safeItem));
            addResult = null;
            recip = null;
            safeItem = null;
            GC.Collect();
        }
        // <summary>
        // Save an HTML mail message comprised of a string, and and array of files.
        // the files will be displayed as graphic objects by leveraging the CDO embeded graphic techniques.
        // </summary>
        public static void SaveHTMLMailMessage(object xMailItem, string strBody, ArrayList xImages)
        {

            // ret is the SafeMailItem wrapper. It goes by reference to SetAttachments, which
            // attaches the images to the bound item and fills sb with their IMG lines.
            object ret;
            StringBuilder sb = new StringBuilder();
            ret = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("Redemption.SafeMailItem", ""));
            object[] itemArguments = new object[] { RuntimeHelpers.GetObjectValue(xMailItem) };
            NewLateBinding.LateSet(ret, null, "Item", itemArguments, null, null);
            // Attachments are added before the body is built, so that the IMG lines in sb come
            // before the body text and each cid names an attachment already on the item.
            SetAttachments(ref ret, xImages, ref sb);
            try
            {
                // BodyFormat, and HTMLBody below, are set on the object returned by the wrapper's
                // Item property rather than on the wrapper itself.
                object[] formatArguments = new object[] { 2 };
                NewLateBinding.LateSetComplex(NewLateBinding.LateGet(ret, null, "Item", new object[0], null, null, null), null, "BodyFormat", formatArguments, null, null, false, true);
            }
            catch (Exception exception1)
            {
                // Any exception from setting BodyFormat is recorded and cleared, so the method
                // still writes HTMLBody and saves.
                ProjectData.SetProjectError(exception1);
                ProjectData.ClearProjectError();
            }
            // With images logo.png and map.png and body Hi, HTMLBody becomes the two IMG lines
            // followed by <P>Hi. A null or empty body leaves only the IMG lines, and with no
            // images as well the body is an empty string.
            if (!string.IsNullOrEmpty(strBody))
                sb.Append("<P>" + strBody);
            object[] bodyArguments = new object[] { sb.ToString() };
            NewLateBinding.LateSetComplex(NewLateBinding.LateGet(ret, null, "Item", new object[0], null, null, null), null, "HTMLBody", bodyArguments, null, null, false, true);
            // Save runs on the wrapper only after both the attachments and HTMLBody are in place.
            NewLateBinding.LateCall(ret, null, "Save", new object[0], null, null, null, true);
            Marshal.ReleaseComObject(RuntimeHelpers.GetObjectValue(ret));
            ret = null;
            // Setting xMailItem and ret to null only clears these locals, and the caller's
            // variable still refers to the item.
            xMailItem = null;
            GC.Collect();
        }
        // <summary>
        // Call Redemption's SafeMailItem.Display
        // </summary>

        public static void DisplayMailMessage(object xItem)
        { 
            // Binds a SafeMailItem to xItem, calls Display on it, then releases the wrapper.
            object safeItem = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("Redemption.SafeMailItem", ""));
            object[] itemArguments = new object[] { RuntimeHelpers.GetObjectValue(xItem) };
            NewLateBinding.LateSet(safeItem, null, "Item", itemArguments, null, null);
            NewLateBinding.LateCall(safeItem, null, "Display", new object[0], null, null, null, true);
            Marshal.ReleaseComObject(RuntimeHelpers.GetObjectValue(safeItem));
            xItem = null;
            safeItem = null;
        }
        // <summary>
        // Save the RTF to the Redemption SafeMailItem 
        // </summary>
        public static void SaveRTFMailMessage(object xItem, string strRTF = "")
        { 
            // The task, appointment and contact methods below follow this same pattern. A null or
            // empty strRTF, which is the default, skips RTFBody, but Save still runs, so a call
            // with only xItem just saves the item through the wrapper.
            object safeItem = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("Redemption.SafeMailItem", ""));
            object[] itemArguments = new object[] { RuntimeHelpers.GetObjectValue(xItem) };
            NewLateBinding.LateSet(safeItem, null, "Item", itemArguments, null, null);
            if (!string.IsNullOrEmpty(strRTF))
            {
                object[] bodyArguments = new object[] { strRTF };
                NewLateBinding.LateSet(safeItem, null, "RTFBody", bodyArguments, null, null);
            }
            NewLateBinding.LateCall(safeItem, null, "Save", new object[0], null, null, null, true);
            Marshal.ReleaseComObject(RuntimeHelpers.GetObjectValue(safeItem));
            safeItem = null;
            xItem = null;
            GC.Collect();
        }

        /// <summary>
        /// Works on one SafeTaskItem wrapper bound to xItem, in this order: Recipients.Add with
        /// strRecipient, then Assign, then Save.
        /// </summary>
        public static void SetTaskRecipient(object xItem, string strRecipient)
        { 
            object safeItem = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("Redemption.SafeTaskItem", ""));
            object[] itemArguments = new object[] { RuntimeHelpers.GetObjectValue(xItem) };
            NewLateBinding.LateSet(safeItem, null, "Item", itemArguments, null, null);
            object recipients = NewLateBinding.LateGet(safeItem, null, "Recipients", new object[0], null, null, null);
            object[] addArguments = new object[] { strRecipient };
            bool[] copyBack = new bool[] { true };
            // Add is invoked through LateCall here, so its return value is discarded rather than
            // released as in AddRecipient.
            NewLateBinding.LateCall(recipients, null, "Add", addArguments, null, null, copyBack, true);
            if (copyBack[0])
                strRecipient = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(addArguments[0]), typeof(string));
            NewLateBinding.LateCall(safeItem, null, "Assign", new object[0], null, null, null, true);
            NewLateBinding.LateCall(safeItem, null, "Save", new object[0], null, null, null, true);
            Marshal.ReleaseComObject(RuntimeHelpers.GetObjectValue(safeItem));
            safeItem = null;
            xItem = null;
        }
        // <summary>
        // Save the RTF to the Redemption SafeTaskItem 
        // </summary>
        public static void SaveRTFTask(object xItem, string strRTF = "")
        { 
            // Same steps as SaveRTFMailMessage, but the wrapper comes from the SafeTaskItem
            // ProgID, so xItem is handled as a task.
            object safeItem = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("Redemption.SafeTaskItem", ""));
            object[] itemArguments = new object[] { RuntimeHelpers.GetObjectValue(xItem) };
            NewLateBinding.LateSet(safeItem, null, "Item", itemArguments, null, null);
            if (!string.IsNullOrEmpty(strRTF))
            {
                object[] bodyArguments = new object[] { strRTF };
                NewLateBinding.LateSet(safeItem, null, "RTFBody", bodyArguments, null, null);
            }
            NewLateBinding.LateCall(safeItem, null, "Save", new object[0], null, null, null, true);
            Marshal.ReleaseComObject(RuntimeHelpers.GetObjectValue(safeItem));
            safeItem = null;
            xItem = null;
            GC.Collect();
        }
        // <summary>
        // Save the RTF to the Redemption SafeAppointmentItem 
        // </summary>
        public static void SaveRTFAppointment(object xItem, string strRTF = "")
        {
            // Same steps again, with a SafeAppointmentItem wrapper.
            object safeItem = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("Redemption.SafeAppointmentItem", ""));
            object[] itemArguments = new object[] { RuntimeHelpers.GetObjectValue(xItem) };
            NewLateBinding.LateSet(safeItem, null, "Item", itemArguments, null, null);
            if (!string.IsNullOrEmpty(strRTF))
            {
                object[] bodyArguments = new object[] { strRTF };
                NewLateBinding.LateSet(safeItem, null, "RTFBody", bodyArguments, null, null);
            }
            NewLateBinding.LateCall(safeItem, null, "Save", new object[0], null, null, null, true);
            Marshal.ReleaseComObject(RuntimeHelpers.GetObjectValue(safeItem));
            safeItem = null;
            xItem = null;
            GC.Collect();
        }
        /// <summary>
        /// Contact variant of the RTF save: it uses a SafeContactItem wrapper and sets RTFBody only
        /// when strRTF is non-empty. It then saves, releases the wrapper and forces a collection.
        /// </summary>
        public static void SaveRTFContact(object xItem, string strRTF = "")
        { 
            object safeItem = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("Redemption.SafeContactItem", ""));
            object[] itemArguments = new object[] { RuntimeHelpers.GetObjectValue(xItem) };
            NewLateBinding.LateSet(safeItem, null, "Item", itemArguments, null, null);
            if (!string.IsNullOrEmpty(strRTF))
            {
                object[] bodyArguments = new object[] { strRTF };
                NewLateBinding.LateSet(safeItem, null, "RTFBody", bodyArguments, null, null);
            }
            NewLateBinding.LateCall(safeItem, null, "Save", new object[0], null, null, null, true);
            Marshal.ReleaseComObject(RuntimeHelpers.GetObjectValue(safeItem));
            safeItem = null;
            xItem = null;
            GC.Collect();
        }

    }
}
