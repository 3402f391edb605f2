/*
 * Holds the display settings for a grid (row, alternate-row and selected-row colors and fonts,
 * edit, sort, add and delete flags, view type, inline height and page size) together with an
 * ordered list of per-column settings, and reads and writes them as XML. Most public setters store
 * the value and then raise PropertyChanged; ViewType, InlineHeight, PageSize and UseAltRows are
 * plain auto-properties and raise nothing. BuildXML opens a GRID_PROPERTIES element, writes every
 * setting as an attribute, then asks each column entry to write itself as a child. On reading,
 * AddAttribute assigns values directly without notifying, while CreateChild and AddObject build
 * and append the column entries.
 */
namespace TalroVel.MiForms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;

	[Serializable]
	public class GridProperties : FormObject, INotifyPropertyChanged
	{
		#region MEMBERS
		/// <summary>
		/// Fixed value with no setter and no XML attribute, so it always reads 1.25.
		/// </summary>
		double m_nButtonHeight = 1.25;
		bool _Editable;
		System.Drawing.Color _SelectedRowBackgroundColor = System.Drawing.Color.FromArgb(51, 153, 255);
		bool _Sortable = true;
		System.Drawing.Color _BackgroundColor = SystemColors.AppWorkspace;
		/// <summary>
		/// Order is kept and names are not forced to be unique, so several entries can share a
		/// Name; the lookup methods below choose among such duplicates differently.
		/// </summary>
		List<GridColumnProperty> _GridColumnProperties = new List<GridColumnProperty>();

		bool _AllowAdd;
		bool _AllowDelete;
		System.Drawing.Color _RowBackgroundColor = System.Drawing.Color.White;
		System.Drawing.Color _RowTextColor = SystemColors.WindowText;
		string _RowFontFace = "Arial";
		double _RowFontSize = 10;
		bool _RowFontBold;
		bool _RowFontItalic;

		bool _AltRowFontBold;
		bool _AltRowFontItalic;

		System.Drawing.Color _AltRowBackgroundColor = System.Drawing.Color.White;
		System.Drawing.Color _AltRowTextColor = SystemColors.WindowText;
		string _AltRowFontFace = "Arial";
		double _AltRowFontSize = 10;

		#endregion // MEMBERS

		// constructor
		internal GridProperties()
		{
		}



		// Close
		internal override void Close()
		{
			// Each column entry is closed in list order; the list itself is left as it is.
			foreach (GridColumnProperty colProp in _GridColumnProperties)
			{
				colProp.Close();
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Copying the event to a local first means a handler removed between the null check and
		/// the call cannot cause a null invocation.
		/// </summary>
		private void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
		#endregion

		#region PROPERTIES

		internal double ButtonHeight
		{
			get
			{
				return m_nButtonHeight;
			}
		}

		public bool Editable
		{
			get
			{
				return _Editable;
			}
			set
			{
				_Editable = value;
				this.OnPropertyChanged("Editable");
			}
		}
		public System.Drawing.Color SelectedRowBackgroundColor
		{
			get
			{
				return _SelectedRowBackgroundColor;
			}
			set
			{
				_SelectedRowBackgroundColor = value;
				this.OnPropertyChanged("SelectedRowBackgroundColor");
			}
		}
		public bool Sortable
		{
			get
			{
				return _Sortable;
			}
			set
			{
				_Sortable = value;
				this.OnPropertyChanged("Sortable");
			}
		}
		public System.Drawing.Color BackgroundColor
		{
			get
			{
				return _BackgroundColor;
			}
			set
			{
				_BackgroundColor = value;
				this.OnPropertyChanged("BackgroundColor");
			}
		}

		public bool AllowAdd
		{
			get
			{
				return _AllowAdd;
			}
			set
			{
				_AllowAdd = value;
				this.OnPropertyChanged("AllowAdd");
			}
		}
		public bool AllowDelete
		{
			get
			{
				return _AllowDelete;
			}
			set
			{
				_AllowDelete = value;
				this.OnPropertyChanged("AllowDelete");
			}
		}
		public System.Drawing.Color RowBackgroundColor
		{
			get
			{
				return _RowBackgroundColor;
			}
			set
			{
				_RowBackgroundColor = value;
				this.OnPropertyChanged("RowBackgroundColor");
			}
		}
		public System.Drawing.Color RowTextColor
		{
			get
			{
				return _RowTextColor;
			}
			set
			{
				_RowTextColor = value;
				// Subscribers receive this change under the name RowFontColor, the same word the
				// XML attribute uses, not under the property's own name.
				this.OnPropertyChanged("RowFontColor");
			}
		}
		public string RowFontFace
		{
			get
			{
				return _RowFontFace;
			}
			set
			{
				_RowFontFace = value;
				this.OnPropertyChanged("RowFontFace");
			}
		}
		public double RowFontSize
		{
			get
			{
				return _RowFontSize;
			}
			set
			{
				_RowFontSize = value;
				this.OnPropertyChanged("RowFontSize");
			}
		}
		public bool RowFontBold
		{
			get
			{
				return _RowFontBold;
			}
			set
			{
				_RowFontBold = value;
				this.OnPropertyChanged("RowFontBold");
			}
		}
		public bool RowFontItalic
		{
			get
			{
				return _RowFontItalic;
			}
			set
			{
				_RowFontItalic = value;
				this.OnPropertyChanged("RowFontItalic");
			}
		}

		/// <summary>
		/// These four auto-properties raise no PropertyChanged, so bound listeners are not told of
		/// their changes; until set or read from XML, InlineHeight and PageSize are 0 and ViewType
		/// is the enum's default value.
		/// </summary>
		public GridViewType ViewType
		{
			get;
			set;
		}
		public int InlineHeight
		{
			get;
			set;
		}
		public int PageSize
		{
			get;
			set;
		}
		public bool UseAltRows
		{
			get;
			set;
		}
		public System.Drawing.Color AltRowBackgroundColor
		{
			get
			{
				return _AltRowBackgroundColor;
			}
			set
			{
				_AltRowBackgroundColor = value;
				this.OnPropertyChanged("AltRowBackgroundColor");
			}
		}
		public System.Drawing.Color AltRowTextColor
		{
			get
			{
				return _AltRowTextColor;
			}
			set
			{
				_AltRowTextColor = value;
				// As with RowTextColor, the raised name AltRowFontColor follows the XML attribute
				// rather than the property.
				this.OnPropertyChanged("AltRowFontColor");
			}
		}
		public string AltRowFontFace
		{
			get
			{
				return _AltRowFontFace;
			}
			set
			{
				_AltRowFontFace = value;
				this.OnPropertyChanged("AltRowFontFace");
			}
		}
		public double AltRowFontSize
		{
			get
			{
				return _AltRowFontSize;
			}
			set
			{
				_AltRowFontSize = value;
				this.OnPropertyChanged("AltRowFontSize");
			}
		}
		public bool AltRowFontBold
		{
			get
			{
				return _AltRowFontBold;
			}
			set
			{
				_AltRowFontBold = value;
				this.OnPropertyChanged("AltRowFontBold");
			}
		}
		public bool AltRowFontItalic
		{
			get
			{
				return _AltRowFontItalic;
			}
			set
			{
				_AltRowFontItalic = value;
				this.OnPropertyChanged("AltRowFontItalic");
			}
		}

		/// <summary>
		/// Hands out the live list, so adds and removes made through it change the grid's columns
		/// without raising PropertyChanged.
		/// </summary>
		internal List<GridColumnProperty> ColumnPropertiesRW
		{
			get
			{
				return _GridColumnProperties;
			}
		}

		public ReadOnlyCollection<GridColumnProperty> ColumnProperties
		{
			get
			{
				// The wrapper reads through to the same list, so later changes show up in a
				// collection obtained earlier.
				return _GridColumnProperties.AsReadOnly();
			}
		}

		public void RemoveColumnProperty(string columnName)
		{
			// remove the last instance of column name
			GridColumnProperty colProp = null;
			// The loop visits every match and keeps the last. With entries named A, B, A, the
			// third entry is the one removed, leaving A, B; only one entry goes per call.
			foreach (GridColumnProperty colPropFound in _GridColumnProperties.Where(c => c.Name == columnName))
			{
				colProp = colPropFound;
			}

			// When no entry has the name, nothing changes and no event is raised.
			if (colProp != null)
			{
				_GridColumnProperties.Remove(colProp);
				this.OnPropertyChanged("ColumnProperties");
			}
		}

		public void SetColumnProperty(string columnName, GridColumnProperty columnProperty)
		{
			// set a column property, adding if not present

			// fetch the existing one
			GridColumnProperty colProp = null;
			// Like RemoveColumnProperty, this updates the last entry with the name; if there is
			// none, a fresh entry is appended at the end of the list.
			foreach (GridColumnProperty colPropFound in _GridColumnProperties.Where(c => c.Name == columnName))
			{
				colProp = colPropFound;
			}

			// add if not found
			if (colProp == null)
			{
				colProp = new GridColumnProperty();
				_GridColumnProperties.Add(colProp);
			}

			// Values are copied into the stored entry rather than storing columnProperty itself,
			// so later edits to the argument do not reach the grid.
			colProp.Editable = columnProperty.Editable;
			colProp.HeaderFontBold = columnProperty.HeaderFontBold;
			colProp.HeaderFontFace = columnProperty.HeaderFontFace;
			colProp.HeaderFontItalic = columnProperty.HeaderFontItalic;
			colProp.HeaderFontSize = columnProperty.HeaderFontSize;
			colProp.HeaderTextColor = columnProperty.HeaderTextColor;
			// The name comes from the columnName argument; columnProperty.Name is ignored.
			colProp.Name = columnName;
			// Clearing first keeps picklist items from an earlier call from piling up alongside
			// the new ones.
			colProp.PicklistItems.Clear();
			foreach (string item in columnProperty.PicklistItems)
			{
				colProp.PicklistItems.Add(item);
			}
			colProp.Type = columnProperty.Type;
			colProp.Visible = columnProperty.Visible;
			// Width is copied member by member into the existing Width object instead of sharing
			// the argument's object.
			colProp.Width.Automatic = columnProperty.Width.Automatic;
			colProp.Width.Width = columnProperty.Width.Width;
			colProp.Width.WidthType = columnProperty.Width.WidthType;
			colProp.DataType = columnProperty.DataType;

			this.OnPropertyChanged("ColumnProperties");
		}

		public GridColumnProperty GetColumnProperty(string columnName)
		{
			// Returns the first entry with the name, or null when none matches; with duplicate
			// names this can be a different entry from the one Set and Remove act on.
			var property = _GridColumnProperties.FirstOrDefault(delegate(GridColumnProperty colProp)
			{
				return colProp.Name == columnName;
			}
			);

			return property;
		}

		#endregion // PROPERTIES

		#region XML

		/// <summary>
		/// Writes every setting as a fixed attribute name matching the cases in AddAttribute;
		/// always returns true.
		/// </summary>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// write the XML
			xXMLWriter.WriteAttributeString("ALLOW_ADD", XMLBuilder.BoolToYesNo(_AllowAdd));
			xXMLWriter.WriteAttributeString("ALLOW_DELETE", XMLBuilder.BoolToYesNo(_AllowDelete));
			xXMLWriter.WriteAttributeString("BACKGROUND_COLOR", XMLBuilder.ColorToRGBA(_BackgroundColor));
			xXMLWriter.WriteAttributeString("EDITABLE", XMLBuilder.BoolToYesNo(_Editable));
			xXMLWriter.WriteAttributeString("ROW_BACKGROUND_COLOR", XMLBuilder.ColorToRGBA(_RowBackgroundColor));
			xXMLWriter.WriteAttributeString("ROW_FONT_FACE", _RowFontFace);
			// Font sizes use the pattern 0.00, so the default of 10 is written with two decimal
			// places, as in 10.00.
			xXMLWriter.WriteAttributeString("ROW_FONT_SIZE", Culture.DoubleToString(_RowFontSize, "0.00"));
			xXMLWriter.WriteAttributeString("ROW_FONT_COLOR", XMLBuilder.ColorToRGBA(_RowTextColor));
			xXMLWriter.WriteAttributeString("ROW_FONT_BOLD", XMLBuilder.BoolToYesNo(_RowFontBold));
			xXMLWriter.WriteAttributeString("ROW_FONT_ITALIC", XMLBuilder.BoolToYesNo(_RowFontItalic));

			xXMLWriter.WriteAttributeString("USE_ALT_ROWS", XMLBuilder.BoolToYesNo(UseAltRows));
			xXMLWriter.WriteAttributeString("ALT_ROW_BACKGROUND_COLOR", XMLBuilder.ColorToRGBA(_AltRowBackgroundColor));
			xXMLWriter.WriteAttributeString("ALT_ROW_FONT_FACE", _AltRowFontFace);
			xXMLWriter.WriteAttributeString("ALT_ROW_FONT_SIZE", Culture.DoubleToString(_AltRowFontSize, "0.00"));
			xXMLWriter.WriteAttributeString("ALT_ROW_FONT_COLOR", XMLBuilder.ColorToRGBA(_AltRowTextColor));
			xXMLWriter.WriteAttributeString("ALT_ROW_FONT_BOLD", XMLBuilder.BoolToYesNo(_AltRowFontBold));
			xXMLWriter.WriteAttributeString("ALT_ROW_FONT_ITALIC", XMLBuilder.BoolToYesNo(_AltRowFontItalic));

			xXMLWriter.WriteAttributeString("SELECTED_ROW_BACKGROUND_COLOR", XMLBuilder.ColorToRGBA(_SelectedRowBackgroundColor));
			xXMLWriter.WriteAttributeString("SORTABLE", XMLBuilder.BoolToYesNo(_Sortable));
			// Only Popup and Inline write VIEW_TYPE; any other value leaves the attribute out, and
			// reading then keeps ViewType at whatever it held.
			switch (this.ViewType)
			{
				case GridViewType.Popup: xXMLWriter.WriteAttributeString("VIEW_TYPE", "POPUP"); break;
				case GridViewType.Inline: xXMLWriter.WriteAttributeString("VIEW_TYPE", "INLINE"); break;
			}
			xXMLWriter.WriteAttributeString("INLINE_HEIGHT", this.InlineHeight.ToString());
			xXMLWriter.WriteAttributeString("PAGE_SIZE", this.PageSize.ToString());

			return true;
		}

		/// <summary>
		/// The base class gets the first chance at each attribute; only names it does not claim are
		/// matched here. Unknown names fall through to default and are ignored, and the method
		/// always returns true.
		/// </summary>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!(base.AddAttribute(ref strName, strValue)))
			{
				switch (strName)
				{
					case "ALLOW_ADD":
						_AllowAdd = XMLParser.YesNoToBool(strValue);
						break;
					case "ALLOW_DELETE":
						_AllowDelete = XMLParser.YesNoToBool(strValue);
						break;
					case "BACKGROUND_COLOR":
						_BackgroundColor = XMLParser.ARGBStringToColor(strValue);
						break;
					case "EDITABLE":
						_Editable = XMLParser.YesNoToBool(strValue);
						break;
					case "ROW_BACKGROUND_COLOR":
						_RowBackgroundColor = XMLParser.ARGBStringToColor(strValue);
						break;
					case "ROW_FONT_FACE":
						_RowFontFace = strValue;
						break;
					case "ROW_FONT_SIZE":
						_RowFontSize = Culture.ConvertToDouble(strValue);
						break;
					case "ROW_FONT_COLOR":
						_RowTextColor = XMLParser.ARGBStringToColor(strValue);
						break;
					case "ROW_FONT_BOLD":
						_RowFontBold = XMLParser.YesNoToBool(strValue);
						break;
					case "ROW_FONT_ITALIC":
						_RowFontItalic = XMLParser.YesNoToBool(strValue);
						break;
					case "USE_ALT_ROWS":
						this.UseAltRows = XMLParser.YesNoToBool(strValue);
						break;
					case "ALT_ROW_BACKGROUND_COLOR":
						_AltRowBackgroundColor = XMLParser.ARGBStringToColor(strValue);
						break;
					case "ALT_ROW_FONT_FACE":
						_AltRowFontFace = strValue;
						break;
					case "ALT_ROW_FONT_SIZE":
						_AltRowFontSize = Culture.ConvertToDouble(strValue);
						break;
					case "ALT_ROW_FONT_COLOR":
						_AltRowTextColor = XMLParser.ARGBStringToColor(strValue);
						break;
					case "ALT_ROW_FONT_BOLD":
						_AltRowFontBold = XMLParser.YesNoToBool(strValue);
						break;
					case "ALT_ROW_FONT_ITALIC":
						_AltRowFontItalic = XMLParser.YesNoToBool(strValue);
						break;
					case "SELECTED_ROW_BACKGROUND_COLOR":
						_SelectedRowBackgroundColor = XMLParser.ARGBStringToColor(strValue);
						break;
					case "SORTABLE":
						_Sortable = XMLParser.YesNoToBool(strValue);
						break;

					// Matching ignores case, so popup and POPUP both select Popup; any other text
					// leaves ViewType unchanged.
					case "VIEW_TYPE":
						if (String.Compare(strValue, "POPUP", StringComparison.OrdinalIgnoreCase) == 0)
						{
							this.ViewType = GridViewType.Popup;
						}
						else if (String.Compare(strValue, "INLINE", StringComparison.OrdinalIgnoreCase) == 0)
						{
							this.ViewType = GridViewType.Inline;
						}
						break;
					case "INLINE_HEIGHT":
						// Convert.ToInt32 gives 0 for a null string and throws FormatException for
						// text that is not a whole number, ending the read of this attribute.
						this.InlineHeight = Convert.ToInt32(strValue);
						break;
					case "PAGE_SIZE":
						this.PageSize = Convert.ToInt32(strValue);
						break;

					default:
						break;
				}
			}
			return true;
		}

		/// <summary>
		/// After the first column fails, the remaining columns are skipped (the loop still runs but
		/// no longer writes) and false is returned.
		/// </summary>
		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bSuccess = true;

			foreach (GridColumnProperty gcp in this._GridColumnProperties)
			{
				if (bSuccess)
				{
					// Each column writes its own element, which becomes a child of GRID_PROPERTIES
					// because BuildXML calls this between the start and end element.
					bSuccess = gcp.BuildXML(ref xXMLWriter, bMergeableVersion);
				}
			}

			return bSuccess;
		}

		/// <summary>
		/// Attributes must be written before any child element, which is why WriteXMLAttributes
		/// runs first.
		/// </summary>
		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			xXMLWriter.WriteStartElement("GRID_PROPERTIES");
			bool bSuccess = this.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if (bSuccess)
			{
				bSuccess = this.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			}
			// The end element is written even when a step failed, so the XML nesting stays
			// balanced.
			xXMLWriter.WriteEndElement();
			return bSuccess;
		}

		internal override FormObject CreateChild(string strObjectType)
		{
			// The child element name is matched without regard to case; any other name goes to the
			// base class.
			if (String.Compare(strObjectType, "COLUMN_PROPERTY", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return new GridColumnProperty();
			}
			else
			{
				return base.CreateChild(strObjectType);
			}
		}
		internal override bool AddObject(FormObject xObj)
		{
			// Only objects of exactly this type are kept; a subclass or any other object is
			// dropped, yet true is still returned.
			if (xObj.GetType() == typeof(GridColumnProperty))
			{
				GridColumnProperty newProp = (GridColumnProperty)xObj;
				// Appended without checking names, so reading XML with repeated column names
				// yields duplicate entries, and no PropertyChanged is raised.
				this.ColumnPropertiesRW.Add(newProp);
			}
			return true;
		}
		#endregion // XML
	}
}
