/*
 * Starts the client: it picks the base and licence folders, lets only one instance run, checks for
 * a licence and then runs the main window. SetupBaseDir fills Globals' folder paths and
 * _OverrideDir, which Globals.SetupDatabases later reads to decide whether templates, sessions and
 * pen files live in one shared folder or under each user's folder. A second start opens no window;
 * it hands its arguments to the running instance through arguments.txt in the base folder and a
 * window message.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

using TalroVel.MiForms.Client.Resources;

namespace TalroVel.MiForms.Client
{
	/// <summary>
	/// The client's start (FrmMain's MainOld and SetupBaseDir, moved here so that nothing loads
	/// the main window's class before the licence check has passed).
	/// </summary>
	internal static class Program
	{
            /// <summary>
            /// set up the working directory based on the user sessions we find stored in program files
            /// </summary>
            internal static void SetupBaseDir()
            {
                    // The licence folder is set and created first because Main looks for the
                    // licence there right after this method returns.
                    Globals.LicenseDir = License.DefaultLicensePath();
                    Directory.CreateDirectory(Globals.LicenseDir);

                    // With no Client key under HKLM, or a key without BaseDirectory, the per-user
                    // AppData folder is used instead.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\" + Branding.Get("Registry_Key") + "\\Client");
                    if (key != null)
                    {
                            object objBaseDir = key.GetValue("BaseDirectory");
                            if (objBaseDir != null)
                            {
                                    Globals.BaseDir = objBaseDir.ToString();
                                    // The trailing backslash lets callers append file names
                                    // directly, as BaseDir + "users.xml" does.
                                    if (!Globals.BaseDir.EndsWith(@"\", StringComparison.OrdinalIgnoreCase))
                                    {
                                            Globals.BaseDir += @"\";
                                    }

                                    // These shared folders stay in force because _OverrideDir
                                    // keeps its true default on this path, so SetupDatabases does
                                    // not replace them with per-user ones.
                                    Globals.TemplateDir = Globals.BaseDir + @"\Templates\";
                                    Globals.AnotoDir = Globals.BaseDir + @"\Anoto\";
                                    Globals.SessionDir = Globals.BaseDir + @"\Sessions\";
                            }
                            else
                            {
                                    // standard, after Windows 7 - C:\Users\{UserName}\AppData\Roaming\TalroVel\Mi-Forms\
                                    // Windows XP - C:\Documents and Settings\{UserName}\Application Data\TalroVel\Mi-Forms\

                                    Globals.BaseDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                                    Globals.BaseDir = Globals.BaseDir + "\\" + Branding.Get("Storage_Path") + "\\";

                                    Globals._OverrideDir = false;
                            }

                            key.Close();
                    }
                    else
                    {
                            // standard, after Windows 7 - C:\Users\{UserName}\AppData\Roaming\TalroVel\Mi-Forms\
                            // Windows XP - C:\Documents and Settings\{UserName}\Application Data\TalroVel\Mi-Forms\
                            Globals.BaseDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                            Globals.BaseDir = Globals.BaseDir + "\\" + Branding.Get("Storage_Path") + "\\";

                            Globals._OverrideDir = false;
                    }
            }

            /// <summary>
            /// Windows Forms needs a single-threaded apartment on its UI thread for the clipboard
            /// and drag and drop.
            /// </summary>
            [STAThread]
            private static void Main(string[] args)
            {
                    // force application to run on one proc for anoto reasons.
                    try
                    {
                            // The optional cpu.txt holds a number that is ANDed with the current
                            // affinity mask; for example, a mask of 15 and a file holding 1 give
                            // 1, a single processor. A missing file leaves affinity alone, and a
                            // non-numeric file throws into the empty catch, which also leaves it
                            // alone.
                            String strProcFileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                            strProcFileName = Path.Combine(strProcFileName, "TalroVel");
                            strProcFileName = Path.Combine(strProcFileName, "Client");
                            strProcFileName = Path.Combine(strProcFileName, "cpu.txt");
                            if (File.Exists(strProcFileName))
                            {
                                    String strProcBits = File.ReadAllText(strProcFileName).Trim();
                                    Process curProc = Process.GetCurrentProcess();
                                    Int64 curMask = (Int64)curProc.ProcessorAffinity;
                                    curMask &= Convert.ToInt32(strProcBits);
                                    curProc.ProcessorAffinity = (IntPtr)curMask;
                            }
                    }
                    catch
                    {

                    }

                    // Stored in Globals before the instance check, so it is set whichever branch
                    // runs.
                    Globals.CommandLineArgs = new CommandLineArgs(args);
                    bool bRunning;
                    string strMutexName = "";

                    strMutexName = "MUTEX -- " + Branding.Get("Product_Name");

                    // bRunning comes back true only when this call created the named mutex, that
                    // is, when no other instance holds it; this process then owns it until
                    // ReleaseMutex below.
                    System.Threading.Mutex objMutex = new System.Threading.Mutex(true, strMutexName, out bRunning);
                    // Both branches need the base folder: the first for the licence folder and the
                    // exception log, the second for arguments.txt.
                    SetupBaseDir();
                    if (bRunning)
                    {
                            bool LicenseExists = false;
                            License xlic = new License();
                            // The licence folder is tried first and the registry only when it has
                            // none; with neither, an alert is shown and the client exits.
                            LicenseExists = xlic.GetLicenseFromPath(Globals.LicenseDir, "", "");
                            if (!LicenseExists)
                                    LicenseExists = xlic.GetLicenseFromRegistry("");

                            if (!LicenseExists)
                            {
                                    MsgBox.ShowAlert(Branding.Get("Product_Name"), Messages.Get("NoValidLicense"));
                                    return;
                            }
                            else
                            {
                                    // Any other value keeps the Enterprise level that Globals
                                    // starts with.
                                    if (xlic.GetApplicationParameter("FeatureLevel") == "1")
                                    {
                                            Globals.FeatureLevel = LicenseLevel.Basic;
                                    }

                                    Application.EnableVisualStyles();
                                    Application.DoEvents();
                                    try
                                    {
                                            // The constructor blocks in Application.Run until the
                                            // main window closes. An exception escaping it shows
                                            // the inner message, if any, then the outer one, and
                                            // appends the whole exception to exception.txt in the
                                            // base folder.
                                            MFClientApp objApp = new MFClientApp() ;
                                    }
                                    catch (Exception ex)
                                    {
                                            if (ex.InnerException != null)
                                                    System.Windows.Forms.MessageBox.Show(ex.InnerException.Message, "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            System.Windows.Forms.MessageBox.Show(ex.Message, "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            Globals.DumpException(ex);
                                    }
                            }
                            // so we can run again
                            objMutex.ReleaseMutex();
                    }
                    else
                    {
                            // there's already an instance running, so send it the command line args
                            // package up the command line args and write to disk

                            // get the current process (i.e. ourself)
                            Process curProcess = Process.GetCurrentProcess();

                            // get a list of all current processes (including ourself)
                            Process[] processList = Process.GetProcesses();

                            // loop through all processes and find us
                            foreach (Process p in processList)
                            {
                                    // once we find ourself (by comparing name)
                                    // skip ourself, we want to find any other process with our name
                                    if ((p.ProcessName == curProcess.ProcessName) && p != curProcess)
                                    {
                                            // Each other process with the same name is handed the
                                            // arguments: the file is recreated for each one, so it
                                            // holds only this start's arguments, and that
                                            // process's window is then brought forward and sent a
                                            // message.
                                            StreamWriter streamWriter = File.CreateText(Globals.BaseDir + "arguments.txt");

                                            string strArgs = "";
                                            foreach (string arg in args)
                                            {
                                                    // Arguments are joined with newlines and the last
                                                    // newline is dropped; for {"a", "b"} this gives
                                                    // "a\nb", and no arguments give an empty file.
                                                    strArgs += arg + "\n";
                                            }

                                            if (strArgs.Length > 0)
                                            {
                                                    strArgs = strArgs.Substring(0, strArgs.Length - 1);
                                            }

                                            streamWriter.Write(strArgs);
                                            streamWriter.Close();

                                            // successfully signal the relevant message
                                            // bring the main window to the front
                                            Win32.SetForegroundWindow(p.MainWindowHandle);

                                            // sent it a message so they know we sent them new data
                                            Win32.SendMessage(p.MainWindowHandle, 1024u, 0, 0);
                                    }
                            }
                    }
            }

	}
}
