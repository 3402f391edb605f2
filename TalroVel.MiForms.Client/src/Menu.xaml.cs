/*
 * A strip-shaped menu window owned by the main window, with a page selector, form action buttons
 * and a single pop-up submenu (ExtraMenu) for File, View, Tools and Help. Hovering a top-level
 * item while the window is exactly 60 pixels tall opens that item's pop-up above the bar and
 * replaces any other pop-up that is open. Clicks on bar canvases and on pop-up labels are both
 * forwarded through MenuItemChosen, carrying the clicked element's Tag string as the item key.
 * Leaving the bar or the pop-up starts a one-second one-shot timer that closes the pop-up and
 * raises NeedClose, unless the pointer comes back onto the bar first. Setting ActiveForm rebuilds
 * the page combo and the validation indicator, and a flag keeps that rebuild from raising
 * PageChanged.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Collections;
using System.Windows.Media;
using System.IO;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

using System.Runtime.InteropServices;

using System.Threading;
using static TalroVel.MiForms.MiFormsComponent;

using TalroVel.MiForms.Client.Resources;

namespace TalroVel.MiForms.Client
{
	using Canvas = System.Windows.Controls.Canvas;
	using Point = System.Windows.Point;
    /// <summary>
    /// Interaction logic for Menu.xaml
    /// </summary>
    public partial class Menu : Window
    {
        /// <summary>
        /// Form that drives the page list, the button opacities and the validation image; null puts
        /// the bar into its dimmed, no-form state.
        /// </summary>
        private ClientForm _ActiveForm;
        /// <summary>
        /// True only while the ActiveForm setter runs, so the Clear, Add and SelectedIndex calls it
        /// makes on cbPages do not raise PageChanged.
        /// </summary>
        private bool _DisregardPageComboChange;
        /// <summary>
        /// At most one pop-up exists at a time; each MouseEnter handler closes a pop-up with a
        /// different MenuName before it creates its own.
        /// </summary>
        private ExtraMenu _ExtraMenu;
        /// <summary>
        /// One-shot close timer that the mouse-leave handlers create and spMenu_MouseEnter cancels
        /// and clears.
        /// </summary>
        private Timer _CloseTimer;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Menu()
        {
            // The owner is assigned before InitializeComponent, so from the start this window
            // stays above the main window and minimizes with it.
            this.Owner = MainWindow._MainWindow;
            this.InitializeComponent();
        }

        internal ClientForm ActiveForm
        {
            get
            {
                return _ActiveForm;
            }
            set
            {
                // The flag is raised before Items.Clear, because clearing the items already
                // changes the combo's selection.
                _DisregardPageComboChange = true;
                _ActiveForm = value;

                this.cbPages.Items.Clear();

                if (_ActiveForm != null)
                {
                    this.cbPages.IsEnabled = true;

                    // CurrentPage is 1-based, hence the minus one; the page is read through
                    // MFC.ActiveForm, not through the assigned value.
                    FormPage formPage = MFC.ActiveForm.Form.Pages[MFC.ActiveForm.CurrentPage - 1] as FormPage;
                    // When the current page is hidden, the combo lists only that page, so the user
                    // sees where they are but cannot pick other pages.
                    if (formPage.Hidden)
                    {
                        this.cbPages.Items.Add(formPage.Name);

                        this.cbPages.SelectedIndex = 0;
                    }
                    else
                    {
                        // currentIndex counts only visible pages, so chosenIndex is a combo
                        // position rather than a page index; with pages A visible, B hidden and C
                        // visible and current, the combo holds A and C and chosenIndex becomes 1.
                        int currentIndex = 0;
                        int chosenIndex = -1;
                        foreach (FormPage page in MFC.ActiveForm.Form.Pages)
                        {
                            if (!page.Hidden)
                            {
                                this.cbPages.Items.Add(page.Name);

                                if (page == formPage)
                                {
                                    chosenIndex = currentIndex;
                                }

                                currentIndex++;
                            }
                        }

                        // If no visible page matches, chosenIndex stays -1 and the combo shows no
                        // selection.
                        this.cbPages.SelectedIndex = chosenIndex;
                    }

                    // Full opacity marks the form-dependent buttons as active; the no-form branch
                    // dims them to 0.4.
                    this.mnValidation.Opacity = 1;
                    this.mnClose.Opacity = 1;
                    this.mnSave.Opacity = 1;
                    this.mnFinish.Opacity = 1;

                    // Show validation indicator
                    BitmapImage img;
                    // Red when the check with true reports errors, yellow when only the check with
                    // false does, green when neither does.
                    if (_ActiveForm.LoadedForm.Form.HasValidationErrors(false))
                    {
                        if (_ActiveForm.LoadedForm.Form.HasValidationErrors(true))
                        {
                            img = Messages.GetBitmapImage("red_indicator_large.png");
                        }
                        else
                        {
                            img = Messages.GetBitmapImage("yellow_indicator_large.png");
                        }
                    }
                    else
                    {
                        img = Messages.GetBitmapImage("green_indicator_large.png");
                    }

                    imgValidation.Source = img;
                }
                else
                {
                    this.cbPages.Items.Clear();
                    this.cbPages.IsEnabled = false;

                    this.mnValidation.Opacity = 0.4;
                    this.mnClose.Opacity = 0.4;
                    this.mnSave.Opacity = 0.4;
                    this.mnFinish.Opacity = 0.4;
                    this.imgValidation.Source = null;
                }

                // Cleared after the rebuild so that later selections made by the user raise
                // PageChanged again.
                _DisregardPageComboChange = false;
            }
        }

        internal ArrayList Forms
        {
            get;
            set;
        }

        internal MiFormsComponent MFC
        {
            get;
            set;
        }

        private EventHandler _NeedClose;
        /// <summary>
        /// Explicit accessors over private delegate fields let this class null-check the backing
        /// delegate and invoke it directly.
        /// </summary>
        internal event EventHandler NeedClose
        {
            add
            {
                _NeedClose += value;
            }
            remove
            {
                _NeedClose -= value;
            }
        }

        private MenuEventHandler _MenuItemChosen;
        internal event MenuEventHandler MenuItemChosen
        {
            add
            {
                _MenuItemChosen += value;
            }
            remove
            {
                _MenuItemChosen -= value;
            }
        }

        private EventHandler _PageChanged;
        internal event EventHandler PageChanged
        {
            add
            {
                _PageChanged += value;
            }
            remove
            {
                _PageChanged -= value;
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        /// <summary>
        /// Used by the close timer: it drops the pop-up and then asks subscribers to close the bar,
        /// passing null event args.
        /// </summary>
        private void CloseMenu()
        {
            if (_ExtraMenu != null)
            {
                _ExtraMenu.Close();
                _ExtraMenu = null;
            }

            if (_NeedClose != null)
            {
                _NeedClose(this, null);
            }
        }

        /// <summary>
        /// Closes only the pop-up and does not raise NeedClose, so the bar itself stays open.
        /// </summary>
        internal void CloseExtras()
        {
            if (_ExtraMenu != null)
            {
                _ExtraMenu.Close();
                _ExtraMenu = null;
            }
        }

        /// <summary>
        /// Every column except the pages column is budgeted 60 pixels, and the pages column takes
        /// what remains; at width 500 with 5 columns it gets 500 - 60 * 4 = 260.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            canMenu.Width = this.ActualWidth;
            canMenu.Height = this.ActualHeight;
            spMenu.Width = this.ActualWidth;
            spMenu.Height = this.ActualHeight;

            // When the other columns alone exceed the width, the column falls back to a star width
            // and the controls to 1 pixel, so no negative width is ever assigned.
            if (this.ActualWidth - 60 * (spMenu.ColumnDefinitions.Count - 1) < 0)
            {
                colPages.Width = new GridLength(1, GridUnitType.Star);

                mnPages.Width = 1;
                spPages.Width = 1;
            }
            else
            {
                colPages.Width = new GridLength(this.ActualWidth - 60 * (spMenu.ColumnDefinitions.Count - 1), GridUnitType.Pixel);

                mnPages.Width = this.ActualWidth - 60 * (spMenu.ColumnDefinitions.Count - 1);
                spPages.Width = this.ActualWidth - 60 * (spMenu.ColumnDefinitions.Count - 1);
            }
        }

        /// <summary>
        /// Runs only when a subscriber exists; the canvas Tag is the item key, and the eraser
        /// background is refreshed after the handler has had a chance to change EraseMode.
        /// </summary>
        private void Canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_MenuItemChosen != null)
            {
                Canvas mnCanvas = sender as Canvas;

                MenuEventArgs me = new MenuEventArgs(mnCanvas.Tag.ToString());

                _MenuItemChosen(this, me);

                HandleEraserColor();
            }
        }

        /// <summary>
        /// The pop-up currently open, or null when none is.
        /// </summary>
        internal Window ExtraMenu
        {
            get
            {
                return _ExtraMenu;
            }
        }

        private void mnFile_MouseEnter(object sender, MouseEventArgs e)
        {
            
            // Pop-ups open only when the bar is exactly 60 pixels tall; at any other height
            // hovering does nothing.
            if (this.ActualHeight == 60)
            {
                // Hovering a different top-level item replaces the pop-up; hovering the same one
                // keeps the pop-up already shown.
                if (_ExtraMenu != null && _ExtraMenu.MenuName != "File")
                {
                    _ExtraMenu.Close();

                    _ExtraMenu = null;
                }

                if (_ExtraMenu == null)
                {
                    _ExtraMenu = new ExtraMenu();

                    // Attachments and the print items need an open form, whereas Logout is enabled
                    // only when no form is active.
                    bool buttonEnabled = false;
                    if (_ActiveForm != null)
                    {
                        buttonEnabled = true;
                    }

                    _ExtraMenu.MenuName = "File";
                    _ExtraMenu.AddItem(Messages.Get("Attachments"), "Attachments", true, buttonEnabled);
                    _ExtraMenu.AddItem("-", "", false, true);
                    _ExtraMenu.AddItem(Messages.Get("Print"), "Print", true, buttonEnabled);
                    _ExtraMenu.AddItem(Messages.Get("Print Preview"), "Print Preview", false, buttonEnabled);
                    _ExtraMenu.AddItem("-", "", false, true);
                    _ExtraMenu.AddItem(Messages.Get("Finish Multiple"), "Finish Multiple", false, true);
                    _ExtraMenu.AddItem("-", "", false, true);
                    _ExtraMenu.AddItem("Logout", "Logout", false, !buttonEnabled);
                    _ExtraMenu.AddItem(Messages.Get("Exit"), "Exit", false, true);

                    // The pop-up is aligned 20 pixels left of the pointer; Top is set after Show
                    // because ActualHeight is known only once the window has been laid out, and it
                    // places the pop-up directly above the bar.
                    _ExtraMenu.Left = e.GetPosition(null).X + this.Left - 20;
                    _ExtraMenu.Show();

                    _ExtraMenu.Top = this.Top - _ExtraMenu.ActualHeight;

                    // Handlers are attached to each new pop-up instance, since every open creates
                    // a fresh ExtraMenu.
                    _ExtraMenu.MouseLeave += new MouseEventHandler(_ExtraMenu_MouseLeave);
                    _ExtraMenu.MenuItemChosen += new EventHandler(_ExtraMenu_MenuItemChosen);
                }
            }
        }

        private void mnView_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this.ActualHeight == 60)
            {
                if (_ExtraMenu != null && _ExtraMenu.MenuName != "View")
                {
                    _ExtraMenu.Close();

                    _ExtraMenu = null;
                }

                if (_ExtraMenu == null)
                {
                    _ExtraMenu = new ExtraMenu();
                    _ExtraMenu.MenuName = "View";

                    if (MFC.ShowValidationWindow || MFC.ShowValidationWindow)
                    {
                        // Only the label switches between Hide and Show; the key stays "Data
                        // Review", so the receiver decides from the current state.
                        _ExtraMenu.AddItem(Messages.Get("Hide") + " " + Messages.Get("Data Review"), "Data Review", false, true);
                    }
                    else
                    {
                        _ExtraMenu.AddItem(Messages.Get("Show") + " " + Messages.Get("Data Review"), "Data Review", false, true);
                    }

                    // The ToggleInk item always offers the mode that is not currently displayed.
                    if (MFC.DisplayRenderType == RenderType.FieldValues)
                    {
                        _ExtraMenu.AddItem(Messages.Get("Show") + " " + Messages.Get("Ink"), "ToggleInk", false, true);
                    }
                    else
                    {
                        _ExtraMenu.AddItem(Messages.Get("Show") + " " + Messages.Get("Field Values"), "ToggleInk", false, true);
                    }

                    _ExtraMenu.Left = e.GetPosition(null).X + this.Left - 20;
                    _ExtraMenu.Show();

                    _ExtraMenu.Top = this.Top - _ExtraMenu.ActualHeight;

                    _ExtraMenu.MouseLeave += new MouseEventHandler(_ExtraMenu_MouseLeave);

                    _ExtraMenu.MenuItemChosen += new EventHandler(_ExtraMenu_MenuItemChosen);
                }
            }
        }

        private void mnTools_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this.ActualHeight == 60)
            {
                if (_ExtraMenu != null && _ExtraMenu.MenuName != "Tools")
                {
                    _ExtraMenu.Close();

                    _ExtraMenu = null;
                }

                if (_ExtraMenu == null)
                {
                    _ExtraMenu = new ExtraMenu();
                    _ExtraMenu.MenuName = "Tools";

                    // The synchronize item is always listed, but it is enabled only when the
                    // Network_UseServer preference is set.
                    if (Globals.SuperPrefs.GetBool("Network_UseServer"))
                    {
                        _ExtraMenu.AddItem(Messages.Get("Synchronize with Server"), "Synchronize with Server", false, true);
                    }
                    else
                    {
                        _ExtraMenu.AddItem(Messages.Get("Synchronize with Server"), "Synchronize with Server", false, false);
                    }

                    _ExtraMenu.AddItem("Options", "Options", false, true);

                    if (Globals.AllowNetworkSetup())
                    {
                        // Network Setup is disabled while the Forms list holds any form, so Forms
                        // must be non-null when this menu opens.
                        if (this.Forms.Count > 0)
                        {
                            _ExtraMenu.AddItem(Messages.Get("Network Setup"), "Network Setup", false, false);
                        }
                        else
                        {
                            _ExtraMenu.AddItem(Messages.Get("Network Setup"), "Network Setup", false, true);
                        }
                    }

                    if (Globals.AllowPasswordChange())
                    {
                        _ExtraMenu.AddItem(Messages.Get("Change Password"), "Change Password", false, true);
                    }

                    _ExtraMenu.Left = e.GetPosition(null).X + this.Left - 20;
                    _ExtraMenu.Show();

                    _ExtraMenu.Top = this.Top - _ExtraMenu.ActualHeight;

                    _ExtraMenu.MouseLeave += new MouseEventHandler(_ExtraMenu_MouseLeave);

                    _ExtraMenu.MenuItemChosen += new EventHandler(_ExtraMenu_MenuItemChosen);
                }
            }
        }

        private void mnHelp_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this.ActualHeight == 60)
            {
                if (_ExtraMenu != null && _ExtraMenu.MenuName != "Help")
                {
                    _ExtraMenu.Close();

                    _ExtraMenu = null;
                }

                if (_ExtraMenu == null)
                {
                    _ExtraMenu = new ExtraMenu();
                    _ExtraMenu.MenuName = "Help";

                    _ExtraMenu.AddItem("Contents", "Contents", false, true);
                    _ExtraMenu.AddItem("Index", "Index", false, true);
                    _ExtraMenu.AddItem("Search", "Search", false, true);
                    _ExtraMenu.AddItem("Recognition Tips", "Recognition Tips", false, true);
                    _ExtraMenu.AddItem("About", "About", false, true);

                    _ExtraMenu.AddItem("-", "", false, true);

                    bool buttonEnabled = false;
                    if (_ActiveForm != null)
                    {
                        buttonEnabled = true;
                    }

                    // Script Log needs an active form, while the remaining Help items are always
                    // enabled.
                    _ExtraMenu.AddItem("Script Log", "Script Log", false, buttonEnabled);

                    _ExtraMenu.AddItem("Process Digital Pen Ink", "Process Digital Pen Ink", false, true);

                    _ExtraMenu.Left = e.GetPosition(null).X + this.Left - 20;
                    _ExtraMenu.Show();

                    _ExtraMenu.Top = this.Top - _ExtraMenu.ActualHeight;

                    _ExtraMenu.MouseLeave += new MouseEventHandler(_ExtraMenu_MouseLeave);

                    _ExtraMenu.MenuItemChosen += new EventHandler(_ExtraMenu_MenuItemChosen);
                }
            }
        }

        /// <summary>
        /// Here the sender is the pop-up's Label, and its Tag becomes the item key, just as a
        /// canvas Tag does for bar clicks.
        /// </summary>
        private void _ExtraMenu_MenuItemChosen(object sender, EventArgs e)
        {
            if (_MenuItemChosen != null)
            {
                Label lbl = sender as Label;

                MenuEventArgs me = new MenuEventArgs(lbl.Tag.ToString());

                _MenuItemChosen(this, me);
            }
        }

        /// <summary>
        /// The position is relative to this bar, so the timer starts only when the pointer leaves
        /// to the left of or above the bar's origin; moving back down onto the bar gives positive
        /// coordinates.
        /// </summary>
        private void _ExtraMenu_MouseLeave(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(this);

            if (p.X < 0 || p.Y < 0)
            {
                // A due time of 1000 ms with an infinite period makes the timer fire exactly once.
                _CloseTimer = new Timer(new TimerCallback(CloseTimer), this, 1000, System.Threading.Timeout.Infinite);
            }
        }

        /// <summary>
        /// Ignores programmatic rebuilds and the -1 selection; the combo is passed as sender with
        /// null event args.
        /// </summary>
        private void cbPages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_DisregardPageComboChange)
            {
                if (this.cbPages.SelectedIndex != -1)
                {
                    if (_PageChanged != null)
                    {
                        _PageChanged(sender, null);
                    }
                }
            }
        }

        /// <summary>
        /// Hovering the page combo closes any open pop-up at once, without waiting for the timer.
        /// </summary>
        private void cbPages_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_ExtraMenu != null)
            {
                _ExtraMenu.Close();

                _ExtraMenu = null;
            }
        }

        /// <summary>
        /// Coming back onto the bar stops the pending close by setting both due time and period to
        /// infinite.
        /// </summary>
        private void spMenu_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_CloseTimer != null)
            {
                _CloseTimer.Change(Timeout.Infinite, Timeout.Infinite);

                _CloseTimer = null;
            }
        }

        /// <summary>
        /// Timer callbacks run on a thread-pool thread, so CloseMenu is marshalled to the UI
        /// thread, the only thread that may touch these windows.
        /// </summary>
        private void CloseTimer(Object state)
        {
            this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() => CloseMenu()));
        }

        /// <summary>
        /// No timer is started when the pointer has moved into the pop-up's rectangle; any other
        /// exit from the bar schedules the one-second close.
        /// </summary>
        private void spMenu_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_ExtraMenu != null)
            {
                Point p = e.GetPosition(_ExtraMenu);

                // The strict greater-than tests mean a point on the pop-up's top or left edge
                // still counts as outside.
                if (p.X > 0 && p.Y > 0 && p.X <= _ExtraMenu.Width && p.Y <= _ExtraMenu.Height)
                {
                    return;
                }
            }

            _CloseTimer = new Timer(new TimerCallback(CloseTimer), this, 1000, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Highlights the eraser button while MFC is in erase mode; a null MFC is treated as not
        /// erasing.
        /// </summary>
        private void HandleEraserColor()
        {
            if (MFC != null && MFC.EraseMode)
            {
                this.mnEraser.Background = new SolidColorBrush(Colors.RoyalBlue);
            }
            else
            {
                this.mnEraser.Background = new SolidColorBrush(Colors.Transparent);
            }
        }

        /// <summary>
        /// The eraser highlight is also refreshed whenever the window moves.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            HandleEraserColor();
        }
    }

    // used for MenuItemChosen
    internal class MenuEventArgs : EventArgs
    {
        /// <summary>
        /// Tag string of the chosen canvas or label, used as the item key by MenuItemChosen
        /// subscribers.
        /// </summary>
        internal string MenuItem
        {
            get;
            set;
        }

        internal MenuEventArgs(string menuItem)
        {
            this.MenuItem = menuItem;
        }
    }

    internal delegate void FormClickedEventHandler(object sender, FormClickedEventArgs e);

    internal delegate void MenuEventHandler(object sender, MenuEventArgs e);

    /// <summary>
    /// Field order and the fixed 260- and 80-character inline string buffers follow the Win32 shell
    /// file-information structure, so the layout must stay as declared for interop.
    /// </summary>
    internal struct SHFILEINFO
    {
        internal IntPtr hIcon;
        internal IntPtr iIcon;
        internal uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        internal string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        internal string szTypeName;
    }
}
