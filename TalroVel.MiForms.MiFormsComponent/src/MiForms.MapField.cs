using System;
using System.Collections.Generic;

namespace TalroVel.MiForms
{
	/// <summary>
	/// A map field holds a list of server map IDs and one options block, which are written as MAP
	/// and OPTIONS child elements.
	/// </summary>
	[Serializable]
	public class MapField : FormControl
	{
		private int		_Height = 0;
		private List<ServerMapID> _ServerMaps = new List<ServerMapID>();
		private MapOptions _Options = new MapOptions();
		
		[Serializable]
		public class ServerMapID : FormObject
		{
			/// <summary>
			/// Writes the XML strings needed to define a server map ID
			/// </summary>
			/// <param name="xXMLWriter">An XmlTextWriter object that this class will use to append XML to</param>
			internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
			{
				if (!_IncludeInXML) return true;

				xXMLWriter.WriteStartElement("MAP");
				xXMLWriter.WriteString(Contents);
				xXMLWriter.WriteEndElement();

				return true;
			}

			/// <summary>
			/// Clones this map ID
			/// </summary>
			/// <returns></returns>
			public ServerMapID Clone()
			{
				// Only Contents is carried over to the clone. Any other FormObject state keeps its
				// default.
				ServerMapID xRet = new ServerMapID();
				xRet.Contents = Contents;

				return xRet;
			}

		}
		
		[Serializable]
		public class MapOptions : FormObject
		{
			/// <summary>
			/// Writes the XML strings needed to define the map options
			/// </summary>
			/// <param name="xXMLWriter">An XmlTextWriter object that this class will use to append XML to</param>
			internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
			{
				if(!_IncludeInXML) return true;

				xXMLWriter.WriteStartElement("OPTIONS");
				xXMLWriter.WriteString(Contents);
				xXMLWriter.WriteEndElement();

				return true;
			}

		}

		/// <summary>
		/// A list of server maps
		/// </summary>
		public List<ServerMapID> ServerMaps
		{
			get { return _ServerMaps; }
		}
		
		/// <summary>
		/// Additional options
		/// </summary>
		public MapOptions Options
		{
			get { return _Options; }
		}

		/// <summary>
		/// Adds a new server map to the list
		/// </summary>
		/// <param name="mapId"></param>
		public void AddServerMap(string mapId)
		{
			ServerMapID map = new ServerMapID();
			map.Contents = mapId;
			ServerMaps.Add(map);
		}

		/// <summary>
		/// Gets and sets the form control's height
		/// </summary>
		public int Height
		{
			get { return _Height; }
			set { _Height = value; }
		}


		/// <summary>
		/// Merges the settings and data of the given FormObject into this one
		/// </summary>
		internal override void MergeFrom(FormObject xObj)
		{
			MapField xMap = xObj as MapField;
			if (xMap != null)
			{
				Geometry = TalroVel.MiForms.Geometry.Clone(xMap.Geometry);
				_HighlightRectangle.Location.X = this.Position.X;
				_HighlightRectangle.Location.Y = this.Position.Y;
				_HighlightRectangle.Size.Width = this.Size.Width;
				_HighlightRectangle.Size.Height = this.Size.Height;
				m_nTabOrder = xMap.TabOrder;
				m_strDescription = xMap.Description;
				m_strCaption = xMap.Caption;

				// copy the server maps
				ServerMaps.Clear();
				foreach(ServerMapID map in xMap.ServerMaps)
				{
					ServerMaps.Add(map.Clone());		
				}

				// copy the additional options
				Options.Contents = xMap.Options.Contents;

				WebLayout.CaptionDisplay = xMap.WebLayout.CaptionDisplay;
				WebLayout.DescriptionDisplay = xMap.WebLayout.DescriptionDisplay;
				WebLayout.WebDescription = xMap.WebLayout.WebDescription;
				WebLayout.WebGroup = xMap.WebLayout.WebGroup;
				m_xData = ParentForm.MergeAndSortData(m_xData, xMap.Data);
				m_xInkData  = ParentForm.MergeAndSortInkData(m_xInkData, xMap.InkData);
				Height = xMap.Height;
			}
		}

		/// <summary>
		/// Writes the XML strings needed to define a Map object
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
			if(!_IncludeInXML) return true;

			xXMLWriter.WriteStartElement("MAPFIELD");
			bool bRet = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if(bRet)	bRet = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			// Contents is written after the child elements, so the text appears after the MAP and
			// OPTIONS elements inside MAPFIELD.
			xXMLWriter.WriteString(Contents);
			xXMLWriter.WriteEndElement();

			return bRet;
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
		/// 	Indicates wether or not the BuildXML method should also write all 
		/// 	the hotspot's attributes, or just those that differentiate pages.
		///     </para>
		/// </param>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// now call the parents..
			if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
				return false;

			if(!bMergeableVersion)
			{
				// required regions are special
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

				// HEIGHT belongs only to the full form. The mergeable version leaves it out,
				// unlike WebResource, which always writes it.
				xXMLWriter.WriteAttributeString("HEIGHT", Height.ToString());
			}

			return true;
		}

		/// <summary>
		/// Writes the server maps and the options of this map field as children
		/// of the main form control.
		/// </summary>
		/// <param name="xXMLWriter"></param>
		/// <param name="bMergeableVersion" type="bool">
		///     <para>
		/// 	Indicates wether or not the BuildXML method should also write all 
		/// 	the hotspot's attributes, or just those that differentiate pages.
		///     </para>
		/// </param>
		/// <returns></returns>
		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bRet = base.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			foreach(ServerMapID xMap in ServerMaps)
			{
				// The loop stops at the first child that fails, and the options block is skipped
				// once anything has failed.
				if (bRet == false)
					break;
				bRet = xMap.BuildXML(ref xXMLWriter, bMergeableVersion);
			}

			if(bRet)
				bRet = Options.BuildXML(ref xXMLWriter, bMergeableVersion);

			return bRet;
		}

		/// <summary>
		/// This method is called every time the parser reads a new attribute from a form
		/// file. If this class could process the request, returns true..
		/// </summary>
		/// <param name="strName"></param>
		/// <param name="strValue"></param>
		/// <returns></returns>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!base.AddAttribute(ref strName, strValue))
			{
				if (strName == "WEBGROUP")
				{
					WebLayout.WebGroup = strValue;
				}
				else if (strName == "WEBDESCRIPTION")
				{
					WebLayout.WebDescription = strValue;

				}
				else if (strName == "WEBDESCRIPTION_DISPLAY")
				{
					// Display values are compared with their exact case, unlike the hotspot type
					// parsing. An unknown value is accepted and ignored.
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
				else if (strName == "HEIGHT")
				{
					// Convert.ToInt32 throws on text that is not a number and gives 0 for null.
					this.Height = Convert.ToInt32(strValue);
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		
		/// <summary>
		/// Overidden from FormObject, this method is called by the XML parcer, everytime a new
		/// XML tag inside this object is found. 
		/// </summary>
		internal override FormObject CreateChild(string strObjectType)
		{
				if (String.Compare(strObjectType, "MAP", StringComparison.OrdinalIgnoreCase) == 0)
				{
					return new ServerMapID();
				}
				else if (String.Compare(strObjectType, "OPTIONS", StringComparison.OrdinalIgnoreCase) == 0)
				{
					// The existing Options instance is returned rather than a new one, so the
					// parser fills it in place. That is why AddObject only has to accept it.
					return Options;
				}

			return base.CreateChild(strObjectType);
		}

		/// <summary>
		/// Overidden from FormObject, this method is called by the XML parcer, after the class 
		/// created in the above method has been invoked, and the information stored inside the
		/// XML tag has been copied. This method just adds it to the collection of the current class.
		/// </summary>
		internal override bool AddObject(FormObject xObj)
		{
			if (!base.AddObject(xObj))
			{
				if (xObj is ServerMapID)
				{
					// Parsed maps are added to whatever the list already holds. Nothing removes
					// duplicates.
					ServerMaps.Add((ServerMapID)xObj);
				}
				else if (xObj is MapOptions)
					return true;
				else 
					return false;
			}

			return true;
		}

	}
}
