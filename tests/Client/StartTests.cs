using System.Collections.Generic;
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
			// Every dialog the start shows is noted and closed.
			List<string> captions = WindowThread.Run<Form>("start",
				() => typeof(TalroVel.MiForms.Client.Globals).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }), f => f.Text);

			Assert.Equal(new[] { "Mi-Forms" }, captions);
		}
	}
}
