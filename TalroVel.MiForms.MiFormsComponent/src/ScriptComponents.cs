/*
 * Defines the form objects for scripts, their assembly references, the script log, notifications
 * and rendered pages, and moves each between XML and memory in the FormObject pattern. On read,
 * AddAttribute takes attributes, CreateChild and AddObject take child elements, and ContentsRW
 * takes element text. On write, BuildXML opens the element and then calls WriteXMLAttributes and
 * any WriteXMLChildren before writing text. Script owns a list of ScriptReference objects and one
 * ScriptLog, and its Compiled flag decides whether its element text is kept as Source or as the
 * inherited Contents. When bMergeableVersion is true, Script writes no attributes, references or
 * text, but it still writes its log.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Drawing.Imaging;
using System.Reflection;
using System.CodeDom.Compiler;

namespace TalroVel.MiForms
{
    /// <summary>
    /// Holds a script's language, compiler options, private bin path, references and log. Compiled
    /// decides whether the SCRIPT element text is treated as source or as compiled contents.
    /// </summary>
    [Serializable]
	public class Script : FormObject
    {
		public string Language {
			get { return m_strLanguage; }
			internal set { m_strLanguage = value; }
		}

		public bool Compiled {
			get { return _Compiled; }
			internal set { _Compiled = value; }
		}

		/// <summary>
		/// Callers get a read-only wrapper over the same list, so they see references added later
		/// through References_RW or AddObject but cannot add any themselves.
		/// </summary>
		public ArrayList References {
			get { return ArrayList.ReadOnly( m_xReferences ); }
		}
		internal ArrayList References_RW {
			get { return m_xReferences; }
		}

		public ScriptLog ScriptLog {
			get { return _ScriptLog; }
		}

		public string Source {
			get { return m_strSource; }
			internal set { m_strSource = value; }
		}

		public string CompilerOptions {
			get { return _strCompilerOptions; }
			internal set { _strCompilerOptions = value; }
		}

		public string PrivateBinPath {
			get { return _strPrivateBinPath; }
			internal set { _strPrivateBinPath = value; }
		}

        #region Member variables
        private string m_strLanguage;
        private bool _Compiled;
        private ArrayList m_xReferences = new ArrayList();
		/// <summary>
		/// A log exists from construction, so WriteXMLChildren can always write one. AddObject
		/// replaces it when a SCRIPT_LOG child is parsed.
		/// </summary>
		private ScriptLog _ScriptLog = new ScriptLog();
        private string m_strSource;
		private string _strCompilerOptions = "";
		private string _strPrivateBinPath = "";
        #endregion

		/// <summary>
		/// Close
		/// It iterates through the script references collection and close individual objects within.
		/// </summary>
		internal override void Close() {
			// Closes each reference and then the log. The cast in the loop holds because AddObject
			// and MergeFrom only ever add ScriptReference objects.
			foreach(ScriptReference curScriptRef in m_xReferences)
				curScriptRef.Close();
			_ScriptLog.Close();
		}

		/// <summary>
		/// MergeFrom
		/// </summary>
		/// <param name="xObj"></param>
		/// <returns></returns>
		internal override void MergeFrom( FormObject xObj )
		{
			// Any object that is not a Script gives null here, and the merge then does nothing.
			Script xScript = xObj as Script;

			if( xScript != null )
			{
				this.m_strLanguage = xScript.Language;
				this._strCompilerOptions = xScript.CompilerOptions;
				this._strPrivateBinPath = xScript.PrivateBinPath;
				this._Compiled = xScript.Compiled;

				// References are merged by AssemblyName, and only names not already present are
				// copied. For example, if this script has A and the other has A and B, only B is
				// added. The copy takes the assembly name, DLL name and DLL bytes, so its Version
				// stays null and GAC keeps its default of true.
				foreach( ScriptReference curScriptRef in xScript.References )
				{
					bool bFound = false;

					// Uses string equality, which is ordinal and case-sensitive. The loop keeps
					// scanning after a match, but a single match is enough to skip the copy.
					foreach( ScriptReference curComponentScriptRef in this.References )
					{
						if( curScriptRef.AssemblyName == curComponentScriptRef.AssemblyName )
							bFound = true;
					}	// end foreach( curComponentScriptRef in this.References )

					if( false == bFound )
					{
						ScriptReference pScriptRef = new ScriptReference(); 
						pScriptRef.AssemblyName = curScriptRef.AssemblyName;
						pScriptRef.DLLName = curScriptRef.DLLName;

						if( curScriptRef.DLL != null )
						{
							// The bytes go into a new array, so the two scripts do not share one
							// buffer.
							pScriptRef.DLL = new Byte[ curScriptRef.DLL.Length ];
							Array.Copy( curScriptRef.DLL, pScriptRef.DLL, curScriptRef.DLL.Length );
						}
						this.m_xReferences.Add( pScriptRef );
					}
				}	// end foreach( curScriptRef in xScript.References )

				// Checks the Compiled flag just merged from the other script, so the text taken
				// matches that script's state: Source when not compiled, Contents when compiled.
				if( this._Compiled == false )
					this.m_strSource = xScript.Source;
				else
					this.m_strContents = xScript.Contents;
			}
		}	// end MergeFrom()

		/// <summary>
		/// Constructor
		/// </summary>
		internal Script()
		{
		}	// end constructor

		/// <summary>
		/// WriteXMLAttributes
		/// 
		/// These methods output the flattened XML strings using the passed XMLWriter.
		/// </summary>
		/// <param name="xXMLWriter">ref XmlTextWriter</param>
		/// <param name="bMergeableVersion"></param>
		/// <returns>true - success, false - failure</returns>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// The mergeable version leaves out every attribute.
			if( false == bMergeableVersion )
			{
				xXMLWriter.WriteAttributeString("LANGUAGE", this.m_strLanguage);
				xXMLWriter.WriteAttributeString("COMPILER_OPTIONS", this._strCompilerOptions);
				xXMLWriter.WriteAttributeString("PRIVATE_BIN_PATH", this._strPrivateBinPath);
				// Written as a yes/no string, which AddAttribute reads back with
				// XMLParser.YesNoToBool.
				xXMLWriter.WriteAttributeString("COMPILED", XMLBuilder.BoolToYesNo(this._Compiled));
			}

			return true;
		}
		
		/// <summary>
		/// WriteXMLChildren
		/// 
		/// These methods output the flattened XML strings using the passed XMLWriter.
		/// </summary>
		/// <param name="xXMLWriter">ref XmlTextWriter</param>
		/// <param name="bMergeableVersion"></param>
		/// <returns>true - success, false - failure</returns>
		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bSuccess = true;

			if( false == bMergeableVersion )
			{
				// Once any reference fails, the remaining references are skipped and the failure
				// is returned.
				for(int i = 0; i < m_xReferences.Count; i++)
				{
					if( bSuccess )
						bSuccess = ((ScriptReference)m_xReferences[i]).BuildXML(ref xXMLWriter, bMergeableVersion);
				}
			}

			if( bSuccess )
			{
				// Refreshes the log's Persistent flag from the loaded form's behavior settings
				// when that whole chain exists. Otherwise the log keeps the value it was parsed
				// with.
				if( ParentForm.LoadedForm != null && ParentForm.LoadedForm.EvtDispatcher != null && ParentForm.LoadedForm.EvtDispatcher.FormBehavior != null )
					this._ScriptLog.Persistent = ParentForm.LoadedForm.EvtDispatcher.FormBehavior.ScriptLogPersistent;

				// The log is written whether or not the version is mergeable.
				bSuccess = this._ScriptLog.BuildXML( ref xXMLWriter, bMergeableVersion );
			}
			
			return bSuccess;
		}	// end WriteXMLChildren()
		
		/// <summary>
		/// BuildXML
		/// 
		/// builds XML from a falttend XML strings.
		/// </summary>
		/// <param name="xXMLWriter">ref XmlTextWriter</param>
		/// <param name="bMergeableVersion"></param>
		/// <returns></returns>
		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if( false == _IncludeInXML )
				return true;

			// Attributes must be written before any child element or text, so the order here is
			// attributes, then children, then text.
			xXMLWriter.WriteStartElement("SCRIPT");

			bool bSuccess = WriteXMLAttributes( ref xXMLWriter, bMergeableVersion );
			if (bSuccess)
				bSuccess = this.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

			// The text is written even when writing attributes or children failed, and that
			// failure is still returned at the end.
			if( false == bMergeableVersion ) 
			{
				if (this._Compiled==true)
				{
					xXMLWriter.WriteString(this.Contents);
				}
				else 
				{
					xXMLWriter.WriteString(this.m_strSource);
				}
			}

			xXMLWriter.WriteEndElement();

			return bSuccess;
		}

		/// <summary>
		/// AddAttribute
		/// </summary>
		/// <param name="strName"></param>
		/// <param name="strValue"></param>
		/// <returns></returns>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			// The base class gets the first chance at each attribute. Names are matched here only
			// if it declines, and they must be exact uppercase strings.
			if (!base.AddAttribute(ref strName, strValue))
			{
				if (strName == "LANGUAGE")
				{
					this.m_strLanguage = strValue;
				}
				else if (strName == "COMPILER_OPTIONS")
				{
					this._strCompilerOptions = strValue;
				}
				else if (strName == "PRIVATE_BIN_PATH")
				{
					this._strPrivateBinPath = strValue;
				}
				else if (strName == "COMPILED")
				{
					this._Compiled = XMLParser.YesNoToBool(strValue);
				}
				else
				{
					// An unknown attribute name returns false so the caller can tell it was not
					// handled.
					return false;
				}
			}

			return true;
		}	// end AddAttribute()

		/// <summary>
		/// ContentsRW
		/// </summary>
		internal override string ContentsRW
		{
			set
			{
				// The target depends on _Compiled at the moment the text arrives. The COMPILED
				// attribute must already have been applied, or compiled text is stored as Source.
				if( _Compiled == false )
					m_strSource = value;	// FormObject.ContentsRW works on the base variable, not the property
				else
					base.ContentsRW = value;
			}
		}	// end ContentsRW

		/// <summary>
		/// CreateChild
		/// </summary>
		/// <param name="strObjectType"></param>
		/// <returns></returns>
		internal override FormObject CreateChild(string strObjectType)
		{
			// Child element names are matched case-insensitively here, unlike the attribute names.
			if( String.Compare( strObjectType, "REFERENCE", StringComparison.OrdinalIgnoreCase ) == 0 )
			{
				return new ScriptReference();
			}

			if( String.Compare( strObjectType, "SCRIPT_LOG", StringComparison.OrdinalIgnoreCase ) == 0 )
			{
				return new ScriptLog();
			}

			return base.CreateChild(strObjectType);
		}	// end CreateChild()
		
		/// <summary>
		/// AddObject
		/// </summary>
		/// <param name="xObj"></param>
		/// <returns></returns>
		internal override bool AddObject(FormObject xObj)
		{
			if (!base.AddObject(xObj))
			{
				// Only the exact type is accepted, so a subclass of ScriptReference or ScriptLog
				// returns false.
				if (xObj.GetType() == (typeof(ScriptReference)))
				{
					m_xReferences.Add((ScriptReference)xObj);
				}
				else if(xObj.GetType() == typeof(ScriptLog))
				{
					this._ScriptLog = (ScriptLog)xObj;
				}
				else
				{
					return false;
				}
			}
			return true;
		}	// end AddObject()

    }	// end class Script

	/// <summary>
	/// Collects script log text in a StringBuilder and carries a flag saying whether the log is
	/// persistent.
	/// </summary>
	[Serializable]
	public class ScriptLog : FormObject
	{
		public bool Persistent {
			get{ return this._bPersistent; }
			internal set{ this._bPersistent = value; }
		}
		private bool _bPersistent;

		private System.Text.StringBuilder _StringBuilder = new System.Text.StringBuilder();

		/// <summary>
		/// Constructor
		/// </summary>
		internal ScriptLog()
		{
		}	// end constructor

		/// <summary>
		/// Appends the text exactly as given, with no separator, so the caller supplies any line
		/// breaks.
		/// </summary>
		internal void LogMessage( string s )
		{
			this._StringBuilder.Append( s );
		}	// end LogMessage

		/// <summary>
		/// AddAttribute
		/// 
		/// These methods input the flattened XML strings using the passed XMLParser and the operative functions below in this class.
		/// </summary>
		/// <param name="strName">String name that is associated with the string variables below</param>
		/// <param name="strValue">String value that is associated with the string variables above</param>
		/// <returns>true - success, false - failure</returns>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (false == base.AddAttribute(ref strName, strValue))
			{
				if (strName == "PERSISTENT")
					this._bPersistent = XMLParser.YesNoToBool(strValue);
				else
					return false;
			}

			return true;
		}	// end AddAttribute()

		/// <summary>
		/// WriteXMLAttributes
		/// </summary>
		/// <param name="xXMLWriter"></param>
		/// <param name="bMergeableVersion"></param>
		/// <returns></returns>
		internal override bool WriteXMLAttributes( ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			xXMLWriter.WriteAttributeString("PERSISTENT", XMLBuilder.BoolToYesNo(this._bPersistent));

			return true;
		}	// end WriteXMLAttributes()

		/// <summary>
		/// BuildXML
		/// </summary>
		/// <param name="xXMLWriter"></param>
		/// <param name="bMergeableVersion"></param>
		/// <returns></returns>
		internal override bool BuildXML( ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if( false == _IncludeInXML )
				return true;

			bool bSuccess = true;

			xXMLWriter.WriteStartElement("SCRIPT_LOG");

			bSuccess = this.WriteXMLAttributes( ref xXMLWriter, bMergeableVersion );

			// Text is written only when the log is non-empty. An empty log gives an element with
			// just the PERSISTENT attribute.
			if( false == String.IsNullOrEmpty( this._StringBuilder.ToString() ) )
				xXMLWriter.WriteString( this._StringBuilder.ToString() );

			xXMLWriter.WriteEndElement();

			return bSuccess;
		}	// end BuildXML()

		internal override string ContentsRW {
			set {
				// Turns every bare LF into CRLF and leaves existing CRLF pairs alone. For example,
				// "a\nb\r\nc" becomes "a\r\nb\r\nc".
				System.Text.RegularExpressions.Regex xRegCarriageReturn = new System.Text.RegularExpressions.Regex("(?<!\r)\n"); 
				// Replaces the whole builder, so any messages logged before the text is parsed are
				// discarded.
				_StringBuilder = new StringBuilder(xRegCarriageReturn.Replace(value,"\r\n"));
			}
		}

		/// <summary>
		/// Returns the current log text, covering both the parsed text and any messages appended
		/// since.
		/// </summary>
		public override string Contents
		{
				get
				{
					return _StringBuilder.ToString();
				}
		}

	}	// end class ScriptLog

	/// <summary>
	/// Describes one assembly a script refers to. The assembly bytes travel as base64 element text.
	/// </summary>
	[Serializable]
    public class ScriptReference : FormObject 
    {
        public string AssemblyName {
			get { return m_strAssemblyName;}
			internal set { m_strAssemblyName = value;}
		}

		public string DLLName {
			get { return m_strDLLName;}
			internal set { m_strDLLName = value;}
		}

		public Byte[] DLL {
			get { return m_baDLL;}
			internal set { m_baDLL = value;}
		}

		public string Version {
			get { return m_strVersion;}
			internal set { m_strVersion = value;}
		}

		public bool GAC {
			get { return m_bGAC;}
			internal set { this.m_bGAC = value;}
		}

        #region Member variables
        private string m_strAssemblyName;
        private string m_strDLLName;
        private Byte[] m_baDLL;
        private string m_strVersion;
        /// <summary>
        /// A reference counts as GAC unless a GAC attribute says otherwise.
        /// </summary>
        private bool m_bGAC = true;
        #endregion

		/// <summary>
		/// Constructor
		/// </summary>
		internal ScriptReference()
		{
		}	// end constructor

		/// <summary>
		/// WriteXMLAttributes
		/// 
		/// These methods output the flattened XML strings using the passed XMLWriter.
		/// </summary>
		/// <param name="xXMLWriter">ref XmlTextWriter</param>
		/// <param name="bMergeableVersion"></param>
		/// <returns>true - success, false - failure</returns>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			xXMLWriter.WriteAttributeString("ASSEMBLY_NAME", this.m_strAssemblyName);
			xXMLWriter.WriteAttributeString("DLL_NAME", this.m_strDLLName);
			xXMLWriter.WriteAttributeString("VERSION", this.m_strVersion);
			xXMLWriter.WriteAttributeString("GAC", XMLBuilder.BoolToYesNo(this.m_bGAC));

			return true;
		}

		/// <summary>
		/// BuildXML
		/// </summary>
		/// <param name="xXMLWriter"></param>
		/// <param name="bMergeableVersion"></param>
		/// <returns></returns>
		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if( false == _IncludeInXML )
				return true;

			xXMLWriter.WriteStartElement("REFERENCE");

			bool bSuccess = WriteXMLAttributes( ref xXMLWriter, bMergeableVersion );

			// define each reference.
			if (this.m_baDLL != null)
			{
				// The DLL bytes are written as base64 element text after the attributes, and
				// ContentsRW decodes them on read. With no bytes, the element has attributes only.
				xXMLWriter.WriteBase64(this.m_baDLL, 0, this.m_baDLL.Length);
			}

			xXMLWriter.WriteEndElement();

			return bSuccess;
		}

		/// <summary>
		/// AddAttribute
		/// </summary>
		/// <param name="strName"></param>
		/// <param name="strValue"></param>
		/// <returns></returns>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if(!base.AddAttribute(ref strName, strValue))
			{
				if (strName == "ASSEMBLY_NAME")
				{
					this.m_strAssemblyName = strValue;
				}
				else if (strName == "DLL_NAME")
				{
					this.m_strDLLName = strValue;
				}
				else if (strName == "VERSION")
				{
					this.m_strVersion = strValue;
				}
				else if (strName == "GAC")
				{
					this.m_bGAC = XMLParser.YesNoToBool(strValue);
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// ContentsRW
		/// </summary>
		internal override string ContentsRW
		{
			set
			{
				// Convert.FromBase64String throws FormatException on text that is not valid
				// base64, so malformed content fails the parse here.
				this.m_baDLL = System.Convert.FromBase64String(value);
			}
		}
	}	// end class ScriptReference

	/// <summary>
	/// Holds a named notification: the event that triggers it, a recipient address, a subject, and
	/// body text taken from the inherited contents.
	/// </summary>
	[Serializable]
	internal class Notification : FormObject
	{
		public string Name {
			get{ return m_strName;}}

		public NotificationWhenValue When
		{
			get{ return m_xWhen;}
		}
		private NotificationWhenValue m_xWhen;

		public string Email {
			get{ return m_strEmail;}}

		public string Subject {
			get{ return m_strSubject;}}

		#region Member variables
		private string m_strName = "";
		private string m_strEmail = "";
		private string m_strSubject = "";
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		internal Notification() {}

		/// <summary>
		/// WriteXMLAttributes
		/// </summary>
		/// <param name="xXMLWriter"></param>
		/// <param name="bMergeableVersion"></param>
		/// <returns></returns>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			string strWhen = "";
			xXMLWriter.WriteAttributeString("NAME", m_strName);

			// Maps the enum to its XML name. A value not listed here is written as an empty WHEN
			// attribute.
			switch(this.m_xWhen)
			{
				case TalroVel.MiForms.NotificationWhenValue.BusinessRuleError:
					strWhen = "BUSINESS_RULE_ERROR";
					break;
				case TalroVel.MiForms.NotificationWhenValue.DataEntry:
					strWhen = "DATA_ENTRY";
					break;
				case TalroVel.MiForms.NotificationWhenValue.FinishSession:
					strWhen = "FINISH_SESSION";
					break;
				case TalroVel.MiForms.NotificationWhenValue.RecoError:
					strWhen = "RECO_ERROR";
					break;
				case TalroVel.MiForms.NotificationWhenValue.StartSession:
					strWhen = "START_SESSION";
					break;
			}

			xXMLWriter.WriteAttributeString("WHEN", strWhen);
			xXMLWriter.WriteAttributeString("E-MAIL", m_strEmail);
			xXMLWriter.WriteAttributeString("SUBJECT", m_strSubject);

			return true;
		}

		/// <summary>
		/// BuildXML
		/// </summary>
		/// <param name="xXMLWriter"></param>
		/// <param name="bMergeableVersion"></param>
		/// <returns></returns>
		internal override bool BuildXML( ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if( false == _IncludeInXML )
				return true;

			bool bSuccess = true;
			xXMLWriter.WriteStartElement("NOTIFICATION");
			bSuccess = WriteXMLAttributes( ref xXMLWriter, bMergeableVersion );
			// The body is the inherited contents field, written as element text after the
			// attributes.
			xXMLWriter.WriteString(this.m_strContents);
			xXMLWriter.WriteEndElement();

			return bSuccess;
		}

		/// <summary>
		/// AddAttribute
		/// </summary>
		/// <param name="strName"></param>
		/// <param name="strValue"></param>
		/// <returns></returns>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!base.AddAttribute(ref strName, strValue))
			{
				if (strName == "NAME")
				{
					m_strName = strValue;
				}
				else if (strName == "WHEN")
				{
					// Upper-casing makes matching case-insensitive. A value matching none of the
					// names leaves m_xWhen unchanged.
					strValue = strValue.ToUpper();

					if( strValue == "DATA_ENTRY" )
						m_xWhen = TalroVel.MiForms.NotificationWhenValue.DataEntry;
					else if( strValue == "START_SESSION" )
						m_xWhen = TalroVel.MiForms.NotificationWhenValue.StartSession;
					else if( strValue == "FINISH_SESSION" )
						m_xWhen = TalroVel.MiForms.NotificationWhenValue.FinishSession;
					else if( strValue == "RECO_ERROR" )
						m_xWhen = TalroVel.MiForms.NotificationWhenValue.RecoError;
					else if( strValue == "BUSINESS_RULE_ERROR" )
						m_xWhen = TalroVel.MiForms.NotificationWhenValue.BusinessRuleError;
				}
				else if (strName == "E-MAIL")
				{
					m_strEmail = strValue;
				}
				else if (strName == "SUBJECT")
				{
					m_strSubject = strValue;
				}
				else
				{
					return false;
				}
			}
			return true;
		}

	}	// end class Notification

	/// <summary>
	/// Holds a rendered page. Only the inherited contents are written out; ImageFile is not part of
	/// the XML.
	/// </summary>
	[Serializable]
	internal class RenderedPage : FormObject
	{
		internal string ImageFile {
			get{ return m_strImageFile;}
			set{ m_strImageFile = value;}
		}

		#region Manifest Constants

		#endregion

		#region Member variables
		private string m_strImageFile = "";
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		internal RenderedPage() {}

		/// <summary>
		/// BuildXML
		/// </summary>
		/// <param name="xXMLWriter"></param>
		/// <param name="bMergeableVersion"></param>
		/// <returns></returns>
		internal override bool BuildXML( ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if( false == _IncludeInXML )
				return true;

			xXMLWriter.WriteStartElement("RENDERED_PAGE");
			// The element has no attributes and carries only the contents text.
			xXMLWriter.WriteString(this.m_strContents);
			xXMLWriter.WriteEndElement();
			return true;
		}
	}	// end class RenderedPage
}
