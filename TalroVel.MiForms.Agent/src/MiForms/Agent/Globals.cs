/*
 * Keeps the agent's license level in a static field and derives from it whether encryption may be
 * used.
 */
using System.Windows.Forms;

using TalroVel.MiForms.Client;

namespace TalroVel.MiForms.Agent
{
	/// <summary>
	/// Globals for the ElroVel Client.
	/// </summary>
	class Globals
	{
        public Globals()
        {
        }

        #region "Encryption Cap Flag"

        internal static LicenseLevel LicenseLevel;

        internal static bool AllowEncryption
        {
            get
            {
                // Roaming licenses disable encryption; every other level allows it.
                if( LicenseLevel == LicenseLevel.LICENSE_ROAMING )
                {
                    return false;
                }
                return true;
            }
        }

        #endregion

    }
}
