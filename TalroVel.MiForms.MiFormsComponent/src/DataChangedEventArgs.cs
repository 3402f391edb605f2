/*
 * Event payload carrying a Data record, which the setter stores as a field-by-field copy rather
 * than the object passed in.
 */
using System;

namespace TalroVel.MiForms
{
	[Serializable]
	internal class DataChangedEventArgs : EventArgs
	{
		// =======================================================
		// Private Members
		// =======================================================

		private Data		m_xData;
		
		// =======================================================
		// Public Properties
		// =======================================================

		public Data	Data
		{
			// Each assignment builds a new Data and copies six fields into it, so later
			// reassigning fields on the source object does not change what the getter returns.
			set 
			{
				//build a copy of the data by value, NOT be reference
				m_xData = new Data();
				m_xData.Timestamp = new DateTime(value.Timestamp.Ticks);
				m_xData.RecoConfidence = value.RecoConfidence;
				m_xData.RecoEngine = value.RecoEngine;
				m_xData.User = value.User;
				m_xData.EntryMode = value.EntryMode;
				m_xData.Value = value.Value;
			}
			get { return m_xData; }
		}
	}
}
