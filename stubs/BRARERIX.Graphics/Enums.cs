// Stand-in for the closed D3D11 renderer library BRARERIX.Graphics: its enums and exception.
// BlendMode, FilterMode and TextureFlags are numbered one above Rendering's enums, as the callers cast them.
using System;

namespace BRARERIX.Graphics
{
    public enum BlendMode
    {
        Add = 1,
        MultAlpha = 2,
        PreMultAlphaBlend = 3,
    }

    public enum FilterMode
    {
        NEAREST = 1,
        BILINEAR = 2,
    }

    public enum TextureFlags
    {
        Rendertarget = 1,
        Dynamic = 2,
        Static = 3,
    }

    public enum PixelFormat
    {
        RGB32,
        ARGB,
        L8,
    }

    public class MaxTextureSizeException : Exception
    {
        public MaxTextureSizeException(string message) : base(message) { }
    }

    public class DeviceCaps
    {
        public int MaxTextureWidth { get; internal set; }
        public int MaxTextureHeight { get; internal set; }
    }
}
