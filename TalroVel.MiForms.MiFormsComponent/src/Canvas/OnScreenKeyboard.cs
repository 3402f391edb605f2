/*
 * Both methods reach the keyboard only through the operating system. ShowKeyboard starts the
 * executable from the common program files folder, and only if the file exists there. HideKeyboard
 * looks up the keyboard's main window by class name and posts it a close system command. Any
 * exception is logged and not rethrown, so a failure never interrupts the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace TalroVel.MiForms.Canvas
{
    /// <summary>
    /// Shows and hides the system's touch keyboard (the tablet input panel) for text fields touched
    /// with a finger. Where the panel is not installed nothing is shown.
    /// </summary>
    internal static class OnScreenKeyboard
    {
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CLOSE = 0xF060;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        private static string KeyboardPath
        {
            get
            {
                // The folder is resolved at run time, so the path follows this machine's install
                // location instead of a fixed drive.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"microsoft shared\ink\TabTip.exe");
            }
        }

        internal static void ShowKeyboard()
        {
            try
            {
                if (File.Exists(KeyboardPath))
                    Process.Start(KeyboardPath);
            }
            catch (Exception ex)
            {
                Globals.LogException(ex);
            }
        }

        internal static void HideKeyboard()
        {
            try
            {
                IntPtr hWnd = FindWindow("IPTip_Main_Window", null);
                // PostMessage queues the close command and returns without waiting. When no window
                // is found, nothing is sent.
                if (hWnd != IntPtr.Zero)
                    PostMessage(hWnd, WM_SYSCOMMAND, SC_CLOSE, 0);
            }
            catch (Exception ex)
            {
                Globals.LogException(ex);
            }
        }
    }
}
