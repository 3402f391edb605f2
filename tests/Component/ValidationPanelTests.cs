/*
 * Loads a three-field form, adds one non-critical and one critical validation error, and feeds the
 * form to the floating validation window's panel. The test then reads the panel's tree and the
 * window's title-bar colour. UpdateValidations fills the first root node from form.Validator, and
 * UpdateAllLowConf fills the second from a LoadedForm that wraps the same Form instance. Removing
 * the errors one at a time, each followed by UpdateValidations, shows the title colour stepping
 * from critical to non-critical to none.
 */
using TreeNode = System.Windows.Forms.TreeNode;
using TalroVel.MiForms;
using Xunit;

namespace TalroVel.Tests.Component
{
	public class ValidationPanelTests
	{
		// Threshold 50: "Code" holds an ink character recognized at 10 (low confidence), "Name" one
		// at 90 and "Typed" a keyboard character.
		private const string FORM_XML =
			"<MI-FORM FORM_ID=\"V1\" NAME=\"Val\" REVISION=\"1\" RECOGNITION_THRESHOLD=\"50\">" +
			"<PAGE NAME=\"P1\" SEQ_NUM=\"1\" SIZE=\"10,10\">" +
			"<CTEXT_GROUP NAME=\"Code\" CAPTION=\"Code\" POSITION=\"1,1\" SIZE=\"1,1\">" +
			"<CTEXT NAME=\"Code_1\" POSITION=\"1,1\" SIZE=\"1,1\"><DATA ENTRY_MODE=\"INK\" RECO_CONFIDENCE=\"10\">7</DATA></CTEXT></CTEXT_GROUP>" +
			"<CTEXT_GROUP NAME=\"Name\" POSITION=\"1,3\" SIZE=\"1,1\">" +
			"<CTEXT NAME=\"Name_1\" POSITION=\"1,3\" SIZE=\"1,1\"><DATA ENTRY_MODE=\"INK\" RECO_CONFIDENCE=\"90\">A</DATA></CTEXT></CTEXT_GROUP>" +
			"<CTEXT_GROUP NAME=\"Typed\" POSITION=\"1,5\" SIZE=\"1,1\">" +
			"<CTEXT NAME=\"Typed_1\" POSITION=\"1,5\" SIZE=\"1,1\"><DATA ENTRY_MODE=\"KEYBOARD\">B</DATA></CTEXT></CTEXT_GROUP>" +
			"</PAGE></MI-FORM>";

		[Fact]
		public void Panel_ListsErrorsCriticalFirstAndLowConfidenceFields()
		{
			Form xForm = new Form();
			Assert.True(xForm.Load(FORM_XML));
			// The non-critical error is added before the critical one, so finding it second in the
			// tree shows the panel orders errors by criticality, not by the order they were added.
			xForm.Validator.AddError(new ValidationError("W1", "Name unusual", "", "Name", false));
			// The fourth argument lists the affected field names separated by commas; each becomes
			// a child node tagged with its form control, in the listed order.
			xForm.Validator.AddError(new ValidationError("E1", "Code and name needed", "", "Code,Name", true));

			using (FrmFloatingValidation xWindow = new FrmFloatingValidation())
			{
				UCValidation xPanel = xWindow.ucValidation;
				xPanel.UpdateValidations(xForm);
				// UpdateAllLowConf takes the LoadedForm wrapper rather than the Form, so the
				// wrapper is built with nulls and given the form afterwards.
				LoadedForm xLoaded = new LoadedForm(null, null);
				xLoaded.SetForm = xForm;
				xPanel.UpdateAllLowConf(xLoaded);

				TreeNode xErrors = xPanel.tvValidation.Nodes[0];
				Assert.Equal("Validation Errors", xErrors.Text);
				Assert.Equal(2, xErrors.Nodes.Count);
				Assert.Equal("Code and name needed", xErrors.Nodes[0].Text);
				Assert.Equal(new object[] { xForm.GetFormControlByName("Code"), xForm.GetFormControlByName("Name") },
					new object[] { xErrors.Nodes[0].Nodes[0].Tag, xErrors.Nodes[0].Nodes[1].Tag });
				Assert.Equal("Name unusual", xErrors.Nodes[1].Text);

				// Only the ink field below the threshold is of low confidence.
				TreeNode xLowConf = xPanel.tvValidation.Nodes[1];
				Assert.Equal("Low Confidence Fields", xLowConf.Text);
				Assert.Single(xLowConf.Nodes);
				Assert.Same(xForm.GetFormControlByName("Code"), xLowConf.Nodes[0].Tag);

				// The floating window's title bar shows the state in its colours.
				Assert.Equal(xWindow.CriticalValidationErrorsTitleBarColor, xWindow.Controls[1].BackColor);
				// Controls[1] is read as the title bar; with E1 removed only W1 remains, so the
				// colour drops to the non-critical one.
				xForm.Validator.RemoveFromValidationErrors("E1");
				xPanel.UpdateValidations(xForm);
				Assert.Equal(xWindow.NonCriticalValidationErrorsTitleBarColor, xWindow.Controls[1].BackColor);
				xForm.Validator.RemoveFromValidationErrors("W1");
				xPanel.UpdateValidations(xForm);
				// xErrors was taken before the errors were removed and is still checked here, so
				// the panel relabels and empties the same root node rather than replacing it.
				Assert.Equal("No Validation Errors", xErrors.Text);
				Assert.Empty(xErrors.Nodes);
				Assert.Equal(xWindow.NoValidationErrorsTitleBarColor, xWindow.Controls[1].BackColor);
			}
		}
	}
}
