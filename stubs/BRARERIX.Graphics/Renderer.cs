// Stand-in for the closed D3D11 renderer library BRARERIX.Graphics: the renderer, drawing with
// System.Drawing into a back buffer that Flip paints into the control given to Init.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;

namespace BRARERIX.Graphics
{
    public class ImageFont
    {
        internal ImageFont(Font font)
        {
            Font = font;
        }

        internal Font Font { get; }
        public string FontFamily => Font.Name;
        public float Size => Font.Size;
        public FontStyle Style => Font.Style;
    }

    /// <summary>
    /// The blend shader: draws its first texture and over it the second one with the weight of
    /// the scalar "factor". Parameters take effect on update().
    /// </summary>
    public class Shader
    {
        private readonly Dictionary<string, float> _scalars = new Dictionary<string, float>();
        private readonly SortedDictionary<string, Texture2D> _textures = new SortedDictionary<string, Texture2D>(StringComparer.Ordinal);

        internal float Factor { get; private set; }
        internal Texture2D Texture0 { get; private set; }
        internal Texture2D Texture1 { get; private set; }

        public void setScalar(string name, float value) => _scalars[name] = value;

        public void setTexture(string name, Texture2D texture) => _textures[name] = texture;

        /// <summary>
        /// Takes the parameters; the textures count in the order of their names.
        /// </summary>
        public void update()
        {
            _scalars.TryGetValue("factor", out float factor);
            Factor = factor;
            var textures = new List<Texture2D>(_textures.Values);
            Texture0 = textures.Count > 0 ? textures[0] : null;
            Texture1 = textures.Count > 1 ? textures[1] : null;
        }
    }

    public class Renderer : IDisposable
    {
        private const int MaxTextureSize = 16384;
        private static readonly long FrameTicks = Stopwatch.Frequency / 60;

        private readonly object _frontLock = new object();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly Stack<Matrix> _matrices = new Stack<Matrix>();
        private Control _control;
        private Bitmap _back;
        private Bitmap _front;
        private System.Drawing.Graphics _g;
        private Matrix _matrix = new Matrix();
        private Rectangle _viewport;
        private Color _color = Color.White;
        private float _alpha = 1f;
        private float _lineWidth = 1f;
        private FilterMode _filter = FilterMode.BILINEAR;
        private ImageFont _font;
        private Shader _shader;
        private long _lastFlip;
        private volatile bool _presentPending;
        private bool _textLeftOut;

        public DeviceCaps DeviceCaps { get; } = new DeviceCaps { MaxTextureWidth = MaxTextureSize, MaxTextureHeight = MaxTextureSize };

        public void Init(IntPtr window)
        {
            _control = Control.FromHandle(window);
            var size = _control != null ? _control.ClientSize : new Size(1, 1);
            NotifyResize(size.Width, size.Height);
        }

        public bool DeviceValid() => _g != null;

        public string GetDriverName() => "System.Drawing (GDI+)";

        public void NotifyResize(int width, int height)
        {
            _g?.Dispose();
            _back?.Dispose();
            _back = new Bitmap(Math.Max(width, 1), Math.Max(height, 1), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            _g = System.Drawing.Graphics.FromImage(_back);
            _g.SmoothingMode = SmoothingMode.AntiAlias;
            _g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            _viewport = new Rectangle(Point.Empty, _back.Size);
        }

        public void Reset()
        {
            NotifyResize(_back?.Width ?? 1, _back?.Height ?? 1);
        }

        public void Cls(Color color)
        {
            _g.ResetClip();
            _g.ResetTransform();
            _g.Clear(color);
        }

        public void SetColor(Color color) => _color = color;
        public void SetColor(byte r, byte g, byte b) => _color = Color.FromArgb(r, g, b);
        public void SetAlpha(float alpha) => _alpha = alpha;
        /// <summary>All modes blend source over target; GDI+ has no additive mode.</summary>
        public void SetBlend(BlendMode mode) { }
        public void SetFilter(FilterMode mode) => _filter = mode;
        public void SetLineWidth(float width) => _lineWidth = width;
        public void SetFont(ImageFont font) => _font = font;
        public void SetShader(Shader shader) => _shader = shader;
        public void SetViewport(int x, int y, int width, int height) => _viewport = new Rectangle(x, y, width, height);

        public void PushMatrix() => _matrices.Push(_matrix.Clone());

        public void PopMatrix()
        {
            _matrix.Dispose();
            _matrix = _matrices.Pop();
        }

        public void Translate(float x, float y) => _matrix.Translate(x, y);

        private Color DrawColor => Color.FromArgb(Clamp(_color.A * _alpha), _color.R, _color.G, _color.B);

        private static int Clamp(float v) => Math.Max(0, Math.Min(255, (int)(v + 0.5f)));

        private System.Drawing.Graphics Prepare(Matrix matrix = null)
        {
            _g.ResetTransform();
            _g.SetClip(_viewport);
            _g.Transform = matrix ?? _matrix;
            return _g;
        }

        public void DrawLine(float x0, float y0, float x1, float y1)
        {
            using (var pen = new Pen(DrawColor, _lineWidth))
                Prepare().DrawLine(pen, x0, y0, x1, y1);
        }

        public void DrawLine(PointF p1, PointF p2) => DrawLine(p1.X, p1.Y, p2.X, p2.Y);

        public void DrawRectangle(RectangleF rect)
        {
            using (var pen = new Pen(DrawColor, _lineWidth))
                Prepare().DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
        }

        public void DrawFilledRectangle(float x, float y, float width, float height)
        {
            using (var brush = new SolidBrush(DrawColor))
                Prepare().FillRectangle(brush, x, y, width, height);
        }

        public void DrawOval(float x, float y, float width, float height)
        {
            using (var pen = new Pen(DrawColor, _lineWidth))
                Prepare().DrawEllipse(pen, x, y, width, height);
        }

        public ImageFont CreateImageFont(string family, uint size, FontStyle style)
        {
            return new ImageFont(new Font(family, size, style, GraphicsUnit.Pixel));
        }

        public void DrawString(string text, float x, float y)
        {
            OnUiThread(() =>
            {
                using (var brush = new SolidBrush(DrawColor))
                    Prepare().DrawString(text, _font.Font, brush, x, y, StringFormat.GenericTypographic);
                return true;
            });
        }

        public SizeF MeasureString(string text)
        {
            return OnUiThread(() =>
            {
                _g.ResetTransform();
                return _g.MeasureString(text, _font.Font, PointF.Empty, StringFormat.GenericTypographic);
            });
        }

        /// <summary>
        /// libgdiplus lays out text with pango, which corrupts its caches when two threads use it at
        /// once, and Windows Forms lays out its texts on the UI thread: the render thread's texts are
        /// laid out there too, while it waits. If the UI thread does not come (it may be waiting for
        /// the render thread), the texts of this frame are left out.
        /// </summary>
        private T OnUiThread<T>(Func<T> text)
        {
            var control = _control;
            if (control == null || !control.InvokeRequired)
                return text();
            if (_textLeftOut || !control.IsHandleCreated || control.IsDisposed)
                return default(T);
            var gate = new object();
            int state = 0; // 0 waiting, 1 done, 2 left out
            T result = default(T);
            try
            {
                control.BeginInvoke((MethodInvoker)(() =>
                {
                    lock (gate)
                    {
                        if (state == 0)
                        {
                            result = text();
                            state = 1;
                        }
                        Monitor.Pulse(gate);
                    }
                }));
            }
            catch (InvalidOperationException)
            {
                return default(T);
            }
            lock (gate)
            {
                if (state == 0)
                    Monitor.Wait(gate, 250);
                if (state == 0)
                {
                    state = 2;
                    _textLeftOut = true;
                }
                return result;
            }
        }

        public Texture2D CreateTexture(int width, int height, PixelFormat format, TextureFlags flags)
        {
            if (width > MaxTextureSize || height > MaxTextureSize)
                throw new MaxTextureSizeException($"Texture {width}x{height} exceeds {MaxTextureSize}x{MaxTextureSize}.");
            return new Texture2D(width, height, format);
        }

        public Texture2D LoadTexture(Type type, string name) => FromBitmap(new Bitmap(type, name));

        public Texture2D LoadTexture(string filename) => FromBitmap(new Bitmap(filename));

        private Texture2D FromBitmap(Bitmap bmp)
        {
            using (bmp)
            {
                var tex = CreateTexture(bmp.Width, bmp.Height, PixelFormat.ARGB, TextureFlags.Static);
                tex.UpdateContent(bmp);
                return tex;
            }
        }

        /// <summary>
        /// The only program this renderer runs is the two-texture blend, so any source gives it.
        /// </summary>
        public Shader CompileShader(string source) => new Shader();

        /// <summary>
        /// Draws the texture with its Handle at (x, y), scaled (negative flips) and turned by angle
        /// degrees about the handle, tinted by colour and alpha. With a shader set, its two textures
        /// are drawn blended by its factor.
        /// </summary>
        public void DrawTexture(Texture2D texture, float x, float y, float sx, float sy, float angle)
        {
            using (var m = _matrix.Clone())
            {
                m.Translate(x, y);
                m.Rotate(angle);
                m.Scale(sx, sy);
                m.Translate(-texture.Handle.X, -texture.Handle.Y);
                var g = Prepare(m);
                g.InterpolationMode = _filter == FilterMode.NEAREST ? InterpolationMode.NearestNeighbor : InterpolationMode.Bilinear;
                g.PixelOffsetMode = PixelOffsetMode.Half;
                if (_shader != null && _shader.Texture0 != null && _shader.Texture1 != null)
                {
                    Blit(g, _shader.Texture0, 1f);
                    Blit(g, _shader.Texture1, _shader.Factor);
                }
                else
                {
                    Blit(g, texture, 1f);
                }
                g.PixelOffsetMode = PixelOffsetMode.Default;
            }
        }

        private void Blit(System.Drawing.Graphics g, Texture2D texture, float weight)
        {
            var c = DrawColor;
            var rect = new Rectangle(Point.Empty, texture.Size);
            float a = c.A / 255f * weight;
            if (c.R == 255 && c.G == 255 && c.B == 255 && a >= 1f)
            {
                g.DrawImage(texture.Bitmap, rect, 0, 0, rect.Width, rect.Height, GraphicsUnit.Pixel);
                return;
            }
            var cm = new ColorMatrix { Matrix00 = c.R / 255f, Matrix11 = c.G / 255f, Matrix22 = c.B / 255f, Matrix33 = a };
            using (var attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(cm);
                g.DrawImage(texture.Bitmap, rect, 0, 0, rect.Width, rect.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        /// <summary>
        /// Presents the back buffer: copies it to the front buffer, which the control's UI thread
        /// paints, and waits for the next 60 Hz frame slot like a display's present.
        /// </summary>
        public void Flip()
        {
            lock (_frontLock)
            {
                if (_front == null || _front.Size != _back.Size)
                {
                    _front?.Dispose();
                    _front = new Bitmap(_back.Width, _back.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                }
                using (var g = System.Drawing.Graphics.FromImage(_front))
                {
                    g.CompositingMode = CompositingMode.SourceCopy;
                    g.DrawImageUnscaled(_back, 0, 0);
                }
            }
            var control = _control;
            if (control != null && !_presentPending && control.IsHandleCreated && !control.IsDisposed)
            {
                _presentPending = true;
                control.BeginInvoke((MethodInvoker)(() => Present(control)));
            }

            _textLeftOut = false;
            long wait = _lastFlip + FrameTicks - _clock.ElapsedTicks;
            if (wait > 0)
                Thread.Sleep((int)(wait * 1000 / Stopwatch.Frequency));
            _lastFlip = _clock.ElapsedTicks;
        }

        private void Present(Control control)
        {
            _presentPending = false;
            if (control.IsDisposed)
                return;
            using (var g = control.CreateGraphics())
            lock (_frontLock)
            {
                if (_front != null)
                    g.DrawImageUnscaled(_front, 0, 0);
            }
        }

        public void Dispose()
        {
            _g?.Dispose();
            _g = null;
            _back?.Dispose();
            _back = null;
            lock (_frontLock)
            {
                _front?.Dispose();
                _front = null;
            }
        }
    }
}
