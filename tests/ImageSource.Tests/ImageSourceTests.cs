/*
 * Drives image sources through a host that records, for each delivered frame, its width, height,
 * type and a sampled mean level in 0 to 1, plus each property change. Each test gets a source from
 * a factory (the simulated mono camera, or an AVI that ffmpeg writes to the temp folder), sets
 * property interfaces found by property, element and interface ID, starts live and waits on
 * Host.Next for fresh frames. Assertions then compare sizes, types and brightness levels. Host
 * locks Frames when adding, clearing and reading in Next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using BRARERIX.Image;
using ImageSource;
using Xunit;

namespace ImageSourceTests
{
    /// <summary>The host side of a source: keeps the size, type and mean level of each frame.</summary>
    class Host : ImageSourceEventContext
    {
        public readonly List<Tuple<int, int, ImageType, double>> Frames = new List<Tuple<int, int, ImageType, double>>();
        public readonly List<string> Events = new List<string>();

        public unsafe void OnImageReady(ImageReadyEventArgs e)
        {
            var d = e.ImageDescriptor;
            double sum = 0;
            int n = 0;
            using (var data = d.GetImageData(ImageLockMode.ReadOnly, false))
            {
                // Bytes per pixel: BGRA32 gives 4, BW8 gives 1, and every other type is read as
                // one 16-bit value per pixel.
                int bpp = data.Type == ImageType.BGRA32 ? 4 : (data.Type == ImageType.BW8 ? 1 : 2);
                // Samples every 7th row and 5th column: a 1280 x 1024 frame gives 147 rows times
                // 256 columns, 37632 samples.
                for (int y = 0; y < data.Height; y += 7)
                    for (int x = 0; x < data.Width; x += 5, n++)
                    {
                        byte* p = data.BytePtr + y * data.Stride + x * bpp;
                        // 16-bit pixels are scaled by 65535; 4-byte pixels use the byte at offset
                        // 1, the green of BGRA; 1-byte pixels use their only byte. Each sample
                        // lands in 0 to 1.
                        sum += bpp == 2 ? *(ushort*)p / 65535.0 : p[bpp == 4 ? 1 : 0] / 255.0;
                    }
            }
            // Math.Max keeps an empty frame from dividing by zero: its level is 0.
            lock (Frames) Frames.Add(Tuple.Create(d.Width, d.Height, d.Type, sum / Math.Max(1, n)));
        }

        public void OnDeviceLost(DeviceLostEventArgs e) { }
        public void OnDevicePrepare() { }
        public void OnDevicePrepared() { }
        public void OnLiveStart() { }
        public void OnLiveStarted() { }
        public void OnLiveStop() { }
        public void OnPropertyInvalid(PropertyUpdateEventArgs e) { }
        public void OnPropertyBeforeChange(PropertyUpdateEventArgs e) { }
        public void OnPropertyChanging(PropertyUpdateEventArgs e) { }
        /// <summary>
        /// Stored as "PropertyID.ElementID", for example "Exposure.Value".
        /// </summary>
        public void OnPropertyChanged(PropertyUpdateEventArgs e) { lock (Events) Events.Add(e.PropertyID + "." + e.ElementID); }

        public void Clear() { lock (Frames) Frames.Clear(); }

        /// <summary>Waits for count frames that arrived after the call and returns the last one.</summary>
        public Tuple<int, int, ImageType, double> Next(int count = 2)
        {
            // Clearing first means only frames delivered after a setting change count. Taking the
            // last of at least count frames lets the result come from a later frame than the first
            // one after the change.
            Clear();
            var watch = Stopwatch.StartNew();
            // After 10 seconds without enough frames the wait fails with a TimeoutException.
            while (watch.ElapsedMilliseconds < 10000)
            {
                lock (Frames)
                    if (Frames.Count >= count)
                        return Frames.Last();
                Thread.Sleep(10);
            }
            throw new TimeoutException("no frames");
        }
    }

    public class ImageSourceTests
    {
        const string MonoCamera = "SimCam X250 Mono";

        /// <summary>
        /// Walks Properties, then Elements, then Interfaces by ID. First throws when an ID is
        /// missing, and the as cast gives null when the interface has another type.
        /// </summary>
        static T Itf<T>(ImageSource.ImageSource s, PropertyID p, PropertyElementID e, PropertyInterfaceID i) where T : class
        {
            return s.Properties.First(x => x.ID == p).Elements.First(x => x.ID == e).Interfaces.First(x => x.ID == i) as T;
        }

        [Fact]
        public void CameraDeliversFramesInTheChosenFormatAndFollowsExposure()
        {
            var host = new Host();
            var factory = new ICImageSourceFactory();
            Assert.Contains(MonoCamera, factory.Sources);
            using (var source = (ICImageSource)factory.CreateSource(MonoCamera, host))
            {
                Assert.Equal(BayerFormat.MONO, source.BayerFormat);   // read from the driver's camera information
                var format = Itf<ListValueInterface>(source, PropertyID.VideoFormat, PropertyElementID.Value, PropertyInterfaceID.MapStrings);
                Assert.Contains("Y16 (1280x1024)", format.Values);
                format.Value = "Y16 (1280x1024)";
                source.StartLive();
                var frame = host.Next();
                Assert.Equal(Tuple.Create(1280, 1024, ImageType.Y16), Tuple.Create(frame.Item1, frame.Item2, frame.Item3));

                var exposure = Itf<AbsoluetValueInterface>(source, PropertyID.Exposure, PropertyElementID.Value, PropertyInterfaceID.AbsoluteValue);
                // Exposure drops from 0.004 to 0.001, a ratio of 0.25. The level ratio checked
                // below may lie between 0.2 and 0.35.
                exposure.Value = 0.004;
                var bright = host.Next().Item4;
                exposure.Value = 0.001;
                var dark = host.Next().Item4;
                // Reads the value back from the driver's VCD property, so the setting is proved to
                // have reached the device, compared to 6 decimals.
                var device = (BRARERIX.Imaging.VCDAbsoluteValueProperty)source.IC.VCDPropertyItems.FindInterface(
                    BRARERIX.Imaging.VCDIDs.VCDID_Exposure, BRARERIX.Imaging.VCDIDs.VCDElement_Value, BRARERIX.Imaging.VCDIDs.VCDInterface_AbsoluteValue);
                Assert.Equal(0.001, device.Value, 6);
                Assert.InRange(dark / bright, 0.2, 0.35);
                source.StopLive();
            }
        }

        [Fact]
        public void AutoWdrStacksTheMultiFrameOutputIntoY16()
        {
            var host = new Host();
            using (var source = (ICImageSource)new ICImageSourceFactory().CreateSource(MonoCamera, host))
            {
                // With AutoWDR the test waits for four frames and expects them stacked into Y16
                // with a level neither near black nor near saturation.
                source.AutoWDR = true;
                source.StartLive();
                var frame = host.Next(4);
                Assert.Equal(ImageType.Y16, frame.Item3);
                Assert.InRange(frame.Item4, 0.05, 0.95);
                source.StopLive();
                source.AutoWDR = false;
            }
        }

        [Fact]
        public void AvailabilityFollowsMultiFrameOutputAndToneMapping()
        {
            var host = new Host();
            using (var source = (ICImageSource)new ICImageSourceFactory().CreateSource(MonoCamera, host))
            {
                var exposure = Itf<AbsoluetValueInterface>(source, PropertyID.Exposure, PropertyElementID.Value, PropertyInterfaceID.AbsoluteValue);
                var mfo = Itf<SwitchInterface>(source, PropertyID.MultiFrameOutputMode, PropertyElementID.Value, PropertyInterfaceID.Switch);
                var mfoAuto = Itf<SwitchInterface>(source, PropertyID.MultiFrameOutputMode, PropertyElementID.Auto, PropertyInterfaceID.Switch);
                var exposure0 = Itf<AbsoluetValueInterface>(source, PropertyID.MultiFrameOutputMode, PropertyElementID.Exposure0, PropertyInterfaceID.AbsoluteValue);

                Assert.True(exposure.Available);
                Assert.False(mfoAuto.Available);
                Assert.False(exposure0.Available);   // the MFO Auto switch is not offered while MFO is off

                // Turning multi-frame output on takes plain Exposure away and offers the per-frame
                // Exposure0. Its Auto switch then hides Exposure0 again. Both switches are turned
                // off, Auto first, before Exposure is checked once more.
                mfo.Switch = true;
                Assert.False(exposure.Available);
                Assert.True(exposure0.Available);
                mfoAuto.Switch = true;
                Assert.False(exposure0.Available);
                mfoAuto.Switch = false;
                mfo.Switch = false;
                Assert.True(exposure.Available);
            }
        }

        [Fact]
        public void VideoFilePlays()
        {
            var path = Path.Combine(Path.GetTempPath(), "imagesource-test-" + Guid.NewGuid() + ".avi");
            // One second at 25 frames per second gives a 25-frame 160 x 120 test pattern. ffmpeg
            // must be on the path, and the test waits for it to exit before opening the file.
            var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y -f lavfi -i testsrc=size=160x120:rate=25 -t 1 -c:v mpeg4 \"" + path + "\"") { UseShellExecute = false });
            ffmpeg.WaitForExit();
            try
            {
                var host = new Host();
                using (var source = (VideoImageSource)new VideoImageSourceFactory().CreateSource(path, host))
                {
                    Assert.True(source.DeviceValid);
                    Assert.Equal("RGB32 (160x120)", Itf<ListValueInterface>(source, PropertyID.VideoFormat, PropertyElementID.Value, PropertyInterfaceID.MapStrings).Value);
                    source.StartLive();
                    var frame = host.Next(30);   // more than the file holds: playback loops
                    Assert.Equal(Tuple.Create(160, 120), Tuple.Create(frame.Item1, frame.Item2));
                    Assert.InRange(frame.Item4, 0.05, 0.95);
                    source.StopLive();
                }
            }
            finally
            {
                // The temp file is deleted even when an assertion fails.
                File.Delete(path);
            }
        }

        [Fact]
        public void PausedVideoStepsBackToTheFrameShownBefore()
        {
            var path = Path.Combine(Path.GetTempPath(), "imagesource-test-" + Guid.NewGuid() + ".avi");
            // The geq filter sets frame N's luma to 40 + 6N. One frame step is then about 6/255,
            // roughly 0.024, which the 0.01 to 0.05 range below allows for.
            var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y -f lavfi -i color=black:size=160x120:rate=25,geq=lum=40+N*6:cb=128:cr=128 -t 1 -c:v mpeg4 -q:v 2 \"" + path + "\"") { UseShellExecute = false });
            ffmpeg.WaitForExit();
            try
            {
                var host = new Host();
                using (var video = new VideoFile(path))
                {
                    // Here the VideoFile is used directly, and its ImageReady event is forwarded
                    // to the host with the file's current descriptor.
                    video.ImageReady += (s, e) => host.OnImageReady(new ImageReadyEventArgs(video.ImageDescriptor));
                    // Single makes the check strict: a step must show exactly one frame. Single
                    // throws if none arrives within 10 seconds or if more than one does.
                    Func<Action, double> shown = step =>   // the level of the one frame a step shows
                    {
                        host.Clear();
                        step();
                        var watch = Stopwatch.StartNew();
                        while (host.Frames.Count == 0 && watch.ElapsedMilliseconds < 10000)
                            Thread.Sleep(10);
                        return host.Frames.Single().Item4;
                    };
                    video.Play();
                    // Waiting for three frames confirms playback runs before it is paused. The
                    // short sleep lets frames already in flight arrive before stepping.
                    host.Next(3);
                    video.Pause = true;
                    Thread.Sleep(100);
                    var before = shown(() => video.StepForward());
                    var last = shown(() => video.StepForward());
                    Assert.InRange(last - before, 0.01, 0.05);   // one frame brighter
                    // Stepping back must show the earlier frame again, within 0.005 of its level.
                    Assert.InRange(shown(() => video.StepBackward()), before - 0.005, before + 0.005);
                    video.Stop();
                }
            }
            finally
            {
                // The temp file is deleted even when an assertion fails.
                File.Delete(path);
            }
        }
    }
}
