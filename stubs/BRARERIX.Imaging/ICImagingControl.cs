// Stand-in for the camera SDK's capture control: lists and opens the simulated cameras, sets video
// format, frame rate, video norm and input channel, and runs the live thread that makes a frame in
// the current format at the current rate and hands it through the sink's frame filters.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using BRARERIX.Imaging.Interfaces;

namespace BRARERIX.Imaging
{
    /// <summary>
    /// ICImagingControl opens a camera from the static SimulatedCameras list. Format, frame rate,
    /// norm, channel and property access go through Cam, which throws once the camera is unplugged
    /// or reported lost. The Device setter is refused while live video runs. LiveStart checks the
    /// format's data rate against the link bandwidth and starts one background thread per LiveRun.
    /// LiveStop sets that run's flag, waits up to three seconds for the thread, then stops the
    /// sink. The loop paces each frame by frame time or exposure, or waits for a software trigger
    /// instead. It then takes the next frame from a ring of buffers keyed by type, size and buffer
    /// count, renders into it and delivers it to the sink. An unplug stops the run and raises
    /// DeviceLost, on the thread pool when that mode is MultiThreaded. Dispose frees the buffers
    /// when no live thread was left running or it ends within three seconds.
    /// </summary>
    public enum PathPositions
    {
        None,
        Device,
        Sink,
        Display
    }

    public enum EventExecutionMode
    {
        Invoke,
        AsyncInvoke,
        MultiThreaded
    }

    /// <summary>A device as the device list shows it.</summary>
    public class DeviceItem
    {
        private readonly SimulatedCamera _cam;

        internal DeviceItem(SimulatedCamera cam)
        {
            _cam = cam;
        }

        public string Name { get { return _cam.Name; } }

        /// <summary>False for devices that report no serial number.</summary>
        public bool GetSerialNumber(out string serial)
        {
            serial = _cam.Serial;
            return serial != null;
        }

        /// <summary>The driver's interface of the given type (the property sets).</summary>
        public T GetInternalInterface<T>() where T : class
        {
            return _cam.Ks as T;
        }

        public override string ToString() { return Name; }
    }

    public class ICImagingControl : IDisposable
    {
        public class DeviceLostEventArgs : EventArgs
        {
            public DeviceLostEventArgs(string name) { DeviceName = name; }
            public string DeviceName { get; }
        }

        private SimulatedCamera _cam;
        private volatile bool _lost;
        private FrameHandlerSink _sink;
        private Thread _liveThread;
        private LiveRun _live;
        private Thread _lingering;

        /// <summary>One run of the live thread; each run has its own stop flag.</summary>
        private class LiveRun
        {
            public volatile bool Stop;
        }
        // frame buffers by type and size; they live as long as the control, as the frames handed out may still be read
        private readonly Dictionary<string, Frame[]> _frames = new Dictionary<string, Frame[]>();

        public ICImagingControl()
        {
            SimulatedCameras.Unplugged += OnUnplugged;
        }

        public PathPositions OverlayBitmapPosition { get; set; }
        public bool LiveDisplay { get; set; } = true;
        public EventExecutionMode ImageAvailableExecutionMode { get; set; }
        public EventExecutionMode DeviceLostExecutionMode { get; set; }
        public event EventHandler<DeviceLostEventArgs> DeviceLost;

        public DeviceItem[] Devices
        {
            get { return SimulatedCameras.All.Where(c => c.Plugged).Select(c => new DeviceItem(c)).ToArray(); }
        }

        /// <summary>The name of the open device; setting a name opens it.</summary>
        public string Device
        {
            get { return _cam == null ? string.Empty : _cam.Name; }
            set
            {
                if (LiveVideoRunning)
                    throw new InvalidOperationException("Live video is running.");
                var cam = SimulatedCameras.All.FirstOrDefault(c => c.Plugged && c.Name == value);
                if (cam == null)
                    throw new ArgumentException("Device " + value + " not found.");
                _cam = cam;
                _lost = false;
                cam.PowerOn();
            }
        }

        public bool DeviceValid { get { return _cam != null && _cam.Plugged && !_lost; } }

        public DeviceItem DeviceCurrent { get { return _cam == null ? null : new DeviceItem(_cam); } }

        private SimulatedCamera Cam
        {
            get
            {
                if (!DeviceValid)
                    throw new InvalidOperationException("No valid device.");
                return _cam;
            }
        }

        public VCDPropertyItems VCDPropertyItems { get { return Cam.Items; } }

        #region video format, frame rate, norm, channel

        public VideoFormat[] VideoFormats { get { return Cam.Formats.ToArray(); } }

        public VideoFormatDesc[] VideoFormatDescs { get { return Cam.Formats.Select(f => f.Desc).ToArray(); } }

        public string VideoFormat
        {
            get { return Cam.Format; }
            set
            {
                var cam = Cam;
                if (!cam.Formats.Any(f => f.Name == value))
                    throw new ArgumentException("Video format " + value + " not supported.");
                lock (cam)
                {
                    cam.Format = value;
                    var rates = cam.FrameRates(value);
                    if (!rates.Contains(cam.FrameRate))
                        cam.FrameRate = rates[0];
                }
            }
        }

        public VideoFormat VideoFormatCurrent { get { return Cam.CurrentFormat; } }

        public bool DeviceFrameRateAvailable { get { return true; } }

        public float[] DeviceFrameRates { get { return Cam.FrameRates(Cam.Format); } }

        public float DeviceFrameRate
        {
            get { return Cam.FrameRate; }
            set
            {
                if (!DeviceFrameRates.Contains(value))
                    throw new ArgumentException("Frame rate not supported.");
                Cam.FrameRate = value;
            }
        }

        public bool VideoNormAvailable { get { return Cam.Norms.Length > 0; } }

        public string[] VideoNorms { get { return Cam.Norms.ToArray(); } }

        public string VideoNorm
        {
            get { return Cam.Norm; }
            set
            {
                if (!Cam.Norms.Contains(value))
                    throw new ArgumentException("Video norm not supported.");
                Cam.Norm = value;
            }
        }

        public bool InputChannelAvailable { get { return Cam.Channels.Length > 0; } }

        public InputChannel[] InputChannels { get { return Cam.Channels.ToArray(); } }

        public string InputChannel
        {
            get { return Cam.Channel; }
            set
            {
                if (!Cam.Channels.Any(c => c.Name == value))
                    throw new ArgumentException("Input channel not found.");
                Cam.Channel = value;
            }
        }

        #endregion

        #region sink and live

        public FrameHandlerSink Sink
        {
            get { return _sink; }
            set { _sink = value; }
        }

        public FrameFilter FrameFilterCreate(FrameFilterImpl impl)
        {
            return new FrameFilter(impl);
        }

        public bool LivePause { get; set; }

        public bool LiveVideoRunning { get { return _liveThread != null; } }

        public void LiveStart()
        {
            var cam = Cam;
            if (_liveThread != null)
                return;
            if (cam.DataRate(cam.Format, cam.FrameRate) > SimulatedCamera.LinkBandwidth)
                throw new InvalidOperationException("The video format at this frame rate exceeds the bandwidth of the link.");
            var run = _live = new LiveRun();
            _liveThread = new Thread(() => LiveLoop(cam, run)) { IsBackground = true, Name = "SimCam live" };
            _liveThread.Start();
        }

        public void LiveStop()
        {
            var t = _liveThread;
            if (t == null)
                return;
            _live.Stop = true;
            // A frame handler that waits for the thread calling LiveStop (e.g. the UI thread) would
            // never return; after a while the thread is left to end by itself.
            if (Thread.CurrentThread != t && !t.Join(3000))
                _lingering = t;
            _liveThread = null;
            _sink?.Stop();
        }

        private void LiveLoop(SimulatedCamera cam, LiveRun run)
        {
            var frames = _frames;
            int next = 0;
            long frameNumber = 0;
            var clock = Stopwatch.StartNew();
            double due = 0;
            {
                while (!run.Stop)
                {
                    if (cam.TriggerMode)
                    {
                        if (!cam.Trigger.Wait(50))
                            continue;
                    }
                    else
                    {
                        // a frame takes its frame time or its exposure, whichever is longer
                        double period = Math.Max(1000.0 / cam.FrameRate, 1000 * cam.Get(VCDGUIDs.VCDID_Exposure, VCDGUIDs.VCDElement_Value));
                        due += period;
                        double wait = due - clock.Elapsed.TotalMilliseconds;
                        // slept in steps, so that LiveStop ends a long exposure at once
                        for (int ms = (int)Math.Ceiling(wait); ms > 0 && !run.Stop; ms -= 20)
                            Thread.Sleep(Math.Min(20, ms));
                        if (wait < -period)
                            due = clock.Elapsed.TotalMilliseconds;
                    }
                    if (run.Stop || !cam.Plugged)
                        break;
                    var sink = _sink;
                    if (sink == null || sink.Disposed || LivePause)
                        continue;

                    VideoFormat fmt;
                    lock (cam) fmt = cam.CurrentFormat;
                    var type = new FrameType(sink.FrameType.Subtype == Guid.Empty ? fmt.FrameType : sink.FrameType, fmt.Width, fmt.Height);
                    string key = type.FourCC + type.Width + "x" + type.Height + "/" + sink.BufferCount;
                    Frame[] ring;
                    lock (frames)
                        if (!frames.TryGetValue(key, out ring))
                        {
                            ring = Enumerable.Range(0, sink.BufferCount).Select(i => new Frame(type)).ToArray();
                            frames[key] = ring;
                        }
                    var frame = ring[next++ % ring.Length];
                    frame.Metadata.Clear();
                    cam.Render(frame, frameNumber++);
                    sink.Deliver(frame, t => ring[next % ring.Length]);
                }
            }
        }

        private void OnUnplugged(SimulatedCamera cam)
        {
            if (cam != _cam || _lost)
                return;
            _lost = true;
            if (_live != null)
                _live.Stop = true;
            var handler = DeviceLost;
            if (handler == null)
                return;
            var args = new DeviceLostEventArgs(cam.Name);
            if (DeviceLostExecutionMode == EventExecutionMode.MultiThreaded)
                ThreadPool.QueueUserWorkItem(o => handler(this, args));
            else
                handler(this, args);
        }

        #endregion

        public void Dispose()
        {
            LiveStop();
            SimulatedCameras.Unplugged -= OnUnplugged;
            _cam = null;
            // frames a lingering live thread may still write stay allocated
            lock (_frames)
            {
                if (_lingering == null || _lingering.Join(3000))
                    foreach (var ring in _frames.Values)
                        foreach (var f in ring) f.Dispose();
                _frames.Clear();
            }
        }
    }
}
