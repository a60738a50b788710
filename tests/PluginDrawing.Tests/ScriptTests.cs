using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ICCapture.Net;
using Xunit;
using static ICCapture.Tests.Ui;

namespace ICCapture.Tests
{
	/// <summary>
	/// Lua scripts made in the script editor of the drawing tab, over the live view and its snapshots,
	/// on the program as it starts. The scripts stay: each test draws in a colour of its own.
	/// </summary>
	public class ScriptTests : IClassFixture<App>
	{
		readonly App _app;
		readonly string _out = Path.Combine(Config, Path.GetRandomFileName());

		public ScriptTests(App app)
		{
			_app = app;
			Directory.CreateDirectory(_out);
		}

		/// <summary>Makes, saves and ticks a script that draws a box (in image pixels) in the editor.</summary>
		static void NewScript(Form form, string name, string color, string box)
		{
			Click(form, "Edit Scripts");
			var editor = Application.OpenForms.OfType<Form>().First(f => f.Text.StartsWith("Scripts"));
			Action<string> tool = text => All(editor).OfType<ToolStrip>().First().Items.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick();
			Answer(f => f.Text == "New Script", f => { All(f).OfType<TextBox>().First().Text = name; f.AcceptButton.PerformClick(); });
			tool("New");
			All(editor).OfType<TextBox>().First(t => !t.ReadOnly).Text = "function OnRender()\n EnabledRelativeCoordinates()\n SetColor(" + color + ")\n SetLineWidth(3)\n DrawRectangle(" + box + ")\nend";
			tool("Save");
			var list = All(editor).OfType<CheckedListBox>().First();
			list.SetItemChecked(list.Items.Count - 1, true);
			editor.Close();
		}

		static Point Window(Form form, float x, float y)
		{
			return Point.Round(((IMainView)form).WindowPointFromDataPoint(new PointF(x, y)));
		}

		/// <summary>What the live view shows at the window point: its pixel on the screen.</summary>
		static int Live(Form form, Point p)
		{
			using (var b = new Bitmap(1, 1))
			{
				using (var g = Graphics.FromImage(b))
					g.CopyFromScreen(((IMainView)form).LiveView.PointToScreen(p), Point.Empty, b.Size);
				return b.GetPixel(0, 0).ToArgb();
			}
		}

		[Fact]
		public void ScriptDrawsOverTheLiveView()
		{
			_app.Run(form =>
			{
				NewScript(form, "blue", "0, 0, 255", "600, 400, 200, 100");
				Assert.True(WaitFor(() => Live(form, Window(form, 600, 450)) == Color.Blue.ToArgb()));
			});
		}

		[Fact]
		public void UntickingAScriptInTheRibbonStopsIt()
		{
			_app.Run(form =>
			{
				var place = Window(form, 300, 650);
				NewScript(form, "yellow", "255, 255, 0", "300, 600, 200, 100");
				Assert.True(WaitFor(() => Live(form, place) == Color.Yellow.ToArgb()));
				ChooseFromMenu(form, "Scripts", text => text == "yellow.lua");
				Assert.True(WaitFor(() => Live(form, place) != Color.Yellow.ToArgb()));
			});
		}

		[Fact]
		public void SnapshotShowsImageObjectsAndScriptShapesAsTheLiveViewDoes()
		{
			var image = Path.Combine(_out, "object.png");
			using (var bmp = new Bitmap(120, 80))
			{
				using (var g = Graphics.FromImage(bmp))
					g.Clear(Color.Lime);
				bmp.Save(image);
			}
			_app.Run(form =>
			{
				AnswerFileDialog(image);
				Click(form, "Import Image");
				NewScript(form, "red", "255, 0, 0", "100, 100, 300, 200");
				var place = Window(form, 60, 40);
				Assert.True(WaitFor(() => Live(form, place) == Color.Lime.ToArgb()));

				var file = Path.Combine(_out, "snap.png");
				AnswerFileDialog(file);
				Click(form, "cmdSnapImage");
				Assert.True(WaitFor(() => File.Exists(file) && new FileInfo(file).Length > 0));
				Pump(500);
				using (var snap = new Bitmap(file))
				{
					// The 120 x 80 image object at its place in the image, whatever the view's zoom.
					Assert.Equal(Color.Lime.ToArgb(), snap.GetPixel(115, 75).ToArgb());
					Assert.NotEqual(Color.Lime.ToArgb(), snap.GetPixel(125, 85).ToArgb());
					// The box is 300 x 200 image pixels, whatever the view's zoom and the image object.
					Assert.Equal(Color.Red.ToArgb(), snap.GetPixel(100, 200).ToArgb());
					Assert.Equal(Color.Red.ToArgb(), snap.GetPixel(400, 200).ToArgb());
					Assert.Equal(Color.Red.ToArgb(), snap.GetPixel(250, 300).ToArgb());
				}
			});
		}
	}
}
