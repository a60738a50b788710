using System;
using System.Diagnostics;
using BRARERIX.Image;

namespace FilterLibNet
{
    /// <summary>
    /// Turns camera frames into Buffers of 32-bit BGRA pixels, rows bottom-up (what the live view
    /// and the AVI plugin read) on its own CPU Device, from a pool of native buffers.
    /// Use (VideoCaptureDevice):
    ///   var pipeline = new FilterPipeline();
    ///   Buffer buffer = pipeline.Process(frame);  // frame: any BRARERIX.Image.ImageDescriptor;
    ///                                             // TimeStamp = arrival in microseconds (DateTime ticks / 10)
    ///   e.Buffer = buffer;                        // ImageReadyEventArgs.Buffer
    ///   pipeline.ReleaseBuffer(buffer);           // same as buffer.Dispose(): back to the pool, handed out again
    ///   pipeline.PipelineChange / PipelineChnaged // raised before / after the pool turns to another frame size
    ///   pipeline.ProfilerString                   // for PipelineProfilerString
    ///   pipeline.Dispose();                       // frees the pool; buffers disposed later are not taken back
    /// </summary>
    public class FilterPipeline : IDisposable
    {
        private unsafe filter_pipeline* _pipeline;
        private readonly Device _device;
        private bool _isDisposed;
        private int _width;
        private int _height;
        private readonly Stopwatch _watch = new Stopwatch();
        private int _frames;
        private ImageDescriptor _bgra;

        public unsafe FilterPipeline()
        {
            _device = new Device(DeviceType.CPU);
            _pipeline = Module1.CreatePipeline(_device.get_internal());
        }

        /// <summary>Raised before the buffers change size; holders should hand their buffers back.</summary>
        public event EventHandler PipelineChange;

        /// <summary>Raised once the pipeline works at the new size.</summary>
        public event EventHandler PipelineChnaged;

        public Device Device => _device;

        public bool IsDisposed => _isDisposed;

        internal unsafe filter_pipeline* get_interface()
        {
            return _pipeline;
        }

        /// <summary>
        /// Copies the frame, converted to BGRA, into a buffer from the pool and stamps it with the
        /// current time.
        /// </summary>
        public unsafe Buffer Process(ImageDescriptor frame)
        {
            if (frame.Width != _width || frame.Height != _height)
            {
                PipelineChange?.Invoke(this, EventArgs.Empty);
                _width = frame.Width;
                _height = frame.Height;
                PipelineChnaged?.Invoke(this, EventArgs.Empty);
            }
            lock (_watch)
            {
                _watch.Start();
                brarerix.filter.buffer* native = Module1.AcquireBuffer(Module1.PipelinePool(_pipeline), frame.Width, frame.Height, brarerix.filter.@base.image_type.filterbase_image_type_rgb32);
                var buffer = new Buffer(this, native);
                // The frame is turned into BGRA once, then copied in with its rows bottom-up, the way
                // the live view (BRARERIX.ScrollZoomWindow's DisplayBuffer) uploads the buffers.
                ImageDescriptor.CreateCopy(BRARERIX.Image.ImageType.BGRA32, frame, ref _bgra, true);
                using (var data = buffer.GetBufferData(AccesType.DIRECT))
                using (var src = _bgra.GetImageData(System.Drawing.Imaging.ImageLockMode.ReadOnly, true))
                {
                    ColorConversion.CopyByLines(data.Ptr, data.Stride, src.Ptr, src.Stride, src.Height, src.Width * 4);
                }
                buffer.TimeStamp = DateTime.Now.Ticks / 10;
                _watch.Stop();
                _frames++;
                return buffer;
            }
        }

        public void ReleaseBuffer(Buffer buffer)
        {
            buffer.Dispose();
        }

        /// <summary>
        /// Mean time per frame since the last read, and the pool's buffers.
        /// </summary>
        public unsafe string ProfilerString
        {
            get
            {
                lock (_watch)
                {
                    if (_isDisposed)
                        return string.Empty;
                    void* pool = Module1.PipelinePool(_pipeline);
                    string text = string.Format("Process: {0:0.00} ms\nBuffers: {1} ({2} free)",
                        _frames == 0 ? 0.0 : _watch.Elapsed.TotalMilliseconds / _frames, Module1.PoolTotal(pool), Module1.PoolFreeCount(pool));
                    _watch.Reset();
                    _frames = 0;
                    return text;
                }
            }
        }

        public unsafe void Dispose()
        {
            lock (_watch)
            {
                if (_isDisposed)
                    return;
                _isDisposed = true;
                Module1.DestroyPipeline(_pipeline);
                _pipeline = null;
                _device.Dispose();
                _bgra?.Dispose();
            }
        }
    }
}
