/*
 * Provides the writers behind IAviWriter. CreateAvi returns an AviFile-based writer when given an
 * IAviCodec. Otherwise it treats the argument as the capture device and returns a raw writer,
 * which packs each frame's ImageDescriptor to 12 bit and stores it in a chunked file.
 * DeafultAviCodec and DefaultAviWriter forward their interface members to the AviWriter base
 * classes. AvailableCodecs is the system codec list with "Uncompressed" appended at the end.
 */
using AviWriter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace PluginAviCapture
{
    public class DeafultAviCodec : AviWriter.AviCodec, IAviCodec
    {
        public DeafultAviCodec(string name) : base(name)
        {
        }

        bool IAviCodec.HasDialog => base.HasDialog;

        string IAviCodec.Name => base.Name;

        void IAviCodec.Load(string filename)
        {
            base.Load(filename);
        }

        void IAviCodec.Save(string filename)
        {
            base.Save(filename);
        }

        bool IAviCodec.ShowDialog(IntPtr handle)
        {
            return base.ShowDialog(handle);
        }
    }

    public class DefaultAviWriter : AviFile, IAviWriter
    {
        public DefaultAviWriter(string fileName, object codec, int width, int height, float fps) :
            base(fileName, (AviCodec)codec, width, height, fps)
        {
        }

        public void AddFrame(BRARERIX.Image.ImageDescriptor desc)
        {

        }

        void IAviWriter.AddFrame(System.Drawing.Bitmap bmp)
        {
            base.AddFrame(bmp);
        }

        void IAviWriter.Close()
        {
            base.Close();
        }
    }

    /// <summary>
    /// The file holds a header followed by one chunk per frame: a type byte, a 4-byte frame index,
    /// a 4-byte payload length, then the packed pixel data. The integers come from BitConverter, so
    /// they are in the machine's byte order.
    /// </summary>
    class  QickAndDirtyRawVideoWriter : IAviWriter
    {
        enum ChunkType
        {
            Frame=0x1
        }
        FileStream _stream;
        int _bytesPerFrame;
        /// <summary>
        /// Cleared by Close. AddFrame checks it both before and inside the lock, so no frame is
        /// written once Close has run.
        /// </summary>
        volatile bool _running = true;
        string _path;
        byte[] _buffer;
        /// <summary>
        /// Shared by AddFrame and Close so that a frame write and the closing of the stream never
        /// overlap.
        /// </summary>
        volatile object _lockObj = new object();
        int _cnt;
        int _frameCount = 0;
        int _flushCnt = 0;
        BRARERIX.Image.Video.Header _header;

        public QickAndDirtyRawVideoWriter(string path, ImageSource.VideoCaptureDevice device, int width, int height, float fps)
        {
            _path = path;
            _flushCnt = (int)fps;
            _bytesPerFrame = width * height * 2;
            _header = CreateHeader(device);
        }

        private BRARERIX.Image.Video.Header CreateHeader(ImageSource.VideoCaptureDevice device)
        {
            var header = new BRARERIX.Image.Video.Header();
            header.Guid = Guid.Parse("{809d6b26-65d2-4048-ad50-dc67c08cce30}");
            header.Width = device.VideoFormatCurrrent.Width;
            header.Height = device.VideoFormatCurrrent.Height;
            // Every frame is written as 16-bit samples packed to 12 bit (8-bit frames are widened),
            // which the reader expects of 2 bytes per pixel.
            header.BytesPerPixel = 2;
            header.ByerFormat = (int)device.BayerFormat;
            // The device reports the frame rate as a string that may use a comma as decimal
            // separator. For example, "29,97" becomes "29.97" and parses as 29.97 under the
            // invariant culture, whatever the current culture is.
            header.Framerate = float.Parse(device.Framerate.Replace(",", "."),  System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            return header;
        }

        public void AddFrame(BRARERIX.Image.ImageDescriptor desc)
        {
            if(_running)
            {
                lock (_lockObj)
                {
                    if (!_running)
                    {
                        return;
                    }
                    try
                    {
                        // The file is opened on the first frame, not in the constructor. Any
                        // existing file at _path is deleted first, and the header is written once,
                        // before any chunk.
                        if (_stream == null)
                        {
                            if (System.IO.File.Exists(_path))
                            {
                                System.IO.File.Delete(_path);
                            }

                            _stream = System.IO.File.Create(_path);
                            var headerBytes = BRARERIX.Image.Util.GetBytes(_header);
                            _stream.Write(headerBytes, 0, headerBytes.Length);
                        }

                        BRARERIX.Helper.InStackProfiler.StartSection("Compress - 16bit to 12 bit");
                        // _buffer is passed by ref so the packer can fill it or supply a new
                        // array. The chunk records _buffer.Length, not _bytesPerFrame.
                        BRARERIX.Image.Util.Compress16BitTo12Bit(desc, ref _buffer);
                        BRARERIX.Helper.InStackProfiler.EndSection();

                        BRARERIX.Helper.InStackProfiler.StartSection("SaveToFile");

                        _stream.WriteByte((byte)ChunkType.Frame);
                        _stream.Write(BitConverter.GetBytes(_frameCount), 0, 4);
                        _stream.Write(BitConverter.GetBytes(_buffer.Length), 0, 4);
                        _stream.Write(_buffer, 0, _buffer.Length);
                        _cnt++;

                        // _cnt counts frames since the last flush, so the stream is flushed after
                        // frames 5, 10, 15 and so on.
                        if (_cnt >= 5)
                        {
                            _cnt = 0;
                            _stream.Flush();
                        }
                        BRARERIX.Helper.InStackProfiler.EndSection();
                        // This is only incremented after a successful write, so a frame that
                        // throws does not use up an index.
                        _frameCount++;
                    }
                    catch (System.IO.IOException e)
                    {
                        Util.Log.WriteException(e);
                    }
                    catch (Exception e)
                    {
                        Util.Log.WriteException(e);
                    }
                }
            }
        }

        public void AddFrame(System.Drawing.Bitmap bmp)
        {
            // This writer only accepts ImageDescriptor frames; a bitmap frame always throws.
            throw new NotSupportedException();
        }

        public void Close()
        {
            if (_running)
            {
                // Cleared before the lock is taken. An AddFrame already waiting on the lock then
                // returns without writing once it gets in, and later Close calls do nothing.
                _running = false;
                lock (_lockObj)
                {
                    if (_stream != null)
                    {
                        _stream.Close();
                        _stream.Dispose();
                        _stream = null;
                    }
                }
            }
        }
        #region IDisposable Support
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        protected virtual void Dispose(bool disposing)
        {
            // Only the first call acts; with disposing true it closes the stream through Close.
            if (!disposedValue)
            {
                if (disposing)
                {
                    Close();
                }

                disposedValue = true;
            }
        }

        // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(true);
        }
        #endregion
    }

    public static class AviWriterService
    {
        public static List<string> AvailableCodecs
        {
            get
            {
                // ToList builds a new list, so appending "Uncompressed" leaves
                // AviCodec.AvailableCodecs unchanged.
                var result = AviWriter.AviCodec.AvailableCodecs.ToList();
                result.Add("Uncompressed");
                return result;
            }
        }

        public static IAviWriter CreateAvi(string fileName, object codec, int width, int height, float fps)
        {
            if(codec is IAviCodec)
            {
                return new DefaultAviWriter(fileName, codec, width, height, fps);
            }
            else
            {
                // Any argument that is not an IAviCodec is cast to the capture device, and the
                // cast throws InvalidCastException for any other type.
                return new QickAndDirtyRawVideoWriter(fileName, (ImageSource.VideoCaptureDevice)codec, width, height, fps);
            }
        }
    }
}
