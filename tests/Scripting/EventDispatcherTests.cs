/*
 * These tests run C# form scripts through EventDispatcher on a form loaded straight from XML, with
 * no display. LoadForm wraps a script and its optional references in a one-page form, and Open
 * builds the dispatcher that compiles it. The tests then check three things: which handler
 * QueryEvent names, what FireEvent changes on the event arguments and form controls, and what ends
 * up in Log and Disabled. Each test that gets a working dispatcher calls Cleanup in a finally
 * block.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Security;
using TalroVel.MiForms;
using TalroVel.MiForms.Scripting;
using Xunit;

namespace TalroVel.Tests.Scripting
{
	/// <summary>
	/// Form scripts through the script host, as OpenForm builds it for a form opened without display
	/// (the component itself cannot be created under Mono). C# scripts, compiled by Mono's compiler.
	/// </summary>
	public class EventDispatcherTests
	{
		/// <summary>
		/// Builds a form with one page and one hidden control called Name, so that
		/// MiControl("Name") in a script has a control to bind to. The reference XML goes in raw,
		/// ahead of the script. The script text is escaped with SecurityElement.Escape so that its
		/// quotes and angle brackets stay text inside the SCRIPT element.
		/// </summary>
		private static Form LoadForm(string strScript, string strReferences)
		{
			Form xForm = new Form();
			Assert.True(xForm.Load("<MI-FORM FORM_ID=\"T1\"><PAGE NAME=\"P1\"><HIDDEN NAME=\"Name\"/></PAGE>" +
				"<SCRIPT LANGUAGE=\"C#\" COMPILED=\"NO\">" + strReferences + SecurityElement.Escape(strScript) + "</SCRIPT></MI-FORM>"));
			return xForm;
		}

		private static EventDispatcher Open(Form xForm)
		{
			// Every test builds the dispatcher with these same arguments, so the only thing that
			// differs between tests is the form.
			return new EventDispatcher(xForm, null, null, true, true, "", "", "");
		}

		[Fact]
		public void ScriptCancelsBeforeSaveAndChangesTheForm()
		{
			Form xForm = LoadForm(
				"using TalroVel.MiForms; using TalroVel.MiForms.Scripting;\n" +
				"public class Script : FormBehavior {\n" +
				"  [MiControl(\"Name\")] public FormControl NameField;\n" +
				"  [MiCode(FormScriptEventType.BeforeSave)]\n" +
				"  public void Form_BeforeSave(object sender, BeforeSaveEventArgs e) { e.Cancel = true; NameField.Locked = true; }\n" +
				"  [MiCode(ControlScriptEventType.AfterLostFocus, \"Name\")]\n" +
				"  public void Name_AfterLostFocus(object sender, AfterLostFocusEventArgs e) { e.ControlFrom.Locked = false; }\n" +
				"}", "");
			EventDispatcher xED = Open(xForm);
			try
			{
				// The compiler log is passed as the failure message, so a compile error shows up
				// in the test output.
				Assert.False(xED.Disabled, xED.Log);
				// QueryEvent returns the name of the handler method bound to the event for "Form".
				Assert.Equal("Form_BeforeSave", xED.QueryEvent((int)FormScriptEventType.BeforeSave, "Form"));

				BeforeSaveEventArgs xArgs = new BeforeSaveEventArgs();
				Assert.True(xED.FireEvent(ScriptEvent.BeforeSave, ScriptEventClass.Form, "", xArgs));
				Assert.True(xArgs.Cancel);
				// The handler locked the control through its MiControl-bound field, so the
				// script's field and the form's control are the same object.
				Assert.True(xForm.GetFormControlByName("Name").Locked);

				// Control events go to the handler of the named control only.
				FormControl xName = xForm.GetFormControlByName("Name");
				// The event is fired for a control named "Other", so the Name handler must not run
				// and the control stays locked.
				Assert.True(xED.FireEvent((int)ControlScriptEvent.AfterLostFocus, ScriptEventClass.Control, "Other", new AfterLostFocusEventArgs(xName, null)));
				Assert.True(xName.Locked);
				Assert.True(xED.FireEvent((int)ControlScriptEvent.AfterLostFocus, ScriptEventClass.Control, "Name", new AfterLostFocusEventArgs(xName, null)));
				Assert.False(xName.Locked);

				// An event the script has no handler for is not cancelled.
				BeforeCloseEventArgs xClose = new BeforeCloseEventArgs();
				// FireEvent still returns true when no handler exists, and the arguments keep
				// their default Cancel value.
				Assert.True(xED.FireEvent(ScriptEvent.BeforeClose, ScriptEventClass.Form, "", xClose));
				Assert.False(xClose.Cancel);
			}
			finally
			{
				// Cleanup runs even when an assertion fails.
				xED.Cleanup();
			}
		}

		[Fact]
		public void ScriptThatDoesNotCompileIsLoggedAndDisabled()
		{
			// Compilation fails on the call to an undefined method.
			Form xForm = LoadForm("public class Script : TalroVel.MiForms.Scripting.FormBehavior { void X() { undefined(); } }", "");
			EventDispatcher xED = Open(xForm);

			// A failed compile leaves the dispatcher disabled, with the compiler message in Log
			// and an empty handler name from QueryEvent.
			Assert.True(xED.Disabled);
			Assert.Contains("undefined", xED.Log);
			Assert.Equal("", xED.QueryEvent((int)FormScriptEventType.BeforeSave, "Form"));
		}

		[Fact]
		public void FormWithoutScriptDispatchesNothingAndStaysEnabled()
		{
			Form xForm = new Form();
			// The form has no SCRIPT element at all.
			Assert.True(xForm.Load("<MI-FORM FORM_ID=\"T1\"><PAGE NAME=\"P1\"/></MI-FORM>"));
			EventDispatcher xED = Open(xForm);

			// The component raises FormSave, FormClose, ... to its host only while this is false.
			Assert.False(xED.Disabled);
			BeforeSaveEventArgs xArgs = new BeforeSaveEventArgs();
			Assert.True(xED.FireEvent(ScriptEvent.BeforeSave, ScriptEventClass.Form, "", xArgs));
			Assert.False(xArgs.Cancel);
		}

		[Fact]
		public void ScriptCallsDllCarriedInTheForm()
		{
			// The helper DLL is compiled into a throwaway folder under a random assembly name. The
			// random name keeps it from matching an assembly already loaded in this process by an
			// earlier run.
			string strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strDir);
			string strName = "Helper" + Guid.NewGuid().ToString("N");
			byte[] baDLL;
			try
			{
				CompilerParameters xParams = new CompilerParameters { OutputAssembly = Path.Combine(strDir, strName + ".dll") };
				CompilerResults xResults = CodeDomProvider.CreateProvider("C#").CompileAssemblyFromSource(xParams,
					"namespace Helper { public static class Greeting { public static string Say() { return \"hello from the carried DLL\"; } } }");
				Assert.False(xResults.Errors.HasErrors);
				baDLL = File.ReadAllBytes(xParams.OutputAssembly);
			}
			finally
			{
				// The folder is deleted before the form is loaded, so the script can only reach
				// the DLL through the Base64 bytes in the REFERENCE element.
				Directory.Delete(strDir, true);
			}

			Form xForm = LoadForm(
				"using TalroVel.MiForms.Scripting;\n" +
				"public class Script : FormBehavior {\n" +
				"  [MiCode(FormScriptEventType.AfterOpen)]\n" +
				"  public void Form_AfterOpen(object sender, AfterOpenEventArgs e) { LogMessage(Helper.Greeting.Say()); }\n" +
				"}",
				"<REFERENCE ASSEMBLY_NAME=\"" + strName + "\" DLL_NAME=\"" + strName + ".dll\" GAC=\"NO\">" + Convert.ToBase64String(baDLL) + "</REFERENCE>");
			EventDispatcher xED = Open(xForm);
			try
			{
				Assert.False(xED.Disabled, xED.Log);
				Assert.True(xED.FireEvent(ScriptEvent.AfterOpen, ScriptEventClass.Form, "", new AfterOpenEventArgs()));
				// LogMessage in the script writes to the dispatcher's Log, which proves the call
				// into the carried DLL ran.
				Assert.Contains("hello from the carried DLL", xED.Log);
			}
			finally
			{
				xED.Cleanup();
			}
		}
	}
}
