/*
 * Event data for a scripting event, carrying the form, the owning MiFormsComponent and the form
 * control involved. All three values are set once by the internal constructor and exposed
 * read-only, so only code in the same assembly can create these arguments.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Activation;
using ICSharpCode.SharpZipLib.Zip;
using TalroVel.MiForms.Scripting;
using TalroVel.CalreTo.Server.ServerInterface.FormAPI;

namespace TalroVel.MiForms
{
	public class MFScriptEventArgs : EventArgs
	{
		private Form             m_xForm;
		private MiFormsComponent m_xComp;
		private FormControl      m_xCtl;
		public Form Form {  get { return m_xForm; } }
		public MiFormsComponent   Component { get { return m_xComp; } }
		public FormControl Control {  get { return m_xCtl; } }
		/// <summary>
		/// Arguments are taken in form, component, control order but stored in a different order;
		/// the form or control may be null if the caller passes null, since nothing is checked.
		/// </summary>
		internal MFScriptEventArgs( Form xform, MiFormsComponent xcomp, FormControl xctl )
		{
			m_xForm = xform;
			m_xCtl  = xctl;
			m_xComp = xcomp;
		}
	}
}
