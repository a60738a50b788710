using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;

namespace BRARERIX.Image
{
    /// <summary>
    /// An image in memory of one ImageType: either owned (allocated here and freed on Dispose) or
    /// adapted over memory someone else owns. Lines are stored top row first, Stride bytes apart,
    /// with no padding; YUV8_planar holds its three planes one after the other.
    /// Pixels are reached through GetImageData; memory that is still locked by an ImageData is
    /// freed only when the last ImageData is disposed.
    /// </summary>
    public class ImageDescriptor : IDisposable
    {
        private IntPtr _data;
        private readonly bool _owned;
        private int _locks;
        private int _disposed;

        public int Width { get; private set; }
        public int Height { get; private set; }
        public ImageType Type { get; private set; }
        internal int Stride { get; private set; }
        public Size Size => new Size(Width, Height);
        public uint ID { get; set; }

        /// <summary>Bytes of all lines of all planes.</summary>
        internal int BufferSize => Stride * Height * ColorInfo.GetPlaneCount(Type);

        private ImageDescriptor(IntPtr data, int width, int height, ImageType type, bool owned)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentException("Image size must be positive.");
            Width = width;
            Height = height;
            Type = type;
            Stride = width * ColorInfo.GetBitsPerPixel(type) / 8 / ColorInfo.GetPlaneCount(type);
            _owned = owned;
            _data = data;
            if (owned)
            {
                _data = Marshal.AllocHGlobal(BufferSize);
                ColorConversion.Fill(_data, BufferSize, 0);
            }
        }

        private ImageDescriptor(int width, int height, ImageType type) : this(IntPtr.Zero, width, height, type, true)
        {
        }

        /// <summary>
        /// Copies the bitmap's pixels into a new BGRA32 image. Indexed, 24-bit, 32-bit and other
        /// formats are converted.
        /// </summary>
        public ImageDescriptor(Bitmap bmp) : this(IntPtr.Zero, bmp.Width, bmp.Height, ImageType.BGRA32, true)
        {
            CopyFrom(bmp);
        }

        ~ImageDescriptor()
        {
            Free();
        }

        public static ImageDescriptor Create(int width, int height, ImageType type)
        {
            return new ImageDescriptor(width, height, type);
        }

        /// <summary>
        /// Makes desc an image of the given size and type: an existing one that already fits is
        /// kept as it is, otherwise a new one replaces it (the old one is disposed when disposeOld
        /// is set). Returns desc.
        /// </summary>
        public static ImageDescriptor Create(int width, int height, ImageType type, ref ImageDescriptor desc, bool disposeOld)
        {
            if (desc != null && desc._disposed == 0 && desc.Width == width && desc.Height == height && desc.Type == type)
                return desc;
            if (desc != null && disposeOld)
                desc.Dispose();
            desc = new ImageDescriptor(width, height, type);
            return desc;
        }

        public static ImageDescriptor Create(Size size, ImageType type, ref ImageDescriptor desc, bool disposeOld)
        {
            return Create(size.Width, size.Height, type, ref desc, disposeOld);
        }

        /// <summary>Copies a bitmap into desc (BGRA32), reusing desc when its size fits.</summary>
        public static ImageDescriptor CreateCopy(Bitmap bmp, ref ImageDescriptor desc, bool disposeOld)
        {
            Create(bmp.Width, bmp.Height, ImageType.BGRA32, ref desc, disposeOld);
            desc.CopyFrom(bmp);
            return desc;
        }

        /// <summary>Copies src into desc converted to type, reusing desc when it fits.</summary>
        public static ImageDescriptor CreateCopy(ImageType type, ImageDescriptor src, ref ImageDescriptor desc, bool disposeOld)
        {
            Create(src.Width, src.Height, type, ref desc, disposeOld);
            using (var s = src.GetImageData(ImageLockMode.ReadOnly, false))
            using (var d = desc.GetImageData(ImageLockMode.WriteOnly, false))
            {
                ColorConversion.Convert(s, d);
            }
            desc.ID = src.ID;
            return desc;
        }

        /// <summary>Wraps memory owned by the caller; Dispose does not free it.</summary>
        public static ImageDescriptor Adapt(IntPtr data, int width, int height, ImageType type)
        {
            return new ImageDescriptor(data, width, height, type, false);
        }

        /// <summary>Wraps a frame whose layout is named by its FOURCC (Y800, Y16, RGB32, BY8, BY16, ...).</summary>
        public static ImageDescriptor Adapt(IntPtr data, int width, int height, string fourcc)
        {
            return Adapt(data, width, height, FromFourCC(fourcc));
        }

        private static ImageType FromFourCC(string fourcc)
        {
            switch ((fourcc ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "Y800":
                case "Y8":
                case "GREY":
                case "GRAY8":
                    return ImageType.BW8;
                case "Y16":
                case "Y16 ":
                    return ImageType.Y16;
                case "RGB32":
                case "BGRA":
                case "BGRA32":
                case "RGBA":
                    return ImageType.BGRA32;
                case "BY8":
                case "RGGB":
                case "BA81":
                    return ImageType.BayerRggb;
                case "BY16":
                case "RG16":
                    return ImageType.BayerRggb16;
                default:
                    throw new NotSupportedException("Unsupported frame format: " + fourcc);
            }
        }

        /// <summary>
        /// Locks the pixels until the returned ImageData is disposed. With bottomUp the data starts
        /// at the last line and Stride is negative.
        /// </summary>
        public ImageData GetImageData(ImageLockMode mode, bool bottomUp)
        {
            if (_disposed != 0)
                throw new ObjectDisposedException(nameof(ImageDescriptor));
            Interlocked.Increment(ref _locks);
            var scan0 = bottomUp ? _data + Stride * (Height - 1) : _data;
            return new ImageData(this, scan0, bottomUp ? -Stride : Stride, mode);
        }

        /// <summary>Locks the pixels; type must be the image's own type.</summary>
        public ImageData GetImageData(ImageLockMode mode, ImageType type)
        {
            if (type != Type)
                throw new ArgumentException("Image is " + Type + ", not " + type + ".");
            return GetImageData(mode, false);
        }

        internal void Unlock()
        {
            if (Interlocked.Decrement(ref _locks) == 0 && _disposed != 0)
                Free();
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) == 0)
            {
                if (Volatile.Read(ref _locks) == 0)
                    Free();
                GC.SuppressFinalize(this);
            }
        }

        private void Free()
        {
            var p = Interlocked.Exchange(ref _data, IntPtr.Zero);
            if (_owned && p != IntPtr.Zero)
                Marshal.FreeHGlobal(p);
        }

        private unsafe void CopyFrom(Bitmap bmp)
        {
            var rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            var fmt = bmp.PixelFormat;
            bool indexed = (fmt & PixelFormat.Indexed) != 0;
            int srcBits = System.Drawing.Image.GetPixelFormatSize(fmt);
            if (!indexed && fmt != PixelFormat.Format24bppRgb && fmt != PixelFormat.Format32bppArgb && fmt != PixelFormat.Format32bppRgb)
            {
                using (var tmp = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppArgb))
                {
                    using (var g = System.Drawing.Graphics.FromImage(tmp))
                        g.DrawImage(bmp, rect, rect, GraphicsUnit.Pixel);
                    CopyFrom(tmp);
                }
                return;
            }
            int[] palette = null;
            if (indexed)
            {
                var entries = bmp.Palette.Entries;
                palette = new int[256];
                for (int i = 0; i < entries.Length && i < 256; i++)
                    palette[i] = entries[i].ToArgb();
            }
            var data = bmp.LockBits(rect, ImageLockMode.ReadOnly, fmt);
            try
            {
                for (int y = 0; y < Height; y++)
                {
                    byte* s = (byte*)data.Scan0 + y * data.Stride;
                    int* d = (int*)((byte*)_data + y * Stride);
                    for (int x = 0; x < Width; x++)
                    {
                        if (indexed)
                        {
                            int bit = x * srcBits;
                            int index = (s[bit >> 3] >> (8 - srcBits - (bit & 7))) & ((1 << srcBits) - 1);
                            d[x] = palette[index];
                        }
                        else if (srcBits == 24)
                        {
                            byte* p = s + x * 3;
                            d[x] = p[0] | (p[1] << 8) | (p[2] << 16) | (0xFF << 24);
                        }
                        else
                        {
                            d[x] = ((int*)s)[x] | (fmt == PixelFormat.Format32bppRgb ? (0xFF << 24) : 0);
                        }
                    }
                }
            }
            finally
            {
                bmp.UnlockBits(data);
            }
        }
    }
}
