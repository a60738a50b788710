// Stand-in for the closed D3D11 renderer library BRARERIX.Graphics: a texture held as a GDI+ bitmap
// (RGB32 ignores the fourth byte, ARGB keeps alpha, L8 is an 8-bit grey palette image).
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace BRARERIX.Graphics
{
    public class Texture2D : IDisposable
    {
        private readonly PixelFormat _format;

        internal Texture2D(int width, int height, PixelFormat format)
        {
            _format = format;
            switch (format)
            {
                case PixelFormat.RGB32:
                    Bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                    break;
                case PixelFormat.ARGB:
                    Bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    break;
                default:
                    Bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                    var palette = Bitmap.Palette;
                    for (int i = 0; i < 256; i++)
                        palette.Entries[i] = Color.FromArgb(i, i, i);
                    Bitmap.Palette = palette;
                    break;
            }
        }

        internal Bitmap Bitmap { get; private set; }

        /// <summary>The pivot that DrawTexture places at its x, y.</summary>
        public PointF Handle { get; set; }

        public Size Size => Bitmap.Size;

        private int BytesPerPixel => _format == PixelFormat.L8 ? 1 : 4;

        /// <summary>
        /// Copies rows of pixels in the texture's format; a negative stride walks the rows upwards.
        /// </summary>
        public unsafe void UpdateContent(IntPtr ptr, int width, int height, int stride)
        {
            int w = Math.Min(width, Bitmap.Width), h = Math.Min(height, Bitmap.Height);
            var data = Bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, Bitmap.PixelFormat);
            try
            {
                for (int y = 0; y < h; y++)
                    System.Buffer.MemoryCopy((byte*)ptr + (long)y * stride, (byte*)data.Scan0 + (long)y * data.Stride, data.Stride, w * BytesPerPixel);
            }
            finally
            {
                Bitmap.UnlockBits(data);
            }
        }

        public unsafe void UpdateContent(Bitmap image)
        {
            int w = Math.Min(image.Width, Bitmap.Width), h = Math.Min(image.Height, Bitmap.Height);
            var src = image.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                if (_format != PixelFormat.L8)
                {
                    UpdateContent(src.Scan0, w, h, src.Stride);
                    return;
                }
                var grey = new byte[w * h];
                for (int y = 0; y < h; y++)
                {
                    byte* row = (byte*)src.Scan0 + (long)y * src.Stride;
                    for (int x = 0; x < w; x++)
                        grey[y * w + x] = (byte)((row[4 * x] * 29 + row[4 * x + 1] * 150 + row[4 * x + 2] * 77) >> 8);
                }
                fixed (byte* p = grey)
                    UpdateContent((IntPtr)p, w, h, w);
            }
            finally
            {
                image.UnlockBits(src);
            }
        }

        /// <summary>
        /// Reads the texture back: a 32 bpp ARGB copy of its pixels.
        /// </summary>
        public Bitmap ToBitmap()
        {
            return new Bitmap(Bitmap);
        }

        /// <summary>
        /// Copies from a device texture. There is no device here, so no buffer carries one.
        /// </summary>
        public void CopyFromResource(IntPtr resource)
        {
            throw new NotSupportedException("No device textures without a D3D11 device.");
        }

        public void Dispose()
        {
            Bitmap?.Dispose();
            Bitmap = null;
        }
    }
}
