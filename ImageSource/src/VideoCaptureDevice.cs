using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using BRARERIX.Image;
using Util;

namespace ImageSource
{
    /// <summary>
    /// The device the program opens: wraps one source, made by the factory that offers its name,
    /// receives the source's callbacks and turns each frame into a FilterLibNet Buffer for the
    /// listeners.
    /// </summary>
    public class VideoCaptureDevice : ImageSourceEventContext, IDisposable
    {
        #region Device list
        public static string AppName { get; set; }

        static EventHandler<DeviceListChangedEventArgs> _deviceListChanged;
        static bool _factoriesWatched;

        /// <summary>
        /// Raised when one of the factories reports a changed source list. The factories are
        /// watched from the first subscription on.
        /// </summary>
        public static event EventHandler<DeviceListChangedEventArgs> DeviceListChanged
        {
            add
            {
                lock (_factoriesLock)
                {
                    _deviceListChanged += value;
                    if (!_factoriesWatched)
                    {
                        _factoriesWatched = true;
                        foreach (var factory in Factories)
                            factory.DeviceListChnaged += (s, e) => _deviceListChanged?.Invoke(s, e);
                    }
                }
            }
            remove
            {
                lock (_factoriesLock)
                    _deviceListChanged -= value;
            }
        }

        static List<ImageSourceFactory> _factories;
        static readonly object _factoriesLock = new object();

        /// <summary>
        /// Cameras first, then the image-file and the video-file entries.
        /// </summary>
        static List<ImageSourceFactory> Factories
        {
            get
            {
                lock (_factoriesLock)
                {
                    if (_factories == null)
                    {
                        _factories = new List<ImageSourceFactory>
                        {
                            new ICImageSourceFactory(),
                            new BitmapImageSourceFactory(),
                            new VideoImageSourceFactory()
                        };
                    }
                    return _factories;
                }
            }
        }

        /// <summary>
        /// The entries as the factories name them.
        /// </summary>
        public static IEnumerable<string> Devices
        {
            get { return Factories.SelectMany(f => f.Sources).ToList(); }
        }

        /// <summary>
        /// The names a device is opened with and stored under, each once.
        /// </summary>
        public static IEnumerable<string> UniqueDeviceList
        {
            get { return Devices.Distinct().ToList(); }
        }

        /// <summary>
        /// A listed name goes to the factory that lists it; an existing file goes to the factory
        /// whose file filter names its extension.
        /// </summary>
        static ImageSourceFactory FactoryFor(string name)
        {
            var listed = Factories.FirstOrDefault(f => f.Sources.Contains(name));
            if (listed != null)
                return listed;
            if (File.Exists(name))
            {
                var ext = "*" + Path.GetExtension(name).ToLowerInvariant();
                foreach (var factory in Factories)
                {
                    var filter = factory.FileFilter;
                    if (string.IsNullOrEmpty(filter))
                        continue;
                    // The patterns stand at every second place of "text|patterns|text|patterns".
                    var patterns = filter.Split('|').Where((p, i) => i % 2 == 1).SelectMany(p => p.Split(';'));
                    if (patterns.Any(p => p.Trim().ToLowerInvariant() == ext))
                        return factory;
                }
            }
            return null;
        }
        #endregion

        private ImageSource _source;
        private FilterLibNet.FilterPipeline _pipeline;
        private volatile bool _disposed;

        private readonly object _imageLock = new object();
        /// <summary>
        /// The last frame as the source delivered it (it may be overwritten by the next one) and
        /// a copy of its pipeline output.
        /// </summary>
        private ImageDescriptor _lastFrame;
        private Bitmap _lastImage;
        private ImageDescriptor _histogramImage;
        private long _lastFrameTicks;
        private float _measuredFramerate;

        private readonly object _snapLock = new object();
        private List<SnapRequest> _snapRequests = new List<SnapRequest>();

        private System.Threading.Timer _noImageTimer;
        private volatile bool _noImageReported;

        class SnapRequest
        {
            public TaskCompletionSource<Bitmap> Completion = new TaskCompletionSource<Bitmap>(TaskCreationOptions.RunContinuationsAsynchronously);
            public bool KeepRaw;
        }

        public event EventHandler<ImageReadyEventArgs> ImageReady;
        public event EventHandler<DeviceLostEventArgs> DeviceLost;
        public event EventHandler<PropertyUpdateEventArgs> PropertyChanged;
        public event EventHandler<PropertyUpdateEventArgs> PropertyBeforeChange;
        public event EventHandler<PropertyUpdateEventArgs> PropertyInvalid;
        public event EventHandler LiveStart;
        public event EventHandler LiveStarted;
        public event EventHandler LiveStop;
        public event EventHandler NoImagesInLiveMode;
        public event EventHandler PipelineChange;
        public event EventHandler PipelineChnaged;

        /// <summary>
        /// name is an entry of UniqueDeviceList or the path of an image or video file. A name no
        /// factory knows, or a source that fails to open, leaves the device invalid.
        /// </summary>
        public VideoCaptureDevice(string name)
        {
            UniqueName = name;
            Name = name;
            _pipeline = new FilterLibNet.FilterPipeline();
            _pipeline.PipelineChange += (s, e) => PipelineChange?.Invoke(this, e);
            _pipeline.PipelineChnaged += (s, e) => PipelineChnaged?.Invoke(this, e);

            var factory = FactoryFor(name);
            if (factory == null)
            {
                Log.WriteLine("Unknown device: " + name);
                return;
            }
            try
            {
                _source = factory.CreateSource(name, this);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex);
                _source = null;
                return;
            }
            // File sources are stored under their path, so they open again without a dialog.
            if (_source is BitmapImageSource || _source is VideoImageSource)
            {
                UniqueName = _source.ToString();
                Name = Path.GetFileName(UniqueName);
            }
            else
            {
                Name = _source.ToString();
            }
        }

        public ImageSource Source
        {
            get { return _source; }
        }

        public string Name { get; private set; }

        public string UniqueName { get; private set; }

        public override string ToString()
        {
            return Name;
        }

        public string SerialNumber
        {
            get { return _source != null ? _source.SerialNumber : string.Empty; }
        }

        public bool DeviceValid
        {
            get { return !_disposed && _source != null && _source.DeviceValid; }
        }

        public IEnumerable<Property> Properties
        {
            get { return _source != null ? _source.Properties : new List<Property>(); }
        }

        public BayerFormat BayerFormat
        {
            get { return _source != null ? _source.BayerFormat : BayerFormat.MONO; }
        }

        public bool AutoWDR
        {
            get { return _source != null && _source.AutoWDR; }
            set { if (_source != null) _source.AutoWDR = value; }
        }

        #region Video settings
        /// <summary>
        /// The list interface of the first element of a setting such as the video format.
        /// </summary>
        ListValueInterface ListItf(PropertyID id)
        {
            var prop = Properties.FirstOrDefault(p => p.ID == id);
            if (prop == null)
                return null;
            var element = prop.Elements.FirstOrDefault();
            return element == null ? null : element.Interfaces.FirstOrDefault() as ListValueInterface;
        }

        string GetListValue(PropertyID id)
        {
            var itf = ListItf(id);
            return itf != null ? itf.Value : string.Empty;
        }

        /// <summary>
        /// A read-only setting, such as the fixed format of an image file, keeps its value.
        /// </summary>
        void SetListValue(PropertyID id, string value)
        {
            var itf = ListItf(id);
            if (itf != null && !itf.ReadOnly)
                itf.Value = value;
        }

        IEnumerable<string> GetListValues(PropertyID id)
        {
            var itf = ListItf(id);
            return itf != null ? itf.Values.ToList() : new List<string>();
        }

        bool ListAvailable(PropertyID id)
        {
            var itf = ListItf(id);
            return itf != null && itf.Available;
        }

        public string VideoFormat
        {
            get { return GetListValue(PropertyID.VideoFormat); }
            set { SetListValue(PropertyID.VideoFormat, value); }
        }

        public IEnumerable<string> VideoFormats
        {
            get { return GetListValues(PropertyID.VideoFormat); }
        }

        public bool VideoFormatsAvailable
        {
            get { return ListAvailable(PropertyID.VideoFormat); }
        }

        /// <summary>
        /// The size of the current format, read from its "(WxH)" part, e.g. "Y800 (640x480)".
        /// </summary>
        public Size VideoFormatCurrrent
        {
            get
            {
                var m = Regex.Match(VideoFormat ?? string.Empty, @"\((\d+)x(\d+)\)");
                if (!m.Success)
                    return Size.Empty;
                return new Size(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
            }
        }

        public string Framerate
        {
            get { return GetListValue(PropertyID.Framerate); }
            set { SetListValue(PropertyID.Framerate, value); }
        }

        public IEnumerable<string> Framerates
        {
            get { return GetListValues(PropertyID.Framerate); }
        }

        public bool FramerateAvailable
        {
            get { return ListAvailable(PropertyID.Framerate); }
        }

        /// <summary>
        /// Frames per second: the set frame rate, or the rate the frames arrive at when the
        /// device has none.
        /// </summary>
        public float DeviceFramerate
        {
            get
            {
                float fps;
                if (float.TryParse(Framerate.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out fps) && fps > 0)
                    return fps;
                return _measuredFramerate;
            }
        }

        public string VideoNorm
        {
            get { return GetListValue(PropertyID.VideoNorm); }
            set { SetListValue(PropertyID.VideoNorm, value); }
        }

        public IEnumerable<string> VideoNorms
        {
            get { return GetListValues(PropertyID.VideoNorm); }
        }

        public bool VideoNormAvailable
        {
            get { return ListAvailable(PropertyID.VideoNorm); }
        }

        public string InputChannel
        {
            get { return GetListValue(PropertyID.InputChannel); }
            set { SetListValue(PropertyID.InputChannel, value); }
        }

        public IEnumerable<string> InputChannels
        {
            get { return GetListValues(PropertyID.InputChannel); }
        }

        public bool InputChannelAvailable
        {
            get { return ListAvailable(PropertyID.InputChannel); }
        }

        public string BinningSkipping
        {
            get { return GetListValue(PropertyID.BinningSkipping); }
            set { SetListValue(PropertyID.BinningSkipping, value); }
        }

        public IEnumerable<string> BinningSkippingModes
        {
            get { return GetListValues(PropertyID.BinningSkipping); }
        }

        public bool BinningSkippingModeAvailable
        {
            get { return ListAvailable(PropertyID.BinningSkipping); }
        }
        #endregion

        #region Live
        public bool LiveVideoRunning
        {
            get { return DeviceValid && _source.LiveVideoRunning; }
        }

        public bool Pause
        {
            get { return _source != null && _source.LivePause; }
            set
            {
                if (_source == null)
                    return;
                _source.LivePause = value;
                if (value)
                    SnapFromLastFrame();
            }
        }

        public void Start()
        {
            if (_source == null)
                return;
            _noImageReported = false;
            _lastFrameTicks = DateTime.Now.Ticks;
            _source.StartLive();
            // The camera source reports a refused start only through its state.
            if (!_source.LiveVideoRunning)
                throw new InvalidOperationException("Live video did not start.");
            if (_noImageTimer == null)
                _noImageTimer = new System.Threading.Timer(CheckImagesArrive, null, 1000, 1000);
        }

        public void Stop()
        {
            if (_noImageTimer != null)
            {
                _noImageTimer.Dispose();
                _noImageTimer = null;
            }
            if (_source != null)
                _source.StopLive();
            SnapFromLastFrame();
        }

        /// <summary>
        /// Snaps that wait for a frame get the last one once no more frames come.
        /// </summary>
        private void SnapFromLastFrame()
        {
            lock (_imageLock)
            {
                List<SnapRequest> requests;
                lock (_snapLock)
                {
                    requests = _snapRequests;
                    _snapRequests = new List<SnapRequest>();
                }
                foreach (var r in requests)
                    CompleteSnap(r, _lastFrame);
            }
        }

        /// <summary>
        /// Reports once when live runs, is not paused and not waiting for triggers, and no frame
        /// came for five seconds or five frame times, whichever is longer.
        /// </summary>
        private void CheckImagesArrive(object state)
        {
            try
            {
                var now = DateTime.Now.Ticks;
                if (_disposed || _noImageReported || !LiveVideoRunning || Pause)
                {
                    _lastFrameTicks = now;
                    return;
                }
                var trigger = FindInterface<SwitchInterface>(PropertyID.TriggerMode, PropertyElementID.Value);
                if (trigger != null && trigger.Switch)
                {
                    _lastFrameTicks = now;
                    return;
                }
                var fps = DeviceFramerate;
                var limit = Math.Max(5000.0, fps > 0 ? 5000.0 / fps : 0);
                if ((now - _lastFrameTicks) / TimeSpan.TicksPerMillisecond > limit)
                {
                    _noImageReported = true;
                    NoImagesInLiveMode?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (ObjectDisposedException)
            {
                // The device was closed while the check ran.
            }
        }
        #endregion

        #region Frames
        public string PipelineProfilerString
        {
            get { return _pipeline != null ? _pipeline.ProfilerString : string.Empty; }
        }

        /// <summary>
        /// Hands a buffer that a listener kept back to the pipeline.
        /// </summary>
        public void ReleaseBuffer(FilterLibNet.Buffer buffer)
        {
            if (buffer != null)
                _pipeline.ReleaseBuffer(buffer);
        }

        /// <summary>
        /// The raw frame of the last snap made with keepRaw.
        /// </summary>
        public ImageDescriptor ImageActiveBuffer { get; private set; }

        /// <summary>
        /// A 32 bit copy of the last image, for the histogram; the next call overwrites it.
        /// </summary>
        public ImageDescriptor HistogramImage
        {
            get
            {
                lock (_imageLock)
                {
                    if (_lastImage == null)
                        return null;
                    return ImageDescriptor.CreateCopy(_lastImage, ref _histogramImage, true);
                }
            }
        }

        /// <summary>
        /// A 32 bit copy of the last image as the live view shows it, or null before the first.
        /// </summary>
        public ImageDescriptor GetTransformedImage()
        {
            lock (_imageLock)
            {
                if (_lastImage == null)
                    return null;
                using (var copy = new Bitmap(_lastImage))
                    return new ImageDescriptor(copy);
            }
        }

        /// <summary>
        /// The colour of the last image at x, y; empty outside it.
        /// </summary>
        public Color PickColor(int x, int y)
        {
            lock (_imageLock)
            {
                if (_lastImage == null || x < 0 || y < 0 || x >= _lastImage.Width || y >= _lastImage.Height)
                    return Color.Empty;
                return _lastImage.GetPixel(x, y);
            }
        }

        /// <summary>
        /// Waits for the next frame and returns it as the live view shows it; keepRaw also keeps
        /// the frame as delivered in ImageActiveBuffer. Without frames coming in (stopped or
        /// paused) the last frame is taken. Returns null when cancelled or when no frame comes.
        /// </summary>
        public Bitmap SnapImage(bool createBitmap, bool keepRaw = false)
        {
            var request = RequestSnap(keepRaw);
            var fps = DeviceFramerate;
            var timeout = (int)Math.Max(5000.0, fps > 0 ? 3000.0 / fps : 0);
            if (!request.Completion.Task.Wait(timeout))
            {
                lock (_snapLock)
                    _snapRequests.Remove(request);
                request.Completion.TrySetResult(null);
            }
            var bmp = request.Completion.Task.Result;
            if (!createBitmap && bmp != null)
            {
                bmp.Dispose();
                bmp = null;
            }
            return bmp;
        }

        public Task<Bitmap> SnapImageAsync()
        {
            return RequestSnap(false).Completion.Task;
        }

        /// <summary>
        /// Ends every waiting snap with a null image.
        /// </summary>
        public void CancelAsyncImageSnap()
        {
            List<SnapRequest> requests;
            lock (_snapLock)
            {
                requests = _snapRequests;
                _snapRequests = new List<SnapRequest>();
            }
            foreach (var r in requests)
                r.Completion.TrySetResult(null);
        }

        private SnapRequest RequestSnap(bool keepRaw)
        {
            var request = new SnapRequest { KeepRaw = keepRaw };
            if (LiveVideoRunning && !Pause)
            {
                lock (_snapLock)
                    _snapRequests.Add(request);
            }
            else
            {
                lock (_imageLock)
                    CompleteSnap(request, _lastFrame);
            }
            return request;
        }

        /// <summary>
        /// Called with _imageLock held.
        /// </summary>
        private void CompleteSnap(SnapRequest request, ImageDescriptor frame)
        {
            if (_lastImage == null)
            {
                request.Completion.TrySetResult(null);
                return;
            }
            if (request.KeepRaw && frame != null)
                ImageActiveBuffer = CopyRaw(frame);
            request.Completion.TrySetResult(new Bitmap(_lastImage));
        }

        /// <summary>
        /// 8 and 16 bit frames of a colour sensor carry its Bayer mosaic and are typed so.
        /// </summary>
        private ImageType SensorType(ImageType type)
        {
            if (BayerFormat != BayerFormat.MONO)
            {
                if (type == ImageType.BW8)
                    return ImageType.BayerRggb;
                if (type == ImageType.Y16)
                    return ImageType.BayerRggb16;
            }
            return type;
        }

        /// <summary>
        /// The frame over its own memory, typed by SensorType.
        /// </summary>
        private ImageDescriptor AsSensorImage(ImageDescriptor frame)
        {
            var type = SensorType(frame.Type);
            if (type == frame.Type)
                return frame;
            using (var data = frame.GetImageData(ImageLockMode.ReadOnly, false))
                return ImageDescriptor.Adapt(data.Ptr, frame.Width, frame.Height, type);
        }

        /// <summary>
        /// A copy of a frame, typed by SensorType.
        /// </summary>
        private unsafe ImageDescriptor CopyRaw(ImageDescriptor frame)
        {
            ImageDescriptor copy = null;
            ImageDescriptor.Create(frame.Width, frame.Height, SensorType(frame.Type), ref copy, false);
            using (var src = frame.GetImageData(ImageLockMode.ReadOnly, false))
            using (var dst = copy.GetImageData(ImageLockMode.WriteOnly, false))
            {
                ColorConversion.CopyByLines((void*)dst.Ptr, dst.Stride, (void*)src.Ptr, src.Stride, src.Height, Math.Min(src.Stride, dst.Stride));
            }
            return copy;
        }

        /// <summary>
        /// Copies the pipeline output into _lastImage; called with _imageLock held.
        /// </summary>
        private unsafe void KeepImage(FilterLibNet.Buffer buffer)
        {
            using (var data = buffer.GetBufferData(FilterLibNet.AccesType.RDonly))
            {
                if (_lastImage == null || _lastImage.Width != data.Width || _lastImage.Height != data.Height)
                {
                    if (_lastImage != null)
                        _lastImage.Dispose();
                    _lastImage = new Bitmap(data.Width, data.Height, PixelFormat.Format32bppRgb);
                }
                var bd = _lastImage.LockBits(new Rectangle(0, 0, data.Width, data.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
                // The pipeline's rows are bottom-up.
                ColorConversion.CopyByLines((void*)bd.Scan0, bd.Stride, data.Ptr + (long)(data.Height - 1) * data.Stride, -data.Stride, data.Height, data.Width * 4);
                _lastImage.UnlockBits(bd);
            }
        }
        #endregion

        #region Properties
        public PropertyInterface FindInterface(PropertyID propertyID, PropertyElementID elementID, PropertyInterfaceID interfaceID)
        {
            var property = Properties.FirstOrDefault(p => p.ID == propertyID);
            var element = property == null ? null : property.Elements.FirstOrDefault(e => e.ID == elementID);
            return element == null ? null : element.Interfaces.FirstOrDefault(itf => itf.ID == interfaceID);
        }

        public T FindInterface<T>(PropertyID propertyID, PropertyElementID elementID) where T : class, PropertyInterface
        {
            var property = Properties.FirstOrDefault(p => p.ID == propertyID);
            var element = property == null ? null : property.Elements.FirstOrDefault(e => e.ID == elementID);
            return element == null ? null : element.Interfaces.OfType<T>().FirstOrDefault();
        }

        public void ResetProperties()
        {
            foreach (var itf in Properties.SelectMany(p => p.Elements).SelectMany(e => e.Interfaces).ToList())
                itf.Reset();
        }

        /// <summary>
        /// The settings that change the frame come first, in the order each depends on the one
        /// before; everything else keeps the order of Properties.
        /// </summary>
        static readonly PropertyID[] _loadOrder = { PropertyID.BinningSkipping, PropertyID.VideoNorm, PropertyID.InputChannel, PropertyID.VideoFormat, PropertyID.Framerate };

        /// <summary>
        /// Writes the value of every writable interface.
        /// </summary>
        public void SaveDeviceState(string filename)
        {
            var root = new XElement("DeviceState", new XAttribute("Name", Name), new XAttribute("Serial", SerialNumber ?? string.Empty));
            foreach (var prop in Properties)
                foreach (var element in prop.Elements)
                    foreach (var itf in element.Interfaces)
                    {
                        if (!itf.Available || itf.ReadOnly)
                            continue;
                        string value = null;
                        if (itf is AbsoluetValueInterface)
                            value = ((AbsoluetValueInterface)itf).Value.ToString("R", CultureInfo.InvariantCulture);
                        else if (itf is RangeInterface)
                            value = ((RangeInterface)itf).Value.ToString(CultureInfo.InvariantCulture);
                        else if (itf is SwitchInterface)
                            value = ((SwitchInterface)itf).Switch.ToString();
                        else if (itf is ListValueInterface)
                            value = ((ListValueInterface)itf).Value;
                        if (value == null)
                            continue;
                        root.Add(new XElement("Interface",
                            new XAttribute("Property", prop.ID), new XAttribute("Element", element.ID), new XAttribute("Interface", itf.ID),
                            new XAttribute("Value", value)));
                    }
            root.Save(filename);
        }

        /// <summary>
        /// Loads what SaveDeviceState wrote. A value refused the first time, e.g. an exposure
        /// while its automatic was still on, is tried once more after all others.
        /// </summary>
        public void LoadDevieState(string filename)
        {
            var entries = XElement.Load(filename).Elements("Interface")
                .Select(x => new
                {
                    Property = (PropertyID)Enum.Parse(typeof(PropertyID), (string)x.Attribute("Property")),
                    Element = (PropertyElementID)Enum.Parse(typeof(PropertyElementID), (string)x.Attribute("Element")),
                    Interface = (PropertyInterfaceID)Enum.Parse(typeof(PropertyInterfaceID), (string)x.Attribute("Interface")),
                    Value = (string)x.Attribute("Value")
                })
                .OrderBy(x => { var i = Array.IndexOf(_loadOrder, x.Property); return i < 0 ? _loadOrder.Length : i; })
                .ToList();
            var refused = entries.Where(x =>
            {
                var itf = FindInterface(x.Property, x.Element, x.Interface);
                return itf != null && !itf.Load(x.Value);
            }).ToList();
            foreach (var x in refused)
                FindInterface(x.Property, x.Element, x.Interface).Load(x.Value);
        }
        #endregion

        #region ImageSourceEventContext
        /// <summary>
        /// Runs on the source's thread: the frame goes through the pipeline into a Buffer, waiting
        /// snaps get it, then the listeners. A Buffer no listener took goes back to the pipeline.
        /// </summary>
        public void OnImageReady(ImageReadyEventArgs e)
        {
            if (_disposed || e.ImageDescriptor == null)
                return;
            var now = DateTime.Now.Ticks;
            var last = _lastFrameTicks;
            _lastFrameTicks = now;
            if (now > last)
                _measuredFramerate = (float)(TimeSpan.TicksPerSecond / (double)(now - last));

            FilterLibNet.Buffer buffer;
            lock (_imageLock)
            {
                if (_disposed)
                    return;
                List<SnapRequest> requests;
                lock (_snapLock)
                {
                    requests = _snapRequests;
                    _snapRequests = new List<SnapRequest>();
                }
                var image = AsSensorImage(e.ImageDescriptor);
                buffer = _pipeline.Process(image);
                if (image != e.ImageDescriptor)
                    image.Dispose();
                e.Buffer = buffer;
                _lastFrame = e.ImageDescriptor;
                KeepImage(buffer);
                foreach (var r in requests)
                    CompleteSnap(r, e.ImageDescriptor);
            }

            ImageReady?.Invoke(this, e);

            if (!e.BufferHandled)
                ReleaseBuffer(buffer);
        }

        public void OnDeviceLost(DeviceLostEventArgs e)
        {
            DeviceLost?.Invoke(this, e);
        }

        public void OnDevicePrepare()
        {
        }

        public void OnDevicePrepared()
        {
        }

        public void OnLiveStart()
        {
            LiveStart?.Invoke(this, EventArgs.Empty);
        }

        public void OnLiveStarted()
        {
            LiveStarted?.Invoke(this, EventArgs.Empty);
        }

        public void OnLiveStop()
        {
            LiveStop?.Invoke(this, EventArgs.Empty);
        }

        public void OnPropertyInvalid(PropertyUpdateEventArgs e)
        {
            PropertyInvalid?.Invoke(this, e);
        }

        public void OnPropertyBeforeChange(PropertyUpdateEventArgs e)
        {
            PropertyBeforeChange?.Invoke(this, e);
        }

        public void OnPropertyChanging(PropertyUpdateEventArgs e)
        {
        }

        public void OnPropertyChanged(PropertyUpdateEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
        #endregion

        public void Dispose()
        {
            if (_disposed)
                return;
            if (LiveVideoRunning)
                Stop();
            else if (_noImageTimer != null)
                _noImageTimer.Dispose();
            _disposed = true;
            CancelAsyncImageSnap();
            if (_source != null)
                _source.Dispose();
            lock (_imageLock)
            {
                if (_lastImage != null)
                    _lastImage.Dispose();
                _lastImage = null;
                _lastFrame = null;
                _pipeline.Dispose();
            }
        }
    }
}
