namespace ICCapture.Net
{
    partial class SequenceTimerDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            this.components = new System.ComponentModel.Container();
            this.cmdSettings = new System.Windows.Forms.Button();
            this.cmdStop = new System.Windows.Forms.Button();
            this.cmdStart = new System.Windows.Forms.Button();
            this.grpFile = new System.Windows.Forms.GroupBox();
            this.lblFilename = new System.Windows.Forms.Label();
            this.grpTimer = new System.Windows.Forms.GroupBox();
            this.lblTime = new System.Windows.Forms.Label();
            this.lblInterval = new System.Windows.Forms.Label();
            this.lblTimeTxt = new System.Windows.Forms.Label();
            this.lblIntervalTxt = new System.Windows.Forms.Label();
            this.grpSeuence = new System.Windows.Forms.GroupBox();
            this.lblEndOfSequence = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.grpFile.SuspendLayout();
            this.grpTimer.SuspendLayout();
            this.grpSeuence.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdSettings
            // 
            this.cmdSettings.Location = new System.Drawing.Point(188, 248);
            this.cmdSettings.Name = "cmdSettings";
            this.cmdSettings.Size = new System.Drawing.Size(83, 23);
            this.cmdSettings.TabIndex = 0;
            this.cmdSettings.Text = "Settings";
            this.cmdSettings.UseVisualStyleBackColor = true;
            this.cmdSettings.Click += new System.EventHandler(this.cmdSettings_Click);
            // 
            // cmdStop
            // 
            this.cmdStop.Location = new System.Drawing.Point(107, 248);
            this.cmdStop.Name = "cmdStop";
            this.cmdStop.Size = new System.Drawing.Size(75, 23);
            this.cmdStop.TabIndex = 1;
            this.cmdStop.Text = "Stop Timer";
            this.cmdStop.UseVisualStyleBackColor = true;
            this.cmdStop.Click += new System.EventHandler(this.cmdStop_Click);
            // 
            // cmdStart
            // 
            this.cmdStart.Location = new System.Drawing.Point(26, 248);
            this.cmdStart.Name = "cmdStart";
            this.cmdStart.Size = new System.Drawing.Size(75, 23);
            this.cmdStart.TabIndex = 2;
            this.cmdStart.Text = "Start Timer";
            this.cmdStart.UseVisualStyleBackColor = true;
            this.cmdStart.Click += new System.EventHandler(this.cmdStart_Click);
            // 
            // grpFile
            // 
            this.grpFile.Controls.Add(this.lblFilename);
            this.grpFile.Location = new System.Drawing.Point(12, 12);
            this.grpFile.Name = "grpFile";
            this.grpFile.Size = new System.Drawing.Size(259, 72);
            this.grpFile.TabIndex = 3;
            this.grpFile.TabStop = false;
            this.grpFile.Text = "Next Sequence File";
            // 
            // lblFilename
            // 
            this.lblFilename.AutoSize = true;
            this.lblFilename.Location = new System.Drawing.Point(31, 26);
            this.lblFilename.Name = "lblFilename";
            this.lblFilename.Size = new System.Drawing.Size(214, 13);
            this.lblFilename.TabIndex = 0;
            this.lblFilename.Text = "C:\\Users\\jdoe\\Pictures\\Image0001.bmp";
            // 
            // grpTimer
            // 
            this.grpTimer.Controls.Add(this.lblTime);
            this.grpTimer.Controls.Add(this.lblInterval);
            this.grpTimer.Controls.Add(this.lblTimeTxt);
            this.grpTimer.Controls.Add(this.lblIntervalTxt);
            this.grpTimer.Location = new System.Drawing.Point(12, 90);
            this.grpTimer.Name = "grpTimer";
            this.grpTimer.Size = new System.Drawing.Size(259, 72);
            this.grpTimer.TabIndex = 4;
            this.grpTimer.TabStop = false;
            this.grpTimer.Text = "Timer";
            // 
            // lblTime
            // 
            this.lblTime.Location = new System.Drawing.Point(153, 44);
            this.lblTime.Name = "lblTime";
            this.lblTime.Size = new System.Drawing.Size(100, 13);
            this.lblTime.TabIndex = 3;
            this.lblTime.Text = "1000 sec";
            this.lblTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblInterval
            // 
            this.lblInterval.Location = new System.Drawing.Point(153, 22);
            this.lblInterval.Name = "lblInterval";
            this.lblInterval.Size = new System.Drawing.Size(100, 23);
            this.lblInterval.TabIndex = 2;
            this.lblInterval.Text = "20 sec";
            this.lblInterval.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblTimeTxt
            // 
            this.lblTimeTxt.AutoSize = true;
            this.lblTimeTxt.Location = new System.Drawing.Point(11, 44);
            this.lblTimeTxt.Name = "lblTimeTxt";
            this.lblTimeTxt.Size = new System.Drawing.Size(113, 13);
            this.lblTimeTxt.TabIndex = 1;
            this.lblTimeTxt.Text = "Time until next picture:";
            // 
            // lblIntervalTxt
            // 
            this.lblIntervalTxt.AutoSize = true;
            this.lblIntervalTxt.Location = new System.Drawing.Point(11, 22);
            this.lblIntervalTxt.Name = "lblIntervalTxt";
            this.lblIntervalTxt.Size = new System.Drawing.Size(45, 13);
            this.lblIntervalTxt.TabIndex = 0;
            this.lblIntervalTxt.Text = "Interval:";
            // 
            // grpSeuence
            // 
            this.grpSeuence.Controls.Add(this.lblEndOfSequence);
            this.grpSeuence.Location = new System.Drawing.Point(12, 166);
            this.grpSeuence.Name = "grpSeuence";
            this.grpSeuence.Size = new System.Drawing.Size(259, 72);
            this.grpSeuence.TabIndex = 4;
            this.grpSeuence.TabStop = false;
            this.grpSeuence.Text = "End of Sequence";
            // 
            // lblEndOfSequence
            // 
            this.lblEndOfSequence.AutoSize = true;
            this.lblEndOfSequence.Location = new System.Drawing.Point(11, 25);
            this.lblEndOfSequence.Name = "lblEndOfSequence";
            this.lblEndOfSequence.Size = new System.Drawing.Size(82, 13);
            this.lblEndOfSequence.TabIndex = 2;
            this.lblEndOfSequence.Text = "On user request";
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // SequenceTimerDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(283, 283);
            this.Controls.Add(this.grpSeuence);
            this.Controls.Add(this.grpTimer);
            this.Controls.Add(this.grpFile);
            this.Controls.Add(this.cmdStart);
            this.Controls.Add(this.cmdStop);
            this.Controls.Add(this.cmdSettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SequenceTimerDialog";
            this.Text = "Sequence Timer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SequenceTimerDialog_FormClosing);
            this.Load += new System.EventHandler(this.SequenceTimerDialog_Load);
            this.grpFile.ResumeLayout(false);
            this.grpFile.PerformLayout();
            this.grpTimer.ResumeLayout(false);
            this.grpTimer.PerformLayout();
            this.grpSeuence.ResumeLayout(false);
            this.grpSeuence.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button cmdSettings;
        private System.Windows.Forms.Button cmdStop;
        private System.Windows.Forms.Button cmdStart;
        private System.Windows.Forms.GroupBox grpFile;
        private System.Windows.Forms.Label lblFilename;
        private System.Windows.Forms.GroupBox grpTimer;
        private System.Windows.Forms.Label lblTime;
        private System.Windows.Forms.Label lblInterval;
        private System.Windows.Forms.Label lblTimeTxt;
        private System.Windows.Forms.Label lblIntervalTxt;
        private System.Windows.Forms.GroupBox grpSeuence;
        private System.Windows.Forms.Label lblEndOfSequence;
        private System.Windows.Forms.Timer timer1;
    }
}
