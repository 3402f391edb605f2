/*
 * Draws a visible form region as a highlight rectangle on the parent canvas and disables the
 * canvas control elements it overlaps. Redraw creates the rectangle on the first visible draw,
 * places and sizes it from the form control's position, size and the canvas ratios, and records
 * each overlapped element it disables. When the region is hidden, Redraw removes the rectangle and
 * re-enables exactly the recorded elements. RemoveDrawingElements drops only the rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Drawing = System.Drawing;
using Shapes = System.Windows.Shapes;
using System.Windows;
using Media = System.Windows.Media;

namespace TalroVel.MiForms.Canvas.Controls
{
    class Region : CanvasFormControl
    {
        #region fields

        /// <summary>
        /// Created on the first visible redraw and set back to null whenever it is removed from the
        /// canvas, so null means it is not on the canvas.
        /// </summary>
        private Shapes.Rectangle _Rect;
        /// <summary>
        /// Elements this region switched off; an element that was already disabled is never added,
        /// so this region never re-enables it.
        /// </summary>
        private List<FrameworkElement> _DisabledElements = new List<FrameworkElement>();

        #endregion
#region methods

        internal override void Redraw()
        {
            if (this.AllowRedraw())
            {
                MiForms.Region regControl = (MiForms.Region)this.FormControl;

                if (regControl.Visible)
                {
                    if (this._Rect == null)
                    {
                        this._Rect = new Shapes.Rectangle();

                        CanvasItem.ParentCanvas.AddControlElement(this._Rect);
                    }

                    // Page coordinates are scaled by the canvas ratios and offset by the page
                    // margin, e.g. Position.X 100 with WidthRatio 0.5 and a left margin of 20
                    // gives a left margin of 70.
                    this._Rect.Margin = new Thickness(this.FormControl.Position.X * CanvasItem.WidthRatio + CanvasItem.ParentCanvas.icPage.Margin.Left,
                                                    this.FormControl.Position.Y * CanvasItem.HeightRatio + CanvasItem.ParentCanvas.icPage.Margin.Top,
                                                    0, 0);
                    // Width is clipped to the part of the page image right of the region and
                    // floored at 0: Size.Width 300 at ratio 0.5 gives 150, but with imgPage.Width
                    // 400 and a scaled X of 300 it is cut to 100, and a region starting past the
                    // page edge gets 0.
                    this._Rect.Width = Math.Max(Math.Min(this.FormControl.Size.Width * CanvasItem.WidthRatio, CanvasItem.ParentCanvas.imgPage.Width - this.FormControl.Position.X * CanvasItem.WidthRatio), 0);
                    this._Rect.Height = Math.Max(Math.Min(this.FormControl.Size.Height * CanvasItem.HeightRatio, CanvasItem.ParentCanvas.imgPage.Height - this.FormControl.Position.Y * CanvasItem.HeightRatio), 0);
                    this._Rect.Stroke = new Media.SolidColorBrush(Canvas.DrawingColorToMediaColor(this.FormControl.HighlightRectangleColor));
                    this._Rect.Fill = new Media.SolidColorBrush(Canvas.DrawingColorToMediaColor(this.FormControl.HighlightColor));
                    // With hit testing off, the highlight itself takes no mouse input.
                    _Rect.IsHitTestVisible = false;

                    // Starts at index 1, so the element at index 0 of the control element list is
                    // not tested.
                    for (int i = 1; i < CanvasItem.ParentCanvas.ControlElements().Count; i++)
                    {
                        var control = (FrameworkElement)CanvasItem.ParentCanvas.ControlElements()[i];

                        //intersect the two rectangles.
                        //if intersecting it'll return the intersecting rectangle, if not intersecting it'll return an empty rectangle
                        var controlRect = new Drawing.RectangleF((float)control.Margin.Left, (float)control.Margin.Top, (float)control.Width, (float)control.Height);
                        var currRect = new Drawing.RectangleF((float)this._Rect.Margin.Left, (float)this._Rect.Margin.Top, (float)this._Rect.Width, (float)this._Rect.Height);
                        var intRect = Drawing.RectangleF.Intersect(currRect, controlRect);

                        // An overlap counts only when the intersection's X or Y is non-zero,
                        // because Intersect returns an empty rectangle at the origin when the two
                        // do not meet.
                        if (intRect.X != 0 || intRect.Y != 0) // test for empty rectangle (above)
                        {
                            if (control.IsEnabled)
                            {
                                // Recorded before disabling so the hidden branch can restore it.
                                _DisabledElements.Add(control);
                                control.IsEnabled = false;
                            }
                        }
                    }

                    // When the active form's focused control lies under a visible region, focus is
                    // cleared by passing null to SetFocus.
                    if (this.FormControl.ParentForm.LoadedForm.Component.ActiveForm != null &&
                        this.FormControl.ParentForm.LoadedForm.Component.ActiveForm.FocusControl != null &&
                        this.FormControl.ParentForm.LoadedForm.Component.ActiveForm.FocusControl.IsUnderVisibleRegion())
                    {
                        this.FormControl.ParentForm.LoadedForm.Component.SetFocus(null);
                    }
                }
                else
                {
                    if (this._Rect != null)
                    {
                        CanvasItem.ParentCanvas.RemoveControlElement(this._Rect);
                        this._Rect = null;
                    }
                    // The list is cleared after re-enabling, so a later hide re-enables only
                    // controls recorded since.
                    foreach (FrameworkElement element in _DisabledElements)
                    {
                        element.IsEnabled = true;
                    }
                    _DisabledElements.Clear();

                }
            }
        }

        /// <summary>
        /// Removes only the highlight rectangle; elements in _DisabledElements stay disabled until
        /// a hidden Redraw re-enables them.
        /// </summary>
        internal override void RemoveDrawingElements()
        {
            if (this._Rect != null)
            {
                CanvasItem.ParentCanvas.RemoveControlElement(this._Rect);
                this._Rect = null;
            }
        }

        #endregion
    }
}
