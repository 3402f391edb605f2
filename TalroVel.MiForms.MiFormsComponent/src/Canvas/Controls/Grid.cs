/*
 * Shows a grid field as a WPF DataGrid bound to the default view of the field's DataTable. Redraw
 * builds the grid once and wires its events. On every call it then places the grid over the field
 * and applies editability, colours, alternating rows and font from the grid properties. It rebinds
 * only when the view object changes, and mirrors the field's selected row. The _bUpdating flag is
 * held for all of that work, so the selection handler ignores changes Redraw makes. User
 * selections go to SelectedRowIndex, committed row edits are written back as RawValue, and focus
 * on the grid makes the field take focus.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalroVel.MiForms.Canvas.Controls
{
    /// <summary>
    /// Canvas view of a grid field as a DataGrid over the field's table, laid out by the grid's
    /// properties. Selecting a row sets the field's selected row; an edited row is stored back as
    /// the field's value.
    /// </summary>
    class Grid : CanvasFormControl
    {
        /// <summary>
        /// Created on the first allowed redraw; kept until RemoveDrawingElements takes it off the
        /// canvas and nulls it.
        /// </summary>
        private DataGrid _DataGrid;
        /// <summary>
        /// Set while Redraw fills the grid, so the selection it makes is not taken as the user's.
        /// </summary>
        private bool _bUpdating;

        internal override void Redraw()
        {
            if (AllowRedraw())
            {
                TalroVel.MiForms.Grid control = (TalroVel.MiForms.Grid)FormControl;
                GridProperties xProps = control.Properties;
                _bUpdating = true;
                // The finally clears _bUpdating even if a property read or the binding throws, so
                // later user selections are still handled.
                try
                {
                    if (_DataGrid == null)
                    {
                        _DataGrid = new DataGrid();
                        _DataGrid.IsTabStop = false;
                        _DataGrid.SelectionMode = DataGridSelectionMode.Single;
                        _DataGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
                        _DataGrid.AutoGeneratingColumn += new EventHandler<DataGridAutoGeneratingColumnEventArgs>(_DataGrid_AutoGeneratingColumn);
                        _DataGrid.SelectionChanged += new SelectionChangedEventHandler(_DataGrid_SelectionChanged);
                        _DataGrid.RowEditEnding += new EventHandler<DataGridRowEditEndingEventArgs>(_DataGrid_RowEditEnding);
                        _DataGrid.GotFocus += new RoutedEventHandler(_DataGrid_GotFocus);
                        CanvasItem.ParentCanvas.AddControlElement(_DataGrid);
                    }
                    PlaceOverField(_DataGrid);

                    // A locked field is read-only whatever the properties say; adding and deleting
                    // rows also need the grid to be editable.
                    bool bEditable = xProps.Editable && !control.Locked;
                    _DataGrid.IsReadOnly = !bEditable;
                    _DataGrid.CanUserAddRows = bEditable && xProps.AllowAdd;
                    _DataGrid.CanUserDeleteRows = bEditable && xProps.AllowDelete;
                    _DataGrid.CanUserSortColumns = xProps.Sortable;
                    _DataGrid.Background = new SolidColorBrush(Canvas.DrawingColorToMediaColor(xProps.BackgroundColor));
                    _DataGrid.RowBackground = new SolidColorBrush(Canvas.DrawingColorToMediaColor(xProps.RowBackgroundColor));
                    _DataGrid.Foreground = new SolidColorBrush(Canvas.DrawingColorToMediaColor(xProps.RowTextColor));
                    // Replacing the system highlight brush in the grid's own resources is what
                    // colours the selected row.
                    _DataGrid.Resources[SystemColors.HighlightBrushKey] = new SolidColorBrush(Canvas.DrawingColorToMediaColor(xProps.SelectedRowBackgroundColor));
                    if (xProps.UseAltRows)
                    {
                        // A count of 2 gives every second row the alternating background;
                        // otherwise the count is 0 and the brush is cleared.
                        _DataGrid.AlternationCount = 2;
                        _DataGrid.AlternatingRowBackground = new SolidColorBrush(Canvas.DrawingColorToMediaColor(xProps.AltRowBackgroundColor));
                    }
                    else
                    {
                        _DataGrid.AlternationCount = 0;
                        _DataGrid.AlternatingRowBackground = null;
                    }
                    SetMediaFontFromDrawingFont(_DataGrid, xProps.RowFontFace, xProps.RowFontSize, xProps.RowFontBold, xProps.RowFontItalic, CanvasItem.WidthRatio * 2.54 / 72);

                    DataTable xTable = control.RawValue as DataTable;
                    DataView xView = xTable != null ? xTable.DefaultView : null;
                    // Assigning ItemsSource rebuilds the columns and resets the selection, so it
                    // happens only for a different view object; a RawValue that is not a DataTable
                    // leaves the grid unbound.
                    if (!ReferenceEquals(_DataGrid.ItemsSource, xView))
                        _DataGrid.ItemsSource = xView;
                    // The stored index is used only if it falls inside the view; e.g. index 5 with
                    // 3 rows clears the selection to -1.
                    if (xView != null && control.SelectedRowIndex >= 0 && control.SelectedRowIndex < xView.Count)
                        _DataGrid.SelectedIndex = control.SelectedRowIndex;
                    else
                        _DataGrid.SelectedIndex = -1;
                }
                finally
                {
                    _bUpdating = false;
                }
            }
            base.Redraw();
        }

        /// <summary>
        /// Columns the grid's properties mark as hidden are not shown.
        /// </summary>
        void _DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            TalroVel.MiForms.Grid control = (TalroVel.MiForms.Grid)FormControl;
            // Columns with no property entry, or with one marked visible, are generated as usual.
            GridColumnProperty xColumn = control.Properties.GetColumnProperty(e.PropertyName);
            if (xColumn != null && !xColumn.Visible)
                e.Cancel = true;
        }

        void _DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections made by Redraw, or while the canvas's IgnoreGridSelect flag is set, do
            // not reach the field.
            if (_bUpdating || CanvasItem.ParentCanvas.IgnoreGridSelect)
                return;
            TalroVel.MiForms.Grid control = (TalroVel.MiForms.Grid)FormControl;
            // Only a real data row updates the field; the new-row placeholder shown when adding is
            // allowed is not a DataRowView. An unchanged index is not written again.
            if (_DataGrid.SelectedIndex != control.SelectedRowIndex && _DataGrid.SelectedItem is DataRowView)
                control.SelectedRowIndex = _DataGrid.SelectedIndex;
        }

        /// <summary>
        /// The table is edited in place; once the row's edit is committed the table is stored
        /// again as the field's value, which records the change.
        /// </summary>
        void _DataGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // Cancelled edits leave the field untouched.
            if (e.EditAction != DataGridEditAction.Commit)
                return;
            TalroVel.MiForms.Grid control = (TalroVel.MiForms.Grid)FormControl;
            // The write is queued at background priority so it runs after the DataGrid finishes
            // committing the row into the table. The grid is checked again because
            // RemoveDrawingElements may have nulled it by then.
            _DataGrid.Dispatcher.BeginInvoke(new Action(() =>
            {
                DataView xView = _DataGrid != null ? _DataGrid.ItemsSource as DataView : null;
                if (xView != null)
                    control.RawValue = xView.Table;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        void _DataGrid_GotFocus(object sender, RoutedEventArgs e)
        {
            // While the canvas's IgnoreGridFocus flag is set, focus arriving at the grid does not
            // make the field take focus.
            if (CanvasItem.ParentCanvas.IgnoreGridFocus)
                return;
            TakeFocus();
        }

        internal override bool Focused()
        {
            // Keyboard focus moves into the grid when one exists; true is returned either way.
            if (_DataGrid != null)
                _DataGrid.Focus();
            return true;
        }

        internal override void RemoveDrawingElements()
        {
            if (_DataGrid != null)
            {
                CanvasItem.ParentCanvas.RemoveControlElement(_DataGrid);
                // With the field nulled, the next Redraw builds and wires a new grid.
                _DataGrid = null;
            }
            base.RemoveDrawingElements();
        }
    }
}
