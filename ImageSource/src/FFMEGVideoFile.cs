/*
 * Adapts an FFmpeg-based reader to the video reader contract. Each frame is decoded into one
 * 24-bit RGB bitmap allocated at Open and then copied into the caller's descriptor. Size, rate,
 * bitrate, codec and open state come straight from the wrapped reader.
 */
using System;

using Accord.Video.FFMPEG;
using System.Drawing;
using Util;
using System.Drawing.Imaging;
using BRARERIX.Image;

namespace ImageSource
{
    public class FFMEGVideoFile : IVideoFileReader
    {
        private Bitmap VideoFrame { get; set; }
        private VideoFileReader _reader = new VideoFileReader();

        public double FrameRate
        {
            get
            {
                return _reader.FrameRate;
            }
        }

        public int FrameCount
        {
            get
            {
                return (int)_reader.FrameCount;
            }
        }

        public int BitRate
        {
            get
            {
                return _reader.BitRate;
            }
        }

        public string CodecName
        {
            get
            {
                return _reader.CodecName;
            }
        }

        public bool IsOpen
        {
            get
            {
                return _reader.IsOpen;
            }
        }

        public int Height
        {
            get
            {
                return _reader.Height;
            }
        }

        public int Width
        {
            get
            {
                return _reader.Width;
            }
        }

        

        /// <summary>
        /// Never assigned, so it always reports the default value, MONO.
        /// </summary>
        public BayerFormat Format
        {
            get; private set;
        }

        public void Close()
        {
            _reader.Close();
        }

        /// <summary>
        /// Failures are logged and swallowed; callers learn of them only through IsOpen.
        /// </summary>
        public void Open(string fileName)
        {
            try
            {
                _reader.Open(fileName);
                // Allocated once at the opened file's size and reused for every frame.
                VideoFrame = new Bitmap(Width, Height, PixelFormat.Format24bppRgb);
            }
            catch (Exception e)
            {
                Log.WriteException(e);
            }


        }

        public void ReadVideoFrame(ref ImageDescriptor desc)
        {
            // Decoding writes straight into the locked bitmap memory, which must be unlocked
            // before the copy.
            var data = VideoFrame.LockBits(new Rectangle(0, 0, VideoFrame.Width, VideoFrame.Height), ImageLockMode.ReadWrite, VideoFrame.PixelFormat);
            _reader.ReadVideoFrame(data);
            VideoFrame.UnlockBits(data);

            ImageDescriptor.CreateCopy(VideoFrame, ref desc, true);
        }
    }
}
