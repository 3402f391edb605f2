/*
 * Describes an InkML output target that carries a single file name. The name is taken from the
 * parent's DATABASENAME attribute when the parser creates the object, copied by MergeFrom from
 * another InkMLDataPath, and written back under DATABASENAME in the full XML version only.
 */
using System;


namespace TalroVel.MiForms
{
	[Serializable()]
	
	public class InkMLDataPath : DataPath
	{
		private String 	_strFileName		= "";
		
		//=================================================
		//properties 
		//=================================================

		public String FileName
		{
			get {return _strFileName;}
		}
		

		//=================================================
		// internal constructors, called by the parser
		//=================================================

		/// <summary>
		/// called only by the parser
		/// </summary>

		internal InkMLDataPath(DataPath xParent)
		{
			CopyAttributesFromParentDataPath(xParent);
					
			// Without a DATABASENAME entry the file name stays empty.
			if (xParent._AttributeHash.ContainsKey("DATABASENAME"))
			{
				this._strFileName = ((String)xParent._AttributeHash["DATABASENAME"]);
			}
		}

		//=======================================================
		//Copy onto target from another object
		//=======================================================

		internal override void MergeFrom(FormObject xObj)
		{
			InkMLDataPath id	= xObj as InkMLDataPath;
			// A null source or a different source type leaves this object unchanged, base fields
			// included.
			if (id!=null)
			{
				base.MergeFrom(xObj);
				_strFileName	= id.FileName;
			}
		}

		//==============================================================
		//write all properties out as XML properties
		//==============================================================
		
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool ok = base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			// A failed base write skips the file name and returns false to the caller.
			if (ok)
			{
				if (!bMergeableVersion)
				{
					xXMLWriter.WriteAttributeString("DATABASENAME", _strFileName);
				}
			}

			return ok;
		}
	}
}
