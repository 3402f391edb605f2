/*
 * Holds the Bubble children of one group and moves them to and from XML as a BUBBLE_GROUP element.
 * On load, CreateChild builds a Bubble for each BUBBLE tag and AddObject files it in _Bubbles.
 * AddAttribute fills TYPE, FIXED_LENGTH and CHAR_LENGTH, but only for names the base class
 * declines. On save, BuildXML opens the element and writes the attributes through
 * WriteXMLAttributes. WriteXMLChildren then writes the base children first, followed by each
 * bubble's own BUBBLE element.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Timers;


namespace TalroVel.MiForms
{
	/// <summary>
	/// A group of Bubble children that together form one answer or a form identifier.
	/// </summary>
	internal class BubbleGroup : FormControl
	{
		private BubbleGroupType _Type;
		internal BubbleGroupType Type
		{
			get
			{
				return( _Type );
			}
			set
			{
				_Type = value;
			}
		}

		private bool _bFixedLength;
		internal bool FixedLength
		{
			get
			{
				return( _bFixedLength );
			}
			set
			{
				_bFixedLength = value;
			}
		}

		private int _nCharLength;
		internal int CharLength
		{
			get
			{
				return( _nCharLength );
			}
			set
			{
				_nCharLength = value;
			}
		}

		private ArrayList _Bubbles = new ArrayList();
		internal ArrayList Bubbles
		{
			get
			{
				// Callers get a read-only wrapper, so bubbles can be added only through AddObject.
				return(ArrayList.ReadOnly(_Bubbles));
			}
		}

		internal BubbleGroup()
		{
		}

		/// <summary>
		/// These attributes are written the same way for full and mergeable output;
		/// bMergeableVersion is only passed on to the base call.
		/// </summary>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if(!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
				return false;
			xXMLWriter.WriteAttributeString("REQUIRED",XMLBuilder.BoolToYesNo(Required));
			xXMLWriter.WriteAttributeString("TAB_ORDER",m_nTabOrder.ToString());
			xXMLWriter.WriteAttributeString("DESCRIPTION",m_strDescription);
			xXMLWriter.WriteAttributeString("CAPTION",m_strCaption);

			xXMLWriter.WriteAttributeString("WEBGROUP",WebLayout.WebGroup);
			xXMLWriter.WriteAttributeString("WEBDESCRIPTION",WebLayout.WebDescription);
			switch(WebLayout.DescriptionDisplay)
			{
				case TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Above:
					xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY","ABOVE");
					break;
				case TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Below:
					xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY","BELOW");
					break;
			}
			
			switch(WebLayout.CaptionDisplay)
			{
				case TalroVel.MiForms.WebLayout.CaptionDisplayValue.Display:
					xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY","DISPLAY");
					break;
				case TalroVel.MiForms.WebLayout.CaptionDisplayValue.Hide:
					xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY","HIDE");
					break;
			}
			// A type other than Data or Form_ID writes no TYPE attribute, so reading the XML back
			// leaves _Type as it was.
			switch(_Type)
			{
				case BubbleGroupType.Data:
					xXMLWriter.WriteAttributeString("TYPE","DATA");
					break;
				case BubbleGroupType.Form_ID:
					xXMLWriter.WriteAttributeString("TYPE","FORM_ID");
					break;
			}
			// FIXED_LENGTH and CHAR_LENGTH are always written, so a read-back always restores
			// them.
			xXMLWriter.WriteAttributeString("FIXED_LENGTH",XMLBuilder.BoolToYesNo(_bFixedLength));
			xXMLWriter.WriteAttributeString("CHAR_LENGTH",_nCharLength.ToString());

			return true;
		}

		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// The base children come first, and if they fail, no bubble is written.
			bool bResult=base.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			if(bResult==true)
			{
				// Children are written in insertion order, and writing stops at the first bubble
				// that fails.
				foreach(Bubble Child in _Bubbles)
				{
					if(bResult == true)
						bResult=Child.BuildXML(ref xXMLWriter, bMergeableVersion);
				}
			}

			return bResult;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// An excluded group returns true so its parent keeps writing its siblings, but neither
			// the group nor any of its bubbles appears.
			if(!_IncludeInXML)
				return true;
			xXMLWriter.WriteStartElement("BUBBLE_GROUP");

			bool bResult = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if(bResult == true)
				bResult = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			// The end element is written even after a failed step, which keeps the writer's
			// element nesting balanced.
			xXMLWriter.WriteEndElement();

			return bResult;
		}

		internal override bool AddAttribute( ref string strName, string strValue)
		{
			// The base class gets the first chance at every name, and only names it does not know
			// reach these checks. Returning false marks the name as unrecognised.
			if(!base.AddAttribute(ref strName, strValue))
			{
				if(strName=="TYPE")
				{
					// TYPE is matched case-insensitively, so "form_id" works. Unknown values are
					// accepted and leave _Type unchanged.
					string strVal = strValue.ToUpper();
					if(strVal == "FORM_ID")
						_Type = BubbleGroupType.Form_ID;
					else if(strVal == "DATA")
						_Type = BubbleGroupType.Data;
				}
				else if(strName=="FIXED_LENGTH")
				{
					_bFixedLength = XMLParser.YesNoToBool(strValue);
				}
				else if(strName=="CHAR_LENGTH")
				{
					// A non-numeric CHAR_LENGTH throws rather than being skipped.
					_nCharLength = System.Convert.ToInt32(strValue);
				}
				else
					return(false);
			}
			return(true);
		}

		internal override FormObject CreateChild(string strObjectType)
		{
			// The tag is upper-cased, so "bubble" also creates a Bubble. Any other tag goes to the
			// base class in upper-case form.
			strObjectType = strObjectType.ToUpper();
			if( strObjectType == "BUBBLE" )
				return new Bubble( );
			return base.CreateChild( strObjectType );
		}

		internal override bool AddObject(FormObject xObj)
		{
			// Objects the base class accepts are never added to _Bubbles.
			if(!base.AddObject(xObj))	   
			{
				// This is an exact type match, so any subclass of Bubble is rejected.
				if(xObj.GetType()==typeof(Bubble))
					_Bubbles.Add(((Bubble)xObj));
				else
					return(false);
			}
			return(true);
		}
	}
}
