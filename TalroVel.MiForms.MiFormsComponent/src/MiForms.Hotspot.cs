using System;
using System.Collections;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Summary description for Hotspot.
	/// </summary>
	[Serializable]
	public class Hotspot : FormControl
	{
		/// <summary>
		/// This event is fired everytime a new ink stroke is added to the
		/// form control.
		/// </summary>
		internal virtual event System.EventHandler HotspotEvent;

		/// <summary>
		/// This variable is used to keep track of any attributes that were added
		/// to this hotspot object as we parse the forms file. They are cleared once
		/// the final hotspot object has been created.
		/// </summary>
		internal Hashtable			_AttributeHash;

		internal override event EventHandler InkAdded;

		/// <summary>
		/// Returns the type of this hotspot
		/// </summary>
		public HotspotType Type
		{
			get { return m_xType; }
			
			// some hotspot types have their own objects, and need to be able to override
			// any previously set types
			internal set { m_xType = value; }
		}

		/// <summary>
		/// Returns the calibration type
		/// </summary>
		[Obsolete("This property is deprecated, do not use.")]
		internal HotspotCalibrationType CalibrationType
		{
			get { return m_xCalibrationType; }
		}

		/// <summary>
		/// Returns the use type
		/// </summary>
		[Obsolete("This property is deprecated, do not use.")]
		internal HotspotUseType UseType
		{
			get { return m_xUseType; }
		}

		/// <summary>
		/// Returns the type of current document calibration used
		/// </summary>
		[Obsolete("This property is deprecated, do not use.")]
		internal HotspotDocumentCalibrationType DocumentCalibrationType
		{
			get { return m_xDocumentCalibrationType; }
		}

		/// <summary>
		/// Returns the description of the form control that this hotspot accesses
		/// </summary>
		[Obsolete("This property is deprecated, do not use.")]
		public string FormControl
		{
			get { return m_strFormControl; }
		}

		/// <summary>
		/// Returns the color used for the current PenPropertiesHotspot
		/// </summary>
		[Obsolete("This property is deprecated, use PenPropertiesHotspot's PenColor property.")]
		public Color Color
		{
			get
			{
				// This only gives a real value when the object is a PenPropertiesHotspot. Every
				// other hotspot gets a default Color.
				PenPropertiesHotspot xHotspot = this as PenPropertiesHotspot;// cast it and return it
				if (xHotspot != null) return xHotspot.PenColor;

				return new Color();      // or an empty color if no prop hotspot
			}
		}

		/// <summary>
		/// Get the pen width value for the ink vector rendering.
		/// (for use with Polylines only, Only for PenPropertiesHotspot type of hotspots
		/// </summary>
		[Obsolete("This property is deprecated, use PenPropertiesHotspot's PenWidth property.")]
		 public virtual double PenWidth
		{
			get
			{
				// When the object is not a PenPropertiesHotspot, the width falls back to zero
				// rather than failing.
				PenPropertiesHotspot xHotspot = this as PenPropertiesHotspot; // cast it and return it
				if (xHotspot != null) return xHotspot.PenWidth;

				return 0f;      // or 0.0f if no prop hotspot
			}
		}

		/// <summary>
		/// Get the pen transparency value for the ink vector rendering.
		/// (for use with Polylines only, Only for PenPropertiesHotspot type of hotspots
		/// </summary>
		[Obsolete("This property is deprecated, use PenPropertiesHotspot's PenTransparency property.")]
		public virtual uint PenTransparency
		{
			get
			{
				PenPropertiesHotspot xHotspot = this as PenPropertiesHotspot; // cast it and return it
				// The subclass transparency is cast to uint here. Every other hotspot type returns
				// zero.
				if (xHotspot != null) return (uint)xHotspot.PenTransparency;

				return 0;      // or 0 if no prop hotspot
			}
			}

        private string m_strFormControl = "";

		/// <summary>
		/// Constructor for a Hotspot...
		/// </summary>
		internal Hotspot()
		{
			// Hotspots take part in both ink and touch hit testing but are left out of tab
			// navigation, so a stroke on one reaches AddInk even though the user can never tab
			// onto it.
			m_bInkTestCapable = true;		// we always hittest ink on hotspots
			m_bTouchTestCapable = true;		// we always hittest touches on hotspots
			m_bTabStop = false;		// hotspots are not tab stops
		}


		/// <summary>
		/// Adds the current ink object to the list of ink in the current stroke, if
		/// there is no current stroke, then a new stroke is created
		/// </summary>
		/// <param name="xStroke">The stroke to add</param>
		public override void AddInk(Stroke xStroke)
		{
			// The first stroke after m_xCurrentInkData is cleared opens a new InkData tagged with
			// the current user and appends it to the list. Later strokes go into that same entry
			// until it is cleared again.
			if (m_xCurrentInkData == null)
			{
				m_xCurrentInkData = new InkData(ParentForm.CurrentCredentials.Username);
				m_xInkData.Add(m_xCurrentInkData);
			}

			// The stroke is cloned before it is stored, so later changes the caller makes to its
			// own stroke do not reach the hotspot's ink.
			Stroke xNewStroke = Stroke.Clone(xStroke);

			// add this point to our collection..
			m_xCurrentInkData.AddStroke(ref xNewStroke);

			// HotspotEvent is raised before InkAdded, so handlers of the hotspot event see the new
			// stroke first. Both are raised with null event args.
			if (HotspotEvent != null)
			{
				HotspotEvent(this, null);
			}

			if (InkAdded != null)
			{
				InkAdded(this, null);
			}
		}

		/// <summary>
		/// Merges the settings and data of the given FormObject into this one
		/// </summary>
		internal override void MergeFrom(FormObject xObj)
		{
			Hotspot xHotspot = xObj as Hotspot;
			if (xHotspot != null)
			{
				// The geometry is cloned rather than shared, and the highlight rectangle is then
				// rebuilt from the new position and size. This keeps hit testing in step with the
				// merged bounds.
				Geometry = TalroVel.MiForms.Geometry.Clone(xHotspot.Geometry);
				// Position and Size are read after Geometry has been replaced, so they already
				// show the values from the other copy.
				_HighlightRectangle.Location.X = this.Position.X;
				_HighlightRectangle.Location.Y = this.Position.Y;
				_HighlightRectangle.Size.Width = this.Size.Width;
				_HighlightRectangle.Size.Height = this.Size.Height;

				m_nTabOrder = xHotspot.m_nTabOrder;
				m_strDescription = xHotspot.Description;
				m_strCaption = xHotspot.Caption;

				m_xCalibrationType = xHotspot.CalibrationType;
				m_xUseType = xHotspot.UseType;
				m_xDocumentCalibrationType = xHotspot.DocumentCalibrationType;
				m_strDesignValue = xHotspot.DesignValue;
				m_strFormControl = xHotspot.FormControl;
				WebLayout.WebGroup = xHotspot.WebLayout.WebGroup;
				WebLayout.WebDescription = xHotspot.WebLayout.WebDescription;
				WebLayout.CaptionDisplay = xHotspot.WebLayout.CaptionDisplay;
				WebLayout.DescriptionDisplay = xHotspot.WebLayout.DescriptionDisplay;
				// Data and ink from both copies are combined and sorted by the parent form rather
				// than overwritten. ParentForm must be set before a merge.
				m_xData = ParentForm.MergeAndSortData(m_xData, xHotspot.Data);
				m_xInkData = ParentForm.MergeAndSortInkData(m_xInkData, xHotspot.InkData);
			}
		}

		/// <summary>
		/// Writes the XML strings needed for the attributes for this object
		///
		/// All Objects in FormsPackages that are based on FormControl have some attributes
		/// that we need to write, however they don't all differ, so we need to check the
		/// classes type before knowing which objects will be written as attributes
		/// </summary>
		/// <param name="xXMLWriter">An XmlTextWriter object that this class will use to append XML to</param>
		/// <param name="bMergeableVersion" type="bool">
		///     <para>
		/// 	Indicates wether or not the <see cref="BuildXML"/> method should also write all 
		/// 	the hotspot's attributes, or just those that differentiate pages.
		///     </para>
		/// </param>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// now call the parents..
			if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion)) return false;

			// The mergeable form leaves out the layout and description attributes. Only inherited
			// attributes and TYPE are always written, which lets copies of a page be matched.
			if (!bMergeableVersion)
			{
				xXMLWriter.WriteAttributeString("REQUIRED", XMLBuilder.BoolToYesNo(Required));
				xXMLWriter.WriteAttributeString("POSITION", Geometry.Position);
				xXMLWriter.WriteAttributeString("SIZE", Geometry.Size);
				xXMLWriter.WriteAttributeString("TAB_ORDER", m_nTabOrder.ToString());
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
				}

				switch (WebLayout.CaptionDisplay)
				{
					case WebLayout.CaptionDisplayValue.Display:
						xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "DISPLAY");
						break;
					case WebLayout.CaptionDisplayValue.Hide:
						xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "HIDE");
						break;
				}
			}

			// An unlisted type leaves this empty, so TYPE is written as an empty string.
			string strHotspot = "";
			switch (m_xType)
			{
				case HotspotType.AnnotationPlay:
					strHotspot = "ANNOTATION_PLAY";
					break;
				case HotspotType.AnnotationRecord:
					strHotspot = "ANNOTATION_RECORD";
					break;
				case HotspotType.AnnotationStop:
					strHotspot = "ANNOTATION_STOP";
					break;
				case HotspotType.Calibrate:
					strHotspot = "CALIBRATE";
					break;
				case HotspotType.Continue:
					strHotspot = "CONTINUE";
					break;
				case HotspotType.CorrectControl:
					strHotspot = "CORRECT_CONTROL";
					break;
				case HotspotType.CorrectionMode:
					strHotspot = "CORRECTION_MODE";
					break;
				case HotspotType.Extension:
					strHotspot = "EXTENSION";
					break;
				case HotspotType.Finish:
					strHotspot = "FINISH";
					break;
				case HotspotType.WebValidation:
					strHotspot = "WEB_VALIDATION";
					break;
				case HotspotType.FormID:
					strHotspot = "FORM_ID";
					break;
				case HotspotType.FormID_Calibrate:
					strHotspot = "FORM_ID_CALIBRATE";
					break;
				case HotspotType.FormID_Page:
					strHotspot = "FORM_ID_PAGE";
					break;
				case HotspotType.FormID_Page_Calibrate:
					strHotspot = "FORM_ID_PAGE_CALIBRATE";
					break;
				case HotspotType.IRSend:
					strHotspot = "IR_SEND";
					break;
				case HotspotType.Page:
					strHotspot = "PAGE";
					break;
				case HotspotType.Section:
					strHotspot = "SECTION";
					break;
				case HotspotType.Page_Calibrate:
					strHotspot = "PAGE_CALIBRATE";
					break;
				case HotspotType.PenProperties:
					strHotspot = "PEN_PROPERTIES";
					break;
				case HotspotType.Save:
					strHotspot = "SAVE";
					break;
				case HotspotType.Script:
					strHotspot = "SCRIPT";
					break;
				case HotspotType.SingleCorrection:
					strHotspot = "SINGLE_CORRECTION";
					break;
			}

			xXMLWriter.WriteAttributeString("TYPE", strHotspot);

			// strHotspot is reused below. If the calibration, use or doccal value matches no case,
			// the previous string is written again. For example, a Page hotspot with no matching
			// CALTYPE writes CALTYPE="PAGE".
			if (!bMergeableVersion)
			{
				switch (m_xCalibrationType)
				{
					case HotspotCalibrationType.Document:
						strHotspot = "DOCUMENT";
						break;
					case HotspotCalibrationType.Writer:
						strHotspot = "WRITER";
						break;
				}
				xXMLWriter.WriteAttributeString("CALTYPE", strHotspot);

				switch (m_xUseType)
				{
					case HotspotUseType.OncePerPage:
						strHotspot = "ONCE_PER_PAGE";
						break;
					case HotspotUseType.Optional:
						strHotspot = "OPTIONAL";
						break;
					case HotspotUseType.Required:
						strHotspot = "REQUIRED";
						break;
				}
				xXMLWriter.WriteAttributeString("USE", strHotspot);

				switch (m_xDocumentCalibrationType)
				{
					case HotspotDocumentCalibrationType.Intersession:
						strHotspot = "INTERSESSION";
						break;
					case HotspotDocumentCalibrationType.Intrasession:
						strHotspot = "INTRASESSION";
						break;
				}
				xXMLWriter.WriteAttributeString("DOCCAL", strHotspot);

				xXMLWriter.WriteAttributeString("VALUE", m_strDesignValue);
				xXMLWriter.WriteAttributeString("FORM_CONTROL", m_strFormControl);
			}
			return true;
		}

		/// <summary>
		/// Writes the XML strings needed to define a Hotspot object...
		/// </summary>
		/// <param name="xXMLWriter">An XmlTextWriter object that this class will use to append XML to</param>
		/// <param name="bMergeableVersion" type="bool">
		///     <para>
		/// 	Indicates wether or not the <see cref="BuildXML"/> method should also write all 
		/// 	the hotspot's attributes, or just those that differentiate pages.
		///     </para>
		/// </param>
		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// An object excluded from XML still reports success, so its parent goes on writing the
			// rest of the document.
			if (!_IncludeInXML) return true;

			xXMLWriter.WriteStartElement("HOTSPOT");
			bool bRet = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			// Children are written only if the attributes succeeded. The end element is still
			// closed either way, so the writer stays balanced.
			if (bRet) bRet = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			xXMLWriter.WriteEndElement();

			return bRet;
		}

		/// <summary>
		/// This method is called when all attributes have been assigned to this class.
		/// It will return a class that represents the object better, if more attributes
		/// are available.  For instance, if the TYPE=PEN_PROPERTIES is define, it
		/// returns a PenProperties object
		/// </summary>
		internal override FormObject FinishObject()
		{
			// Only these eight types get a dedicated subclass. Every other type, including the
			// calibration and annotation kinds, stays a plain Hotspot.
			FormObject xRet = null;

			switch (m_xType)
			{
				case HotspotType.PenProperties:
					xRet = new PenPropertiesHotspot(this);
					break;
				case HotspotType.FormID:
					xRet = new FormIDHotspot(this);
					break;
				case HotspotType.Page:
					xRet = new PageHotspot(this);
					break;
				case HotspotType.Section:
					xRet = new SectionHotspot(this);
					break;
				case HotspotType.Save:
					xRet = new SaveHotspot(this);
					break;
				case HotspotType.Finish:
					xRet = new FinishHotspot(this);
					break;
				case HotspotType.WebValidation:
					xRet = new WebValidationHotspot(this);
					break;
				case HotspotType.Script:
					xRet = new ScriptHotspot(this);
					break;
			}

			if (xRet == null)
			{
				xRet = this;
			}

			// FinishObject must be called only once, after AddAttribute has created the hash. The
			// hash is dropped here, so a second call would dereference null.
			_AttributeHash.Clear();
			_AttributeHash = null;

			return xRet;
		}

		/// <summary>
		/// Parent hotspot types need to be able to copy information from each other
		/// when cloning
		/// </summary>
		protected void CopyAttributesFromParentHotSpot(Hotspot xParent)
		{
			CopyAttributesFromParentFormControl(xParent);

			// InkData entries are shared with the parent, not copied. The type is copied last so
			// the subclass keeps the parent's kind.
			foreach (InkData xData in xParent.InkData)
			{
				m_xInkData.Add(xData);
			}
			m_xType = xParent.m_xType;
		}

		/// <summary>
		///  This method is called by the parser when a new attributes has been
		///  found.  If this class can handle it, returns true..
		/// </summary>
		internal override bool AddAttribute(ref string strName, string strValue)
			{
			// some hotspots will want to create additional hotspot types if more
			// information is available, so we need to store these values
			if (_AttributeHash == null)
			{
				// The hash is created lazily on the first attribute, so FinishObject depends on at
				// least one attribute having been added.
				_AttributeHash = new Hashtable();
			}

			if (!base.AddAttribute(ref strName, strValue))
			{
				// Hashtable.Add throws on a duplicate key, so a repeated attribute that the base
				// did not handle raises an exception. This happens before TYPE is even checked.
				_AttributeHash.Add(strName, strValue);

				if (strName == "TYPE")
				{
					string strType;
					// Enum values are matched without regard to case. An unknown value is still
					// reported as handled, and the current type is left as it was.
					strType = strValue.ToUpper();
					if (strType == "FORM_ID")
					{
						m_xType = HotspotType.FormID;
					}
					else if (strType == "PAGE")
					{
						m_xType = HotspotType.Page;
					}
					else if (strType == "SECTION")
					{
						m_xType = HotspotType.Section;
					}
					else if (strType == "CALIBRATE")
					{
						m_xType = HotspotType.Calibrate;
					}
					else if (strType == "FORM_ID_PAGE")
					{
						m_xType = HotspotType.FormID_Page;
					}
					else if (strType == "FORM_ID_CALIBRATE")
					{
						m_xType = HotspotType.FormID_Calibrate;
					}
					else if (strType == "PAGE_CALIBRATE")
					{
						m_xType = HotspotType.Page_Calibrate;
					}
					else if (strType == "FORM_ID_PAGE_CALIBRATE")
					{
						m_xType = HotspotType.FormID_Page_Calibrate;
					}
					else if (strType == "SAVE")
					{
						m_xType = HotspotType.Save;
					}
					else if (strType == "FINISH")
					{
						m_xType = HotspotType.Finish;
					}
					else if (strType == "WEB_VALIDATION")
					{
						m_xType = HotspotType.WebValidation;
					}
					else if (strType == "CONTINUE")
					{
						m_xType = HotspotType.Continue;
					}
					else if (strType == "CORRECTION_MODE")
					{
						m_xType = HotspotType.CorrectionMode;
					}
					else if (strType == "SINGLE_CORRECTION")
					{
						m_xType = HotspotType.SingleCorrection;
					}
					else if (strType == "CORRECT_CONTROL")
					{
						m_xType = HotspotType.CorrectControl;
					}
					else if (strType == "EXTENSION")
					{
						m_xType = HotspotType.Extension;
					}
					else if (strType == "IR_SEND")
					{
						m_xType = HotspotType.IRSend;
					}
					else if (strType == "ANNOTATION_RECORD")
					{
						m_xType = HotspotType.AnnotationRecord;
					}
					else if (strType == "ANNOTATION_STOP")
					{
						m_xType = HotspotType.AnnotationStop;
					}
					else if (strType == "ANNOTATION_PLAY")
					{
						m_xType = HotspotType.AnnotationPlay;
					}
					else if (strType == "PEN_PROPERTIES")
					{
						m_xType = HotspotType.PenProperties;
					}
					else if (strType == "SCRIPT")
					{
						m_xType = HotspotType.Script;
					}

				}

				else if (strName == "CALTYPE")
				{
					string strType;
					strType = strValue.ToUpper();
					if (strType == "WRITER")
					{
						m_xCalibrationType = HotspotCalibrationType.Writer;
					}
					else if (strType == "DOCUMENT")
					{
						m_xCalibrationType = HotspotCalibrationType.Document;
					}
				}

				else if (strName == "USE")
				{
					string strType;
					strType = strValue.ToUpper();
					if (strType == "REQUIRED")
					{
						m_xUseType = HotspotUseType.Required;
					}
					else if (strType == "ONCE_PER_PAGE")
					{
						m_xUseType = HotspotUseType.OncePerPage;
					}
					else if (strType == "OPTIONAL")
					{
						m_xUseType = HotspotUseType.Optional;
					}
				}

				else if (strName == "DOCCAL")
				{
					string strType;
					strType = strValue.ToUpper();
					if (strType == "INTERSESSION")
					{
						m_xDocumentCalibrationType = HotspotDocumentCalibrationType.Intersession;
					}
					else if (strType == "INTRASESSION")
					{
						m_xDocumentCalibrationType = HotspotDocumentCalibrationType.Intrasession;
					}
				}

				else if (strName == "FORM_CONTROL")
				{
					// FORM_CONTROL and VALUE are stored exactly as given, without changing case.
					m_strFormControl = strValue;
				}

				else if (strName == "VALUE")
				{
					m_strDesignValue = strValue;
				}
				else
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the type of hotspot
		/// </summary>
		private HotspotType m_xType;

		/// <summary>
		/// Returns the type of calibration that this hotspot will execute when activated
		/// </summary>
		private HotspotCalibrationType	m_xCalibrationType;

		/// <summary>
		/// Returns the use type for calibration specified
		/// </summary>
		private HotspotUseType			m_xUseType;

		/// <summary>
		/// Returns the type of current document calibration used
		/// </summary>
		private HotspotDocumentCalibrationType	m_xDocumentCalibrationType;
	}
}
