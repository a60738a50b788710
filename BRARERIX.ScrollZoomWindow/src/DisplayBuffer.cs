/*
 * Holds one FilterLibNet Buffer and a dynamic RGB32 renderer texture of the same size, and copies
 * the buffer's pixels into that texture. Update stores the new buffer and drops a texture whose
 * size no longer matches. UpdateTextures then creates the texture if needed and fills it, either
 * from the buffer's D3D11 resource or from its CPU data.
 */
using FilterLibNet;
using System;
using System.Drawing;
using BRARERIX.Graphics;
using Rendering;
using Buffer = FilterLibNet.Buffer;

namespace BRARERIX.ScrollZoomWindow
{
    class DisplayBuffer
    {
        public Texture2D Texture { get; private set; }

        public void FreeTexture()
        {
            if (Texture != null)
            {
                Texture.Dispose();
                Texture = null;
            }
        }

        public Buffer Buffer { get; private set; }
        /// <summary>
        /// With no buffer this gives long.MinValue, which is no greater than the timestamp of any
        /// buffer.
        /// </summary>
        public long TimeStamp => Buffer?.TimeStamp ?? long.MinValue;

        unsafe public void UpdateTextures(IRenderer _renderer)
        {
            if (Buffer == null)
                return;

            if (Texture == null)
            {
                var res = (_renderer as TisgxRenderer).BrarerixGx.CreateTexture(Buffer.Width, Buffer.Height, PixelFormat.RGB32, TextureFlags.Dynamic);
                // Handle is the texture centre. For 640x480 it is (320, 240), and float division
                // keeps the half pixel for odd sizes, so 641 gives 320.5.
                res.Handle = new PointF((float)Buffer.Width / 2, (float)Buffer.Height / 2);
                Texture = res;
            }

            // A non-zero native texture means the frame is already on the GPU, so it is copied
            // resource to resource without locking CPU memory.
            if (Buffer.D3D11texture != (IntPtr)0)
            {
                Texture.CopyFromResource(Buffer.D3D11texture);
            }
            else
            {
                try
                {
                    using (var data = Buffer.GetBufferData(AccesType.RDonly))
                    {
                        IntPtr ptr = new IntPtr((void*)data.Ptr);
                        int stride = data.Stride;
                        // Starting at the last row with a negated stride uploads rows bottom to
                        // top, which flips the image vertically. For height 480 and stride 2560
                        // the start offset is 479*2560. The long casts keep this product from
                        // overflowing int on large images.
                        ptr = new IntPtr((void*)(data.Ptr + ((long)data.Height - 1) * (long)stride));
                        stride = -stride;
                        Texture.UpdateContent(ptr, data.Width, data.Height, stride);
                    }
                }
                catch(Exception ex)
                {
                    // A failed upload is only printed, so the texture keeps its earlier content.
                    System.Console.WriteLine(ex.ToString());
                }
            }
        }

        public void Update(IRenderer _renderer, Buffer buffer)
        {
            Buffer = buffer;
            if (Buffer != null)
            {
                if (Texture != null)
                {
                    // A size mismatch disposes the texture so that UpdateTextures creates one with
                    // the new dimensions.
                    if (Texture.Size.Width != Buffer.Width || Texture.Size.Height != Buffer.Height)
                    {
                        Texture.Dispose();
                        Texture = null;
                    }
                }

                UpdateTextures(_renderer);
            }
        }



    }

}
