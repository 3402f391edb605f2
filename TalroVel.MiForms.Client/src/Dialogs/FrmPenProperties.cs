/*
 * Runs a pen dialog in which the user picks an ink colour from sixteen editable colour wells and
 * three vertical hue, saturation and luminance strips, and also picks a tip size and a highlighter
 * option. A mouse release on a strip stores one integer HSL component and the row of its marker.
 * GenerateImages then redraws all three strips, rebuilds the RGB colour, writes it into the active
 * well and caches it as three bytes. Picking a well sends its colour through SelectedColor, which
 * converts it to HSL and takes the same redraw path. The wells should be loaded through
 * CustomColors before SelectedPen is set, because the SelectedPen setter matches the pen's colour
 * against the wells' current colours.
 */
#region Usings

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Ink;

#endregion

namespace TalroVel.MiForms.Client.Dialogs {
	using Color = System.Drawing.Color;
	using Pen = System.Drawing.Pen;
    /// <summary>
    /// Dialog form whose state is the integer HSL triple with its three marker rows, the active
    /// well, and the cached RGB bytes of the last colour built from that triple.
    /// </summary>
    internal class FrmPenProperties : System.Windows.Forms.Form {
        #region Private Declarations

        /// <summary>
        /// Hue in whole degrees. A click on the hue strip gives 1 to 360; the SelectedColor setter
        /// gives the truncated hue of the converted colour.
        /// </summary>
        private int _nHue;
        /// <summary>
        /// Row of the hue marker in huePicBox. GenerateImages paints this row white and the rows
        /// just above and below it black.
        /// </summary>
        private int _nHueClickPos;
        /// <summary>
        /// Saturation as a whole percentage, 0 to 100. GenerateImages divides it by 100 before
        /// building colours.
        /// </summary>
        private int _nSat;
        /// <summary>
        /// Row of the saturation marker. Row 0 stands for full saturation.
        /// </summary>
        private int _nSatClickPos;
        /// <summary>
        /// Luminance as a whole percentage, 0 to 100, turned into a fraction the same way as
        /// saturation.
        /// </summary>
        private int _nLum;
        /// <summary>
        /// Row of the luminance marker. A new hue or saturation pick resets it to the middle row.
        /// </summary>
        private int _nLumClickPos;
        /// <summary>
        /// Well that receives every colour GenerateImages builds. It must be set before the first
        /// GenerateImages call, because that method writes straight into its BackColor.
        /// </summary>
        private PictureBox _xActiveColorWell;
        /// <summary>
        /// Bitmap reused for each hue strip redraw and shown through huePicBox.Image. The
        /// saturation and luminance bitmaps below are handled the same way.
        /// </summary>
        private Bitmap hue;
        private Bitmap saturation;
        private Bitmap luminance;
        /// <summary>
        /// Component container released in Dispose when it is not null.
        /// </summary>
        private Container components;
        /// <summary>
        /// Label that shows the current colour as "RGB: r, g, b" text.
        /// </summary>
        private Label redLabel;
        /// <summary>
        /// The _red, _green and _blue bytes cache the last colour built by GenerateImages.
        /// SelectedColor and SelectedPen read their colour from these bytes, not from a well.
        /// </summary>
        private byte _red;
        private byte _green;
        private byte _blue;
        private GroupBox groupBox1;
        private PictureBox lumPicBox;
        private PictureBox satPicBox;
        private Label label1;
        private Label label2;
        private Label label3;
        /// <summary>
        /// Wells 1 to 16 form a 4 by 4 grid of 40-pixel boxes, numbered row by row from the top
        /// left. CustomColors maps well n to array index n - 1.
        /// </summary>
        private PictureBox pbColorWell1;
        private Button btnCancel;
        private Button btnOK;
        private PictureBox pbColorWell2;
        private PictureBox pbColorWell4;
        private PictureBox pbColorWell3;
        private PictureBox pbColorWell8;
        private PictureBox pbColorWell7;
        private PictureBox pbColorWell6;
        private PictureBox pbColorWell5;
        private PictureBox pbColorWell16;
        private PictureBox pbColorWell15;
        private PictureBox pbColorWell14;
        private PictureBox pbColorWell13;
        private PictureBox pbColorWell12;
        private PictureBox pbColorWell11;
        private PictureBox pbColorWell10;
        private PictureBox pbColorWell9;
        private GroupBox groupBox2;
        /// <summary>
        /// The three tip radio buttons share groupBox2, so only one of them can be checked at a
        /// time. SelectedPen maps them to widths 30, 53 and 100.
        /// </summary>
        private RadioButton rbFine;
        private RadioButton rbMedium;
        private RadioButton rbBroad;
        /// <summary>
        /// When checked, SelectedPen multiplies the tip width by 8 and marks the pen as a
        /// highlighter.
        /// </summary>
        private CheckBox cbHighlighter;
        private Button btnHelp;
        /// <summary>
        /// Hue strip, 48 by 216 pixels. Its height sets how many distinct hues can be picked.
        /// </summary>
        private PictureBox huePicBox;

        #endregion

        #region Construction

        /// <summary>
        /// Builds the controls, creates the three strip bitmaps, then shows well 1's colour in the
        /// strips.
        /// </summary>
        internal FrmPenProperties () {
            InitializeComponent();

            // Each bitmap takes its width from its own box and its height from huePicBox. All
            // three strips are 216 rows high as laid out, so the heights agree.
            hue = new Bitmap(huePicBox.Width, huePicBox.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            saturation = new Bitmap(satPicBox.Width, huePicBox.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            luminance = new Bitmap(lumPicBox.Width, huePicBox.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // Assigned to the field rather than through ActiveColorWell, so well 1 keeps its
            // single-line border. This has to come before the next line, which ends in
            // GenerateImages writing to this well.
            _xActiveColorWell = pbColorWell1;
            // Goes through the SelectedColor setter: converts well 1's colour to HSL, places the
            // markers and draws all three strips for the first time.
            SelectedColor = pbColorWell1.BackColor;
        }

        #endregion

        #region Override Functions

        /// <summary>
        /// The component container is released only on managed disposal (disposing true).
        /// base.Dispose runs in every case.
        /// </summary>
        protected override void Dispose (bool disposing) {
            if(disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private Functions

        #region GUI

        /// <summary>
        /// Creates and lays out every control. SuspendLayout/ResumeLayout and BeginInit/EndInit
        /// around the property settings hold back layout and initialisation until all values are in
        /// place.
        /// </summary>
        private void InitializeComponent () {
            ComponentResourceManager resources = new ComponentResourceManager( typeof( FrmPenProperties ) );
            this.redLabel = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pbColorWell16 = new System.Windows.Forms.PictureBox();
            this.pbColorWell15 = new System.Windows.Forms.PictureBox();
            this.pbColorWell14 = new System.Windows.Forms.PictureBox();
            this.pbColorWell13 = new System.Windows.Forms.PictureBox();
            this.pbColorWell12 = new System.Windows.Forms.PictureBox();
            this.pbColorWell11 = new System.Windows.Forms.PictureBox();
            this.pbColorWell10 = new System.Windows.Forms.PictureBox();
            this.pbColorWell9 = new System.Windows.Forms.PictureBox();
            this.pbColorWell8 = new System.Windows.Forms.PictureBox();
            this.pbColorWell7 = new System.Windows.Forms.PictureBox();
            this.pbColorWell6 = new System.Windows.Forms.PictureBox();
            this.pbColorWell5 = new System.Windows.Forms.PictureBox();
            this.pbColorWell4 = new System.Windows.Forms.PictureBox();
            this.pbColorWell3 = new System.Windows.Forms.PictureBox();
            this.pbColorWell2 = new System.Windows.Forms.PictureBox();
            this.pbColorWell1 = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lumPicBox = new System.Windows.Forms.PictureBox();
            this.satPicBox = new System.Windows.Forms.PictureBox();
            this.huePicBox = new System.Windows.Forms.PictureBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbBroad = new System.Windows.Forms.RadioButton();
            this.rbMedium = new System.Windows.Forms.RadioButton();
            this.rbFine = new System.Windows.Forms.RadioButton();
            this.cbHighlighter = new System.Windows.Forms.CheckBox();
            this.btnHelp = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell16 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell15 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell14 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell13 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell12 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell11 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell10 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell9 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell8 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell7 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell6 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell5 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell4 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell3 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell2 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell1 ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.lumPicBox ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.satPicBox ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.huePicBox ) ).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // redLabel
            // 
            this.redLabel.Location = new System.Drawing.Point( 16, 224 );
            this.redLabel.Name = "redLabel";
            this.redLabel.Size = new System.Drawing.Size( 184, 23 );
            this.redLabel.TabIndex = 15;
            this.redLabel.Text = "RGB: ";
            this.redLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add( this.pbColorWell16 );
            this.groupBox1.Controls.Add( this.pbColorWell15 );
            this.groupBox1.Controls.Add( this.pbColorWell14 );
            this.groupBox1.Controls.Add( this.pbColorWell13 );
            this.groupBox1.Controls.Add( this.pbColorWell12 );
            this.groupBox1.Controls.Add( this.pbColorWell11 );
            this.groupBox1.Controls.Add( this.pbColorWell10 );
            this.groupBox1.Controls.Add( this.pbColorWell9 );
            this.groupBox1.Controls.Add( this.pbColorWell8 );
            this.groupBox1.Controls.Add( this.pbColorWell7 );
            this.groupBox1.Controls.Add( this.pbColorWell6 );
            this.groupBox1.Controls.Add( this.pbColorWell5 );
            this.groupBox1.Controls.Add( this.pbColorWell4 );
            this.groupBox1.Controls.Add( this.pbColorWell3 );
            this.groupBox1.Controls.Add( this.pbColorWell2 );
            this.groupBox1.Controls.Add( this.pbColorWell1 );
            this.groupBox1.Controls.Add( this.label3 );
            this.groupBox1.Controls.Add( this.label2 );
            this.groupBox1.Controls.Add( this.label1 );
            this.groupBox1.Controls.Add( this.lumPicBox );
            this.groupBox1.Controls.Add( this.satPicBox );
            this.groupBox1.Controls.Add( this.huePicBox );
            this.groupBox1.Controls.Add( this.redLabel );
            this.groupBox1.Location = new System.Drawing.Point( 8, 8 );
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size( 448, 272 );
            this.groupBox1.TabIndex = 20;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Color";
            // 
            // pbColorWell16
            // 
            this.pbColorWell16.BackColor = System.Drawing.Color.White;
            this.pbColorWell16.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell16.Location = new System.Drawing.Point( 160, 168 );
            this.pbColorWell16.Name = "pbColorWell16";
            this.pbColorWell16.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell16.TabIndex = 39;
            this.pbColorWell16.TabStop = false;
            // Each well's Click handler only makes that well active. The colour edit itself
            // happens on strip mouse releases.
            this.pbColorWell16.Click += new System.EventHandler( this.pbColorWell16_Click );
            // 
            // pbColorWell15
            // 
            this.pbColorWell15.BackColor = System.Drawing.Color.White;
            this.pbColorWell15.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell15.Location = new System.Drawing.Point( 112, 168 );
            this.pbColorWell15.Name = "pbColorWell15";
            this.pbColorWell15.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell15.TabIndex = 38;
            this.pbColorWell15.TabStop = false;
            this.pbColorWell15.Click += new System.EventHandler( this.pbColorWell15_Click );
            // 
            // pbColorWell14
            // 
            this.pbColorWell14.BackColor = System.Drawing.Color.White;
            this.pbColorWell14.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell14.Location = new System.Drawing.Point( 64, 168 );
            this.pbColorWell14.Name = "pbColorWell14";
            this.pbColorWell14.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell14.TabIndex = 37;
            this.pbColorWell14.TabStop = false;
            this.pbColorWell14.Click += new System.EventHandler( this.pbColorWell14_Click );
            // 
            // pbColorWell13
            // 
            this.pbColorWell13.BackColor = System.Drawing.Color.White;
            this.pbColorWell13.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell13.Location = new System.Drawing.Point( 16, 168 );
            this.pbColorWell13.Name = "pbColorWell13";
            this.pbColorWell13.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell13.TabIndex = 36;
            this.pbColorWell13.TabStop = false;
            this.pbColorWell13.Click += new System.EventHandler( this.pbColorWell13_Click );
            // 
            // pbColorWell12
            // 
            this.pbColorWell12.BackColor = System.Drawing.Color.White;
            this.pbColorWell12.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell12.Location = new System.Drawing.Point( 160, 120 );
            this.pbColorWell12.Name = "pbColorWell12";
            this.pbColorWell12.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell12.TabIndex = 35;
            this.pbColorWell12.TabStop = false;
            this.pbColorWell12.Click += new System.EventHandler( this.pbColorWell12_Click );
            // 
            // pbColorWell11
            // 
            this.pbColorWell11.BackColor = System.Drawing.Color.White;
            this.pbColorWell11.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell11.Location = new System.Drawing.Point( 112, 120 );
            this.pbColorWell11.Name = "pbColorWell11";
            this.pbColorWell11.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell11.TabIndex = 34;
            this.pbColorWell11.TabStop = false;
            this.pbColorWell11.Click += new System.EventHandler( this.pbColorWell11_Click );
            // 
            // pbColorWell10
            // 
            this.pbColorWell10.BackColor = System.Drawing.Color.White;
            this.pbColorWell10.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell10.Location = new System.Drawing.Point( 64, 120 );
            this.pbColorWell10.Name = "pbColorWell10";
            this.pbColorWell10.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell10.TabIndex = 33;
            this.pbColorWell10.TabStop = false;
            this.pbColorWell10.Click += new System.EventHandler( this.pbColorWell10_Click );
            // 
            // pbColorWell9
            // 
            this.pbColorWell9.BackColor = System.Drawing.Color.White;
            this.pbColorWell9.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell9.Location = new System.Drawing.Point( 16, 120 );
            this.pbColorWell9.Name = "pbColorWell9";
            this.pbColorWell9.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell9.TabIndex = 32;
            this.pbColorWell9.TabStop = false;
            this.pbColorWell9.Click += new System.EventHandler( this.pbColorWell9_Click );
            // 
            // pbColorWell8
            // 
            this.pbColorWell8.BackColor = System.Drawing.Color.White;
            this.pbColorWell8.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell8.Location = new System.Drawing.Point( 160, 72 );
            this.pbColorWell8.Name = "pbColorWell8";
            this.pbColorWell8.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell8.TabIndex = 31;
            this.pbColorWell8.TabStop = false;
            this.pbColorWell8.Click += new System.EventHandler( this.pbColorWell8_Click );
            // 
            // pbColorWell7
            // 
            this.pbColorWell7.BackColor = System.Drawing.Color.White;
            this.pbColorWell7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell7.Location = new System.Drawing.Point( 112, 72 );
            this.pbColorWell7.Name = "pbColorWell7";
            this.pbColorWell7.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell7.TabIndex = 30;
            this.pbColorWell7.TabStop = false;
            this.pbColorWell7.Click += new System.EventHandler( this.pbColorWell7_Click );
            // 
            // pbColorWell6
            // 
            this.pbColorWell6.BackColor = System.Drawing.Color.White;
            this.pbColorWell6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell6.Location = new System.Drawing.Point( 64, 72 );
            this.pbColorWell6.Name = "pbColorWell6";
            this.pbColorWell6.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell6.TabIndex = 29;
            this.pbColorWell6.TabStop = false;
            this.pbColorWell6.Click += new System.EventHandler( this.pbColorWell6_Click );
            // 
            // pbColorWell5
            // 
            this.pbColorWell5.BackColor = System.Drawing.Color.White;
            this.pbColorWell5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell5.Location = new System.Drawing.Point( 16, 72 );
            this.pbColorWell5.Name = "pbColorWell5";
            this.pbColorWell5.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell5.TabIndex = 28;
            this.pbColorWell5.TabStop = false;
            this.pbColorWell5.Click += new System.EventHandler( this.pbColorWell5_Click );
            // 
            // pbColorWell4
            // 
            this.pbColorWell4.BackColor = System.Drawing.Color.White;
            this.pbColorWell4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell4.Location = new System.Drawing.Point( 160, 24 );
            this.pbColorWell4.Name = "pbColorWell4";
            this.pbColorWell4.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell4.TabIndex = 27;
            this.pbColorWell4.TabStop = false;
            this.pbColorWell4.Click += new System.EventHandler( this.pbColorWell4_Click );
            // 
            // pbColorWell3
            // 
            this.pbColorWell3.BackColor = System.Drawing.Color.White;
            this.pbColorWell3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell3.Location = new System.Drawing.Point( 112, 24 );
            this.pbColorWell3.Name = "pbColorWell3";
            this.pbColorWell3.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell3.TabIndex = 26;
            this.pbColorWell3.TabStop = false;
            this.pbColorWell3.Click += new System.EventHandler( this.pbColorWell3_Click );
            // 
            // pbColorWell2
            // 
            this.pbColorWell2.BackColor = System.Drawing.Color.White;
            this.pbColorWell2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell2.Location = new System.Drawing.Point( 64, 24 );
            this.pbColorWell2.Name = "pbColorWell2";
            this.pbColorWell2.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell2.TabIndex = 25;
            this.pbColorWell2.TabStop = false;
            this.pbColorWell2.Click += new System.EventHandler( this.pbColorWell2_Click );
            // 
            // pbColorWell1
            // 
            this.pbColorWell1.BackColor = System.Drawing.Color.White;
            this.pbColorWell1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbColorWell1.Location = new System.Drawing.Point( 16, 24 );
            this.pbColorWell1.Name = "pbColorWell1";
            this.pbColorWell1.Size = new System.Drawing.Size( 40, 40 );
            this.pbColorWell1.TabIndex = 24;
            this.pbColorWell1.TabStop = false;
            this.pbColorWell1.Click += new System.EventHandler( this.pbColorWell1_Click );
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point( 384, 240 );
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size( 32, 23 );
            this.label3.TabIndex = 23;
            this.label3.Text = "Lum.";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point( 304, 240 );
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size( 32, 23 );
            this.label2.TabIndex = 22;
            this.label2.Text = "Sat.";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point( 224, 240 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 40, 23 );
            this.label1.TabIndex = 21;
            this.label1.Text = "Hue";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lumPicBox
            // 
            this.lumPicBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lumPicBox.Location = new System.Drawing.Point( 384, 24 );
            this.lumPicBox.Name = "lumPicBox";
            this.lumPicBox.Size = new System.Drawing.Size( 48, 216 );
            this.lumPicBox.TabIndex = 18;
            this.lumPicBox.TabStop = false;
            this.lumPicBox.MouseUp += new System.Windows.Forms.MouseEventHandler( this.lumPicBox_MouseUp );
            // 
            // satPicBox
            // 
            this.satPicBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.satPicBox.Location = new System.Drawing.Point( 304, 24 );
            this.satPicBox.Name = "satPicBox";
            this.satPicBox.Size = new System.Drawing.Size( 48, 216 );
            this.satPicBox.TabIndex = 16;
            this.satPicBox.TabStop = false;
            this.satPicBox.MouseUp += new System.Windows.Forms.MouseEventHandler( this.satPicBox_MouseUp );
            // 
            // huePicBox
            // 
            this.huePicBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.huePicBox.Location = new System.Drawing.Point( 224, 24 );
            this.huePicBox.Name = "huePicBox";
            this.huePicBox.Size = new System.Drawing.Size( 48, 216 );
            this.huePicBox.TabIndex = 14;
            this.huePicBox.TabStop = false;
            this.huePicBox.MouseUp += new System.Windows.Forms.MouseEventHandler( this.huePicBox_MouseUp );
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point( 280, 376 );
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size( 88, 32 );
            this.btnCancel.TabIndex = 22;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler( this.btnCancel_Click );
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point( 184, 376 );
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size( 88, 32 );
            this.btnOK.TabIndex = 21;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler( this.btnOK_Click );
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add( this.rbBroad );
            this.groupBox2.Controls.Add( this.rbMedium );
            this.groupBox2.Controls.Add( this.rbFine );
            this.groupBox2.Location = new System.Drawing.Point( 8, 296 );
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size( 248, 64 );
            this.groupBox2.TabIndex = 23;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Tip";
            // 
            // rbBroad
            // 
            this.rbBroad.Location = new System.Drawing.Point( 168, 24 );
            this.rbBroad.Name = "rbBroad";
            this.rbBroad.Size = new System.Drawing.Size( 72, 24 );
            this.rbBroad.TabIndex = 2;
            this.rbBroad.Text = "Broad";
            // 
            // rbMedium
            // 
            this.rbMedium.Location = new System.Drawing.Point( 88, 24 );
            this.rbMedium.Name = "rbMedium";
            this.rbMedium.Size = new System.Drawing.Size( 72, 24 );
            this.rbMedium.TabIndex = 1;
            this.rbMedium.Text = "Medium";
            // 
            // rbFine
            // 
            this.rbFine.Location = new System.Drawing.Point( 16, 24 );
            this.rbFine.Name = "rbFine";
            this.rbFine.Size = new System.Drawing.Size( 56, 24 );
            this.rbFine.TabIndex = 0;
            this.rbFine.Text = "Fine";
            // 
            // cbHighlighter
            // 
            this.cbHighlighter.Location = new System.Drawing.Point( 312, 320 );
            this.cbHighlighter.Name = "cbHighlighter";
            this.cbHighlighter.Size = new System.Drawing.Size( 112, 16 );
            this.cbHighlighter.TabIndex = 24;
            this.cbHighlighter.Text = "Highlighter";
            // 
            // btnHelp
            // 
            this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnHelp.Location = new System.Drawing.Point( 376, 376 );
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size( 88, 32 );
            this.btnHelp.TabIndex = 25;
            this.btnHelp.Text = "Help";
            this.btnHelp.Click += new System.EventHandler( this.btnHelp_Click );
            // 
            // FrmPenProperties
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size( 466, 423 );
            this.Controls.Add( this.btnHelp );
            this.Controls.Add( this.cbHighlighter );
            this.Controls.Add( this.groupBox2 );
            this.Controls.Add( this.btnCancel );
            this.Controls.Add( this.btnOK );
            this.Controls.Add( this.groupBox1 );
            // The border is fixed, but the minimum and maximum sizes below still bound the client
            // area the form can have.
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size( 600, 480 );
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size( 472, 448 );
            this.Name = "FrmPenProperties";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Pen";
            // HelpRequested fires on F1 and shares its handler with the Help button.
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler( this.FrmPenProperties_HelpRequested );
            this.groupBox1.ResumeLayout( false );
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell16 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell15 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell14 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell13 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell12 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell11 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell10 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell9 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell8 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell7 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell6 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell5 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell4 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell3 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell2 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbColorWell1 ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.lumPicBox ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.satPicBox ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.huePicBox ) ).EndInit();
            this.groupBox2.ResumeLayout( false );
            this.ResumeLayout( false );

        }

        /// <summary>
        /// Redraws the three strips from the integer HSL state, paints the markers, then builds the
        /// final colour, writes it to the active well and label, and caches it in _red, _green and
        /// _blue. Every strip pick and every SelectedColor assignment ends here.
        /// </summary>
        private void GenerateImages () {
            // Generate the hue image
            // - Saturation and luminance need to be set to 50% to see all the available colours
            Graphics graphics = Graphics.FromImage( hue );

            for(int y = 0; y < huePicBox.Height; y++) {
                // Hue grows with the loop index: y / H * 360. With H = 216, y = 162 gives 270
                // degrees.
                Utils.HSL hsl = new Utils.HSL(((float)y / ((float)huePicBox.Height)) * 360f, 0.5f, 0.5f);

                // The row is flipped, so hue rises toward the top. y = 162 is painted on row 54,
                // and the hue click handler reverses this exact mapping.
                int y2 = huePicBox.Height - y;
                // The marker is three rows thick: a white centre row with a black row on each
                // side, replacing the strip colour on those rows.
                if(y2 == _nHueClickPos) {
                    graphics.DrawLine(new Pen(Color.White), 0, y2, huePicBox.Width, y2);
                }
                else if(y2 == _nHueClickPos - 1 || y2 == _nHueClickPos + 1) {
                    graphics.DrawLine(new Pen(Color.Black), 0, y2, huePicBox.Width, y2);
                }

                else {
                    graphics.DrawLine(new Pen(hsl.RGB), 0, y2, huePicBox.Width, y2);
                }
            }
            // The bitmap is assigned to Image again after drawing, so the box shows the updated
            // strip.
            huePicBox.Image = hue;

            // Generate the saturation image
            // - Hue needs to set to the selected value and luminance to 50% so we can see the working
            // colours
            graphics = Graphics.FromImage( saturation );
            // The integer hue drives both remaining strips, so they always show a whole-degree
            // hue.
            float fHue = _nHue;

            int nSatHeight = satPicBox.Height;
            for(int y = 0; y < nSatHeight; y++) {
                // Saturation falls from 1.0 on row 0 to 1/216 on the last row, with luminance held
                // at 0.5. Rows are not flipped here, so markers are compared with y directly.
                Utils.HSL hsl = new Utils.HSL(fHue, (float)(nSatHeight - y) / (float)nSatHeight, 0.5f);

                if(y == _nSatClickPos) {
                    graphics.DrawLine(new Pen(Color.White), 0, y, satPicBox.Width, y);
                }
                else if(y == _nSatClickPos - 1 || y == _nSatClickPos + 1) {
                    graphics.DrawLine(new Pen(Color.Black), 0, y, satPicBox.Width, y);
                }

                else {
                    graphics.DrawLine(new Pen(hsl.RGB), 0, y, satPicBox.Width, y);
                }
            }
            satPicBox.Image = saturation;

            // Generate the luminance image
            // - Hue and saturation need to be set so we can see all the available colours.
            graphics = Graphics.FromImage( luminance );
            // Saturation percent back to a fraction: _nSat 75 gives 0.75.
            float fSat = ((float)_nSat / 100f);

            // This image has the hue and saturation set
            int nLumHeight = lumPicBox.Height;
            for (int y = 0; y < nLumHeight; y++) {
                // Luminance falls from 1.0 on row 0 to 1/216 on the last row, using the chosen hue
                // and saturation.
                Utils.HSL hsl = new Utils.HSL(fHue, fSat , (float)(nLumHeight - y) / (float)nLumHeight);

                if(y == _nLumClickPos) {
                    graphics.DrawLine(new Pen(Color.White), 0, y, lumPicBox.Width, y);
                }
                else if(y == _nLumClickPos - 1 || y == _nLumClickPos + 1) {
                    graphics.DrawLine(new Pen(Color.Black), 0, y, lumPicBox.Width, y);
                }

                else {
                    graphics.DrawLine(new Pen(hsl.RGB), 0, y, lumPicBox.Width, y);
                }
            }
            lumPicBox.Image = luminance;

            // The final colour comes from the three stored integers, so it carries their
            // truncation. For example, a 75.9 percent pick is stored and used as 75.
            float fLum = ((float)_nLum / 100f);
            Color color = new Utils.HSL(fHue, fSat, fLum).RGB;

            // Writing into the active well is what changes that well's stored colour. CustomColors
            // later reads it back from BackColor.
            _xActiveColorWell.BackColor = color;
            redLabel.Text = String.Format("RGB: {0}, {1}, {2}", color.R.ToString(), color.G.ToString(), color.B.ToString());
            // The cached bytes stay in step with the label and the well, and are the only source
            // for the SelectedColor getter and the SelectedPen getter.
            _red = color.R;
            _green = color.G;
            _blue = color.B;
        }

        /// <summary>
        /// Turns the release row into a hue, resets saturation and luminance to their defaults and
        /// redraws.
        /// </summary>
        private void huePicBox_MouseUp (object sender, System.Windows.Forms.MouseEventArgs e) {
            // Clamps the row to 0 through 215, because a release outside the box can report Y
            // below 0 or past the bottom.
            _nHueClickPos = Math.Max(Math.Min(e.Y, huePicBox.Height - 1), 0);
            // Inverse of the strip mapping: row 54 gives (int)(360 * 162 / 216) = 270. Row 0 gives
            // 360 and row 215 gives 1.
            _nHue = (int)(360f * (huePicBox.Height - _nHueClickPos) / (float)huePicBox.Height);

            // A new hue resets saturation to full, with its marker on the top row, and luminance
            // to half, with its marker in the middle row ((int)(216 * 0.5) = 108). Each hue pick
            // therefore starts from its purest colour.
            _nSat = 100;
            // Full saturation maps to row 0, the same row the SelectedColor setter uses for it.
            _nSatClickPos = 0;

            _nLum = 50;
            _nLumClickPos = (int)(lumPicBox.Height * 0.5);

            GenerateImages();
        }

        /// <summary>
        /// Keeps the hue, takes saturation from the release row and resets luminance to 50 percent
        /// on the middle row.
        /// </summary>
        private void satPicBox_MouseUp (object sender, System.Windows.Forms.MouseEventArgs e) {
            _nSatClickPos = Math.Max(Math.Min(e.Y, satPicBox.Height - 1), 0);
            // Row 0 gives 100 percent. Row 54 gives (int)(100 * 162 / 216) = 75, and row 215 gives
            // 0.
            _nSat = (int)(100f * (satPicBox.Height - _nSatClickPos) / (float)satPicBox.Height);

            _nLum = 50;
            _nLumClickPos = (int)(lumPicBox.Height * 0.5);

            GenerateImages();
        }

        /// <summary>
        /// Keeps hue and saturation and changes only luminance, with the same row-to-percent
        /// mapping as saturation.
        /// </summary>
        private void lumPicBox_MouseUp (object sender, System.Windows.Forms.MouseEventArgs e) {
            _nLumClickPos = Math.Max(Math.Min(e.Y, lumPicBox.Height - 1), 0);
            _nLum = (int)(100f * (lumPicBox.Height - _nLumClickPos) / (float)lumPicBox.Height);
            
            GenerateImages();
        }

        /// <summary>
        /// Marks the result as OK and closes the form. The caller reads SelectedPen and
        /// CustomColors afterwards.
        /// </summary>
        private void btnOK_Click (object sender, System.EventArgs e) {
            DialogResult = DialogResult.OK;

            Close();
        }

        /// <summary>
        /// Marks the result as Cancel and closes the form, leaving any edits in the wells and
        /// fields as they are.
        /// </summary>
        private void btnCancel_Click (object sender, System.EventArgs e) {
            DialogResult = DialogResult.Cancel;

            Close();
        }

        /// <summary>
        /// Each well handler only switches the active well. The setter then loads that well's
        /// colour into the strips.
        /// </summary>
        private void pbColorWell1_Click (object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell1;
        }

        private void pbColorWell2_Click (object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell2;
        }

        private void pbColorWell3_Click (object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell3;
        }

        private void pbColorWell4_Click (object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell4;
        }

        private void pbColorWell5_Click(object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell5;
        }

        private void pbColorWell6_Click(object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell6;
        }

        private void pbColorWell7_Click(object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell7;
        }

        private void pbColorWell8_Click(object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell8;
        }

        private void pbColorWell9_Click(object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell9;
        }

        private void pbColorWell10_Click(object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell10;
        }

        private void pbColorWell11_Click(object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell11;
        }

        private void pbColorWell12_Click(object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell12;
        }

        private void pbColorWell13_Click(object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell13;
        }

        private void pbColorWell14_Click(object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell14;
        }

        private void pbColorWell15_Click(object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell15;
        }

        /// <summary>
        /// Handlers for wells 1 through 16 differ only in which well they pass on.
        /// </summary>
        private void pbColorWell16_Click (object sender, System.EventArgs e) {
            ActiveColorWell = pbColorWell16;
        }

        /// <summary>
        /// Passes null event args, which is fine because the help handler does not read them.
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e) {
            FrmPenProperties_HelpRequested( this, null );
        }

        /// <summary>
        /// Opens the fixed pen-dialog topic in the help file named by Globals.HelpFile, with this
        /// form as the parent.
        /// </summary>
        private void FrmPenProperties_HelpRequested (object sender, HelpEventArgs hlpevent) {
            Help.ShowHelp( this, Globals.HelpFile, HelpNavigator.Topic, "dg_custom_pen.htm" );
        }

        #endregion

        #endregion

        #region Internal Properties

        /// <summary>
        /// The getter builds an opaque colour from the cached bytes, so it shows the last
        /// GenerateImages result, not a well's BackColor.
        /// </summary>
        internal Color SelectedColor {
            get {
                return Color.FromArgb(_red, _green, _blue);
            }

            // Converts the colour to HSL, places the three markers and redraws. The redraw also
            // writes the rebuilt colour back into the active well.
            set {
                Utils.HSL hsl = Utils.HSL.FromRGB( value );

                // The setter treats Hue as degrees on a 0 to 360 scale, and Saturation and
                // Luminance as fractions, since it scales them by 100.
                _nHue = (int)hsl.Hue;
                // Same mapping as the hue strip: hue 270 gives (90 / 360) * 216 = 54, the row a
                // click would report for 270.
                _nHueClickPos = (int)(((360f - hsl.Hue) / 360f) * huePicBox.Height);

                // Truncated to a whole percent, so 0.759 is stored as 75.
                _nSat = (int)(100f * hsl.Saturation);
                // Saturation 0.75 gives (0.25 * 216) = row 54. Full saturation gives row 0.
                _nSatClickPos = (int)((1f - hsl.Saturation) * satPicBox.Height);

                _nLum = (int)(100f * hsl.Luminance);
                // Luminance 0.5 gives row 108, the same middle row the click handlers reset to.
                _nLumClickPos = (int)((1f - hsl.Luminance) * lumPicBox.Height);

                GenerateImages();
            }
        }

        /// <summary>
        /// Builds a new pen from the cached colour and the tip and highlighter controls.
        /// </summary>
        internal TalroVel.MiForms.Pen SelectedPen {
            get {
                TalroVel.MiForms.Pen pen = new TalroVel.MiForms.Pen();
                                
                pen.Color = new TalroVel.MiForms.Color( _red, _green, _blue );
                // Fine is 30 and medium is 53. With no tip button checked, the final else gives
                // the broad width of 100.
                if(rbFine.Checked) {
                    pen.Width = 30f;
                }
                else if(rbMedium.Checked) {
                    pen.Width = 53f;
                }
                else {
                    pen.Width = 100f;
                }

                if(cbHighlighter.Checked) {
                    // The highlighter multiplies the width by 8, so 30, 53 and 100 become 240, 424
                    // and 800. It also sets transparency to 160.
                    pen.Width *= 8f;
                    pen.Transparency = (byte)160;
                    pen.HighlighterMode = true;
                }
                return pen;
            }

            // Picks the first well whose colour IsEqual the pen's colour, then sets the tip and
            // highlighter controls from the width.
            set {
                // Wells are tested from 1 to 16, so when several wells hold the same colour the
                // lowest-numbered one wins.
                if(value.Color.IsEqual(pbColorWell1.BackColor)) {
                    ActiveColorWell = pbColorWell1;
                }
                else if(value.Color.IsEqual(pbColorWell2.BackColor)) {
                    ActiveColorWell = pbColorWell2;
                }
                else if(value.Color.IsEqual(pbColorWell3.BackColor)) {
                    ActiveColorWell = pbColorWell3;
                }
                else if(value.Color.IsEqual(pbColorWell4.BackColor)) {
                    ActiveColorWell = pbColorWell4;
                }
                else if(value.Color.IsEqual(pbColorWell5.BackColor)) {
                    ActiveColorWell = pbColorWell5;
                }
                else if(value.Color.IsEqual(pbColorWell6.BackColor)) {
                    ActiveColorWell = pbColorWell6;
                }
                else if(value.Color.IsEqual(pbColorWell7.BackColor)) {
                    ActiveColorWell = pbColorWell7;
                }
                else if(value.Color.IsEqual(pbColorWell8.BackColor)) {
                    ActiveColorWell = pbColorWell8;
                }
                else if(value.Color.IsEqual(pbColorWell9.BackColor)) {
                    ActiveColorWell = pbColorWell9;
                }
                else if(value.Color.IsEqual(pbColorWell10.BackColor)) {
                    ActiveColorWell = pbColorWell10;
                }
                else if(value.Color.IsEqual(pbColorWell11.BackColor)) {
                    ActiveColorWell = pbColorWell11;
                }
                else if(value.Color.IsEqual(pbColorWell12.BackColor)) {
                    ActiveColorWell = pbColorWell12;
                }
                else if(value.Color.IsEqual(pbColorWell13.BackColor)) {
                    ActiveColorWell = pbColorWell13;
                }
                else if(value.Color.IsEqual(pbColorWell14.BackColor)) {
                    ActiveColorWell = pbColorWell14;
                }
                else if(value.Color.IsEqual(pbColorWell15.BackColor)) {
                    ActiveColorWell = pbColorWell15;
                }
                else if(value.Color.IsEqual(pbColorWell16.BackColor)) {
                    ActiveColorWell = pbColorWell16;
                }
                else {
                    // When no well matches, well 1 is selected with its own colour. The pen's
                    // colour is not copied into any well.
                    ActiveColorWell = pbColorWell1;
                }

                // The thresholds match the getter's outputs: a highlighter at 240 or less is fine,
                // 800 or more is broad, and anything between (such as 424) is medium.
                if(value.HighlighterMode) {
                    if(value.Width <= 240f) {
                        rbFine.Checked = true;
                    }
                    else if(value.Width >= 800f) {
                        rbBroad.Checked = true;
                    }
                    else {
                        rbMedium.Checked = true;
                    }

                    cbHighlighter.Checked = true;
                }
                else {
                    if(value.Width <= 30f) {
                        rbFine.Checked = true;
                    }
                    else if(value.Width >= 100f) {
                        rbBroad.Checked = true;
                    }
                    else {
                        rbMedium.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Colours of wells 1 to 16 as ARGB integers, in well order, so index 0 is well 1.
        /// </summary>
        internal int[] CustomColors {
            get {
                return new int[] { pbColorWell1.BackColor.ToArgb (), pbColorWell2.BackColor.ToArgb (),
                                   pbColorWell3.BackColor.ToArgb (), pbColorWell4.BackColor.ToArgb (),
                                   pbColorWell5.BackColor.ToArgb (), pbColorWell6.BackColor.ToArgb (),
                                   pbColorWell7.BackColor.ToArgb (), pbColorWell8.BackColor.ToArgb (),
                                   pbColorWell9.BackColor.ToArgb (), pbColorWell10.BackColor.ToArgb (),
                                   pbColorWell11.BackColor.ToArgb (), pbColorWell12.BackColor.ToArgb (),
                                   pbColorWell13.BackColor.ToArgb (), pbColorWell14.BackColor.ToArgb (),
                                   pbColorWell15.BackColor.ToArgb (), pbColorWell16.BackColor.ToArgb () };
            }

            // Reads indices 0 to 15, so an array shorter than 16 throws IndexOutOfRangeException
            // and a null array throws NullReferenceException. The setter does not redraw the
            // strips or change the cached colour.
            set {
                pbColorWell1.BackColor = Color.FromArgb( value[ 0 ] );
                pbColorWell2.BackColor = Color.FromArgb( value[ 1 ] );
                pbColorWell3.BackColor = Color.FromArgb( value[ 2 ] );
                pbColorWell4.BackColor = Color.FromArgb( value[ 3 ] );
                pbColorWell5.BackColor = Color.FromArgb( value[ 4 ] );
                pbColorWell6.BackColor = Color.FromArgb( value[ 5 ] );
                pbColorWell7.BackColor = Color.FromArgb( value[ 6 ] );
                pbColorWell8.BackColor = Color.FromArgb( value[ 7 ] );
                pbColorWell9.BackColor = Color.FromArgb( value[ 8 ] );
                pbColorWell10.BackColor = Color.FromArgb( value[ 9 ] );
                pbColorWell11.BackColor = Color.FromArgb( value[ 10 ] );
                pbColorWell12.BackColor = Color.FromArgb( value[ 11 ] );
                pbColorWell13.BackColor = Color.FromArgb( value[ 12 ] );
                pbColorWell14.BackColor = Color.FromArgb( value[ 13 ] );
                pbColorWell15.BackColor = Color.FromArgb( value[ 14 ] );
                pbColorWell16.BackColor = Color.FromArgb( value[ 15 ] );
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Switches which well receives colour edits, marks it with a sunken border and loads its
        /// colour into the picker.
        /// </summary>
        private PictureBox ActiveColorWell {
            get {
                return _xActiveColorWell;
            }

            set {
                // The null check covers the case where no well is active yet. The old well goes
                // back to the plain single-line border.
                if(_xActiveColorWell != null) {
                    _xActiveColorWell.BorderStyle = BorderStyle.FixedSingle;
                }

                _xActiveColorWell = value;
                // A null value throws here. Only the active well has the 3D border.
                _xActiveColorWell.BorderStyle = BorderStyle.Fixed3D;

                // Runs the SelectedColor setter, so picking a well redraws the strips and rewrites
                // that well with the colour rebuilt from the truncated HSL values.
                SelectedColor = _xActiveColorWell.BackColor;
            }
        }

        #endregion
    }
}
