/*
 * Shows a modal form that edits the settings for saving an image sequence: target directory,
 * filename prefix, per-attribute filename parts, image format and JPEG quality, capture interval,
 * end conditions and hotkey. The constructor makes a working copy of the caller's
 * SequenceSettings. The Load handler fills the controls from that copy and builds one row per
 * available attribute. From then on, each control handler writes its value into the copy as soon
 * as it changes. OK and Apply run SaveSettings, which validates the text boxes and only then
 * copies the working values back into the caller's object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Linq;

namespace ICCapture.Net
{
    /// <summary>
    /// Edits a private copy of the settings and copies it back into the caller's object only when
    /// validation in SaveSettings passes, so Cancel leaves the caller's settings untouched.
    /// </summary>
    public class SequenceSettingsDialog : Form
    {
        /// <summary>
        /// The caller's object, kept by reference: a successful save changes this same instance,
        /// and no new object is handed back.
        /// </summary>
        private SequenceSettings _modelSettings;
        private SequenceSettings _settings;

        private List<SequenceSettingsAttribute> sequenceAttributes;

        public SequenceSettingsDialog(SequenceSettings settings)
        {
            // UpdateControl is given the form after InitializeComponent, so the designer controls
            // already exist when their texts are looked up.
            InitializeComponent();
            // The resource manager is assigned before UpdateControl runs, so the lookups use
            // Localization.ResourceManager.
            Util.LocalizationManager.Resource = Localization.ResourceManager;
            Util.LocalizationManager.UpdateControl((Control)this);

            _modelSettings = settings;
            // Every control handler writes into this copy. _modelSettings changes only through
            // Override in SaveSettings.
            _settings = new SequenceSettings();
            _settings.Override(_modelSettings);

            // The attribute objects come from the copy, so the closures in the Load handler update
            // the copy's attributes.
            this.sequenceAttributes = _settings.Attributes;


        }
        private void SequenceSettingsDialog_Load(object sender, EventArgs e)
        {
            // txtTarget is read-only in the designer, so after this line only cmdChange_Click
            // changes the directory.
            txtTarget.Text = _settings.TargetDir;

            // Assigning Text raises txtPrefix_TextChanged, so an empty stored prefix shows up red
            // as soon as the dialog opens.
            txtPrefix.Text = _settings.FilenamePrefix;

            // create a checkbox for each sequence attributes
            int location = 5;
            // Builds one row per available attribute, stacked 32 scaled pixels apart. At a scaling
            // factor of 1.5 the rows sit at y = 5, 53, 101. Each closure below captures its own
            // attribute and control, so every row edits only its own attribute.
            foreach (SequenceSettingsAttribute attribute in sequenceAttributes)
            {
                // Attributes that are not Available get no row, and the dialog never touches their
                // values in the copy.
                if (attribute.Available)
                {
                    CheckBox chkIndex = new CheckBox();
                    chkIndex.Parent = this.panelAttributes;
                    chkIndex.Checked = attribute.Enabled;
                    chkIndex.CheckAlign = ContentAlignment.MiddleRight;
                    chkIndex.Location = new Point(0, location);
                    // All attribute checkboxes share this Name and TabIndex. The handlers reach
                    // each one through its closure, not by name.
                    chkIndex.Name = "chkIndex";
                    // At a scaling factor of 1.5 the checkbox is 180 by 25 pixels, which keeps its
                    // text clear of the value control at x 195.
                    chkIndex.Size = new Size((int)(120*DPI.ScalingFactor), (int)(17*DPI.ScalingFactor));
                    chkIndex.TabIndex = 9;
                    chkIndex.Text = attribute.Name;
                    chkIndex.TextAlign = ContentAlignment.MiddleRight;
                    chkIndex.UseVisualStyleBackColor = true;
                    // ctrl stays null for attributes that are not Editable and for content types
                    // other than the two handled below. Such a row is only a checkbox.
                    Control ctrl = null;
                    if (attribute.Editable)
                    {
                        if (attribute.Contenttype == AttibuteContentType.IntegerValue)
                        {
                            TextBox t = new TextBox();

                            ctrl = t;
                            t.Parent = this.panelAttributes;
                            t.Text = attribute.Content;
                            // The value control starts at x 130 scaled (195 at factor 1.5) and 2
                            // pixels above the checkbox's y.
                            t.Location = new Point((int)(DPI.ScalingFactor*130), location - 2);
                            t.Size = new Size((int)(DPI.ScalingFactor*61), (int)(DPI.ScalingFactor*20));
                            // Stores only text that parses as an int, in normalized form, so "007"
                            // is stored as "7". Text that does not parse leaves the previous
                            // content in place.
                            t.TextChanged += (s, ee) =>
                            {
                                try
                                {
                                    // int.Parse throws on empty text and on values outside Int32,
                                    // so clearing the box leaves the old content. No narrower
                                    // range is enforced here.
                                    attribute.Content = (int.Parse(t.Text)).ToString();
                                }
                                catch { }
                            };
                        }
                        else if (attribute.Contenttype == AttibuteContentType.StringList)
                        {
                            ComboBox cbo = new ComboBox();

                            ctrl = cbo;
                            cbo.Parent = this.panelAttributes;
                            cbo.DropDownStyle = ComboBoxStyle.DropDownList;
                            cbo.Location = new Point((int)(DPI.ScalingFactor*130), location - 2);
                            cbo.Size = new Size((int)(DPI.ScalingFactor*150), (int)(DPI.ScalingFactor*20));

                            // The drop-down shows the attribute's Values in their list order.
                            cbo.Items.AddRange(attribute.Values.ToArray());
                            // If Content matches no item, nothing is selected. The handler is
                            // attached after this line, so this assignment writes nothing back.
                            cbo.SelectedItem = attribute.Content;

                            // If nothing is selected, SelectedItem is null and ToString throws.
                            // The catch keeps the previous content.
                            cbo.SelectedIndexChanged += (s, ee) =>
                                {
                                    try
                                    {
                                        attribute.Content = cbo.SelectedItem.ToString();
                                    }
                                    catch { }
                                };
                        }
                        // A value control starts enabled only when its attribute is enabled. The
                        // checkbox handler below keeps the two in step.
                        if (ctrl != null)
                        {
                            ctrl.Enabled = attribute.Enabled;
                        }
                    }
                    // The handler is attached after Checked was set from attribute.Enabled, so
                    // building the row raises no write. The null check covers rows without a value
                    // control.
                    chkIndex.CheckedChanged += (s, ee) =>
                    {
                        if (ctrl != null)
                        {
                            ctrl.Enabled = chkIndex.Checked;
                        }
                        attribute.Enabled = chkIndex.Checked;
                    };
                    location += (int)(32*DPI.ScalingFactor);
                }
            }

            // 
            //image file type
            //
            this.cboImageType.Items.Clear();

            // Replaces the designer's placeholder strings with ImageFormat objects, one for each
            // installed encoder.
            ImageCodecInfo[] list = ImageCodecInfo.GetImageEncoders();

            // The encoders are added in the order GetImageEncoders returns them, which also
            // decides which entry index 0 is in the fallback below.
            foreach (ImageCodecInfo info in list)
            {
                try
                {
                    // FilenameExtension holds a list such as "*.JPG;*.JPEG". Only the first entry
                    // is used, and Substring(1) removes the leading '*', which leaves ".JPG".
                    string extension = info.FilenameExtension;
                    // An extension with no ';' is used whole, for example "*.BMP".
                    if (extension.Contains(';'))
                    {
                        extension = extension.Split(';')[0];
                    }
                    extension = extension.Substring(1);
                    ImageFormat fmt = ImageUtil.ExtensionToImageFormat(extension);

                    // Encoders whose extension does not map to a format throw and are skipped by
                    // the empty catch.
                    cboImageType.Items.Add(fmt);

                }
                catch
                {
                }
            }

            // add dng format
            cboImageType.Items.Add("dng");

            try
            {
                // ImageFormat.Exif in the settings stands for this "dng" entry, so it selects the
                // last item.
                if (_settings.ImageFormat == ImageFormat.Exif)
                {
                    // "dng" is always the last item because it is added after the encoder loop.
                    cboImageType.SelectedIndex = cboImageType.Items.Count - 1;
                }
                else
                {
                    // The index among the ImageFormat items equals the combo index, because all of
                    // them come before "dng". Setting SelectedIndex raises
                    // cboImageType_SelectedIndexChanged, which writes the format back into
                    // _settings.
                    cboImageType.SelectedIndex = this.cboImageType.Items.OfType<ImageFormat>().ToList().FindIndex(i => i == _settings.ImageFormat);
                }
            }
            catch
            {
                // Index 0 is the first encoder that mapped to a format, or "dng" if none did.
                // Selecting it also runs cboImageType_SelectedIndexChanged.
                cboImageType.SelectedIndex = 0;
            }

            //   
            //sldQuality
            //   
            this.sldQuality.Value = (int)_settings.JpegQuality;
            // TrackBar.Scroll fires only for user moves, so the label is set here by hand.
            this.sldQuality.Enabled = (_settings.ImageFormat == ImageFormat.Jpeg);
            // For a stored quality of 85 the label reads "85%".
            this.lblJPEGQuality.Text = sldQuality.Value.ToString() + "%";

            // Setting Text raises each TextChanged handler, which colors the box and stores the
            // parsed value again.
            this.txtIntervallMinutes.Text = _settings.IntervallMinutes.ToString();
            this.txtIntervallSeconds.Text = _settings.IntervallSeconds.ToString();
                              
            this.txtEndMinutes.Text = _settings.EndAfterMinutes.ToString();
            this.txtEndSeconds.Text = _settings.EndAfterSeconds.ToString();
            this.txtEndFrames.Text = _settings.EndAfterFrames.ToString();

            // CheckedChanged fires only when the value changes. The end controls start disabled in
            // the designer, so they are enabled only when the stored flag is true.
            this.chkAfterTime.Checked = _settings.EndAfterIntervallEnabled;
            this.chkAfterFrames.Checked = _settings.EndAfterFramesEnabled;

            string space = Localization.ResourceManager.GetString("SequenceSettingsDialog_Space");
            if (string.IsNullOrEmpty(space)) { space = "Space"; }

            string numpad = Localization.ResourceManager.GetString("SequenceSettingsDialog_Numpad");
            if (string.IsNullOrEmpty(numpad)) { numpad = "Numpad-0"; }

            string none = Localization.ResourceManager.GetString("SequenceSettingsDialog_None");
            if (string.IsNullOrEmpty(none)) { none = "None"; }

            // The item order must match the indices used in lstHotkey_SelectedIndexChanged. Each
            // localized name falls back to an English default when the resource is missing or
            // empty.
            this.lstHotkey.Items.Clear();
            // This replaces the designer's items "Space", "Numpad-0" and "No Hotkey" with the
            // three texts above.
            this.lstHotkey.Items.AddRange(new object[] { space, numpad, none });

            // Any stored key other than Space or NumPad0 selects index 2. Selecting it raises
            // lstHotkey_SelectedIndexChanged, which writes Keys.None, so such a key becomes None
            // in the copy.
            if (_settings.HotKey == Keys.Space)
            {
                lstHotkey.SelectedIndex = 0;
            }
            else if (_settings.HotKey == Keys.NumPad0)
            {
                lstHotkey.SelectedIndex = 1;
            }
            else
            {
                lstHotkey.SelectedIndex = 2;
            }
        }

        /// <summary>
        /// Only user moves reach this handler. The value lies in the slider's range of 0 to 100 set
        /// in the designer.
        /// </summary>
        private void sldQuality_Scroll(object sender, EventArgs e)
        {
            _settings.JpegQuality = sldQuality.Value;
            lblJPEGQuality.Text = sldQuality.Value.ToString() + "%";
        }

        /// <summary>
        /// Also runs during Load when the format selection is made in code.
        /// </summary>
        private void cboImageType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // "dng" is a string, so the 'as' cast gives null. Null is then turned into Exif,
                // the marker for the dng entry.
                _settings.ImageFormat = cboImageType.SelectedItem as ImageFormat;
            }
            catch { }
            // A cleared selection, where SelectedItem is null, also lands here and becomes Exif.
            if (_settings.ImageFormat == null)
            {
                _settings.ImageFormat = ImageFormat.Exif;
            }
            // The quality slider applies only to JPEG and is disabled for every other type, dng
            // included.
            sldQuality.Enabled = _settings.ImageFormat == ImageFormat.Jpeg;
            // The percent label is greyed out together with the slider.
            lblJPEGQuality.Enabled = sldQuality.Enabled;
        }

        private void cmdChange_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // The description is a fixed English string and is not passed through
            // LocalizationManager.
            dialog.Description = "Select a target directory for the image sequence:";
            dialog.SelectedPath = _settings.TargetDir;
            // Cancelling the folder dialog leaves both TargetDir and the text box unchanged.
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                _settings.TargetDir = dialog.SelectedPath;
                this.txtTarget.Text = dialog.SelectedPath;
            }
        }

        private void txtPrefix_TextChanged(object sender, EventArgs e)
        {
            // The prefix is stored even when it is invalid. Only the red background marks it, and
            // SaveSettings rejects it.
            if (FilenameValid == false)
            {
                txtPrefix.BackColor = Color.Red;
            }
            else
            {
                txtPrefix.BackColor = Color.White;
            }
            try
            {
                _settings.FilenamePrefix = txtPrefix.Text;
            }
            catch { }
        }

        /// <summary>
        /// Always returns true, so the first check in SaveSettings depends only on FilenameValid.
        /// </summary>
        private bool FileIndexValid
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// An empty prefix, or one that contains any character from Path.GetInvalidFileNameChars,
        /// is invalid.
        /// </summary>
        private bool FilenameValid
        {
            get
            {
                // The invalid set includes '\\', '/', ':' and '?', so "a/b" is rejected. A prefix
                // of only spaces contains none of them and passes.
                if (this.txtPrefix.Text == string.Empty || this.txtPrefix.Text.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
                {
                    return false;
                }
                return true;
            }
        }

       
        /// <summary>
        /// Checks the prefix and all five numeric boxes before copying anything. On failure it
        /// shows a message and the caller's settings stay unchanged, even though _settings already
        /// holds the edited values. Returns whether the settings were copied back.
        /// </summary>
        private bool SaveSettings()
        {
            // The prefix is checked first, so when both the prefix and a number are wrong only the
            // filename message appears.
            if (FilenameValid == false || FileIndexValid == false)
            {
                MessageBox.Show("Filename or Index is not valid.", "Error");
                return false;
            }
            // Disabled end boxes are checked too, so they must still hold integers.
            if (IsValidNumber(this.txtIntervallMinutes.Text) == false || IsValidNumber(this.txtIntervallSeconds.Text) == false || IsValidNumber(this.txtEndMinutes.Text) == false || IsValidNumber(this.txtEndSeconds.Text) == false || IsValidNumber(this.txtEndFrames.Text) == false)
            {
                MessageBox.Show("Intervall values are not correct.", "Error");
                return false;
            }

            // The copy runs in the opposite direction to the constructor. _settings stays the
            // working copy, so edits made after an Apply reach the caller only through another
            // Apply or OK.
            _modelSettings.Override(_settings);
            return true;
        }

        private void cmdApply_Click(object sender, EventArgs e)
        {
            // The result is ignored: the dialog stays open whether the save succeeded or failed.
            SaveSettings();
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // Values already copied back by an earlier Apply remain in the caller's object. Cancel
            // only leaves later edits unsaved.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // The dialog closes with OK only when SaveSettings copied the settings back.
            if (!SaveSettings())
            {
                // The dialog stays open with its DialogResult unchanged, so the user can correct
                // the marked fields.
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Int32.Parse rejects empty text and values beyond ±2147483647. It accepts a leading sign
        /// and surrounding whitespace, so "-5" and " 3 " both pass.
        /// </summary>
        private bool IsValidNumber(string text)
        {
            try
            {
                Int32.Parse(text);
            }
            catch
            {
                return false;
            }
            return true;
        }
      

        /// <summary>
        /// When the text does not parse, the box turns red and the last valid value stays in
        /// _settings.
        /// </summary>
        private void txtIntervallMinutes_TextChanged(object sender, EventArgs e)
        {
            // IsValidNumber and int.Parse read the same text, so the box is red exactly when
            // nothing is stored. " 12" is white and stores 12.
            txtIntervallMinutes.BackColor = IsValidNumber(txtIntervallMinutes.Text) == false ? Color.Red : Color.White;
            try
            {
                _settings.IntervallMinutes = int.Parse(txtIntervallMinutes.Text);
            }
            catch { }
        }

        /// <summary>
        /// Same pattern for IntervallSeconds. No 0 to 59 range is applied, so 90 is stored as 90.
        /// </summary>
        private void txtIntervallSeconds_TextChanged(object sender, EventArgs e)
        {
            txtIntervallSeconds.BackColor = IsValidNumber(txtIntervallSeconds.Text) == false ? Color.Red : Color.White;
            try
            {
                _settings.IntervallSeconds = int.Parse(txtIntervallSeconds.Text);
            }
            catch { }
        }

        /// <summary>
        /// Same pattern for EndAfterMinutes. The handler runs even while the box is disabled,
        /// because it is still raised when Text is set in code.
        /// </summary>
        private void txtEndMinutes_TextChanged(object sender, EventArgs e)
        {
            txtEndMinutes.BackColor = IsValidNumber(txtEndMinutes.Text) == false ? Color.Red : Color.White;
            try
            {
                _settings.EndAfterMinutes = int.Parse(txtEndMinutes.Text);
            }
            catch { }
        }

        /// <summary>
        /// Same pattern for EndAfterSeconds, with no upper limit applied.
        /// </summary>
        private void txtEndSeconds_TextChanged(object sender, EventArgs e)
        {
            txtEndSeconds.BackColor = IsValidNumber(txtEndSeconds.Text) == false ? Color.Red : Color.White;
            try
            {
                _settings.EndAfterSeconds = int.Parse(txtEndSeconds.Text);
            }
            catch { }
        }

        /// <summary>
        /// Same pattern for EndAfterFrames. Negative counts such as "-1" parse and are stored.
        /// </summary>
        private void txtEndFrames_TextChanged(object sender, EventArgs e)
        {
            txtEndFrames.BackColor = IsValidNumber(txtEndFrames.Text) == false ? Color.Red : Color.White;
            try
            {
                _settings.EndAfterFrames = int.Parse(txtEndFrames.Text);
            }
            catch { }
        }

        /// <summary>
        /// Runs during Load only when the stored flag is true, because the checkbox starts
        /// unchecked.
        /// </summary>
        private void chkAfterTime_CheckedChanged(object sender, EventArgs e)
        {
            _settings.EndAfterIntervallEnabled = chkAfterTime.Checked;
            // The checkbox stores the flag and enables the minute and second boxes together.
            SetfAterTimerControlsEnanbled(chkAfterTime.Checked);
        }

        private void chkAfterFrames_CheckedChanged(object sender, EventArgs e)
        {
            _settings.EndAfterFramesEnabled = chkAfterFrames.Checked;
            SetAfterFramesControlsEnanbled(chkAfterFrames.Checked);
        }

        /// <summary>
        /// Switches only the end-time boxes and their labels. The checkbox that controls them stays
        /// enabled.
        /// </summary>
        private void SetfAterTimerControlsEnanbled(bool value)
        {
            lblSeconds2.Enabled = value;
            lblMinutes.Enabled = value;
            txtEndMinutes.Enabled = value;
            txtEndSeconds.Enabled = value;
        }

        /// <summary>
        /// Switches the frame count box and its label. chkAfterFrames itself stays enabled.
        /// </summary>
        private void SetAfterFramesControlsEnanbled(bool value)
        {
            lblFrame.Enabled = value;
            txtEndFrames.Enabled = value;
        }

        /// <summary>
        /// After Items.Clear in Load the index is -1, which matches no case and leaves HotKey
        /// unchanged.
        /// </summary>
        private void lstHotkey_SelectedIndexChanged(object sender, EventArgs e)
        {
            // These cases must follow the order of the items added in the Load handler.
            switch (lstHotkey.SelectedIndex)
            {
                case 0:
                    _settings.HotKey = Keys.Space;
                    break;
                case 1:
                    _settings.HotKey = Keys.NumPad0;
                    break;
                case 2:
                    _settings.HotKey = Keys.None;
                    break;
            }
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private TabControl tabControl1;
        private TabPage tabFilename;
        private TextBox txtPrefix;
        private Label lblPrefix;
        private Button cmdChange;
        private Label lblTarget;
        private TextBox txtTarget;
        private TabPage tabFileType;
        private TabPage tabSequence;
        private Button cmdApply;
        private Button cmdCancel;
        private Button cmdOK;
        private Label lblJPEGQuality;
        private Label lblQuality;
        private ComboBox cboImageType;
        private TrackBar sldQuality;
        private Label lblFileType;
        private GroupBox grpInterval2;
        private CheckBox chkAfterFrames;
        private Label lblFrame;
        private TextBox txtEndFrames;
        private CheckBox chkAfterTime;
        private TextBox txtEndSeconds;
        private Label lblSeconds2;
        private Label lblMinutes;
        private TextBox txtEndMinutes;
        private GroupBox grpInterval;
        private Label lblIntervalInfo;
        private Label lblSeconds;
        private Label lblMinute;
        private TextBox txtIntervallSeconds;
        private TextBox txtIntervallMinutes; 
        private TabPage tabMiscellaneous;
        private GroupBox grpHotKey;
        private ComboBox lstHotkey;
        private Label lblKey;
        private Label lblIntervalInfo2;
        /// <summary>
        /// Hosts the attribute rows built in Load, below the prefix row on the filename tab.
        /// </summary>
        private Panel panelAttributes;


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The attribute rows added in Load are children of panelAttributes, so base.Dispose
            // releases them along with the designer controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabFilename = new System.Windows.Forms.TabPage();
            this.txtPrefix = new System.Windows.Forms.TextBox();
            this.lblPrefix = new System.Windows.Forms.Label();
            this.cmdChange = new System.Windows.Forms.Button();
            this.lblTarget = new System.Windows.Forms.Label();
            this.txtTarget = new System.Windows.Forms.TextBox();
            this.tabFileType = new System.Windows.Forms.TabPage();
            this.lblJPEGQuality = new System.Windows.Forms.Label();
            this.lblQuality = new System.Windows.Forms.Label();
            this.cboImageType = new System.Windows.Forms.ComboBox();
            this.sldQuality = new System.Windows.Forms.TrackBar();
            this.lblFileType = new System.Windows.Forms.Label();
            this.tabMiscellaneous = new System.Windows.Forms.TabPage();
            this.grpHotKey = new System.Windows.Forms.GroupBox();
            this.lstHotkey = new System.Windows.Forms.ComboBox();
            this.lblKey = new System.Windows.Forms.Label();
            this.tabSequence = new System.Windows.Forms.TabPage();
            this.grpInterval2 = new System.Windows.Forms.GroupBox();
            this.chkAfterFrames = new System.Windows.Forms.CheckBox();
            this.lblFrame = new System.Windows.Forms.Label();
            this.txtEndFrames = new System.Windows.Forms.TextBox();
            this.chkAfterTime = new System.Windows.Forms.CheckBox();
            this.txtEndSeconds = new System.Windows.Forms.TextBox();
            this.lblSeconds2 = new System.Windows.Forms.Label();
            this.lblMinutes = new System.Windows.Forms.Label();
            this.txtEndMinutes = new System.Windows.Forms.TextBox();
            this.grpInterval = new System.Windows.Forms.GroupBox();
            this.lblIntervalInfo2 = new System.Windows.Forms.Label();
            this.lblIntervalInfo = new System.Windows.Forms.Label();
            this.lblSeconds = new System.Windows.Forms.Label();
            this.lblMinute = new System.Windows.Forms.Label();
            this.txtIntervallSeconds = new System.Windows.Forms.TextBox();
            this.txtIntervallMinutes = new System.Windows.Forms.TextBox();
            this.cmdApply = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.panelAttributes = new System.Windows.Forms.Panel();
            this.tabControl1.SuspendLayout();
            this.tabFilename.SuspendLayout();
            this.tabFileType.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sldQuality)).BeginInit();
            this.tabMiscellaneous.SuspendLayout();
            this.grpHotKey.SuspendLayout();
            this.tabSequence.SuspendLayout();
            this.grpInterval2.SuspendLayout();
            this.grpInterval.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabFilename);
            this.tabControl1.Controls.Add(this.tabFileType);
            this.tabControl1.Controls.Add(this.tabMiscellaneous);
            this.tabControl1.Controls.Add(this.tabSequence);
            this.tabControl1.Location = new System.Drawing.Point(8, 8);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(391, 233);
            this.tabControl1.TabIndex = 0;
            // 
            // tabFilename
            // 
            this.tabFilename.Controls.Add(this.panelAttributes);
            this.tabFilename.Controls.Add(this.txtPrefix);
            this.tabFilename.Controls.Add(this.lblPrefix);
            this.tabFilename.Controls.Add(this.cmdChange);
            this.tabFilename.Controls.Add(this.lblTarget);
            this.tabFilename.Controls.Add(this.txtTarget);
            this.tabFilename.Location = new System.Drawing.Point(4, 22);
            this.tabFilename.Name = "tabFilename";
            this.tabFilename.Padding = new System.Windows.Forms.Padding(3);
            this.tabFilename.Size = new System.Drawing.Size(383, 207);
            this.tabFilename.TabIndex = 0;
            this.tabFilename.Text = "Filename and Target";
            this.tabFilename.UseVisualStyleBackColor = true;
            // 
            // txtPrefix
            // 
            this.txtPrefix.Location = new System.Drawing.Point(130, 50);
            this.txtPrefix.Name = "txtPrefix";
            this.txtPrefix.Size = new System.Drawing.Size(119, 20);
            this.txtPrefix.TabIndex = 7;
            this.txtPrefix.TextChanged += new System.EventHandler(this.txtPrefix_TextChanged);
            // 
            // lblPrefix
            // 
            this.lblPrefix.Location = new System.Drawing.Point(6, 50);
            this.lblPrefix.Name = "lblPrefix";
            this.lblPrefix.Size = new System.Drawing.Size(120, 16);
            this.lblPrefix.TabIndex = 6;
            this.lblPrefix.Text = "Filename prefix:";
            this.lblPrefix.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmdChange
            // 
            this.cmdChange.Location = new System.Drawing.Point(306, 10);
            this.cmdChange.Name = "cmdChange";
            this.cmdChange.Size = new System.Drawing.Size(71, 23);
            this.cmdChange.TabIndex = 5;
            this.cmdChange.Text = "Change...";
            this.cmdChange.UseVisualStyleBackColor = true;
            this.cmdChange.Click += new System.EventHandler(this.cmdChange_Click);
            // 
            // lblTarget
            // 
            this.lblTarget.Location = new System.Drawing.Point(25, 15);
            this.lblTarget.Name = "lblTarget";
            this.lblTarget.Size = new System.Drawing.Size(99, 13);
            this.lblTarget.TabIndex = 4;
            this.lblTarget.Text = "Target directory:";
            this.lblTarget.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtTarget
            // 
            this.txtTarget.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.txtTarget.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
            this.txtTarget.Location = new System.Drawing.Point(130, 12);
            this.txtTarget.Name = "txtTarget";
            this.txtTarget.ReadOnly = true;
            this.txtTarget.Size = new System.Drawing.Size(170, 20);
            this.txtTarget.TabIndex = 3;
            // 
            // tabFileType
            // 
            this.tabFileType.Controls.Add(this.lblJPEGQuality);
            this.tabFileType.Controls.Add(this.lblQuality);
            this.tabFileType.Controls.Add(this.cboImageType);
            this.tabFileType.Controls.Add(this.sldQuality);
            this.tabFileType.Controls.Add(this.lblFileType);
            this.tabFileType.Location = new System.Drawing.Point(4, 22);
            this.tabFileType.Name = "tabFileType";
            this.tabFileType.Padding = new System.Windows.Forms.Padding(3);
            this.tabFileType.Size = new System.Drawing.Size(383, 207);
            this.tabFileType.TabIndex = 1;
            this.tabFileType.Text = "File Type";
            this.tabFileType.UseVisualStyleBackColor = true;
            // 
            // lblJPEGQuality
            // 
            this.lblJPEGQuality.AutoSize = true;
            this.lblJPEGQuality.Location = new System.Drawing.Point(342, 60);
            this.lblJPEGQuality.Name = "lblJPEGQuality";
            this.lblJPEGQuality.Size = new System.Drawing.Size(33, 13);
            this.lblJPEGQuality.TabIndex = 54;
            this.lblJPEGQuality.Text = "100%";
            // 
            // lblQuality
            // 
            this.lblQuality.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblQuality.Location = new System.Drawing.Point(5, 60);
            this.lblQuality.Name = "lblQuality";
            this.lblQuality.Size = new System.Drawing.Size(98, 13);
            this.lblQuality.TabIndex = 52;
            this.lblQuality.Text = "JPG-Quality:";
            this.lblQuality.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cboImageType
            // 
            this.cboImageType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboImageType.FormattingEnabled = true;
            this.cboImageType.Items.AddRange(new object[] {
            "PNG",
            "JPEG",
            "TIFF",
            "BMP"});
            this.cboImageType.Location = new System.Drawing.Point(117, 17);
            this.cboImageType.Name = "cboImageType";
            this.cboImageType.Size = new System.Drawing.Size(182, 21);
            this.cboImageType.TabIndex = 51;
            this.cboImageType.SelectedIndexChanged += new System.EventHandler(this.cboImageType_SelectedIndexChanged);
            // 
            // sldQuality
            // 
            this.sldQuality.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.sldQuality.Location = new System.Drawing.Point(109, 51);
            this.sldQuality.Maximum = 100;
            this.sldQuality.Name = "sldQuality";
            this.sldQuality.Size = new System.Drawing.Size(227, 45);
            this.sldQuality.TabIndex = 53;
            this.sldQuality.TickFrequency = 2;
            this.sldQuality.Value = 100;
            this.sldQuality.Scroll += new System.EventHandler(this.sldQuality_Scroll);
            // 
            // lblFileType
            // 
            this.lblFileType.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblFileType.Location = new System.Drawing.Point(0, 20);
            this.lblFileType.Name = "lblFileType";
            this.lblFileType.Size = new System.Drawing.Size(103, 13);
            this.lblFileType.TabIndex = 50;
            this.lblFileType.Text = "Image File Type:";
            this.lblFileType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tabMiscellaneous
            // 
            this.tabMiscellaneous.Controls.Add(this.grpHotKey);
            this.tabMiscellaneous.Location = new System.Drawing.Point(4, 22);
            this.tabMiscellaneous.Name = "tabMiscellaneous";
            this.tabMiscellaneous.Padding = new System.Windows.Forms.Padding(3);
            this.tabMiscellaneous.Size = new System.Drawing.Size(383, 207);
            this.tabMiscellaneous.TabIndex = 4;
            this.tabMiscellaneous.Text = "Miscellaneous";
            this.tabMiscellaneous.UseVisualStyleBackColor = true;
            // 
            // grpHotKey
            // 
            this.grpHotKey.Controls.Add(this.lstHotkey);
            this.grpHotKey.Controls.Add(this.lblKey);
            this.grpHotKey.Location = new System.Drawing.Point(18, 11);
            this.grpHotKey.Name = "grpHotKey";
            this.grpHotKey.Size = new System.Drawing.Size(153, 62);
            this.grpHotKey.TabIndex = 0;
            this.grpHotKey.TabStop = false;
            this.grpHotKey.Text = "Hotkey";
            // 
            // lstHotkey
            // 
            this.lstHotkey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstHotkey.FormattingEnabled = true;
            this.lstHotkey.Items.AddRange(new object[] {
            "Space",
            "Numpad-0",
            "No Hotkey"});
            this.lstHotkey.Location = new System.Drawing.Point(42, 26);
            this.lstHotkey.Name = "lstHotkey";
            this.lstHotkey.Size = new System.Drawing.Size(105, 21);
            this.lstHotkey.TabIndex = 1;
            this.lstHotkey.SelectedIndexChanged += new System.EventHandler(this.lstHotkey_SelectedIndexChanged);
            // 
            // lblKey
            // 
            this.lblKey.AutoSize = true;
            this.lblKey.Location = new System.Drawing.Point(8, 29);
            this.lblKey.Name = "lblKey";
            this.lblKey.Size = new System.Drawing.Size(28, 13);
            this.lblKey.TabIndex = 0;
            this.lblKey.Text = "Key:";
            // 
            // tabSequence
            // 
            this.tabSequence.Controls.Add(this.grpInterval2);
            this.tabSequence.Controls.Add(this.grpInterval);
            this.tabSequence.Location = new System.Drawing.Point(4, 22);
            this.tabSequence.Name = "tabSequence";
            this.tabSequence.Size = new System.Drawing.Size(383, 207);
            this.tabSequence.TabIndex = 3;
            this.tabSequence.Text = "Automated Sequence";
            this.tabSequence.UseVisualStyleBackColor = true;
            // 
            // grpInterval2
            // 
            this.grpInterval2.Controls.Add(this.chkAfterFrames);
            this.grpInterval2.Controls.Add(this.lblFrame);
            this.grpInterval2.Controls.Add(this.txtEndFrames);
            this.grpInterval2.Controls.Add(this.chkAfterTime);
            this.grpInterval2.Controls.Add(this.txtEndSeconds);
            this.grpInterval2.Controls.Add(this.lblSeconds2);
            this.grpInterval2.Controls.Add(this.lblMinutes);
            this.grpInterval2.Controls.Add(this.txtEndMinutes);
            this.grpInterval2.Location = new System.Drawing.Point(10, 109);
            this.grpInterval2.Name = "grpInterval2";
            this.grpInterval2.Size = new System.Drawing.Size(361, 82);
            this.grpInterval2.TabIndex = 5;
            this.grpInterval2.TabStop = false;
            this.grpInterval2.Text = "Automatically End Sequence";
            // 
            // chkAfterFrames
            // 
            this.chkAfterFrames.AutoSize = true;
            this.chkAfterFrames.Location = new System.Drawing.Point(20, 58);
            this.chkAfterFrames.Name = "chkAfterFrames";
            this.chkAfterFrames.Size = new System.Drawing.Size(48, 17);
            this.chkAfterFrames.TabIndex = 8;
            this.chkAfterFrames.Text = "After";
            this.chkAfterFrames.UseVisualStyleBackColor = true;
            this.chkAfterFrames.CheckedChanged += new System.EventHandler(this.chkAfterFrames_CheckedChanged);
            // 
            // lblFrame
            // 
            this.lblFrame.AutoSize = true;
            this.lblFrame.Enabled = false;
            this.lblFrame.Location = new System.Drawing.Point(154, 59);
            this.lblFrame.Name = "lblFrame";
            this.lblFrame.Size = new System.Drawing.Size(41, 13);
            this.lblFrame.TabIndex = 7;
            this.lblFrame.Text = "Frames";
            // 
            // txtEndFrames
            // 
            this.txtEndFrames.Enabled = false;
            this.txtEndFrames.Location = new System.Drawing.Point(79, 56);
            this.txtEndFrames.Name = "txtEndFrames";
            this.txtEndFrames.Size = new System.Drawing.Size(69, 20);
            this.txtEndFrames.TabIndex = 6;
            this.txtEndFrames.TextChanged += new System.EventHandler(this.txtEndFrames_TextChanged);
            // 
            // chkAfterTime
            // 
            this.chkAfterTime.AutoSize = true;
            this.chkAfterTime.Location = new System.Drawing.Point(20, 31);
            this.chkAfterTime.Name = "chkAfterTime";
            this.chkAfterTime.Size = new System.Drawing.Size(48, 17);
            this.chkAfterTime.TabIndex = 5;
            this.chkAfterTime.Text = "After";
            this.chkAfterTime.UseVisualStyleBackColor = true;
            this.chkAfterTime.CheckedChanged += new System.EventHandler(this.chkAfterTime_CheckedChanged);
            // 
            // txtEndSeconds
            // 
            this.txtEndSeconds.Enabled = false;
            this.txtEndSeconds.Location = new System.Drawing.Point(221, 29);
            this.txtEndSeconds.Name = "txtEndSeconds";
            this.txtEndSeconds.Size = new System.Drawing.Size(69, 20);
            this.txtEndSeconds.TabIndex = 4;
            this.txtEndSeconds.TextChanged += new System.EventHandler(this.txtEndSeconds_TextChanged);
            // 
            // lblSeconds2
            // 
            this.lblSeconds2.AutoSize = true;
            this.lblSeconds2.Enabled = false;
            this.lblSeconds2.Location = new System.Drawing.Point(296, 32);
            this.lblSeconds2.Name = "lblSeconds2";
            this.lblSeconds2.Size = new System.Drawing.Size(49, 13);
            this.lblSeconds2.TabIndex = 3;
            this.lblSeconds2.Text = "Seconds";
            // 
            // lblMinutes
            // 
            this.lblMinutes.AutoSize = true;
            this.lblMinutes.Enabled = false;
            this.lblMinutes.Location = new System.Drawing.Point(154, 32);
            this.lblMinutes.Name = "lblMinutes";
            this.lblMinutes.Size = new System.Drawing.Size(44, 13);
            this.lblMinutes.TabIndex = 2;
            this.lblMinutes.Text = "Minutes";
            // 
            // txtEndMinutes
            // 
            this.txtEndMinutes.Enabled = false;
            this.txtEndMinutes.Location = new System.Drawing.Point(79, 29);
            this.txtEndMinutes.Name = "txtEndMinutes";
            this.txtEndMinutes.Size = new System.Drawing.Size(69, 20);
            this.txtEndMinutes.TabIndex = 0;
            this.txtEndMinutes.TextChanged += new System.EventHandler(this.txtEndMinutes_TextChanged);
            // 
            // grpInterval
            // 
            this.grpInterval.Controls.Add(this.lblIntervalInfo2);
            this.grpInterval.Controls.Add(this.lblIntervalInfo);
            this.grpInterval.Controls.Add(this.lblSeconds);
            this.grpInterval.Controls.Add(this.lblMinute);
            this.grpInterval.Controls.Add(this.txtIntervallSeconds);
            this.grpInterval.Controls.Add(this.txtIntervallMinutes);
            this.grpInterval.Location = new System.Drawing.Point(10, 9);
            this.grpInterval.Name = "grpInterval";
            this.grpInterval.Size = new System.Drawing.Size(361, 94);
            this.grpInterval.TabIndex = 0;
            this.grpInterval.TabStop = false;
            this.grpInterval.Text = "Interval";
            // 
            // lblIntervalInfo2
            // 
            this.lblIntervalInfo2.AutoSize = true;
            this.lblIntervalInfo2.Location = new System.Drawing.Point(17, 73);
            this.lblIntervalInfo2.Name = "lblIntervalInfo2";
            this.lblIntervalInfo2.Size = new System.Drawing.Size(0, 13);
            this.lblIntervalInfo2.TabIndex = 5;
            // 
            // lblIntervalInfo
            // 
            this.lblIntervalInfo.AutoSize = true;
            this.lblIntervalInfo.Location = new System.Drawing.Point(17, 59);
            this.lblIntervalInfo.Name = "lblIntervalInfo";
            this.lblIntervalInfo.Size = new System.Drawing.Size(309, 13);
            this.lblIntervalInfo.TabIndex = 4;
            this.lblIntervalInfo.Text = "Please note: An Interval of 0 seconds will (try to) save all frames.";
            // 
            // lblSeconds
            // 
            this.lblSeconds.AutoSize = true;
            this.lblSeconds.Location = new System.Drawing.Point(286, 32);
            this.lblSeconds.Name = "lblSeconds";
            this.lblSeconds.Size = new System.Drawing.Size(49, 13);
            this.lblSeconds.TabIndex = 3;
            this.lblSeconds.Text = "Seconds";
            // 
            // lblMinute
            // 
            this.lblMinute.AutoSize = true;
            this.lblMinute.Location = new System.Drawing.Point(106, 32);
            this.lblMinute.Name = "lblMinute";
            this.lblMinute.Size = new System.Drawing.Size(44, 13);
            this.lblMinute.TabIndex = 2;
            this.lblMinute.Text = "Minutes";
            // 
            // txtIntervallSeconds
            // 
            this.txtIntervallSeconds.Location = new System.Drawing.Point(187, 29);
            this.txtIntervallSeconds.Name = "txtIntervallSeconds";
            this.txtIntervallSeconds.Size = new System.Drawing.Size(80, 20);
            this.txtIntervallSeconds.TabIndex = 1;
            this.txtIntervallSeconds.TextChanged += new System.EventHandler(this.txtIntervallSeconds_TextChanged);
            // 
            // txtIntervallMinutes
            // 
            this.txtIntervallMinutes.Location = new System.Drawing.Point(20, 29);
            this.txtIntervallMinutes.Name = "txtIntervallMinutes";
            this.txtIntervallMinutes.Size = new System.Drawing.Size(80, 20);
            this.txtIntervallMinutes.TabIndex = 0;
            this.txtIntervallMinutes.TextChanged += new System.EventHandler(this.txtIntervallMinutes_TextChanged);
            // 
            // cmdApply
            // 
            this.cmdApply.Location = new System.Drawing.Point(324, 247);
            this.cmdApply.Name = "cmdApply";
            this.cmdApply.Size = new System.Drawing.Size(75, 23);
            this.cmdApply.TabIndex = 1;
            this.cmdApply.Text = "Apply";
            this.cmdApply.UseVisualStyleBackColor = true;
            this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new System.Drawing.Point(243, 247);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(162, 247);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 3;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // panelAttributes
            // 
            this.panelAttributes.Location = new System.Drawing.Point(0, 80);
            this.panelAttributes.Name = "panelAttributes";
            this.panelAttributes.Size = new System.Drawing.Size(383, 125);
            this.panelAttributes.TabIndex = 8;
            // 
            // SequenceSettingsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(405, 281);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdApply);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(405, 320);
            this.Name = "SequenceSettingsDialog";
            this.Text = "Sequence Settings";
            this.Load += new System.EventHandler(this.SequenceSettingsDialog_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabFilename.ResumeLayout(false);
            this.tabFilename.PerformLayout();
            this.tabFileType.ResumeLayout(false);
            this.tabFileType.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sldQuality)).EndInit();
            this.tabMiscellaneous.ResumeLayout(false);
            this.grpHotKey.ResumeLayout(false);
            this.grpHotKey.PerformLayout();
            this.tabSequence.ResumeLayout(false);
            this.grpInterval2.ResumeLayout(false);
            this.grpInterval2.PerformLayout();
            this.grpInterval.ResumeLayout(false);
            this.grpInterval.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
