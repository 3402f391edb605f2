namespace TalroVel.MiForms.Client.Dialogs
{
	// Calls FrmMain makes onto its own thread (Invoke/BeginInvoke).
	internal partial class FrmMain
	{
		private delegate void SwitchToFirstFormDelegate(FrmMain xFrmMain);
		private delegate void ProcessAnotoFilesDelegate(bool bCloseApp);
		private delegate void UpdatePageTurnToolbarDelegate();
		private delegate void EnableMenuItemsDelegate();
		private delegate void ResizeDelegate();
	}
}
