/*
 * Builds a user control with a NumericUpDown to the right of a tick-less TrackBar, both at their
 * default ranges and not linked by any handler. Dispose releases the components container when it
 * is set.
 */
using System.Windows.Forms;

namespace ICCapture.Net
{
    /// <summary>
    /// A numeric up/down + a slider control used for menu items
    /// </summary>
    public class MenuRangeControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        private NumericUpDown numericUpDown1;
        private TrackBar trackBar1;
        public MenuRangeControl()
        {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.numericUpDown1 = new NumericUpDown();
            this.trackBar1 = new TrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            this.SuspendLayout();
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Location = new System.Drawing.Point(146, 1);
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(57, 20);
            this.numericUpDown1.TabIndex = 4;
            // 
            // trackBar1
            // 
            this.trackBar1.Location = new System.Drawing.Point(3, 3);
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.Size = new System.Drawing.Size(140, 45);
            this.trackBar1.TabIndex = 3;
            this.trackBar1.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBar1.Value = 5;
            // 
            // MenuRangeControl
            // 
            this.Name = "MenuRangeControl";
            this.Size = new System.Drawing.Size(405, 171);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            this.ResumeLayout(false);
        }


    }
}
