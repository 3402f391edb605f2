namespace TalroVel.MiForms {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class StringTable {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringTable() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TalroVel.MiForms.StringTable", typeof(StringTable).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No camera found.
        /// </summary>
        internal static string Camera_Not_Found {
            get {
                return ResourceManager.GetString("Camera_Not_Found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Capture.
        /// </summary>
        internal static string Capture {
            get {
                return ResourceManager.GetString("Capture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear.
        /// </summary>
        internal static string Clear {
            get {
                return ResourceManager.GetString("Clear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear Group.
        /// </summary>
        internal static string Clear_Group {
            get {
                return ResourceManager.GetString("Clear Group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        internal static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to East.
        /// </summary>
        internal static string East {
            get {
                return ResourceManager.GetString("East", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occurred in After Datapaths Run event.
        /// </summary>
        internal static string Err_AfterDatapathsRunEvent {
            get {
                return ResourceManager.GetString("Err_AfterDatapathsRunEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Already Initialized!.
        /// </summary>
        internal static string Err_AlreadyInit {
            get {
                return ResourceManager.GetString("Err_AlreadyInit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Script compile failed!.
        /// </summary>
        internal static string Err_CompileFailed {
            get {
                return ResourceManager.GetString("Err_CompileFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Critical error with the following error message: {0}.
        /// </summary>
        internal static string Err_CriticalError {
            get {
                return ResourceManager.GetString("Err_CriticalError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download request failed!.
        /// </summary>
        internal static string Err_DownloadFailed {
            get {
                return ResourceManager.GetString("Err_DownloadFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error calling event method &apos;{0}&apos;.
        /// </summary>
        internal static string Err_EventMethodCall {
            get {
                return ResourceManager.GetString("Err_EventMethodCall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Event stack depth initialized to an invalid value: {0}.
        /// </summary>
        internal static string Err_EventStackDepth {
            get {
                return ResourceManager.GetString("Err_EventStackDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fatal error: Overflow in event stack!.
        /// </summary>
        internal static string Err_EventStackOverflow {
            get {
                return ResourceManager.GetString("Err_EventStackOverflow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}.
        /// </summary>
        internal static string Err_Exception {
            get {
                return ResourceManager.GetString("Err_Exception", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to initialize instance object! Exception occured: {0}.
        /// </summary>
        internal static string Err_InitializeInstanceObject {
            get {
                return ResourceManager.GetString("Err_InitializeInstanceObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error validating license information!.
        /// </summary>
        internal static string Err_License {
            get {
                return ResourceManager.GetString("Err_License", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This execution is not licensed: {0}.
        /// </summary>
        internal static string Err_License_Executable {
            get {
                return ResourceManager.GetString("Err_License_Executable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The license has expired!.
        /// </summary>
        internal static string Err_License_Expired {
            get {
                return ResourceManager.GetString("Err_License_Expired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not look up the IP address of the machine: {0}.
        /// </summary>
        internal static string Err_License_IPResolve {
            get {
                return ResourceManager.GetString("Err_License_IPResolve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not download the license information from the server: {0}.
        /// </summary>
        internal static string Err_License_Server {
            get {
                return ResourceManager.GetString("Err_License_Server", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not validate license signature!.
        /// </summary>
        internal static string Err_License_Signature {
            get {
                return ResourceManager.GetString("Err_License_Signature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not read license information from {0}: {1}.
        /// </summary>
        internal static string Err_License_XML {
            get {
                return ResourceManager.GetString("Err_License_XML", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Something went horribly wrong: no instance object!.
        /// </summary>
        internal static string Err_NoInstanceObject {
            get {
                return ResourceManager.GetString("Err_NoInstanceObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No license information found: {0}.
        /// </summary>
        internal static string Err_NoLicenseFound {
            get {
                return ResourceManager.GetString("Err_NoLicenseFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to recognition initialization failed.
        /// </summary>
        internal static string Err_RecoInit {
            get {
                return ResourceManager.GetString("Err_RecoInit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to recognition initialization did not complete. Please go to Control Panel &gt; Ink Recognition and probe your installation..
        /// </summary>
        internal static string Err_RecoInitMsg {
            get {
                return ResourceManager.GetString("Err_RecoInitMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not load assembly reference &apos;{0}&apos;: {1}.
        /// </summary>
        internal static string Err_SetupReferences {
            get {
                return ResourceManager.GetString("Err_SetupReferences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not extract file &apos;{0}&apos; from assembly resource! {1}.
        /// </summary>
        internal static string Err_UnpackResource {
            get {
                return ResourceManager.GetString("Err_UnpackResource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Control {0}.
        /// </summary>
        internal static string EvtClass_Control {
            get {
                return ResourceManager.GetString("EvtClass_Control", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Form.
        /// </summary>
        internal static string EvtClass_Form {
            get {
                return ResourceManager.GetString("EvtClass_Form", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page &apos;{0}&apos;.
        /// </summary>
        internal static string EvtClass_Page {
            get {
                return ResourceManager.GetString("EvtClass_Page", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adding assembly reference &apos;{0}&apos; from namespace &apos;{1}&apos;.
        /// </summary>
        internal static string EvtDisp_AddingAssembly {
            get {
                return ResourceManager.GetString("EvtDisp_AddingAssembly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Firing event &apos;OnFormEvent&apos; on &apos;{0}&apos;.
        /// </summary>
        internal static string FiringControlEvent {
            get {
                return ResourceManager.GetString("FiringControlEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Firing event &apos;OnFormEvent&apos; on form &apos;{0}&apos;.
        /// </summary>
        internal static string FiringEvent {
            get {
                return ResourceManager.GetString("FiringEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Firing event &apos;OnFormEvent&apos; on page &apos;{0}&apos;.
        /// </summary>
        internal static string FiringPageEvent {
            get {
                return ResourceManager.GetString("FiringPageEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image Description.
        /// </summary>
        internal static string Image_Description {
            get {
                return ResourceManager.GetString("Image Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import.
        /// </summary>
        internal static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low Confidence Fields.
        /// </summary>
        internal static string Low_Confidence_Fields {
            get {
                return ResourceManager.GetString("Low Confidence Fields", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No camera found.
        /// </summary>
        internal static string No_Camera {
            get {
                return ResourceManager.GetString("No_Camera", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Low Confidence Fields.
        /// </summary>
        internal static string No_Low_Confidence_Fields {
            get {
                return ResourceManager.GetString("No Low Confidence Fields", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Validation Errors.
        /// </summary>
        internal static string No_Validation_Errors {
            get {
                return ResourceManager.GetString("No Validation Errors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to North.
        /// </summary>
        internal static string North {
            get {
                return ResourceManager.GetString("North", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page.
        /// </summary>
        internal static string Page {
            get {
                return ResourceManager.GetString("Page", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Play.
        /// </summary>
        internal static string Play {
            get {
                return ResourceManager.GetString("Play", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please Wait.
        /// </summary>
        internal static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to product.
        /// </summary>
        internal static string product {
            get {
                return ResourceManager.GetString("product", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recognize Ink.
        /// </summary>
        internal static string Recognize_Ink {
            get {
                return ResourceManager.GetString("Recognize Ink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Record.
        /// </summary>
        internal static string Record {
            get {
                return ResourceManager.GetString("Record", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recording.
        /// </summary>
        internal static string Recording {
            get {
                return ResourceManager.GetString("Recording", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rotate.
        /// </summary>
        internal static string Rotate {
            get {
                return ResourceManager.GetString("Rotate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to second.
        /// </summary>
        internal static string second {
            get {
                return ResourceManager.GetString("second", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to seconds.
        /// </summary>
        internal static string seconds {
            get {
                return ResourceManager.GetString("seconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized server name.
        /// </summary>
        internal static string server {
            get {
                return ResourceManager.GetString("server", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to South.
        /// </summary>
        internal static string South {
            get {
                return ResourceManager.GetString("South", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StackTrace.
        /// </summary>
        internal static string StackTrace {
            get {
                return ResourceManager.GetString("StackTrace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stop.
        /// </summary>
        internal static string Stop {
            get {
                return ResourceManager.GetString("Stop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The GPS device is already in use..
        /// </summary>
        internal static string The_GPS_device_is_already_in_use_ {
            get {
                return ResourceManager.GetString("The GPS device is already in use.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transcribed Text.
        /// </summary>
        internal static string Transcribed_Text {
            get {
                return ResourceManager.GetString("Transcribed Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Validation Errors.
        /// </summary>
        internal static string Validation_Errors {
            get {
                return ResourceManager.GetString("Validation Errors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to West.
        /// </summary>
        internal static string West {
            get {
                return ResourceManager.GetString("West", resourceCulture);
            }
        }
    }
}
