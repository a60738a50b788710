/*
 * Connects the main window to the camera model: it takes user actions from the view, drives the
 * model and its current device, and rebuilds the ribbon menus from what the device reports. On
 * load it restores the window bounds, initializes plugins, reopens the last device and asks for a
 * device while none is valid. Every device switch goes through UpdateDevice, which subscribes to
 * the device's events, starts live video and refreshes all menus through UpdateUi. Device events
 * such as frames, property changes, loss and start failures come back as view updates, while
 * mouse, key and overlay events go to a lazily created plugin context. Most settings menus apply a
 * choice by stopping live video, setting the value and restarting it; a failure leads to
 * OnStartLiveFailed, which offers the device dialog and retries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using FilterLibNet;
using ImageSource;
using PluginInterface;
using BRARERIX.Image;
using BRARERIX.Ui;
using Buffer = FilterLibNet.Buffer;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

namespace ICCapture.Net
{
	/// <summary>
	/// This class shall separate the ui and the model.
	/// It handles the User input for off an underlying GUI.
	/// </summary>
	internal partial class MainViewController : IMainViewController, IMessageFilter
	{

		/// <summary>
		/// Set by the constructor, so it refers to the most recently constructed controller.
		/// </summary>
		public static MainViewController Instance { get; private set; }

		public const bool NEW_PROPERTY_DIALOG = true;

		/// <summary>
		/// Win32 left-button message range used by PreFilterMessage: down (0x0201), up (0x0202) and
		/// double click (0x0203).
		/// </summary>
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_LBUTTONDBLCLK = 0x0203;

		/// <summary>
		/// Multi-frame output toggle, created by UpdateWdrMenu and kept so SetWDRButtonChecked can
		/// change its checked state later.
		/// </summary>
		private PluginInterface.IMenuButton _wdrButton;
		/// <summary>
		/// Last video format list control built by UpdateVideoformatMenu; used by
		/// UpdateSelectedVideoformat and by the 16-bit tone mapping handler.
		/// </summary>
		private IMenuListButton _cmdVideoformat;
		/// <summary>
		/// Last frame rate list control built by UpdateFramerateMenu; UpdateSelectedFramerate
		/// selects items in it.
		/// </summary>
		private IMenuListButton _cmdFramerates;
		private IMenuButton _cmdVideoPause;
		private IMenuButton _cmdVideoStep;
		private ButtonItem _focusButton;

		/// <summary>
		/// Time in milliseconds of the last forced garbage collection in Device_ImageReady.
		/// </summary>
		private long gcTimer;

		/// <summary>
		/// Cached result of GetLastPixel, returned unchanged while no valid device is open; starts
		/// as red.
		/// </summary>
		private Color _lastPixelColor = Color.Red;
		private Point _lastMousePoint = new Point(0, 0);

		public bool PropertyMenuControlsEnabled { get; set; } = true;

		public MainViewModel Model { get; private set; }

		public IMainView View { get; private set; }

		/// <summary>
		/// Subscribes to model events before restoring the window bounds, so device list, device
		/// change, sequence snap and error notifications reach the view from the start.
		/// </summary>
		public MainViewController(IMainView view, MainViewModel model)
		{
			MainViewController.Instance = this;
			View = view;
			Model = model;
			Model.DeviceListChanged += Model_DeviceListChanged;
			Model.DeviceChange += Model_DeviceChange;
			Model.DeviceChanged += Model_DeviceChanged;
			Model.ImageSequenceSnap += Model_ImageSequenceSnap;
			Model.Error += Model_Error;
			RestorePositionSize();
		}

		/// <summary>
		/// True only when a device object exists and reports itself valid; most handlers check this
		/// before touching Model.Device.
		/// </summary>
		bool DeviceValid { get { return Model.Device != null && Model.Device.DeviceValid; } }

		/// <summary>
		/// Toggles pause only while live video runs; with no valid device or stopped video the call
		/// does nothing.
		/// </summary>
		public void OnLivePause()
		{
			if (DeviceValid)
			{
				if (Model.Device.LiveVideoRunning)
				{
					Model.Device.Pause = !Model.Device.Pause;
				}
			}
		}

		/// <summary>
		/// Applies the saved window state from the model: maximized if it was maximized, otherwise
		/// the saved rectangle if it overlaps the working area of at least one screen, else the
		/// top-left corner at minimum size.
		/// </summary>
		private void RestorePositionSize()
		{
			var form = (Form)View;
			if (Model.Maximized)
			{
				form.WindowState = FormWindowState.Maximized;
			}
			else
			{
				// Make sure the form is visible on some display.
				if (Screen.AllScreens.Any(screen => screen.WorkingArea.IntersectsWith(Model.FormPositionSize)))
				{
					form.StartPosition = FormStartPosition.Manual;
					form.Location = Model.FormPositionSize.Location;
					form.Size = Model.FormPositionSize.Size;
					form.WindowState = FormWindowState.Normal;
				}
				else
				{
					//invalid position, restore it.
					form.StartPosition = FormStartPosition.Manual;
					form.Location = new Point(0, 0);
					form.Size = form.MinimumSize;
					form.WindowState = FormWindowState.Normal;
				}
			}
		}

		/// <summary>
		/// A language switch takes effect by restarting: after the user agrees, the language is
		/// stored, this window closes and a new process of the same executable starts.
		/// </summary>
		public void OnSetLanguage(CultureInfo cultureInfo)
		{
			if (View.ShowLangRestartDialog() == DialogResult.Yes)
			{
				Model.SetLanguage(cultureInfo);
				((Form)View).Close();
				Process.Start(Application.ExecutablePath); // to start new instance of application
			}
		}

		PluginContext _pluginContext;
		/// <summary>
		/// Created on first access and then reused, so all plugin calls share one context bound to
		/// this view and model.
		/// </summary>
		public PluginContext PluginContext { get { if (_pluginContext == null) { _pluginContext = new PluginContext(View, Model); } return _pluginContext; } }

		/// <summary>
		/// A missing help file gets its own message; any other failure shows a generic error and
		/// writes the exception to the console.
		/// </summary>
		public void OnShowHelp()
		{
			try
			{
				Model.ShowHelp();
			}
			catch (FileNotFoundException)
			{
				View.ShowErrorMessage(Localization.String_NoHelpFile,
					MainViewModel.ApplicationName, MessageBoxButtons.OK);
			}
			catch (Exception ex)
			{
				View.ShowErrorMessage(Localization.String_UnknownError,
					MainViewModel.ApplicationName, MessageBoxButtons.OK);
				Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// The message filter added here lets PreFilterMessage see clicks outside the live view
		/// while focus-at-point mode is active.
		/// </summary>
		public void OnFormLoad()
		{
			WinnFormsUtil.Init((Control)View);
			((Form)View).Text = $"{MainViewModel.ApplicationName} {Model.Version.ToString()}";

			// The cross cursor appears only while focus-at-point mode is on; leaving the live view
			// always restores the default cursor.
			View.LiveView.MouseEnter += (s, e) =>
			{
				if (_onFocusAtPoint)
				{
					((Form)View).Cursor = Cursors.Cross;
				}
			};

			View.LiveView.MouseLeave += (s, e) =>
			{
				((Form)View).Cursor = Cursors.Default;
			};

			Application.AddMessageFilter(this);

			// Plugins are initialized once per process; a failure is logged and the window still
			// loads.
			try
			{
				if (!PluginManager.Initialized)
				{
					PluginManager.Init(Model.SelectedLanguage);
					PluginManager.OnLoad(PluginContext);
				}
			}
			catch (Exception ex)
			{
				Util.Log.WriteLine("Error in Plugin initialization.");
				Util.Log.WriteException(ex);
			}

			// Applies the saved rotation and flips to the live view before any frame is shown.
			View.SetLiveViewTransform((int)Model.ImageTransform.Angle, Model.ImageTransform.VFlip, Model.ImageTransform.HFlip);

			// Reopening the last device is best effort; any failure is ignored and CheckDevice
			// below handles a missing or invalid device.
			if (!string.IsNullOrEmpty(Model.DeviceName))
			{
				try
				{
					UpdateDevice(Model.DeviceName);
				}
				catch
				{ }
			}
			CheckDevice(true);
			UpdateDeviceList();
			((Form)View).Refresh();
		}

		/// <summary>
		/// Runs only when no valid device is open. With no devices attached it shows a no-device
		/// message; otherwise it shows a selection message and, if showDialog is set, opens device
		/// selection and refreshes the UI again for the chosen device.
		/// </summary>
		void CheckDevice(bool showDialog)
		{
			if (Model.Device == null || !Model.Device.DeviceValid)
			{
				if (Model.DeviceList.Count == 0)
				{
					UpdateUi();
					View.OnLiveViewError(Localization.String_NoDeviceConnected);
				}
				else
				{
					UpdateUi();
					View.OnLiveViewError(Localization.String_NoDevice);
					if (showDialog)
					{
						View.SelectDevice();
					}
					UpdateUi();
				}
			}
		}

		/// <summary>
		/// Bounds are not saved while minimized, so the stored rectangle keeps the last normal or
		/// maximized bounds; errors are ignored.
		/// </summary>
		public void OnLocationChanged()
		{
			try
			{
				var form = (Form)View;
				if (form.WindowState != FormWindowState.Minimized)
				{
					Model.FormPositionSize = new Rectangle(form.Location.X, form.Location.Y, form.Size.Width, form.Size.Height);
				}
			}
			catch
			{ }
		}

		public void OnSizeChanged()
		{
			try
			{
				var form = (Form)View;
				if (form.WindowState != FormWindowState.Minimized)
				{
					Model.FormPositionSize = new Rectangle(form.Location.X, form.Location.Y, form.Size.Width, form.Size.Height);
				}
			}
			catch
			{}
		}

		/// <summary>
		/// Plugin instances are destroyed first, then bounds and maximized state are saved, and
		/// Model.Close runs last.
		/// </summary>
		public void OnFormClose()
		{
			try
			{
				PluginManager.DestroyInstances();
			}
			catch
			{ }
			var form = (Form)View;
			if (form.WindowState != FormWindowState.Minimized)
			{
				Model.FormPositionSize = new Rectangle(form.Location.X, form.Location.Y, form.Size.Width, form.Size.Height);
			}
			Model.Maximized = (form.WindowState == FormWindowState.Maximized);
			Model.Close();
		}

		/// <summary>
		/// Unlike the CultureInfo overload, this only stores the language and passes it to plugins,
		/// without restarting.
		/// </summary>
		public void OnSetLanguage(string lang)
		{
			Model.SelectedLanguage = lang;
			PluginManager.SetLanguage(lang);
		}

		/// <summary>
		/// The image is snapped before the save dialog opens, so the saved picture is the frame at
		/// the time of the request; the snapped bitmap is disposed when the block ends.
		/// </summary>
		public void OnSnapImage()
		{
			using (var bmp = Model.Device.SnapImage(true, true))
			{
				var filename = string.Empty;
				if (View.ShowSaveImageDialog(ref filename) == DialogResult.OK)
				{
					// Lets see if we are saving a dng here:
					if (Path.GetExtension(filename).ToLower().Contains("dng"))
					{
						var img = Model.Device.ImageActiveBuffer;
						Model.SaveRawImage(Model.Device.ImageActiveBuffer, filename);
					}
					else
					{
						// Other formats are saved with the live view's rotation and flips applied,
						// so the file matches what the user sees.
						var bmpTransformed = ImageUtil.TransformBitmap(
							bmp, View.Transform.Angle, View.Transform.VFlip, View.Transform.HFlip);
						Model.SaveImage(bmpTransformed, filename, true);
					}
				}
			}
		}

		public void SaveToSequence()
		{
			Model.SnapImageSequence();
		}

		public void ShowSequenceTimerDialog()
		{
			View.ShowSequenceTimerDialog(Model.ImageSequenceProces);
		}

		public void ShowSequenceSettingsDialog()
		{
			View.ShowImageImageSequenceSettings(Model.SequenceSettings);
		}

		/// <summary>
		/// The profiler is reset on every request, even when the same working device is picked
		/// again.
		/// </summary>
		public void OnDeviceChange(string name)
		{
			View.ResetProfiler();
			// Selecting the current, working device again does nothing.
			if (DeviceValid && (Model.Device.UniqueName == name))
			{
				// Nothing to change, nothing to do.
				return;
			}
			// Failures while switching are ignored; CheckDevice in finally always runs and reopens
			// device selection when no valid device results.
			try
			{
				UpdateDevice(name);
			}
			catch
			{ }
			finally
			{
				CheckDevice(true);
			}
		}

		/// <summary>
		/// Stores the view's transform in the model so it is saved, then notifies plugins.
		/// </summary>
		public void OnTransformChanged()
		{
			Model.ImageTransform = View.Transform;
			PluginContext.OnTransformChanged();
		}

		Point MousePoint { get; set; }

		public void OnMouseMove(MouseEventArgs e)
		{
			PluginContext.OnMouseMove(e);
		}

		/// <summary>
		/// Plugins see the click first. In focus-at-point mode any click ends the mode, but only a
		/// left click starts auto focus at that point.
		/// </summary>
		public void OnMouseClick(MouseEventArgs e)
		{
			PluginContext.OnMouseClick(e);
			if (_onFocusAtPoint)
			{
				_onFocusAtPoint = false;
				((Form)View).Cursor = Cursors.Default;
				_focusButton.Checked = false;
				if (e.Button == MouseButtons.Left)
				{
					StartAutoFocus(e.Location);
				}
			}
		}

		public void OnMouseDoubleClick(MouseEventArgs e)
		{
			PluginContext.OnMouseDoubleClick(e);
		}

		public void OnMouseDown(MouseEventArgs e)
		{
			PluginContext.OnMouseDown(e);
		}

		public void OnMouseUp(MouseEventArgs e)
		{
			PluginContext.OnMouseUp(e);
		}

		public void OnRenderOverlay(RenderOverlayEventArgs e)
		{
			PluginContext.OnRenderOverlay(e);
		}

		/// <summary>
		/// The image sequence hotkey snaps a sequence image; plugins still receive the key
		/// afterwards.
		/// </summary>
		public void OnKeyDown(KeyEventArgs e)
		{
			if ((e.KeyCode == Model.SequenceSettings.HotKey))
			{
				SaveToSequence();
			}
			PluginContext.OnKeyDown(e);
		}

		public void OnKeyUp(KeyEventArgs e)
		{
			PluginContext.OnKeyUp(e);
		}

		void Device_LiveStop(object sender, EventArgs e)
		{
			View.SnapButtonEnabled = false;
		}

		void Device_LiveStart(object sender, EventArgs e)
		{
			View.SnapButtonEnabled = true;
		}

		/// <summary>
		/// Updates the property dialog for every change except video format, frame rate, binning,
		/// video norm and the four exposure elements of multi frame output; then handles tone
		/// mapping, live view resets and the debug overlay switch.
		/// </summary>
		void Device_PropertyChanged(object sender, PropertyUpdateEventArgs e)
		{
			if (e.PropertyID != PropertyID.BinningSkipping &&
				e.PropertyID != PropertyID.Framerate &&
				e.PropertyID != PropertyID.VideoFormat &&
				e.PropertyID != PropertyID.VideoNorm)
			{
				if (e.PropertyID != PropertyID.MultiFrameOutputMode ||
					(e.ElementID != PropertyElementID.Exposure0 &&
					e.ElementID != PropertyElementID.Exposure1 &&
					e.ElementID != PropertyElementID.Exposure2 &&
					e.ElementID != PropertyElementID.Exposure3))
				{
					var prop = Model.Device.FindInterface(e.PropertyID, e.ElementID, e.InterfaceID);
					if (prop != null)
					{
						View.UpdatePropertyDialog(prop);
					}
				}
			}

			// Tone mapping's value switch drives the smooth motion state of the view.
			if (e.PropertyID == PropertyID.ToneMapping)
			{
				var prop = Model.Device.FindInterface<SwitchInterface>(PropertyID.ToneMapping, PropertyElementID.Value);
				if (prop != null)
				{
					View.SmoothMotionEnabled = prop.Switch;
				}
			}

			// Format or frame rate changes alter the image stream, so the live view and its
			// profiler are reset.
			if (e.PropertyID == PropertyID.Framerate || e.PropertyID == PropertyID.VideoFormat)
			{
				View.ResetLiveView();
			}

			if (e.PropertyID == PropertyID.VideoFormat || e.PropertyID == PropertyID.Framerate)
			{
				View.ResetProfiler();
			}
			else if (e.PropertyID == PropertyID.DebugOverlay)
			{
				var prop = Model.Device.FindInterface<SwitchInterface>(PropertyID.DebugOverlay, PropertyElementID.Value);
				if (prop != null)
				{
					View.DebugOverlayEnabled = prop.Switch;
				}
			}
			else if (e.PropertyID == PropertyID.ToneMapping && e.ElementID == PropertyElementID.ToneMapping16Bit)
			{
				var prop = Model.Device.FindInterface<SwitchInterface>(
					PropertyID.ToneMapping, PropertyElementID.ToneMapping16Bit);
				if (prop != null)
				{
					// Switching 16-bit tone mapping changes the pixel format GetAutoPixformat
					// picks, so the selected size is applied again; with 16 bit disabled a Y16
					// format can be replaced by Y800.
					_16bitIsEnabled = prop.Switch;
					if (_cmdVideoformat?.SelectedItem != null)
					{
						SetVideoformatFromSize(_cmdVideoformat.SelectedItem.ToString());
					}
				}
			}
		}

		public void OnInvalidWhiteImage(bool start = false)
		{
		}

		/// <summary>
		/// Only runs when the user answers Yes; afterwards the format menu is rebuilt to show the
		/// new format.
		/// </summary>
		void Device_OnPropertyInvalid(object sender, PropertyUpdateEventArgs e)
		{
			if (View.ShowErrorMessage(Localization.String_PropertyNotSupported,
				Localization.String_Error, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				// Falls back to the fifth video format in the device list, or to the last one
				// when the device offers fewer formats.
				var formats = Model.Device.VideoFormats.ToArray();
				if (formats.Length > 0)
				{
					Model.Device.VideoFormat = formats[Math.Min(4, formats.Length - 1)];
				}
				UpdateVideoformatMenu();
			}
		}

		/// <summary>
		/// Disables capture, filter, snap and settings controls, closes open dialogs and shows the
		/// lost device's name both in a message box and in the live view.
		/// </summary>
		void Device_DeviceLost(object sender, DeviceLostEventArgs e)
		{
			UpdateUi();
			View.CloseSequenceTimerDialog();
			View.ClosePropertyDialog();
			View.SnapButtonEnabled = false;
			View.DeviceSettingsButtonEnabled = false;
			View.SetMenuEnabled(MenuIDs.Tab_Capture, false);
			View.SetMenuEnabled(MenuIDs.Tab_Filter, false);
			Util.LocalizationManager.SelectLanguage(Model.SelectedLanguage);
			string message = string.Format(Localization.String_DeviceLost + " {0}", e.DeviceName);
			View.ShowErrorMessage(message, MainViewModel.ApplicationName, MessageBoxButtons.OK);
			View.OnLiveViewError(message + " " + Environment.NewLine + Localization.String_Reconnect);
		}

		/// <summary>
		/// Determine the pixel color of the position x and y.
		/// </summary>
		public Color GetLastPixel(int x, int y)
		{
			if (DeviceValid)
			{
				_lastMousePoint.X = x;
				_lastMousePoint.Y = y;
				_lastPixelColor = Model.Device.PickColor(x, y);
			}

			return _lastPixelColor;
		}

		/// <summary>
		/// Hands a buffer back to the current device once the view is done with it; nothing happens
		/// when no device is set.
		/// </summary>
		public void OnReleaseBuffer(Buffer buffer)
		{
			if (Model.Device != null)
			{
				Model.Device.ReleaseBuffer(buffer);
			}
		}

		/// <summary>
		/// Frames arriving after the device became invalid are dropped.
		/// </summary>
		void Device_ImageReady(object sender, ImageReadyEventArgs e)
		{
			if (!DeviceValid)
				return;
			// Update the profiler in the overlay
			View.UpdateOverlayParams("FilterLib:\n" + Model.Device.PipelineProfilerString ?? string.Empty);           
			try
			{
				// The second argument is the frame interval in microseconds: at 25 fps it is
				// 1000000 / 25 = 40000.
				View.UpdateImage(e, 1000000.0f / Model.Device.DeviceFramerate);
			}
			catch (Exception ex)
			{
				Util.Log.WriteLine(Localization.String_FilterListError);
				Util.Log.WriteException(ex);
			}
			// Forces a garbage collection at most once per three seconds of frames, measured in
			// milliseconds from DateTime ticks.
			if ((DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) - gcTimer > 3000)
			{
				gcTimer = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

				GC.Collect();
			}
		}

		/// <summary>
		/// Live mode is stopped first, then the user is told which device sent no images.
		/// </summary>
		void Device_NoImagesInLiveMode(object sender, EventArgs e)
		{
			Model.Device.Stop();
			View.ShowErrorMessage(string.Format(Localization.String_NoImagesInLiveMode, Model.Device.ToString()),
				MainViewModel.ApplicationName, MessageBoxButtons.OK);
			View.OnLiveViewError(Localization.String_LiveViewNoImages);
		}

		void Model_ImageSequenceSnap(object sender, ImageSequenceSnapEventArgs e)
		{
			View.UpdateSnapFileName(e.Filename);
		}

		void Model_DeviceListChanged(object sender, DeviceListChangedEventArgs e)
		{
			UpdateDeviceList();
		}

		void Model_DeviceChanged(object sender, EventArgs e)
		{
			PluginContext.OnDeviceChanged();
		}

		void Model_DeviceChange(object sender, EventArgs e)
		{
			PluginContext.OnDeviceChange();
		}

		/// <summary>
		/// Maps model error IDs to messages; IDs not listed here show nothing.
		/// </summary>
		void Model_Error(object sender, ErrorEventArgs e)
		{
			if (e.ID == ErrorID.SnapError)
			{
				View.ShowErrorMessage(Localization.String_FailedToSnap, MainViewModel.ApplicationName, MessageBoxButtons.OK);
			}
			else if (e.ID == ErrorID.IOError)
			{
				View.ShowErrorMessage(Localization.String_FailedToSaveImage, MainViewModel.ApplicationName, MessageBoxButtons.OK);
			}
			else if (e.ID == ErrorID.UnknownImageFormat)
			{
				View.ShowErrorMessage(Localization.String_UnknownFileFormat, MainViewModel.ApplicationName, MessageBoxButtons.OK);
			}
			else if (e.ID == ErrorID.DNGFormatError)
			{
				// DNG errors append the exception message to the general save-failure text.
				View.ShowErrorMessage(Localization.String_FailedToSaveImage + Environment.NewLine + e.Exception.Message.ToString(), MainViewModel.ApplicationName, MessageBoxButtons.OK);
			}
			else if (e.ID == ErrorID.Unknown)
			{
				View.ShowErrorMessage(Localization.Strin_UnknownSaveError, MainViewModel.ApplicationName, MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// Switches the model to the named device between StopPreview and StartPreview;
		/// StartPreview runs on both the valid and invalid branches.
		/// </summary>
		void UpdateDevice(string name)
		{
			View.StopPreview();
			Model.SetDevice(name);

			if (DeviceValid)
			{
				try
				{
					// Subscribes to the new device's events before it starts, so the first frames
					// and property changes are handled.
					Model.Device.ImageReady += Device_ImageReady;
					Model.Device.DeviceLost += Device_DeviceLost;
					Model.Device.PropertyChanged += Device_PropertyChanged;
					Model.Device.LiveStart += Device_LiveStart;
					Model.Device.LiveStop += Device_LiveStop;
					Model.Device.PropertyInvalid += Device_OnPropertyInvalid;
					Model.Device.NoImagesInLiveMode += Device_NoImagesInLiveMode;
					Model.Device.PipelineChange += Device_PipelineChange;
					Model.Device.PipelineChnaged += Device_PipelineChnaged;
					SetWDRButtonChecked(false);

					if ( !Model.LoadDeviceState() && Model.Device.Name.Contains("73AUC04"))
					{
						OnInvalidWhiteImage(true);
					}
					// The property dialog is reset and menus rebuilt before Start, so the UI
					// reflects the loaded device state.
					View.ResetPropertyDialog();
					UpdateUi();
					// Bitmap sources get their pixel format chosen from the current size, which
					// for them is always RGB32.
					if (Model.Device.Source is BitmapImageSource)
					{
						SetVideoformatFromSize(Model.Device.VideoFormatCurrrent.ToString());
					}
					// Smooth motion depends on tone mapping, so it is turned off for devices
					// without that property.
					if (!Model.Device.Properties.Any(p => p.ID == PropertyID.ToneMapping))
					{
						View.SmoothMotionEnabled = false;
					}
					Model.Device.Start();
					Model.ResetImageSequence();

					var prop = Model.Device.FindInterface<SwitchInterface>(
						PropertyID.TriggerMode, PropertyElementID.Value);
					// No frames arrive until a trigger fires, so a placeholder image is shown. It
					// is scaled to 512 pixels wide with the same aspect ratio: a 2048x1536 format
					// gives scale 0.25 and a 512x384 image.
					if ((prop != null) && prop.Switch)
					{
						// Trigger mode is on:
						// Create a dummy image container to be displayed for the user.
						// The maximum size of the image is 512.
						float scale = 512.0f / Model.Device.VideoFormatCurrrent.Width;
						int nw = (int)(Model.Device.VideoFormatCurrrent.Width * scale);
						int nh = (int)(Model.Device.VideoFormatCurrrent.Height * scale);

						using(var bmp = CreateInfoBitmap(nw, nh, Color.Black, "Camera is in trigger mode.\n No images recieved yet."))
						{
							using (var desc = new ImageDescriptor(bmp))
							{
								View.UpdateImage(new ImageReadyEventArgs(desc), 0);
							}
						}
					}
				}
				catch (Exception ex)
				{
					Util.Log.WriteException(ex);
					View.CloseSequenceTimerDialog();
					OnStartLiveFailed();
				}
			}
			else
			{
				Model.StopImageSequence();
				View.ClosePropertyDialog();
			}

			View.StartPreview();
		}

		/// <summary>
		/// Draws infoText in red, centered by its measured size, on a filled background; the caller
		/// owns and must dispose the bitmap.
		/// </summary>
		Bitmap CreateInfoBitmap(int w, int h, Color background, string infoText)
		{
			var bmp = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

			using (var g = Graphics.FromImage(bmp))
			{
				var cx = bmp.Width / 2;
				var cy = bmp.Height / 2;

				var font = new Font("Arial", 12, FontStyle.Regular);
				var size = g.MeasureString(infoText, font);
				var rect = new Point((int)(cx - size.Width / 2), (int)(cy - size.Height / 2));
				g.Clear(background);
				g.DrawString(infoText, font, Brushes.Red, rect);
			}
			return bmp;
		}

		void Device_PipelineChnaged(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// A pipeline change alters the processed image, so the live view is reset.
		/// </summary>
		void Device_PipelineChange(object sender, EventArgs e)
		{
			View.ResetLiveView();
		}

		/// <summary>
		/// Disables capture controls, clears the property buttons and reports the failure. For IC
		/// sources it then offers the device dialog; on OK it applies the chosen size, format,
		/// binning and frame rate and starts live again.
		/// </summary>
		void OnStartLiveFailed()
		{
			View.ClosePropertyDialog();
			View.SnapButtonEnabled = false;
			View.DeviceSettingsButtonEnabled = false;

			View.SetMenuItemEnabled(PropertyID.VideoFormat.ToString(), false);
			View.SetMenuItemEnabled(PropertyID.Framerate.ToString(), false);
			View.ClearMenu(MenuIDs.Tab_Device, MenuIDs.Group_Properties);

			String errMsg = Localization.String_FailedToStartLive;
			View.ShowErrorMessage(errMsg, MainViewModel.ApplicationName, MessageBoxButtons.OK);

			string size = string.Empty;
			string format = string.Empty;
			string frameRate = string.Empty;
			string binningSkipping = string.Empty;

			if ((Model.Device != null) && (Model.Device.Source is ICImageSource) &&
				View.ShowDeviceDialog(Model.Device, ref size, ref format,
					ref binningSkipping, ref frameRate) == DialogResult.OK)
			{
				try
				{
					// The format string is built as "PF (WxH)", with PF chosen by GetAutoPixformat
					// for the chosen size.
					Model.UpdateDeviceSettings($"{GetAutoPixformat(size)} ({size})", format, binningSkipping, frameRate);

					SetVideoformatFromSize(size);

					Model.StartLive();
				}
				catch (Exception ex)
				{
					WriteDetailedExceptionLog("MainViewController:OnStartLiveFailed", ex);
					OnStartLiveFailed();
				}
			}
			else
			{
				Model.CloseDevice();
				View.OnLiveViewError(errMsg);
			}

			UpdateUi();
		}

		/// <summary>
		/// Writes the exception text and stack trace to the log, then the caller name to the debug
		/// log.
		/// </summary>
		void WriteDetailedExceptionLog(string name, Exception ex)
		{
			Util.Log.WriteLine(">Exceoption is " + ex.ToString() + ".");
			Util.Log.WriteLine(ex.StackTrace.ToString());
			Util.Log.DebugLog(name);
		}

		/// <summary>
		/// Refreshes every device-dependent control from the current device state: enables or
		/// disables menus, then rebuilds each settings menu, the properties group and the device
		/// info.
		/// </summary>
		void UpdateUi()
		{
			bool enabled = DeviceValid;
			// Properties are only queried when the device is valid, so an invalid device never
			// reaches Model.Device.Properties. The property dialog leaves out the "Virtual" ones.
			bool haveProperties = (enabled && Model.Device.Properties.Count(p => p.Category != "Virtual") > 0);

			View.SetMenuItemEnabled(PropertyID.VideoFormat.ToString(), enabled);
			View.SetMenuItemEnabled(PropertyID.Framerate.ToString(), enabled);
			View.UpdateDevice(enabled ? Model.Device.UniqueName.ToString() : string.Empty);
			View.SnapButtonEnabled = enabled;
			View.DeviceSettingsButtonEnabled = haveProperties;

			View.SetMenuEnabled(MenuIDs.Tab_Capture, enabled);
			View.SetMenuEnabled(MenuIDs.Tab_Filter, enabled);

			UpdateDeviceList();
			UpdateInputChannelMenu();
			UpdateVideonormMenu();
			UpdateVideoformatMenu();
			UpdateVideoMenu();
			UpdateBinningSkippingMenu();
			UpdateFramerateMenu();

			// A failure while building property buttons is logged, so the rest of the UI update
			// still completes.
			try
			{
				UpdatePropertiesMenu();
			}
			catch
			{
				Util.Log.WriteLine("Failed to update properties menu.");
			}
			UpdateDeviceInfo();
		}

		void UpdateDeviceList()
		{
			var list = VideoCaptureDevice.UniqueDeviceList;
			View.UpdateDeviceList(list);
		}

		/// <summary>
		/// Empty strings are sent when no valid device is open. Bitmap sources show their name and
		/// pixel size; others show name with serial number in parentheses, format and frame rate,
		/// with "N/A" where unavailable.
		/// </summary>
		public void UpdateDeviceInfo()
		{
			String devName = String.Empty;
			String format = String.Empty;
			String fps = String.Empty;

			if (DeviceValid)
			{
				if (Model.Device.Source is BitmapImageSource)
				{
					var source = Model.Device.Source as BitmapImageSource;
					devName = source.ToString();
					format = source.Size.Width + "x" + source.Size.Height;
				}
				else
				{
					devName = Model.Device.ToString() + (string.IsNullOrEmpty(Model.Device.SerialNumber) ? string.Empty : " (" + Model.Device.SerialNumber + ")");
					format = Model.Device.VideoFormatsAvailable ? Model.Device.VideoFormat : "N/A";
					// Shows bit depth in place of raw format codes: "Y800 (640x480)" becomes "8Bit
					// (640x480)".
					format = format.Replace("Y16", "16Bit");
					format = format.Replace("Y800", "8Bit");
					fps = Model.Device.FramerateAvailable ? Model.Device.Framerate : "N/A";
				}
			}
			View.UpdateDeviceInfo(devName, format, fps);
		}

		/// <summary>
		/// Builds the input channel list only for IC sources that offer channels; otherwise the
		/// menu item is disabled and removed.
		/// </summary>
		void UpdateInputChannelMenu()
		{
			var name = PropertyID.InputChannel.ToFriendlyString();

			if (DeviceValid && Model.Device.InputChannelAvailable)
			{
				if (!(Model.Device.Source is ICImageSource))
				{
					View.SetMenuItemEnabled(name, false);
					View.RemoveMenuItem(name);
				}
				else
				{
					var ctrl = View.AddMenuButtonList(MenuIDs.Tab_Device, MenuIDs.Group_Settings, name);
					if (ctrl != null)
					{
						ctrl.Image = MainViewUtil.TryGetImage((Control)View, PropertyID.InputChannel.ToString());
						ctrl.Items.AddRange(Model.Device.InputChannels.ToArray());
						ctrl.SelectedItem = Model.Device.InputChannel;
						// Changing the channel stops live video, sets the channel and restarts; a
						// failure goes to OnStartLiveFailed, and device info is refreshed in both
						// cases.
						ctrl.SelectedIndexChanged += (s, e) =>
						{
							try
							{
								Model.StopLive();
								Model.Device.InputChannel = ctrl.SelectedItem.ToString();
								Model.StartLive();
							}
							catch
							{
								OnStartLiveFailed();
							}
							UpdateDeviceInfo();
						};

					}
				}
			}
			else
			{
				View.SetMenuItemEnabled(name, false);
				View.RemoveMenuItem(name);
			}
		}

		/// <summary>
		/// Adds a split button with the video norm image under the label "test".
		/// </summary>
		void UpdateFocusPickMenu()
		{
			var focusButton = View.AddMenuButton(MenuIDs.Tab_Device, MenuIDs.Group_Settings, "test") as ButtonItem;
			focusButton.SplitButton = true;
			focusButton.Image = MainViewUtil.TryGetImage((Control)View, PropertyID.VideoNorm.ToString());
		}

		/// <summary>
		/// Same pattern as the input channel menu, for the video norm list of IC sources.
		/// </summary>
		void UpdateVideonormMenu()
		{
			var name = PropertyID.VideoNorm.ToFriendlyString();

			if (DeviceValid && Model.Device.VideoNormAvailable)
			{
				if (!(Model.Device.Source is ICImageSource))
				{
					View.SetMenuItemEnabled(name, false);
					View.RemoveMenuItem(name);
				}
				else
				{
					var ctrl = View.AddMenuButtonList(MenuIDs.Tab_Device, MenuIDs.Group_Settings, name);
					if (ctrl != null)
					{
						ctrl.Image = MainViewUtil.TryGetImage((Control)View, PropertyID.VideoNorm.ToString());
						ctrl.Items.AddRange(Model.Device.VideoNorms.ToArray());
						ctrl.SelectedItem = Model.Device.VideoNorm;
						ctrl.SelectedIndexChanged += (s, e) =>
						{
							try
							{
								Model.StopLive();
								// The format and frame rate menus are rebuilt before restarting,
								// so their lists come from the device after the norm is set.
								Model.Device.VideoNorm = ctrl.SelectedItem.ToString();
								UpdateVideoformatMenu();
								UpdateFramerateMenu();
								Model.StartLive();
							}
							catch
							{
								OnStartLiveFailed();
							}
							UpdateDeviceInfo();
						};
					}
				}
			}
			else
			{
				View.SetMenuItemEnabled(name, false);
				View.RemoveMenuItem(name);
			}
		}

		/// <summary>
		/// Settings for automatic determining of the color format by valid image size.
		/// </summary>
		string[] _colorFormats =
		{
			"Y16",
			"Y800",
			"MJPG",
			"RGB64",
			"RGB32",
			"RGB24",
			"YUY2",
			"Y411"
		};
		/// <summary>
		/// Currently the neutral demosaicing of 16 bit RAW images is faulty, it shifts the alignment of the image
		/// half a pixel into both directions, x and y axis.
		/// When this flag is set to false, then the color format list will be missing 16bit RAW images.
		/// </summary>
		private bool _16bitIsEnabled = true;

		/// <summary>
		/// Picks the pixel format for a size: RGB32 for bitmap sources, RGB24 for IC sources that
		/// are USB converters, otherwise the first _colorFormats entry present in the device's
		/// formats.
		/// </summary>
		string GetAutoPixformat(String size)
		{
			string tmp = string.Empty;
			if (Model.Device.Source is BitmapImageSource)
			{
				tmp = "RGB32";
			}
			else if (((Model.Device.Source as ICImageSource)?.IsUSBConverter == true))
			{
				if ((Model.Device.Source as ICImageSource).IsUSBConverter)
				{
					tmp = "RGB24";
				}
			}
			else
			{
				foreach (var pf in _colorFormats)
				{
					if (Model.Device.VideoFormats.Any(fmt => fmt.Contains(pf)))
					{
						// With 16 bit disabled, Y16 gives way to Y800 when the device has it;
						// otherwise the search goes on to the next format.
						if (pf == "Y16" && !_16bitIsEnabled)
						{
							if (Model.Device.VideoFormats.Any(fmt => fmt.Contains("Y800")))
							{
								tmp = "Y800";
								break;
							}
							else
							{
								continue;
							}
						}
						tmp = pf;
						break;
					}
				}
			}

			// For a device whose name contains "AFU420", three size and binning pairs use Y800
			// instead of Y16, for example size 7716x5360 with any binning.
			if (tmp == "Y16" && Model.Device.Name.Contains("AFU420"))
			{
				var sBinning = Model.Device.BinningSkipping;

				if (size == "7716x5360" ||
					(sBinning == "Binning 2x" && size == "3852x2680") ||
					(sBinning == "Binning 4x" && size == "1920x1340"))
				{
					tmp = "Y800";
				}
			}
			return tmp;
		}

		/// <summary>
		/// Builds "PF (WxH)", for example "Y800 (1920x1080)", and applies it only if it differs
		/// from the current format; then live video restarts and the frame rate menu and device
		/// info are refreshed.
		/// </summary>
		public void SetVideoformatFromSize(string size)
		{
			var fmt = $"{GetAutoPixformat(size)} ({size})";
			if (Model.Device.VideoFormatsAvailable)
			{
				if (fmt != Model.Device.VideoFormat)
				{
					Model.StopLive();
					Model.Device.VideoFormat = fmt;
					Model.StartLive();
					UpdateFramerateMenu();
					UpdateDeviceInfo();
				}
			}
		}

		/// <summary>
		/// Lists each distinct width x height of the device's formats, sorted by area; formats that
		/// differ only in pixel format, such as Y800 and Y16 at 640x480, give one "640x480" entry.
		/// Empty when the format property is not an ICVideoformatProperty.
		/// </summary>
		IEnumerable<string> VideoformatSizeStrings
		{
			get
			{
				var prop = Model.Device.Properties.FirstOrDefault(
						p => p.ID == PropertyID.VideoFormat);
				if (prop is ICVideoformatProperty)
				{
					var pFmt = prop as ICVideoformatProperty;
					var sizes = (
						// map to strings:
						from sz in
							(
							from fmt in Model.Device.VideoFormats
							select pFmt.FormatFromString(fmt)
							// map to Size:
							).Select(fmt => new Size(fmt.Width, fmt.Height))
							.ToList() // convert to List.
						// sort by increasing size
						orderby (sz.Width * sz.Height)
						select $"{sz.Width}x{sz.Height}")
						// convert to List:
						.ToList();
					return sizes.Distinct();
				}
				return new List<string>();
			}
		}

		/// <summary>
		/// Video file sources get pause and step buttons; other sources have both removed.
		/// </summary>
		public void UpdateVideoMenu()
		{
			var name1 = "VideoPause";
			var name2 = "VideoForward";
			if (DeviceValid && (Model.Device.Source is VideoImageSource))
			{
				_cmdVideoPause = View.AddMenuButton(MenuIDs.Tab_Device, MenuIDs.Group_Settings, name1);
				_cmdVideoPause.Image = MainViewUtil.TryGetImage((Control)View, "VideoPause");
				// The step button is enabled only while paused, and the pause button shows a play
				// image in that state.
				_cmdVideoPause.Click += (s, e) =>
				{
					if (DeviceValid && Model.Device.LiveVideoRunning)
					{
						Model.Device.Pause = !Model.Device.Pause;
						if (Model.Device.Pause)
						{
							_cmdVideoPause.Image = MainViewUtil.TryGetImage((Control)View, "VideoPlay");
							_cmdVideoStep.Enabled = true;
						}
						else
						{
							_cmdVideoPause.Image = MainViewUtil.TryGetImage((Control)View, "VideoPause");
							_cmdVideoStep.Enabled = false;
						}
					}
				};

				_cmdVideoStep = View.AddMenuButton(MenuIDs.Tab_Device, MenuIDs.Group_Settings, name2);
				_cmdVideoStep.Image = MainViewUtil.TryGetImage((Control)View, "VideoForward");
				_cmdVideoStep.Enabled = false;
				// Advances the video one frame.
				_cmdVideoStep.Click += (S, e) =>
				{
					(Model.Device.Source as VideoImageSource).StepForward(1);
				};

			}
			else
			{
				View.RemoveMenuItem(name1);
				View.RemoveMenuItem(name2);
			}

		}

		/// <summary>
		/// Shows sizes only; the pixel format is derived from the chosen size through
		/// SetVideoformatFromSize.
		/// </summary>
		public void UpdateVideoformatMenu()
		{
			var name = PropertyID.VideoFormat.ToFriendlyString();

			if (DeviceValid && Model.Device.VideoFormatsAvailable)
			{
				if (!(Model.Device.Source is ICImageSource))
				{
					View.SetMenuItemEnabled(name, false);
					View.RemoveMenuItem(name);
				}
				else
				{
					var ctrl = View.AddMenuButtonList(MenuIDs.Tab_Device, MenuIDs.Group_Settings, name);
					_cmdVideoformat = ctrl;
					if (ctrl != null)
					{
						ctrl.Image = MainViewUtil.TryGetImage((Control)View, PropertyID.VideoFormat.ToString());
						ctrl.Items.AddRange(VideoformatSizeStrings.ToArray());
						ctrl.SelectedItem = $"{Model.Device.VideoFormatCurrrent.Width}x{Model.Device.VideoFormatCurrrent.Height}";
						// Applying the current size here can switch the device to the
						// automatically chosen pixel format when it differs from the current one.
						SetVideoformatFromSize(ctrl.SelectedItem.ToString());
						ctrl.SelectedIndexChanged += (s, e) =>
						{
							try
							{
								SetVideoformatFromSize(ctrl.SelectedItem.ToString());
							}
							catch
							{
								OnStartLiveFailed();
							}
						};
						UpdateDeviceInfo();
					}
				}
			}
			else
			{
				View.SetMenuItemEnabled(name, false);
				View.RemoveMenuItem(name);
			}
		}

		/// <summary>
		/// Null when no valid device is open.
		/// </summary>
		public ImageDescriptor HistogramImage
		{
			get
			{
				if (DeviceValid)
				{
					return Model.Device.HistogramImage;
				}
				return null;
			}
		}

		/// <summary>
		/// Turns a full format string into its "WxH" item and selects it; with no matching item the
		/// selection becomes null.
		/// </summary>
		public void UpdateSelectedVideoformat(String format)
		{
			if (_cmdVideoformat != null)
			{

				var prop = Model.Device.Properties.FirstOrDefault(
						p => p.ID == PropertyID.VideoFormat);
				if (prop is ICVideoformatProperty)
				{
					var fmt = (prop as ICVideoformatProperty).FormatFromString(format);
					var fmtStr = fmt.Width + "x" + fmt.Height;

					var fmtItem = _cmdVideoformat.Items.OfType<object>().FirstOrDefault(fmt1 => fmt1.ToString() == fmtStr);
					_cmdVideoformat.SelectedItem = fmtItem;
				}
			}
		}

		/// <summary>
		/// Matches by string, so fps must use the same text as the menu items, which are rounded to
		/// two decimals.
		/// </summary>
		public void UpdateSelectedFramerate(string fps)
		{
			if (_cmdFramerates != null)
			{
				_cmdFramerates.SelectedItem = _cmdFramerates.Items.OfType<object>().FirstOrDefault(fmt => fmt.ToString() == fps.ToString());
			}
		}

		/// <summary>
		/// Unlike the other settings lists, the item is only removed here, not disabled first.
		/// </summary>
		public void UpdateBinningSkippingMenu()
		{
			var name = PropertyID.BinningSkipping.ToFriendlyString();

			if (DeviceValid && Model.Device.BinningSkippingModeAvailable)
			{
				if (!(Model.Device.Source is ICImageSource))
				{
					View.RemoveMenuItem(name);
				}
				else
				{
					var ctrl = View.AddMenuButtonList(MenuIDs.Tab_Device, MenuIDs.Group_Settings, name);
					if (ctrl != null)
					{

						ctrl.Image = MainViewUtil.TryGetImage((Control)View, PropertyID.BinningSkipping.ToString());
						ctrl.Items.AddRange(Model.Device.BinningSkippingModes.ToArray());
						ctrl.SelectedItem = Model.Device.BinningSkipping;
						// Sets the mode, rebuilds the dependent menus, starts live and assigns the
						// current frame rate back to the device so it is applied again under the
						// new mode.
						ctrl.SelectedIndexChanged += (s, e) =>
						{
							try
							{
								Model.Device.BinningSkipping = ctrl.SelectedItem.ToString();
								UpdateVideoformatMenu();
								UpdateBinningSkippingMenu();
								UpdateFramerateMenu();
								Model.StartLive();
								Model.Device.Framerate = Model.Device.Framerate;
							}
							catch (Exception ex)
							{
								Util.Log.WriteException(ex);
								OnStartLiveFailed();
							}
							UpdateDeviceInfo();
						};
					}
				}
			}
			else
			{
				View.RemoveMenuItem(name);
			}
		}

		public void UpdateFramerateMenu()
		{
			string name = PropertyID.Framerate.ToFriendlyString();

			if (DeviceValid && Model.Device.FramerateAvailable)
			{
				if (!(Model.Device.Source is ICImageSource))
				{
					View.SetMenuItemEnabled(name, false);
					View.RemoveMenuItem(name);
				}
				else
				{
					var ctrl = View.AddMenuButtonList(MenuIDs.Tab_Device, MenuIDs.Group_Settings, name);
					_cmdFramerates = ctrl;
					if (ctrl != null)
					{
						ctrl.Image = MainViewUtil.TryGetImage((Control)View, PropertyID.Framerate.ToString());
						// Item texts are device rates rounded to two decimals: "29.970029" shows
						// as 29.97 in the current culture's number format.
						ctrl.Items.AddRange(Model.Device.Framerates.Select(str => Math.Round(float.Parse(str, CultureInfo.InvariantCulture), 2).ToString()).ToArray());
						ctrl.SelectedItem = Math.Round(float.Parse(Model.Device.Framerate, CultureInfo.InvariantCulture), 2).ToString();

						ctrl.SelectedIndexChanged += (s, e) =>
						{
							try
							{
								Model.StopLive();
								string fps = string.Empty;
								var nf = float.Parse(ctrl.SelectedItem.ToString(), CultureInfo.CurrentCulture);
								// The selected item is rounded, so the device rate nearest to it
								// is looked up: with rates "15.00" and "30.00" and 29.97 selected,
								// the distances are 14.97 and 0.03, so "30.00" is used.
								float delta = 9999;
								// Find the nearest frame rate
								var rates = Model.Device.Framerates;
								foreach (var item in rates)
								{
									var d = Math.Abs(float.Parse(item, CultureInfo.InvariantCulture) - nf);

									if (d < delta)
									{
										delta = d;
										fps = item;
									}
								}
								Console.WriteLine("New fps: " + fps);
								Model.Device.Framerate = fps;
								Model.StartLive();
							}
							catch
							{
								OnStartLiveFailed();
							}
							UpdateDeviceInfo();
						};
					}
				}
			}
			else
			{
				View.SetMenuItemEnabled(name, false);
				View.RemoveMenuItem(name);
			}
		}

		public void SetWDRButtonChecked(bool value)
		{
			if (_wdrButton != null)
			{
				_wdrButton.Checked = value;
			}

		}

		/// <summary>
		/// Groups device properties by category and takes the first category holding any of the
		/// given IDs; that whole category fills the named page, minus the ignored elements. Returns
		/// null when no category matches or the page control does not exist.
		/// </summary>
		public MenuButton AddGeneicPropertyButton(String name, List<PropertyElementID> ignore, params PropertyID[] param)
		{
			var dict = (from p in Model.Device.Properties select p.Category)
				.Distinct()
				.ToDictionary(k => k, k => (from p in Model.Device.Properties where p.Category == k select p).ToList());
			var match = dict.Keys.FirstOrDefault(k => dict[k].Any(prop => param.ToList().Any(p => p == prop.ID)));
			if (match != null)
			{
				var page = View.GetMenuControl<MenuPropertyPageButton>(MenuIDs.Tab_Device, MenuIDs.Group_Properties, name);
				if (page != null)
				{
					page.Image = MainViewUtil.TryGetImage((Control)View, name);
					page.Update(View, dict[match], ignore);
					// The category name is localized and the markup suffix lets the button expand.
					page.Text = PropertyDialogDesign.PropertyDialogController.GetLocalized( match ) + " <expand/>";
					return page;
				}
			}
			return null;
		}

		/// <summary>
		/// Rebuilds the properties group of the device tab for the current device.
		/// </summary>
		void UpdatePropertiesMenu()
		{
			View.ClearMenu(MenuIDs.Tab_Device, MenuIDs.Group_Properties);
			if (!DeviceValid || !PropertyMenuControlsEnabled)
				return;
			// One button per category for the everyday properties, showing only their main
			// elements; the generic menu also loads the property description the buttons use.
			AddGenericPropertyMenu(MenuIDs.Tab_Device, MenuIDs.Group_Properties,
				new[] { PropertyID.Exposure, PropertyID.Gain, PropertyID.WhiteBalance, PropertyID.Focus },
				new[] { PropertyElementID.Value, PropertyElementID.Auto, PropertyElementID.OnePush,
					PropertyElementID.WhiteBalanceRed, PropertyElementID.WhiteBalanceGreen, PropertyElementID.WhiteBalanceBlue },
				null);
			// The whole special category (trigger, test pattern, multi frame output) on one page.
			AddGeneicPropertyButton("Special", null, PropertyID.TriggerMode, PropertyID.TestPattern, PropertyID.MultiFrameOutputMode);
			UpdateWdrMenu();
			AddAutoFocusButton();
		}

		/// <summary>
		/// Only devices with a multi-frame output property get the toggle; a stored enabled state
		/// is applied to the device again and the button checked.
		/// </summary>
		public void UpdateWdrMenu()
		{
			var wdrProp = Model.Device.Properties.FirstOrDefault(p => p.ID == PropertyID.MultiFrameOutputMode);
			if (wdrProp != null)
			{
				var Name = Localization.ResourceManager.GetString("String_MultiFrameOutput");
				_wdrButton = View.AddMenuButton(MenuIDs.Tab_Device, MenuIDs.Group_Properties, Name);
				_wdrButton.AutoCheckOnClick = true;
				_wdrButton.Image = MainViewUtil.TryGetImage((Control)View, "multiFrameOutput");
				// AutoCheckOnClick flips the check state on click, and that state is sent to
				// UpdateWDR; errors are ignored.
				_wdrButton.Click += (s, e) =>
				{
					var ctrl = (IMenuButton)s;
					try
					{
						UpdateWDR(ctrl.Checked);
					}
					catch
					{
					}
				};

				if (Model.WdrEnabled)
				{
					UpdateWDR(true);
					SetWDRButtonChecked(true);
				}
			}
		}

		/// <summary>
		/// Keeps model setting, device and button in step.
		/// </summary>
		public void UpdateWDR(bool enabled)
		{
			Model.WdrEnabled = enabled;
			Model.Device.AutoWDR = enabled;
			SetWDRButtonChecked(enabled);
		}

		/// <summary>
		/// Focus-at-point mode, set by the focus button and cleared by a click on the live view or
		/// a click elsewhere seen by PreFilterMessage.
		/// </summary>
		volatile bool _onFocusAtPoint = false;

		/// <summary>
		/// Triggers one-push focus when the device has that button; otherwise nothing happens.
		/// </summary>
		void StartAutoFocus()
		{
			ButtonInterface pushFocusButton = Model.Device.FindInterface<ButtonInterface>(
				PropertyID.Focus, PropertyElementID.OnePush);
			pushFocusButton?.Push();
		}

		/// <summary>
		/// Start auto focusing with ROI = WxW around the point p
		/// </summary>
		/// <param name="p"></param>
		void StartAutoFocus(Point p)
		{
			try
			{
				var roiSwitch = Model.Device.FindInterface<SwitchInterface>(PropertyID.Focus, PropertyElementID.AutoRoiEnable);
				if (roiSwitch != null)
				{
					var roiLeftProperty = Model.Device.FindInterface<RangeInterface>(
						PropertyID.Focus, PropertyElementID.AutoRoiLeft);
					var roiTopProperty = Model.Device.FindInterface<RangeInterface>(
						PropertyID.Focus, PropertyElementID.AutoRoiTop);
					var roiRightProperty = Model.Device.FindInterface<RangeInterface>(
						PropertyID.Focus, PropertyElementID.AutoRoiRight);
					var roiBottomProperty = Model.Device.FindInterface<RangeInterface>(
						PropertyID.Focus, PropertyElementID.AutoRoiBottom);

					if (roiLeftProperty != null && roiTopProperty != null && roiRightProperty != null && roiBottomProperty != null)
					{
						// The region is 64 pixels square, centered on the click in image
						// coordinates and clamped to the frame: a click at (10, 100) on a 640-wide
						// image gives left 0, top 68, right 42, bottom 132.
						roiSwitch.Switch = true;
						var wp = View.DataPointFromWindowPoint(new PointF(p.X, p.Y));
						var a = 32;
						roiLeftProperty.Value = (int)Math.Max(0, (float)wp.X - a);
						roiTopProperty.Value = (int)Math.Max(0, (float)wp.Y - a);
						roiRightProperty.Value = (int)Math.Min((float)Model.Device.VideoFormatCurrrent.Width - 1, wp.X + a);
						roiBottomProperty.Value = (int)Math.Min((float)Model.Device.VideoFormatCurrrent.Height - 1, wp.Y + a);
						var f = float.Parse(Model.Device.Framerate.Replace(",", "."), CultureInfo.InvariantCulture.NumberFormat);
						// The region stays active for thirty frames, between 1 and 5 seconds: 15
						// fps gives 2000 ms, 60 fps is capped at 30 and gives 1000 ms, and 0.5 fps
						// is raised to 1 and capped at 5000 ms.
						var d = Math.Min(5000, 30000 / (int)Math.Max(1, Math.Min(30, f)));
						System.Timers.Timer timer = new System.Timers.Timer(d);
						// A System.Timers.Timer without a synchronizing object raises Elapsed on a
						// thread-pool thread, so the switch is turned off outside the UI thread.
						timer.Elapsed += (s, e) =>
						{
							timer.Stop();
							roiSwitch.Switch = false;
						};
						timer.Start();
					}
				}
			}
			catch
			{ }
			// One-push focus runs even when the region could not be set, then using the full
			// frame.
			StartAutoFocus();
		}

		/// <summary>
		/// Returns false for every message, so all messages still reach their controls; a
		/// left-button message on any other window ends focus-at-point mode.
		/// </summary>
		public bool PreFilterMessage(ref System.Windows.Forms.Message m)
		{
			if (m.Msg >= WM_LBUTTONDOWN && m.Msg <= WM_LBUTTONDBLCLK)
			{
				if (_onFocusAtPoint &&
					System.Windows.Forms.Control.FromHandle(m.HWnd) != View.LiveView)
				{
					_onFocusAtPoint = false;
					_focusButton.Checked = false;
					((Form)View).Cursor = Cursors.Default;
				}
			}
			return false;
		}

		/// <summary>
		/// Added only when the device has a one-push focus button; clicks toggle focus-at-point
		/// mode and the button's check mark together.
		/// </summary>
		void AddAutoFocusButton()
		{
			var p1 = Model.Device.FindInterface(PropertyID.Focus, PropertyElementID.OnePush, PropertyInterfaceID.Button);
			if (p1 != null)
			{
				_focusButton = View.AddMenuButton(
					MenuIDs.Tab_Device, MenuIDs.Group_Properties, "Auto Focus") as ButtonItem;
				_focusButton.Image = MainViewUtil.TryGetImage((Control)View, "Focus");
				_focusButton.Click += (s, e) =>
				{
					if (!_onFocusAtPoint)
					{
						_focusButton.Checked = true;
						_onFocusAtPoint = true;
					}
					else
					{
						_focusButton.Checked = false;
						_onFocusAtPoint = false;
					}
				};
			}

		}

		/// <summary>
		/// Links a generic menu view and a property dialog controller for the given properties and
		/// elements; Reset then builds the buttons in the given tab and group.
		/// </summary>
		private void AddGenericPropertyMenu(string tab, string ribbonGroup,
			PropertyID[] propertyIDs,
			PropertyElementID[] elementIDs,
			Dictionary<PropertyID, String> customGroups)
		{
			PropertyDialogDesign.PropertyDialogView view = new GenericPropertyMenuView(Model.Device, this, tab, ribbonGroup, propertyIDs, elementIDs, customGroups);
			var controller = new PropertyDialogDesign.PropertyDialogController(view, Model.Device);
			((GenericPropertyMenuView)view).Controller = controller;
			// Do not show the description.
			controller.DescriptionEnabled = false;
			view.Reset();
		}

		/// <summary>
		/// Names of ribbon tabs and groups that the view looks up when menus are enabled, added,
		/// cleared or removed.
		/// </summary>
		public static class MenuIDs
		{
			public static string Tab_Filter = "ribbonPanelFilter";
			public static string Tab_Capture = "ribbonPanelCapture";
			public static string Tab_Device = "ribbonTabDevice";

			public static string Group_Settings = "ribbonBarDeviceSettings2";
			public static string Group_Properties = "ribbonBarDeviceProperties";
			public static string Group_Filterproperties = "ribbonBarFilterItems";			
		}
	}
}
