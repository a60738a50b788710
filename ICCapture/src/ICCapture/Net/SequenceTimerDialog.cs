/*
 * Controls an ImageSequenceProces from a dialog with Start, Stop and Settings buttons. It shows
 * the next file name, the snap interval, the time until the next image and the end condition. The
 * constructor subscribes to the process's Stopped and ImageSnaped events and marshals their label
 * updates to the UI thread. A 500 ms timer refreshes the countdown and end-of-sequence text. Start
 * and Settings are enabled only while idle and Stop only while running. Closing the dialog stops
 * the process.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ICCapture.Net
{
    public partial class SequenceTimerDialog : Form
    {
        /// <summary>
        /// Process supplied by the caller; this dialog reads its timing and settings and drives it
        /// through Start and Stop.
        /// </summary>
        ImageSequenceProces _process; 

        /// <summary>
        /// This class draws a string inside the boundaries of a control
        /// with ellipsis at the end or within the path.
        /// </summary>
        class PathLabel : Label
        {
            /// <summary>
            /// The setter forces AutoSize to false whatever is assigned, so the label keeps fixed
            /// bounds and long paths are shortened with ellipses instead of widening the control.
            /// </summary>
            [Browsable(false)]
            public override bool AutoSize
            {
                get
                {
                    return base.AutoSize;
                }

                set
                {
                    base.AutoSize = false;
                }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                // PathEllipsis shortens the middle of a path so the file name at the end stays
                // visible; EndEllipsis covers text that is not a path.
                TextFormatFlags formatFlags = TextFormatFlags.PathEllipsis | TextFormatFlags.EndEllipsis;
                TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, formatFlags);
            }
        }

        /// <summary>
        /// Shown in place of the designer's lblFilename, whose location, size and parent it copies
        /// in the constructor.
        /// </summary>
        PathLabel _pathLabel = new PathLabel(); 

        public SequenceTimerDialog(ImageSequenceProces process)
        {
            InitializeComponent();

            // The resource manager is set before UpdateControl so the control update uses the
            // application's localization resources.
            Util.LocalizationManager.Resource = ICCapture.Net.Localization.ResourceManager;
            Util.LocalizationManager.UpdateControl(this);
            // Store process
            _process = process;

            // ANd listen if process gets stopped
            process.Stopped += process_Stopped;
            // The handlers for these events use Invoke or BeginInvoke, so the process may raise
            // them from a non-UI thread.
            process.ImageSnaped += _process_ImageSnaped;

            // Initialize path label, and replace label
            _pathLabel.Location = lblFilename.Location;
            _pathLabel.Size = lblFilename.Size;
            // Setting the parent places the path label in the same group box as the hidden
            // original.
            _pathLabel.Parent = lblFilename.Parent;
            lblFilename.Visible = false;
            UpdateFilenameLabel();

            // intialize labels
            lblInterval.Text = (_process.SnapMillisecs / 1000).ToString() + " sec";
            // Integer division truncates, for example 2500 ms shows as "2 sec".
            lblTime.Text = (_process.TimeToNextImage / 1000).ToString() + " sec";

            cmdStart.Enabled = true;
            cmdSettings.Enabled = true;
            cmdStop.Enabled = false;
            // The timer starts here with its default 100 ms interval; Load then changes it to 500
            // ms.
            timer1.Start();
        }

        void process_Stopped(object sender, EventArgs e)
        {
            // Invoke needs a window handle, so updates are skipped when the form has not been
            // created yet.
            if (this.Created)
            {
                // Invoke blocks the raising thread until the UI update finishes, whereas
                // ImageSnaped below uses the non-blocking BeginInvoke.
                this.Invoke((MethodInvoker)(() =>
                    {
                        UpdateFilenameLabel();
                        UpdateStopLabelInfo();
                        cmdStart.Enabled = true;
                        cmdSettings.Enabled = true;
                        cmdStop.Enabled = false;
                    }));
            }
        }

        void _process_ImageSnaped(object sender, EventArgs e)
        {
            if (this.Created&&!this.IsDisposed)
            {
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    UpdateFilenameLabel();
                    lblInterval.Text = (_process.SnapMillisecs / 1000).ToString() + " sec";
                    lblTime.Text = (_process.TimeToNextImage / 1000).ToString() + " sec";
                }));
            }
        }

        private void cmdStart_Click(object sender, EventArgs e)
        {
            // Check if there may be files overwritten and ask user if this is ok!

            // Start(true) begins the count at 0: the run writes that name first.
            var first = _process.FilenameOf(0);
            // Only the first name is tested; one existing file is enough to ask the user before
            // anything is written.
            if (System.IO.File.Exists(first))
            {
                // Only the first file name is checked, so later names in the sequence may still
                // exist.
                var message = string.Format("There are files in the directory {0} , e.g.\n{1}, that may be overwritten while saving the\nimage sequence. Continue?", _process.Settings.TargetDir, first);
                if (MessageBox.Show(this, message, "Overwirte Files?", MessageBoxButtons.YesNo) == DialogResult.No)
                    return;
            }

            // Puts the buttons into the running state before the process starts; process_Stopped
            // restores the idle state when the run ends.
            cmdStart.Enabled = false;
            cmdSettings.Enabled = false;
            cmdStop.Enabled = true;

            _process.Start(true);
        }

        private void cmdStop_Click(object sender, EventArgs e)
        {
            _process.Stop();

            cmdStart.Enabled = true;
            cmdSettings.Enabled = true;
            cmdStop.Enabled = false;
        }

        /// <summary>
        /// The settings dialog is modal and edits _process.Settings directly, so the labels are
        /// refreshed after it closes.
        /// </summary>
        private void cmdSettings_Click(object sender, EventArgs e)
        {
            // Using wants to change settings
            var dlg = new SequenceSettingsDialog(_process.Settings);
            // Show dialog modal
            dlg.ShowDialog(this);

            // update the labels in case of new values
            lblInterval.Text = (_process.SnapMillisecs / 1000).ToString() + " sec";
            UpdateFilenameLabel();
            // This might change the stop settings
            UpdateStopLabelInfo();
        }

        private void UpdateFilenameLabel()
        {
            var path = _process.Filename;
            _pathLabel.Text = path;
        }

        private void UpdateStopLabelInfo()
        {
            // Called both from the UI thread and from inside other Invoke calls; Invoke on the UI
            // thread runs the delegate inline.
            this.Invoke((MethodInvoker)(() =>
            {
                // Frames still to go is the configured frame limit minus frames taken so far.
                var framesLeft = _process.Settings.EndAfterFrames - _process.FrameCount;
                var secLeft = _process.Settings.EndAfterMinutes * 60 + _process.Settings.EndAfterSeconds;
                var secLeftTmp = secLeft;
                if (_process.IsRunning)
                {
                    // Elapsed seconds come from millisecond values and are truncated. For example,
                    // a limit of 2 min 30 s gives 150 s; after 40 s of running, 110 s are left,
                    // shown as 1 minute and 50 seconds.
                    var secSinceStart = (int)((_process.Millisecs - _process.StartTime) / 1000);
                    secLeftTmp -= secSinceStart;
                }
                var min = secLeftTmp / 60;
                var sec = secLeftTmp - min * 60;

                // When both limits are on, both are shown on two lines.
                if (_process.Settings.EndAfterIntervallEnabled && _process.Settings.EndAfterFramesEnabled)
                {
                    lblEndOfSequence.Text = string.Format("After {0} more frames or" + Environment.NewLine + "after {1} minutes and {2} seconds.", framesLeft.ToString(), min.ToString(), sec.ToString());
                }
                else if (_process.Settings.EndAfterFramesEnabled)
                {
                    lblEndOfSequence.Text = string.Format("After {0} more frames.", framesLeft.ToString());
                }
                else if (_process.Settings.EndAfterIntervallEnabled)
                {
                    lblEndOfSequence.Text = string.Format("After {0} minutes and {1} seconds.", min.ToString(), sec.ToString());
                }
                else if (!_process.Settings.EndAfterIntervallEnabled && !_process.Settings.EndAfterFramesEnabled)
                {
                    lblEndOfSequence.Text = "On user request";
                }
            }));
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Tick already runs on the UI thread, so this Invoke executes at once.
            this.Invoke((MethodInvoker)(() =>
            {
                UpdateFilenameLabel();
                lblTime.Text = (_process.TimeToNextImage / 1000).ToString() + " sec";
                UpdateStopLabelInfo();
            }));
        }

        private void SequenceTimerDialog_Load(object sender, EventArgs e)
        {
            // Sets the 500 ms refresh rate for the countdown and end-of-sequence labels.
            timer1.Interval = 500;

            // intialize labels
            lblInterval.Text = (_process.SnapMillisecs / 1000).ToString() + " sec";
            UpdateStopLabelInfo();
        }

        private void SequenceTimerDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stop is called on every close, whether or not a sequence is running.
            _process.Stop(); 
        }
    }
}
