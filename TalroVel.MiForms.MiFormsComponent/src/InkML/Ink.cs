/*
 * Root of an InkML ink block, made up of one capture device, one trace format, a brush table and a
 * list of traces. InkData fills it either by code in BuildInkML or by parsing through CreateChild
 * and AddObject. It is written as an ink element whose children follow a fixed order. Close
 * cascades into every part and leaves the collections null, so the tree is discarded after use.
 */
using System;
using System.Collections;

namespace TalroVel.MiForms.InkML
{
	internal class Ink : FormObject
	{
		private CaptureDevice m_xCaptureDevice=null;
		private TraceFormat m_xTraceFormat=null;
		/// <summary>
		/// Keyed by int when InkData.BuildInkML fills it and by the brush's string ID when parsed;
		/// lookups must use the same key type as the one used to add.
		/// </summary>
		private Hashtable m_xBrushes=new Hashtable();
		/// <summary>
		/// Kept in insertion order, which follows stroke order when built and document order when
		/// parsed.
		/// </summary>
		private ArrayList m_xTraces=new ArrayList();

		internal CaptureDevice CaptureDevice
		{
			get
			{
				return m_xCaptureDevice;
			}

			set
			{
				m_xCaptureDevice = value;
			}
		}

		internal TraceFormat TraceFormat
		{
			get
			{
				return m_xTraceFormat;
			}

			set
			{
				m_xTraceFormat = value;
			}
		}

		internal Hashtable Brushes
		{
			get
			{
				return m_xBrushes;
			}
		}

		internal ArrayList Traces
		{
			get
			{
				return m_xTraces;
			}
		}

		public Ink():base()
		{
		}

		internal override void Close()
		{
			if(m_xCaptureDevice!=null)
			{
				m_xCaptureDevice.Close();
				m_xCaptureDevice = null;
			}

			if(m_xTraceFormat!=null)
			{
				m_xTraceFormat.Close();
				m_xTraceFormat = null;
			}

			// Each brush and trace is closed before its collection is cleared and set to null.
			foreach(Brush xBrush in m_xBrushes.Values)
			{
				xBrush.Close();
			}
			m_xBrushes.Clear();
			m_xBrushes = null;

			foreach(Trace xTrace in m_xTraces)
			{
				xTrace.Close();
			}
			m_xTraces.Clear();
			m_xTraces = null;
		}

		/// <summary>
		/// Writes capture device, trace format, brushes and traces in that order, and stops writing
		/// further parts after the first failure.
		/// </summary>
		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bRval = true;

			//*****

			if(m_xCaptureDevice!=null)
			{
				bRval = m_xCaptureDevice.BuildXML(ref xXMLWriter, bMergeableVersion);
			}

			//*****

			if(bRval && (m_xTraceFormat!=null))
			{
				bRval = m_xTraceFormat.BuildXML(ref xXMLWriter, bMergeableVersion);
			}

			//*****

			if(bRval)
			{
				// Brushes come out in the Hashtable's enumeration order, not the order they were
				// added.
				foreach(DictionaryEntry xEntry in m_xBrushes)
				{
					Brush xBrush = (Brush)xEntry.Value;

					if(bRval)
						bRval = xBrush.BuildXML(ref xXMLWriter, bMergeableVersion);
				}
			}

			//*****

			if(bRval)
			{
				foreach(Trace xTrace in m_xTraces)
				{
					if(bRval)
						bRval = xTrace.BuildXML(ref xXMLWriter, bMergeableVersion);
				}
			}

			//*****

			return(bRval);
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if(!_IncludeInXML)
				return(true);

			//*****

			bool bRval;

			// The ink element has no attributes of its own.
			xXMLWriter.WriteStartElement("ink");

			bRval = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

			xXMLWriter.WriteEndElement();
	
			return(bRval);
		}

		internal override FormObject CreateChild(string strObjectType)
		{
			// All four names are matched case-insensitively; any other name goes to the base
			// class.
			if(String.Compare(strObjectType,"CAPTUREDEVICE",StringComparison.OrdinalIgnoreCase)==0)
				return(new CaptureDevice());
			else if(String.Compare(strObjectType,"TRACEFORMAT",StringComparison.OrdinalIgnoreCase)==0)
				return(new TraceFormat());
			else if(String.Compare(strObjectType,"BRUSH",StringComparison.OrdinalIgnoreCase)==0)
				return(new Brush());
			else if(String.Compare(strObjectType,"TRACE",StringComparison.OrdinalIgnoreCase)==0)
				return(new Trace());
			else
				return(base.CreateChild(strObjectType));
		}

		internal override bool AddObject(FormObject xObj)
		{
			if(!base.AddObject(xObj))
			{
				System.Type xType = xObj.GetType();

				if(xType == typeof(CaptureDevice))
				{
					m_xCaptureDevice = (CaptureDevice)xObj;
				}
				else if(xType == typeof(TraceFormat))
				{
					m_xTraceFormat = (TraceFormat)xObj;
				}
				else if(xType == typeof(Brush))
				{
					Brush xBrush = (Brush)xObj;
					// Hashtable.Add throws on a duplicate key, so two parsed brushes with the same
					// ID raise an ArgumentException.
					m_xBrushes.Add(xBrush.ID, xBrush);
				}
				else if(xType == typeof(Trace))
				{
					// Traces are appended in document order; any other type returns false.
					m_xTraces.Add((Trace)xObj);
				}

				else
					return(false);
			}

			//*****

			return(true);
		}
	}
}
