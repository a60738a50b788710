/*
 * Runs a dedicated thread that raises OnRender back to back until Stop clears the running flag,
 * then raises OnClose on that thread. Start does nothing while a thread exists. Stop joins the
 * thread, so it must be called from another thread.
 */
using System;
using System.Threading;

namespace BRARERIX.ScrollZoomWindow
{
	class RenderThread
	{
		private Thread _thread;
		/// <summary>
		/// Volatile so the render thread sees the false written by Stop.
		/// </summary>
		private volatile bool _isRunning;
		private CancellationTokenSource _cancel;

		public event EventHandler OnRender;
		public event EventHandler OnClose;

		public void Update()
		{
			_waitHandle.Set();
		}

		public void Start()
		{
			if (_thread != null)
				return;

			this._isRunning = true;
			_waitHandle.Reset();

			this._cancel = new CancellationTokenSource();
			_thread = new Thread(ThreadFunc);
			_thread.Name = "RenderThread";
			_thread.Start();
		}

		ManualResetEventSlim _waitHandle = new ManualResetEventSlim();
		private void ThreadFunc()
		{
			try
			{
				while (this._isRunning)
				{
					if(OnRender != null)
						OnRender(this, null);
				}
				_OnClose();
			}
			catch (OperationCanceledException)
			{
				// Fall through.
				this._isRunning = false;
				// A canceled or failing handler ends the thread without OnClose and clears
				// _thread, so Start can create a new one.
				_thread = null;
			}
			catch
			{
				// Fall through.
				this._isRunning = false;
				// Same handling for any other exception from a handler.
				_thread = null;
			}
		}

		protected void _OnClose()
		{
			if (OnClose != null)
				OnClose(this, null);
		}

		public void Stop()
		{
			// Returns at once if the thread never started or already ended after an exception.
			if (_thread == null)
				return;
			try
			{
				this._isRunning = false;
				_waitHandle.Set();
				_thread.Join();
				_thread = null;
			}
			catch
			{
			}
		}

		public bool IsRunning
		{
			get
			{
				return this._isRunning;
			}
		}
	}
}
