/*
 * Describes an image output target whose only setting of its own is a file name, read from the
 * parent's DATABASENAME attribute. MergeFrom copies it from another ImageDataPath, and
 * WriteXMLAttributes writes it back under the same name after the base attributes.
 */
using System;

namespace TalroVel.MiForms
{
	[Serializable()]

	public class ImageDataPath : DataPath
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
		/// internal constructor, called by the parser
		/// </summary>

		internal ImageDataPath(DataPath xParent)
		{
			CopyAttributesFromParentDataPath(xParent);
					
			// The file name stays empty when the parent has no DATABASENAME entry.
			if (xParent._AttributeHash.ContainsKey("DATABASENAME"))
			{
				this._strFileName = ((String)xParent._AttributeHash["DATABASENAME"]);
			}
		}

		//==================================================================
		//copies all attributes from another object into this one
		//==================================================================

		internal override void MergeFrom(FormObject xObj)
		{
			ImageDataPath id	= xObj as ImageDataPath;
			// Any other source type is ignored, base fields included.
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
			if(ok)
			{
				// The file name is left out of the mergeable version, and it is skipped when the
				// base write fails.
				if(!bMergeableVersion)
				{
					xXMLWriter.WriteAttributeString("DATABASENAME", _strFileName);
				}
			}

			return ok;
		}
	}
}
