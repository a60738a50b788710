// Stand-in for the FFmpeg video file reader: the stream facts come from ffprobe, and the frames are
// decoded by an ffmpeg process that pipes raw BGR24 pictures, one after the other.
using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace Accord.Video.FFMPEG
{
    public class VideoFileReader : IDisposable
    {
        private Process _decoder;
        private Stream _frames;
        private byte[] _frame;

        public int Width { get; private set; }
        public int Height { get; private set; }
        public double FrameRate { get; private set; }
        public long FrameCount { get; private set; }
        public int BitRate { get; private set; }
        public string CodecName { get; private set; } = string.Empty;
        public bool IsOpen { get { return _decoder != null; } }

        private static Process Run(string program, string arguments)
        {
            var info = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = false,
                CreateNoWindow = true
            };
            return Process.Start(info);
        }

        private static string Quote(string path)
        {
            return "\"" + path.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// Unlike Accord's reader, which decodes with FFmpeg libraries loaded in process, this stub
        /// starts the ffprobe and ffmpeg programs by bare name, so both must be found when the
        /// process starts; -count_packets has ffprobe read the whole stream, and FrameCount is
        /// taken from that packet count.
        /// </summary>
        public void Open(string fileName)
        {
            Close();
            if (!File.Exists(fileName))
                throw new IOException("Cannot open the file: " + fileName);
            using (var probe = Run("ffprobe", "-v error -select_streams v:0 -count_packets -show_entries " +
                "stream=width,height,r_frame_rate,nb_read_packets,bit_rate,codec_name -of default=noprint_wrappers=1 " + Quote(fileName)))
            {
                string output = probe.StandardOutput.ReadToEnd();
                probe.WaitForExit();
                foreach (var line in output.Split('\n'))
                {
                    var kv = line.Trim().Split(new[] { '=' }, 2);
                    if (kv.Length != 2)
                        continue;
                    long n;
                    bool isNumber = long.TryParse(kv[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out n);
                    switch (kv[0])
                    {
                        case "width": Width = (int)n; break;
                        case "height": Height = (int)n; break;
                        case "nb_read_packets": FrameCount = n; break;
                        case "bit_rate": BitRate = isNumber ? (int)n : 0; break;
                        case "codec_name": CodecName = kv[1]; break;
                        case "r_frame_rate":
                            var q = kv[1].Split('/');
                            double num = double.Parse(q[0], CultureInfo.InvariantCulture);
                            double den = q.Length > 1 ? double.Parse(q[1], CultureInfo.InvariantCulture) : 1;
                            FrameRate = den != 0 ? num / den : 0;
                            break;
                    }
                }
            }
            if (Width <= 0 || Height <= 0)
                throw new IOException("No video stream in: " + fileName);
            _frame = new byte[Width * Height * 3];
            _decoder = Run("ffmpeg", "-v error -nostdin -i " + Quote(fileName) + " -f rawvideo -pix_fmt bgr24 -");
            _frames = _decoder.StandardOutput.BaseStream;
        }

        /// <summary>
        /// Decodes the next frame into a 24 bpp bitmap of the video's size; past the end of the
        /// stream the bitmap gets the last frame again.
        /// </summary>
        public void ReadVideoFrame(BitmapData data)
        {
            if (!IsOpen)
                throw new IOException("The video file is not open.");
            int read = 0;
            while (read < _frame.Length)
            {
                int n = _frames.Read(_frame, read, _frame.Length - read);
                if (n <= 0)
                    break;
                read += n;
            }
            int row = Width * 3;
            for (int y = 0; y < Math.Min(Height, data.Height); y++)
                Marshal.Copy(_frame, y * row, data.Scan0 + y * data.Stride, Math.Min(row, Math.Abs(data.Stride)));
        }

        public void Close()
        {
            if (_decoder == null)
                return;
            try
            {
                if (!_decoder.HasExited)
                    _decoder.Kill();
                _decoder.WaitForExit();
            }
            catch (InvalidOperationException)
            {
            }
            _decoder.Dispose();
            _decoder = null;
            _frames = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
