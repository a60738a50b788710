/*
 * Moves pixels between ImageData buffers whose strides and layouts may differ. When both sides
 * share a type, Convert copies raw lines. Otherwise it walks every pixel: Read widens the source
 * pixel to 16-bit blue, green and red, and Write narrows those to the target layout. Bayer sources
 * go through Sample, Bayer targets pick a channel with BayerChannel, and YUV planes are found at
 * whole-plane offsets from the current line.
 */
using System;

namespace BRARERIX.Image
{
    /// <summary>
    /// Line copies and pixel conversions between the ImageTypes.
    /// </summary>
    public static unsafe class ColorConversion
    {
        /// <summary>Copies bytesPerLine bytes of each of lines rows between buffers of different strides.</summary>
        public static void CopyByLines(void* dst, int dstStride, void* src, int srcStride, int lines, int bytesPerLine)
        {
            // Each row is addressed from its own start, so a negative stride walks upward through
            // bottom-up data; the long cast keeps y * stride from overflowing.
            for (int y = 0; y < lines; y++)
                System.Buffer.MemoryCopy((byte*)src + (long)y * srcStride, (byte*)dst + (long)y * dstStride, bytesPerLine, bytesPerLine);
        }

        public static void CopyByLines(void* dst, int dstStride, IntPtr src, int srcStride, int lines, int bytesPerLine)
        {
            CopyByLines(dst, dstStride, (void*)src, srcStride, lines, bytesPerLine);
        }

        /// <summary>
        /// Writes value to count consecutive bytes; ImageDescriptor uses it to zero a new buffer.
        /// </summary>
        internal static void Fill(IntPtr dst, int count, byte value)
        {
            byte* d = (byte*)dst;
            for (int i = 0; i < count; i++)
                d[i] = value;
        }

        /// <summary>
        /// Converts the pixels of src into dst (same size). Grey targets take the luma of colour
        /// sources and the high byte of 16-bit ones; colour targets take grey as equal channels,
        /// YUV by BT.601 and Bayer RGGB by its 2x2 cell.
        /// </summary>
        internal static void Convert(ImageData src, ImageData dst)
        {
            if (src.Width != dst.Width || src.Height != dst.Height)
                throw new ArgumentException("Images differ in size.");
            int w = src.Width, h = src.Height;
            if (src.Type == dst.Type)
            {
                int planes = ColorInfo.GetPlaneCount(src.Type);
                // Bytes per line of one plane: for YUV8_planar, 24 bits / 8 / 3 planes gives w
                // bytes, copied over h * 3 lines because the planes follow one another.
                int line = w * ColorInfo.GetBitsPerPixel(src.Type) / 8 / planes;
                CopyByLines((void*)dst.Scan0, dst.Stride, (void*)src.Scan0, src.Stride, h * planes, line);
                return;
            }
            // Mixed types go pixel by pixel through a 16-bit BGR intermediate, so any source
            // reaches any target without a routine for each pair.
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int b, g, r;
                    Read(src, x, y, out b, out g, out r);
                    Write(dst, x, y, b, g, r);
                }
            }
        }

        // Channels are 16-bit (0..65535) so that 16-bit sources keep their precision into Y16.
        private static void Read(ImageData s, int x, int y, out int b, out int g, out int r)
        {
            byte* line = s.BytePtr + (long)y * s.Stride;
            switch (s.Type)
            {
                case ImageType.BGRA32:
                    // Multiplying by 257 maps 0..255 exactly onto 0..65535 (255 * 257 = 65535), so
                    // Write's >> 8 returns the original byte.
                    b = line[x * 4] * 257; g = line[x * 4 + 1] * 257; r = line[x * 4 + 2] * 257;
                    return;
                case ImageType.BW8:
                    b = g = r = line[x] * 257;
                    return;
                case ImageType.Y16:
                case ImageType.SampleBasedColor:
                    b = g = r = ((ushort*)line)[x];
                    return;
                case ImageType.YUV8_planar:
                    {
                        long plane = (long)Math.Abs(s.Stride) * s.Height;
                        int Y = line[x], U = line[plane + x] - 128, V = line[2 * plane + x] - 128;
                        r = Algorithm.Clip(Y + (1436 * V >> 10), 0, 255) * 257;
                        g = Algorithm.Clip(Y - ((352 * U + 731 * V) >> 10), 0, 255) * 257;
                        b = Algorithm.Clip(Y + (1815 * U >> 10), 0, 255) * 257;
                        return;
                    }
                default:
                    {
                        // RGGB: even rows R G, odd rows G B; every pixel takes the colours of its 2x2 cell.
                        int x0 = x & ~1, y0 = y & ~1;
                        // Clamping keeps a trailing odd column or row inside the image: with width
                        // 5, pixel x = 4 gets x0 = x1 = 4, so its red, green and blue come from
                        // one sample.
                        int x1 = Math.Min(x0 + 1, s.Width - 1), y1 = Math.Min(y0 + 1, s.Height - 1);
                        r = Sample(s, x0, y0);
                        g = (Sample(s, x1, y0) + Sample(s, x0, y1)) / 2;
                        b = Sample(s, x1, y1);
                        return;
                    }
            }
        }

        private static int Sample(ImageData s, int x, int y)
        {
            byte* line = s.BytePtr + (long)y * s.Stride;
            // 8-bit Bayer is widened by 257 to the 16-bit scale; every other type that reaches
            // here is read as a ushort.
            return s.Type == ImageType.BayerRggb ? line[x] * 257 : ((ushort*)line)[x];
        }

        private static int BayerChannel(int x, int y, int b, int g, int r)
        {
            // An even row and column keep red, an odd row and column keep blue, and the two mixed
            // sites keep green, matching the RGGB cell Read assumes.
            return (x & 1) == 0 && (y & 1) == 0 ? r : ((x & 1) == 1 && (y & 1) == 1 ? b : g);
        }

        private static void Write(ImageData d, int x, int y, int b, int g, int r)
        {
            byte* line = d.BytePtr + (long)y * d.Stride;
            // The weights sum to 65536, so equal channels give a luma equal to that channel:
            // 16-bit grey 1000 gives luma 1000, which BW8 stores as 1000 >> 8 = 3.
            int luma = (19595 * r + 38470 * g + 7471 * b) >> 16;
            switch (d.Type)
            {
                case ImageType.BGRA32:
                    line[x * 4] = (byte)(b >> 8); line[x * 4 + 1] = (byte)(g >> 8); line[x * 4 + 2] = (byte)(r >> 8); line[x * 4 + 3] = 255;
                    return;
                case ImageType.BW8:
                    line[x] = (byte)(luma >> 8);
                    return;
                case ImageType.BayerRggb:
                    line[x] = (byte)(BayerChannel(x, y, b, g, r) >> 8);
                    return;
                case ImageType.BayerRggb16:
                    ((ushort*)line)[x] = (ushort)BayerChannel(x, y, b, g, r);
                    return;
                case ImageType.YUV8_planar:
                    {
                        long plane = (long)Math.Abs(d.Stride) * d.Height;
                        int R = r >> 8, G = g >> 8, B = b >> 8, Y = luma >> 8;
                        line[x] = (byte)Y;
                        // Grey input gives B - Y = 0 and R - Y = 0, so U and V land on the neutral
                        // 128; Clip holds strong colours to a byte.
                        line[plane + x] = (byte)Algorithm.Clip(((B - Y) * 564 >> 10) + 128, 0, 255);
                        line[2 * plane + x] = (byte)Algorithm.Clip(((R - Y) * 713 >> 10) + 128, 0, 255);
                        return;
                    }
                default:
                    ((ushort*)line)[x] = (ushort)luma;
                    return;
            }
        }
    }
}
