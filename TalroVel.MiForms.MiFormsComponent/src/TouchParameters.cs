namespace TalroVel.MiForms
{
	/// <summary>
	/// What finger touch may do on the form canvas (MiFormsComponent.TouchBehavior). With touch
	/// off, only the stylus and the mouse ink.
	/// </summary>
	public class TouchParameters
	{
		private bool _TouchEnabled = true;
		private bool _SwipeEnabled = true;
		private bool _ZoomEnabled = true;
		private bool _PanEnabled = true;

		public TouchParameters()
		{
		}

		/// <summary>Finger touches ink and act on controls.</summary>
		public bool TouchEnabled
		{
			get { return _TouchEnabled; }
			set { _TouchEnabled = value; }
		}

		/// <summary>A horizontal swipe turns the page.</summary>
		public bool SwipeEnabled
		{
			get { return _SwipeEnabled; }
			set { _SwipeEnabled = value; }
		}

		/// <summary>A pinch zooms the page.</summary>
		public bool ZoomEnabled
		{
			get { return _ZoomEnabled; }
			set { _ZoomEnabled = value; }
		}

		/// <summary>A drag scrolls the page.</summary>
		public bool PanEnabled
		{
			get { return _PanEnabled; }
			set { _PanEnabled = value; }
		}
	}
}
