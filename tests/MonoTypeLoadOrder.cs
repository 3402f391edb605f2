using System;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Method)]
	sealed class ModuleInitializerAttribute : Attribute { }
}

namespace TalroVel.Tests
{
	/// <summary>
	/// Mono can't load MiFormsComponent (it holds WPF fields). Once any test has made Mono try, every class with a
	/// field of that type that Mono lays out afterwards fails to load too, so whether a test passes would depend on
	/// the order the tests run in. These classes are laid out first, before any test runs.
	/// </summary>
	static class MonoTypeLoadOrder
	{
		[ModuleInitializer]
		internal static void LayOutFirst()
		{
			// Every class whose fields hold a MiFormsComponent; a class that can't load at all comes last.
			foreach (string name in new[] {
				"TalroVel.MiForms.LoadedForm, TalroVel.MiForms.MiFormsComponent",
				"TalroVel.MiForms.UCValidation, TalroVel.MiForms.MiFormsComponent",
				"TalroVel.MiForms.UCVerification, TalroVel.MiForms.MiFormsComponent",
				"TalroVel.MiForms.MFScriptEventArgs, TalroVel.MiForms.MiFormsComponent",
				"TalroVel.MiForms.Scripting.FormBehavior, TalroVel.MiForms.MiFormsComponent",
				"TalroVel.MiForms.AnotoProcessor, TalroVel.MiForms.AnotoProcessor",
				"TalroVel.MiForms.Client.Dialogs.FrmAbout, TalroVel.MiForms.Client",
				"TalroVel.MiForms.Client.Dialogs.FrmMain, TalroVel.MiForms.Client" })
			{
				try
				{
					Type t = Type.GetType(name, true);
					t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
					RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
