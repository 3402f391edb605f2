/*
 * Builds a JSON.Form as a client would and either turns it into a form model and saves it as XML,
 * or applies it to a form loaded from XML, then checks the controls, values and data paths of the
 * result. ClientForm returns a fresh object for each test, so tests can change it freely, and Path
 * fills a data path with one map from Town to TOWN. CreateForm makes a new form from the JSON,
 * while UpdateForm writes values onto an existing form, matched by control name.
 * TrimForSerialization is checked for what it drops for each JSON type.
 */
using System.Collections.Generic;
using System.Linq;
using TalroVel.MiForms;
using Xunit;
using JSON = TalroVel.MiForms.JSON;
using MiForm = TalroVel.MiForms.Form;

namespace TalroVel.Tests.Json
{
    // JSON.Form.LoadForm reads FormControl.KeepAuditTrail, which asks MiFormsComponent for the
    // licence; Mono cannot load that WPF class, so these tests start from the JSON side, as a web
    // or mobile client does.
    public class JsonFormTests
    {
        /// <summary>
        /// This form has Town and Size but no Colour group, which UpdateForm has to skip.
        /// </summary>
        const string TemplateXml =
            "<MI-FORM FORM_ID=\"F-1\" NAME=\"Inspection\" REVISION=\"3\">" +
            "<SESSION_PREFS><AUTH_PREFS /><CRYPT_PREFS /></SESSION_PREFS>" +
            "<PAGE SEQ_NUM=\"1\" NAME=\"Page 1\" SIZE=\"21.59,27.94\">" +
            "<CTEXT_GROUP NAME=\"Town\" CAPTION=\"Town\" POSITION=\"1,1\" SIZE=\"5,1\">" +
            "<CTEXT NAME=\"Town_1\" TYPE=\"ALPHA\" SEQ_NUM=\"1\" POSITION=\"1,1\" SIZE=\"5,1\" />" +
            "<DATA ENTRY_MODE=\"KEYBOARD\" USER=\"ann\" TIMESTAMP=\"1600000000\">Leeds</DATA>" +
            "</CTEXT_GROUP>" +
            "<PICKLIST NAME=\"Size\" POSITION=\"1,5\" SIZE=\"4,1\">" +
            "<DATA ENTRY_MODE=\"PICKLIST\" USER=\"ann\" TIMESTAMP=\"1600000000\">M</DATA>" +
            "</PICKLIST>" +
            "</PAGE>" +
            "</MI-FORM>";

        /// <summary>
        /// Takes an already constructed path so that its subtype decides which data path class the
        /// form gets; only the shared fields are set here.
        /// </summary>
        static JSON.DataPath Path(JSON.DataPath path, string name, DataPathType type, string file)
        {
            path.Name = name;
            path.Type = type;
            path.DataBaseName = file;
            path.DataMaps = new List<JSON.DataMap> { new JSON.DataMap { SeqNumber = 0, MiField = "Town", CustField = "TOWN" } };
            path.ImageMaps = new List<JSON.ImageMap>();
            return path;
        }

        // A form as a client sends it: a text field with a value, a checkbox group, a picklist,
        // two data paths and a subform template.
        static JSON.Form ClientForm()
        {
            JSON.Form json = new JSON.Form { ID = "F-1", Name = "Inspection", Revision = 3 };
            json.Pages = new List<JSON.Page> { new JSON.Page { Number = 1, Name = "Page 1", Fields = new List<JSON.Field>
            {
                new JSON.CTextField { Name = "Town", Value = "Leeds", WebLayout = new ConstrainedTextFieldWebLayout(),
                                      Boxes = new List<JSON.CTextBox> { new JSON.CTextBox { Name = "Town_1", Type = "Alpha" } } },
                new JSON.CheckboxGroup { Name = "Colour", Mutex = true, WebLayout = new CheckboxWebLayout(), Boxes = new List<JSON.Checkbox>
                {
                    new JSON.Checkbox { Name = "Red", DesignValue = "Red", Value = "Red" },
                    new JSON.Checkbox { Name = "Blue", DesignValue = "Blue" }
                } },
                new JSON.Picklist { Name = "Size", Value = "M", WebLayout = new WebLayout(),
                                    Items = new List<List<string>> { new List<string> { "0", "S" }, new List<string> { "1", "M" } } }
            } } };
            json.DataPaths = new List<JSON.DataPath>
            {
                Path(new JSON.CSVDataPath { IncludeHeaders = false }, "Out", DataPathType.CSV, "out.csv"),
                Path(new JSON.XPathDataPath(), "Tree", DataPathType.XPath, "tree.xml")
            };
            json.SubformTemplates = new List<JSON.SubformTemplate> { new JSON.SubformTemplate { FormID = "S-1", FormName = "Child" } };
            return json;
        }

        [Fact]
        public void SerializedForm_CreatesFormThatSavesAndReloadsWithSameControlsValuesAndDataPaths()
        {
            string xml = "";
            // Serializing and deserializing first means the text form is what gets turned into a
            // form; the saved XML is then reloaded.
            Assert.True(JSON.Form.Deserialize(ClientForm().Serialize()).CreateForm().BuildXMLString(ref xml));
            MiForm form = new MiForm();
            Assert.True(form.Load(xml));

            Assert.Equal("F-1", form.FormID);
            Assert.IsType<CTextField>(form.GetFormControlByName("Town"));
            Assert.Equal("Leeds", form.GetFormControlByName("Town").Value);
            Assert.IsType<CTextBox>(form.GetFormControlByName("Town_1"));
            Assert.True(Assert.IsType<CheckboxGroup>(form.GetFormControlByName("Colour")).MutuallyExclusive);
            Assert.Equal("Red", form.GetFormControlByName("Red").Value);
            // Blue has no Value in the JSON and reloads as an empty string, not null.
            Assert.Equal("", form.GetFormControlByName("Blue").Value);
            Picklist size = Assert.IsType<Picklist>(form.GetFormControlByName("Size"));
            Assert.Equal("M", size.Value);
            // Each of the two items holds a code and a label.
            Assert.Equal(2, size.ValueTuplesAsStrings.Count);

            // Sorting by name puts Out before Tree whatever order the XML kept.
            List<DataPath> paths = form.DataPaths.Cast<DataPath>().OrderBy(p => p.Name).ToList();
            CSVDataPath csv = Assert.IsType<CSVDataPath>(paths[0]);
            Assert.Equal("out.csv", csv.FileName);
            Assert.False(csv.IncludeHeaders);
            Assert.Equal("TOWN", Assert.Single(csv.DataMaps.Cast<DataMap>()).CustField);
            Assert.Equal("tree.xml", Assert.IsType<XPathDataPath>(paths[1]).FileName);
        }

        [Fact]
        public void UpdateForm_CopiesChangedValuesByControlName()
        {
            MiForm open = new MiForm();
            Assert.True(open.Load(TemplateXml));
            JSON.Form json = ClientForm();
            // Only the first field, Town, changes before the update.
            json.Pages[0].Fields[0].Value = "York";

            // Colour and its boxes are not on the open form; they are skipped.
            json.UpdateForm(open, false);

            FormControl town = open.GetFormControlByName("Town");
            Assert.Equal("York", town.Value);
            // The newest Data is the last in the list, and the copied value is recorded as
            // keyboard entry.
            Assert.Equal(DataEntryMode.Keyboard, ((Data)town.Data[town.Data.Count - 1]).EntryMode);
            Assert.Equal("M", open.GetFormControlByName("Size").Value);
            Assert.Null(open.GetFormControlByName("Colour"));
        }

        [Fact]
        public void UpdateForm_KeepsThePicklistsOwnDataPaths()
        {
            MiForm open = new MiForm();
            Assert.True(open.Load(TemplateXml));
            JSON.Form json = ClientForm();
            JSON.Picklist jsonSize = (JSON.Picklist)json.Pages[0].Fields[2];
            // As the export writes it: the data paths, and the chain taken from the first one.
            jsonSize.DataPaths = new List<JSON.DataPath> { Path(new JSON.CSVDataPath(), "Sizes", DataPathType.CSV, "sizes.csv") };
            jsonSize.Chain = new List<string> { "Town" };

            json.UpdateForm(open, false);

            Picklist size = Assert.IsType<Picklist>(open.GetFormControlByName("Size"));
            // After the update the picklist holds exactly one data path, the CSV one from the
            // JSON.
            CSVDataPath path = Assert.IsType<CSVDataPath>(Assert.Single(size.DataPaths.Cast<DataPath>()));
            Assert.Equal("Sizes", path.Name);
            Assert.Equal("sizes.csv", path.FileName);
        }

        [Fact]
        public void TrimForSerialization_MiAppsClientDropsRulesScriptAndPdfContents()
        {
            JSON.Form json = ClientForm();
            json.Rules = new List<TalroVel.MiForms.Validation.ValidationRule>();
            json.ScriptServer = new JSON.ScriptServer { Script = "Sub Main" };
            json.Reports = new List<JSON.Report> { new JSON.PDFOverlayReport
            {
                PDFContents = "JVBERi0=",
                Pages = new List<JSON.PDFOverlayReportPage> { new JSON.PDFOverlayReportPage { Image = "iVBOR" } }
            } };

            json.TrimForSerialization(JSON.JSONType.Full);
            // The Full type keeps the rules and the server script.
            Assert.NotNull(json.Rules);
            Assert.NotNull(json.ScriptServer);

            // MiApps_Client drops the rules, the server script, the PDF bytes and the page images,
            // yet field values still survive serializing and deserializing.
            json.TrimForSerialization(JSON.JSONType.MiApps_Client);
            Assert.Null(json.Rules);
            Assert.Null(json.ScriptServer);
            JSON.PDFOverlayReport report = (JSON.PDFOverlayReport)json.Reports[0];
            Assert.Null(report.PDFContents);
            Assert.Null(report.Pages[0].Image);
            Assert.Equal("Leeds", JSON.Form.Deserialize(json.Serialize()).Pages[0].Fields[0].Value);
        }
    }
}
