/*
 * Implements a picklist form control whose rows (value tuples) are lists of strings, with each
 * column tied by position to a DataMap in the control's first DataPath. Selecting a row, by index
 * or by incoming Data, stores the column that maps to this control's own name in its data history.
 * The other columns go to the controls named by the remaining maps, so one choice can fill several
 * fields. A mapped value starting with "@" replaces a target picklist's rows instead of setting
 * its value. The class also reads itself from XML attributes and child objects, finishes font and
 * selection state in FinishObject, and writes itself back as a PICKLIST element.
 */
using System;
using System.Collections;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows.Media;

using System.ComponentModel;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Summary description for Picklist.
	/// </summary>
	[Serializable()]
	public class Picklist : FormControl
	{

		/// <summary>
		/// While false, UpdateCombo returns without raising ControlNeedsRedraw, so a batch of
		/// ClearItems and AddTupleItems calls between BeginUpdate and EndUpdate produces one
		/// redraw.
		/// </summary>
		private bool _bUpdateCombo = true;


		//Combobox Properties
		private bool _Bold;
		private bool _Italics;
		private bool _Strike;
		private bool _Underline;
		private string _strTypeFace = "";
		private int _nTypeSize;
		/// <summary>
		/// Each entry is a PicklistValueTuple, and its position in this list is what _ValueIndex
		/// refers to; of the data paths, only the first is read for column mapping.
		/// </summary>
		private ArrayList m_xValueTuples = new ArrayList();
		private ArrayList m_xDataPaths = new ArrayList();

		/// <summary>
		/// Read from the TTL and KEEP_ALIVE attributes, copied by MergeFrom, and written back only
		/// in the non-mergeable XML.
		/// </summary>
		uint m_nTTL;
		bool m_bKeepAlive;

		/// <summary>
		/// Created empty on the first non-empty SetCurrentData; its DisplayValue decides whether
		/// incoming data is matched by column text or by tuple identity.
		/// </summary>
		private PicklistValueTuple m_SelectedValueTuple;

		internal Picklist() : base()
		{
            m_bEraseTestCapable = true;
		}

        /// <summary>
        /// Closes the base first, then every data path and tuple, nulls both lists and disposes
        /// both fonts, so the control must not be used afterwards: any later read of m_xDataPaths
        /// throws NullReferenceException.
        /// </summary>
        internal override void Close()
        {
            base.Close();

            foreach (DataPath dp in m_xDataPaths)
            {
                dp.Close();
            }
            m_xDataPaths.Clear();
            m_xDataPaths = null;

            foreach (PicklistValueTuple pvt in m_xValueTuples)
            {
                pvt.Close();
            }
            m_xValueTuples.Clear();
            m_xValueTuples = null;

            _Font.Dispose();
            _Font = null;
            _RenderFont.Dispose();
            _RenderFont = null;
        }
		//By default, updates the combobox items each time it is changed
		//BeginUpdate und EndUpdate can locks/unlocks updates
		public void BeginUpdate()
		{
			// There is no nesting count; a single EndUpdate re-enables updates no matter how many
			// BeginUpdate calls came before.
			_bUpdateCombo = false;
		}

		public void EndUpdate()
		{
			// Raises one redraw and then ItemsChanged with null args, even if nothing was added
			// since BeginUpdate.
			_bUpdateCombo = true;
			UpdateCombo();
            if (ItemsChanged != null)
            {
                ItemsChanged(this, null);
            }
		}

		public void ClearItems()
		{
			// Assigns a new list instead of clearing the old one, so a read-only wrapper taken
			// earlier from ValueTuples keeps showing the old rows; _ValueIndex is left as it was.
			m_xValueTuples = new ArrayList();
			UpdateCombo();
        }

		public void AddItem(string xstr)
		{
			// Builds a one-column row from the string; AddTupleItems copies the item, so this
			// temporary item is not kept.
			ArrayList xary = new ArrayList();
			PicklistValueTupleItem tpvti = new PicklistValueTupleItem();
			tpvti.Value = xstr;
			xary.Add(tpvti);
			AddTupleItems(xary);

		}
		
		//overloaded mtehods to add tupletems
		public void AddItem(ArrayList xary)
		{
			// If any element is a PicklistValueTupleItem, the whole original list is handed to
			// AddTupleItems and the partial copy is dropped. Otherwise strings are wrapped and
			// other types skipped. Example: ["a", 5, "b"] adds the row [a, b], but ["a", 5, item]
			// reaches the item, passes the full list on, and AddTupleItems throws on 5. An empty
			// list adds an empty row.
			if(m_xValueTuples == null)
			{
				m_xValueTuples = new ArrayList();
			}
			ArrayList newxary = new ArrayList();
			
			Type pxType;
			foreach (object val in xary)
			{
				// A null element throws NullReferenceException here; the type check is exact, so
				// subclasses of PicklistValueTupleItem fall into neither branch.
				pxType = val.GetType();
				if(pxType == typeof(PicklistValueTupleItem)){
					AddTupleItems(xary);
					return;
				}
				else if(pxType == typeof(string)){
					PicklistValueTupleItem pvti = new PicklistValueTupleItem();
					pvti.Parent = this;
					pvti.Value = val as string;
					newxary.Add(pvti);
				}
			}
			AddTupleItems(newxary);

		}
		
		public void AddTupleItems(ArrayList xary)
		{
			// Appends exactly one new row at the end, holding fresh item copies parented to that
			// row and to this control's form. Any element that is neither a string nor exactly a
			// PicklistValueTupleItem throws ArrayTypeMismatchException before the row is appended,
			// leaving the list unchanged.
			if(m_xValueTuples == null)
			{
				m_xValueTuples = new ArrayList();
			}
			PicklistValueTuple tpvt = new PicklistValueTuple();
			tpvt.Parent = this;
            tpvt.ParentForm = ParentForm;
			tpvt.Tuple = new ArrayList();
            
			Type pxType;
			foreach (object val in xary)
			{
				pxType = val.GetType();
				if(pxType == typeof(string))
				{
					PicklistValueTupleItem pvti = new PicklistValueTupleItem();
					pvti.Parent = tpvt;
                    pvti.ParentForm = ParentForm;
					pvti.Value = val as string;
					tpvt.Tuple.Add(pvti);
				}
				else if(pxType == typeof(PicklistValueTupleItem))
				{
					PicklistValueTupleItem pvtiPassed = val as PicklistValueTupleItem;
					PicklistValueTupleItem pvti = new PicklistValueTupleItem();
					pvti.Parent = tpvt;
                    pvti.ParentForm = ParentForm;
					pvti.Value = pvtiPassed.Value;
					tpvt.Tuple.Add(pvti);
				}
				else
				{
					throw new ArrayTypeMismatchException("Type " + pxType.Name + " is not an allowed type for this array.");
				}
			}
			m_xValueTuples.Add(tpvt);
            UpdateCombo();
        }

		private void UpdateCombo()
		{
			// Only the redraw event is raised here; ItemsChanged comes from EndUpdate alone.
			if(!_bUpdateCombo)
			{
				return;
			}
            if (ControlNeedsRedraw != null)
            {
                ControlNeedsRedraw(this, null);
            }
		}

		private string GetValueByIndex(int Index, out PicklistValueTuple Tuple)
		{
			// Returns the string in column GetTupleOffset() of row Index and hands back that row.
			// Example: rows [[A,1],[B,2]] with offset 1 and Index 0 give "1". An Index outside
			// 0..Count-1, or a row shorter than the offset, makes the ArrayList indexer throw
			// ArgumentOutOfRangeException, which SetValueByIndex treats as "no such row".
			int tupleOffset = 0;
			PicklistValueTuple tuple = null;
			string retval = String.Empty;

			// get the tuple offset
			tupleOffset = GetTupleOffset();

			// try and get the PicklistValuetuple by Index
			tuple = m_xValueTuples[Index] as PicklistValueTuple;
            
			// Null here means the entry is not a PicklistValueTuple; the out parameter is assigned
			// only on the success path, since every other path throws.
			if(tuple != null)
			{
				PicklistValueTupleItem valTupleItem = null;
				// try and get the item by the offset
				valTupleItem = tuple.Tuple[tupleOffset] as PicklistValueTupleItem;
				if(valTupleItem != null)
				{
					retval = valTupleItem.Value;
					Tuple = tuple;
				}
				else
				{
					throw new ArgumentException("The selected index " + Index + " does not match a PicklistValueTuple for the Picklist that displays a value for the Picklist (offset: " + tupleOffset + ")");
				}
			}
			else
			{
				throw new ArgumentOutOfRangeException("The index " + Index + " is out of range of PicklistValueTuples for the Picklist(" + m_xValueTuples.Count + ")");
			}
			return retval;
		}

		public int GetTupleOffset()
		{
			// Counts DataMaps in the first data path until one whose MiField equals Name, ignoring
			// case. Example: maps [Code, Desc] with Name "desc" give 1; with no match, the result
			// is the map count (2 here), one past the last column. With no data paths, the [0]
			// access throws ArgumentOutOfRangeException.
			int retval = 0;
			DataPath dp = (DataPath)m_xDataPaths[0];
			foreach(DataMap dm in dp.DataMaps)
			{
				if(string.Compare(dm.MiField, Name, StringComparison.OrdinalIgnoreCase) == 0)
				{
					break;
				}
				retval++;
			}
			return retval;

		}

		//Simle method to select the item with the corresponding index
		public void SetValueByIndex(int Index)
		{
            // Selects row Index. -1 stores an empty value and clears the selection. Any other
            // index takes this control's column from that row into the data history and pushes
            // every other column to the control named by the matching DataMap, then raises redraw
            // and, if the index changed, DataChanged.
            bool bThisChanged = false;
            Data xData = null;


            // The change test compares indexes, not text, so moving to another row with the same
            // displayed value still counts as a change.
            if (_ValueIndex != Index)
            {
                bThisChanged = true;
                _ValueIndex = Index;
            }

            // -1 means no selection; events fire only when the stored index actually moved to -1,
            // and no mapped controls are touched.
            if(Index == -1)
            {
                xData = ParentForm.CreateData();
                xData.Value = string.Empty;
                if (!KeepAuditTrail)
                {
                    m_xData.Clear();
                }
                m_xData.Add(xData);
                if (bThisChanged)
                {
                    if (ControlNeedsRedraw != null)
                    {
                        ControlNeedsRedraw(this, null);
                    }

                    if (bThisChanged && DataChanged != null)
                    {
                        DataChanged(this, null);
                    }
                }
                return;
            }
			// With no data paths, only the stored index changes: no data is recorded and no events
			// are raised.
			if(m_xDataPaths.Count > 0)
			{
				try
				{
					PicklistValueTuple tuple = null;
					string strValue = string.Empty;

					DataPath dp = (DataPath)m_xDataPaths[0];

                    // get the Tuple offset.
					int tupleOffset = GetTupleOffset();

					// get this DataObject
                    xData = ParentForm.CreateData();
					// Only ArgumentOutOfRangeException (bad row index, or a row too short for this
					// control's column) is caught here, and it returns quietly with no events; a
					// plain ArgumentException from GetValueByIndex falls through to the outer
					// catch.
					try
					{
                        // get the value by index, which is also squirreling away the tuple.
                        xData.Value = GetValueByIndex(Index, out tuple);
					} 
					catch (ArgumentOutOfRangeException)
					{
						return;
					}

					if(tuple != null)
					{
						// Without an audit trail, the history holds just the newest Data; with
						// one, every selection is appended.
						if(!KeepAuditTrail)
						{
							m_xData.Clear();
						}
						m_xData.Add(xData);
						// now update any other fields that will be affected
						for(int i = 0; i < dp.DataMaps.Count; i++)
						{
							// The loop index is both the map position and the tuple column.
							// Example: maps [Code, Desc, Price], Name "Code", row [A1, Apple, 2]
							// sends "Apple" to Desc and "2" to Price; a row of length 2 sends ""
							// to Price.
							DataMap dm = (DataMap)dp.DataMaps[i];
                            if (string.Compare(dm.MiField, Name, StringComparison.OrdinalIgnoreCase) != 0)
							{
								Data data = m_xParentForm.CreateData();
								// Data will default to display/screen mode
								// backflow data is passed mapped, so changing mode to picklist
								// will ensure that the mapped data gets unmapped correctly
								// in the future, it may be nessecary to change the data mode 
								// (for example to dataPicklist or something else) to correct for
								// different datatypes (strings, integers, sign lists, etc).
								//
								// for now, data is set to picklist, since our toString()/valueChanged() methods are already set up to handle this.
								if(tuple.Tuple.Count > i)
								{
                                    PicklistValueTupleItem valTupleItem = (PicklistValueTupleItem)tuple.Tuple[i];
									strValue = valTupleItem.Value;
									data.Value = strValue;
								}
								else
								{
									// if there is no value at that point
									// there should not be a value in the data
									data.Value = "";
								}

                            data.EntryMode = DataEntryMode.Picklist;

                                // Names with no matching control on the form are skipped without
                                // error.
                                FormControl ctrl = m_xParentForm.GetFormControlByName(dm.MiField);
								if(ctrl != null)
								{
									// Only a Picklist target interprets "@"; any other control
									// receives the "@..." text as ordinary data.
									Picklist plist = ctrl as Picklist;
									if(plist != null)
									{
										// check if we are really doing this or if the data is setting a picklist list.
										if(data.Value.StartsWith("@", StringComparison.Ordinal))												
										{
											// we are overriding the current contents and populating with potentially new contents.
											plist.BeginUpdate();
											plist.ClearItems();
											// Rows are split on commas and columns on pipes:
											// "@A|1,B|2" gives rows [A,1] and [B,2], while "@"
											// alone gives one row with a single empty item,
											// because splitting an empty string yields one empty
											// part.
											string[] tuples = data.Value.Substring(1, data.Value.Length-1).Split(',');
											foreach(string item in tuples)
											{
                                                ArrayList alist = new ArrayList();
												foreach(string subItem in item.Split('|'))
												{
													PicklistValueTupleItem pItem = new PicklistValueTupleItem();
													pItem.Value = subItem; 
                                                    alist.Add(pItem);
												}
                                                plist.AddTupleItems(alist);
											}
											plist.EndUpdate();
										}
										else
										{
											// Passing a plain value to another picklist runs its
											// own SetCurrentData, which can in turn push values to
											// the controls in its maps.
											plist.SetCurrentData(data);
										}
									}
									else
									{
										ctrl.SetCurrentData(data);
									}
								}
							}
                        
						}
					}
                    // The redraw fires after every successful lookup, but DataChanged only when
                    // the index differed.
                    if (ControlNeedsRedraw != null)
                    {
                        ControlNeedsRedraw(this, null);
                    }

                    if (bThisChanged && DataChanged != null)
                    {
                        DataChanged(this, null);
                    }

                }
				catch(Exception ex)
				{
					// Any other exception is logged and swallowed, so the events are skipped,
					// while values already pushed to other controls stay in place.
					Globals.LogException(ex);
				}
			}
		}

		// so when we seet a current Data, find the tuple that it matches, and do everything else we just did above for indexes
		public override void SetCurrentData(Data xData)
		{
            // The change test compares text with the current Value; a null xData throws here,
            // outside the try block.
            bool bThisChanged = (Value != xData.Value);
            // An empty or null value clears the selection and is recorded, but mapped controls are
            // not cleared, so they keep their previous values.
            if (string.IsNullOrEmpty(xData.Value) == true)
			{
				_ValueIndex = -1;
                if (!KeepAuditTrail)
                {
                    m_xData.Clear();
                }
                m_xData.Add(xData);
                if (bThisChanged)
                {
                    if (ControlNeedsRedraw != null)
                    {
                        ControlNeedsRedraw(this, null);
                    }

				    if(bThisChanged && DataChanged != null)
				    {
					    DataChanged(this, null);
				    }
                }
				return;
			}
			// With no data paths, a non-empty value is neither matched nor recorded.
			if(m_xDataPaths.Count > 0)
			{
				try
				{
					int Index = 0;
					DataPath dp = (DataPath)m_xDataPaths[0];
					int tupleOffset = GetTupleOffset();
					if(m_SelectedValueTuple == null)
					{
						m_SelectedValueTuple = new PicklistValueTuple();
						m_SelectedValueTuple.Parent = this;
                        m_SelectedValueTuple.ParentForm = ParentForm;
					}
					PicklistValueTuple tuple = null;
					// Scans rows in order. When the value differs from the selected tuple's
					// DisplayValue, a row matches if its column at tupleOffset equals the value
					// (ordinal, case-sensitive). Otherwise only the very tuple object held in
					// m_SelectedValueTuple can match. Index counts the rows passed, so on a match
					// it is the row position.
					foreach(PicklistValueTuple ptuple in m_xValueTuples)
					{
						if (xData.Value != m_SelectedValueTuple.DisplayValue)
						{
							if(ptuple.Tuple.Count > tupleOffset)
							{
								PicklistValueTupleItem item = (PicklistValueTupleItem)ptuple.Tuple[tupleOffset];
								if(xData.Value == item.Value)
								{
									tuple = ptuple;
								}
							}
							else
							{
								if(string.IsNullOrEmpty(xData.Value) == true)
								{
									tuple = ptuple;
								}
							}

						}
						else
						{
							if(ptuple == m_SelectedValueTuple)
							{
								tuple = m_SelectedValueTuple;
							}
						}
						// The first match wins: with rows [A,x] and [A,y] at offset 0, the value
						// "A" always selects row 0.
						if(tuple != null)
						{
							break;
						}
						
						Index++;
					}

					{
						{
							// When no row matches, neither _ValueIndex nor the data history
							// change, yet the redraw and, for a differing value, DataChanged below
							// still fire.
							if(tuple != null)
							{
								_ValueIndex = Index;
								if(!KeepAuditTrail)
								{
									m_xData.Clear();
								}
								m_xData.Add(xData);
								// now update any other fields that will be affected
								for(int i = 0; i < dp.DataMaps.Count; i++)
								{
									// Same column-to-map pushing as in SetValueByIndex, using the
									// matched row.
									DataMap dm = (DataMap)dp.DataMaps[i];
                                    if (string.Compare(dm.MiField, Name, StringComparison.OrdinalIgnoreCase) != 0)
									{
										Data data = m_xParentForm.CreateData();
										// Data will default to display/screen mode
										// backflow data is passed mapped, so changing mode to picklist
										// will ensure that the mapped data gets unmapped correctly
										// in the future, it may be nessecary to change the data mode 
										// (for example to dataPicklist or something else) to correct for
										// different datatypes (strings, integers, sign lists, etc).
										//
										// for now, data is set to picklist, since our toString()/valueChanged() methods are already set up to handle this.
										if(tuple.Tuple.Count > i)
										{
                                            PicklistValueTupleItem valTupleItem = (PicklistValueTupleItem)tuple.Tuple[i];
                                            data.Value = valTupleItem.Value;
                                        }
										else
										{
											// if there is no value at that point
											// there should not be a value in the data
											data.Value = "";
                                        }

										data.EntryMode = DataEntryMode.Picklist;

										FormControl ctrl = m_xParentForm.GetFormControlByName(dm.MiField);
										if(ctrl != null)
										{
											Picklist plist = ctrl as Picklist;
											if(plist != null)
											{
												// check if we are really doing this or if the data is setting a picklist list.
												if(data.Value.StartsWith("@", StringComparison.Ordinal))												
												{
													// we are overriding the current contents and populating with potentially new contents.
													plist.BeginUpdate();
													plist.ClearItems();
													// Same "@" list syntax as in SetValueByIndex: commas
													// separate rows and pipes separate columns.
													string[] tuples = data.Value.Substring(1, data.Value.Length-1).Split(',');
													foreach(string item in tuples)
													{
                                                        ArrayList alist = new ArrayList();
														foreach(string subItem in item.Split('|'))
														{
															PicklistValueTupleItem pItem = new PicklistValueTupleItem();
															pItem.Value = subItem; 
                                                            alist.Add(pItem);
														}
                                                        plist.AddTupleItems(alist);
													}
													plist.EndUpdate();
												}
												else
												{
													plist.SetCurrentData(data);
												}
											}
											else
											{
												ctrl.SetCurrentData(data);
											}
										}
									}
                                
								}
							}
                        
                            // Raised whether or not a row matched.
                            if (ControlNeedsRedraw != null)
                            {
                                ControlNeedsRedraw(this, null);
                            }
                            if (bThisChanged && DataChanged != null)
							{
								DataChanged(this, null);
							}
						}
					}
				}
				catch(Exception ex)
				{
					// Exceptions are logged and swallowed; any part of the mapping already done is
					// not rolled back.
					Globals.LogException(ex);
				}
			}
		}
		//end of SetcurrentDAta

		internal void HandleSelection(object sender, EventArgs e)
		{
            // Converts a combo box selection into Data marked as stylus entry and routes it
            // through SetCurrentData. The row is found by text, so duplicate display texts resolve
            // to the first such row. A sender that is not a WinForms ComboBox throws
            // InvalidCastException.
            Data xData = m_xParentForm.CreateData();
            
			System.Windows.Forms.ComboBox xCombo = (System.Windows.Forms.ComboBox)sender;
			xData.Value = xCombo.Text;
			xData.EntryMode = DataEntryMode.Stylus;
			SetCurrentData(xData);

		}

		//Keydown event
		internal override bool HandleControlKey(System.Windows.Forms.Keys xkey, ref FormControl xctl)
		{
			// Handles no keys: it always returns false and leaves xctl untouched.
			return false;
			
		}


		internal void HandleUnDropDown(object sender, EventArgs e)
		{
			// The comparison uses trimmed text while HandleSelection stores the untrimmed text;
			// "Apple " against a Value of "Apple" triggers no update.
			System.Windows.Forms.ComboBox xCombo;
			xCombo = (System.Windows.Forms.ComboBox)sender;
			if(xCombo.Text.Trim() != Value)
				HandleSelection(sender,e);
		}

		
		internal override void MergeFrom(FormObject xObj)
		{
			// Copies geometry, layout text, TTL, keep-alive and web layout from another Picklist,
			// merges the first data path pair, and merges and sorts data and ink histories; a
			// non-Picklist argument is ignored. Value tuples are not merged. When this control has
			// a data path, the other must have one too, or the [0] access throws.
			Picklist xCtl;

			xCtl = xObj as Picklist;
			if (xCtl != null)
			{
				Geometry = TalroVel.MiForms.Geometry.Clone(xCtl.Geometry);
				// The highlight rectangle is rebuilt from the newly cloned geometry's position and
				// size.
				_HighlightRectangle.Location.X = Position.X;
				_HighlightRectangle.Location.Y = Position.Y;
				_HighlightRectangle.Size.Width = Size.Width;
				_HighlightRectangle.Size.Height = Size.Height;
				m_nTabOrder = xCtl.TabOrder;
				m_strDescription = xCtl.Description;
				m_strCaption = xCtl.Caption;
				m_nTTL = xCtl.TTL;
				m_bKeepAlive = xCtl.KeepAlive;
				if(m_xDataPaths.Count > 0)
				{
					DataPath dp = (DataPath)m_xDataPaths[0];
					DataPath dpn = (DataPath)xCtl.m_xDataPaths[0];
					dp.MergeFrom(dpn);
				}
				WebLayout.CaptionDisplay = xCtl.WebLayout.CaptionDisplay;
				WebLayout.DescriptionDisplay = xCtl.WebLayout.DescriptionDisplay;
				WebLayout.WebDescription = xCtl.WebLayout.WebDescription;
				WebLayout.WebGroup = xCtl.WebLayout.WebGroup;
				m_xData = ParentForm.MergeAndSortData(m_xData, xCtl.Data);
				m_xInkData = ParentForm.MergeAndSortInkData(m_xInkData, xCtl.InkData);
			}
		}


		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// Base attributes first; if they fail, nothing more is written. The mergeable version
			// leaves out required, layout, caption, web display, TTL and keep-alive. Font, color
			// and filter settings are written in both versions.
			bool bRetVal = true;

			bRetVal = base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if(!bRetVal)
			{
				return bRetVal;
			}
			if(!bMergeableVersion)
			{
				xXMLWriter.WriteAttributeString("REQUIRED", XMLBuilder.BoolToYesNo(Required));
				xXMLWriter.WriteAttributeString("POSITION", this.Geometry.Position);
				xXMLWriter.WriteAttributeString("SIZE", this.Geometry.Size);
				xXMLWriter.WriteAttributeString("TAB_ORDER", m_nTabOrder.ToString());
				xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
				xXMLWriter.WriteAttributeString("CAPTION", m_strCaption);
                xXMLWriter.WriteAttributeString("WEBGROUP", WebLayout.WebGroup);
				xXMLWriter.WriteAttributeString("WEBDESCRIPTION", WebLayout.WebDescription);
				// Display values other than the two listed write no attribute at all.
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
				xXMLWriter.WriteAttributeString("TTL", m_nTTL.ToString());
				xXMLWriter.WriteAttributeString("KEEP_ALIVE", XMLBuilder.BoolToYesNo(m_bKeepAlive));
			}
			xXMLWriter.WriteAttributeString("TYPEFACE", _Font.Name);
			// The size is truncated to whole points, so 10.5pt is written as "10".
			xXMLWriter.WriteAttributeString("TYPESIZE", ((uint)_Font.SizeInPoints).ToString());
			// Written as decimal "R,G,B" with alpha dropped; AddAttribute reads it back with full
			// opacity.
			xXMLWriter.WriteAttributeString("COLOR", _ForeColor.R + "," + _ForeColor.G + "," + _ForeColor.B);
            xXMLWriter.WriteAttributeString("BOLD", XMLBuilder.BoolToYesNo(_Font.Bold));
            xXMLWriter.WriteAttributeString("ITALICS", XMLBuilder.BoolToYesNo(_Font.Italic));
            xXMLWriter.WriteAttributeString("STRIKE", XMLBuilder.BoolToYesNo(_Font.Strikeout));
            xXMLWriter.WriteAttributeString("UNDERLINE", XMLBuilder.BoolToYesNo(_Font.Underline));
			xXMLWriter.WriteAttributeString("ENABLE_FREE_TEXT", XMLBuilder.BoolToYesNo(EnableFreeText));
			xXMLWriter.WriteAttributeString("ENABLE_FILTER", XMLBuilder.BoolToYesNo(EnableFilter));
            // A strategy other than the two named ones is written as an empty string, which
            // AddAttribute reads back as MatchAnywhere.
            xXMLWriter.WriteAttributeString("FILTER_STRATEGY", FilterStrategy == PicklistFilterStrategy.MatchFromStart ? "MATCH_FROM_START" :
                                                                                                        FilterStrategy == PicklistFilterStrategy.MatchAnywhere ? "MATCH_ANYWHERE" :
                                                                                                        "");
			return bRetVal;
		}

		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// Writes base children, then each tuple, then each data path; after the first false
			// result no further BuildXML calls are made, and false is returned.
			bool bRetVal = true;

			bRetVal = base.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			if(bRetVal)
			{
				foreach(PicklistValueTuple tpvt in m_xValueTuples)
				{
					if(bRetVal == true)
					{
						bRetVal = tpvt.BuildXML(ref xXMLWriter, bMergeableVersion);
					}
				}
			}
			if(bRetVal)
			{
				foreach(DataPath dp in m_xDataPaths)
				{
					if(bRetVal == true)
					{
						bRetVal = dp.BuildXML(ref xXMLWriter, bMergeableVersion);
					}
				}
			}
			return bRetVal;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// An excluded control writes nothing and still reports success.
			bool bRetVal = true;

			if(!_IncludeInXML)
			{
				return bRetVal;
			}

			xXMLWriter.WriteStartElement("PICKLIST");
			bRetVal = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if(bRetVal)
			{
				bRetVal = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			}
			// The end element is written even after a failure so the writer's element nesting
			// stays balanced.
			xXMLWriter.WriteEndElement();
			return bRetVal;
		}

		internal override bool AddAttribute(ref string strName, string strValue)
		{
			// Returns true if the base or one of these names handled the attribute, and false for
			// an unknown name. Names here are matched case-sensitively, unlike CreateChild.
			if(!base.AddAttribute(ref strName, strValue))
			{
				if (strName == "TTL")
				{
					// Non-numeric or negative text such as "-1" makes Convert.ToUInt32 throw
					// FormatException or OverflowException, which propagates to the caller.
					m_nTTL = Convert.ToUInt32(strValue);
				}
				else if (strName == "KEEP_ALIVE")
				{
					m_bKeepAlive = XMLParser.YesNoToBool(strValue);
				}
				else if (strName == "TYPEFACE")
				{
					_strTypeFace = strValue;
				}
				else if (strName == "TYPESIZE")
				{
					_nTypeSize = Convert.ToInt32(strValue);
				}
				else if (strName == "COLOR")
				{
					Color c = new Color();
					c.SetFromString(strValue);
					// FromArgb with three arguments gives full alpha; a component outside 0..255
					// makes it throw ArgumentException.
					_ForeColor = System.Drawing.Color.FromArgb((int)c.Red, (int)c.Green, (int)c.Blue);
				}
				else if (strName == "BOLD")
				{
					_Bold = XMLParser.YesNoToBool(strValue);
				}
				else if (strName == "ITALICS")
				{
					_Italics = XMLParser.YesNoToBool(strValue);
				}
				else if (strName == "STRIKE")
				{
					_Strike = XMLParser.YesNoToBool(strValue);
				}
				else if (strName == "UNDERLINE")
				{
					_Underline = XMLParser.YesNoToBool(strValue);
				}
				else if (strName == "ENABLE_FREE_TEXT")
				{
					EnableFreeText = XMLParser.YesNoToBool(strValue);
				}
				else if (strName == "ENABLE_FILTER")
				{
					EnableFilter = XMLParser.YesNoToBool(strValue);
				}
				else if (strName == "FILTER_STRATEGY")
				{
					// Any value other than MATCH_FROM_START (ignoring case), including the empty
					// string, becomes MatchAnywhere.
					FilterStrategy = string.Compare(strValue, "MATCH_FROM_START", StringComparison.OrdinalIgnoreCase) == 0 ? PicklistFilterStrategy.MatchFromStart :
                                                                                                                          PicklistFilterStrategy.MatchAnywhere;
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		internal override FormObject CreateChild(string strObjectType)
		{
			// Child element names are compared ignoring case; unknown names are left to the base
			// class.
			if (string.Compare(strObjectType, "PICKLIST_VALUETUPLE", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return new PicklistValueTuple();
			}
			else if (string.Compare(strObjectType, "DATAPATH", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return new DataPath();
			}
			return base.CreateChild(strObjectType);
		}

		internal override bool AddObject(FormObject xObj)
		{
			// Tuples must be exactly PicklistValueTuple, while DataPath subclasses are accepted.
			// Data paths are appended in document order, so the first one read becomes the one
			// used for column mapping.
			if (!base.AddObject(xObj))
			{
                Type t = xObj.GetType();
                if (t == typeof(PicklistValueTuple))
                {
                    m_xValueTuples.Add((PicklistValueTuple)xObj);
                }
                else if ((t == typeof(DataPath)) || ((t.IsSubclassOf(typeof(DataPath))) == true))
				{
					m_xDataPaths.Add((DataPath)xObj);
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Runs after all attributes and children are read. It builds the font only when both a
		/// positive size and a typeface were given; a construction failure is logged and the Arial
		/// 12 default stays. It then sets _ValueIndex to the first row whose column 0 (not
		/// GetTupleOffset) equals Value. A row with no items throws ArgumentOutOfRangeException
		/// there, and with no match the index keeps its prior value.
		/// </summary>
		internal override FormObject FinishObject()
		{
			//This is our place to do some checking and correcting. We
			//Know now that all (if any) attributes and children are
			//set. Here is the best (only?) place to check our values.
			//
			//One key thing all objects should handle are the required attributes.
			//These are attributes that can't be NULL.
			System.Drawing.FontStyle nFont;
			if(_nTypeSize > 0 && string.IsNullOrEmpty(_strTypeFace) == false)
			{
				nFont = System.Drawing.FontStyle.Regular;
				if(_Bold)
				{
					nFont |= System.Drawing.FontStyle.Bold;
				}
                if (_Italics)
                {
                    nFont |= System.Drawing.FontStyle.Italic;
                }
				if(_Strike)
				{
					nFont |= System.Drawing.FontStyle.Strikeout;
				}
                if(_Underline)
                {
                    nFont |= System.Drawing.FontStyle.Underline;
                }
				try
				{
					// Going through the Font setter also resets RenderFont and raises
					// PropertyChanged and a redraw.
					Font = new System.Drawing.Font(_strTypeFace, (float)_nTypeSize, nFont);
				}
				catch(Exception xc)
				{
					Globals.LogException(xc);
				}

			}

			// Starts at -1 and increments before comparing, so on a match i equals the row
			// position.
			int i = -1;
            if (Value != "")
			{
				foreach(PicklistValueTuple tpvt in ValueTuples)
				{
					i++;
					PicklistValueTupleItem tpvti = (PicklistValueTupleItem)tpvt.Tuple[0];
					if(tpvti.Value == this.Value)
					{
						_ValueIndex = i;
						break;
					}
				}
            }
            
			return this;
		}

		//Combobox Properties
		private System.Drawing.Color _BackColor = System.Drawing.SystemColors.Window;
		private System.Drawing.Color _ForeColor = System.Drawing.SystemColors.WindowText;
		/// <summary>
		/// The font and render font are separate instances because Close disposes each of them.
		/// </summary>
		private System.Drawing.Font _Font = new System.Drawing.Font("Arial", 12);
		private System.Drawing.Font _RenderFont = new System.Drawing.Font("Arial", 12);
		private System.Drawing.Color _RenderColor = System.Drawing.SystemColors.WindowText;
		/// <summary>
		/// -1 means no row is selected.
		/// </summary>
		private int _ValueIndex = -1;

		public System.Drawing.Color BackColor
		{
			get
			{
				return _BackColor;
			}
			set
			{
				_BackColor = value;
				if (ControlNeedsRedraw != null)
				{
					ControlNeedsRedraw(this, null);
				}
			}
		}

		/// <summary>
		/// Setting ForeColor also resets RenderColor, while RenderColor can be changed alone, so
		/// drawing may use a different color than the one serialized as COLOR.
		/// </summary>
		public System.Drawing.Color ForeColor
		{
			get
			{
				return _ForeColor;
			}
			set
			{
				_RenderColor = value;
				_ForeColor = value;
				if (ControlNeedsRedraw != null)
				{
					ControlNeedsRedraw(this, null);
				}
			}
		}

		public System.Drawing.Font Font
		{
			get
			{
				return _Font;
			}
			set
			{
                // Stores a copy built from name, size and style, so the caller may dispose its own
                // font; a null value throws NullReferenceException.
                _Font = new System.Drawing.Font(value.Name, value.Size, value.Style);
				RenderFont = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, null);
                }
                if (ControlNeedsRedraw != null)
                {
                    ControlNeedsRedraw(this, null);
                }
			}
		}
        public System.Drawing.Font RenderFont
        {
            get
            {
                return _RenderFont;
            }
            set
            {
                // Also stored as a copy; unlike Font, this setter raises no events.
                _RenderFont = new System.Drawing.Font(value.Name, value.Size, value.Style);
            }
        }

		public System.Drawing.Color RenderColor
		{
			get
			{
				return _RenderColor;
			}
			set
			{
				_RenderColor = value;
			}
		}

		public uint TTL
		{
			get
			{
				return m_nTTL;
			}
			internal set
			{
				m_nTTL = value;
			}
		}

		public bool KeepAlive
		{
			get
			{
				return m_bKeepAlive;
			}
			internal set
			{
				m_bKeepAlive = value;
			}
		}

        /// <summary>
        /// Returns detached tuples whose Tuple lists hold each item's Value string instead of item
        /// objects; changing them does not affect this control's rows.
        /// </summary>
        public System.Collections.ArrayList ValueTuplesAsStrings
		{
			get
			{
				System.Collections.ArrayList retval = new System.Collections.ArrayList();
				foreach(PicklistValueTuple pvt in m_xValueTuples)
				{
					PicklistValueTuple newTuple = new PicklistValueTuple();
					newTuple.Parent = this;
					newTuple.ParentForm = ParentForm;
                    foreach (PicklistValueTupleItem val in pvt.Tuple)
                    {
						newTuple.Tuple.Add(val.Value);
                    }
					retval.Add(newTuple);
				}
				return retval;
			}
		}

		public System.Collections.ArrayList ValueTuples
		{
			get
            {
                // A read-only wrapper over the live list: it sees later AddTupleItems calls, but
                // not a list replaced by ClearItems or ValueTuples_RW.
                return System.Collections.ArrayList.ReadOnly(m_xValueTuples);
			}
		}

        internal System.Collections.ArrayList ValueTuples_RW
        {
            get
            {
                return m_xValueTuples;
            }
            // Replaces the whole row list directly, with no redraw, reparenting or index
            // adjustment.
            set
            {
                m_xValueTuples = value;
            }
        }

		public ArrayList DataPaths
		{
			get
			{
				return System.Collections.ArrayList.ReadOnly(m_xDataPaths);
			}
		}

		internal void ClearDataPaths()
		{
            m_xDataPaths.Clear();
		}

		/// <summary>
		/// Appends only; mapping reads just the first path, so later paths are merely serialized
		/// and closed.
		/// </summary>
		internal void AddDataPath(DataPath dp)
		{
			m_xDataPaths.Add(dp);
		}

		public int ValueIndex
		{
			get
			{
				return _ValueIndex;
			}
			// Stores the raw index without touching data or events; SetValueByIndex is the path
			// that records data and notifies.
			set
			{
				_ValueIndex = value;
			}
		}

        /// <summary>
        /// Round-tripped through the ENABLE_FREE_TEXT, ENABLE_FILTER and FILTER_STRATEGY
        /// attributes.
        /// </summary>
        public bool EnableFreeText
        {
            get;
            set;
        }

        public bool EnableFilter
        {
            get;
            set;
        }

        public PicklistFilterStrategy FilterStrategy
        {
            get;
            set;
        }

        /// <summary>
        /// Every event in this class is raised with null EventArgs.
        /// </summary>
        internal override event System.EventHandler DataChanged;

        internal event System.EventHandler ItemsChanged;

        internal override event System.EventHandler LockChanged;

        internal override event System.EventHandler ControlNeedsRedraw;

        internal override event System.EventHandler HighlightChanged;

        internal event System.EventHandler PropertyChanged;

        internal override Rect HighlightRectangle
        {
            get
            {
                return base.HighlightRectangle;
            }
            set
            {
                base.HighlightRectangle = value;
                // Notifications fire only while the control is highlighted and _bHighlightChange
                // is set; otherwise the new value is stored silently.
                if ((_bHighlight == true) && (_bHighlightChange == true))
                {
                    if (this.ControlNeedsRedraw != null)
                    {
                        this.ControlNeedsRedraw(this, null);
                    }
                    if (this.HighlightChanged != null)
                    {
                        this.HighlightChanged(this, null);
                    }
                }
            }
        }

        public override System.Drawing.Color HighlightColor
        {
            get
            {
                return base.HighlightColor;
            }
            set
            {
                base.HighlightColor = value;
                if ((_bHighlight == true) && (_bHighlightChange == true))
                {
                    if (this.ControlNeedsRedraw != null)
                    {
                        this.ControlNeedsRedraw(this, null);
                    }
                    if (this.HighlightChanged != null)
                    {
                        this.HighlightChanged(this, null);
                    }
                }
            }
        }

        public override System.Drawing.Color HighlightRectangleColor
        {
            get
            {
                return base.HighlightRectangleColor;
            }
            set
            {
                base.HighlightRectangleColor = value;
                if ((_bHighlight == true) && (_bHighlightChange == true))
                {
                    if (this.ControlNeedsRedraw != null)
                    {
                        this.ControlNeedsRedraw(this, null);
                    }
                    if (this.HighlightChanged != null)
                    {
                        this.HighlightChanged(this, null);
                    }
                }
            }
        }

        public override bool Highlight
        {
            get
            {
                return base.Highlight;
            }
            set
            {
                // Redraw and HighlightChanged fire only on an actual change of state.
                if (base.Highlight != value)
                {
                    base.Highlight = value;
                    if (this.ControlNeedsRedraw != null)
                    {
                        this.ControlNeedsRedraw(this, null);
                    }
                    if (this.HighlightChanged != null)
                    {
                        this.HighlightChanged(this, null);
                    }
                }
            }
        }

        public override bool Locked
        {
            get
            {
                return base.Locked;
            }
            set
            {
                // LockChanged and the redraw fire only when the lock state really changes.
                if (base.Locked != value)
                {
                    base.Locked = value;
                    if (this.ControlNeedsRedraw != null)
                    {
                        this.ControlNeedsRedraw(this, null);
                    }
                    if (this.LockChanged != null)
                    {
                        this.LockChanged(this, null);
                    }
                }
            }
        }
    }
}
