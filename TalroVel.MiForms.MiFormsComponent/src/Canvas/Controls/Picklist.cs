using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalroVel.MiForms.Canvas.Controls
{
    /// <summary>
    /// Canvas view of a picklist as a drop-down list of the rows' display values. Picking a row sets
    /// the field's value by index; with free text allowed, typed text is recorded when the box is
    /// left.
    /// </summary>
    class Picklist : CanvasFormControl
    {
        private ComboBox _Combo;
        /// <summary>
        /// Set while Redraw fills the list, so the selection it makes is not taken as the user's.
        /// </summary>
        private bool _bUpdating;

        internal override void Redraw()
        {
            if (AllowRedraw())
            {
                TalroVel.MiForms.Picklist control = (TalroVel.MiForms.Picklist)FormControl;
                _bUpdating = true;
                try
                {
                    if (_Combo == null)
                    {
                        _Combo = new ComboBox();
                        _Combo.IsTabStop = false;
                        _Combo.SelectionChanged += new SelectionChangedEventHandler(_Combo_SelectionChanged);
                        _Combo.DropDownOpened += new EventHandler(_Combo_DropDownOpened);
                        _Combo.DropDownClosed += new EventHandler(_Combo_DropDownClosed);
                        _Combo.GotFocus += new RoutedEventHandler(_Combo_GotFocus);
                        _Combo.LostFocus += new RoutedEventHandler(_Combo_LostFocus);
                        CanvasItem.ParentCanvas.AddControlElement(_Combo);
                    }
                    PlaceOverField(_Combo);
                    _Combo.Background = new SolidColorBrush(Canvas.DrawingColorToMediaColor(control.BackColor));
                    _Combo.Foreground = new SolidColorBrush(Canvas.DrawingColorToMediaColor(control.ForeColor));
                    SetMediaFontFromDrawingFont(_Combo, control.Font, CanvasItem.WidthRatio * 2.54 / 72);
                    _Combo.IsEditable = control.EnableFreeText;
                    _Combo.IsEnabled = !control.Locked;

                    _Combo.Items.Clear();
                    // The display column is the field's own column of the first data path; without
                    // a data path the first column is shown.
                    int nOffset = control.DataPaths.Count > 0 ? control.GetTupleOffset() : 0;
                    foreach (PicklistValueTuple tuple in control.ValueTuples)
                    {
                        string strItem = "";
                        if (nOffset < tuple.Tuple.Count)
                        {
                            PicklistValueTupleItem item = tuple.Tuple[nOffset] as PicklistValueTupleItem;
                            if (item != null)
                                strItem = item.Value;
                        }
                        _Combo.Items.Add(strItem);
                    }
                    if (control.ValueIndex >= 0 && control.ValueIndex < _Combo.Items.Count)
                        _Combo.SelectedIndex = control.ValueIndex;
                    else
                        _Combo.SelectedIndex = -1;
                    if (_Combo.IsEditable)
                        _Combo.Text = control.Value;
                }
                finally
                {
                    _bUpdating = false;
                }
            }
            base.Redraw();
        }

        void _Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_bUpdating)
                return;
            TalroVel.MiForms.Picklist control = (TalroVel.MiForms.Picklist)FormControl;
            if (_Combo.SelectedIndex != control.ValueIndex)
                control.SetValueByIndex(_Combo.SelectedIndex);
        }

        /// <summary>
        /// The canvas closes an open list before it redraws.
        /// </summary>
        void _Combo_DropDownOpened(object sender, EventArgs e)
        {
            CanvasItem.ParentCanvas.PoppedCombo = _Combo;
        }

        void _Combo_DropDownClosed(object sender, EventArgs e)
        {
            CanvasItem.ParentCanvas.PoppedCombo = null;
        }

        void _Combo_GotFocus(object sender, RoutedEventArgs e)
        {
            TakeFocus();
        }

        /// <summary>
        /// Typed free text is recorded as keyboard data when the box is left, and only when it
        /// differs from the value.
        /// </summary>
        void _Combo_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_Combo == null || !_Combo.IsEditable)
                return;
            TalroVel.MiForms.Picklist control = (TalroVel.MiForms.Picklist)FormControl;
            if (_Combo.SelectedIndex == -1 && _Combo.Text.Trim() != control.Value)
            {
                Data xData = control.ParentForm.CreateData();
                xData.Value = _Combo.Text.Trim();
                xData.EntryMode = DataEntryMode.Keyboard;
                control.SetCurrentData(xData);
            }
        }

        internal override bool Focused()
        {
            if (_Combo != null)
                _Combo.Focus();
            return true;
        }

        internal override void RemoveDrawingElements()
        {
            if (_Combo != null)
            {
                CanvasItem.ParentCanvas.RemoveControlElement(_Combo);
                _Combo = null;
            }
            base.RemoveDrawingElements();
        }
    }
}
