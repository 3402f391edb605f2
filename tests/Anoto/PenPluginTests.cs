/*
 * Tests the pen plug-in side: a converter that turns a pen request into CRLF-separated text, a
 * receiver that writes that text to a folder, starts a program and answers the request, and two
 * console programs that add and remove the receiver from the host's registration list. Each
 * converter test builds a fresh request from the same two-page text. The receiver tests keep their
 * registry key and folder apart per test through Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Anoto.Notification;
using Anoto.Service;
using Microsoft.Win32;
using PGC2TXT;
using Xunit;

namespace TalroVel.Tests.Anoto
{
	public class PenPluginTests
	{
		// Two pages; the stroke on the second page was written first.
		const string Request =
			"PEN AJX-123\n" +
			"PAGE 1.2.3.4#0\n" +
			"STROKE 100 500 100\n0 0 10\n10 0 20\n" +
			"PAGE 1.2.3.5\n" +
			"STROKE 99 250 50\n5 5 30\n5 6 40\n";

		static PenRequest NewRequest()
		{
			PenRequest req = new PenRequestClass();
			req.Initialize(Request);
			return req;
		}

		[Fact]
		public void RequestToText_WritesStrokesInTimeOrder()
		{
			// With interpolation off, only the four recorded points appear. Stroke 99, written
			// first, comes out before stroke 100. The page text after '#' is dropped and each
			// point ends in N. Coordinates come out multiplied by 30: 5 6 becomes 150 180 and 10 0
			// becomes 300 0.
			PGCConverter c = new PGCConverter { Interpolate = false };
			string[] lines = c.RequestToText(NewRequest()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			Assert.Equal(new[] {
				"PEN AJX-123",
				"Pattern 1.2.3.5", "Stroke 2 99 250 50", "Point 150 150 30 N", "Point 150 180 40 N",
				"Pattern 1.2.3.4", "Stroke 2 100 500 100", "Point 0 0 10 N", "Point 300 0 20 N" }, lines);
		}

		[Fact]
		public void Interpolation_AddsPointsOnLongSegments()
		{
			PGCConverter c = new PGCConverter();
			string on = c.RequestToText(NewRequest());
			c.Interpolate = false;
			string off = c.RequestToText(NewRequest());
			// Splitting on LF alone leaves the CR at each line end, which the StartsWith check
			// does not care about.
			int Count(string s) => s.Split('\n').Count(l => l.StartsWith("Point "));
			Assert.Equal(4, Count(off));
			Assert.True(Count(on) > Count(off));
			// Added points end in Y, unlike the N that the recorded points carry.
			Assert.Contains(" Y\r\n", on);
		}

		[Fact]
		public void Convert_ReadsPenFile_AndMissingFileGivesEmpty()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, Request);
			Assert.StartsWith("PEN AJX-123", new PGCConverter().Convert(file));
			File.Delete(file);
			Assert.Equal("", new PGCConverter().Convert(file));
		}
	}

	/// <summary>
	/// Runs the receiver against settings under a test-only category key in the local-machine
	/// registry. Dispose removes that key tree and the temp folder and tolerates their absence, so
	/// each test starts with neither.
	/// </summary>
	public class DataCopyTests : IDisposable
	{
		const string Category = "talrovel::mi-forms-test";
		readonly string _Dir = Path.Combine(Path.GetTempPath(), "datacopy-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			Registry.LocalMachine.DeleteSubKeyTree(@"Software\TalroVel\Mi-Forms\Anoto\" + Category, false);
			if (Directory.Exists(_Dir)) Directory.Delete(_Dir, true);
		}

		[Fact]
		public void Notify_WritesTextFile_StartsProgram_AndCommits()
		{
			string storage = Path.Combine(_Dir, "store");
			string marker = Path.Combine(_Dir, "started");
			Directory.CreateDirectory(_Dir);
			string script = Path.Combine(_Dir, "app.sh");
			// The started program is a shell script that writes its first argument to the marker
			// file. The test can then see both that it ran and which argument it got; chmod makes
			// it executable first.
			File.WriteAllText(script, "#!/bin/sh\necho \"$1\" > " + marker + "\n");
			System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
			// Settings are read from the key named by the category passed to Notify, which differs
			// from the receiver's own Category checked below.
			using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"Software\TalroVel\Mi-Forms\Anoto\" + Category))
			{
				rk.SetValue("StorageDir", storage);
				rk.SetValue("Executable", script);
				rk.SetValue("Arguments", "hello");
			}
			IDataReceiver receiver = new MiFormsAnotoPlugin.DataCopy();
			Assert.Equal("talrovel::mi-forms", receiver.Category);
			receiver.Notify(Category, "PEN P1\nPAGE 9.9.9.9\nSTROKE 1 0 10\n1 1 5\n");

			string[] files = Directory.GetFiles(storage, "*.txt");
			Assert.Single(files);
			Assert.StartsWith("PEN P1\r\nPattern 9.9.9.9\r\nStroke 1 1 0 10", File.ReadAllText(files[0]));
			// The marker may appear only after Notify returns, so it is polled up to 50 times at
			// 100 ms, about five seconds.
			for (int i = 0; i < 50 && !File.Exists(marker); i++) Thread.Sleep(100);
			Assert.Equal("hello", File.ReadAllText(marker).Trim());
			Assert.Equal("Commit", PenResponse.Last.Result);
		}

		[Fact]
		public void Notify_WithoutSettings_WritesNothing()
		{
			IDataReceiver receiver = new MiFormsAnotoPlugin.DataCopy();
			receiver.Notify(Category, "PEN P1\nPAGE 9.9.9.9\nSTROKE 1 0 10\n1 1 5\n");
			Assert.False(Directory.Exists(_Dir));
			Assert.Equal("Abort", PenResponse.Last.Result);
		}
	}
}

namespace TalroVel.Tests.Anoto
{
	public class RegistrationTests
	{
		[Fact]
		public void RegisterThenUnregister_ChangesTheHostsList()
		{
			// Both console programs are reached through their non-public static Main by
			// reflection, with an empty argument array. Registering must run before unregistering
			// for the two checks to hold.
			var manager = new ANOTOMAESTROREGISTRATION.RegistrationManager2Class();
			Type.GetType("Register.RegistrationProgram, Register").GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
			Assert.Contains("MiFormsAnotoPlugin.DataCopy", manager.RegisteredApplications());
			Type.GetType("UnRegister.AnotoPluginUnregistrar, UnRegister").GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
			Assert.DoesNotContain("MiFormsAnotoPlugin.DataCopy", manager.RegisteredApplications());
		}
	}
}
