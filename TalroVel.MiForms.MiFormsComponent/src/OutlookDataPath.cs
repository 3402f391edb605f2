/*
 * Outlook data paths hold no settings of their own. Each constructor here only copies attributes
 * from the parent DataPath that the parser supplies. The appointment, contact, mail and task
 * variants inherit from OutlookDataPath.
 */
using System;

namespace TalroVel.MiForms
{
	/// <summary>
	/// classes to support Outlook integration
	/// </summary>

	[Serializable()]

	public class OutlookDataPath : DataPath
	{
		internal OutlookDataPath(DataPath xParent)
		{
			CopyAttributesFromParentDataPath(xParent);
		}
	}

	[Serializable()]
	
	public class OutlookAppointmentDataPath : OutlookDataPath
	{

		/// <summary>
		/// The base constructor has already copied the parent's attributes before this body copies
		/// them again.
		/// </summary>
		internal OutlookAppointmentDataPath(DataPath xParent)  : base(xParent)
		{
			CopyAttributesFromParentDataPath(xParent);
		}
	}

	[Serializable()]

	public class OutlookContactDataPath : OutlookDataPath
	{

		internal OutlookContactDataPath(DataPath xParent)  : base(xParent)
		{
			CopyAttributesFromParentDataPath(xParent);
		}
	}
	
	[Serializable()]
	
	public class OutlookMailDataPath : OutlookDataPath
	{

		internal OutlookMailDataPath(DataPath xParent)  : base(xParent)
		{
			CopyAttributesFromParentDataPath(xParent);
		}
	}

	[Serializable()]
	
	public class OutlookTaskDataPath : OutlookDataPath
	{

		internal OutlookTaskDataPath(DataPath xParent)  : base(xParent)
		{
			CopyAttributesFromParentDataPath(xParent);
		}
	}
}
