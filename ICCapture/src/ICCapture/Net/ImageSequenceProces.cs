/*
 * Drives timed capture of an image sequence. Start arms an interval timer that re-arms itself, an
 * optional end timer, and a worker thread. The timers signal _snapEvent; SnapThread waits on it
 * and calls Snap, which raises ImageSnaped with the next filename and counts the frame, until the
 * frame limit or a cancel ends the loop. Init must run before Start because the timers and
 * filenames read _settings. Stop, which the thread also calls when it ends, disposes the timers
 * and raises Stopped.
 */
using System;
using System.IO;
using System.Threading;


namespace ICCapture.Net
{
	public class ImageSequenceSnapEventArgs : EventArgs
	{
		public string Filename { get; set; }
	}

	public class ImageSequenceProces
	{
		private ImageSource.VideoCaptureDevice _device;
		private SequenceSettings _settings;
		private Timer _timer = null;
		private Timer _endTimer = null;
		private volatile int _frameCount = 0;
		private volatile int _timeToNextImageTimer = 0;
		private volatile bool _isRunning = false;
		private volatile bool _timeOutCancel = false;
		private volatile bool _snapRunning = false;
		private ManualResetEventSlim _snapEvent = new ManualResetEventSlim();

		public int FrameCount
		{
			get { return _frameCount; }
		}

		public long StartTime { get; private set; }

		public event EventHandler<ImageSequenceSnapEventArgs> ImageSnaped;
		public event EventHandler Stopped;

		protected void OnImageSnaped(string filename)
		{
			if (ImageSnaped != null) ImageSnaped(this, new ImageSequenceSnapEventArgs() {Filename = filename});
		}

		public void Init(SequenceSettings settings, ImageSource.VideoCaptureDevice device)
		{
			_device = device;
			_settings = settings;
		}

		public int SnapMillisecs {
			// Gives the interval between images: 1 minute 30 seconds gives 60000 + 30000 = 90000.
			// Zero makes SnapThread snap without waiting.
			get { return MinutesToMillisecs(_settings.IntervallMinutes) + SecondsToMillisecs(_settings.IntervallSeconds); }
		}

		public SequenceSettings Settings {
			get { return _settings; }
		}

		public void Snap()
		{
			// _snapRunning marks the handler call, so that Stop and the end timer call
			// CancelAsyncImageSnap while it runs.
			_snapRunning = true;
			OnImageSnaped(Filename);
			_snapRunning = false;
			_frameCount ++;

			// Restarts the countdown that TimeToNextImage reports, measured from the end of this
			// snap.
			_timeToNextImageTimer = (int)Millisecs;
			// If frame count is reached, stop.
			if (_isRunning && _settings.EndAfterFramesEnabled && (_settings.EndAfterFrames == _frameCount))
			{
				_timeOutCancel = true;
				_snapEvent.Set();
			}
		}

		public int TimeToNextImage {
			get {
				if (!_isRunning)
					return 0;
				// Returns the interval minus the time since the last snap: with a 10000 ms
				// interval and a snap 4000 ms ago this is 6000. It goes negative while a snap is
				// overdue.
				return (int)(SnapMillisecs - (Millisecs - _timeToNextImageTimer)); }
		}

		public bool IsRunning {
			get { return _isRunning; }
		}

		public void Start(bool resetFrameCount = true)
		{
			if (_isRunning == false)
			{
				if (resetFrameCount) _frameCount = 0;
				_snapEvent.Reset();
				_timeToNextImageTimer = (int)Millisecs;
				_isRunning = true;
				_timeOutCancel = false;
				if (_settings.EndAfterIntervallEnabled)
				{
					// The end timer fires once, after Runtime ms. It cancels any snap in progress,
					// flags the run as cancelled and wakes SnapThread so that it exits.
					_endTimer = new Timer( o => {
						if (_snapRunning)
						{
							_snapRunning = false;
							_device.CancelAsyncImageSnap();
						}
						_timeOutCancel = true;
						_snapEvent.Set();
					});
					_endTimer.Change(Runtime, -1);
				}
				
				// The interval timer fires once and re-arms itself in its callback. Copying _timer
				// into t and catching ObjectDisposedException cover Stop nulling or disposing it
				// in the meantime.
				_timer = new Timer(o => { _snapEvent.Set(); var t = _timer; if (t != null) { try { t.Change(SnapMillisecs, -1); } catch (ObjectDisposedException) { } } });
				// With an interval of 0 the timer is never armed, and SnapThread snaps back to
				// back.
				if (SnapMillisecs > 0)
				{
					_timer.Change(SnapMillisecs, -1);
				}
                var thread = new Thread(new ThreadStart(SnapThread)) {Name = "SnapThread"};
                thread.Start();
				StartTime = Millisecs;
			}
		}

		private void SnapThread()
		{
			try
			{
				while (_isRunning)
				{
					if (SnapMillisecs > 0)
					{
						// Wait followed by Reset consumes one signal, so signals that arrive
						// during a snap collapse into one.
						_snapEvent.Wait();
						_snapEvent.Reset();
					}
					if (!_timeOutCancel)
						Snap();
					// The loop exits after a cancel from the end timer, from Stop or from Snap's
					// frame limit; the finally block then calls Stop, which raises Stopped.
					if (_timeOutCancel || (_settings.EndAfterFramesEnabled && (_settings.EndAfterFrames == _frameCount)))
						break;
				}
			}
			catch (Exception)
			{
				
			}
			finally
			{
				Stop();
			}
		}

	
		public void Stop()
		{
			try
			{
				_isRunning = false;
				// Wakes SnapThread so that it ends instead of waiting for a snap that never comes.
				_timeOutCancel = true;
				_snapEvent.Set();
				if (_timer != null)
				{
					_timer.Dispose();
					_timer = null;
				}
	
				if (_endTimer != null)
				{
					_endTimer.Dispose();
					_endTimer = null;
				}

				if (_snapRunning)
				{
					_snapRunning = false;
					_device.CancelAsyncImageSnap();
				}
			}
			catch
			{}
			finally
			{
				// Stopped is raised even when cleanup threw, because the catch swallows the error.
				if (Stopped != null)
					Stopped(this, EventArgs.Empty);
			}
		}

		public string Filename {
			get { return FilenameOf(_frameCount); }
		}

		/// <summary>
		/// The name of the image of the given frame count; a run that Start resets begins at 0.
		/// </summary>
		public string FilenameOf(int frameCount) {
			string name = _settings.FilenamePrefix;
			foreach(SequenceSettingsAttribute attribute in _settings.Attributes)
			{
				if (attribute.Enabled)
					name = name + "_" + attribute.Update(frameCount.ToString());
			}
			
			return System.IO.Path.Combine(_settings.TargetDir , name + ImageUtil.ExtensionFromImageFormat(_settings.ImageFormat));
		}

		public long Millisecs {
			get {
				// Gives local wall-clock time in milliseconds; callers only use differences, and
				// StartTime stores it.
				return System.DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
			}
		}

		private long Runtime {
			// Gives the total run length for the end timer: 1 minute 15 seconds gives 75000 ms,
			// computed in int arithmetic.
			get { return MinutesToMillisecs(_settings.EndAfterMinutes) + SecondsToMillisecs(_settings.EndAfterSeconds); }
		}

		private int MinutesToMillisecs(int minutes)
		{
			return (minutes * 60) * 1000;
		}

		private int SecondsToMillisecs(int seconds)
		{
			return seconds * 1000;
		}
	}
}
