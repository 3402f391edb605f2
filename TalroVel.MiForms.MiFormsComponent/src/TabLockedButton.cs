/*
 * Routes a Windows Forms button's arrow and Tab keys to its owning UCVerification instead of the
 * framework's own focus handling. IsInputKey catches Down, Up, Tab and Shift+Tab, calls the
 * matching parent navigation method, and returns true so Windows Forms does not also treat the key
 * as navigation.
 */
using System.Windows.Forms;

namespace TalroVel.MiForms
{
    internal class TabLockedButton : Button
    {
        /// <summary>
        /// IsInputKey calls this without a null check, so it must be set before the button can
        /// receive those keys.
        /// </summary>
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

        internal bool AllowArrows
        {
            get
            {
                return _bAllowArrows;
            }
            set
            {
                _bAllowArrows = value;
            }
        }
        /// <summary>
        /// When false, Up and Down are still claimed as input keys but do nothing.
        /// </summary>
        private bool _bAllowArrows = true;

        internal TabLockedButton()
        {
        }

        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Down)
            {
                if (_bAllowArrows)
                {
                    _VerificationParent.FirstCheckbox(this);
                }
                return true;
            }
            else if (keyData == Keys.Up)
            {
                if (_bAllowArrows)
                {
                    _VerificationParent.LastCheckbox(this);
                }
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
