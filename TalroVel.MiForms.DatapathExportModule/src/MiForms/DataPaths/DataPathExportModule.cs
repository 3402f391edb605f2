using System;
using System.Collections;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using System.Windows.Forms;

using log4net.Core;


namespace TalroVel.MiForms.DataPaths
{
    /// <summary>
    /// Contains elements for exporting a Mi•Forms form's data paths.
    /// </summary>
	public partial class DataPathExportModule
    {
        #region Member Variables
        /// <summary>
        /// Set by startImpersonation and used by stopImpersonation to revert. One module instance
        /// tracks only the most recent impersonation.
        /// </summary>
        private System.Security.Principal.WindowsImpersonationContext wic = null;
        #endregion

        #region Constructors
        public DataPathExportModule()
        {
        }
        #endregion

        #region Events and Delegates
        /// <summary>
		/// Provides information about an event that occurs after the data path export routine ends.
		/// </summary>
		[Serializable]
		public class AfterDataPathRunEventArgs : EventArgs
		{
			/// <summary>
			/// The Data Path that was exported.
			/// </summary>
			internal DataPath _DataPath;
			/// <summary>
			/// The Data Path that was exported.
			/// </summary>
			public DataPath DataPath { get { return _DataPath; } }
			/// <summary>
			/// The results of the data export process.
			/// </summary>
			internal ExportResult _ExportResult;
			/// <summary>
			/// The results of the data export process.
			/// </summary>
			public ExportResult Result { get { return _ExportResult; } }
		}
		/// <summary>
		/// The delegate for the form event that is thrown after the data path export routine ends.
		/// </summary>
		public delegate void AfterDataPathRunEventHandler(object sender, AfterDataPathRunEventArgs e);
        /// <summary>
        /// The function associated with the data path export routine ending.
        /// </summary>
        public event AfterDataPathRunEventHandler AfterDataPathRun;
		
		/// <summary>
		/// Provides information about an event that occurs before the data path export routine begins.
		/// </summary>
		[Serializable]
		public class BeforeDataPathRunEventArgs : EventArgs
		{
			/// <summary>
			/// Set to true to cancel the data path export routine.
			/// </summary>
			private bool _bCancel;
			/// <summary>
			/// Set to true to cancel the data path export routine.
			/// </summary>
			public bool Cancel
			{
				get { return _bCancel; }
				set { _bCancel = value; }
			}
			/// <summary>
			/// The Data Path that will be exported.
			/// </summary>
			internal DataPath _DataPath;
			/// <summary>
			/// The Data Path that will be exported.
			/// </summary>
			public DataPath DataPath { get { return _DataPath; } }
		}
		/// <summary>
		/// The delegate for the form event that is thrown before the data path export routine begins.
		/// </summary>
		public delegate void BeforeDataPathRunEventHandler(object sender, BeforeDataPathRunEventArgs e);
		/// <summary>
		/// The function associated with the data path export routine beginning.
		/// </summary>
		public event BeforeDataPathRunEventHandler BeforeDataPathRun;
        #endregion

        #region Properties
        /// <summary>
        /// The default file export path.
        /// </summary>
        public static string DefaultPath
        {
            get;
            set;
        }

        #endregion
        #region Methods


        #region Public Methods
        /// <summary>
		/// Exports the form's data paths.
		/// </summary>
        /// <param name="xForm">The form whose data paths you want to export.</param>
		/// <param name="bReExportCompleted">If true, re-exports already completed data paths. Default is true.</param>
		/// <param name="bStopOnError">If true, stops if there is an error exporting a data path. Default is false.</param>
		/// <param name="bExportClientSide">If true, exports client-side paths, those where the data path scope is Client Only. Default is false.</param>
		/// <param name="bExportServerSide">If true, exports server-side paths, those where the data path scope is Server Only, and the form's reports. Default is true.</param>
		/// <returns>Returns the list of export results. The exports may succeed or fail. This doesn't determine whether the form or paths were corrupt.</returns>
		public ArrayList ExportAllDataPaths(LoadedForm xForm, bool bReExportCompleted, bool bStopOnError,
			bool bExportClientSide, bool bExportServerSide)
		{
			// Callers always get a list. It is empty when the form or its inner form is null, or
			// when no path qualifies.
			ArrayList xResults = new ArrayList();

			if (xForm == null)
				return xResults;
			if (xForm.Form == null)
				return xResults;

			// A path whose scope is neither ClientOnly nor ServerOnly passes both scope filters,
			// so it is always considered.
			foreach (DataPath xDataPath in xForm.Form.DataPaths)
			{
				//Skip client-side data paths if not exporting them
				if ((xDataPath.Scope == DataPathScope.Client) && (!bExportClientSide))
					continue;
				//Skip server-side data paths if not exporting them
				if ((xDataPath.Scope == DataPathScope.Server) && (!bExportServerSide))
					continue;

				if ((xDataPath.Complete) && (!bReExportCompleted))
					continue;

				// A null result is skipped without counting as an error, so it never triggers
				// bStopOnError.
				ExportResult xResult = ExportDataPath(xForm, xDataPath);
				if (xResult != null)
					xResults.Add(xResult);
				if (xResult == null)
					continue;

				// The failed result is added before the run stops, so with bStopOnError it is always
				// the last entry in the list.
				if (xResult.Success == false)
				{
					if (bStopOnError)
						return xResults;
				}
			}

			// Reports run with the server-side paths: their PDFs are saved under DefaultPath, which the
			// host sets. Each result is recorded like a path's, under "Report - " and the report's name.
			if (bExportServerSide)
			{
				foreach (Report xReport in xForm.Form.Reports)
				{
					// Only overlay reports have a generator; the base one makes nothing.
					if (!(xReport is PDFOverlayReport))
						continue;
					ExportResult xResult = new Reports.PDFOverlayReport().GenerateReport(xReport);
					xForm.Form.Validator.AddExportResult(xResult);
					xResults.Add(xResult);
					if (!xResult.Success && bStopOnError)
						break;
				}
			}

			return xResults;
        }
        /// <summary>
        /// Impersonates on the calling thread. A failed logon returns false and leaves any earlier
        /// context in place. SetLastError lets the caller read the Win32 error code.
        /// </summary>
        public bool startImpersonation(string username, string domain, string password)
        {
            IntPtr hImpToken = new System.IntPtr(0);
            // Logon type and provider are passed as raw values. The token arrives in hImpToken
            // only when the call succeeds.
            bool success = LogonUser(username, domain, password, 2, 0, ref hImpToken);
            if (success)
            {
                System.Security.Principal.WindowsIdentity wid = new System.Security.Principal.WindowsIdentity(hImpToken);
                wic = wid.Impersonate();
            }
            return success;
        }

        /// <summary>
        /// Returns true when nothing is being impersonated, and false only if Undo throws. The
        /// context stays assigned after it is undone.
        /// </summary>
        public bool stopImpersonation()
        {
            try
            {
                if (wic != null)
                {
                    wic.Undo();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LogonUser(String lpszUsername, String lpszDomain, String lpszPassword,
                       int dwLogonType, int dwLogonProvider, ref IntPtr phToken);
        #endregion

        #endregion
        /// <summary>
        /// Exporters build messages from this table with string.Format, which throws on a null
        /// format. Every key they look up must exist here.
        /// </summary>
        internal static ResourceManager rm = new ResourceManager("TalroVel.MiForms.DatapathExportModule.StringTable", Assembly.GetExecutingAssembly());
        public static string AzureAccount { get; set;  }

        public static string AzureKey { get; set; }

        public static string AzureEndpoint { get; set; }
        public log4net.ILog Logger
        {
            get;set;
        }
    }
}
