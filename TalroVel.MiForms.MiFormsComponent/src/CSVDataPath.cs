/*
 * Describes a CSV output target. The parser builds it from a generic parent DataPath by reading
 * the file name and two yes/no flags out of the parent's attribute hash. MergeFrom copies those
 * settings from another CSVDataPath. WriteXMLAttributes writes them back under the same attribute
 * names, so a full write parses back into the same values.
 */
using System;

namespace TalroVel.MiForms
{
	[Serializable()]

	public class CSVDataPath : DataPath
	{
		private string _strFileName					= "";
		private bool _bIncludeHeaders				= true;
		private bool _IncludeAllFields				= false;

		public string FileName
		{
			get {return _strFileName;}
		}
		
		public bool IncludeHeaders 
		{
			get {return _bIncludeHeaders;}
			set {_bIncludeHeaders = value;}
		}

		public bool IncludeAllFields 
		{
			get {return _IncludeAllFields;}
			internal set {_IncludeAllFields = value;}
		}

		//==============================================================
		// internal, some (only) called by the parser
		//==============================================================

		/// <summary>
		/// called only by the parser
		/// </summary>

		internal CSVDataPath(DataPath xParent)
		{
			CopyAttributesFromParentDataPath(xParent);
					
			// With no attribute hash the defaults stay: empty file name, headers on, all fields
			// off. Each key below is read only when it is present, so a missing key keeps its
			// default instead of clearing it.
			if (xParent._AttributeHash != null)
			{
				if (xParent._AttributeHash.ContainsKey("DATABASENAME"))
				{
					this._strFileName = ((string)xParent._AttributeHash["DATABASENAME"]);
				}

				if (xParent._AttributeHash.ContainsKey("INCLUDE_CSV_HEADERS"))
				{
					_bIncludeHeaders = XMLParser.YesNoToBool((string)xParent._AttributeHash["INCLUDE_CSV_HEADERS"]);
				}

                if (xParent._AttributeHash.ContainsKey("INCLUDE_ALL_FIELDS"))
                {
                    _IncludeAllFields = XMLParser.YesNoToBool((string)xParent._AttributeHash["INCLUDE_ALL_FIELDS"]);
                }
			}
		}

		//=======================================================
		//copy onto target from another CSVDataPath object
		//=======================================================

		internal override void MergeFrom(FormObject xObj)
		{
			CSVDataPath c	= xObj as CSVDataPath;
			// A null or non-CSV source is ignored entirely, base fields included.
			if (c!=null)
			{
				base.MergeFrom(xObj);
				
				_strFileName		= c.FileName;
				_bIncludeHeaders	= c.IncludeHeaders;
                _IncludeAllFields   = c.IncludeAllFields;
			}
		}

		//==============================================================
		//write all properties out as XML properties
		//==============================================================
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool			ok			= base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

			if (ok)
			{
				// The mergeable version carries only what the base class writes. The file name and
				// both flags are written only in the full version, and only after the base write
				// succeeded.
				if (!bMergeableVersion)
				{
					xXMLWriter.WriteAttributeString("DATABASENAME",			_strFileName);
					xXMLWriter.WriteAttributeString("INCLUDE_CSV_HEADERS",	XMLBuilder.BoolToYesNo(_bIncludeHeaders));
                    xXMLWriter.WriteAttributeString("INCLUDE_ALL_FIELDS",   XMLBuilder.BoolToYesNo(_IncludeAllFields));
				}
			}

			return ok;
		}
	}
}
