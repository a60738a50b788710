using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BRARERIX.ScrollZoomWindow;
using ICCapture.Net;
using ImageSource;
using Xunit;
using static ICCapture.Tests.Ui;

namespace ICCapture.Tests
{
	/// <summary>
	/// The main window as Program starts it (new MainView(): model, controller, view), driven through
	/// its ribbon and dialogs on the simulated cameras.
	/// </summary>
	public class MainViewTests
	{
		const string Mono = "SimCam X250 Mono";
		const string Color = "SimCam X264 Color (26400042)";

		public MainViewTests()
		{
			// Each test starts as a first start: no config.xml.
			if (MainViewModel.Instance != null)
				File.Delete(Path.Combine(MainViewModel.Instance.ProgramPath, "config.xml"));
		}

		[Fact]
		public void FirstStartAsksForADeviceAndShowsItsFrames()
		{
			OnUiThread(() =>
			{
				bool asked = false;
				var form = Start(Mono, () => asked = true);
				Assert.True(asked);
				Assert.Equal(Mono, MainViewModel.Instance.Device.Name);
				Assert.True(WaitFor(() => LiveView(form).ImageSize == new Size(1280, 1024)));
				form.Close();
			});
		}

		[Fact]
		public void VideoFormatFollowsTheBinningMenuWithTheAutomaticPixelFormat()
		{
			OnUiThread(() =>
			{
				var form = Start(Mono, null);
				Assert.True(WaitFor(() => LiveView(form).ImageSize == new Size(1280, 1024)));
				ChooseFromMenu(form, PropertyID.BinningSkipping.ToFriendlyString(), text => text == "Binning 2x");
				// The size menu now offers the binned size; the first pixel format of the list
				// that the device has (Y16) is chosen for it.
				var size = ChooseFromMenu(form, PropertyID.VideoFormat.ToFriendlyString(), text => true);
				Assert.Equal("640x512", size);
				Assert.StartsWith("Y16 (640x512)", MainViewModel.Instance.Device.VideoFormat);
				Assert.True(WaitFor(() => LiveView(form).ImageSize == new Size(640, 512)));
				form.Close();
			});
		}

		[Fact]
		public void DeviceMenuOpensAnotherDevice()
		{
			OnUiThread(() =>
			{
				var form = Start(Mono, null);
				ChooseFromMenu(form, "cmdDevice", text => text == Color);
				Assert.Equal(Color, MainViewModel.Instance.Device.Name);
				Assert.True(WaitFor(() => LiveView(form).ImageSize == new Size(1024, 768)));
				form.Close();
			});
		}

		[Fact]
		public void RestartRestoresTheLastDevice()
		{
			OnUiThread(() =>
			{
				var form = Start(Color, null);
				Assert.Equal(Color, MainViewModel.Instance.Device.Name);
				form.Close();
				Pump(200);

				bool asked = false;
				form = Start(Mono, () => asked = true);
				Assert.False(asked);
				Assert.Equal(Color, MainViewModel.Instance.Device.Name);
				form.Close();
			});
		}

		[Fact]
		public void MultiFrameOutputOffGivesBackTheGain()
		{
			OnUiThread(() =>
			{
				var form = Start(Mono, null);
				var device = MainViewModel.Instance.Device;
				device.FindInterface<SwitchInterface>(PropertyID.Gain, PropertyElementID.Auto).Switch = false;
				var gain = device.FindInterface<AbsoluetValueInterface>(PropertyID.Gain, PropertyElementID.Value);
				gain.Value = 6.5;
				var wdr = All(form).OfType<Button>().First(b => b.Name == "Multi frame output");
				wdr.PerformClick();
				Pump(300);
				Assert.Equal(0, gain.Value);
				wdr.PerformClick();
				Pump(300);
				Assert.Equal(6.5, gain.Value, 1);
				Assert.True(device.FindInterface<SwitchInterface>(PropertyID.Exposure, PropertyElementID.Auto).Switch);
				form.Close();
			});
		}

		[Fact]
		public void WheelZoomKeepsThePixelUnderThePointer()
		{
			OnUiThread(() =>
			{
				var form = Start(Mono, null);
				var view = LiveView(form);
				var at = new Point(view.Width / 3, view.Height / 3);
				Cursor.Position = view.PointToScreen(at);
				var before = view.DataPointFromWindowPoint(at);
				typeof(Control).GetMethod("OnMouseWheel", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(view, new object[] { new MouseEventArgs(MouseButtons.None, 0, at.X, at.Y, 120) });
				Pump(100);
				var after = view.DataPointFromWindowPoint(view.PointToClient(Cursor.Position));
				Assert.True(Math.Abs(after.X - before.X) <= 1 && Math.Abs(after.Y - before.Y) <= 1, before + " -> " + after);
				form.Close();
			});
		}

		/// <summary>
		/// Opens the main window; if it asks for a device (SelectDeviceDialog), answers with device.
		/// </summary>
		static Form Start(string device, Action asked)
		{
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				var dlg = Application.OpenForms.OfType<SelectDeviceDialog>().FirstOrDefault();
				if (dlg == null)
					return;
				var list = All(dlg).OfType<ListBox>().First();
				if (!list.Items.Contains(device))
					return;
				asked?.Invoke();
				list.SelectedItem = device;
				All(dlg).OfType<Button>().First(b => b.Name == "cmdOK").PerformClick();
			};
			timer.Start();
			var form = new MainView();
			form.Show();
			Pump(300);
			timer.Stop();
			return form;
		}

		/// <summary>Clicks the ribbon button named button and then the first drop-down entry that fits.</summary>
		static string ChooseFromMenu(Form form, string button, Func<string, bool> item)
		{
			var ribbonButton = All(form).OfType<Button>().First(b => b.Name == button);
			ribbonButton.PerformClick();
			Pump(100);
			var entry = ribbonButton.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => item(i.Text));
			entry.PerformClick();
			ribbonButton.ContextMenuStrip.Close();
			Pump(300);
			return entry.Text;
		}

		static ScrollZoomWindow LiveView(Form form)
		{
			return (ScrollZoomWindow)((IMainView)form).LiveView;
		}
	}
}
