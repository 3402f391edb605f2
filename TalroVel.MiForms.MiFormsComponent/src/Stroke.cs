using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Policy;
using System.Security.Authentication;


namespace TalroVel.MiForms
{
	/// <summary>
	/// A Stroke is a bundle of points written in a burst and including its 
	/// drawing characteristic (color, transparency, etc).
	/// </summary>
	[Serializable()]
	public class Stroke: MarshalByRefObject
	{
       /// <summary>
        /// Defines options for gesture detection
        /// </summary>
        public static GestureDetectionOptions GestureDetectionOpt = new GestureDetectionOptions();


		#region
		/// <summary>
		/// Drawn with Microsoft's Tablet SDK by the means of "Packets" which could be sent direction to the <see cref="System.Windows.Forms.Control"/>.
		/// </summary>
		[NonSerialized()] private System.Windows.Ink.Stroke m_xTabletStroke;
		/// <summary>
		/// <C>false</C> = material; <C>true</C> = digital.
		/// </summary>
		private uint m_nTransparency;
		/// <summary>
		/// Timestamp of the stroke.
		/// </summary>
		private System.DateTime m_xTimestamp;
		/// <summary>
		/// Whether or not the stroke has been deleted.
		/// </summary>
		private bool _Deleted = false;
		/// <summary>
		/// When the stroke was deleted.
		/// </summary>
		private DateTime _DeletedDate = DateTime.MinValue;
		/// <summary>
		/// The user that deleted the stroke.
		/// </summary>
		private String _DeletingUser = null;
		/// <summary>
		/// The InkData containing this stroke.
		/// </summary>
		private InkData _InkData = null;
		/// <summary>
		/// Standard color for new pens.
		/// </summary>
		private TalroVel.MiForms.Color m_xColor =new TalroVel.MiForms.Color();
        /// <summary>
        /// Width of the ink pen.
        /// </summary>
        private double m_dWidth = 30;

        /// <summary>
        /// Defined GestureTypes
        /// </summary>
        public enum GestureType
        {
            /// <summary>
            /// Not defined or not supported
            /// </summary>
            None = 0,
            /// <summary>
            /// Scribble Out
            /// </summary>
            ScribbleOut = 1
        }

        /// <summary>
        /// Gesture type
        /// </summary>
        private Stroke.GestureType m_xGesture = GestureType.None;
		/// <summary>
		/// Holds a collection of points.  Declared public to allow for serialization.
		/// </summary>
        public ArrayList Points = new System.Collections.ArrayList();
		#endregion
		#region Properties
		/// <summary>
		/// Gets access to the underlying tablet stroke.
		/// </summary>
		internal System.Windows.Ink.Stroke TabletStroke 
		{
			get 
			{
				return m_xTabletStroke;
			}
			set 
			{
				m_xTabletStroke = value;
			}
		}
		/// <summary>
		/// Gets or sets the color of the stroke.
		/// </summary>
		public TalroVel.MiForms.Color Color	
		{
			get 
			{
				return m_xColor;
			}
			set 
			{
				m_xColor = value;
			}
		}
		/// <summary>
		/// Gets or sets the width of the Ink in hundredths of an inch.
		/// </summary>
		public double Width 
		{
			get 
			{
				return m_dWidth;
			}
			set 
			{
				m_dWidth = value;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether the stroke is to be treated as digital <B>true</B> or material <B>false</B>.
		/// </summary>
		public uint Transparency 
		{	
			get 
			{
				return m_nTransparency;
			}
			set 
			{
				m_nTransparency = value;
			}
		}
		/// <summary>
		/// Gets or sets the time that the stroke was created.
		/// </summary>
		public System.DateTime Timestamp
		{
			get 
			{
				return m_xTimestamp;
			}
			set 
			{
				m_xTimestamp = value;
			}
		}

		/// <summary>
		/// Gets a flag indicating whether or not this is a deleted stroke.
		/// </summary>
		public bool Deleted
		{
			get 
			{
				return _Deleted;
			}
			internal set 
			{
				_Deleted = value;
			}
		}

		/// <summary>
		/// Gets the time of deletion.
		/// </summary>
		public DateTime DeletedDate
		{
			get 
			{
				return _DeletedDate;
			}
			internal set 
			{
				_DeletedDate = value;
			}
		}

		/// <summary>
		/// Gets the user that performed the deletion.
		/// </summary>
		public String DeletingUser
		{
			get 
			{
				return _DeletingUser;
			}
			internal set 
			{
				_DeletingUser = value;
			}
		}

		/// <summary>
		/// Gets the InkData containing this stroke
		/// </summary>
		public InkData InkData
		{
			get 
			{
				return _InkData;
			}
		}

		internal InkData InkData_RW
		{
			get 
			{
				return _InkData;
			}
			set 
			{
				_InkData = value;
			}
		}

        /// <summary>
        /// The Gesture type
        /// </summary>
        public Stroke.GestureType Gesture
        {
            get { return m_xGesture; }
        }
		#endregion
		/// <summary>
		/// Default constructor.
		/// </summary>
		public Stroke()
		{
			// Set the timestamp to the current time
			m_xTimestamp= new DateTime(DateTime.Now.Ticks);
		}

        /// <summary>
        /// Gets the maximum rectangle surrounding all written points of the stroke.
        /// </summary>
        public Rect BoundingRect
        {
            get
            {
                // Temporary rectangle to hold the extents
                Rect real_Rect = new Rect();
                // Find the left/right/top/bottom values
                Point pMax = new Point();
                Point pMin = new Point();
                // An empty stroke gives a zero rect at (0,0). For points (1,5) and (3,2) the rect
                // is at (1,2) with size 2 by 3.
                for (int i = 0; i < Points.Count; i++)
                {
                    Point p = (Point)Points[i];
                    if (i == 0)
                    {
                        // The first point is everything
                        pMax.X = p.X; pMin.X = p.X;
                        pMax.Y = p.Y; pMin.Y = p.Y;
                    }
                    else
                    {
                        // Compare minimum values
                        if (p.X < pMin.X)
                            pMin.X = p.X;
                        if (p.Y < pMin.Y) 
                            pMin.Y = p.Y;

                        // Compare maximum values
                        if (p.X > pMax.X)
                            pMax.X = p.X;
                        if (p.Y > pMax.Y) 
                            pMax.Y = p.Y;
                    }
                }
                // Return the rect we have found
                real_Rect.Location.X = pMin.X;
                real_Rect.Location.Y = pMin.Y;
                real_Rect.Size.Width = pMax.X - pMin.X;
                real_Rect.Size.Height = pMax.Y - pMin.Y;


                return real_Rect;
            }
        }

        /// <summary>
        /// Creates a real deep copy of the stroke into a new object.
        /// </summary>
        public static Stroke DeepCopy(Stroke xstroke)
        {
            // Deletion state, InkData owner, gesture and tablet stroke are not copied. The copy
            // gets a fresh Color and new points.
            Stroke retval = new Stroke();
            retval.Color = new Color(xstroke.Color);
            retval.Timestamp = xstroke.Timestamp;
            retval.Transparency = xstroke.Transparency;
            retval.Width = xstroke.Width;

            foreach (Point xp in xstroke.Points)
            {
                retval.Points.Add(new Point(xp.X, xp.Y, xp.Pressure));
            }
            return retval;
        }

        /// <summary>
        /// Clones the properties of passed stroke .
        /// </summary>
        internal static Stroke Clone(Stroke xstroke)
        {

            // Points and color are copied, but the tablet stroke reference is shared with the
            // source. The deletion state and the InkData owner are not carried over.
            Stroke retval = new Stroke();

            retval.m_dWidth = xstroke.Width;
            retval.m_nTransparency = xstroke.Transparency;
            retval.m_xColor = Color.Clone(xstroke.Color);
            retval.m_xTabletStroke = xstroke.TabletStroke;
            retval.m_xTimestamp = new DateTime(xstroke.Timestamp.Ticks);
            retval.m_xGesture = xstroke.Gesture;

            foreach (Point xp in xstroke.Points)
            {
                retval.Points.Add(Point.Clone(xp));
            }

            return retval;
        }
        /// <summary>
        /// Test the stroke for gestures, this is only done by the DigitalGestureProcessor for singlestroke ink
        /// </summary>
        public void TestForGestures()
        {
            // Get a progress direction for zigzag's
            // 1 = right + down
            // 2 = left + down
            // 3 = left + up
            // 4 = right + up

            int iLastDir = 1;
            // The value 5 is no direction, so the first moves cannot count as a reversal.
            int[] iLastDirs = new int[2] { 5, 5 };
            int[] iFoundDirs = new int[4];
            int iZigzag = 0;

            // A stroke with fewer than MinZigZags + 2 points cannot form enough reversals. The
            // defaults need 8 points.
            if (Points.Count < GestureDetectionOpt.Scribble_MinZigZags + 2)
            {
                return;
            }
            Point p_Old = null;
            double dOldX = 0;
            double dOldY = 0;
            foreach (Point p in Points)
            {
                if (p_Old == null)
                {
                    p_Old = p;
                    dOldX = p_Old.X;
                    dOldY = p_Old.Y;
                }
                else
                {
                    double dX = p.X - p_Old.X;
                    double dY = p.Y - p_Old.Y;

                    // Repeated identical points are skipped, so they do not change direction or
                    // p_Old.
                    if (dX != 0 || dY != 0)
                    {
                        if ((dX > 0) && (dY >= 0)) iLastDir = 1;
                        else if ((dX <= 0 && dY > 0)) iLastDir = 2;
                        else if ((dX < 0 && dY <= 0)) iLastDir = 3;
                        else if ((dX >= 0 && dY < 0)) iLastDir = 4;

                        // Records which quadrants were used since the last counted zigzag.
                        iFoundDirs[iLastDir - 1] = 1;

                        if (iLastDir != iLastDirs[0])
                        {
                            // A zigzag is a turn to the opposite quadrant of one of the last two
                            // distinct directions. For example, moving right and down and then
                            // left and up.
                            if ((iLastDir == 1 && (iLastDirs[0] == 3 || iLastDirs[1] == 3))
                                || (iLastDir == 2 && (iLastDirs[0] == 4 || iLastDirs[1] == 4))
                                || (iLastDir == 3 && (iLastDirs[0] == 1 || iLastDirs[1] == 1)
                                || (iLastDir == 4 && (iLastDirs[0] == 2 || iLastDirs[1] == 2))))
                            {
                                // The turn counts only if it is at least MinDistance away from the
                                // previous counted turn point.
                                if (Math.Abs(p.X - dOldX) >= GestureDetectionOpt.Scribble_MinDistance ||
                                    Math.Abs(p_Old.Y - dOldY) >= GestureDetectionOpt.Scribble_MinDistance)
                                {
                                    dOldX = p.X;
                                    dOldY = p.Y;
                                    int l = 0;
                                    iZigzag++;

                                    // Space in each Direction
                                    for (int i = 0; i < 4; i++)
                                    {
                                        l += iFoundDirs[i];
                                        iFoundDirs[i] = 0;
                                    }

                                    // If all four quadrants were used between turns, the motion is
                                    // a loop rather than a back-and-forth, so the count restarts.
                                    if (l > 3)
                                        iZigzag = 0;
                                    else if (iZigzag >= GestureDetectionOpt.Scribble_MinZigZags)
                                    {
                                        // Detection stops at the first match. Otherwise Gesture
                                        // stays as it was.
                                        m_xGesture = GestureType.ScribbleOut;
                                        return;
                                    }
                                }
                            }
                            iLastDirs[1] = iLastDirs[0];
                            iLastDirs[0] = iLastDir;
                        }
                        p_Old = p;
                    }
                }
            }
        }

        /// <summary>
        /// Releases the points and references held by the stroke.
        /// </summary>
        public void Close()
        {
            // The stroke cannot be used after Close, since Points becomes null.
            Points.Clear();
            Points = null;
            m_xColor = null;
            m_xTabletStroke = null;
            _InkData = null;
        }
	}
}
