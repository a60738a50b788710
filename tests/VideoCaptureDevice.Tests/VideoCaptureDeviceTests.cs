/*
 * Drives VideoCaptureDevice against the first listed device, a device whose name contains "Color",
 * the Camera13MP name, an image file and an unknown name. The tests check frames, snaps, format
 * changes, saved state, the cancelling of a triggered snap, the no-image report and refused
 * property changes. NextFrame is the shared helper: it subscribes to ImageReady, starts the device
 * and blocks until the first complete frame arrives. Each device is disposed by its using block,
 * and the tests that start it also call Stop.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using ImageSource;
using Xunit;

namespace VideoCaptureDeviceTests
{
    public class VideoCaptureDeviceTests
    {
        /// <summary>
        /// First throws if UniqueDeviceList is empty.
        /// </summary>
        static string Camera => VideoCaptureDevice.UniqueDeviceList.First();

        /// <summary>
        /// Starts the device and waits for a frame that carries a descriptor and a Buffer; returns
        /// the frame's type and the Buffer's size.
        /// </summary>
        static Tuple<BRARERIX.Image.ImageType, Size> NextFrame(VideoCaptureDevice dev)
        {
            var got = new ManualResetEventSlim();
            Tuple<BRARERIX.Image.ImageType, Size> frame = null;
            EventHandler<ImageReadyEventArgs> handler = (s, e) =>
            {
                // Frames without a descriptor or a Buffer are skipped. The IsSet check keeps only
                // the first complete frame, because more events can arrive before the handler is
                // removed.
                if (!got.IsSet && e.ImageDescriptor != null && e.Buffer != null)
                {
                    frame = Tuple.Create(e.ImageDescriptor.Type, new Size(e.Buffer.Width, e.Buffer.Height));
                    got.Set();
                }
            };
            dev.ImageReady += handler;
            dev.Start();
            // Waits at most 10 seconds. The device keeps running after the handler is removed, so
            // callers stop it themselves.
            Assert.True(got.Wait(10000), "no frame");
            dev.ImageReady -= handler;
            return frame;
        }

        [Fact]
        public void CameraDeliversFramesSnapsAndChangesFormat()
        {
            using (var dev = new VideoCaptureDevice(Camera))
            {
                Assert.True(dev.DeviceValid);
                Assert.IsType<ICImageSource>(dev.Source);
                // Tuple equality compares both items: the frame type in the default format is BW8,
                // and the buffer size equals VideoFormatCurrrent.
                Assert.Equal(Tuple.Create(BRARERIX.Image.ImageType.BW8, dev.VideoFormatCurrrent), NextFrame(dev));

                using (var bmp = dev.SnapImage(true, true))
                {
                    Assert.Equal(dev.VideoFormatCurrrent, bmp.Size);
                    Assert.Equal(dev.VideoFormatCurrrent, dev.ImageActiveBuffer.Size);
                }

                dev.Stop();
                // The device is stopped before VideoFormat is changed, and NextFrame then restarts
                // it in the new format.
                dev.VideoFormat = dev.VideoFormats.First(f => f.StartsWith("Y16"));
                Assert.StartsWith("Y16", dev.VideoFormat);
                Assert.Equal(Tuple.Create(BRARERIX.Image.ImageType.Y16, dev.VideoFormatCurrrent), NextFrame(dev));
                dev.Stop();
            }
        }

        [Fact]
        public void ColourSensorSnapKeepsBayerRaw()
        {
            using (var dev = new VideoCaptureDevice(VideoCaptureDevice.UniqueDeviceList.First(n => n.Contains("Color"))))
            {
                Assert.NotEqual(BayerFormat.MONO, dev.BayerFormat);
                dev.VideoFormat = dev.VideoFormats.First(f => f.StartsWith("Y16"));
                dev.Start();
                // In a Y16 format this sensor's snap returns no bitmap, while the active buffer
                // holds the raw BayerRggb16 data.
                Assert.Null(dev.SnapImage(false, true));
                Assert.Equal(BRARERIX.Image.ImageType.BayerRggb16, dev.ImageActiveBuffer.Type);
                dev.Stop();
            }
        }

        [Fact]
        public void SavedStateLoadsIntoNewInstance()
        {
            var file = Path.GetTempFileName();
            string format;
            double exposure;
            using (var dev = new VideoCaptureDevice(Camera))
            {
                format = dev.VideoFormats.Last();
                dev.VideoFormat = format;
                // Auto exposure is switched off first so that the written value applies.
                dev.FindInterface<SwitchInterface>(PropertyID.Exposure, PropertyElementID.Auto).Switch = false;
                var itf = dev.FindInterface<AbsoluetValueInterface>(PropertyID.Exposure, PropertyElementID.Value);
                exposure = (itf.Minimum + itf.Maximum) / 3;
                itf.Value = exposure;
                // The value read back is the one stored, so the later comparison doesn't depend on
                // whether the device kept the exact value written.
                exposure = itf.Value;
                dev.SaveDeviceState(file);
            }
            using (var dev = new VideoCaptureDevice(Camera))
            {
                dev.ResetProperties();
                // Resetting and turning auto exposure on means the load must change both the
                // switch and the value.
                dev.FindInterface<SwitchInterface>(PropertyID.Exposure, PropertyElementID.Auto).Switch = true;
                dev.LoadDevieState(file);
                Assert.Equal(format, dev.VideoFormat);
                Assert.False(dev.FindInterface<SwitchInterface>(PropertyID.Exposure, PropertyElementID.Auto).Switch);
                // The exposure is compared to 6 decimal places.
                Assert.Equal(exposure, dev.FindInterface<AbsoluetValueInterface>(PropertyID.Exposure, PropertyElementID.Value).Value, 6);
            }
            File.Delete(file);
        }

        [Fact]
        public void ImageFileOpensAsDevice()
        {
            // The image is a single colour, so any point picked reads (200, 100, 50).
            var file = Path.Combine(Path.GetTempPath(), "vcd_test.png");
            using (var bmp = new Bitmap(64, 48))
            {
                using (var g = Graphics.FromImage(bmp))
                    g.Clear(Color.FromArgb(255, 200, 100, 50));
                bmp.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            }
            using (var dev = new VideoCaptureDevice(file))
            {
                Assert.True(dev.DeviceValid);
                Assert.IsType<BitmapImageSource>(dev.Source);
                // An image file's UniqueName is its path.
                Assert.Equal(file, dev.UniqueName);
                Assert.Equal(new Size(64, 48), NextFrame(dev).Item2);
                var c = dev.PickColor(10, 10);
                Assert.Equal(new[] { 200, 100, 50 }, new int[] { c.R, c.G, c.B });
                dev.Stop();
            }
            File.Delete(file);
        }

        [Fact]
        public void UnknownNameGivesInvalidDevice()
        {
            // A name that matches no device still constructs, but it is invalid and has no Source.
            using (var dev = new VideoCaptureDevice("No such camera 0000"))
            {
                Assert.False(dev.DeviceValid);
                Assert.Null(dev.Source);
            }
        }

        [Fact]
        public void CancelEndsWaitingSnapWithNull()
        {
            using (var dev = new VideoCaptureDevice(Camera))
            {
                // NextFrame leaves the device running. Trigger mode then stops new frames, so the
                // asynchronous snap waits until it is cancelled and ends within one second with a
                // null result.
                NextFrame(dev);
                dev.FindInterface<SwitchInterface>(PropertyID.TriggerMode, PropertyElementID.Value).Switch = true;
                Thread.Sleep(300);
                var snap = dev.SnapImageAsync();
                dev.CancelAsyncImageSnap();
                Assert.True(snap.Wait(1000));
                Assert.Null(snap.Result);
                dev.Stop();
            }
        }

        const string Camera13MP = "SimCam X457 Color 13MP";

        [Fact]
        public void ExposureLongerThanFiveSecondsReportsNoImages()
        {
            using (var dev = new VideoCaptureDevice(Camera))
            using (var noImages = new ManualResetEventSlim())
            {
                dev.NoImagesInLiveMode += (s, e) => noImages.Set();
                // The exposure is set to 8, above the five of the test's name, and the wait allows
                // up to 9 seconds.
                dev.FindInterface<AbsoluetValueInterface>(PropertyID.Exposure, PropertyElementID.Value).Value = 8;
                dev.Start();
                Assert.True(noImages.Wait(9000));
                dev.Stop();
            }
        }

        [Fact]
        public void Sensor13MPRefusesChangesAtFullWidthUntilTheFifthFormat()
        {
            using (var dev = new VideoCaptureDevice(Camera13MP))
            {
                int invalid = 0;
                dev.PropertyInvalid += (s, e) => invalid++;
                var gain = dev.FindInterface<AbsoluetValueInterface>(PropertyID.Gain, PropertyElementID.Value);
                // In the starting format, setting gain to 12 raises PropertyInvalid once and
                // leaves the value unchanged.
                gain.Value = 12;
                Assert.Equal(1, invalid);
                Assert.NotEqual(12, gain.Value);
                // the fallback MainViewController takes
                dev.VideoFormat = dev.VideoFormats.ToArray()[4];
                gain.Value = 12;
                // The count stays at 1, so no further refusal was raised and the gain takes the
                // value 12.
                Assert.Equal(1, invalid);
                Assert.Equal(12, gain.Value);
            }
        }
    }
}
