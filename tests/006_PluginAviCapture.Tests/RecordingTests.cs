using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BRARERIX.Image;
using ImageSource;
using Xunit;

public class RecordingTests
{
    /// <summary>
    /// The plugin on a simulated camera in the given pixel format (smallest size), with the codec
    /// chosen in its list and its file set; returns the plugin and the host.
    /// </summary>
    static (PluginAviCapture.PluginAviCapture, TestHost) Plugin(VideoCaptureDevice device, string pixelFormat, string codec, string file)
    {
        device.VideoFormat = device.VideoFormats.Where(f => f.StartsWith(pixelFormat + " ")).OrderBy(f => FormatArea(f)).First();
        device.Framerate = device.Framerates.Last(r => float.Parse(r.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture) >= 7.5f);
        var host = new TestHost();
        var plugin = (PluginAviCapture.PluginAviCapture)new PluginAviCapture.PluginAviCaptureFactory().CreateInstance(host);
        plugin.OnLoad();
        host.ChangeDevice(device);
        var codecs = (TestHost.ListButton)host.Items["Codec"];
        codecs.SelectedItem = codec;
        Assert.Equal(codec, codecs.SelectedItem);
        typeof(PluginAviCapture.PluginAviCapture).GetField("_filename", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(plugin, file);
        return (plugin, host);
    }

    static int FormatArea(string format)
    {
        var size = format.Substring(format.IndexOf('(') + 1).Split(')')[0].Split('x');
        return int.Parse(size[0]) * int.Parse(size[1]);
    }

    /// <summary>Records while the camera delivers the given number of frames; returns copies of those frames.</summary>
    static List<ushort[]> Record(VideoCaptureDevice device, TestHost host, int frames)
    {
        var seen = new List<ushort[]>();
        var done = new ManualResetEventSlim();
        EventHandler<ImageReadyEventArgs> count = (s, e) =>
        {
            if (seen.Count < frames)
                seen.Add(Pixels(e.ImageDescriptor));
            if (seen.Count == frames)
                done.Set();
        };
        ((TestHost.Button)host.Items["Start"]).PerformClick();
        device.ImageReady += count;
        device.Start();
        Assert.True(done.Wait(20000), "camera delivered no frames");
        device.Stop();
        device.ImageReady -= count;
        Thread.Sleep(500);
        ((TestHost.Button)host.Items["Stop"]).PerformClick();
        return seen;
    }

    /// <summary>Grey values on the 16-bit scale.</summary>
    static unsafe ushort[] Pixels(ImageDescriptor desc)
    {
        var result = new ushort[desc.Width * desc.Height];
        using (var data = desc.GetImageData(System.Drawing.Imaging.ImageLockMode.ReadOnly, false))
            for (int y = 0; y < desc.Height; y++)
                for (int x = 0; x < desc.Width; x++)
                    result[y * desc.Width + x] = desc.Type == ImageType.BW8 ? (ushort)(data.BytePtr[y * data.Stride + x] << 8) : ((ushort*)(data.BytePtr + y * data.Stride))[x];
        return result;
    }

    [Fact]
    public void RecordingWithCodecGivesAviOfFrameSizeAndCount()
    {
        var file = Path.Combine(Path.GetTempPath(), "aviplugin_mjpeg.avi");
        File.Delete(file);
        using (var device = new VideoCaptureDevice(VideoCaptureDevice.UniqueDeviceList.First()))
        {
            var (plugin, host) = Plugin(device, "RGB32", "Motion JPEG", file);
            var frames = Record(device, host, 12).Count;
            plugin.OnClose();

            var video = new FFMEGVideoFile();
            video.Open(file);
            Assert.True(video.IsOpen);
            Assert.Equal(frames, video.FrameCount);
            Assert.Equal(device.VideoFormatCurrrent, new System.Drawing.Size(video.Width, video.Height));
            ImageDescriptor frame = null;
            video.ReadVideoFrame(ref frame);
            Assert.Equal(device.VideoFormatCurrrent, frame.Size);
            video.Close();
            File.Delete(file);
        }
    }

    [Theory]
    [InlineData("Y16")]
    [InlineData("Y800")]
    public void RawRecordingReadsBackThroughCustomVideoFileReader(string pixelFormat)
    {
        var file = Path.Combine(Path.GetTempPath(), "aviplugin_raw.avi");
        File.Delete(file);
        using (var device = new VideoCaptureDevice(VideoCaptureDevice.UniqueDeviceList.First()))
        {
            var (plugin, host) = Plugin(device, pixelFormat, "Uncompressed", file);
            var frames = Record(device, host, 5);
            plugin.OnClose();

            var reader = new CustomVideoFileReader();
            reader.Open(file);
            Assert.True(reader.IsOpen);
            Assert.Equal(frames.Count, reader.FrameCount);
            Assert.Equal(device.VideoFormatCurrrent.Width, reader.Width);
            ImageDescriptor frame = null;
            foreach (var expected in frames)
            {
                reader.ReadVideoFrame(ref frame);
                Assert.Equal(expected.Select(v => v >> 4), Pixels(frame).Select(v => v >> 4));
            }
            reader.Close();
            File.Delete(file);
        }
    }
}
