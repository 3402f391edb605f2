/*
 * Defines data-contract classes that carry web display settings for form fields. A base WebLayout
 * holds the group, description text, description position and caption visibility. Subclasses add
 * settings for checkboxes, text fields, constrained text fields with a calendar mode, expandable
 * text fields and freeform fields. Only properties marked DataMember take part in data-contract
 * serialization, and the private fields behind them hold the defaults a newly constructed object
 * starts with.
 */
using System;

namespace TalroVel.MiForms
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class WebLayout
    {

        public WebLayout()
        {
        }

        private string _WebGroup = "";
        private string _WebDescription = "";
        /// <summary>
        /// Unset, these enum fields hold 0, so a new layout starts with DescriptionDisplay Above
        /// and CaptionDisplay Display; the explicit values keep those members at 0.
        /// </summary>
        private DescriptionDisplayValue _WebDescriptionDisplay;
        private CaptionDisplayValue _CaptionDisplay;


        [System.Runtime.Serialization.DataMember]
        public string WebGroup
        {
            get { return _WebGroup; }
            set { _WebGroup = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string WebDescription
        {
            get { return _WebDescription; }
            set { _WebDescription = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public DescriptionDisplayValue DescriptionDisplay
        {
            get { return _WebDescriptionDisplay; }
            set { _WebDescriptionDisplay = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public CaptionDisplayValue CaptionDisplay
        {
            get { return _CaptionDisplay; }
            set { _CaptionDisplay = value; }
        }

        public enum CaptionDisplayValue
        {
            Display = 0,
            Hide = 1,
        }

        public enum DescriptionDisplayValue
        {
            Above = 0,
            Below = 1,
        }
    }

    /// <summary>
    /// Adds how a checkbox section starts out and whether it collapses on entry. A new instance has
    /// InitialState ExpandedWhenNoDataPresent, the 0 member, and CollapseOnEntry false.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CheckboxWebLayout : WebLayout
    {
        private InitialStateValue _InitialState;
        private bool _CollapseOnEntry;

        [System.Runtime.Serialization.DataMember]
        public InitialStateValue InitialState
        {
            get { return _InitialState; }
            set { _InitialState = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public bool CollapseOnEntry
        {
            get { return _CollapseOnEntry; }
            set { _CollapseOnEntry = value; }
        }

        public enum InitialStateValue
        {
            ExpandedWhenNoDataPresent = 0,
            NeverExpanded = 1,
            AlwaysExpanded = 2,
        }
    }

    /// <summary>
    /// Both text options default to true through field initializers. DataContractSerializer creates
    /// objects without running constructors or field initializers, so if it reads data that lacks
    /// one of these members, that property stays false rather than true. _AutoCorrect is protected,
    /// so subclasses can set the field directly.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class TextFieldWebLayout : WebLayout
    {
        protected bool _AutoCorrect = true;
        [System.Runtime.Serialization.DataMember]
        public bool AutoCorrect
        {
            get { return _AutoCorrect; }
            set { _AutoCorrect = value; }
        }

        private bool _AutoCapitalization = true;
        [System.Runtime.Serialization.DataMember]
        public bool AutoCapitalization
        {
            get { return _AutoCapitalization; }
            set { _AutoCapitalization = value; }
        }
    }

    /// <summary>
    /// CalendarMode starts at the zero value of CalendarModeValue.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ConstrainedTextFieldWebLayout : TextFieldWebLayout
    {
        private TalroVel.MiForms.CalendarModeValue _CalendarMode;

        [System.Runtime.Serialization.DataMember]
        public TalroVel.MiForms.CalendarModeValue CalendarMode
        {
            get { return _CalendarMode; }
            set { _CalendarMode = value; }
        }

    }

    /// <summary>
    /// DisplayTextBox and AutoExpand default to true, with the same field-initializer caveat under
    /// data-contract deserialization as in TextFieldWebLayout.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ExpandableTextFieldWebLayout : TextFieldWebLayout
    {
        private bool _DisplayTextBox = true;

        [System.Runtime.Serialization.DataMember]
        public bool DisplayTextBox
        {
            get { return _DisplayTextBox; }
            set { _DisplayTextBox = value; }
        }

        private bool _AutoExpand = true;

        [System.Runtime.Serialization.DataMember]
        public bool AutoExpand
        {
            get { return _AutoExpand; }
            set { _AutoExpand = value; }
        }
    }

    /// <summary>
    /// Inherits the text and expandable settings and adds DisplayInkingCanvas, which is false by
    /// default.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class FreeformFieldWebLayout : ExpandableTextFieldWebLayout
    {
        private bool _DisplayInkingCanvas;

        [System.Runtime.Serialization.DataMember]
        public bool DisplayInkingCanvas
        {
            get { return _DisplayInkingCanvas; }
            set { _DisplayInkingCanvas = value; }
        }

    }
}
