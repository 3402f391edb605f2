using System;
using System.Windows.Forms;

using TalroVel.MiForms.Client.Resources;
using static TalroVel.MiForms.MiFormsComponent;

namespace TalroVel.MiForms.Client.Dialogs
{
	using Point = System.Drawing.Point;
	using Rectangle = System.Drawing.Rectangle;

	/// <summary>
	/// FrmMain's handlers that the designer code, the tab strip and the component hook up:
	/// autosave, fullscreen mode and its floating toolbar, the View menu's display modes, the
	/// validation light, the data-review window sizes, the password change and the debug recognition.
	/// </summary>
	internal partial class FrmMain
	{
		// Where the floating fullscreen toolbar was grabbed (null while not dragged).
		private Point? _FullscreenGrab;

		// Autosave timer (thread pool): each changed, writable session is saved on the window's thread.
		private void HandleAutoSave(object state)
		{
			try
			{
				BeginInvoke(new MethodInvoker(AutoSaveForms));
			}
			catch (InvalidOperationException)
			{
				// the window is gone
			}
		}

		private void AutoSaveForms()
		{
			foreach (ClientForm cf in _Forms.ToArray())
			{
				if (!cf.Dirty || (cf.SessionRecord != null && cf.SessionRecord.ReadOnly))
					continue;
				if (_mfc.FormAction_Save(cf.LoadedForm) && cf.SessionRecord != null)
					cf.SessionRecord.AutosaveDate = DateTime.Now;
			}
		}

		/// <summary>
		/// The toolbar goes on the line under the task bar when the task bar sits at the top.
		/// </summary>
		private void setToolBar1DockLine()
		{
			toolBar1.DockLine = topSandBarDock.Controls.Contains(tbSessions) ? tbSessions.DockLine + 1 : 1;
		}

		/// <summary>
		/// Maximizing covers the whole screen in fullscreen mode (the task bar too when asked),
		/// otherwise the screen's working area.
		/// </summary>
		private void SetFullScreenMaxSize(bool bFullscreen, bool bCoverTaskbar)
		{
			Screen screen = Screen.FromControl(this);
			Rectangle bounds = (bFullscreen && bCoverTaskbar) ? screen.Bounds : screen.WorkingArea;
			MaximizedBounds = new Rectangle(bounds.X - screen.Bounds.X, bounds.Y - screen.Bounds.Y, bounds.Width, bounds.Height);
		}

		/// <summary>
		/// Fullscreen: no border, menu or docked bars, only the floating toolbar at the side it was
		/// left on; off restores them.
		/// </summary>
		internal void ToggleFullscreenMode(bool bOn)
		{
			mbiViewFullscreenMode.Checked = bOn;
			if (_xTabStrip != null)
				_xTabStrip.ToggleFullscreenButton(bOn);
			SetFullScreenMaxSize(bOn, bOn);
			topSandBarDock.Visible = !bOn;
			bottomSandBarDock.Visible = !bOn;
			tbFullscreen.Visible = bOn;
			FormBorderStyle = bOn ? FormBorderStyle.None : FormBorderStyle.Sizable;
			WindowState = FormWindowState.Normal;
			WindowState = FormWindowState.Maximized;
			if (bOn)
				ShowHidetbFullscreen(false, Globals.Prefs.Get("FullscreenLocation", "Left"));
			RepositionTabStrip();
		}

		private void mbiViewFullscreenMode_Activate(object sender, EventArgs e)
		{
			ToggleFullscreenMode(!mbiViewFullscreenMode.Checked);
		}

		private void biFullscreenOff_Activate(object sender, EventArgs e)
		{
			ToggleFullscreenMode(false);
		}

		// The floating toolbar's handwriting, field-value and toolbar buttons.
		private void biFullscreenHW_Activate(object sender, EventArgs e)
		{
			mbiViewInk_Activate(sender, e);
		}

		private void biFullscreenFV_Activate(object sender, EventArgs e)
		{
			mbiViewFieldValues_Activate(sender, e);
		}

		private void biFullscreenTB_Activate(object sender, EventArgs e)
		{
			topSandBarDock.Visible = !topSandBarDock.Visible;
		}

		private void tbFullscreen_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
				_FullscreenGrab = e.Location;
		}

		private void tbFullscreen_MouseMove(object sender, MouseEventArgs e)
		{
			if (_FullscreenGrab == null)
			{
				// Pointing at the grab strip slides the toolbar out.
				ShowHidetbFullscreen(true);
				return;
			}
			tbFullscreen.Location = new Point(tbFullscreen.Left + e.X - _FullscreenGrab.Value.X, tbFullscreen.Top + e.Y - _FullscreenGrab.Value.Y);
		}

		// Dropped, the toolbar goes to the nearer side, which is kept for next time.
		private void tbFullscreen_MouseUp(object sender, MouseEventArgs e)
		{
			if (_FullscreenGrab == null)
				return;
			_FullscreenGrab = null;
			string strLocation = (tbFullscreen.Left + tbFullscreen.Width / 2 > SystemInformation.PrimaryMonitorMaximizedWindowSize.Width / 2) ? "Right" : "Left";
			Globals.Prefs.Set("FullscreenLocation", strLocation);
			ShowHidetbFullscreen(true, strLocation);
		}

		private void tbFullscreen_MouseLeave(object sender, EventArgs e)
		{
			if (_FullscreenGrab == null)
				ShowHidetbFullscreen(false, Globals.Prefs.Get("FullscreenLocation", "Left"));
		}

		private void mbiView_BeforePopup(object sender, TD.SandBar.MenuPopupEventArgs e)
		{
			bool bForm = _ActiveForm != null;
			mbiViewInk.Enabled = bForm;
			mbiViewFieldValues.Enabled = bForm;
			mbiViewFloating.Enabled = bForm;
			mbiViewInk.Checked = _mfc.DisplayRenderType != RenderType.FieldValues;
			mbiViewFieldValues.Checked = _mfc.DisplayRenderType == RenderType.FieldValues;
			mbiViewFloating.Checked = _mfc.ShowFloatingValidation;
		}

		// Ink view: the form with its ink; field-value view: the recognized values only.
		private void mbiViewInk_Activate(object sender, EventArgs e)
		{
			_mfc.DisplayRenderType = RenderType.AllInk;
		}

		private void mbiViewFieldValues_Activate(object sender, EventArgs e)
		{
			_mfc.DisplayRenderType = RenderType.FieldValues;
		}

		private void mbiFloating_Activate(object sender, EventArgs e)
		{
			_mfc.ShowFloatingValidation = !_mfc.ShowFloatingValidation;
		}

		// The validation light opens the floating validation window.
		private void biValidation_Activate(object sender, EventArgs e)
		{
			_mfc.ShowFloatingValidation = true;
		}

		private void _mfc_FloatingValidationWindowClosed(object sender, EventArgs e)
		{
			mbiViewFloating.Checked = false;
		}

		private void mfc_ValidationWindowSizeChanged(object sender, EventArgs e)
		{
			Globals.Prefs.Set("ValidationWindowWidth", _mfc.ValidationWindowSize.Width);
			Globals.Prefs.Set("ValidationWindowHeight", _mfc.ValidationWindowSize.Height);
		}

		private void mfc_VerificationWindowSizeChanged(object sender, EventArgs e)
		{
			Globals.Prefs.Set("VerificationWindowWidth", _mfc.VerificationWindowSize.Width);
			Globals.Prefs.Set("VerificationWindowHeight", _mfc.VerificationWindowSize.Height);
		}

		// Removing ink changes the session as adding it does.
		private void mfc_FormInkRemoved(object sender, FormInkRemovedEventArgs e)
		{
			foreach (ClientForm cftr in _Forms)
			{
				if (cftr.LoadedForm == e.Form.LoadedForm)
					cftr.Dirty = true;
			}
		}

		private void mbiToolsChangePassword_Activate(object sender, EventArgs e)
		{
			FrmChangePassword frm = new FrmChangePassword();
			frm.ShowDialog(this);
		}

		// Debug: runs character recognition over every text field of the active form.
		private void mbICR_Activate(object sender, EventArgs e)
		{
			if (_ActiveForm == null)
				return;
			foreach (FormPage page in _ActiveForm.LoadedForm.Form.Pages)
			{
				foreach (FormControl control in page.Controls)
				{
					if (control is CTextField)
						_mfc.RecognizeCTextField((CTextField)control);
				}
			}
		}
	}
}
