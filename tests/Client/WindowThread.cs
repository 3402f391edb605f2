/*
 * Lets a test run client code that shows modal windows without blocking: the job runs on a new STA
 * thread, where a WinForms timer closes every open window of type T, noting each one first. An
 * exception on that thread is captured and fails the test after Join.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TalroVel.Tests.Client
{
	static class WindowThread
	{
		// Runs the job on a window thread; every window of type T it shows is noted and closed.
		internal static List<string> Run<T>(string name, Action job, Func<T, string> note) where T : Form
		{
			List<string> noted = new List<string>();
			Exception failure = null;
			Thread thread = new Thread(() =>
			{
				try
				{
					// The timer ticks only while this thread pumps messages, which a modal
					// window's loop does.
					System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };
					closer.Tick += (s, e) =>
					{
						// ToList copies the list first, because closing a window changes
						// OpenForms.
						foreach (T f in Application.OpenForms.OfType<T>().ToList())
						{
							noted.Add(note(f));
							f.Close();
						}
					};
					closer.Start();
					job();
					closer.Stop();
				}
				catch (Exception ex)
				{
					failure = ex;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			// A job still running after 60 seconds fails the test.
			Assert.True(thread.Join(60000), "the " + name + " did not end");
			Assert.Null(failure);
			return noted;
		}
	}
}
