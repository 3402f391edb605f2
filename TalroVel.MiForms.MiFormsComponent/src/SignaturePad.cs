/*
 * Connects a form-hosted ActiveX signature pad and turns its raw pen samples into strokes in
 * target coordinates. OpenConnection reads the device's raw data range and physical size and
 * subscribes HandlePadData. Target chooses where strokes land and how they are scaled.
 * HandlePadData collects touched points into the current stroke and raises InkAdded when the pen
 * lifts. CloseConnection, also called from Dispose, unsubscribes and closes the device.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AxEpadInkLib;

namespace TalroVel.MiForms
{
[Serializable]
public class SignaturePad : System.Windows.Forms.Form
{
/// <summary>
/// Required designer variable.
/// </summary>
[NonSerialized]
private System.ComponentModel.Container components = null;
private bool _bConnected;

[NonSerialized]
private AxEpadInkLib.AxEpadInk axEpadInk1;
private AxEpadInkLib._DEpadInkEvents_FirePadDataEventHandler _PadDataEventHandler;

/// <summary>
/// Raw coordinate range reported by the device, used to normalize pen samples.
/// </summary>
private Point _MinPoint = new Point();
private Point _MaxPoint = new Point();
/// <summary>
/// Physical pad size derived in OpenConnection, used as the unscaled output extent.
/// </summary>
private Size _DeviceSize = new Size();
/// <summary>
/// Output origin added to every mapped point.
/// </summary>
private Point _OffsetPoint = new Point();
/// <summary>
/// Output extent; equals _DeviceSize unless a Target overload sets otherwise.
/// </summary>
private Size _ScaleSize = new Size();
private Stroke _CurrentStroke = new Stroke();

public bool Connected
{
	get { return _bConnected; }
}

public Size DeviceSize
{
	get { return _DeviceSize; }
}

internal SignaturePad()
{
	//
	// Required for Windows Form Designer support
	//
	InitializeComponent();
}

/// <summary>
/// Clean up any resources being used.
/// </summary>
protected override void Dispose( bool disposing )
{
	// Closing first removes the event handler before the ActiveX control is disposed.
	if ( _bConnected )
		CloseConnection();

	if( disposing )
	{
		if (components != null)
		{
			components.Dispose();
		}
	}
	base.Dispose( disposing );
}

#region Windows Form Designer generated code
/// <summary>
/// Required method for Designer support - do not modify
/// the contents of this method with the code editor.
/// </summary>
private void InitializeComponent()
{
	System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SignaturePad));
	this.axEpadInk1 = new AxEpadInkLib.AxEpadInk();
	((System.ComponentModel.ISupportInitialize)(this.axEpadInk1)).BeginInit();
	this.SuspendLayout();
	//
	// axEpadInk1
	//
	this.axEpadInk1.Enabled = true;
	this.axEpadInk1.Location = new System.Drawing.Point(64, 8);
	this.axEpadInk1.Name = "axEpadInk1";
	this.axEpadInk1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axEpadInk1.OcxState")));
	this.axEpadInk1.Size = new System.Drawing.Size(100, 50);
	this.axEpadInk1.TabIndex = 1;
	//
	// SignaturePad
	//
	this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
	this.ClientSize = new System.Drawing.Size(264, 109);
	this.Controls.Add(this.axEpadInk1);
	this.Name = "SignaturePad";
	this.Text = "SignaturePad";
	((System.ComponentModel.ISupportInitialize)(this.axEpadInk1)).EndInit();
	this.ResumeLayout(false);

}
#endregion

/// <summary>
/// Returns false if already connected or if the device open call returns zero or less; otherwise it
/// captures the device geometry and starts receiving pad data.
/// </summary>
public bool OpenConnection()
{
	if ( _bConnected )
		return false;

	if ( axEpadInk1.OpenConnection(0) > 0 )
	{
		_MinPoint.X = axEpadInk1.connGetDataRangeMinX();
		_MinPoint.Y = axEpadInk1.connGetDataRangeMinY();
		_MaxPoint.X = axEpadInk1.connGetDataRangeMaxX();
		_MaxPoint.Y = axEpadInk1.connGetDataRangeMaxY();

	    // Set data area to equal device area
	    _DeviceSize.Width = axEpadInk1.connGetPhysicalX() * 2.54;
	    // Width and height are the physical values multiplied by 2.54.
	    _DeviceSize.Height = axEpadInk1.connGetPhysicalY() * 2.54;

        // Resets scaling so output matches device size until Target is called.
        _ScaleSize = new Size( _DeviceSize.Width, _DeviceSize.Height );

		// The delegate is created once and reused so CloseConnection can remove the same instance.
		if ( _PadDataEventHandler == null )
			_PadDataEventHandler = new AxEpadInkLib._DEpadInkEvents_FirePadDataEventHandler(this.HandlePadData);
		axEpadInk1.FirePadData += _PadDataEventHandler;

		_bConnected = true;

		return true;
	}

	return false;
}

public bool CloseConnection()
{
	if ( ! _bConnected )
		return false;

	// Unsubscribe before closing so no pad data arrives after disconnect.
	axEpadInk1.FirePadData -= _PadDataEventHandler;
	axEpadInk1.CloseConnection();

	_bConnected = false;

	return true;
}

public void Target( FormControl xControl )
{
	_OffsetPoint = Point.Clone( xControl.Position );
	_ScaleSize = TalroVel.MiForms.Size.Clone( xControl.Size );
}

public void Target( Point xPoint, Size xSize )
{
	_OffsetPoint = Point.Clone( xPoint );
	_ScaleSize = TalroVel.MiForms.Size.Clone( xSize );
}

/// <summary>
/// Keeps the device's own size as the output extent and only moves the origin.
/// </summary>
public void Target( Point xPoint )
{
	_OffsetPoint = Point.Clone( xPoint );
	_ScaleSize = TalroVel.MiForms.Size.Clone( _DeviceSize );
}

/// <summary>
/// Resets the display to the specified Bitmap.
/// </summary>
public void SetImage( string strFileName, bool bScaleToFit )
{
	PROVIDERLib.LCD_LAYER nLayer = PROVIDERLib.LCD_LAYER.LAYER1;
	// Drawing calls are bracketed by connStartDraw and connStopDraw.
	axEpadInk1.connStartDraw();
    // The file name length is passed as a short alongside the string; bScaleToFit becomes 1 or 0.
    axEpadInk1.connLoadBitmapToDevice(((Int16)nLayer), strFileName, (short)(strFileName.Length), bScaleToFit == true ? (short)1 : (short)0,0,0);
	axEpadInk1.connStopDraw(1);
}

public void ClearDisplay()
{
    axEpadInk1.connStartDraw();
    axEpadInk1.connClearScreen();
    axEpadInk1.connStopDraw(1);
}

internal virtual event EventHandler InkAdded;

/// <summary>
/// A touched sample is mapped in three steps: its position within the raw range as a fraction,
/// times device size, then times the target-to-device size ratio, plus the target offset. A
/// non-touching sample ends the stroke.
/// </summary>
private void HandlePadData(Object sender, AxEpadInkLib._DEpadInkEvents_FirePadDataEvent e)
{
    if(e.fTouch > 0)
    {
        Point currentPoint = new Point();
        currentPoint.X =( (e.abs_x - _MinPoint.X) / ( _MaxPoint.X - _MinPoint.X ) * DeviceSize.Width) ;
        currentPoint.Y =( (e.abs_y - _MinPoint.Y) / ( _MaxPoint.Y - _MinPoint.Y ) * DeviceSize.Height) ;

        currentPoint.X = currentPoint.X * (_ScaleSize.Width / DeviceSize.Width);
        currentPoint.Y = currentPoint.Y * (_ScaleSize.Height / DeviceSize.Height);
        currentPoint.X = (currentPoint.X) + _OffsetPoint.X;
        currentPoint.Y = (currentPoint.Y) + _OffsetPoint.Y;

        _CurrentStroke.Points.Add(currentPoint);

    }else
    {
        // Empty strokes are not reported, and points are kept only until a subscriber has been
        // notified.
        if( _CurrentStroke.Points.Count > 0 && InkAdded != null)
        {
            InkAddedEventArgs args = new InkAddedEventArgs();
            args.Stroke = _CurrentStroke;
            InkAdded(this, args);
            // The stroke object is reused, so its points are cleared after the event handler
            // returns.
            _CurrentStroke.Points.Clear();
        }
    }
}

}
}
