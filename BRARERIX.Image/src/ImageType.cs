namespace BRARERIX.Image
{
    /// <summary>
    /// Pixel layouts an ImageDescriptor holds. Every type is stored line by line, top row first.
    /// </summary>
    public enum ImageType
    {
        /// <summary>4 bytes per pixel: blue, green, red, alpha.</summary>
        BGRA32,
        /// <summary>1 byte of grey per pixel.</summary>
        BW8,
        /// <summary>1 little-endian ushort of grey per pixel.</summary>
        Y16,
        /// <summary>Three full-size 8-bit planes (Y, then U, then V), one after the other.</summary>
        YUV8_planar,
        /// <summary>1 ushort sample per pixel whose colour follows the sensor pattern (raw 16-bit data).</summary>
        SampleBasedColor,
        /// <summary>8-bit raw RGGB Bayer pattern.</summary>
        BayerRggb,
        /// <summary>16-bit raw RGGB Bayer pattern.</summary>
        BayerRggb16,
    }

    public static class ColorInfo
    {
        /// <summary>Bits one pixel takes in memory, over all planes.</summary>
        public static int GetBitsPerPixel(ImageType type)
        {
            switch (type)
            {
                case ImageType.BGRA32: return 32;
                case ImageType.YUV8_planar: return 24;
                case ImageType.Y16:
                case ImageType.SampleBasedColor:
                case ImageType.BayerRggb16: return 16;
                default: return 8;
            }
        }

        /// <summary>Number of planes; only YUV8_planar has more than one.</summary>
        internal static int GetPlaneCount(ImageType type)
        {
            return type == ImageType.YUV8_planar ? 3 : 1;
        }
    }
}
