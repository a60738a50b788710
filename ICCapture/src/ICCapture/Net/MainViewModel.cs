/*
 * Holds the application state behind the capture window: the current camera, the image sequence
 * runner, saved settings and file locations. The constructor publishes itself as Instance, picks
 * the UI language, then loads sequence.xml and config.xml from ProgramPath; Close saves both and
 * releases the camera. SetDevice, CloseDevice and the per-device state files under ProgramPath
 * manage the camera's lifetime, raising DeviceChange before a switch and DeviceChanged after it.
 * Snapped images go through SaveImage or SaveRawImage, which write on new background threads, so
 * the Error event can fire away from the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Util;
using BRARERIX.Image;
using PluginInterface;
using ImageSource;

namespace ICCapture.Net
{
    /// <summary>
    /// Shape of config.xml as written by SaveConfiguration and read by LoadConfiguration; the three
    /// live-view fields become MainViewModel.ImageTransform.
    /// </summary>
    public class AppConfig
    {
        public string DeviceName
        {
            get;set;
        }
        public int LiveViewAngle
        {
            get;set;
        }
        public bool LiveViewVFlip
        {
            get;set;
        }
        public bool LiveViewHFlip
        {
            get;set;
        }
        public System.Drawing.Rectangle FormPositionSize
        {
            get;set;
        }
        public bool Maximized
        {
            get;set;
        }
        public string Language
        {
            get;set;
        }
        public bool WDREnaled
        {
            get;set;
        }
    }

    public class MainViewModel
    {
        /// <summary>
        /// Re-raises the static VideoCaptureDevice.DeviceListChanged event with this model as
        /// sender; the subscription is made in Load.
        /// </summary>
        public event EventHandler<ImageSource.DeviceListChangedEventArgs> DeviceListChanged;
        public event EventHandler DeviceChange;
        public event EventHandler DeviceChanged;

        public event EventHandler<ImageSequenceSnapEventArgs> ImageSequenceSnap;

        public event EventHandler<ErrorEventArgs> Error;
        /// <summary>
        /// Raised synchronously on whichever thread reports the error, which for saves is a
        /// background thread, so UI handlers must marshal back themselves.
        /// </summary>
        protected void OnError(ErrorID id, Exception ex)
        {
            if ( Error != null ) {
                Error(this, new ErrorEventArgs(id, ex));
            }
        }

        protected void OnDeviceChange() {
            if ( DeviceChange != null ) {
                DeviceChange(this, new EventArgs());
            }
        }

        protected void OnDeviceChanged() {
            if ( DeviceChanged != null ) {
                DeviceChanged(this, new EventArgs());
            }
        }

        static string _applicationName = "GARVOTIX Measure";
        private string _version;

        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed model.
        /// </summary>
        public static MainViewModel Instance { get; private set; }
        public static string ApplicationName {
            get {
                return _applicationName;
            }
        }
        public string ProgramName {
            get {
                return ApplicationName;
            }
        }

        /// <summary>
        /// Built once and cached in _CommonApplicationData: the common application data folder,
        /// then a vendor folder, then ProgramName, created if missing. The vendor folder is the
        /// startup path's second-to-last directory unless that name contains x86, Debug or Release,
        /// in which case the built-in default name is kept; for a startup path of
        /// C:\Apps\Vendor\Bin the split gives [C:, Apps, Vendor, Bin] and the vendor folder is
        /// Vendor.
        /// </summary>
        public string CommonApplicationData {
            get {
                if ( string.IsNullOrEmpty(_CommonApplicationData) ) {
                    string brarerixDirName = "Contoso Camera Works";
                    var dirs = Application.StartupPath.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                    if ( dirs.Length > 1 ) {
                        var lastDir = dirs[dirs.Length - 2];
                        if ( !lastDir.Contains("x86") && !lastDir.Contains("Debug") && !lastDir.Contains("Release") ) {
                            brarerixDirName = lastDir;
                        }
                    }
                    _CommonApplicationData = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    _CommonApplicationData = Path.Combine(_CommonApplicationData, brarerixDirName);
                    _CommonApplicationData = Path.Combine(_CommonApplicationData, ProgramName);
                    if ( !Directory.Exists(_CommonApplicationData) ) {
                        Directory.CreateDirectory(_CommonApplicationData);
                    }
                }

                return _CommonApplicationData;
            }
        }

        public ImageSequenceProces ImageSequenceProces
        {
            get;
            private set;
        }

        public string DeviceName
        {
            get;
            private set;
        }

        public VideoCaptureDevice Device
        {
            get;
            private set;
        }

        public string SelectedLanguage
        {
            get; set;
        }

        public SequenceSettings SequenceSettings
        {
            get;
            private set;
        }

        public Transform ImageTransform
        {
            get;
            set;
        } = new Transform();

        public bool WdrEnabled
        {
            get; set;
        }

        /// <summary>
        /// Lens details copied into every DNG written by SaveRawImage, starting from these
        /// defaults.
        /// </summary>
        public class ExifInfo
        {
            public string LensMake { get; set; } = "Unknown";
            public string LensModel { get; set; } = "Unknown";
            public string LensSerialNumber { get; set; } = "Unknown";
            public double LensAperture { get; set; } = 4.0;
            public double FocalLength { get; set; } = 10.0;
        }
        public string _CommonApplicationData = string.Empty;
        private string _selectedLanguage = string.Empty;
        private ExifInfo _ExifInfo = new ExifInfo();

        /// <summary>
        /// Order matters: the UI culture is chosen first and Load may then replace it with the
        /// language saved in config.xml. Logging failures are swallowed so a missing log location
        /// does not stop construction.
        /// </summary>
        public MainViewModel()
        {
            ImageSource.VideoCaptureDevice.AppName = ApplicationName;

            Instance = this;
            SetLanguage(System.Threading.Thread.CurrentThread.CurrentUICulture);
            Load();

            try {
            Log.Init(ProgramPath);
            Log.WriteLine(ApplicationName + " " + Version);
            }catch {
            }
        }

        /// <summary>
        /// Read once from the executing assembly's file version resource and cached in _version.
        /// </summary>
        public string Version
        {
            get {
                if ( string.IsNullOrEmpty(_version) ) {
                    var asm = Assembly.GetExecutingAssembly();
                    _version = FileVersionInfo.GetVersionInfo(asm.Location).ProductVersion.ToString();
                }
                return _version;
            }
        }

        public void SetLanguage(string lang)
        {
            SetLanguage(new System.Globalization.CultureInfo(lang));
        }

        public void SetLanguage(System.Globalization.CultureInfo cultureInfo)
        {
            SelectedLanguage = cultureInfo.Name;
            LocalizationManager.SelectLanguage(SelectedLanguage);
        }

        /// <summary>
        /// Subscribes to the static device list event and then reads the saved settings; each call
        /// adds another subscription.
        /// </summary>
        public void Load()
        {
            VideoCaptureDevice.DeviceListChanged += VideoCaptureDevice_DeviceListChanged;
            LoadConfiguration();
        }

        private void VideoCaptureDevice_DeviceListChanged(object sender, DeviceListChangedEventArgs e)
        {
            if ( DeviceListChanged != null ) {
                DeviceListChanged(this, e);
            }
        }

        public void Close()
        {
            // Configuration is saved first because SaveConfiguration records Device.UniqueName,
            // and CloseDevice sets Device to null; in the other order config.xml would not be
            // written.
            SaveConfiguration();
            CloseDevice();
        }

        /// <summary>
        /// Looks next to the executable for any .chm file and otherwise falls back to a relative
        /// documentation folder. The help file for LocalizationManager.SelectedLanguage wins over
        /// the English one; with neither present a FileNotFoundException reaches the caller.
        /// </summary>
        public void ShowHelp()
        {
            var exePath = Application.StartupPath;
            if ( !Directory.GetFiles(exePath).Any((f) => Path.GetExtension(f) == ".chm") ) {
                exePath = @"..\..\..\doc\barcode_net\";
            }
            var enHelpFile = Path.Combine(exePath, "IC Measure 1.0 Help en-US.chm");
            var langHelpFile = Path.Combine(exePath, string.Format("GARVOTIX Measure Help {0}.chm", Util.LocalizationManager.SelectedLanguage));
            if ( File.Exists(langHelpFile) ) {
                Process.Start(langHelpFile);
            }
            else if ( File.Exists(enHelpFile) ) {
                Process.Start(enHelpFile);
            }
            else {
                throw new FileNotFoundException();
            }
        }

        public void StartImageSequence()
        {
            if ( ImageSequenceProces != null ) {
                ImageSequenceProces.Start(true);
            }
        }

        public void StopImageSequence()
        {
            if ( ImageSequenceProces != null ) {
                ImageSequenceProces.Stop();
            }
        }

        public void SnapImageSequence()
        {
            if ( ImageSequenceProces != null ) {
                ImageSequenceProces.Snap();
            }
        }

        /// <summary>
        /// Rebuilds the sequence runner from the current SequenceSettings and Device. An existing
        /// runner is stopped and reused, restarting only if it was running, while the first call
        /// creates it and attaches the snap handler, so the handler is attached just once.
        /// </summary>
        public void ResetImageSequence()
        {
            var isRunning = false;
            if ( ImageSequenceProces != null ) {
                isRunning = ImageSequenceProces.IsRunning;
                ImageSequenceProces.Stop();
            }
            else {
                ImageSequenceProces = new ImageSequenceProces();
                ImageSequenceProces.ImageSnaped += (s, e) => {
                    var success = false;
                    // Extensions containing dng take the raw path: the device snaps into its
                    // active buffer and SaveRawImage writes that buffer; other extensions get a
                    // bitmap that is rotated and flipped by the view's transform and saved with
                    // overlays.
                    if ( Path.GetExtension(e.Filename).ToLower().Contains("dng") ) {
                        Device.SnapImage(false,true);
                        var img = Device.ImageActiveBuffer;
                        if ( img != null ) {
                            SaveRawImage(img, e.Filename);
                            success = true;
                        }
                    }
                    else {
                        using ( var bmp = Device.SnapImage(true) ) {
                            if ( bmp != null ) {
                                var transform = MainViewController.Instance.View.Transform;
                                var rotated = ImageUtil.TransformBitmap(bmp, transform.Angle, transform.VFlip, transform.HFlip);
                                SaveImage(rotated, e.Filename, true);
                                success = true;
                            }
                        }
                    }
                    // Success means the snap produced an image and its save was started on a
                    // background thread, not that the file is already written.
                    if ( success ) {
                        if ( ImageSequenceSnap != null ) {
                            ImageSequenceSnap(this, e);
                        }
                    }
                };
            }
            // Init runs on every reset, so a changed device or changed settings take effect on the
            // next run.
            ImageSequenceProces.Init(SequenceSettings, Device);
            if ( isRunning ) {
                ImageSequenceProces.Start(false);
            }
        }

        /// <summary>
        /// Each enabled plugin that has an overlay draws onto the same bitmap in turn. Any failure
        /// is rethrown as a new exception carrying only the localized message.
        /// </summary>
        public void RenderOverlay(ref Bitmap image)
        {
            try {
                foreach ( var plugin in PluginInterface.PluginManager.EnabledPlugins ) {
                    if ( plugin.HasOverlay ) {
                        plugin.RenderOverlay(image);
                    }
                }
            }
            catch {
                throw new Exception(Localization.String_FailedToRenderOverlay);
            }
        }

        System.Threading.SynchronizationContext _syncCtx;

        /// <summary>
        /// TaskScheduler.FromCurrentSynchronizationContext throws when the thread has no context,
        /// so a plain SynchronizationContext is installed; it replaces whatever context the thread
        /// had, and continuations scheduled through it run on the thread pool.
        /// </summary>
        public void CreateSyncContext()
        {
            if ( _syncCtx == null ) {
                _syncCtx = new System.Threading.SynchronizationContext();
            }
            if ( System.Threading.SynchronizationContext.Current != _syncCtx ) {
                System.Threading.SynchronizationContext.SetSynchronizationContext(_syncCtx);
            }
        }

        /// <summary>
        /// Saves the snapped bitmap with overlays and disposes it after writing.
        /// </summary>
        public void SaveImageFromSnapTask(string filename, Task<Bitmap> task)
        {
            SaveImageFromSnapTask(task, new Action<Bitmap>(
             (img) => {
                 SaveImage(img, filename, true);
             }));
        }

        /// <summary>
        /// The continuation runs continueWithAction before looking at the outcome, so it runs for
        /// failed snaps too; a fault is reported as SnapError and the save is skipped, otherwise
        /// the result goes to saveImg. A null task schedules nothing.
        /// </summary>
        public void SaveImageFromSnapTask(Task<Bitmap> task, Action<Bitmap> saveImg, Action continueWithAction = null)
        {
            CreateSyncContext();

            if ( task != null ) {
                task.ContinueWith((t) => {
                    if ( continueWithAction != null ) {
                        continueWithAction();
                    }
                    if ( t.IsFaulted ) {
                        OnError(ErrorID.SnapError, t.Exception);
                        return;
                    }

                    if ( t.IsCompleted ) {
                        saveImg(t.Result);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Writes a Bayer raw image as DNG. Metadata is gathered on the calling thread; the pixel
        /// data is locked and written by save_dng on a new thread, which also disposes desc, so the
        /// caller hands over ownership of the descriptor. A non-Bayer type or a failure while
        /// gathering metadata is reported through Error as DNGFormatError.
        /// </summary>
        unsafe public void SaveRawImage(ImageDescriptor desc, string filename)
        {
            try {

                if ( desc.Type != ImageType.BayerRggb && desc.Type != ImageType.BayerRggb16 ) {
                    throw new System.FormatException("DNG requires a raw image format.");
                }

                var info = new DNGUtil.DNGInfo();

                var exposure = Device.FindInterface<AbsoluetValueInterface>(PropertyID.Exposure, PropertyElementID.Value);

                if ( exposure != null ) {
                    info.ExposureTime = exposure.Value;
                }

                var gain = Device.FindInterface<AbsoluetValueInterface>(PropertyID.Gain, PropertyElementID.Value);

                if ( gain != null ) {
                    // Gain is scaled linearly so that 6.0 maps to ISO 400: a gain of 12.0 gives
                    // 400 * 2 = 800, truncated to an int.
                    info.ISO = (int)(400.0 * (gain.Value / 6.0));
                }

                info.LensAperture = _ExifInfo.LensAperture;
                info.FocalLength = _ExifInfo.FocalLength;
                info.CameraMake = "Contoso Camera Works";
                info.CameraModel = Device.Name;
                info.CameraSerialNumber = Device.SerialNumber;
                info.Software = ApplicationName + " " + Version;
                info.LensMake = _ExifInfo.LensMake;
                info.LensModel = _ExifInfo.LensModel;
                info.LensSerialNumber = _ExifInfo.LensSerialNumber;

                // info.Ptr points into the locked buffer, which is only valid inside the using
                // block, so save_dng has to finish before imgdata is disposed.
                new Thread(new ThreadStart(() => {
                    using ( var imgdata = desc.GetImageData(ImageLockMode.ReadOnly, false) ) {
                        info.Ptr = (void*)imgdata.Ptr;
                        info.Width = imgdata.Width;
                        info.Height = imgdata.Height;
                        info.Type = (int)imgdata.Type;
                        info.BitDepth = ColorInfo.GetBitsPerPixel(imgdata.Type) / 3;

                        // For Bayer data the full bit count per pixel replaces the per-channel
                        // value, and the device's Bayer order is mapped to the integer code the
                        // native writer takes, with any order not listed falling back to 4.
                        if ( imgdata.Type == ImageType.BayerRggb16 || imgdata.Type == ImageType.BayerRggb ) {
                            info.BitDepth = ColorInfo.GetBitsPerPixel(imgdata.Type);
                            info.BayerType = Device.BayerFormat == BayerFormat.BGGR ? 1 :
                                Device.BayerFormat == BayerFormat.GBRG ? 3 :
                                Device.BayerFormat == BayerFormat.GRBG ? 4 :
                                Device.BayerFormat == BayerFormat.RGGB ? 2 : 4;
                        }

                        DNGUtil.NativeMethods.save_dng(filename, info._Data);
                    }
                    desc.Dispose();
                })).Start();
            }
            catch ( Exception e ) {
                OnError(ErrorID.DNGFormatError, e);
            }
        }

        /// <summary>
        /// Overlays are drawn on the calling thread before the save thread starts, so a
        /// RenderOverlay failure reaches the caller. The file is written on a new thread using
        /// SequenceSettings.JpegQuality; I/O and unknown format errors are logged and raised as
        /// Error events from that thread, other exceptions are only logged.
        /// </summary>
        public void SaveImage(Bitmap image, string filename, bool disposeImg = true)
        {
            RenderOverlay(ref image);

            new Thread(
                new ThreadStart(() =>
                        {
                            try {
                                ImageUtil.SaveImage(image, filename, SequenceSettings.JpegQuality);
                                // The bitmap is disposed only after a successful write, and only
                                // when disposeImg is set.
                                if ( disposeImg ) {
                                    image.Dispose();
                                }
                            }
                            catch ( IOException e ) {
                                Log.WriteException(e);
                                OnError(ErrorID.IOError, e);
                            }
                            catch ( UnknownImageFormatException e ) {
                                Log.WriteException(e);
                                OnError(ErrorID.UnknownImageFormat, e);
                            }
                            catch ( Exception e ) {
                                Log.WriteException(e);
                            }
                        })).Start();
        }

        /// <summary>
        /// Both lists are fresh copies, so callers may change them without affecting the device
        /// enumeration.
        /// </summary>
        public List<string> DeviceList {
            get {
                return VideoCaptureDevice.Devices.ToList();
            }
        }

        public List<string> UniqueDeviceList {
            get {
                return VideoCaptureDevice.UniqueDeviceList.ToList();
            }
        }

        /// <summary>
        /// Does nothing without a valid device or when live video already runs; a paused device is
        /// unpaused before Start.
        /// </summary>
        public void StartLive()
        {
            if ( Device != null && Device.DeviceValid ) {
                if ( !Device.LiveVideoRunning ) {
                    if ( Device.Pause ) {
                        Device.Pause = false;
                    }
                    Device.Start();
                }
            }
        }

        /// <summary>
        /// Each value is applied only if the device supports that setting. The frame rate is set
        /// last, after the format, since the rate list depends on the selected format (VideoFormat
        /// sets a format and then reads Device.Framerates).
        /// </summary>
        public void UpdateDeviceSettings(string fmt, string fps, string videoNorm, string inputChannel)
        {
            if ( Device != null && Device.DeviceValid ) {
                if ( Device.VideoNormAvailable )
                    Device.VideoNorm = videoNorm;

                if ( Device.VideoFormatsAvailable )
                    Device.VideoFormat = fmt;

                if ( Device.InputChannelAvailable )
                    Device.InputChannel = inputChannel;

                if ( Device.FramerateAvailable )
                    Device.Framerate = fps;
            }
        }

        public void StopLive()
        {
            if ( Device != null && Device.DeviceValid ) {
                if ( Device.LiveVideoRunning ) {
                    Device.Stop();
                }
            }
        }

        /// <summary>
        /// Does nothing when the camera has no WDR switch; SetToneMappingEnable follows the same
        /// pattern for tone mapping.
        /// </summary>
        public void SetCameraWdrEnable(bool enable)
        {
            if ( Device != null && Device.DeviceValid ) {
                var switchp = Device.FindInterface(PropertyID.WDR, PropertyElementID.Value, PropertyInterfaceID.Switch) as SwitchInterface;

                if ( switchp != null ) {
                    switchp.Switch = enable;
                }
            }
        }

        public void SetToneMappingEnable(bool enable)
        {
            if ( Device != null && Device.DeviceValid ) {
                var switchp = Device.FindInterface(PropertyID.ToneMapping, PropertyElementID.Value, PropertyInterfaceID.Switch) as SwitchInterface;

                if ( switchp != null ) {
                    switchp.Switch = enable;
                }
            }
        }

        /// <summary>
        /// The image sequence is stopped before the camera, and device state is saved while the
        /// device is still valid. DeviceChanged is raised only when a device was actually released.
        /// </summary>
        public void CloseDevice()
        {
            StopImageSequence();

            if ( Device != null ) {
                if ( Device.DeviceValid ) {
                    if ( Device.LiveVideoRunning ) {
                        Device.Stop();
                    }

                    SaveDeviceState();
                }
                Device.Dispose();
                Device = null;
                OnDeviceChanged();
            }
        }

        /// <summary>
        /// Resolution names tried in this order by VideoFormat; the earliest entry that appears in
        /// a usable format name decides the result.
        /// </summary>
        static string[] common_formats = new string[] { "2560x2048",
                            "2592x1944" ,
                            "2560x1600" ,
                            "2048x1536" ,
                            "1920x1200" ,
                            "1920x1080" ,
                            "1280x720",
                            "1600x1200" ,
                            "1280x1024" ,
                            "1280x720" ,
                            "1200x800" ,
                            "1024x768" ,
                            "800x600" ,
                            "854x450" ,
                            "800x480" ,
                            "720x480" ,
                            "768x567" ,
                            "640x480" ,
                            "320x240",
                            "320x200"};

        /// <summary>
        /// Picks a default format for the current device. Candidates are formats whose names
        /// contain one of the listed color formats, kept only if setting them on the device offers
        /// a frame rate above 1, so reading this property changes Device.VideoFormat as a side
        /// effect. The result is the first candidate whose name contains the earliest matching
        /// entry of common_formats, or null if none match.
        /// </summary>
        VideoFormat VideoFormat {
            get {
                VideoFormatProperty vnp = Device.Properties.FirstOrDefault((p) => p.ID == PropertyID.VideoFormat) as VideoFormatProperty;
                var lst = vnp.Formats.ToList();

                // Sorts largest pixel area first: for 1920x1080 against 640x480 the comparison
                // gives (2073600 - 307200) * -1, a negative number, so 1920x1080 comes first.
                lst.Sort((a, b) => {
                    return ((a.Width * a.Height) - (b.Width * b.Height)) * -1;
                });

                {
                    var videoformats = new string[] { "RGB32", "RGB24", "UYVY", "YUY2", "BY8", "Y800" }
                        .SelectMany((fmt) => lst.Where((f) => f.Name.Contains(fmt)))
                        .Where((fmt) => fmt != null)
                        .Where((fmt) => {
                            Device.VideoFormat = fmt.Name;
                            return Device.Framerates.Select((s) => float.Parse(s)).Max() > 1.0f;
                        }).ToList();

                    var ret = common_formats
                        .SelectMany((fmt) => videoformats.Where((f) => f.Name.Contains(fmt)))
                        .Where((fmt) => fmt != null)
                        .Select((fmt) => fmt).ToList().FirstOrDefault();
                    return ret;
                }
            }
        }

        /// <summary>
        /// Restores the device's default properties when no saved state can be used.
        /// </summary>
        private void PrepareDevice()
        {
            if ( Device.Properties != null && Device.Properties.Count() > 0 ) {
                Device.ResetProperties();
            }
        }

        /// <summary>
        /// State files are named from the device's ToString and serial number in ProgramPath,
        /// matching SaveDeviceState. Returns true only when a file was found and loaded; otherwise
        /// properties are reset and false is returned.
        /// </summary>
        public bool LoadDeviceState()
        {
            try {
                var filename = Path.Combine(ProgramPath, this.Device.ToString() + "_" + Device.SerialNumber + ".xml");
                if ( File.Exists(filename) ) {
                    Device.LoadDevieState(filename);
                }
                else {
                    PrepareDevice();
                    return false;
                }
                return true;
            }
            catch {
                PrepareDevice();
                return false;
            }
        }

        /// <summary>
        /// Returns the highest listed rate whose data rate, width * height * bits per pixel * fps /
        /// 1024 / 1024, is at most 2048. For 1920x1080 at 24 bits, 60 fps gives about 2848 and is
        /// skipped, while 30 fps gives about 1424 and is returned. If no rate fits or parsing
        /// fails, the first rate as listed by the device is returned.
        /// </summary>
        string GetAutoFramerate(int width, int height, int bitsPerPixel)
        {
            try {
                var numPixels = Device.Framerates.ToList().Select((fps) => float.Parse(fps));
                var fpsList = numPixels.ToList();

                // Sorting ascending and then reversing leaves the list in descending order, so
                // faster rates are tried first.
                fpsList.Sort();
                if ( fpsList[0] < fpsList[fpsList.Count - 1] ) {
                    fpsList.Reverse();
                }

                foreach ( var n in fpsList ) {
                    if ( (width * height * bitsPerPixel * n) / 1024.0f / 1024.0f <= (1024 * 2)) {
                        return n.ToString();
                    }
                }
            }
            catch {
            }

            var fps = Device.Framerates.ToList();
            return fps[0];
        }

        public string GetAutoFramerate()
        {
            return GetAutoFramerate(VideoFormat);
        }

        public string GetAutoFramerate(VideoFormat videoformat)
        {
            // With no matching format there is no data rate to check, so the first listed rate is
            // returned, as when no rate fits.
            if ( videoformat == null ) {
                return Device.Framerates.First();
            }
            return GetAutoFramerate(videoformat.Width, videoformat.Height, videoformat.BitsPerPixel);
        }

        public void SaveDeviceState()
        {
            try {
                Device.SaveDeviceState(Path.Combine(ProgramPath, this.Device.ToString() + "_" + Device.SerialNumber + ".xml"));
            }
            catch ( IOException e ) {
                Log.WriteException(e);
            }
            catch ( Exception e ) {
                Log.WriteException(e);
            }
        }

        /// <summary>
        /// Selecting the already open device by name does nothing. Otherwise DeviceChange is raised
        /// before the old device is stopped, saved and disposed, and DeviceChanged after the new
        /// device is created; the new device's saved state is not loaded here.
        /// </summary>
        public void SetDevice(string name) {
            if ( Device != null ) {
                if ( Device.DeviceValid && Device.Name == name ) {
                    return;
                }

                OnDeviceChange();
                if ( Device.DeviceValid ) {
                    if ( Device.LiveVideoRunning ) {
                        Device.Stop();
                    }

                    SaveDeviceState();
                }
                Device.Dispose();
                Device = null;
            }
            else {
                OnDeviceChange();
            }

            Device = new ImageSource.VideoCaptureDevice(name);
            OnDeviceChanged();
        }

        static string _programPath = string.Empty;
        static string _tempPath = string.Empty;

        /// <summary>
        /// Cached in a static field for the process. A first command-line argument names the folder
        /// under the roaming application data folder, otherwise the application name is used, so
        /// different arguments give separate settings and device state folders.
        /// </summary>
        public string ProgramPath {
            get {
                if ( _programPath == string.Empty ) {
                    string[] args = Environment.GetCommandLineArgs();
                    if ( args.Length > 1 ) {
                        _programPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), args[1]);
                    }
                    else {
                        _programPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ApplicationName);
                    }
                    if ( !Directory.Exists(_programPath) ) {
                        Directory.CreateDirectory(_programPath);
                    }
                }
                return _programPath;
            }
        }

        /// <summary>
        /// Resolves to a temp subfolder under a folder named after the application in the user's
        /// temp directory, created on first use.
        /// </summary>
        public string TempPath {
            get {
                if ( _tempPath == string.Empty ) {
                    _tempPath = Path.Combine(Path.GetTempPath(),
                           ApplicationName + "\\temp");

                    if ( !Directory.Exists(_tempPath) ) {
                        Directory.CreateDirectory(_tempPath);
                    }
                }

                return _tempPath;
            }
        }

        /// <summary>
        /// sequence.xml is accepted only with version 1.3; a missing, unreadable or other-version
        /// file is replaced by default settings with index, time stamp and measure attributes, each
        /// initialized before being added. These defaults are written out by SaveConfiguration on
        /// Close.
        /// </summary>
        private void LoadConfiguration()
        {
            // sequence
            try {
                SequenceSettings = Serialization.DeserializeFromXML(typeof(SequenceSettings), Path.Combine(ProgramPath, "sequence.xml")) as SequenceSettings;

                if ( SequenceSettings.Version != "1.3" ) {
                    throw new Exception("Invalid sequence settings file version.");
                }
            }
            catch ( Exception e ) {
                Log.WriteLine("Error in Model::LoadConfiguration(): Faield to load sequence.xml... ");
                Log.WriteException(e);

                SequenceSettings = new SequenceSettings();
                SequenceSettings.Version = "1.3";
                var iattr = new SequenceSettingsIndexAttribute();
                iattr.Init();
                SequenceSettings.Attributes.Add(iattr);
                var t = new SequenceSettingsTimeStampAttribute();
                t.Init();
                SequenceSettings.Attributes.Add(t);
                var mattr = new SequenceSettingsMeasureAttribute();
                mattr.Init();
                SequenceSettings.Attributes.Add(mattr);
            }

            // application config
            try {

                // If config.xml fails to load, the transform keeps its default (no rotation or
                // flip).
                var config = Serialization.DeserializeFromXML(typeof(AppConfig), Path.Combine(ProgramPath, _configFilename)) as AppConfig;
                DeviceName = config.DeviceName;
                ImageTransform = new Transform {
                    Angle = config.LiveViewAngle,
                    VFlip = config.LiveViewVFlip,
                    HFlip = config.LiveViewHFlip
                };

                FormPositionSize = config.FormPositionSize;
                Maximized = config.Maximized;

                WdrEnabled = config.WDREnaled;

                // Applied after the UI culture chosen in the constructor, so a saved language
                // overrides it.
                SetLanguage(config.Language);
            }
            catch ( Exception e ) {
                Log.WriteLine("Error in Model::LoadConfiguration(): Faield to load config file...");
                Log.WriteException(e);
            }
        }

        public Rectangle FormPositionSize
        {
            get;set;
        }

        public bool Maximized
        {
            get;set;
        }

        static string _configFilename = "config.xml";
        /// <summary>
        /// sequence.xml is always written; config.xml only when a device with a unique name is
        /// open, so closing with no device leaves the previous config.xml as it was.
        /// </summary>
        private void SaveConfiguration()
        {
            Serialization.SerializeToXML(SequenceSettings.GetType(), SequenceSettings, Path.Combine(ProgramPath, "sequence.xml"));

            try {
                if ( Device != null && !string.IsNullOrEmpty(Device.UniqueName) ) {
                    var config = new AppConfig();

                    // The unique name is stored, and LoadConfiguration reads it back into
                    // DeviceName on the next start.
                    config.DeviceName = Device.UniqueName;
                    config.LiveViewAngle = (int)ImageTransform.Angle;
                    config.LiveViewHFlip = ImageTransform.HFlip;
                    config.LiveViewVFlip = ImageTransform.VFlip;
                    config.FormPositionSize = FormPositionSize;
                    config.Maximized = Maximized;
                    config.WDREnaled = WdrEnabled;
                    config.Language = SelectedLanguage;

                    Serialization.SerializeToXML(config.GetType(), config, Path.Combine(ProgramPath, _configFilename));
                }
            }catch {

            }
        }
    }
}
