namespace ICCapture.Net
{
	partial class MainView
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
			this.ribbonControl1 = new DevComponents.DotNetBar.RibbonControl();
			this.ribbonTabDevice = new DevComponents.DotNetBar.RibbonTabItem();
			this.ribbonPanelDevice = new DevComponents.DotNetBar.RibbonPanel();
			this.ribbonBarDevice = new DevComponents.DotNetBar.RibbonBar();
			this.ribbonBarDeviceSettings2 = new DevComponents.DotNetBar.RibbonBar();
			this.ribbonBarDeviceProperties = new DevComponents.DotNetBar.RibbonBar();
			this.ribbonTabCapture = new DevComponents.DotNetBar.RibbonTabItem();
			this.ribbonPanelCapture = new DevComponents.DotNetBar.RibbonPanel();
			this.ribbonBarSnap = new DevComponents.DotNetBar.RibbonBar();
			this.ribbonBarSequence = new DevComponents.DotNetBar.RibbonBar();
			this.ribbonTabView = new DevComponents.DotNetBar.RibbonTabItem();
			this.ribbonPanelView = new DevComponents.DotNetBar.RibbonPanel();
			this.ribbonBarTransform = new DevComponents.DotNetBar.RibbonBar();
			this.ribbonBarZoom = new DevComponents.DotNetBar.RibbonBar();
			this.ribbonBarAnalysis = new DevComponents.DotNetBar.RibbonBar();
			this.ribbonTabFilter = new DevComponents.DotNetBar.RibbonTabItem();
			this.ribbonPanelFilter = new DevComponents.DotNetBar.RibbonPanel();
			this.ribbonBarFilterItems = new DevComponents.DotNetBar.RibbonBar();
			this.cmdDevice = new DevComponents.DotNetBar.ButtonItem();
			this.cmdDeviceProperties = new DevComponents.DotNetBar.ButtonItem();
			this.cmdSnapImage = new DevComponents.DotNetBar.ButtonItem();
			this.cmdSaveToSequence = new DevComponents.DotNetBar.ButtonItem();
			this.cmdSequenceSettings = new DevComponents.DotNetBar.ButtonItem();
			this.cmdSequenceTimer = new DevComponents.DotNetBar.ButtonItem();
			this.cmdRotateLeft = new DevComponents.DotNetBar.ButtonItem();
			this.cmdRotateRight = new DevComponents.DotNetBar.ButtonItem();
			this.cmdHFlip = new DevComponents.DotNetBar.ButtonItem();
			this.cmdVFlip = new DevComponents.DotNetBar.ButtonItem();
			this.cmdZoomIn = new DevComponents.DotNetBar.ButtonItem();
			this.cmdZoomOut = new DevComponents.DotNetBar.ButtonItem();
			this.cmdFixZoom = new DevComponents.DotNetBar.ButtonItem();
			this.cmdShowHistogram = new DevComponents.DotNetBar.ButtonItem();
			this.buttonLanguage = new DevComponents.DotNetBar.ButtonItem();
			this.buttonHelp = new DevComponents.DotNetBar.ButtonItem();
			this.liveViewHost = new System.Windows.Forms.Panel();
			this.liveView = new BRARERIX.ScrollZoomWindow.ScrollZoomWindow();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.lblDevice = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblVideoFormat = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblFramerate = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblX = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblY = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblColor = new System.Windows.Forms.ToolStripStatusLabel();
			this.ribbonControl1.SuspendLayout();
			this.ribbonPanelDevice.SuspendLayout();
			this.ribbonPanelCapture.SuspendLayout();
			this.ribbonPanelView.SuspendLayout();
			this.ribbonPanelFilter.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// ribbonControl1
			// 
			this.ribbonControl1.Controls.Add(this.ribbonPanelDevice);
			this.ribbonControl1.Controls.Add(this.ribbonPanelCapture);
			this.ribbonControl1.Controls.Add(this.ribbonPanelView);
			this.ribbonControl1.Controls.Add(this.ribbonPanelFilter);
			this.ribbonControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.ribbonControl1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
				this.ribbonTabDevice,
				this.ribbonTabCapture,
				this.ribbonTabView,
				this.ribbonTabFilter,
				this.buttonLanguage,
				this.buttonHelp});
			this.ribbonControl1.Location = new System.Drawing.Point(0, 0);
			this.ribbonControl1.Name = "ribbonControl1";
			this.ribbonControl1.Size = new System.Drawing.Size(1074, 150);
			this.ribbonControl1.TabIndex = 0;
			// 
			// ribbonPanelDevice
			// 
			this.ribbonPanelDevice.Controls.Add(this.ribbonBarDevice);
			this.ribbonPanelDevice.Controls.Add(this.ribbonBarDeviceSettings2);
			this.ribbonPanelDevice.Controls.Add(this.ribbonBarDeviceProperties);
			this.ribbonPanelDevice.Name = "ribbonTabDevice";
			this.ribbonPanelDevice.Padding = new System.Windows.Forms.Padding(3, 0, 3, 2);
			this.ribbonPanelDevice.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			// 
			// ribbonBarDevice
			// 
			this.ribbonBarDevice.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
				this.cmdDevice,
				this.cmdDeviceProperties});
			this.ribbonBarDevice.ItemSpacing = 5;
			this.ribbonBarDevice.Name = "ribbonBarDevice";
			this.ribbonBarDevice.Text = "Device";
			this.ribbonBarDevice.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
			// 
			// ribbonBarDeviceSettings2
			// 
			this.ribbonBarDeviceSettings2.ItemSpacing = 5;
			this.ribbonBarDeviceSettings2.Name = "ribbonBarDeviceSettings2";
			this.ribbonBarDeviceSettings2.Text = "Settings";
			this.ribbonBarDeviceSettings2.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
			// 
			// ribbonBarDeviceProperties
			// 
			this.ribbonBarDeviceProperties.ItemSpacing = 5;
			this.ribbonBarDeviceProperties.Name = "ribbonBarDeviceProperties";
			this.ribbonBarDeviceProperties.Text = "Properties";
			this.ribbonBarDeviceProperties.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
			// 
			// ribbonTabDevice
			// 
			this.ribbonTabDevice.Name = "ribbonTabDevice";
			this.ribbonTabDevice.Panel = this.ribbonPanelDevice;
			this.ribbonTabDevice.Text = "Device";
			// 
			// ribbonPanelCapture
			// 
			this.ribbonPanelCapture.Controls.Add(this.ribbonBarSnap);
			this.ribbonPanelCapture.Controls.Add(this.ribbonBarSequence);
			this.ribbonPanelCapture.Name = "ribbonPanelCapture";
			this.ribbonPanelCapture.Padding = new System.Windows.Forms.Padding(3, 0, 3, 2);
			this.ribbonPanelCapture.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			// 
			// ribbonBarSnap
			// 
			this.ribbonBarSnap.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
				this.cmdSnapImage});
			this.ribbonBarSnap.ItemSpacing = 5;
			this.ribbonBarSnap.Name = "ribbonBarSnap";
			this.ribbonBarSnap.Text = "Snap";
			this.ribbonBarSnap.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
			// 
			// ribbonBarSequence
			// 
			this.ribbonBarSequence.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
				this.cmdSaveToSequence,
				this.cmdSequenceSettings,
				this.cmdSequenceTimer});
			this.ribbonBarSequence.ItemSpacing = 5;
			this.ribbonBarSequence.Name = "ribbonBarSequence";
			this.ribbonBarSequence.Text = "Sequence";
			this.ribbonBarSequence.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
			// 
			// ribbonTabCapture
			// 
			this.ribbonTabCapture.Name = "ribbonTabCapture";
			this.ribbonTabCapture.Panel = this.ribbonPanelCapture;
			this.ribbonTabCapture.Text = "Capture";
			// 
			// ribbonPanelView
			// 
			this.ribbonPanelView.Controls.Add(this.ribbonBarTransform);
			this.ribbonPanelView.Controls.Add(this.ribbonBarZoom);
			this.ribbonPanelView.Controls.Add(this.ribbonBarAnalysis);
			this.ribbonPanelView.Name = "ribbonPanelView";
			this.ribbonPanelView.Padding = new System.Windows.Forms.Padding(3, 0, 3, 2);
			this.ribbonPanelView.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			// 
			// ribbonBarTransform
			// 
			this.ribbonBarTransform.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
				this.cmdRotateLeft,
				this.cmdRotateRight,
				this.cmdHFlip,
				this.cmdVFlip});
			this.ribbonBarTransform.ItemSpacing = 5;
			this.ribbonBarTransform.Name = "ribbonBarTransform";
			this.ribbonBarTransform.Text = "Transform";
			this.ribbonBarTransform.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
			// 
			// ribbonBarZoom
			// 
			this.ribbonBarZoom.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
				this.cmdZoomIn,
				this.cmdZoomOut,
				this.cmdFixZoom});
			this.ribbonBarZoom.ItemSpacing = 5;
			this.ribbonBarZoom.Name = "ribbonBarZoom";
			this.ribbonBarZoom.Text = "Zoom";
			this.ribbonBarZoom.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
			// 
			// ribbonBarAnalysis
			// 
			this.ribbonBarAnalysis.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
				this.cmdShowHistogram});
			this.ribbonBarAnalysis.ItemSpacing = 5;
			this.ribbonBarAnalysis.Name = "ribbonBarAnalysis";
			this.ribbonBarAnalysis.Text = "Analysis";
			this.ribbonBarAnalysis.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
			// 
			// ribbonTabView
			// 
			this.ribbonTabView.Name = "ribbonTabView";
			this.ribbonTabView.Panel = this.ribbonPanelView;
			this.ribbonTabView.Text = "View";
			// 
			// ribbonPanelFilter
			// 
			this.ribbonPanelFilter.Controls.Add(this.ribbonBarFilterItems);
			this.ribbonPanelFilter.Name = "ribbonPanelFilter";
			this.ribbonPanelFilter.Padding = new System.Windows.Forms.Padding(3, 0, 3, 2);
			this.ribbonPanelFilter.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			// 
			// ribbonBarFilterItems
			// 
			this.ribbonBarFilterItems.ItemSpacing = 5;
			this.ribbonBarFilterItems.Name = "ribbonBarFilterItems";
			this.ribbonBarFilterItems.Text = "Filter";
			this.ribbonBarFilterItems.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
			// 
			// ribbonTabFilter
			// 
			this.ribbonTabFilter.Name = "ribbonTabFilter";
			this.ribbonTabFilter.Panel = this.ribbonPanelFilter;
			this.ribbonTabFilter.Text = "Filter";
			// 
			// cmdDevice
			// 
			this.cmdDevice.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdDevice.Image = global::ICCapture.Net.Properties.Resources.device;
			this.cmdDevice.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
			this.cmdDevice.Name = "cmdDevice";
			this.cmdDevice.Text = "Device";
			this.cmdDevice.AutoExpandOnClick = true;
			// 
			// cmdDeviceProperties
			// 
			this.cmdDeviceProperties.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdDeviceProperties.Image = global::ICCapture.Net.Properties.Resources.show_dialog;
			this.cmdDeviceProperties.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
			this.cmdDeviceProperties.Name = "cmdDeviceProperties";
			this.cmdDeviceProperties.Text = "Device Properties";
			this.cmdDeviceProperties.Click += new System.EventHandler(this.cmdDeviceProperties_Click);
			// 
			// cmdSnapImage
			// 
			this.cmdSnapImage.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdSnapImage.Image = global::ICCapture.Net.Properties.Resources.snap;
			this.cmdSnapImage.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
			this.cmdSnapImage.Name = "cmdSnapImage";
			this.cmdSnapImage.Text = "Snap Image";
			this.cmdSnapImage.Click += new System.EventHandler(this.cmdSnapImage_Click);
			// 
			// cmdSaveToSequence
			// 
			this.cmdSaveToSequence.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdSaveToSequence.Image = global::ICCapture.Net.Properties.Resources.save_to_sequence;
			this.cmdSaveToSequence.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
			this.cmdSaveToSequence.Name = "cmdSaveToSequence";
			this.cmdSaveToSequence.Text = "<Nothing captured>";
			this.cmdSaveToSequence.Click += new System.EventHandler(this.cmdSaveToSequence_Click);
			// 
			// cmdSequenceSettings
			// 
			this.cmdSequenceSettings.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdSequenceSettings.Image = global::ICCapture.Net.Properties.Resources.Settings;
			this.cmdSequenceSettings.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
			this.cmdSequenceSettings.Name = "cmdSequenceSettings";
			this.cmdSequenceSettings.Text = "Sequence Settings";
			this.cmdSequenceSettings.Click += new System.EventHandler(this.cmdSequenceSettings_Click);
			// 
			// cmdSequenceTimer
			// 
			this.cmdSequenceTimer.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdSequenceTimer.Image = global::ICCapture.Net.Properties.Resources.timer_big;
			this.cmdSequenceTimer.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
			this.cmdSequenceTimer.Name = "cmdSequenceTimer";
			this.cmdSequenceTimer.Text = "Timer";
			this.cmdSequenceTimer.Click += new System.EventHandler(this.cmdSequenceTimer_Click);
			// 
			// cmdRotateLeft
			// 
			this.cmdRotateLeft.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdRotateLeft.Image = global::ICCapture.Net.Properties.Resources.rotate_ccw2;
			this.cmdRotateLeft.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
			this.cmdRotateLeft.Name = "cmdRotateLeft";
			this.cmdRotateLeft.Text = "Rotate Image Left";
			this.cmdRotateLeft.Click += new System.EventHandler(this.cmdRotateLeft_Click);
			// 
			// cmdRotateRight
			// 
			this.cmdRotateRight.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdRotateRight.Image = global::ICCapture.Net.Properties.Resources.rotate_cw2;
			this.cmdRotateRight.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
			this.cmdRotateRight.Name = "cmdRotateRight";
			this.cmdRotateRight.Text = "Rotate Image Right";
			this.cmdRotateRight.Click += new System.EventHandler(this.cmdRotateRight_Click);
			// 
			// cmdHFlip
			// 
			this.cmdHFlip.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdHFlip.Image = global::ICCapture.Net.Properties.Resources.hflip3;
			this.cmdHFlip.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
			this.cmdHFlip.Name = "cmdHFlip";
			this.cmdHFlip.Text = "Flip Horizontal";
			this.cmdHFlip.Click += new System.EventHandler(this.cmdHFlip_Click);
			// 
			// cmdVFlip
			// 
			this.cmdVFlip.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdVFlip.Image = global::ICCapture.Net.Properties.Resources.vflip2;
			this.cmdVFlip.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
			this.cmdVFlip.Name = "cmdVFlip";
			this.cmdVFlip.Text = "Flip Vertical";
			this.cmdVFlip.Click += new System.EventHandler(this.cmdVFlip_Click);
			// 
			// cmdZoomIn
			// 
			this.cmdZoomIn.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdZoomIn.Image = global::ICCapture.Net.Properties.Resources.ZoomIn2;
			this.cmdZoomIn.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
			this.cmdZoomIn.Name = "cmdZoomIn";
			this.cmdZoomIn.Text = "Zoom In";
			this.cmdZoomIn.Click += new System.EventHandler(this.cmdZoomIn_Click);
			// 
			// cmdZoomOut
			// 
			this.cmdZoomOut.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdZoomOut.Image = global::ICCapture.Net.Properties.Resources.ZoomOut2;
			this.cmdZoomOut.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
			this.cmdZoomOut.Name = "cmdZoomOut";
			this.cmdZoomOut.Text = "Zoom Out";
			this.cmdZoomOut.Click += new System.EventHandler(this.cmdZoomOut_Click);
			// 
			// cmdFixZoom
			// 
			this.cmdFixZoom.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdFixZoom.Image = global::ICCapture.Net.Properties.Resources.Zoom100_3;
			this.cmdFixZoom.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
			this.cmdFixZoom.Name = "cmdFixZoom";
			this.cmdFixZoom.Text = "Fix Zoom";
			this.cmdFixZoom.Click += new System.EventHandler(this.cmdFixZoom_Click);
			// 
			// cmdShowHistogram
			// 
			this.cmdShowHistogram.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdShowHistogram.Image = global::ICCapture.Net.Properties.Resources.histogram;
			this.cmdShowHistogram.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
			this.cmdShowHistogram.Name = "cmdShowHistogram";
			this.cmdShowHistogram.Text = "Histogram";
			this.cmdShowHistogram.Click += new System.EventHandler(this.cmdShowHistogram_Click);
			// 
			// buttonLanguage
			// 
			this.buttonLanguage.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.buttonLanguage.Image = global::ICCapture.Net.Properties.Resources.language2;
			this.buttonLanguage.ImagePosition = DevComponents.DotNetBar.eImagePosition.Left;
			this.buttonLanguage.Name = "buttonLanguage";
			this.buttonLanguage.Text = "Language";
			this.buttonLanguage.AutoExpandOnClick = true;
			// 
			// buttonHelp
			// 
			this.buttonHelp.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.buttonHelp.Image = global::ICCapture.Net.Properties.Resources.help;
			this.buttonHelp.ImagePosition = DevComponents.DotNetBar.eImagePosition.Left;
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Text = "Help";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// liveViewHost
			// 
			// The live view sits at its host's origin: its mouse wheel zoom takes the view's Left
			// and Top off the pointer position.
			this.liveViewHost.Controls.Add(this.liveView);
			this.liveViewHost.Dock = System.Windows.Forms.DockStyle.Fill;
			this.liveViewHost.Location = new System.Drawing.Point(0, 150);
			this.liveViewHost.Name = "liveViewHost";
			this.liveViewHost.Size = new System.Drawing.Size(1074, 528);
			// 
			// liveView
			// 
			this.liveView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.liveView.Location = new System.Drawing.Point(0, 0);
			this.liveView.Name = "liveView";
			this.liveView.Size = new System.Drawing.Size(1074, 528);
			this.liveView.TabIndex = 1;
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.lblDevice,
				this.lblVideoFormat,
				this.lblFramerate,
				this.lblX,
				this.lblY,
				this.lblColor});
			this.statusStrip1.Location = new System.Drawing.Point(0, 678);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(1074, 22);
			this.statusStrip1.TabIndex = 2;
			// 
			// lblDevice
			// 
			this.lblDevice.Name = "lblDevice";
			this.lblDevice.Spring = true;
			this.lblDevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblDevice.Text = "";
			// 
			// lblVideoFormat
			// 
			this.lblVideoFormat.Name = "lblVideoFormat";
			this.lblVideoFormat.Text = "";
			// 
			// lblFramerate
			// 
			this.lblFramerate.Name = "lblFramerate";
			this.lblFramerate.Text = "";
			// 
			// lblX
			// 
			this.lblX.Name = "lblX";
			this.lblX.Text = "X:";
			// 
			// lblY
			// 
			this.lblY.Name = "lblY";
			this.lblY.Text = "Y:";
			// 
			// lblColor
			// 
			this.lblColor.Name = "lblColor";
			this.lblColor.Text = "";
			// 
			// MainView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1074, 700);
			this.Controls.Add(this.liveViewHost);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.ribbonControl1);
			this.Icon = global::ICCapture.Net.Properties.Resources.icon;
			this.KeyPreview = true;
			this.MinimumSize = new System.Drawing.Size(800, 600);
			this.Name = "MainView";
			this.Text = "MainView";
			this.Load += new System.EventHandler(this.MainView_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainView_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainView_FormClosed);
			this.LocationChanged += new System.EventHandler(this.MainView_LocationChanged);
			this.SizeChanged += new System.EventHandler(this.MainView_SizeChanged);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainView_KeyDown);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainView_KeyUp);
			this.ribbonPanelDevice.ResumeLayout(false);
			this.ribbonPanelCapture.ResumeLayout(false);
			this.ribbonPanelView.ResumeLayout(false);
			this.ribbonPanelFilter.ResumeLayout(false);
			this.ribbonControl1.ResumeLayout(false);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private DevComponents.DotNetBar.RibbonControl ribbonControl1;
		private DevComponents.DotNetBar.RibbonTabItem ribbonTabDevice;
		private DevComponents.DotNetBar.RibbonPanel ribbonPanelDevice;
		private DevComponents.DotNetBar.RibbonBar ribbonBarDevice;
		private DevComponents.DotNetBar.RibbonBar ribbonBarDeviceSettings2;
		private DevComponents.DotNetBar.RibbonBar ribbonBarDeviceProperties;
		private DevComponents.DotNetBar.RibbonTabItem ribbonTabCapture;
		private DevComponents.DotNetBar.RibbonPanel ribbonPanelCapture;
		private DevComponents.DotNetBar.RibbonBar ribbonBarSnap;
		private DevComponents.DotNetBar.RibbonBar ribbonBarSequence;
		private DevComponents.DotNetBar.RibbonTabItem ribbonTabView;
		private DevComponents.DotNetBar.RibbonPanel ribbonPanelView;
		private DevComponents.DotNetBar.RibbonBar ribbonBarTransform;
		private DevComponents.DotNetBar.RibbonBar ribbonBarZoom;
		private DevComponents.DotNetBar.RibbonBar ribbonBarAnalysis;
		private DevComponents.DotNetBar.RibbonTabItem ribbonTabFilter;
		private DevComponents.DotNetBar.RibbonPanel ribbonPanelFilter;
		private DevComponents.DotNetBar.RibbonBar ribbonBarFilterItems;
		private DevComponents.DotNetBar.ButtonItem cmdDevice;
		private DevComponents.DotNetBar.ButtonItem cmdDeviceProperties;
		private DevComponents.DotNetBar.ButtonItem cmdSnapImage;
		private DevComponents.DotNetBar.ButtonItem cmdSaveToSequence;
		private DevComponents.DotNetBar.ButtonItem cmdSequenceSettings;
		private DevComponents.DotNetBar.ButtonItem cmdSequenceTimer;
		private DevComponents.DotNetBar.ButtonItem cmdRotateLeft;
		private DevComponents.DotNetBar.ButtonItem cmdRotateRight;
		private DevComponents.DotNetBar.ButtonItem cmdHFlip;
		private DevComponents.DotNetBar.ButtonItem cmdVFlip;
		private DevComponents.DotNetBar.ButtonItem cmdZoomIn;
		private DevComponents.DotNetBar.ButtonItem cmdZoomOut;
		private DevComponents.DotNetBar.ButtonItem cmdFixZoom;
		private DevComponents.DotNetBar.ButtonItem cmdShowHistogram;
		private DevComponents.DotNetBar.ButtonItem buttonLanguage;
		private DevComponents.DotNetBar.ButtonItem buttonHelp;
		private System.Windows.Forms.Panel liveViewHost;
		private BRARERIX.ScrollZoomWindow.ScrollZoomWindow liveView;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel lblDevice;
		private System.Windows.Forms.ToolStripStatusLabel lblVideoFormat;
		private System.Windows.Forms.ToolStripStatusLabel lblFramerate;
		private System.Windows.Forms.ToolStripStatusLabel lblX;
		private System.Windows.Forms.ToolStripStatusLabel lblY;
		private System.Windows.Forms.ToolStripStatusLabel lblColor;
	}
}
