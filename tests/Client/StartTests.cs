using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TalroVel.MiForms.Client.Dialogs;
using Xunit;

namespace TalroVel.Tests.Client
{
	// The client's start (Program.Main -> FrmMain.MainOld) with no licence in the licence folder
	// or the registry: it alerts and ends before the application is built.
	public class StartTests
	{
		[Fact]
		public void Start_WithoutLicence_AlertsAndEnds()
		{
			List<string> captions = new List<string>();
			Exception failure = null;
			Thread main = new Thread(() =>
			{
				try
				{
					// Every dialog the start shows is noted and closed.
					System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };
					closer.Tick += (s, e) =>
					{
						foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
						{
							captions.Add(f.Text);
							f.Close();
						}
					};
					closer.Start();
					FrmMain.MainOld(new string[0]);
					closer.Stop();
				}
				catch (Exception ex)
				{
					failure = ex;
				}
			});
			main.SetApartmentState(ApartmentState.STA);
			main.Start();

			Assert.True(main.Join(60000), "the start did not end");
			Assert.Null(failure);
			Assert.Equal(new[] { "Mi-Forms" }, captions);
		}
	}
}
