using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace BRARERIX.Image
{
    /// <summary>
    /// The image layout as native routines take it (NativeFilters' WDR stacking): C layout
    /// { int type; int width; int height; int pitch; void* data; int data_length; }, type being
    /// the ImageType number.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct img_descriptor
    {
        public int type;
        public int width;
        public int height;
        public int pitch;
        public IntPtr data;
        public int data_length;
    }

    /// <summary>
    /// Locked pixels of an ImageDescriptor; dispose it to release the lock.
    /// </summary>
    public unsafe class ImageData : IDisposable
    {
        private ImageDescriptor _owner;

        internal ImageData(ImageDescriptor owner, IntPtr scan0, int stride, ImageLockMode mode)
        {
            _owner = owner;
            Scan0 = scan0;
            Stride = stride;
            Width = owner.Width;
            Height = owner.Height;
            Type = owner.Type;
        }

        public IntPtr Scan0 { get; private set; }
        public IntPtr Ptr => Scan0;
        public byte* BytePtr => (byte*)Scan0;
        public int Stride { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public ImageType Type { get; private set; }

        public img_descriptor GetImgDescriptor()
        {
            return new img_descriptor
            {
                type = (int)Type,
                width = Width,
                height = Height,
                pitch = Stride,
                data = Scan0,
                data_length = Math.Abs(Stride) * Height * ColorInfo.GetPlaneCount(Type),
            };
        }

        public void Dispose()
        {
            var owner = _owner;
            _owner = null;
            if (owner != null)
                owner.Unlock();
        }
    }
}
