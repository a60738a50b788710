/*
 * Holds the designer-built controls of the device dialog: combo boxes for video norm, video
 * format, input channel and frame rate with their labels, plus OK and Cancel buttons.
 * InitializeComponent wires their click and selection handlers and the form's Load handler.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ICCapture.Net
{
    public partial class DeviceDialog
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblVideoNorm;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.ComboBox cboVideoNorms;
        private System.Windows.Forms.ComboBox cboVideoFormats;
        private System.Windows.Forms.Label lblVideoFormat;
        private System.Windows.Forms.ComboBox cboInputChannels;
        private System.Windows.Forms.Label lblInputChannel;
        private System.Windows.Forms.ComboBox cboFramerates;
        private System.Windows.Forms.Label lblFramerate;

        /// <summary>
        /// Bereinigen, alle verwendeten Ressourcen freigeben.
        /// </summary>
        /// <param name="disposing">true, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls false.</param>
        protected override void Dispose(bool disposing)
        {
            // Nothing shown assigns components, so it stays null here; the check covers that case,
            // while base.Dispose still disposes the controls in Controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode muss nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblVideoNorm = new System.Windows.Forms.Label();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cboVideoNorms = new System.Windows.Forms.ComboBox();
            this.cboVideoFormats = new System.Windows.Forms.ComboBox();
            this.lblVideoFormat = new System.Windows.Forms.Label();
            this.cboInputChannels = new System.Windows.Forms.ComboBox();
            this.lblInputChannel = new System.Windows.Forms.Label();
            this.cboFramerates = new System.Windows.Forms.ComboBox();
            this.lblFramerate = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblVideoNorm
            // 
            this.lblVideoNorm.AutoSize = true;
            this.lblVideoNorm.Location = new System.Drawing.Point(8, 15);
            this.lblVideoNorm.Name = "lblVideoNorm";
            this.lblVideoNorm.Size = new System.Drawing.Size(65, 13);
            this.lblVideoNorm.TabIndex = 0;
            this.lblVideoNorm.Text = "Video Norm:";
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(356, 9);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 1;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new System.Drawing.Point(356, 38);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cboVideoNorms
            // 
            this.cboVideoNorms.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboVideoNorms.FormattingEnabled = true;
            this.cboVideoNorms.Location = new System.Drawing.Point(100, 12);
            this.cboVideoNorms.Name = "cboVideoNorms";
            this.cboVideoNorms.Size = new System.Drawing.Size(234, 21);
            this.cboVideoNorms.TabIndex = 3;
            this.cboVideoNorms.SelectedIndexChanged += new System.EventHandler(this.cboVideoNorms_SelectedIndexChanged);
            // 
            // cboVideoFormats
            // 
            this.cboVideoFormats.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboVideoFormats.FormattingEnabled = true;
            this.cboVideoFormats.Location = new System.Drawing.Point(100, 40);
            this.cboVideoFormats.Name = "cboVideoFormats";
            this.cboVideoFormats.Size = new System.Drawing.Size(234, 21);
            this.cboVideoFormats.TabIndex = 5;
            this.cboVideoFormats.SelectedIndexChanged += new System.EventHandler(this.cboVideoFormats_SelectedIndexChanged);
            // 
            // lblVideoFormat
            // 
            this.lblVideoFormat.AutoSize = true;
            this.lblVideoFormat.Location = new System.Drawing.Point(8, 43);
            this.lblVideoFormat.Name = "lblVideoFormat";
            this.lblVideoFormat.Size = new System.Drawing.Size(72, 13);
            this.lblVideoFormat.TabIndex = 4;
            this.lblVideoFormat.Text = "Video Format:";
            // 
            // cboInputChannels
            // 
            this.cboInputChannels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboInputChannels.FormattingEnabled = true;
            this.cboInputChannels.Location = new System.Drawing.Point(100, 67);
            this.cboInputChannels.Name = "cboInputChannels";
            this.cboInputChannels.Size = new System.Drawing.Size(234, 21);
            this.cboInputChannels.TabIndex = 7;
            this.cboInputChannels.SelectedIndexChanged += new System.EventHandler(this.cboInputChannels_SelectedIndexChanged);
            // 
            // lblInputChannel
            // 
            this.lblInputChannel.AutoSize = true;
            this.lblInputChannel.Location = new System.Drawing.Point(8, 70);
            this.lblInputChannel.Name = "lblInputChannel";
            this.lblInputChannel.Size = new System.Drawing.Size(76, 13);
            this.lblInputChannel.TabIndex = 6;
            this.lblInputChannel.Text = "Input Channel:";
            // 
            // cboFramerates
            // 
            this.cboFramerates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFramerates.FormattingEnabled = true;
            this.cboFramerates.Location = new System.Drawing.Point(100, 94);
            this.cboFramerates.Name = "cboFramerates";
            this.cboFramerates.Size = new System.Drawing.Size(234, 21);
            this.cboFramerates.TabIndex = 9;
            this.cboFramerates.SelectedIndexChanged += new System.EventHandler(this.cboFramerates_SelectedIndexChanged);
            // 
            // lblFramerate
            // 
            this.lblFramerate.AutoSize = true;
            this.lblFramerate.Location = new System.Drawing.Point(8, 97);
            this.lblFramerate.Name = "lblFramerate";
            this.lblFramerate.Size = new System.Drawing.Size(65, 13);
            this.lblFramerate.TabIndex = 8;
            this.lblFramerate.Text = "Frame Rate:";
            // 
            // DeviceDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(443, 126);
            this.Controls.Add(this.cboFramerates);
            this.Controls.Add(this.lblFramerate);
            this.Controls.Add(this.cboInputChannels);
            this.Controls.Add(this.lblInputChannel);
            this.Controls.Add(this.cboVideoFormats);
            this.Controls.Add(this.lblVideoFormat);
            this.Controls.Add(this.cboVideoNorms);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.lblVideoNorm);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceDialog";
            this.Text = "DeviceDialog";
            this.Load += new System.EventHandler(this.DeviceDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
