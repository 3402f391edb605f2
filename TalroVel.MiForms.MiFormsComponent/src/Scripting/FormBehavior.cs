/*
 * Base class for form scripts, passed by reference across remoting and called by method name.
 * Initialize stores the form, component and server, then makes the script the lifetime sponsor of
 * each remote object so their leases keep being renewed. It then binds every public field tagged
 * with MiControl to the form control of that name. LookupEventHandler maps an event type and
 * control name to the handler method named by MiCode attributes, and caches the answer. Validate
 * and RecordExportResult write into the form's Validator. UnRegisterLeases ends sponsorship and
 * clears the references and caches.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Remoting;
using TalroVel.CalreTo.Server.ServerInterface.FormAPI;

namespace TalroVel.MiForms.Scripting
{
	public class FormBehavior : MarshalByRefObject, Scripting.IRemoteInterface, ISponsor
	{
		private Type m_xType = null;
		protected Form _form;
		protected MiFormsComponent _component;
		protected FormInterface _server;
		internal bool _bScriptLogPersistent;
		protected Thread _InitThread;

		/// <summary>
		/// Any exception, whether from finding the member or from inside the called method, is
		/// logged and turned into a null return, so a null result can also mean failure.
		/// </summary>
		public object Invoke( string lcMethod, object[] Parameters )
		{
			// The runtime type is cached, so methods declared in a derived script class can be
			// found by name.
			if( m_xType == null )
			{
				m_xType = this.GetType();
			}

			try
			{
				return m_xType.InvokeMember( lcMethod, BindingFlags.InvokeMethod, null, this, Parameters );

			}
			catch( Exception e )
			{
				Globals.LogException( e, "Calling " + lcMethod );
				return null;
			}
		}

		//relative path to all files contained in the file path
		protected string _RelatedFilesPath = "";

		private LogMessageEventHandler _LogMessageHandlers = null;
		public event LogMessageEventHandler OnLogMessage
		{
			// Lock-free subscribe: build a new multicast delegate from a snapshot and store it
			// only if the field still holds that snapshot. Otherwise retry, so concurrent
			// subscribers never overwrite each other.
			add
			{
				LogMessageEventHandler htPrevious;
				LogMessageEventHandler htCurrent = _LogMessageHandlers;

				do
				{
					htPrevious = htCurrent;
					System.Threading.Thread.MemoryBarrier();

					LogMessageEventHandler htNewMulticast = (LogMessageEventHandler)System.Delegate.Combine(htCurrent, value);

					// CompareExchange returns the value it found; if another thread changed the
					// field meanwhile, that differs from htPrevious and the loop repeats with the
					// newer list.
					htCurrent = System.Threading.Interlocked.CompareExchange<LogMessageEventHandler>(ref _LogMessageHandlers, htNewMulticast, htCurrent);
				}
				while (htCurrent != htPrevious);
			}
			// Same compare-and-retry loop as add, using Delegate.Remove; removing a handler that
			// was never added leaves the list as it was.
			remove
			{
				LogMessageEventHandler htPrevious;
				LogMessageEventHandler htCurrent = _LogMessageHandlers;

				do
				{
					htPrevious = htCurrent;
					System.Threading.Thread.MemoryBarrier();
					LogMessageEventHandler htNewMulticast = (LogMessageEventHandler)System.Delegate.Remove(htCurrent, value);

					htCurrent = System.Threading.Interlocked.CompareExchange<LogMessageEventHandler>(ref _LogMessageHandlers, htNewMulticast, htCurrent);
				}
				while(htCurrent!=htPrevious);
			}
		}

		protected FormBehavior()
		{
		}

		public string RelatedFilesPath
		{
			get
			{
				return _RelatedFilesPath;
			}
		}

		public Form Form
		{
			get
			{
				return _form;
			}
		}

		public MiFormsComponent Component
		{
			get
			{
				return _component;
			}
		}

		public FormInterface Server
		{
			get
			{
				return _server;
			}
		}

		public bool ScriptLogPersistent
		{
			get
			{
				return _bScriptLogPersistent;
			}

			set
			{
				_bScriptLogPersistent = value;
			}
		}

		/// <summary>
		/// Runs on the init thread that Initialize starts. For each tagged field it makes this
		/// object the sponsor of that control's lease and sets the field again. It pauses 5 ms
		/// between controls.
		/// </summary>
		protected void InitProc()
		{
			foreach ( FieldInfo xFieldInfo in this.GetType().GetFields () )
			{

				MiControl xAttribute = (MiControl) Attribute.GetCustomAttribute (xFieldInfo, typeof (MiControl));

				if( xAttribute != null && _form != null)
				{
					FormControl xControl = _form.GetFormControlByName( xAttribute.FieldName );
					ILease xLease = ( ILease) RemotingServices.GetLifetimeService( xControl );
					xLease.Register( this );
					if( xControl != null )
					{
						xFieldInfo.SetValue( this, xControl);
					}

					Thread.Sleep( 5 );
				}
			}
		}

		/// <summary>
		/// Order matters: references are stored before leases are registered and fields are bound.
		/// If a control is missing, it returns false at once. Fields bound before it stay set,
		/// leases stay registered and no init thread starts. Example: fields tagged "txtName" and
		/// "txtAge" on a form without "txtAge" leave txtName bound and return false.
		/// </summary>
		public bool Initialize( Form aForm, MiFormsComponent aComponent, FormInterface server, string relatedFilesPath )
		{
			_form = aForm;
			_component = aComponent;
			_server = server;
			_RelatedFilesPath = relatedFilesPath;


			ILease xLease;

			xLease = ( ILease) RemotingServices.GetLifetimeService( _form );
			xLease.Register( this );

			xLease = ( ILease) RemotingServices.GetLifetimeService( _component );
			xLease.Register( this );

			// The server is optional; with null, its lease is skipped and Server stays null.
			if( server != null )
			{
				xLease = ( ILease) RemotingServices.GetLifetimeService( _server );
				xLease.Register( this );
			}

			// GetFields() returns only public fields, so a MiControl attribute on a private field
			// is never bound.
			foreach ( FieldInfo xFieldInfo in this.GetType().GetFields () )
			{
				MiControl xAttribute = (MiControl) Attribute.GetCustomAttribute (xFieldInfo, typeof (MiControl));

				if( xAttribute != null )
				{
					FormControl xControl = _form.GetFormControlByName( xAttribute.FieldName );
					if( xControl == null )
					{
						LogMessage( "Initialization error -- could not find form control '" + xAttribute.FieldName + "'" );
						return false;
					}
					else
					{
						xFieldInfo.SetValue( this, xControl);
					}

				}
			}

			// Control lease sponsorship runs on a separate below-normal-priority thread, so
			// Initialize returns while that work may still be running.
			_InitThread = new Thread(new ThreadStart(this.InitProc));
			_InitThread.Name = "Scripting init thread";
			_InitThread.Priority = ThreadPriority.BelowNormal;
			_InitThread.Start();

			return true;
		}

		/// <summary>
		/// Binds the tagged fields like Initialize, but it registers no lease sponsors, starts no
		/// thread and leaves RelatedFilesPath as it was.
		/// </summary>
		public bool InitializeWOAppDomain( Form aForm, MiFormsComponent aComponent, FormInterface server )
		{
			_form = aForm;
			_component = aComponent;
			_server = server;

			foreach ( FieldInfo xFieldInfo in this.GetType().GetFields () )
			{
				MiControl xAttribute = (MiControl) Attribute.GetCustomAttribute (xFieldInfo, typeof (MiControl));

				if( xAttribute != null )
				{
					FormControl xControl = _form.GetFormControlByName( xAttribute.FieldName );
					if( xControl == null )
					{
						LogMessage( "Initialization error -- could not find form control '" + xAttribute.FieldName + "'" );
						return false;
					}
					else
					{
						xFieldInfo.SetValue( this, xControl);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// With no subscribers the message is dropped; otherwise every subscribed handler receives
		/// this object as sender.
		/// </summary>
		public void LogMessage( string strMsg )
		{
			if( _LogMessageHandlers != null )
			{
				LogMessageEventArgs xArgs = new LogMessageEventArgs();
				xArgs.Message = strMsg;
				_LogMessageHandlers.Invoke( this, xArgs );
			}
		}

		/// <summary>
		/// A satisfied rule removes the error with this ID, and an unsatisfied one adds a new
		/// error. The component is told, with flags saying whether an error was added or removed,
		/// only when the Validator call returns true.
		/// </summary>
		public void Validate( string strID, bool bSatisfied, string strShortDesc, string strLongDesc, string strRelevantFields, bool bCritical )
		{
			if( bSatisfied )
			{
				if( _form.Validator.RemoveFromValidationErrors( strID ) )
				{
					_component.ValidationsChanged( _form, false, true, strID );
				}
			}
			else
			{
				ValidationError xError = new ValidationError( strID, strShortDesc, strLongDesc, strRelevantFields, bCritical );
				if( _form.Validator.AddError( xError ) )
				{
					_component.ValidationsChanged( _form, true, false, strID );
				}
			}
		}

		/// <summary>
		/// Shorter overload that records an empty expanded file path.
		/// </summary>
		public ExportResult RecordExportResult( string strID, bool bSuccess, string strShortDesc, string strLongDesc, string strResultMessage )
		{
			return RecordExportResult( strID, bSuccess, strShortDesc, strLongDesc, strResultMessage, "" );
		}

		public ExportResult RecordExportResult( string strID, bool bSuccess, string strShortDesc, string strLongDesc, string strResultMessage, string strExpandedFilePath )
		{
			// The result is stamped with local time, and its DataPathName is set to the short
			// description.
			ExportResult xResult = new ExportResult( strID, strShortDesc, strLongDesc, bSuccess, DateTime.Now, strResultMessage );
			xResult.DataPathName = strShortDesc;
			xResult.ExpandedFilePath = strExpandedFilePath;
			_form.Validator.AddExportResult( xResult );
			return xResult;
		}

		/// <summary>
		/// ISponsor callback: whenever a sponsored lease is about to expire, it is extended by 1000
		/// days, so sponsored objects live as long as this object stays registered.
		/// </summary>
		public TimeSpan Renewal( ILease lease )
		{
			return TimeSpan.FromDays( 1000 );
		}

    /// <summary>
    /// Gets or sets the flag that wil close the form after executing the behavior code.
    ///  If the flag is 
    ///  true, the form will close; otherwise it will remain open.
    /// </summary>
    public bool CloseFormFromScript
    {
       get
       {
          return _bCloseForm;
       }
       set
       {
          _bCloseForm = value;
       }
    }
    private bool _bCloseForm = false;


    /// <summary>
    /// Gets or sets the flag used to trigger form finishing (saving) after executing the behavior code.
    ///  If the flag is 
    ///  true, the form will be saved with the Finish status set; otherwise it will remain be saved as incomplete.
    /// </summary>
    public bool FinishFormFromScript
    {
       get
       {
          return _bFinishForm;
       }
       set
       {
          _bFinishForm = value;
       }
    }
    private bool _bFinishForm = false;

		/// <summary>
		/// Ends sponsorship for component, server, form and the tagged controls. It returns false
		/// without touching controls or caches when no form is set, so a second call returns false.
		/// A control that cannot be found is logged, not fatal.
		/// </summary>
		public bool UnRegisterLeases()
		{
		   ILease xLease;
		   if( _component != null )
		   {
			   xLease = ( ILease) RemotingServices.GetLifetimeService( _component );
		      xLease.Unregister( this );
		   }

         if( _server != null )
         {
            xLease = ( ILease) RemotingServices.GetLifetimeService( _server );
            xLease.Unregister( this );
         }

         if( _form != null )
         {
				xLease = ( ILease) RemotingServices.GetLifetimeService( _form );
				xLease.Unregister( this );
			}
			else
				return false;

			foreach ( FieldInfo xFieldInfo in this.GetType().GetFields () )
			{
				MiControl xAttribute = (MiControl) Attribute.GetCustomAttribute (xFieldInfo, typeof (MiControl));

				if( xAttribute != null )
				{
					FormControl xControl = _form.GetFormControlByName( xAttribute.FieldName );
					if( xControl == null )
					{
						LogMessage( "UnRegisterLeases error -- could not find form control '" + xAttribute.FieldName + "'" );
					}
					else
					{
						xLease = ( ILease) RemotingServices.GetLifetimeService( xControl );
						xLease.Unregister( this );
					}
				}
			}

			// Clearing the references and caches means LookupEventHandler and Validate cannot be
			// used until Initialize runs again.
			_form = null;
			_server = null;
			_component = null;
			_HighlightTable.Clear();
			_HighlightTable = null;
			_MethodAttrHash.Clear();
		    _MethodAttrHash = null;
	       _Methods = null;
		   _MethodToEventHash.Clear();
		   _MethodToEventHash = null;

			return true;
		}

		/// <summary>
		/// Caches for LookupEventHandler: attributes per method, the public method list, and
		/// handler names keyed by event type plus control name, where "" records that no handler
		/// exists.
		/// </summary>
		private Dictionary<MethodInfo, Attribute[]> _MethodAttrHash 	= new Dictionary<MethodInfo, Attribute[]>();
	   private MethodInfo[] _Methods 	   = null;
		private Dictionary<string, string> _MethodToEventHash = new Dictionary<string, string>();

		/// <summary>
		/// The key joins the event type's decimal text with the control name, so type 3 and "btnOK"
		/// give "3btnOK". The first public method whose MiCode attribute matches both wins. Hits
		/// and misses are both cached, and "" means no handler.
		/// </summary>
		public string LookupEventHandler( int eventType, string xName )
		{
			try
			{
				if( _MethodToEventHash.ContainsKey( eventType.ToString() + xName ) )
				{
					return _MethodToEventHash[ eventType.ToString() + xName ];
				}

				if( _Methods == null )
					_Methods = this.GetType().GetMethods();

				Attribute[] atts;

				foreach( MethodInfo mi in _Methods )
				{
					if( _MethodAttrHash.ContainsKey( mi ) )
					{
						atts = _MethodAttrHash[ mi ];
					}
					else
					{
			            atts = Attribute.GetCustomAttributes( mi );
						_MethodAttrHash.Add( mi, atts );
					}

					foreach( Attribute a in atts )
					{
						MiCode mc = a as MiCode;
						if( mc != null && mc.ControlName.Equals( xName ) )
						{
							if( mc.EventType.Equals(  eventType  ) )
							{
								_MethodToEventHash.Add( eventType.ToString() + xName, mi.Name );
								return mi.Name;
							}
						}
					}
				}
			}
			catch( StackOverflowException  eSO )
			{
				Globals.LogException( eSO );
				LogMessage( string.Format( Globals.rm.GetString("Err_EventStackOverflow"), eSO.Message ) );
				return "";
			}

			// The miss is cached so later lookups for the same pair skip the method scan.
			_MethodToEventHash.Add( eventType.ToString() + xName, "" );
			return "";
		}
		/// <summary>
		/// Highlight state for one entry of _HighlightTable: a flag and two colors, with no logic
		/// of its own.
		/// </summary>
		protected class HighlightTableEntry
		{
			private bool _Highlight;
			private Color _HighlightColor;
			private Color _HighlightRectangleColor;

			public bool Highlight
			{
				get
				{
					return _Highlight;
				}

				set
				{
					_Highlight = value;
				}
			}

			public Color HighlightColor
			{
				get
				{
					return _HighlightColor;
				}

				set
				{
					_HighlightColor = value;
				}
			}

			public Color HighlightRectangleColor
			{
				get
				{
					return _HighlightRectangleColor;
				}

				set
				{
					_HighlightRectangleColor = value;
				}
			}


		}
		protected Hashtable _HighlightTable = new Hashtable();
	}
}
