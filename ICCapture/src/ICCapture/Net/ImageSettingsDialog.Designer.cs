namespace ICCapture.Net {
	partial class ImageSettingsDialog {
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent() {
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.grpFileType = new System.Windows.Forms.GroupBox();
			this.lblJPEGQuality = new System.Windows.Forms.Label();
			this.lblQuality = new System.Windows.Forms.Label();
			this.cboImageType = new System.Windows.Forms.ComboBox();
			this.sldQuality = new System.Windows.Forms.TrackBar();
			this.lblFileType = new System.Windows.Forms.Label();
			this.grpFilename = new System.Windows.Forms.GroupBox();
			this.txtIndex = new System.Windows.Forms.TextBox();
			this.chkCustomName = new System.Windows.Forms.CheckBox();
			this.lblIndex = new System.Windows.Forms.Label();
			this.txtPrefix = new System.Windows.Forms.TextBox();
			this.lblPrefix = new System.Windows.Forms.Label();
			this.cmdChange = new System.Windows.Forms.Button();
			this.lblTarget = new System.Windows.Forms.Label();
			this.txtTarget = new System.Windows.Forms.TextBox();
			this.grpFileType.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sldQuality)).BeginInit();
			this.grpFilename.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(206, 264);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 19;
			this.cmdOK.Text = "OK";
			this.cmdOK.UseVisualStyleBackColor = true;
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(288, 264);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 18;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.UseVisualStyleBackColor = true;
			// 
			// grpFileType
			// 
			this.grpFileType.Controls.Add(this.lblJPEGQuality);
			this.grpFileType.Controls.Add(this.lblQuality);
			this.grpFileType.Controls.Add(this.cboImageType);
			this.grpFileType.Controls.Add(this.sldQuality);
			this.grpFileType.Controls.Add(this.lblFileType);
			this.grpFileType.Location = new System.Drawing.Point(12, 43);
			this.grpFileType.Name = "grpFileType";
			this.grpFileType.Size = new System.Drawing.Size(350, 103);
			this.grpFileType.TabIndex = 17;
			this.grpFileType.TabStop = false;
			this.grpFileType.Text = "File Type";
			// 
			// lblJPEGQuality
			// 
			this.lblJPEGQuality.AutoSize = true;
			this.lblJPEGQuality.Location = new System.Drawing.Point(311, 64);
			this.lblJPEGQuality.Name = "lblJPEGQuality";
			this.lblJPEGQuality.Size = new System.Drawing.Size(35, 13);
			this.lblJPEGQuality.TabIndex = 49;
			this.lblJPEGQuality.Text = "label1";
			// 
			// lblQuality
			// 
			this.lblQuality.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblQuality.Location = new System.Drawing.Point(18, 64);
			this.lblQuality.Name = "lblQuality";
			this.lblQuality.Size = new System.Drawing.Size(98, 13);
			this.lblQuality.TabIndex = 47;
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
			this.cboImageType.Location = new System.Drawing.Point(124, 19);
			this.cboImageType.Name = "cboImageType";
			this.cboImageType.Size = new System.Drawing.Size(182, 21);
			this.cboImageType.TabIndex = 46;
			// 
			// sldQuality
			// 
			this.sldQuality.BackColor = System.Drawing.SystemColors.Control;
			this.sldQuality.Location = new System.Drawing.Point(124, 55);
			this.sldQuality.Maximum = 100;
			this.sldQuality.Name = "sldQuality";
			this.sldQuality.Size = new System.Drawing.Size(182, 45);
			this.sldQuality.TabIndex = 48;
			this.sldQuality.TickFrequency = 2;
			this.sldQuality.Value = 100;
			// 
			// lblFileType
			// 
			this.lblFileType.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblFileType.Location = new System.Drawing.Point(15, 22);
			this.lblFileType.Name = "lblFileType";
			this.lblFileType.Size = new System.Drawing.Size(103, 13);
			this.lblFileType.TabIndex = 45;
			this.lblFileType.Text = "Image File Type:";
			this.lblFileType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// grpFilename
			// 
			this.grpFilename.Controls.Add(this.txtIndex);
			this.grpFilename.Controls.Add(this.chkCustomName);
			this.grpFilename.Controls.Add(this.lblIndex);
			this.grpFilename.Controls.Add(this.txtPrefix);
			this.grpFilename.Controls.Add(this.lblPrefix);
			this.grpFilename.Location = new System.Drawing.Point(12, 152);
			this.grpFilename.Name = "grpFilename";
			this.grpFilename.Size = new System.Drawing.Size(350, 106);
			this.grpFilename.TabIndex = 16;
			this.grpFilename.TabStop = false;
			this.grpFilename.Text = "Custom filename";
			// 
			// txtIndex
			// 
			this.txtIndex.Location = new System.Drawing.Point(124, 71);
			this.txtIndex.Name = "txtIndex";
			this.txtIndex.Size = new System.Drawing.Size(182, 20);
			this.txtIndex.TabIndex = 8;
			// 
			// chkCustomName
			// 
			this.chkCustomName.AutoSize = true;
			this.chkCustomName.Checked = true;
			this.chkCustomName.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkCustomName.Location = new System.Drawing.Point(15, 19);
			this.chkCustomName.Name = "chkCustomName";
			this.chkCustomName.Size = new System.Drawing.Size(103, 17);
			this.chkCustomName.TabIndex = 8;
			this.chkCustomName.Text = "Custom filename";
			this.chkCustomName.UseVisualStyleBackColor = true;
			// 
			// lblIndex
			// 
			this.lblIndex.Location = new System.Drawing.Point(41, 74);
			this.lblIndex.Name = "lblIndex";
			this.lblIndex.Size = new System.Drawing.Size(77, 13);
			this.lblIndex.TabIndex = 7;
			this.lblIndex.Text = "Index:";
			this.lblIndex.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtPrefix
			// 
			this.txtPrefix.Location = new System.Drawing.Point(124, 45);
			this.txtPrefix.Name = "txtPrefix";
			this.txtPrefix.Size = new System.Drawing.Size(182, 20);
			this.txtPrefix.TabIndex = 6;
			// 
			// lblPrefix
			// 
			this.lblPrefix.Location = new System.Drawing.Point(15, 48);
			this.lblPrefix.Name = "lblPrefix";
			this.lblPrefix.Size = new System.Drawing.Size(103, 13);
			this.lblPrefix.TabIndex = 5;
			this.lblPrefix.Text = "Filename prefix:";
			this.lblPrefix.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmdChange
			// 
			this.cmdChange.Location = new System.Drawing.Point(292, 12);
			this.cmdChange.Name = "cmdChange";
			this.cmdChange.Size = new System.Drawing.Size(71, 23);
			this.cmdChange.TabIndex = 15;
			this.cmdChange.Text = "Change...";
			this.cmdChange.UseVisualStyleBackColor = true;
			// 
			// lblTarget
			// 
			this.lblTarget.AutoSize = true;
			this.lblTarget.Location = new System.Drawing.Point(9, 17);
			this.lblTarget.Name = "lblTarget";
			this.lblTarget.Size = new System.Drawing.Size(84, 13);
			this.lblTarget.TabIndex = 14;
			this.lblTarget.Text = "Target directory:";
			// 
			// txtTarget
			// 
			this.txtTarget.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.txtTarget.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
			this.txtTarget.Location = new System.Drawing.Point(99, 14);
			this.txtTarget.Name = "txtTarget";
			this.txtTarget.ReadOnly = true;
			this.txtTarget.Size = new System.Drawing.Size(182, 20);
			this.txtTarget.TabIndex = 13;
			// 
			// ImageSettingsDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(378, 297);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.grpFileType);
			this.Controls.Add(this.grpFilename);
			this.Controls.Add(this.cmdChange);
			this.Controls.Add(this.lblTarget);
			this.Controls.Add(this.txtTarget);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImageSettingsDialog";
			this.Text = "ImageSettingsDialog";
			this.grpFileType.ResumeLayout(false);
			this.grpFileType.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sldQuality)).EndInit();
			this.grpFilename.ResumeLayout(false);
			this.grpFilename.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.GroupBox grpFileType;
		private System.Windows.Forms.Label lblJPEGQuality;
		private System.Windows.Forms.Label lblQuality;
		private System.Windows.Forms.ComboBox cboImageType;
		private System.Windows.Forms.TrackBar sldQuality;
		private System.Windows.Forms.Label lblFileType;
		private System.Windows.Forms.GroupBox grpFilename;
		private System.Windows.Forms.TextBox txtIndex;
		private System.Windows.Forms.CheckBox chkCustomName;
		private System.Windows.Forms.Label lblIndex;
		private System.Windows.Forms.TextBox txtPrefix;
		private System.Windows.Forms.Label lblPrefix;
		private System.Windows.Forms.Button cmdChange;
		private System.Windows.Forms.Label lblTarget;
		private System.Windows.Forms.TextBox txtTarget;
	}
}
