/*
 * A data path that also carries a file name and an attachment ID, taken from its parent's
 * DATABASENAME and ATTACHMENT_ID attributes. Both are copied in MergeFrom and written back under
 * the same attribute names.
 */
using System;

namespace TalroVel.MiForms
{
	[Serializable]
	public class WorkplaceFormsDataPath : DataPath
	{
		public string FileName
		{
			get { return _strFileName; }
		}
		public string AttachmentID
		{
			get { return _strAttachmentID; }
		}
		private String _strFileName = "";
		private String _strAttachmentID = "";

		/// <summary>
		/// A key missing from the parent's attribute hash leaves that field as an empty string.
		/// </summary>
		internal WorkplaceFormsDataPath(DataPath xParent) : base()
		{
			this.CopyAttributesFromParentDataPath(xParent);

			if(xParent._AttributeHash.ContainsKey("DATABASENAME"))
			{
				_strFileName = (String)xParent._AttributeHash["DATABASENAME"];
			}
			if(xParent._AttributeHash.ContainsKey("ATTACHMENT_ID"))
			{
				_strAttachmentID = (String)xParent._AttributeHash["ATTACHMENT_ID"];
			}
		}


		internal override void MergeFrom(FormObject xObj)
		{
			WorkplaceFormsDataPath o = xObj as WorkplaceFormsDataPath;
			// If the source is of another type, nothing is merged, not even the base data path
			// fields.
			if(o!=null)
			{
				base.MergeFrom(xObj);
				this._strFileName = o.FileName;
				this._strAttachmentID = o.AttachmentID;
			}
		}

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bRetVal = base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			// These attributes are added only when the base attributes were written successfully
			// and the output is not the mergeable form.
			if(bRetVal == true && bMergeableVersion == false)
			{
				xXMLWriter.WriteAttributeString("DATABASENAME", _strFileName);
				xXMLWriter.WriteAttributeString("ATTACHMENT_ID", _strAttachmentID);
			}
			return bRetVal;
		}
	}
}
