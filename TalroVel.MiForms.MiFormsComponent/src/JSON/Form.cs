/*
 * Converts between the desktop form model (MiForms.Form) and a JSON data-contract Form, in both
 * directions. LoadForm walks the desktop form and fills this object's lists. Helper methods turn
 * data paths, data histories, ink, session entries and reports into JSON objects, and each control
 * passes through a type-specific block and then a generic block. Serialize and Deserialize move
 * the object to and from a UTF-8 JSON string, using one shared known-type list. CreateForm builds
 * a new desktop form: preferences, data paths, scripts and the bare controls of each page are made
 * in parallel tasks, then the control hash is built and UpdateForm sets every property by control
 * name. UpdateForm is public, so it can also apply JSON to a form that already exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

using TalroVel.MiForms.Validation;

namespace TalroVel.MiForms.JSON
{
  /// <summary>
  /// Two-way bridge between the desktop form model and the JSON data contract. LoadForm fills this
  /// object from a desktop form. CreateForm and UpdateForm write it back. Serialize and Deserialize
  /// move it to and from a JSON string.
  /// </summary>
  public class Form
  {
    /// <summary>
    /// Ink stroke widths are multiplied by this factor on the way to JSON. For example, a desktop
    /// width of 40 becomes 2.0. UpdateInkData divides by it on the way back.
    /// </summary>
    private const double dStrokeWidthConversionFactor = 0.05;

    /// <summary>
    /// These five identity values pass unchanged in both directions. LoadForm copies them from the
    /// desktop form, and CreateForm sets them in the new form's initializer before any task starts.
    /// </summary>
    public string                     ID                  {get;set;}
    public string                     Name                {get;set;}
    public int                        Revision            {get;set;}
    public string                     Description         {get;set;}
    public string                     Descriptor          {get;set;}

    public SizeF                      Size                {get;set;}
    /// <summary>
    /// Pages keep the desktop page order. CreateForm adds one desktop page per entry in this order,
    /// and UpdateForm visits their fields in the same order.
    /// </summary>
    public List<Page>                 Pages               {get;set;}
    public List<Section>              Sections            {get;set;}
    public List<DataResource>         DataResources       {get;set;}
    public List<EmailExport>          EmailExports        {get;set;}
    public List<Report>               Reports             {get;set;}
    /// <summary>
    /// LoadForm fills this with the desktop validator's current errors. Neither CreateForm nor
    /// UpdateForm reads it; rule definitions travel in Rules instead.
    /// </summary>
    public List<ValidationRule>       ValidationRules     {get;set;}
    /// <summary>
    /// Rule definitions, cloned on the way in and on the way out. TrimForSerialization sets this to
    /// null for client output, and CreateValidationRules then adds nothing.
    /// </summary>
    public List<TalroVel.MiForms.Validation.ValidationRule> Rules {get;set;}
    /// <summary>
    /// Holds the JS script's contents, or an empty string when the desktop form has no JS script.
    /// CreateJSScript wraps whatever is here, null included, in a new ScriptJS.
    /// </summary>
    public string                     Script              {get;set;}
    public ScriptServer               ScriptServer        {get;set;}
    public List<ImageLibraryItem>     ImageLibrary        {get;set;}
    public string                     SystemVersion       {get;set;}
    public string                     ReleaseTime         {get;set;}
    public double                     RecognitionThreshold{get;set;}
    public SessionPrefs               SessionPrefs        {get;set;}
    public LayoutPrefs                LayoutPrefs         {get;set;}
    /// <summary>
    /// Holds only the form-level data paths. Each picklist carries its own paths in
    /// Picklist.DataPaths, and those are converted by the same helper.
    /// </summary>
    public List<DataPath>             DataPaths           {get;set;}
    /// <summary>
    /// Holds only the session entries marked IncludeInXML. UpdateSessionData replaces the desktop
    /// session list with exactly these entries.
    /// </summary>
    public List<SessionData>          SessionData         {get;set;}
    public Credentials                CurrentCredentials  {get;set;}
    public List<SubformTemplate>      SubformTemplates    {get;set;}
    public List<SubformSession>       SubformSessions     {get;set;}
    public Cost                       Cost                {get;set;}


    /// <summary>
    /// Maps a box type name back to the enum. Any name not listed here, including null, becomes
    /// Undefined. The names must match the enum ToString output that LoadForm writes into box.Type.
    /// </summary>
    static CTextBoxType   CTextTypeFromString(string type)
    {
      switch (type)
      {
        case "Alpha"                         : return CTextBoxType.Alpha;
        case "AlphaExt"                      : return CTextBoxType.AlphaExt;
        case "AlphaNumeric"                  : return CTextBoxType.AlphaNumeric;
        case "AlphaExtNumeric"               : return CTextBoxType.AlphaExtNumeric;
        case "Numeric"                       : return CTextBoxType.Numeric;
        case "NumericExt"                    : return CTextBoxType.NumericExt;
        case "Unicode"                       : return CTextBoxType.Unicode;
        // Matching is exact and case-sensitive, as with any string switch. "Numeric" maps to
        // Numeric, while "numeric" reaches the default and gives Undefined.
        default                              : return CTextBoxType.Undefined;
      }
    }


    /// <summary>
    /// Chooses the HTML input type for a box. Numeric and NumericExt give "number", and every other
    /// named type gives "text".
    /// </summary>
    static string         inputTypeFromBox(TalroVel.MiForms.CTextBox box)
    {
      // A CTextBoxType value that no case names leaves the result as this empty string.
      string result = string.Empty;
      switch (box.Type)
      {
        case CTextBoxType.Alpha                 : result = "text"; break;
        case CTextBoxType.AlphaExt              : result = "text"; break;
        case CTextBoxType.AlphaExtNumeric       : result = "text"; break;
        case CTextBoxType.AlphaNumeric          : result = "text"; break;
        case CTextBoxType.Numeric               : result = "number"; break;
        case CTextBoxType.NumericExt            : result = "number"; break;
        // For Undefined boxes the custom charset decides the type. If it parses as a whole int,
        // the box is "number"; otherwise it is "text". For example, "0123456789" gives "number",
        // and "ABC" or a null charset gives "text".
        case CTextBoxType.Undefined             : int dummy; result = int.TryParse(box.CustomCharset, out dummy) ? "number": "text"; break;
        case CTextBoxType.Unicode               : result = "text"; break;
      }

      return result;
    }


    /// <summary>
    /// Copies session, auth and crypt preferences into new JSON objects. The desktop SessionPrefs,
    /// AuthPrefs and CryptPrefs must all be non-null here. PicklistExpired is stored as its int
    /// value and cast back to the enum in CreateSessionPrefs.
    /// </summary>
    private void          HandleSessionPrefs(TalroVel.MiForms.Form miForm)
    {
      // A new SessionPrefs object replaces any earlier one on this instance, so nothing from a
      // previous LoadForm carries over.
      this.SessionPrefs = new SessionPrefs
      {
        AllowErase                            = miForm.SessionPrefs.AllowErase,
        AllowSharedSession                    = miForm.SessionPrefs.AllowSharedSession,
        AutoExport                            = miForm.SessionPrefs.AutoExport,
        AutoShare                             = miForm.SessionPrefs.AutoShare,
        AllowValidationNavigationToHiddenPages= miForm.SessionPrefs.AllowValidationNavigationToHiddenPages,
        PicklistExpired                       = (int)miForm.SessionPrefs.PicklistExpired,
        AuthPrefs = new AuthPrefs
        {
          AuthenticateOnFinish                = miForm.SessionPrefs.AuthPrefs.AuthenticateOnFinish,
          AuthenticateOnStart                 = miForm.SessionPrefs.AuthPrefs.AuthenticateOnStart,
          AuthenticateOnTransmit              = miForm.SessionPrefs.AuthPrefs.AuthenticateOnTransmit
        },
        CryptPrefs = new CryptPrefs
        {
          Encryption                          = miForm.SessionPrefs.CryptPrefs.Encryption
        }
      };
    }


    /// <summary>
    /// Converts desktop data paths to JSON data paths. The concrete subclass is chosen by runtime
    /// type, and its Type tag is set to match so that CreateDatapath can later pick the same
    /// subclass. Any type not listed here, such as the Outlook paths, falls back to a plain
    /// DataPath with no specific fields that keeps the form model's Type.
    /// </summary>
    private List<DataPath>     HandleDataPaths(System.Collections.ArrayList miDataPaths)
    {
      // A new list is built on every call. LoadForm passes the form's list here, and again the
      // list of each picklist, so both kinds of path use the same mapping.
      List<DataPath> result = new List<DataPath>();

      // The foreach casts each element to MiForms.DataPath, and the result keeps the source order.
      foreach (MiForms.DataPath d in miDataPaths)
      {
        DataPath dp = null;

        // The is-checks run from top to bottom and the first match wins. A desktop class that
        // derives from one listed here must be checked above its base class to get a branch of its
        // own.
        if (d is MiForms.CDISC_ODMDataPath)
        {
          dp = new CDISC_ODMDataPath {Type = DataPathType.CDISC};
          ((CDISC_ODMDataPath)dp).AttachmentID = ((MiForms.CDISC_ODMDataPath)d).AttachmentID;
        }
        else if (d is MiForms.CSVDataPath)
        {
          dp = new CSVDataPath {Type = DataPathType.CSV};
          ((CSVDataPath)dp).IncludeHeaders = ((MiForms.CSVDataPath)d).IncludeHeaders;
          ((CSVDataPath)dp).IncludeAllFields = ((MiForms.CSVDataPath)d).IncludeAllFields;
          ((CSVDataPath) dp).DataBaseName = ((MiForms.CSVDataPath)d).DataBaseName;
        }
        else if (d is MiForms.ImageDataPath)
        {
          dp = new ImageDataPath {Type = DataPathType.Image};
        }
        else if (d is MiForms.InkMLDataPath)
        {
          dp = new InkMLDataPath {Type = DataPathType.InkML};
        }
        else if (d is MiForms.MSJetDataPath)
        {
          dp = new MSJetDataPath { Type = DataPathType.MSJet};
          ((MSJetDataPath)dp).Table = ((MiForms.MSJetDataPath)d).Table;
          ((MSJetDataPath)dp).Where = ((MiForms.MSJetDataPath)d).Where;
        }
        else if (d is MiForms.ODBCDataPath)
        {
          // The ODBC branch sets the same kind of fields as the others through local casts instead
          // of an initializer.
          dp = new ODBCDataPath();
          dp.Type = DataPathType.ODBC;
          ODBCDataPath dp2 = (ODBCDataPath)dp;
          MiForms.ODBCDataPath d2 = (MiForms.ODBCDataPath)d;
          dp2.OrderBy = d2.OrderBy;
          dp2.Password = d2.Password;
          dp2.Table = d2.Table;
          dp2.Username = d2.Username;
          dp2.Where = d2.Where;
        }
        else if (d is MiForms.PDFDataPath)
        {
          dp = new PDFDataPath {Type = DataPathType.PDF};
          ((PDFDataPath)dp).AppendSubformData = ((MiForms.PDFDataPath)d).AppendSubformData;
          ((PDFDataPath)dp).PDFAttachmentID   = ((MiForms.PDFDataPath)d).PDFAttachmentID;
          ((PDFDataPath)dp).PDFType           = ((MiForms.PDFDataPath)d).PDFType;
          ((PDFDataPath)dp).RenderSettings    = ((MiForms.PDFDataPath)d).RenderSettings;
          ((PDFDataPath)dp).PageList          = new List<int>();
          // A null page list on the source becomes an empty list, never null. The reverse path in
          // CreateDatapath relies on the list being present when it calls ToArray.
          if (((MiForms.PDFDataPath)d).PageList != null)
          {
            foreach (Int32 i in ((MiForms.PDFDataPath)d).PageList)
            {
              ((PDFDataPath)dp).PageList.Add(i);
            }
          }
        }
        else if (d is MiForms.SendToServerDataPath)
        {
          dp = new SendToServerDataPath { Type = DataPathType.SendToServer};
        }
        else if (d is MiForms.SessionExportDataPath)
        {
          dp = new SessionExportDataPath {Type = DataPathType.MiFormsExport};
          ((SessionExportDataPath) dp).IncludeBackgroundImages = ((MiForms.SessionExportDataPath)d).IncludeBackgroundImages;
        }
        else if (d is MiForms.SQLDataPath)
        {
          dp = new SQLDataPath {Type = DataPathType.SQL};
          ((SQLDataPath)dp).DataConnection = ((MiForms.SQLDataPath)d).DataConnection;
          ((SQLDataPath)dp).UpdateField    = ((MiForms.SQLDataPath)d).UpdateField;
        }
        else if (d is MiForms.WorkplaceFormsDataPath)
        {
          dp = new WorkplaceFormsDataPath() {Type = DataPathType.WorkplaceForms};
          ((WorkplaceFormsDataPath)dp).AttachmentID = ((MiForms.WorkplaceFormsDataPath)d).AttachmentID;
        }
        else if (d is MiForms.XMLDataPath)
        {
          dp = new XMLDataPath {Type = DataPathType.XML};
          ((XMLDataPath)dp).IncludeAllFields     = ((MiForms.XMLDataPath)d).IncludeAllFields;
          ((XMLDataPath)dp).IncludeSubformData   = ((MiForms.XMLDataPath)d).IncludeSubformData;
          ((XMLDataPath)dp).FileName             = ((MiForms.XMLDataPath)d).FileName;
          ((XMLDataPath)dp).DataBaseName         = ((MiForms.XMLDataPath)d).DataBaseName;
        }
        else if (d is MiForms.XPathDataPath)
        {
          dp = new XPathDataPath {Type = DataPathType.XPath};
        }
        else
        {
          dp = new DataPath {Type = d.Type};
        }

        // Data maps and image maps are always emitted as lists, empty when the source has none.
        // CreateDatapath iterates them without null checks.
        dp.DataMaps = new List<DataMap>();
        foreach (MiForms.DataMap a in d.DataMaps)
        {
          // FieldSize and SeqNumber are cast to int here. CreateDatapath casts them back with
          // (uint) when it rebuilds the desktop map.
          DataMap dm = new DataMap
          {
            CustField         = a.CustField,
            DesignerValue     = a.DesignerValue,
            FieldSize         = (int)a.FieldSize,
            FieldType         = a.FieldType,
            GroupID           = a.GroupID,
            MiField           = a.MiField,
            SeqNumber         = (int)a.SeqNumber,
            Unique            = a.Unique
          };
          dp.DataMaps.Add(dm);
        }

        dp.ImageMaps = new List<ImageMap>();
        foreach (MiForms.ImageMap a in d.ImageMaps)
        {
          // ColorDepth, PageNumber and SeqNumber likewise become int here and uint again in
          // CreateDatapath. The coordinates and size stay doubles in both directions.
          ImageMap im = new ImageMap
          {
            Background        = a.Background,
            ColorDepth        = (int)a.ColorDepth,
            CustField         = a.CustField,
            Format            = a.Format,
            Height            = a.Height,
            ImagePath         = a.ImagePath,
            MiField           = a.MiField,
            OutputType        = a.OutputType,
            PageNumber        = (int)a.PageNumber,
            Resolution        = a.Resolution,
            SeqNumber         = (int)a.SeqNumber,
            Type              = a.Type,
            ViewMode          = a.ViewMode,
            Width             = a.Width,
            X                 = a.X,
            Y                 = a.Y
          };
          dp.ImageMaps.Add(im);
        }

        // The base fields are written after the subclass block, so they apply to whichever class
        // was chosen, including the plain fallback.
        dp.AutoCommit         = d.AutoCommit;
        dp.Complete           = d.Complete;
        // The base DataBaseName is set after the subclass fields, so this value replaces any
        // DataBaseName that the CSV or XML branch assigned above.
        dp.DataBaseName       = d.DatabaseName;
        dp.AdvancedPathName   = d.AdvancedPathName;
        dp.AdvancedFileName   = d.AdvancedFileName;
        dp.ImpersonationDomain= d.ImpersonationDomain;
        dp.ImpersonationPassword= d.ImpersonationPassword;
        dp.ImpersonationUser  = d.ImpersonationUsername;
        dp.Name               = d.Name;
        dp.Scope              = d.Scope;
        result.Add(dp);
      }

      return result;
    }


    /// <summary>
    /// Copies credentials field by field into a new JSON object, including the password hash. The
    /// argument must be non-null.
    /// </summary>
    private Credentials    HandleCredentials(MiForms.Credentials credentials)
    {
      return new TalroVel.MiForms.JSON.Credentials
      {
        CustomerID                              = credentials.CustomerID,
        DeviceID                                = credentials.DeviceID,
        Email                                   = credentials.Email,
        FirstName                               = credentials.FirstName,
        LastName                                = credentials.LastName,
        MiddleName                              = credentials.MiddleName,
        PasswordHash                            = credentials.PasswordHash,
        Username                                = credentials.Username
      };
    }


    /// <summary>
    /// Only session entries marked IncludeInXML are exported; the others are dropped from the JSON.
    /// DeviceState is always created. When the source state is null, the JSON state keeps its
    /// defaults.
    /// </summary>
    private void           HandleSessionData(MiForms.Form miForm)
    {
      // A new list is built on every call, and the kept entries stay in source order.
      this.SessionData = new List<SessionData>();
      foreach (MiForms.SessionData s in miForm.SessionData)
      {
        if (s.IncludeInXML)
        {
          SessionData sessionData = new SessionData();
          // s.Credentials is passed on without a check, and HandleCredentials reads its fields
          // directly, so every exported session needs credentials.
          sessionData.Credentials = HandleCredentials(s.Credentials);
          sessionData.DeviceState = new DeviceState();
          if (s.DeviceState != null)
          {
            sessionData.DeviceState.BatteryLevel = s.DeviceState.BatteryLevel;
            sessionData.DeviceState.FreeMemory = s.DeviceState.FreeMemory;
            sessionData.DeviceState.MiFormsVersion = s.DeviceState.MiFormsVersion;
            sessionData.DeviceState.OS = s.DeviceState.OS;
            sessionData.DeviceState.OSVersion = s.DeviceState.OSVersion;
            sessionData.DeviceState.PadDeviceID = s.DeviceState.PadDeviceID;
            sessionData.DeviceState.TotalMemory = s.DeviceState.TotalMemory;
          }
          // Times go through Utils.DateToString, and UpdateSessionData parses them back with
          // Utils.StringToDate. The two must use a matching format.
          sessionData.EndTime = Utils.DateToString((DateTime?)s.EndTime);
          // NumRetries becomes an int here. UpdateSessionData casts it back to uint.
          sessionData.NumRetries = (int)s.NumRetries;
          sessionData.SessionID = s.SessionID;
          sessionData.ServerSessionID = s.ServerSessionID;
          sessionData.ParentSessionID = s.ParentSessionID;
          sessionData.StartTime = Utils.DateToString((DateTime?)s.StartTime);
          sessionData.Sync = s.Sync;
          sessionData.TransmitTime = Utils.DateToString((DateTime?)s.TransmitTime);
          this.SessionData.Add(sessionData);
        }
      }
    }


    /// <summary>
    /// Replaces the field's data collection with a copy of the desktop data list. The list order is
    /// kept, and UpdateData treats the last entry as the current value.
    /// </summary>
    private void           HandleData(Field jsonField, System.Collections.ArrayList dataList)
    {
      // dataList is iterated without a null check, and each element is cast to MiForms.Data. Every
      // control passed here must supply a data list of that element type.
      jsonField.DataCollection = new List<Data>();
      foreach (MiForms.Data d in dataList)
      {
        // The timestamp becomes text. UpdateData parses it back with Utils.StringToDate and casts
        // the result to DateTime, so each entry needs a timestamp that parses to a date.
        Data data = new Data
                    {
                      EntryMode                           = d.EntryMode,
                      RecoConfidence                      = d.RecoConfidence,
                      RecoEngine                          = d.RecoEngine,
                      Tag                                 = d.Tag,
                      Timestamp                           = Utils.DateToString((DateTime?)d.Timestamp),
                      User                                = d.User,
                      Value                               = d.Value
                    };
        jsonField.DataCollection.Add(data);
      }
    }


    /// <summary>
    /// Exports a control's ink with point coordinates relative to the control's position.
    /// UpdateInkData(FormControl, Field) adds the position back, so the two must stay symmetric.
    /// </summary>
    private void           HandleInkData(Field jsonField, FormControl formControl)
    {
      // Any ink already on the JSON field is replaced, not appended to.
      jsonField.InkData = new List<InkData>();
      // The items are cast to MiForms.InkData one by one. Any other element type throws
      // InvalidCastException.
      foreach (object o in formControl.InkData)
      {
        InkData inkData = new InkData();
        jsonField.InkData.Add(inkData);
        MiForms.InkData data = (MiForms.InkData)o;
        inkData.EntryMode = data.EntryMode;
        inkData.Timestamp = Utils.DateToString((DateTime?)data.Timestamp);
        inkData.Type = data.Type;
        inkData.User = data.User;
        // The control's Position is the offset. For example, a point at (12, 8) on a control at
        // (10, 5) is stored as (2, 3).
        inkData.Strokes = HandleStrokes(data.Strokes, formControl.Position);
      }
    }


    /// <summary>
    /// Exports strokes with every point less the offset: the control position for field ink, a
    /// zero point for image ink. MiForms.Stroke holds a WPF field, so it is used only in this
    /// method, which runs only for ink that exists (Mono has no WPF).
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private List<Stroke>   HandleStrokes(System.Collections.ArrayList inkStrokes, MiForms.Point inkOffset)
    {
      // One JSON stroke is built per desktop stroke, in the same order. Deleted strokes are kept
      // and flagged, not dropped.
      List<Stroke> strokes = new List<Stroke>();
      foreach (MiForms.Stroke s in inkStrokes)
      {
        Stroke stroke = new Stroke();
        strokes.Add(stroke);
        // Transparency becomes the alpha channel of the color. The colour is then split into a
        // hex RGB string and a separate opacity value.
        System.Drawing.Color color = System.Drawing.Color.FromArgb((int)s.Transparency, (int)s.Color.Red, (int)s.Color.Green, (int)s.Color.Blue);
        // ColorToHex3 and ColorOpacity split the ARGB value. UpdateInkData joins them again
        // through ColorFromHex and TransparencyFromOpacity.
        stroke.Color = Utils.ColorToHex3(color);
        stroke.Opacity = Utils.ColorOpacity(color);
        stroke.Width = s.Width * dStrokeWidthConversionFactor;
        stroke.Deleted = s.Deleted;
        // The deleted date is converted for every stroke, deleted or not. On import it is parsed
        // only when the string is non-null.
        stroke.DeletedDate = Utils.DateToString((DateTime?)s.DeletedDate);
        stroke.DeletedUser = s.DeletingUser;
        stroke.Timestamp = Utils.DateToString((DateTime?)s.Timestamp);
        stroke.Points = new List<Point>();
        foreach (MiForms.Point p in s.Points)
        {
          Point point = new Point();
          stroke.Points.Add(point);
          // For example, a point at X 12.345678 with an offset of 10 gives 2.3457. Rounding to
          // four decimals keeps the JSON short and loses at most 0.00005 per coordinate.
          point.X = Math.Round(p.X - inkOffset.X, 4);
          point.Y = Math.Round(p.Y - inkOffset.Y, 4);
          // Pressure is copied unchanged and is not rounded like the coordinates.
          point.Pressure = p.Pressure;
        }
      }
      return strokes;
    }


    /// <summary>
    /// Overload for images in an image annotation. Here points stay absolute and are not offset by
    /// any position. The matching import passes a zero offset.
    /// </summary>
    private void           HandleInkData(ImageData jsonData, MiForms.ImageData imgData)
    {
      // imgData.InkData is iterated without a null check, so every image passed here must have an
      // ink list.
      jsonData.InkData = new List<InkData>();
      foreach (MiForms.InkData data in imgData.InkData)
      {
        InkData inkData = new InkData();
        jsonData.InkData.Add(inkData);
        inkData.EntryMode = data.EntryMode;
        inkData.Timestamp = Utils.DateToString((DateTime?)data.Timestamp);
        inkData.Type = data.Type;
        inkData.User = data.User;
        inkData.Strokes = HandleStrokes(data.Strokes, new MiForms.Point());
      }
    }


    /// <summary>
    /// Subform templates and sessions are copied as flat lists. Neither list is read back by
    /// UpdateForm or CreateForm.
    /// </summary>
    private void           HandleSubforms(MiForms.Form miForm)
    {
      // Both lists are rebuilt on every call, in source order.
      this.SubformTemplates = new List<SubformTemplate>();
      foreach (MiForms.SubformTemplate subformTemplate in miForm.SubformTemplates)
      {
        SubformTemplate t = new SubformTemplate
        {
          AttachmentID                        = subformTemplate.AttachmentID,
          FormID                              = subformTemplate.FormID,
          FormName                            = subformTemplate.FormName
        };
        SubformTemplates.Add(t);
      }

      this.SubformSessions = new List<SubformSession>();
      foreach (MiForms.SubformSession subformSession in miForm.SubformSessions)
      {
        SubformSession s = new SubformSession
        {
          AttachmentID                        = subformSession.AttachmentID,
          FormID                              = subformSession.FormID,
          FormName                            = subformSession.FormName,
          SubformIdentity                     = subformSession.SubformIdentity
        };
        SubformSessions.Add(s);
      }
    }


    /// <summary>
    /// Fills this object from a desktop form. Every list property is replaced, so calling this on a
    /// reused instance does not merge with earlier contents. SessionPrefs, LayoutPrefs with its
    /// DeviceInfo, Cost, Validator and CurrentCredentials must all be non-null on the source.
    /// </summary>
    public void            LoadForm(MiForms.Form miForm)
    {
      // Running offset that makes tab orders unique across pages. Each page adds its highest tab
      // order to the offset once all its controls are done.
      int tabOrderCounter = 0;

      ID                                  = miForm.FormID;
      Name                                = miForm.Name;
      Revision                            = miForm.Revision;
      Description                         = miForm.Description;
      Descriptor                          = miForm.Descriptor;

      // A missing JS script becomes an empty string rather than null, so clients always receive a
      // string.
      if (miForm.ScriptJS != null)
      {
        this.Script                       = miForm.ScriptJS.Contents;
      }
      else
      {
        this.Script = "";
      }

      // Defaults that are sent when the form has no server script: VB with empty source, options
      // and log. CreateServerScript therefore always finds a ScriptServer on forms built by
      // LoadForm.
      this.ScriptServer                   = new ScriptServer
                                            {
                                              Language                    = "VB",
                                              References                  = new List<ScriptReference>(),
                                              ScriptLog                   = new ScriptLog {Contents = ""},
                                              Script                      = "",
                                              CompilerOptions             = "",
                                              PrivateBinPath              = ""
                                            };

      // Without a desktop server script, the VB defaults above are what gets exported.
      if (miForm.Script != null)
      {
        this.ScriptServer.Language        = miForm.Script.Language;
        this.ScriptServer.Compiled        = miForm.Script.Compiled;
        // Compiled scripts send no source. The compiled contents are not copied into the JSON
        // either.
        this.ScriptServer.Script          = miForm.Script.Compiled ? "" : miForm.Script.Source;
        this.ScriptServer.CompilerOptions = miForm.Script.CompilerOptions;
        this.ScriptServer.PrivateBinPath  = miForm.Script.PrivateBinPath;
        // A null reference list leaves the empty list created above, so the JSON always holds a
        // list.
        if (miForm.Script.References != null)
        {
          foreach (MiForms.ScriptReference reference in miForm.Script.References)
          {
            // Each reference keeps its names, version and GAC flag, but not its DLL bytes. DLL is
            // "" when the source has a DLL and null when it has none, so the JSON only records
            // whether a DLL existed. CreateServerScript sets DLL to null in every case.
            this.ScriptServer.References.Add(new ScriptReference
                                             {
                                               AssemblyName = reference.AssemblyName,
                                               DLLName      = reference.DLLName,
                                               DLL          = reference.DLL == null ? null : "",
                                               Version      = reference.Version,
                                               GAC          = reference.GAC
                                             });
          }
        }

        // Without a desktop log, the default log from above is kept, with empty contents and
        // Persistent at its default.
        if (miForm.Script.ScriptLog != null)
        {
          this.ScriptServer.ScriptLog.Persistent = miForm.Script.ScriptLog.Persistent;
          this.ScriptServer.ScriptLog.Contents = miForm.Script.ScriptLog.Contents;
        }
      }

      SystemVersion                       = miForm.SystemVersion;
      // A null release time is passed through as a nullable DateTime. CreateForm maps a null
      // string back to DateTime.MinValue.
      ReleaseTime                         = Utils.DateToString((DateTime?)miForm.ReleaseTime);
      RecognitionThreshold                = miForm.RecognitionThreshold;

      HandleSessionPrefs(miForm);

      // CreateForm writes MaxColumns and the device orientation and type back onto the new form's
      // existing LayoutPrefs, and only when this object is non-null.
      this.LayoutPrefs                    = new LayoutPrefs();
      this.LayoutPrefs.MaxColumns         = miForm.LayoutPrefs.MaxColumns;
      this.LayoutPrefs.DeviceInfo         = new DeviceInformation
                                            {
                                              Orientation = miForm.LayoutPrefs.DeviceInfo.Orientation,
                                              Type        = miForm.LayoutPrefs.DeviceInfo.Type,
                                            };

      DataPaths                           = HandleDataPaths(miForm.DataPaths);

      HandleSessionData(miForm);

      // The current user's credentials go through the same copier as session credentials, password
      // hash included.
      CurrentCredentials                  = HandleCredentials(miForm.CurrentCredentials);

      this.Cost                           = new Cost
                                            {
                                              OpenLevel = miForm.Cost.OpenLevel,
                                              ProcessLevel = miForm.Cost.ProcessLevel,
                                              ProcessCost = miForm.Cost.ProcessCost
                                            };

      //Sections
      this.Pages                          = new List<Page>();
      this.Sections                       = new List<Section>();
      this.DataResources                       = new List<DataResource>();
      this.EmailExports                       = new List<EmailExport>();

      //Load validation errors
      this.ValidationRules                = new List<ValidationRule>();
      // Current validation errors are exported as ValidationRules. The rule definitions themselves
      // go to Rules below.
      foreach (ValidationError v in miForm.Validator.ValidationErrors)
      {
        // Each error's RelevantFields are copied in order into the rule's Fields list.
        ValidationRule rule = new ValidationRule();
        this.ValidationRules.Add(rule);
        rule.ID                           = v.ID;
        rule.Description                  = v.Description;
        rule.DescriptionShort             = v.DescriptionShort;
        rule.Critical                     = v.Critical;
        rule.Fields                       = new List<string>();
        foreach (string s in v.RelevantFields)
        {
          rule.Fields.Add(s);
        }
      }

      //Load rules
      this.Rules                          = new List<TalroVel.MiForms.Validation.ValidationRule>();
      foreach (TalroVel.MiForms.Validation.ValidationRule r in miForm.ValidationRules)
      {
        // Rules are cloned, so later edits to the JSON object do not reach the live form's rules.
        TalroVel.MiForms.Validation.ValidationRule rule = TalroVel.MiForms.Validation.ValidationRule.Clone(r);
        this.Rules.Add(rule);
      }

      // UpdateForm rebuilds the desktop sections from this list in the same order, keeping only
      // the name and hidden flag.
      foreach (MiForms.Section s in miForm.Sections)
      {
        Section s2 = new Section
        {
          Name                           = s.Name,
          Hidden                         = s.Hidden
        };
        this.Sections.Add(s2);
      }

      //Load data resources
      foreach (MiForms.DataResource dr in miForm.DataResources)
      {
        // The resource, entity and binding levels are copied as new objects. UpdateForm rebuilds
        // the same three levels and checks each list for null.
        var dr2 = new DataResource
        {
          Name = dr.Name,
          Entities = new List<DataResourceEntity>()
        };

        foreach (MiForms.DataResourceEntity de in dr.Entities)
        {
          var de2 = new DataResourceEntity
          {
            Name = de.Name,
            Bindings = new List<DataResourceBinding>()
          };

          foreach (MiForms.DataResourceBinding db in de.Bindings)
          {
            var db2 = new DataResourceBinding
            {
              Id = db.Id,
              Type = db.Type
            };
            de2.Bindings.Add(db2);
          }

          dr2.Entities.Add(de2);
        }

        this.DataResources.Add(dr2);
      }

      foreach (MiForms.EmailExport e in miForm.EmailExports)
      {
        // To, CC, Subject and Body pass through unchanged. TargetDate becomes text here, and
        // UpdateForm parses it back with Utils.StringToDate.
        var export = new EmailExport
        {
          To = e.To,
          CC = e.CC,
          Subject = e.Subject,
          Body = e.Body,
          TargetDate = Utils.DateToString(e.TargetDate),
          Attachments = new List<EmailExportAttachment>()
        };

        // Each attachment refers to a data path by its name only.
        foreach (MiForms.EmailExportAttachment a in e.Attachments)
        {
          var att = new EmailExportAttachment
          {
            DataPathName = a.DataPathName
          };
          export.Attachments.Add(att);
        }

        this.EmailExports.Add(export);
      }

      //Reports
      this.Reports                    = new List<Report>();
      foreach (MiForms.Report r in miForm.Reports)
      {
        // LoadReport decides the JSON subclass, so PDF overlay reports keep their pages and
        // bindings.
        Report report                 = LoadReport(r);
        this.Reports.Add(report);
      }

      //The Image Library
      this.ImageLibrary               = new List<ImageLibraryItem>();
      // Library items keep their Guid and content. UpdateForm clears the desktop library and
      // refills it from this list.
      foreach (MiForms.ImageLibraryItem item in miForm.ImageLibrary)
      {
        ImageLibraryItem newItem = new ImageLibraryItem
        {
          Guid = item.Guid,
          Content = item.Content
        };
        ImageLibrary.Add(newItem);
      }

      //Pages
      foreach (FormPage i in miForm.Pages) 
      {
        // Highest non-zero tab order seen on this page. It stays 0 when every control on the page
        // has tab order 0.
        int maxTabOrder                 = 0;
        Page newPage                    = new Page();
        Pages.Add(newPage);
        // The desktop page number is cast to int. CreateFormPage casts it back to uint.
        newPage.Number                  = (int) i.Number;
        newPage.Name                    = i.Name;
        newPage.Hidden                  = i.Hidden;
        newPage.Locked                  = i.Locked;
        // Size is scaled by Utils.scaleFactor for drawing, while Geometry keeps the raw page
        // units. CreateFormPage reads Geometry, not Size, when rebuilding the page.
        newPage.Size                    = new SizeF((float)i.Size.Width * Utils.scaleFactor, 
                                                    (float)i.Size.Height * Utils.scaleFactor);
        // Only width and height are set here. Row, column and position stay at their defaults, and
        // CreateFormPage falls back to 27.94 by 21.59 when either size is zero.
        newPage.Geometry                = new Geometry()
                                          {
                                              Width     = i.Size.Width,
                                              Height    = i.Size.Height
                                          };
        // Filled in the control loop below, in the page's control order.
        newPage.Fields                  = new List<Field>();
        // SVG-style view box "0 0 w h" in scaled units, written with the invariant culture, so the
        // decimal separator is always a period.
        newPage.ViewBox                 = "0 0 " + Culture.FloatToString((float)i.Size.Width * Utils.scaleFactor) + " " + Culture.FloatToString((float)i.Size.Height * Utils.scaleFactor);

        //Prepare web group names
        newPage.WebGroups               = new List<string>();
        // Collects each distinct WebGroup once, in the order first seen on the page. A null
        // WebGroup is added as a null entry once.
        foreach (MiForms.FormControl control in i.Controls)
        {
          // List.Contains uses the default string equality, which is case-sensitive, so "Left" and
          // "left" become two groups.
          if (!newPage.WebGroups.Contains(control.WebGroup))
          {
            newPage.WebGroups.Add(control.WebGroup);
          }
        }

        // Per-control conversion. The type-specific block runs first and then the generic block.
        // The generic block keeps a Value the type block already set and fills everything else.
        foreach (MiForms.FormControl k in i.Controls)
        {
          // Every branch below, and the final fallback, assigns a non-null Field, so the generic
          // block can use newField without a check.
          Field newField                = null;

          //Type specific properties
          if (k is MiForms.CTextField)
          {
            // Each box below becomes a complete Field with geometry, data and ink of its own. The
            // generic block after the type blocks handles only the text field itself.
            newField                    = new CTextField();

            //Boxes
            CTextField textField        = (CTextField)newField;
            textField.Boxes             = new List<CTextBox>();
            // Each element of Boxes is cast to MiForms.CTextBox as the foreach reads it.
            foreach (MiForms.CTextBox q in ((MiForms.CTextField)k).Boxes)
            {
              CTextBox box              = new CTextBox();
              textField.Boxes.Add(box);
              // The box name matters on the way back. CreateFormPage creates each box with only
              // this name, and UpdateForm finds it again through that name.
              box.Name                  = q.Name;
              box.Guid                  = q.Guid;
              box.SourceField           = q.SourceField;
              box.Caption               = q.Caption;
              box.Description           = q.Description;
              // Boxes never pass through the generic block, so this line is their only source of
              // Value.
              box.Value                 = q.Value;
              // Boxes carry both scaled coordinates for drawing and raw coordinates under the Html
              // names.
              box.Location              = new PointF((float)q.Position.X * Utils.scaleFactor, 
                                                     (float)q.Position.Y * Utils.scaleFactor);
              box.Size                  = new SizeF((float)q.Size.Width * Utils.scaleFactor, 
                                                    (float)q.Size.Height * Utils.scaleFactor);
              // Geometry copies the desktop grid cell and position unchanged.
              box.Geometry              = new Geometry(q.Geometry);
              box.LocationHtml          = new PointF((float)q.Position.X, 
                                                     (float)q.Position.Y);
              box.SizeHtml              = new SizeF((float)q.Size.Width, 
                                                    (float)q.Size.Height);
              // Stored as the enum name so that CTextTypeFromString can map it back.
              box.Type                  = q.Type.ToString();
              box.Charset               = q.CustomCharset;
              // The charset is also exported above, because inputTypeFromBox decides from it when
              // a box's type is Undefined.
              box.InputType             = inputTypeFromBox(q);
              box.KeepAuditTrail        = q.KeepAuditTrail;

              //Field data
              HandleData(box, q.Data);

              //Field inkdata
              HandleInkData(box, q);
            }

            // DecimalPlaces, CalenderType and FormatType become ints. UpdateForm casts them back
            // to uint, CalendarType and CTextFieldFormat.
            MiForms.CTextField cField   = (MiForms.CTextField)k;
            textField.Template           = cField.Template;
            textField.DateTimeFormat     = cField.DateTimeFormat;
            textField.DecimalPlaces      = (int)cField.DecimalPlaces;
            textField.CoercionThreshold  = cField.CoercionThreshold;
            textField.AppendCurrencySymbol= cField.AppendCurrencySymbol;
            textField.CurrencySymbol     = cField.CurrencySymbol;
            textField.DecimalSymbol      = cField.DecimalSymbol;
            textField.DigitSeparator     = cField.DigitSeparator;
            textField.CalendarType       = (int)cField.CalenderType;
            textField.FormatType         = (int)cField.FormatType;

            // The layout is copied field by field into a new object here. UpdateForm instead
            // assigns the deserialized WebLayout object to the control as it is.
            textField.WebLayout          = new ConstrainedTextFieldWebLayout();
            textField.WebLayout.AutoCapitalization = cField.WebLayout.AutoCapitalization;
            textField.WebLayout.AutoCorrect        = cField.WebLayout.AutoCorrect;
            textField.WebLayout.CalendarMode       = cField.WebLayout.CalendarMode;
            textField.WebLayout.CaptionDisplay     = cField.WebLayout.CaptionDisplay;
            textField.WebLayout.DescriptionDisplay = cField.WebLayout.DescriptionDisplay;
            textField.WebLayout.WebDescription     = cField.WebLayout.WebDescription;
            textField.WebLayout.WebGroup           = cField.WebLayout.WebGroup;
          }

          else if (k is MiForms.CheckboxGroup)
          {
            newField                              = new CheckboxGroup();
            CheckboxGroup checkboxGroup           = (CheckboxGroup)newField;
            MiForms.CheckboxGroup msCheckboxGroup = (MiForms.CheckboxGroup)k;
            // MutuallyExclusive is exported under the shorter name Mutex, and UpdateForm writes it
            // back to the same property.
            checkboxGroup.Mutex                   = msCheckboxGroup.MutuallyExclusive;
            checkboxGroup.ColumnCount             = msCheckboxGroup.ColumnCount;
            // FillDirection is stored as its int value. UpdateForm casts it back to
            // FillDirectionValue.
            checkboxGroup.FillDirection           = (int)msCheckboxGroup.FillDirection;

            //Boxes
            checkboxGroup.Boxes                   = new List<Checkbox>();
            // Checkboxes are converted the same way as text boxes, each with its own data and ink,
            // plus DesignValue and the bottom-right corner.
            foreach (MiForms.Checkbox q in msCheckboxGroup.Boxes)
            {
              Checkbox box                        = new Checkbox();
              checkboxGroup.Boxes.Add(box);
              box.Name                            = q.Name;
              box.Guid                            = q.Guid;
              box.SourceField                     = q.SourceField;
              box.Caption                         = q.Caption;
              box.Description                     = q.Description;
              box.DesignValue                     = q.DesignValue;
              box.Value                           = q.Value;
              box.Location                        = new PointF((float)q.Position.X * Utils.scaleFactor, 
                                                               (float)q.Position.Y * Utils.scaleFactor);
              box.Size                            = new SizeF((float)q.Size.Width * Utils.scaleFactor, 
                                                              (float)q.Size.Height * Utils.scaleFactor);
              box.Geometry                        = new Geometry(q.Geometry);
              // Location2 is the box's bottom-right corner in scaled units. For example, a box at
              // X 10 with width 5 and scale 2 gives 30.
              box.Location2                       = new PointF((float)q.Position.X * Utils.scaleFactor + (float)q.Size.Width * Utils.scaleFactor,
                                                              (float)q.Position.Y * Utils.scaleFactor + (float)q.Size.Height * Utils.scaleFactor);
              box.LocationHtml                    = new PointF((float)q.Position.X, 
                                                               (float)q.Position.Y);
              box.SizeHtml                        = new SizeF((float)q.Size.Width, 
                                                              (float)q.Size.Height);
              box.KeepAuditTrail                  = q.KeepAuditTrail;

              //Field data
              HandleData(box, q.Data);

              //Field inkdata
              HandleInkData(box, q);
            }
            checkboxGroup.WebLayout               = new CheckboxWebLayout();
            checkboxGroup.WebLayout.CaptionDisplay        = msCheckboxGroup.WebLayout.CaptionDisplay;
            checkboxGroup.WebLayout.CollapseOnEntry       = msCheckboxGroup.WebLayout.CollapseOnEntry;
            checkboxGroup.WebLayout.DescriptionDisplay    = msCheckboxGroup.WebLayout.DescriptionDisplay;
            checkboxGroup.WebLayout.InitialState          = msCheckboxGroup.WebLayout.InitialState;
            checkboxGroup.WebLayout.WebDescription        = msCheckboxGroup.WebLayout.WebDescription;
            checkboxGroup.WebLayout.WebGroup              = msCheckboxGroup.WebLayout.WebGroup;
          }

          else if (k is MiForms.Picklist)
          {
            newField                            = new Picklist();
            Picklist picklist                   = (Picklist)newField;
            MiForms.Picklist msPicklist         = (MiForms.Picklist)k;

            // Only the first data path feeds the chain, as the ordered list of its MiField names.
            // Without data paths, Chain stays null.
            if (msPicklist.DataPaths.Count > 0)
            {
              picklist.Chain                    = new List<string>();
              MiForms.DataPath dataPath         = (MiForms.DataPath)msPicklist.DataPaths[0];
              foreach (MiForms.DataMap map in dataPath.DataMaps)
              {
                picklist.Chain.Add(map.MiField);
              }
            }

            // Each item row starts with its index as a string, followed by the tuple values. For
            // example, the third tuple ("a","b") becomes ["2","a","b"]. UpdateForm skips element 0
            // when reading items back.
            System.Collections.ArrayList valueTuples = msPicklist.ValueTuplesAsStrings;
            // Both branches leave Items as a list, empty when there are no tuples, so JSON clients
            // never get null here.
            if (valueTuples.Count > 0)
            {
              picklist.Items                    = new List<List<string>>();
              // q counts from 0, so the first row starts with "0", and the index always equals the
              // row's position in Items.
              for (int q = 0; q < valueTuples.Count; q++)
              {
                List<string> item               = new List<string>();
                // Entries are read with an `as` cast. An element that is not a PicklistValueTuple
                // becomes null and fails on the next line.
                PicklistValueTuple tuple        = valueTuples[q] as PicklistValueTuple;
                // The index is written as text with Culture.IntToString.
                item.Add(Culture.IntToString(q));
                foreach (string j in tuple.Tuple)                 
                {
                  item.Add(j);
                }
                picklist.Items.Add(item);
              }
            }
            else
            {
              picklist.Items                    = new List<List<string>>();
            }

            // UpdateForm rebuilds the font only when FontFace is non-null and FontSize is above
            // zero, and it takes the style from the four flags set below.
            picklist.FontFace                   = msPicklist.Font.Name;
            picklist.FontSize                   = msPicklist.Font.Size;
            // FontStyle as the enum string, for example "Bold, Italic". The separate
            // Bold/Italic/Underline/Strike flags below are what UpdateForm uses.
            picklist.FontStyle                  = msPicklist.Font.Style.ToString();
            // TTL becomes an int here. UpdateForm casts it back to uint.
            picklist.TTL                        = (int)msPicklist.TTL;
            picklist.KeepAlive                  = msPicklist.KeepAlive;
            // On update, each of these paths is rebuilt with CreateDatapath and its parent reset
            // to the picklist.
            picklist.DataPaths                  = HandleDataPaths(msPicklist.DataPaths);

            picklist.FontBold                   = msPicklist.Font.Bold;
            picklist.FontItalic                 = msPicklist.Font.Italic;
            picklist.FontUnderline              = msPicklist.Font.Underline;
            picklist.FontStrike                 = msPicklist.Font.Strikeout;
            // UpdateForm reads each colour back only when its JSON string is non-null, so a
            // missing colour keeps the control's current one.
            picklist.BackColor                  = Utils.ColorToHex(msPicklist.BackColor);
            picklist.ForeColor                  = Utils.ColorToHex(msPicklist.ForeColor);

            picklist.WebLayout                  = new WebLayout();
            picklist.WebLayout.CaptionDisplay   = msPicklist.WebLayout.CaptionDisplay;
            picklist.WebLayout.DescriptionDisplay = msPicklist.WebLayout.DescriptionDisplay;
            picklist.WebLayout.WebDescription   = msPicklist.WebLayout.WebDescription;
            picklist.WebLayout.WebGroup         = msPicklist.WebLayout.WebGroup;
            picklist.EnableFreeText             = msPicklist.EnableFreeText;
            picklist.EnableFilter               = msPicklist.EnableFilter;
            picklist.FilterStrategy             = msPicklist.FilterStrategy;

          }
          else if (k is MiForms.PageHotspot)
          {
            newField                            = new PageHotspot();
            PageHotspot pageHotspot             = (PageHotspot)newField;
            // PageNumber is the hotspot's target page. UpdateForm writes it back and sets the
            // hotspot type to Page.
            pageHotspot.Page                    = ((MiForms.PageHotspot)k).PageNumber;
            pageHotspot.WebLayout               = new WebLayout();
            // The hotspot blocks read WebLayout through the base FormControl property instead of a
            // typed cast, so every hotspot kind exports the same four layout values.
            pageHotspot.WebLayout.CaptionDisplay= k.WebLayout.CaptionDisplay;
            pageHotspot.WebLayout.DescriptionDisplay = k.WebLayout.DescriptionDisplay;
            pageHotspot.WebLayout.WebDescription= k.WebLayout.WebDescription;
            pageHotspot.WebLayout.WebGroup      = k.WebLayout.WebGroup;
          }

          else if (k is MiForms.SectionHotspot)
          {
            newField                            = new SectionHotspot();
            SectionHotspot sectionHotspot       = (SectionHotspot)newField;
            // The section hotspot's target section is stored in DesignValue on the desktop side.
            sectionHotspot.Section              = ((MiForms.SectionHotspot)k).DesignValue;

            sectionHotspot.WebLayout            = new WebLayout();
            sectionHotspot.WebLayout.CaptionDisplay = k.WebLayout.CaptionDisplay;
            sectionHotspot.WebLayout.DescriptionDisplay = k.WebLayout.DescriptionDisplay;
            sectionHotspot.WebLayout.WebDescription = k.WebLayout.WebDescription;
            sectionHotspot.WebLayout.WebGroup   = k.WebLayout.WebGroup;
          }

          else if (k is MiForms.ScriptHotspot)
          {
            newField                            = new ScriptHotspot();
            ScriptHotspot scriptHotspot         = (ScriptHotspot)newField;
            scriptHotspot.WebLayout             = new WebLayout();
            scriptHotspot.WebLayout.CaptionDisplay = k.WebLayout.CaptionDisplay;
            scriptHotspot.WebLayout.DescriptionDisplay = k.WebLayout.DescriptionDisplay;
            scriptHotspot.WebLayout.WebDescription= k.WebLayout.WebDescription;
            scriptHotspot.WebLayout.WebGroup    = k.WebLayout.WebGroup;
          }

          else if (k is MiForms.PenPropertiesHotspot)
          {
            newField                            = new PenPropertiesHotspot();
            PenPropertiesHotspot ppHotspot      = (PenPropertiesHotspot)newField;
            // The pen color keeps its transparency as alpha before it is converted to hex.
            System.Drawing.Color penColor                      = System.Drawing.Color.FromArgb(((MiForms.PenPropertiesHotspot)k).PenTransparency,
                                                                 (int)((MiForms.PenPropertiesHotspot)k).PenColor.Red,
                                                                 (int)((MiForms.PenPropertiesHotspot)k).PenColor.Green,
                                                                 (int)((MiForms.PenPropertiesHotspot)k).PenColor.Blue);
            // UpdateForm turns this string back into PenColor with ColorFromHex.
            ppHotspot.PenColor                  = Utils.ColorToHex(penColor);
            ppHotspot.PenWidth                  = ((MiForms.PenPropertiesHotspot)k).PenWidth;
            ppHotspot.WebLayout                 = new WebLayout();
            ppHotspot.WebLayout.CaptionDisplay  = k.WebLayout.CaptionDisplay;
            ppHotspot.WebLayout.DescriptionDisplay = k.WebLayout.DescriptionDisplay;
            ppHotspot.WebLayout.WebDescription  = k.WebLayout.WebDescription;
            ppHotspot.WebLayout.WebGroup        = k.WebLayout.WebGroup;
          }

          else if (k is MiForms.FinishHotspot)
          {
            newField                            = new FinishHotspot();
            FinishHotspot finishHotspot         = (FinishHotspot)newField;
            finishHotspot.WebLayout             = new WebLayout();
            finishHotspot.WebLayout.CaptionDisplay  = k.WebLayout.CaptionDisplay;
            finishHotspot.WebLayout.DescriptionDisplay = k.WebLayout.DescriptionDisplay;
            finishHotspot.WebLayout.WebDescription  = k.WebLayout.WebDescription;
            finishHotspot.WebLayout.WebGroup       = k.WebLayout.WebGroup;
          }

          else if (k is MiForms.SaveHotspot)
          {
            newField                            = new SaveHotspot();
            SaveHotspot saveHotspot             = (SaveHotspot)newField;
            saveHotspot.WebLayout               = new WebLayout();
            saveHotspot.WebLayout.CaptionDisplay= k.WebLayout.CaptionDisplay;
            saveHotspot.WebLayout.DescriptionDisplay = k.WebLayout.DescriptionDisplay;
            saveHotspot.WebLayout.WebDescription= k.WebLayout.WebDescription;
            saveHotspot.WebLayout.WebGroup      = k.WebLayout.WebGroup;
          }

          else if (k is MiForms.FormIDHotspot)
          {
            newField                                    = new FormIDHotspot();
            FormIDHotspot formIDHotspot                 = (FormIDHotspot)newField;
            formIDHotspot.WebLayout                     = new WebLayout();
            formIDHotspot.WebLayout.CaptionDisplay      = k.WebLayout.CaptionDisplay;
            formIDHotspot.WebLayout.DescriptionDisplay  = k.WebLayout.DescriptionDisplay;
            formIDHotspot.WebLayout.WebDescription      = k.WebLayout.WebDescription;
            formIDHotspot.WebLayout.WebGroup            = k.WebLayout.WebGroup;
          }

          else if (k is MiForms.WebValidationHotspot)
          {
            newField                                    = new WebValidationHotspot();
            WebValidationHotspot webValidationHotspot   = (WebValidationHotspot)newField;
            webValidationHotspot.WebLayout              = new WebLayout();
            webValidationHotspot.WebLayout.CaptionDisplay = k.WebLayout.CaptionDisplay;
            webValidationHotspot.WebLayout.DescriptionDisplay = k.WebLayout.DescriptionDisplay;
            webValidationHotspot.WebLayout.WebDescription = k.WebLayout.WebDescription;
            webValidationHotspot.WebLayout.WebGroup= k.WebLayout.WebGroup;
          }

          else if (k is MiForms.InkEdit)
          {
            newField                            = new InkEdit();
            InkEdit inkEdit                     = (InkEdit)newField;
            MiForms.InkEdit msInkEdit           = (MiForms.InkEdit)k;
            // The desktop property is spelled SingeLine; that is its actual name in the model.
            inkEdit.SingleLine                  = msInkEdit.SingeLine;
            inkEdit.InkEnabled                  = msInkEdit.InkEnabled;
            // The font face comes from FontFamily.Name here and in the barcode block, while the
            // picklist uses Font.Name.
            inkEdit.FontFace                    = msInkEdit.Font.FontFamily.Name;
            inkEdit.FontSize                    = msInkEdit.Font.Size;
            // This is the enum text of the style. UpdateForm rebuilds the font from the four flags
            // below instead.
            inkEdit.FontStyle                   = msInkEdit.Font.Style.ToString();
            inkEdit.BackColor                   = Utils.ColorToHex(msInkEdit.BackColor);
            inkEdit.ForeColor                   = Utils.ColorToHex(msInkEdit.ForeColor);
            inkEdit.Lexicon                     = msInkEdit.Lexicon;

            inkEdit.FontBold                    = msInkEdit.Font.Bold;
            inkEdit.FontItalic                  = msInkEdit.Font.Italic;
            inkEdit.FontUnderline               = msInkEdit.Font.Underline;
            inkEdit.FontStrike                  = msInkEdit.Font.Strikeout;

            inkEdit.WebLayout                   = new ExpandableTextFieldWebLayout();
            inkEdit.WebLayout.AutoCapitalization= msInkEdit.WebLayout.AutoCapitalization;
            inkEdit.WebLayout.AutoCorrect       = msInkEdit.WebLayout.AutoCorrect;
            inkEdit.WebLayout.AutoExpand        = msInkEdit.WebLayout.AutoExpand;
            inkEdit.WebLayout.CaptionDisplay    = msInkEdit.WebLayout.CaptionDisplay;
            inkEdit.WebLayout.DescriptionDisplay= msInkEdit.WebLayout.DescriptionDisplay;
            inkEdit.WebLayout.DisplayTextBox    = msInkEdit.WebLayout.DisplayTextBox;
            inkEdit.WebLayout.WebDescription    = msInkEdit.WebLayout.WebDescription;
            inkEdit.WebLayout.WebGroup          = msInkEdit.WebLayout.WebGroup;
          }

          else if (k is MiForms.Freeform)
          {
            MiForms.Freeform msFreeform = (MiForms.Freeform)k;
            newField = new Freeform();
            Freeform freeform = (Freeform)newField;
            freeform.AutoRecognize = msFreeform.AutoRecognize;
            freeform.CustomLexiconName = msFreeform.CustomLexiconName;
            freeform.Lexicon = msFreeform.Lexicon;
            // The freeform text style comes from RenderFont. UpdateForm replaces RenderFont only
            // when a face and a positive size are present.
            freeform.FontFace = msFreeform.RenderFont.Name;
            freeform.FontSize = msFreeform.RenderFont.Size;
            freeform.Bold = msFreeform.RenderFont.Bold;
            freeform.Italic = msFreeform.RenderFont.Italic;
            freeform.Underline = msFreeform.RenderFont.Underline;
            freeform.Strikeout = msFreeform.RenderFont.Strikeout;
            // The freeform font color is always exported as black, whatever the render settings
            // are.
            freeform.FontColor = Utils.ColorToHex(System.Drawing.Color.Black);
            // Type is the int value of the desktop freeform type, and UpdateForm casts it back to
            // FreeformType.
            freeform.Type = (int)msFreeform.Type;
            freeform.WebLayout = new FreeformFieldWebLayout();
            freeform.WebLayout.AutoCapitalization = msFreeform.WebLayout.AutoCapitalization;
            freeform.WebLayout.AutoCorrect = msFreeform.WebLayout.AutoCorrect;
            freeform.WebLayout.AutoExpand = msFreeform.WebLayout.AutoExpand;
            freeform.WebLayout.CaptionDisplay = msFreeform.WebLayout.CaptionDisplay;
            freeform.WebLayout.DescriptionDisplay = msFreeform.WebLayout.DescriptionDisplay;
            freeform.WebLayout.DisplayInkingCanvas = msFreeform.WebLayout.DisplayInkingCanvas;
            freeform.WebLayout.DisplayTextBox = msFreeform.WebLayout.DisplayTextBox;
            freeform.WebLayout.WebDescription = msFreeform.WebLayout.WebDescription;
            freeform.WebLayout.WebGroup = msFreeform.WebLayout.WebGroup;
          }

          else if (k is MiForms.DynamicLabel)
          {
            newField                            = new DynamicLabel();
            DynamicLabel dynamicLabel           = (DynamicLabel)newField;
            MiForms.DynamicLabel msDynamicLabel = (MiForms.DynamicLabel)k;
            dynamicLabel.FontFace               = msDynamicLabel.RenderFont.Name;
            dynamicLabel.FontSize               = msDynamicLabel.RenderFont.Size;
            // The render colour is exported as hex. UpdateForm reads it back only when the string
            // is non-empty.
            dynamicLabel.FontColor              = Utils.ColorToHex(msDynamicLabel.RenderColor);
            dynamicLabel.Bold                   = msDynamicLabel.RenderFont.Bold;
            dynamicLabel.Italic                 = msDynamicLabel.RenderFont.Italic;
            dynamicLabel.Underline              = msDynamicLabel.RenderFont.Underline;
            dynamicLabel.Strikeout              = msDynamicLabel.RenderFont.Strikeout;
            // The alignment is exported as the enum name. UpdateForm parses it back with
            // Enum.Parse.
            dynamicLabel.HorizontalAlignment    = msDynamicLabel.HorizontalAlignment.ToString();
            dynamicLabel.WebLayout              = new WebLayout();
            dynamicLabel.WebLayout.CaptionDisplay = msDynamicLabel.WebLayout.CaptionDisplay;
            dynamicLabel.IsStaticText           = msDynamicLabel.IsStaticText;
            // A static-text label always hides its caption, because HideCaption simply mirrors
            // IsStaticText.
            dynamicLabel.HideCaption            = msDynamicLabel.IsStaticText;
            dynamicLabel.WebLayout.DescriptionDisplay = msDynamicLabel.WebLayout.DescriptionDisplay;
            dynamicLabel.WebLayout.WebDescription = msDynamicLabel.WebLayout.WebDescription;
            dynamicLabel.WebLayout.WebGroup     = msDynamicLabel.WebLayout.WebGroup;
          }

          else if (k is MiForms.Hidden)
          {
            // Hidden controls have no type-specific data, so the generic block fills everything.
            newField                            = new Hidden();
          }

          else if (k is MiForms.FileAttachment)
          {
            newField                              = new FileAttachment();
            MiForms.FileAttachment msFileAttachment = (MiForms.FileAttachment)k;
            FileAttachment fileAttachment         = (FileAttachment)newField;
            // The desktop AllowsMultipleFileAttachments flag is exported as AllowsMultiple.
            fileAttachment.AllowsMultiple         = msFileAttachment.AllowsMultipleFileAttachments;
            fileAttachment.AllowedExtensions      = msFileAttachment.AllowedExtensions;
            fileAttachment.FileData               = new List<FileData>();

            //Load all the file data
            foreach (MiForms.FileData data in msFileAttachment.FileData)
            {
              FileData fd                       = new FileData();
              // File entries without an attachment ID are skipped.
              if (data.AttachmentID != null)
              {
                // An entry is added to the list only after it passes the ID check, so the list
                // holds only filled entries.
                fileAttachment.FileData.Add(fd);
                fd.AttachmentID                 = data.AttachmentID;
                // UpdateForm parses AddedDate back and casts the result to DateTime.
                fd.AddedDate                    = Utils.DateToString((DateTime?)data.AddedTimestamp);
                fd.AddedUser                    = data.AddedUser;
                fd.Name                         = data.Name;
              }
            }

            fileAttachment.WebLayout              = new WebLayout();
            fileAttachment.WebLayout.CaptionDisplay  = msFileAttachment.WebLayout.CaptionDisplay;
            fileAttachment.WebLayout.DescriptionDisplay = msFileAttachment.WebLayout.DescriptionDisplay;
            fileAttachment.WebLayout.WebDescription  = msFileAttachment.WebLayout.WebDescription;
            fileAttachment.WebLayout.WebGroup       = msFileAttachment.WebLayout.WebGroup;
          }

          else if (k is MiForms.GPS)
          {
            newField                                = new GPS();
            GPS gps                                 = (GPS)newField;
            MiForms.GPS msGps                       = (MiForms.GPS)k;
            // Format passes through unchanged in both directions.
            gps.Format                              = msGps.Format;

            gps.WebLayout                           = new WebLayout();
            gps.WebLayout.CaptionDisplay            = msGps.WebLayout.CaptionDisplay;
            gps.WebLayout.DescriptionDisplay        = msGps.WebLayout.DescriptionDisplay;
            gps.WebLayout.WebDescription            = msGps.WebLayout.WebDescription;
            gps.WebLayout.WebGroup                  = msGps.WebLayout.WebGroup;
          }

          else if (k is MiForms.Barcode)
          {
            newField                                = new Barcode();
            Barcode barcode                         = (Barcode)newField;
            MiForms.Barcode msBarcode               = (MiForms.Barcode)k;
            barcode.FontFace                        = msBarcode.Font.FontFamily.Name;
            barcode.FontSize                        = msBarcode.Font.Size;
            // The style text is exported for clients only; the barcode branch of UpdateForm
            // rebuilds the font without it.
            barcode.FontStyle                       = msBarcode.Font.Style.ToString();
            barcode.MultipleInput                   = msBarcode.MultipleInput;
            barcode.DataSeparator                   = msBarcode.DataSeparator;
            barcode.ForeColor                       = Utils.ColorToHex(msBarcode.ForeColor);
            barcode.BackColor                       = Utils.ColorToHex(msBarcode.BackColor);

            barcode.WebLayout                       = new ExpandableTextFieldWebLayout();
            barcode.WebLayout.AutoCapitalization    = msBarcode.WebLayout.AutoCapitalization;
            barcode.WebLayout.AutoCorrect           = msBarcode.WebLayout.AutoCorrect;
            barcode.WebLayout.AutoExpand            = msBarcode.WebLayout.AutoExpand;
            barcode.WebLayout.CaptionDisplay        = msBarcode.WebLayout.CaptionDisplay;
            barcode.WebLayout.DescriptionDisplay    = msBarcode.WebLayout.DescriptionDisplay;
            barcode.WebLayout.DisplayTextBox        = msBarcode.WebLayout.DisplayTextBox;
            barcode.WebLayout.WebDescription        = msBarcode.WebLayout.WebDescription;
            barcode.WebLayout.WebGroup              = msBarcode.WebLayout.WebGroup;
          }

          else if (k is MiForms.Grid)
          {
            newField                                = new Grid();
            Grid grid                               = (Grid)newField;
            MiForms.Grid msgrid                     = (MiForms.Grid)k;

            //Take the datatable if there is one.
            DataTable table                         = msgrid.RawValue as DataTable;
            // Only a DataTable raw value is exported. Any other raw value leaves Data null and
            // Value untouched here.
            if (table != null)
            {
              // The literal "DataTable" is stored as the field value. The generic block then keeps
              // it because Value is already non-empty.
              grid.Value                            = "DataTable";
              // SelectedRowIndex is exported only together with a DataTable. Without one, the JSON
              // grid keeps its default index.
              grid.SelectedRowIndex                 = msgrid.SelectedRowIndex;
              grid.Data                             = new GridData {Columns = new List<string>()};
              // Column names keep the table order, and each row below lists its cells in that same
              // order.
              foreach (DataColumn column in table.Columns)
              {
                grid.Data.Columns.Add(column.ColumnName);
              }
              grid.Data.Rows                        = new List<List<string>>();
              foreach (DataRow row in table.Rows)
              {
                List<string> r                      = new List<string>();
                grid.Data.Rows.Add(r);
                foreach (DataColumn column in table.Columns)
                {
                  // Every cell becomes its ToString text. A DBNull cell becomes an empty string,
                  // and the column order follows the table.
                  r.Add(row[column].ToString());
                }
              }
            }

            // msgrid.Properties must be non-null here, and every colour is written through
            // ColorToHex.
            grid.Properties                         = new GridProperties
                                                      {
                                                        AllowAdd                = msgrid.Properties.AllowAdd,
                                                        AllowDelete             = msgrid.Properties.AllowDelete,
                                                        BackgroundColor         = Utils.ColorToHex(msgrid.Properties.BackgroundColor),
                                                        Editable                = msgrid.Properties.Editable,
                                                        RowBackgroundColor      = Utils.ColorToHex(msgrid.Properties.RowBackgroundColor),
                                                        RowFontBold             = msgrid.Properties.RowFontBold,
                                                        RowFontFace             = msgrid.Properties.RowFontFace,
                                                        RowFontItalic           = msgrid.Properties.RowFontItalic,
                                                        RowFontSize             = msgrid.Properties.RowFontSize,
                                                        RowTextColor            = Utils.ColorToHex(msgrid.Properties.RowTextColor),
                                                        UseAltRows              = msgrid.Properties.UseAltRows,
                                                        AltRowBackgroundColor   = Utils.ColorToHex(msgrid.Properties.AltRowBackgroundColor),
                                                        AltRowFontBold          = msgrid.Properties.AltRowFontBold,
                                                        AltRowFontFace          = msgrid.Properties.AltRowFontFace,
                                                        AltRowFontItalic        = msgrid.Properties.AltRowFontItalic,
                                                        AltRowFontSize          = msgrid.Properties.AltRowFontSize,
                                                        AltRowTextColor         = Utils.ColorToHex(msgrid.Properties.AltRowTextColor),
                                                        SelectedRowBackgroundColor= Utils.ColorToHex(msgrid.Properties.SelectedRowBackgroundColor),
                                                        Sortable                = msgrid.Properties.Sortable,
                                                        ViewType                = msgrid.Properties.ViewType,
                                                        InlineHeight            = msgrid.Properties.InlineHeight,
                                                        PageSize                = msgrid.Properties.PageSize,
                                                      };
            // ColumnProperties stays null when there are no columns. UpdateForm checks for null
            // before iterating.
            if (msgrid.Properties.ColumnProperties.Count > 0)
            {
              // The list keeps the desktop column order, and UpdateForm re-adds the columns in
              // that order.
              grid.Properties.ColumnProperties    = new List<GridColumnProperty>();
              foreach (MiForms.GridColumnProperty c in msgrid.Properties.ColumnProperties)
              {
                GridColumnProperty cProperty      = new GridColumnProperty();
                grid.Properties.ColumnProperties.Add(cProperty);
                cProperty.BackgroundColor         = Utils.ColorToHex(c.BackgroundColor);
                cProperty.Editable                = c.Editable;
                cProperty.HeaderFontBold          = c.HeaderFontBold;
                cProperty.HeaderFontFace          = c.HeaderFontFace;
                cProperty.HeaderFontItalic        = c.HeaderFontItalic;
                cProperty.HeaderFontSize          = c.HeaderFontSize;
                cProperty.HeaderTextColor         = Utils.ColorToHex(c.HeaderTextColor);
                cProperty.Name                    = c.Name;
                cProperty.PicklistItems           = new List<string>();
                // PicklistItems is created just above, so a column without items exports an empty
                // list that UpdateForm can iterate.
                if (c.PicklistItems.Count > 0)
                {
                  foreach (string j in c.PicklistItems)
                  {
                    cProperty.PicklistItems.Add(j);
                  }
                }
                // Enum names are used so that UpdateForm can match "Checkbox", "Picklist", "Image"
                // and "Pixels" by string.
                cProperty.Type                    = c.Type.ToString();
                cProperty.Visible                 = c.Visible;
                // WidthType is stored as its enum name. UpdateForm maps "Pixels" back, and it
                // takes every other string as Percent.
                cProperty.Width                   = new GridWidth
                                                    {
                                                      Automatic                   = c.Width.Automatic,
                                                      Type                        = c.Width.WidthType.ToString(),
                                                      Width                       = c.Width.Width
                                                    };
                cProperty.Wrap                    = c.Wrap;
                cProperty.ImageWidth              = c.ImageWidth;
                cProperty.ImageHeight             = c.ImageHeight;
                cProperty.DataType                = c.DataType;
                cProperty.UseImageLibrary         = c.UseImageLibrary;
              }
            }

            grid.WebLayout                          = new WebLayout();
            grid.WebLayout.CaptionDisplay           = msgrid.WebLayout.CaptionDisplay;
            grid.WebLayout.DescriptionDisplay       = msgrid.WebLayout.DescriptionDisplay;
            grid.WebLayout.WebDescription           = msgrid.WebLayout.WebDescription;
            grid.WebLayout.WebGroup                 = msgrid.WebLayout.WebGroup;
            grid.DescriptiveColumn                  = msgrid.DescriptiveColumn;
          }

          else if (k is MiForms.Region)
          {
            newField                                = new Region();
            Region region                           = (Region)newField;
            MiForms.Region msRegion                 = (MiForms.Region)k;
            // HideColor is always written here, and UpdateForm parses it back without a check.
            region.HideColor                        = Utils.ColorToHex(msRegion.HideColor);
            region.ControlsAreLocked                = msRegion.ControlsAreLocked;
            region.Visible                          = msRegion.Visible;
            // Joins the control names with commas and no trailing comma. For example, [a,b,c]
            // gives "a,b,c", and an empty list gives an empty string.
            region.ListFormControls                 = String.Empty;
            for (int nIndex = 0; nIndex < msRegion.listFormControls.Count; nIndex++)
            {
              if (nIndex == (msRegion.listFormControls.Count - 1))
                region.ListFormControls += msRegion.listFormControls[nIndex];
              else 
                region.ListFormControls = region.ListFormControls + msRegion.listFormControls[nIndex] + ",";
            }
          }

          else if (k is MiForms.WebResource)
          {
            newField                                = new WebResource();
            WebResource resr                        = (WebResource)newField;
            MiForms.WebResource msresr              = (MiForms.WebResource)k;

            // Url and Height pass through unchanged in both directions.
            resr.Url                                = msresr.Url;
            resr.Height                             = msresr.Height; 

            resr.WebLayout                          = new WebLayout();
            resr.WebLayout.CaptionDisplay           = msresr.WebLayout.CaptionDisplay;
            resr.WebLayout.DescriptionDisplay       = msresr.WebLayout.DescriptionDisplay;
            resr.WebLayout.WebDescription           = msresr.WebLayout.WebDescription;
            resr.WebLayout.WebGroup                 = msresr.WebLayout.WebGroup;
          }

          else if (k is MiForms.MapField)
          {
            MiForms.MapField msMapField = (MiForms.MapField)k;
            MapField mapField = new MapField();
            newField = mapField;

            // Each server map adds its Contents text. UpdateForm re-adds the maps in this order
            // with AddServerMap.
            mapField.ServerMaps = new List<string>();
            foreach (MiForms.MapField.ServerMapID serverMap in msMapField.ServerMaps)
            {
              mapField.ServerMaps.Add(serverMap.Contents);
            }

            mapField.Options = msMapField.Options.Contents;
            // If Contents is null or empty, the generic block replaces this Value with the
            // control's own Value.
            mapField.Value = msMapField.Contents;
            mapField.WebLayout = new WebLayout();
            mapField.WebLayout.CaptionDisplay = msMapField.WebLayout.CaptionDisplay;
            mapField.WebLayout.DescriptionDisplay = msMapField.WebLayout.DescriptionDisplay;
            mapField.WebLayout.WebDescription = msMapField.WebLayout.WebDescription;
            mapField.WebLayout.WebGroup = msMapField.WebLayout.WebGroup;
            mapField.Height = msMapField.Height;
          }
          else
          {
            // Controls that no branch above matched go to LoadAnnotation. Anything it does not
            // handle becomes a plain Field that carries only the generic properties.
            newField                                = LoadAnnotation(k) ?? new Field();
          }

          //Generic properties
          newPage.Fields.Add(newField);
          // Name, Guid and SourceField come from the control itself. The boxes of text and
          // checkbox fields already received their own values above.
          newField.Name                           = k.Name;
          newField.Guid                           = k.Guid;
          newField.SourceField                    = k.SourceField;
          newField.Required                       = k.Required;
          // PageNumber is taken from the JSON page being filled, not from the control.
          newField.PageNumber                     = newPage.Number;
          newField.Caption                        = k.Caption;
          newField.DataType                       = k.DataType;
          newField.ShouldExportData               = k.ShouldExportData;
          newField.Description                    = k.Description;
          newField.Locked                         = k.Locked;
          // Only fills Value when the type-specific block left it null or empty. Grid and MapField
          // set it first.
          if (string.IsNullOrEmpty(newField.Value))
          {
            newField.Value                        = k.Value;
          }
          // The same scaled-versus-raw split as for boxes: Location/Size are scaled, and
          // LocationHtml/SizeHtml are raw model units.
          newField.Location                       = new PointF((float)k.Position.X * Utils.scaleFactor, 
                                                               (float)k.Position.Y * Utils.scaleFactor);
          newField.Size                           = new SizeF((float)k.Size.Width * Utils.scaleFactor, 
                                                              (float)k.Size.Height * Utils.scaleFactor);
          newField.Geometry                       = new Geometry(k.Geometry);
          newField.LocationHtml                   = new PointF((float)k.Position.X, 
                                                               (float)k.Position.Y);
          newField.SizeHtml                       = new SizeF((float)k.Size.Width, 
                                                              (float)k.Size.Height);
          newField.Highlight                      = k.Highlight;
          // Both highlight colours are written as hex. UpdateStandardAttributes applies each one
          // only when it is non-null.
          newField.HighlightColor                 = Utils.ColorToHex(k.HighlightColor);
          newField.HighlightBorderColor           = Utils.ColorToHex(k.HighlightRectangleColor);
          // A tab order of 0 means the control is not in the tab sequence and is sent as -1.
          // UpdateStandardAttributes ignores values of 0 or below.
          if (k.TabOrder == 0)
          {
            newField.TabOrder                     = -1;
          }
          else
          {
            // maxTabOrder tracks the raw tab order, before the page offset is added.
            maxTabOrder                           = Math.Max(maxTabOrder, (int)k.TabOrder);
            // For example, if page 1's highest tab order is 5, a control with tab order 3 on page
            // 2 becomes 8.
            newField.TabOrder                     = tabOrderCounter + (int)k.TabOrder;
          }
          newField.KeepAuditTrail                 = k.KeepAuditTrail;
          newField.NoTrim                         = k.NoTrim;

          //Field data
          HandleData(newField, k.Data);

          //Field inkdata
          HandleInkData(newField, k);

          //Web group
          newField.WebGroup                       = k.WebGroup;

          //Data resource binding
          newField.DataResourceBindingId          = k.DataResourceBindingId;
          // The binding id and field are both written back by UpdateStandardAttributes. The id is
          // nullable, so a control without a binding exports null.
          newField.DataResourceBindingField       = k.DataResourceBindingField;
        }

        // The offset only grows by the page maximum. Pages whose controls all have tab order 0 add
        // nothing.
        tabOrderCounter                         += maxTabOrder;
      }

      // Subforms are handled last, after every page is done.
      HandleSubforms(miForm);
    }


    /// <summary>
    /// Image and audio annotations hold WPF fields, so they are read in a method of their own that
    /// runs only for controls no other type matched (Mono has no WPF). Any other control gives null.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private Field          LoadAnnotation(MiForms.FormControl k)
    {
      Field newField                            = null;
      if (k is MiForms.ImageAnnotation)
      {
        newField                            = new ImageAnnotation();
        MiForms.ImageAnnotation msImageAnnotation = (MiForms.ImageAnnotation)k;
        ImageAnnotation imageAnnotation     = (ImageAnnotation)newField;
        imageAnnotation.ShowButtons         = msImageAnnotation.ShowButtons;
        // AllowsMultipleImages is exported as AllowsMultiple.
        imageAnnotation.AllowsMultiple      = msImageAnnotation.AllowsMultipleImages;
        imageAnnotation.SaveToPhotoAlbum    = msImageAnnotation.SaveToPhotoAlbum;
        imageAnnotation.ImageData           = new List<ImageData>();
        imageAnnotation.FilterTags          = new List<ImageTag>();
        // Filter tag dates become text. UpdateImageAnnotation parses them back and casts each to
        // DateTime.
        foreach (MiForms.ImageTag filterTag in msImageAnnotation.FilterTags)
        {
          ImageTag tag                      = new ImageTag
          {
            Date                            = Utils.DateToString((DateTime?)filterTag.Date),
            Type                            = filterTag.Type,
            User                            = filterTag.User,
            Value                           = filterTag.Value
          };
          imageAnnotation.FilterTags.Add(tag);
        }

        //Load all the image data
        foreach (MiForms.ImageData data in msImageAnnotation.ImageData)
        {
          ImageData img                     = new ImageData();
          // Images with neither an attachment ID nor inline content are skipped entirely, so
          // image indexes in JSON can differ from the desktop list.
          if (data.AttachmentID != null || data.AttachmentContent != null)
          {
            imageAnnotation.ImageData.Add(img);
            // Both the attachment ID and the inline content are exported. Either may be null as
            // long as the other is not.
            img.AttachmentID                = data.AttachmentID;
            img.AttachmentContent           = data.AttachmentContent;
            img.Current                     = data.Current;
            img.AddedDate                   = Utils.DateToString((DateTime?)data.AddedTimestamp);
            img.AddedUser                   = data.AddedUser;
            // RemovedDate is left null unless a removal timestamp exists.
            if (data.RemovedTimestamp.HasValue)
            {
              img.RemovedDate               = Utils.DateToString((DateTime?)data.RemovedTimestamp.Value);
            }
            img.RemovedUser                 = data.RemovedUser;
            img.InkData                     = new List<InkData>();
            img.Rotation                    = data.Rotation;
            img.Width                       = data.Width;
            img.Height                      = data.Height;
            img.Caption                     = data.Caption;
            img.Tags                        = new List<ImageTag>();
            // data.Tags is iterated without a null check.
            foreach (MiForms.ImageTag tag in data.Tags)
            {
              ImageTag imgTag               = new ImageTag
              {
                Date                        = Utils.DateToString((DateTime?)tag.Date),
                Type                        = tag.Type,
                User                        = tag.User,
                Value                       = tag.Value
              };
              img.Tags.Add(imgTag);
            }

            // This call replaces the empty InkData list created above with the image's ink, at
            // absolute coordinates.
            HandleInkData(img, data);
          }
        }

        imageAnnotation.MaxWidth            = msImageAnnotation.MaxWidth;
        imageAnnotation.MaxHeight           = msImageAnnotation.MaxHeight;
        imageAnnotation.ButtonHeight        = msImageAnnotation.ButtonHeight;
        imageAnnotation.AttachmentID        = msImageAnnotation.AttachmentID;

        //Web layout
        imageAnnotation.WebLayout                    = new ExpandableTextFieldWebLayout();
        imageAnnotation.WebLayout.AutoCapitalization = msImageAnnotation.WebLayout.AutoCapitalization;
        imageAnnotation.WebLayout.AutoCorrect        = msImageAnnotation.WebLayout.AutoCorrect;
        imageAnnotation.WebLayout.AutoExpand         = msImageAnnotation.WebLayout.AutoExpand;
        imageAnnotation.WebLayout.CaptionDisplay     = msImageAnnotation.WebLayout.CaptionDisplay;
        imageAnnotation.WebLayout.DescriptionDisplay = msImageAnnotation.WebLayout.DescriptionDisplay;
        imageAnnotation.WebLayout.DisplayTextBox     = msImageAnnotation.WebLayout.DisplayTextBox;
        imageAnnotation.WebLayout.WebDescription     = msImageAnnotation.WebLayout.WebDescription;
        imageAnnotation.WebLayout.WebGroup           = msImageAnnotation.WebLayout.WebGroup;
      }
      else if (k is MiForms.AudioAnnotation)
      {
        newField                               = new AudioAnnotation();
        AudioAnnotation audio                  = (AudioAnnotation)newField;
        MiForms.AudioAnnotation msAudio        = (MiForms.AudioAnnotation)k;
        audio.ShowButtons                      = ((MiForms.AudioAnnotation)k).ShowButtons;
        audio.AudioData                        = new List<AudioData>();
        // Audio clips are found by matching each data value against form attachment IDs, using
        // an ordinal, case-sensitive comparison. A value that matches several attachments
        // yields several entries, and unmatched values yield none.
        foreach (MiForms.Data data in k.Data)
        {
          // k.ParentForm must be set, because its Attachments list is searched once for every data
          // entry.
          foreach (AttachmentData attach in k.ParentForm.Attachments)
          {
            if (String.Compare(data.Value, attach.ID, StringComparison.Ordinal) == 0)
            {
              // One AudioData is made per matching attachment, and it takes the data entry's
              // timestamp as its date.
              AudioData a = new AudioData
              {
                AttachmentID                    = attach.ID,
                Date                            = Utils.DateToString((DateTime?)data.Timestamp),
                Length                          = Culture.DoubleToString(attach.Length)
              };
              audio.AudioData.Add(a);
            }
          }
        }

        //Web layout
        audio.WebLayout                         = new ExpandableTextFieldWebLayout();
        audio.WebLayout.AutoCapitalization      = msAudio.WebLayout.AutoCapitalization;
        audio.WebLayout.AutoCorrect             = msAudio.WebLayout.AutoCorrect;
        audio.WebLayout.AutoExpand              = msAudio.WebLayout.AutoExpand;
        audio.WebLayout.CaptionDisplay          = msAudio.WebLayout.CaptionDisplay;
        audio.WebLayout.DescriptionDisplay      = msAudio.WebLayout.DescriptionDisplay;
        audio.WebLayout.DisplayTextBox          = msAudio.WebLayout.DisplayTextBox;
        audio.WebLayout.WebDescription          = msAudio.WebLayout.WebDescription;
        audio.WebLayout.WebGroup                = msAudio.WebLayout.WebGroup;
      }
      return newField;
    }


    /// <summary>
    /// Only PDF overlay reports get their specific content. Any other report type keeps just its
    /// name, guid and generated content.
    /// </summary>
    private Report         LoadReport(MiForms.Report miReport)
    {
      Report newReport;

      // The subclass is built first, so that the common fields below apply to whichever object was
      // created.
      if (miReport is MiForms.PDFOverlayReport)
      {
        newReport                   = LoadPDFOverlayReport((MiForms.PDFOverlayReport)miReport);
      }
      else
      {
        newReport                   = new Report();
      }

      newReport.Name                = miReport.Name;
      newReport.Guid                = miReport.Guid;
      // GeneratedReportContent is the only report value that a non-create UpdateForm writes back,
      // matched by Guid.
      newReport.GeneratedReportContent  = miReport.GeneratedReportContent;

      return newReport;
    }


    /// <summary>
    /// Copies the PDF bytes, the report font and every page with its bindings into a JSON report.
    /// miReport.Font, Pages and each page's Bindings are used without null checks, while the
    /// reverse CreatePDFOverlayReport checks all three.
    /// </summary>
    private PDFOverlayReport
                           LoadPDFOverlayReport(MiForms.PDFOverlayReport miReport)
    {
      PDFOverlayReport pdfOverlayReport               = new PDFOverlayReport
      {
        PDFContents                                   = miReport.Contents,
        Font                                          = new PDFOverlayReportFontProperties
                                                        {
                                                          Family                = miReport.Font.Family,
                                                          Color                 = miReport.Font.Color,
                                                          Size                  = miReport.Font.Size,
                                                          Bold                  = miReport.Font.Bold,
                                                          Italic                = miReport.Font.Italic,
                                                          Underline             = miReport.Font.Underline,
                                                          Strike                = miReport.Font.Strike
                                                        },
        Pages                                         = new List<PDFOverlayReportPage>()
      };

      foreach (MiForms.PDFOverlayReportPage miPage in miReport.Pages)
      {
        // The page image, its size, Dpi and attachment are copied as they are.
        // TrimForSerialization may later clear Image.
        PDFOverlayReportPage jsonPage                 = new PDFOverlayReportPage
        {
          PageNumber                                  = miPage.PageNumber,
          Image                                       = miPage.Image,
          ImageWidth                                  = miPage.ImageWidth,
          ImageHeight                                 = miPage.ImageHeight,
          Dpi                                         = miPage.Dpi,
          ImageAttachment                             = miPage.ImageAttachment,
          Bindings                                    = new List<PDFOverlayReportBinding>()
        };

        foreach (MiForms.PDFOverlayReportBinding miBinding in miPage.Bindings)
        {
          // Bindings keep their order on the page.
          jsonPage.Bindings.Add(LoadPDFOverlayReportBinding(miBinding));
        }

        pdfOverlayReport.Pages.Add(jsonPage);
      }
      return pdfOverlayReport;
    }


    /// <summary>
    /// The binding subclass is chosen by runtime type. Image-annotation bindings add ImageNumber,
    /// and grid bindings add Row and Column.
    /// </summary>
    private PDFOverlayReportBinding
                           LoadPDFOverlayReportBinding(MiForms.PDFOverlayReportBinding miBinding)
    {
      PDFOverlayReportBinding jsonBinding;

      // Text and freeform bindings add no fields of their own; only their type is preserved.
      if (miBinding is MiForms.PDFOverlayReportTextBinding)
      {
        jsonBinding                                   = new PDFOverlayReportTextBinding();
      }
      else if (miBinding is MiForms.PDFOverlayReportFreeformBinding)
      {
        jsonBinding                                   = new PDFOverlayReportFreeformBinding();
      }
      else if (miBinding is MiForms.PDFOverlayReportImageAnnotationBinding)
      {
        MiForms.PDFOverlayReportImageAnnotationBinding miImageAnnotationBinding
                                                      = (MiForms.PDFOverlayReportImageAnnotationBinding) miBinding;
        jsonBinding                                   = new PDFOverlayReportImageAnnotationBinding
                                                        {
                                                          ImageNumber                     = miImageAnnotationBinding.ImageNumber
                                                        };
      }
      else if (miBinding is MiForms.PDFOverlayReportGridBinding)
      {
        MiForms.PDFOverlayReportGridBinding miGridBinding
                                                      = (MiForms.PDFOverlayReportGridBinding) miBinding;
        jsonBinding                                   = new PDFOverlayReportGridBinding
                                                        {
                                                          Row                             = miGridBinding.Row,
                                                          Column                          = miGridBinding.Column
                                                        };
      }
      else
      {
        // Bindings of any other kind keep only the shared fields set below.
        jsonBinding                                   = new PDFOverlayReportBinding();
      }

      // Position, size, value mapping, link and alignment are shared by every binding kind, so
      // they are copied after the subclass is chosen.
      jsonBinding.X                                   = miBinding.X;
      jsonBinding.Y                                   = miBinding.Y;
      jsonBinding.Height                              = miBinding.Height;
      jsonBinding.Width                               = miBinding.Width;
      jsonBinding.FieldGuid                           = miBinding.FieldGuid;
      jsonBinding.CompareValue                        = miBinding.CompareValue;
      jsonBinding.OutputValue                         = miBinding.OutputValue;
      jsonBinding.HyperlinkURL                        = miBinding.HyperlinkURL;
      jsonBinding.Align                               = miBinding.Align;
      jsonBinding.VAlign                              = miBinding.VAlign;

      // miBinding.Font must be non-null here. The reverse path in CreatePDFOverlayReportBinding
      // allows a null font.
      jsonBinding.Font                                = new PDFOverlayReportBindingFontProperties
                                                        {
                                                          Family                          = miBinding.Font.Family,
                                                          Color                           = miBinding.Font.Color,
                                                          Size                            = miBinding.Font.Size,
                                                          Bold                            = miBinding.Font.Bold,
                                                          Italic                          = miBinding.Font.Italic,
                                                          Underline                       = miBinding.Font.Underline,
                                                          Strike                          = miBinding.Font.Strike
                                                        };
      return jsonBinding;
    }


    /// <summary>
    /// Builds the known-type list that Serialize and Deserialize both use. Any JSON subclass that
    /// can appear in a list typed by its base class must be listed here, or the serializer cannot
    /// write or read it as that subclass.
    /// </summary>
    private static List<Type> GetTypes()
    {
      //Need to list all data contract objects manually or the serializer will not
      //serialize or deserialize properly.
      List<Type> types = new List<Type>
      {
        //fields
        typeof(CTextField),
        typeof(CTextBox),
        typeof(CheckboxGroup),
        typeof(Checkbox),
        typeof(Picklist),
        typeof(Hotspot),
        typeof(PageHotspot),
        typeof(SectionHotspot),
        typeof(ScriptHotspot),
        typeof(PenPropertiesHotspot),
        typeof(FormIDHotspot),
        typeof(FormIDPageHotspot),
        typeof(WebValidationHotspot),
        typeof(InkEdit),
        typeof(DynamicLabel),
        typeof(Freeform),
        typeof(Hidden),
        typeof(ImageAnnotation),
        typeof(FileAttachment),
        typeof(AudioAnnotation),
        typeof(GPS),
        typeof(Barcode),
        typeof(Grid),
        typeof(Region),
        typeof(WebResource),
        typeof(SaveHotspot),
        typeof(FinishHotspot),

        //Data Paths
        typeof(DataPath),
        typeof(DataMap),
        typeof(ImageMap),
        typeof(CDISC_ODMDataPath),
        typeof(CSVDataPath),
        typeof(ImageDataPath),
        typeof(InkMLDataPath),
        typeof(MSJetDataPath),
        typeof(ODBCDataPath),
        typeof(PDFDataPath),

        //Reports
        typeof(TalroVel.MiForms.JSON.PDFOverlayReport),
        typeof(TalroVel.MiForms.JSON.PDFOverlayReportPage),
        typeof(TalroVel.MiForms.JSON.PDFOverlayReportBinding),
        typeof(TalroVel.MiForms.JSON.PDFOverlayReportBindingFontProperties),
        typeof(TalroVel.MiForms.JSON.PDFOverlayReportFontProperties),
        typeof(TalroVel.MiForms.JSON.PDFOverlayReportFreeformBinding),
        typeof(TalroVel.MiForms.JSON.PDFOverlayReportGridBinding),
        typeof(TalroVel.MiForms.JSON.PDFOverlayReportImageAnnotationBinding),
        typeof(TalroVel.MiForms.JSON.PDFOverlayReportTextBinding),
        typeof(TalroVel.MiForms.JSON.Report),

        //Script
        typeof(ScriptLog),
        typeof(ScriptReference),
        typeof(ScriptServer),

        //Data Paths
        typeof(SendToServerDataPath),
        typeof(SessionExportDataPath),
        typeof(SQLDataPath),
        typeof(WorkplaceFormsDataPath),
        typeof(XMLDataPath),
        typeof(XPathDataPath),

        //SessionData
        typeof(SessionData),
        typeof(Credentials),
        typeof(DeviceState),
        typeof(Data),
        typeof(InkData),

        //Subform
        typeof(SubformTemplate),
        typeof(SubformSession),

        //MapField
        typeof(MapField),
      };
      // Types that validation rules need are appended, so that rule subclasses in Rules serialize
      // with their concrete type.
      foreach (var r in TalroVel.MiForms.Validation.ValidationRule.GetExtraTypes())
      {
        types.Add(r);
      }
      // A new list is returned on every call, so each serializer gets its own copy.
      return types;
    }


    /// <summary>
    /// In MiApps_Client mode this removes the validation rules, the server script and
    /// the pdf report contents from the form to save app size.
    /// </summary>
    public void            TrimForSerialization(JSONType type)
    {
      switch (type)
      {
        case JSONType.MiApps_Client:
        {
          // This removes rule definitions, PDF bytes, page images and the server script. A trimmed
          // form passed to CreateForm therefore produces no rules, no report PDFs and no server
          // script.
          Rules                           = null;

          // Reports is iterated without a null check. LoadForm always sets it to a list.
          foreach (var report in Reports)
          {
            // Only PDF overlay reports carry bytes to remove, and other reports are left as they
            // are.
            PDFOverlayReport pdfReport    = report as PDFOverlayReport;
            if (pdfReport != null)
            {
              pdfReport.PDFContents       = null;
              foreach (var page in pdfReport.Pages)
              {
                // The page images are cleared, but bindings and page sizes stay, so the report
                // layout still reaches the client.
                page.Image                = null;
              }
            }
          }

          ScriptServer = null;
        }
        // Other JSON types leave the form untouched.
        break;
      }
    }


    /// <summary>
    /// Will serialize an instance of the form to a string.
    /// </summary>
    public string          Serialize()
    {
      // The stream is disposed when the using block ends, after ToArray has already copied the
      // bytes out.
      using (MemoryStream ms = new MemoryStream())
      {
        // With type information always emitted, each object carries a "__type" entry. Deserialize
        // needs that entry together with the same known-type list to rebuild subclasses such as
        // CTextField instead of a plain Field.
        DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings
        {
          EmitTypeInformation         = System.Runtime.Serialization.EmitTypeInformation.Always,
          KnownTypes                  = GetTypes()
        };
        // The root contract is Form, so the whole object graph under this instance is written as
        // one JSON object.
        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(Form),settings);
        serializer.WriteObject(ms, this);
        // The JSON is written as UTF-8 and decoded with the same encoding.
        return Encoding.UTF8.GetString(ms.ToArray());
      }
    }


    /// <summary>
    /// Will make a form instance from the JSON string.
    /// </summary>
    public static Form     Deserialize(string jsonForm)
    {
      // The known-type list must match the one Serialize uses, or subclass objects fail to
      // deserialize.
      DataContractJsonSerializer serializer   = new DataContractJsonSerializer(typeof(Form),GetTypes());
      // The text is encoded as UTF-8, matching what Serialize produced.
      using (MemoryStream ms                  = new MemoryStream(Encoding.UTF8.GetBytes(jsonForm)))
      {
        // A new Form is returned, and no existing instance is changed.
        Form form                             = (Form)serializer.ReadObject(ms);
        return form;
      }
    }


    /// <summary>
    /// Builds a desktop ink entry from JSON, adding the offset to every point. Pass the control
    /// position for field ink and a zero point for image ink.
    /// </summary>
    MiForms.InkData        UpdateInkData(InkData inkData, MiForms.Point inkOffset)
    {
      // A missing ink timestamp falls back to DateTime.Now. The stroke timestamps below have no
      // such fallback and are cast from Utils.StringToDate directly.
      MiForms.InkData d        = new MiForms.InkData
      {
        Timestamp     = (inkData.Timestamp == null) ? DateTime.Now : (DateTime)Utils.StringToDate(inkData.Timestamp),
        Type          = inkData.Type,
        User          = inkData.User
      };

      // inkData.Strokes and each stroke's Points are iterated without null checks.
      foreach (Stroke stroke in inkData.Strokes)
      {
        // Dividing the width by 0.05 undoes the export scaling, so 3.0 becomes 60.
        // TransparencyFromOpacity turns the 0-to-1 opacity back into the transparency that
        // HandleStrokes put into the alpha channel.
        MiForms.Stroke s      = new MiForms.Stroke
        {
          Color         = Utils.ColorFromHex(stroke.Color),
          Width         = stroke.Width / dStrokeWidthConversionFactor,
          Transparency  = (uint)Utils.TransparencyFromOpacity(stroke.Opacity),
          Deleted       = stroke.Deleted,
          DeletingUser  = stroke.DeletedUser,
          Timestamp     = (DateTime)Utils.StringToDate(stroke.Timestamp),
          Points        = new System.Collections.ArrayList()
        };
        // DeletedDate is only set when present; otherwise the desktop stroke keeps its default.
        if (stroke.DeletedDate != null)
        {
          s.DeletedDate = (DateTime)Utils.StringToDate(stroke.DeletedDate);
        }
        foreach (Point p in stroke.Points)
        {
          // Adding the offset reverses HandleStrokes. A stored (2, 3) with offset (10, 5) gives
          // (12, 8), up to the four-decimal rounding made on export.
          MiForms.Point point = new MiForms.Point
          {
            X               = p.X + inkOffset.X,
            Y               = p.Y + inkOffset.Y,
            Pressure        = p.Pressure
          };
          s.Points.Add(point);
        }
        // Strokes are added in JSON order through the writable Strokes_RW list.
        d.Strokes_RW.Add(s);
      }

      return d;
    }


    /// <summary>
    /// Replaces a control's ink with the ink from its JSON field, shifting points back by the
    /// control's Position as it is when this runs. UpdateForm calls it for checkbox groups and
    /// their boxes, for text boxes, for freeforms and for fields with no type branch.
    /// </summary>
    void                   UpdateInkData(FormControl miField, Field jsonField)
    {
      // Existing ink is always discarded first. A null InkData list leaves the control with no
      // ink.
      miField.InkData_RW.Clear();
      if (jsonField.InkData != null)
      {
        foreach (InkData inkData in jsonField.InkData)
        {
          // Each JSON entry becomes a new desktop entry, in JSON order.
          MiForms.InkData d                     = UpdateInkData(inkData, miField.Position);
          miField.InkData_RW.Add(d);
        }
      }
    }


    /// <summary>
    /// Rebuilds a control's data history from JSON. If the JSON collection ends with the current
    /// Value, the whole collection is copied. Otherwise a single new entry holding Value is
    /// recorded.
    /// </summary>
    void                   UpdateData(FormControl miField, Field jsonField, bool updateFromCreate)
    {
      // Cleared before Value is compared below, so that comparison sees the control's value after
      // the clear.
      miField.Data_RW.Clear();
      // For example, with DataCollection values ["a","b"] and Value "b", the else branch copies
      // both entries. With Value "c", or with no collection, one entry "c" is recorded, provided
      // the control's value is not already "c".
      if (jsonField.DataCollection == null 
          || jsonField.DataCollection.Count == 0
          || jsonField.Value != jsonField.DataCollection[jsonField.DataCollection.Count - 1].Value)
      {
        // No entry is added when Value is null or equals the control's current value.
        if (jsonField.Value != null && miField.Value != jsonField.Value)
        {
          string user                             = String.Empty;
          // The entry is attributed to the user of the latest session entry, or to an empty user
          // when there are no sessions.
          if (miField.ParentForm.SessionData.Count > 0)
          {
            // latestSession.Credentials is read without a null check.
            MiForms.SessionData latestSession     = (MiForms.SessionData)miField.ParentForm.SessionData[miField.ParentForm.SessionData.Count - 1];
            user                                  = latestSession.Credentials.Username;
          }
          MiForms.Data d                          = new MiForms.Data
          {
            Timestamp     = DateTime.Now,
            User          = user,
            Value         = jsonField.Value,
            Parent        = miField,
            ParentForm    = miField.ParentForm
          };
          // Values written while creating a form count as preloaded. Later updates count as
          // keyboard entry.
          if (updateFromCreate)
          {
            d.EntryMode = DataEntryMode.Preload;
          }
          else
          {
            d.EntryMode = DataEntryMode.Keyboard;
          }
          miField.Data_RW.Add(d);
        }

      }
      else
      {
        // Value is not applied on its own here; it arrives as the last copied entry.
        foreach (Data data in jsonField.DataCollection)
        {
          // Each timestamp is parsed and cast to DateTime, so every entry must carry a date.
          // EntryMode, confidence, engine and tag are restored as exported.
          MiForms.Data d                          = new MiForms.Data
          {
            EntryMode                             = data.EntryMode,
            RecoConfidence                        = data.RecoConfidence,
            RecoEngine                            = data.RecoEngine,
            Tag                                   = data.Tag,
            Timestamp                             = (DateTime)Utils.StringToDate(data.Timestamp),
            User                                  = data.User,
            Value                                 = data.Value,
            Parent                                = miField,
            ParentForm                            = miField.ParentForm
          };
          miField.Data_RW.Add(d);
        }
      }
    }


    /// <summary>
    /// Replaces all session entries with the JSON ones. Credentials and DeviceState must be present
    /// on every JSON entry.
    /// </summary>
    void                   UpdateSessionData(MiForms.Form miForm)
    {
      miForm.SessionData_RW.Clear();
      if (this.SessionData != null)
      {
        foreach (SessionData sessionData in this.SessionData)
        {
          // NumRetries and TotalMemory are cast back to uint, reversing the int casts made on
          // export.
          MiForms.SessionData s = new MiForms.SessionData
          {
            SessionID                       = sessionData.SessionID,
            ServerSessionID                 = sessionData.ServerSessionID,
            ParentSessionID                 = sessionData.ParentSessionID,
            NumRetries                      = (uint)sessionData.NumRetries,
            Sync                            = sessionData.Sync,
            Credentials_RW                  = new MiForms.Credentials
            {
              CustomerID                    = sessionData.Credentials.CustomerID,
              Username                      = sessionData.Credentials.Username,
              FirstName                     = sessionData.Credentials.FirstName,
              MiddleName                    = sessionData.Credentials.MiddleName,
              LastName                      = sessionData.Credentials.LastName,
              Email                         = sessionData.Credentials.Email,
              PasswordHash                  = sessionData.Credentials.PasswordHash,
              DeviceID                      = sessionData.Credentials.DeviceID
            },
            DeviceState                     = new MiForms.DeviceState
            {
              PadDeviceID                   = sessionData.DeviceState.PadDeviceID,
              OS                            = sessionData.DeviceState.OS,
              OSVersion                     = sessionData.DeviceState.OSVersion,
              MiFormsVersion                = sessionData.DeviceState.MiFormsVersion,
              TotalMemory                   = (uint)sessionData.DeviceState.TotalMemory,
              FreeMemory                    = sessionData.DeviceState.FreeMemory,
              BatteryLevel                  = sessionData.DeviceState.BatteryLevel
            }
          };
          // Empty or missing times leave the desktop defaults in place instead of failing to
          // parse.
          if (!string.IsNullOrEmpty(sessionData.StartTime))
          {
            s.StartTime_RW                  = (DateTime)Utils.StringToDate(sessionData.StartTime);
          }
          if (!string.IsNullOrEmpty(sessionData.EndTime))
          {
            s.EndTime_RW                    = (DateTime)Utils.StringToDate(sessionData.EndTime);
          }
          if (!string.IsNullOrEmpty(sessionData.TransmitTime))
          {
            s.TransmitTime                  = (DateTime)Utils.StringToDate(sessionData.TransmitTime);
          }
          miForm.SessionData_RW.Add(s);
        }

      }
    }


    /// <summary>
    /// Combines the four flags into one FontStyle. All false gives Regular.
    /// </summary>
    FontStyle              GetFontStyle(bool bold, bool italic, bool underline, bool strikeOut)
    {
      // FontStyle.Regular is 0, so OR-ing flags onto it leaves only the chosen ones. For example,
      // bold plus underline gives Bold | Underline.
      FontStyle style = FontStyle.Regular;
      if (bold)
      {
        style |= FontStyle.Bold;
      }
      if (italic)
      {
        style |= FontStyle.Italic;
      }
      if (underline)
      {
        style |= FontStyle.Underline;
      }
      if (strikeOut)
      {
        style |= FontStyle.Strikeout;
      }
      return style;
    }


    /// <summary>
    /// Copies the properties shared by all controls. Nothing happens if either argument is null.
    /// </summary>
    void                   UpdateStandardAttributes(FormControl fControl, Field jField)
    {
      if (fControl != null && jField != null)
      {
        fControl.Caption             = jField.Caption;
        fControl.DataType            = jField.DataType;
        fControl.ShouldExportData    = jField.ShouldExportData;
        fControl.Description         = jField.Description;
        // Without JSON geometry, the control falls back to a 1×1 grid cell at row 1, column 1,
        // sized and placed from its own Position and Size.
        fControl.Geometry            = new MiForms.Geometry
                                            {
                                              Column = (jField.Geometry != null) ? jField.Geometry.Column : 1,
                                              ColumnWidth = (jField.Geometry != null) ? jField.Geometry.ColumnWidth : 1,
                                              Height = (jField.Geometry != null) ? jField.Geometry.Height: fControl.Size.Height,
                                              Row = (jField.Geometry != null) ? jField.Geometry.Row : 1,
                                              RowHeight = (jField.Geometry != null) ? jField.Geometry.RowHeight : 1,
                                              X = (jField.Geometry != null) ? jField.Geometry.X :fControl.Position.X,
                                              Y = (jField.Geometry != null) ? jField.Geometry.Y :fControl.Position.Y,
                                              Width = (jField.Geometry != null) ? jField.Geometry.Width :fControl.Size.Width,
                                              Parent      = fControl,
                                              ParentForm  = fControl.ParentForm
                                            };
        fControl.Highlight           = jField.Highlight;
        // Null highlight colors keep the control's current colors.
        if (jField.HighlightBorderColor != null)
        {
          fControl.HighlightRectangleColor = Utils.SystemColorFromHex(jField.HighlightBorderColor);
        }
        if (jField.HighlightColor != null)
        {
          fControl.HighlightColor = Utils.SystemColorFromHex(jField.HighlightColor);
        }

        fControl.KeepAuditTrail      = jField.KeepAuditTrail;
        fControl.Locked              = jField.Locked;
        // Name was already used to find this control, so for a match it is set to the same value.
        // Guid and SourceField are taken from the JSON as given.
        fControl.Name                = jField.Name;
        fControl.Guid                = jField.Guid;
        fControl.SourceField         = jField.SourceField;
        fControl.Required            = jField.Required;
        fControl.NoTrim              = jField.NoTrim;
        // Only positive tab orders are applied. 0 and the -1 written by LoadForm leave the
        // existing tab order unchanged.
        if (jField.TabOrder > 0)
        {
          fControl.TabOrder            = (uint)jField.TabOrder;
        }

        // The binding id and field are written even when null, so a JSON field without a binding
        // clears the control's binding.
        fControl.DataResourceBindingId    = jField.DataResourceBindingId;
        fControl.DataResourceBindingField = jField.DataResourceBindingField;
      }
    }


    /// <summary>
    /// will update the MiForms.Form from the JSON version of the form.
    /// </summary>
    public void            UpdateForm(MiForms.Form miForm, bool updateFromCreate)
    {
      //Session data
      UpdateSessionData(miForm);

      //Sections, data resources and email exports
      miForm.Sections.Clear();
      // Sections, data resources, email exports and the image library are replaced as a whole; a
      // null list leaves them empty.
      if (this.Sections != null)
      {
        // The desktop section list was cleared just above, so sections are rebuilt from the JSON
        // in order.
        foreach (Section section in this.Sections)
        {
          MiForms.Section s                       = new MiForms.Section
          {
            Name                                  = section.Name,
            Hidden                                = section.Hidden
          };
          miForm.Sections.Add(s);
        }
      }

      //Data resources
      miForm.DataResources.Clear();
      if (this.DataResources != null)
      {
        foreach (var dataResource in this.DataResources)
        {
          var msDr = new MiForms.DataResource
          {
            Name = dataResource.Name
          };

          // Each level checks its own list for null, so a resource without entities, or an entity
          // without bindings, is still added.
          if (dataResource.Entities != null)
          {
            foreach (var dataResourceEntity in dataResource.Entities)
            {
              var msDrEntity = new MiForms.DataResourceEntity
              {
                Name = dataResourceEntity.Name
              };

              if (dataResourceEntity.Bindings != null)
              {
                foreach (var dataResourceBinding in dataResourceEntity.Bindings)
                {
                  var msDrBinding = new MiForms.DataResourceBinding
                  {
                    Id = dataResourceBinding.Id,
                    Type = dataResourceBinding.Type
                  };
                  msDrEntity.Bindings.Add(msDrBinding);
                }
              }
              msDr.Entities.Add(msDrEntity);
            }
          }
          miForm.DataResources.Add(msDr);
        }
      }

      //Email exports
      miForm.EmailExports.Clear();
      if (this.EmailExports != null)
      {
        foreach (var emailExport in this.EmailExports)
        {
          // TargetDate takes the parsed result as it is, without the DateTime cast used for other
          // dates.
          var export = new MiForms.EmailExport
          {
            To = emailExport.To,
            CC = emailExport.CC,
            Subject = emailExport.Subject,
            Body = emailExport.Body,
            TargetDate = Utils.StringToDate(emailExport.TargetDate)
          };

          if (emailExport.Attachments != null)
          {
            foreach (var emailExportAttachment in emailExport.Attachments)
            {
              var att = new MiForms.EmailExportAttachment
              {
                DataPathName = emailExportAttachment.DataPathName
              };
              export.Attachments.Add(att);
            }
          }
          miForm.EmailExports.Add(export);
        }
      }

      // A create rebuilds the report and rule definitions from JSON. A plain update keeps the
      // form's own definitions.
      if (updateFromCreate)
      {
        miForm.Reports.Clear();
        CreateReports(miForm);
        miForm.ValidationRules.Clear();
        CreateValidationRules(miForm);
      }
      else
      {
        //Reports
        if (this.Reports != null)
        {
          foreach (Report report in this.Reports)
          {
            // Reports are matched by Guid. Reports in the JSON that are not on the form are
            // ignored, and the form's report definitions are not changed.
            MiForms.Report match                      = miForm.Reports.Where(r => r.Guid == report.Guid)
                                                                      .FirstOrDefault();
            if (match != null)
            {
              match.GeneratedReportContent            = report.GeneratedReportContent;
            }
          }
        }
      }

      //The Image Library
      miForm.ImageLibrary.Clear();
      if (this.ImageLibrary != null)
      {
        foreach (ImageLibraryItem item in this.ImageLibrary)
        {
          MiForms.ImageLibraryItem newItem        = new MiForms.ImageLibraryItem
          {
            Guid                                  = item.Guid,
            Content                               = item.Content
          };
          miForm.ImageLibrary.Add(newItem);
        }
      }

      //Pages
      if (this.Pages != null)
      {
        // Page properties are set only by CreateFormPage. This loop visits pages only to reach
        // their fields.
        foreach (Page page in this.Pages)
        {
          foreach (Field field in page.Fields)
          {
            // Controls are matched by name across the whole form. JSON fields whose name is not
            // found are skipped.
            FormControl control                     = miForm.GetFormControlByName(field.Name);
            if (control != null)
            {
              // Common properties are applied before the type block, so every control, whatever
              // its type, gets geometry, highlight, tab order and binding.
              UpdateStandardAttributes(control, field);
              
              if (field is CheckboxGroup)
              {
                CheckboxGroup grp                   = (CheckboxGroup) field;
                // The casts assume that the named desktop control has the class matching the JSON
                // field. A mismatch throws InvalidCastException.
                MiForms.CheckboxGroup msGrp         = (MiForms.CheckboxGroup)control;
                msGrp.MutuallyExclusive             = grp.Mutex;
                msGrp.ColumnCount                   = grp.ColumnCount;
                msGrp.FillDirection                 = (MiForms.CheckboxGroup.FillDirectionValue)grp.FillDirection;
                // The JSON WebLayout object is assigned to the control directly.
                msGrp.WebLayout = grp.WebLayout;
                foreach (Checkbox boxImpl in grp.Boxes)
                {
                  // Checkboxes are looked up by name as well, so box names must be unique on the
                  // form.
                  MiForms.Checkbox box              = (MiForms.Checkbox)miForm.GetFormControlByName(boxImpl.Name);
                  UpdateStandardAttributes(box, boxImpl);
                  box.DesignValue                   = boxImpl.DesignValue;
                  UpdateStandardAttributes(box, boxImpl);
                  // Each checkbox gets its own data history and ink, in the JSON box order.
                  UpdateData(box,boxImpl, updateFromCreate);
                  UpdateInkData(box,boxImpl);
                }
                // The group's own data and ink are updated after all of its boxes.
                UpdateData(control,field, updateFromCreate);
                UpdateInkData(control, field);
              }
              else if (field is CTextField)
              {
                CTextField txtField                 = (CTextField)field;
                MiForms.CTextField msTxtField       = (MiForms.CTextField)control;
                msTxtField.AppendCurrencySymbol     = txtField.AppendCurrencySymbol;
                msTxtField.Template                 = txtField.Template;
                msTxtField.DateTimeFormat           = txtField.DateTimeFormat;
                msTxtField.DecimalPlaces            = (uint)txtField.DecimalPlaces;
                msTxtField.CoercionThreshold        = txtField.CoercionThreshold;
                msTxtField.CurrencySymbol           = txtField.CurrencySymbol;
                msTxtField.AppendCurrencySymbol     = txtField.AppendCurrencySymbol;
                msTxtField.DecimalSymbol            = txtField.DecimalSymbol;
                msTxtField.DigitSeparator           = txtField.DigitSeparator;
                msTxtField.WebLayout                = txtField.WebLayout;
                msTxtField.CalenderType             = (CalendarType)txtField.CalendarType;
                msTxtField.FormatType               = (CTextFieldFormat)txtField.FormatType;
                int seqNumber                       = 0;
                foreach (CTextBox boxImpl in txtField.Boxes)
                {
                  // Sequence numbers start at 1 and follow the JSON box order.
                  seqNumber++;
                  // The box is looked up by name across the whole form and cast to
                  // MiForms.CTextBox, so each JSON box name must name a text box.
                  MiForms.CTextBox box              = (MiForms.CTextBox) miForm.GetFormControlByName(boxImpl.Name);
                  UpdateStandardAttributes(box, boxImpl);
                  // A null or unknown type name gives Undefined. The charset set next then decides
                  // the input type on the next export.
                  box.Type                          = CTextTypeFromString(boxImpl.Type);
                  box.SequenceNumber                = (uint)seqNumber;
                  box.CustomCharset                 = boxImpl.Charset;
                  UpdateStandardAttributes(box, boxImpl);
                  UpdateData(box, boxImpl, updateFromCreate);
                  UpdateInkData(box, boxImpl);
                }
                // Character specs are rebuilt only after every box has its new type and charset,
                // because they derive from the template and the boxes.
                msTxtField.ResetBoxSpecs();
                msTxtField.ParseTemplateToCharspecs();
                msTxtField.CreateCharSpecs();
                // The text field's own data is updated after its char specs, but its ink is not
                // touched.
                UpdateData(control,field, updateFromCreate);
              }
              else if (field is Grid)
              {
                MiForms.Grid msGrid                 = (MiForms.Grid)control;
                Grid grid                           = (Grid)field;

                msGrid.WebLayout                    = grid.WebLayout;
                msGrid.DescriptiveColumn            = grid.DescriptiveColumn;
                // A new GridProperties object replaces the old one. Column properties start empty
                // and are re-added below. Every color except the two alt-row colors must be
                // present in the JSON.
                msGrid.Properties                   = new MiForms.GridProperties
                                                      {
                                                        AllowAdd                = grid.Properties.AllowAdd,
                                                        AllowDelete             = grid.Properties.AllowDelete,
                                                        BackgroundColor         = Utils.ColorFromHex(grid.Properties.BackgroundColor).ToSystemColor(),
                                                        Editable                = grid.Properties.Editable,
                                                        SelectedRowBackgroundColor= Utils.ColorFromHex(grid.Properties.SelectedRowBackgroundColor).ToSystemColor(),
                                                        Sortable                = grid.Properties.Sortable,
                                                        RowBackgroundColor      = Utils.ColorFromHex(grid.Properties.RowBackgroundColor).ToSystemColor(),
                                                        RowFontBold             = grid.Properties.RowFontBold,
                                                        RowFontFace             = grid.Properties.RowFontFace,
                                                        RowFontItalic           = grid.Properties.RowFontItalic,
                                                        RowFontSize             = grid.Properties.RowFontSize,
                                                        RowTextColor            = Utils.ColorFromHex(grid.Properties.RowTextColor).ToSystemColor(),
                                                        UseAltRows              = grid.Properties.UseAltRows,
                                                        AltRowFontBold          = grid.Properties.AltRowFontBold,
                                                        AltRowFontFace          = grid.Properties.AltRowFontFace,
                                                        AltRowFontItalic        = grid.Properties.AltRowFontItalic,
                                                        AltRowFontSize          = grid.Properties.AltRowFontSize,
                                                        ViewType                = grid.Properties.ViewType,
                                                        InlineHeight            = grid.Properties.InlineHeight,
                                                        PageSize                = grid.Properties.PageSize,
                                                        Parent                  = msGrid,
                                                        ParentForm              = msGrid.ParentForm
                                                      };
                // The alt-row colours are the only grid colours checked for null. Without them,
                // the new properties keep their defaults.
                if (grid.Properties.AltRowBackgroundColor != null)
                {
                  msGrid.Properties.AltRowBackgroundColor   = Utils.ColorFromHex(grid.Properties.AltRowBackgroundColor).ToSystemColor();
                }
                if (grid.Properties.AltRowTextColor != null)
                {
                  msGrid.Properties.AltRowTextColor         = Utils.ColorFromHex(grid.Properties.AltRowTextColor).ToSystemColor();
                }
                if (grid.Properties.ColumnProperties != null)
                {
                  foreach (GridColumnProperty properties in grid.Properties.ColumnProperties)
                  {
                    // properties.Width must be non-null. Width.Type must equal "Pixels" exactly to
                    // give a pixel width; any other string, null included, gives Percent.
                    MiForms.GridColumnProperty cProperty = new MiForms.GridColumnProperty
                                                           {
                                                             Name                      = properties.Name,
                                                             Visible                   = properties.Visible,
                                                             Width                     = new MiForms.GridWidth
                                                                                         {
                                                                                           Automatic    = properties.Width.Automatic,
                                                                                           WidthType    = properties.Width.Type == "Pixels" ? GridWidthType.Pixels : GridWidthType.Percent,
                                                                                           Width        = properties.Width.Width
                                                                                         },
                                                             HeaderTextColor           = Utils.ColorFromHex(properties.HeaderTextColor).ToSystemColor(),
                                                             HeaderFontFace            = properties.HeaderFontFace,
                                                             HeaderFontSize            = properties.HeaderFontSize,
                                                             HeaderFontBold            = properties.HeaderFontBold,
                                                             HeaderFontItalic          = properties.HeaderFontItalic,
                                                             BackgroundColor           = Utils.ColorFromHex(properties.BackgroundColor).ToSystemColor(),
                                                             Editable                  = properties.Editable,
                                                             Wrap                      = properties.Wrap,
                                                             ImageWidth                = properties.ImageWidth,
                                                             ImageHeight               = properties.ImageHeight,
                                                             DataType                  = properties.DataType,
                                                             UseImageLibrary           = properties.UseImageLibrary
                                                           };
                    // Unknown column type names fall back to Text.
                    switch (properties.Type)
                    {
                      case "Checkbox"                       : cProperty.Type = GridColumnType.Checkbox; break;
                      case "Picklist"                       : cProperty.Type = GridColumnType.Picklist; break;
                      case "Image"                          : cProperty.Type = GridColumnType.Image; break;
                      default                               : cProperty.Type = GridColumnType.Text; break;
                    }
                    // PicklistItems must be non-null on every column, since it is iterated without
                    // a check.
                    foreach (string i in properties.PicklistItems)
                    {
                      cProperty.PicklistItems.Add(i);
                    }

                    //Add to msGrid
                    msGrid.Properties.ColumnPropertiesRW.Add(cProperty);
                  }
                }
                // The grid data is cleared before the new table is assigned. With no JSON data,
                // the grid is left empty.
                msGrid.Data_RW.Clear();
                if (grid.Data != null)
                {
                  // Columns are created from names only, so each has DataColumn's default string
                  // type, which fits the text cells that LoadForm exported.
                  DataTable dt                      = new DataTable();
                  foreach (string s in grid.Data.Columns)
                  {
                    DataColumn col                  = new DataColumn(s);
                    dt.Columns.Add(col);
                  }
                  foreach (List<String> l in grid.Data.Rows)
                  {
                    DataRow r                       = dt.NewRow();
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                      // Short rows leave the remaining cells null, and cells beyond the column
                      // count are dropped. For example, with 3 columns the row ["a"] gives a,
                      // null, null.
                      if (i < l.Count)
                      {
                        // The cell receives the string as it is; no conversion is attempted.
                        r[i]                        = l[i];
                      }
                    }
                    dt.Rows.Add(r);
                  }
                  msGrid.RawValue                   = dt;
                  // Assigning RawValue is expected to create the first data entry, which is then
                  // marked as preloaded during creation.
                  if (updateFromCreate)
                  {
                    ((MiForms.Data)msGrid.Data[0]).EntryMode = DataEntryMode.Preload;
                  }
                }

                // The selected row is applied after the table, whether or not the JSON had grid
                // data.
                msGrid.SelectedRowIndex             = grid.SelectedRowIndex;
              }
              else if (field is Picklist)
              {
                Picklist jsonPicklist               = (Picklist)field;
                MiForms.Picklist msPicklist         = (MiForms.Picklist)control;
                // The font is only replaced when a face and a positive size are given, so a
                // partial JSON font keeps the existing one.
                if (jsonPicklist.FontFace != null && jsonPicklist.FontSize > 0.0)
                {
                  msPicklist.Font                   = new System.Drawing.Font(jsonPicklist.FontFace,
                                                                              (float)jsonPicklist.FontSize,
                                                                              GetFontStyle(jsonPicklist.FontBold,
                                                                                           jsonPicklist.FontItalic,
                                                                                           jsonPicklist.FontUnderline,
                                                                                           jsonPicklist.FontStrike));
                }
                msPicklist.TTL                      = (uint)jsonPicklist.TTL;
                msPicklist.KeepAlive                = jsonPicklist.KeepAlive;
                // All previous data paths are removed first. The picklist ends up with exactly the
                // JSON paths, or with the chain path below.
                msPicklist.ClearDataPaths();
                if (jsonPicklist.DataPaths != null)
                {
                  foreach (DataPath dp in jsonPicklist.DataPaths)
                  {
                    // CreateDatapath sets the form as parent, and the next line makes the picklist
                    // the parent instead.
                    MiForms.DataPath d              = CreateDatapath(miForm, dp);
                    d.Parent                        = msPicklist;
                    msPicklist.AddDataPath(d);
                  }
                }
                if (jsonPicklist.BackColor != null)
                {
                  msPicklist.BackColor              = Utils.ColorFromHex(jsonPicklist.BackColor).ToSystemColor();
                }
                if (jsonPicklist.ForeColor != null)
                {
                  msPicklist.ForeColor              = Utils.ColorFromHex(jsonPicklist.ForeColor).ToSystemColor();
                }

                msPicklist.WebLayout                = jsonPicklist.WebLayout;
                msPicklist.EnableFreeText           = jsonPicklist.EnableFreeText;
                msPicklist.EnableFilter             = jsonPicklist.EnableFilter;
                msPicklist.FilterStrategy           = jsonPicklist.FilterStrategy;

                // For example, a Chain of ["Code","Name"] with no data paths gives one CSV path
                // whose maps are 0: Code and 1: Name.
                if (jsonPicklist.Chain != null && (jsonPicklist.DataPaths == null || jsonPicklist.DataPaths.Count == 0))
                {
                  // The chain becomes one server-scoped CSV data path named "Picklist Source".
                  // Each chain entry is a map whose MiField and CustField are both the entry, with
                  // zero-based SeqNumber.
                  MiForms.CSVDataPath dataPath      = new MiForms.CSVDataPath(new MiForms.DataPath()) 
                                                      {
                                                        Name  = "Picklist Source",
                                                        Scope = DataPathScope.Server,
                                                        Type  = DataPathType.CSV 
                                                      };

                  for (int i = 0; i < jsonPicklist.Chain.Count; i++)
                  {
                    MiForms.DataMap map             = new MiForms.DataMap
                                                      {
                                                        SeqNumber = (uint)i,
                                                        MiField = jsonPicklist.Chain[i],
                                                        CustField = jsonPicklist.Chain[i]
                                                      };
                    dataPath.AddDataMap(map);
                  }
                  msPicklist.AddDataPath(dataPath);
                }

                // The JSON items replace all existing value tuples.
                msPicklist.ValueTuples_RW.Clear();
                if (jsonPicklist.Items != null)
                {
                  // For example, the item ["2","a","b"] is added back as the tuple ("a","b"). An
                  // item that holds only its index adds an empty tuple.
                  for (int i = 0; i < jsonPicklist.Items.Count; i++)
                  {
                    System.Collections.ArrayList arr= new System.Collections.ArrayList();
                    // Starts at 1 to skip the index element that LoadForm puts first in each item.
                    for (int j = 1; j < jsonPicklist.Items[i].Count; j++)
                    {
                      arr.Add(jsonPicklist.Items[i][j]);
                    }
                    // AddItem receives the tuples in JSON order, so the rows keep the order of
                    // their exported indexes.
                    msPicklist.AddItem(arr);
                  }
                }
                UpdateData(control, field, updateFromCreate);
              }
              else if (field is InkEdit)
              {
                InkEdit jsonInkEdit                 = (InkEdit)field;
                MiForms.InkEdit miInkEdit           = (MiForms.InkEdit)control;
                if (jsonInkEdit.BackColor != null)
                {
                  miInkEdit.BackColor               = Utils.ColorFromHex(jsonInkEdit.BackColor).ToSystemColor();
                }
                if (jsonInkEdit.FontFace != null && jsonInkEdit.FontSize > 0.0)
                {
                  miInkEdit.Font                    = new System.Drawing.Font(jsonInkEdit.FontFace, 
                                                                              (float)jsonInkEdit.FontSize,
                                                                              GetFontStyle(jsonInkEdit.FontBold,
                                                                                           jsonInkEdit.FontItalic,
                                                                                           jsonInkEdit.FontUnderline,
                                                                                           jsonInkEdit.FontStrike));
                }
                if (jsonInkEdit.ForeColor != null)
                {
                  miInkEdit.ForeColor               = Utils.ColorFromHex(jsonInkEdit.ForeColor).ToSystemColor();
                }
                miInkEdit.InkEnabled                = jsonInkEdit.InkEnabled;
                miInkEdit.Lexicon                   = jsonInkEdit.Lexicon;
                // The JSON SingleLine value goes back to the desktop property spelled SingeLine.
                miInkEdit.SingeLine                 = jsonInkEdit.SingleLine;

                miInkEdit.WebLayout = jsonInkEdit.WebLayout;
                UpdateData(control, field, updateFromCreate);
              }
              else if (field is Freeform)
              {
                Freeform jsonFreeform       = (Freeform)field;
                MiForms.Freeform freeform   = (MiForms.Freeform)control;
                freeform.AutoRecognize      = jsonFreeform.AutoRecognize;
                freeform.CustomLexiconName  = jsonFreeform.CustomLexiconName;
                freeform.Lexicon            = jsonFreeform.Lexicon;
                if (jsonFreeform.FontFace != null && jsonFreeform.FontSize > 0.0)
                {
                  freeform.RenderFont       = new System.Drawing.Font(jsonFreeform.FontFace, 
                                                                              (float)jsonFreeform.FontSize,
                                                                              GetFontStyle(jsonFreeform.Bold,
                                                                                           jsonFreeform.Italic,
                                                                                           jsonFreeform.Underline,
                                                                                           jsonFreeform.Strikeout));
                }
                freeform.WebLayout                = jsonFreeform.WebLayout;
                freeform.Type                     = (FreeformType)jsonFreeform.Type;
                // Freeform data reads from the JSON freeform, and its ink is rebuilt relative to
                // the control position.
                UpdateData(control, jsonFreeform, updateFromCreate);
                UpdateInkData(control, field);
              }
              else if (field is DynamicLabel)
              {
                DynamicLabel jsonLabel       = (DynamicLabel)field;
                MiForms.DynamicLabel msLabel = (MiForms.DynamicLabel)control;
                msLabel.WebLayout            = jsonLabel.WebLayout;
                if (jsonLabel.FontFace != null && jsonLabel.FontSize > 0.0)
                {
                  msLabel.RenderFont         = new System.Drawing.Font(jsonLabel.FontFace,
                                                                              (float)jsonLabel.FontSize,
                                                                         GetFontStyle(jsonLabel.Bold,
                                                                                      jsonLabel.Italic,
                                                                                      jsonLabel.Underline,
                                                                                      jsonLabel.Strikeout));
                }
                // An empty string is skipped as well as null, so the label keeps its current
                // colour.
                if (!string.IsNullOrEmpty(jsonLabel.FontColor))
                {
                  // SystemColorFromHex gives the system colour in one step, where the other
                  // branches call ColorFromHex and then ToSystemColor.
                  msLabel.RenderColor        = Utils.SystemColorFromHex(jsonLabel.FontColor);
                }
                if (jsonLabel.HorizontalAlignment != null)
                {
                  // Enum.Parse throws on a name that HorizontalAlignment does not define.
                  msLabel.HorizontalAlignment = (System.Windows.Forms.HorizontalAlignment)
                                                Enum.Parse(msLabel.HorizontalAlignment.GetType(),
                                                           jsonLabel.HorizontalAlignment);
                }
                // Only Hide survives. Every other caption setting is stored as Display.
                msLabel.WebLayout.CaptionDisplay = jsonLabel.WebLayout.CaptionDisplay == WebLayout.CaptionDisplayValue.Hide ? WebLayout.CaptionDisplayValue.Hide : WebLayout.CaptionDisplayValue.Display;
                msLabel.IsStaticText           = jsonLabel.IsStaticText;
                UpdateData(control, field, updateFromCreate);
              }
              else if (field is ImageAnnotation)
              {
                // Image and audio annotations hold WPF fields; see LoadAnnotation.
                UpdateImageAnnotation(control, field);
              }
              else if (field is FileAttachment)
              {
                MiForms.FileAttachment msFileAttachment = (MiForms.FileAttachment)control;
                FileAttachment fileAttachment           = (FileAttachment)field;
                msFileAttachment.AllowsMultipleFileAttachments = fileAttachment.AllowsMultiple;
                msFileAttachment.AllowedExtensions      = fileAttachment.AllowedExtensions;
                msFileAttachment.WebLayout              = fileAttachment.WebLayout;

                // Existing file entries are dropped. Each JSON entry's AddedDate is parsed and
                // cast to DateTime, so it must carry a date.
                msFileAttachment.FileData_RW.Clear();
                if (fileAttachment.FileData != null)
                {
                  foreach (FileData data in fileAttachment.FileData)
                  {
                    MiForms.FileData fileData           = new MiForms.FileData
                    {
                      AttachmentID                        = data.AttachmentID,
                      AddedTimestamp                      = (DateTime) Utils.StringToDate(data.AddedDate),
                      AddedUser                           = data.AddedUser,
                      Name                                = data.Name
                    };
                    msFileAttachment.FileData_RW.Add(fileData);
                  }
                }
              }
              else if (field is AudioAnnotation)
              {
                UpdateAudioAnnotation(control, field);
              }
              else if (field is GPS)
              {
                MiForms.GPS msGps                         = (MiForms.GPS)control;
                GPS gps                                   = (GPS)field;
                msGps.Format                              = gps.Format;
                msGps.WebLayout                           = gps.WebLayout;
                UpdateData(control, field, updateFromCreate);
              }
              else if (field is Barcode)
              {
                MiForms.Barcode msBarcode                 = (MiForms.Barcode)control;
                Barcode barcode                           = (Barcode)field;
                msBarcode.MultipleInput                   = barcode.MultipleInput;
                msBarcode.DataSeparator                   = barcode.DataSeparator;
                if (barcode.BackColor != null)
                {
                  msBarcode.BackColor                     = Utils.ColorFromHex(barcode.BackColor).ToSystemColor();
                }
                if (barcode.ForeColor != null)
                {
                  msBarcode.ForeColor                     = Utils.ColorFromHex(barcode.ForeColor).ToSystemColor();
                }
                // The barcode font is rebuilt from face and size only, so it gets a regular style;
                // the JSON FontStyle is not used.
                if (barcode.FontFace != null && barcode.FontSize > 0.0)
                {
                  msBarcode.Font                          = new System.Drawing.Font(barcode.FontFace, 
                                                                              (float)barcode.FontSize);
                }
                msBarcode.WebLayout                       = barcode.WebLayout;
                UpdateData(control, field, updateFromCreate);
              }
              else if (field is Region)
              {
                MiForms.Region msRegion                 = (MiForms.Region)control;
                Region region                           = (Region)field;
                // HideColor must be present, because the hex parse is not guarded here.
                msRegion.HideColor                      = Utils.ColorFromHex(region.HideColor).ToSystemColor();
                msRegion.ControlsAreLocked              = region.ControlsAreLocked;
                msRegion.Visible                        = region.Visible;
              }
              else if (field is WebResource)
              {
                MiForms.WebResource msresr              = (MiForms.WebResource)control;
                WebResource resr                        = (WebResource)field;
                msresr.Url                              = resr.Url;
                msresr.Height                           = resr.Height;
                msresr.WebLayout                        = resr.WebLayout;
              }
              else if (field is PageHotspot)
              {
                MiForms.PageHotspot msPageHotspot       = (MiForms.PageHotspot)control;
                PageHotspot pageHotspot                 = (PageHotspot)field;
                // Each hotspot branch sets the desktop hotspot type to match its JSON subclass.
                msPageHotspot.Type                      = HotspotType.Page;
                msPageHotspot.PageNumber                = pageHotspot.Page;
                msPageHotspot.WebLayout                 = pageHotspot.WebLayout; 
              }
              else if (field is SectionHotspot)
              {
                MiForms.SectionHotspot msSectionHotspot = (MiForms.SectionHotspot)control;
                SectionHotspot sectionHotspot           = (SectionHotspot)field;
                msSectionHotspot.Type                   = HotspotType.Section;
                msSectionHotspot.DesignValue            = sectionHotspot.Section;
                msSectionHotspot.WebLayout              = sectionHotspot.WebLayout; 
              }
              else if (field is ScriptHotspot)
              {
                MiForms.ScriptHotspot msScriptHotspot   = (MiForms.ScriptHotspot)control;
                ScriptHotspot scriptHotspot             = (ScriptHotspot)field;
                msScriptHotspot.Type                    = HotspotType.Script;
                msScriptHotspot.WebLayout               = scriptHotspot.WebLayout; 
              }
              else if (field is PenPropertiesHotspot)
              {
                MiForms.PenPropertiesHotspot msPenHotspot = (MiForms.PenPropertiesHotspot)control;
                PenPropertiesHotspot penHotspot         = (PenPropertiesHotspot)field;
                msPenHotspot.Type                       = HotspotType.PenProperties;
                // PenColor is parsed without a null check, so it must be present.
                msPenHotspot.PenColor                   = Utils.ColorFromHex(penHotspot.PenColor);
                msPenHotspot.PenWidth                   = penHotspot.PenWidth;
                msPenHotspot.WebLayout                  = penHotspot.WebLayout; 
              }
              else if (field is FinishHotspot)
              {
                MiForms.FinishHotspot msFinishHotspot   = (MiForms.FinishHotspot)control;
                FinishHotspot finishHotspot             = (FinishHotspot)field;
                msFinishHotspot.Type                    = HotspotType.Finish;
                msFinishHotspot.WebLayout               = finishHotspot.WebLayout; 
              }
              else if (field is SaveHotspot)
              {
                MiForms.SaveHotspot msSaveHotspot       = (MiForms.SaveHotspot)control;
                SaveHotspot saveHotspot                 = (SaveHotspot)field;
                msSaveHotspot.Type                      = HotspotType.Save;
                msSaveHotspot.WebLayout                 = saveHotspot.WebLayout; 
              }
              else if (field is FormIDHotspot)
              {
                MiForms.FormIDHotspot msHotspot         = (MiForms.FormIDHotspot)control;
                FormIDHotspot hotspot                   = (FormIDHotspot)field;
                msHotspot.Type                          = HotspotType.FormID;
                msHotspot.WebLayout                     = hotspot.WebLayout; 
              }
              else if (field is WebValidationHotspot)
              {
                MiForms.WebValidationHotspot msHotspot  = (MiForms.WebValidationHotspot)control;
                WebValidationHotspot hotspot            = (WebValidationHotspot)field;
                msHotspot.Type                          = HotspotType.WebValidation;
                msHotspot.WebLayout                     = hotspot.WebLayout; 
              }
              else if (field is MapField)
              {
                MiForms.MapField msMapField = (MiForms.MapField)control;
                MapField mapField = (MapField)field;

                // Server maps are replaced in JSON order.
                msMapField.ServerMaps.Clear();
                if (mapField.ServerMaps != null)
                {
                  foreach (string serverMap in mapField.ServerMaps)
                  {
                    msMapField.AddServerMap(serverMap);
                  }
                }
                // msMapField.Options is written without a null check, so the desktop map field
                // must already have an options object.
                msMapField.Options.Contents = mapField.Options;
                // Value goes back into Contents, reversing LoadForm, which put Contents into
                // Value.
                msMapField.Contents = mapField.Value;
                msMapField.WebLayout = mapField.WebLayout;
                msMapField.Height = mapField.Height;
              }
              else
              {
                // Every other field type, such as Hidden or a plain Field, gets only its data and
                // ink rebuilt.
                UpdateData(control, field, updateFromCreate);
                UpdateInkData(control, field);
              }
            }
          }
        }
      }
    }


    /// <summary>
    /// Applies image-annotation settings, filter tags and images from JSON. Like LoadAnnotation it
    /// is marked NoInlining, so its body is compiled only when an image annotation is actually
    /// updated.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void                   UpdateImageAnnotation(FormControl control, Field field)
    {
      MiForms.ImageAnnotation msImageAnnotation = (MiForms.ImageAnnotation)control;
      ImageAnnotation imageAnnotation           = (ImageAnnotation)field;
      msImageAnnotation.ShowButtons             = imageAnnotation.ShowButtons;
      msImageAnnotation.AllowsMultipleImages    = imageAnnotation.AllowsMultiple;
      msImageAnnotation.SaveToPhotoAlbum        = imageAnnotation.SaveToPhotoAlbum;
      msImageAnnotation.MaxWidth                = imageAnnotation.MaxWidth;
      msImageAnnotation.MaxHeight               = imageAnnotation.MaxHeight;
      msImageAnnotation.ButtonHeight            = imageAnnotation.ButtonHeight;
      msImageAnnotation.WebLayout               = imageAnnotation.WebLayout;

      if (imageAnnotation.FilterTags != null)
      {
        foreach (ImageTag tag in imageAnnotation.FilterTags)
        {
          MiForms.ImageTag imgTag               = new MiForms.ImageTag
          {
            Date                                = (DateTime) Utils.StringToDate(tag.Date),
            Type                                = tag.Type,
            User                                = tag.User,
            Value                               = tag.Value
          };
          // Filter tags are appended to the existing list, not replaced.
          msImageAnnotation.FilterTagsRW.Add(imgTag);
        }
      }

      msImageAnnotation.ImageData_RW.Clear();
      // ImageData, and the InkData of each image, are iterated without null checks, while Tags is
      // checked.
      foreach (ImageData data in imageAnnotation.ImageData)
      {
        // RemovedTimestamp takes the parsed value without a cast, while AddedTimestamp is cast to
        // DateTime.
        MiForms.ImageData imgData           = new MiForms.ImageData
        {
          AddedTimestamp                      = (DateTime) Utils.StringToDate(data.AddedDate),
          AddedUser                           = data.AddedUser,
          AttachmentID                        = data.AttachmentID,
          AttachmentContent                   = data.AttachmentContent,
          Current                             = data.Current,
          RemovedTimestamp                    = Utils.StringToDate(data.RemovedDate),
          RemovedUser                         = data.RemovedUser,
          Rotation                            = data.Rotation,
          Width                               = data.Width,
          Height                              = data.Height,
          Caption                             = data.Caption
        };
        if (data.Tags != null)
        {
          foreach (ImageTag imgAnnoTag in data.Tags)
          {
            MiForms.ImageTag imgTag           = new MiForms.ImageTag
            {
              Date                            = (DateTime) Utils.StringToDate(imgAnnoTag.Date),
              Type                            = imgAnnoTag.Type,
              User                            = imgAnnoTag.User,
              Value                           = imgAnnoTag.Value
            };
            // Tags are added to the new image entry in JSON order.
            imgData.TagsRW.Add(imgTag);
          }
        }
        foreach (InkData inkData in data.InkData)
        {
          // Image ink uses a zero offset because LoadForm exported these points
          // unshifted.
          MiForms.InkData d                 = UpdateInkData(inkData, new MiForms.Point());
          imgData.InkDataRW.Add(d);
        }
        msImageAnnotation.ImageData_RW.Add(imgData);
      }
    }


    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void                   UpdateAudioAnnotation(FormControl control, Field field)
    {
      // Audio entries are not read back; only display settings change.
      MiForms.AudioAnnotation msAudio           = (MiForms.AudioAnnotation)control;
      AudioAnnotation audio                     = (AudioAnnotation)field;
      msAudio.ShowButtons                       = audio.ShowButtons;
      msAudio.WebLayout                         = audio.WebLayout;
    }


    /// <summary>
    /// Always creates fresh SessionPrefs, AuthPrefs, CryptPrefs and ServerPrefs linked to the form.
    /// JSON values are applied only where present, and ServerPrefs keeps its defaults.
    /// </summary>
    void                   CreateSessionPrefs(MiForms.Form miForm)
    {
      // Each new object is linked both ways. AuthPrefs, CryptPrefs and ServerPrefs get
      // SessionPrefs as Parent, and all of them get the form as ParentForm.
      miForm.SessionPrefs                     = new MiForms.SessionPrefs
      {
        Parent                                = miForm,
        ParentForm                            = miForm
      };
      miForm.SessionPrefs.AuthPrefs           = new MiForms.AuthPrefs
      {
        Parent                                = miForm.SessionPrefs,
        ParentForm                            = miForm
      };
      miForm.SessionPrefs.CryptPrefs          = new MiForms.CryptPrefs
      {
        Parent                                = miForm.SessionPrefs,
        ParentForm                            = miForm
      };
      miForm.SessionPrefs.ServerPrefs         = new ServerPrefs
      {
        Parent                                = miForm.SessionPrefs,
        ParentForm                            = miForm
      };
      // Without JSON SessionPrefs, the new objects keep their defaults.
      if (this.SessionPrefs != null)
      {
        miForm.SessionPrefs.AllowErase        = this.SessionPrefs.AllowErase;
        miForm.SessionPrefs.AllowSharedSession= this.SessionPrefs.AllowSharedSession;
        miForm.SessionPrefs.AllowValidationNavigationToHiddenPages= this.SessionPrefs.AllowValidationNavigationToHiddenPages;
        miForm.SessionPrefs.AutoExport        = this.SessionPrefs.AutoExport;
        miForm.SessionPrefs.AutoShare         = this.SessionPrefs.AutoShare;
        // The int is cast back to PicklistExpiredValue, reversing HandleSessionPrefs.
        miForm.SessionPrefs.PicklistExpired   = (PicklistExpiredValue)this.SessionPrefs.PicklistExpired;

        if (this.SessionPrefs.AuthPrefs != null)
        {
          miForm.SessionPrefs.AuthPrefs.AuthenticateOnFinish      = this.SessionPrefs.AuthPrefs.AuthenticateOnFinish;
          miForm.SessionPrefs.AuthPrefs.AuthenticateOnStart       = this.SessionPrefs.AuthPrefs.AuthenticateOnStart;
          miForm.SessionPrefs.AuthPrefs.AuthenticateOnTransmit    = this.SessionPrefs.AuthPrefs.AuthenticateOnTransmit;
        }

        if (this.SessionPrefs.CryptPrefs != null)
        {
          miForm.SessionPrefs.CryptPrefs.Encryption               = this.SessionPrefs.CryptPrefs.Encryption;
        }
      }
    }


    /// <summary>
    /// Builds a desktop data path from JSON. The subclass comes from jDataPath.Type, not from the
    /// JSON runtime type. The jDataPath casts below throw if the Type tag and the object class
    /// disagree. Unknown types stay a plain DataPath.
    /// </summary>
    MiForms.DataPath       CreateDatapath(MiForms.Form miForm, DataPath jDataPath)
    {
      MiForms.DataPath dp = new MiForms.DataPath();
      // The attribute table must exist before a subclass constructor copies from dp. As in
      // parsing, the subclasses read their file name and read-only settings from it.
      dp._AttributeHash = new System.Collections.Hashtable();
      dp._AttributeHash["DATABASENAME"] = jDataPath.DataBaseName ?? "";

      switch (jDataPath.Type)
      {
        case DataPathType.CDISC:
          // The subclass constructor takes dp, and AttachmentID is then set as a property, not
          // through the table.
          dp = new MiForms.CDISC_ODMDataPath(dp);
          ((MiForms.CDISC_ODMDataPath)dp).AttachmentID      = ((CDISC_ODMDataPath)jDataPath).AttachmentID;
          break;
        case DataPathType.CSV:
          dp = new MiForms.CSVDataPath(dp);
          ((MiForms.CSVDataPath)dp).IncludeHeaders          = ((CSVDataPath)jDataPath).IncludeHeaders;
          ((MiForms.CSVDataPath)dp).IncludeAllFields        = ((CSVDataPath)jDataPath).IncludeAllFields;
          break;
        case DataPathType.Image:
          dp = new MiForms.ImageDataPath(dp);
          break;
        case DataPathType.InkML:
          dp = new MiForms.InkMLDataPath(dp);
          break;
        case DataPathType.MiFormsExport:
          // The flag is turned into text by XMLBuilder.BoolToYesNo and goes into the table before
          // the constructor below reads dp.
          dp._AttributeHash["INCLUDE_BACKGROUND_IMAGES"] = XMLBuilder.BoolToYesNo(((SessionExportDataPath)jDataPath).IncludeBackgroundImages);
          dp = new MiForms.SessionExportDataPath(dp);
          break;
        case DataPathType.WorkplaceForms:
          // A null attachment ID is stored as "" in the table.
          dp._AttributeHash["ATTACHMENT_ID"] = ((WorkplaceFormsDataPath)jDataPath).AttachmentID ?? "";
          dp = new MiForms.WorkplaceFormsDataPath(dp);
          break;
        case DataPathType.XPath:
          dp = new MiForms.XPathDataPath(dp);
          break;
        case DataPathType.MSJet:
          dp = new MiForms.MSJetDataPath(dp);
          ((MiForms.MSJetDataPath)dp).Table                 = ((MSJetDataPath)jDataPath).Table;
          ((MiForms.MSJetDataPath)dp).Where                 = ((MSJetDataPath)jDataPath).Where;
          break;
        case DataPathType.ODBC:
          dp = new MiForms.ODBCDataPath(dp);
          ((MiForms.ODBCDataPath)dp).Table                  = ((ODBCDataPath)jDataPath).Table;
          ((MiForms.ODBCDataPath)dp).Username               = ((ODBCDataPath)jDataPath).Username;
          ((MiForms.ODBCDataPath)dp).Password               = ((ODBCDataPath)jDataPath).Password;
          ((MiForms.ODBCDataPath)dp).Where                  = ((ODBCDataPath)jDataPath).Where;
          ((MiForms.ODBCDataPath)dp).OrderBy                = ((ODBCDataPath)jDataPath).OrderBy;
          break;
        // Outlook types carry no specific JSON fields. They only pick the desktop subclass.
        case DataPathType.OutlookAppointment:
          dp = new OutlookAppointmentDataPath(dp);
          break;
        case DataPathType.OutlookContact:
          dp = new OutlookContactDataPath(dp);
          break;
        case DataPathType.OutlookMail:
          dp = new OutlookMailDataPath(dp);
          break;
        case DataPathType.OutlookTask:
          dp = new OutlookTaskDataPath(dp);
          break;
        case DataPathType.PDF:
          dp = new MiForms.PDFDataPath(dp);
          ((MiForms.PDFDataPath)dp).PDFType                 = ((PDFDataPath)jDataPath).PDFType;
          ((MiForms.PDFDataPath)dp).RenderSettings          = ((PDFDataPath)jDataPath).RenderSettings;
          ((MiForms.PDFDataPath)dp).PDFAttachmentID         = ((PDFDataPath)jDataPath).PDFAttachmentID;
          ((MiForms.PDFDataPath)dp).AppendSubformData       = ((PDFDataPath)jDataPath).AppendSubformData;

          //The JSON page list is a list; the form model uses an int array.
          ((MiForms.PDFDataPath)dp).PageList                = ((PDFDataPath)jDataPath).PageList
                                                                                      .ToArray();
          break;
        case DataPathType.SendToServer:
          dp = new MiForms.SendToServerDataPath(dp);
          break;
        case DataPathType.XML:
          dp = new MiForms.XMLDataPath(dp);
          ((MiForms.XMLDataPath)dp).IncludeAllFields        = ((XMLDataPath)jDataPath).IncludeAllFields;
          ((MiForms.XMLDataPath)dp).IncludeSubformData      = ((XMLDataPath)jDataPath).IncludeSubformData;
          ((MiForms.XMLDataPath)dp).FileName                = ((XMLDataPath)jDataPath).FileName;
          break;
        case DataPathType.SQL:
          dp = new MiForms.SQLDataPath(dp);
          ((MiForms.SQLDataPath)dp).DataConnection          = ((SQLDataPath)jDataPath).DataConnection;
          ((MiForms.SQLDataPath)dp).UpdateField             = ((SQLDataPath)jDataPath).UpdateField;
          break;
      }

      // The parent is set to the form here. Picklist callers override it with the picklist
      // afterwards.
      dp.Parent                                             = miForm;
      dp.ParentForm                                         = miForm;

      dp.AutoCommit                                         = jDataPath.AutoCommit;
      dp.Complete                                           = jDataPath.Complete;
      dp.AdvancedPathName                                   = jDataPath.AdvancedPathName;
      dp.AdvancedFileName                                   = jDataPath.AdvancedFileName;
      dp.ImpersonationDomain                                = jDataPath.ImpersonationDomain;
      dp.ImpersonationPassword                              = jDataPath.ImpersonationPassword;
      dp.ImpersonationUsername                              = jDataPath.ImpersonationUser;
      dp.Name                                               = jDataPath.Name;
      dp.Scope                                              = jDataPath.Scope;
      // Type is copied as well, so a plain DataPath fallback keeps the JSON tag.
      dp.Type                                               = jDataPath.Type;
      // As after parsing, a subclass that keeps the file name itself leaves the base name empty,
      // so DATABASENAME is written once.
      dp.DataBaseName                                       = dp.DatabaseName == "" ? jDataPath.DataBaseName ?? "" : "";

      // A fresh attribute table is created after the subclass is built, so the maps below are
      // added to an empty table.
      dp._AttributeHash = new System.Collections.Hashtable();
      // DataMaps and ImageMaps must be non-null; HandleDataPaths always writes them as lists.
      foreach (DataMap jDataMap in jDataPath.DataMaps)
      {
        MiForms.DataMap d                                   = new MiForms.DataMap
                                                              {
                                                                CustField = jDataMap.CustField,
                                                                DesignerValue = jDataMap.DesignerValue,
                                                                FieldSize = (uint)jDataMap.FieldSize,
                                                                FieldType = jDataMap.FieldType,
                                                                GroupID = jDataMap.GroupID,
                                                                MiField = jDataMap.MiField,
                                                                SeqNumber = (uint)jDataMap.SeqNumber,
                                                                Unique = jDataMap.Unique,
                                                                Parent = dp,
                                                                ParentForm = dp.ParentForm
                                                              };
        // Maps are added in JSON order, with the new path as their parent.
        dp.AddDataMap(d);
      }
      foreach (ImageMap jImageMap in jDataPath.ImageMaps)
      {
        MiForms.ImageMap i                                  = new MiForms.ImageMap
                                                              {
                                                                Background = jImageMap.Background,
                                                                ColorDepth = (uint)jImageMap.ColorDepth,
                                                                CustField = jImageMap.CustField,
                                                                Format = jImageMap.Format,
                                                                Height = jImageMap.Height,
                                                                ImagePath = jImageMap.ImagePath,
                                                                MiField = jImageMap.MiField,
                                                                OutputType = jImageMap.OutputType,
                                                                PageNumber = (uint)jImageMap.PageNumber,
                                                                Resolution = jImageMap.Resolution,
                                                                SeqNumber = (uint)jImageMap.SeqNumber,
                                                                Type = jImageMap.Type,
                                                                ViewMode = jImageMap.ViewMode,
                                                                Width = jImageMap.Width,
                                                                X = jImageMap.X,
                                                                Y = jImageMap.Y,
                                                                Parent = dp,
                                                                ParentForm = dp.ParentForm
                                                              };
        dp.AddImageMap(i);
      }

      return dp;
    }


    /// <summary>
    /// Builds data paths in parallel. The lock makes AddDataPath run one at a time. The resulting
    /// order on the form is not guaranteed to follow the JSON order.
    /// </summary>
    void                   CreateDatapaths(MiForms.Form miForm)
    {
      // dpLock is a local object, so it only orders the AddDataPath calls made within this one
      // call.
      object dpLock                                         = new object();
      if (this.DataPaths != null)
      {
        System.Threading.Tasks.Parallel.ForEach(this.DataPaths,
                                                jDataPath => {
                                                               // CreateDatapath runs outside the lock, so the paths
                                                               // are built concurrently and only the AddDataPath
                                                               // calls take turns.
                                                               MiForms.DataPath miDataPath = CreateDatapath(miForm, jDataPath);
                                                               lock (dpLock)
                                                               {
                                                                 miForm.AddDataPath(miDataPath);
                                                               }
                                                             } );
      }
    }


    /// <summary>
    /// With no ScriptServer, as after a client trim, the form keeps whatever script it was created
    /// with.
    /// </summary>
    void                   CreateServerScript(MiForms.Form miForm)
    {
      if (this.ScriptServer != null)
      {
        Script script                     = new Script
                                            {
                                              Language        = this.ScriptServer.Language,
                                              Compiled        = this.ScriptServer.Compiled,
                                              CompilerOptions = this.ScriptServer.CompilerOptions,
                                              PrivateBinPath  = this.ScriptServer.PrivateBinPath,
                                              Parent          = miForm,
                                              ParentForm      = miForm
                                            };
        // A compiled script's text goes to Contents, and an uncompiled one goes to Source.
        if (this.ScriptServer.Compiled)
        {
          script.Contents                 = this.ScriptServer.Script;
        }
        else
        {
          script.Source                   = this.ScriptServer.Script;
        }
        if (this.ScriptServer.References != null)
        {
          foreach (var r in this.ScriptServer.References)
          {
            // Every reference gets a null DLL, because LoadForm kept only whether a DLL existed.
            script.References_RW.Add(new MiForms.ScriptReference 
                                     {
                                       AssemblyName = r.AssemblyName,
                                       DLLName      = r.DLLName,
                                       DLL          = null,
                                       Version      = r.Version,
                                       GAC          = r.GAC
                                     });
          }
        }
        if (this.ScriptServer.ScriptLog != null)
        {
          // script.ScriptLog is used without a null check, so a new Script must already provide
          // one.
          script.ScriptLog.Persistent     = this.ScriptServer.ScriptLog.Persistent;
          // A null log becomes an empty string.
          script.ScriptLog.ContentsRW     = this.ScriptServer.ScriptLog.Contents ?? "";
        }

        // The new script replaces the form's script.
        miForm.Script                     = script;
      }
    }


    /// <summary>
    /// Always sets a JS script, even when Script is null.
    /// </summary>
    void                   CreateJSScript(MiForms.Form miForm)
    {
      // A null Script gives a ScriptJS with null Contents. LoadForm writes "" instead when the
      // desktop form had no JS script.
      miForm.ScriptJS                     = new ScriptJS 
                                            {
                                              Contents    = this.Script,
                                              Parent      = miForm,
                                              ParentForm  = miForm
                                            };
    }


    /// <summary>
    /// Appends one desktop report per JSON report, in order. During a create, UpdateForm clears the
    /// form's reports first.
    /// </summary>
    void                   CreateReports(MiForms.Form miForm)
    {
      //PDF overlay reports
      if (this.Reports != null)
      {
        foreach (Report report in this.Reports)
        {
          miForm.Reports.Add(CreateReport(miForm, report));
        }
      }
    }


    /// <summary>
    /// Builds the subclass first, then sets the shared fields and links the report to the form, as
    /// LoadReport does in the other direction.
    /// </summary>
    MiForms.Report         CreateReport(MiForms.Form miForm, Report jReport)
    {
      MiForms.Report miReport;
      if (jReport is PDFOverlayReport)
      {
        miReport                          = CreatePDFOverlayReport((PDFOverlayReport) jReport);
      }
      else
      {
        miReport                          = new MiForms.Report();
      }

      miReport.Name                       = jReport.Name;
      miReport.Guid                       = jReport.Guid;
      miReport.GeneratedReportContent     = jReport.GeneratedReportContent;
      miReport.Parent                     = miForm;
      miReport.ParentForm                 = miForm;

      return miReport;
    }


    /// <summary>
    /// Copies the PDF bytes, the font and the pages back. A null font, null pages and null bindings
    /// are all allowed. After a client trim, Contents and the page images arrive as null and stay
    /// null.
    /// </summary>
    MiForms.PDFOverlayReport
                           CreatePDFOverlayReport(PDFOverlayReport jReport)
    {
      MiForms.PDFOverlayReport miReport   = new MiForms.PDFOverlayReport
      {
        Contents                          = jReport.PDFContents
      };
      if (jReport.Font != null)
      {
        miReport.Font                     = new MiForms.PDFOverlayReportFontProperties
        {
          Family                          = jReport.Font.Family,
          Color                           = jReport.Font.Color,
          Size                            = jReport.Font.Size,
          Bold                            = jReport.Font.Bold,
          Italic                          = jReport.Font.Italic,
          Underline                       = jReport.Font.Underline,
          Strike                          = jReport.Font.Strike
        };
      }

      if (jReport.Pages != null)
      {
        foreach (PDFOverlayReportPage jPage in jReport.Pages)
        {
          MiForms.PDFOverlayReportPage miPage = new MiForms.PDFOverlayReportPage
          {
            PageNumber                          = jPage.PageNumber,
            Image                               = jPage.Image,
            ImageWidth                          = jPage.ImageWidth,
            ImageHeight                         = jPage.ImageHeight,
            Dpi                                 = jPage.Dpi,
            ImageAttachment                     = jPage.ImageAttachment
          };
          if (jPage.Bindings != null)
          {
            foreach (PDFOverlayReportBinding jBinding in jPage.Bindings)
            {
              miPage.Bindings.Add(CreatePDFOverlayReportBinding(jBinding));
            }
          }
          miReport.Pages.Add(miPage);
        }
      }
      return miReport;
    }


    /// <summary>
    /// The JSON runtime type picks the desktop binding class. A null font leaves the binding's own
    /// font unchanged.
    /// </summary>
    MiForms.PDFOverlayReportBinding
                           CreatePDFOverlayReportBinding(PDFOverlayReportBinding jBinding)
    {
      MiForms.PDFOverlayReportBinding miBinding;
      if (jBinding is PDFOverlayReportTextBinding)
      {
        miBinding                         = new MiForms.PDFOverlayReportTextBinding();
      }
      else if (jBinding is PDFOverlayReportFreeformBinding)
      {
        miBinding                         = new MiForms.PDFOverlayReportFreeformBinding();
      }
      else if (jBinding is PDFOverlayReportImageAnnotationBinding)
      {
        PDFOverlayReportImageAnnotationBinding jImageAnnotationBinding
                                          = (PDFOverlayReportImageAnnotationBinding) jBinding;
        miBinding                         = new MiForms.PDFOverlayReportImageAnnotationBinding
        {
          ImageNumber                     = jImageAnnotationBinding.ImageNumber
        };
      }
      else if (jBinding is PDFOverlayReportGridBinding)
      {
        PDFOverlayReportGridBinding jGridBinding
                                          = (PDFOverlayReportGridBinding) jBinding;
        miBinding                         = new MiForms.PDFOverlayReportGridBinding
                                            {
                                              Row                             = jGridBinding.Row,
                                              Column                          = jGridBinding.Column
                                            };
      }
      else
      {
        miBinding                         = new MiForms.PDFOverlayReportBinding();
      }

      miBinding.X                         = jBinding.X;
      miBinding.Y                         = jBinding.Y;
      miBinding.Height                    = jBinding.Height;
      miBinding.Width                     = jBinding.Width;
      miBinding.FieldGuid                 = jBinding.FieldGuid;
      miBinding.CompareValue              = jBinding.CompareValue;
      miBinding.OutputValue               = jBinding.OutputValue;
      miBinding.HyperlinkURL              = jBinding.HyperlinkURL;
      miBinding.Align                     = jBinding.Align;
      miBinding.VAlign                    = jBinding.VAlign;

      if (jBinding.Font != null)
      {
        miBinding.Font                    = new MiForms.PDFOverlayReportBindingFontProperties 
                                            {
                                              Family                        = jBinding.Font.Family,
                                              Color                         = jBinding.Font.Color,
                                              Size                          = jBinding.Font.Size,
                                              Bold                          = jBinding.Font.Bold,
                                              Italic                        = jBinding.Font.Italic,
                                              Underline                     = jBinding.Font.Underline,
                                              Strike                        = jBinding.Font.Strike
                                            };
      }
      return miBinding;
    }


    /// <summary>
    /// Each rule is cloned, so the form shares no rule objects with this JSON object. A null Rules,
    /// as after a client trim, adds nothing.
    /// </summary>
    void                   CreateValidationRules(MiForms.Form miForm)
    {
      if (this.Rules != null)
      {

        foreach (TalroVel.MiForms.Validation.ValidationRule jRule in this.Rules)
        {
          var miRule = TalroVel.MiForms.Validation.ValidationRule.Clone(jRule);
          miForm.ValidationRules.Add(miRule);
        }
      }
    }


    /// <summary>
    /// Fills one desktop page from its JSON page. The controls are only created and named here;
    /// UpdateForm later sets their properties by name.
    /// </summary>
    void                   CreateFormPage(Page jPage, FormPage fPage)
    {
      fPage.Hidden                        = jPage.Hidden;
      fPage.Locked                        = jPage.Locked;
      fPage.Name                          = jPage.Name;
      fPage.Number                        = (uint)jPage.Number;
      if (jPage.Geometry != null)
      {
        // Geometry is in centimetres here. A zero size falls back to 27.94 high and 21.59 wide,
        // that is 11 by 8.5 multiplied by 2.54.
        fPage.Size.Height                 = jPage.Geometry.Height;
        fPage.Size.Width                  = jPage.Geometry.Width;
        if (fPage.Size.Height == 0)
        {
          fPage.Size.Height               = 11 * 2.54;
        }
        if (fPage.Size.Width == 0)
        {
          fPage.Size.Width                = 8.5 * 2.54;
        }
      }

      // jPage.Fields is iterated without a null check.
      foreach (Field jField in jPage.Fields)
      {
        FormControl control               = null;
        if (jField is CTextField)
        {
          control                         = new MiForms.CTextField();
          // Boxes are created with only a name and their parents. UpdateForm finds them by that
          // name later.
          foreach (CTextBox box in ((CTextField)jField).Boxes)
          {
            MiForms.CTextBox cTextBox     = new MiForms.CTextBox();
            // A box gets only its name and parents here. Its type, charset, sequence number and
            // data come later from UpdateForm.
            cTextBox.Name                 = box.Name;
            cTextBox.Parent               = control;
            cTextBox.ParentForm           = fPage.ParentForm;
            ((MiForms.CTextField)control).AddBox(cTextBox);
          }
        }
        else if (jField is CheckboxGroup)
        {
          control                         = new MiForms.CheckboxGroup();
          foreach (Checkbox box in ((CheckboxGroup)jField).Boxes)
          {
            MiForms.Checkbox cbox         = new MiForms.Checkbox();
            cbox.Name                     = box.Name;
            cbox.Parent                   = control;
            cbox.ParentForm               = fPage.ParentForm;
            ((MiForms.CheckboxGroup)control).AddBox(cbox);
          }
        }
        else if (jField is Picklist)
        {
          control                         = new MiForms.Picklist();
        }
        else if (jField is Hotspot)
        {
          // Each hotspot subclass wraps a fresh base hotspot. A hotspot of an unlisted kind leaves
          // control null, and the lines below then throw.
          MiForms.Hotspot miHotspot       = new MiForms.Hotspot();
          if (jField is PageHotspot)
          {
            control                       = new MiForms.PageHotspot(miHotspot);
          }
          else if (jField is SectionHotspot)
          {
            control                       = new MiForms.SectionHotspot(miHotspot);
          }
          else if (jField is ScriptHotspot)
          {
            control                       = new MiForms.ScriptHotspot(miHotspot);
          }
          else if (jField is PenPropertiesHotspot)
          {
            control                       = new MiForms.PenPropertiesHotspot(miHotspot);
          }
          else if (jField is FinishHotspot)
          {
            control                       = new MiForms.FinishHotspot(miHotspot);
          }
          else if (jField is SaveHotspot)
          {
            control                       = new MiForms.SaveHotspot(miHotspot);
          }
          else if (jField is FormIDHotspot)
          {
            control                       = new MiForms.FormIDHotspot(miHotspot);
          }
          else if (jField is WebValidationHotspot)
          {
            control                       = new MiForms.WebValidationHotspot(miHotspot);
          }
        }
        else if (jField is InkEdit)
        {
          control                         = new MiForms.InkEdit();
        }
        else if (jField is Freeform)
        {
          control                         = new MiForms.Freeform();
        }
        else if (jField is DynamicLabel)
        {
          control                         = new MiForms.DynamicLabel();
        }
        else if (jField is ImageAnnotation)
        {
          // Annotations are made through FormPage factory methods instead of constructors.
          control                         = FormPage.NewImageAnnotation();
        }
        else if (jField is FileAttachment)
        {
          control                         = new MiForms.FileAttachment();
        }
        else if (jField is AudioAnnotation)
        {
          control                         = FormPage.NewAudioAnnotation();
        }
        else if (jField is GPS)
        {
          control                         = new MiForms.GPS();
        }
        else if (jField is Barcode)
        {
          control                         = new MiForms.Barcode();
        }
        else if (jField is Region)
        {
          control                         = new MiForms.Region();
        }
        else if (jField is WebResource)
        {
          control                         = new MiForms.WebResource();
        }
        else if (jField is Grid)
        {
          control                         = new MiForms.Grid();
        }
        else if (jField is Hidden)
        {
          control                         = new MiForms.Hidden();
        }
        else if (jField is MapField)
        {
          control = new MiForms.MapField();
        }
        else
        {
          // Unrecognised field types still get a generic control, so that their name is
          // registered.
          control                         = new FormControl();
        }

        //All get created generically
        control.Parent                    = fPage;
        control.ParentForm                = fPage.ParentForm;
        control.Name                      = jField.Name;
        // In CreateForm each page is filled in its own task, and that task touches only its own
        // page.
        fPage.AddControl(control);
      }
    }


    /// <summary>
    /// Creates a new desktop form from this JSON object. Preferences, data paths, scripts and pages
    /// are built in parallel tasks. After all of them finish, the control hash is built and
    /// UpdateForm fills in properties and data as a create.
    /// </summary>
    public MiForms.Form    CreateForm()
    {
      // The top-level values are set in the initializer, before any task starts.
      MiForms.Form miForm                 = new MiForms.Form
      {
        FormID                            = ID,
        Name                              = Name,
        Revision                          = Revision,
        Description                       = Description,
        Descriptor                        = Descriptor,
        SystemVersion                     = SystemVersion,
        ReleaseTime                       = ReleaseTime == null ? DateTime.MinValue : (DateTime)Utils.StringToDate(ReleaseTime),
        RecognitionThreshold              = RecognitionThreshold
      };

      // Collects every task, so that all of them can be awaited before the form is finished.
      List<System.Threading.Tasks.Task> threads = new List<System.Threading.Tasks.Task>();
      
      //Session prefs
      threads.Add(System.Threading.Tasks.Task.Run(() => { CreateSessionPrefs(miForm); } ));

      //Layout prefs
        if (this.LayoutPrefs != null)
        {
          // LayoutPrefs, and its DeviceInfo, of the new form must already exist. When LayoutPrefs
          // is present, DeviceInfo must be too.
          miForm.LayoutPrefs.MaxColumns         = this.LayoutPrefs.MaxColumns;
          // This runs on the calling thread while the session-prefs task may already be running;
          // the two write different properties of the form.
          miForm.LayoutPrefs.DeviceInfo.Orientation = this.LayoutPrefs.DeviceInfo.Orientation;
          miForm.LayoutPrefs.DeviceInfo.Type    = this.LayoutPrefs.DeviceInfo.Type;
        }

      //Datapaths
      threads.Add(System.Threading.Tasks.Task.Run(() => { CreateDatapaths(miForm); } ));

      //Scripts
      threads.Add(System.Threading.Tasks.Task.Run(() => { CreateServerScript(miForm); } ));
      // The server script and the JS script are created in separate tasks and write different
      // properties.
      threads.Add(System.Threading.Tasks.Task.Run(() => { CreateJSScript(miForm); } ));

      //Pages
      if (this.Pages != null)
      {
        for (int i = 0; i < this.Pages.Count; i++)
        {
          // Copied into locals so that each task captures its own page, not the changing loop
          // variable.
          Page jPage                        = Pages[i];
          // Each page gets the form as parent before its controls are created.
          FormPage formPage                 = new FormPage
          {
            Parent                          = miForm,
            ParentForm                      = miForm
          };
          // Pages are added in JSON order before their task starts, so page order stays
          // deterministic even though the controls are filled in concurrently.
          miForm.AddPage(formPage);
          threads.Add(System.Threading.Tasks.Task.Run(() => { CreateFormPage(jPage, formPage); }));
        }
      }

      // Every task is awaited before continuing. An exception in any task surfaces here as an
      // AggregateException.
      foreach (System.Threading.Tasks.Task task in threads)
      {
        task.Wait();
      }

      // The hash has to be built after all controls exist and before UpdateForm, because
      // UpdateForm looks controls up by name.
      miForm.BuildControlHash();
      miForm.SetupSecurityHash();
      // Passing true marks a create: reports and rules are rebuilt from JSON, and new data entries
      // are marked Preload.
      UpdateForm(miForm, true);

      return miForm;
    }
  }
}
