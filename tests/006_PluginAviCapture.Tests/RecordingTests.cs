using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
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
		readonly string _file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".avi");

		public RecordingTests(App app)
		{
			_app = app;
		}

		public void Dispose()
		{
			File.Delete(_file);
		}

		static void ChooseFile(Form form, string file)
		{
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
				Assert.InRange(video.Item1, 10, 60);
				Assert.Equal(new Size(1024, 768), video.Item2);
			});
		}

		[Fact]
		public void StartAfterPauseAndStopRecordsAgain()
		{
			_app.Run(form =>
			{
				ChooseFile(form, _file);
				Click(form, "Start");
				Click(form, "Pause");
				Click(form, "Stop");
				Answer(f => f.GetType().Name == "MessageBoxForm", f => f.DialogResult = DialogResult.Yes);   // the file is there: overwrite it
				Record(form);
				Assert.InRange(Read(_file).Item1, 10, 60);
			});
		}

		[Fact]
		public void UnwritableFileTellsFailedToStart()
		{
			_app.Run(form =>
			{
				string message = null;
				// Mono's message box draws its text; it keeps it in msgbox_text.
				Answer(f => f.GetType().Name == "MessageBoxForm", f => { message = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f); f.Close(); });
				ChooseFile(form, Path.Combine(_file, "in-no-folder.avi"));
				Record(form);
				Assert.StartsWith("Failed to start recording.", message);
			});
		}
	}
}
