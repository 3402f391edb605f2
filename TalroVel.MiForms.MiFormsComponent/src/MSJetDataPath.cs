/*
 * Describes a Jet database target made of a database name, a table and WHERE text. The parser's
 * constructor reads them from the parent's attribute hash, MergeFrom copies them from another
 * MSJetDataPath, and WriteXMLAttributes writes them back under the same three attribute names.
 * Because the written keys are the keys the constructor reads, the values survive a write and
 * re-parse.
 */
using System;

namespace TalroVel.MiForms
{
	[Serializable()]

	public class MSJetDataPath : DataPath
	{
		private String 	_strDatabaseName	= "";
		private String 	_strTable			= "";
		private String 	_strWhere		= "";

		//=================================================
		//properties 
		//=================================================

		public String DatabaseName		
		{
			get {return _strDatabaseName;}
		}
		
		public String Table		
		{
			get {return _strTable;}
			internal set {_strTable=value;}
		}
		
		public String Where		
		{
			get {return _strWhere;}
			internal set {_strWhere=value;}
		}

		//=================================================
		// internal constructors, called by the parser
		//=================================================

		internal MSJetDataPath(DataPath xParent)
		{
			// Parent attributes are copied first. The three keys below are then read one by one,
			// and each keeps its empty default when absent.
			CopyAttributesFromParentDataPath(xParent);
					
			if (xParent._AttributeHash.ContainsKey("DATABASENAME"))
			{
				this._strDatabaseName = ((String)xParent._AttributeHash["DATABASENAME"]);
			} 

			if (xParent._AttributeHash.ContainsKey("TABLE"))
			{
				this._strTable = ((String)xParent._AttributeHash["TABLE"]);
			} 

			if (xParent._AttributeHash.ContainsKey("WHERE"))
			{
				this._strWhere = ((String)xParent._AttributeHash["WHERE"]);
			} 
		}

		//=======================================================
		//copy onto target from another MSJetDataPath object
		//=======================================================

		internal override void MergeFrom(FormObject xObj)
		{
			MSJetDataPath c	= xObj as MSJetDataPath;
			// Only another MSJetDataPath is merged; anything else leaves every field as it was,
			// base fields too.
			if (c!=null)
			{
				base.MergeFrom(xObj);
				_strDatabaseName= c.DatabaseName;
				_strTable		= c.Table;
				_strWhere		= c._strWhere;
			}
		}
	
		//==============================================================
		//write all properties out as XML properties
		//==============================================================
		
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool ok = base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if (ok)
			{
				// The mergeable version carries only the base attributes.
				if (!bMergeableVersion)
				{
					xXMLWriter.WriteAttributeString("DATABASENAME",	_strDatabaseName);
					xXMLWriter.WriteAttributeString("TABLE",		_strTable);
					xXMLWriter.WriteAttributeString("WHERE",		_strWhere);
				}
			}

			return ok;
		}
	}
}
