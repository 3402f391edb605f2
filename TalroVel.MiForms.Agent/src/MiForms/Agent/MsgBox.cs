/*
 * Wraps MessageBox.Show in static helpers for alerts, information and yes/no or yes/no/cancel
 * questions, each returning the user's DialogResult. Overloads taking a parent form use its title
 * as the caption and fall back to the branded product name when the form is null.
 */
using System.Windows.Forms;

using TalroVel.MiForms.Client.Resources;

namespace TalroVel.MiForms.Agent
{
	/// <summary>
	/// Used to display messages to the user.
	/// </summary>
	internal sealed class MsgBox
	{
        /// <summary>
        /// Private so the class is only used through its static methods.
        /// </summary>
        private MsgBox()
		{
        }

        // Alert Message Boxes

        internal static DialogResult ShowAlert( string strCaption, string strMessage )
        {
            // Alerts show a warning icon with a single OK button.
            return MessageBox.Show( strMessage, strCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 );
        }

        /// <summary>
        /// The form serves as both owner and caption source, so the dialog reads as coming from
        /// that window.
        /// </summary>
        internal static DialogResult ShowAlert( System.Windows.Forms.Form xParentForm, string strMessage )
        {
            string	strCaption = null;

            if( xParentForm != null )
            {
                strCaption = xParentForm.Text;
            }
            else
            {
                strCaption = Branding.Get( "Product_Name" );
            }

            return MessageBox.Show( xParentForm, strMessage, strCaption,
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 );
        }

        /// <summary>
        /// Information boxes use the information icon and an OK button only; no default button is
        /// passed.
        /// </summary>
        internal static DialogResult ShowInfo( string strCaption, string strMessage )
        {
            return MessageBox.Show( strMessage, strCaption, MessageBoxButtons.OK, MessageBoxIcon.Information );
        }

        internal static DialogResult ShowInfo( System.Windows.Forms.Form xParentForm, string strMessage )
        {
            string strCaption = null;

            if( xParentForm != null )
            {
                strCaption = xParentForm.Text;
            }
            else
            {
                strCaption = Branding.Get( "Product_Name" );
            }

            return MessageBox.Show( xParentForm, strMessage, strCaption,
                                    MessageBoxButtons.OK, MessageBoxIcon.Information );
        }

        // Other Message Boxes
        internal static DialogResult ShowYesNoQuestion( string strCaption, string strMessage )
		{
			DialogResult drUserResponse;

			// Button1 as default means pressing Enter answers Yes.
			drUserResponse = MessageBox.Show( strMessage, strCaption, 
													MessageBoxButtons.YesNo,
													MessageBoxIcon.Question,
													MessageBoxDefaultButton.Button1 );
			return drUserResponse;
		}

		/// <summary>
		/// Same as the two-argument version but lets the caller pick the icon, for example Warning
		/// before a destructive choice.
		/// </summary>
		internal static DialogResult ShowYesNoQuestion( string strCaption, string strMessage, MessageBoxIcon mbIcon )
		{
			DialogResult drUserResponse;

			drUserResponse = MessageBox.Show( strMessage, strCaption, 
													MessageBoxButtons.YesNo,
													mbIcon,
													MessageBoxDefaultButton.Button1 );
			return drUserResponse;
		}

		/// <summary>
		/// Caption falls back to the product name in the same way as the alert and info overloads.
		/// </summary>
		internal static DialogResult ShowYesNoQuestion( System.Windows.Forms.Form xParentForm, string strMessage )
		{
			string strCaption = null;
			if( xParentForm != null )
			{
				strCaption = xParentForm.Text;
			}
			else
			{
				strCaption = Branding.Get( "Product_Name" );
			}
			DialogResult drUserResponse;
			
			drUserResponse = MessageBox.Show( xParentForm, strMessage, strCaption, 
													MessageBoxButtons.YesNo,
													MessageBoxIcon.Question,
													MessageBoxDefaultButton.Button1 );
			return drUserResponse;
		}

		/// <summary>
		/// Adds Cancel so callers can tell a No apart from backing out; Yes stays the default.
		/// </summary>
		internal static DialogResult ShowYesNoCancelQuestion( string strCaption, string strMessage )
		{
			DialogResult drUserResponse;

			drUserResponse = MessageBox.Show( strMessage, strCaption, 
													MessageBoxButtons.YesNoCancel,
													MessageBoxIcon.Question,
													MessageBoxDefaultButton.Button1 );
			return drUserResponse;
		}

		/// <summary>
		/// Form-owned variant of the three-way question, with the same caption fallback.
		/// </summary>
		internal static DialogResult ShowYesNoCancelQuestion( System.Windows.Forms.Form xParentForm, string strMessage )
		{
			string strCaption = null;
			if( xParentForm != null )
			{
				strCaption = xParentForm.Text;
			}
			else
			{
				strCaption = Branding.Get( "Product_Name" );
			}
			DialogResult drUserResponse;
			
			drUserResponse = MessageBox.Show( xParentForm, strMessage, strCaption, 
													MessageBoxButtons.YesNoCancel,
													MessageBoxIcon.Question,
													MessageBoxDefaultButton.Button1 );
			return drUserResponse;
		}
	}
}
