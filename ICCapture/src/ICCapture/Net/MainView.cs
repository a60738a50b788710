/*
 * Runs the main window. The constructor adds two overlay labels to the live view and creates the
 * model, the controller and the two helpers in a fixed order. It then localizes and colours the
 * ribbon and routes the form's, the ribbon's and the live view's events to the controller, apart
 * from a few transform buttons and the closing stop that act on the live view directly. In the
 * other direction, it implements the view interface the controller calls: live-view transform and
 * buffers, device menus and status-bar texts, dialogs through MainViewUtil and ribbon items
 * through RibbonMenuUtil. The debug flag, the overlay text and the error text are kept in volatile
 * fields and picked up again by the overlay handler on each repaint of the live view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using GraphicsGui;
using ImageSource;
using PluginInterface;
using Util;

namespace ICCapture.Net
{
	/// <summary>
	/// The main window: the ribbon, the live view and the status bar. It creates the model and the
	/// controller, hands the form's and the live view's events to the controller and carries out
	/// what the controller asks of the view through MainViewUtil and RibbonMenuUtil.
	/// </summary>
	public partial class MainView : RibbonForm, IMainView
	{
		/// <summary>
		/// Created in the constructor and handed to the controller; the language menu reads its
		/// SelectedLanguage to check the current entry.
		/// </summary>
		private MainViewModel model;
		/// <summary>
		/// Null while InitializeComponent runs and until the constructor assigns it, which is why
		/// the location and size handlers call it with ?.
		/// </summary>
		private MainViewController controller;
		private MainViewUtil util;
		/// <summary>
		/// Resolves ribbon items by tab, group and control name for the menu methods of the view
		/// interface.
		/// </summary>
		private RibbonMenuUtil menu;
		/// <summary>
		/// Colour scheme applied to the form, the ribbon, its panels and the status bar near the
		/// end of the constructor.
		/// </summary>
		private ApplcationColors colors = new PLMeasureApplicationColors();

		/// <summary>
		/// Written through DebugOverlayEnabled and read only by the overlay handler, so a change
		/// shows or hides the debug label at the next repaint.
		/// </summary>
		private volatile bool debugOverlay;
		/// <summary>
		/// Text of the debug label; UpdateOverlayParams stores it and the next overlay repaint
		/// shows it.
		/// </summary>
		private volatile string overlayParams = string.Empty;
		/// <summary>
		/// Error text of the live view, where empty means no error; UpdateImage clears it, so the
		/// error label disappears at the first repaint after a frame arrives.
		/// </summary>
		private volatile string liveViewError = string.Empty;
		private MyLabel _debugLabel;
		private MyLabel _errorLabel;
		/// <summary>
		/// Name of the selected device, compared with each device menu item's Tag both when the
		/// list is rebuilt and when the selection changes.
		/// </summary>
		private string _deviceName = string.Empty;

		public MainView()
		{
			InitializeComponent();

			// Both labels start hidden: the debug text is yellow on half-transparent black at the
			// top left, and the error text is large and red and is placed by ShowLiveViewError.
			_debugLabel = new MyLabel(string.Empty);
			_debugLabel.Location = new Point(8, 8);
			_debugLabel.AutoSize = true;
			_debugLabel.Color = Color.Yellow;
			_debugLabel.BackColor = Color.FromArgb(128, 0, 0, 0);
			_debugLabel.Visible = false;
			MyGui.AddGadget(_debugLabel);
			_errorLabel = new MyLabel(string.Empty);
			_errorLabel.AutoSize = true;
			_errorLabel.Color = Color.Red;
			_errorLabel.BackColor = Color.FromArgb(200, 255, 255, 255);
			_errorLabel.Font = new Font("Arial", 14, FontStyle.Bold);
			_errorLabel.Visible = false;
			MyGui.AddGadget(_errorLabel);

			// The controller's constructor restores the window position, so the form must exist;
			// MainViewUtil localizes the form and needs the controller.
			model = new MainViewModel();
			controller = new MainViewController(this, model);
			util = new MainViewUtil(this, controller);
			menu = new RibbonMenuUtil(ribbonControl1);
			// Localization needs the ribbon items that InitializeComponent built, and the language
			// menu needs the model for its checked entry.
			LocalizeRibbon();
			UpdateLanguageMenu();

			colors.UpdateColorTable(this);
			ribbonControl1.BackColor = colors.BaseColor;
			foreach (var panel in ribbonControl1.Controls.OfType<RibbonPanel>())
				panel.BackColor = colors.CanvasColor;
			statusStrip1.BackColor = colors.BaseColor;
			foreach (ToolStripItem label in statusStrip1.Items)
				label.ForeColor = colors.StatusBarLabelColor;

			// Mouse events go to the controller; a mouse move also updates the coordinate and
			// colour labels of the status bar.
			liveView.MouseMove += liveView_MouseMove;
			liveView.MouseClick += (s, e) => controller.OnMouseClick(e);
			liveView.MouseDoubleClick += (s, e) => controller.OnMouseDoubleClick(e);
			liveView.MouseDown += (s, e) => controller.OnMouseDown(e);
			liveView.MouseUp += (s, e) => controller.OnMouseUp(e);
			// Zooming by the wheel and by the zoom buttons both reach the controller through this
			// one event.
			liveView.ZoomChanged += (s, e) => controller.OnTransformChanged();
			liveView.OverlayUpdate += liveView_OverlayUpdate;
			liveView.ReleaseBuffer += (s, e) => controller.OnReleaseBuffer(e.Buffer);
		}

		/// <summary>
		/// Ribbon items are no controls, so their texts are looked up here by their names, like the
		/// MainView_* keys the localization manager applies to controls.
		/// </summary>
		private void LocalizeRibbon()
		{
			// Collects the items of the ribbon itself and of every bar on every panel; only these
			// levels are searched, so sub-items of a button keep their designer text.
			var items = new List<BaseItem>(ribbonControl1.Items.OfType<BaseItem>());
			foreach (var panel in ribbonControl1.Controls.OfType<RibbonPanel>())
				foreach (var bar in panel.Controls.OfType<RibbonBar>())
					items.AddRange(bar.Items.OfType<BaseItem>());
			foreach (var item in items)
			{
				// An item named cmdSnapImage, for example, looks up MainView_cmdSnapImage; a
				// missing or empty resource leaves the designer text in place.
				var text = Localization.ResourceManager.GetString("MainView_" + item.Name);
				if (!string.IsNullOrEmpty(text))
					item.Text = text;
			}
		}

		/// <summary>
		/// English and every language whose resources lie beside the program.
		/// </summary>
		private void UpdateLanguageMenu()
		{
			// English is always the first entry; each subfolder of the executable's folder holding
			// the satellite assembly is read as a culture name, so a folder named de adds German.
			var cultures = new List<CultureInfo> { new CultureInfo("en-US") };
			var dir = Path.GetDirectoryName(Application.ExecutablePath);
			foreach (var sub in Directory.GetDirectories(dir))
			{
				if (File.Exists(Path.Combine(sub, "ICCapture.resources.dll")))
				{
					try
					{
						// A folder whose name is no culture throws CultureNotFoundException and is
						// skipped.
						cultures.Add(new CultureInfo(Path.GetFileName(sub)));
					}
					catch (CultureNotFoundException)
					{ }
				}
			}
			// The menu is rebuilt from scratch, and only the entry whose culture name equals the
			// model's selected language is checked.
			buttonLanguage.SubItems.Clear();
			foreach (var culture in cultures)
			{
				var item = new ButtonItem { Text = culture.NativeName, Tag = culture, Checked = culture.Name == model.SelectedLanguage };
				// The culture is read back from the clicked item's Tag and passed to the
				// controller.
				item.Click += (s, e) => controller.OnSetLanguage((CultureInfo)((ButtonItem)s).Tag);
				buttonLanguage.SubItems.Add(item);
			}
		}

		/// <summary>
		/// Off the UI thread the action is queued with BeginInvoke and the call returns before it
		/// runs; on the UI thread it runs at once.
		/// </summary>
		private void InvokeIfRequired(Action action)
		{
			if (InvokeRequired)
				BeginInvoke(action);
			else
				action();
		}

		#region Form and live view events

		private void MainView_Load(object sender, EventArgs e)
		{
			controller.OnFormLoad();
		}

		private void MainView_FormClosing(object sender, FormClosingEventArgs e)
		{
			controller.OnFormClose();
		}

		private void MainView_FormClosed(object sender, FormClosedEventArgs e)
		{
			// The render thread is a foreground thread; it must end for the process to end.
			liveView.Stop();
		}

		// The form moves and resizes while it is built and while the controller restores its place,
		// before the controller is there.
		private void MainView_LocationChanged(object sender, EventArgs e)
		{
			controller?.OnLocationChanged();
		}

		private void MainView_SizeChanged(object sender, EventArgs e)
		{
			controller?.OnSizeChanged();
		}

		// The form previews the keys for the controller and the plugins, but not those typed into a
		// text box (an annotation's on the live view, the ribbon's): they are the box's alone.
		protected override bool ProcessKeyPreview(ref Message m)
		{
			return !(FromHandle(m.HWnd) is TextBoxBase) && base.ProcessKeyPreview(ref m);
		}

		private void MainView_KeyDown(object sender, KeyEventArgs e)
		{
			controller.OnKeyDown(e);
		}

		private void MainView_KeyUp(object sender, KeyEventArgs e)
		{
			controller.OnKeyUp(e);
		}

		private void liveView_MouseMove(object sender, MouseEventArgs e)
		{
			controller.OnMouseMove(e);
			// The pointer is mapped back to image coordinates through zoom, rotation and flips,
			// then truncated to whole pixels, e.g. 10.7 shows as 10. The colour is that pixel's
			// colour in the last frame, as the controller reports it.
			var p = liveView.DataPointFromWindowPoint(new PointF(e.X, e.Y));
			var color = controller.GetLastPixel((int)p.X, (int)p.Y);
			lblX.Text = Localization.MainView_lblX + " " + (int)p.X;
			lblY.Text = Localization.MainView_lblY + " " + (int)p.Y;
			lblColor.Text = string.Format("R {0} G {1} B {2}", color.R, color.G, color.B);
		}

		private void liveView_OverlayUpdate(object sender, BRARERIX.ScrollZoomWindow.ScrollZoomWindow.OverlayUpdateEventArgs e)
		{
			// Runs on each repaint of the live view and takes over the volatile values; the error
			// label is placed by its own size, known now that it has been drawn.
			_debugLabel.Visible = debugOverlay;
			_debugLabel.Text = overlayParams;
			ShowLiveViewError(_errorLabel.Size);

			// The controller's overlays are drawn first and the snap animation after them, so the
			// animation lies on top.
			controller.OnRenderOverlay(new RenderOverlayEventArgs(e.Renderer));
			util.RenderAwesomeSnapAnimation(e.Renderer, liveView);
		}

		#endregion

		#region Ribbon buttons

		private void cmdDeviceProperties_Click(object sender, EventArgs e)
		{
			ShowpropertyDialog();
		}

		private void cmdSnapImage_Click(object sender, EventArgs e)
		{
			controller.OnSnapImage();
		}

		private void cmdSaveToSequence_Click(object sender, EventArgs e)
		{
			controller.SaveToSequence();
		}

		private void cmdSequenceSettings_Click(object sender, EventArgs e)
		{
			controller.ShowSequenceSettingsDialog();
		}

		private void cmdSequenceTimer_Click(object sender, EventArgs e)
		{
			controller.ShowSequenceTimerDialog();
		}

		private void cmdRotateLeft_Click(object sender, EventArgs e)
		{
			// Adding 270 turns left by 90 degrees and keeps an angle that starts in 0..359 within
			// that range, e.g. 0 becomes 270 and 90 becomes 0; rotating right adds 90 in the same
			// way.
			liveView.Angle = (liveView.Angle + 270) % 360;
			controller.OnTransformChanged();
		}

		private void cmdRotateRight_Click(object sender, EventArgs e)
		{
			liveView.Angle = (liveView.Angle + 90) % 360;
			controller.OnTransformChanged();
		}

		private void cmdHFlip_Click(object sender, EventArgs e)
		{
			// Each press toggles the flip, and the controller is then told of the new transform.
			liveView.HFlip = !liveView.HFlip;
			controller.OnTransformChanged();
		}

		private void cmdVFlip_Click(object sender, EventArgs e)
		{
			liveView.VFlip = !liveView.VFlip;
			controller.OnTransformChanged();
		}

		// The zoom steps are those of the mouse wheel; ZoomChanged tells the controller.
		private void cmdZoomIn_Click(object sender, EventArgs e)
		{
			// Each step multiplies or divides by 1.2, so one step in and one step out return to
			// about the same factor, e.g. 1.0 to 1.2 and back to 1.0.
			liveView.ZoomFactor = liveView.ZoomFactor * 1.2f;
		}

		private void cmdZoomOut_Click(object sender, EventArgs e)
		{
			liveView.ZoomFactor = liveView.ZoomFactor / 1.2f;
		}

		private void cmdFixZoom_Click(object sender, EventArgs e)
		{
			liveView.ZoomFactor = 1.0f;
		}

		private void cmdShowHistogram_Click(object sender, EventArgs e)
		{
			util.ShowHistogramDialog();
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			controller.OnShowHelp();
		}

		#endregion

		#region IMainView: live view

		public void ResetLiveView()
		{
			// The live view gives up the buffers it holds and then redraws.
			liveView.ReleaseBuffers();
			liveView.Redraw();
		}

		public bool SmoothMotionEnabled
		{
			set { liveView.SmoothMotionEnabled = value; }
		}

		public void ResetProfiler()
		{
			liveView.ResetProfiler();
		}

		public bool DebugOverlayEnabled
		{
			get { return debugOverlay; }
			set { debugOverlay = value; }
		}

		public Transform Transform
		{
			get
			{
				// A new Transform is built on every read, so changing the returned object does not
				// change the view; assign Transform to apply one.
				return new Transform
				{
					Zoomfactor = liveView.ZoomFactor,
					Angle = liveView.Angle,
					VFlip = liveView.VFlip,
					HFlip = liveView.HFlip,
					Origin = liveView.Origin
				};
			}
			set
			{
				// The angle is truncated to int and the zoom is set last; the setter applies
				// angle, flips and zoom, but not Origin.
				SetLiveViewTransform((int)value.Angle, value.VFlip, value.HFlip);
				liveView.ZoomFactor = value.Zoomfactor;
			}
		}

		public void SetLiveViewTransform(int angle, bool vflip, bool hflip)
		{
			liveView.Angle = angle;
			liveView.VFlip = vflip;
			liveView.HFlip = hflip;
		}

		public PointF WindowPointFromDataPoint(PointF p)
		{
			return liveView.WindowPointFromDataPoint(p);
		}

		public PointF DataPointFromWindowPoint(PointF p)
		{
			return liveView.DataPointFromWindowPoint(p);
		}

		public Size LiveViewSize
		{
			get { return liveView.Size; }
		}

		public Control LiveView
		{
			get { return liveView; }
		}

		public void StopPreview()
		{
			liveView.End();
		}

		public void StartPreview()
		{
			liveView.Start();
		}

		public void OnLiveViewError(string message)
		{
			// A null message counts as no error.
			liveViewError = message ?? string.Empty;
			// Without a picture (no device) the live view raises no OverlayUpdate: place the text here,
			// measured, as the label learns its size only when it is drawn.
			ShowLiveViewError(TextRenderer.MeasureText(liveViewError, _errorLabel.Font));
			liveView.Redraw();
		}

		/// <summary>Shows the live view error, if any, centred in the view for a text of the given size.</summary>
		private void ShowLiveViewError(Size size)
		{
			_errorLabel.Visible = !string.IsNullOrEmpty(liveViewError);
			_errorLabel.Text = liveViewError;
			// Centres the text but keeps it at least 8 pixels from the top and left edges: a
			// 200x30 text in a 640x480 view goes to (220, 225), and in a view narrower than the
			// text it stays at x 8.
			_errorLabel.Location = new Point(Math.Max(8, liveView.Width / 2 - size.Width / 2), Math.Max(8, liveView.Height / 2 - size.Height / 2));
		}

		public void UpdateOverlayParams(string param)
		{
			overlayParams = param ?? string.Empty;
		}

		public void UpdateImage(ImageReadyEventArgs image, float frametime)
		{
			// A new frame clears any live view error; the error label hides at the next overlay
			// repaint.
			liveViewError = string.Empty;
			// A frame that brings its own buffer goes to the live view, and the live view's answer
			// is stored in BufferHandled for the caller; otherwise the live view is given the
			// image descriptor.
			if (image.Buffer != null)
				image.BufferHandled = liveView.UpdateBuffer(image.Buffer, frametime);
			else
				liveView.UpdateBuffer(image.ImageDescriptor, frametime);
			// The histogram is recomputed only while its dialog is shown.
			if (util.HistogramDialogVisible)
				util.UpdateHistogram(controller.HistogramImage);
		}

		public MyPanel AddLiveViewOverlayLayer(int layer)
		{
			var panel = new MyPanel();
			MyGui.AddGadget(panel);
			return panel;
		}

		#endregion

		#region IMainView: buttons, device and status bar

		public bool SnapButtonEnabled
		{
			get { return cmdSnapImage.Enabled; }
			// Can be set from any thread, but the change runs on the UI thread, maybe after the
			// setter returns, so a read right after a set from another thread may still give the
			// old value.
			set { InvokeIfRequired(() => cmdSnapImage.Enabled = value); }
		}

		public bool DeviceSettingsButtonEnabled
		{
			get { return cmdDeviceProperties.Enabled; }
			set { InvokeIfRequired(() => cmdDeviceProperties.Enabled = value); }
		}

		public void UpdateSnapFileName(string name)
		{
			// Starts the snap animation for the file and shows the file name, without its folder,
			// on the save button.
			util.StartSnap(name);
			InvokeIfRequired(() => cmdSaveToSequence.Text = Path.GetFileName(name));
		}

		public void UpdateDevice(string name)
		{
			// The name is stored at once so that a later UpdateDeviceList checks the right entry;
			// the checks themselves are set on the UI thread.
			_deviceName = name ?? string.Empty;
			InvokeIfRequired(() =>
			{
				foreach (ButtonItem item in cmdDevice.SubItems)
					item.Checked = (string)item.Tag == _deviceName;
			});
		}

		public void UpdateDeviceInfo(string device, string videoformat, string framerate)
		{
			InvokeIfRequired(() =>
			{
				lblDevice.Text = device;
				lblVideoFormat.Text = videoformat;
				// A missing frame rate leaves the label empty instead of a lone "fps"; 30 gives
				// "30 fps".
				lblFramerate.Text = string.IsNullOrEmpty(framerate) ? string.Empty : framerate + " fps";
			});
		}

		public void SelectDevice()
		{
			util.SelectDevice();
		}

		public void UpdateDeviceList(IEnumerable<string> devices)
		{
			// The devices are copied before the work is queued, so the menu shows the list as it
			// was at the call, even if the sequence is lazy or changes later.
			var names = devices.ToList();
			InvokeIfRequired(() =>
			{
				cmdDevice.SubItems.Clear();
				foreach (var name in names)
				{
					var item = new ButtonItem { Text = name, Tag = name, Checked = name == _deviceName };
					// Each item carries the device name in its Tag, and a click passes that name
					// to the controller.
					item.Click += (s, e) => controller.OnDeviceChange((string)((ButtonItem)s).Tag);
					cmdDevice.SubItems.Add(item);
				}
			});
		}

		#endregion

		#region IMainView: dialogs

		public void ShowpropertyDialog()
		{
			// The dialog opens only for a device that exists and is valid; otherwise the call does
			// nothing.
			if (controller.Model.Device != null && controller.Model.Device.DeviceValid)
				util.ShowpropertyDialog(controller.Model.Device);
		}

		public void UpdatePropertyDialog()
		{
			util.UpdatePropertyDialog();
		}

		public void UpdatePropertyDialog(PropertyID id)
		{
			util.UpdatePropertyDialog(id);
		}

		public void UpdatePropertyDialog(PropertyInterface itf)
		{
			util.UpdatePropertyDialog(itf);
		}

		public void ResetPropertyDialog()
		{
			util.ResetPropertyDialog();
		}

		public void ClosePropertyDialog()
		{
			util.ClosePropertyDialog();
		}

		public void CloseSequenceTimerDialog()
		{
			util.CloseSequenceTimerDialog();
		}

		public void ShowSequenceTimerDialog(ImageSequenceProces process)
		{
			util.ShowSequenceTimerDialog(process);
		}

		public void ShowImageImageSequenceSettings(SequenceSettings settings)
		{
			util.ShowImageSequenceSettings(settings);
		}

		public DialogResult ShowLangRestartDialog()
		{
			return util.ShowLangRestartDialog();
		}

		public DialogResult ShowDeviceDialog(VideoCaptureDevice device, ref string fmt, ref string fps, ref string videoNorm, ref string inputChannel)
		{
			return util.ShowDeviceDialog(device, ref fmt, ref fps, ref videoNorm, ref inputChannel);
		}

		public DialogResult ShowErrorMessage(string message, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK)
		{
			return util.ShowErrorMessage(message, caption, buttons);
		}

		public DialogResult ShowSaveImageDialog(ref string filename)
		{
			return util.ShowSaveImageDialog(ref filename);
		}

		#endregion

		#region IMainView: menus

		/// <summary>
		/// The menu methods forward to RibbonMenuUtil; the Add methods ask GetMenuControl for the
		/// concrete item type, so whether an item is found or created is up to that helper.
		/// </summary>
		public void RemoveMenuItem(string itemName)
		{
			menu.RemoveMenuItem(itemName);
		}

		public void SetMenuItemEnabled(string itemName, bool enabled)
		{
			menu.SetMenuItemEnabled(itemName, enabled);
		}

		public void SetMenuEnabled(string itemName, bool enabled)
		{
			menu.SetMenuEnabled(itemName, enabled);
		}

		public void ClearMenu(string tabName, string groupName)
		{
			menu.ClearMenu(tabName, groupName);
		}

		public Panel GetMenuPanel(string tabName, string groupName, string controlName)
		{
			return menu.GetMenuPanel(tabName, groupName, controlName);
		}

		public Panel AddMenuPanel(string tabName, string groupName, string controlName)
		{
			return menu.GetMenuPanel(tabName, groupName, controlName);
		}

		public T GetMenuControl<T>(string tabName, string groupName, string controlName) where T : BaseItem
		{
			return menu.GetMenuControl<T>(tabName, groupName, controlName);
		}

		public IMenuTextBox AddMenuTextBox(string tabName, string groupName, string controlName)
		{
			return menu.GetMenuControl<MenuTextBox>(tabName, groupName, controlName);
		}

		public IMenuLabel AddMenuLabel(string tabName, string groupName, string controlName)
		{
			return menu.GetMenuControl<MenuLabel>(tabName, groupName, controlName);
		}

		public IMenuListButton AddMenuButtonList(string tabName, string groupName, string controlName)
		{
			return menu.GetMenuControl<MenuListButton>(tabName, groupName, controlName);
		}

		public MenuAbsoluteSliderButton AddMenuButtonAbsoluteSlider(string tabName, string groupName, string controlName)
		{
			return menu.GetMenuControl<MenuAbsoluteSliderButton>(tabName, groupName, controlName);
		}

		public MenuSliderButton AddMenuButtonSlider(string tabName, string groupName, string controlName)
		{
			return menu.GetMenuControl<MenuSliderButton>(tabName, groupName, controlName);
		}

		public IMenuButton AddMenuButton(string tabName, string groupName, string controlName)
		{
			return menu.GetMenuControl<MenuButton>(tabName, groupName, controlName);
		}

		public IMenuComboBox AddMenuComboBox(string tabName, string groupName, string controlName)
		{
			return menu.GetMenuControl<MenuComboBox>(tabName, groupName, controlName);
		}

		public IMenuContainer AddMenuContainer(string tabName, string groupName, string controlName)
		{
			return menu.GetMenuControl<MenuContainer>(tabName, groupName, controlName);
		}

		public IMenuCheckBox AddMenuCheckBox(string tabName, string groupName, string controlName)
		{
			return menu.GetMenuControl<MenuCheckBox>(tabName, groupName, controlName);
		}

		#endregion
	}
}
