using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TalroVel.Tests.Client
{
	// Mono's WinForms draws on one thread at a time: the client's window tests run alone.
	[CollectionDefinition("Client windows", DisableParallelization = true)]
	public class ClientWindows
	{
	}

	// The client's start (Program.Main, the exe's entry point) with no licence in the licence folder
	// or the registry: it alerts and ends before the application is built.
	[Collection("Client windows")]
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
					typeof(TalroVel.MiForms.Client.Globals).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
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
