/*
 * Parses a two-page template with two data paths and one JSON validation rule, then checks
 * lookups, XML round trips, security hashing, session data, subforms, attachments and how the
 * validator reports changes. Parse and Xml wrap Form.Load and BuildXMLString and assert that each
 * succeeds, so each test reads as parse, change, save and parse again. A round trip is judged both
 * by the reloaded model and by a second save matching the first text exactly.
 */
using System;
using System.Text;
using TalroVel.MiForms;
using Xunit;

namespace TalroVel.Tests.FormModel
{
	// Forms without ink or WPF-typed controls: Mono cannot load those types.
	public class FormModelTests
	{
		/// <summary>
		/// DESCRIPTOR [Note] names the hidden field whose value becomes the session descriptor; VR
		/// holds a rule as JSON text.
		/// </summary>
		const string Template =
			"<MI-FORM FORM_ID=\"F1\" NAME=\"Intake\" REVISION=\"3\" DESCRIPTOR=\"[Note]\">\n" +
			"  <DATAPATH NAME=\"csv\" TYPE=\"CSV\" SCOPE=\"CLIENT\" />\n" +
			"  <DATAPATH NAME=\"xml\" TYPE=\"XML\" SCOPE=\"CLIENT\" />\n" +
			"  <VR>{\"ID\":\"r1\",\"ShortDescription\":\"Last name is required\"}</VR>\n" +
			"  <PAGE SEQ_NUM=\"1\" NAME=\"P1\" SIZE=\"8.5,11\">\n" +
			"    <CTEXT_GROUP NAME=\"Last\" POSITION=\"1,1\" SIZE=\"3,0.5\">\n" +
			"      <CTEXT NAME=\"Last_1\" SEQ_NUM=\"0\" POSITION=\"1,1\" SIZE=\"0.3,0.5\" />\n" +
			"    </CTEXT_GROUP>\n" +
			"    <CHECKBOX_GROUP NAME=\"Colors\" POSITION=\"1,2\" SIZE=\"2,0.5\">\n" +
			"      <CHECKBOX NAME=\"Red\" POSITION=\"1,2\" SIZE=\"0.2,0.2\" />\n" +
			"      <CHECKBOX NAME=\"Blue\" POSITION=\"1.5,2\" SIZE=\"0.2,0.2\" />\n" +
			"    </CHECKBOX_GROUP>\n" +
			"  </PAGE>\n" +
			"  <PAGE SEQ_NUM=\"2\" NAME=\"P2\" SIZE=\"8.5,11\">\n" +
			"    <PICKLIST NAME=\"First\" POSITION=\"1,1\" SIZE=\"3,0.5\" />\n" +
			"    <HIDDEN NAME=\"Note\" />\n" +
			"  </PAGE>\n" +
			"</MI-FORM>";

		static Form Parse(string xml)
		{
			Form form = new Form();
			Assert.True(form.Load(xml));
			return form;
		}

		static string Xml(Form form)
		{
			string xml = "";
			Assert.True(form.BuildXMLString(ref xml));
			return xml;
		}

		[Fact]
		public void TemplateParsesAndRoundTrips()
		{
			Form form = Parse(Template);

			Assert.Equal(2, form.Pages.Count);
			Assert.IsType<CTextField>(form.GetFormControlByName("Last"));
			// A group parses to CTextField and its box to CTextBox, and both can be found by name.
			Assert.IsType<CTextBox>(form.GetFormControlByName("Last_1"));
			Assert.IsType<Checkbox>(form.GetFormControlByName("Blue"));
			Assert.IsType<Picklist>(form.GetFormControlByName("First"));
			Assert.Null(form.GetFormControlByName("Missing"));
			Assert.IsType<CSVDataPath>(form.DataPaths[0]);
			Assert.IsType<XMLDataPath>(form.DataPaths[1]);
			Assert.Equal("r1", form.ValidationRules[0].ID);

			string xml = Xml(form);
			Form again = Parse(xml);
			Assert.Equal("F1", again.FormID);
			Assert.Equal(3, again.Revision);
			Assert.Equal(2, again.Pages.Count);
			Assert.Equal(2, again.DataPaths.Count);
			Assert.Single(again.ValidationRules);
			// Saving the reloaded form must give identical XML, so nothing is lost or reordered on
			// a second pass.
			Assert.Equal(xml, Xml(again));
		}

		[Fact]
		public void AnElementThatIsNoControlKeepsItsPageOpen()
		{
			// An unknown element is placed before the picklist; it must not close page 2 early, or
			// First would not be found on it.
			Form form = Parse(Template.Replace("<PICKLIST NAME=\"First\"",
				"<EXTENSION_NOTE>kept for later</EXTENSION_NOTE>\n    <PICKLIST NAME=\"First\""));

			Assert.Equal(2, form.Pages.Count);
			Assert.IsType<Picklist>(form.GetFormControlByName("First"));
			Assert.Equal(2, Parse(Xml(form)).Pages.Count);
		}

		[Fact]
		public void AnIfThenRuleWithoutElseSavesAndReloads()
		{
			// Adds RuleType 2 with a then-expression that has no sub-expressions and no else part.
			Form form = Parse(Template.Replace("\"ShortDescription\":\"Last name is required\"}",
				"\"ShortDescription\":\"Last name is required\",\"RuleType\":2,\"ThenExp\":{\"SubExps\":[]}}"));

			Assert.False(form.ValidationRules[0].ContainsAssignment);
			Assert.Equal("r1", Assert.Single(Parse(Xml(form)).ValidationRules).ID);
		}

		[Fact]
		public void SecurityHashValidatesUntilTheXmlIsAltered()
		{
			Form form = Parse(Template);
			// The hash is set up before saving, so the saved XML carries it.
			form.SetupSecurityHash();
			string xml = Xml(form);

			Assert.Equal(SecurityLevel.Valid, Parse(xml).SecurityLevel);
			// Changing the form name in the text breaks the hash, while a template that was never
			// hashed stays Unverified.
			Assert.Equal(SecurityLevel.Invalid, Parse(xml.Replace("Intake", "Intact")).SecurityLevel);
			Assert.Equal(SecurityLevel.Unverified, Parse(Template).SecurityLevel);
		}

		[Fact]
		public void SessionDataAndFieldValueSurviveRoundTrip()
		{
			Form form = Parse(Template);
			// The second and fourth arguments are read back as Username and DeviceID.
			form.StartSession(new Credentials("", "alice", "", "pad1"));
			FormControl note = form.GetFormControlByName("Note");
			Data data = form.CreateData();
			data.Value = "Bob";
			// The form creates the Data and it is added to the control's writable list; after
			// reload its User is alice, the session's user.
			note.Data_RW.Add(data);

			Form again = Parse(Xml(form));
			SessionData session = Assert.IsType<SessionData>(Assert.Single(again.SessionData));
			Assert.Equal("alice", session.Credentials.Username);
			Assert.Equal("pad1", session.Credentials.DeviceID);
			Assert.Equal("Bob", again.GetFormControlByName("Note").Value);
			Assert.Equal("alice", again.GetFormControlByName("Note").CurrentData.User);
			// DESCRIPTOR [Note] resolves to Note's value, Bob.
			Assert.Equal("Bob", again.GetSessionDescriptor());
		}

		[Fact]
		public void SubformTemplatesAndAttachmentsSurviveRoundTrip()
		{
			string xml = Template.Replace("</MI-FORM>",
				"  <SUBFORM_TEMPLATE FORM_ID=\"SUB1\" FORM_NAME=\"Child\" ATTACHMENT_ID=\"att1\" />\n" +
				"  <SUBFORM_SESSION FORM_ID=\"SUB1\" FORM_NAME=\"Child\" ATTACHMENT_ID=\"att2\" SUBFORM_IDENTITY=\"c1\" />\n" +
				"</MI-FORM>");
			Form form = Parse(xml);
			// The contents are attached under att2, the id that the subform session refers to.
			AttachmentData attachment = form.CreateAttachmentData("att2");
			attachment.Name = "child.xml";
			attachment.BinaryData = Encoding.UTF8.GetBytes("<MI-FORM />");
			form.AddAttachment(attachment);

			Form again = Parse(Xml(form));
			SubformTemplate template = Assert.IsType<SubformTemplate>(Assert.Single(again.SubformTemplates));
			Assert.Equal("SUB1", template.FormID);
			SubformSession session = Assert.IsType<SubformSession>(Assert.Single(again.SubformSessions));
			Assert.Equal("c1", session.SubformIdentity);
			// After reload, the session points back to the form that holds it.
			Assert.Same(again, session.ParentForm);
			AttachmentData copy = Assert.IsType<AttachmentData>(Assert.Single(again.Attachments));
			Assert.Equal("child.xml", copy.Name);
			Assert.Equal("<MI-FORM />", Encoding.UTF8.GetString(copy.BinaryData));
		}

		[Fact]
		public void AttachmentStoreKeepsContentsOutOfTheXml()
		{
			var store = new System.Collections.Generic.Dictionary<string, byte[]>();
			Form form = Parse(Template);
			// Saving hands the bytes to the store function under the attachment id, and loading
			// asks the retrieval function for them by the same id.
			form.AttachmentStoreFunction = (f, id, bytes) => { store[id] = bytes; return true; };
			form.AttachmentRetrievalFunction = (f, id) => store[id];
			AttachmentData attachment = form.CreateAttachmentData("att1");
			attachment.BinaryData = new byte[] { 1, 2, 3 };
			form.AddAttachment(attachment);

			string xml = Xml(form);
			Assert.DoesNotContain("AQID", xml);

			// The retrieval hook is set before Load, which must fill BinaryData from it.
			Form again = new Form();
			again.AttachmentRetrievalFunction = (f, id) => store[id];
			Assert.True(again.Load(xml));
			Assert.Equal(new byte[] { 1, 2, 3 }, ((AttachmentData)again.Attachments[0]).BinaryData);
		}

		[Fact]
		public void ValidatorReportsOnlyChanges()
		{
			Form form = Parse(Template);
			Assert.True(form.Validator.AddError(new ValidationError("r1", "Last", "Last name is required", "Last", false)));
			// An identical error is no change, so AddError returns false.
			Assert.False(form.Validator.AddError(new ValidationError("r1", "Last", "Last name is required", "Last", false)));
			Assert.True(form.HasValidationErrors(false));
			// Passing true counts only critical errors, and the one error so far is non-critical.
			Assert.False(form.HasValidationErrors(true));
			// The same id with critical set counts as a change and replaces the entry; a single
			// removal then empties the validator.
			Assert.True(form.Validator.AddError(new ValidationError("r1", "Last", "Last name is required", "Last", true)));
			Assert.True(form.HasValidationErrors(true));
			Assert.True(form.Validator.RemoveFromValidationErrors("r1"));
			Assert.False(form.Validator.RemoveFromValidationErrors("r1"));
			Assert.False(form.HasValidationErrors(false));
		}
	}
}
