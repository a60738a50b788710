// Stand-in for the AVI writer library's AviCodec (a video-for-windows compressor and its settings). The codecs are
// encoders of Debian's ffmpeg; AviFile hands the frames to it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace AviWriter
{
    public class AviCodec : IDisposable
    {
        // Name, ffmpeg output options ({0} = quantiser from the quality setting, or none), whether it has a quality setting.
        static readonly string[][] Codecs =
        {
            new[] { "Cinepak Codec by Radius", "-c:v cinepak", "" },
            new[] { "Microsoft Video 1", "-c:v msvideo1", "" },
            new[] { "Intel IYUV codec", "-c:v rawvideo -pix_fmt yuv420p -vtag IYUV", "" },
            new[] { "Full Frames (Uncompressed)", "-c:v rawvideo -pix_fmt bgr24", "" },
            new[] { "Motion JPEG", "-c:v mjpeg -pix_fmt yuvj420p -q:v {0}", "q" },
            new[] { "MPEG-4 Part 2 (XVID)", "-c:v mpeg4 -vtag XVID -q:v {0}", "q" },
        };

        readonly string[] _codec;

        /// <summary>Quality in percent (1..100) for codecs with a setting.</summary>
        public int Quality { get; set; } = 75;

        public static IEnumerable<string> AvailableCodecs => Codecs.Select(c => c[0]);

        public AviCodec(string name)
        {
            _codec = Codecs.FirstOrDefault(c => c[0] == name);
            if (_codec == null)
                throw new ArgumentException("Codec not available: " + name);
        }

        public string Name => _codec[0];

        public bool HasDialog => _codec[2] != "";

        /// <summary>The ffmpeg output options of this codec with its current settings.</summary>
        internal string EncoderOptions => string.Format(CultureInfo.InvariantCulture, _codec[1], 2 + (100 - Quality) * 29 / 99);

        public void Load(string filename)
        {
            Quality = Math.Max(1, Math.Min(100, int.Parse(File.ReadAllText(filename).Trim(), CultureInfo.InvariantCulture)));
        }

        public void Save(string filename)
        {
            File.WriteAllText(filename, Quality.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Shows the quality setting; true when it was confirmed.</summary>
        public bool ShowDialog(IntPtr handle)
        {
            if (!HasDialog)
                return false;
            // Modal to the given window: shown on that window's thread.
            var owner = Control.FromHandle(handle);
            if (owner != null && owner.InvokeRequired)
                return (bool)owner.Invoke(new Func<bool>(() => ShowDialog(handle)));
            using (var form = new Form { Text = Name, FormBorderStyle = FormBorderStyle.FixedDialog, ClientSize = new System.Drawing.Size(300, 110), StartPosition = FormStartPosition.CenterScreen, MinimizeBox = false, MaximizeBox = false })
            {
                var label = new Label { Text = "Quality: " + Quality, Location = new System.Drawing.Point(10, 10), AutoSize = true };
                var bar = new TrackBar { Minimum = 1, Maximum = 100, Value = Quality, TickFrequency = 10, Location = new System.Drawing.Point(10, 30), Width = 280 };
                bar.ValueChanged += (s, e) => label.Text = "Quality: " + bar.Value;
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(130, 78) };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(212, 78) };
                form.Controls.AddRange(new Control[] { label, bar, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog(owner) != DialogResult.OK)
                    return false;
                Quality = bar.Value;
                return true;
            }
        }

        public void Dispose()
        {
        }
    }
}
