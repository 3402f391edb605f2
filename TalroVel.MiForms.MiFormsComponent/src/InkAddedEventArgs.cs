/*
 * Event payload carrying a Stroke, which the setter stores as a clone made by Stroke.Clone rather
 * than the caller's object.
 */
using System;

namespace TalroVel.MiForms
{
	[Serializable]
	internal class InkAddedEventArgs : EventArgs
	{
		// =======================================================
		// Private Members
		// =======================================================
		
		private Stroke	m_xStroke;
		
		// =======================================================
		// Public Properties
		// =======================================================

		public Stroke				Stroke
		{
			// The getter hands back that stored clone itself, not a fresh copy.
			get { return m_xStroke; }
			set 
			{
				m_xStroke = Stroke.Clone(value);
			}
		}
	}
}
