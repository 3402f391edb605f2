/*
 * Records audio through the Windows MCI command-string interface, stores each recording as a WAV
 * attachment on the parent form, and plays recordings back with a WPF MediaPlayer. Each recording
 * is tied to this control by a Data entry in Audio entry mode: its Value holds the attachment ID
 * and its Tag holds the recording name. Lookups by name walk those entries and match them against
 * ParentForm.Attachments. IsRecording and IsPlaying gate the calls, so Record pairs with
 * StopRecording and Play pairs with StopPlay or the media-ended handler. Setters raise
 * ControlNeedsRedraw, data changes raise DataChanged, and the XML methods write and read the
 * control's settings.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Drawing;

namespace TalroVel.MiForms
{
    [Serializable]
    public class AudioAnnotation : FormControl
    {
        internal override event EventHandler DataChanged;
        internal override event EventHandler LockChanged;
        internal override event EventHandler HighlightChanged;
        internal override event EventHandler ControlNeedsRedraw;
        /// <summary>
        /// Resolution, sample rate and stereo are only stored here, read from XML attributes,
        /// written back out and copied on merge; the MCI commands below do not use them.
        /// </summary>
        private uint m_nResolution = 16;
        private uint m_nSampleRate = 11025;
        private double m_nButtonHeight = 1.25;
        private bool m_bShowButtons = true;
        private bool m_bDefault;
        private bool m_bStereo;
        /// <summary>
        /// Created anew by each successful Play call and set to null again when the media-ended
        /// handler runs.
        /// </summary>
        private System.Windows.Media.MediaPlayer _Player;
        /// <summary>
        /// Start time of the current recording. HandleRecord uses it for the one-second guard and
        /// StopRecording uses it for the attachment Length.
        /// </summary>
        private DateTime _RecordTime;
        /// <summary>
        /// Name passed to Record, held until StopRecording gives it to the new attachment.
        /// </summary>
        private string _RecordingName = "";
        private ButtonProperties _RecordButtonProperties = new ButtonProperties();
        private ButtonProperties _PlayButtonProperties = new ButtonProperties();
        private ButtonProperties _DeleteButtonProperties = new ButtonProperties();

        /// <summary>
        /// Sends MCI command strings to winmm. The alias "recsound" ties the open, record, save and
        /// close commands together, so only one recording can be open at a time.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "mciSendString")]
        private static extern int mciSendString(string command, string buffer, int bufferSize, int hwndCallback);

        /// <summary>
        /// Subscribes to all three button property sets, so a change to any button's appearance
        /// raises ControlNeedsRedraw through the handlers at the end of the class.
        /// </summary>
        internal AudioAnnotation()
        {
            _RecordButtonProperties.PropertyChanged += new EventHandler(RecordButtonProperties_PropertyChanged);
            _PlayButtonProperties.PropertyChanged += new EventHandler(PlayButtonProperties_PropertyChanged);
            _DeleteButtonProperties.PropertyChanged += new EventHandler(DeleteButtonProperties_PropertyChanged);
        }

        /// <summary>
        /// Releases base resources first, then closes and drops the button property objects and
        /// disposes both fonts. The getters for these return null afterwards.
        /// </summary>
        internal override void Close()
        {
            base.Close();
            _RecordButtonProperties.Close();
            _RecordButtonProperties = null;
            _PlayButtonProperties.Close();
            _PlayButtonProperties = null;
            _DeleteButtonProperties.Close();
            _DeleteButtonProperties = null;
            _Font.Dispose();
            _Font = null;
            _RenderFont.Dispose();
            _RenderFont = null;
        }

        public bool Default
        {
            get
            {
                return m_bDefault;
            }
        }

        public uint Resolution
        {
            get
            {
                return m_nResolution;
            }
        }

        public uint SampleRate
        {
            get
            {
                return m_nSampleRate;
            }
        }

        public bool Stereo
        {
            get
            {
                return m_bStereo;
            }
        }

        internal double ButtonHeight
        {
            get
            {
                return m_nButtonHeight;
            }
        }

        public bool ShowButtons
        {
            get
            {
                return m_bShowButtons;
            }
            set
            {
                m_bShowButtons = value;
                // The event is raised without comparing old and new values, so setting the same
                // value still asks for a redraw.
                if (ControlNeedsRedraw != null)
                    ControlNeedsRedraw(this, null);
            }
        }

        public override bool Locked
        {
            get
            {
                return base.Locked;
            }
            set
            {
                // Events fire only on a real change, so setting the current lock state again does
                // nothing.
                if (base.Locked != value)
                {
                    base.Locked = value;
                    if (ControlNeedsRedraw != null)
                        ControlNeedsRedraw(this, null);
                    if (LockChanged != null)
                        LockChanged(this, null);
                }
            }
        }

        internal override Rect HighlightRectangle
        {
            get
            {
                return base.HighlightRectangle;
            }
            set
            {
                base.HighlightRectangle = value;
                // _bHighlight and _bHighlightChange come from the base class. The new rectangle is
                // always stored, but listeners are told only while highlighting is on and change
                // notification is enabled.
                if (_bHighlight && _bHighlightChange)
                {
                    if (ControlNeedsRedraw != null)
                        ControlNeedsRedraw(this, null);
                    if (HighlightChanged != null)
                        HighlightChanged(this, null);
                }
            }
        }

        public override System.Drawing.Color HighlightColor
        {
            get
            {
                return base.HighlightColor;
            }
            set
            {
                base.HighlightColor = value;
                if (_bHighlight && _bHighlightChange)
                {
                    if (ControlNeedsRedraw != null)
                        ControlNeedsRedraw(this, null);
                    if (HighlightChanged != null)
                        HighlightChanged(this, null);
                }
            }
        }

        public override System.Drawing.Color HighlightRectangleColor
        {
            get
            {
                return base.HighlightRectangleColor;
            }
            set
            {
                base.HighlightRectangleColor = value;
                if (_bHighlight && _bHighlightChange)
                {
                    if (ControlNeedsRedraw != null)
                        ControlNeedsRedraw(this, null);
                    if (HighlightChanged != null)
                        HighlightChanged(this, null);
                }
            }
        }

        public override bool Highlight
        {
            get
            {
                return base.Highlight;
            }
            set
            {
                // Unlike the colour and rectangle setters, this one notifies on any real change,
                // whatever the value of _bHighlightChange.
                if (base.Highlight != value)
                {
                    base.Highlight = value;
                    if (ControlNeedsRedraw != null)
                        ControlNeedsRedraw(this, null);
                    if (HighlightChanged != null)
                        HighlightChanged(this, null);
                }
            }
        }

        public bool HasRecordings
        {
            get
            {
                // True as soon as one Audio entry exists, even if its attachment is no longer on
                // the parent form.
                foreach (Data xData in this.Data)
                {
                    if (xData.EntryMode.Equals(DataEntryMode.Audio))
                        return true;

                }
                return false;
            }
        }

        public override Data CurrentData
        {
            get
            {
                //	This works for text entry only.
                DateTime xLatest = DateTimeUtils.UnixTimestampToDateTime(0);
                Data xCurrent = null;

                foreach (Data xData in this.Data)
                {
                    if (xData.EntryMode != DataEntryMode.Audio)
                    {
                        // The comparison is <=, so a tie goes to the later entry in the list. For
                        // example, two entries stamped 10:00 and one stamped 09:00 yield the
                        // second 10:00 entry.
                        if (xLatest <= xData.Timestamp)
                        {
                            xLatest = xData.Timestamp;
                            xCurrent = xData;
                        }
                    }
                }

                return xCurrent;
            }
        }

        public ButtonProperties RecordButtonProperties
        {
            get
            {
                return _RecordButtonProperties;
            }
        }

        public ButtonProperties PlayButtonProperties
        {
            get
            {
                return _PlayButtonProperties;
            }
        }

        public ButtonProperties DeleteButtonProperties
        {
            get
            {
                return _DeleteButtonProperties;
            }
        }

        /// <summary>
        /// The web layout settings live in this object; MergeFrom, WriteXMLAttributes and
        /// AddAttribute all read or write its fields.
        /// </summary>
        public ExpandableTextFieldWebLayout WebLayout
        {
            get
            {
                return _WebLayout;
            }
            internal set
            {
                _WebLayout = value;
            }
        }

        protected ExpandableTextFieldWebLayout _WebLayout = new ExpandableTextFieldWebLayout();
        private System.Drawing.Color _BackColor = SystemColors.Window;
        private System.Drawing.Color _ForeColor = SystemColors.WindowText;
        /// <summary>
        /// Font and RenderFont start as separate objects, so Close can dispose each of them once.
        /// </summary>
        private Font _Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
        private Font _RenderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
        private System.Drawing.Color _RenderColor = SystemColors.WindowText;

        public System.Drawing.Color BackColor
        {
            get
            {
                return _BackColor;
            }
            set
            {
                _BackColor = value;
                if (ControlNeedsRedraw != null)
                    ControlNeedsRedraw(this, null);
            }
        }

        public System.Drawing.Color ForeColor
        {
            get
            {
                return _ForeColor;
            }
            set
            {
                _ForeColor = value;
                // Setting ForeColor also resets RenderColor. RenderColor can be set on its own
                // afterwards without touching ForeColor.
                _RenderColor = value;
                if (ControlNeedsRedraw != null)
                    ControlNeedsRedraw(this, null);
            }
        }

        public Font Font
        {
            get
            {
                return _Font;
            }
            set
            {
                // Stores a new Font built from the value's name, size and style instead of keeping
                // the caller's object. RenderFont gets its own separate copy the same way.
                _Font = new Font(value.Name, value.Size, value.Style);
                RenderFont = value;
                if (ControlNeedsRedraw != null)
                    ControlNeedsRedraw(this, null);
            }
        }

        public Font RenderFont
        {
            get
            {
                return _RenderFont;
            }
            set
            {
                // Only RenderFont changes here. No redraw is raised, unlike the Font setter.
                _RenderFont = new Font(value.Name, value.Size, value.Style);
            }
        }

        public System.Drawing.Color RenderColor
        {
            get
            {
                return _RenderColor;
            }
            set
            {
                _RenderColor = value;
            }
        }

        internal bool IsRecording { get; set; }

        internal bool IsPlaying { get; set; }

        /// <summary>
        /// Acts as a toggle for the record button. While recording, a stop request is honoured only
        /// after at least one second. For example, a press 0.4 s after starting is ignored and the
        /// recording continues.
        /// </summary>
        internal void HandleRecord()
        {
            if (IsRecording)
            {
                if ((DateTime.Now - _RecordTime).TotalSeconds >= 1)
                    StopRecording();
            }
            else
            {
                // Builds a default name from a localized resource string plus the current time to
                // the second. Two presses within the same second would produce the same name, and
                // Record then refuses the duplicate.
                Record(Globals.rm.GetString("Recording") + " @ " + DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss"));
            }
        }

        /// <summary>
        ///     Method to record audio
        /// </summary>
        /// <returns>True to success</returns>
        public bool Record(string strName)
        {
            // A second Record call while one is in progress returns false rather than opening
            // another MCI device.
            if (IsRecording)
                return false;

            // Check for a duplicate recording
            foreach (Data xData in m_xData)
            {
                if (xData.EntryMode == DataEntryMode.Audio)
                {
                    foreach (AttachmentData xValue in ParentForm.Attachments)
                    {
                        if (xData.Value == xValue.ID && xValue.Name == strName)
                        {
                            return false;
                        }
                    }
                }
            }

            try
            {
                // Opens a new waveaudio device under the alias "recsound" and starts capturing.
                // The start time and name are stored only after both commands are sent.
                mciSendString("open new Type waveaudio Alias recsound", "", 0, 0);
                mciSendString("record recsound", "", 0, 0);
                _RecordTime = DateTime.Now;
                _RecordingName = strName;
                IsRecording = true;
                if (ControlNeedsRedraw != null)
                    ControlNeedsRedraw(this, null);
            }
            catch (Exception errors)
            {
                // Exceptions thrown by these calls are written to the console and reported as
                // false. The integer results of mciSendString are not examined.
                Console.WriteLine(errors.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        ///     Method to stop recording
        /// </summary>
        /// <returns>True to success</returns>
        public bool StopRecording()
        {
            if (!IsRecording)
                return false;

            // The device saves to a fresh temporary .wav path. The bytes are then copied into the
            // attachment, so the file can be deleted straight away.
            string fil = TempFileHandler.GetTempFileName(".wav");
            string buf = string.Format("save recsound {0}", fil);

            mciSendString(buf, "", 0, 0);
            mciSendString("close recsound", "", 0, 0);

            AttachmentData audioObj = null;
            audioObj = ParentForm.CreateAttachmentData();
            audioObj.SystemAdded_RW = true;
            audioObj.SetBinaryDataFromFile(fil);
            System.IO.File.Delete(fil);
            // Also deletes the same path with its last four characters, the ".wav" extension,
            // removed.
            System.IO.File.Delete(fil.Substring(0, fil.Length - 4));

            audioObj.Name = _RecordingName;
            audioObj.MIMEType = "audio/wav";
            TimeSpan ts = (DateTime.Now - _RecordTime);
            double dlength = ts.TotalSeconds;
            // Length is the elapsed time since Record in seconds, rounded to one decimal. For
            // example, 3.46 s is stored as 3.5.
            audioObj.Length = Math.Round(dlength, 1);
            // The ID combines the control name with the current tick count, giving each recording
            // of this control its own ID.
            audioObj.ID_RW = "AudioAnnotation_" + this.Name + "_" + DateTime.Now.Ticks.ToString();

            // The attachment is added before the Data entry is created, so the entry's Value
            // always refers to an attachment that is already on the form.
            ParentForm.AddAttachment(audioObj);

            Data data = null;
            data = ParentForm.CreateData();

            data.EntryMode = DataEntryMode.Audio;
            data.Value = audioObj.ID;
            // Tag holds the recording name. HandlePlay and HandleDelete match list items against
            // this Tag.
            data.Tag = audioObj.Name;

            m_xData.Add(data);

            // The flag is cleared only after the data is added, and DataChanged fires before the
            // redraw request.
            IsRecording = false;
            if (DataChanged != null)
                DataChanged(this, null);
            if (ControlNeedsRedraw != null)
                ControlNeedsRedraw(this, null);
            return true;
        }

        /// <summary>
        /// Acts as a toggle for the play button: it stops playback when playing, otherwise it
        /// resolves the selected list item to a recording name and plays it.
        /// </summary>
        internal void HandlePlay(int selectedIndex, Object selectedItem)
        {
            if (IsPlaying)
            {
                StopPlay();
            }
            else
            {
                if (selectedIndex > -1)
                {
                    // If no entry matches, this empty Data stays in place, and its Value is
                    // compared against the attachments below.
                    Data audio = new Data();
                    String strTag;

                    // Strips the ListBoxItem type prefix from the item's text and keeps its first
                    // 31 characters, which are compared against each audio entry's Tag.
                    strTag = selectedItem.ToString().Replace("System.Windows.Controls.ListBoxItem: ", "");
                    strTag = strTag.Substring(0, 31);

                    foreach (Data xData in m_xData)
                    {
                        if (xData.EntryMode == DataEntryMode.Audio)
                        {
                            if (xData.Tag == strTag)
                            {
                                audio = xData;
                                break;
                            }
                        }
                    }

                    foreach (AttachmentData xValue in ParentForm.Attachments)
                    {
                        if (audio.Value == xValue.ID)
                        {
                            // Play searches by name again, so the lookup runs from name to
                            // attachment a second time.
                            Play(xValue.Name);
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        ///     Method to play back a recorded Audio annotation by its name
        /// </summary>
        /// <returns>True to success</returns>
        public bool Play(string strName)
        {
            // Playback is refused while recording or while something is already playing.
            if (IsRecording || IsPlaying)
                return false;

            AttachmentData audio = null;

            foreach (Data xData in m_xData)
            {
                if (xData.EntryMode == DataEntryMode.Audio)
                {
                    foreach (AttachmentData xValue in ParentForm.Attachments)
                    {
                        if (xValue.ID == xData.Value)
                        {
                            // The search does not stop at a match, so if several recordings share
                            // the name, the last one in list order is played.
                            if (xValue.Name == strName)
                            {
                                audio = xValue;
                            }
                        }
                    }
                }
            }

            if (audio == null)
                return false;

            _Player = new System.Windows.Media.MediaPlayer();
            _Player.MediaEnded += _Player_MediaEnded;

            _PlayFile = TempFileHandler.GetTempFileName(".wav");
            // Writes the attachment bytes to a temporary .wav file, because MediaPlayer opens
            // media from a URI. The file stays on disk until playback ends or is stopped.
            System.IO.File.WriteAllBytes(_PlayFile, audio.BinaryData);
            _Player.Open(new Uri(_PlayFile, UriKind.Absolute));

            _Player.Play();
            IsPlaying = true;
            if (ControlNeedsRedraw != null)
                ControlNeedsRedraw(this, null);


            return true;
        }

        /// <summary>
        /// Path of the temporary file for the current playback. The media-ended handler and
        /// StopPlay both delete it.
        /// </summary>
        string _PlayFile = "";

        /// <summary>
        /// Runs when MediaPlayer reaches the end. It deletes the temporary file and its
        /// extensionless counterpart, clears IsPlaying and drops the player.
        /// </summary>
        private void _Player_MediaEnded(object sender, EventArgs e)
        {
            System.IO.File.Delete(_PlayFile);
            System.IO.File.Delete(_PlayFile.Substring(0, _PlayFile.Length - 4));
            IsPlaying = false;
            _Player = null;

            if (ControlNeedsRedraw != null)
                ControlNeedsRedraw(this, null);
        }

        /// <summary>
        ///     Method to stop playback
        /// </summary>
        /// <returns>True to success</returns>
        public bool StopPlay()
        {
            // Works only while playing and not recording. Unlike the media-ended handler, it stops
            // the player but leaves _Player set.
            if (IsRecording || !IsPlaying)
                return false;

            _Player.Stop();
            System.IO.File.Delete(_PlayFile);
            System.IO.File.Delete(_PlayFile.Substring(0, _PlayFile.Length - 4));            
            IsPlaying = false;

            if (ControlNeedsRedraw != null)
                ControlNeedsRedraw(this, null);

            return true;
        }

        /// <summary>
        /// Resolves the selected list item to a recording name the same way HandlePlay does, then
        /// removes that recording by name.
        /// </summary>
        internal void HandleDelete(int selectedIndex, Object selectedItem)
        {
            if (selectedIndex > -1)
            {
                Data audio = new Data();
                String strTag;

                strTag = selectedItem.ToString().Replace("System.Windows.Controls.ListBoxItem: ", "");
                strTag = strTag.Substring(0, 31);

                foreach (Data xData in m_xData)
                {
                    if (xData.EntryMode == DataEntryMode.Audio)
                    {
                        if (xData.Tag == strTag)
                        {
                            audio = xData;
                            break;
                        }
                    }
                }

                // Stays empty if no attachment matches, and Delete then finds nothing and returns
                // false. The redraw is requested in either case.
                string name = "";
                foreach (AttachmentData xValue in ParentForm.Attachments)
                {
                    if (audio.Value == xValue.ID)
                    {
                        name = xValue.Name;
                    }
                }

                Delete(name);
                if (ControlNeedsRedraw != null)
                    ControlNeedsRedraw(this, null);
            }
        }

        /// <summary>
        ///     Method to delete a Audio annotation that has already been recorded
        /// </summary>
        /// <returns>True to success</returns>
        public bool Delete(string strName)
        {
            // Deletion is refused while a recording is in progress.
            if (IsRecording || IsRecording)
                return false;

            AttachmentData audio = null;
            Data data = null;

            foreach (Data xData in m_xData)
            {
                if (xData.EntryMode == DataEntryMode.Audio)
                {
                    foreach (AttachmentData xValue in ParentForm.Attachments)
                    {
                        if (xValue.ID == xData.Value)
                        {
                            // The last matching pair in list order wins, so only one recording is
                            // removed per call even if the name repeats.
                            if (xValue.Name == strName)
                            {
                                audio = xValue;
                                data = xData;
                            }
                        }
                    }
                }
            }

            if (audio == null)
                return false;

            // Removes the attachment from the form first, then the Data entry that pointed to it,
            // then raises DataChanged.
            ParentForm.RemoveAttachment(audio);
            m_xData.Remove(data);

            if (DataChanged != null)
                DataChanged(this, null);

            if (ControlNeedsRedraw != null)
                ControlNeedsRedraw(this, null);

            return true;
        }

        /// <summary>
        ///     Method to get an array of recordings made of the form
        /// </summary>
        public ArrayList ListRecordings()
        {
            ArrayList xRecordingNames = new ArrayList();

            foreach (Data xData in m_xData)
            {
                if (xData.EntryMode == DataEntryMode.Audio)
                {
                    foreach (AttachmentData xValue in ParentForm.Attachments)
                    {
                        if (xData.Value == xValue.ID)
                        {
                            xRecordingNames.Add(xValue.Name);
                        }
                    }
                }
            }

            return xRecordingNames;
        }

        /// <summary>
        /// Copies layout and settings from another AudioAnnotation and merges its data into this
        /// one; any other object type is ignored.
        /// </summary>
        internal override void MergeFrom(FormObject xObj)
        {
            AudioAnnotation xMerge = xObj as AudioAnnotation;
            if (xMerge != null)
            {
                this.Geometry = TalroVel.MiForms.Geometry.Clone(xMerge.Geometry);
                // The highlight rectangle is reset to the merged position and size so that it
                // matches the new geometry.
                _HighlightRectangle.Location.X = this.Position.X;
                _HighlightRectangle.Location.Y = this.Position.Y;
                _HighlightRectangle.Size.Width = this.Size.Width;
                _HighlightRectangle.Size.Height = this.Size.Height;
                m_strDescription = xMerge.Description;
                m_strCaption = xMerge.Caption;

                m_bDefault = xMerge.Default;
                m_nResolution = xMerge.Resolution;
                m_nSampleRate = xMerge.SampleRate;
                m_bStereo = xMerge.Stereo;
                m_bShowButtons = xMerge.ShowButtons;

                this.WebLayout.AutoCapitalization = xMerge.WebLayout.AutoCapitalization;
                this.WebLayout.AutoCorrect = xMerge.WebLayout.AutoCorrect;
                this.WebLayout.AutoExpand = xMerge.WebLayout.AutoExpand;
                this.WebLayout.CaptionDisplay = xMerge.WebLayout.CaptionDisplay;
                this.WebLayout.DescriptionDisplay = xMerge.WebLayout.DescriptionDisplay;
                this.WebLayout.DisplayTextBox = xMerge.WebLayout.DisplayTextBox;
                this.WebLayout.WebDescription = xMerge.WebLayout.WebDescription;
                this.WebLayout.WebGroup = xMerge.WebLayout.WebGroup;

                // Data and ink data are merged and sorted by the parent form rather than replaced,
                // so local recordings are kept alongside those from the merged control.
                m_xData = ParentForm.MergeAndSortData(m_xData, xMerge.Data);
                m_xInkData = ParentForm.MergeAndSortInkData(m_xInkData, xMerge.InkData);
            }
        }

        /// <summary>
        /// Base attributes are written first, and their failure stops the write. A mergeable
        /// version gets only the base attributes; everything below is skipped.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
                return false;

            if (!bMergeableVersion)
            {
                xXMLWriter.WriteAttributeString("REQUIRED", XMLBuilder.BoolToYesNo(Required));

                xXMLWriter.WriteAttributeString("POSITION", Geometry.Position);
                xXMLWriter.WriteAttributeString("SIZE", Geometry.Size);

                xXMLWriter.WriteAttributeString("TAB_ORDER", m_nTabOrder.ToString());
                xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
                xXMLWriter.WriteAttributeString("CAPTION", m_strCaption);
                xXMLWriter.WriteAttributeString("WEBGROUP", WebLayout.WebGroup);
                xXMLWriter.WriteAttributeString("WEBDESCRIPTION", WebLayout.WebDescription);
                // Only the two listed values are written. Any other DescriptionDisplay value omits
                // the attribute, and the same holds for CaptionDisplay below.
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
                xXMLWriter.WriteAttributeString("WEB_DISPLAY_TEXT_BOX", XMLBuilder.BoolToYesNo(WebLayout.DisplayTextBox));
                xXMLWriter.WriteAttributeString("WEBAUTOCORRECT", XMLBuilder.BoolToYesNo(WebLayout.AutoCorrect));
                xXMLWriter.WriteAttributeString("WEBAUTOCAPS", XMLBuilder.BoolToYesNo(WebLayout.AutoCapitalization));
                xXMLWriter.WriteAttributeString("WEBAUTOEXPAND", XMLBuilder.BoolToYesNo(WebLayout.AutoExpand));

                xXMLWriter.WriteAttributeString("DEFAULT", XMLBuilder.BoolToYesNo(m_bDefault));
                xXMLWriter.WriteAttributeString("RESOLUTION", m_nResolution.ToString());
                xXMLWriter.WriteAttributeString("SAMPLE_RATE", m_nSampleRate.ToString());
                xXMLWriter.WriteAttributeString("STEREO", XMLBuilder.BoolToYesNo(m_bStereo));
                xXMLWriter.WriteAttributeString("SHOW_BUTTONS", XMLBuilder.BoolToYesNo(m_bShowButtons));
            }

            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // A control excluded from XML writes nothing but still reports success, so the
            // caller's build continues.
            if (!_IncludeInXML) return true;

            xXMLWriter.WriteStartElement("AUDIO_ANNOTATION");
            bool bOK = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (bOK) bOK = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            // The end element is written even when attributes or children fail, so the XML element
            // stays balanced.
            xXMLWriter.WriteEndElement();
            return bOK;
        }

        /// <summary>
        /// The base class gets first chance at each attribute. Names it does not handle are matched
        /// here, and false means the name is unknown to both.
        /// </summary>
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                if (strName == "RESOLUTION")
                {
                    // Convert.ToUInt32 throws on text that is not a number or is out of the uint
                    // range.
                    m_nResolution = Convert.ToUInt32(strValue);
                }
                else if (strName == "SAMPLE_RATE")
                {
                    m_nSampleRate = Convert.ToUInt32(strValue);
                }
                else if (strName == "STEREO")
                {
                    m_bStereo = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "SHOW_BUTTONS")
                {
                    m_bShowButtons = XMLParser.YesNoToBool(strValue);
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
                else if (strName == "WEBGROUP")
                {
                    WebLayout.WebGroup = strValue;
                }
                else if (strName == "WEBDESCRIPTION")
                {
                    WebLayout.WebDescription = strValue;
                }
                else if (strName == "WEBDESCRIPTION_DISPLAY")
                {
                    // Values other than ABOVE and BELOW leave the setting unchanged, yet the
                    // attribute still counts as handled and true is returned.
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
                    return false;
            }

            return true;
        }

        /// <summary>
        /// All three button handlers do the same thing: they turn a button property change into a
        /// ControlNeedsRedraw request.
        /// </summary>
        private void RecordButtonProperties_PropertyChanged(object sender, EventArgs e)
        {
            if (ControlNeedsRedraw != null)
                ControlNeedsRedraw(this, null);
        }

        private void PlayButtonProperties_PropertyChanged(object sender, EventArgs e)
        {
            if (ControlNeedsRedraw != null)
                ControlNeedsRedraw(this, null);
        }

        private void DeleteButtonProperties_PropertyChanged(object sender, EventArgs e)
        {
            if (ControlNeedsRedraw != null)
                ControlNeedsRedraw(this, null);
        }
    }
}
