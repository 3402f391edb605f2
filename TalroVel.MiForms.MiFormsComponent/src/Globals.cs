using System;
using System.Diagnostics;
using System.Resources;
using System.Runtime.InteropServices;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Globals for the component: its string table, its preferences store and small helpers.
	/// </summary>
	internal class Globals
	{
		private Globals()
		{
		}

		/// <summary>
		/// The component's strings (StringTable.resx).
		/// </summary>
		internal static ResourceManager rm = StringTable.ResourceManager;

		/// <summary>
		/// The component's preferences, set by PerformInitSteps.
		/// </summary>
		internal static XMLValueStore Prefs;

		internal enum BeepType : uint
		{
			IconAsterisk = 0x00000040
		}

		[DllImport("user32.dll", EntryPoint = "MessageBeep")]
		private static extern bool User32MessageBeep(uint uType);

		[DllImport("user32.dll")]
		private static extern int GetSystemMetrics(int nIndex);

		private const int SM_TABLETPC = 86;

		internal static void MessageBeep(BeepType xType)
		{
			try
			{
				User32MessageBeep((uint)xType);
			}
			catch (Exception)
			{
				// no user32 (not Windows): no beep
			}
		}

		internal static bool IsTabletPC()
		{
			try
			{
				return GetSystemMetrics(SM_TABLETPC) != 0;
			}
			catch (Exception)
			{
				return false;
			}
		}

		internal static void LogException(Exception xException)
		{
			LogException(xException, null);
		}

		internal static void LogException(Exception xException, string strMessage)
		{
			if (!string.IsNullOrEmpty(strMessage))
				Trace.WriteLine(strMessage);
			Trace.WriteLine(xException.ToString());
		}
	}
}
