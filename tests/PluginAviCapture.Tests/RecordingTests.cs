/*
 * Records AVI files through the capture plugin's ribbon buttons, using the App fixture whose
 * window and colour camera stay open for all tests of the class. Files are read back to check
 * frame count, size and pixel values. Each test runs its steps inside App.Run on the window's
 * thread. Tests that change the device's format or codec put them back in finally, so later tests
 * find the window as it started.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BRARERIX.Image;
using ICCapture.Net;
using ImageSource;
using Xunit;
using static ICCapture.Tests.Ui;

namespace ICCapture.Tests
{
	/// <summary>
	/// AVI capture through its ribbon buttons, on the program as it starts.
	/// </summary>
	public class RecordingTests : IClassFixture<App>, IDisposable
	{
		readonly App _app;
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own random temp file
		/// name.
		/// </summary>
		readonly string _file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".avi");

		public RecordingTests(App app)
		{
			_app = app;
		}

		public void Dispose()
		{
			// File.Delete does nothing when the file was never written, as happens in the test
			// whose recording fails to start.
			File.Delete(_file);
		}

		static void ChooseFile(Form form, string file)
		{
			// The answer must be queued before the click that opens the file dialog.
			AnswerFileDialog(file);
			Click(form, "Filename");
		}

		/// <summary>Records for a second.</summary>
		static void Record(Form form)
		{
			Click(form, "Start");
			Pump(1000);
			Click(form, "Stop");
		}

		/// <summary>Frame count and size, as the program's video reader reads them.</summary>
		static Tuple<int, Size> Read(string file)
		{
			var video = new FFMEGVideoFile();
			video.Open(file);
			var result = Tuple.Create(video.FrameCount, new Size(video.Width, video.Height));
			video.Close();
			return result;
		}

		[Fact]
		public void RecordingHoldsTheCameraFrames()
		{
			_app.Run(form =>
			{
				ChooseFile(form, _file);
				Record(form);
				var video = Read(_file);
				// One second of recording at the camera's rate stays under 60 frames, and at least
				// one frame proves frames were written; 1024x768 is the colour camera's size as
				// the program starts.
				Assert.InRange(video.Item1, 1, 60);
				Assert.Equal(new Size(1024, 768), video.Item2);
			});
		}

		/// <summary>Mean of a 16-bit frame on its 12 bits.</summary>
		static unsafe double Mean(ImageDescriptor desc)
		{
			double sum = 0;
			using (var data = desc.GetImageData(System.Drawing.Imaging.ImageLockMode.ReadOnly, false))
				for (int y = 0; y < data.Height; y++)
					for (int x = 0; x < data.Width; x++)
						sum += ((ushort*)(data.BytePtr + y * data.Stride))[x] >> 4;
			return sum / (desc.Width * desc.Height);
		}

		[Fact]
		public void UncompressedRecordingReadsBackItsTwelveBitFrames()
		{
			_app.Run(form =>
			{
				var device = MainViewModel.Instance.Device;
				var format = device.VideoFormat;
				device.VideoFormat = "Y16 (1024x768)";
				ChooseFromMenu(form, "Codec", text => text == "Uncompressed");
				try
				{
					ChooseFile(form, _file);
					double live = 0;
					// live holds the mean of the last live frame before Stop; it is compared with
					// the first frame read from the file.
					EventHandler<ImageReadyEventArgs> frame = (s, e) => live = Mean(e.ImageDescriptor);
					device.ImageReady += frame;
					Record(form);
					device.ImageReady -= frame;

					var reader = new CustomVideoFileReader();
					reader.Open(_file);
					Assert.InRange(reader.FrameCount, 1, 60);
					ImageDescriptor read = null;
					reader.ReadVideoFrame(ref read);
					reader.Close();
					Assert.Equal(new Size(1024, 768), read.Size);
					// The read frame must be within ±2% of the live mean: a live mean of 2000
					// allows 1960 to 2040.
					Assert.InRange(Mean(read), live * 0.98, live * 1.02);
				}
				finally
				{
					// The first codec in the menu other than Uncompressed is chosen back.
					ChooseFromMenu(form, "Codec", text => text != "Uncompressed");
					device.VideoFormat = format;
				}
			});
		}

		[Fact]
		public void StartAfterPauseAndStopRecordsAgain()
		{
			_app.Run(form =>
			{
				ChooseFile(form, _file);
				// Start, Pause and Stop follow one another at once, checking that a recording
				// stopped while paused can be started again.
				Click(form, "Start");
				Click(form, "Pause");
				Click(form, "Stop");
				AnswerMessage(DialogResult.Yes);   // the file is there: overwrite it
				Record(form);
				Assert.InRange(Read(_file).Item1, 1, 60);
			});
		}

		[Fact]
		public void UnwritableFileTellsFailedToStart()
		{
			_app.Run(form =>
			{
				string message = null;
				AnswerMessage(DialogResult.OK, text => message = text);
				// _file is never a folder, so this file cannot be created, and Start must report
				// the failure in a message box.
				ChooseFile(form, Path.Combine(_file, "in-no-folder.avi"));
				Record(form);
				Assert.StartsWith("Failed to start recording.", message);
			});
		}
	}
}
