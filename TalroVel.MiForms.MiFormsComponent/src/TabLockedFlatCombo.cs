/*
 * Makes a flat-styled combo box pass Tab and Shift+Tab to its owning UCVerification as next-field
 * and previous-field moves. It returns true so the framework's own focus change is skipped. Arrow
 * keys and all other keys keep the ComboBox behavior.
 */
using System.Windows.Forms;

namespace TalroVel.MiForms
{
    internal class TabLockedFlatCombo : ComboBox
    {
        private UCVerification _VerificationParent;

        internal UCVerification VerificationParent
        {
            get
            {
                return _VerificationParent;
            }
            set
            {
                _VerificationParent = value;
            }
        }

        internal TabLockedFlatCombo()
        {
            FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // The outer test limits this branch to the two Tab forms, and the inner test then
            // picks the direction.
            if ((keyData == Keys.Tab) || (keyData == (Keys.Shift | Keys.Tab)))
            {
                if (keyData == (Keys.Shift | Keys.Tab))
                {
                    VerificationParent.PreviousField(false);
                }
                else if (keyData == Keys.Tab)
                {
                    VerificationParent.NextField(false);
                }
                return true;
            }
            return base.IsInputKey(keyData);
        }
    }
}
