using System;
using System.Runtime.InteropServices;

namespace BRARERIX.Image.Video
{
    /// <summary>
    /// Header of the raw 12-bit video file, written and read as its bytes: the Guid that marks
    /// the format comes first; BytesPerPixel is that of the recorded frames before packing.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct Header
    {
        public Guid Guid;
        public int Width;
        public int Height;
        public int BytesPerPixel;
        public int ByerFormat;
        public float Framerate;
    }
}
