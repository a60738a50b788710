using System.Drawing;

namespace ICCapture.Net
{
    public class CRACalibration : System.Windows.Forms.Form
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button cmdStart;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Label lblStep1;
        private System.Windows.Forms.Label lblStep2;
        private System.Windows.Forms.Label lblStep3;

        public CRACalibration(bool start = false)
        {
            InitializeComponent();

            this.lblInfo.Text = start ? Localization.String_CRA_Header0 : Localization.String_CRA_Header1;
            this.lblStep1.Text = Localization.String_CRA_Step1;
            this.lblStep2.Text = Localization.String_CRA_Step2;
            this.lblStep3.Text = Localization.String_CRA_Step3;

            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdStart.Click += CmdStart_Click;
        }

        private void CmdStart_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Bereinigen, alle verwendeten Ressourcen freigeben.
        /// </summary>
        /// <param name="disposing">true, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls false.</param>
        protected override void Dispose(bool disposing)
        {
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
            this.cmdStart = new System.Windows.Forms.Button();
            this.lblInfo = new System.Windows.Forms.Label();
            this.lblStep1 = new System.Windows.Forms.Label();
            this.lblStep2 = new System.Windows.Forms.Label();
            this.lblStep3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cmdStart
            // 
            this.cmdStart.Font = new Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdStart.Location = new System.Drawing.Point(166, 273);
            this.cmdStart.Name = "cmdStart";
            this.cmdStart.Size = new System.Drawing.Size(150, 50);
            this.cmdStart.TabIndex = 1;
            this.cmdStart.Text = "Start";
            this.cmdStart.UseVisualStyleBackColor = true;
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Font = new Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo.Location = new System.Drawing.Point(12, 22);
            this.lblInfo.MaximumSize = new System.Drawing.Size(403, 0);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(397, 60);
            this.lblInfo.TabIndex = 2;
            this.lblInfo.Text = "The CRA-Correction needs a calibration to work optimally. Please perform the foll" +
    "owing steps for proper calibration:";
            // 
            // lblStep1
            // 
            this.lblStep1.AutoSize = true;
            this.lblStep1.Font = new Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStep1.Location = new System.Drawing.Point(29, 100);
            this.lblStep1.MaximumSize = new System.Drawing.Size(380, 0);
            this.lblStep1.Name = "lblStep1";
            this.lblStep1.Size = new System.Drawing.Size(380, 20);
            this.lblStep1.TabIndex = 3;
            this.lblStep1.Text = "1. Point the camera at a homogenous / white surface";
            // 
            // lblStep2
            // 
            this.lblStep2.AutoSize = true;
            this.lblStep2.Font = new Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStep2.Location = new System.Drawing.Point(29, 138);
            this.lblStep2.MaximumSize = new System.Drawing.Size(380, 0);
            this.lblStep2.Name = "label1";
            this.lblStep2.Size = new System.Drawing.Size(199, 20);
            this.lblStep2.TabIndex = 4;
            this.lblStep2.Text = "2. Set the lens out of focus";
            // 
            // lblStep3
            // 
            this.lblStep3.AutoSize = true;
            this.lblStep3.Font = new Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStep3.Location = new System.Drawing.Point(29, 177);
            this.lblStep3.MaximumSize = new System.Drawing.Size(380, 0);
            this.lblStep3.Name = "label2";
            this.lblStep3.Size = new System.Drawing.Size(359, 40);
            this.lblStep3.TabIndex = 5;
            this.lblStep3.Text = "3. Then press the \"Start\"- Button, in order to start the calibration process";
            // 
            // CRACalibration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(488, 337);
            this.Controls.Add(this.lblStep3);
            this.Controls.Add(this.lblStep2);
            this.Controls.Add(this.lblStep1);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.cmdStart);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CRACalibration";
            this.Text = "CRA - Calibration";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
