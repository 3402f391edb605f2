using System;
using System.IO;
using System.Diagnostics;
using Anoto.Notification;
using Anoto.Service;
using Microsoft.Win32;
using PGC2TXT;

namespace MiFormsAnotoPlugin
{
    public class DataCopy : IDataReceiver
    {
        #region Private members

        //
        // options from the registry
        //
        bool _Logging;

        //
        // log: writes to a temporary file
        //
        void LogMessage(string strMessage)
        {
            // Nothing is written while logging is off. When it is on, each call opens the file,
            // appends one timestamped line and closes it again.
            if (_Logging)
            {
                string strFile = Path.Combine(Path.GetTempPath(), "Mi-Forms Anoto Plugin Log.txt");
                TextWriter twl = File.AppendText(strFile);
                twl.WriteLine("[" + DateTime.Now.ToString() + "] - " + strMessage);
                twl.Close();
            }
        }

        //
        // transform directory name
        //
        string ProcessDirName(string strDir)
        {
            string strUnpackedDir = strDir;
            // Each bracketed token is replaced with the matching special folder of the account
            // running this code. For example, "[CSIDL_APPDATA]\Forms" becomes that user's roaming
            // AppData folder followed by \Forms. Text that matches no token is left unchanged.
            strUnpackedDir = strUnpackedDir.Replace("[CSIDL_PERSONAL]", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            strUnpackedDir = strUnpackedDir.Replace("[CSIDL_DESKTOPDIRECTORY]", Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            strUnpackedDir = strUnpackedDir.Replace("[CSIDL_APPDATA]", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            strUnpackedDir = strUnpackedDir.Replace("[CSIDL_COMMON_APPDATA]", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
            strUnpackedDir = strUnpackedDir.Replace("[CSIDL_PROGRAM_FILES]", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
            return strUnpackedDir;
        }
        
        //
        // WriteTextFileAndLaunchApp
        // this method does the real work of writing the text
        // to a file and launching the target application.
        //
        bool WriteTextFileAndLaunchApp(string strText, string strPaperCategory)
        {
            // Any exception, such as an I/O or registry error or a failed process start, is logged
            // and turned into a false return. The caller then aborts the transfer.
            try
            {
                //
                // Read options from the registry
                //
                string strStorageDir = "";
                string strExe = "";
                string strWorkingDir = "";
                string strArgs = "";
                
                // Each paper category has its own subkey under the plugin key. When that subkey is
                // absent, the method returns false and nothing is written.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\TalroVel\Mi-Forms\Anoto\" + strPaperCategory);
                if (rk != null)
                {
                    strStorageDir = (String)rk.GetValue("StorageDir", "");
                    LogMessage("Storage directory: " + strStorageDir);

                    strStorageDir = ProcessDirName(strStorageDir);
                    LogMessage("Processed storage directory: " + strStorageDir);
                    // CreateDirectory does nothing when the folder already exists. An empty
                    // StorageDir makes it throw, so the method returns false and the transfer is
                    // aborted.
                    Directory.CreateDirectory(strStorageDir);

                    strExe = (String)rk.GetValue("Executable", "");
                    LogMessage("Executable: " + strExe);

                    strArgs = (String)rk.GetValue("Arguments", "");
                    LogMessage("Arguments: " + strArgs);

                    strWorkingDir = (String)rk.GetValue("WorkingDir", "");
                    LogMessage("Working directory: " + strWorkingDir);

                    rk.Close();
                }
                else
                {
                    LogMessage(@"Could not open regkey: Software\TalroVel\Mi-Forms\Anoto\" + strPaperCategory);
                    return false;
                }

                //
                // Write the data to the storage directory
                //
                string strFile = "";
                // The file name is the current tick count, for example 638000000000000000.txt. Two
                // writes in the same tick would get the same name, and File.CreateText would
                // overwrite the first file.
                strFile = Path.Combine(strStorageDir, DateTime.Now.Ticks.ToString() + ".txt");
                                
                LogMessage("Writing file: " + strFile);
                TextWriter tw = File.CreateText(strFile);
                tw.WriteLine(strText);
                tw.Close();
                LogMessage("Wrote file");
                
                //
                // Launch the external application
                //
                if (strWorkingDir != "")
                {
                    LogMessage("Changing current directory to: " + strWorkingDir);
                    // Sets the working directory for the whole process, not just the started
                    // program, and it stays changed after this call returns. A missing directory
                    // throws here, and the exception path returns false.
                    Environment.CurrentDirectory = strWorkingDir;
                }

                if (strExe != "")
                {
                    ProcessStartInfo psi = new ProcessStartInfo();
                    // With shell execute on, Executable can be a document or any file with a
                    // registered handler, not only an .exe.
                    psi.UseShellExecute = true;
                    psi.FileName = strExe;
                    psi.Arguments = strArgs;
                    if (strWorkingDir != "")
                    {
                        psi.WorkingDirectory = strWorkingDir;
                    }
                    LogMessage("Starting process");
                    Process.Start(psi);
                }

                return true;
            }
            catch (Exception ex)
            {
                LogMessage("EXCEPTION: " + ex.Message);
                return false;
            }
        }
        //
        // Notify - a notification has been received
        //
        void IDataReceiver.Notify(string cat, object data)
        {
            // 
            // Read ooptions from the registry
            //
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\TalroVel\Mi-Forms\Anoto\");
            if (rk != null)
            {
                // Logging stays on once any notification has turned it on. Clearing the registry
                // value does not switch it off again, because _Logging is never reset to false.
                if ((string)rk.GetValue("Plugin Logging") == "1")
                    _Logging = true;

                rk.Close();
            }

            LogMessage("Notification received -- paper category: " + cat);
            
            //
            // Create and initialize the pen request
            //
			PenRequest Request = new PenRequest();;
            LogMessage("Created pen request");

            Request.Initialize(data);
            LogMessage("Initialized pen request with data");

            //
            // Convert the request into a text string.  If the request
            // did not contain PGC data, ToText will return empty string
            //
            PGCConverter converter = new PGCConverter();
            string Txt = converter.RequestToText(Request);

            LogMessage("Converted request to text");

            //
            // If there is text, write it to the external 
            // application directory and launch the program
            //
            if (Txt != "")
            {
                bool retVal = WriteTextFileAndLaunchApp(Txt, cat);
                LogMessage("Writing and launching returned: " + retVal.ToString());
                // Commit happens only after the file is written and the program is started. Any
                // failure, including a missing registry key or an empty StorageDir, aborts so the
                // pen sends again.
                if (retVal == true)
                {
                    //
                    // Copy and launch suceeded - commit the pen timeslot
                    //
                    Request.PenResponse.Commit("Processing Succeeded", "");

                    LogMessage("Committed pen request");

                }
                else
                {
                    //
                    // Copy and launch failed - abort the pen timeslot
                    // This will encourage the pen to try and retransmit
                    // the data at a later time.
                    //
                    Request.PenResponse.Abort("Processing Failed", "");
                    
                    LogMessage("Aborted pen request");
                }
            }
            else
            {
                //
                // There is no PGC text to write, abort the pen timeslot
                // This will encourage the pen to try and retransmit
                // the data at a later time.
                //
                LogMessage("Text returned is empty, aborting...");
                Request.PenResponse.Abort("Processing Failed", "");

                LogMessage("Aborted pen request");
            }
        }

        //
        // PaperCategory - specify the papercat to listen for
        //
        string IDataReceiver.Category
        {
            get
            {
                // Notify is called only for requests tagged with this paper category.
                return "talrovel::mi-forms";
            }
        }
        
        #endregion
    }

}
