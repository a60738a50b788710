namespace PropertyDialogDesign
{
    partial class PropertyDialog2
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
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Color");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Exposure");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Image");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Lens");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Special");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Partial Scan");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Debug");
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.lblDescText = new System.Windows.Forms.Label();
            this.lblDescHeader = new System.Windows.Forms.Label();
            this.panel5 = new System.Windows.Forms.Panel();
            this.btnSearch = new System.Windows.Forms.PictureBox();
            this.textBox1 = new PropertyDialogDesign.SearchBox();
            this.cmdDefault = new System.Windows.Forms.Button();
            this.cmdUpdate = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnSearch)).BeginInit();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.treeView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView1.FullRowSelect = true;
            this.treeView1.HideSelection = false;
            this.treeView1.ItemHeight = 30;
            this.treeView1.Location = new System.Drawing.Point(1, 32);
            this.treeView1.Name = "treeView1";
            treeNode1.Name = "Node0";
            treeNode1.Text = "Color";
            treeNode2.Name = "Node1";
            treeNode2.Text = "Exposure";
            treeNode3.Name = "Node2";
            treeNode3.Text = "Image";
            treeNode4.Name = "Node3";
            treeNode4.Text = "Lens";
            treeNode5.Name = "Node4";
            treeNode5.Text = "Special";
            treeNode6.Name = "Node2";
            treeNode6.Text = "Partial Scan";
            treeNode7.Name = "Node3";
            treeNode7.Text = "Debug";
            this.treeView1.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4,
            treeNode5,
            treeNode6,
            treeNode7});
            this.treeView1.ShowLines = false;
            this.treeView1.ShowPlusMinus = false;
            this.treeView1.ShowRootLines = false;
            this.treeView1.Size = new System.Drawing.Size(151, 504);
            this.treeView1.TabIndex = 3;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(341, 123);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.ControlLight;
            this.splitContainer1.Panel2.Controls.Add(this.lblDescText);
            this.splitContainer1.Panel2.Controls.Add(this.lblDescHeader);
            this.splitContainer1.Panel2MinSize = 63;
            this.splitContainer1.Size = new System.Drawing.Size(241, 266);
            this.splitContainer1.SplitterDistance = 201;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 10;
            this.splitContainer1.Visible = false;
            // 
            // lblDescText
            // 
            this.lblDescText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDescText.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescText.Location = new System.Drawing.Point(4, 31);
            this.lblDescText.Name = "lblDescText";
            this.lblDescText.Size = new System.Drawing.Size(236, 70);
            this.lblDescText.TabIndex = 1;
            this.lblDescText.Text = "This property is provided by cameras only. The exposure value specifies the perio" +
    "d of time the imaging device of the camera is sensitive (like the shutter of a p" +
    "hoto camera). ";
            // 
            // lblDescHeader
            // 
            this.lblDescHeader.AutoSize = true;
            this.lblDescHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescHeader.Location = new System.Drawing.Point(4, 7);
            this.lblDescHeader.Name = "lblDescHeader";
            this.lblDescHeader.Size = new System.Drawing.Size(117, 16);
            this.lblDescHeader.TabIndex = 0;
            this.lblDescHeader.Text = "Exposure Value";
            // 
            // panel5
            // 
            this.panel5.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panel5.Controls.Add(this.btnSearch);
            this.panel5.Controls.Add(this.textBox1);
            this.panel5.Location = new System.Drawing.Point(1, 1);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(151, 30);
            this.panel5.TabIndex = 12;
            // 
            // btnSearch
            // 
            this.btnSearch.BackColor = System.Drawing.Color.Transparent;
            this.btnSearch.BackgroundImage = global::ICCapture.Net.Properties.Resources.toolbar_find;
            this.btnSearch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnSearch.Location = new System.Drawing.Point(125, -1);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(26, 31);
            this.btnSearch.TabIndex = 13;
            this.btnSearch.TabStop = false;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(3, 6);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(120, 20);
            this.textBox1.TabIndex = 11;
            this.textBox1.Text = "Search";
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // cmdDefault
            // 
            this.cmdDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdDefault.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.cmdDefault.FlatAppearance.BorderSize = 0;
            this.cmdDefault.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdDefault.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdDefault.Location = new System.Drawing.Point(1, 537);
            this.cmdDefault.Name = "cmdDefault";
            this.cmdDefault.Size = new System.Drawing.Size(151, 31);
            this.cmdDefault.TabIndex = 13;
            this.cmdDefault.Text = "Default";
            this.cmdDefault.UseVisualStyleBackColor = false;
            this.cmdDefault.Click += new System.EventHandler(this.cmdDefault_Click);
            // 
            // cmdUpdate
            // 
            this.cmdUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdUpdate.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.cmdUpdate.FlatAppearance.BorderSize = 0;
            this.cmdUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdUpdate.Location = new System.Drawing.Point(1, 569);
            this.cmdUpdate.Margin = new System.Windows.Forms.Padding(0);
            this.cmdUpdate.Name = "cmdUpdate";
            this.cmdUpdate.Size = new System.Drawing.Size(151, 31);
            this.cmdUpdate.TabIndex = 14;
            this.cmdUpdate.Text = "Update";
            this.cmdUpdate.UseVisualStyleBackColor = false;
            this.cmdUpdate.Click += new System.EventHandler(this.cmdUpdate_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Location = new System.Drawing.Point(153, 1);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(470, 599);
            this.panel1.TabIndex = 15;
            // 
            // PropertyDialog2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.ClientSize = new System.Drawing.Size(624, 601);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.cmdUpdate);
            this.Controls.Add(this.cmdDefault);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(798, 1393);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 398);
            this.Name = "PropertyDialog2";
            this.ShowIcon = false;
            this.Text = "Device Properties - DFK72AU02";
            this.Load += new System.EventHandler(this.PropertyDialog_Load);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnSearch)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Button cmdDefault;
        private System.Windows.Forms.Button cmdUpdate;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Label lblDescText;
        private System.Windows.Forms.Label lblDescHeader;
        private SearchBox textBox1;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.PictureBox btnSearch;
        private System.Windows.Forms.Panel panel1;

        void PropertyDialogView.Show(System.Windows.Forms.IWin32Window owner)
        {
            this.Show(owner);
        }
    }
}
