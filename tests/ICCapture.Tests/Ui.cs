using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;
using BRARERIX.ScrollZoomWindow;
using ICCapture.Net;
using ImageSource;
using Xunit;

namespace ICCapture.Tests
{
	/// <summary>
	/// What the main window tests share: each test runs on its own UI thread, pumps messages while
	/// it waits, and answers the dialogs the program opens.
	/// </summary>
	static class Ui
	{
		/// <summary>The settings folder of this test process (the program keeps it for the whole process).</summary>
		public static readonly string Config = Path.Combine(Path.GetTempPath(), "ICCaptureTests", Guid.NewGuid().ToString("N"));

		static Ui()
		{
			Directory.CreateDirectory(Config);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Config);
		}

		public const string MonoCamera = "SimCam X250 Mono";
		public const string ColorCamera = "SimCam X264 Color (26400042)";

		static readonly List<Func<bool>> Answers = new List<Func<bool>>();

		/// <summary>
		/// Answers the next open form that matches, or every one with always (modal dialogs run their
		/// own loop, a timer answers them).
		/// </summary>
		public static void Answer(Func<Form, bool> match, Action<Form> answer, bool always = false)
		{
			Answers.Add(() =>
			{
				var dlg = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Visible && match(f));
				if (dlg == null)
					return false;
				answer(dlg);
				return !always;
			});
		}

		/// <summary>The text of a message box, or null for another form.</summary>
		public static string MessageText(Form f)
		{
			// Mono's message box draws its text; it keeps it in msgbox_text.
			return f.GetType().Name == "MessageBoxForm" ? (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f) : null;
		}

		/// <summary>Answers the next message box with result; its text goes to text.</summary>
		public static void AnswerMessage(DialogResult result, Action<string> text = null)
		{
			Answer(f => MessageText(f) != null, f =>
			{
				text?.Invoke(MessageText(f));
				f.DialogResult = result;
			});
		}

		/// <summary>Types the file name into the open or save dialog and presses its button.</summary>
		public static void AnswerFileDialog(string path)
		{
			Func<Button, bool> ok = b => b.Text.Replace("&", "") == "Save" || b.Text.Replace("&", "") == "Open";
			Answer(f => All(f).OfType<Button>().Any(ok), f =>
			{
				All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
				All(f).OfType<Button>().First(ok).PerformClick();
			});
		}

		/// <summary>
		/// Opens the main window as Program does; if it asks for a device, it gets device (Cancel for
		/// null) and asked is called.
		/// </summary>
		public static Form Start(string device, Action asked = null)
		{
			// A program's model listens to the device list until its process ends; here the next one takes over.
			if (MainViewModel.Instance != null)
				VideoCaptureDevice.DeviceListChanged -= (EventHandler<DeviceListChangedEventArgs>)Delegate.CreateDelegate(typeof(EventHandler<DeviceListChangedEventArgs>),
					MainViewModel.Instance, typeof(MainViewModel).GetMethod("VideoCaptureDevice_DeviceListChanged", BindingFlags.NonPublic | BindingFlags.Instance));
			Answer(f => f is SelectDeviceDialog && (device == null || All(f).OfType<ListBox>().First().Items.Contains(device)), f =>
			{
				asked?.Invoke();
				if (device != null)
					All(f).OfType<ListBox>().First().SelectedItem = device;
				All(f).OfType<Button>().First(b => b.Name == (device == null ? "cmdCancel" : "cmdOK")).PerformClick();
			});
			var form = new MainView();
			form.Show();
			Pump(500);
			if (device != null)
				Assert.True(WaitFor(() => LiveView(form).ImageSize.Width > 0));
			return form;
		}

		public static ScrollZoomWindow LiveView(Form form)
		{
			return (ScrollZoomWindow)((IMainView)form).LiveView;
		}

		/// <summary>A ribbon button's click, as the user gives it.</summary>
		public static void Click(Form form, string button)
		{
			var b = All(form).OfType<Button>().First(c => c.Name == button);
			typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(b, new object[] { EventArgs.Empty });
			Pump(300);
		}

		/// <summary>Clicks the ribbon button named button and then the first drop-down entry that fits.</summary>
		public static string ChooseFromMenu(Form form, string button, Func<string, bool> item)
		{
			Click(form, button);
			var ribbonButton = All(form).OfType<Button>().First(b => b.Name == button);
			var entry = ribbonButton.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => item(i.Text));
			entry.PerformClick();
			ribbonButton.ContextMenuStrip.Close();
			Pump(300);
			return entry.Text;
		}

		public static IEnumerable<Control> All(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				yield return c;
				foreach (var inner in All(c))
					yield return inner;
			}
		}

		public static void Pump(int ms)
		{
			var sw = Stopwatch.StartNew();
			while (sw.ElapsedMilliseconds < ms)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		public static bool WaitFor(Func<bool> condition)
		{
			var sw = Stopwatch.StartNew();
			while (!condition())
			{
				if (sw.ElapsedMilliseconds > 10000)
					return false;
				Pump(50);
			}
			return true;
		}

		public static string OpenWindows()
		{
			return string.Join(", ", Application.OpenForms.OfType<Form>().Select(f => MessageText(f) ?? f.Text));
		}

		public static void OnUiThread(Action test, int limit = 120000)
		{
			Exception error = null;
			var thread = new Thread(() =>
			{
				var timer = new System.Windows.Forms.Timer { Interval = 100 };
				timer.Tick += (s, e) =>
				{
					foreach (var answer in Answers.ToList())
						if (answer())
							Answers.Remove(answer);
				};
				timer.Start();
				// Each test starts as a first start: no config.xml, no saved settings.
				foreach (var f in Directory.GetFiles(Config, "*.xml", SearchOption.AllDirectories))
					File.Delete(f);
				try { test(); }
				catch (Exception ex) { error = ex; }
				finally
				{
					foreach (var f in Application.OpenForms.OfType<Form>().ToList())
						f.Close();
					// A form that only hides on close (the property dialog) would outlive its thread, and
					// Mono would finalize its window when the test domain unloads: dispose it on its own thread.
					foreach (var f in Application.OpenForms.OfType<Form>().ToList())
						f.Dispose();
					timer.Dispose();
					Answers.Clear();
					Pump(100);
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			// A test that waits for ever (a window nobody answers) fails and names the open windows,
			// and its thread does not keep the test process alive.
			thread.IsBackground = true;
			thread.Start();
			if (!thread.Join(limit))
				throw new TimeoutException("The test hangs; open: " + OpenWindows());
			if (error != null)
				throw new Exception(error.Message, error);
		}
	}
}
