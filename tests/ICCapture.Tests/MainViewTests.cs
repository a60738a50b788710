/*
 * Drives the main window end to end on the simulated cameras. Each test runs inside OnUiThread and
 * opens the window with Start, which answers the device dialog if one appears. It then works the
 * ribbon through Click and ChooseFromMenu, while Pump and WaitFor keep messages flowing. Results
 * are read back from MainViewModel.Instance.Device and from the live view's image size. A dialog
 * that a step opens must be answered before that step with Answer or AnswerMessage, because a
 * timer polls those answers while the dialog's modal loop runs.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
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
		[Fact]
		public void FirstStartAsksForADeviceAndShowsItsFrames()
		{
			OnUiThread(() =>
			{
				bool asked = false;
				// Start queues an answer for the device dialog, and asked is set only if that
				// dialog really appears; it must appear on a first start, since OnUiThread deletes
				// the saved xml files.
				var form = Start(MonoCamera, () => asked = true);
				Assert.True(asked);
				Assert.Equal(MonoCamera, MainViewModel.Instance.Device.Name);
				// 1280x1024 is the mono camera's frame size here. WaitFor returns false after 10
				// seconds, so a live view that never gets a frame fails the assert rather than
				// hanging.
				Assert.True(WaitFor(() => LiveView(form).ImageSize == new Size(1280, 1024)));
				form.Close();
			});
		}

		[Fact]
		public void VideoFormatFollowsTheBinningMenuWithTheAutomaticPixelFormat()
		{
			OnUiThread(() =>
			{
				var form = Start(MonoCamera);
				Assert.True(WaitFor(() => LiveView(form).ImageSize == new Size(1280, 1024)));
				// The entry is matched by its exact text; if no entry matches, First inside
				// ChooseFromMenu throws and the test fails.
				ChooseFromMenu(form, PropertyID.BinningSkipping.ToFriendlyString(), text => text == "Binning 2x");
				// The size menu now offers the binned size; the first pixel format of the list
				// that the device has (Y16) is chosen for it.
				var size = ChooseFromMenu(form, PropertyID.VideoFormat.ToFriendlyString(), text => true);
				// The predicate text => true takes the first entry, so this also checks that the
				// binned size leads the size menu.
				Assert.Equal("640x512", size);
				Assert.StartsWith("Y16 (640x512)", MainViewModel.Instance.Device.VideoFormat);
				Assert.True(WaitFor(() => LiveView(form).ImageSize == new Size(640, 512)));
				form.Close();
			});
		}

		[Fact]
		public void FrameRateMenuUnderACommaCulture()
		{
			OnUiThread(() =>
			{
				// The culture is changed only on this test's own UI thread, so under de-DE the
				// frame rate menu shows a decimal comma.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				var form = Start(ColorCamera);
				ChooseFromMenu(form, PropertyID.Framerate.ToFriendlyString(), text => text == "7,5");
				// The device reports its frame rate as text with a dot, so it is parsed with the
				// invariant culture: the 7,5 chosen in the menu must read back as 7.5.
				Assert.Equal(7.5f, float.Parse(MainViewModel.Instance.Device.Framerate, CultureInfo.InvariantCulture));
				form.Close();
			});
		}

		[Fact]
		public void DeviceMenuOpensAnotherDevice()
		{
			OnUiThread(() =>
			{
				var form = Start(MonoCamera);
				ChooseFromMenu(form, "cmdDevice", text => text == ColorCamera);
				Assert.Equal(ColorCamera, MainViewModel.Instance.Device.Name);
				// 1024x768 differs from the mono camera's 1280x1024, so the size proves the switch
				// reached the live view.
				Assert.True(WaitFor(() => LiveView(form).ImageSize == new Size(1024, 768)));
				form.Close();
			});
		}

		[Fact]
		public void RestartRestoresTheLastDevice()
		{
			OnUiThread(() =>
			{
				var form = Start(ColorCamera);
				Assert.Equal(ColorCamera, MainViewModel.Instance.Device.Name);
				form.Close();
				// Messages keep flowing for 200 ms so the closing window finishes before a second
				// MainView is made.
				Pump(200);

				bool asked = false;
				// If the dialog appeared, the mono camera would be chosen; asked staying false and
				// the name staying ColorCamera show the saved device was reopened. The unused
				// answer stays queued until OnUiThread clears it.
				form = Start(MonoCamera, () => asked = true);
				Assert.False(asked);
				Assert.Equal(ColorCamera, MainViewModel.Instance.Device.Name);
				form.Close();
			});
		}

		[Fact]
		public void MultiFrameOutputOffGivesBackTheGain()
		{
			OnUiThread(() =>
			{
				var form = Start(MonoCamera);
				var device = MainViewModel.Instance.Device;
				// Auto gain is switched off so a manual gain value can be set and compared later.
				device.FindInterface<SwitchInterface>(PropertyID.Gain, PropertyElementID.Auto).Switch = false;
				var gain = device.FindInterface<AbsoluetValueInterface>(PropertyID.Gain, PropertyElementID.Value);
				gain.Value = 6.5;
				var wdr = All(form).OfType<Button>().First(b => b.Name == "Multi frame output");
				wdr.PerformClick();
				Pump(300);
				// Turning multi-frame output on sets the gain to 0. The second click must bring
				// back 6.5, compared to one decimal place, and leave auto exposure on.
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
				var form = Start(MonoCamera);
				var view = LiveView(form);
				// A third of the width and height puts the point off-centre, so a zoom about the
				// view's centre would move the pixel there and fail the check.
				var at = new Point(view.Width / 3, view.Height / 3);
				// The pointer is moved to the same point, because the pixel after the zoom is read
				// wherever the pointer then is, converted back to client coordinates.
				Cursor.Position = view.PointToScreen(at);
				var before = view.DataPointFromWindowPoint(at);
				// OnMouseWheel is protected, so it is called through reflection; a delta of 120 is
				// one wheel notch.
				typeof(Control).GetMethod("OnMouseWheel", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(view, new object[] { new MouseEventArgs(MouseButtons.None, 0, at.X, at.Y, 120) });
				Pump(100);
				var after = view.DataPointFromWindowPoint(view.PointToClient(Cursor.Position));
				// Rounding may move the point by up to one data pixel on each axis; on failure the
				// message shows both points.
				Assert.True(Math.Abs(after.X - before.X) <= 1 && Math.Abs(after.Y - before.Y) <= 1, before + " -> " + after);
				form.Close();
			});
		}

		[Fact]
		public void LanguageChoiceAsksForARestartAndIsSaved()
		{
			OnUiThread(() =>
			{
				var form = Start(MonoCamera);
				string message = null;
				// The answer is queued before the click because the message box runs its own modal
				// loop, where only the timer in OnUiThread can answer it.
				AnswerMessage(DialogResult.Yes, text => message = text);
				var language = All(form).OfType<Button>().First(b => b.Name == "buttonLanguage");
				language.PerformClick();
				language.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text == "English (United States)").PerformClick();
				Assert.Equal("Please restart application.", message);
				Assert.True(WaitFor(() => form.IsDisposed));
				Assert.Contains("<Language>en-US</Language>", File.ReadAllText(Path.Combine(MainViewModel.Instance.ProgramPath, "config.xml")));
			});
		}

		[Fact]
		public void HelpWithoutAHelpFileSaysSo()
		{
			OnUiThread(() =>
			{
				// Start(null) presses Cancel in the device dialog, so the help button is tried
				// with no device open.
				var form = Start(null);
				string message = null;
				AnswerMessage(DialogResult.OK, text => message = text);
				Click(form, "buttonHelp");
				Assert.Equal("Cant display help file.", message);
				form.Close();
			});
		}

		[Fact]
		public void VideoFilePausesAndStepsOneFrame()
		{
			var clip = Path.Combine(Config, "clip.mp4");
			// ffmpeg must be on the path. It writes a 3 second, 10 fps, 160x120 test clip into the
			// settings folder, which survives because OnUiThread deletes only xml files there.
			Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y -f lavfi -i testsrc=size=160x120:rate=10 -t 3 \"" + clip + "\"") { UseShellExecute = false }).WaitForExit();
			OnUiThread(() =>
			{
				// The file answer is queued before Start because choosing "Import Video" in the
				// device dialog leads to the open-file dialog.
				AnswerFileDialog(clip);
				var form = Start("Import Video");
				int frames = 0;
				MainViewModel.Instance.Device.ImageReady += (s, e) => frames++;
				Click(form, "VideoPause");
				Assert.True(MainViewModel.Instance.Device.Pause);
				// The count is reset after pausing, so frames delivered before the pause took
				// effect are not counted.
				frames = 0;
				Pump(500);
				Assert.Equal(0, frames);
				Click(form, "VideoForward");
				Pump(500);
				// One forward step must give exactly one frame within 500 ms.
				Assert.Equal(1, frames);
				form.Close();
			});
		}

		[Fact]
		public void FailedLiveStartOffersTheDeviceDialogAndGoesLiveWithItsSettings()
		{
			OnUiThread(() =>
			{
				// The 13 MP sensor refuses property changes at full width; Yes falls back to a narrower format.
				Answer(f => MessageText(f) == "Property is not supported.", f => f.DialogResult = DialogResult.Yes, always: true);
				var form = Start("SimCam X457 Color 13MP");
				string message = null;
				AnswerMessage(DialogResult.OK, text => message = text);
				// This answers the device dialog opened after the failed start: it chooses the
				// full 4208x3120 format, takes the last frame rate in the list and presses OK.
				Answer(f => f is DeviceDialog, f =>
				{
					All(f).OfType<ComboBox>().First(c => c.Name == "cboVideoFormats").SelectedItem = "4208x3120";
					var rates = All(f).OfType<ComboBox>().First(c => c.Name == "cboFramerates");
					rates.SelectedIndex = rates.Items.Count - 1;
					All(f).OfType<Button>().First(b => b.Name == "cmdOK").PerformClick();
				});
				// 4208x3120 at 15 fps is more than the camera's link carries.
				ChooseFromMenu(form, PropertyID.VideoFormat.ToFriendlyString(), text => text == "4208x3120");
				Assert.True(WaitFor(() => LiveView(form).ImageSize == new Size(4208, 3120)));
				Assert.StartsWith("Failed to start life mode.", message);
				// The test expects the last entry of cboFramerates to be 3.75, and the window goes
				// live at full size with that rate.
				Assert.Equal("3.75", MainViewModel.Instance.Device.Framerate);
				form.Close();
			});
		}

		[Fact]
		public void LostCameraIsReportedAndCanBeChosenAgain()
		{
			OnUiThread(() =>
			{
				var form = Start(ColorCamera);
				string message = null;
				AnswerMessage(DialogResult.OK, text => message = text);
				// The camera is plugged back in finally, so a failed wait does not leave it
				// missing for later tests in the same process.
				BRARERIX.Imaging.SimulatedCameras.Unplug(ColorCamera);
				try
				{
					Assert.True(WaitFor(() => message != null));
					// The device list is checked once a second: it notices the camera gone, then back.
					Pump(1500);
				}
				finally
				{
					BRARERIX.Imaging.SimulatedCameras.Plug(ColorCamera);
				}
				Assert.StartsWith("Device lost.", message);
				Assert.False(MainViewModel.Instance.Device.DeviceValid);
				// A further 1.5 s lets the once-a-second device list check see the camera again
				// before it is chosen from the menu.
				Pump(1500);
				ChooseFromMenu(form, "cmdDevice", text => text == ColorCamera);
				Assert.True(WaitFor(() => MainViewModel.Instance.Device.DeviceValid && MainViewModel.Instance.Device.LiveVideoRunning));
				form.Close();
			});
		}
	}
}
