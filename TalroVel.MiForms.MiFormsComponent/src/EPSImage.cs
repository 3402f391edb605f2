/*
 * Holds an EPS image as raw bytes inside a form object. ContentsRW takes the image as base64 text
 * and decodes it into the byte array. BuildXML writes it back as an EPS_IMAGE element, with the
 * payload only in the non-mergeable form. MergeFrom copies another EPSImage's bytes, and Close
 * drops them.
 */
using System;
using System.Text;
using System.IO;

namespace TalroVel.MiForms
{
	[Serializable]
	public class EPSImage : FormObject
	{
		private byte[] m_baBinaryData;

		public byte[] BinaryData
		{
			get
			{
				return m_baBinaryData;
			}
			set
			{
				m_baBinaryData = value;
			}
		}

		internal override string ContentsRW
		{
			set
			{
				System.IO.StringReader xReader = new System.IO.StringReader(value);
				int iCharsRead = 0;
				int iArraySize = 0;

				// The text is read through a buffer of at most 2048000 chars; for example,
				// 5,000,000 chars are read in chunks of 2048000, 2048000 and 904000 before Read
				// returns 0.
				if(value.Length > 2048000)
				{
					iArraySize = 2048000;
				}
				else
				{
					iArraySize = value.Length;
				}
				char[] chArray = new char[iArraySize];
				iCharsRead = xReader.Read(chArray, 0, iArraySize);
				StringBuilder xrawImage = new StringBuilder(value.Length);

				while(iCharsRead > 0)
				{
					xrawImage.Append(new String(chArray, 0, iCharsRead));
					iCharsRead = xReader.Read(chArray, 0, iArraySize);
				}
				// Decoding happens only once the whole text is gathered, because a base64 chunk
				// boundary may not line up with a 4-char group; invalid base64 throws
				// FormatException.
				m_baBinaryData = Convert.FromBase64String(xrawImage.ToString());
				xrawImage = null;
			}
		}
		internal override void Close()
		{
			base.Close ();
			m_baBinaryData = null;
		}

		internal override void MergeFrom(FormObject xObj)
		{
			EPSImage o = xObj as EPSImage;
			if(o!=null)
			{
				if(o.BinaryData == null)
				{
					this.m_baBinaryData = null;
					return;
				}
				// A new array is made so that this object does not share the source's buffer.
				this.m_baBinaryData = new byte[o.BinaryData.Length];
				Array.Copy(o.BinaryData, this.m_baBinaryData, o.BinaryData.Length);
			}
		}
		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if(_IncludeInXML == false)
			{
				return true; 
			}
			xXMLWriter.WriteStartElement("EPS_IMAGE");
			bool bRetVal = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			
			// The mergeable form carries only the attributes, never the image bytes.
			if(bMergeableVersion == false)
			{
				if(bRetVal && m_baBinaryData != null)
				{
					xXMLWriter.WriteBase64(this.m_baBinaryData, 0, m_baBinaryData.Length);
				}
			}

			xXMLWriter.WriteEndElement();

			return bRetVal;
		}
	}
}
