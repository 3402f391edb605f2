using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalroVel.MiForms.Canvas.Controls
{
    /// <summary>
    /// Canvas view of a constrained text field: each box shows its character, coloured by
    /// recognition confidence, and the field's ink according to the canvas render mode.
    /// </summary>
    class CTextField : CanvasInkableControl
    {
        /// <summary>
        /// Shared by every field; the component sets them for all forms at once.
        /// </summary>
        internal static System.Windows.Media.Color HighConfidenceCTextColor = Colors.Black;
        internal static System.Windows.Media.Color LowConfidenceCTextColor = Colors.Red;

        private readonly List<TextBlock> _Texts = new List<TextBlock>();

        internal override void Redraw()
        {
            if (AllowRedraw())
            {
                TalroVel.MiForms.CTextField control = (TalroVel.MiForms.CTextField)FormControl;
                // Text and ink are rebuilt from the form data on every redraw.
                RemoveTexts();
                ClearInk();

                switch (CanvasItem.ParentCanvas._RenderType)
                {
                    case RenderType.FieldValues:
                        if (control.ParentForm.DisplayCTextRecoValues)
                        {
                            foreach (CTextBox xBox in control.Boxes)
                            {
                                if (!String.IsNullOrEmpty(xBox.Value))
                                {
                                    AddText(xBox);
                                }
                            }
                        }
                        if (control.InkVisibleOnScreen)
                        {
                            foreach (CTextBox xBox in control.Boxes)
                            {
                                DrawInk(xBox.InkData);
                            }
                        }
                        break;
                    case RenderType.CleanInk:
                        // Only the newest clean entry of each box is drawn.
                        foreach (CTextBox xBox in control.Boxes)
                        {
                            ArrayList xClean = xBox.CleanInkData;
                            if (xClean.Count > 0)
                            {
                                DrawInk(new ArrayList() { xClean[xClean.Count - 1] });
                            }
                        }
                        break;
                    default:
                        foreach (CTextBox xBox in control.Boxes)
                        {
                            DrawInk(xBox.InkData);
                        }
                        break;
                }
            }
            base.Redraw();
        }

        /// <summary>
        /// A box's value is drawn centred in the box at 60% of its height. Ink values below the
        /// form's recognition threshold take the low-confidence colour; values entered any other way
        /// always take the normal colour.
        /// </summary>
        private void AddText(CTextBox xBox)
        {
            TextBlock text = new TextBlock();
            text.Text = xBox.Value;
            text.TextAlignment = TextAlignment.Center;
            text.Width = xBox.Size.Width * CanvasItem.WidthRatio;
            text.Height = xBox.Size.Height * CanvasItem.HeightRatio;
            text.FontSize = Math.Max(text.Height * 0.6, 1);
            text.Margin = new Thickness(xBox.Position.X * CanvasItem.WidthRatio, xBox.Position.Y * CanvasItem.HeightRatio + text.Height * 0.2, 0, 0);
            text.IsHitTestVisible = false;
            Data xData = xBox.CurrentData;
            if (xData != null && xData.EntryMode == DataEntryMode.Ink && xData.RecoConfidence < xBox.ParentForm.RecognitionThreshold)
                text.Foreground = new SolidColorBrush(LowConfidenceCTextColor);
            else
                text.Foreground = new SolidColorBrush(HighConfidenceCTextColor);
            CanvasItem.ParentCanvas.AddDrawingElement(text);
            _Texts.Add(text);
        }

        private void RemoveTexts()
        {
            foreach (TextBlock text in _Texts)
            {
                CanvasItem.ParentCanvas.RemoveDrawingElement(text);
            }
            _Texts.Clear();
        }

        internal override void RemoveDrawingElements()
        {
            RemoveTexts();
            base.RemoveDrawingElements();
        }
    }
}
