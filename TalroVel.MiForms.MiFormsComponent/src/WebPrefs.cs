using System;
using System.Collections.Specialized;

namespace TalroVel.MiForms
{
	/// <summary>
	/// The WEB_PREFS element of SESSION_PREFS: preferences for web clients. The desktop component
	/// does not act on them; it keeps the attributes it reads and writes them back unchanged.
	/// </summary>
	internal class WebPrefs : FormObject
	{
		private NameValueCollection _Attributes = new NameValueCollection();

		internal WebPrefs()
		{
		}

		internal override bool AddAttribute(ref string strName, string strValue)
		{
			base.AddAttribute(ref strName, strValue);
			_Attributes[strName] = strValue;
			return true;
		}

		internal override void MergeFrom(FormObject xObj)
		{
			WebPrefs xPrefs = xObj as WebPrefs;
			if (xPrefs != null)
			{
				foreach (string strName in xPrefs._Attributes.AllKeys)
					_Attributes[strName] = xPrefs._Attributes[strName];
			}
		}

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (bMergeableVersion == false)
			{
				foreach (string strName in _Attributes.AllKeys)
					xXMLWriter.WriteAttributeString(strName, _Attributes[strName]);
			}
			return true;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (_IncludeInXML == false)
				return true;

			xXMLWriter.WriteStartElement("WEB_PREFS");
			bool bRetVal = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			xXMLWriter.WriteEndElement();
			return bRetVal;
		}
	}
}
