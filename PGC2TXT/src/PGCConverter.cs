namespace PGC2TXT
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Text;
	using Anoto.Util;
	using Anoto.Common;
	using Anoto.Service;

	/// <summary>
	/// Take a PGC file and return a DLG file as a string
	/// </summary>
	public class PGCConverter
	{
		//Should the output data be interpolated?
		private bool _bInterpolate = true;
		/// <summary>Are the strokes interpolated?</summary>
		public bool Interpolate
		{
			get { return _bInterpolate; }
			set { _bInterpolate = value; }
		}

		//How many samples per second
		private int _nSamplesPerSecond = 133;
		/// <summary>Number of samples per second used when interpolating</summary>
		public int SamplesPerSecond
		{
			get { return _nSamplesPerSecond; }
			set { _nSamplesPerSecond = value; }
		}

		/// <summary>Constructor</summary>
		public PGCConverter()
		{
		}
		
		/// <summary>
		/// Collects the pen information stored in the pen request
		/// </summary>
		/// <param name="xReq">PenRequest having the information</param>
		/// <returns>The output string</returns>
		private string GatherPenData(PenRequest xReq)
		{
			return "PEN " + xReq.PenId + "\r\n";
		}

		/// <summary>
		/// Resamples a stroke, inserting interpolated points where the
		/// distance between two points exceeds the sampling distance.
		/// </summary>
		/// <param name="xOriginalStroke">TextStroke to interpolate</param>
		/// <returns>The interpolated stroke</returns>
		private TextStroke InterpolateStroke(ref TextStroke xOriginalStroke)
		{
			TextStroke ts = new TextStroke();
			// Reads index 0 without a count check, so an empty stroke throws here. The first point
			// is always kept and is never flagged as interpolated.
			TextPoint p1 = (TextPoint)xOriginalStroke._Points[0];
			ts.Page = xOriginalStroke.Page;
			ts._Duration = xOriginalStroke._Duration;
			ts._TimeStamp = xOriginalStroke._TimeStamp;

			TextPoint p = new TextPoint();
			ArrayList ArrayDistance = new ArrayList();
			p.X = p1.X;
			p.Y = p1.Y;
			p._Pressure = p1._Pressure;
			p._Interpolated = false;
			ts._Points.Add(p);

			//make sure there are at least 2 points to process
			if (xOriginalStroke._Points.Count > 1)
			{
				//make sure that duration is at least 1ms
				int nTotaltime = xOriginalStroke._Duration;
				// Keeps the divisor in dSampleDistance from being zero when the pen reported a zero duration.
				if (nTotaltime == 0) {nTotaltime = 1;}

				//Summarize the total distance of the stroke
				double dTotalDistance = 0.0;
				double dSampleDistance = 0.0;
				for (int i=1; i<xOriginalStroke._Points.Count; i++)
				{
					TextPoint p1old = (TextPoint)xOriginalStroke._Points[i-1];
					TextPoint p2new = (TextPoint)xOriginalStroke._Points[i];
					double dx = p2new.X - p1old.X;
					double dy = p2new.Y - p1old.Y;
					double dSegmentLength = Math.Sqrt(dx*dx + dy*dy);
					dTotalDistance += dSegmentLength;
					ArrayDistance.Add(dSegmentLength);
				}

				//Calculate how much distance should pass between sample points
				dSampleDistance = dTotalDistance / (nTotaltime * (_nSamplesPerSecond/1000.0));

				//Go through each dot and interpolate where necessary
				double dPreviousX = 0;
				// Starts at the origin, so a first generated point at exactly (0,0) is skipped.
				double dPreviousY = 0;

				for (int i=1; i<xOriginalStroke._Points.Count; i++)
				{
					// A segment no longer than dSampleDistance is copied unchanged. A segment of length 0 never
					// passes this test, even when dSampleDistance is also 0.
					if ((double)ArrayDistance[i-1] > dSampleDistance)
					{
						// Example: a 12-unit segment with dSampleDistance of 5 gives Round(2.4)+1 = 3 steps,
						// placed at 1/3, 2/3 and 3/3 of the segment. The last step lands exactly
						// on the original end point.
						int nSegs = (int)(Math.Round((double)ArrayDistance[i-1] / dSampleDistance) + 1);
						for (int j=1; j<=nSegs; j++)
						{
							double dNewX;
							double dNewY;
							TextPoint p1old = (TextPoint)xOriginalStroke._Points[i-1];
							TextPoint p2new = (TextPoint)xOriginalStroke._Points[i];
							dNewX = p1old.X + ((p2new.X-p1old.X)*j/nSegs);
							dNewY = p1old.Y + ((p2new.Y-p1old.Y)*j/nSegs);
							//no not make a point that is identical to the previously made point
							if (dNewX != dPreviousX || dNewY != dPreviousY)
							{
								TextPoint pNew = new TextPoint();

								//set the x and y
								pNew.X = dNewX;
								pNew.Y = dNewY;
								dPreviousX = dNewX;
								dPreviousY = dNewY;

								//Always copy over pressure data
								pNew._Pressure = p2new._Pressure;

								//if this is a new position for the stroke, set the interpolated flag.
								if (pNew.X != p2new.X || pNew.Y != p2new.Y)
								{
									pNew._Interpolated = true;
								}
								else
								{
									pNew._Interpolated = false;
								}
								ts._Points.Add(pNew);							
							}
						}
					}
					//no need to interpolate the data
					else
					{
						TextPoint pOrig = (TextPoint)xOriginalStroke._Points[i];
						TextPoint pCopy = new TextPoint();
						pCopy.X = pOrig.X;
						pCopy.Y = pOrig.Y;
						pCopy._Pressure = pOrig._Pressure;
						pCopy._Interpolated = false;
						ts._Points.Add(pCopy);
					}
				}

			}
			return ts;
		}

		/// <summary>
		/// Style the individual TextStroke information
		/// </summary>
		/// <param name="xStroke">TextStroke having the information</param>
		/// <returns>The output string</returns>
		private string GatherStrokeData(TextStroke xStroke)
		{
			StringBuilder str = new StringBuilder(4096);

			//Stroke x y timestamp(seconds) timestamp(milliseconds) duration
			//Point x y pressure interpolated
			str.Append("Stroke ");
			str.Append(xStroke._Points.Count.ToString());
			str.Append(" ");
			// The timestamp is truncated to whole seconds. The fractional part follows on the next
			// append.
			str.Append(((int)xStroke._TimeStamp).ToString());
			str.Append(" ");
			// Fractional part of the timestamp in milliseconds, truncated. Example: 12.3456 is
			// written as "12 345".
			str.Append(((int)((xStroke._TimeStamp-(int)(xStroke._TimeStamp))*1000)).ToString());
			str.Append(" ");
			str.Append(xStroke._Duration.ToString());
			str.Append("\r\n");

			foreach (TextPoint p in xStroke._Points)
			{
				str.Append("Point ");
				// Coordinates are scaled by 30 and rounded to integers for the output.
				str.Append(((int)Math.Round((p.X*30))).ToString());
				str.Append(" ");
				str.Append(((int)Math.Round((p.Y*30))).ToString());
				str.Append(" ");
				str.Append(p._Pressure.ToString());
				str.Append(" ");
				if (p._Interpolated)
				{
					str.Append("Y");
				}
				else
				{
					str.Append("N");
				}
				str.Append("\r\n");
			}
		
			return str.ToString();
		}

		/// <summary>
		/// Stores each stroke of every page in the TextStrokes
		/// collection, interpolated if requested.
		/// </summary>
		/// <param name="xPage">RequestPage having the information</param>
		/// <param name="xTextStrokes">Array of TextStoke</param>
		private void GatherPageData(RequestPage xPage, ref ArrayList xTextStrokes)
		{
			//We are done with the pen data, move on to the page data
			PenStrokes xPS = xPage.PenStrokes;

			// Loop through each stroke in the current page
			foreach (PenStroke xPStroke in xPS)
			{
				//For each stroke in the page, put the values into the TextStroke
				TextStroke ts = new TextStroke();
				ts.Page = xPage.PageAddress;
				ts._Duration = xPStroke.Duration;
				ts._TimeStamp = xPStroke.StartSecond;
				// StartMillisecond is added as a fraction, so the timestamp is seconds plus the
				// millisecond offset.
				ts._TimeStamp += xPStroke.StartMillisecond/1000.0;
	
				//Loop through each point in the original sample
				for (int i=0; i<xPStroke.X.Length; i++)
				{
					TextPoint p = new TextPoint();
					p.X = xPStroke.X[i];
					p.Y = xPStroke.Y[i];
					p._Pressure = xPStroke.Force[i];
					p._Interpolated = false;
					ts._Points.Add(p);
				}
			
				//only record in interpolated data if it's flagged to do so
				if (_bInterpolate)
				{
					//Interpolate any gaps in the stroke data
					xTextStrokes.Add(InterpolateStroke(ref ts));
				}
				//bypass this step if it's not interpolated data
				else
				{
					xTextStrokes.Add(ts);
				}
			} //Next PenStroke
		}

		/// <summary>
		/// Take a pen request object and convert to a text based output string
		/// </summary>
		/// <param name="xReq">PenRequest having the information</param>
		/// <returns>The output string</returns>
		public string RequestToText(PenRequest xReq)
		{
			StringBuilder str = new StringBuilder();
			string strPen = "";

			//Put the pen data into the output string.
			strPen = GatherPenData(xReq);
			str.Append(strPen);

			ArrayList TextStrokes = new ArrayList();

			//Collect Page Data
			foreach (RequestPage xPage in xReq.Pages)
			{
				GatherPageData(xPage, ref TextStrokes);
			}//Next Page

			//Sort the strokes by timestamp
			TextStrokes.Sort();

			//Go through each textstroke and print out the stroke info
			//this has to be done after sorting
			string strLastPage = "";
			foreach (TextStroke s in TextStrokes)
			{
				//Insert the page tag only when it changes
				if (s.Page != strLastPage)
				{
					str.Append("Pattern " + s.Page + "\r\n");
					strLastPage = s.Page;
				}
				str.Append(GatherStrokeData(s));
			}

			//Return the string
			return(str.ToString());
		}

		/// <summary>
		/// Reads a PGC file and calls RequestToText to produce
		/// the text information.
		/// </summary>
		/// <param name="strPGCFileName">The name of the PGC input stream</param>
		/// <returns>The output text string</returns>
		public string Convert(string strPGCFileName)
		{
			string strOut = "";

			// A missing file produces an empty string rather than an exception.
			if (System.IO.File.Exists(strPGCFileName))
			{
				Anoto.Util.File xFile = new Anoto.Util.FileClass();
				Object xFileContent = xFile.Read(strPGCFileName);
				PenRequest xReq = new PenRequestClass();
				xReq.Initialize(xFileContent);

				strOut = RequestToText(xReq);
			}
			
			//Return the output string
			return strOut;
		}
	}

	/// <summary>
	/// Internal class for passing stroke information back and forth
	/// </summary>
	class TextStroke: IComparable
	{
		internal ArrayList _Points = new ArrayList();
		internal double _TimeStamp;
		internal int _Duration;

		private string _Page = "";
		/// <summary>Page address without the page offset information</summary>
		internal string Page
		{
			get { return _Page; }
			set 
			{
				//upon page setting, be sure to format
				//properly by removing the page offset information
				if (value.IndexOf("#") > 0)
				{
					//format the page
					_Page = value.Substring(0, value.IndexOf("#"));
				}
				else
				{
					_Page = value;
				}
			}
		}

		internal TextStroke()
		{
		}
		/// <summary>
		/// Allow this object to be sorted by timestamp.
		/// </summary>
		/// <param name="obj">the other object being compared</param>
		/// <returns>a numerical number indicating sorting relationship</returns>
		public int CompareTo(object obj)
		{
			// Any object that is not a TextStroke compares as equal. Equal timestamps also return
			// 0, so their relative order after ArrayList.Sort is not preserved.
			if (obj is TextStroke)
			{
				TextStroke other = (TextStroke)obj;
				if (other._TimeStamp < this._TimeStamp) {
					return 1;
				} else if (other._TimeStamp > this._TimeStamp) {
					return -1;
				}
			}
			return 0;
		}
	}


	/// <summary>
	/// Internal class for passing stroke information back and forth
	/// </summary>
	class TextPoint
	{
		internal double X;
		internal double Y;
		internal byte _Pressure;
		internal bool _Interpolated;
		
		internal TextPoint()
		{
		}
	}

}
