using System;

using TalroVel.MiForms.Client.Dialogs;
using TalroVel.MiForms.Storage.Database;

namespace TalroVel.MiForms.Client
{
	/// <summary>
	/// One form open in the client: the component's form, its session record (null until first
	/// saved; a field, since saving replaces it by ref), its task-bar button and script log.
	/// </summary>
	internal class ClientForm
	{
		public LoadedForm LoadedForm;
		public SessionRecord SessionRecord;
		public bool Dirty;
		public ClientButton TaskBarButton;
		public FrmScriptLog ScriptLogDialog;
		// The form's descriptor without its bracketed field names.
		public string BlankDescriptor = "";
	}

	/// <summary>
	/// A task-bar button of the main window (the home page or one open form).
	/// </summary>
	internal class ClientButton : TD.SandBar.ButtonItem
	{
	}

	/// <summary>
	/// Draws the bars without the actions (add or remove buttons) drop-down.
	/// </summary>
	internal class NoActionButtonRenderer : TD.SandBar.RendererBase
	{
		public override void DrawActionsButton(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds)
		{
		}
	}
}
