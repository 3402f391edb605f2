/*
 * Wraps the Microsoft.Ink InkEdit control so that Tab and Shift+Tab move to the next or previous
 * field through the owning UCVerification, instead of being handled by the edit control. All other
 * keys, including arrows, go to the base class.
 */
using System.Windows.Forms;

namespace TalroVel.MiForms
{
    internal class TabLockedInkEdit : Microsoft.Ink.InkEdit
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

        internal TabLockedInkEdit()
        {

        }

        protected override bool IsInputKey(Keys keyData)
        {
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
                // Returning true keeps the framework from also moving focus.
                return true;
            }
            return base.IsInputKey(keyData);
        }

    }
}
