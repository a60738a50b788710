// Stand-in for the cameras behind the camera SDK: three simulated devices with their video formats
// (binning and skipping modes), frame rates, video norms, input channels, driver property sets and
// VCD property tree, and the test picture they deliver, whose brightness follows exposure, gain,
// brightness and binning as a sensor's would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using BRARERIX.Imaging.Interfaces;

namespace BRARERIX.Imaging
{
    /// <summary>Plugging and unplugging of the simulated cameras (what a user does with the cable).</summary>
    public static class SimulatedCameras
    {
        internal static readonly List<SimulatedCamera> All = new List<SimulatedCamera>
        {
            new SimulatedCamera("SimCam X250 Mono", "25010001", mono: true, metaShift: 22, sensor: CameraInfo.SensorType.IMX250CQR,
                sizes: new[] { (1280, 1024) }, pixelFormats: new[] { "Y800", "Y16", "RGB32" }, mfo: true, subClass: 0x8250),
            new SimulatedCamera("SimCam X264 Color (26400042)", null, mono: false, metaShift: 20, sensor: CameraInfo.SensorType.IMX264CQR,
                sizes: new[] { (1024, 768) }, pixelFormats: new[] { "Y800", "Y16", "RGB24", "RGB32" }, mfo: false, subClass: 0x8264),
            // a 13 MP sensor whose full-size formats exceed the link at the higher frame rates
            new SimulatedCamera("SimCam X457 Color 13MP", "45710013", mono: false, metaShift: 20, sensor: CameraInfo.SensorType.Unknown,
                sizes: new[] { (4208, 3120), (1920, 1080) }, pixelFormats: new[] { "Y800", "Y16", "RGB24", "RGB32" }, mfo: false, subClass: 0x8457),
        };

        internal static event Action<SimulatedCamera> Unplugged;

        /// <summary>Disconnects a camera: it leaves the device list and open controls report DeviceLost.</summary>
        public static void Unplug(string name)
        {
            var cam = All.First(c => c.Name == name);
            cam.Plugged = false;
            Unplugged?.Invoke(cam);
        }

        public static void Plug(string name)
        {
            All.First(c => c.Name == name).Plugged = true;
        }
    }

    public class VideoFormatDesc
    {
        public string PixelFormat { get; internal set; }
        public int BinningFactorHorizontal { get; internal set; } = 1;
        public int BinningFactorVertical { get; internal set; } = 1;
        public int SkippingFactorHorizontal { get; internal set; } = 1;
        public int SkippingFactorVertical { get; internal set; } = 1;
    }

    public class VideoFormat
    {
        public string Name { get; internal set; }
        public int Width { get { return FrameType.Width; } }
        public int Height { get { return FrameType.Height; } }
        public int BitsPerPixel { get { return FrameType.BytesPerPixel * 8; } }
        public FrameType FrameType { get; internal set; }
        public VideoFormatDesc Desc { get; internal set; }
        public override string ToString() { return Name; }
    }

    public class InputChannel
    {
        public string Name { get; internal set; }
        public override string ToString() { return Name; }
    }

    internal class SimulatedCamera
    {
        // driver property sets as the driver defines them
        internal static readonly Guid DriverInfoSet = new Guid("484d0972-6e95-432b-ab93-27a3d3a47c88");
        internal static readonly Guid ColorEnhanceSet = new Guid("517938b2-24ea-4fff-afd7-3b43fda1ad57");
        internal static readonly Guid CameraInfoSet = new Guid("fea2fa56-76af-4287-88de-addeab10b487");
        // items that are not in the VCD id list
        internal static readonly Guid ToneMappingItem = new Guid("{3D505AC4-1A28-428B-83E5-85AA8EB441C1}");
        internal static readonly Guid DebugOverlayItem = new Guid("{73B7E72B-56DE-4FDD-8332-3CBD0CF7F8FE}");
        internal static readonly Guid MfoItem = new Guid("{49FC0326-2042-44A9-9712-CB390AEB2B50}");
        static readonly Guid ElemToneMappingIntensity = new Guid("{BD2F432A-02C1-4F32-9AEB-687CA117D2E7}");
        static readonly Guid ElemToneMappingContrast = new Guid("{A72E61AD-B5C5-45F2-BF96-52651534988E}");
        static readonly Guid ElemFrameCount = new Guid("{311CD3F1-8DF8-4566-95C9-A6F3A47C7678}");
        static readonly Guid ElemCustomizeGain = new Guid("{C16EDC91-F590-48AC-9D8C-116196DF3301}");
        static readonly Guid[] ElemExposureN = { new Guid("{519634B0-E3E1-4360-BA2D-8331A9557595}"), new Guid("{126322AB-7152-42AB-916A-28B2AB07F137}"), new Guid("{1FBC5CCA-0041-4B58-B679-0409929170FA}"), new Guid("{17BAA678-E158-486B-9A4D-1CC1DD8BF950}") };
        static readonly Guid[] ElemGainN = { new Guid("{6DD130C3-2195-4176-9309-B7595F60F2A9}"), new Guid("{4E6E7BA9-D378-4790-9374-9D38DC6013DB}"), new Guid("{C201436E-7A99-451D-AEF5-795F27F9AE8A}"), new Guid("{C2DA90D4-3711-40E2-BE21-E673D26F44B4}") };

        public readonly string Name;
        public readonly string Serial;
        public readonly bool Mono;
        public readonly int MetaShift;
        public volatile bool Plugged = true;
        public readonly List<VideoFormat> Formats = new List<VideoFormat>();
        public readonly string[] Norms;
        public readonly InputChannel[] Channels;
        public readonly VCDPropertyItems Items = new VCDPropertyItems();
        public readonly KsPropertyStore Ks = new KsPropertyStore();

        // device state
        public string Format;
        public string Norm;
        public string Channel;
        public float FrameRate;
        internal readonly System.Threading.SemaphoreSlim Trigger = new System.Threading.SemaphoreSlim(0);

        // sensor colour response; white balance 64 is unity gain
        readonly double[] _response;

        /// <summary>Bytes per second the (USB 3) link carries; LiveStart refuses formats and rates above it.</summary>
        internal const double LinkBandwidth = 380e6;

        public SimulatedCamera(string name, string serial, bool mono, int metaShift, CameraInfo.SensorType sensor,
            (int, int)[] sizes, string[] pixelFormats, bool mfo, uint subClass)
        {
            Name = name;
            Serial = serial;
            Mono = mono;
            MetaShift = metaShift;
            _response = mono ? new[] { 1.0, 1.0, 1.0 } : new[] { 0.8, 1.0, 0.7 };
            var modes = new[]
            {
                new VideoFormatDesc(), new VideoFormatDesc { BinningFactorHorizontal = 2, BinningFactorVertical = 2 },
                new VideoFormatDesc { SkippingFactorHorizontal = 2, SkippingFactorVertical = 2 },
            };
            foreach (var mode in modes)
                foreach (var (width, height) in sizes)
                foreach (var pf in pixelFormats)
                {
                    int w = width / mode.BinningFactorHorizontal / mode.SkippingFactorHorizontal;
                    int h = height / mode.BinningFactorVertical / mode.SkippingFactorVertical;
                    string suffix = mode.BinningFactorHorizontal > 1 ? $" [Binning {mode.BinningFactorHorizontal}x]"
                        : mode.SkippingFactorHorizontal > 1 ? $" [Skipping {mode.SkippingFactorHorizontal}x]" : "";
                    Formats.Add(new VideoFormat
                    {
                        Name = $"{pf} ({w}x{h}){suffix}",
                        FrameType = new FrameType(new FrameType(pf), w, h),
                        Desc = new VideoFormatDesc
                        {
                            PixelFormat = pf,
                            BinningFactorHorizontal = mode.BinningFactorHorizontal, BinningFactorVertical = mode.BinningFactorVertical,
                            SkippingFactorHorizontal = mode.SkippingFactorHorizontal, SkippingFactorVertical = mode.SkippingFactorVertical
                        }
                    });
                }
            Norms = mono ? new string[0] : new[] { "NTSC_M", "PAL_B" };
            Channels = mono ? new InputChannel[0] : new[] { new InputChannel { Name = "Sensor" }, new InputChannel { Name = "Test Pattern" } };

            // driver property sets
            Ks.Put(DriverInfoSet, 0, BitConverter.GetBytes(4u));                                     // device class: USB video class
            Ks.Put(DriverInfoSet, 1, BitConverter.GetBytes(subClass));                               // device subclass
            var model = new byte[64];
            Encoding.ASCII.GetBytes(name, 0, Math.Min(name.Length, 63), model, 0);
            Ks.Put(DriverInfoSet, 2, model);                                                         // model name
            Ks.Put(DriverInfoSet, 3, new byte[] { 3, 0, 1, 0, 0, 0, 7, 0 });                         // driver version 3.1.0.7
            if (!mono)
            {
                var cep = new byte[48];
                BitConverter.GetBytes(3).CopyTo(cep, 24);                                            // colour pattern RGGB
                Ks.Put(ColorEnhanceSet, 12, cep);
            }
            var ci = new byte[8];
            BitConverter.GetBytes(mono ? (uint)CameraInfo.DeviceType.MONO : (uint)CameraInfo.DeviceType.BAYER).CopyTo(ci, 0);
            BitConverter.GetBytes((uint)sensor).CopyTo(ci, 4);
            Ks.Put(CameraInfoSet, 0, ci);

            BuildPropertyTree(mfo);
            PowerOn();
        }

        public VideoFormat CurrentFormat { get { return Formats.First(f => f.Name == Format); } }

        /// <summary>Opening the device starts it with its power-on settings.</summary>
        internal void PowerOn()
        {
            lock (this)
            {
                Format = Formats.First(f => f.Desc.PixelFormat == (Mono ? "Y800" : "RGB32")).Name;
                FrameRate = FrameRates(Format).First(r => DataRate(Format, r) <= LinkBandwidth);
            }
            Norm = Norms.FirstOrDefault();
            Channel = Channels.FirstOrDefault()?.Name;
            foreach (var item in Items)
                foreach (var e in item.Elements)
                    lock (e.Lock) e.Value = e.Default;
            while (Trigger.CurrentCount > 0)
                Trigger.Wait(0);
        }

        public double DataRate(string format, float rate)
        {
            var f = Formats.First(v => v.Name == format);
            return (double)f.Width * f.Height * f.FrameType.BytesPerPixel * rate;
        }

        public float[] FrameRates(string format)
        {
            var f = Formats.First(v => v.Name == format);
            return f.Width * f.Height > 1000000 ? new[] { 15f, 7.5f, 3.75f } : new[] { 30f, 15f, 7.5f, 3.75f };
        }

        #region property tree

        VCDPropertyItem _item;

        VCDPropertyItem Item(Guid guid, string name, string category)
        {
            _item = new VCDPropertyItem(guid, name);
            Items.Items.Add(_item);
            if (!Items.CategoryMap.ItemIDs.ContainsKey(category))
                Items.CategoryMap.ItemIDs[category] = new List<Guid>();
            Items.CategoryMap.ItemIDs[category].Add(guid);
            return _item;
        }

        VCDPropertyElement Elem(Guid guid, double min, double max, double def)
        {
            var e = new VCDPropertyElement(_item, guid, min, max, def);
            _item.Elements.Add(e);
            return e;
        }

        VCDPropertyElement Range(Guid elem, int min, int max, int def)
        {
            var e = Elem(elem, min, max, def);
            new VCDRangeProperty(e);
            return e;
        }

        VCDPropertyElement Absolute(Guid elem, double min, double max, double def, string unit, double rangeStep, bool log)
        {
            var e = Elem(elem, min, max, def);
            e.Unit = unit;
            e.RangeStep = rangeStep;
            e.DimFunction = log ? AbsDimFunction.Log : AbsDimFunction.Linear;
            new VCDRangeProperty(e);
            new VCDAbsoluteValueProperty(e);
            return e;
        }

        VCDPropertyElement Switch(Guid elem, bool def)
        {
            var e = Elem(elem, 0, 1, def ? 1 : 0);
            new VCDSwitchProperty(e);
            return e;
        }

        VCDPropertyElement Button(Guid elem, Action pushed)
        {
            var e = Elem(elem, 0, 0, 0);
            e.Pushed = pushed;
            new VCDButtonProperty(e);
            return e;
        }

        VCDPropertyElement MapStrings(Guid elem, params string[] strings)
        {
            var e = Elem(elem, 0, strings.Length - 1, 0);
            e.Strings = strings;
            new VCDMapStringsProperty(e);
            return e;
        }

        internal double Get(Guid item, Guid elem)
        {
            var i = Items.FindItem(item);
            var e = i?.Elements.FirstOrDefault(x => x.ElementGUID == elem);
            return e == null ? double.NaN : e.Value;
        }

        internal void Put(Guid item, Guid elem, double value)
        {
            var e = Items.FindItem(item)?.Elements.FirstOrDefault(x => x.ElementGUID == elem);
            if (e != null)
                lock (e.Lock) e.Value = value;
        }

        bool On(Guid item, Guid elem) { return Get(item, elem) == 1; }

        void BuildPropertyTree(bool mfo)
        {
            Item(VCDGUIDs.VCDID_Brightness, "Brightness", "Image");
            Range(VCDGUIDs.VCDElement_Value, 0, 255, 16);
            Item(VCDGUIDs.VCDID_Contrast, "Contrast", "Image");
            Range(VCDGUIDs.VCDElement_Value, -10, 30, 0);
            Item(VCDGUIDs.VCDID_Sharpness, "Sharpness", "Image");
            Range(VCDGUIDs.VCDElement_Value, 0, 14, 0);
            Item(VCDGUIDs.VCDID_Gamma, "Gamma", "Image");
            Range(VCDGUIDs.VCDElement_Value, 1, 500, 100);
            Item(VCDGUIDs.VCDID_Denoise, "Denoise", "Image");
            Range(VCDGUIDs.VCDElement_Value, 0, 15, 0);
            if (!Mono)
            {
                Item(VCDGUIDs.VCDID_Hue, "Hue", "Color");
                Range(VCDGUIDs.VCDElement_Value, -180, 180, 0);
                Item(VCDGUIDs.VCDID_Saturation, "Saturation", "Color");
                Range(VCDGUIDs.VCDElement_Value, 0, 200, 100);
                Item(VCDGUIDs.VCDID_WhiteBalance, "White Balance", "Color");
                Switch(VCDGUIDs.VCDElement_Auto, false);
                Button(VCDGUIDs.VCDElement_OnePush, BalanceWhite);
                // the power-on gains balance the sensor's colour response
                Range(VCDGUIDs.VCDElement_WhiteBalanceRed, 0, 255, (int)Math.Round(64 / _response[0]));
                Range(VCDGUIDs.VCDElement_WhiteBalanceGreen, 0, 255, (int)Math.Round(64 / _response[1]));
                Range(VCDGUIDs.VCDElement_WhiteBalanceBlue, 0, 255, (int)Math.Round(64 / _response[2]));
            }

            Item(VCDGUIDs.VCDID_Exposure, "Exposure", "Exposure");
            Absolute(VCDGUIDs.VCDElement_Value, 0.0001, 10.0, 0.0125, "s", 0.0001, true);
            Switch(VCDGUIDs.VCDElement_Auto, false);
            Range(VCDGUIDs.VCDElement_AutoReference, 0, 255, 128);
            Absolute(VCDGUIDs.VCDElement_AutoMaxValue, 0.0001, 2.0, 0.1, "s", 0.0001, true);
            Item(VCDGUIDs.VCDID_Gain, "Gain", "Exposure");
            Absolute(VCDGUIDs.VCDElement_Value, 0, 48, 0, "dB", 0.1, false);
            Switch(VCDGUIDs.VCDElement_Auto, false);
            Item(VCDGUIDs.VCDID_Highlightreduction, "Highlight Reduction", "Exposure");
            Switch(VCDGUIDs.VCDElement_Value, false);

            Item(VCDGUIDs.VCDID_Focus, "Focus", "Lens");
            Range(VCDGUIDs.VCDElement_Value, 0, 1000, 400);
            Button(VCDGUIDs.VCDElement_OnePush, () => Put(VCDGUIDs.VCDID_Focus, VCDGUIDs.VCDElement_Value, 612));
            Switch(VCDGUIDs.VCDElement_AutoRoiEnable, false);
            Range(VCDGUIDs.VCDElement_AutoRoiLeft, 0, 4096, 0);
            Range(VCDGUIDs.VCDElement_AutoRoiTop, 0, 4096, 0);
            Range(VCDGUIDs.VCDElement_AutoRoiRight, 0, 4096, 4096);
            Range(VCDGUIDs.VCDElement_AutoRoiBottom, 0, 4096, 4096);

            Item(DebugOverlayItem, "Debug Overlay", "Special");
            Switch(VCDGUIDs.VCDElement_Value, false);

            Item(VCDGUIDs.VCDID_TestPattern, "Test Pattern", "Special");
            MapStrings(VCDGUIDs.VCDElement_Value, "Off", "Checkerboard");

            Item(VCDGUIDs.VCDID_TriggerMode, "Trigger", "Special");
            Switch(VCDGUIDs.VCDElement_Value, false);
            Button(VCDGUIDs.VCDElement_SoftwareTrigger, () => Trigger.Release());
            MapStrings(VCDGUIDs.VCDElement_TriggerPolarity, "Rising Edge", "Falling Edge");

            Item(ToneMappingItem, "Tone Mapping", "Special");
            Switch(VCDGUIDs.VCDElement_Value, false);
            Absolute(ElemToneMappingIntensity, 0, 4, 1, "", 0.01, false);
            Range(ElemToneMappingContrast, 0, 100, 50);

            if (mfo)
            {
                Item(MfoItem, "Multi Frame Output", "Special");
                Switch(VCDGUIDs.VCDElement_Value, false);
                MapStrings(ElemFrameCount, "2 Frames", "4 Frames");
                Switch(ElemCustomizeGain, false);
                var exposures = new[] { 1000.0, 4000.0, 8000.0, 16000.0 };
                for (int n = 0; n < 4; n++)
                    Absolute(ElemExposureN[n], 20, 1000000, exposures[n], "us", 1, true);
                for (int n = 0; n < 4; n++)
                    Absolute(ElemGainN[n], 0, 48, 0, "dB", 0.1, false);
            }
        }

        /// <summary>White balance gains that make the grey of the test picture grey again.</summary>
        void BalanceWhite()
        {
            Put(VCDGUIDs.VCDID_WhiteBalance, VCDGUIDs.VCDElement_WhiteBalanceRed, Math.Round(64 / _response[0]));
            Put(VCDGUIDs.VCDID_WhiteBalance, VCDGUIDs.VCDElement_WhiteBalanceGreen, Math.Round(64 / _response[1]));
            Put(VCDGUIDs.VCDID_WhiteBalance, VCDGUIDs.VCDElement_WhiteBalanceBlue, Math.Round(64 / _response[2]));
        }

        internal bool TriggerMode { get { return On(VCDGUIDs.VCDID_TriggerMode, VCDGUIDs.VCDElement_Value); } }

        #endregion

        #region test picture

        // reflectance of the scene, one plane per colour (0..255), for the current format and channel
        byte[][] _scene;
        double _sceneMean;
        string _sceneKey;

        void BuildScene(VideoFormat f)
        {
            bool pattern = Channel == "Test Pattern" || Get(VCDGUIDs.VCDID_TestPattern, VCDGUIDs.VCDElement_Value) == 1;
            string key = f.Name + "|" + pattern;
            if (_sceneKey == key)
                return;
            int w = f.Width, h = f.Height;
            var planes = new[] { new byte[w * h], new byte[w * h], new byte[w * h] };
            // colour bars: white, yellow, cyan, green, magenta, red, blue, black
            int[][] bars = { new[] { 1, 1, 1 }, new[] { 1, 1, 0 }, new[] { 0, 1, 1 }, new[] { 0, 1, 0 }, new[] { 1, 0, 1 }, new[] { 1, 0, 0 }, new[] { 0, 0, 1 }, new[] { 0, 0, 0 } };
            long sum = 0;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = y * w + x;
                    if (pattern)
                    {
                        byte v = (byte)((((x * 8 / w) + (y * 6 / h)) & 1) != 0 ? 200 : 40);
                        planes[0][i] = planes[1][i] = planes[2][i] = v;
                    }
                    else if (y < h * 2 / 3)
                    {
                        byte v = (byte)(20 + 215 * x / Math.Max(1, w - 1));
                        planes[0][i] = planes[1][i] = planes[2][i] = v;
                    }
                    else
                    {
                        var bar = bars[Math.Min(7, x * 8 / w)];
                        for (int c = 0; c < 3; c++)
                            planes[c][i] = (byte)(bar[c] * 190);
                        if (Mono)
                            planes[0][i] = planes[1][i] = planes[2][i] = (byte)((planes[0][i] * 299 + planes[1][i] * 587 + planes[2][i] * 114) / 1000);
                    }
                    sum += (planes[0][i] + planes[1][i] + planes[2][i]) / 3;
                }
            _scene = planes;
            _sceneMean = (double)sum / (w * h);
            _sceneKey = key;
        }

        /// <summary>
        /// The sensor signal for reflectance 255 at the given exposure and gain, in units of full scale:
        /// 1/60 s at 0 dB fills the scale; binning adds up the binned pixels.
        /// </summary>
        double Signal(double exposure, double gainDb, VideoFormatDesc desc)
        {
            return exposure * 60.0 * Math.Pow(10, gainDb / 20) * desc.BinningFactorHorizontal * desc.BinningFactorVertical;
        }

        /// <summary>Automatic exposure and gain move the picture's mean towards the reference.</summary>
        void RunAutomatics(VideoFormat f)
        {
            bool autoExp = On(VCDGUIDs.VCDID_Exposure, VCDGUIDs.VCDElement_Auto);
            bool autoGain = On(VCDGUIDs.VCDID_Gain, VCDGUIDs.VCDElement_Auto);
            if (!Mono && On(VCDGUIDs.VCDID_WhiteBalance, VCDGUIDs.VCDElement_Auto))
                BalanceWhite();
            if (!autoExp && !autoGain)
                return;
            double target = Get(VCDGUIDs.VCDID_Exposure, VCDGUIDs.VCDElement_AutoReference) / 255.0;
            double exposure = Get(VCDGUIDs.VCDID_Exposure, VCDGUIDs.VCDElement_Value);
            double gain = Get(VCDGUIDs.VCDID_Gain, VCDGUIDs.VCDElement_Value);
            double mean = Math.Max(1, _sceneMean) / 255.0;
            double needed = target / mean;                 // signal needed for the target
            if (autoExp)
            {
                double maxExp = Get(VCDGUIDs.VCDID_Exposure, VCDGUIDs.VCDElement_AutoMaxValue);
                exposure = Math.Min(maxExp, needed / Signal(1, autoGain ? 0 : gain, f.Desc));
                Put(VCDGUIDs.VCDID_Exposure, VCDGUIDs.VCDElement_Value, exposure);
                exposure = Get(VCDGUIDs.VCDID_Exposure, VCDGUIDs.VCDElement_Value);
            }
            if (autoGain)
            {
                double ratio = needed / Signal(exposure, 0, f.Desc);
                Put(VCDGUIDs.VCDID_Gain, VCDGUIDs.VCDElement_Value, ratio > 1 ? 20 * Math.Log10(ratio) : 0);
            }
        }

        /// <summary>Makes the next frame of the live stream in the given output type.</summary>
        internal void Render(Frame frame, long frameNumber)
        {
            var f = CurrentFormat;
            BuildScene(f);
            RunAutomatics(f);

            double exposure = Get(VCDGUIDs.VCDID_Exposure, VCDGUIDs.VCDElement_Value);
            double gain = Get(VCDGUIDs.VCDID_Gain, VCDGUIDs.VCDElement_Value);
            if (Items.FindItem(MfoItem) != null && On(MfoItem, VCDGUIDs.VCDElement_Value))
            {
                int count = Get(MfoItem, ElemFrameCount) == 1 ? 4 : 2;
                int index = (int)(frameNumber % count);
                exposure = Get(MfoItem, ElemExposureN[index]) / 1e6;
                if (On(MfoItem, ElemCustomizeGain))
                    gain = Get(MfoItem, ElemGainN[index]);
                frame.Metadata[0x13370005u] = BitConverter.GetBytes((uint)index << MetaShift);
            }
            double signal = Signal(exposure, gain, f.Desc);
            double offset = Get(VCDGUIDs.VCDID_Brightness, VCDGUIDs.VCDElement_Value) / 255.0;
            bool highlight = On(VCDGUIDs.VCDID_Highlightreduction, VCDGUIDs.VCDElement_Value);

            // per colour: 16-bit output level of each reflectance
            var luts = new ushort[3][];
            for (int c = 0; c < 3; c++)
            {
                double wb = Mono ? 1.0 : Get(VCDGUIDs.VCDID_WhiteBalance, c == 0 ? VCDGUIDs.VCDElement_WhiteBalanceRed : c == 1 ? VCDGUIDs.VCDElement_WhiteBalanceGreen : VCDGUIDs.VCDElement_WhiteBalanceBlue) / 64.0;
                luts[c] = new ushort[256];
                for (int r = 0; r < 256; r++)
                {
                    double v = r / 255.0 * signal * _response[c] * wb + offset;
                    if (highlight && v > 0.5)
                        v = 0.5 + (1 - Math.Exp(-(v - 0.5) * 2)) / 2;
                    luts[c][r] = (ushort)Math.Max(0, Math.Min(65535, v * 65535));
                }
            }

            var type = frame.FrameType;
            int w = type.Width, h = type.Height;
            var l8 = luts.Select(l => l.Select(v => (byte)(v >> 8)).ToArray()).ToArray();
            var sc = _scene;
            unsafe
            {
                fixed (byte* r = sc[0], g = sc[1], bl = sc[2])
                fixed (byte* lr = l8[0], lg = l8[1], lb = l8[2])
                fixed (ushort* wr = luts[0], wg = luts[1], wb = luts[2])
                {
                    byte*[] planes = { r, g, bl };
                    byte*[] lut8 = { lr, lg, lb };
                    ushort*[] lut16 = { wr, wg, wb };
                    for (int y = 0; y < h; y++)
                    {
                        byte* dst = (byte*)frame.Ptr + (long)y * w * type.BytesPerPixel;
                        int i = y * w;
                        switch (type.BytesPerPixel)
                        {
                            case 1:
                            case 2:
                                // a bayer sensor gives one colour per pixel in the mono formats (RGGB)
                                int c0 = Mono ? 1 : ((y & 1) == 0 ? 0 : 1), c1 = Mono ? 1 : ((y & 1) == 0 ? 1 : 2);
                                if (type.BytesPerPixel == 1)
                                    for (int x = 0; x < w; x++, i++)
                                        dst[x] = (x & 1) == 0 ? lut8[c0][planes[c0][i]] : lut8[c1][planes[c1][i]];
                                else
                                    for (int x = 0; x < w; x++, i++)
                                        ((ushort*)dst)[x] = (x & 1) == 0 ? lut16[c0][planes[c0][i]] : lut16[c1][planes[c1][i]];
                                break;
                            case 3:
                            case 4:
                                int bpp = type.BytesPerPixel;
                                if (Mono)
                                    for (int x = 0; x < w; x++, i++, dst += bpp)
                                    {
                                        dst[0] = dst[1] = dst[2] = lg[g[i]];
                                        if (bpp == 4) dst[3] = 255;
                                    }
                                else
                                    for (int x = 0; x < w; x++, i++, dst += bpp)
                                    {
                                        dst[0] = lb[bl[i]];
                                        dst[1] = lg[g[i]];
                                        dst[2] = lr[r[i]];
                                        if (bpp == 4) dst[3] = 255;
                                    }
                                break;
                            default:
                                for (int x = 0; x < w; x++, i++, dst += 8)
                                {
                                    ushort* d = (ushort*)dst;
                                    d[0] = Mono ? wg[g[i]] : wb[bl[i]];
                                    d[1] = wg[g[i]];
                                    d[2] = Mono ? wg[g[i]] : wr[r[i]];
                                    d[3] = 65535;
                                }
                                break;
                        }
                    }
                }
                // a marker that moves with each frame, so that live video is seen to be live
                int marker = (int)(frameNumber * 8 % Math.Max(1, w));
                for (int y = 0; y < h / 8; y++)
                {
                    byte* px = (byte*)frame.Ptr + ((long)y * w + marker) * type.BytesPerPixel;
                    for (int b = 0; b < type.BytesPerPixel; b++)
                        px[b] = 255;
                }
            }
        }

        #endregion
    }
}
