using System;

namespace TalroVel.MiForms
{
	[Serializable]
	public class WebResource : FormControl
	{
		private string _Url = "";
		private int _Height = 0;
		/// <summary>
		/// This new WebLayout property hides the base WebLayout member, so the writes in MergeFrom
		/// and AddAttribute go to this object.
		/// </summary>
		protected WebLayout _WebLayout = new WebLayout();

		public string Url { get { return _Url; } set { _Url = value; } }
		public int Height { get { return _Height; } set { _Height = value; } }
		public WebLayout WebLayout { get { return _WebLayout; } 
			internal set { _WebLayout = value; } }
		internal WebResource()
		{
		}

		/// <summary>
		/// Merges the settings and data of the given FormObject into this one
		/// </summary>
		internal override void MergeFrom(FormObject xObj)
		{
			WebResource xWebResource = xObj as WebResource;
			if (xWebResource != null)
			{
				Geometry = TalroVel.MiForms.Geometry.Clone(xWebResource.Geometry);
				_HighlightRectangle.Location.X = this.Position.X;
				_HighlightRectangle.Location.Y = this.Position.Y;
				_HighlightRectangle.Size.Width = this.Size.Width;
				_HighlightRectangle.Size.Height = this.Size.Height;
				m_nTabOrder = xWebResource.TabOrder;
				m_strDescription = xWebResource.Description;
				m_strCaption = xWebResource.Caption;
				this._Url = xWebResource.Url;
				Height = xWebResource.Height;
				// Unlike the other controls, the contents of the merged web resource replace this
				// one's contents.
				Contents = xWebResource.Contents;


				WebLayout.CaptionDisplay = xWebResource.WebLayout.CaptionDisplay;
				WebLayout.DescriptionDisplay = xWebResource.WebLayout.DescriptionDisplay;
				WebLayout.WebDescription = xWebResource.WebLayout.WebDescription;
				WebLayout.WebGroup = xWebResource.WebLayout.WebGroup;
				m_xData = ParentForm.MergeAndSortData(m_xData, xWebResource.Data);
				m_xInkData  = ParentForm.MergeAndSortInkData(m_xInkData, xWebResource.InkData);
			}
		}

		/// <summary>
		/// Writes the XML strings needed for the attributes for this object
		/// All objects in FormsPackages that are based on FormControl have some attributes
		/// that we need to write, however they don't all differ, so we need to check the
		/// classes type before knowing which objects will be written as attributes
		/// </summary>
		/// <param name="xXMLWriter">An XmlTextWriter object that this class will use to append XML to</param>
		/// <param name="bMergeableVersion" type="bool">
		///     <para>
		/// 	Indicates wether or not the BuildXML method should also write all 
		/// 	the hotspot's attributes, or just those that differentiate pages.
		///     </para>
		/// </param>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// now call the parents..
			if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
				return false;

			// required regions are special
			if(!bMergeableVersion)
			{
				xXMLWriter.WriteAttributeString("REQUIRED", XMLBuilder.BoolToYesNo(Required));
				xXMLWriter.WriteAttributeString("POSITION", Geometry.Position);
				xXMLWriter.WriteAttributeString("SIZE", Geometry.Size);
				xXMLWriter.WriteAttributeString("TAB_ORDER", m_nTabOrder.ToString());
				xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
				xXMLWriter.WriteAttributeString("CAPTION", m_strCaption);
				xXMLWriter.WriteAttributeString("WEBGROUP", WebLayout.WebGroup);
				xXMLWriter.WriteAttributeString("WEBDESCRIPTION", WebLayout.WebDescription);

				switch(WebLayout.DescriptionDisplay)
				{
					case WebLayout.DescriptionDisplayValue.Above:
						xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "ABOVE");
						break;
					case WebLayout.DescriptionDisplayValue.Below:
						xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "BELOW");
						break;

				}

				switch(WebLayout.CaptionDisplay)
				{
					case WebLayout.CaptionDisplayValue.Display:
						xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "DISPLAY");
						break;
					case WebLayout.CaptionDisplayValue.Hide:
						xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "HIDE");
						break;
				}
			}
			// URL and HEIGHT are written even in the mergeable version, so copies whose URL or
			// height differ do not look identical.
			xXMLWriter.WriteAttributeString("URL", Url);
			xXMLWriter.WriteAttributeString("HEIGHT", Height.ToString());

			return true;
		}

		/// <summary>
		/// Writes the XML strings needed to define a web resource object
		/// </summary>
		/// <param name="xXMLWriter">An XmlTextWriter object that this class will use to append XML to</param>
		/// <param name="bMergeableVersion" type="bool">
		///     <para>
		/// 	Indicates wether or not the BuildXML method should also write all 
		/// 	the hotspot's attributes, or just those that differentiate pages.
		///     </para>
		/// </param>
		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if(!_IncludeInXML) return true;

			xXMLWriter.WriteStartElement("WEBRESOURCE");
			bool bRet = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if(bRet)	bRet = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			// Contents is written as text after the children, inside WEBRESOURCE.
			xXMLWriter.WriteString(Contents);
			xXMLWriter.WriteEndElement();

			return bRet;
		}

		/// <summary>
		/// This method is called every time the parser reads a new attribute from a form
		/// file. If this class could process the request, returns true..
		/// </summary>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!base.AddAttribute(ref strName, strValue))
			{
				if (strName == "URL")
				{
					Url = strValue;
				}
				else if (strName == "HEIGHT")
				{
					// A HEIGHT value that is not a number throws here while the form is parsed.
					Height = Convert.ToInt32(strValue);
				}
				else if (strName == "WEBGROUP")
				{
					WebLayout.WebGroup =strValue;
				} 
				else if (strName == "WEBDESCRIPTION")
				{
					WebLayout.WebDescription =  strValue;

				}
				else if (strName == "WEBDESCRIPTION_DISPLAY")
				{
					// Comparisons are case sensitive, and an unmatched value is still counted as
					// handled.
					if (strValue == "ABOVE")
					{
						WebLayout.DescriptionDisplay = WebLayout.DescriptionDisplayValue.Above;
					}
					else if (strValue == "BELOW")
					{
						WebLayout.DescriptionDisplay = WebLayout.DescriptionDisplayValue.Below;
					}
				}
				else if (strName == "WEBCAPTION_DISPLAY") 
				{
					if (strValue == "DISPLAY") 
					{
						WebLayout.CaptionDisplay = WebLayout.CaptionDisplayValue.Display;
					}
					else if (strValue == "HIDE") 
					{
						WebLayout.CaptionDisplay = WebLayout.CaptionDisplayValue.Hide;
					}
				}
				else
				{
					return false;
				}
			}

			return true;
		}
		
	}
}
