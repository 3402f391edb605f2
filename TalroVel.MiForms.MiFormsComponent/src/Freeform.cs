/*
 * Holds one ink entry field's settings and moves them to and from the form XML. Reading comes in
 * through AddAttribute for each attribute and through CreateChild and AddObject for RECO_GUESS
 * children, which are kept in order in the guess list. Writing goes through BuildXML, which opens
 * a FREEFORM element, writes the base and own attributes, then the base children and the guesses,
 * and always closes the element. A custom lexicon is held by name while parsing and is looked up
 * as an object later, in ResolveCustomLexicon or in MergeFrom. Close clears and drops the guess
 * list and disposes the render font.
 */
using System;
using System.Drawing;
using System.Collections;
using TalroVel.CalreTo.Server;
using System.Windows.Ink;

namespace TalroVel.MiForms
{
    /// <summary>
    /// An ink entry field for diagrams, signatures or text, with optional handwriting recognition
    /// against a built-in or custom word list.
    /// </summary>
    [Serializable()]
    public class Freeform : FormControl
    {
        #region Public Accessors

        /// <summary>
        /// Starts at the enum's default value. It changes only through the LEXICON attribute,
        /// MergeFrom, the internal setter, or the CustomLexicon setter, which forces Custom.
        /// </summary>
        private Lexicon _xLexicon;
        /// <summary>
        /// The setter is internal, so outside the assembly the lexicon can only be switched, to
        /// Custom, through the CustomLexicon setter.
        /// </summary>
        public Lexicon Lexicon
        {
            get { return _xLexicon; }
            internal set { _xLexicon = value; }
        }
        /// <summary>
        /// Written as AUTO_RECOGNIZE through BoolToYesNo and read back through YesNoToBool, so a
        /// value survives a write and a read only as far as those two helpers agree.
        /// </summary>
        private bool _bAutoRecognize;
        public bool AutoRecognize
        {
            get { return _bAutoRecognize; }
            internal set { _bAutoRecognize = value; }
        }
        /// <summary>
        /// Filled by AddObject in the order RECO_GUESS elements are parsed, and written back in
        /// that same order by WriteXMLChildren, after the base children.
        /// </summary>
        private System.Collections.ArrayList _RecoGuesses = new System.Collections.ArrayList();
        public System.Collections.ArrayList RecoGuesses
        {
            // Outside callers get a read-only wrapper. Internal code adds guesses through
            // RecoGuesses_RW. After Close the list is null, and this getter throws.
            get { return (System.Collections.ArrayList.ReadOnly(_RecoGuesses)); }
        }
        /// <summary>
        /// Hands out the live list. Anything added through it also shows through the read-only
        /// RecoGuesses wrapper, because ArrayList.ReadOnly wraps the list rather than copying it.
        /// </summary>
        internal System.Collections.ArrayList RecoGuesses_RW
        {
            get { return _RecoGuesses; }
        }
        /// <summary>
        /// The lookup key for the CustomLexicon object. Lookups compare it with string ==, so
        /// matching is exact and case-sensitive. An empty name makes MergeFrom skip the lookup.
        /// </summary>
        private string _strCustomLexiconName = "";
        public string CustomLexiconName
        {
            get { return _strCustomLexiconName; }
            internal set { _strCustomLexiconName = value; }
        }
        /// <summary>
        /// Stays null, or keeps its previous object, when no lexicon in the searched list has a
        /// matching name.
        /// </summary>
        private CustomLexicon _xCustomLexicon;
        public CustomLexicon CustomLexicon
        {
            get { return _xCustomLexicon; }
            // Assigning null still switches the lexicon to Custom but leaves the stored name as it
            // was. The CUSTOM_LEXICON written afterwards is then the earlier name.
            set
            {
                _xCustomLexicon = value;
                // Assigning a custom lexicon forces Lexicon.Custom and records its name in
                // _strCustomLexiconName, and that name is what gets written as
                // CUSTOM_LEXICON.
                if (value != null)
                {
                    _strCustomLexiconName = value.Name;
                }
                _xLexicon = Lexicon.Custom;
            }
        }

        /// <summary>
        /// Owned by this object. The setter stores a new Font built from the caller's, and Close
        /// disposes whichever font is current.
        /// </summary>
        private System.Drawing.Font _RenderFont = new System.Drawing.Font("Arial", 12);
        public System.Drawing.Font RenderFont
        {
            get { return (_RenderFont); }
            // A null value throws when value.Name is read, before anything is assigned, so the
            // current font stays as it was.
            set
            {
                // Copies rather than keeps the caller's font, since Close disposes _RenderFont.
                _RenderFont = new System.Drawing.Font(value.Name, value.Size, value.Style);
            }
        }

        /// <summary>
        /// Follows the system window text colour unless a caller sets it. None of the XML methods
        /// in this class read or write it.
        /// </summary>
        private System.Drawing.Color _RenderColor = System.Drawing.SystemColors.WindowText;
        public System.Drawing.Color RenderColor
        {
            get { return (_RenderColor); }
            set { _RenderColor = value; }
        }

        /// <summary>
        /// Written as the TYPE attribute for Diagram, Signature and Text. AddAttribute sets it back
        /// from the same three words.
        /// </summary>
        private FreeformType _Type;
        public FreeformType Type
        {
            get { return (_Type); }
            internal set
            {
                _Type = value;
            }
        }

        /// <summary>
        /// Protected and replaceable through the internal setter. MergeFrom copies its fields one
        /// by one into the existing object instead of replacing it.
        /// </summary>
        protected FreeformFieldWebLayout _WebLayout = new FreeformFieldWebLayout();
        public FreeformFieldWebLayout WebLayout
        {
            get { return (_WebLayout); }
            internal set
            {
                _WebLayout = value;
            }
        }

        /// <summary>
        /// None of this class's XML or merge methods read or write it, so it keeps whatever value a
        /// caller sets on this instance.
        /// </summary>
        private bool _RecoSingleLineOnly;
        public bool RecoSingleLineOnly
        {
            set
            {
                _RecoSingleLineOnly = value;
            }
            get
            {
                return (_RecoSingleLineOnly);
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Internal, so only code in this assembly can create a Freeform. In this class that
        /// happens when a parent's CreateChild builds the field from XML.
        /// </summary>
        internal Freeform()
        {
            // Freeform fields take ink and touch input and, unlike labels, are tab stops.
            m_bInkTestCapable = true;
            _bInkVisibleOnScreen = true;
            m_bTabStop = true;
            // Always touch-test capable, as needed on Windows Phone.
            m_bTouchTestCapable = true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Does nothing unless the lexicon is Custom. There is no break, so with duplicate names
        /// the last match wins. With no match, the previous _xCustomLexicon is kept. Every element
        /// of xary must be a CustomLexicon, or the foreach cast throws.
        /// </summary>
        internal void ResolveCustomLexicon(System.Collections.ArrayList xary)
        {
            if (_xLexicon == Lexicon.Custom)
            {
                // Each name is compared with string ==, which is ordinal and case-sensitive. For
                // example, a lexicon named "Parts" does not match a stored name "parts".
                foreach (CustomLexicon xCL in xary)
                {
                    if (xCL.Name == _strCustomLexiconName)
                    {
                        _xCustomLexicon = xCL;
                    }
                }
            }
        }

        #endregion

        #region Overrides

        internal override void Close()
        {
            // close child objects and free child references
            base.Close();
            // After the list is set to null, AddObject and WriteXMLChildren would throw on it, so
            // Close has to be the last call made on the object.
            _RecoGuesses.Clear();
            _RecoGuesses = null;
            // Safe to dispose here because the setter always stores its own copy and never the
            // caller's font.
            _RenderFont.Dispose();
            _RenderFont = null;
        }

        internal override void MergeFrom(FormObject xObj)
        {
            // A null argument, or an object that is not a Freeform, makes the whole merge a no-op
            // and leaves this field unchanged.
            Freeform xFreeform = xObj as Freeform;
            if (null != xFreeform)
            {
                this.Geometry = Geometry.Clone(xFreeform.Geometry);
                // The highlight rectangle takes Position and Size as they stand once the Geometry
                // assignment above has run.
                _HighlightRectangle.Location.X = Position.X;
                _HighlightRectangle.Location.Y = Position.Y;
                _HighlightRectangle.Size.Width = Size.Width;
                _HighlightRectangle.Size.Height = Size.Height;
                // Unlike DynamicLabel, merging also copies the tab order and the recognition
                // settings.
                m_nTabOrder = xFreeform.TabOrder;
                m_strDescription = xFreeform.Description;
                m_strCaption = xFreeform.Caption;
                _bAutoRecognize = xFreeform.AutoRecognize;
                _xLexicon = xFreeform.Lexicon;
                _strCustomLexiconName = xFreeform.CustomLexiconName;
                // Goes through the Type property, whose setter is internal, rather than writing
                // _Type directly.
                this.Type = xFreeform.Type;
                // Resolves the custom lexicon whenever a name is present, whatever the lexicon
                // kind. It stops at the first match, so duplicates resolve differently here than
                // in ResolveCustomLexicon.
                if (false == string.IsNullOrEmpty(_strCustomLexiconName))
                {
                    // When nothing matches, _xCustomLexicon keeps its previous value while
                    // _strCustomLexiconName already holds the merged name.
                    foreach (CustomLexicon xCL in ParentForm.CustomLexica)
                    {
                        if (xCL.Name == _strCustomLexiconName)
                        {
                            _xCustomLexicon = xCL;
                            break;
                        }
                    }
                }
                // Web layout settings are copied one field at a time. A field added to
                // FreeformFieldWebLayout is not merged unless a line for it is added here.
                WebLayout.AutoCapitalization = xFreeform.WebLayout.AutoCapitalization;
                WebLayout.AutoCorrect = xFreeform.WebLayout.AutoCorrect;
                WebLayout.AutoExpand = xFreeform.WebLayout.AutoExpand;
                WebLayout.CaptionDisplay = xFreeform.WebLayout.CaptionDisplay;
                WebLayout.DescriptionDisplay = xFreeform.WebLayout.DescriptionDisplay;
                WebLayout.DisplayInkingCanvas = xFreeform.WebLayout.DisplayInkingCanvas;
                WebLayout.DisplayTextBox = xFreeform.WebLayout.DisplayTextBox;
                WebLayout.WebDescription = xFreeform.WebLayout.WebDescription;
                WebLayout.WebGroup = xFreeform.WebLayout.WebGroup;

                // Data is combined with the other field's data, not replaced. The parent form's
                // helper returns the merged and sorted result, which becomes the new m_xData.
                m_xData = ParentForm.MergeAndSortData(m_xData, xFreeform.Data);

                // Ink data is handled the same way, through the matching ink helper on the parent
                // form.
                m_xInkData = ParentForm.MergeAndSortInkData(m_xInkData, xFreeform.InkData);
            }
        }

        /// <summary>
        /// The base attributes come first. If they fail, false is returned and none of this class's
        /// attributes are written. For the mergeable version, only the base attributes are written
        /// and the result is true.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // serialize base attributes
            if (false == base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
            {
                return false;
            }

            // serialize child attributes
            if (false == bMergeableVersion)
            {
                // An unlisted lexicon value leaves this empty, so LEXICON is written as an empty
                // string. On reading back, that matches no name and the lexicon stays at its
                // default.
                string strTemp = "";
                // Geometry, tab order, description and caption are written here only in the
                // non-mergeable version, together with the recognition and web settings.
                xXMLWriter.WriteAttributeString("REQUIRED", XMLBuilder.BoolToYesNo(Required));
                xXMLWriter.WriteAttributeString("POSITION", Geometry.Position);
                xXMLWriter.WriteAttributeString("SIZE", Geometry.Size);
                xXMLWriter.WriteAttributeString("TAB_ORDER", m_nTabOrder.ToString());
                xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
                xXMLWriter.WriteAttributeString("CAPTION", m_strCaption);
                // Type values other than the three listed write no TYPE attribute.
                switch (this.Type)
                {
                    case FreeformType.Diagram:
                        xXMLWriter.WriteAttributeString("TYPE", "DIAGRAM");
                        break;
                    case FreeformType.Signature:
                        xXMLWriter.WriteAttributeString("TYPE", "SIGNATURE");
                        break;
                    case FreeformType.Text:
                        xXMLWriter.WriteAttributeString("TYPE", "TEXT");
                        break;
                }
                xXMLWriter.WriteAttributeString("WEBGROUP", WebLayout.WebGroup);
                xXMLWriter.WriteAttributeString("WEBDESCRIPTION", WebLayout.WebDescription);
                // Display values other than Above and Below write no WEBDESCRIPTION_DISPLAY
                // attribute. The caption switch below does the same for WEBCAPTION_DISPLAY.
                switch (WebLayout.DescriptionDisplay)
                {
                    case TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Above:
                        xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "ABOVE");
                        break;
                    case TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Below:
                        xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "BELOW");
                        break;
                }
                switch (WebLayout.CaptionDisplay)
                {
                    case TalroVel.MiForms.WebLayout.CaptionDisplayValue.Display:
                        xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "DISPLAY");
                        break;
                    case TalroVel.MiForms.WebLayout.CaptionDisplayValue.Hide:
                        xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "HIDE");
                        break;
                }
                // Each of these five flags has a matching AddAttribute branch that reads it back
                // through YesNoToBool.
                xXMLWriter.WriteAttributeString("WEB_DISPLAY_TEXT_BOX", XMLBuilder.BoolToYesNo(WebLayout.DisplayTextBox));
                xXMLWriter.WriteAttributeString("WEBAUTOCORRECT", XMLBuilder.BoolToYesNo(WebLayout.AutoCorrect));
                xXMLWriter.WriteAttributeString("WEBAUTOCAPS", XMLBuilder.BoolToYesNo(WebLayout.AutoCapitalization));
                xXMLWriter.WriteAttributeString("WEBAUTOEXPAND", XMLBuilder.BoolToYesNo(WebLayout.AutoExpand));
                xXMLWriter.WriteAttributeString("WEB_DISPLAY_INKING_CANVAS", XMLBuilder.BoolToYesNo(WebLayout.DisplayInkingCanvas));

                xXMLWriter.WriteAttributeString("AUTO_RECOGNIZE", XMLBuilder.BoolToYesNo(_bAutoRecognize));
                // Each Lexicon member maps to the same uppercase word that AddAttribute accepts,
                // so every written value reads back to the same member. A new member needs an
                // entry in both places.
                switch (_xLexicon)
                {
                    case Lexicon.None:
                        strTemp = "NONE";
                        break;
                    case Lexicon.City:
                        strTemp = "CITY";
                        break;
                    case Lexicon.Country:
                        strTemp = "COUNTRY";
                        break;
                    case Lexicon.Custom:
                        strTemp = "CUSTOM";
                        break;
                    case Lexicon.Date:
                        strTemp = "DATE";
                        break;
                    case Lexicon.Email:
                        strTemp = "EMAIL";
                        break;
                    case Lexicon.FirstName:
                        strTemp = "FIRSTNAME";
                        break;
                    case Lexicon.Free:
                        strTemp = "FREE";
                        break;
                    case Lexicon.LastName:
                        strTemp = "LASTNAME";
                        break;
                    case Lexicon.Math:
                        strTemp = "MATH";
                        break;
                    case Lexicon.Nationality:
                        strTemp = "NATIONALITY";
                        break;
                    case Lexicon.Number:
                        strTemp = "NUMBER";
                        break;
                    case Lexicon.PhoneNumber:
                        strTemp = "PHONENUMBER";
                        break;
                    case Lexicon.Price:
                        strTemp = "PRICE";
                        break;
                    case Lexicon.Text:
                        strTemp = "TEXT";
                        break;
                    case Lexicon.Time:
                        strTemp = "TIME";
                        break;
                    case Lexicon.URL:
                        strTemp = "URL";
                        break;
                    case Lexicon.USState:
                        strTemp = "USSTATE";
                        break;
                    case Lexicon.USStateAbbreviation:
                        strTemp = "USSTATEABBREVIATION";
                        break;
                    case Lexicon.Zipcode:
                        strTemp = "ZIPCODE";
                        break;
                }
                // LEXICON is written on every non-mergeable write, even when its value is empty.
                xXMLWriter.WriteAttributeString("LEXICON", strTemp);
                // CUSTOM_LEXICON is written only for Custom, so a name held with another lexicon
                // kind is not saved.
                if (_xLexicon == Lexicon.Custom)
                {
                    xXMLWriter.WriteAttributeString("CUSTOM_LEXICON", _strCustomLexiconName);
                }
            }
            return true;
        }

        /// <summary>
        /// The base children are written first. Guesses are written only if those succeed, so a
        /// base failure means no guesses are written at all.
        /// </summary>
        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // serialize base children
            bool bReturnValue = base.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

            // serialize recognition guesses
            if (bReturnValue)
            {
                // Writing stops at the first guess that fails. The remaining guesses are skipped,
                // and false is returned.
                foreach (RecoGuess xObj in _RecoGuesses)
                {
                    if (bReturnValue)
                    {
                        bReturnValue = xObj.BuildXML(ref xXMLWriter, bMergeableVersion);
                    }
                }
            }

            return bReturnValue;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // An excluded field writes nothing, yet returns true so the parent's write still
            // carries on.
            if (!_IncludeInXML)
            {
                // exclude the FormObject from the exported XML
                return true;
            }

            // Make sure the tag name used here has no spaces so the various receiving parsing loops work correctly!
            xXMLWriter.WriteStartElement("FREEFORM");
            // Children are written only if all the attributes succeeded. Attributes have to be
            // written before any child element is started.
            bool bReturnValue = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (true == bReturnValue)
            {
                bReturnValue = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            }

            // Called on failure too, so the FREEFORM element is always closed even when the result
            // is false.
            xXMLWriter.WriteEndElement();

            return (bReturnValue);
        }

        /// <summary>
        /// Any tag other than RECO_GUESS goes to the base, which decides what other children exist.
        /// </summary>
        internal override FormObject CreateChild(string strObjectType)
        {
            // The child tag name is matched ignoring case.
            if (string.Compare(strObjectType, "RECO_GUESS", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new RecoGuess();
            }
            return base.CreateChild(strObjectType);
        }

        /// <summary>
        /// The base gets the first chance at the object. This class takes only objects the base
        /// declines, and returns false for anything that is not exactly a RecoGuess.
        /// </summary>
        internal override bool AddObject(FormObject xObj)
        {
            if (false == base.AddObject(xObj))
            {
                // This is an exact type match, so a type derived from RecoGuess is rejected.
                if (xObj.GetType() == typeof(RecoGuess))
                {
                    _RecoGuesses.Add(xObj);
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The base handles its own names first. Attribute names are matched case-sensitively with
        /// ==, and false comes back only for a name that neither the base nor this method knows.
        /// </summary>
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (false == base.AddAttribute(ref strName, strValue))
            {
                if (strName == "TYPE")
                {
                    // TYPE and LEXICON values are matched ignoring case. An unrecognised value
                    // leaves the current setting unchanged and still counts as handled.
                    string strType = strValue.ToUpper();

                    if (strType == "DIAGRAM")
                    {
                        this.Type = FreeformType.Diagram;
                    }
                    else if (strType == "SIGNATURE")
                    {
                        this.Type = FreeformType.Signature;
                    }
                    else if (strType == "TEXT")
                    {
                        this.Type = FreeformType.Text;
                    }
                }
                else if (strName == "LEXICON")
                {
                    // Upper-casing first means, for example, "zipcode" and "ZipCode" both select
                    // Lexicon.Zipcode.
                    string strTemp = strValue.ToUpper();
                    if (strTemp == "NONE")
                    {
                        _xLexicon = Lexicon.None;
                    }
                    else if (strTemp == "CITY")
                    {
                        _xLexicon = Lexicon.City;
                    }
                    else if (strTemp == "COUNTRY")
                    {
                        _xLexicon = Lexicon.Country;
                    }
                    else if (strTemp == "CUSTOM")
                    {
                        _xLexicon = Lexicon.Custom;
                    }
                    else if (strTemp == "DATE")
                    {
                        this._xLexicon = Lexicon.Date;
                    }
                    else if (strTemp == "EMAIL")
                    {
                        _xLexicon = Lexicon.Email;
                    }
                    else if (strTemp == "FIRSTNAME")
                    {
                        _xLexicon = Lexicon.FirstName;
                    }
                    else if (strTemp == "FREE")
                    {
                        _xLexicon = Lexicon.Free;
                    }
                    else if (strTemp == "LASTNAME")
                    {
                        _xLexicon = Lexicon.LastName;
                    }
                    else if (strTemp == "MATH")
                    {
                        _xLexicon = Lexicon.Math;
                    }
                    else if (strTemp == "NATIONALITY")
                    {
                        this._xLexicon = Lexicon.Nationality;
                    }
                    else if (strTemp == "NUMBER")
                    {
                        _xLexicon = Lexicon.Number;
                    }
                    else if (strTemp == "PHONENUMBER")
                    {
                        _xLexicon = Lexicon.PhoneNumber;
                    }
                    else if (strTemp == "PRICE")
                    {
                        _xLexicon = Lexicon.Price;
                    }
                    else if (strTemp == "TEXT")
                    {
                        _xLexicon = Lexicon.Text;
                    }
                    else if (strTemp == "TIME")
                    {
                        _xLexicon = Lexicon.Time;
                    }
                    else if (strTemp == "URL")
                    {
                        _xLexicon = Lexicon.URL;
                    }
                    else if (strTemp == "USSTATE")
                    {
                        _xLexicon = Lexicon.USState;
                    }
                    else if (strTemp == "USSTATEABBREVIATION")
                    {
                        _xLexicon = Lexicon.USStateAbbreviation;
                    }
                    else if (strTemp == "ZIPCODE")
                    {
                        _xLexicon = Lexicon.Zipcode;
                    }
                }
                else if (strName == "AUTO_RECOGNIZE")
                {
                    // AUTO_RECOGNIZE is read back through the same yes/no convention that
                    // BoolToYesNo writes.
                    _bAutoRecognize = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "CUSTOM_LEXICON")
                {
                    // Only the name is stored here. The CustomLexicon object is looked up later in
                    // ResolveCustomLexicon, so the order of LEXICON and CUSTOM_LEXICON in the XML
                    // does not matter.
                    _strCustomLexiconName = strValue;
                }
                else if (strName == "WEB_DISPLAY_TEXT_BOX")
                {
                    WebLayout.DisplayTextBox = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "WEBAUTOCORRECT")
                {
                    WebLayout.AutoCorrect = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "WEBAUTOCAPS")
                {
                    WebLayout.AutoCapitalization = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "WEBAUTOEXPAND")
                {
                    WebLayout.AutoExpand = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "WEB_DISPLAY_INKING_CANVAS")
                {
                    WebLayout.DisplayInkingCanvas = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "WEBGROUP")
                {
                    // WEBGROUP and WEBDESCRIPTION are stored exactly as given, with no case change
                    // or trimming.
                    WebLayout.WebGroup = strValue;
                }
                else if (strName == "WEBDESCRIPTION")
                {
                    WebLayout.WebDescription = strValue;
                }
                else if (strName == "WEBDESCRIPTION_DISPLAY")
                {
                    // Display values are matched case-sensitively, unlike TYPE and LEXICON. Other
                    // text is accepted but ignored.
                    if (strValue == "ABOVE")
                    {
                        WebLayout.DescriptionDisplay = TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Above;
                    }
                    else if (strValue == "BELOW")
                    {
                        WebLayout.DescriptionDisplay = TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Below;
                    }
                }
                else if (strName == "WEBCAPTION_DISPLAY")
                {
                    if (strValue == "DISPLAY")
                    {
                        WebLayout.CaptionDisplay = TalroVel.MiForms.WebLayout.CaptionDisplayValue.Display;
                    }
                    else if (strValue == "HIDE")
                    {
                        WebLayout.CaptionDisplay = TalroVel.MiForms.WebLayout.CaptionDisplayValue.Hide;
                    }
                }
                else
                {
                    // Tells the caller that neither this class nor its base recognised the
                    // attribute name.
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
