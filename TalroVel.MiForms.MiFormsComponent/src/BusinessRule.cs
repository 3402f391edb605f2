using System;
using System.Collections;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Represents a business rule that applies to the form's data.
	/// </summary>
	[Serializable()]
	class BusinessRule : FormObject
	{
        #region "Declarations"
        private string				m_strName						= "";
        private BusinessRuleType	m_xType;
        private BusinessRuleScope	m_xScope;
        internal string				m_strExpression					= "";
        private string				m_strExtensionName				= "";
        private bool				m_bViolated;
        private bool				m_bNoncritical;
        private string				m_strResultField				= "";
        private string				m_strSourceField				= "";
        /// <summary>
        /// Holds only Feedback objects, which AddObject adds. The public Feedbacks view is a
        /// read-only wrapper over this live list.
        /// </summary>
        private ArrayList			m_xFeedbacks					= new ArrayList();
        #endregion
        #region "Properties Public"
        /// <summary>
        /// The name of the rule.
        /// </summary>
        public string Name { get { return m_strName; } }
        /// <summary>
        /// The type of the rule (e.g. Validation).
        /// </summary>
        public BusinessRuleType	Type { get { return m_xType; } }
        /// <summary>
        /// The scope of the rule (i.e. should the rule occur on the client or server).
        /// </summary>
        public BusinessRuleScope Scope { get { return m_xScope; } }
        /// <summary>
        /// The expression that is evaluated for the result of the rule.
        /// </summary>
        public string Expression { get { return m_strExpression; } }
        /// <summary>
        /// The name of the extension to be instantiated (used only if the type is extension).
        /// </summary>
        public string ExtensionName { get { return m_strExtensionName; } }
        /// <summary>
        /// Indicates whether or not the validation rule was violated..
        /// </summary>
        public bool Violated { get { return m_bViolated; } }
        /// <summary>
        /// Indicates if the rule can be overridden by a user..
        /// </summary>
        public bool Noncritical { get { return m_bNoncritical; } }
        /// <summary>
        /// The field onto which the result should be placed (used for assignment rules).
        /// </summary>
        public string ResultField { get { return m_strResultField; } }
        /// <summary>
        /// The source field to be used for conditional violation messages (and others).
        /// </summary>
        public string Sourcefield { get { return m_strSourceField; } }
        /// <summary>
        /// A set of feedback rules that are associated with this business rule.
        /// </summary>
        public ArrayList Feedbacks { get { return ArrayList.ReadOnly(m_xFeedbacks); } }
        #endregion
        #region "Constructors & Destructors"
        internal BusinessRule()
		{
            // This object should not be user-created.
        }
        #endregion

        #region "Methods Internal"
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{			
			string strOut = "";

			xXMLWriter.WriteAttributeString("NAME", m_strName);
			// The description field comes from the FormObject base.
			xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
			// The type is written as the same upper-case token that AddAttribute accepts.
			switch(m_xType)
			{
				case BusinessRuleType.Action:
					strOut = "ACTION";
					break;
				case BusinessRuleType.Assignment:
					strOut = "ASSIGNMENT";
					break;
				case BusinessRuleType.Extension:
					strOut = "EXTENSION";
					break;
				case BusinessRuleType.TextAssignment:
					strOut = "TEXT_ASSIGNMENT";
					break;
				case BusinessRuleType.Validation:
					strOut = "VALIDATION";
					break;
			}
			xXMLWriter.WriteAttributeString("TYPE", strOut);
			switch(m_xScope)
			{
				case BusinessRuleScope.Client:
					strOut = "CLIENT";
					break;
				case BusinessRuleScope.Server:
					strOut = "SERVER";
					break;
			}
			xXMLWriter.WriteAttributeString("SCOPE", strOut);
			xXMLWriter.WriteAttributeString("EXPR", m_strExpression);
			xXMLWriter.WriteAttributeString("EXTENSION_NAME", m_strExtensionName);
			xXMLWriter.WriteAttributeString("VIOLATED", XMLBuilder.BoolToYesNo(m_bViolated));
			xXMLWriter.WriteAttributeString("NONCRITICAL", XMLBuilder.BoolToYesNo(m_bNoncritical));
			xXMLWriter.WriteAttributeString("RESULT_FIELD", m_strResultField);
			xXMLWriter.WriteAttributeString("SOURCE_FIELD", m_strSourceField);

			return true;
		}

		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bWrite = true;

			// Feedback is written in the order it was added. After the first failure, no more
			// feedback is written.
			foreach(Feedback xFeedback in m_xFeedbacks)
			{
				if (bWrite == true)
					bWrite = xFeedback.BuildXML(ref xXMLWriter, bMergeableVersion);
			}

			return bWrite;
		}


		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if( _IncludeInXML == false) return true;

			xXMLWriter.WriteStartElement("BUSINESS_RULE");
			bool bWrite = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if (bWrite == true)
				bWrite = WriteXMLChildren( ref xXMLWriter, bMergeableVersion);
			xXMLWriter.WriteEndElement();
  
			return bWrite;
		}

		/// <summary>
		/// Attribute names are case-sensitive, but TYPE and SCOPE values are upper-cased first, so
		/// "validation" and "Validation" both parse. An unrecognised value leaves the previous
		/// setting in place.
		/// </summary>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if(!base.AddAttribute(ref strName, strValue))
			{
				if (strName == "NAME")
					m_strName = strValue;

				else if (strName == "TYPE")
				{
					string strTemp = strValue.ToUpper();
					if(strTemp == "VALIDATION")
						 m_xType = BusinessRuleType.Validation;

					else if (strTemp == "ASSIGNMENT")
						m_xType = BusinessRuleType.Assignment;

					else if (strTemp == "TEXT_ASSIGNMENT")
						m_xType = BusinessRuleType.TextAssignment;

					else if (strTemp == "EXTENSION")
						m_xType = BusinessRuleType.Extension;

					else if (strTemp == "ACTION")
						m_xType = BusinessRuleType.Action;
				}

				else if (strName == "SCOPE")
				{
					string strTemp = strValue.ToUpper();
					if (strTemp == "CLIENT")
						m_xScope = BusinessRuleScope.Client;

					else if (strTemp == "SERVER")
						m_xScope = BusinessRuleScope.Server;
				}

				else if (strName == "EXPR")
					m_strExpression = strValue;

				else if (strName == "EXTENSION_NAME")
					m_strExtensionName = strValue;
				
				else if (strName == "VIOLATED")
					m_bViolated = XMLParser.YesNoToBool(strValue);

				else if (strName == "NONCRITICAL")
					m_bNoncritical = XMLParser.YesNoToBool(strValue);

				else if (strName == "RESULT_FIELD")
					m_strResultField = strValue;

				else if (strName == "SOURCE_FIELD")
					m_strSourceField = strValue;
                
                else
					return false;
			}
			return true;
		}

		internal override FormObject CreateChild(string strObjectType)
		{
			// The upper-cased name is also what the base class receives.
			strObjectType = strObjectType.ToUpper();

			if (strObjectType == "FEEDBACK")
				return new Feedback();

			return base.CreateChild(strObjectType);
		}

		internal override bool AddObject(FormObject xObj)
		{
			// The base class gets the first claim on each child. Only an exact Feedback type is
			// kept here.
			if (!base.AddObject(xObj))
			{
				if(xObj.GetType() == typeof(Feedback))
					m_xFeedbacks.Add((Feedback)xObj);

				else
					return false;
			}
			return true;
		}
		#endregion
	}
}
