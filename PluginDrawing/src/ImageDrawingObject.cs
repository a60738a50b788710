/*
 * Overlay object that shows an image file as a texture. The bitmap is loaded at construction and
 * becomes a renderer texture on the first UpdateResource call, which the live-view path of Render
 * makes while NeedUpdate is set. Drawing scales the texture to the object's Size, multiplied by
 * the live view zoom except on GDI snapshots, and outlines a selected object in red on the live
 * view only.
 */
using System.Drawing;
using Rendering;
using static PluginDrawing.PluginDrawing;

namespace PluginDrawing
{
    public class ImageDrawingObject : DrawingObject
    {
        public Bitmap Bitmap { get; set; }
        public ITexture Texture { get; set; }

        volatile private bool _isDisposed = false;

        /// <summary>
        /// Size starts at the bitmap's size, clamped to 2..4096 per axis, and NeedUpdate is set so
        /// a texture is created before the first live-view draw.
        /// </summary>
        public ImageDrawingObject(string filename)
        {
            Bitmap = new Bitmap(filename);
            Location = new PointF(0, 0);
            Size = Bitmap.Size;
            Color = Color.White;
            NeedUpdate = true;
            Alpha = 1.0f;
            Filter = FilterMode.Point;
        }

        protected override void Dispose(bool disposing)
        {
            // Set first so any later Draw returns at once; the fields are nulled so a second
            // Dispose frees nothing more.
            _isDisposed = true;
            if(Texture != null)
            {
                Texture.Free();
                Texture = null;
            }

            if(Bitmap != null)
            {
                Bitmap.Dispose();
                Bitmap = null;
            }
        }

        public override DrawingObject UpdateResource(IRenderer r)
        {
            if (NeedUpdate == true)
            {
                Texture = r.CreateTexture(Bitmap, false);
                NeedUpdate = false;
            }
            return this;
        }

        public override SizeF Scaling
        {
            // Ratio of display size to texture size, e.g. a 100x50 texture shown at 200x50 gives
            // (2, 1).
            get { return new SizeF(Size.Width / Texture.Size.Width, Size.Height / Texture.Size.Height); }
        }

        public override void Draw(IRenderer r, bool selected)
        {
            if (_isDisposed) return;

            // A snapshot (GDI) is drawn in image points, the live view in window points.
            PointF lt = r is PluginInterface.GDIRenderer ? Location : WindowPointFromDataPoint(Location);
            var f1 = Size.Width / (float)Texture.Size.Width;
            var f2 = Size.Height / (float)Texture.Size.Height;
            var scaledSize = Scaling;

            r.Color = Color;
            r.Alpha = Color.A / (float)255;
            var zoomFactor = r is PluginInterface.GDIRenderer ? 1 : UnsafeContext.LiveViewZoomfactor;
            r.Scaling = new SizeF(zoomFactor * scaledSize.Width, zoomFactor * scaledSize.Height);
            r.Rotation = 0;
            r.Filter = Filter;
            // Overrides the alpha taken from Color just above, so the texture is drawn with the
            // object's Alpha.
            r.Alpha = Alpha;
            r.DrawTexture(Texture, lt.X, lt.Y);

            r.Origin = UnsafeContext.LiveViewOrigin;

            if (!(r is PluginInterface.GDIRenderer) && selected)
            {
                r.Rotation = 0;
                // The outline is drawn unscaled in window points, with width and height already
                // multiplied by the zoom.
                r.Scaling = new SizeF(1, 1);
                r.Color = Color.Red;
                r.Alpha = 1;

                var x = lt.X;
                var y = lt.Y;
                var w = this.Size.Width * zoomFactor;
                var h = this.Size.Height * zoomFactor;

                r.DrawLine(x, y, x + w, y);
                r.DrawLine(x, y + h, x + w, y + h);
                r.DrawLine(x, y, x, y + h);
                r.DrawLine(x + w, y, x + w, y + h);
            }
        }

        private PointF WindowPointFromDataPoint(PointF p)
        {
            var zoomFactor = UnsafeContext.LiveViewZoomfactor;
            Size dataSize = this.DataSize;
            float deviceWitdh = dataSize.Width;
            float deviceHeight = dataSize.Height;

            var canvas = UnsafeContext.LiveViewSize;

            RectangleF controlRect = new RectangleF(0, 0, (float)canvas.Width, (float)(canvas.Height));
            // Centres the zoomed data image in the canvas: zoom 2, data 640x480, canvas 1600x1200
            // and p (10, 10) give x = 20 + 800 - 640 = 180 and y = 20 + 600 - 480 = 140.
            float x = zoomFactor * p.X + controlRect.Width / 2 - deviceWitdh * zoomFactor / 2;
            float y = zoomFactor * p.Y + controlRect.Height / 2 - deviceHeight * zoomFactor / 2;
            return new PointF(x, y);
        }


        public Size DataSize
        {
            get
            {
                if (UnsafeContext.Device != null && UnsafeContext.Device.DeviceValid)
                {
                    var size = UnsafeContext.Device.VideoFormatCurrrent;
                    var angle = (int)UnsafeContext.LiveViewAngle;
                    // Any angle other than 0 or 180 swaps width and height; with no valid device a
                    // 256x256 size is used.
                    if (angle == 0 || angle == 180)
                        return new Size(size.Width, size.Height);
                    else
                        return new Size(size.Height, size.Width);
                }
                return new Size(256, 256);
            }
        }
    }
}
