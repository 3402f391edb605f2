/*
 * Loads a form with a two-box text field and a mutually exclusive two-box checkbox group, then
 * drives UCVerification.ShowField and inspects the pnlEdit container it fills. Passing a child box
 * makes the panel show the box's parent field as CurrentControl. Passing null with the closing
 * flag clears both the current field and the editor.
 */
using TalroVel.MiForms;
using Xunit;
using Control = System.Windows.Forms.Control;
using RadioButton = System.Windows.Forms.RadioButton;

namespace TalroVel.Tests.Component
{
	public class VerificationPanelTests
	{
		private const string FORM_XML =
			"<MI-FORM FORM_ID=\"V2\" NAME=\"Ver\" REVISION=\"1\">" +
			"<PAGE NAME=\"P1\" SEQ_NUM=\"1\" SIZE=\"10,10\">" +
			"<CTEXT_GROUP NAME=\"Code\" POSITION=\"1,1\" SIZE=\"2,1\"><DATA ENTRY_MODE=\"KEYBOARD\">42</DATA>" +
			"<CTEXT NAME=\"Code_1\" POSITION=\"1,1\" SIZE=\"1,1\"><DATA ENTRY_MODE=\"KEYBOARD\">4</DATA></CTEXT>" +
			"<CTEXT NAME=\"Code_2\" POSITION=\"2,1\" SIZE=\"1,1\"><DATA ENTRY_MODE=\"KEYBOARD\">2</DATA></CTEXT></CTEXT_GROUP>" +
			"<CHECKBOX_GROUP NAME=\"Size\" MUTEX=\"YES\" POSITION=\"1,3\" SIZE=\"2,1\">" +
			"<CHECKBOX NAME=\"Size_S\" VALUE=\"S\" POSITION=\"1,3\" SIZE=\"1,1\"/>" +
			"<CHECKBOX NAME=\"Size_L\" VALUE=\"L\" POSITION=\"2,3\" SIZE=\"1,1\"><DATA ENTRY_MODE=\"KEYBOARD\">L</DATA></CHECKBOX>" +
			"</CHECKBOX_GROUP>" +
			"</PAGE></MI-FORM>";

		[Fact]
		public void ShowField_ShowsTheFieldOfABoxOrCheckboxWithItsValue()
		{
			Form xForm = new Form();
			Assert.True(xForm.Load(FORM_XML));
			using (UCVerification xPanel = new UCVerification())
			{
				// The search is recursive, so pnlEdit is found at any depth below the panel.
				Control xEdit = xPanel.Controls.Find("pnlEdit", true)[0];

				// A box shows its whole field, its value in the text editor.
				xPanel.ShowField(xForm.GetFormControlByName("Code_2"), false);
				Assert.Same(xForm.GetFormControlByName("Code"), xPanel.CurrentControl);
				Assert.Single(xEdit.Controls);
				// The editor shows the group's own DATA, 42, not the single character stored in
				// box Code_2.
				Assert.Equal("42", xEdit.Controls[0].Text);

				// An exclusive group shows one radio button a box, checked as the values say.
				xPanel.ShowField(xForm.GetFormControlByName("Size_S"), false);
				Assert.Same(xForm.GetFormControlByName("Size"), xPanel.CurrentControl);
				Assert.Equal(2, xEdit.Controls.Count);
				Assert.False(((RadioButton)xEdit.Controls[0]).Checked);
				// Size_S has no DATA and Size_L holds L, so only the second button is checked; the
				// buttons follow the boxes' order in the XML.
				Assert.True(((RadioButton)xEdit.Controls[1]).Checked);

				// Closing the form empties the panel.
				xPanel.ShowField(null, true);
				Assert.Null(xPanel.CurrentControl);
				Assert.Empty(xEdit.Controls);
			}
		}
	}
}
