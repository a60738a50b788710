/*
 * Plain data for one video format: names, pixel format text, size in pixels, bits per pixel, and
 * vertical and horizontal binning and skipping factors.
 */
using System.Collections.Generic;

namespace ImageSource
{
    public class VideoFormat
    {
        public string Name { get; set; }
        public string PixelFormat { get; set; }
        public string FmtDesc { get; set; }

        public int Height { get; set; }
        public int Width { get; set; }

        public int BitsPerPixel { get; set; }

        public int vBinning { get; set; }
        public int hBinning { get; set; }
        public int vSkipping { get; set; }
        public int hSkipping { get; set; }
    }
}
