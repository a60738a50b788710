using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using BRARERIX.ScrollZoomWindow;
using Rendering;

namespace PluginInterface
{
    /// <summary>
    /// IRenderer over System.Drawing, drawing into a bitmap: the renderer plugins get when their
    /// overlays go into snapshots and saved images (the live view has its own renderer).
    /// Each call is placed like the live renderer places it: shapes and text are moved by Origin
    /// less Handle; a texture, less its own Handle, is scaled by Scaling, turned by Rotation
    /// degrees and moved to Origin plus the call's x, y.
    /// </summary>
    public class GDIRenderer : IRenderer
    {
        private Bitmap _image;
        private Graphics _g;

        public GDIRenderer(Bitmap image)
        {
            _image = image;
            _g = Graphics.FromImage(image);
        }

        public static GDIRenderer FromImage(Bitmap image)
        {
            return new GDIRenderer(image);
        }

        public float Alpha { get; set; } = 1.0f;
        /// <summary>
        /// Only stored: GDI+ always blends by alpha.
        /// </summary>
        public BlendMode Blending { get; set; } = BlendMode.Alpha;
        public Color ClearColor { get; set; } = Color.Black;
        public Color Color { get; set; } = Color.White;
        public FilterMode Filter { get; set; } = FilterMode.Linear;
        public PointF Handle { get; set; }
        public float LineWidth { get; set; } = 1.0f;
        public PointF Origin { get; set; }
        public float Rotation { get; set; }
        public SizeF Scaling { get; set; } = new SizeF(1.0f, 1.0f);

        public bool DeviceValid
        {
            get { return _g != null; }
        }

        public IEffect Effect
        {
            get { throw new NotSupportedException("GDIRenderer has no shader effects."); }
            set { throw new NotSupportedException("GDIRenderer has no shader effects."); }
        }

        public void Init(IntPtr window)
        {
            throw new NotSupportedException("GDIRenderer draws into the bitmap given to FromImage.");
        }

        /// <summary>
        /// The bitmap keeps its size, so there is nothing to resize.
        /// </summary>
        public void NotifyResize(Size size)
        {
        }

        public bool Reset()
        {
            return DeviceValid;
        }

        public void Cls()
        {
            _g.Clear(ClearColor);
        }

        /// <summary>
        /// Shows the bitmap in the painted control.
        /// </summary>
        public void Flip(PaintEventArgs pe)
        {
            pe.Graphics.DrawImage(_image, 0, 0);
        }

        public Bitmap BackBufferBitmap(int x, int y, int width, int height)
        {
            return _image.Clone(new Rectangle(x, y, width, height), _image.PixelFormat);
        }

        public ITexture CreateTexture(Bitmap bmp, bool automidhandle)
        {
            return new GDITexture(new Bitmap(bmp)) { AutoMidHandle = automidhandle };
        }

        public ITexture CreateTexture(int width, int height, bool automidhandle)
        {
            return new GDITexture(new Bitmap(width, height, PixelFormat.Format32bppArgb)) { AutoMidHandle = automidhandle };
        }

        public ITexture CreateTexture(int width, int height, eTextureFlags flags)
        {
            return new GDITexture(new Bitmap(width, height, PixelFormat.Format32bppArgb));
        }

        public ITexture3D CreateTexture3D(int width, int height, int depth)
        {
            throw new NotSupportedException("GDIRenderer has no 3D textures.");
        }

        /// <summary>
        /// Loads an image embedded beside <paramref name="type"/>.
        /// </summary>
        public ITexture LoadTexture(Type type, string filename, bool automidhandle)
        {
            using (var bmp = new Bitmap(type, filename))
                return CreateTexture(bmp, automidhandle);
        }

        public ITexture LoadTexture(string filename, bool automidhandle)
        {
            using (var bmp = new Bitmap(filename))
                return CreateTexture(bmp, automidhandle);
        }

        public IEffect LoadEffect(string filename)
        {
            throw new NotSupportedException("GDIRenderer has no shader effects.");
        }

        /// <summary>
        /// The size is in pixels.
        /// </summary>
        public IFont LoadFont(string fontfamily, float size, FontStyle style)
        {
            return new GDIFont(new Font(fontfamily, size, style, GraphicsUnit.Pixel));
        }

        public SizeF MeasureString(string text, IFont font)
        {
            using (var f = GDIFont.ToFont(font))
                return _g.MeasureString(text, f);
        }

        public void DrawLine(float x0, float y0, float x1, float y1)
        {
            using (var path = new GraphicsPath())
            {
                path.AddLine(0, 0, x1 - x0, y1 - y0);
                DrawPath(path, x0, y0, false);
            }
        }

        public void DrawLine(PointF p1, PointF p2)
        {
            DrawLine(p1.X, p1.Y, p2.X, p2.Y);
        }

        public void DrawRectangle(RectangleF rect)
        {
            using (var path = new GraphicsPath())
            {
                path.AddRectangle(new RectangleF(0, 0, rect.Width, rect.Height));
                DrawPath(path, rect.X, rect.Y, false);
            }
        }

        public void DrawFilledRectangle(float x, float y, float width, float height)
        {
            using (var path = new GraphicsPath())
            {
                path.AddRectangle(new RectangleF(0, 0, width, height));
                DrawPath(path, x, y, true);
            }
        }

        /// <summary>
        /// The outline of the oval inside the rectangle, as the live renderer draws it.
        /// </summary>
        public void DrawOval(float x, float y, float width, float height)
        {
            using (var path = new GraphicsPath())
            {
                path.AddEllipse(0, 0, width, height);
                DrawPath(path, x, y, false);
            }
        }

        /// <summary>
        /// The outline through the points, closed back to the first one.
        /// </summary>
        public void DrawPolygon(PointF[] points)
        {
            using (var path = new GraphicsPath())
            {
                path.AddLines(points);
                path.CloseFigure();
                DrawPath(path, 0, 0, false);
            }
        }

        public void DrawFilledPolygon(PointF[] points)
        {
            using (var path = new GraphicsPath())
            {
                path.AddPolygon(points);
                DrawPath(path, 0, 0, true);
            }
        }

        public void DrawText(string text, float x, float y, IFont font)
        {
            using (var f = GDIFont.ToFont(font))
            using (var brush = new SolidBrush(DrawColor))
            using (var m = Place(x, y, Handle, new SizeF(1, 1), 0))
            {
                _g.Transform = m;
                _g.DrawString(text, f, brush, 0, 0);
                _g.ResetTransform();
            }
        }

        public void DrawTexture(ITexture tex, float x, float y)
        {
            DrawImage(tex, x, y, Rotation, Scaling.Width, Scaling.Height);
        }

        public void DrawTexture(ITexture tex, float x, float y, float rotation, float sx, float sy)
        {
            DrawImage(tex, x, y, rotation, sx, sy);
        }

        public void DrawTexture(ITexture tex, float x, float y, float width, float height)
        {
            DrawImage(tex, x, y, Rotation, width / tex.Size.Width, height / tex.Size.Height);
        }

        public void DrawTexture(ITexture tex, float x, float y, float rotation, float sx, float sy, PointF[] coords)
        {
            throw new NotSupportedException("GDIRenderer draws whole textures only.");
        }

        public void DrawTextureExt(ITexture tex, float x, float y, float width, float height, PointF[] coords)
        {
            throw new NotSupportedException("GDIRenderer draws whole textures only.");
        }

        public void Dispose()
        {
            if (_g != null)
            {
                _g.Dispose();
                _g = null;
            }
        }

        /// <summary>
        /// Color with Alpha (0..1) applied to its own alpha.
        /// </summary>
        private Color DrawColor
        {
            get { return Color.FromArgb((int)(Color.A * Math.Max(0f, Math.Min(1f, Alpha))), Color); }
        }

        private Matrix Place(float x, float y, PointF handle, SizeF scaling, float rotation)
        {
            var m = new Matrix();
            m.Translate(Origin.X + x, Origin.Y + y);
            m.Rotate(rotation);
            m.Scale(scaling.Width, scaling.Height);
            m.Translate(-handle.X, -handle.Y);
            return m;
        }

        private void DrawPath(GraphicsPath path, float x, float y, bool fill)
        {
            using (var m = Place(x, y, Handle, new SizeF(1, 1), 0))
                path.Transform(m);
            if (fill)
            {
                using (var brush = new SolidBrush(DrawColor))
                    _g.FillPath(brush, path);
            }
            else
            {
                using (var pen = new Pen(DrawColor, LineWidth))
                    _g.DrawPath(pen, path);
            }
        }

        /// <summary>
        /// Draws the texture tinted by Color and faded by Alpha, sampled by Filter.
        /// </summary>
        private void DrawImage(ITexture tex, float x, float y, float rotation, float sx, float sy)
        {
            // The live renderer's textures, which an overlay hands on too, are read back into one of ours.
            var texture = tex as GDITexture ?? new GDITexture(((TisgxTexture)tex).Internal.ToBitmap());

            var c = DrawColor;
            var matrix = new ColorMatrix();
            matrix.Matrix00 = c.R / 255f;
            matrix.Matrix11 = c.G / 255f;
            matrix.Matrix22 = c.B / 255f;
            matrix.Matrix33 = c.A / 255f;
            _g.InterpolationMode = Filter == FilterMode.Point ? InterpolationMode.NearestNeighbor : InterpolationMode.Bilinear;
            _g.PixelOffsetMode = Filter == FilterMode.Point ? PixelOffsetMode.Half : PixelOffsetMode.Default;
            using (var attributes = new ImageAttributes())
            using (var m = Place(x, y, tex.Handle, new SizeF(sx, sy), rotation))
            {
                attributes.SetColorMatrix(matrix);
                var size = texture.Size;
                _g.Transform = m;
                _g.DrawImage(texture.Bitmap, new Rectangle(0, 0, size.Width, size.Height), 0, 0, size.Width, size.Height, GraphicsUnit.Pixel, attributes);
                _g.ResetTransform();
            }
            if (texture != tex)
                texture.Free();
        }
    }

    /// <summary>
    /// A texture of the GDIRenderer: a 32 bpp ARGB bitmap.
    /// </summary>
    internal class GDITexture : ITexture
    {
        public GDITexture(Bitmap bitmap)
        {
            Bitmap = bitmap;
            Size = bitmap.Size;
        }

        public Bitmap Bitmap { get; private set; }
        public Size Size { get; private set; }
        public PointF Handle { get; set; }

        /// <summary>
        /// True puts the Handle in the middle of the texture, false at its top left corner.
        /// </summary>
        public bool AutoMidHandle
        {
            set { Handle = value ? new PointF(Size.Width / 2f, Size.Height / 2f) : PointF.Empty; }
        }

        /// <summary>
        /// Copies size.Height lines of size.Width 32 bpp pixels from ptr.
        /// </summary>
        public unsafe void UpdateContent(IntPtr ptr, Size size, int stride)
        {
            var data = Bitmap.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < size.Height; y++)
                    Buffer.MemoryCopy((byte*)ptr + (long)y * stride, (byte*)data.Scan0 + (long)y * data.Stride, data.Stride, size.Width * 4);
            }
            finally
            {
                Bitmap.UnlockBits(data);
            }
        }

        public void UpdateContent(Bitmap image)
        {
            using (var g = Graphics.FromImage(Bitmap))
            {
                g.CompositingMode = CompositingMode.SourceCopy;
                g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height));
            }
        }

        public void Free()
        {
            Bitmap.Dispose();
        }
    }

    internal class GDIFont : IFont
    {
        public GDIFont(Font font)
        {
            Font = font;
        }

        public Font Font { get; private set; }

        public string FontFamily
        {
            get { return Font.FontFamily.Name; }
        }

        public int Height
        {
            get { return Font.Height; }
        }

        public float Size
        {
            get { return Font.Size; }
        }

        public FontStyle Style
        {
            get { return Font.Style; }
        }

        /// <summary>
        /// A new Font (for the caller to dispose) from any renderer's IFont, sized in pixels.
        /// </summary>
        internal static Font ToFont(IFont font)
        {
            return new Font(font.FontFamily, font.Size, font.Style, GraphicsUnit.Pixel);
        }
    }
}
