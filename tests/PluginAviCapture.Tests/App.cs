using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static ICCapture.Tests.Ui;

namespace ICCapture.Tests
{
	/// <summary>
	/// The program on the colour camera, as Program starts it (new MainView(), whose PluginManager loads
	/// the plugins beside the tests), open for all tests of a class: the plugins load once per process.
	/// Run does a test's steps on the window's UI thread.
	/// </summary>
	public sealed class App : IDisposable
	{
		readonly BlockingCollection<Action> _steps = new BlockingCollection<Action>();
		readonly Task _ui;
		volatile Form _form;

		public App()
		{
			_ui = Task.Run(() => OnUiThread(() =>
			{
				_form = Start(ColorCamera);
				Action step;
				while (!_steps.IsCompleted)
					if (_steps.TryTake(out step))
						step();
					else
						Pump(50);
			}, Timeout.Infinite));
			if (!SpinWait.SpinUntil(() => _form != null || _ui.IsCompleted, TimeSpan.FromMinutes(2)))
				throw new TimeoutException("The program does not start; open: " + OpenWindows());
			if (_form == null)
				_ui.Wait();
		}

		public void Run(Action<Form> test)
		{
			var done = new TaskCompletionSource<bool>();
			_steps.Add(() =>
			{
				try { test(_form); done.SetResult(true); }
				catch (Exception ex) { done.SetException(ex); }
			});
			if (Task.WaitAny(new Task[] { done.Task }, TimeSpan.FromMinutes(2)) < 0)
				throw new TimeoutException("The test hangs; open: " + OpenWindows());
			done.Task.GetAwaiter().GetResult();
		}

		public void Dispose()
		{
			_steps.CompleteAdding();
			_ui.Wait(TimeSpan.FromMinutes(2));
		}
	}
}
