/*
 * Attributes that link script members to form elements. MiCode, allowed several times per method,
 * names the event type and control that method handles. The form-level constructor fixes the
 * control name to "Form". MiControl names the form control a field should be bound to during
 * initialization.
 */
using System;

namespace TalroVel.MiForms.Scripting
{
	[AttributeUsage(AttributeTargets.Method,AllowMultiple=true)]
	public class MiCode : System.Attribute
	{
		private Int32   m_eventType;
		private string  m_controlName = "";

		/// <summary>
		/// Each enum is stored as its integer value, so LookupEventHandler matches on that number
		/// and the control name alone.
		/// </summary>
		public MiCode( PageScriptEventType anEventType, string aControlName )
		{
			m_eventType = (int) anEventType;
			m_controlName = aControlName;
		}

		public MiCode( FormScriptEventType anEventType )
		{
			m_eventType = (int) anEventType;
			m_controlName = "Form";
		}

		public MiCode( ControlScriptEventType anEventType, string aControlName )
		{
			m_eventType = (int) anEventType;
			m_controlName = aControlName;
		}

		public string ControlName
		{
			get
			{
				return m_controlName;
			}
		}

		public Int32 EventType
		{
			get
			{
				return m_eventType;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class MiControl : Attribute
	{
		private string  m_fieldName = "";

		public MiControl( string aFieldName )
		{
			m_fieldName = aFieldName;
		}

		public string FieldName
		{
			get
			{
				return m_fieldName;
			}
		}

	}
}
