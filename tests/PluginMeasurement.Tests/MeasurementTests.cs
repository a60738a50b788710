using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ICCapture.Net;
using Xunit;
using static ICCapture.Tests.Ui;

namespace ICCapture.Tests
{
	/// <summary>
	/// Measurements with the tools of the measurement tab on the live view, and the Measured Values
	/// table, on the program as it starts. The objects stay from test to test, and the configuration
	/// (calibration, zoom factors) from start to start.
	/// </summary>
	public class MeasurementTests : IClassFixture<App>
	{
		readonly App _app;

		public MeasurementTests(App app)
		{
			_app = app;
		}

		/// <summary>A left click on the live view at the image point, as the mouse gives it.</summary>
		static void ClickAt(Form form, float x, float y)
		{
			var p = Point.Round(((IMainView)form).WindowPointFromDataPoint(new PointF(x, y)));
			var e = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
			foreach (var name in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp", "OnMouseClick" })
				typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(((IMainView)form).LiveView, new object[] { e });
			Pump(200);
		}

		/// <summary>Keys typed into the control, handed on as the message loop hands them on.</summary>
		static void Type(Control c, params Keys[] keys)
		{
			var wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (var key in keys)
				foreach (var msg in new[] { 0x100, 0x102, 0x101 })   // WM_KEYDOWN, WM_CHAR, WM_KEYUP
				{
					var m = Message.Create(c.Handle, msg, (IntPtr)(msg == 0x102 ? char.ToLower((char)key) : (int)key), IntPtr.Zero);
					if (!c.PreProcessMessage(ref m))
						wndProc.Invoke(c, new object[] { m });
				}
			Pump(300);
		}

		/// <summary>Calibrates the calibration line, 819.2 pixels long, as 100 units (the dialog's first value).</summary>
		static void Calibrate(Form form)
		{
			Click(form, "Calibration");
			All(Application.OpenForms.OfType<Form>().First(f => f.Text == "Calibration")).OfType<Button>().First(b => b.Text == "OK").PerformClick();
			Pump(300);
		}

		/// <summary>A 409.6 pixel line (50 units once calibrated) drawn with the Line tool.</summary>
		static void Line(Form form, float y)
		{
			Click(form, "Line");
			ClickAt(form, 100, y);
			ClickAt(form, 509.6f, y);
		}

		/// <summary>The rows of the Measured Values table, opened by its button.</summary>
		static DataGridViewRow[] Table(Form form)
		{
			Click(form, "Measured Values");
			return All(Application.OpenForms.OfType<Form>().First(f => f.Text == "Measured Values")).OfType<DataGridView>().First().Rows.Cast<DataGridViewRow>().ToArray();
		}

		/// <summary>Opens the configuration dialog, does answer in it and closes it.</summary>
		static void Configure(Form form, Action<Form> answer)
		{
			Answer(f => f.Text == "Configurations", f =>
			{
				answer(f);
				All(f).OfType<Button>().First(b => b.Text == "Close").PerformClick();
			});
			Click(form, "Configuration");
		}

		static float LastLength(Form form)
		{
			return (float)Table(form).Last(r => (string)r.Cells[1].Value == "Line").Cells[2].Value;
		}

		[Fact]
		public void LineIsMeasuredInTheCalibratedUnit()
		{
			_app.Run(form =>
			{
				Calibrate(form);
				Line(form, 400);
				Assert.InRange(LastLength(form), 49.5f, 50.5f);
			});
		}

		[Fact]
		public void TypingIntoANewAnnotationEditsItsText()
		{
			_app.Run(form =>
			{
				var sequence = Path.Combine(Config, Path.GetRandomFileName());
				Directory.CreateDirectory(sequence);
				MainViewModel.Instance.SequenceSettings.TargetDir = sequence;   // what a space would snap into
				Click(form, "Annotation");
				ClickAt(form, 500, 300);
				var box = All(((IMainView)form).LiveView).OfType<TextBox>().Single();
				Type(box, Keys.A, Keys.Space, Keys.B, Keys.Back, Keys.C);
				Assert.Equal("a c", box.Text);
				Type(box, Keys.Enter);
				Assert.Single(Table(form), r => (string)r.Cells[1].Value == "Annotation");
				Assert.Empty(Directory.GetFiles(sequence));
			});
		}

		[Fact]
		public void TableFollowsCalibrationAndZoomFactor()
		{
			_app.Run(form =>
			{
				Line(form, 500);
				Table(form);
				Calibrate(form);
				Assert.True(WaitFor(() => Math.Abs(LastLength(form) - 50) < 0.5));
				// The configuration dialog adds a zoom factor and chooses it, the ribbon goes back to the one
				// before, and the dialog removes the added one again: the configuration is kept for the next start.
				var zoom = All(form).OfType<ComboBox>().First(c => c.Items.Count > 0 && c.Items[0].GetType().Name == "ConfigValues");
				int before = zoom.SelectedIndex;
				Configure(form, f => All(f).OfType<Button>().Last(b => b.Text == "Add").PerformClick());
				Assert.True(WaitFor(() => Math.Abs(LastLength(form) - 50) > 1));
				zoom.SelectedIndex = before;
				Assert.True(WaitFor(() => Math.Abs(LastLength(form) - 50) < 0.5));
				Configure(form, f =>
				{
					var list = All(f).OfType<ListBox>().Last();
					list.SelectedIndex = list.Items.Count - 1;
					All(f).OfType<Button>().Last(b => b.Text == "Remove").PerformClick();
				});
			});
		}
	}
}
