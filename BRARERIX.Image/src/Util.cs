using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace BRARERIX.Image
{
    /// <summary>
    /// Struct/byte conversions and the 12-bit packing of the raw video format (written by the AVI
    /// plugin's raw writer, read back by ImageSource's CustomVideoFileReader).
    /// Packing: each pair of 16-bit pixels a, b keeps its top 12 bits, A = a >> 4 and B = b >> 4,
    /// stored in 3 bytes: [A & 0xFF] [(A >> 8) | (B & 0xF) << 4] [B >> 4]. A frame of n pixels
    /// takes (n / 2) * 3 bytes; with an odd count the last pixel is dropped.
    /// </summary>
    public static unsafe class Util
    {
        public static int SizeOf<T>() where T : struct
        {
            return Marshal.SizeOf(typeof(T));
        }

        public static byte[] GetBytes<T>(T value) where T : struct
        {
            var bytes = new byte[SizeOf<T>()];
            fixed (byte* p = bytes)
                Marshal.StructureToPtr(value, (IntPtr)p, false);
            return bytes;
        }

        public static T FromBytes<T>(byte[] bytes) where T : struct
        {
            if (bytes.Length < SizeOf<T>())
                throw new ArgumentException("Too few bytes for " + typeof(T).Name + ".");
            fixed (byte* p = bytes)
                return (T)Marshal.PtrToStructure((IntPtr)p, typeof(T));
        }

        /// <summary>
        /// Packs the pixels of a 16-bit image (Y16, SampleBasedColor, BayerRggb16) to 12 bits,
        /// line by line; 8-bit images are taken as their value times 256. buffer is (re)allocated
        /// when its length does not fit.
        /// </summary>
        public static void Compress16BitTo12Bit(ImageDescriptor desc, ref byte[] buffer)
        {
            int count = desc.Width * desc.Height;
            int size = count / 2 * 3;
            if (buffer == null || buffer.Length != size)
                buffer = new byte[size];
            bool wide = ColorInfo.GetBitsPerPixel(desc.Type) == 16;
            if (!wide && ColorInfo.GetBitsPerPixel(desc.Type) != 8)
                throw new NotSupportedException("Cannot pack " + desc.Type + " to 12 bit.");
            using (var data = desc.GetImageData(ImageLockMode.ReadOnly, false))
            fixed (byte* dst = buffer)
            {
                int w = desc.Width;
                byte* o = dst;
                int pending = -1;
                for (int y = 0; y < desc.Height; y++)
                {
                    byte* line = data.BytePtr + (long)y * data.Stride;
                    for (int x = 0; x < w; x++)
                    {
                        int v = (wide ? ((ushort*)line)[x] : line[x] << 8) >> 4;
                        if (pending < 0)
                        {
                            pending = v;
                            continue;
                        }
                        o[0] = (byte)pending;
                        o[1] = (byte)((pending >> 8) | ((v & 0xF) << 4));
                        o[2] = (byte)(v >> 4);
                        o += 3;
                        pending = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Unpacks 12-bit pairs into consecutive 16-bit pixels at dst (the top 12 bits of each
        /// ushort); dst must hold buffer.Length / 3 * 2 ushorts.
        /// </summary>
        public static void Decompress12BitTo16Bit(byte[] buffer, byte* dst)
        {
            ushort* o = (ushort*)dst;
            int pairs = buffer.Length / 3;
            fixed (byte* src = buffer)
            {
                byte* s = src;
                for (int i = 0; i < pairs; i++, s += 3, o += 2)
                {
                    o[0] = (ushort)((s[0] | (s[1] & 0xF) << 8) << 4);
                    o[1] = (ushort)((s[1] >> 4 | s[2] << 4) << 4);
                }
            }
        }
    }
}
