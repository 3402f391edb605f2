/*
 * Renders form pages to bitmaps. RenderPage picks a background image or a white page, then
 * DrawField paints each control onto the shared _Bitmap through _Graphics, choosing a per-type
 * renderer by the control's exact type for text, ink strokes, checkbox marks, images or highlight
 * boxes. Before drawing, most renderers copy the matching area of _BareBitmap back over the
 * control, which erases earlier drawing. RenderRegion, RenderField, CropRegion and CropField cut
 * rectangles from a rendered or supplied page bitmap. Convert_RealToDrawingPixel maps page
 * positions to pixels by their share of the page size. _Bitmap must be set before DrawField runs.
 */
using System;
using TalroVel.MiForms;
using TalroVel.CalreTo.Server;
using System.Text;
using System.IO;
using OrderedDict = System.Collections.Specialized.OrderedDictionary;
using System.Drawing;
using System.Collections;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;
using System.Drawing.Drawing2D;

namespace TalroVel.MiForms
{
  /// <summary>
  /// An engine instance keeps the target bitmap, its drawing surface, the render settings and
  /// reusable text buffers between calls, so one engine draws one page at a time. Deriving from
  /// MarshalByRefObject lets it be used by reference across application-domain boundaries.
  /// </summary>
  [Serializable]
  public class RenderEngine : MarshalByRefObject
  {
    //----------------------------------------------------------
    //                       PRIVATE DATA
    //----------------------------------------------------------

    const uint SRCCOPY = 0xCC0020;

    /// <summary>
    /// The page image that every renderer paints into; its pixel size drives the page-to-pixel
    /// mapping. RenderPage creates it and disposes it after returning a clone, so it is null
    /// between page renders unless a caller sets it through the Bitmap accessor.
    /// </summary>
    private Bitmap _Bitmap;
    /// <summary>
    /// Draws into _Bitmap, or into the region bitmap after QuickRenderCTextField. Renderers switch
    /// its PageUnit between Pixel and Millimeter, so each one sets the unit it needs before
    /// drawing.
    /// </summary>
    [NonSerialized]
    private Graphics _Graphics;

    /// <summary>
    /// Holds the per-control-type choices for CText, freeform, checkbox, region and page ink. It
    /// starts as the FieldValues preset, and the two setters below replace it with a new object
    /// rather than editing it.
    /// </summary>
    private RenderSettings _RenderSettings = new RenderSettings(RenderType.FieldValues);
    /// <summary>
    /// Remembers the last value given to Type; only the Type getter reads it, while rendering reads
    /// _RenderSettings.
    /// </summary>
    private RenderType _OldStyleRenderType;

    private Font _TextFont = new Font("Arial", 10);
    private System.Drawing.Color _TextColor = System.Drawing.Color.Black;
    /// <summary>
    /// Used for CText values whose ink recognition confidence is below the form threshold, and only
    /// when UseRecoConfidence is on.
    /// </summary>
    private System.Drawing.Color _LowConfTextColor = System.Drawing.Color.Red;
    /// <summary>
    /// Base colour of the gradient ellipse drawn for checked boxes; the centre uses it at alpha 192
    /// and the rim at alpha 25.
    /// </summary>
    private System.Drawing.Color _CheckboxHighlightColor = System.Drawing.Color.Blue;
    /// <summary>
    /// When set, CText values entered as ink and recognised below the form's threshold are drawn in
    /// _LowConfTextColor.
    /// </summary>
    private Boolean _bUseRecoConfidence = false;
    /// <summary>
    /// Chooses DrawCurve, a smoothed spline through the points, over DrawLines, straight segments,
    /// for every stroke.
    /// </summary>
    private Boolean _bRenderInkWithCurves = false;
    /// <summary>
    /// When false, RenderPage starts from a plain white page instead of a background image.
    /// </summary>
    private Boolean _bBackground = true;
    /// <summary>
    /// Turns on the highlight fill and border that DrawField paints after each control and its
    /// boxes.
    /// </summary>
    private Boolean _bHighlight = false;
    private Boolean _bRenderAudioAnnotations = true;
    /// <summary>
    /// Governs audio, barcode, ink-edit and picklist text. When it is false, DrawField restores
    /// those areas from _BareBitmap: the barcode, ink-edit and picklist renderers draw nothing, and
    /// audio text is drawn and then covered.
    /// </summary>
    private Boolean _bRenderWindowsControls = true;
    /// <summary>
    /// When set, a CText box's pending value, if non-empty, takes precedence over its current value
    /// and is drawn in _PendingTextColor.
    /// </summary>
    private Boolean _bShowPendingValues = false;
    private System.Drawing.Color _PendingTextColor = System.Drawing.Color.Gray;
    /// <summary>
    /// Read at the same pixel coordinates as _Bitmap and copied over a control's area to wipe it
    /// before redrawing. When it is null no restoring happens, and drawing builds up over whatever
    /// is already in the bitmap.
    /// </summary>
    private Bitmap _BareBitmap = null;
    /// <summary>
    /// Suppresses ink strokes for checkbox clean ink, freeform fields and image annotations.
    /// </summary>
    private Boolean _bNoStrokes = false;

    /// <summary>
    /// Fill brush for the white page used when no background is rendered; the constructor creates
    /// it and Close disposes it.
    /// </summary>
    [NonSerialized]
    private SolidBrush _SolidWhiteBrush;

    /// <summary>
    /// A 1×1 bitmap used only as a measuring surface. RenderText sets its resolution to the one the
    /// text will be drawn at, so MeasureString returns sizes in those pixels.
    /// </summary>
    private Bitmap _TextRenderBitmap_1By1 = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
    /// <summary>
    /// Format used for both measuring and drawing in RenderText, so measured and drawn sizes agree;
    /// each call resets its Alignment to Near.
    /// </summary>
    [NonSerialized]
    private StringFormat _TextRenderFormat = StringFormat.GenericTypographic;
    /// <summary>
    /// First-pass text buffer. RenderText draws the string into its top-left corner and enlarges
    /// the buffer only when a string needs more room, so it keeps the largest size seen so far.
    /// </summary>
    private Bitmap _TextRenderMainBitmap = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
    /// <summary>
    /// Surface over _TextRenderScaledBitmap; the slow path of RenderText disposes and recreates
    /// both together on each call.
    /// </summary>
    [NonSerialized]
    private Graphics _TextRenderScaledGraphics = null;
    private Bitmap _TextRenderScaledBitmap = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
    /// <summary>
    /// Guards DrawField. A Mutex lets the thread that holds it enter again, and only that same
    /// thread can release it.
    /// </summary>
    [NonSerialized]
    private System.Threading.Mutex _DrawFieldMutex = new System.Threading.Mutex();
    /// <summary>
    /// True only while RenderPage runs; it makes DrawField draw barcodes and ink edits even when
    /// they are flagged highlight-only.
    /// </summary>
    private Boolean _IgnoreHighlightOnly = false;

    //----------------------------------------------------------
    //                      PRIVATE ACCESSORS
    //----------------------------------------------------------

    internal Bitmap Bitmap { get { return _Bitmap; } set { _Bitmap = value; } }
    /// <summary>
    /// Assigning Graphics lets a caller point the engine at any surface; DrawField builds its own
    /// surface from _Bitmap only when this is null.
    /// </summary>
    internal Graphics Graphics { get { return _Graphics; } set { _Graphics = value; } }
    //----------------------------------------------------------
    //                      PUBLIC ACCESSORS
    //----------------------------------------------------------

    public RenderSettings RenderSettings
    {
      // Returns the engine's own instance, so changes made to it through this getter take effect
      // on later renders.
      get { return _RenderSettings; }
      // Copies the five render types into a new object instead of keeping the caller's, so later
      // edits to the passed object do not reach the engine; a null value throws here.
      set
      {
        _RenderSettings = new RenderSettings
        (
          value.CTextRenderType,
          value.FreeformRenderType,
          value.CheckboxRenderType,
          value.RegionRenderType,
          value.PageRenderType
        );
      }
    }

    /// <summary>
    /// Setting Type overwrites every per-control setting with the preset for that one RenderType.
    /// </summary>
    public RenderType Type { get { return _OldStyleRenderType; } set { _OldStyleRenderType = value; _RenderSettings = new RenderSettings(value); } }
    /// <summary>
    /// A null assignment is ignored, which keeps _TextFont non-null until Close disposes it.
    /// </summary>
    [Obsolete("This property is deprecated")]
    public Font TextFont { get { return _TextFont; } set { if (value != null) { _TextFont = value; } } }
    public System.Drawing.Color TextColor { get { return _TextColor; } set { _TextColor = value; } }
    public System.Drawing.Color LowConfTextColor { get { return _LowConfTextColor; } set { _LowConfTextColor = value; } }
    public System.Drawing.Color CheckboxHighlightColor { get { return _CheckboxHighlightColor; } set { _CheckboxHighlightColor = value; } }
    public Boolean UseRecoConfidence { get { return _bUseRecoConfidence; } set { _bUseRecoConfidence = value; } }
    public Boolean RenderInkWithCurves { get { return _bRenderInkWithCurves; } set { _bRenderInkWithCurves = value; } }
    public Boolean RenderBackground { get { return _bBackground; } set { _bBackground = value; } }
    public Boolean UseHighlighting { get { return _bHighlight; } set { _bHighlight = value; } }
    public Boolean RenderAudioAnnotations { get { return _bRenderAudioAnnotations; } set { _bRenderAudioAnnotations = value; } }
    internal Boolean RenderWindowsControls { get { return _bRenderWindowsControls; } set { _bRenderWindowsControls = value; } }
    internal Boolean ShowPendingValues { get { return _bShowPendingValues; } set { _bShowPendingValues = value; } }
    internal System.Drawing.Color PendingTextColor { get { return _PendingTextColor; } set { _PendingTextColor = value; } }
    internal Bitmap BareBitmap { get { return _BareBitmap; } set { _BareBitmap = value; } }
    internal Boolean NoStrokes { get { return _bNoStrokes; } set { _bNoStrokes = value; } }

    //----------------------------------------------------------
    //                      PUBLIC METHODS
    //----------------------------------------------------------

    public RenderEngine()
    {
      // The slow path of RenderText disposes _TextRenderScaledGraphics before replacing it, so it
      // must exist from the start; it is built here over the 1×1 placeholder bitmap.
      if (_TextRenderScaledGraphics == null)
      {
        _TextRenderScaledGraphics = Graphics.FromImage(_TextRenderScaledBitmap);
      }

      // Brush for RenderPage's white page fill.
      _SolidWhiteBrush = new SolidBrush(System.Drawing.Color.White);
    }

    /// <summary>
    /// Clears the settings and disposes the text buffers, the brush and the font. Page and text
    /// renders read these fields, so rendering needs a fresh engine after this. _Bitmap, _Graphics
    /// and _BareBitmap are left as they are.
    /// </summary>
    internal void Close()
    {
      _RenderSettings = null;

      _SolidWhiteBrush.Dispose();
      _SolidWhiteBrush = null;

      if (_TextRenderBitmap_1By1 != null) { _TextRenderBitmap_1By1.Dispose(); _TextRenderBitmap_1By1 = null; }
      if (_TextRenderMainBitmap != null) { _TextRenderMainBitmap.Dispose(); _TextRenderMainBitmap = null; }
      if (_TextRenderScaledGraphics != null) { _TextRenderScaledGraphics.Dispose(); _TextRenderScaledGraphics = null; }
      if (_TextRenderScaledBitmap != null) { _TextRenderScaledBitmap.Dispose(); _TextRenderScaledBitmap = null; }
      if (_TextFont != null) { _TextFont.Dispose(); _TextFont = null; }
    }

    /// <summary>
    /// Public entry to Close for callers outside the assembly.
    /// </summary>
    public void Cleanup()
    {
      Close();
    }

    /// <summary>
    /// Chooses which background image to draw at DPC pixels per page unit. Images with neither a
    /// file name nor contents are ignored. It prefers the lowest resolution that still reaches DPC,
    /// so the image is scaled down rather than up; if none reaches DPC, it falls back to the
    /// highest resolution seen. Example: with resolutions 40, 80 and 120, DPC 100 gives 120, DPC
    /// 150 also gives 120 through the fallback, and DPC 60 gives 80. Returns null when no image
    /// qualifies.
    /// </summary>
    internal static BackgroundImage FindCorrectBackground(FormPage xPage, double DPC, bool bProportional)
    {
      BackgroundImage xBackgroundToRender = null;
      BackgroundImage xOriginalBackground = null;     // if nothing matches - just pick the original image

      double dOriginalResolution = -1.0;
      double dRenderResDiff = -1.0;

      foreach (BackgroundImage xBGImage in xPage.BackgroundImages)
      {
        if (((xBGImage.ImageFile != null) && (xBGImage.ImageFile != "")) || ((xBGImage.Contents != null) && (xBGImage.Contents != "")))
        {
          // Proportional mode drops images whose pixel size differs from page size times
          // resolution by more than 3 parts per thousand on either axis; images without a positive
          // resolution are not checked. Example: a 21.59-wide page at resolution 80 expects 1727
          // px. A 1700 px image gives 1727*1000/1700 = 1015, a difference of 15, so it is skipped.
          // A 1725 px image gives 1001 and passes.
          if (bProportional && xBGImage.Resolution > 0)
          {
            double dW = xPage.Size.Width * xBGImage.Resolution;
            int iW = (int)(Math.Round(dW));

            int percentDif = Math.Abs((iW * 1000 / xBGImage.Width) - 1000);
            if (percentDif > 3)
            {
              continue;
            }

            double dH = xPage.Size.Height * xBGImage.Resolution;
            int iH = (int)(Math.Round(dH));

            percentDif = Math.Abs((iH * 1000 / xBGImage.Height) - 1000);
            if (percentDif > 3)
            {
              continue;
            }
          }

          // The strict comparison keeps the first image among several with the same highest
          // resolution as the fallback.
          if (xBGImage.Resolution > dOriginalResolution)
          {
            xOriginalBackground = xBGImage;
            dOriginalResolution = xBGImage.Resolution;
          }

          // Candidate for scaling down: the one closest above DPC is kept. The -1 sentinel means
          // none has been found yet, and on a tie the earlier image stays.
          if (xBGImage.Resolution >= DPC)
          {
            if (dRenderResDiff == -1.0 || ((xBGImage.Resolution - DPC) < dRenderResDiff))
            {
              xBackgroundToRender = xBGImage;
              dRenderResDiff = xBGImage.Resolution - DPC;
            }
          }
        }
      }
      // No image reached DPC, so the highest-resolution image is used and will be scaled up.
      if (xBackgroundToRender == null)
      {
        xBackgroundToRender = xOriginalBackground;
      }

      return xBackgroundToRender;
    }

    /// <summary>
    /// Copies the whole page area of _BareBitmap onto _Graphics at the same pixel position, undoing
    /// everything drawn since. It does nothing without a bare bitmap and needs _Bitmap and
    /// _Graphics to be set.
    /// </summary>
    internal void RestoreEntirePageFromBare(FormPage xPage)
    {
      Point xBitmapPixelSize = new Point(_Bitmap.Width, _Bitmap.Height);

      if (_BareBitmap != null)
      {
        Point xRealRestoreDrawing1 = new Point();
        Point xRealRestoreDrawing2 = new Point();

        xRealRestoreDrawing2.X = xPage.Size.Width;
        xRealRestoreDrawing2.Y = xPage.Size.Height;

        Point xRestorePixelDrawing1 = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, new Point(0, 0));
        Point xRestorePixelDrawing2 = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, xRealRestoreDrawing2);
        // The page corners map to (0,0) and to the full _Bitmap size, so the source rectangle is
        // the whole bitmap, with no padding.
        System.Drawing.Rectangle xRestoreClipPixelDrawing = new System.Drawing.Rectangle((int)Math.Round(xRestorePixelDrawing1.X), (int)Math.Round(xRestorePixelDrawing1.Y), (int)Math.Round(xRestorePixelDrawing2.X - xRestorePixelDrawing1.X), (int)Math.Round(xRestorePixelDrawing2.Y - xRestorePixelDrawing1.Y));
        _Graphics.PageUnit = GraphicsUnit.Pixel;
        _Graphics.DrawImage(_BareBitmap, (int)Math.Round(xRestorePixelDrawing1.X), (int)Math.Round(xRestorePixelDrawing1.Y), xRestoreClipPixelDrawing, GraphicsUnit.Pixel);
      }
    }

    /// <summary>
    /// Erases one control by copying its rectangle from _BareBitmap onto _Graphics at the same
    /// pixel position, so each renderer starts from a clean area rather than drawing over an
    /// earlier value.
    /// </summary>
    private void RestoreFromBareBitmap(FormControl xControl, FormPage xPage, Point xBitmapPixelSize)
    {
      // Restore from Bare Bitmap
      if (_BareBitmap != null)
      {
        Point xRealRestoreDrawing1 = new Point();
        Point xRealRestoreDrawing2 = new Point();

        xRealRestoreDrawing1.X = xControl.Position.X;
        xRealRestoreDrawing1.Y = xControl.Position.Y;
        xRealRestoreDrawing2.X = xControl.Position.X + xControl.Size.Width;
        xRealRestoreDrawing2.Y = xControl.Position.Y + xControl.Size.Height;

        Point xRestorePixelDrawing1 = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, xRealRestoreDrawing1);
        Point xRestorePixelDrawing2 = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, xRealRestoreDrawing2);

        // The copied rectangle reaches 2 px past each edge, covering anti-aliased pixels just
        // outside the control. Example: a 2×1 control at (5, 3) on a 20×25 page rendered at
        // 1000×1250 px maps to pixels (250, 150)-(350, 200). That gives a source rectangle of
        // (248, 148, 104, 54), drawn at (248, 148).
        System.Drawing.Rectangle xRestoreClipPixelDrawing = new System.Drawing.Rectangle((int)Math.Round(xRestorePixelDrawing1.X) - 2, (int)Math.Round(xRestorePixelDrawing1.Y) - 2, (int)Math.Round(xRestorePixelDrawing2.X - xRestorePixelDrawing1.X) + 4, (int)Math.Round(xRestorePixelDrawing2.Y - xRestorePixelDrawing1.Y) + 4);
        _Graphics.PageUnit = GraphicsUnit.Pixel;
        _Graphics.DrawImage(_BareBitmap, (int)Math.Round(xRestorePixelDrawing1.X) - 2, (int)Math.Round(xRestorePixelDrawing1.Y) - 2, xRestoreClipPixelDrawing, GraphicsUnit.Pixel);
      }
    }

    /// <summary>
    /// Overload for strokes already in page coordinates, with no offset.
    /// </summary>
    private void RenderStroke(Stroke xStroke, FormPage xPage, Point xBitmapPixelSize)
    {
      RenderStroke(xStroke, xPage, xBitmapPixelSize, new Point(0, 0));
    }

    /// <summary>
    /// Draws one stroke using the Millimeter page unit: each coordinate plus xOffset is multiplied
    /// by 10, and the pen is Width/100 mm wide, so a Width of 53 gives a 0.53 mm line. With the DPC
    /// × 2.54 dpi resolution that RenderPage gives the bitmap, one page unit spans 10 mm, which
    /// equals DPC pixels. Strokes therefore land on the same pixels as Convert_RealToDrawingPixel.
    /// Deleted strokes and strokes with no points draw nothing.
    /// </summary>
    private void RenderStroke(Stroke xStroke, FormPage xPage, Point xBitmapPixelSize, Point xOffset)
    {
      if (!xStroke.Deleted)
      {
        _Graphics.PageUnit = GraphicsUnit.Millimeter;
        _Graphics.SmoothingMode = SmoothingMode.AntiAlias;

        // Alpha is 255 minus Transparency: 0 draws opaque and 255 draws invisible.
        System.Drawing.Color xPenColor = System.Drawing.Color.FromArgb(255 - (int)xStroke.Transparency, (int)xStroke.Color.Red, (int)xStroke.Color.Green, (int)xStroke.Color.Blue);
        System.Drawing.Pen xPen = new System.Drawing.Pen(xPenColor, (float)xStroke.Width / 100.0F);
        xPen.StartCap = LineCap.Round;
        xPen.LineJoin = LineJoin.Round;
        xPen.EndCap = LineCap.Round;

        if (xStroke.Points.Count > 1)
        {
          PointF[] xStrokePoints = new PointF[xStroke.Points.Count];
          UInt32 index = 0;
          // The offset is added before the ×10 scaling, so xOffset is in page units as well.
          foreach (Point xPoint in xStroke.Points)
          {
            xStrokePoints[index] = new PointF((float)((xPoint.X + xOffset.X) * 10.0), (float)((xPoint.Y + xOffset.Y) * 10.0));
            index++;
          }
          // A stroke whose bounding box is under 0.01 wide, such as several samples at one spot,
          // has its last point moved 0.1 mm right and down so the round caps render as a visible
          // dot.
          if (xStroke.BoundingRect.Size.Width < .01)
          {
            xStrokePoints[index - 1].X += .1f;
            xStrokePoints[index - 1].Y += .1f;
          }
          if (_bRenderInkWithCurves)
          {
            _Graphics.DrawCurve(xPen, xStrokePoints);
          }
          else
          {
            _Graphics.DrawLines(xPen, xStrokePoints);
          }
        }
        else if (xStroke.Points.Count == 1)
        {
          // A single sample is doubled with a 0.1 mm offset, because DrawLines and DrawCurve need
          // at least two points; the result is a dot.
          PointF[] xStrokePoints = new PointF[2];
          xStrokePoints[0] = new PointF((float)((((Point)xStroke.Points[0]).X + xOffset.X) * 10.0), (float)((((Point)xStroke.Points[0]).Y + xOffset.Y) * 10.0));
          xStrokePoints[1] = new PointF(xStrokePoints[0].X + .1f, xStrokePoints[0].Y + .1f);
          if (_bRenderInkWithCurves)
          {
            _Graphics.DrawCurve(xPen, xStrokePoints);
          }
          else
          {
            _Graphics.DrawLines(xPen, xStrokePoints);
          }
        }
        xPen.Dispose();
      }
    }

    /// <summary>
    /// Draws a stroke whose points are fractions (0 to 1) of an image, placed into boundingRect in
    /// pixels and turned by rotation degrees to follow the rotated image. Because the unit is Pixel
    /// here, the pen is Width/100 pixels wide. Example for 90: point (0.2, 0.1) in a rect at (100,
    /// 50) sized 400×300 lands at X = 100 + 400×(1−0.1) = 460 and Y = 50 + 300×0.2 = 110. Rotations
    /// other than 90, 180 and 270 use the unrotated mapping.
    /// </summary>
    private void RenderStrokeAsPercent(Stroke xStroke, FormPage xPage, Rect boundingRect, int rotation)
    {
      if (!xStroke.Deleted)
      {
        _Graphics.PageUnit = GraphicsUnit.Pixel;
        _Graphics.SmoothingMode = SmoothingMode.AntiAlias;

        System.Drawing.Color xPenColor = System.Drawing.Color.FromArgb(255 - (int)xStroke.Transparency, (int)xStroke.Color.Red, (int)xStroke.Color.Green, (int)xStroke.Color.Blue);
        System.Drawing.Pen xPen = new System.Drawing.Pen(xPenColor, (float)xStroke.Width / 100.0F);
        xPen.StartCap = LineCap.Round;
        xPen.LineJoin = LineJoin.Round;
        xPen.EndCap = LineCap.Round;

        if (xStroke.Points.Count > 1)
        {
          PointF[] xStrokePoints = new PointF[xStroke.Points.Count];
          UInt32 index = 0;
          foreach (Point xPoint in xStroke.Points)
          {
            switch (rotation)
            {
              case 90:
                xStrokePoints[index] = new PointF((float)(boundingRect.Location.X + boundingRect.Size.Width * (1.0 - xPoint.Y)), (float)(boundingRect.Location.Y + boundingRect.Size.Height * xPoint.X));
                break;
              case 180:
                xStrokePoints[index] = new PointF((float)(boundingRect.Location.X + boundingRect.Size.Width * (1.0 - xPoint.X)), (float)(boundingRect.Location.Y + boundingRect.Size.Height * (1.0 - xPoint.Y)));
                break;
              case 270:
                xStrokePoints[index] = new PointF((float)(boundingRect.Location.X + boundingRect.Size.Width * xPoint.Y), (float)(boundingRect.Location.Y + boundingRect.Size.Height * (1.0 - xPoint.X)));
                break;
              default:
                xStrokePoints[index] = new PointF((float)(boundingRect.Location.X + boundingRect.Size.Width * xPoint.X), (float)(boundingRect.Location.Y + boundingRect.Size.Height * xPoint.Y));
                break;
            }
            index++;
          }
          if (_bRenderInkWithCurves)
          {
            _Graphics.DrawCurve(xPen, xStrokePoints);
          }
          else
          {
            _Graphics.DrawLines(xPen, xStrokePoints);
          }
        }
        else if (xStroke.Points.Count == 1)
        {
          PointF[] xStrokePoints = new PointF[2];
          Point xPoint = (Point)xStroke.Points[0];
          switch (rotation)
          {
            case 90:
              xStrokePoints[0] = new PointF((float)(boundingRect.Location.X + boundingRect.Size.Width * (1.0 - xPoint.Y)), (float)(boundingRect.Location.Y + boundingRect.Size.Height * xPoint.X));
              break;
            case 180:
              xStrokePoints[0] = new PointF((float)(boundingRect.Location.X + boundingRect.Size.Width * (1.0 - xPoint.X)), (float)(boundingRect.Location.Y + boundingRect.Size.Height * (1.0 - xPoint.Y)));
              break;
            case 270:
              xStrokePoints[0] = new PointF((float)(boundingRect.Location.X + boundingRect.Size.Width * xPoint.Y), (float)(boundingRect.Location.Y + boundingRect.Size.Height * (1.0 - xPoint.X)));
              break;
            default:
              xStrokePoints[0] = new PointF((float)(boundingRect.Location.X + boundingRect.Size.Width * xPoint.X), (float)(boundingRect.Location.Y + boundingRect.Size.Height * xPoint.Y));
              break;
          }
          // A single-point stroke becomes a 0.1 px segment, so the drawing calls get two points.
          xStrokePoints[1] = new PointF(xStrokePoints[0].X + .1f, xStrokePoints[0].Y + .1f);
          if (_bRenderInkWithCurves)
          {
            _Graphics.DrawCurve(xPen, xStrokePoints);
          }
          else
          {
            _Graphics.DrawLines(xPen, xStrokePoints);
          }
        }
        xPen.Dispose();
      }
    }

    /// <summary>
    /// Breaks strText at spaces into lines no wider than nWidth pixels, as measured on xGraphics,
    /// joined by \n. A word joins the current line when the trimmed trial line fits; otherwise the
    /// current line is flushed and the word starts a new one. Lines keep their trailing space.
    /// Example with widths 'aa'=40, 'aa bb'=90, 'aa bb cc'=140 and nWidth 100: the result is 'aa bb
    /// \ncc '. Text without a space is returned unchanged.
    /// </summary>
    public static String WrapString(Graphics xGraphics, int nWidth, Font xFont, String strText)
    {
      StringBuilder strBuilder = new StringBuilder();
      StringFormat strFormat = StringFormat.GenericTypographic;
      String[] words = strText.Split(' ');
      if (words.Length > 1)
      {
        String strLine = "";
        for (int j = 0; j < words.Length; j++)
        {
          String strTrialLine = strLine + words[j];
          SizeF stringSize = xGraphics.MeasureString(strTrialLine.TrimEnd(' '), xFont, new PointF(0, 0), strFormat);
          if (stringSize.Width > nWidth)
          {
            strBuilder.Append(strLine);
            strBuilder.Append("\n");
            strLine = words[j] + " ";
          }
          else
          {
            strLine = strLine + words[j] + " ";
          }
        }
        strBuilder.Append(strLine);
      }
      else
      {
        return strText;
      }
      return strBuilder.ToString();
    }

    /// <summary>
    /// First copies the control's area from _BareBitmap. For non-empty text it then draws in two
    /// passes: the string is laid out and drawn into _TextRenderMainBitmap at a chosen resolution,
    /// optionally resampled to _Bitmap's resolution, and the top-left part matching the control's
    /// pixel rectangle is copied onto _Graphics. Text that does not fit is cut off at the control's
    /// edges. Empty or null text leaves the area just restored.
    /// </summary>
    private void RenderText(FormControl xControl, Font xFont, System.Drawing.Color xColor, String strText, bool bWrap)
    {
      // Device context dependent renderer

      FormPage xPage = xControl.ParentPage;
      Point xBitmapPixelSize = new Point(_Bitmap.Width, _Bitmap.Height);

      // Restore from Bare Bitmap
      RestoreFromBareBitmap(xControl, xPage, xBitmapPixelSize);

      if (!String.IsNullOrEmpty(strText))
      {
        // Calculations must be done in pixels because any GDI control (the one rendering to the screen)
        // can only scale to integer size, not an arbitrary scaling factor, so we can get discrepancies

        Point xRealTextDrawing1 = new Point();
        Point xRealTextDrawing2 = new Point();

        // The x range is narrowed by the same fixed margin on both sides before it is mapped to
        // pixels.
        xRealTextDrawing1.X = xControl.Position.X + 0.07055555555555555;
        xRealTextDrawing1.Y = xControl.Position.Y;
        xRealTextDrawing2.X = xControl.Position.X + xControl.Size.Width - 0.07055555555555555;
        xRealTextDrawing2.Y = xControl.Position.Y + xControl.Size.Height;

        Point xTextPixelDrawing1 = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, xRealTextDrawing1);
        Point xTextPixelDrawing2 = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, xRealTextDrawing2);

        System.Drawing.Rectangle xTextClipPixelDrawing = new System.Drawing.Rectangle((int)Math.Round(xTextPixelDrawing1.X) - 5, (int)Math.Round(xTextPixelDrawing1.Y) - 5, (int)Math.Round(xTextPixelDrawing2.X - xTextPixelDrawing1.X) + 10, (int)Math.Round(xTextPixelDrawing2.Y - xTextPixelDrawing1.Y) + 10);
        _Graphics.PageUnit = GraphicsUnit.Pixel;

        // The destination is the control's exact pixel area; text is copied into it with no
        // padding.
        xTextClipPixelDrawing = new System.Drawing.Rectangle((int)Math.Round(xTextPixelDrawing1.X), (int)Math.Round(xTextPixelDrawing1.Y), (int)Math.Round(xTextPixelDrawing2.X - xTextPixelDrawing1.X), (int)Math.Round(xTextPixelDrawing2.Y - xTextPixelDrawing1.Y));

        _TextRenderFormat.Alignment = StringAlignment.Near;

        // Fast path: above 150 dpi, or for fonts over 72 pt, text is drawn straight at the target
        // resolution. Otherwise it is drawn at twice the target resolution, capped at 150 dpi, and
        // resampled later; for example, a 96 dpi surface gives min(192, 150) = 150 dpi.
        bool bSlowRender = true;

        if (_Graphics.DpiX > 150 || xFont.SizeInPoints > 72)
        {
          _TextRenderBitmap_1By1.SetResolution(_Graphics.DpiX, _Graphics.DpiY);
          bSlowRender = false;
        }
        else
        {
          _TextRenderBitmap_1By1.SetResolution(Math.Min(_Graphics.DpiX * 2, 150), Math.Min(_Graphics.DpiY * 2, 150));
        }

        {
          Graphics DummyGraphics = Graphics.FromImage(_TextRenderBitmap_1By1);
          SolidBrush textBrush = new SolidBrush(xColor);

          // Layout width is the control width converted from page units to inches (÷2.54), less a
          // small margin, times the measuring DPI. Example: a 5.08-wide control is 2 inches less
          // the margin, which at 150 dpi comes to about 295 px.
          double controlWidth = xControl.Size.Width / 2.54 - 0.027777777777777776;

          int textLayoutWidth = (int)(controlWidth * DummyGraphics.DpiX);

          // MeasureString wraps within textLayoutWidth, so the measured height covers every
          // wrapped line.
          SizeF stringSize = DummyGraphics.MeasureString(strText, xFont, textLayoutWidth, _TextRenderFormat);

          DummyGraphics.Dispose();

          int widthNeeded = (int)stringSize.Width + 1;
          int widthCurrent = _TextRenderMainBitmap.Width;
          int heightNeeded = (int)stringSize.Height + 1;
          int heightCurrent = _TextRenderMainBitmap.Height;

          widthNeeded = (int)stringSize.Width + 1;
          heightNeeded = (int)stringSize.Height + 1;

          // The buffer only grows: each side becomes the larger of its current and needed size. An
          // earlier long string therefore leaves a larger buffer, which is cleared and reused.
          if ((widthCurrent < widthNeeded) || (heightCurrent < heightNeeded))
          {
            _TextRenderMainBitmap.Dispose();
            _TextRenderMainBitmap = new Bitmap(Math.Max(widthNeeded, widthCurrent), Math.Max(heightNeeded, heightCurrent));
          }

          // Uses the same resolution choice as the measuring bitmap, so the drawn text matches the
          // measured size.
          if (_Graphics.DpiX > 150 || xFont.SizeInPoints > 72)
          {
            _TextRenderMainBitmap.SetResolution(_Graphics.DpiX, _Graphics.DpiY);
          }
          else
          {
            _TextRenderMainBitmap.SetResolution(Math.Min(_Graphics.DpiX * 2, 150), Math.Min(_Graphics.DpiY * 2, 150));
          }

          DummyGraphics = Graphics.FromImage(_TextRenderMainBitmap);
          // Clearing to transparent stops earlier text from showing, and it lets the restored bare
          // area show around the glyphs when the buffer is copied.
          DummyGraphics.Clear(System.Drawing.Color.Transparent);

          DummyGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

          string strWrapText = "";
          // With wrapping, explicit line breaks are inserted for the measured width. Without it
          // the string is passed as it is, and drawing at a point with no layout rectangle does
          // not wrap it.
          if (bWrap)
          {
            strWrapText = WrapString(DummyGraphics, widthNeeded, xFont, strText);
          }
          else
          {
            strWrapText = strText;
          }

          DummyGraphics.DrawString(strWrapText, xFont, textBrush, 0, 0, _TextRenderFormat);
          DummyGraphics.Dispose();
          textBrush.Dispose();
        }
        // Now do the second rendering pass - scale _TextRenderMainBitmap for the target _Bitmap DPS (200 or 300) and place at proper place
        Bitmap RenderFrom;

        // Resamples the buffer to _Bitmap's resolution. Example: a 150 dpi buffer 300 px wide
        // drawn for a 200 dpi bitmap gives a factor of 1.333 and 300×1.333 = 400, plus 1 = 401 px.
        // The scaled bitmap is rebuilt on each call, at least as large as before.
        if (bSlowRender)
        {
          double fScaleFactorX = _Bitmap.HorizontalResolution / _TextRenderMainBitmap.HorizontalResolution;
          double fScaleFactorY = _Bitmap.VerticalResolution / _TextRenderMainBitmap.VerticalResolution;

          // should round up, not just truncate
          int widthNeeded = ((int)(_TextRenderMainBitmap.Width * fScaleFactorX)) + 1;
          int widthCurrent = _TextRenderScaledBitmap.Width;

          int heightNeeded = ((int)(_TextRenderMainBitmap.Height * fScaleFactorY)) + 1;
          int heightCurrent = _TextRenderScaledBitmap.Height;

          _TextRenderScaledGraphics.Dispose();
          _TextRenderScaledBitmap.Dispose();

          // Its resolution is set like the first-pass buffer's. Both the resample below and the
          // final copy give pixel sizes, so only its pixel dimensions matter.
          _TextRenderScaledBitmap = new Bitmap(Math.Max(widthCurrent, widthNeeded), Math.Max(heightCurrent, heightNeeded));
          _TextRenderScaledBitmap.SetResolution(Math.Min(_Graphics.DpiX * 2, 150), Math.Min(_Graphics.DpiY * 2, 150));
          _TextRenderScaledGraphics = Graphics.FromImage(_TextRenderScaledBitmap);
          _TextRenderScaledGraphics.Clear(System.Drawing.Color.Transparent);

          _TextRenderScaledGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
          _TextRenderScaledGraphics.DrawImage(_TextRenderMainBitmap, 0, 0, widthNeeded, heightNeeded);

          RenderFrom = _TextRenderScaledBitmap;
        }
        else
        {
          RenderFrom = _TextRenderMainBitmap;
        }

        // Only the control-sized top-left part of the buffer is copied, one to one in pixels.
        System.Drawing.Rectangle clipSrc = new System.Drawing.Rectangle(0, 0, xTextClipPixelDrawing.Width, xTextClipPixelDrawing.Height);

        _Graphics.PageUnit = GraphicsUnit.Pixel;

        _Graphics.DrawImage(RenderFrom, xTextClipPixelDrawing, clipSrc, GraphicsUnit.Pixel);
      }
    }

    /// <summary>
    /// Lists each attachment linked by the control's data entries on its own line, as 'name (length
    /// seconds)', and draws the list with wrapping. An ID that matches several attachments adds one
    /// line per match. When audio rendering is off nothing is drawn here, not even the restore from
    /// _BareBitmap.
    /// </summary>
    private void RenderAudioAnnotation(AudioAnnotation xControl)
    {
      if (_bRenderAudioAnnotations)
      {
        String strText = "";
        foreach (Data xData in xControl.Data)
        {
          foreach (AttachmentData xAttachData in xControl.ParentForm.Attachments)
          {
            if (xAttachData.ID == xData.Value)
            {
              strText += xAttachData.Name + " (" + xAttachData.Length + " seconds)\n";
            }
          }
        }
        RenderText(xControl, xControl.RenderFont, xControl.RenderColor, strText, true);
      }
    }

    /// <summary>
    /// Draws the barcode's value as unwrapped text, and only when Windows-control rendering is
    /// enabled.
    /// </summary>
    private void RenderBarcode(Barcode xControl)
    {
      if (_bRenderWindowsControls)
      {
        RenderText(xControl, xControl.RenderFont, xControl.RenderColor, xControl.Value, false);
      }
    }

    /// <summary>
    /// Restores the group's area, then draws a mark and/or ink for each checkbox, depending on
    /// CheckboxRenderType. Marks and clean ink need a non-empty Value; the AllInk variants draw
    /// every ink entry of every box, whatever its value.
    /// </summary>
    private void RenderCheckboxGroup(CheckboxGroup xControl)
    {
      FormPage xPage = xControl.ParentPage;
      Point xBitmapPixelSize = new Point(_Bitmap.Width, _Bitmap.Height);

      // Restore from Bare Bitmap
      RestoreFromBareBitmap(xControl, xPage, xBitmapPixelSize);

      // The field area has already been restored from the bare bitmap, so the NoRender setting
      // leaves the checkboxes blank.
      if (_RenderSettings.CheckboxRenderType == CheckboxRenderType.NoRender)
      {
        return;
      }

      foreach (Checkbox xCheckbox in xControl.Boxes)
      {
        if (!String.IsNullOrEmpty(xCheckbox.Value))
        {
          if (_RenderSettings.CheckboxRenderType == CheckboxRenderType.Symbol ||
              _RenderSettings.CheckboxRenderType == CheckboxRenderType.SymbolAndCleanInk ||
              _RenderSettings.CheckboxRenderType == CheckboxRenderType.SymbolAndAllInk)
          {
            _Graphics.PageUnit = GraphicsUnit.Pixel;

            // The mark is a radial gradient ellipse inscribed in the checkbox's pixel rectangle,
            // fading from alpha 192 at the centre to alpha 25 at the rim.
            GraphicsPath xPath = new GraphicsPath();
            System.Drawing.Pen cloudBorderPen = new System.Drawing.Pen(_CheckboxHighlightColor);

            Point xRealOffset = xCheckbox.Position;
            Size xRealSize = xCheckbox.Size;
            Point xRealDrawPoint2 = new Point();
            xRealDrawPoint2.X = xRealOffset.X + xRealSize.Width;
            xRealDrawPoint2.Y = xRealOffset.Y + xRealSize.Height;

            Point xDrawingOrigin = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, xRealOffset);
            Point xDrawingSize = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, xRealDrawPoint2);

            GraphicsPath ellPath = new GraphicsPath();
            ellPath.AddEllipse((int)Math.Round(xDrawingOrigin.X), (int)Math.Round(xDrawingOrigin.Y), (int)Math.Round(xDrawingSize.X - xDrawingOrigin.X), (int)Math.Round(xDrawingSize.Y - xDrawingOrigin.Y));
            PathGradientBrush fillEllBrush = new PathGradientBrush(ellPath);
            fillEllBrush.CenterColor = System.Drawing.Color.FromArgb(192, _CheckboxHighlightColor);
            System.Drawing.Color[] SColors = new System.Drawing.Color[1];
            SColors[0] = System.Drawing.Color.FromArgb(25, _CheckboxHighlightColor);
            fillEllBrush.SurroundColors = SColors;
            _Graphics.FillEllipse(fillEllBrush, (int)Math.Round(xDrawingOrigin.X), (int)Math.Round(xDrawingOrigin.Y), (int)Math.Round(xDrawingSize.X - xDrawingOrigin.X), (int)Math.Round(xDrawingSize.Y - xDrawingOrigin.Y));

            ellPath.Dispose();
            xPath.Dispose();
            cloudBorderPen.Dispose();
            fillEllBrush.Dispose();
          }
          if (_RenderSettings.CheckboxRenderType == CheckboxRenderType.CleanInk ||
              _RenderSettings.CheckboxRenderType == CheckboxRenderType.SymbolAndCleanInk)
          {
            if (!_bNoStrokes)
            {
              // Clean ink is the box's current ink if it has any, or else its most recent stored
              // ink entry; nothing is drawn when neither exists.
              InkData xDrawInk = null;
              if (xCheckbox.CurrentInkData != null)
              {
                xDrawInk = xCheckbox.CurrentInkData;
              }
              else
              {
                if (xCheckbox.InkData_RW.Count > 0)
                {
                  xDrawInk = (InkData)xCheckbox.InkData[xCheckbox.InkData_RW.Count - 1];
                }
              }
              if (xDrawInk != null)
              {
                foreach (Stroke st in xDrawInk.Strokes)
                {
                  RenderStroke(st, xPage, xBitmapPixelSize);
                }
              }
            }
          }
        }
        // This test sits outside the Value check, so unchecked boxes also show all their stored
        // ink.
        if (_RenderSettings.CheckboxRenderType == CheckboxRenderType.AllInk || _RenderSettings.CheckboxRenderType == CheckboxRenderType.SymbolAndAllInk)
        {
          foreach (InkData xDrawInk in xCheckbox.InkData)
          {
            foreach (Stroke st in xDrawInk.Strokes)
            {
              RenderStroke(st, xPage, xBitmapPixelSize);
            }
          }
        }
      }
    }

    /// <summary>
    /// Restores the field's area, then draws each box as a recognised character or as ink,
    /// according to CTextRenderType.
    /// </summary>
    private void RenderCTextField(CTextField xControl)
    {
      FormPage xPage = xControl.ParentPage;
      Point xBitmapPixelSize = new Point();

      int nWidth = _Bitmap.Width;
      int nHeight = _Bitmap.Height;

      xBitmapPixelSize = new Point(nWidth, nHeight);

      Point xRealOffset = new Point();
      Point xRealDrawPoint2 = new Point();

      xRealDrawPoint2.X = xControl.Position.X + xControl.Size.Width;
      xRealDrawPoint2.Y = xControl.Position.Y + xControl.Size.Height;
      xRealOffset = xControl.Position;

      Point xTextPixelDrawing1 = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, xRealOffset);
      Point xTextPixelDrawing2 = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, xRealDrawPoint2);

      System.Drawing.Rectangle xTextClipPixelDrawing = new System.Drawing.Rectangle((int)Math.Round(xTextPixelDrawing1.X) - 5, (int)Math.Round(xTextPixelDrawing1.Y) - 5, (int)Math.Round(xTextPixelDrawing2.X - xTextPixelDrawing1.X) + 10, (int)Math.Round(xTextPixelDrawing2.Y - xTextPixelDrawing1.Y) + 10);
      _Graphics.PageUnit = GraphicsUnit.Pixel;

      // Restore from Bare Bitmap
      RestoreFromBareBitmap(xControl, xPage, xBitmapPixelSize);

      // With DisplayCTextRecoValues off, the field is left restored and empty, whatever
      // CTextRenderType is.
      if (xControl.ParentForm.DisplayCTextRecoValues)
      {
        if (_RenderSettings.CTextRenderType == CTextRenderType.FieldValues)
        {
          _Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
          StringFormat renderFormat = new StringFormat();
          renderFormat.Alignment = StringAlignment.Center;

          SolidBrush TextBrush = new SolidBrush(TextColor);
          SolidBrush LowConfBrush = new SolidBrush(LowConfTextColor);
          SolidBrush PendingBrush = new SolidBrush(PendingTextColor);

          // For each box, a pending value wins when ShowPendingValues is on and the value is
          // non-empty; otherwise the current value is used. Only ink entries below the form's
          // recognition threshold count as low confidence; entries in any other mode always use
          // TextColor.
          foreach (CTextBox xBox in xControl.Boxes)
          {
            string drawString = "";
            SolidBrush brshToUse = null;
            //check pending values first if ShowPendingValues true
            if (ShowPendingValues)
            {
              drawString = xBox.PendingValue;
              brshToUse = PendingBrush;
            }
            //if PendingValue blank or doesn't exist, check regular value
            if (String.IsNullOrEmpty(drawString) && !String.IsNullOrEmpty(xBox.Value))
            {
              drawString = xBox.Value;
              if (UseRecoConfidence)
              {
                if (xBox.CurrentData.RecoConfidence >= xBox.ParentForm.RecognitionThreshold ||
                    xBox.CurrentData.EntryMode != DataEntryMode.Ink)
                {
                  brshToUse = TextBrush;
                }
                else
                {
                  brshToUse = LowConfBrush;
                }
              }
              else
              {
                brshToUse = TextBrush;
              }
            }
            if (!String.IsNullOrEmpty(drawString))
            {
              Point xUpperLeft = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, xBox.Position);
              Point xLowerRight = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, new Point(xBox.Position.X + xBox.Size.Width, xBox.Position.Y + xBox.Size.Height));
              //0.6 keeps letters from overlapping in drawn bitmaps - slightly smaller letters are better than overlapping
              double curSize = xLowerRight.Y - xUpperLeft.Y;
              curSize *= 0.6;
              Font fontCtr = new Font("Mi-Forms", (float)(curSize), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);

              float lft = (float)xUpperLeft.X;
              float top = (float)(1.0 + (xUpperLeft.Y + ((xLowerRight.Y - xUpperLeft.Y) - fontCtr.GetHeight(_Graphics)) / 2.0));
              float wdt = (float)(xLowerRight.X - xUpperLeft.X);
              float hgt = (float)(xLowerRight.Y - xUpperLeft.Y);
              RectangleF stringCtrRectangle = new RectangleF(lft, top, wdt, hgt);

              _Graphics.DrawString(drawString,
                                   fontCtr,
                                   brshToUse,
                                   stringCtrRectangle,
                                   renderFormat);
              fontCtr.Dispose();
            }
          }
          renderFormat.Dispose();
          TextBrush.Dispose();
          LowConfBrush.Dispose();
          PendingBrush.Dispose();
        }
        else if (_RenderSettings.CTextRenderType == CTextRenderType.CleanInk || _RenderSettings.CTextRenderType == CTextRenderType.AllInk)
        {
          // In ink mode, AllInk draws every ink entry of each box, and CleanInk draws only the
          // last entry of CleanInkData.
          foreach (CTextBox xBox in xControl.Boxes)
          {
            // Ink rendering
            if (_RenderSettings.CTextRenderType == CTextRenderType.AllInk)
            {
              foreach (InkData xDrawData in xBox.InkData)
              {
                foreach (Stroke xStroke in xDrawData.Strokes)
                {
                  RenderStroke(xStroke, xPage, xBitmapPixelSize);
                }
              }
            }
            else if (_RenderSettings.CTextRenderType == CTextRenderType.CleanInk)
            {
              ArrayList xInkData = xBox.CleanInkData;
              if (xInkData.Count > 0)
              {
                InkData xDrawData = (InkData)xInkData[xInkData.Count - 1];
                if (xDrawData.Strokes.Count > 0)
                {
                  foreach (Stroke xStroke in xDrawData.Strokes)
                  {
                    RenderStroke(xStroke, xPage, xBitmapPixelSize);
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Draws the label's value with wrapping; unlike the Windows-control types, it does not depend
    /// on RenderWindowsControls.
    /// </summary>
    private void RenderDynamicLabel(DynamicLabel xControl)
    {
      RenderText(xControl, xControl.RenderFont, xControl.RenderColor, xControl.Value, true);
    }

    /// <summary>
    /// Restores the area, then draws ink or text according to FreeformRenderType; InkIfNoText draws
    /// ink when Value is empty and text otherwise. RenderText restores the area again, so drawing
    /// text after ink would erase the ink. The two conditions below never both hold, so that does
    /// not happen.
    /// </summary>
    private void RenderFreeform(Freeform xControl)
    {
      FormPage xPage = xControl.ParentPage;
      Point xBitmapPixelSize = new Point(_Bitmap.Width, _Bitmap.Height);

      // Restore from Bare Bitmap
      RestoreFromBareBitmap(xControl, xPage, xBitmapPixelSize);

      if (_RenderSettings.FreeformRenderType == FreeformRenderType.Ink ||
         (_RenderSettings.FreeformRenderType == FreeformRenderType.InkIfNoText && String.IsNullOrEmpty(xControl.Value)))
      {
        if (!_bNoStrokes)
        {
          foreach (InkData xDrawData in xControl.InkData)
          {
            foreach (Stroke xStroke in xDrawData.Strokes)
            {
              RenderStroke(xStroke, xPage, xBitmapPixelSize);
            }
          }
        }
      }

      if (_RenderSettings.FreeformRenderType == FreeformRenderType.FieldValues ||
          (_RenderSettings.FreeformRenderType == FreeformRenderType.InkIfNoText && !String.IsNullOrEmpty(xControl.Value)))
      {
        RenderText(xControl, xControl.RenderFont, xControl.RenderColor, xControl.Value, true);
      }
    }

    /// <summary>
    /// Restores the area and loads the current image, either from inline base-64 content or from
    /// the form attachment with the matching ID. It applies the file's own orientation and then the
    /// stored rotation, fits the image into the control while keeping its aspect ratio, and centres
    /// it. When ShowButtons is set, the button strip is taken off the height first. The current ink
    /// is then drawn over the image in the same rectangle. If no image bytes are found, only the
    /// restore happens.
    /// </summary>
    private void RenderImageAnnotation(ImageAnnotation xControl)
    {
      FormPage xPage = xControl.ParentPage;
      Point xBitmapPixelSize = new Point(_Bitmap.Width, _Bitmap.Height);

      // Restore from Bare Bitmap
      RestoreFromBareBitmap(xControl, xPage, xBitmapPixelSize);

      Graphics g = _Graphics;
      Size newSize = Size.DeepCopy(xControl.Size);
      if (xControl.ShowButtons)
      {
        newSize.Height -= xControl.ButtonHeight;
      }
      Size xDrawingSize = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, newSize);
      Point xRealOffset = xControl.Position;
      Point xUpperLeft = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, xRealOffset);

      System.Drawing.Point xDrawingOrigin = new System.Drawing.Point();
      xDrawingOrigin.X = (int)(Math.Round(xUpperLeft.X));
      xDrawingOrigin.Y = (int)(Math.Round(xUpperLeft.Y));
      System.Drawing.Size xRealSize = new System.Drawing.Size();
      xRealSize.Width = (int)(Math.Round(xDrawingSize.Width));
      xRealSize.Height = (int)(Math.Round(xDrawingSize.Height));

      System.Drawing.Rectangle rect;
      rect = new System.Drawing.Rectangle(xDrawingOrigin.X, xDrawingOrigin.Y, xRealSize.Width, xRealSize.Height);

      int rotation = 0;
      byte[] bAttachmentContents = null;
      // Every image entry marked Current is visited; if several are, the last one's rotation and
      // bytes win.
      foreach (ImageData xImageData in xControl.ImageData)
      {
        if (xImageData.Current)
        {
          rotation = xImageData.Rotation;
          if (!String.IsNullOrEmpty(xImageData.AttachmentContent))
          {
            bAttachmentContents = Convert.FromBase64String(xImageData.AttachmentContent);
          }
          else
          {
            foreach (AttachmentData attachment in xControl.ParentForm.Attachments)
            {
              if (attachment.ID == xImageData.AttachmentID)
              {
                bAttachmentContents = attachment.BinaryData;
                break;
              }
            }
          }
        }
      }

      if (bAttachmentContents != null)
      {
        MemoryStream iMemory = new MemoryStream(bAttachmentContents, 0, bAttachmentContents.Length);
        Image image = Image.FromStream(iMemory);
        // Property 0x0112 holds an orientation code; only codes 6 and 8 turn the image, and any
        // other code leaves it as stored.
        foreach (System.Drawing.Imaging.PropertyItem xPropItem in image.PropertyItems)
        {
          if (xPropItem.Id == 0x0112)
          {
            switch (xPropItem.Value[0])
            {
              //flip 90 for a value of 6 and 270 for a value of 8, according to EXIF docs
              case 6:
                image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                break;
              case 8:
                image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                break;
            }
          }
        }
        // The stored rotation is applied after the file orientation; values other than 90, 180 and
        // 270 mean no turn.
        switch (rotation)
        {
          case 90:
            image.RotateFlip(RotateFlipType.Rotate90FlipNone);
            break;
          case 180:
            image.RotateFlip(RotateFlipType.Rotate180FlipNone);
            break;
          case 270:
            image.RotateFlip(RotateFlipType.Rotate270FlipNone);
            break;
        }

        // rotation may have changed the width / height
        int w = image.Width;
        // The fit first sets the width to the box width and scales the height with it; if that is
        // too tall, it sets the height to the box height and scales the width. Example: an 800×600
        // image in a 400×400 box becomes 400×300, drawn 50 px down. A 200×400 image in a 400×300
        // box becomes 400×800, then 150×300, drawn 125 px in.
        int h = image.Height;

        // fit to longish
        if (w < xRealSize.Width)
        {
          h = (int)(((double)xRealSize.Width) / ((double)w) * h);
          w = xRealSize.Width;
        }
        else if (w > xRealSize.Width)
        {
          h = (int)(((double)h) / ((double)w) * xRealSize.Width);
          w = xRealSize.Width;
        }

        // but redo if does not fit tall
        if (h > xRealSize.Height)
        {
          w = (int)(((double)w) / ((double)h) * xRealSize.Height);
          h = xRealSize.Height;
        }

        // The offsets centre the fitted image; the same position and size are reused for the ink
        // below, so the strokes line up with it.
        g.PageUnit = GraphicsUnit.Pixel;
        g.DrawImage(image, xDrawingOrigin.X + (xRealSize.Width - w) / 2, xDrawingOrigin.Y + (xRealSize.Height - h) / 2, w, h);
        image.Dispose();
        iMemory.Dispose();

        // Now we need to render the ink if not hidden, shifted to the
        // same spot the image was drawn at above.
        if (!_bNoStrokes)
        {
          // Ink comes from the same Current entries, each with its own rotation, and is mapped as
          // fractions of the drawn image.
          foreach (ImageData xImageData in xControl.ImageData)
          {
            if (xImageData.Current)
            {
              Rect boundingRect = new Rect();
              boundingRect.Location = new Point(xDrawingOrigin.X + (xRealSize.Width - w) / 2, xDrawingOrigin.Y + (xRealSize.Height - h) / 2);
              boundingRect.Size = new Size(w, h);
              foreach (InkData xDrawData in xImageData.InkData)
              {
                foreach (Stroke xStroke in xDrawData.Strokes)
                {
                  RenderStrokeAsPercent(xStroke, xPage, boundingRect, xImageData.Rotation);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Draws the ink edit's value as wrapped text, and only when Windows-control rendering is
    /// enabled.
    /// </summary>
    private void RenderInkEdit(InkEdit xControl)
    {
      if (_bRenderWindowsControls)
      {
        RenderText(xControl, xControl.RenderFont, xControl.RenderColor, xControl.Value, true);
      }
    }

    /// <summary>
    /// Draws the picklist's value as unwrapped text, and only when Windows-control rendering is
    /// enabled.
    /// </summary>
    private void RenderPicklist(Picklist xControl)
    {
      if (_bRenderWindowsControls)
      {
        RenderText(xControl, xControl.RenderFont, xControl.RenderColor, xControl.Value, false);
      }
    }

    /// <summary>
    /// Draws one control onto _Bitmap, creating the Graphics object if needed. The mutex serialises
    /// calls on this engine. The mutex is released on every path, including when an exception is
    /// thrown.
    /// </summary>
    internal void DrawField(FormControl xControl, Boolean skipRegions)
    {
      // If bShowFormValues is false at the end, the control's area is restored from _BareBitmap
      // after its renderer has run, which erases whatever was drawn. Control types without a
      // renderer here end up this way too.
      Boolean bShowFormValues = true;
      _DrawFieldMutex.WaitOne();
      try
      {
      // Binds _Graphics to _Bitmap on first use; _Bitmap must already be set.
      if (_Graphics == null)
      {
        _Graphics = Graphics.FromImage(_Bitmap);
      }

      // we can't render drop downs and windows fields onto the form itself - only onto an alternate image
      if (xControl.GetType() == typeof(AudioAnnotation))
      {
        AudioAnnotation xAudioControl = (AudioAnnotation)xControl;
        RenderAudioAnnotation(xAudioControl);
        // With Windows controls off, the audio text just drawn is covered again by the restore
        // below.
        if (!_bRenderWindowsControls)
        {
          bShowFormValues = false;
        }
      }
      else if (xControl.GetType() == typeof(Barcode))
      {
        Barcode xBarcode = (Barcode)xControl;
        // Outside RenderPage, a control flagged highlight-only is skipped once and its area is
        // restored. The flag is cleared here, so the next DrawField on it draws normally.
        // RenderPage sets _IgnoreHighlightOnly, so the flag is neither read nor cleared there.
        if (!_IgnoreHighlightOnly)
        {
          if (!xBarcode._bHighlightOnly)
          {
            RenderBarcode(xBarcode);
            if (!_bRenderWindowsControls)
            {
              bShowFormValues = false;
            }
          }
          else
          {
            xBarcode._bHighlightOnly = false;
            bShowFormValues = false;
          }
        }
        else
        {
          RenderBarcode(xBarcode);
          if (!_bRenderWindowsControls)
          {
            bShowFormValues = false;
          }
        }
      }
      else if (xControl.GetType() == typeof(CheckboxGroup))
      {
        CheckboxGroup xCheckboxGroupControl = (CheckboxGroup)xControl;
        RenderCheckboxGroup(xCheckboxGroupControl);
      }
      else if (xControl.GetType() == typeof(CTextField))
      {
        CTextField xCTextFieldControl = (CTextField)xControl;
        RenderCTextField(xCTextFieldControl);
      }
      else if (xControl.GetType() == typeof(DynamicLabel))
      {
        DynamicLabel xDynamicLabelControl = (DynamicLabel)xControl;
        RenderDynamicLabel(xDynamicLabelControl);
      }
      else if (xControl.GetType() == typeof(Freeform))
      {
        Freeform xFreeformControl = (Freeform)xControl;
        RenderFreeform(xFreeformControl);
      }
      else if (xControl.GetType() == typeof(ImageAnnotation))
      {
        ImageAnnotation xImageAnnotationControl = (ImageAnnotation)xControl;
        RenderImageAnnotation(xImageAnnotationControl);
      }
      else if (xControl.GetType() == typeof(InkEdit))
      {
        InkEdit xInkEditControl = (InkEdit)xControl;
        // Handles highlight-only ink edits the same one-shot way as barcodes.
        if (!_IgnoreHighlightOnly)
        {
          if (!xInkEditControl._bHighlightOnly)
          {
            RenderInkEdit(xInkEditControl);
            if (!_bRenderWindowsControls)
            {
              bShowFormValues = false;
            }
          }
          else
          {
            xInkEditControl._bHighlightOnly = false;
            bShowFormValues = false;
          }
        }
        else
        {
          RenderInkEdit(xInkEditControl);
          if (!_bRenderWindowsControls)
          {
            bShowFormValues = false;
          }
        }
      }
      else if (xControl.GetType() == typeof(Picklist))
      {
        Picklist xPicklistControl = (Picklist)xControl;
        RenderPicklist(xPicklistControl);
        if (!_bRenderWindowsControls)
        {
          bShowFormValues = false;
        }
      }
      else if (xControl.GetType() == typeof(Region))
      {
        // Regions are drawn only when they are not skipped and RegionRenderType is Render.
        // RenderPage passes skipRegions true in its first pass and false in its last, so regions
        // land on top of controls and page ink. The fill and 2 px border use the region's
        // highlight rectangle, grown by 1 px at the top-left and by 2 px in size.
        if (!skipRegions && RenderSettings.RegionRenderType == RegionRenderType.Render)
        {
          Region xRegionControl = (Region)xControl;
          if (xRegionControl.Visible)
          {
            FormPage xPage = xControl.ParentPage;
            Point xBitmapPixelSize = new Point(_Bitmap.Width, _Bitmap.Height);
            //make sure highlight rect starts at least 1 pixel earlier than region
            Point xTextPixelDrawing1 = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, xRegionControl.HighlightRectangle.Location);
            xTextPixelDrawing1.X -= 1.0;
            xTextPixelDrawing1.Y -= 1.0;
            Point xTextPixelDrawing2 = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, xRegionControl.HighlightRectangle.Size);
            xTextPixelDrawing2.X += 2.0;
            xTextPixelDrawing2.Y += 2.0;
            _Graphics.PageUnit = GraphicsUnit.Pixel;
            SolidBrush xBrush = new SolidBrush(xRegionControl.HighlightColor);
            _Graphics.FillRectangle(xBrush,
                    (float)(Math.Round(xTextPixelDrawing1.X)),
                    (float)(Math.Round(xTextPixelDrawing1.Y)),
                    (float)(Math.Round(xTextPixelDrawing2.X)),
                    (float)(Math.Round(xTextPixelDrawing2.Y)));
            System.Drawing.Pen xPen = new System.Drawing.Pen(xRegionControl.HighlightRectangleColor, 2);
            _Graphics.DrawRectangle(xPen,
                        (float)(Math.Round(xTextPixelDrawing1.X)),
                        (float)(Math.Round(xTextPixelDrawing1.Y)),
                        (float)(Math.Round(xTextPixelDrawing2.X)),
                        (float)(Math.Round(xTextPixelDrawing2.Y)));
            xPen.Dispose();
            xBrush.Dispose();
          }
        }
        // Regions never trigger the bare restore, which would erase the region just drawn.
        bShowFormValues = true;
      }
      else
      {
        // Types without a renderer here get their area restored and nothing else.
        bShowFormValues = false;
      }

      FormPage xPageToRedraw = xControl.ParentPage;
      Point xBitmapPixelSize1 = new Point(_Bitmap.Width, _Bitmap.Height);

      // Restore from Bare Bitmap
      if (!bShowFormValues && _BareBitmap != null)
      {
        Point xRealRestoreDrawing1 = new Point();
        Point xRealRestoreDrawing2 = new Point();

        xRealRestoreDrawing1.X = xControl.Position.X;
        xRealRestoreDrawing1.Y = xControl.Position.Y;
        xRealRestoreDrawing2.X = xControl.Position.X + xControl.Size.Width;
        xRealRestoreDrawing2.Y = xControl.Position.Y + xControl.Size.Height;

        Point xRestorePixelDrawing1 = Convert_RealToDrawingPixel(xPageToRedraw.Size, xBitmapPixelSize1, xRealRestoreDrawing1);
        Point xRestorePixelDrawing2 = Convert_RealToDrawingPixel(xPageToRedraw.Size, xBitmapPixelSize1, xRealRestoreDrawing2);

        // The padding here is 5 px per side, wider than the 2 px the renderers use for their own
        // restore.
        System.Drawing.Rectangle xRestoreClipPixelDrawing = new System.Drawing.Rectangle((int)Math.Round(xRestorePixelDrawing1.X) - 5, (int)Math.Round(xRestorePixelDrawing1.Y) - 5, (int)Math.Round(xRestorePixelDrawing2.X - xRestorePixelDrawing1.X) + 10, (int)Math.Round(xRestorePixelDrawing2.Y - xRestorePixelDrawing1.Y) + 10);
        _Graphics.PageUnit = GraphicsUnit.Pixel;

        if (_BareBitmap != null)
        {
          _Graphics.DrawImage(_BareBitmap, (int)Math.Round(xRestorePixelDrawing1.X) - 5, (int)Math.Round(xRestorePixelDrawing1.Y) - 5, xRestoreClipPixelDrawing, GraphicsUnit.Pixel);
        }
      }
      // The highlight is drawn last, over the rendered value: a fill in HighlightColor, then a 2
      // px border in HighlightRectangleColor. The rectangle's size goes through the same
      // page-to-pixel ratio as a point. The start then moves 1 px up and left, and the size grows
      // by 2. Example: location (5, 3) and size (2, 1) on a 20×25 page at 1000×1250 px give (249,
      // 149, 102, 52).
      if (_bHighlight && xControl.Highlight)
      {
        //make sure highlight rect starts at least 1 pixel earlier than control
        Point xTextPixelDrawing1 = Convert_RealToDrawingPixel(xPageToRedraw.Size, xBitmapPixelSize1, xControl.HighlightRectangle.Location);
        xTextPixelDrawing1.X -= 1.0;
        xTextPixelDrawing1.Y -= 1.0;

        Point xTextPixelDrawing2 = Convert_RealToDrawingPixel(xPageToRedraw.Size, xBitmapPixelSize1, xControl.HighlightRectangle.Size);
        xTextPixelDrawing2.X += 2.0;
        xTextPixelDrawing2.Y += 2.0;

        _Graphics.PageUnit = GraphicsUnit.Pixel;
        SolidBrush xBrush = new SolidBrush(xControl.HighlightColor);
        _Graphics.FillRectangle(xBrush,
                                (float)(Math.Round(xTextPixelDrawing1.X)),
                                (float)(Math.Round(xTextPixelDrawing1.Y)),
                                (float)(Math.Round(xTextPixelDrawing2.X)),
                                (float)(Math.Round(xTextPixelDrawing2.Y)));

        System.Drawing.Pen xPen = new System.Drawing.Pen(xControl.HighlightRectangleColor, 2);
        _Graphics.DrawRectangle(xPen,
                                (float)(Math.Round(xTextPixelDrawing1.X)),
                                (float)(Math.Round(xTextPixelDrawing1.Y)),
                                (float)(Math.Round(xTextPixelDrawing2.X)),
                                (float)(Math.Round(xTextPixelDrawing2.Y)));

        xPen.Dispose();
        xBrush.Dispose();
      }

      if (_bHighlight)
      {
        // Checkbox groups and CText fields also highlight their individual boxes, each with its
        // own colours, whatever the control's own Highlight flag says.
        if (xControl is CheckboxGroup)
        {
          foreach (Checkbox xBox in ((CheckboxGroup)xControl).Boxes)
          {
            if (xBox.Highlight)
            {
              //make sure highlight rect starts at least 1 pixel earlier than control
              Point xTextPixelDrawing1 = Convert_RealToDrawingPixel(xPageToRedraw.Size, xBitmapPixelSize1, xBox.HighlightRectangle.Location);
              xTextPixelDrawing1.X -= 1.0;
              xTextPixelDrawing1.Y -= 1.0;

              Point xTextPixelDrawing2 = Convert_RealToDrawingPixel(xPageToRedraw.Size, xBitmapPixelSize1, xBox.HighlightRectangle.Size);
              xTextPixelDrawing2.X += 2.0;
              xTextPixelDrawing2.Y += 2.0;

              _Graphics.PageUnit = GraphicsUnit.Pixel;
              SolidBrush xBrush = new SolidBrush(xBox.HighlightColor);
              _Graphics.FillRectangle(xBrush,
                                      (float)(Math.Round(xTextPixelDrawing1.X)),
                                      (float)(Math.Round(xTextPixelDrawing1.Y)),
                                      (float)(Math.Round(xTextPixelDrawing2.X)),
                                      (float)(Math.Round(xTextPixelDrawing2.Y)));

              System.Drawing.Pen xPen = new System.Drawing.Pen(xBox.HighlightRectangleColor, 2);
              _Graphics.DrawRectangle(xPen,
                                      (float)(Math.Round(xTextPixelDrawing1.X)),
                                      (float)(Math.Round(xTextPixelDrawing1.Y)),
                                      (float)(Math.Round(xTextPixelDrawing2.X)),
                                      (float)(Math.Round(xTextPixelDrawing2.Y)));

              xPen.Dispose();
              xBrush.Dispose();
            }
          }
        }
        // Applies the same per-box highlight to CText boxes.
        if (xControl is CTextField)
        {
          foreach (CTextBox xBox in ((CTextField)xControl).Boxes)
          {
            if (xBox.Highlight)
            {
              //make sure highlight rect starts at least 1 pixel earlier than control
              Point xTextPixelDrawing1 = Convert_RealToDrawingPixel(xPageToRedraw.Size, xBitmapPixelSize1, xBox.HighlightRectangle.Location);
              xTextPixelDrawing1.X -= 1.0;
              xTextPixelDrawing1.Y -= 1.0;

              Point xTextPixelDrawing2 = Convert_RealToDrawingPixel(xPageToRedraw.Size, xBitmapPixelSize1, xBox.HighlightRectangle.Size);
              xTextPixelDrawing2.X += 2.0;
              xTextPixelDrawing2.Y += 2.0;

              _Graphics.PageUnit = GraphicsUnit.Pixel;
              SolidBrush xBrush = new SolidBrush(xBox.HighlightColor);
              _Graphics.FillRectangle(xBrush,
                                      (float)(Math.Round(xTextPixelDrawing1.X)),
                                      (float)(Math.Round(xTextPixelDrawing1.Y)),
                                      (float)(Math.Round(xTextPixelDrawing2.X)),
                                      (float)(Math.Round(xTextPixelDrawing2.Y)));

              System.Drawing.Pen xPen = new System.Drawing.Pen(xBox.HighlightRectangleColor, 2);
              _Graphics.DrawRectangle(xPen,
                                      (float)(Math.Round(xTextPixelDrawing1.X)),
                                      (float)(Math.Round(xTextPixelDrawing1.Y)),
                                      (float)(Math.Round(xTextPixelDrawing2.X)),
                                      (float)(Math.Round(xTextPixelDrawing2.Y)));

              xPen.Dispose();
              xBrush.Dispose();
            }
          }
        }
      }
      }
      finally
      {
        _DrawFieldMutex.ReleaseMutex();
      }
    }

    /// <summary>
    /// Builds a bitmap of xRegion at DPCX×DPCY pixels per page unit. It holds the matching crop of
    /// a proportional background and one CText field's ink, without rendering the rest of the page.
    /// Returns null for a null page or region, for non-positive densities, or when no background is
    /// within the 0.3% size tolerance. The engine's _Graphics is left pointing at the returned
    /// bitmap's surface, which is how RenderStroke draws into it.
    /// </summary>
    internal System.Drawing.Bitmap QuickRenderCTextField(FormPage xPage, Rect xRegion, double DPCX, double DPCY, CTextField xctl)
    {
      if (xPage == null) { return null; }
      if (xRegion == null) { return null; }
      if (DPCX <= 0.0 || DPCY <= 0.0) { return null; }

      BackgroundImage xBackgroundToRender = FindCorrectBackground(xPage, Math.Max(DPCX, DPCY), true);
      if (xBackgroundToRender == null) { return null; }

      // A background kept only as contents, with no file name, is read from its base-64 text.
      Bitmap xPageBitmap = !string.IsNullOrEmpty(xBackgroundToRender.ImageFile) ? new Bitmap(xBackgroundToRender.ImageFile) : new Bitmap(new MemoryStream(Convert.FromBase64String(xBackgroundToRender.Contents)));
      // Background pixels per page unit, taken from the widths; the proportional check makes
      // heights scale nearly the same. Example: a 1727 px image of a 21.59-wide page gives about
      // 80.
      double scaleFactor = xPageBitmap.Width / xPage.Size.Width;

      Bitmap xRegionBitmap = new Bitmap((int)Math.Round(xRegion.Size.Width * DPCX), (int)Math.Round(xRegion.Size.Height * DPCY));
      xRegionBitmap.SetResolution((float)(DPCX * 2.54), (float)(DPCY * 2.54));
      Graphics g = Graphics.FromImage(xRegionBitmap);
      g.PageUnit = GraphicsUnit.Pixel;

      // The crop source is the region in background pixels; RealLowerRight holds the region's
      // size, which is what Rectangle expects.
      Point RealUpperLeft = new Point(xRegion.Location.X * scaleFactor, xRegion.Location.Y * scaleFactor);
      Point RealLowerRight = new Point(xRegion.Size.Width * scaleFactor, xRegion.Size.Height * scaleFactor);

      System.Drawing.Rectangle clipSrc = new System.Drawing.Rectangle((int)RealUpperLeft.X, (int)RealUpperLeft.Y, (int)RealLowerRight.X, (int)RealLowerRight.Y);
      System.Drawing.Rectangle clipDest = new System.Drawing.Rectangle(0, 0, xRegionBitmap.Size.Width - 1, xRegionBitmap.Size.Height - 1);

      // Bicubic resampling converts the background's density to DPCX and DPCY.
      g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

      g.DrawImage(xPageBitmap, clipDest, clipSrc, GraphicsUnit.Pixel);
      _Graphics = g;
      xPageBitmap.Dispose();

      // Now convert g to a pixel layer and render in the CTextField
      Point xRestoreOffset = new Point(0 - xRegion.Location.X, 0 - xRegion.Location.Y);
      // xRestoreOffset moves strokes so the region's top-left corner sits at 0,0. RenderStroke
      // positions strokes in millimetres against the region bitmap's DPC × 2.54 dpi resolution,
      // which puts one page unit at DPC pixels.
      Point xBitSize = new Point(DPCX * xPage.Size.Width, DPCY * xPage.Size.Height);

      foreach (CTextBox xBox in xctl.Boxes)
      {
        // Ink rendering
        if (_RenderSettings.CTextRenderType == CTextRenderType.AllInk)
        {
          foreach (InkData xDrawData in xBox.InkData)
          {
            foreach (Stroke xStroke in xDrawData.Strokes)
            {
              RenderStroke(xStroke, xPage, xBitmapPixelSize: xBitSize, xOffset: xRestoreOffset);
            }
          }
        }
        else
        {
          // Outside AllInk, only the last ink entry is drawn. It is drawn only when the box's
          // current data came from ink, or from verification with a value other than a single
          // space.
          if (xBox.CurrentData != null && (xBox.CurrentData.EntryMode == DataEntryMode.Ink ||
                                           (xBox.CurrentData.EntryMode == DataEntryMode.Verification && xBox.CurrentData.Value != " ")))
          {
            if (xBox.InkData.Count > 0)
            {
              if (((InkData)xBox.InkData[xBox.InkData.Count - 1]).Strokes.Count > 0)
              {
                foreach (Stroke xStroke in ((InkData)xBox.InkData[xBox.InkData.Count - 1]).Strokes)
                {
                  RenderStroke(xStroke: xStroke, xPage: xPage, xBitmapPixelSize: xBitSize, xOffset: xRestoreOffset);
                }
              }
            }
          }
        }
      }
      return xRegionBitmap;
    }

    /// <summary>
    /// Renders the whole page at DPC with RenderPage, using all current settings, then copies
    /// xRegion into a new bitmap at DPC × 2.54 dpi; the full page bitmap is disposed. A null page
    /// or region, a DPC of zero, or a failed page render all give null.
    /// </summary>
    public System.Drawing.Bitmap RenderRegion(FormPage xPage, Rect xRegion, double DPC)
    {
      if (xPage == null) { return null; }
      if (xRegion == null) { return null; }
      if (DPC == 0.0) { return null; }

      Bitmap xPageBitmap = RenderPage(xPage, DPC);
      if (xPageBitmap == null) { return null; }

      Point xBitmapPixelSize = new Point(xPageBitmap.Width, xPageBitmap.Height);

      // Both the location and the size go through the proportional mapping, and the mapped size
      // becomes the new bitmap's pixel size. Example: at DPC 100, a region of size 2×1 becomes
      // about 200×100 px.
      Point RealUpperLeft = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, xRegion.Location);
      Point RealLowerRight = Convert_RealToDrawingPixel(xPage.Size, xBitmapPixelSize, xRegion.Size);

      Bitmap xRegionBitmap = new Bitmap((int)Math.Round(RealLowerRight.X), (int)Math.Round(RealLowerRight.Y));
      xRegionBitmap.SetResolution((float)(DPC * 2.54), (float)(DPC * 2.54));
      Graphics g = Graphics.FromImage(xRegionBitmap);
      System.Drawing.Rectangle clipSrc = new System.Drawing.Rectangle((int)RealUpperLeft.X, (int)RealUpperLeft.Y, (int)(RealLowerRight.X + RealUpperLeft.X), (int)(RealLowerRight.Y + RealUpperLeft.Y));

      g.DrawImage(xPageBitmap, 0, 0, clipSrc, GraphicsUnit.Pixel);
      xPageBitmap.Dispose();

      return xRegionBitmap;
    }

    /// <summary>
    /// Cuts xRegion out of an existing page bitmap using that bitmap's own DPI: page units are
    /// divided by 2.54 to give inches, then multiplied by the DPI. Example: at 200 dpi, a region at
    /// x = 2.54 starts at pixel 200. The result keeps the source DPI, and the source bitmap is not
    /// disposed.
    /// </summary>
    public System.Drawing.Bitmap CropRegion(Bitmap xPageBitmap, Rect xRegion)
    {
      if (xPageBitmap == null) { return null; }
      if (xRegion == null) { return null; }

      Graphics xPageGraphics = Graphics.FromImage(xPageBitmap);
      xPageGraphics.PageUnit = GraphicsUnit.Pixel;

      Point RealUpperLeft = new Point();
      RealUpperLeft.X = xRegion.Location.X * xPageGraphics.DpiX / 2.54;
      RealUpperLeft.Y = xRegion.Location.Y * xPageGraphics.DpiY / 2.54;

      Point RealLowerRight = new Point();
      RealLowerRight.X = xRegion.Size.Width * xPageGraphics.DpiX / 2.54;
      RealLowerRight.Y = xRegion.Size.Height * xPageGraphics.DpiY / 2.54;

      Bitmap xRegionBitmap = new Bitmap((int)Math.Round(RealLowerRight.X), (int)Math.Round(RealLowerRight.Y));
      xRegionBitmap.SetResolution(xPageGraphics.DpiX, xPageGraphics.DpiY);
      Graphics g = Graphics.FromImage(xRegionBitmap);
      System.Drawing.Rectangle clipSrc = new System.Drawing.Rectangle((int)RealUpperLeft.X, (int)RealUpperLeft.Y, (int)(RealLowerRight.X + RealUpperLeft.X), (int)(RealLowerRight.Y + RealUpperLeft.Y));

      g.DrawImage(xPageBitmap, 0, 0, clipSrc, GraphicsUnit.Pixel);
      xPageGraphics.Dispose();

      return xRegionBitmap;
    }

    /// <summary>
    /// Renders the control's rectangle through RenderRegion. Any exception is written to the
    /// console and turned into null, so callers see a failure only as a null bitmap.
    /// </summary>
    public System.Drawing.Bitmap RenderField(FormControl xControl, double DPC)
    {
      if (xControl == null) { return null; }
      if (DPC == 0.0) { return null; }

      FormPage xPage = xControl.ParentPage;
      Rect xRegion = new Rect();
      xRegion.Location = xControl.Position;
      xRegion.Size = xControl.Size;
      try
      {
        return RenderRegion(xPage, xRegion, DPC);
      }
      catch (Exception e)
      {
        Console.WriteLine(e.Message);
        return null;
      }
    }

    /// <summary>
    /// Cuts the control's rectangle from a page bitmap that is already rendered, without a new page
    /// render.
    /// </summary>
    public System.Drawing.Bitmap CropField(Bitmap xPageBitmap, FormControl xControl)
    {
      if (xPageBitmap == null) { return null; }
      if (xControl == null) { return null; }

      Rect xRegion = new Rect();
      xRegion.Location = xControl.Position;
      xRegion.Size = xControl.Size;

      return CropRegion(xPageBitmap, xRegion);
    }

    //make singleControl a control name, ie, "CTF1", to ONLY render that control
    public System.Drawing.Bitmap RenderPage(FormPage xPage, double DPC, String singleControl = null)
    {
      // Renders a page at DPC pixels per page unit and returns a new bitmap; the engine's own
      // _Bitmap and _Graphics are disposed and cleared before returning. It returns null for a
      // null page or a DPC of zero, for a missing background when RenderBackground is on, and for
      // any logged exception other than running out of memory while drawing.
      if (xPage == null) { return null; }
      if (DPC == 0.0) { return null; }

      // Held true for the whole render and reset in finally, so highlight-only barcodes and ink
      // edits are drawn on full pages and keep their flag.
      _IgnoreHighlightOnly = true;

      try
      {
        // Pixel size is DPC times the page size, rounded. Example: DPC 80 on a 21.59 × 27.94 page
        // gives 1727 × 2235.
        int nWidth = (int)Math.Round(DPC * xPage.Size.Width);
        int nHeight = (int)Math.Round(DPC * xPage.Size.Height);

        if (_bBackground)
        {
          // The non-proportional search picks a resolution without checking the image's shape; the
          // image is then stretched to the exact page size.
          BackgroundImage xBackgroundToRender = FindCorrectBackground(xPage, DPC, false);
          if (xBackgroundToRender == null) { return null; }

          // A background kept only as contents, with no file name, is read from its base-64 text.
          Bitmap xPageBitmap = !string.IsNullOrEmpty(xBackgroundToRender.ImageFile) ? new Bitmap(xBackgroundToRender.ImageFile) : new Bitmap(new MemoryStream(Convert.FromBase64String(xBackgroundToRender.Contents)));

          Graphics g = Graphics.FromImage(xPageBitmap);

          // An image already at the exact pixel size is drawn on directly instead of being copied;
          // it becomes _Bitmap and is disposed with it at the end.
          if (nWidth == xPageBitmap.Width && nHeight == xPageBitmap.Height)
          {
            // no conversion needed
            _Bitmap = xPageBitmap;
            _Graphics = Graphics.FromImage(_Bitmap);
          }
          else
          {
            // Otherwise a new bitmap at DPC × 2.54 dpi receives the background, scaled
            // bicubically. That resolution makes RenderStroke's millimetre coordinates line up
            // with pixel positions.
            _Bitmap = new Bitmap(nWidth, nHeight);
            _Bitmap.SetResolution((float)(DPC * 2.54), (float)(DPC * 2.54));

            _Graphics = Graphics.FromImage(_Bitmap);
            _Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            _Graphics.DrawImage(xPageBitmap, 0, 0, nWidth, nHeight);

            g.Dispose();
            xPageBitmap.Dispose();
          }
        }
        else
        {
          // Without a background, a white page of the same size and resolution is used instead.
          _Bitmap = new Bitmap(nWidth, nHeight);
          _Bitmap.SetResolution((float)(DPC * 2.54), (float)(DPC * 2.54));

          _Graphics = Graphics.FromImage(_Bitmap);

          // Optionally smooth out the background scale
          _Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
          _Graphics.PageUnit = GraphicsUnit.Pixel;
          _Graphics.FillRectangle(_SolidWhiteBrush, 0, 0, nWidth, nHeight);
        }
        Point xBitmapPixelSize = new Point(nWidth, nHeight);

        try
        {
          // First pass: each control in page order, with regions skipped; singleControl limits
          // this pass to the control with that name.
          foreach (FormControl xControl in xPage.Controls)
          {
            if (singleControl == null || singleControl == xControl.Name)
            {
              DrawField(xControl, true);
            }
          }

          // Page-level ink goes on after the controls, so it appears over their values; NoRender
          // leaves it out.
          if (_RenderSettings.PageRenderType != PageRenderType.NoRender)
          {
            // Render page ink
            foreach (InkData xDrawInk in xPage.InkData)
            {
              foreach (Stroke st in xDrawInk.Strokes)
              {
                RenderStroke(st, xPage, xBitmapPixelSize);
              }
            }
          }

          // The final pass draws regions over everything else; singleControl does not filter this
          // pass.
          foreach (FormControl xControl in xPage.Controls)
          {
            if (xControl.GetType() == typeof(Region))
            {
              DrawField(xControl, false);
            }
          }
        }
        catch (System.OutOfMemoryException eOME)
        {
          // Running out of memory partway through drawing is logged, and the partly drawn page is
          // still returned.
          Globals.LogException(eOME);
        }

        {
          // A clone is returned so the internal bitmap and surface can be released, and the caller
          // owns the clone. Afterwards _Bitmap and _Graphics stay null until the next page render.
          Bitmap xBitmapClone = (Bitmap)_Bitmap.Clone();

          _Graphics.Dispose();
          _Graphics = null;
          _Bitmap.Dispose();
          _Bitmap = null;
          return xBitmapClone;
        }
      }
      catch (Exception e)
      {
        Globals.LogException(e);
        return null;
      }
      finally
      {
        // Reset on every exit path, including the early returns.
        _IgnoreHighlightOnly = false;
      }
    }

    //----------------------------------------------------------
    //                      PRIVATE METHODS
    //----------------------------------------------------------

    internal static Point Convert_RealToDrawingPixel(Size xPageSize, Size xDrawingSize, Point xOrigPoint)
    {
      // Maps a page-space point to pixels on each axis by its share of the page size times the
      // drawing size. Example: x = 5 on a 20-wide page drawn 1000 px wide gives 250. Callers also
      // pass sizes, which scale the same way as a width and height.
      return new Point() { X = (xOrigPoint.X / xPageSize.Width) * xDrawingSize.Width, Y = (xOrigPoint.Y / xPageSize.Height) * xDrawingSize.Height };
    }
  }
}
