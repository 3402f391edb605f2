/*
 * Handles the main window's embedded-browser navigation, the sliding full-screen toolbar,
 * license-expiry notices, relaunch requests from another instance, the background agent process,
 * and the switch to a logged-in user. A relaunch arrives as window message 1024. Its arguments are
 * read from arguments.txt, and a one-shot timer then replays them through ProcessCommandLine and
 * ProcessAnotoFiles. LoginDefaultUser looks up the remembered user and hands it to SwitchUsers.
 * SwitchUsers replaces the per-user Prefs store, repairs corrupted databases with the user's
 * consent, and sets the component's credentials and the Anoto output. It then runs updates and
 * either a sync or an agent launch, depending on the Network_UseServer and Network_UseAgent
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

using MsHtmHstInterop;
using IOleCommandTarget = MsHtmHstInterop.IOleCommandTarget;
using IServiceProvider = MsHtmHstInterop.IServiceProvider;
using TD.SandBar;

using TalroVel.CalreTo.Package;

using TalroVel.MiForms.Client.Resources;
using TalroVel.MiForms.Storage;
using TalroVel.MiForms.Storage.Database;
using static TalroVel.MiForms.MiFormsComponent;

namespace TalroVel.MiForms.Client.Dialogs
{
	using Point = System.Drawing.Point;
	using Size = System.Drawing.Size;
    /// <summary>
    /// Main window for the MiFormsClient application
    /// </summary>
    internal partial class FrmMain
            : System.Windows.Forms.Form, IDocHostUIHandler
    {
            /// <summary>
            /// Two navigations are cancelled and handled here instead. The pseudo URL
            /// "client::open" runs the File &gt; Open handler. A URL naming an existing file that
            /// ends in .mfl is imported as a form. Both cases return before RepositionTabStrip, so
            /// only navigations that actually proceed reposition the tab strip.
            /// </summary>
            private void webBrowser_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
            {
                    // to handle clicking the "open form" button in the
                    // splash page
                    if (e.Url.ToString() == "client::open")
                    {
                            try
                            {
                                    // The menu handler is called with null event args. Any
                                    // exception it throws is logged rather than allowed out of the
                                    // browser event.
                                    mbiFileOpen_Activate(this, null);
                            }
                            catch (Exception ex)
                            {
                                    Globals.Logger.LogException(ex);
                            }

                            // Cancel is set even when the open handler threw, so the browser never
                            // tries to load the pseudo URL.
                            e.Cancel = true;

                            return;
                    }

                    // if they clicked a link to a custom MFL
                    // then show it.
                    if (System.IO.File.Exists(e.Url.ToString()))
                    {
                            // The pattern is anchored at the end and ignores case. For example,
                            // "C:\forms\Intake.MFL" matches, but "Intake.mfl.bak" does not. Only
                            // paths that already exist on disk reach this test.
                            if (System.Text.RegularExpressions.Regex.Match(e.Url.ToString(), @"\.mfl$", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Success)
                            {
                                    // The flag is set before ImportMFL runs, so it is already true
                                    // while the import is in progress.
                                    _bShowLoadedForm = true;
                                    // create new command line arguments with just the user mfl
                                    CommandLineArgs args = new CommandLineArgs(new string[0]);
                                    args.MFLFileName = e.Url.ToString();
                                    Importers importer = new Importers();
                                    importer.Args = args;
                                    importer.ImportMFL(this);

                                    // Cancelling stops the browser from navigating to the .mfl
                                    // file itself after it has been imported.
                                    e.Cancel = true;
                                    return;
                            }


                    }

                    // Reached for every navigation that is not one of the two intercepted cases
                    // above.
                    RepositionTabStrip();
            }


            /// <summary>
            /// Picks the screen side by comparing the toolbar's left edge minus half its width
            /// against half the maximized screen width. With a 1920-wide screen and a 200-wide
            /// toolbar at X 1800, 1800 - 100 = 1700 &gt; 960, so it slides on the right. With the
            /// toolbar hidden at X -180, -280 is not greater than 960, so it stays on the left.
            /// </summary>
            private void ShowHidetbFullscreen(bool show)
            {

                    // Because the test uses the current X, a toolbar parked at either edge keeps
                    // using that edge on later calls.
                    if (tbFullscreen.Location.X - (tbFullscreen.Width / 2) > SystemInformation.PrimaryMonitorMaximizedWindowSize.Width / 2)
                    {
                            ShowHidetbFullscreen(show, "Right");
                    }
                    else
                    {
                            ShowHidetbFullscreen(show, "Left");
                    }
            }


            /// <summary>
            /// Computes a target point pEnd, then steps a fraction i from 0.0 to 1.0 in increments
            /// of 0.01. Each step places the toolbar at the linear interpolation between its
            /// starting location and pEnd. The whole animation runs synchronously on the calling
            /// thread. Unknown location strings leave the toolbar where it is.
            /// </summary>
            private void ShowHidetbFullscreen(bool show, String location)
            {
                    // Thread.Sleep(0) only gives up the rest of the time slice, so the hide
                    // animation has no real pause between steps.
                    const int intDelay = 0;

                    // animate scrolling toolbar to show it.
                    // if we have not already set the location to somewhere on the screen
                    // the set it to the cursor location
                    Point curLoc = tbFullscreen.Location;
                    // pEnd starts as the current location, so X and Y keep their present values
                    // unless one of the branches below overrides them.
                    Point pEnd = curLoc;

                    // A Y above 42 or below the maximized height counts as off-screen vertically.
                    // The target Y then follows the cursor, clamped to the range 43 to height - 1.
                    // For example, a cursor at Y 10 gives 43, and a cursor at 2000 on a 1050-high
                    // screen gives 1049.
                    if (curLoc.Y < 42 || curLoc.Y > SystemInformation.PrimaryMonitorMaximizedWindowSize.Height)
                    {
                            // match Y to cursor position as much as possible
                            pEnd.Y = Math.Min(Cursor.Position.Y, SystemInformation.PrimaryMonitorMaximizedWindowSize.Height - 1);
                            // Applied after the Min, so the lower bound wins if the screen height
                            // were ever smaller than 44.
                            pEnd.Y = Math.Max(pEnd.Y, 43);
                    }



                    // The comparison is exact and case-sensitive, so only "Left" and "Right" move
                    // the toolbar.
                    if (location == "Left")
                    {
                            // set starting point just far enough away that we don't see the toolbar
                            pEnd.X = 0 - (tbFullscreen.Width) + 20;

                            // Before this test, pEnd.X is the hidden position, which leaves 20
                            // pixels of the toolbar visible at the left edge.
                            if (show)
                            {
                                    // The hidden X plus Width - 20 cancels to 0, putting the
                                    // toolbar flush with the left edge. For a 200-wide toolbar,
                                    // hidden X is -180 and shown X is 0.
                                    pEnd.X = pEnd.X + (tbFullscreen.Width - 20);

                                    // show it smoothly from the current position to the right and down by our increment
                                    for (double i = 0.0; i <= 1.0; i += 0.01)
                                    {
                                            // Every step starts again from the location captured
                                            // before the loop, not from the previous step. The
                                            // position is therefore an absolute interpolation
                                            // toward pEnd.
                                            Point pTemp = curLoc;

                                            int diffY = pEnd.Y - curLoc.Y;
                                            // The cast truncates toward zero. For example, a
                                            // difference of -180 at i = 0.5 moves by -90, and at i
                                            // = 0.333 moves by -59.
                                            pTemp.Y = curLoc.Y + (int)(diffY * i);

                                            int diffX = pEnd.X - curLoc.X;
                                            pTemp.X = curLoc.X + (int)(diffX * i);

                                            // The show animation has no sleep between steps, so
                                            // all hundred moves happen back to back.
                                            tbFullscreen.Location = pTemp;
                                    }
                            }
                            else
                            {
                                    // animate the movement smoothly
                                    for (double i = 0.0; i <= 1.0; i += 0.01)
                                    {
                                            // The hide animation uses the same interpolation,
                                            // aiming at the hidden X with the 20-pixel sliver left
                                            // on screen.
                                            Point pTemp = curLoc;

                                            int diffY = pEnd.Y - curLoc.Y;
                                            pTemp.Y = curLoc.Y + (int)(diffY * i);

                                            int diffX = pEnd.X - curLoc.X;
                                            pTemp.X = curLoc.X + (int)(diffX * i);

                                            // The sleep comes before each move, so every step
                                            // yields once before the toolbar is repositioned.
                                            System.Threading.Thread.Sleep(intDelay);
                                            tbFullscreen.Location = pTemp;
                                    }
                            }
                    }
                    else if (location == "Right")
                    {
                            // set starting point just far enough away that we don't see the toolbar
                            pEnd.X = SystemInformation.PrimaryMonitorMaximizedWindowSize.Width - 20;

                            // Before this test, pEnd.X is the hidden position, with 20 pixels
                            // showing at the right edge of the maximized screen width.
                            if (show)
                            {
                                    // The shown X works out to screen width minus toolbar width.
                                    // On a 1920-wide screen with a 200-wide toolbar, hidden X is
                                    // 1900 and shown X is 1900 - 180 = 1720.
                                    pEnd.X = pEnd.X - (tbFullscreen.Width - 20);

                                    // show it smoothly from the current position to the right and down by our increment
                                    for (double i = 0.0; i <= 1.0; i += 0.01)
                                    {
                                            // As on the left side, each step interpolates from the
                                            // captured start toward the computed end.
                                            Point pTemp = curLoc;

                                            int diffY = pEnd.Y - curLoc.Y;
                                            pTemp.Y = curLoc.Y + (int)(diffY * i);

                                            int diffX = pEnd.X - curLoc.X;
                                            pTemp.X = curLoc.X + (int)(diffX * i);

                                            // No delay is used in this loop, so the slide-in
                                            // completes as fast as the moves can be made.
                                            tbFullscreen.Location = pTemp;
                                    }
                            }
                            else
                            {
                                    // animate the movement smoothly
                                    for (double i = 0.0; i <= 1.0; i += 0.01)
                                    {
                                            // The hide path on the right mirrors the left one,
                                            // aiming at X = screen width - 20.
                                            Point pTemp = curLoc;

                                            int diffY = pEnd.Y - curLoc.Y;
                                            pTemp.Y = curLoc.Y + (int)(diffY * i);

                                            int diffX = pEnd.X - curLoc.X;
                                            pTemp.X = curLoc.X + (int)(diffX * i);

                                            // As on the left, a zero-length sleep precedes each
                                            // move.
                                            System.Threading.Thread.Sleep(intDelay);

                                            tbFullscreen.Location = pTemp;
                                    }
                            }
                    }

            }


            /// <summary>
            /// An earlier style of slide. It first snaps the toolbar to its hidden edge position,
            /// then, when showing, moves it one pixel per step horizontally. When hiding, it only
            /// snaps, with no animation. Y is clamped to 42 through the maximized height, both
            /// inclusive.
            /// </summary>
            private void ShowHidetbFullscreen_old(bool show, String location)
            {
                    Point curLoc = tbFullscreen.Location;

                    // The vertical range here differs from the newer method by one pixel at each
                    // end: 42 and the full height are allowed.
                    if (curLoc.Y < 42 || curLoc.Y > SystemInformation.PrimaryMonitorMaximizedWindowSize.Height)
                    {
                            // match Y to cursor position as much as possible
                            curLoc.Y = Math.Min(Cursor.Position.Y, SystemInformation.PrimaryMonitorMaximizedWindowSize.Height);
                            curLoc.Y = Math.Max(curLoc.Y, 42);
                    }

                    if (location == "Left")
                    {
                            // hide it off screen to the left
                            curLoc.X = -tbFullscreen.Width + 20;
                            // Snapping to the hidden position first means the slide always begins
                            // at the edge, whatever the toolbar's previous X was.
                            tbFullscreen.Location = curLoc;

                            if (show)
                            {
                                    // place the toolbar to the right of screen so it's alone
                                    for (int i = 0; i < tbFullscreen.Width - 20; i++)
                                    {
                                            Point newLoc = curLoc;

                                            // Each step moves one pixel further from the hidden X.
                                            // The loop count is Width - 20, so a 200-wide toolbar
                                            // takes 180 steps.
                                            newLoc.X = newLoc.X + i;

                                            tbFullscreen.Location = newLoc;
                                    }
                            }
                    }

                    else if (location == "Right")
                    {
                            // hide it off screen to the right
                            curLoc.X = SystemInformation.PrimaryMonitorMaximizedWindowSize.Width - 20;
                            // The hidden position on the right leaves 20 pixels of the toolbar
                            // inside the maximized screen width.
                            tbFullscreen.Location = curLoc;

                            if (show)
                            {
                                    for (int i = 0; i < tbFullscreen.Width - 20; i++)
                                    {
                                            Point newLoc = curLoc;

                                            // Subtracting i slides the toolbar leftward into view
                                            // one pixel per step.
                                            newLoc.X = newLoc.X - i;

                                            tbFullscreen.Location = newLoc;
                                    }
                            }
                    }
            }


            /// <summary>
            /// Hovering over the toolbar slides it in on whichever side the single-argument
            /// overload picks.
            /// </summary>
            private void tbFullscreen_MouseHover(object sender, EventArgs e)
            {
                    ShowHidetbFullscreen(true);
            }


            /// <summary>
            /// Licenses that do not expire never produce a message. Demo licenses that expire get a
            /// notice on every call, both during and outside the grace period. Non-demo licenses
            /// get one every call while in grace, but outside grace only at specific milestones.
            /// Non-demo messages add the Vendor branding string as a third format argument.
            /// </summary>
            private static void DisplayExpirationWarnings(License xlic)
            {
                    string strExpires;

                    if (xlic.Demo)
                    {
                            if (xlic.Expires)
                            {
                                    if (xlic.InGracePeriod)
                                    {
                                            // The singular unit word is used whenever
                                            // DaysRemaining is 1 or less, including 0 or negative
                                            // values. For example, 2 gives "days" and 1 gives
                                            // "day".
                                            if (xlic.DaysRemaining > 1)
                                            {
                                                    strExpires = string.Format(Messages.Get("Demo_GPTimeRemaining"), xlic.DaysRemaining, Messages.Get("days"));
                                            }
                                            else
                                            {
                                                    strExpires = string.Format(Messages.Get("Demo_GPTimeRemaining"), xlic.DaysRemaining, Messages.Get("day"));
                                            }
                                            MsgBox.ShowInfo(Branding.Get("Product_Name"), strExpires);
                                    }
                                    else
                                    {
                                            if (xlic.DaysRemaining > 1)
                                            {
                                                    strExpires = string.Format(Messages.Get("Demo_TimeRemaining"), xlic.DaysRemaining, Messages.Get("days"));
                                            }
                                            else
                                            {
                                                    strExpires = string.Format(Messages.Get("Demo_TimeRemaining"), xlic.DaysRemaining, Messages.Get("day"));
                                            }

                                            MsgBox.ShowInfo(Branding.Get("Product_Name"), strExpires);
                                    }
                            }
                    }
                    else
                    {
                            if (xlic.Expires)
                            {
                                    if (xlic.InGracePeriod)
                                    {
                                            if (xlic.DaysRemaining > 1)
                                            {
                                                    strExpires = string.Format(Messages.Get("GPTimeRemaining"), xlic.DaysRemaining, Messages.Get("days"), Branding.Get("Vendor"));
                                            }
                                            else
                                            {
                                                    strExpires = string.Format(Messages.Get("GPTimeRemaining"), xlic.DaysRemaining, Messages.Get("day"), Branding.Get("Vendor"));
                                            }

                                            MsgBox.ShowInfo(Branding.Get("Product_Name"), strExpires);
                                    }
                                    else
                                    {
                                            // Warnings appear at exactly 60 days, exactly 30 days,
                                            // and every day from 15 down. For example, 45 or 29
                                            // days show nothing, while 30 or 12 days show the
                                            // message.
                                            if (xlic.DaysRemaining == 60 || xlic.DaysRemaining == 30 || xlic.DaysRemaining <= 15)
                                            {
                                                    // adding new messages for expiration and using them.
                                                    if (xlic.DaysRemaining > 1)
                                                    {
                                                            strExpires = string.Format(Messages.Get("TimeRemaining"), xlic.DaysRemaining, Messages.Get("days"), Branding.Get("Vendor"));
                                                    }
                                                    else
                                                    {
                                                            strExpires = string.Format(Messages.Get("TimeRemaining"), xlic.DaysRemaining, Messages.Get("day"), Branding.Get("Vendor"));
                                                    }

                                                    MsgBox.ShowInfo(Branding.Get("Product_Name"), strExpires);
                                            }
                                    }
                            }
                    }
            }

            /// <summary>
            /// Shows a message box with the calling thread's culture name, such as "en-US". The
            /// object parameter matches the thread-pool and timer callback signatures and is
            /// ignored.
            /// </summary>
            private static void doThread(object state)
            {
                    System.Windows.Forms.MessageBox.Show(Thread.CurrentThread.CurrentCulture.ToString());
            }

            /// <summary>
            /// Message 1024 is the Win32 WM_USER value. On receiving it, the window is restored
            /// from minimized using the FullScreen preference. The arguments file is read, then
            /// deleted, and its text is stored. A timer then processes the text after WndProc
            /// returns. Every message, including 1024, is still passed to the base class.
            /// </summary>
            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                    if (m.Msg == 1024)
                    {
                            // Only a minimized window changes state. A normal or maximized window
                            // keeps its current state.
                            if (WindowState == System.Windows.Forms.FormWindowState.Minimized)
                            {
                                    if (Globals.Prefs.GetBool("FullScreen", true))
                                            WindowState = System.Windows.Forms.FormWindowState.Maximized;
                                    else
                                            WindowState = System.Windows.Forms.FormWindowState.Normal;
                            }

                            // The arguments file lives directly in BaseDir. Its whole text becomes
                            // the new argument string, read before any deletion is attempted.
                            TextReader reader = File.OpenText(Globals.BaseDir + "arguments.txt");
                            string strArgs = reader.ReadToEnd();
                            // Closing the reader first releases this process's own handle, so it
                            // does not block the deletion that follows.
                            reader.Close();

                            // .Net may still be locking the file here, so don't crash our whole app
                            try
                            {
                                    // If deletion fails, the failure is logged and the file stays
                                    // on disk. The text already read is still used.
                                    File.Delete(Globals.BaseDir + "arguments.txt");
                            }
                            catch (Exception ex)
                            {
                                    Globals.Logger.LogException(ex);
                            }

                            _strCommandLineArgs = strArgs;

                            // A due time of 50 ms with an infinite period makes this a one-shot
                            // callback on a thread-pool thread. That lets WndProc return before
                            // the command line is processed. Each new message replaces the field
                            // with a new timer.
                            _RelaunchTimer = new System.Threading.Timer(new TimerCallback(HandleRelaunchTimer), null, 50, Timeout.Infinite);
                    }

                    base.WndProc(ref m);
            }

            /// <summary>
            /// Runs on the timer's thread-pool thread. A non-empty stored string is split on '\n',
            /// so each line of arguments.txt becomes one argument; for example "a\nb" gives two. An
            /// empty or null string falls back to the original startup arguments. Both paths pass
            /// false as the second argument.
            /// </summary>
            protected void HandleRelaunchTimer(Object state)
            {
                    if (!string.IsNullOrEmpty(_strCommandLineArgs))
                    {
                            CommandLineArgs args = new CommandLineArgs(_strCommandLineArgs.Split('\n'));
                            // ProcessCommandLine is called directly on the timer thread, unlike
                            // ProcessAnotoFiles below.
                            ProcessCommandLine(args, false);
                    }
                    else
                    {
                            ProcessCommandLine(Globals.CommandLineArgs, false);
                    }

                    // load all our pending anoto files that can be processed
                    object[] processAnotoFilesArgs = new object[1] { false };
                    // Invoke marshals ProcessAnotoFiles(false) onto the UI thread and blocks this
                    // timer thread until it finishes.
                    this.Invoke(new ProcessAnotoFilesDelegate(this.ProcessAnotoFiles), processAnotoFilesArgs);
            }

            /// <summary>
            /// Scans the user database in record order. The first record whose UserName equals the
            /// DefaultUser setting and whose ServerUser flag equals Network_UseServer wins. A local
            /// account is therefore never picked in server mode, even with the same name. If
            /// SwitchUsers returns false, the process exits with code 0. When nothing matches, or
            /// the database is empty, RequireLogin is turned on and false is returned.
            /// </summary>
            private bool LoginDefaultUser()
            {

                    for (int i = 0; i < Globals.UserDatabase.NumRecords; ++i)
                    {
                            UserRecord rec = (UserRecord)Globals.UserDatabase.GetRecord(i);
                            // Both SuperPrefs values are read again on every iteration. The name
                            // comparison is an exact string equality.
                            if (rec.UserName == Globals.SuperPrefs.Get("DefaultUser") && rec.ServerUser == Globals.SuperPrefs.GetBool("Network_UseServer"))
                            {
                                    if (!SwitchUsers(rec))
                                    {
                                            System.Environment.Exit(0);
                                    }

                                    return true;
                            }
                    }

                    // there's no default user so they have to log in
                    Globals.SuperPrefs.Set("RequireLogin", true);

                    return false;
            }

            /// <summary>
            /// Returns true at the first running process whose main module path contains the agent
            /// executable name as a substring. Reading MainModule can throw for processes this one
            /// cannot inspect, and those processes are skipped silently. It returns false when no
            /// process matches.
            /// </summary>
            private static bool AgentRunning()
            {
                    foreach (Process p in Process.GetProcesses())
                    {
                            try
                            {
                                    if ((p.MainModule.FileName.Contains(Branding.Get("Agent_Executable")) == true))
                                    {
                                            return true;
                                    }
                            }
                            catch
                            {
                            }
                    }

                    return false;
            }

            /// <summary>
            /// Starts the agent from the same directory as the client executable, using the branded
            /// executable name. Any failure to start, such as a missing file, is discarded. The
            /// Process object is not kept, so the agent runs on its own.
            /// </summary>
            private static void LaunchAgent()
            {
                    // start the agent processor
                    try
                    {
                            Process procAgent = new Process();
                            ProcessStartInfo ss = new ProcessStartInfo();

                            string strAgentPath = Path.GetDirectoryName(Application.ExecutablePath);

                            ss.FileName = Path.Combine(strAgentPath, Branding.Get("Agent_Executable"));
                            procAgent.StartInfo = ss;
                            procAgent.Start();

                    }
                    // swallow!!
                    catch (Exception)
                    {

                    }
            }

            /// <summary>
            /// Uses the same path match as AgentRunning. For each match it obtains the system-wide
            /// message ID registered under the string name and posts it to 0xFFFF, the
            /// HWND_BROADCAST handle, so every top-level window receives it. It neither waits for
            /// nor forcibly ends the process. Two matching agents mean two broadcasts.
            /// </summary>
            private static void KillAgent()
            {
                    uint miAgentExitMessage;

                    foreach (Process p in Process.GetProcesses())
                    {
                            try
                            {
                                    if ((p.MainModule.FileName.Contains(Branding.Get("Agent_Executable")) == true))
                                    {
                                            miAgentExitMessage = 0;
                                            // RegisterWindowMessage returns the same nonzero ID
                                            // for the same string in every process. It returns 0
                                            // on failure, in which case nothing is posted.
                                            miAgentExitMessage = Win32.RegisterWindowMessage("Mi-Forms Agent Close");
                                            if (miAgentExitMessage != 0)
                                            {
                                                    Win32.PostMessage(0xFFFF, miAgentExitMessage, IntPtr.Zero, IntPtr.Zero);
                                            }
                                    }
                            }
                            catch
                            {
                            }
                    }
            }

            /// <summary>
            /// Makes xRec the current user. Loads that user's preferences from
            /// BaseDir\&lt;user&gt;\Prefs.xml and applies window geometry, menus and databases. It
            /// offers to repair corrupted databases; declining any repair returns false before
            /// credentials or DefaultUser are set. It then configures credentials, the Anoto output
            /// and updates. It also returns false right after a completed app update. A false
            /// result makes LoginDefaultUser exit the process.
            /// </summary>
            private bool SwitchUsers(UserRecord xRec)
            {
                    // set it in the globals and pass it to
                    // the component
                    Globals.CurrentUser = xRec;
                    // The globals are set before the new Prefs store is created, because the
                    // preferences path is built from Globals.Username.
                    Globals.Username = xRec.UserName;

                    // set up prefs for current user
                    Globals.Prefs = new XMLValueStore(Globals.BaseDir + Globals.Username + "\\Prefs.xml");
                    // InitializePrefs runs only after Globals.Prefs has been replaced with this
                    // user's store.
                    Globals.InitializePrefs();
                    // hack to let the whole screen show up
                    if (_FirstUser)
                    {
                            // Only the first user switch on this form shrinks the component by 3
                            // pixels. Clearing the flag makes later switches keep the current
                            // size.
                            _mfc.Size = new Size(_mfc.Width, _mfc.Height - 3);
                            _FirstUser = false;
                    }
                    else
                    {
                            _mfc.Size = new Size(_mfc.Width, _mfc.Height);
                    }
                    // The browser is kept the same size as the component after either branch.
                    webBrowser.Size = _mfc.Size;

                    // if we have valid left and top values for the window,
                    // then use those left and top values
                    if ((Globals.Prefs.Get("MainWindowX") != null) && (Globals.Prefs.Get("MainWindowX") != ""))
                    {
                            // Saved geometry is applied only when MainWindowX is non-null and
                            // non-empty. Any of the other three values that are missing fall back
                            // to 100, 100, 564 and 782.
                            this.StartPosition = FormStartPosition.Manual;
                            this.Location = new Point(Globals.Prefs.GetNumber("MainWindowX", 100), Globals.Prefs.GetNumber("MainWindowY", 100));
                            this.Size = new Size(Globals.Prefs.GetNumber("MainWindowW", 564), Globals.Prefs.GetNumber("MainWindowH", 782));
                    }

                    // build a new size based on current size
                    // determine if we're maximized or not
                    if (Globals.Prefs.GetBool("FullScreen", true))
                            WindowState = System.Windows.Forms.FormWindowState.Maximized;
                    else
                            WindowState = System.Windows.Forms.FormWindowState.Normal;

                    // enforce pref levels
                    EnforcePrefs();

                    // first thing is to cover initial login and backup up stuff

                    // initial login
                    EnableMenuItems();
                    // hook up all our databases
                    List<CorruptedDatabase> corruptedList = Globals.SetupDatabases();
                    // Only template.xml, session.xml and remotesessions.xml are handled; other
                    // corrupted names are ignored. Each handled name asks Yes/No. No returns false
                    // at once, which skips credentials, DefaultUser and every later step.
                    foreach (CorruptedDatabase corruptedDatabase in corruptedList)
                    {
                            if (corruptedDatabase.DatabaseName == "template.xml")
                            {

                                    DialogResult dlgresults = MessageBox.Show(string.Format(Messages.Get("Database_Error_Repair"), corruptedDatabase.DatabaseName, corruptedDatabase.Exception), Messages.Get("Database_Error"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                    // if they say yes we want to rebuild that database
                                    if (dlgresults.Equals(DialogResult.Yes))
                                    {
                                            // The old file is deleted only when SetupDatabases
                                            // left TemplateDatabase null. A new database is then
                                            // created at the same path.
                                            string strTempDBPath = Globals.BaseDir + Globals.Username + "\\template.xml";
                                            if (Globals.TemplateDatabase == null)
                                                    File.Delete(strTempDBPath);

                                            Globals.TemplateDatabase = new TemplateDatabase("Template", Globals.BaseDir + Globals.Username + "\\template.xml");

                                            // In server mode the templates are downloaded again to
                                            // refill the rebuilt database. Locally the user only
                                            // gets a message, because there is no source to refill
                                            // from.
                                            if (Globals.SuperPrefs.GetBool("Network_UseServer"))
                                            {
                                                    FrmDownloadTemplates tempdlg = null;
                                                    tempdlg = new FrmDownloadTemplates();
                                                    tempdlg.UpdateAllTemplates(true);

                                                    MessageBox.Show(string.Format(Messages.Get("Database_Repair_Text"), corruptedDatabase.DatabaseName), string.Format(Messages.Get("Database_Repair"), corruptedDatabase.DatabaseName), MessageBoxButtons.OK, MessageBoxIcon.Information);

                                            }
                                            else
                                            {
                                                    MessageBox.Show(string.Format(Messages.Get("Database_Template_Repair_Text"), corruptedDatabase.DatabaseName), string.Format(Messages.Get("Database_Repair"), corruptedDatabase.DatabaseName), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                            }
                                    }
                                    else
                                    {
                                            return false;
                                    }
                            }

                            if (corruptedDatabase.DatabaseName == "session.xml")
                            {
                                    DialogResult dlgresults = MessageBox.Show(string.Format(Messages.Get("Database_Error_Repair"), corruptedDatabase.DatabaseName, corruptedDatabase.Exception), Messages.Get("Database_Error"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                    // if they say yes we want to rebuild that database, by going through each of the session encrypted files
                                    if (dlgresults.Equals(DialogResult.Yes))
                                    {

                                            // Rebuilds the session index from the encrypted
                                            // session files. Each .mfse file is decrypted into a
                                            // temporary targetfile.mfs in BaseDir and loaded as a
                                            // form. The session ID of its last SessionData entry
                                            // is compared with every session record. Files with no
                                            // matching record are imported again.
                                            FormManager fm = new FormManager(Globals.Logger);
                                            string strMFSFile = string.Empty;
                                            string strTempMFSFile = Globals.BaseDir + "targetfile.mfs";

                                            TalroVel.MiForms.Storage.Encryption et = null;
                                            et = new TalroVel.MiForms.Storage.Encryption(Globals.Logger, Globals.Username);

                                            // Only the top level of the session directory is
                                            // scanned.
                                            foreach (string strFile in Directory.GetFiles(Globals.SessionDir))
                                            {
                                                    // The suffix test is case-sensitive, so a file
                                                    // ending in ".MFSE" is skipped.
                                                    if (strFile.EndsWith(".mfse"))
                                                    {
                                                            strMFSFile = et.ReadStringFromFile(strFile);

                                                            // CreateText overwrites the temp file each time, so
                                                            // it only ever holds the current session's decrypted
                                                            // text.
                                                            TextWriter tempwriter = File.CreateText(strTempMFSFile);
                                                            tempwriter.WriteLine(strMFSFile);
                                                            tempwriter.Close();

                                                            bool bFound = false;
                                                            // since it doesn't exist, we can try to add it
                                                            if (Globals.SessionDatabase == null)
                                                            {
                                                                    // Runs at most once per repair. After the fresh,
                                                                    // empty database is assigned it is non-null, and
                                                                    // later files skip this block.
                                                                    File.Delete(Globals.BaseDir + "\\" + Globals.Username + "\\session.xml");
                                                                    Globals.SessionDatabase = new SessionDatabase("Session", Globals.BaseDir + "\\" + Globals.Username + "\\session.xml");

                                                            }
                                                            // With a freshly created database there are no
                                                            // records, so the loop runs zero times and every
                                                            // .mfse file gets imported.
                                                            for (int j = 0; j < Globals.SessionDatabase.NumRecords; ++j)
                                                            {
                                                                    SessionRecord rec = (SessionRecord)Globals.SessionDatabase.GetRecord(j);

                                                                    // The temp file is loaded again for each record
                                                                    // compared, and the session ID used comes from the
                                                                    // last SessionData entry.
                                                                    LoadedForm mflForm = Globals.Component.LoadFormFromFile(strTempMFSFile, true);

                                                                    SessionData sd = (SessionData)mflForm.Form.SessionData[mflForm.Form.SessionData.Count - 1];
                                                                    if (rec.SessionID == sd.SessionID)
                                                                    {

                                                                            bFound = true;
                                                                            break;
                                                                    }

                                                            }

                                                            // since we checked all the session records, and the encrypted session wasn't in there
                                                            // then we can try to add it back in.
                                                            if (!bFound)
                                                            {
                                                                    // Importing writes the session back into the session
                                                                    // folder and database, which is why the old .mfse file
                                                                    // and thumbnail are deleted after, unless the import
                                                                    // wrote it under the same name.
                                                                    SessionRecord imported = fm.ImportSession(Globals.SessionDatabase, Globals.SessionDir, Globals.SessionThumbnailDir, Globals.Username, strTempMFSFile, Globals.TemplateDatabase, Globals.BackgroundImagesDir, null, false, Globals.AllowEncryption);
                                                                    if (imported != null && Path.GetFileName(strFile) != imported.FileName)
                                                                    {
                                                                        File.Delete(strFile);
                                                                        // Substring from the last backslash keeps that
                                                                        // backslash. For example, "C:\s\a.mfse" becomes
                                                                        // "\a.mfse", then "\a.png". Appended after the extra
                                                                        // "\\", this gives a doubled separator, which
                                                                        // Windows path parsing accepts.
                                                                        File.Delete(Globals.SessionThumbnailDir + "\\" + strFile.Substring(strFile.LastIndexOf(@"\")).Replace(".mfse", ".png"));
                                                                    }

                                                            }

                                                    }

                                                    // Runs for every file in the directory. File.Delete
                                                    // does not throw when the temp file does not exist.
                                                    File.Delete(strTempMFSFile);

                                            }



                                            // One confirmation is shown after all session files
                                            // are processed, not one per file.
                                            MessageBox.Show(string.Format(Messages.Get("Database_Repair_Text"), corruptedDatabase.DatabaseName), string.Format(Messages.Get("Database_Repair"), corruptedDatabase.DatabaseName), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }
                                    else
                                    {
                                            return false;
                                    }

                            }

                            // Outside server mode a corrupted remote sessions database is skipped
                            // silently, with no prompt and no false return.
                            if (corruptedDatabase.DatabaseName == "remotesessions.xml")
                            {
                                    // we can only try to reconnect remote sessions if we're actually using server
                                    // otherwise this doesn't make sense so lets put this false
                                    if (Globals.SuperPrefs.GetBool("Network_UseServer"))
                                    {

                                            DialogResult dlgresults = MessageBox.Show(string.Format(Messages.Get("Database_Error_Repair"), corruptedDatabase.DatabaseName, corruptedDatabase.Exception), Messages.Get("Database_Error"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                            // if they say yes we want to rebuild that database, by downloading an updated remote sessions list
                                            if (dlgresults.Equals(DialogResult.Yes))
                                            {
                                                    // As with the template database, the old file is
                                                    // removed only when setup left RemoteDatabase null.
                                                    string strTempDBPath = Globals.BaseDir + Globals.Username + "\\remotesessions.xml";
                                                    if (Globals.RemoteDatabase == null)
                                                            File.Delete(strTempDBPath);

                                                    Globals.RemoteDatabase = new RemoteSessionDatabase("RemoteSessions", Globals.BaseDir + Globals.Username + "\\remotesessions.xml");

                                                    // force the remote database to repopulate



                                                    FrmOpen tempdlg = null;
                                                    tempdlg = new FrmOpen();
                                                    // Downloading the remote session list repopulates
                                                    // the newly created database.
                                                    tempdlg.DownloadRemoteSessions();

                                                    MessageBox.Show(string.Format(Messages.Get("Database_Repair_Text"), corruptedDatabase.DatabaseName), string.Format(Messages.Get("Database_Repair"), corruptedDatabase.DatabaseName), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                            }
                                            else
                                            {
                                                    return false;
                                            }
                                    }
                            }
                    }

                    // Reached only when there was no corruption, or every handled corruption was
                    // repaired.
                    xRec.LastLogin = System.DateTime.Now;

                    // For a user named "user1", the button reads the HomePage message followed by
                    // " (user1)".
                    this._HomeButton.Text = Messages.Get("HomePage") + " (" + Globals.Username + ")";

                    // configure the component with these credentials
                    // do something different here for embed with aspx or other applications
                    Credentials cr = new Credentials(Globals.SuperPrefs.Get("Network_CustomerName"), xRec.UserName, xRec.Password, "", xRec.FirstName, xRec.MiddleName, xRec.LastName, xRec.Email);
                    // The credentials combine the customer name from the machine-wide settings
                    // with this user's fields. The fourth argument is an empty string.
                    _mfc.CurrentCredentials = cr;

                    // Remembering this user makes the next LoginDefaultUser select them, as long
                    // as the server flag still matches.
                    Globals.SuperPrefs.Set("DefaultUser", Globals.Username);

                    // configure the anoto output area
                    // must alwaysd o this even if writing to session permanently
                    System.IO.Directory.CreateDirectory(Globals.AnotoDir);
                    // CreateDirectory does nothing when the folder already exists, so the path is
                    // safe to assign after it.
                    Globals.AnotoProcessor.Path = Globals.AnotoDir;

                    // if we're using server, default the anoto processore to pod
                    // if it's set
                    if (Globals.SuperPrefs.GetBool("Network_UseServer"))
                    {
                            // POD is enabled only when the license application parameter "POD" is
                            // exactly "1". Any other value, including none, disables it.
                            License layout = _mfc.License;
                            String strPOD = layout.GetApplicationParameter("POD");

                            if (strPOD == "1")
                            {
                                    Globals.AnotoProcessor.UsePOD = true;
                                    TalroVel.MiForms.POD.PODWebserviceInterfaceEx pod = new TalroVel.MiForms.POD.PODWebserviceInterfaceEx();
                                    // The web-service proxy is given its network settings before
                                    // the Anoto processor receives it.
                                    NetworkUtil.SetupNetworkRequest(ref pod);
                                    Globals.AnotoProcessor.POD = pod;
                            }
                            else
                            {
                                    Globals.AnotoProcessor.UsePOD = false;
                            }
                    }
                    else
                    {
                            Globals.AnotoProcessor.UsePOD = false;
                    }

                    // it's possible that the floating toolbar was offscreen when this was called from logging in while mfc was not visible
                    // so we'll run this again for more sure-ness that it's going to be onscreen.
                    topSandBarDock_Resize(this, null);


                    // When an agent is used, the license is not checked here. Otherwise the check
                    // runs silently and only its outcome is logged.
                    if (!Globals.SuperPrefs.GetBool("Network_UseAgent"))
                    {
                            Globals.Logger.LogMessage("Checking for license update");
                            LicenseUpdater lu = new LicenseUpdater();
                            lu.Silent = true;
                            lu.UpdateLicense();
                            Globals.Logger.LogMessage("License Update: Success (" + lu.Success + ") Updated (" + lu.Updated + ") Expires (" + lu.NewLicenseExpiration + ")");
                            if (!lu.Success)
                            {
                                    Globals.Logger.LogMessage("Failure reason: " + lu.ErrorDetails);
                            }

                    }
                    if (!Globals.SuperPrefs.GetBool("Network_UseAgent"))
                    {
                            Globals.Logger.LogMessage("Checking for app update");
                            AppUpdater xAppUpdater = new AppUpdater();
                            xAppUpdater.Silent = false;
                            // Unlike the license check, the app update is not silent.
                            xAppUpdater.UpdateApp();
                            Globals.Logger.LogMessage("App Update: Success (" + xAppUpdater.Success + ") Updated (" + xAppUpdater.Updated + ") Version (" + xAppUpdater.Version + ")");
                            // LoginDefaultUser turns this false result into a process exit, and
                            // sync and agent launch are skipped.
                            if (xAppUpdater.Updated)
                            {
                                    // if we're updated then we need to
                                    // exit out from here as soon as possible, without causing
                                    // a ton of extra code.
                                    return false;
                            }
                    }

                    // The sync and agent conditions exclude each other, so at most one runs. In
                    // local mode neither runs.
                    if (Globals.SuperPrefs.GetBool("Network_UseServer") && !Globals.SuperPrefs.GetBool("Network_UseAgent"))
                    {
                            mbiToolsSync_Activate(this, null);
                            // should _not_ put a restart here from sync if the user has an update

                    }
                    // The agent is started only if no process path already contains its executable
                    // name, which avoids a second instance.
                    if (Globals.SuperPrefs.GetBool("Network_UseServer") && Globals.SuperPrefs.GetBool("Network_UseAgent") && !AgentRunning())
                    {
                            // LaunchAgent handles checking to make sure our executable exists
                            LaunchAgent();
                    }

                    // True means the user is fully set up and every requested repair was accepted.
                    return true;
            }
    }
}
