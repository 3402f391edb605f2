/*
 * Makes a check box send its arrow and Tab keys through its owning UCVerification. Down or Right
 * asks the parent for the next check box, and Up or Left for the previous one. Tab and Shift+Tab
 * go to the next or previous field. Each handled key returns true so the default focus move is
 * skipped, and other keys fall through to the base CheckBox.
 */
using System.Windows.Forms;

namespace TalroVel.MiForms
{
    internal class TabLockedCheckbox : CheckBox
    {
        /// <summary>
        /// IsInputKey calls this without a null check, so it must be assigned before keys arrive.
        /// </summary>
        private UCVerification _VerificationParent;
        private FormControl _FormControl;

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

        internal FormControl FormControl
        {
            get
            {
                return _FormControl;
            }
            set
            {
                _FormControl = value;
            }
        }

        internal TabLockedCheckbox()
        {
        }

        protected override bool IsInputKey(Keys keyData)
        {
            if ((keyData == Keys.Down) || (keyData == Keys.Right))
            {
                _VerificationParent.NextCheckbox(this);
                return true;
            }
            else if ((keyData == Keys.Up) || (keyData == Keys.Left))
            {
                _VerificationParent.PreviousCheckbox(this);
                return true;
            }
            else if (keyData == Keys.Tab)
            {
                _VerificationParent.NextField(false);
                return true;
            }
            else if (keyData == (Keys.Shift | Keys.Tab))
            {
                _VerificationParent.PreviousField(false);
                return true;
            }
            return base.IsInputKey(keyData);
        }
    }
}
