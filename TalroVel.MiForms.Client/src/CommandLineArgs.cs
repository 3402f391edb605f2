/*
 * Turns the program's command-line arguments into a set of read-only flags and file names, all
 * filled in once by the constructor. Each argument beginning with "/" is lower-cased and matched
 * against known switches, and any other argument is ignored. The import and launch switches also
 * take the text after the first colon as a file name. If a switch repeats, a later copy's name
 * replaces an earlier one, and the name stays "" when no colon is given.
 */
using System;

namespace TalroVel.MiForms.Client
{
    class CommandLineArgs
    {
        private bool _bVerificationMode = false;
        internal bool VerificationMode { get { return _bVerificationMode; } }

        private bool _bInkOnly = false;
        internal bool ProcessInkOnly { get { return _bInkOnly; } }

        private bool _bImportMFT = false;
        internal bool ImportMFT { get { return _bImportMFT; } }

        /// <summary>
        /// This name, and the session and launch-file names below that have setters, can be changed
        /// by callers after parsing, while the flags cannot.
        /// </summary>
        private string _strMFTFileName = "";
        internal string MFTFileName { get { return _strMFTFileName; } set { _strMFTFileName = value; } }

        private bool _bImportMFTZ = false;
        internal bool ImportMFTZ { get { return _bImportMFTZ; } }

        private string _strMFTZFileName = "";
        internal string MFTZFileName { get { return _strMFTZFileName; } }

        private bool _bSilent = false;
        internal bool Silent { get { return _bSilent; } }

        private bool _bImportMFS = false;
        internal bool ImportMFS { get { return _bImportMFS; } }

        private bool _bImportMFSE = false;
        internal bool ImportMFSE { get { return _bImportMFSE; } }

        private string _strMFSFileName = "";
        internal string MFSFileName { get { return _strMFSFileName; } set { _strMFSFileName = value; } }

        private string _strMFSEFileName = "";
        internal string MFSEFileName { get { return _strMFSEFileName; } set { _strMFSEFileName = value; } }

        private bool _bImportMFSZ = false;
        internal bool ImportMFSZ { get { return _bImportMFSZ; } }

        private string _strMFSZFileName = "";
        internal string MFSZFileName { get { return _strMFSZFileName; } }

        private bool _bRunMFL = false;
        internal bool RunMFL { get { return _bRunMFL; } }

        private bool _bRunMFLZ = false;
        internal bool RunMFLZ { get { return _bRunMFLZ; } }

        private string _strMFLFileName = "";
        internal string MFLFileName { get { return _strMFLFileName; } set { _strMFLFileName = value; } }

        private string _strMFLZFileName = "";
        internal string MFLZFileName { get { return _strMFLZFileName; } }

        private bool _bDoNotOpen = false;
        internal bool DoNotOpen { get { return _bDoNotOpen; } }

        private bool _bReadOnly = false;
        internal bool ReadOnly { get { return _bReadOnly; } }

        private bool _bExit = false;
        internal bool Exit { get { return _bExit; } }

        private bool _bReloadTemplates = false;
        internal bool ReloadTemplates { get { return _bReloadTemplates; } }

        private bool _bReloadSessions = false;
        internal bool ReloadSessions { get { return _bReloadSessions; } }

        private bool _bReloadServerConfig = false;
        internal bool ReloadServerConfig { get { return _bReloadServerConfig; } }

        /// <summary>
        /// Takes the arguments in order with no checks on their count. An empty array leaves every
        /// flag false and every name "".
        /// </summary>
        internal CommandLineArgs(string[] strArgs)
        {
            string strArg;
            foreach (string strCommand in strArgs)
            {
                // Only this lower-cased copy is used to match switch names, so "/ReadOnly" and
                // "/readonly" act the same. File names are cut from the original strCommand, so
                // they keep their case.
                strArg = strCommand.ToLower();
                if (strCommand.StartsWith("/", StringComparison.OrdinalIgnoreCase))
                {
                    // Switches checked with == must match in full. Those checked with StartsWith
                    // also match longer text, which is what lets a ":name" suffix follow them.
                    if (strArg == "/verification")
                    {
                        _bVerificationMode = true;
                    }
                    else if (strArg == "/inkonly")
                    {
                        _bInkOnly = true;
                    }
                    else if (strArg.StartsWith("/import_templates"))
                    {
                        // This branch has to come before "/import_template", because every
                        // "/import_templates..." argument also starts with "/import_template". In
                        // the other order the plural form would set ImportMFT.
                        _bImportMFTZ = true;
                        if (strCommand.IndexOf(":", StringComparison.OrdinalIgnoreCase) > -1)
                        {
                            // IndexOf finds the first colon, so a Windows path keeps its own
                            // colon. For example, "/import_templates:C:\a.mftz" gives "C:\a.mftz".
                            _strMFTZFileName = strCommand.Substring(strCommand.IndexOf(":") + 1); //get everything after the : sign
                        }
                    }
                    else if (strArg.StartsWith("/import_template"))
                    {
                        _bImportMFT = true;
                        if (strCommand.IndexOf(":") > -1)
                        {
                            _strMFTFileName = strCommand.Substring(strCommand.IndexOf(":") + 1); //get everything after the : sign
                        }
                    }
                    else if (strArg.StartsWith("/silent"))
                    {
                        _bSilent = true;
                    }
                    else if (strArg.StartsWith("/import_sessions"))
                    {
                        // This plural form is checked before "/import_session" for the same prefix
                        // reason as the template switches.
                        _bImportMFSZ = true;
                        if (strCommand.IndexOf(":") > -1)
                        {
                            _strMFSZFileName = strCommand.Substring(strCommand.IndexOf(":") + 1); //get everything after the : sign
                        }
                    }
                    else if (strArg.StartsWith("/import_session"))
                    {
                        _bImportMFS = true;
                        if (strCommand.IndexOf(":") > -1)
                        {
                            _strMFSFileName = strCommand.Substring(strCommand.IndexOf(":") + 1); //get everything after the : sign
                            // A session file ending in ".mfse" is moved from the MFS fields to the
                            // MFSE fields, so at most one of ImportMFS and ImportMFSE is true for
                            // that argument. The test is against the original text, so only the
                            // lowercase extension is redirected. For example,
                            // "/import_session:x.mfse" sets ImportMFSE with MFSEFileName "x.mfse"
                            // and leaves MFSFileName "".
                            if (_strMFSFileName.EndsWith(".mfse"))
                            {
                                _bImportMFS = false;
                                _bImportMFSE = true;
                                _strMFSEFileName = _strMFSFileName;
                                _strMFSFileName = "";
                            }
                        }
                    }
                    else if (strArg.StartsWith("/launchfiles"))
                    {
                        // This branch must come before "/launchfile", since "/launchfiles..." also
                        // starts with "/launchfile".
                        _bRunMFLZ = true;
                        if (strCommand.IndexOf(":") > -1)
                        {
                            _strMFLZFileName = strCommand.Substring(strCommand.IndexOf(":") + 1); //get everything after the : sign
                        }
                    }
                    else if (strArg.StartsWith("/launchfile"))
                    {
                        _bRunMFL = true;
                        if (strCommand.IndexOf(":") > -1)
                        {
                            _strMFLFileName = strCommand.Substring(strCommand.IndexOf(":") + 1); //get everything after the : sign
                        }
                    }
                    else if (strArg == "/donotopen")
                    {
                        _bDoNotOpen = true;
                    }
                    else if (strArg == "/readonly")
                    {
                        _bReadOnly = true;
                    }
                    else if (strArg == "/exit")
                    {
                        // Like every other flag, this one is only recorded here. The class does
                        // not act on it.
                        _bExit = true;
                    }
                    //Call to reload templates without restarting the client app
                    else if (strArg == "/reload_templates")
                    {
                        // Each reload switch sets its own flag, so several can be given together
                        // and all of them will be true.
                        _bReloadTemplates = true;
                    }
                    //Call to reload sessions without restarting the client app
                    else if (strArg == "/reload_sessions")
                    {
                        _bReloadSessions = true;
                    }
                    else if (strArg == "/server_config_updated")
                    {
                        _bReloadServerConfig = true;
                    }
                }
            }
        }
    }
}
