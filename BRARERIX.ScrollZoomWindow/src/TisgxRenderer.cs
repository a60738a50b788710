/*
 * Adapts the BRARERIX.Graphics renderer, textures and image fonts to the Rendering interfaces.
 * Setters such as Alpha, Color, Blending, Filter and LineWidth store the value and forward it to
 * the underlying renderer at once, while Origin, Handle, Rotation and Scaling are kept here and
 * applied per draw call. Shape and text calls push a matrix, translate by Origin and then by the
 * negated Handle, draw, and pop, so the offset does not carry into later calls; texture draws
 * translate by Origin only. Draw calls cast textures and fonts back to the wrapper types defined
 * here, so only those can be passed in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Rendering;

using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;
using Size = System.Drawing.Size;

namespace BRARERIX.ScrollZoomWindow
{
    /// <summary>
    /// Wraps one Texture2D; a null texture is refused at construction, but after Free the field is
    /// null and any member other than Free throws NullReferenceException.
    /// </summary>
    public class TisgxTexture : ITexture
    {
        private BRARERIX.Graphics.Texture2D _texture;
        public TisgxTexture(BRARERIX.Graphics.Texture2D texture)
        {
            if (texture == null)
            {
                throw new ArgumentNullException();
            }
            _texture = texture;
        }

        /// <summary>
        /// Uses integer division of the size, so a 5x3 texture gets handle 2,1; false puts the
        /// handle at the top-left corner.
        /// </summary>
        public bool AutoMidHandle
        {
            set
            {
                if(value)
                    _texture.Handle = new PointF(Size.Width / 2, Size.Height / 2);
                else
                    _texture.Handle = new PointF(0, 0);

            }
        }

        /// <summary>
        /// Clearing the field makes repeated calls do nothing after the first.
        /// </summary>
        public void Free()
        {
            if( _texture != null)
            {
                _texture.Dispose();
                _texture = null;
            }
        }

        public PointF Handle
        {
            get { return _texture.Handle; }
            set { _texture.Handle = value; }
        }

        public Size Size
        {
            get { return _texture.Size; }
        }

        public void UpdateContent(Bitmap image)
        {
            _texture.UpdateContent(image);
        }

        public void UpdateContent(IntPtr ptr, Size size, int stride)
        {
            _texture.UpdateContent(ptr, size.Width, size.Height, stride);
        }

        public BRARERIX.Graphics.Texture2D Internal
        {
            get { return _texture; }
        }
    }

    public class TisgxFont : IFont
    {
        public BRARERIX.Graphics.ImageFont Font { get; private set; }
        public TisgxFont(BRARERIX.Graphics.ImageFont font)
        {
            if (font == null)
            {
                throw new ArgumentNullException();
            }
            Font = font;
        }
        public string FontFamily
        {
            get { return Font.FontFamily; }
        }

        public int Height
        {
            get { return 0; }
        }

        public float Size
        {
            get { return Font.Size; }
        }

        public FontStyle Style
        {
            get { return Font.Style; }
        }
    }

    public class TisgxRenderer : IRenderer, IDisposable
    {
        /// <summary>
        /// Created with this wrapper; Init passes the target window handle to it.
        /// </summary>
        BRARERIX.Graphics.Renderer _tisgx = new BRARERIX.Graphics.Renderer();
        private volatile float _alpha = 1.0f;
        private volatile BlendMode _blendMode = BlendMode.Add;
        private Color _clsColor = Color.Black;
        private Color _color = Color.White;
        private FilterMode _filter = FilterMode.Linear;
        private volatile float _lineWidth = 1.0f;
        private volatile float _angle;
        private SizeF _scaling = new SizeF(1f, 1f);

        public BRARERIX.Graphics.Renderer BrarerixGx
        {
            get { return _tisgx; }
        }

        /// <summary>
        /// Passes false, so the finalizer does not dispose the underlying renderer; only an
        /// explicit Dispose does.
        /// </summary>
        ~TisgxRenderer()
        {
            Dispose(false);
        }

        public float Alpha
        {
            get { return _alpha; }
            set
            {
                _alpha = value;
                _tisgx.SetAlpha(value);
            }
        }

        public Bitmap BackBufferBitmap(int x, int y, int width, int height)
        {
            throw new NotImplementedException();
        }

        public BlendMode Blending
        {
            get { return _blendMode; }
            set
            {
                _blendMode = value;
                // The cast binds before the addition, so the BRARERIX value is the Rendering value
                // plus one: 0 maps to 1.
                _tisgx.SetBlend((BRARERIX.Graphics.BlendMode)(int)value + 1);
            }
        }

        public Color ClearColor
        {
            get { return _clsColor; }
            set
            {
                // Only stored; it takes effect on the next Cls.
                _clsColor = value;
            }
        }

        public void Cls()
        {
            _tisgx.Cls(_clsColor);
        }

        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                _tisgx.SetColor(value);
            }
        }

        public ITexture CreateTexture(Bitmap bmp, bool automidhandle)
        {
            // Only 32bpp ARGB bitmaps get an ARGB texture; any other pixel format gets an L8
            // texture.
            var format = bmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb ? BRARERIX.Graphics.PixelFormat.ARGB : BRARERIX.Graphics.PixelFormat.L8;
            var tex = new TisgxTexture(_tisgx.CreateTexture(bmp.Width, bmp.Height, format, BRARERIX.Graphics.TextureFlags.Dynamic));
            tex.UpdateContent(bmp);
            tex.AutoMidHandle = automidhandle;
            return tex;
        }

        public ITexture CreateTexture(int width, int height, bool automidhandle)
        {
            // Created without content; it is supplied later through UpdateContent.
            return new TisgxTexture(_tisgx.CreateTexture(width, height, BRARERIX.Graphics.PixelFormat.ARGB, BRARERIX.Graphics.TextureFlags.Dynamic)) { AutoMidHandle = automidhandle };
        }

        public ITexture CreateTexture(int width, int height, eTextureFlags flags)
        {
            // Flags map by integer plus one, so eTextureFlags value 0 becomes TextureFlags value
            // 1.
            return new TisgxTexture(_tisgx.CreateTexture(width, height, BRARERIX.Graphics.PixelFormat.ARGB, (BRARERIX.Graphics.TextureFlags)((int)flags + 1)));
        }

        public ITexture3D CreateTexture3D(int width, int height, int depth)
        {
            throw new NotImplementedException();
        }

        public bool DeviceValid
        {
            get { return _tisgx.DeviceValid(); }
        }

        public void DrawFilledRectangle(float x, float y, float width, float height)
        {
            _tisgx.PushMatrix();
            _tisgx.Translate(Origin.X, Origin.Y);
            _tisgx.Translate(-Handle.X, -Handle.Y);
            // Width and height are reduced by one, so a 10x10 request passes 9x9 to the underlying
            // renderer.
            _tisgx.DrawFilledRectangle(x, y, width - 1, height - 1);
            _tisgx.PopMatrix();
        }

        public void DrawLine(float x0, float y0, float x1, float y1)
        {
            _tisgx.PushMatrix();
            _tisgx.Translate(Origin.X, Origin.Y);
            _tisgx.Translate(-Handle.X, -Handle.Y);
            _tisgx.DrawLine(x0, y0, x1, y1);
            _tisgx.PopMatrix();
        }

        public void DrawLine(PointF p1, PointF p2)
        {
            _tisgx.PushMatrix();
            _tisgx.Translate(Origin.X, Origin.Y);
            _tisgx.Translate(-Handle.X, -Handle.Y);
            _tisgx.DrawLine(p1, p2);
            _tisgx.PopMatrix();
        }

        public void DrawOval(float x, float y, float width, float height)
        {
            _tisgx.PushMatrix();
            _tisgx.Translate(Origin.X, Origin.Y);
            _tisgx.Translate(-Handle.X, -Handle.Y);
            _tisgx.DrawOval(x, y, width, height);
            _tisgx.PopMatrix();
        }

        public void DrawPolygon(PointF[] points)
        {
            _tisgx.PushMatrix();
            _tisgx.Translate(Origin.X, Origin.Y);
            _tisgx.Translate(-Handle.X, -Handle.Y);
            // Draws each consecutive pair, then closes the outline from the last point to the
            // first; an empty array throws IndexOutOfRangeException at the closing line.
            for (int i = 0; i < points.Length-1; i++)
            {
                _tisgx.DrawLine(points[i], points[i + 1]);
            }
            _tisgx.DrawLine(points[points.Length-1], points[0]);
            _tisgx.PopMatrix();
        }

        public void DrawFilledPolygon(PointF[] points)
        {
        }

        public void DrawRectangle(RectangleF rect)
        {
            _tisgx.PushMatrix();
            _tisgx.Translate(Origin.X, Origin.Y);
            _tisgx.Translate(-Handle.X, -Handle.Y);
            _tisgx.DrawRectangle(rect);
            _tisgx.PopMatrix();
        }

        public void DrawText(string text, float x, float y, IFont font)
        {
            _tisgx.PushMatrix();
            _tisgx.Translate(Origin.X, Origin.Y);
            _tisgx.Translate(-Handle.X, -Handle.Y);
            // Any failure in setting the font or drawing, including a font that is not a
            // TisgxFont, is swallowed so the matrix is still popped.
            try
            {
                _tisgx.SetFont(((TisgxFont)font).Font);
                _tisgx.DrawString(text, x, y);
            }
            catch
            { 
            }
            _tisgx.PopMatrix();
        }

        public void DrawTexture(ITexture tex, float x, float y)
        {
            _tisgx.PushMatrix();
            _tisgx.Translate(Origin.X, Origin.Y);
            // Unlike shapes, texture draws translate by Origin only and apply the stored Scaling
            // and Rotation.
            _tisgx.DrawTexture(((TisgxTexture)tex).Internal, x, y, _scaling.Width, _scaling.Height, _angle);
            _tisgx.PopMatrix();
        }

        public void DrawTexture(ITexture tex, float x, float y, float rotation, float sx, float sy)
        {
            _tisgx.PushMatrix();
            _tisgx.Translate(Origin.X, Origin.Y);
            _tisgx.DrawTexture(((TisgxTexture)tex).Internal, x, y, sx, sy, rotation);
            _tisgx.PopMatrix();
        }

        public void DrawTexture(ITexture tex, float x, float y, float width, float height)
        {
            _tisgx.PushMatrix();
            _tisgx.Translate(Origin.X, Origin.Y);
            // The target size becomes a scale factor: a texture 100 wide drawn 250 wide uses scale
            // 2.5.
            _tisgx.DrawTexture(((TisgxTexture)tex).Internal, x, y, width / tex.Size.Width, height / tex.Size.Height, _angle);
            _tisgx.PopMatrix();
        }

        public void DrawTexture(ITexture tex, float x, float y, float rotation, float sx, float sy, PointF[] coords)
        {
            throw new NotImplementedException();
        }

        public void DrawTextureExt(ITexture tex, float x, float y, float width, float height, PointF[] coords)
        {
            throw new NotImplementedException();
        }

        public IEffect Effect
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public FilterMode Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                // Shifted by one like Blending, after the addition: Rendering value 0 becomes
                // BRARERIX value 1.
                _tisgx.SetFilter((BRARERIX.Graphics.FilterMode)((int)Filter+1));
            }
        }

        /// <summary>
        /// pe is not used; presenting goes through the underlying renderer alone.
        /// </summary>
        public void Flip(PaintEventArgs pe)
        {
            _tisgx.Flip();
        }

        public PointF Handle { get; set; }

        public void Init(IntPtr window)
        {
            _tisgx.Init(window);
        }

        public float LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                _tisgx.SetLineWidth(value);
            }
        }

        public IEffect LoadEffect(string filename)
        {
            throw new NotImplementedException();
        }

        public IFont LoadFont(string fontfamily, float size, FontStyle style)
        {
            // The size is truncated and then increased by 4, so 10.7 becomes 14.
            return new TisgxFont(_tisgx.CreateImageFont(fontfamily, (uint)size + 4, style));
        }

        public ITexture LoadTexture(Type type, string filename, bool automidhandle)
        {
            return new TisgxTexture(_tisgx.LoadTexture(type, filename)){ AutoMidHandle = automidhandle };
        }

        public ITexture LoadTexture(string filename, bool automidhandle)
        {
            return new TisgxTexture(_tisgx.LoadTexture(filename)) { AutoMidHandle = automidhandle };
        }

        public SizeF MeasureString(string text, IFont font)
        {
            // savedfont is the same object as font, so the renderer keeps the measured font
            // selected afterwards, not the font active before.
            var savedfont = font;
            _tisgx.SetFont(((TisgxFont)font).Font);
            var result = _tisgx.MeasureString(text);
            _tisgx.SetFont(((TisgxFont)savedfont).Font);
            return result;
        }

        public void NotifyResize(Size size)
        {
            _tisgx.NotifyResize(size.Width, size.Height);
        }

        public PointF Origin { get; set; }

        /// <summary>
        /// Reports true whatever the underlying Reset does.
        /// </summary>
        public bool Reset()
        {
            _tisgx.Reset();
            return true;
        }

        public float Rotation
        {
            get { return _angle; }
            set { _angle = value; }
        }

        public SizeF Scaling
        {
            get { return _scaling; }
            set { _scaling = value; }
        }

        /// <summary>
        /// After disposing, it also forces a garbage collection.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.Collect();
            GC.WaitForFullGCComplete();
        }

        // Flag: Has Dispose already been called?
        bool disposed = false;

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls reach the underlying renderer only once.
            if (disposed)
                return;

            if (disposing)
            {
                _tisgx.Dispose();
            }

            disposed = true;
        }
    }
}
