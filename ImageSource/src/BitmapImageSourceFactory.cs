/*
 * Wraps a chosen image file as a live source: the factory takes a path or shows a file dialog
 * built from the installed GDI+ encoders, and BitmapImageSource loads the file once and re-raises
 * it as a frame through its event context every 100 ms once StartLive is called. The dialog's last
 * folder and filter index sit in static fields, so every factory in the process shares them.
 * BayerPatternInfo picks a Bayer layout by sensor type, then device name, then numeric ID.
 * ICBinningSkippingProperty lists the binning and skipping factors found in the device's video
 * formats as strings. Setting one stops live video if it reports running, rescales the current
 * video format and restarts live. Constructing its list interface runs Update, which resets the
 * value to the disabled entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using BRARERIX.Image;
using System.Drawing;
using System.Threading;

namespace ImageSource
{
    /// <summary>
    /// Offers a single source name and builds a BitmapImageSource from either an existing path or
    /// the file a user picks in a dialog.
    /// </summary>
    public class BitmapImageSourceFactory : ImageSourceFactory
    {
        public event EventHandler<DeviceListChangedEventArgs> DeviceListChnaged;

        /// <summary>
        /// The localized text serves both as the one entry of Sources and as the dialog title.
        /// </summary>
        private string _deviceName = string.Empty;
        /// <summary>
        /// Public and static, so the remembered folder is shared by every factory and can be set
        /// from outside.
        /// </summary>
        public static string _lastDirectory = string.Empty;
        public static int _lastFilterIndex = 0;
        public BitmapImageSourceFactory()
        {

            // Resource is one shared setting, so it is pointed at this assembly's resources before
            // the lookup; the binning list's Update sets it the same way.
            Util.LocalizationManager.Resource = Localization.ResourceManager;
            _deviceName = Util.LocalizationManager.GetString("Import_Image");
        }

        /// <summary>
        /// A file has no serial number, so every name gives an empty string.
        /// </summary>
        public string GetDeviceSerialNumber(string name)
        {
            return string.Empty;
        }

        /// <summary>
        /// Raises the event with empty arguments only when at least one handler is attached.
        /// </summary>
        protected void OnDeviceListChanged()
        {
            if (DeviceListChnaged != null) { DeviceListChnaged(this, new DeviceListChangedEventArgs()); }
        }

        /// <summary>
        /// Builds "Description (patterns)|patterns" pairs joined by '|', as the file dialog
        /// expects; a codec named "Built-in JPEG Codec" turns into a "JPEG Files" entry.
        /// </summary>
        public string FileFilter
        {
            get
            {
                // cbSep stays empty for the first entry, so the result never starts with '|'.
                string filter = string.Empty;
                // The formats offered come from the encoder list, not the decoder list.
                var encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
                System.Drawing.Imaging.ImageCodecInfo encoder;
                string cbSep = string.Empty;
                string allFiles = string.Empty;
                for (int i = 0; i < encoders.Length; i++)
                {
                    encoder = encoders[i];
                    // Substring(8) drops the first eight characters of each codec name and "Codec"
                    // becomes "Files"; this throws if a codec name is shorter than eight
                    // characters.
                    string codecName = encoder.CodecName.Substring(8).Replace("Codec", "Files").Trim();
                    // The encoders name upper-case extensions; the lower-case patterns are added for
                    // file dialogs that match case-sensitively.
                    filter = string.Format("{0}{1}{2} ({3})|{3};{4}", filter, cbSep, codecName, encoder.FilenameExtension, encoder.FilenameExtension.ToLowerInvariant());
                    // Each extension list gets a trailing ';', so in the final entry the
                    // lower-case copy can follow the upper-case list with no separator.
                    allFiles += encoder.FilenameExtension + ";";
                    cbSep = "|";
                }
                // The last entry joins every encoder extension, so it is the "All Documents"
                // choice.
                filter = string.Format("{0}{1}{2} ({3})|{3}{4}", filter, cbSep, "All Documents", allFiles, allFiles.ToLowerInvariant());
                return filter;
            }
        }

        /// <summary>
        /// An existing path opens directly. Anything else shows a file dialog, and cancelling it
        /// throws, so callers must handle that exception.
        /// </summary>
        public ImageSource CreateSource(string name, ImageSourceEventContext context)
        {
            // When name is the Sources entry rather than a path, File.Exists is normally false and
            // the dialog is shown.
            if (System.IO.File.Exists(name))
            {
                return new BitmapImageSource(name, context);                
            }

            var dlg = new System.Windows.Forms.OpenFileDialog();
            // Several files may be selected, but only FileName, the first selection, is opened
            // below.
            dlg.Multiselect = true;
            dlg.DefaultExt = "jpg";
            dlg.Filter = FileFilter;
            // Restores the filter the user chose last time in this process.
            dlg.FilterIndex = _lastFilterIndex;
            dlg.AddExtension = true;
            // A remembered folder that has since been deleted falls back to the user's documents
            // folder.
            if (!string.IsNullOrEmpty(_lastDirectory) && System.IO.Directory.Exists(_lastDirectory))
            {
                dlg.InitialDirectory = _lastDirectory;
            }
            else
            {
                dlg.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
            // RestoreDirectory resets the process working directory after the dialog closes; the
            // chosen folder is kept separately in _lastDirectory.
            dlg.RestoreDirectory = true;

            dlg.Title = _deviceName;

            // ShowDialog is modal and, like any Windows Forms dialog, needs an STA thread.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Filter index and folder are static and are kept for the next dialog in this
                // process.
                _lastFilterIndex = dlg.FilterIndex;
                // Stores the folder of the chosen file, not the file itself.
                _lastDirectory = System.IO.Path.GetDirectoryName(dlg.FileName);
                // The constructor loads the file, so an unreadable image throws from here instead
                // of returning a source.
                return new BitmapImageSource(dlg.FileName, context);
            }
            throw new Exception();
        }

        /// <summary>
        /// One fixed entry, the localized title; passing it back to CreateSource opens the dialog.
        /// </summary>
        public IEnumerable<string> Sources
        {
            get
            {
                return new List<string>() { _deviceName };
            }
        }
    }

    /// <summary>
    /// Serves one still image as live video: the file is decoded once, described as an RGB32 format
    /// at 10 frames per second, and the same image is raised on each timer tick while live.
    /// </summary>
    public class BitmapImageSource : ImageSource, IDisposable
    {
        /// <summary>
        /// Receives the prepare, live start and stop and image-ready notifications for this source.
        /// </summary>
        private ImageSourceEventContext _eventContext;
        /// <summary>
        /// Null after Dispose; DeviceValid and Size depend on it.
        /// </summary>
        private ImageDescriptor _img;
        System.Threading.Timer timer;

        public BayerFormat BayerFormat { get; private set; }
        public bool AutoWDR { get; set; }
        /// <summary>
        /// Filled by the constructor with a video format and a frame rate entry.
        /// </summary>
        public List<Property> PropertyList { get; private set; } = new List<Property>();

        /// <summary>
        /// These flags are written by callers and read on the timer thread, hence volatile.
        /// </summary>
        private volatile bool _disposed = false;
        private volatile bool _pause = false;
        private volatile bool _running = false;

        private string _filename = string.Empty;
        /// <summary>
        /// Guards the timer callback against Dispose; both take this lock.
        /// </summary>
        private object _lockObj = new object();

        /// <summary>
        /// One-shot timer callback that re-arms itself every 100 ms. This gives a steady stream of
        /// the same still image while live and not paused. The lock and the disposed check keep it
        /// from touching the image or timer after Dispose.
        /// </summary>
        private void ImageReadyEvent(object s)
        {
            lock (_lockObj)
            {
                if (_disposed == false)
                {
                    if (_running && !_pause)
                    {
                        // The event is raised on a thread-pool thread while the lock is held, so a
                        // slow handler delays both Dispose and the next tick.
                        _eventContext.OnImageReady(new ImageReadyEventArgs(_img));
                    }
                    // Re-arming only after the event returns keeps ticks from overlapping; the
                    // next one comes 100 ms after this one finishes.
                    timer.Change(100, Timeout.Infinite);
                }   

            }

        }

        /// <summary>
        /// The context is told prepare before loading and prepared after the properties exist; if
        /// loading throws, the prepared call is never made.
        /// </summary>
        public BitmapImageSource(string name, ImageSourceEventContext eventContext)
        {
            _eventContext = eventContext;
            _eventContext.OnDevicePrepare();
            _filename = name;
            // The Bitmap constructor throws for a missing or undecodable file, which ends
            // construction here.
            _img = new ImageDescriptor(new Bitmap(name));
            // The still image is presented as a fixed RGB32 format of its own size at 10 frames
            // per second.
            PropertyList.Add(new VirtualVideoformatProperty("RGB32", _img.Width, _img.Height));
            // 10 frames per second matches the 100 ms timer interval.
            PropertyList.Add(new VirtualFramerateProperty(10));

            _eventContext.OnDevicePrepared();
            // A timer built with only a callback does not fire until Change gives it a due time.
            timer = new System.Threading.Timer(ImageReadyEvent);
            // The timer starts firing at once, but frames are only raised after StartLive sets
            // _running.
            timer.Change(100, Timeout.Infinite);
        }

        /// <summary>
        /// Pausing leaves the timer ticking but skips raising frames.
        /// </summary>
        public bool LivePause
        {
            get
            {
                return _pause;
            }
            set
            {
                _pause = value;
            }
        }

        /// <summary>
        /// Writes each EXIF property item's index, hex ID, type, length and value bytes to the
        /// console.
        /// </summary>
        void ReadExifData(System.Drawing.Image image)
        {
            System.Drawing.Imaging.PropertyItem[] propItems = image.PropertyItems;
            int x = 0;
            foreach (System.Drawing.Imaging.PropertyItem curPropItem in propItems)
            {
                Console.WriteLine("Property Item " + x.ToString());
                Console.WriteLine("   iD: 0x" + curPropItem.Id.ToString("x"));
                Console.WriteLine("   type: " + curPropItem.Type.ToString());
                Console.WriteLine("   length: " + curPropItem.Len.ToString() + " bytes");
                // propItems[x] is the same item as curPropItem because x counts the loop passes;
                // BitConverter writes the bytes as dash-separated hex pairs.
                Console.WriteLine("   Data:" + BitConverter.ToString(propItems[x].Value));
                x++;
            }
            return;
        }

        public IEnumerable<Property> Properties
        {
            get { return PropertyList; }
        }

        /// <summary>
        /// Turns false once Dispose has released the image.
        /// </summary>
        public bool DeviceValid
        {
            get
            {
                return (_img != null);
            }
        }

        public bool LiveVideoRunning
        {
            get
            {
                // Always reports running, so callers that stop and restart live around a change
                // will always do so for this source.
                return true;
            }
        }
        /// <summary>
        /// The context is notified before _running is set, so the first frame follows the
        /// live-start notification, within about 100 ms.
        /// </summary>
        public void StartLive()
        {
            _eventContext.OnLiveStart();
            _running = true;
        }

        public void StopLive()
        {

            // Cleared before the stop notification; a tick already past its check can still
            // deliver one more frame.
            _running = false;

            _eventContext.OnLiveStop();
        }

        public string SerialNumber
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the path the image was loaded from.
        /// </summary>
        public override string ToString()
        {
            return _filename;
        }

        public Size Size
        {
            // After Dispose _img is null, so reading Size throws.
            get { return _img.Size; }
        }

        /// <summary>
        /// Takes the same lock as the timer callback, so a tick in progress finishes before the
        /// image is released.
        /// </summary>
        public void Dispose()
        {
            lock (_lockObj)
            {
                // Set first, so a tick queued behind this lock exits without re-arming the timer.
                _disposed = true;
                // The timer is disposed only together with the image, so a second Dispose finds
                // _img null and does nothing.
                if (_img != null)
                {
                    _img.Dispose();
                    _img = null;
                    timer.Dispose();
                }
            }
        }
    }

    class SharpnessProperty
    {
        public SharpnessProperty()
        {
        }
    }

    /// <summary>
    /// Maps a camera to the Bayer layout used to interpret its raw pixels, from three fixed tables.
    /// </summary>
    static class BayerPatternInfo
    {
        /// <summary>
        /// Checked first, so a listed sensor type overrides the device name and ID.
        /// </summary>
        static Dictionary<CameraInfo.SensorType, BayerFormat> _bayerformatBySensorType = new Dictionary<CameraInfo.SensorType, BayerFormat>
        {
            {CameraInfo.SensorType.DB21BG04,  BayerFormat.GRBG},
            {CameraInfo.SensorType.DB41BG02,  BayerFormat.GRBG},
            {CameraInfo.SensorType.ICX274AQG,  BayerFormat.GRBG},

            {CameraInfo.SensorType.ICX098AQ, BayerFormat.GBRG},

            {CameraInfo.SensorType.IMX178LQJ, BayerFormat.RGGB },
            {CameraInfo.SensorType.IMX183CQJ, BayerFormat.BGGR },
            {CameraInfo.SensorType.IMX226CYK, BayerFormat.BGGR },
            {CameraInfo.SensorType.IMX265CJK, BayerFormat.RGGB },
            {CameraInfo.SensorType.IMX174LLJ, BayerFormat.GBRG },
            {CameraInfo.SensorType.IMX252LQR, BayerFormat.GBRG },
            {CameraInfo.SensorType.IMX252CQR, BayerFormat.RGGB },
            {CameraInfo.SensorType.IMX253LLR, BayerFormat.RGGB },
            {CameraInfo.SensorType.IMX273LQR, BayerFormat.RGGB },
            {CameraInfo.SensorType.IMX264CQR, BayerFormat.RGGB },
            {CameraInfo.SensorType.ICX285AL, BayerFormat.RGGB },
            {CameraInfo.SensorType.IMX250CQR, BayerFormat.RGGB },

            {CameraInfo.SensorType.IMX225LQR,  BayerFormat.GBRG},
            {CameraInfo.SensorType.IMX249CJK,  BayerFormat.GRBG},
            {CameraInfo.SensorType.IMX290LQR,  BayerFormat.GRBG},
            {CameraInfo.SensorType.IMX253CQR,  BayerFormat.RGGB},
            {CameraInfo.SensorType.MT9M021,  BayerFormat.GRBG },

            {CameraInfo.SensorType.ICX659, BayerFormat.BGGR },
         }
        ;

        /// <summary>
        /// Exact, case-sensitive names; the ".H" variants are listed as separate keys.
        /// </summary>
        static Dictionary<string, BayerFormat> _bayerformatByDeviceName = new Dictionary<string, BayerFormat>()
        {
            {"DFx 21AU04", BayerFormat.GBRG },{"DFx 21AU04.H", BayerFormat.GBRG},{"DFx 21BU04", BayerFormat.GBRG},{"DFx 21BU04.H", BayerFormat.GBRG},
            {"DFx 21AG04", BayerFormat.GBRG },{"DFx 21AG04.H", BayerFormat.GBRG},{"DFx 21BG04", BayerFormat.GBRG},{"DFx 21BG04.H", BayerFormat.GBRG},
            {"DBx 21AU04", BayerFormat.GBRG },{"DBx 21AU04.H", BayerFormat.GBRG},{"DBx 21BU04", BayerFormat.GBRG},{"DBx 21BU04.H", BayerFormat.GBRG},
            {"DBx 21AG04", BayerFormat.GBRG },{"DBx 21AG04.H", BayerFormat.GBRG},{"DBx 21BG04", BayerFormat.GBRG},{"DBx 21BG04.H", BayerFormat.GBRG},
            {"DFx 31AU03", BayerFormat.GBRG },{"DFx 31AU03.H", BayerFormat.GBRG},{"DFx 31BU03", BayerFormat.GBRG},{"DFx 31BU03.H", BayerFormat.GBRG},
            {"DFx 31AG03", BayerFormat.GBRG },{"DFx 31AG03.H", BayerFormat.GBRG},{"DFx 31BG03", BayerFormat.GBRG},{"DFx 31BG03.H", BayerFormat.GBRG},
            {"DBx 31AU03", BayerFormat.GBRG },{"DBx 31AU03.H", BayerFormat.GBRG},{"DBx 31BU03", BayerFormat.GBRG},{"DBx 31BU03.H", BayerFormat.GBRG},
            {"DBx 31AG03", BayerFormat.GBRG },{"DBx 31AG03.H", BayerFormat.GBRG},{"DBx 31BG03", BayerFormat.GBRG},{"DBx 31BG03.H", BayerFormat.GBRG},
            {"DFx 41AU02", BayerFormat.GBRG },{"DFx 41AU02.H", BayerFormat.GBRG},{"DFx 41BU02", BayerFormat.GBRG},{"DFx 41BU02.H", BayerFormat.GBRG},
            {"DFx 41AG02", BayerFormat.GBRG },{"DFx 41AG02.H", BayerFormat.GBRG},{"DFx 41BG02", BayerFormat.GBRG},{"DFx 41BG02.H", BayerFormat.GBRG},
            {"DBx 41AU02", BayerFormat.GBRG },{"DBx 41AU02.H", BayerFormat.GBRG},{"DBx 41BU02", BayerFormat.GBRG},{"DBx 41BU02.H", BayerFormat.GBRG},
            {"DBx 41AG02", BayerFormat.GBRG },{"DBx 41AG02.H", BayerFormat.GBRG},{"DBx 41BG02", BayerFormat.GBRG},{"DBx 41BG02.H", BayerFormat.GBRG},
            {"C42", BayerFormat.GBRG},
            {"DFK AFU420-L62", BayerFormat.GBRG},
            {"DFK AFU420-CCS", BayerFormat.GBRG},

        };

        /// <summary>
        /// Consulted last, only when neither the sensor type nor the name matched.
        /// </summary>
        static Dictionary<uint, BayerFormat> _bayerformatByID = new Dictionary<uint, BayerFormat>()
        {
            { 0x8457, BayerFormat.GBRG},
            { 0x8609, BayerFormat.MONO }
        };

        /// <summary>
        /// Lookup order is sensor type, then device name, then numeric ID; the first match wins.
        /// Anything unmatched falls back to RGGB.
        /// </summary>
        public static BayerFormat GetBayerFormat(string name, CameraInfo.SensorType sensortype, uint id)
        {
            if (_bayerformatBySensorType.ContainsKey(sensortype))
            {
                return _bayerformatBySensorType[sensortype];
            }
            // ContainsKey throws for a null name, so name must be non-null unless the sensor type
            // matched.
            if (_bayerformatByDeviceName.ContainsKey(name))
            {
                return _bayerformatByDeviceName[name];
            }
            if (_bayerformatByID.ContainsKey(id))
            {
                return _bayerformatByID[id];
            }
            // For example, an unlisted sensor and name with ID 0x8609 return MONO; with an
            // unlisted ID the result is RGGB.
            return BayerFormat.RGGB;
        }

    }

    /// <summary>
    /// Property with one value element whose only interface is the binning and skipping list below.
    /// </summary>
    class ICBinningSkippingProperty : ICProperty, BinningSkippingProperty
    {
        /// <summary>
        /// Fixed identifiers for the property item, its element and the list interface.
        /// </summary>
        static Guid BinningKippingItemGuid = Guid.Parse("{9a5e4faa-f8ff-478e-a9cd-4a1448c9eba5}");
        static Guid BinningKippingtElementGuid = Guid.Parse("{e14ccbc9-bb2f-40ff-b781-54445f0fbf62}");
        static Guid BinningKippingItfGuid = Guid.Parse("{f88fe9f7-f3d7-4104-8f96-d63179f4f237}");

        public ICBinningSkippingProperty(ICImageSource source)
            : base(source, PropertyID.BinningSkipping, BinningKippingItemGuid, "Virtual")
        {
            // The list starts empty and is handed to the element, then filled once Elements
            // exists, because the interface constructor reads the element's property.
            var iface = new List<PropertyInterface>();

            Elements = new List<ICPropertyElement>
            {
                new ICPropertyElement(this, PropertyElementID.Value, iface, BinningKippingtElementGuid)
            };

            // The element holds this same list object, so adding the interface afterwards still
            // attaches it.
            iface.Add(new BinningSkippingListInterface(Elements.First() as ICPropertyElement));
        }

        /// <summary>
        /// Set by the list interface's Update; the setter uses it to look up factors by display
        /// string.
        /// </summary>
        public IEnumerable<BinningSkippingDesc> Formats { get; set; }

        /// <summary>
        /// Exposes the modes as strings with a localized "disabled" entry first; setting one
        /// rescales the current video format.
        /// </summary>
        private class BinningSkippingListInterface : ICPropertyInterface, ListValueInterface
        {
            ICImageSource _source;
            string _value;
            string _default;
            List<string> _values;
            List<BinningSkippingDesc> _binningSkippingDsecs;
            volatile bool _binningSkippingAvailable;
            /// <summary>
            /// True when at least one listed mode has a factor above 1.
            /// </summary>
            public override bool Available
            {
                get
                {
                    return _binningSkippingAvailable;
                }
            }

            public override bool ReadOnly
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// The interface constructor calls Update, so on a valid device it immediately resets
            /// the value, stopping and restarting live video if it runs.
            /// </summary>
            public BinningSkippingListInterface(ICPropertyElement element)
                : base(element, PropertyInterfaceID.MapStrings)
            {
                Guid = BinningKippingItfGuid;
                element.Name = "Binning";
                // The source comes from the owning property, so the element must already belong to
                // an ICProperty.
                _source = (element.Property as ICProperty).Source as ICImageSource;
                Update();
            }

            public string Value
            {
                get
                {
                    return _value;
                }
                set
                {
                    // A null value, an invalid device or an exception from the device check leaves
                    // the setting unchanged without raising an error.
                    if (value == null)
                        return;
                    try
                    {
                        if (!_source.DeviceValid)
                            return;
                    }
                    catch
                    {
                        return;
                    }

                    // _values is only filled by Update on a valid device; a string not in it
                    // throws.
                    if (!_values.Contains(value))
                        throw new Exception("Binning/Skipping mode does not Exist");
                    // A listener can veto the change before anything is modified.
                    if (OnPropertyChange().Cancel)
                        return;

                    // Live video is stopped around the change and restarted only if it was running
                    // before.
                    var wasLive = _source.LiveVideoRunning;

                    if (wasLive)
                        _source.StopLive();

                    // The previous string is kept to look up the old factors.
                    var oldBinningVal = _value;
                    _value = value;

                    if (_source.Properties != null)
                    {
                        try
                        {
                            // First throws if no video format property exists; the catch below
                            // logs it and the new value still stays set.
                            var videoformatProperty = (ICVideoformatProperty)_source.Properties.First(p => p.ID == PropertyID.VideoFormat);
                            var videoformatMapIface = (ICVideoformatProperty.VideoFormatListInterface)videoformatProperty.Elements.First().Interfaces.First();
                            var deviceFormat = videoformatProperty.FormatFromString(videoformatMapIface.Value);

                            int oldHorizonttalBinning = 1;
                            int oldVerticalBinning = 1;
                            // The disabled entry matches no descriptor, so switching away from it
                            // keeps the old factors at 1.
                            var oldBinningMode = ((ICBinningSkippingProperty)Element.Property).Formats.FirstOrDefault((BinningSkippingDesc fmt) => { return fmt.ToString() == oldBinningVal; });                             
                            if (oldBinningMode != null)
                            {
                                oldHorizonttalBinning = oldBinningMode.Horizontal;
                                oldVerticalBinning = oldBinningMode.Vertical;
                            }
                            // The current format size is multiplied by the old factors to recover
                            // the unbinned size, then divided by the new ones. For example, 1024
                            // wide at 2x becomes 2048, and 512 at 4x.
                            var binnedWidth = deviceFormat.Width * oldHorizonttalBinning;
                            var binnedHeight = deviceFormat.Height * oldVerticalBinning;
                            // Switching to the disabled entry finds no descriptor, so the size
                            // stays unbinned: 1024 wide at 2x becomes 2048.
                            var newBinningMode = ((ICBinningSkippingProperty)Element.Property).Formats.FirstOrDefault((BinningSkippingDesc fmt) => { return fmt.ToString() == value; });

                            if (newBinningMode != null)
                            {
                                // Integer division truncates, e.g. 1001 divided by 2 gives 500.
                                binnedWidth = binnedWidth / newBinningMode.Horizontal;
                                binnedHeight = binnedHeight / newBinningMode.Vertical;
                            }

                            videoformatMapIface.UpdateFromBinning(binnedWidth, binnedHeight);
                        }
                        catch (Exception ex)
                        {
                            Util.Log.WriteLine(ex.ToString());
                            Util.Log.WriteLine(ex.StackTrace);
                        }
                    }

                    // Changing is raised after the value and format are updated but before live
                    // restarts; Changed follows the restart.
                    OnPropertyChanging();
                    if (wasLive)
                        _source.StartLive();
                    OnPropertyChanged();
                }
            }

            public string Default
            {
                get
                {
                    return _default;
                    
                }
            }

            /// <summary>
            /// Returns a copy, so callers cannot alter the stored list.
            /// </summary>
            public IEnumerable<string> Values
            {
                get
                {
                    return _values.ToList();
                }
            }

            public override void Update()
            {
                if (_source.DeviceValid)
                {
                    // Binning and skipping entries are deduplicated separately and then joined, so
                    // binning is listed before skipping.
                    _binningSkippingDsecs = _source.IC.VideoFormatDescs.Where((BRARERIX.Imaging.VideoFormatDesc fmt) => { return fmt.BinningFactorHorizontal > 1 || fmt.BinningFactorVertical > 1; }).Select((BRARERIX.Imaging.VideoFormatDesc fmt) => { return new BinningSkippingDesc(fmt.BinningFactorHorizontal, fmt.BinningFactorVertical, true); }).Distinct().ToList().Concat(
                    _source.IC.VideoFormatDescs.Where((BRARERIX.Imaging.VideoFormatDesc fmt) => { return fmt.SkippingFactorHorizontal > 1 || fmt.SkippingFactorVertical > 1; }).Select((BRARERIX.Imaging.VideoFormatDesc fmt) => { return new BinningSkippingDesc(fmt.SkippingFactorHorizontal, fmt.SkippingFactorVertical, false); }).Distinct().ToList()).ToList();

                    (Element.Property as ICBinningSkippingProperty).Formats = _binningSkippingDsecs.Select(((BinningSkippingDesc v) => { return v; }));

                    // The setter finds a descriptor by comparing with ToString, so these strings
                    // must match those lookups.
                    _values = _binningSkippingDsecs.Select(desc => desc.ToString()).ToList();
                    Util.LocalizationManager.Resource = Localization.ResourceManager;

                    // Falls back to an English label when the resource lookup returns nothing.
                    var binningName = Util.LocalizationManager.GetString("String_BinningDisabled");
                    if (string.IsNullOrEmpty(binningName))
                        binningName = "Binning Disabled";

                    // The disabled entry is always first and serves as the default. Update
                    // therefore resets the setting to no binning.
                    _values.Insert(0, binningName);
                    _binningSkippingAvailable = _binningSkippingDsecs.Any((BinningSkippingDesc i) => { return i.Vertical > 1 || i.Horizontal > 1; });

                    _default = _values.First();

                    // Reset runs the full Value setter, including the veto check, live restart and
                    // change events.
                    Reset();
                }
            }

            public override void Reset()
            {
                Value = Default;
            }
        }

    }
}
