using System;
using System.Windows.Forms;

namespace TalroVel.MiForms.Agent
{
	/// <summary>
	/// Start of the agent. All start-up work (licence, settings, logging, worker) is done by the
	/// window's Load handler.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new FrmAgent());
		}
	}
}
