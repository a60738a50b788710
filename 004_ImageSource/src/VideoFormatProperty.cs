using System.Collections.Generic;

namespace ImageSource
{
    public interface VideoFormatProperty
    {
        IEnumerable<VideoFormat> Formats { get; set; }
    }
    

    /// <summary>
    /// Describes a single video format; Name is the text shown in the list.
    /// </summary>
    public class VideoFormat
    {
        public string Name { get; set; }
        public string PixelFormat { get; set; }
        public string FmtDesc { get; set; }

        public int Height { get; set; }
        public int Width { get; set; }

        public int BitsPerPixel { get; set; }
    }
}
