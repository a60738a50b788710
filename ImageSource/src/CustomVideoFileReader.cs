/*
 * Reads a raw sensor video file made of a fixed header followed by frame records. Each record is a
 * marker byte, a 4-byte timestamp, a 4-byte payload size and the payload. Open checks the header,
 * works out the payload size every frame must have and builds an offset index of the full-size
 * records. ReadVideoFrame then seeks by that index and unpacks one payload into 16-bit samples in
 * the caller's descriptor. It then moves to the next frame, wrapping to the first after the last.
 */
using System;
using System.Collections.Generic;

using System.IO;
using BRARERIX.Image.Video;
using BRARERIX.Helper;
using System.Drawing.Imaging;
using BRARERIX.Image;

namespace ImageSource
{
    public class CustomVideoFileReader : IVideoFileReader
    {
        private FileStream _stream;
        /// <summary>
        /// Offset just past the header, where the first frame record begins.
        /// </summary>
        private long _startPosition;
        /// <summary>
        /// Stream offset of each indexed frame record's marker byte, in file order.
        /// </summary>
        private List<long> _index;
        private int _frameNumber;
        /// <summary>
        /// Payload length every frame must have, set by Open.
        /// </summary>
        private int _frameSize;
        /// <summary>
        /// Reused between frames; reallocated only when the payload length differs.
        /// </summary>
        private byte[] imageBuffer;
        public double FrameRate { get; private set; }

        public int FrameCount { get; private set; }

        public int BitRate { get; private set; }

        public string CodecName { get; private set; } = "Custom";

        public bool IsOpen { get; private set; }

        public int Height { get; private set; }

        public int Width { get; private set; }


        public BayerFormat Format { get; private set; }

        public void Close()
        {

            if (_stream != null)
                _stream.Close();
            IsOpen = false;
        }

        /// <summary>
        /// Any failure, including invalid header data, closes the stream and is swallowed, leaving
        /// IsOpen false.
        /// </summary>
        public void Open(string fileName)
        {
            try
            {
                _stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                byte[] buffer = new byte[BRARERIX.Image.Util.SizeOf<Header>()];
                _stream.Read(buffer, 0, buffer.Length);
                _startPosition = _stream.Position;
                var header = BRARERIX.Image.Util.FromBytes<Header>(buffer);
                if (header.Width <= 0 || header.Height <= 0 || header.BytesPerPixel <= 0)
                    throw new InvalidDataException();
                Format = (BayerFormat)header.ByerFormat;
                Width = header.Width;
                Height = header.Height;

                FrameRate = header.Framerate;
                // Bits per second of the unpacked samples, e.g. 2 bytes at 640x480 and 30 fps
                // gives 2*8*640*480*30 = 147,456,000.
                BitRate = (int) (header.BytesPerPixel * 8 * header.Width * header.Height * header.Framerate);

                long expectedSize = (long)header.BytesPerPixel * header.Width * header.Height; //16bit image
                // Two-byte samples are stored at three bytes per two samples, so 640x480x2 =
                // 614,400 bytes becomes 614,400/4*3 = 460,800.
                if (header.BytesPerPixel == 2) //compute size that is compressed with algo
                    expectedSize = (expectedSize / 4) * 3;
                if (expectedSize <= 0 || expectedSize > int.MaxValue)
                    throw new InvalidDataException();
                int size = (int)expectedSize;
                _frameSize = size;

                //now we need to create an index table over the frames
                _index = new List<long>();

                byte[] _frameHeader = new byte[4]; 
                // Walks the records from the header onward, skipping each payload by its stored
                // size.
                while (_stream.Position < _stream.Length)
                {
                    _index.Add(_stream.Position);
                    _stream.ReadByte();
                    //timestamp
                    _stream.Read(_frameHeader, 0, _frameHeader.Length);
                    int timeStamp = BitConverter.ToInt32(_frameHeader, 0);
                    //size
                    _stream.Read(_frameHeader, 0, _frameHeader.Length);
                    int frameSize = BitConverter.ToInt32(_frameHeader, 0);
                    // A record whose size field differs ends the frame data; it is taken out of
                    // the index and indexing stops.
                    if (size != frameSize)
                    {
                        _index.RemoveAt(_index.Count - 1);
                        break; //wenn nicht die länge erwartet ist dann müssten da die restlichen bytes in der Datei dran sein mit der Checksumme
                    }
                    _stream.Seek(frameSize, SeekOrigin.Current);
                }
                // A file without a single full-size frame record counts as invalid.
                if (_index.Count == 0)
                    throw new InvalidDataException();
                FrameCount = _index.Count;
                IsOpen = true;
            }
            catch
            {
                Close();
            }

        }

         
        /// <summary>
        /// Does nothing while not open. The descriptor is created when it is null or has a
        /// different size, otherwise it is overwritten in place.
        /// </summary>
        public unsafe void ReadVideoFrame(ref ImageDescriptor desc)
        {
            if (IsOpen)
            {
                long pos = _index[_frameNumber];
                _stream.Seek(pos, SeekOrigin.Begin);
                //marker = 0x25
                byte[] _frameHeader = new byte[4]; //temp slot
                _stream.ReadByte();
                //timestamp
                _stream.Read(_frameHeader, 0, _frameHeader.Length);
                int timeStamp = BitConverter.ToInt32(_frameHeader, 0);
                //size
                _stream.Read(_frameHeader, 0, _frameHeader.Length);
                int frameSize = BitConverter.ToInt32(_frameHeader, 0);
                // Rejects an index entry that no longer points at a record of the expected size.
                if (frameSize != _frameSize)
                    throw new InvalidDataException();
                if (imageBuffer == null || imageBuffer.Length != frameSize)
                    imageBuffer = new byte[frameSize];
                _stream.Read(imageBuffer, 0, imageBuffer.Length);

                InStackProfiler.StartSection("Decompress12BitTo16Bit");
                if (desc == null || desc.Width != this.Width || desc.Height != this.Height)
                    ImageDescriptor.Create(Width, Height, ImageType.SampleBasedColor, ref desc, true);
                using (var data = desc.GetImageData(ImageLockMode.WriteOnly, false))
                {
                    BRARERIX.Image.Util.Decompress12BitTo16Bit(imageBuffer, data.BytePtr);
                }
                InStackProfiler.EndSection();
                _frameNumber++;
                if (_frameNumber >= FrameCount)
                    _frameNumber = 0; //set position to start of video
                


            }
        }
    }

}
