/*
 * Reads NMEA sentences from a serial GPS receiver and writes formatted position text into form
 * controls. ReadGPS checks the preferences, opens a ComPort on first use, optionally sends a reset
 * sentence, and registers one GPSReadingEntry per request. Each received line is dispatched by
 * sentence type: $GPGGA updates the official or unofficial position, and $GPRMC updates the clock.
 * After each position update, UpdateFields formats the position through GetDataValue for every due
 * entry and stores it in the entry's control. Entries leave the shared list when they reach their
 * reading cap or through StopReadings, and the port is closed once the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Resources;
using System.Windows;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Serialization;


namespace TalroVel.MiForms
{
[Serializable]
public class GPSDevice : MarshalByRefObject
{
	private bool bInUse;
	private bool _bReady;
	private ComPort _ComPort;
	private DateTime _OfficialTime;
	private ArrayList _ReadingEntries = new ArrayList();
	private WorldPosition _OfficialPosition = new WorldPosition();
	private WorldPosition _UnofficialPosition = new WorldPosition();


	/// <summary>
	/// Validation only records readiness in _bReady; an incomplete configuration does not stop
	/// construction, and ReadGPS validates again before using the port.
	/// </summary>
	internal GPSDevice()
	{
		if ( bInUse )
			throw new GPSInUseException( Globals.rm.GetString("The GPS device is already in use.") );

		ValidateConfiguration();

		bInUse = true;
	}

	~GPSDevice()
	{
		bInUse = false;
	}


	/// <summary>
	/// Ready means Prefs exists, GPSType is above zero, and both the serial port and baud rate
	/// preferences are non-empty. Any exception from the preference store is logged and treated as
	/// not ready.
	/// </summary>
	private bool ValidateConfiguration()
	{
		try
		{
			if ( (Globals.Prefs != null) && (Globals.Prefs.GetNumber("GPSType") > 0) &&
				!string.IsNullOrEmpty(Globals.Prefs.Get("GPSSerialPort")) &&
				!string.IsNullOrEmpty(Globals.Prefs.Get("GPSBaudRate")) )
			{
				_bReady = true;
				return true;
			}
		}
		catch ( Exception e ) // probably not running in sandbox
		{
			Globals.LogException( e );
		}

		_bReady = false;
		return false;
	}

	public bool Configure()
	{
		GPSConfigDialog xDialog = new GPSConfigDialog();

		// Short-circuit evaluation skips validation if the dialog is cancelled.
		return ( (xDialog.ShowDialog() == DialogResult.OK) && ValidateConfiguration() );
	}

	/// <summary>
	/// Persists all four settings before validating, so a GPSType of 0 is stored but reports false.
	/// </summary>
	public bool Configure( GPSType xGPSType, int nPort, int nBaud, bool bSendReset )
	{
		Globals.Prefs.Set("GPSType", (int) xGPSType );
		Globals.Prefs.Set("GPSSerialPort", nPort );
		Globals.Prefs.Set("GPSBaudRate", nBaud );
		Globals.Prefs.Set("GPSReset", bSendReset );

		return ValidateConfiguration();
	}

	/// <summary>
	/// Builds a PSRF104 sentence from the last official fix saved by HandleLocation, appends the
	/// NMEA checksum, and writes it to the open port.
	/// </summary>
	private void SendGPSReset()
	{
		string strReset = "";

		// save location data as an external reference position
		// PSRF 104: reset position
		strReset = "PSRF104,"; // command
		strReset += Globals.Prefs.Get("GPSLatitude"); // latitude
		strReset += ","; // comma
		strReset += Globals.Prefs.Get("GPSLongitude"); // longitude
		strReset += ",";
		strReset += "0,"; // altitude
		strReset += "96000,"; // bit rate
		strReset += "237759,"; // computed GPS reference time
		strReset += "922,"; // ref week
		strReset += "12,"; // clock bias
		strReset += "1"; // clock mode

		// checksum calculation
		byte cs = 0;

		// The NMEA checksum is the XOR of every character between '$' and '*'; '$' is added only
		// when sending, so it is correctly left out here.
		foreach ( char ch in strReset )
		{
			byte by = (byte) ch;
			cs = (byte) (cs ^ by); // exclusive OR
		}

		// convert to hex
		byte b2;
		// The byte is split into high and low nibbles so each becomes one hex digit; for example
		// 0x3A gives 3 and 10, producing "3" and "a".
		b2 = (byte) (cs >> 4);
		byte b1;
		b1 = (byte) (cs & 0x0000000f); // mask to drop the high nibble

		// convert it to hex
		string strHex2 = Convert.ToString(b2,16);
		string strHex1 = Convert.ToString(b1,16);

		// High digit first, so the two digits read as a single two-character hex value.
		strHex2 += strHex1;

		strReset += "*"; // terminator
		strReset += strHex2; // assumes no carriage return or line feed.

		// send message to serial port
		_ComPort.Send( "$" + strReset + "\r\n" );
	}

	/// <summary>
	/// Returns true once the request is registered; values then arrive asynchronously through
	/// ComPort_LineReceived. Interval is in milliseconds, nMaxReadings of 0 means unlimited, and
	/// bAcceptUnofficial also lets positions with a zero fix-quality field through.
	/// </summary>
	public bool ReadGPS( FormControl xControl, string strFormat, int nMaxReadings, int nInterval, bool bAcceptUnofficial )
	{
		if ( (xControl.ParentForm.LoadedForm != null) && xControl.ParentForm.LoadedForm.Component.NoDisplayMode )
		{
			// Don't run in NoDisplay, it could operate for 7+ years
			return false;
		}

		// A failed silent validation falls back to the interactive configuration dialog.
		if ( !_bReady && !ValidateConfiguration() )
		{
			// Standard configure didn't cut it
			if ( !Configure() )
				return false;
		}

		// The port is created lazily and recreated after CloseGPS or ComPort_RXException sets it
		// to null.
		if ( _ComPort == null )
		{
			// Create the port here
			_ComPort = new ComPort();
			_ComPort.LineReceived += new ComPort.LineReceivedEventHandler(this.ComPort_LineReceived);
			_ComPort.RXException += new EventHandler(this.ComPort_RXException);
		}

		// A reset is sent only when this call brings the port online, not for every additional
		// request.
		if ( ! _ComPort.Online )
		{
			if ( _ComPort.Open() == false )
				return false;

			// Reset the unit so we get new positions
			if ( Globals.Prefs.GetBool("GPSReset") )
				SendGPSReset();
		}

		GPSReadingEntry xEntry = new GPSReadingEntry();
		xEntry.Format = strFormat;
		xEntry.MaxReadings = nMaxReadings;
		xEntry.Interval = nInterval;
		xEntry.AllowUnofficial = bAcceptUnofficial;
		xEntry.Target = xControl;

		// Several entries may target the same control; each is throttled and counted
		// independently.
		_ReadingEntries.Add(xEntry);

		return true;
	}

	/// <summary>
	/// Matches are collected first and removed afterward, because removing from an ArrayList during
	/// foreach throws InvalidOperationException.
	/// </summary>
	public void StopReadings( FormControl xControl )
	{
		ArrayList oDelete = new ArrayList();

		foreach ( GPSReadingEntry xEntry in _ReadingEntries )
		{
			if ( xEntry.Target == xControl )
			{
				oDelete.Add(xEntry);
			}
		}

		foreach ( GPSReadingEntry xEntry in oDelete )
		{
			_ReadingEntries.Remove( xEntry );
		}

		// Closing when the list empties means the next ReadGPS reopens the port and may resend the
		// reset.
		if ( _ReadingEntries.Count == 0 )
		{
			CloseGPS();
		}
	}

	/// <summary>
	/// Same collect-then-remove pattern, matching entries by their control's parent form.
	/// </summary>
	public void StopReadings( Form xForm )
	{
		ArrayList oDelete = new ArrayList();

		foreach ( GPSReadingEntry xEntry in _ReadingEntries )
		{
			if ( xEntry.Target.ParentForm == xForm )
			{
				oDelete.Add(xEntry);
			}
		}

		foreach ( GPSReadingEntry xEntry in oDelete )
		{
			_ReadingEntries.Remove( xEntry );
		}

		if ( _ReadingEntries.Count == 0 )
		{
			CloseGPS();
		}
	}

	/// <summary>
	/// Returns true only if an online port was flushed, closed and disposed. It returns false when
	/// there is no port, the port is offline, or any step throws.
	/// </summary>
	internal bool CloseGPS()
	{
		try
		{
			if ( _ComPort != null && _ComPort.Online == true )
			{
				if ( _ComPort != null )
				{
					_ComPort.Flush();
					Console.WriteLine("Comport flushed");
				}

				if ( _ComPort != null )
				{
					_ComPort.Close();
					Console.WriteLine("Closed Comport");
				}

				if( _ComPort != null )
				{
					_ComPort.Dispose();
					Console.WriteLine("Disposed Comport");
					// Nulling the field makes the next ReadGPS build a fresh port and resubscribe
					// its events.
					_ComPort = null;
				}

				return true;
			}
		} catch ( Exception ){}

		return false;
	}

	/// <summary>
	/// Parses a $GPGGA sentence: token 2 is latitude as ddmm.mmmm, 3 is N/S, 4 is longitude as
	/// dddmm.mmmm, 5 is E/W, 6 is fix quality, and 9 is altitude. Lines missing coordinates are
	/// ignored.
	/// </summary>
	private void HandleLocation( string strLine )
	{
		Latitude xLatitude = new Latitude();
		Longitude xLongitude = new Longitude();

		string []strToken = strLine.Split(new Char[]{','});

		if ( strToken.Length < 10 )
			return;

		// coord location
		if ( strToken[3].Length > 0 )
		{
			if ( strToken[3]=="N" ) // N = north
				xLatitude.Hemisphere = CardinalDirection.North;
			else
				xLatitude.Hemisphere = CardinalDirection.South;
			// For example, "4807.038" gives 48 degrees and, from Substring(2,6), 7.038 minutes. A
			// shorter field throws, and the exception is swallowed by ComPort_LineReceived.
			xLatitude.Degrees = Convert.ToInt32( strToken[2].Substring(0,2) );
			xLatitude.Minutes = Culture.ConvertToDouble(strToken[2].Substring(2,6));
		}
		else
		{
			return;
		}

		// coord location
		if ( strToken[5].Length > 0 )
		{
			if ( strToken[5]=="W") // W = west
				xLongitude.Hemisphere = CardinalDirection.West;
			else
				xLongitude.Hemisphere = CardinalDirection.East;
			// Longitude has three degree digits; "01131.000" gives 11 degrees and 31.0 minutes.
			xLongitude.Degrees = Convert.ToInt32( strToken[4].Substring(0,3) ); // degrees
			xLongitude.Minutes = Culture.ConvertToDouble( strToken[4].Substring( 3,6 ) ); // three rests are minutes
		}
		else
		{
			return;
		}

		double nElevation = 0.0;

		// An empty altitude field leaves elevation at 0.
		if ( strToken[9].Length > 0 )
			nElevation = Culture.ConvertToDouble( strToken[9] );

		// An empty fix-quality field drops the sentence; "0" means no fix and goes to the
		// unofficial position.
		if ( strToken[6].Length > 0 )
		{
			// official lat
			if ( strToken[6] != "0" )
			{
				// Good data
				_OfficialPosition.Latitude = xLatitude;
				_OfficialPosition.Longitude = xLongitude;
				_OfficialPosition.Elevation = nElevation;

				string strData;

				// save location data as an external reference position
				strData = "";

				// The raw ddmm.mmmm text is stored with a leading '-' for south or west, and
				// SendGPSReset later concatenates it into the reset sentence.
				if ( strToken[3] == "S" )
					strData = "-";

				strData += strToken[2];
				Globals.Prefs.Set("GPSLatitude", strData);

				if ( strToken[5]=="W") // W = west,
				{
					strData = "-";
				}
				else
				{
					strData = "";
				}

				strData += strToken[4];
				Globals.Prefs.Set("GPSLongitude", strData);

				UpdateFields( true );
			}
			else // unofficial location
			{
				_UnofficialPosition.Latitude = xLatitude;
				_UnofficialPosition.Longitude = xLongitude;
				_UnofficialPosition.Elevation = nElevation;

				UpdateFields( false );
			}
		}
	}

	/// <summary>
	/// Parses $GPRMC: token 1 is hhmmss UTC time and token 9 is ddmmyy date. The two-digit year is
	/// added to 2000. Only _OfficialTime changes; no fields are updated until the next location
	/// sentence.
	/// </summary>
	private void HandleTime( string strLine )
	{
		string []strToken = strLine.Split(new Char[]{','});

		if ( strToken.Length < 10 )
			return;

		// time - by format is HHMMSS
		string strYear = strToken[9].Substring(4,2 );
		int nYear = Convert.ToInt32( strYear ) + 2000;
		int nMonth = Convert.ToInt32( strToken[9].Substring(2,2 ) );
		int nDay = Convert.ToInt32( strToken[9].Substring(0,2 ) );
		int nHour = Convert.ToInt32( strToken[1].Substring(0,2) );
		int nMinute = Convert.ToInt32( strToken[1].Substring(2,2 ) );
		int nSecond = Convert.ToInt32( strToken[1].Substring(4,2) );

		// year is based on <yy> + 2000

		_OfficialTime = new DateTime( nYear, nMonth, nDay, nHour, nMinute, nSecond );
	}

	/// <summary>
	/// Expands a format string character by character: f/F give signed decimal latitude/longitude,
	/// d/D degrees, m/M minutes, s/S seconds, x/X hemisphere letters, l/L localized hemisphere
	/// names, T the last RMC time, e metres, E feet, and o 1 or 0 for official. A backslash copies
	/// the next character literally, and any other character is copied unchanged.
	/// </summary>
	private string GetDataValue( string strFormat, WorldPosition xPos, bool bOfficial )
	{
		string strResult = "";

		bool bEscape = false;

		foreach ( char c in strFormat )
		{
			if ( bEscape )
			{
				strResult += c;

				bEscape = false;

				continue;
			}

			switch ( c )
			{
				case '\\':
					bEscape = true;
					break;
				case 'f':
				{
					// Decimal degrees are degrees plus minutes/60, negated for south; for example,
					// 48 degrees 7.5 minutes S gives -48.125.
					double nLatitude = xPos.Latitude.Degrees + xPos.Latitude.Minutes/60.0;

					if ( xPos.Latitude.Hemisphere == CardinalDirection.South )
						nLatitude *= -1.0;

					strResult += Culture.DoubleToString( nLatitude );
					break;
				}
				case 'd':
					strResult += xPos.Latitude.Degrees;
					break;
				case 'm':
				{
					// Minutes are truncated when seconds will follow, so 7.5 minutes with "d m s"
					// prints 7 and 30 rather than 8 and 30. The test scans the whole format, so
					// any "\s" anywhere switches 'm' to rounding.
					if ( strFormat.Contains("s") && !strFormat.Contains("\\s") )
					{
						strResult += Convert.ToInt32( Math.Truncate(xPos.Latitude.Minutes) ).ToString();
					}
					else
					{
						strResult += Convert.ToInt32(Math.Round(xPos.Latitude.Minutes)).ToString();
					}
					break;
				}
				case 's':
				{
					// Seconds come from the fractional minutes; 0.5 minutes times 60 gives 30,
					// rounded by Convert.ToInt32.
					double nSeconds = xPos.Latitude.Minutes - Math.Truncate(xPos.Latitude.Minutes);
					nSeconds *= 60;
					strResult += Convert.ToInt32(nSeconds).ToString();
					break;
				}
				case 'F':
				{
					double nLongitude = xPos.Longitude.Degrees + xPos.Longitude.Minutes/60.0;

					if ( xPos.Longitude.Hemisphere == CardinalDirection.West )
						nLongitude *= -1.0;

					strResult += Culture.DoubleToString( nLongitude );
					break;
				}
				case 'D':
					strResult += xPos.Longitude.Degrees;
					break;
				case 'M':
				{
					if ( strFormat.Contains("S") && !strFormat.Contains("\\S") )
					{
						strResult += Convert.ToInt32(Math.Truncate(xPos.Longitude.Minutes)).ToString();
					}
					else
					{
						strResult += Convert.ToInt32(Math.Round(xPos.Longitude.Minutes)).ToString();
					}
					break;
				}
				case 'S':
				{
					double nSeconds = xPos.Longitude.Minutes - Math.Truncate(xPos.Longitude.Minutes);
					nSeconds *= 60;
					strResult += Convert.ToInt32(nSeconds).ToString();
					break;
				}
				case 'x':
				{
					if ( xPos.Latitude.Hemisphere == CardinalDirection.North )
						strResult += "N";
					else
						strResult += "S";
					break;
				}
				case 'l':
				{
					if ( xPos.Latitude.Hemisphere == CardinalDirection.North )
						strResult += Globals.rm.GetString("North");
					else
						strResult += Globals.rm.GetString("South");
					break;
				}
				case 'X':
				{
					if ( xPos.Longitude.Hemisphere == CardinalDirection.West )
						strResult += "W";
					else
						strResult += "E";
					break;
				}
				case 'L':
				{
					if ( xPos.Longitude.Hemisphere == CardinalDirection.West )
						strResult += Globals.rm.GetString("West");
					else
						strResult += Globals.rm.GetString("East");
					break;
				}
				case 'T': // time
				{
					// 'T' always prints the RMC time, even when formatting an unofficial position.
					strResult += _OfficialTime.Year;
					strResult += "-";
					strResult += _OfficialTime.Month.ToString("00");
					strResult += "-";
					strResult += _OfficialTime.Day.ToString("00");
					strResult += " ";
					strResult += _OfficialTime.Hour.ToString("00");
					strResult += ":";
					strResult += _OfficialTime.Minute.ToString("00");
					strResult += ":";
					strResult += _OfficialTime.Second.ToString("00");
					break;
				}
				case 'e': // Elevation in meters
				{
					strResult += xPos.Elevation;
					break;
				}
				case 'E': // Elevation in feet
				{
					strResult += ( xPos.Elevation * 3.2808399 );
					break;
				}
				case 'o':
				{
					strResult += bOfficial ? "1" : "0";
					break;
				}
				default:
					strResult += c;
					break;
			}
		}

		return strResult;
	}

	/// <summary>
	/// Pushes the latest official or unofficial position to every entry that accepts it and whose
	/// interval has elapsed, then drops entries that have reached their cap.
	/// </summary>
	private void UpdateFields( bool bOfficial )
	{
		// check all entries
		ArrayList oDelete = new ArrayList();

		foreach ( GPSReadingEntry xEntry in _ReadingEntries )
		{
			// Unofficial fixes reach only entries that asked for them.
			if ( !bOfficial && !xEntry.AllowUnofficial )
				continue;

			long lNow = DateTime.Now.Ticks;
			long lDeltaTicks = lNow - xEntry.LastReading;
			long lDeltaMS = lDeltaTicks / TimeSpan.TicksPerMillisecond;

			// LastReading starts at 0, so the first reading's delta is huge and always passes;
			// after that, an entry with Interval 1000 is skipped until 1000 ms have passed.
			if ( lDeltaMS < xEntry.Interval )
				continue;

			string strValue = GetDataValue(xEntry.Format, (bOfficial == true ) ? _OfficialPosition : _UnofficialPosition, bOfficial);

			// Now assign it
			Data xData = xEntry.Target.ParentForm.CreateData();
			// Marking the data as GPS-entered distinguishes it from other entry modes.
			xData.EntryMode = DataEntryMode.GPS;
			xData.Value = strValue;
			xEntry.Target.SetCurrentData( xData );

			// update the entries
			xEntry.TotalReadings++;
			if ( xEntry.LastReading == 0 )
				xEntry.LastReading = lNow;
			else if ( xEntry.Interval > 0 )
				xEntry.LastReading = ( lDeltaMS / xEntry.Interval ) * xEntry.Interval;

			// LastReading ends as the current tick count, so the next update is measured from this
			// reading.
			xEntry.LastReading = lNow;

			// MaxReadings of 0 or less means the entry never expires on its own.
			if ( (xEntry.MaxReadings > 0) && (xEntry.TotalReadings >= xEntry.MaxReadings) )
				oDelete.Add( xEntry );
		}

		// remove inactive entries
		foreach ( GPSReadingEntry xEntry in oDelete )
		{
			_ReadingEntries.Remove( xEntry );
		}

		// Ends the session automatically once every entry has been satisfied.
		if ( _ReadingEntries.Count == 0 )
			CloseGPS();
	}


	/// <summary>
	/// Runs for each line the port delivers. Unrecognized sentences are ignored, and any parsing
	/// exception is discarded so one bad line does not affect the following ones.
	/// </summary>
	private void ComPort_LineReceived( object sender, ComPort.LineReceivedEventArgs e )
	{
		try
		{
			string strLine = e.Line; // assume buffer overflow has been checked for

			if ( strLine.StartsWith("$GPGGA", StringComparison.Ordinal) )
			{
				HandleLocation( strLine );
			}
			else if ( strLine.StartsWith("$GPRMC", StringComparison.Ordinal ) )
			{
				HandleTime( strLine );
			}
			else if ( strLine.StartsWith("ASTRAL", StringComparison.Ordinal ) )
			{
				// An incoming "ASTRAL" line is answered with the same text.
				_ComPort.Send("ASTRAL\n");
			}
		}
		catch ( Exception ){}
	}

	/// <summary>
	/// After a receive failure the port is discarded but the entries are kept, so a later ReadGPS
	/// recreates the port.
	/// </summary>
	private void ComPort_RXException( object sender, EventArgs e )
	{
		_ComPort.Dispose();
		_ComPort = null;
	}


	/// <summary>
	/// Per-request state for one control. Interval is in milliseconds, LastReading is in DateTime
	/// ticks (0 until the first reading), and MaxReadings of 0 means unlimited.
	/// </summary>
	[Serializable]
	private class GPSReadingEntry : MarshalByRefObject
	{
		private FormControl _Target;
		private string _strFormat = "";
		private long _nInterval;
		private bool _bAllowUnofficial;
		private long _nMaxReadings;
		private long _nTotalReadings;
		private long _nLastReading;

		internal FormControl Target
		{
			get { return _Target; }
			set { _Target = value; }
		}

		internal string Format
		{
			get { return _strFormat; }
			set { _strFormat = value; }
		}

		internal long Interval
		{
			get { return _nInterval; }
			set { _nInterval = value; }
		}

		internal bool AllowUnofficial
		{
			get { return _bAllowUnofficial; }
			set { _bAllowUnofficial = value; }
		}

		internal long MaxReadings
		{
			get { return _nMaxReadings; }
			set { _nMaxReadings = value; }
		}

		internal long TotalReadings
		{
			get { return _nTotalReadings; }
			set { _nTotalReadings = value; }
		}

		internal long LastReading
		{
			get { return _nLastReading; }
			set { _nLastReading = value; }
		}
	}

	/// <summary>
	/// Serial line reader built on CommLine; it turns received lines and receive failures into the
	/// LineReceived and RXException events that GPSDevice subscribes to.
	/// </summary>
	[Serializable]
	internal class ComPort : CommLine
	{

		public delegate void LineReceivedEventHandler(object sender, LineReceivedEventArgs e );
		[Serializable]
		public class LineReceivedEventArgs : EventArgs
		{
			public string Line
			{
				get { return _strLine; }
				set { _strLine = value; }
			}
			private string _strLine = "";
		}

		public event LineReceivedEventHandler LineReceived;
		public event EventHandler RXException;


		/// <summary>
		/// The exception itself is not forwarded; subscribers receive null event args.
		/// </summary>
		protected override void OnRxException( Exception e )
		{
			if ( RXException != null )
				RXException( this, null );
		}

		protected override void OnRxLine( string s )
		{
			LineReceivedEventArgs xArgs = new LineReceivedEventArgs();
			xArgs.Line = s;
			LineReceived( this, xArgs );
		}

		protected override CommBaseSettings CommSettings()
		{
			//set defaults
			CommLineSettings xSettings = new CommLineSettings();
			// Port number 3 becomes "COM3:"; baud rate comes from the same preferences
			// ValidateConfiguration checks, with no handshaking.
			xSettings.SetStandard( "COM" + Globals.Prefs.GetNumber("GPSSerialPort") + ":", Globals.Prefs.GetNumber("GPSBaudRate"), Handshake.none );
			// CR and LF are given to CommLine as its receive filter characters.
			xSettings.rxFilter = new ASCII[2] { ASCII.CR, ASCII.LF };

			Setup(xSettings);
			return xSettings;
		}
	}
}
}
