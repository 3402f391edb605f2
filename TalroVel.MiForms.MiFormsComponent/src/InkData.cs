/*
 * Holds one block of pen ink, meaning its strokes, owner, entry mode, coordinate type and
 * last-change time, and converts it to and from InkML. Saving goes through BuildXML: an
 * INK_DATA_XML element gets this object's attributes, then BuildInkML assembles a temporary Ink
 * tree (capture device, trace format, deduplicated brushes, one trace per stroke) and writes it
 * out. Loading goes the other way: the parser gets an Ink child from CreateChild and hands the
 * finished tree to AddObject. AddObject turns the tree's traces into strokes through
 * AddInkMLTraces and then closes the tree. The stroke list belongs to this object and is set to
 * null by Close.
 */
using System;
using System.Collections;
using TalroVel.MiForms.InkML;

namespace TalroVel.MiForms
{
	[Serializable()]
	public class InkData : FormObject
	{	
		/// <summary>
		/// Owner name written as the USER attribute; it stays empty unless a constructor, the
		/// internal setter or a USER attribute sets it.
		/// </summary>
		private string m_strUser="";
		/// <summary>
		/// Last-change time. Construction sets it, and every InsertStroke or AddStroke refreshes
		/// it. A TIMESTAMP attribute overwrites it, and loading InkML raises it to the latest trace
		/// start time.
		/// </summary>
		private DateTime					m_xTimestamp;
		/// <summary>
		/// Defaults to Ink in both constructors and is only changed afterwards by an ENTRY_MODE
		/// attribute.
		/// </summary>
		private InkDataEntryMode			m_xEntryMode;

		public DateTime Timestamp
		{
			get 
			{ 
				// Rebuilding from Ticks gives the caller a DateTime whose Kind is Unspecified,
				// whatever Kind the stored value had.
				return new DateTime(m_xTimestamp.Ticks);
			}

			internal set 
			{ 
				m_xTimestamp = value;
			}
		}

		public InkDataEntryMode EntryMode
		{
			get
			{
				return m_xEntryMode;
			}
		}

		/// <summary>
		/// Chooses the X/Y resolution units BuildInkML writes: cm for Absolute, percent for
		/// anything else.
		/// </summary>
		InkDataType _Type;
		public InkDataType Type
		{
			get
			{
				return _Type;
			}

			internal set
			{
				_Type = value;
			}
		}

		public string User
		{
			get
			{
				return m_strUser;
			}

			internal set
			{
				m_strUser = value;
			}
		}

		private ArrayList m_xStrokes = new ArrayList();
		public ArrayList Strokes
		{
			get
			{
				// The read-only wrapper shares the live list, so callers see later changes but
				// cannot add or remove strokes through it.
				return ArrayList.ReadOnly(m_xStrokes);
			}
		}

		/// <summary>
		/// Writable access to the same list for code inside the assembly.
		/// </summary>
		internal ArrayList Strokes_RW
		{
			get
			{
				return m_xStrokes;
			}
		}

		public InkData():base()
		{
			m_xTimestamp = new DateTime(DateTime.Now.Ticks);
			m_xEntryMode = InkDataEntryMode.Ink;
		}

		public InkData(string strUser):base()
		{
			m_xTimestamp = new DateTime(DateTime.Now.Ticks);
			m_xEntryMode = InkDataEntryMode.Ink;
			m_strUser = strUser;
		}

		internal override void Close()
		{
			base.Close ();
			// Closes each stroke before the list is emptied and set to null, so no member that
			// touches the stroke list may be used after Close.
			foreach(Stroke xStroke in m_xStrokes)
			{
				xStroke.Close();
			}
			m_xStrokes.Clear();

			m_xStrokes = null;
		}

		internal void InsertStroke(ref Stroke xStroke)
		{
			// Puts the stroke at the front, unlike AddStroke, which appends it at the end.
			m_xStrokes.Insert(0, xStroke);
			m_xTimestamp = new DateTime(DateTime.Now.Ticks);

			// Sets the stroke's back-reference so it knows which ink block owns it.
			xStroke.InkData_RW = this;
		}

		internal void AddStroke(ref Stroke xStroke)
		{
			m_xStrokes.Add(xStroke);
			m_xTimestamp = new DateTime(DateTime.Now.Ticks);

			xStroke.InkData_RW = this;
		}

		
		//*****

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// Shared by both switches below; it keeps its last value if an enum value matches no
			// case.
			string strValue="";

			if(!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
				return(false);

			// Written as a Unix timestamp via DateTimeUtils, which AddAttribute reverses with
			// UnixTimestampToDateTime.
			xXMLWriter.WriteAttributeString("TIMESTAMP", DateTimeUtils.DateTimeToUnixTimestamp(m_xTimestamp).ToString());

			//*****

			xXMLWriter.WriteAttributeString("USER", m_strUser);

			//*****

			switch(m_xEntryMode)
			{
				// These keywords are the same ones AddAttribute accepts, case-insensitively, for
				// ENTRY_MODE.
				case InkDataEntryMode.Carryover:
					strValue = "CARRYOVER";
					break;
				case InkDataEntryMode.Ink:
					strValue = "INK";
					break;
				case InkDataEntryMode.Preload:
					strValue = "PRELOAD";
					break;
				case InkDataEntryMode.Stylus:
					strValue = "STYLUS";
					break;
			}

			xXMLWriter.WriteAttributeString("ENTRY_MODE", strValue);
			
			//*****

			switch(_Type)
			{
				case InkDataType.Absolute:
					strValue = "ABSOLUTE";
					break;
				case InkDataType.Relative:
					strValue = "RELATIVE";
					break;
			}

			xXMLWriter.WriteAttributeString("TYPE", strValue);

			//*****

			return true;
		}

		/// <summary>
		/// Builds a throwaway Ink tree describing this ink, then lets it serialise itself. X and Y
		/// get resolution 0.001 in cm (Absolute) or percent (otherwise), and Pressure gets 1 unit.
		/// On reload, AddInkMLTraces only applies resolution values whose units are cm, so with
		/// Absolute a stored X of 2500 becomes 2.5, while percent values keep a factor of 1.
		/// </summary>
		internal bool BuildInkML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bRval;

			//*****

			Ink xInk = new Ink();

			//*****

			CaptureDevice xCaptureDevice = new CaptureDevice();
			xInk.CaptureDevice=xCaptureDevice;
			
			xCaptureDevice.ID = "Mi-Forms Ink Capture";

			//*****

			ChannelList xChannelList = new ChannelList();
			xCaptureDevice.ChannelList = xChannelList;

			//*****

			ChannelDef xChannelDef;

			//*****

			xChannelDef = new ChannelDef();
			xChannelList.ChannelDefs.Add(xChannelDef);

			xChannelDef.Name = "X";

			//*****

			Representation xRepresentation;

			xRepresentation = new Representation();
			xChannelDef.Representation=xRepresentation;

			xRepresentation.Type = "integer";

			//*****

			Resolution xResolution;

			xResolution = new Resolution();
			xChannelDef.Resolution=xResolution;

			xResolution.Value = 0.001;

			if(_Type==InkDataType.Absolute)
				xResolution.Units = "cm";
			else
				xResolution.Units = "percent";

			//*****

			xChannelDef = new ChannelDef();
			xChannelList.ChannelDefs.Add(xChannelDef);

			xChannelDef.Name = "Y";

			//*****

			xRepresentation = new Representation();
			xChannelDef.Representation=xRepresentation;

			xRepresentation.Type = "integer";

			//*****

			xResolution = new Resolution();
			xChannelDef.Resolution=xResolution;

			xResolution.Value = 0.001;

			if(_Type==InkDataType.Absolute)
				xResolution.Units = "cm";
			else
				xResolution.Units = "percent";

			//*****

			xChannelDef = new ChannelDef();
			xChannelList.ChannelDefs.Add(xChannelDef);

			xChannelDef.Name = "Pressure";
			
			//*****

			xRepresentation = new Representation();
			xChannelDef.Representation=xRepresentation;

			xRepresentation.Type = "integer";

			//*****

			xResolution = new Resolution();
			xChannelDef.Resolution=xResolution;

			// Pressure is declared with a resolution of 1 unit, so AddInkMLTraces never scales it.
			xResolution.Value = 1;
			xResolution.Units = "units";

			//*****

			TraceFormat xTraceFormat = new TraceFormat();
			xInk.TraceFormat = xTraceFormat;

			xTraceFormat.ID = "Mi-Forms Trace";
			xTraceFormat.Version = "1.0";

			//*****

			RegularChannels xRegularChannels = new RegularChannels();
			xTraceFormat.RegularChannels = xRegularChannels;

			//*****

			Channel xChannel;

			//*****

			xChannel = new Channel();
			// The order X, Y, Pressure fixes each value's position within a trace point;
			// AddInkMLTraces finds those positions by channel name.
			xRegularChannels.Channels.Add(xChannel);
			
			xChannel.Name = "X";
			xChannel.Type = "integer";
			xChannel.Mapping = "*";

			//*****

			xChannel = new Channel();
			xRegularChannels.Channels.Add(xChannel);
			
			xChannel.Name = "Y";
			xChannel.Type = "integer";
			xChannel.Mapping = "*";

			//*****

			xChannel = new Channel();
			xRegularChannels.Channels.Add(xChannel);
			
			xChannel.Name = "Pressure";
			xChannel.Type = "integer";
			xChannel.Mapping = "*";

			//*****

			int nIndex=0;

			// Trace IDs are the 1-based stroke positions, so the third stroke becomes trace 3.
			for(int i=0;i<m_xStrokes.Count;i++)
			{
				Stroke xStroke = (Stroke)m_xStrokes[i];

				//*****

				int nBrushID=-1;

				// Brush keys are the integers 1..Count because nIndex grows by one with each new
				// brush, and j+1 walks exactly those keys. If several brushes match, the last one
				// scanned wins.
				for(int j=0;j<xInk.Brushes.Count;j++)
				{
					Brush xBrush = (Brush)xInk.Brushes[j+1];

					if((xBrush.Color==xStroke.Color) && (xBrush.Width==xStroke.Width) && (xBrush.Transparency==xStroke.Transparency))
						nBrushID = j + 1;
				}

				//*****

				if(nBrushID==-1)
				{
					// No brush matched, so one is added under the next key. For strokes A, B, A2,
					// where A2 has A's color, width and transparency, this creates brushes 1 and 2
					// and gives the traces the brush refs 1, 2, 1.
					Brush xBrush = new Brush();

					xBrush.Color=xStroke.Color;
					xBrush.Width=xStroke.Width;
					xBrush.Transparency=xStroke.Transparency;

					nIndex++;

					nBrushID = nIndex;

					xBrush.ID = nIndex.ToString();
				
					xInk.Brushes.Add(nIndex, xBrush);
				}

				//*****
	
				Trace xTrace = new Trace();

				xTrace.BrushRef = nBrushID.ToString();
				xTrace.ID = (i + 1).ToString();
				xTrace.Stroke = xStroke;
				// Deletion state is carried over to the trace, so deleted strokes are still saved
				// with their deleting user and date.
				xTrace.StartTime = xStroke.Timestamp;
				xTrace.Deleted = xStroke.Deleted;
				xTrace.DeletingUser = xStroke.DeletingUser;
				xTrace.DeletedDate = xStroke.DeletedDate;
									
				xInk.Traces.Add(xTrace);
			}

			//*****
			
			bRval = xInk.BuildXML(ref xXMLWriter, bMergeableVersion);
	
			return bRval;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// When the object is excluded from output, nothing is written and the call counts as
			// success.
			if(!_IncludeInXML)
				return(true);

			//*****

			bool bRval;

			xXMLWriter.WriteStartElement("INK_DATA_XML");

			// If the attributes fail, the InkML body is skipped, but the end element is still
			// written so the writer's nesting stays balanced.
			bRval = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
      
			if(bRval)
				bRval = BuildInkML(ref xXMLWriter, bMergeableVersion);
      
			xXMLWriter.WriteEndElement();

			//*****
	
			return(bRval);
		}

		internal override bool AddAttribute(ref string strName, string strValue)
		{
			// The base class gets first chance at the attribute. An unknown name returns false; an
			// unrecognised ENTRY_MODE or TYPE value leaves the field unchanged and still returns
			// true.
			if(!base.AddAttribute(ref strName, strValue))
			{
				if(strName=="TIMESTAMP")
					m_xTimestamp = DateTimeUtils.UnixTimestampToDateTime(strValue);
				else if(strName=="ENTRY_MODE")
				{
					// Values are compared upper-cased, so "stylus" and "Stylus" both select
					// Stylus.
					string strValueUpper = strValue.ToUpper();

					if(strValueUpper=="INK")
						m_xEntryMode = InkDataEntryMode.Ink;
					else if(strValueUpper=="STYLUS")
						m_xEntryMode = InkDataEntryMode.Stylus;
					else if(strValueUpper=="CARRYOVER")
						m_xEntryMode = InkDataEntryMode.Carryover;
					else if(strValueUpper=="PRELOAD")
						m_xEntryMode = InkDataEntryMode.Preload;
				}
				else if(strName=="USER")
					m_strUser = strValue;
				else if(strName=="TYPE")
				{
					switch(strValue.ToUpper())
					{
						case "ABSOLUTE":
							_Type=InkDataType.Absolute;
							break;
						case "RELATIVE":
							_Type=InkDataType.Relative;
							break;
					}
				}
				else
					return(false);
			}
			
			//*****

			return(true);
		}

		/// <summary>
		/// Turns each InkML trace into a Stroke and appends it to this ink. First it finds each
		/// channel's position in a point and the cm resolution for X and Y, then it parses each
		/// trace's space-separated values.
		/// </summary>
		internal void AddInkMLTraces(Ink xInk)
		{
			//*****
			//Analyze the trace format.

			int nNumChannels = xInk.TraceFormat.RegularChannels.Channels.Count;
			// If there is no X or Y channel, position 0 is used; Pressure's -1 means pressure
			// values are not read.
			int nChannelX=0;
			int nChannelY=0;
			int nChannelPressure=-1;
			int nChannelIndex=0;

			foreach(Channel xChannel in xInk.TraceFormat.RegularChannels.Channels)
			{
				if(xChannel.Name == "X")
					nChannelX = nChannelIndex;
				else if(xChannel.Name == "Y")
					nChannelY = nChannelIndex;
				else if(xChannel.Name == "Pressure")
					nChannelPressure = nChannelIndex;

				nChannelIndex++;
			}

			//*****

			double dResolutionX = 1;
			double dResolutionY = 1;
			
			foreach(ChannelDef xChannelDef in xInk.CaptureDevice.ChannelList.ChannelDefs)
			{
				if(xChannelDef.Resolution != null)
				{
					// Only cm resolutions scale coordinates; any other units leave the factor at
					// 1.
					if(xChannelDef.Resolution.Units == "cm")
					{
						if(xChannelDef.Name == "X")
							dResolutionX = xChannelDef.Resolution.Value;
						else if(xChannelDef.Name == "Y")
							dResolutionY = xChannelDef.Resolution.Value;
					}
				}
			}

			//*****
			//We can now create strokes.

			foreach(Trace xTrace in xInk.Traces)
			{
				Stroke xStroke = new Stroke();
				xStroke.InkData_RW = this;

				xStroke.Deleted = xTrace.Deleted;
				xStroke.DeletedDate = xTrace.DeletedDate;
				xStroke.DeletingUser = xTrace.DeletingUser;

				xStroke.Timestamp = new DateTime(xTrace.StartTime.Ticks);

				// Looks the brush up by the trace's BrushRef string, which matches the string IDs
				// that Ink.AddObject uses as keys.
				Brush xBrush = (Brush)xInk.Brushes[xTrace.BrushRef];

				xStroke.Color = new Color(xBrush.Color);
				xStroke.Width = xBrush.Width;
				xStroke.Transparency = xBrush.Transparency;

				string strTrace = xTrace.Contents;

				// Line breaks are removed and the text trimmed so that only the separating spaces
				// split the values.
				strTrace = strTrace.Replace("\r", "");
				strTrace = strTrace.Replace("\n", "");
				strTrace = strTrace.Trim();

				string[] strPoints = strTrace.Split(' ');
				// With 3 channels, "10 20 5 30 40 6" gives 6 values and two points: (10,20) with
				// pressure 5 and (30,40) with pressure 6, both scaled by the resolutions. A count
				// that is not a multiple of the channel count drops the whole trace. An empty
				// channel list makes this modulo divide by zero and throw.
				int nModValue = strPoints.Length % nNumChannels;

				if(nModValue==0)
				{
					int nCount = strPoints.Length;

					for(int i=0;i<nCount;i=i+nNumChannels)
					{
						Point xPoint = new Point(
							(Culture.ConvertToDouble(strPoints[i + nChannelX]) * dResolutionX),
							(Culture.ConvertToDouble(strPoints[i + nChannelY]) * dResolutionY));

						if(nChannelPressure>-1)
						{
							xPoint.Pressure=Convert.ToInt32(strPoints[i + nChannelPressure]);
						}

						xStroke.Points.Add(xPoint);
					}

					m_xStrokes.Add(xStroke);
				}

				// The timestamp only ever moves forward here, and this check runs even for traces
				// that were dropped.
				if(xStroke.Timestamp > m_xTimestamp)
					m_xTimestamp = new DateTime(xStroke.Timestamp.Ticks);
			}
		}

		//*****

		internal override FormObject CreateChild(string strObjectType)
		{
			// The name is matched case-insensitively; anything else goes to the base class.
			if(String.Compare(strObjectType,"INK",StringComparison.OrdinalIgnoreCase)==0)
				return(new Ink());
			else
				return(base.CreateChild(strObjectType));
		}

		//*****

		internal override bool AddObject(FormObject xObj)
		{
			if(!base.AddObject(xObj))
			{
				System.Type xType = xObj.GetType();

				if(xType == typeof(Ink))
				{
					Ink xInk = (Ink)xObj;

					// Only the converted strokes are kept, so the parsed Ink tree is closed once
					// its traces have been copied.
					AddInkMLTraces(xInk);
					xInk.Close();

					return(true);
				}
			}
			else
				return(true);

			//*****

			return(false);
		}
	}
}
