/*
 * Holds a table value for a form. The value is kept in the control's data entries as the table's
 * XML text, and each read parses a new DataTable from it. BuildXML writes a GRID element with its
 * attributes, then its children, including GRID_PROPERTIES in the full form. When loading,
 * AddAttribute reads the grid's own attributes, CreateChild makes a GridProperties object for a
 * GRID_PROPERTIES element, and AddObject takes it as the grid's properties.
 */
using System;
using System.Data;
using System.IO;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Desktop grid control. Its value is a DataTable, kept in the control's data entries as the
	/// table's XML (with schema); GRID_PROPERTIES holds the layout.
	/// </summary>
	[Serializable]
	public class Grid : FormControl
	{
		private GridProperties _Properties;
		/// <summary>
		/// Starts at -1. AddAttribute assigns this field directly, so loading a saved index raises
		/// no RowSelectionChangedEvent.
		/// </summary>
		private int _SelectedRowIndex = -1;
		private string _DescriptiveColumn = "";

		/// <summary>
		/// Raised when SelectedRowIndex changes.
		/// </summary>
		public event EventHandler RowSelectionChangedEvent;

		internal Grid()
		{
			_Properties = new GridProperties();
			_Properties.Parent = this;
		}

		public GridProperties Properties
		{
			get { return _Properties; }
			internal set { _Properties = value; }
		}

		public int SelectedRowIndex
		{
			get { return _SelectedRowIndex; }
			set
			{
				// Assigning the current index does nothing, so listeners fire only on a real
				// change.
				if (_SelectedRowIndex != value)
				{
					_SelectedRowIndex = value;
					if (RowSelectionChangedEvent != null)
						RowSelectionChangedEvent(this, EventArgs.Empty);
				}
			}
		}

		public string DescriptiveColumn
		{
			get { return _DescriptiveColumn; }
			set { _DescriptiveColumn = value; }
		}

		/// <summary>
		/// The current table, read fresh from the current data entry; null when the grid holds no
		/// table. Setting it adds a data entry.
		/// </summary>
		public object RawValue
		{
			get
			{
				Data xData = CurrentData;
				if (xData == null || string.IsNullOrEmpty(xData.Value))
					return null;

				// A new table is parsed on every get, so edits to a returned table reach the grid
				// only when it is assigned back.
				DataTable xTable = new DataTable();
				using (StringReader xReader = new StringReader(xData.Value))
				{
					xTable.ReadXml(xReader);
				}
				return xTable;
			}
			set
			{
				// Without a parent form a plain Data is used; either way the entry records this
				// grid as its Parent.
				Data xData = (ParentForm != null) ? ParentForm.CreateData() : new Data();
				xData.Parent = this;
				xData.EntryMode = DataEntryMode.Keyboard;

				DataTable xTable = value as DataTable;
				if (xTable != null)
				{
					// DataTable.WriteXml needs a table name, so an unnamed table is named "Grid",
					// which also renames the caller's table.
					if (string.IsNullOrEmpty(xTable.TableName))
						xTable.TableName = "Grid";

					using (StringWriter xWriter = new StringWriter())
					{
						// WriteSchema puts the column definitions into the text so the getter can
						// rebuild the columns.
						xTable.WriteXml(xWriter, XmlWriteMode.WriteSchema);
						xData.Value = xWriter.ToString();
					}
				}
				else
				{
					// Other values are stored as their text; null becomes "", which the getter
					// returns as null.
					xData.Value = (value == null) ? "" : value.ToString();
				}
				SetCurrentData(xData);
			}
		}

		/// <summary>
		/// Hides the base Value; code holding a FormControl reference still reaches the base
		/// member, not this one.
		/// </summary>
		public new object Value
		{
			get { return RawValue; }
			set { RawValue = value; }
		}

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
				return false;

			// The mergeable form keeps only the base attributes and SELECTED_ROW_INDEX.
			if (!bMergeableVersion)
			{
				xXMLWriter.WriteAttributeString("REQUIRED", XMLBuilder.BoolToYesNo(Required));
				xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
				xXMLWriter.WriteAttributeString("CAPTION", m_strCaption);
				xXMLWriter.WriteAttributeString("WEBGROUP", WebLayout.WebGroup);
				xXMLWriter.WriteAttributeString("DESCRIPTIVE_COLUMN", _DescriptiveColumn);
			}
			xXMLWriter.WriteAttributeString("SELECTED_ROW_INDEX", _SelectedRowIndex.ToString());

			return true;
		}

		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bOk = base.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

			// GRID_PROPERTIES is written only in the full form and only after the base children
			// succeed.
			if (bOk && !bMergeableVersion && _Properties != null)
				bOk = _Properties.BuildXML(ref xXMLWriter, bMergeableVersion);

			return bOk;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// A grid left out of the XML still counts as success, so the caller's build goes on.
			if (!_IncludeInXML)
				return true;

			xXMLWriter.WriteStartElement("GRID");
			bool bSuccess = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if (bSuccess)
				bSuccess = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			xXMLWriter.WriteEndElement();

			return bSuccess;
		}

		internal override bool AddAttribute(ref string strName, string strValue)
		{
			// Base attributes come first; only names the base rejects are checked here, and an
			// unknown name returns false.
			if (!base.AddAttribute(ref strName, strValue))
			{
				// A non-numeric SELECTED_ROW_INDEX makes Convert.ToInt32 throw.
				if (strName == "DESCRIPTIVE_COLUMN")
					_DescriptiveColumn = strValue;
				else if (strName == "SELECTED_ROW_INDEX")
					_SelectedRowIndex = Convert.ToInt32(strValue);
				else
					return false;
			}
			return true;
		}

		internal override FormObject CreateChild(string strObjectType)
		{
			// Matched ignoring case, so "grid_properties" also creates the properties child.
			if (String.Compare(strObjectType, "GRID_PROPERTIES", StringComparison.OrdinalIgnoreCase) == 0)
				return new GridProperties();

			return base.CreateChild(strObjectType);
		}

		internal override bool AddObject(FormObject xObj)
		{
			if (!base.AddObject(xObj))
			{
				// Exact type match: a subclass of GridProperties is not taken and the call returns
				// false.
				if (xObj.GetType() == typeof(GridProperties))
					_Properties = (GridProperties)xObj;
				else
					return false;
			}
			return true;
		}
	}
}
