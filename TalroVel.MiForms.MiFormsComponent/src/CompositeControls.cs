/*
 * Defines the GPS and hidden form controls and several hotspot subtypes, all of which take part in
 * the form's merge and XML output. GPS and Hidden update themselves in MergeFrom only from another
 * instance of their own type, and the form's data and ink are combined through the parent form.
 * Each control writes its element as a start tag, then attributes, then children, then an end tag.
 * Their own attributes are written only for the non-mergeable version. Every hotspot subtype is
 * built from a generic parent hotspot by copying its attributes; the pen properties hotspot also
 * parses pen settings from the parent's attribute table and writes them back out.
 */
using System;
using System.Collections;
using TalroVel.CalreTo.Server.ServerInterface;



namespace TalroVel.MiForms
{
	///<summary>
	///GPS control (primarily mobile only, no magic string support) 
	///</summary>
	[Serializable]
	public class GPS : FormControl
	{
        private string m_strFormat = "";
        /// <summary>
        /// Exposed to callers only through the read-only wrapper returned by GPSData.
        /// </summary>
        private ArrayList m_xGPSData = new ArrayList();

        /// <summary>
        /// Gets the number format. There are no magic strings for GPS.
        /// </summary>
        public string Format
        {
            get { return m_strFormat; }
            internal set { m_strFormat = value; }
        }

        /// <summary>
        /// Gets GPS raw data.
        /// </summary>
        public ArrayList GPSData
        {
            get
            {
                // The wrapper blocks adding or removing items but still reflects later changes to
                // the underlying list.
                return ArrayList.ReadOnly(m_xGPSData);
            }
        }

		internal GPS()
		{
			// GPS controls are not tab stops by default.
			m_bTabStop = false;
		}

		/// <summary>
		/// Runs only when xObj is a GPS; null or any other type leaves this control unchanged.
		/// </summary>
		internal override void MergeFrom(FormObject xObj)
		{
			GPS xNew = xObj as GPS;
			if (xNew != null)
			{
				Geometry = Geometry.Clone(xNew.Geometry);
				// Set after Geometry is replaced, so the highlight rectangle follows the merged
				// position and size rather than the old ones.
				this._HighlightRectangle.Location.X = Position.X;
				this._HighlightRectangle.Location.Y = Position.Y;
				this._HighlightRectangle.Size.Width = Size.Width;
				this._HighlightRectangle.Size.Height = Size.Height;
				m_nTabOrder = xNew.TabOrder;
				m_strDescription = xNew.Description;
				m_strCaption = xNew.Caption;
				m_strFormat = xNew.Format;
				WebLayout.CaptionDisplay = xNew.WebLayout.CaptionDisplay;
				WebLayout.DescriptionDisplay = xNew.WebLayout.DescriptionDisplay;
				WebLayout.WebDescription = xNew.WebLayout.WebDescription;
				WebLayout.WebGroup = xNew.WebLayout.WebGroup;
				// Both the current and incoming lists are passed to the parent form's helpers, so
				// data and ink are combined rather than overwritten like the fields above.
				m_xData = ParentForm.MergeAndSortData(m_xData,xNew.Data);
				m_xInkData = ParentForm.MergeAndSortInkData(m_xInkData,xNew.InkData);
			}
		}

		/// <summary>
		/// If the base attributes fail, returns false without writing any GPS attributes; in the
		/// mergeable version only the base attributes are written.
		/// </summary>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
			{
				return false;
			}
			if (bMergeableVersion == false)
			{
				xXMLWriter.WriteAttributeString("REQUIRED", XMLBuilder.BoolToYesNo(Required));
				xXMLWriter.WriteAttributeString("POSITION", Geometry.Position);
				xXMLWriter.WriteAttributeString("SIZE", Geometry.Size);
				xXMLWriter.WriteAttributeString("TAB_ORDER", m_nTabOrder.ToString());
				xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
				xXMLWriter.WriteAttributeString("CAPTION", m_strCaption);
				xXMLWriter.WriteAttributeString("WEBGROUP", WebLayout.WebGroup);
				xXMLWriter.WriteAttributeString("WEBDESCRIPTION", WebLayout.WebDescription);
				// Display values other than Above or Below write no attribute at all, rather than
				// an empty one.
				switch (WebLayout.DescriptionDisplay)
				{
					case WebLayout.DescriptionDisplayValue.Above:
						xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "ABOVE");
						break;
					case WebLayout.DescriptionDisplayValue.Below:
						xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "BELOW");
						break;
					default:
						break;
				}
				// Likewise, only Display or Hide produce a caption display attribute.
				switch (WebLayout.CaptionDisplay)
				{
					case WebLayout.CaptionDisplayValue.Display:
						xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "DISPLAY");
						break;
					case WebLayout.CaptionDisplayValue.Hide:
						xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "HIDE");
						break;
					default:
						break;
				}
				xXMLWriter.WriteAttributeString("FORMAT", m_strFormat);
			}
			return true;
		}

        /// <summary>
        /// Adds nothing beyond the base children.
        /// </summary>
        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bSuccess = base.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            return (bSuccess);
        }
		
		/// <summary>
		/// An excluded control writes nothing and still reports success, so the caller's
		/// serialization carries on.
		/// </summary>
		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (!_IncludeInXML)
			{
				return true;
			}
			xXMLWriter.WriteStartElement("GPS");
			bool bSuccess = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if (bSuccess)
			{
                bSuccess = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			}
			// Always closed, even when attributes failed and children were skipped, so the element
			// stays balanced.
			xXMLWriter.WriteEndElement();
			return (bSuccess);
		}
		
		/// <summary>
		/// The base class gets the first chance at each attribute; FORMAT is handled here only when
		/// the base rejects it, and any other unknown name returns false.
		/// </summary>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!base.AddAttribute(ref strName, strValue))
			{
				switch (strName)
				{
					case "FORMAT":
						m_strFormat = strValue;
						break;
					default:
						return (false);
				}
			}
			return (true);
		}
	}
	
	///<summary>
	///Hidden control (does not magic string or echo) 
	///</summary>
	[Serializable]
	public class Hidden : FormControl
	{
		internal Hidden()
		{
			m_bTabStop = false;
		}

        /// <summary>
        /// Unlike GPS, no geometry, tab order or format is copied, because Hidden has no position
        /// or size to merge.
        /// </summary>
        internal override void MergeFrom(FormObject xObj)
        {
            Hidden xNew = xObj as Hidden;
			if (xNew != null)
			{
				m_strDescription = xNew.Description;
				m_strCaption = xNew.Caption;
				WebLayout.CaptionDisplay = xNew.WebLayout.CaptionDisplay;
				WebLayout.DescriptionDisplay = xNew.WebLayout.DescriptionDisplay;
				WebLayout.WebDescription = xNew.WebLayout.WebDescription;
				WebLayout.WebGroup = xNew.WebLayout.WebGroup;
				m_xData = ParentForm.MergeAndSortData(m_xData,xNew.Data);
				m_xInkData = ParentForm.MergeAndSortInkData(m_xInkData,xNew.InkData);
			}
        }

		/// <summary>
		/// Writes the same attributes as GPS, minus position, size, tab order and format.
		/// </summary>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
			{
				return false;
			}
			if (bMergeableVersion == false)
			{
				xXMLWriter.WriteAttributeString("REQUIRED", XMLBuilder.BoolToYesNo(Required));
				xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
				xXMLWriter.WriteAttributeString("CAPTION", m_strCaption);
				xXMLWriter.WriteAttributeString("WEBGROUP", WebLayout.WebGroup);
				xXMLWriter.WriteAttributeString("WEBDESCRIPTION", WebLayout.WebDescription);
				switch (WebLayout.DescriptionDisplay)
				{
					case WebLayout.DescriptionDisplayValue.Above:
						xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "ABOVE");
						break;
					case WebLayout.DescriptionDisplayValue.Below:
						xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "BELOW");
						break;
					default:
						break;
				}
				switch (WebLayout.CaptionDisplay)
				{
					case WebLayout.CaptionDisplayValue.Display:
						xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "DISPLAY");
						break;
					case WebLayout.CaptionDisplayValue.Hide:
						xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "HIDE");
						break;
					default:
						break;
				}
			}
			return true;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (!_IncludeInXML)
			{
				return true;
			}
			xXMLWriter.WriteStartElement("HIDDEN");
			bool bSuccess = WriteXMLAttributes(ref xXMLWriter,bMergeableVersion);
			if (bSuccess)
			{
				bSuccess = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			}
			xXMLWriter.WriteEndElement();
			return (bSuccess);
		}
	}

	///<summary>
	///Finish hotspot
	///</summary>
	[Serializable]
	public class FinishHotspot : Hotspot
	{
		/// <summary>
		/// Takes all of its state from the parent hotspot and adds nothing of its own.
		/// </summary>
		internal FinishHotspot(Hotspot xParent)
		{
			CopyAttributesFromParentHotSpot(xParent);
		}
	}
	
	///<summary>
	///Form ID hotspot
	///</summary>
	[Serializable]
	public class FormIDHotspot : Hotspot
	{
		internal FormIDHotspot(Hotspot xParent)
		{
			CopyAttributesFromParentHotSpot(xParent);
		}
	}

	///<summary>
	///Page navigation hotspot
	///</summary>
	[Serializable]
	public class PageHotspot : Hotspot
	{
		/// <summary>
		/// Gets the navigation page number.
		/// </summary>
		public int PageNumber
		{
			// Parsed from DesignValue on every read; for example, "3" gives 3, and non-numeric
			// text throws a FormatException.
			get { return Convert.ToInt32(DesignValue); }
			internal set { DesignValue = value.ToString(); }
		}
      	/// <summary>
      	/// Takes all of its state from the parent hotspot; the page number stays in DesignValue.
      	/// </summary>
      	internal PageHotspot(Hotspot xParent)
		{
			CopyAttributesFromParentHotSpot(xParent);
        }
	}

	///<summary>
	///Pen properties hotspot
	///</summary>
	[Serializable]
	public class PenPropertiesHotspot : Hotspot
	{
		/// <summary>
		/// These defaults remain whenever the parent hotspot lacks the matching attribute.
		/// </summary>
		private Color _PenColor = new Color();
		private double _PenWidth = 0;
		private int _PenTransparency = 0;

		/// <summary>
		/// Gets the pen color to use at runtime.
		/// </summary>
		public Color PenColor
		{
			get { return _PenColor; }
			internal set { _PenColor = value; }
		}

		/// <summary>
		/// Gets the pen width to use at runtime.
		/// </summary>
		public double PenWidth
		{
			get { return _PenWidth; }
			internal set { _PenWidth = value; }
		}

		/// <summary>
		/// Gets the pen transparency to use at runtime.
		/// </summary>
		public int PenTransparency
		{
			// Read-only; set only by the constructor or by MergeFrom.
			get { return _PenTransparency; }
		}

		/// <summary>
		/// Each pen attribute is optional and read only if its key is present.
		/// </summary>
		internal PenPropertiesHotspot(Hotspot xParent)
		{
			CopyAttributesFromParentHotSpot(xParent);
			if (xParent._AttributeHash.ContainsKey("PEN_COLOR"))
				_PenColor.SetFromString((string)xParent._AttributeHash["PEN_COLOR"]);
			if (xParent._AttributeHash.ContainsKey("PEN_WIDTH"))
				_PenWidth = Culture.ConvertToDouble((string)xParent._AttributeHash["PEN_WIDTH"]);
			if (xParent._AttributeHash.ContainsKey("PEN_TRANSPARENCY"))
				_PenTransparency = Convert.ToInt32((string)xParent._AttributeHash["PEN_TRANSPARENCY"]);
		}

        internal override void MergeFrom(FormObject xObj)
        {
			// The base merge and the pen fields are applied only when xObj is a
			// PenPropertiesHotspot.
			PenPropertiesHotspot xNew = xObj as PenPropertiesHotspot;
			if (xNew != null)
			{
				base.MergeFrom(xObj);
				this._PenColor = xNew.PenColor;
				this._PenWidth = xNew.PenWidth;
				this._PenTransparency = xNew.PenTransparency;
			}
        }

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// Pen attributes are written only if the base attributes succeed.
			bool bSuccess = base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if (bSuccess)
			{
				// Unlike the GPS and Hidden attributes, these are written in both the mergeable
				// and non-mergeable versions. The color goes out as "red,green,blue" components,
				// for example 255,0,0.
				xXMLWriter.WriteAttributeString("PEN_COLOR", _PenColor.Red.ToString() + "," + _PenColor.Green.ToString() + "," + _PenColor.Blue.ToString());
				// The width goes through the Culture helper, matching the Culture.ConvertToDouble
				// call that reads it back.
				xXMLWriter.WriteAttributeString("PEN_WIDTH", Culture.DoubleToString(_PenWidth));
				xXMLWriter.WriteAttributeString("PEN_TRANSPARENCY", _PenTransparency.ToString());
			}
			return bSuccess;
		}
	}
	
	///<summary>
	///Save hotspot
	///</summary>
	[Serializable]
	public class SaveHotspot : Hotspot
	{
		/// <summary>
		/// Takes all of its state from the parent hotspot.
		/// </summary>
		internal SaveHotspot(Hotspot xParent)
		{
			CopyAttributesFromParentHotSpot(xParent);
		}
	}
	
	///<summary>
	///Script hotspot
	///</summary>
	[Serializable]
	public class ScriptHotspot : Hotspot
	{
		/// <summary>
		/// Takes all of its state from the parent hotspot.
		/// </summary>
		internal ScriptHotspot(Hotspot xParent)
		{
			CopyAttributesFromParentHotSpot(xParent);
		}
	}
}
