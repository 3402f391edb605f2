/*
 * Describes an ODBC data source target: database name, table, user name, password, WHERE and ORDER
 * BY text. The parser's constructor reads each one from the parent DataPath's attribute hash under
 * DATABASENAME, TABLE, USERNAME, PASSWORD, WHERE and ORDERBY. MergeFrom copies all six from
 * another ODBCDataPath. WriteXMLAttributes writes them back under the same keys, so a full write
 * re-parses into the same settings.
 */
using System;

namespace TalroVel.MiForms
{
	[Serializable()]

	public class ODBCDataPath : DataPath
	{
		private String _strDatabaseName			= "";
		private String _strTable				= "";
		private String _strUsername				= "";
		private String _strPassword				= "";
		private String _strWhere				= "";
		private String _strOrderBy				= "";

		//=================================================
		//public properties 
		//=================================================

		public String DatabaseName			
		{
			// Has no setter, so it is set only by the constructor or by MergeFrom.
			get {return _strDatabaseName;}
		}
		
		public String Table		
		{
			get {return _strTable;}
			internal set {_strTable=value;}
		}
		
		public String Username	
		{
			get {return _strUsername;}
			internal set {_strUsername=value;}
		}
		
		public String Password
		{
			get {return _strPassword;}
			internal set {_strPassword=value;}
		}
		
		public String Where 
		{
			get {return _strWhere;}
			internal set {_strWhere=value;}
		}
		
		public String OrderBy
		{
			get {return _strOrderBy;}
			internal set {_strOrderBy=value;}
		}

		//================================================
		// internal constructors, called by the parser
		//================================================

		internal ODBCDataPath(DataPath xParent)
		{
			// Parent attributes are copied before the lookups. Each missing key leaves its field
			// empty, and a value stored as something other than a string makes its cast throw.
			CopyAttributesFromParentDataPath(xParent);
					
			if (xParent._AttributeHash.ContainsKey("DATABASENAME"))
			{
				this._strDatabaseName= ((String)xParent._AttributeHash["DATABASENAME"]);
			} 

			if (xParent._AttributeHash.ContainsKey("TABLE"))
			{
				this._strTable		= ((String)xParent._AttributeHash["TABLE"]);
			} 

			if (xParent._AttributeHash.ContainsKey("USERNAME"))
			{
				this._strUsername	= ((String)xParent._AttributeHash["USERNAME"]);
			} 

			if (xParent._AttributeHash.ContainsKey("PASSWORD"))
			{
				this._strPassword	= ((String)xParent._AttributeHash["PASSWORD"]);
			} 

			if (xParent._AttributeHash.ContainsKey("WHERE"))
			{
				this._strWhere		= ((String)xParent._AttributeHash["WHERE"]);
			} 

			if (xParent._AttributeHash.ContainsKey("ORDERBY"))
			{
				this._strOrderBy	= ((String)xParent._AttributeHash["ORDERBY"]);
			} 
		}

		//=======================================================
		//copy onto target from another ODBCDataPath object
		//=======================================================

		internal override void MergeFrom(FormObject xObj)
		{
			ODBCDataPath c	= xObj as ODBCDataPath;
			// Other source types are ignored, so base fields are not merged from them either.
			if (c!=null)
			{
				base.MergeFrom(xObj);
				
				_strDatabaseName= c.DatabaseName;
				_strTable		= c.Table;
				_strUsername	= c.Username;
				_strPassword	= c.Password;
				_strWhere		= c.Where;
				_strOrderBy		= c.OrderBy;
			}
		}
	
		//==============================================================
		//write all properties out as XML properties
		//==============================================================
		
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool ok	= base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
		
			if (ok)
			{
				// All six values, password included, are written only in the full version and only
				// after the base write succeeds; the mergeable version carries just the base
				// attributes.
				if (!bMergeableVersion)
				{
					xXMLWriter.WriteAttributeString("DATABASENAME",	_strDatabaseName);
					xXMLWriter.WriteAttributeString("TABLE",		_strTable);
					xXMLWriter.WriteAttributeString("USERNAME",		_strUsername);
					xXMLWriter.WriteAttributeString("PASSWORD",		_strPassword);
					xXMLWriter.WriteAttributeString("WHERE",		_strWhere);
					xXMLWriter.WriteAttributeString("ORDERBY",		_strOrderBy);
				}
			}

			return ok;
		}
	}
}
