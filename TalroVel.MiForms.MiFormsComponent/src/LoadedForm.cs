/*
 * Tracks one form that a MiFormsComponent has loaded: the Form object, its current page, focused
 * control, script event dispatcher, where it was loaded from, and, for a subform, its parent.
 */
using System;
using TalroVel.MiForms.Scripting;

namespace TalroVel.MiForms
{
	#region LoadedForm Class
	[Serializable]
	public class LoadedForm : MarshalByRefObject
	{
		Form	m_xForm;
		MiFormsComponent	_Component;
		int		m_nCurrentPage;
		FormControl	m_xFocusControl;
		internal EventDispatcher	m_evtd;
		string	m_strSourceFile = "";
		string	m_strSourceURL = "";
		bool		_IsSubform = false;
		LoadedForm	_ParentForm = null;

		public Form Form
		{
			get
			{
				return m_xForm;
			}
		}

		/// <summary>
		/// Write-only internal setters let the owning component set the form and page while callers
		/// outside the assembly only read them.
		/// </summary>
		internal Form	SetForm
		{
			set
			{
				m_xForm = value;
			}
		}

		internal MiFormsComponent	Component
		{
			get
			{
				return _Component;
			}
		}

		public int	CurrentPage
		{
			get
			{
				return m_nCurrentPage;
			}
		}

		internal int	SetPage
		{
			set
			{
				m_nCurrentPage = value;
			}
		}

		public string	SourceFile
		{
			get
			{
				return m_strSourceFile;
			}
		}

		internal void	SetSourceFile(string strFile)
		{
			m_strSourceFile = strFile;
		}

		public string	SourceURL
		{
			get
			{
				return m_strSourceURL;
			}
		}

		internal void	SetSourceURL(string strURL)
		{
			m_strSourceURL = strURL;
		}

		public FormControl FocusControl
		{
			get
			{
				return m_xFocusControl;
			}
			set
			{
				m_xFocusControl = value;
			}
		}

		internal EventDispatcher EvtDispatcher
		{
			get	
			{
				return m_evtd;
			}
			set
			{
				m_evtd = value;
			}
		}

		/// <summary>
		/// Reads through the dispatcher, so it and ClearScriptLog need one to be assigned and fail
		/// after Close sets it to null.
		/// </summary>
		public string			ScriptLog
		{
			get
			{
				return m_evtd.Log;
			}
		}
		public void ClearScriptLog()
		{
			m_evtd.ClearLog();
		}

		public bool		IsSubform
		{
			get
			{
				return _IsSubform;
			}
		}

		public LoadedForm	ParentForm
		{
			get
			{
				return _ParentForm;
			}
		}

		/// <summary>
		/// A non-null parent makes this a subform.
		/// </summary>
		internal LoadedForm(MiFormsComponent component, LoadedForm parentForm)
		{
			_Component = component;
			_ParentForm = parentForm;
			_IsSubform = (parentForm != null);
		}

		/// <summary>
		/// Drops the dispatcher and focus references; the Form itself is closed only when
		/// destroyForm is true, otherwise just released.
		/// </summary>
		internal void Close(bool destroyForm)
		{
			m_evtd = null;
			m_xFocusControl = null;

			if (m_xForm != null)
			{
				if (destroyForm)
					m_xForm.Close();
				m_xForm = null;
			}
		}
	}		// end class LoadedForm
	#endregion		// end region LoadedForm Class
}
