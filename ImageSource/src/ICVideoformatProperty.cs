/*
 * Exposes a camera's video format as a list property whose entries are short names such as "RGB32
 * (1024x768)", limited to the formats of the binning or skipping mode the device is in now. Update
 * rebuilds both the list of names and the parsed VideoFormat descriptions on the owning property.
 * Setting Value checks the name, pauses live video if it is running, switches the device, lets
 * listeners react, refreshes the frame-rate list and restarts live video. UpdateFromBinning
 * switches formats when the mode changes, keeping the pixel format and size and using the factors
 * of the mode the binning property shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ImageSource
{
    /// <summary>
    /// The video format of a camera as a list of "PF (WxH)" strings, e.g. "RGB32 (1024x768)". The
    /// list holds the formats of the current binning or skipping mode; that mode itself is chosen
    /// through the binning property, which then calls UpdateFromBinning.
    /// </summary>
    public class ICVideoformatProperty : ICProperty, VideoFormatProperty
    {
        private static Guid VideoFormatItemGuid = Guid.Parse("{4E61329E-0D6B-4CB6-9FB4-4D5C6DFFA593}");
        private static Guid VideoFormatElementGuid = Guid.Parse("{AA746763-3EAC-44E9-A4C2-3AB514400170}");
        private static Guid VideoFormatItfGuid = Guid.Parse("{E69469C8-C17E-4B0C-BB4D-0C427927AB7E}");

        /// <summary>
        /// Filled by the interface's Update in the same order as its list of names, so Formats and
        /// Values line up entry by entry.
        /// </summary>
        public IEnumerable<VideoFormat> Formats { get; set; }

        public ICVideoformatProperty(ICImageSource source)
            : base(source, PropertyID.VideoFormat, VideoFormatItemGuid, "Virtual")
        {
            var interfaces = new List<PropertyInterface>();

            Elements = new List<ICPropertyElement>() {
                new ICPropertyElement(this, PropertyElementID.Value, interfaces, VideoFormatElementGuid)
            };

            interfaces.Add(new VideoFormatListInterface(Elements.First() as ICPropertyElement));
        }

        /// <summary>
        /// An unknown pixel format gives 0 bits per pixel.
        /// </summary>
        private static int BitsPerPixel(string pixelFormat)
        {
            switch (pixelFormat)
            {
                case "Y800": return 8;
                case "Y16": return 16;
                case "RGB24": return 24;
                case "RGB32": return 32;
                case "RGB64": return 64;
                default: return 0;
            }
        }

        /// <summary>
        /// Reads a format string such as "Y800 (640x480)" (a device format name may carry a
        /// binning suffix after the size).
        /// </summary>
        public VideoFormat FormatFromString(string format)
        {
            // The size is read from the first pair of brackets: "Y800 (640x480)" gives pixel
            // format Y800, width 640 and height 480. A string without both brackets throws
            // FormatException.
            int open = format.IndexOf('(');
            int close = format.IndexOf(')', open + 1);
            if (open < 0 || close < 0)
                throw new FormatException("Not a video format: " + format);
            var size = format.Substring(open + 1, close - open - 1).Split('x');
            var pixelFormat = format.Substring(0, open).Trim();
            // Name keeps only the text up to the closing bracket; all binning and skipping factors
            // stay 1 unless the device knows the exact string.
            var fmt = new VideoFormat()
            {
                Name = format.Substring(0, close + 1),
                PixelFormat = pixelFormat,
                Width = Convert.ToInt32(size[0]),
                Height = Convert.ToInt32(size[1]),
                BitsPerPixel = BitsPerPixel(pixelFormat),
                hBinning = 1,
                vBinning = 1,
                hSkipping = 1,
                vSkipping = 1
            };
            var ic = ((ICImageSource)Source).IC;
            // Only a device format whose full name equals the given string supplies the device
            // name and the binning and skipping factors.
            var deviceFormat = ic.VideoFormats.FirstOrDefault(f => f.Name == format);
            if (deviceFormat != null)
            {
                fmt.FmtDesc = deviceFormat.Name;
                fmt.hBinning = deviceFormat.Desc.BinningFactorHorizontal;
                fmt.vBinning = deviceFormat.Desc.BinningFactorVertical;
                fmt.hSkipping = deviceFormat.Desc.SkippingFactorHorizontal;
                fmt.vSkipping = deviceFormat.Desc.SkippingFactorVertical;
            }
            return fmt;
        }

        public class VideoFormatListInterface : ICPropertyInterface, ListValueInterface
        {
            private ICImageSource _source;
            private string _default;
            private List<string> _values = new List<string>();

            public override bool Available
            {
                get
                {
                    return true;
                }
            }

            public override bool ReadOnly
            {
                get
                {
                    return false;
                }
            }

            public VideoFormatListInterface(ICPropertyElement element)
              : base(element, PropertyInterfaceID.MapStrings)
            {
                Guid = VideoFormatItfGuid;
                element.Name = "VideoFormat";
                _source = (element.Property as ICProperty).Source as ICImageSource;
                Update();
                // Default is the format that is current when the interface is built, not the first
                // entry of the list.
                _default = Value;
            }

            /// <summary>The shown name of a device format: its name without the binning suffix.</summary>
            private static string ShortName(BRARERIX.Imaging.VideoFormat fmt)
            {
                // Everything after the first closing bracket, such as a binning suffix, is
                // dropped.
                return fmt.Name.Substring(0, fmt.Name.IndexOf(')') + 1);
            }

            private static bool SameMode(BRARERIX.Imaging.VideoFormatDesc a, BRARERIX.Imaging.VideoFormatDesc b)
            {
                // Two formats are in the same mode when all four factors match; pixel format and
                // size do not count.
                return a.BinningFactorHorizontal == b.BinningFactorHorizontal && a.BinningFactorVertical == b.BinningFactorVertical &&
                    a.SkippingFactorHorizontal == b.SkippingFactorHorizontal && a.SkippingFactorVertical == b.SkippingFactorVertical;
            }

            /// <summary>The device formats of the binning or skipping mode the device is in now.</summary>
            private IEnumerable<BRARERIX.Imaging.VideoFormat> ModeFormats
            {
                get
                {
                    var current = _source.IC.VideoFormatCurrent.Desc;
                    // Filtered by the current format's factors, so the list changes only when the
                    // device switches mode.
                    return _source.IC.VideoFormats.Where(f => SameMode(f.Desc, current));
                }
            }

            public string Value
            {
                get
                {
                    try
                    {
                        return ShortName(_source.IC.VideoFormatCurrent);
                    }
                    catch
                    {
                        return string.Empty;
                    }
                }
                set
                {
                    try
                    {
                        if (!_source.DeviceValid)
                        {
                            return;
                        }
                    }
                    catch
                    {
                        return;
                    }
                    // The value is looked up only among the short names of the current mode, so a
                    // format of another mode throws even if the device has it.
                    var deviceFormat = ModeFormats.FirstOrDefault(f => ShortName(f) == value);
                    if (deviceFormat == null)
                    {
                        throw new Exception("Video format does not Exist");
                    }
                    // Setting the current format again does nothing and raises no events.
                    if (value == Value)
                    {
                        return;
                    }
                    if (OnPropertyChange(value).Cancel)
                    {
                        return;
                    }
                    // Live video is stopped around the change and restarted only if it was running.
                    bool isRunning = _source.LiveVideoRunning;
                    if (isRunning)
                    {
                        _source.StopLive();
                    }

                    _source.IC.VideoFormat = deviceFormat.Name;
                    // The listeners of "changing" rebuild the sink for the new frame type.
                    OnPropertyChanging();
                    // The frame-rate list is refreshed before live video restarts and before the
                    // changed event, so listeners already see the new rates.
                    UpdateFramerates();

                    if (isRunning)
                    {
                        _source.StartLive();
                    }
                    OnPropertyChanged();
                }
            }

            /// <summary>The frame rates offered depend on the format.</summary>
            private void UpdateFramerates()
            {
                // Without a property list, or without a frame-rate property in it, nothing is
                // refreshed.
                var framerate = _source.Properties?.FirstOrDefault(p => p.ID == PropertyID.Framerate);
                if (framerate == null)
                {
                    return;
                }
                foreach (var element in framerate.Elements)
                {
                    foreach (var itf in element.Interfaces)
                    {
                        // Each interface of each element rebuilds its list from the new format's
                        // rates.
                        itf.Update();
                    }
                }
            }

            public string Default
            {
                get
                {
                    return _default;
                }
            }

            public IEnumerable<string> Values
            {
                get
                {
                    return _values.ToList();
                }
            }

            public override void Update()
            {
                // With no valid device both lists keep their previous contents.
                if (_source.DeviceValid)
                {
                    var formats = ModeFormats.ToList();
                    _values = formats.Select(f => ShortName(f)).ToList();
                    // Formats is stored on the owning property, so readers of the property see the
                    // formats of the same mode as Values.
                    var property = (ICVideoformatProperty)Element.Property;
                    property.Formats = formats.Select(f => property.FormatFromString(f.Name)).ToList();
                    // the list shows the short names
                    foreach (var fmt in property.Formats)
                    {
                        fmt.Name = fmt.Name.Substring(0, fmt.Name.IndexOf(')') + 1);
                    }
                }
            }

            public override void Reset()
            {
                Value = Default;
            }

            /// <summary>
            /// Called by the binning property after it chose a new mode: switches the device to the
            /// format of the same pixel format with the given size in that mode.
            /// </summary>
            public void UpdateFromBinning(int width, int height)
            {
                // The pixel format is taken from the current format before the switch.
                var current = _source.IC.VideoFormatCurrent;
                int hBin = 1, vBin = 1, hSkip = 1, vSkip = 1;
                // All factors start at 1, and the mode whose text equals the binning property's
                // current value sets them: a binning mode sets the binning factors, any other mode
                // the skipping factors. A 2x2 binning mode, for example, gives hBin = vBin = 2
                // with skipping 1; without the property or a matching mode, all stay 1.
                var binning = _source.Properties?.FirstOrDefault(p => p.ID == PropertyID.BinningSkipping) as ICBinningSkippingProperty;
                if (binning != null)
                {
                    var itf = binning.Elements.First().Interfaces.First() as ListValueInterface;
                    var mode = binning.Formats?.FirstOrDefault(desc => desc.ToString() == itf.Value);
                    if (mode != null && mode.IsBinning)
                    {
                        hBin = mode.Horizontal;
                        vBin = mode.Vertical;
                    }
                    else if (mode != null)
                    {
                        hSkip = mode.Horizontal;
                        vSkip = mode.Vertical;
                    }
                }
                // The device format must match pixel format, size and all four factors exactly; if
                // none does, this throws and the device keeps its format.
                var deviceFormat = _source.IC.VideoFormats.FirstOrDefault(f =>
                    f.Desc.PixelFormat == current.Desc.PixelFormat && f.Width == width && f.Height == height &&
                    f.Desc.BinningFactorHorizontal == hBin && f.Desc.BinningFactorVertical == vBin &&
                    f.Desc.SkippingFactorHorizontal == hSkip && f.Desc.SkippingFactorVertical == vSkip);
                if (deviceFormat == null)
                {
                    throw new Exception($"No video format of {width}x{height} in this binning mode");
                }
                // This switch does not pause live video, ask listeners or raise change events as
                // the Value setter does; it only refreshes the list and the frame rates.
                _source.IC.VideoFormat = deviceFormat.Name;
                // Update runs after the switch so the list holds the formats of the new mode.
                Update();
                UpdateFramerates();
            }
        }
    }
}
