namespace TalroVel.MiForms
{
	/// <summary>
	/// Enumerations of form settings.
	/// </summary>
	public class FormEnums
	{
		/// <summary>
		/// The input mode a session capture starts in (DEFAULT_INPUT_MODE).
		/// </summary>
		public enum SessionCaptureDefaultModeEnum
		{
			NORMAL,
			GESTURE
		}
	}

	/// <summary>
	/// Constants of form settings.
	/// </summary>
	public class FormConstants
	{
		/// <summary>
		/// Line colour of a session capture when LINE_COLOR is missing or not a byte.
		/// </summary>
		public const byte DEFAULT_SESSION_CAPTURE_COLOR = 0;
	}
}
