/*
 * Writes a number, a bool and a DateTime through one XMLValueStore and reads them through a second
 * store over the same file. The Preferences subfolder is created by nothing but the first store. A
 * missing key yields the default that is passed in. A second test checks that every operator in
 * both operator lists has display text.
 */
using System;
using System.IO;
using TalroVel.MiForms;
using TalroVel.MiForms.Validation;
using Xunit;

namespace TalroVel.Tests.Component
{
	public class PrefsAndStringsTests
	{
		[Fact]
		public void PreferencesWrittenByOneStoreReadBackInTheNext()
		{
			string strDir = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));
			string strFile = Path.Combine(strDir, "Preferences", "ComponentPrefs.xml");
			try
			{
				// A leap-day time with whole seconds and unspecified Kind; DateTime equality
				// compares ticks, so the value must come back exactly.
				DateTime xSeen = new DateTime(2024, 2, 29, 13, 45, 7);
				XMLValueStore xPrefs = new XMLValueStore(strFile);
				xPrefs.Set("ValidationWidth", 250);
				xPrefs.Set("GPSReset", true);
				xPrefs.Set("Seen", xSeen);

				XMLValueStore xRead = new XMLValueStore(strFile);
				Assert.Equal(250, xRead.GetNumber("ValidationWidth", 200));
				Assert.Equal(200, xRead.GetNumber("VerificationHeight", 200));
				Assert.True(xRead.GetBool("GPSReset"));
				Assert.Equal(xSeen, xRead.GetDate("Seen"));
			}
			finally
			{
				if (Directory.Exists(strDir))
					Directory.Delete(strDir, true);
			}
		}

		[Fact]
		public void EveryValidationOperatorHasItsText()
		{
			foreach (ComparisonOperator xOp in ComparisonOperator.AllOperators)
				Assert.False(string.IsNullOrEmpty(xOp.DisplayText), xOp.Comparison + " " + xOp.ComparisonContext);
			foreach (ComparisonOperator xOp in ComparisonOperator.AllThenOperators)
				Assert.False(string.IsNullOrEmpty(xOp.DisplayText), xOp.Comparison + " " + xOp.ComparisonContext);
		}
	}
}
