/*
 * Carries the assembly name that RequestScriptReference passes to ScriptReferenceRequested
 * handlers, which return a byte array.
 */
using System;

namespace TalroVel.CalreTo.Server.ServerInterface.FormAPI
{
	public class ScriptReferenceRequestedEventArgs : EventArgs
	{
		public string AssemblyName { get; set; }
	}
}
