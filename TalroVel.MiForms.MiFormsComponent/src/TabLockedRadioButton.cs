/*
 * Gives a radio button the same key routing as TabLockedCheckbox. Down or Right calls the parent's
 * NextCheckbox, and Up or Left calls PreviousCheckbox. Tab or Shift+Tab calls NextField or
 * PreviousField, always with false. Each handled key returns true so Windows Forms does not treat
 * it as a navigation key, and other keys go to the base RadioButton.
 */
using System.Windows.Forms;

namespace TalroVel.MiForms
{
    internal class TabLockedRadioButton : RadioButton
    {
        /// <summary>
        /// IsInputKey dereferences this without a check, so it must be assigned before the button
        /// takes focus.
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

        internal TabLockedRadioButton()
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
