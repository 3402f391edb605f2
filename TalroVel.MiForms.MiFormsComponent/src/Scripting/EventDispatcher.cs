using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using TalroVel.CalreTo.Server.ServerInterface.FormAPI;

namespace TalroVel.MiForms.Scripting
{
	/// <summary>
	/// Hosts the script of one loaded form. The script is compiled from its source with the CodeDom
	/// provider of its language, or taken from its compiled contents or from a given assembly file;
	/// its FormBehavior subclass runs in an AppDomain of its own when the form is displayed.
	/// FireEvent calls the [MiCode] handler of an event as handler(form, args). A form without a
	/// script has nothing to dispatch; a script that cannot be built or started disables the
	/// dispatcher and says why in the form's script log.
	/// </summary>
	public class EventDispatcher : MarshalByRefObject
	{
		private Form _Form;
		private FormBehavior _FormBehavior;
		private AppDomain _ScriptDomain;
		private ClientSponsor _Sponsor;
		private string _strScriptDir;
		private bool _bDisabled;
		private bool _bVerboseLog;

		/// <param name="strAssembly">A compiled script assembly file to use instead of the form's own script; "" for none.</param>
		/// <param name="strNameSpace">The namespace of the FormBehavior subclass to use; "" takes the first one found.</param>
		internal EventDispatcher(Form xForm, MiFormsComponent xComponent, FormInterface server, bool bVerboseLog, bool bNoDisplay,
			string strAssembly, string strNameSpace, string relatedFilesPath)
		{
			_Form = xForm;
			_bVerboseLog = bVerboseLog;

			Script xScript = xForm.Script;
			bool bHasScript = xScript != null &&
				!String.IsNullOrEmpty(xScript.Compiled ? xScript.Contents : xScript.Source);
			if (String.IsNullOrEmpty(strAssembly) && !bHasScript)
				return;

			try
			{
				string strAssemblyFile = String.IsNullOrEmpty(strAssembly) ? BuildScript(xScript, server) : Path.GetFullPath(strAssembly);
				if (strAssemblyFile != null)
					StartScript(strAssemblyFile, strNameSpace, xComponent, server, bNoDisplay, relatedFilesPath, xScript);
			}
			catch (Exception ex)
			{
				Globals.LogException(ex);
				LogMessage("Script error: " + ex.Message);
			}

			if (_FormBehavior == null)
			{
				_bDisabled = true;
				Cleanup();
			}
		}

		/// <summary>
		/// Writes the referenced DLLs carried in the form next to the script assembly and compiles
		/// the source (or writes out the compiled contents). Returns the assembly file, or null
		/// after logging the compiler errors.
		/// </summary>
		private string BuildScript(Script xScript, FormInterface server)
		{
			_strScriptDir = TempFileHandler.GetTempFileName("");
			Directory.CreateDirectory(_strScriptDir);
			// A name of its own: an assembly loaded twice under one name would be the first one.
			string strOutput = Path.Combine(_strScriptDir, "FormScript" + Guid.NewGuid().ToString("N") + ".dll");

			CompilerParameters xParams = new CompilerParameters();
			foreach (ScriptReference xRef in xScript.References)
			{
				string strFile = String.IsNullOrEmpty(xRef.DLLName) ? xRef.AssemblyName + ".dll" : xRef.DLLName;
				byte[] baDLL = xRef.DLL;
				// A reference that is neither carried in the form nor in the GAC is asked of the server.
				if (baDLL == null && !xRef.GAC && server != null)
					baDLL = server.RequestScriptReference(xRef.AssemblyName);
				if (baDLL != null)
				{
					strFile = Path.Combine(_strScriptDir, Path.GetFileName(strFile));
					File.WriteAllBytes(strFile, baDLL);
				}
				xParams.ReferencedAssemblies.Add(strFile);
			}

			if (xScript.Compiled)
			{
				File.WriteAllBytes(strOutput, Convert.FromBase64String(xScript.Contents));
				return strOutput;
			}

			foreach (string strDefault in new string[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll",
				typeof(FormBehavior).Assembly.Location, typeof(FormInterface).Assembly.Location })
			{
				if (!xParams.ReferencedAssemblies.Contains(strDefault))
					xParams.ReferencedAssemblies.Add(strDefault);
			}
			xParams.OutputAssembly = strOutput;
			xParams.GenerateExecutable = false;
			xParams.GenerateInMemory = false;
			xParams.CompilerOptions = xScript.CompilerOptions;

			// Forms that name no language carry VB scripts.
			string strLanguage = String.IsNullOrEmpty(xScript.Language) ? "VB" : xScript.Language;
			CompilerResults xResults;
			using (CodeDomProvider xProvider = CodeDomProvider.CreateProvider(strLanguage))
			{
				xResults = xProvider.CompileAssemblyFromSource(xParams, xScript.Source);
			}

			if (xResults.Errors.HasErrors)
			{
				foreach (CompilerError xError in xResults.Errors)
					LogMessage(xError.ToString());
				return null;
			}
			return strOutput;
		}

		/// <summary>
		/// Finds the FormBehavior subclass, creates it through RemoteLoaderFactory and initializes
		/// it with the form. A form opened for display runs its script in an AppDomain of its own,
		/// which Cleanup unloads; without display (batch and server processing) the script runs in
		/// this domain and is initialized without leases.
		/// </summary>
		private void StartScript(string strAssemblyFile, string strNameSpace, MiFormsComponent xComponent,
			FormInterface server, bool bNoDisplay, string relatedFilesPath, Script xScript)
		{
			AppDomain xDomain = AppDomain.CurrentDomain;
			if (!bNoDisplay)
			{
				AppDomainSetup xSetup = new AppDomainSetup();
				xSetup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
				if (xScript != null && !String.IsNullOrEmpty(xScript.PrivateBinPath))
					xSetup.PrivateBinPath = xScript.PrivateBinPath;
				_ScriptDomain = xDomain = AppDomain.CreateDomain("FormScript " + Guid.NewGuid(), null, xSetup);
			}

			xDomain.SetData("ScriptAssembly", strAssemblyFile);
			xDomain.SetData("ScriptNameSpace", strNameSpace);
			xDomain.SetData("ScriptType", null);
			xDomain.DoCallBack(new CrossAppDomainDelegate(FindBehaviorType));
			string strTypeName = (string)xDomain.GetData("ScriptType");
			if (strTypeName == null)
			{
				LogMessage("No FormBehavior class found in the script");
				return;
			}

			RemoteLoaderFactory xFactory = (RemoteLoaderFactory)xDomain.CreateInstanceAndUnwrap(
				typeof(RemoteLoaderFactory).Assembly.FullName, typeof(RemoteLoaderFactory).FullName);
			FormBehavior xBehavior = xFactory.Create(strAssemblyFile, strTypeName, null) as FormBehavior;
			if (xBehavior == null)
			{
				LogMessage("Could not create " + strTypeName);
				return;
			}

			xBehavior.OnLogMessage += new LogMessageEventHandler(FormBehavior_LogMessage);
			bool bInitialized;
			if (_ScriptDomain != null)
			{
				_Sponsor = new ClientSponsor();
				_Sponsor.Register(xBehavior);
				bInitialized = xBehavior.Initialize(_Form, xComponent, server, relatedFilesPath);
			}
			else
			{
				bInitialized = xBehavior.InitializeWOAppDomain(_Form, xComponent, server);
			}
			if (bInitialized)
				_FormBehavior = xBehavior;
		}

		/// <summary>
		/// Runs in the script's AppDomain, so the script assembly is never loaded into the caller's.
		/// </summary>
		private static void FindBehaviorType()
		{
			AppDomain xDomain = AppDomain.CurrentDomain;
			string strNameSpace = (string)xDomain.GetData("ScriptNameSpace");
			Assembly xAssembly = Assembly.LoadFrom((string)xDomain.GetData("ScriptAssembly"));
			foreach (Type xType in xAssembly.GetTypes())
			{
				if (xType.IsSubclassOf(typeof(FormBehavior)) && !xType.IsAbstract &&
					(String.IsNullOrEmpty(strNameSpace) || xType.Namespace == strNameSpace))
				{
					xDomain.SetData("ScriptType", xType.FullName);
					return;
				}
			}
		}

		/// <summary>
		/// Calls the script's handler of the event, if it has one. Form events are looked up under
		/// the name "Form", page and control events under the page's or control's name. Returns
		/// false only when the call itself failed; a handler cancels through the args.
		/// </summary>
		internal bool FireEvent(int nEvent, ScriptEventClass xClass, string strName, object xArgs)
		{
			if (_bDisabled || _FormBehavior == null)
				return true;

			if (xClass == ScriptEventClass.Form)
				strName = "Form";

			try
			{
				string strMethod = _FormBehavior.LookupEventHandler(nEvent, strName);
				if (strMethod.Length == 0)
					return true;

				if (_bVerboseLog)
					LogMessage("Event " + nEvent + " on " + strName + ": " + strMethod);
				_FormBehavior.Invoke(strMethod, new object[] { _Form, xArgs });
				return true;
			}
			catch (Exception ex)
			{
				Globals.LogException(ex);
				LogMessage("Event " + nEvent + " on " + strName + " failed: " + ex.Message);
				return false;
			}
		}

		internal bool FireEvent(ScriptEvent xEvent, ScriptEventClass xClass, string strName, object xArgs)
		{
			return FireEvent((int)xEvent, xClass, strName, xArgs);
		}

		/// <summary>
		/// The name of the script method that handles the event for the named form ("Form"), page
		/// or control, or "" if none does.
		/// </summary>
		public string QueryEvent(int nEvent, string strName)
		{
			if (_bDisabled || _FormBehavior == null)
				return "";
			return _FormBehavior.LookupEventHandler(nEvent, strName);
		}

		/// <summary>
		/// True when events are not dispatched: the form was opened with its events disabled, or
		/// its script could not be built or started. The component then raises no form events to
		/// its host either.
		/// </summary>
		public bool Disabled
		{
			get { return _bDisabled; }
			set { _bDisabled = value; }
		}

		public FormBehavior FormBehavior
		{
			get { return _FormBehavior; }
		}

		/// <summary>
		/// The form's script log: compiler errors, the script's own LogMessage calls and, when
		/// verbose, every dispatched event.
		/// </summary>
		public string Log
		{
			get { return (_Form != null && _Form.Script != null) ? _Form.Script.ScriptLog.Contents : ""; }
		}

		public void ClearLog()
		{
			if (_Form != null && _Form.Script != null)
				_Form.Script.ScriptLog.ContentsRW = "";
		}

		private void LogMessage(string strMessage)
		{
			if (_Form != null && _Form.Script != null)
				_Form.Script.ScriptLog.LogMessage(DateTime.Now.ToString("s") + " " + strMessage + "\r\n");
		}

		/// <summary>
		/// Receives the script's LogMessage calls from its AppDomain, so it must be public.
		/// </summary>
		public void FormBehavior_LogMessage(object sender, LogMessageEventArgs e)
		{
			LogMessage(e.Message);
		}

		/// <summary>
		/// Releases the script and unloads its AppDomain. Disabled is left as it is, so the
		/// component still raises FormClose for the form.
		/// </summary>
		public void Cleanup()
		{
			if (_FormBehavior != null)
			{
				try
				{
					_FormBehavior.OnLogMessage -= new LogMessageEventHandler(FormBehavior_LogMessage);
					// Only Initialize, in the script's own AppDomain, registered leases.
					if (_ScriptDomain != null)
						_FormBehavior.UnRegisterLeases();
				}
				catch (Exception ex)
				{
					Globals.LogException(ex);
				}
				_FormBehavior = null;
			}

			if (_Sponsor != null)
			{
				_Sponsor.Close();
				_Sponsor = null;
			}

			if (_ScriptDomain != null)
			{
				try
				{
					AppDomain.Unload(_ScriptDomain);
				}
				catch (Exception ex)
				{
					Globals.LogException(ex);
				}
				_ScriptDomain = null;
			}

			if (_strScriptDir != null)
			{
				try
				{
					Directory.Delete(_strScriptDir, true);
				}
				catch
				{
				}
				_strScriptDir = null;
			}

			RemotingServices.Disconnect(this);
		}

		/// <summary>
		/// The script's AppDomain holds this object for its log; it lives until Cleanup.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
