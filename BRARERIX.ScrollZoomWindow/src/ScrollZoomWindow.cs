/*
 * A WinForms control that shows images with scroll, zoom, rotation and flip, drawing them through
 * a graphics renderer on a separate render thread. Frames come in two ways: UpdateBuffer(Buffer)
 * feeds SmoothMotion, and UpdateBuffer(Image) copies BGRA32 images into a RingBuffer. On each
 * render tick, UpdateTexture picks the active source and DrawImage draws it using the controller's
 * origin, zoom and angle. Mouse handlers and properties change view state held in
 * ScrollZoomController. Volatile flags tell the render thread to rebuild, resize or switch source,
 * and it does that work under _lock. A zoom-percentage label fades out over frames, and a loading
 * indicator shows while waiting.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using BRARERIX.ScrollZoomWindow.Properties;
using Rendering;
using BRARERIX.Graphics;
using FilterLibNet;
using Buffer = FilterLibNet.Buffer;

namespace BRARERIX.ScrollZoomWindow
{
    using Image = BRARERIX.Image.ImageDescriptor;

    public class ScrollZoomWindow : UserControl
    {
        #region EventArgs

        /// <summary>
        /// Gives OverlayUpdate handlers the renderer so they can draw over the image in the same
        /// frame, before the GUI layer.
        /// </summary>
        public class OverlayUpdateEventArgs : EventArgs
        {
            public IRenderer Renderer { get; internal set; }
        }

        /// <summary>
        /// Wraps a buffer that SmoothMotion hands back through OnReleaseBuffer, so ReleaseBuffer
        /// subscribers receive it.
        /// </summary>
        public class TransformReadyEventArgs : EventArgs
        {
            public Buffer Buffer { get; set; }
            public TransformReadyEventArgs(Buffer buffer) => Buffer = buffer;
        }

        #endregion

        private IntPtr _windowHandle;
        private Rendering.IRenderer _renderer;
        /// <summary>
        /// Set by the Resize handler on the UI thread and cleared by the render thread. The render
        /// thread then calls NotifyResize on the renderer and frees the SmoothMotion textures.
        /// </summary>
        private volatile bool _resizeGraphics = false;
        private Shader _blendShader;
        private ScrollZoomController _controller;
        /// <summary>
        /// Last mouse position during a right-button drag. It is null until the first right-button
        /// press.
        /// </summary>
        private Point? _dragOrigin = null;
        private SmoothMotion _SmoothMotion;
        private GraphicsGui.MyLabel _lblZoomInfo;
        private LoadingInfo _loadingInfo;
        private bool _controlEnable;
        private volatile bool _vFlip = false;
        private volatile bool _hFlip = false;
        private System.ComponentModel.IContainer components = null;

        public event EventHandler ZoomChanged;
        public event EventHandler<OverlayUpdateEventArgs> OverlayUpdate;
        public event EventHandler DisplayParamsChanged;

        protected virtual void OnOverlayUpdate(OverlayUpdateEventArgs e) => OverlayUpdate?.Invoke(this, e);
        protected virtual void OnDisplayParamsChanged() => DisplayParamsChanged?.Invoke(this, EventArgs.Empty);

        public bool LockMouseEvents { get; set; }

        private RenderThread _renderThread = new RenderThread();
        /// <summary>
        /// Starts true so the first render tick builds the renderer on the render thread. OnClose
        /// and texture failures set it again to force a rebuild.
        /// </summary>
        private volatile bool _initRenderer = true;
        private object _lock = new object();
        private ViewState _state = ViewState.None;
        /// <summary>
        /// Replacing or reading _buffer is guarded by _bufferLock. _useRingBuffer records which
        /// UpdateBuffer overload ran last, and so which source UpdateTexture draws.
        /// </summary>
        private RingBuffer _buffer;
        private volatile bool _useRingBuffer;
        private object _bufferLock = new object();
        private Texture2D _texture;
        private volatile bool _resetProfiler;
        private GraphicsGui.MyPanel _scrollZoomPanel;


        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
        public ScrollZoomWindow()
        {
            // A 256x256 placeholder image size is used until the first real frame arrives through
            // UpdateImageSize.
            _controller = new ScrollZoomController(this);
            _controller.ImageSize = new System.Drawing.Size(256, 256);
            _controller.DisplayPramsChanged += _controller_DisplayPramsChanged;
            Disposed += ScrollZoomWindow_Disposed;
            // SmoothMotion gets two callbacks: one to pass buffers out through ReleaseBuffer, and
            // one to report a new image size.
            _SmoothMotion = new SmoothMotion(s => OnReleaseBuffer(s), s => UpdateImageSize(s));

            InitializeComponent();

            ClientSize = ClientRectangle.Size;

            GraphicsGui.MyGui.Init(this);
            InitializeOverlay();

            State = ViewState.None;

            MouseDown += control_MouseDown;
            MouseMove += control_MouseMove;
            MouseDoubleClick += control_MouseDoubleClick;
            ParentChanged += control_ParentChanged;
            Paint += control_Paint;
            Resize += control_Resize;

            VFlip = false;
            HFlip = false;


            // Reading Handle creates the native window now and caches it. CreateRenderer on the
            // render thread binds to this cached value.
            _windowHandle = Handle;


            // In design mode no render thread runs, and the Paint handler fills the area with a
            // solid colour instead.
            if (!DesignMode)
            {
                // Opaque stops WinForms from painting the background; the renderer clears and
                // fills the whole client area each frame.
                SetStyle(ControlStyles.Opaque, true);
                // Each render tick first steps the zoom label's fade, then renders and presents a
                // frame.
                _renderThread.OnRender += (object s, EventArgs e) => { OnUpdateZoomInfo(); OnRender(); };
                // On close the renderer is disposed and marked for rebuild, so the next render
                // creates a fresh one.
                _renderThread.OnClose += (object s, EventArgs e) =>
                {
                    _renderer?.Dispose();
                    _initRenderer = true;
                };
                _initRenderer = true;
                _renderThread.Start();
            }
        }

        private void _controller_DisplayPramsChanged(object sender, EventArgs e) => OnDisplayParamsChanged();

        private void ScrollZoomWindow_Disposed(object sender, EventArgs e)
        {
            _renderThread?.Stop();
        }

        private void control_ParentChanged(object sender, EventArgs e)
        {
            MouseWheel += control_MouseWheel;
        }

        private void control_MouseWheel(object sender, MouseEventArgs e)
        {
            var loc = e.Location;

            // The data point under the cursor is taken before zooming so the cursor can be moved
            // back onto it afterwards.
            var datapos = _controller.DataPointFromWindowPoint(loc.ToPointF());

            // Each wheel event multiplies zoom by 1.2 or divides by it, so 1.0 goes to 1.2 and
            // then 1.44. A delta of 0 leaves the zoom as it is but still raises ZoomChanged.
            if (e.Delta < 0)
            {
                _controller.Zoom(loc, 1.0f / 1.2f);
            }
            else if (e.Delta > 0)
            {
                _controller.Zoom(loc, 1.2f);
            }

            ZoomChanged?.Invoke(this, new EventArgs());

            // Moves the mouse cursor to where the same data point appears after the zoom, so the
            // point stays under the cursor.
            Cursor.Position = this.PointToScreen(_controller.WindowPointFromDataPoint(datapos).Round());
            UpdateZoomTexture();
        }


        private void control_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        private void control_MouseDown(object sender, MouseEventArgs e)
        {
            if (!LockMouseEvents && e.Button == MouseButtons.Right)
            {
                _dragOrigin = e.Location;
                Cursor.Current = Cursors.Hand;
            }
        }

        private void control_MouseMove(object sender, MouseEventArgs e)
        {
            if (!LockMouseEvents && e.Button == MouseButtons.Right)
            {
                if (_dragOrigin.HasValue)
                {
                    // The step is the previous position minus the current one. A move from
                    // (100,100) to (110,95) gives (-10,5), which is passed to the controller.
                    var distance = _dragOrigin.Value - e.Location.ToSize();

                    _controller.Move(distance);
                }
                // The origin is updated on every move, so each step is measured from the last
                // event rather than from the press.
                _dragOrigin = e.Location;
                Cursor.Current = Cursors.Hand;
            }
        }

        private void control_Resize(object sender, EventArgs e)
        {
            try
            {
                ClientSize = this.ClientRectangle.Size;

                _controller.NotifyResize(ClientSize);

                // This only sets a flag; the renderer itself is resized on the render thread in
                // OnRender.
                _resizeGraphics = true;
            }
            catch (Exception) { }
        }

        private void control_Paint(object sender, PaintEventArgs pe)
        {
            if (DesignMode)
            {
                System.Drawing.Brush b = new SolidBrush(Color.FromArgb(22, 81, 156));

                pe.Graphics.FillRectangle(b, pe.ClipRectangle);
            }
        }

        /// <summary>
        /// Disposes the old texture and renderer and clears the shader, so nothing from the
        /// previous renderer is reused and LoadShader compiles the shader again.
        /// </summary>
        private void CreateRenderer()
        {
            if (_texture != null)
            {
                _texture.Dispose();
                _texture = null;
            }
            _blendShader = null;

            if (_renderer != null)
            {
                _renderer.Dispose();
                _renderer = null;
            }

            try
            {
                Util.Log.WriteLine("--- Initialize Graphics  ---");

                DoubleBuffered = false;

                _renderer = new TisgxRenderer();
                _renderer.Init(_windowHandle);

                string driver = (_renderer as TisgxRenderer).BrarerixGx.GetDriverName();
                if (string.IsNullOrEmpty(driver))
                {
                    Util.Log.WriteLine($"Internal BrarerixGX driver is not valid.");
                }
                else
                {
                    Util.Log.WriteLine($"Internal BrarerixGx driver: " + driver);
                }
                var caps = (_renderer as TisgxRenderer).BrarerixGx.DeviceCaps;
                Util.Log.WriteLine("Max Texture Width: " + caps.MaxTextureWidth);
                Util.Log.WriteLine("Max Texture Height: " + caps.MaxTextureHeight);
            }
            catch
            {
                // Any failure here becomes one generic exception. OnRender logs it, and because
                // _initRenderer is still true, the next tick tries again.
                throw new Exception("Failed to create BrarerixGX renderer.");
            }

            _renderer.ClearColor = Color.FromArgb(22, 81, 156);
            _renderer.Origin = new PointF(0, 0);
            GraphicsGui.MyGui.Reset(_renderer);
        }

        private void OnRender(PaintEventArgs pe = null)
        {
            BRARERIX.Helper.InStackProfiler.StartSection("ScrollZoomWindow::OnRender");

            try
            {
                lock (_lock)
                {
                    // Initialisation runs here on the render thread. It is always followed by a
                    // resize so the new renderer matches the current client size.
                    if (_initRenderer)
                    {
                        Init();

                        _initRenderer = false;
                        _resizeGraphics = true;
                    }
            
                    if (_resizeGraphics)
                    {
                        _renderer.NotifyResize(ClientRectangle.Size);
                        _resizeGraphics = false;
                        // SmoothMotion textures are freed after a resize so they are built again
                        // against the resized renderer.
                        _SmoothMotion.FreeTextures();
                    }

                    UpdateTexture();

                    Render(pe);

                    try
                    {
                        _renderer.Flip(pe);
                    }
                    catch
                    {
                        // If presenting fails, the renderer is reset, and SmoothMotion textures
                        // are freed only when that reset succeeds.
                        if (_renderer.Reset())
                        {
                            _SmoothMotion.FreeTextures();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Util.Log.WriteLine("Exception in ScrollAndZoomWindow::OnRender().");
                Util.Log.WriteException(ex);
            }

            // Exceptions inside are caught, so the profiler section is closed on every path.
            BRARERIX.Helper.InStackProfiler.EndSection();
        }

        public bool SmoothMotionEnabled
        {
            get => _SmoothMotion.SmoothMotionEnabled;
            set => _SmoothMotion.SmoothMotionEnabled = value;
        }

        /// <summary>
        /// Ring-buffer mode and SmoothMotion mode exclude each other: entering one releases the
        /// other's resources.
        /// </summary>
        private void UpdateTexture()
        {
            if (_useRingBuffer)
            {
                _SmoothMotion.ReleaseBuffers();
                UpdateImageInternal();
            }
            else
            {
                // In SmoothMotion mode the ring texture is dropped, so DrawImage's _texture check
                // falls through to the SmoothMotion textures.
                _texture?.Dispose();
                _texture = null;
                _SmoothMotion.Update(_renderer);
            }
        }

        unsafe private void UpdateImageInternal()
        {
            Image front = null;
            // Only fetching the display buffer happens under the lock. Its pixels are read after
            // the lock is released.
            lock (_bufferLock)
            {
                if (_buffer != null)
                {
                    front = _buffer.GetDisplayBuffer();
                }
            }

            if (front != null)
            {
                try
                {
                    // A changed image size resets the zoom to fit the window; see UpdateImageSize.
                    UpdateImageSize(front.Size);

                    CreateTexture();

                    using (var data = front.GetImageData(System.Drawing.Imaging.ImageLockMode.ReadOnly, false))
                    {
                        // Rows are uploaded top-down with the image's own positive stride.
                        _texture.UpdateContent((IntPtr)data.Ptr, data.Width, data.Height, data.Stride);
                    }
                }
                catch (InvalidOperationException)
                {
                    // An invalid operation or an oversized texture requests a full renderer
                    // rebuild on the next tick. Any other error is only logged.
                    _initRenderer = true;
                }
                catch (MaxTextureSizeException)
                {
                    _initRenderer = true;
                }
                catch (Exception ex)
                {
                    Util.Log.WriteException(ex);
                }
            }
        }

        public System.Drawing.Size ImageSize => _controller.ImageSize;

        private void FreeTexture()
        {
            if (_texture != null)
            {
                // A texture whose size still matches ImageSize is kept; it is disposed only on a
                // mismatch.
                if ((_texture.Size.Width != ImageSize.Width) || (_texture.Size.Height != ImageSize.Height))
                {
                    _texture.Dispose();
                    _texture = null;
                }
            }
        }

        private void CreateTexture()
        {
            FreeTexture();
            if (_texture == null)
            {
                var res = (_renderer as TisgxRenderer).BrarerixGx.CreateTexture(ImageSize.Width, ImageSize.Height, PixelFormat.RGB32, TextureFlags.Dynamic);
                // Unlike DisplayBuffer, this uses integer division, so a 641-pixel width gives a
                // handle x of 320.
                res.Handle = new PointF(ImageSize.Width / 2, ImageSize.Height / 2);
                _texture = res;
            }
        }

        public ViewState State
        {
            get => _state;
            set => _state = value;
        }


        /// <summary>
        /// This only sets a flag; the reset itself happens on the render thread inside Render.
        /// </summary>
        public void ResetProfiler()
        {
            _resetProfiler = true;
        }

        private void Render(PaintEventArgs pe = null)
        {

            try
            {
                if (_resetProfiler)
                {
                    BRARERIX.Helper.InStackProfiler.Reset();
                    _resetProfiler = false;
                }

                _renderer.ClearColor = Color.White;
                _renderer.Cls();

                // Wait always shows the loading indicator. Live shows it only when there is
                // neither a valid SmoothMotion frame nor a ring texture.
                if (State == ViewState.Wait || (State == ViewState.Live && _SmoothMotion.IsValid == false && State == ViewState.Live && _texture == null))
                {
                    _lblZoomInfo.Visible = false;
                    _loadingInfo.Visible = true;
                    _loadingInfo.Location = new Point(Size.Width / 2, Size.Height / 2);
                    _SmoothMotion.FreeTextures();
                }
                else if (State == ViewState.Live)
                {
                    _loadingInfo.Visible = false;
                    // Overlay handlers get the renderer with known settings: bilinear filter,
                    // premultiplied blend, white, unit scale and no rotation. This keeps earlier
                    // draw settings from carrying over.
                    if (_SmoothMotion.IsValid || _texture != null)
                    {
                        DrawImage();
                    }
                    _renderer.Filter = Rendering.FilterMode.BILINEAR;
                    _renderer.Blending = Rendering.BlendMode.PreMultAlphaBlend;
                    _renderer.Color = Color.White;
                    _renderer.Alpha = 1.0f;
                    _renderer.Scaling = new SizeF(1.0f, 1.0f);
                    _renderer.Rotation = 0.0f;

                    OnOverlayUpdate(new OverlayUpdateEventArgs() { Renderer = _renderer });
                }

                // The GUI layer, with the zoom label and loading indicator, is drawn last, above
                // the image and the overlays.
                GraphicsGui.MyGui.Render();
            }
            catch (Exception ex)
            {
                Util.Log.WriteLine(ex.ToString());
            }
        }

        private void LoadShader()
        {
            if (_blendShader == null)
            {
                var gxapi = (_renderer as TisgxRenderer).BrarerixGx;
                // The shader source is read from an embedded resource using the system default
                // encoding. It is compiled once and cached until CreateRenderer clears it.
                var shaderSource = Encoding.Default.GetString(Resources.blend);
                _blendShader = gxapi.CompileShader(shaderSource);
            }
        }

        public void DrawImage()
        {
            var gxapi = (_renderer as TisgxRenderer).BrarerixGx;

            PointF center = new PointF(Size.Width / 2f, Size.Height / 2f);

            // Flipping is done by negating the scale. With HFlip and zoom 1.5, the x scale is
            // -1.5, which mirrors the image around its centre handle.
            float zf1 = _hFlip ? ZoomFactor * -1.0f : ZoomFactor;
            float zf2 = _vFlip ? ZoomFactor * -1.0f : ZoomFactor;

            Color c = Color.White;
            gxapi.SetBlend(BRARERIX.Graphics.BlendMode.MultAlpha);
            // Below 2x zoom the image is smoothed with bilinear filtering. At 2x and above,
            // nearest filtering keeps each source pixel a sharp block.
            gxapi.SetFilter(ZoomFactor < 2.0f ? BRARERIX.Graphics.FilterMode.BILINEAR : BRARERIX.Graphics.FilterMode.NEAREST);
            gxapi.SetColor(c.R, c.G, c.B);
            gxapi.SetAlpha(1.0f);

            gxapi.PushMatrix();
            // The image is drawn at the window centre after translating by the controller's
            // drawing origin.
            gxapi.Translate(Origin.X, Origin.Y);

            if (Size.Width > 0 && Size.Height > 0)
                gxapi.SetViewport(0, 0, Size.Width, Size.Height);

            // Order of precedence: the ring texture first, then the shader-combined SmoothMotion
            // pair, then the single SmoothMotion Texture0.
            if (_texture != null)
            {
                gxapi.SetShader(null);
                gxapi.SetAlpha(1.0f);
                gxapi.SetBlend(BRARERIX.Graphics.BlendMode.PreMultAlphaBlend);
                gxapi.DrawTexture(_texture, center.X, center.Y, zf1, zf2, Angle);
            }
            else if (_SmoothMotion.SmoothMotionEnabled == true)
            {
                // With smoothing on, nothing is drawn unless both SmoothMotion textures exist.
                if (_SmoothMotion.Texture0 != null && _SmoothMotion.Texture1 != null)
                {
                    LoadShader();
                    gxapi.SetShader(_blendShader);
                    // The shader receives InterpolationFactor as "factor" along with both
                    // textures. The draw call passes Texture0 for geometry.
                    _blendShader.setScalar("factor", _SmoothMotion.InterpolationFactor);
                    _blendShader.setTexture("shaderTexture", _SmoothMotion.Texture0);
                    _blendShader.setTexture("shaderTexture2", _SmoothMotion.Texture1);
                    _blendShader.update();

                    gxapi.SetAlpha(1.0f);
                    gxapi.SetBlend(BRARERIX.Graphics.BlendMode.PreMultAlphaBlend);
                    gxapi.DrawTexture(_SmoothMotion.Texture0, center.X, center.Y, zf1, zf2, Angle);
                    gxapi.SetShader(null);
                }
            }
            else
            {
                if (_SmoothMotion.Texture0 != null)
                {
                    gxapi.SetShader(null);
                    gxapi.SetAlpha(1.0f);
                    gxapi.SetBlend(BRARERIX.Graphics.BlendMode.PreMultAlphaBlend);
                    gxapi.DrawTexture(_SmoothMotion.Texture0, center.X, center.Y, zf1, zf2, Angle);
                }
            }

            gxapi.PopMatrix();
        }

        private void UpdateImageSize(System.Drawing.Size newImgSize)
        {
            if (_controller.ImageSize != newImgSize)
            {
                _controller.ImageSize = newImgSize;
                _controller.NotifyResize(ClientRectangle.Size);
                // Fits the image in the window with a 15-pixel margin. For a client of 800x600 and
                // an image of 1600x900, zfx = 785/1600 ≈ 0.49 and zfy = 585/900 = 0.65. The
                // smaller value, 0.49, is used so the whole image is visible.
                var zfx = ((float)ClientSize.Width - 15) / (float)newImgSize.Width;
                var zfy = ((float)ClientSize.Height - 15) / (float)newImgSize.Height;
                var zf = Math.Min(zfx, zfy);
                ZoomFactor = zf;

            }
        }

        /// <summary>
        /// Called from OnRender on the render thread while _lock is held.
        /// </summary>
        public void Init()
        {
            CreateRenderer();
            UpdateZoomTexture();
        }




        public System.Drawing.Size DataSize { get => _controller.DataSize; }

        public bool VFlip
        {
            get => _vFlip;
            set
            {
                _vFlip = value;
                // The event is raised on every set, even when the value does not change.
                OnDisplayParamsChanged();
            }
        }
        public bool HFlip
        {
            get => _hFlip;
            set
            {
                _hFlip = value;
                OnDisplayParamsChanged();
            }
        }

        public Size SnapSize { get; set; }

        public bool ControlEnable { get => _controlEnable; set => _controlEnable = value; }

        /// <summary>
        /// This only signals the render thread; the frame is drawn there.
        /// </summary>
        public void Redraw(bool invoke = false)
        {
            _renderThread.Update();
        }

        /// <summary>
        /// Switches to Wait. The loading indicator shows, and Render frees SmoothMotion textures
        /// while in this state.
        /// </summary>
        public void End()
        {
            _loadingInfo.Location = new Point(Size.Width / 2, Size.Height / 2);
            _loadingInfo.Visible = true;
            State = ViewState.Wait;
        }

        public void Start()
        {
            _loadingInfo.Visible = false;
            State = ViewState.Live;
        }

        public void Stop()
        {
            _renderThread?.Stop();
        }


        #region Buffer

        public event EventHandler<TransformReadyEventArgs> ReleaseBuffer;

        protected void OnReleaseBuffer(Buffer buffer) => ReleaseBuffer?.Invoke(this, new TransformReadyEventArgs(buffer));

        public void ReleaseBuffers() => _SmoothMotion.ReleaseBuffers();
        public bool UpdateBuffer(Buffer buffer, float frametime)
        {
            // Switching to SmoothMotion mode disposes the ring buffer. The view becomes Live only
            // if SmoothMotion accepts the buffer, and that acceptance is returned.
            _useRingBuffer = false;

            if (_buffer != null)
            {
                _buffer.Dispose();
                _buffer = null;
            }

            if (_SmoothMotion.UpdateBuffer(buffer, frametime))
            {
                State = ViewState.Live;
                return true;
            }

            return false;
        }


        unsafe public bool UpdateBuffer(Image img, float frametime)
        {
            // Only BGRA32 is accepted. Other types return false without changing the current mode.
            if (img.Type != BRARERIX.Image.ImageType.BGRA32)
                return false;

            _useRingBuffer = true;

            lock (_bufferLock)
            {
                if (_buffer != null)
                {
                    // The ring buffer is rebuilt whenever the format or size changes.
                    if (_buffer.Format != img.Type || _buffer.Width != img.Width || _buffer.Height != img.Height)
                    {
                        _buffer.Dispose();
                        _buffer = null;
                    }
                }
                if (_buffer == null)
                {
                    _buffer = new RingBuffer(img.Size, img.Type);
                }
            }
            var back = _buffer.GetFreeBuffer();
            // Pixels are copied only when a free buffer of the same type is available, but
            // PushBuffer is called in either case.
            if (back != null && img.Type == back.Type)
            {
                using (var data = img.GetImageData(System.Drawing.Imaging.ImageLockMode.ReadOnly, false))
                {
                    using (var userdata = back.GetImageData(System.Drawing.Imaging.ImageLockMode.WriteOnly, false))
                    {
                        // Copies Height rows of Width*4 bytes, one per BGRA byte, stepping by each
                        // side's own stride. A 1920-wide image copies 7680 bytes per row.
                        BRARERIX.Image.ColorConversion.CopyByLines((void*)userdata.Scan0, userdata.Stride, data.Ptr, data.Stride, data.Height, userdata.Width * 4);
                    }
                }
            }
            _buffer.PushBuffer(back);
            return true;
        }

        #endregion

        #region TopParent

        public PointF Origin => new PointF(_controller.DrawingOrigin.X, _controller.DrawingOrigin.Y);
        public int Angle
        {
            get => _controller.Angle;
            set => _controller.Angle = value;
        }
        public float ZoomFactor
        {
            get => _controller.ZoomFactor;
            // Setting the zoom also makes the zoom label fully visible and raises ZoomChanged.
            set
            {
                _controller.ZoomFactor = value;
                UpdateZoomTexture();
                ZoomChanged?.Invoke(this, new EventArgs());
            }
        }

        public System.Drawing.PointF DrawingOrigin => _controller.DrawingOrigin;

        public PointF WindowPointFromDataPoint(PointF p) => _controller.WindowPointFromDataPoint(p);
        public PointF DataPointFromWindowPoint(PointF windowPoint) => _controller.DataPointFromWindowPoint(windowPoint);

        private void OnUpdateZoomInfo()
        {
            // Each tick lowers alpha by 0.05, so from 1.0 the label is hidden after 20 ticks.
            _lblZoomInfo.Alpha = Math.Max(0f, _lblZoomInfo.Alpha - 0.05f);
            if (_lblZoomInfo.Alpha > 0)
            {
                _lblZoomInfo.Text = ((int)(this.ZoomFactor * 100)).ToString() + "%";
                var size = _lblZoomInfo.TextSize;
                // The label is centred on the window. The 21 and 6 offsets are half of the 42 and
                // 12 pixels of padding added to its size.
                _lblZoomInfo.Location = new Point(this.Size.Width / 2 - (int)(size.Width) / 2 - 21, this.Size.Height / 2 - (int)(size.Height) / 2 - 6);
                _lblZoomInfo.Size = new Size((int)size.Width + 42, (int)size.Height + 12);
                _lblZoomInfo.Visible = true;
            }
            else
            {
                if (_lblZoomInfo.Visible)
                {
                    _lblZoomInfo.Visible = false;
                }
            }
        }

        private void InitializeOverlay()
        {
            _scrollZoomPanel = new GraphicsGui.MyPanel();
            _scrollZoomPanel.Location = new System.Drawing.Point(0, 0);
            _scrollZoomPanel.Size = new System.Drawing.Size((int)(2500 * DPI.ScalingFactor), (int)(2500 * DPI.ScalingFactor));
            _scrollZoomPanel.Name = "ScrollZoomLayer";
            _scrollZoomPanel.Layer = 10000;

            // The initial text is replaced with the zoom percentage on every tick while alpha is
            // above zero.
            _lblZoomInfo = new GraphicsGui.MyLabel("dassdfsdfsdfsdf");
            _lblZoomInfo.Visible = true;
            _lblZoomInfo.BackColor = System.Drawing.Color.FromArgb(150, 50, 50, 50);
            _lblZoomInfo.Color = System.Drawing.Color.FromArgb(255, 255, 255, 255);
            _lblZoomInfo.BorderEnabled = true;
            _lblZoomInfo.BorderColor = System.Drawing.Color.FromArgb(150, 255, 255, 255);
            _lblZoomInfo.BorderWidth = 1.0f;
            _lblZoomInfo.AutoSize = false;
            _lblZoomInfo.Font = new System.Drawing.Font("Arial", 14 * DPI.ScalingFactor, System.Drawing.FontStyle.Regular);
            _lblZoomInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            _lblZoomInfo.Size = new System.Drawing.Size((int)(250 * DPI.ScalingFactor), (int)(50 * DPI.ScalingFactor));
            // Alpha 0 keeps the label hidden until the first zoom change.
            _lblZoomInfo.Alpha = 0.0f;
            _lblZoomInfo.MouseEventsEnabled = false;
            _lblZoomInfo.Parent = _scrollZoomPanel;


            _loadingInfo = new LoadingInfo();
            _loadingInfo.Location = new System.Drawing.Point(20, 20);
            _loadingInfo.Visible = false;
            _loadingInfo.MouseEventsEnabled = false;
            _loadingInfo.Parent = _scrollZoomPanel;
        }

        private void UpdateZoomTexture()
        {
            // Sets the label fully opaque, which restarts its fade-out in OnUpdateZoomInfo.
            _lblZoomInfo.Alpha = 1.0f;
        }


        #endregion

        #region Component Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.DoubleBuffered = true;
            this.Name = "ScrollZoomWindow";
            this.ResumeLayout(false);
        }

        #endregion

        #region Platform Invokes

        /// <summary>
        /// Cdecl signatures for memcpy from msvcrt and fillBuffer from NativeFilterImpl.
        /// </summary>
        private static class NativeMethods
        {
            [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
            public static extern unsafe void* MemCpy(void* dest, void* src, int count);

            [DllImport("NativeFilterImpl.dll", EntryPoint = "fillBuffer", CallingConvention = CallingConvention.Cdecl)]
            public static extern unsafe void fillBuffer(byte* pSrc, byte* pDest, int width, int height, int srcStride, int dstStride);

        }


        #endregion
    }
}
