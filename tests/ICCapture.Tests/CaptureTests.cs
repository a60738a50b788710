/*
 * Drives the ICCapture main window through its buttons and dialogs. Each test runs on the UI
 * thread via OnUiThread, starts the window with Start on a named device, and registers answers for
 * file dialogs, message boxes or forms before clicking the button that opens them. It then polls
 * with WaitFor and checks files written to a per-test folder, read back as bitmaps, as TIFF tags
 * or as screen pixels. MainViewModel.Instance supplies the shared device and sequence settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BRARERIX.ScrollZoomWindow;
using ICCapture.Net;
using Xunit;
using static ICCapture.Tests.Ui;

namespace ICCapture.Tests
{
	/// <summary>
	/// Snapshots, DNG, image sequences, the histogram and the view transform, each reached through the
	/// main window's buttons and dialogs (new MainView(), as Program starts it) on the simulated cameras.
	/// </summary>
	public class CaptureTests
	{
		/// <summary>
		/// Root is created once per class load; xUnit makes a new instance for each test, so _out
		/// gives every test its own folder.
		/// </summary>
		static readonly string Root = Path.Combine(Path.GetTempPath(), "ICCaptureCapture", Guid.NewGuid().ToString("N"));
		readonly string _out = Path.Combine(Root, Guid.NewGuid().ToString("N"));

		public CaptureTests()
		{
			Directory.CreateDirectory(_out);
		}

		[Fact]
		public void SnapImageSavesTheRotatedLiveImage()
		{
			OnUiThread(() =>
			{
				var form = Start(ColorCamera);
				// Rotating right turns the 1024x768 camera image into a 768x1024 file. The live
				// snapshot is rotated by 90 the same way before the two are compared.
				Click(form, "cmdRotateRight");
				var file = Path.Combine(_out, "snap.png");
				// The answer is registered before the click, because the dialog opens inside it.
				AnswerFileDialog(file);
				Click(form, "cmdSnapImage");
				Assert.True(WaitFor(() => Readable(file)));
				using (var saved = new Bitmap(file))
				using (var live = MainViewModel.Instance.Device.SnapImage(true))
				{
					Assert.Equal(new Size(768, 1024), saved.Size);
					live.RotateFlip(RotateFlipType.Rotate90FlipNone);
					Assert.True(Difference(saved, live) < 8);
				}
				form.Close();
			});
		}

		[Fact]
		public void UnknownExtensionTellsItsOwnMessage()
		{
			OnUiThread(() =>
			{
				var form = Start(ColorCamera);
				string message = null;
				// The handler captures the text of the message box that comes up.
				AnswerMessage(DialogResult.OK, text => message = text);
				AnswerFileDialog(Path.Combine(_out, "snap.xyz"));
				Click(form, "cmdSnapImage");
				WaitFor(() => message != null);
				Assert.Equal("Unknown file format.", message);
				form.Close();
			});
		}

		[Fact]
		public void DngOfTheBayerCameraHasTheCfaAndCameraTags()
		{
			OnUiThread(() =>
			{
				var form = Start(ColorCamera);
				var file = Path.Combine(_out, "raw.dng");
				AnswerFileDialog(file);
				Click(form, "cmdSnapImage");
				// 1024*768*2 = 1,572,864 bytes of 16-bit samples; the file must be larger than
				// this, since it also holds headers.
				var size = 1024 * 768 * 2;
				Assert.True(WaitFor(() => File.Exists(file) && new FileInfo(file).Length > size));
				Pump(300);
				var tags = ReadTiff(File.ReadAllBytes(file));
				Assert.Equal(new long[] { 1, 4, 0, 0 }, tags[50706]);       // DNGVersion
				Assert.Equal(new long[] { 32803 }, tags[262]);               // PhotometricInterpretation: CFA
				Assert.Equal(new long[] { 0, 1, 1, 2 }, tags[33422]);        // CFAPattern RGGB
				// These are standard TIFF tags: 256/257 width and height, 258 bits per sample, 279
				// strip byte counts, 272 model, 271 make, and 50735 the DNG camera serial number.
				Assert.Equal(new long[] { 1024 }, tags[256]);
				Assert.Equal(new long[] { 768 }, tags[257]);
				Assert.Equal(new long[] { 16 }, tags[258]);
				Assert.Equal(new long[] { size }, tags[279]);
				Assert.Equal(ColorCamera, Text(tags[272]));
				Assert.Equal("Contoso Camera Works", Text(tags[271]));
				Assert.Equal("26400042", Text(tags[50735]));
				Assert.True(tags.ContainsKey(33434) && tags.ContainsKey(34855));   // exposure time and ISO (Exif IFD)

				// Switching to the 8-bit Y800 format halves the size bound and gives 8 bits per
				// sample with white level 255.
				MainViewModel.Instance.Device.VideoFormat = "Y800 (1024x768)";
				Pump(500);
				file = Path.Combine(_out, "raw8.dng");
				AnswerFileDialog(file);
				Click(form, "cmdSnapImage");
				Assert.True(WaitFor(() => File.Exists(file) && new FileInfo(file).Length > size / 2));
				Pump(300);
				tags = ReadTiff(File.ReadAllBytes(file));
				Assert.Equal(new long[] { 8 }, tags[258]);
				Assert.Equal(new long[] { 255 }, tags[50717]);               // WhiteLevel
				form.Close();
			});
		}

		[Fact]
		public void SequenceSnapsByButtonAndHotKeyAreNamedByTheSettings()
		{
			OnUiThread(() =>
			{
				var form = Start(ColorCamera);
				// Set directly because the folder browser is not answered.
				MainViewModel.Instance.SequenceSettings.TargetDir = _out;   // what the folder browser sets
				Answer(f => f is SequenceSettingsDialog, f =>
				{
					All(f).OfType<TextBox>().First(t => t.Name == "txtPrefix").Text = "Seq";
					All(f).OfType<CheckBox>().First(c => c.Name == "chkIndex").Checked = true;
					var type = All(f).OfType<ComboBox>().First(c => c.Name == "cboImageType");
					// Matched by Guid because ImageFormat instances are distinct objects.
					type.SelectedItem = type.Items.OfType<System.Drawing.Imaging.ImageFormat>().First(i => i.Guid == System.Drawing.Imaging.ImageFormat.Jpeg.Guid);
					All(f).OfType<Button>().First(b => b.Name == "cmdOK").PerformClick();
				});
				Click(form, "cmdSequenceSettings");
				Click(form, "cmdSaveToSequence");
				// The hot key taken from the settings saves like the button, so three saves give
				// Seq_1 to Seq_3.
				KeyDown(form, MainViewModel.Instance.SequenceSettings.HotKey);
				Click(form, "cmdSaveToSequence");
				var names = new[] { "Seq_1.jpg", "Seq_2.jpg", "Seq_3.jpg" };
				Assert.True(WaitFor(() => names.All(n => Readable(Path.Combine(_out, n)))));
				// The folder must hold exactly these three files.
				Assert.Equal(names, Directory.GetFiles(_out).Select(Path.GetFileName).OrderBy(n => n));
				form.Close();
				// On close the settings are written to a sequence.xml under Config; Single
				// requires exactly one such file.
				var xml = File.ReadAllText(Directory.GetFiles(Config, "sequence.xml", SearchOption.AllDirectories).Single());
				Assert.Contains("<FilenamePrefix>Seq</FilenamePrefix>", xml);
				Assert.Contains("<ImageFormatString>Jpeg</ImageFormatString>", xml);
			});
		}

		[Fact]
		public void SequenceTimerEndsAfterItsFrames()
		{
			OnUiThread(() =>
			{
				var form = Start(ColorCamera);
				var settings = MainViewModel.Instance.SequenceSettings;
				settings.TargetDir = _out;
				settings.Attributes[0].Enabled = true;
				// With the first attribute enabled, a 1 s interval and an end after 2 frames,
				// exactly Image_1.png and Image_2.png are written and the run stops.
				settings.IntervallSeconds = 1;
				settings.EndAfterFramesEnabled = true;
				settings.EndAfterFrames = 2;
				Click(form, "cmdSequenceTimer");
				var dialog = Application.OpenForms.OfType<SequenceTimerDialog>().Single();
				All(dialog).OfType<Button>().First(b => b.Name == "cmdStart").PerformClick();
				Assert.True(WaitFor(() => !MainViewModel.Instance.ImageSequenceProces.IsRunning));
				Assert.True(WaitFor(() => Readable(Path.Combine(_out, "Image_2.png"))));
				Assert.Equal(2, Directory.GetFiles(_out).Length);
				Assert.True(All(dialog).OfType<Button>().First(b => b.Name == "cmdStart").Enabled);

				// Once more: it warns of the files it overwrites, and runs again.
				var last = File.GetLastWriteTimeUtc(Path.Combine(_out, "Image_2.png"));
				// Waiting 1 s makes the rewritten file's write time differ from last.
				Thread.Sleep(1000);
				// Yes accepts the overwrite warning, so the second run goes ahead.
				AnswerMessage(DialogResult.Yes);
				All(dialog).OfType<Button>().First(b => b.Name == "cmdStart").PerformClick();
				Assert.True(WaitFor(() => File.GetLastWriteTimeUtc(Path.Combine(_out, "Image_2.png")) > last));
				// The sequence thread ends only after the dialog (on this thread) has taken its Stopped.
				Assert.True(WaitFor(() => All(dialog).OfType<Button>().First(b => b.Name == "cmdStart").Enabled));
				form.Close();
			});
		}

		[Fact]
		public void HistogramOfAKnownImage()
		{
			// Half red, half blue: the R, G and B samples average 255 / 3.
			var image = Path.Combine(_out, "known.png");
			// 64x32 pixels: the left 32 columns are red and the right 32 blue.
			using (var bmp = new Bitmap(64, 32))
			{
				using (var g = Graphics.FromImage(bmp))
				{
					g.Clear(System.Drawing.Color.FromArgb(0, 0, 255));
					g.FillRectangle(Brushes.Red, 0, 0, 32, 32);
				}
				bmp.Save(image);
			}
			OnUiThread(() =>
			{
				AnswerFileDialog(image);
				// "Import Image" takes its picture from the file dialog answered above.
				var form = Start("Import Image");
				Click(form, "cmdShowHistogram");
				var dialog = Application.OpenForms.OfType<HistogramDialog>().Single();
				Func<string, string> label = name => All(dialog).OfType<Label>().First(l => l.Name == name).Text;
				Assert.True(WaitFor(() => label("lblMeanTxt") == "Mean: 85"));
				Assert.Equal("Minimum: 0", label("lblMinTxt"));
				Assert.Equal("Maximum: 255", label("lblMaxTxt"));
				// 113.3333 is the mean absolute deviation from 85: a third of samples lie 170 away
				// and two thirds 85 away, (170 + 2*85)/3. The 19 characters cover "Deviation:
				// 113.3333".
				Assert.Equal("Deviation: 113.3333", label("lblDeviationTxt").Substring(0, 19));
				// The axis is labelled with the fullest bin: green 0 in every one of the 2048 pixels.
				Assert.Equal(2048, typeof(HistogramDialog).GetField("_viewMax", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog));
				form.Close();
			});
		}

		[Fact]
		public void TransformIsSavedAndRestoredWithTheDevice()
		{
			OnUiThread(() =>
			{
				var form = Start(ColorCamera);
				// Rotating left gives an angle of 270. Restarting on the same device must bring
				// back the angle and the flip.
				Click(form, "cmdRotateLeft");
				Click(form, "cmdHFlip");
				form.Close();
				// Pumping lets the close finish before the window is started again.
				Pump(200);

				form = Start(ColorCamera);
				var transform = ((IMainView)form).Transform;
				Assert.Equal(270, transform.Angle);
				Assert.True(transform.HFlip);
				Assert.False(transform.VFlip);
				form.Close();
			});
		}

		[Fact]
		public void DevicePropertiesOfAnImportedImageOpensNoEmptyDialog()
		{
			var image = SmallImage("still.png");
			OnUiThread(() =>
			{
				AnswerFileDialog(image);
				var form = Start("Import Image");
				// An image has no property the dialog shows: the button must not open it (the empty
				// dialog threw and ended the program).
				Click(form, "cmdDeviceProperties");
				// No property dialog opens, and the device stays valid.
				Assert.Empty(Application.OpenForms.OfType<PropertyDialogDesign.PropertyDialog2>());
				Assert.True(MainViewModel.Instance.Device.DeviceValid);
				form.Close();
			});
		}

		[Fact]
		public void ImportImageChosenAgainAfterACancelAsksForTheFile()
		{
			var image = SmallImage("again.png");
			OnUiThread(() =>
			{
				bool cancelled = false, again = false;
				// The first file dialog is cancelled; the device dialog that follows gets Import Image again.
				Answer(f => All(f).OfType<ListView>().Any() && !cancelled, f =>
				{
					cancelled = true;
					// Mnemonic ampersands are removed before the caption is compared.
					All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == "Cancel").PerformClick();
				});
				Answer(f => f is SelectDeviceDialog && cancelled, f =>
				{
					again = true;
					All(f).OfType<ListBox>().First().SelectedItem = "Import Image";
					All(f).OfType<Button>().First(b => b.Name == "cmdOK").PerformClick();
				});
				Answer(f => All(f).OfType<ListView>().Any() && again, f =>
				{
					// The editable combo box is the file name box.
					All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = image;
					All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
				});
				var form = Start("Import Image");
				Assert.True(WaitFor(() => MainViewModel.Instance.Device.DeviceValid));
				Assert.Equal(image, MainViewModel.Instance.Device.UniqueName);
				form.Close();
			});
		}

		[Fact]
		public void ImportImageDialogListsLowerCaseFiles()
		{
			var image = SmallImage("lower.png");
			OnUiThread(() =>
			{
				bool listed = false;
				// As a user does: go to the folder, choose the PNG file type, look for the file, open it.
				Answer(f => All(f).OfType<ListView>().Any(), f =>
				{
					var name = All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown);
					var open = All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open");
					// Giving a folder and pressing Open moves into that folder.
					name.Text = _out;
					open.PerformClick();
					var types = All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDownList);
					// Picks the file type whose text starts with "PNG".
					types.SelectedItem = types.Items.Cast<object>().First(i => i.ToString().StartsWith("PNG"));
					// WaitFor pumps messages so the list can fill; the flag is checked after Start
					// returns.
					listed = WaitFor(() => All(f).OfType<ListView>().First().Items.Cast<ListViewItem>().Any(i => i.Text == "lower.png"));
					name.Text = image;
					open.PerformClick();
				});
				var form = Start("Import Image");
				Assert.True(listed);
				form.Close();
			});
		}

		[Fact]
		public void SequenceTimerWarnsOfTheFilesItsRunWouldOverwrite()
		{
			OnUiThread(() =>
			{
				var form = Start(ColorCamera);
				var settings = MainViewModel.Instance.SequenceSettings;
				settings.TargetDir = _out;
				settings.Attributes[0].Enabled = true;
				// Two snaps by button: the next name is Image_3, but a timer run begins again at Image_1.
				Click(form, "cmdSaveToSequence");
				Click(form, "cmdSaveToSequence");
				Assert.True(WaitFor(() => Readable(Path.Combine(_out, "Image_2.png"))));
				string message = null;
				// No declines the warning, so the run must not start, and the message must name
				// Image_1.png.
				AnswerMessage(DialogResult.No, text => message = text);
				Click(form, "cmdSequenceTimer");
				var dialog = Application.OpenForms.OfType<SequenceTimerDialog>().Single();
				All(dialog).OfType<Button>().First(b => b.Name == "cmdStart").PerformClick();
				Assert.Contains("Image_1.png", message);
				Assert.False(MainViewModel.Instance.ImageSequenceProces.IsRunning);
				form.Close();
			});
		}

		[Fact]
		public void WithoutADeviceTheLiveViewSaysSo()
		{
			OnUiThread(() =>
			{
				// Starts the window with no device.
				var form = Start(null);
				var view = ((IMainView)form).LiveView;
				// The red text of the message, in a band across the middle of the view.
				Func<bool> red = () =>
				{
					// Scans a 40 px band across the vertical middle of the view, every second
					// pixel, for a strongly red pixel.
					using (var band = new Bitmap(view.Width, 40))
					{
						using (var g = Graphics.FromImage(band))
							g.CopyFromScreen(view.PointToScreen(new Point(0, view.Height / 2 - 20)), Point.Empty, band.Size);
						for (int x = 0; x < band.Width; x += 2)
							for (int y = 0; y < band.Height; y += 2)
							{
								var p = band.GetPixel(x, y);
								if (p.R > 200 && p.G < 60 && p.B < 60)
									return true;
							}
						return false;
					}
				};
				Assert.True(WaitFor(red));
				form.Close();
			});
		}

		#region helpers

		/// <summary>A small picture in this test's folder.</summary>
		string SmallImage(string name)
		{
			var path = Path.Combine(_out, name);
			using (var bmp = new Bitmap(32, 24))
			{
				using (var g = Graphics.FromImage(bmp))
					g.Clear(System.Drawing.Color.Teal);
				bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
			}
			return path;
		}

		/// <summary>
		/// Calls the protected OnKeyDown by reflection, as if the key were pressed on the form,
		/// then pumps for 300 ms.
		/// </summary>
		static void KeyDown(Form form, Keys key)
		{
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new KeyEventArgs(key) });
			Pump(300);
		}

		/// <summary>
		/// True only once the file loads as an image. A partial or unreadable file throws, which
		/// gives false, so WaitFor keeps polling.
		/// </summary>
		static bool Readable(string file)
		{
			try
			{
				using (new Bitmap(file))
					return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>Mean absolute channel difference over a coarse grid.</summary>
		static double Difference(Bitmap a, Bitmap b)
		{
			// Samples from (8,8) every 32 pixels within a's size. For 768x1024 that is 24 x 32 =
			// 768 points.
			double sum = 0;
			int n = 0;
			for (int y = 8; y < a.Height; y += 32)
				for (int x = 8; x < a.Width; x += 32, n++)
				{
					Color p = a.GetPixel(x, y), q = b.GetPixel(x, y);
					sum += (Math.Abs(p.R - q.R) + Math.Abs(p.G - q.G) + Math.Abs(p.B - q.B)) / 3.0;
				}
			return sum / n;
		}

		/// <summary>The tags of a little-endian TIFF's IFD 0 and Exif IFD; numbers as longs, ASCII as bytes.</summary>
		static Dictionary<int, long[]> ReadTiff(byte[] d)
		{
			// "II*\0" is the little-endian TIFF header; the offset of IFD 0 follows at byte 4.
			Assert.Equal("II*\0", Encoding.ASCII.GetString(d, 0, 4));
			var tags = new Dictionary<int, long[]>();
			// Only IFD 0 and the Exif IFD are queued; the next-IFD link after each directory is
			// not followed.
			var ifds = new Queue<int>(new[] { BitConverter.ToInt32(d, 4) });
			while (ifds.Count > 0)
			{
				int ifd = ifds.Dequeue();
				// A directory begins with a 2-byte entry count, and each entry is 12 bytes: tag,
				// type, count, and a value or offset.
				for (int i = 0, n = BitConverter.ToUInt16(d, ifd); i < n; i++)
				{
					int e = ifd + 2 + i * 12, tag = BitConverter.ToUInt16(d, e), type = BitConverter.ToUInt16(d, e + 2), count = BitConverter.ToInt32(d, e + 4);
					// Type 3 (SHORT) is 2 bytes, 4 (LONG) is 4, 5 and 10 (rationals) are 8, and
					// any other type is read as 1-byte values.
					int size = type == 3 ? 2 : type == 4 ? 4 : type == 5 || type == 10 ? 8 : 1;
					// Values totalling at most 4 bytes sit inline at e+8; otherwise e+8 holds
					// their offset.
					int at = size * count <= 4 ? e + 8 : BitConverter.ToInt32(d, e + 8);
					// Rationals yield 2*count numbers, numerator then denominator.
					tags[tag] = Enumerable.Range(0, size == 8 ? count * 2 : count).Select(k =>
						size == 2 ? BitConverter.ToUInt16(d, at + k * 2) : size >= 4 ? (long)BitConverter.ToInt32(d, at + k * 4) : d[at + k]).ToArray();
					// Tag 34665 points to the Exif IFD, which is queued so its tags land in the
					// same dictionary.
					if (tag == 34665)
						ifds.Enqueue((int)tags[tag][0]);
				}
			}
			return tags;
		}

		/// <summary>
		/// Turns ASCII tag bytes into a string, stopping at the first NUL.
		/// </summary>
		static string Text(long[] ascii)
		{
			return new string(ascii.TakeWhile(c => c != 0).Select(c => (char)c).ToArray());
		}

		#endregion
	}
}
