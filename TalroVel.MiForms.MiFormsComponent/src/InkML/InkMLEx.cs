using System;

namespace TalroVel.MiForms.InkML
{
	/// <summary>
	/// The INKML element inside SESSION_CAPTURE. It is read like an ink element; the session
	/// capture keeps only its trace format.
	/// </summary>
	internal class InkMLEx : Ink
	{
		public InkMLEx() : base()
		{
		}
	}
}
