using System;

namespace TalroVel.MiForms
{
    /// <summary>
    /// Languages supported by the handwriting recognizer
    /// </summary>
	[Serializable]
	public enum RecognizerLanguage
	{
		/// <summary>
		/// Values are set explicitly because the enum is serializable, and renumbering would change
		/// what stored data reads back as.
		/// </summary>
		English_US = 0,
		English_UK = 1,
		French = 2,
		Spanish_Mexico = 3,
		Spanish_Argentina = 4
	}
}
