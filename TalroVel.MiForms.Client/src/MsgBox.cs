using System;
using System.Windows.Forms;

using TalroVel.MiForms.Client.Resources;

namespace TalroVel.MiForms.Client
{
	class MsgBox
	{
		private MsgBox() {}

		// implementation for showing network question on screen
		internal static DialogResult ShowNetworkQuestion(System.Windows.Forms.Form xParentForm, bool bForceQuestion)
		{
			// if the system default says don't ask, don't ask
			//   unless the force question flag is specified - in which
			//   this will be true if it gets here
			if ((!(bForceQuestion)) && (Globals.SuperPrefs.GetBool("Network_AlwaysConnected"))) {
				return DialogResult.Yes;
			}

			// get the question string
			String strText = Branding.Get("Product_Name");
			strText += " ";
			strText += Messages.Get("NetworkQuestion");

			// pop-up dialog
			return ShowYesNoQuestion(xParentForm, strText);
		}

		// implementation for showing a message box, used indirectly by
		//   all of the helper functions below
		internal static DialogResult ShowAlert(String strCaption, String strMessage)
		{
			// log the dialog if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Alert Shown: " + strCaption + " -- " + strMessage);
			}

			// pop-up dialog
			// display modal without property for parent
			return MessageBox.Show(
				strMessage,
				strCaption,
				MessageBoxButtons.OK,
				MessageBoxIcon.Warning);
		}

		// The importers are handed either main window, WinForms or WPF.
		internal static DialogResult ShowAlert(object xParentForm, String strMessage)
		{
			if (xParentForm is System.Windows.Window)
				return ShowAlert((System.Windows.Window)xParentForm, strMessage);
			return ShowAlert((System.Windows.Forms.Form)xParentForm, strMessage);
		}

		internal static DialogResult ShowAlert(System.Windows.Window xParentForm, String strMessage)
		{
			String strCaption;
			if (xParentForm != null)
				strCaption = xParentForm.Title;
			else
				strCaption = Branding.Get("Product_Name");

			// log the dialog if prescribed
			if (Globals.Logger != null)
			{
				Globals.Logger.LogMessage("Alert Shown: " + strCaption + " -- " + strMessage);
			}

			// pop-up dialog
			// display modal without property for parent
			return MessageBox.Show(
				strMessage,
				strCaption,
				MessageBoxButtons.OK,
				MessageBoxIcon.Warning);
		}

		internal static DialogResult ShowAlert(System.Windows.Forms.Form xParentForm, String strMessage)
		{
			String strCaption;
			if (xParentForm != null)
				strCaption = xParentForm.Text;
			else
				strCaption = Branding.Get("Product_Name");

			// log the dialog if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Alert Shown: " + strCaption + " -- " + strMessage);
			}

			// pop-up dialog
			// display modal with property for parent
			return MessageBox.Show(
				xParentForm,
				strMessage,
				strCaption,
				MessageBoxButtons.OK,
				MessageBoxIcon.Warning);
		}

		internal static DialogResult ShowError(String strCaption, String strMessage)
		{
			// log the dialog if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Error Shown: " + strCaption + " -- " + strMessage);
			}

			// pop-up dialog
			// display modal without property for parent
			return MessageBox.Show(
				strMessage,
				strCaption,
				MessageBoxButtons.OK,
				MessageBoxIcon.Error);
		}

		internal static DialogResult ShowError(System.Windows.Forms.Form xParentForm, String strMessage)
		{
			String strCaption;
			if (xParentForm != null)
				strCaption = xParentForm.Text;
			else
				strCaption = Branding.Get("Product_Name");

			// log the dialog if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Error Shown: " + strCaption + " -- " + strMessage);
			}

			// pop-up dialog
			// display modal with property for parent
			return MessageBox.Show(
				xParentForm,
				strMessage,
				strCaption,
				MessageBoxButtons.OK,
				MessageBoxIcon.Error);
		}

		internal static DialogResult ShowInfo(String strCaption, String strMessage)
		{
			// log the dialog if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("InfoBox Shown: " + strCaption + " -- " + strMessage);
			}

			// pop-up dialog
			// display modal without property for parent
			return MessageBox.Show(
				strMessage,
				strCaption,
				MessageBoxButtons.OK,
				MessageBoxIcon.Information);
		}

		internal static DialogResult ShowInfo(System.Windows.Window xParentForm, String strMessage)
		{
			String strCaption;
			if (xParentForm != null)
				strCaption = xParentForm.Title;
			else
				strCaption = Branding.Get("Product_Name");

			// log the dialog if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("InfoBox Shown: " + strCaption + " -- " + strMessage);
			}

			// pop-up dialog
			// display modal without property for parent
			return MessageBox.Show(
				strMessage,
				strCaption,
				MessageBoxButtons.OK,
				MessageBoxIcon.Information);
		}

		internal static DialogResult ShowInfo(System.Windows.Forms.Form xParentForm, String strMessage)
		{
			String strCaption;
			if (xParentForm != null)
				strCaption = xParentForm.Text;
			else
				strCaption = Branding.Get("Product_Name");

			// log the dialog if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("InfoBox Shown: " + strCaption + " -- " + strMessage);
			}

			// pop-up dialog
			return MessageBox.Show(
				xParentForm,
				strMessage,
				strCaption,
				MessageBoxButtons.OK,
				MessageBoxIcon.Information);
		}

		internal static DialogResult ShowYesNoQuestion(String strCaption, String strMessage)
		{
			// log the dialog if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Question Shown: " + strCaption + " -- " + strMessage);
			}

			// pop-up dialog
			// display modal without property for parent
			DialogResult dr = MessageBox.Show(
				strMessage,
				strCaption,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question);
			// log dialog response if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Question Response:  " + dr);
			}

			return dr;
		}

		internal static DialogResult ShowYesNoQuestion(String strCaption, String strMessage, MessageBoxIcon mbIcon)
		{
			// log the dialog if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Question Shown: " + strCaption + " -- " + strMessage);
			}

			// pop-up dialog
			// display modal without property for parent
			DialogResult dr = MessageBox.Show(
				strMessage,
				strCaption,
				MessageBoxButtons.YesNo,
				mbIcon);
			// log dialog response if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Question Response:  " + dr);
			}

			return dr;
		}

		internal static DialogResult ShowYesNoQuestion(System.Windows.Window xParentForm, String strMessage)
		{
			String strCaption;
			if (xParentForm != null)
				strCaption = xParentForm.Title;
			else
				strCaption = Branding.Get("Product_Name");

			// log the dialog if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Question Shown: " + strCaption + " -- " + strMessage);
			}

			// pop-up dialog
			// display modal without property for parent
			DialogResult dr = MessageBox.Show(
					strMessage,
					strCaption,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question);
			// log dialog response if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Question Response:  " + dr);
			}

			return dr;
		}

		internal static DialogResult ShowYesNoQuestion(System.Windows.Forms.Form xParentForm, String strMessage)
		{
			String strCaption;
			if (xParentForm != null)
				strCaption = xParentForm.Text;
			else
				strCaption = Branding.Get("Product_Name");

			// log the dialog if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Question Shown: " + strCaption + " -- " + strMessage);
			}

			// pop-up dialog
			// display modal with property for parent
			DialogResult dr = MessageBox.Show(
					xParentForm,
					strMessage,
					strCaption,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question);
			// log dialog response if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Question Response:  " + dr);
			}

			return dr;
		}

		internal static DialogResult ShowYesNoCancelQuestion(String strCaption, String strMessage)
		{
			// log the dialog if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Question Shown: " + strCaption + " -- " + strMessage);
			}

			// pop-up dialog
			// display modal without property for parent
			DialogResult dr = MessageBox.Show(
					strMessage,
					strCaption,
					MessageBoxButtons.YesNoCancel,
					MessageBoxIcon.Question);
			// log dialog response if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Question Response:  " + dr);
			}

			return dr;
		}

		internal static DialogResult ShowYesNoCancelQuestion(System.Windows.Window xParentForm, String strMessage)
		{
			String strCaption;
			if (xParentForm != null)
				strCaption = xParentForm.Title;
			else
				strCaption = Branding.Get("Product_Name");

			// log the dialog if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Question Shown: " + strCaption + " -- " + strMessage);
			}

			// pop-up dialog
			DialogResult dr = MessageBox.Show(
					strMessage,
					strCaption,
					MessageBoxButtons.YesNoCancel,
					MessageBoxIcon.Question);
			// log dialog response if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Question Response:  " + dr);
			}

			return dr;
		}

		internal static DialogResult ShowYesNoCancelQuestion(System.Windows.Forms.Form xParentForm, String strMessage)
		{
			String strCaption;
			if (xParentForm != null)
				strCaption = xParentForm.Text;
			else
				strCaption = Branding.Get("Product_Name");

			// log the dialog if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Question Shown: " + strCaption + " -- " + strMessage);
			}

			// pop-up dialog
			// display modal with property for parent
			DialogResult dr = MessageBox.Show(
					xParentForm,
					strMessage,
					strCaption,
					MessageBoxButtons.YesNoCancel,
					MessageBoxIcon.Question);
			// log dialog response if prescribed
			if (Globals.Logger != null) {
				Globals.Logger.LogMessage("Question Response:  " + dr);
			}

			return dr;
		}
	}
}
