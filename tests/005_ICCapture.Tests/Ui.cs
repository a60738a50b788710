using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;

// One main window at a time: the program keeps one model (MainViewModel.Instance) per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("ICCapture.Tests.PropertyDialogTestsFirst", "005_ICCapture.Tests")]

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

		static readonly List<Func<bool>> Answers = new List<Func<bool>>();

		/// <summary>Answers the next open form that matches (modal dialogs run their own loop, a timer answers them).</summary>
		public static void Answer(Func<Form, bool> match, Action<Form> answer)
		{
			Answers.Add(() =>
			{
				var dlg = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Visible && match(f));
				if (dlg == null)
					return false;
				answer(dlg);
				return true;
			});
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

		public static void OnUiThread(Action test)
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
			thread.Start();
			thread.Join();
			if (error != null)
				throw new Exception(error.Message, error);
		}
	}

	/// <summary>
	/// The property dialog's rules keep the interface they read per serial number for the whole process
	/// (CompareExpression): its rule test must open the mono camera before any other test does.
	/// </summary>
	public class PropertyDialogTestsFirst : ITestCollectionOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
		{
			return collections.OrderBy(c => c.DisplayName.Contains(nameof(PropertyDialogTests)) ? 0 : 1).ThenBy(c => c.DisplayName);
		}
	}
}
