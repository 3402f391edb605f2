/*
 * Draws a group's check boxes on the canvas: CheckBoxGroup builds one CheckBox per model box on
 * Create, then passes Redraw and RemoveDrawingElements to each child before its own base call. A
 * box whose value equals its design value is shown as an ellipse filled with one static radial
 * brush that every box shares. Its ink is drawn according to the parent canvas's render type.
 * Changing CheckboxColor rebuilds that brush and redraws the whole canvas.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace TalroVel.MiForms.Canvas.Controls
{
    class CheckBoxGroup:CanvasFormControl
    {
        private readonly List<CheckBox> _Boxes = new List<CheckBox>();
        /// <summary>
        /// Shared by every CheckBox ellipse; it is built by the first group constructed or rebuilt
        /// when the color changes.
        /// </summary>
        internal static Brush CheckboxBrush;
        private static System.Windows.Media.Color _CheckboxColor = Colors.Blue;
        internal static System.Windows.Media.Color CheckboxColor
        {
            get { return _CheckboxColor; }
            // The brush is rebuilt before the canvas redraw, so that the redrawn ellipses pick up
            // the new color.
            set { _CheckboxColor = value;
                SetupCheckboxBrush();
                CanvasItem.ParentCanvas.Redraw();
            }
        }

        private static void SetupCheckboxBrush()
        {
            // Center and origin at (0.5, 0.5) with radii 0.5, relative to the ellipse's bounds, so
            // the gradient runs from the middle to the rim: the color's RGB at alpha 191 in the
            // center, fading to alpha 32 at the edge.
            CheckboxBrush = new RadialGradientBrush() { GradientOrigin = new System.Windows.Point(0.5, 0.5), Center = new System.Windows.Point(0.5, 0.5), RadiusX = 0.5, RadiusY = 0.5 };
            ((RadialGradientBrush)CheckboxBrush).GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(191, _CheckboxColor.R, _CheckboxColor.G, _CheckboxColor.B), 0));
            ((RadialGradientBrush)CheckboxBrush).GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(32, _CheckboxColor.R, _CheckboxColor.G, _CheckboxColor.B), 1));
        }

        internal CheckBoxGroup()
        {
            // Only the first group builds the brush; later groups reuse it until the color setter
            // replaces it.
            if (CheckboxBrush == null)
            {
                SetupCheckboxBrush();
            }
        }

        internal override void Redraw()
        {
            foreach (CheckBox mCheckbox in _Boxes)
            {
                mCheckbox.Redraw();
            }
            base.Redraw();
        }

        internal override void RemoveDrawingElements()
        {
            foreach (CheckBox mCheckbox in _Boxes)
            {
                mCheckbox.RemoveDrawingElements();
            }
            base.RemoveDrawingElements();
        }

        internal override void Create()
        {
            // When FormControl is not a CheckboxGroup the cast gives null, so no child boxes are
            // built, but base.Create still runs.
            CheckboxGroup mGroup = this.FormControl as CheckboxGroup;
            if (mGroup != null)
            {
                foreach (Checkbox mCheckbox in mGroup.Boxes)
                {
                    // Each model Checkbox gets its own canvas control, created before it is
                    // stored, so later Redraw and RemoveDrawingElements calls reach every box.
                    CheckBox mControl = new CheckBox();
                    mControl.FormControl = mCheckbox;
                    mControl.Create();
                    _Boxes.Add(mControl);
                }
            }
            base.Create();
        }
    }

    class CheckBox : CanvasInkableControl
    {
        private System.Windows.Shapes.Ellipse _Ellipse;

        internal override void Redraw()
        {
            if (AllowRedraw())
            {
                Checkbox mBox = (Checkbox)this.FormControl;
                // Old strokes are taken off the canvas and the list is emptied first, so repeated
                // redraws do not pile up strokes.
                foreach (var item in _Ink)
                {
                    item.RemoveDrawingElements();
                }
                _Ink.Clear();
                switch (CanvasItem.ParentCanvas._RenderType)
                {
                    case RenderType.FieldValues:
                        // A box counts as checked when its value equals its design value under
                        // ordinal comparison; a null or empty design value never draws the
                        // ellipse.
                        if (String.Compare(mBox.Value, mBox.DesignValue, StringComparison.Ordinal)==0)
                        {
                            if (!string.IsNullOrEmpty(mBox.DesignValue))
                            {
                             // The ellipse is created and added to the canvas once, then reused
                             // and only repositioned on later redraws.
                             if (_Ellipse == null)
                            {
                                _Ellipse = new System.Windows.Shapes.Ellipse();
                                CanvasItem.ParentCanvas.AddDrawingElement(_Ellipse);
                            }
                            // Model coordinates are scaled by the canvas item's ratios: a position
                            // X of 100 with WidthRatio 0.5 gives a left margin of 50, and the size
                            // is scaled the same way.
                            Point UIPosition = new Point(this.FormControl.Position.X * CanvasItem.WidthRatio, this.FormControl.Position.Y * CanvasItem.HeightRatio);
                            Point UISize = new Point(this.FormControl.Size.Width * CanvasItem.WidthRatio, this.FormControl.Size.Height * CanvasItem.HeightRatio);
                            _Ellipse.Margin = new Thickness(UIPosition.X, UIPosition.Y, 0, 0);
                            _Ellipse.Width = UISize.X;
                            _Ellipse.Height = UISize.Y;
                            _Ellipse.Fill = CheckBoxGroup.CheckboxBrush;
                            // In field-values mode only the newest ink entry is drawn, and only
                            // when the box was filled in by ink.
                            if (mBox.CurrentData.EntryMode == DataEntryMode.Ink && mBox.InkData.Count > 0)
                            {
                                InkData newestInk = (InkData)mBox.InkData[mBox.InkData.Count - 1];
                                foreach (Stroke mStroke in newestInk.Strokes)
                                {
                                    CanvasInkStroke mCanvasStroke = new CanvasInkStroke();
                                    mCanvasStroke.MFStroke = mStroke;
                                    this._Ink.Add(mCanvasStroke);
                                    mCanvasStroke.Redraw();
                                }
                            }
                        }
                        }
                        else
                        {
                            // An unchecked box drops its ellipse from the canvas, so a later check
                            // creates and adds a new one.
                            if (_Ellipse != null)
                            {
                            CanvasItem.ParentCanvas.RemoveDrawingElement(_Ellipse);
                             _Ellipse=  null;
                            }                            
                        }
                        break;
                    case RenderType.CleanInk:
                        // Clean-ink mode draws every ink entry of a checked box and no ink for an
                        // unchecked one; string == is also an ordinal comparison.
                        if (mBox.Value == mBox.DesignValue)
                        {
                            foreach (InkData mData in mBox.InkData)
                            {
                                    foreach (Stroke mStroke in mData.Strokes)
                                    {
                                        CanvasInkStroke mCanvasStroke = new CanvasInkStroke();
                                        mCanvasStroke.MFStroke = mStroke;
                                        this._Ink.Add(mCanvasStroke);
                                        mCanvasStroke.Redraw();
                                    }
                            }
                        }
                        break;
                    case RenderType.AllInk:
                        // All-ink mode draws every stroke whatever the box's value, and does not
                        // create or remove the ellipse.
                        foreach (InkData mData in mBox.InkData)
                        {
                            foreach (Stroke mStroke in mData.Strokes)
                            {
                                CanvasInkStroke mCanvasStroke = new CanvasInkStroke();
                                mCanvasStroke.MFStroke = mStroke;
                                this._Ink.Add(mCanvasStroke);
                                mCanvasStroke.Redraw();
                            }
                        }
                        break;
                    // Other render types leave the box with no ink, and any existing ellipse
                    // stays.
                    default:
                        break;
                }
            }
            // Runs even when AllowRedraw refuses, after any ink has been drawn.
            base.Redraw();
        }

        internal override void RemoveDrawingElements()
        {
            // Nulling the ellipse makes the next redraw create and add a fresh one; the base call
            // then clears the ink.
            if (_Ellipse != null)
            {
                CanvasItem.ParentCanvas.RemoveDrawingElement(_Ellipse);
                _Ellipse = null;
            }
            base.RemoveDrawingElements();
        }
    }
}
