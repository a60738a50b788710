/*
 * Passes frame buffers from a producer to the render thread and, when smooth motion is on, keeps
 * two timestamped frames on textures so drawing can blend between them. UpdateBuffer queues each
 * buffer under a lock, and Update, called with a renderer, dequeues, uploads and computes
 * InterpolationFactor from the current time minus a little over one frame time. Each buffer that
 * leaves the queue or a display slot goes back through the release callback, and image sizes are
 * reported through the size callback. Changing SmoothMotionEnabled makes the next UpdateBuffer
 * release everything and start the two-slot fill again.
 */
using FilterLibNet;
using System;
using System.Collections.Concurrent;
using System.Linq;
using Rendering;

using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;
using Size = System.Drawing.Size;
using Buffer = FilterLibNet.Buffer;

namespace BRARERIX.ScrollZoomWindow
{
    public class SmoothMotion
    {
        /// <summary>
        /// Index of the slot holding the older frame; the slot at 1 - _texIndex holds the newer
        /// one.
        /// </summary>
        private volatile int _texIndex = 0;
        private volatile bool _smoothMotionEnabled = false;
        /// <summary>
        /// True while smooth mode still needs frames in both slots before timed playback starts.
        /// </summary>
        private volatile bool initBuffers = true;
        private volatile bool _reset = false;
        private long _offset;
        /// <summary>
        /// Playback time: now minus the frame delay, compared directly against buffer timestamps,
        /// so those must be in the same unit.
        /// </summary>
        private long _displayTimer = 0;
        private float _factor = 0.0f;

        private ConcurrentQueue<Buffer> _collection = new ConcurrentQueue<Buffer>();
        private object _currentBufferLock = new object();
        private DisplayBuffer[] _displayBuffers = new DisplayBuffer[] { new DisplayBuffer(), new DisplayBuffer() };

        private Action<Buffer> OnReleaseBuffer;
        private Action<Size> UpdateImageSize;

        public SmoothMotion(Action<Buffer> onReleaseBuffer, Action<Size> updateImageSize)
        {
            OnReleaseBuffer = onReleaseBuffer;
            UpdateImageSize = updateImageSize;
        }

        /// <summary>
        /// Recycles the slot's old buffer, loads the new one into it, then flips _texIndex so the
        /// slot just filled becomes the newer frame.
        /// </summary>
        private void SwapDisplayBuffer(IRenderer renderer, DisplayBuffer buffer, Buffer lastBuffer)
        {
            if (buffer.Buffer != null)
            {
                OnReleaseBuffer(buffer.Buffer);
            }
            buffer.Update(renderer, lastBuffer);
            _texIndex = 1 - _texIndex;
        }

        /// <summary>
        /// Playback delay subtracted from Microseconds, taken from UpdateBuffer's frametime with a
        /// 10% margin.
        /// </summary>
        private long _frameTime = 0;
        private long Microseconds
        {
            // DateTime ticks are 100 ns each, so dividing by 10 yields microseconds.
            get { return DateTime.Now.Ticks / 10; }
        }

        public float InterpolationFactor
        {
            get { return _factor; }
        }

        public bool SmoothMotionEnabled
        {
            get { return _smoothMotionEnabled; }
            // Only flags the change; the release of old buffers happens in the next UpdateBuffer
            // call.
            set { _reset = true; _smoothMotionEnabled = value; }
        }

        public bool IsValid
        {
            // Smooth mode needs textures in both slots; otherwise slot 0 alone is enough.
            get { return (_smoothMotionEnabled && _displayBuffers[0].Texture != null && _displayBuffers[1].Texture != null) || (!_smoothMotionEnabled && _displayBuffers[0].Texture != null); }
        }

        public BRARERIX.Graphics.Texture2D Texture0
        {
            get { return _displayBuffers[_texIndex].Texture; }
        }

        public BRARERIX.Graphics.Texture2D Texture1
        {
            get { return _displayBuffers[1 - _texIndex].Texture; }
        }

        public void FreeTextures()
        {
            if (_displayBuffers != null)
            {
                for (int i = 0; i < _displayBuffers.Length; i++)
                {
                    if (_displayBuffers[i] != null)
                    {
                        _displayBuffers[i].FreeTexture();
                    }
                }
            }
        }

        /// <summary>
        /// Runs under the lock so Update cannot touch the slots or the queue while they are
        /// emptied; afterwards smooth mode refills both slots from scratch.
        /// </summary>
        public void ReleaseBuffers()
        {
            lock (_currentBufferLock)
            {
                // Release buffers
                foreach (var buffer in _displayBuffers)
                {
                    if (buffer.Buffer != null)
                    {
                        OnReleaseBuffer(buffer.Buffer);
                        buffer.Update(null, null);
                    }
                }
                // Drain queue
                while (_collection.TryDequeue(out var buffer))
                {
                    OnReleaseBuffer(buffer);
                }
                // Reset
                initBuffers = true;
                _texIndex = 0;
            }
        }

        public bool UpdateBuffer(Buffer buffer, float frametime)
        {
            // The cast truncates: a frametime of 40000 gives a delay of 44000.
            _frameTime = (long)(frametime * 1.1f);
            // A pending reset is applied before queueing, so the incoming buffer is not released
            // with the old ones.
            if (_reset)
            {
                _reset = false;
                ReleaseBuffers();
            }
            lock (_currentBufferLock)
            {
                try
                {
                    // Without smooth motion only the newest frame is wanted, so unshown queued
                    // frames are recycled and this buffer becomes the only one queued.
                    if (!_smoothMotionEnabled)
                    {
                        // Release all old buffers
                        while (_collection.TryDequeue(out var lastbuffer))
                        {
                            OnReleaseBuffer(lastbuffer);
                        }
                    }
                    _collection.Enqueue(buffer);
                }
                catch
                {
                    // False means an exception occurred while releasing old buffers or queueing
                    // this one.
                    return false;
                }
                return true;
            }
        }

        public void Update(IRenderer _renderer)
        {
            lock (_currentBufferLock)
            {
                // Direct mode shows the newest buffer in slot 0 and keeps the slot state reset, so
                // switching to smooth mode starts a fresh fill.
                if (!_smoothMotionEnabled)
                {
                    if (_collection.TryDequeue(out var buffer))
                    {
                        UpdateImageSize(new Size(buffer.Width, buffer.Height));
                        var target = _displayBuffers[0];
                        if (target.Buffer != null)
                        {
                            OnReleaseBuffer(target.Buffer);
                        }
                        target.Update(_renderer, buffer);
                    }
                    else
                    {
                        _displayBuffers[0].UpdateTextures(_renderer);
                    }
                    initBuffers = true;
                    _texIndex = 0;
                    return;
                }

                // Each call loads at most one queued buffer into the current slot and flips; after
                // two calls that find data, both slots are filled and timing starts, with the
                // first buffer as the older frame.
                if (initBuffers)
                {
                    if (_collection.TryDequeue(out var newbuffer))
                    {
                        UpdateImageSize(new Size(newbuffer.Width, newbuffer.Height));
                        SwapDisplayBuffer(_renderer, _displayBuffers[_texIndex], newbuffer);
                    }
                    initBuffers = _displayBuffers[_texIndex].Buffer == null || _displayBuffers[1 - _texIndex].Buffer == null;
                }
                else
                {
                    // Reports the size of the oldest queued buffer before any are dropped.
                    if (_collection.Count > 0)
                    {
                        var lastbuffer = _collection.ElementAt(0);
                        UpdateImageSize(new Size(lastbuffer.Width, lastbuffer.Height));
                    }

                    _displayTimer = Microseconds - _frameTime;
                    var b0 = _displayBuffers[_texIndex];
                    var b1 = _displayBuffers[1 - _texIndex];

                    // A replacement is needed only once playback passes the newer frame; the older
                    // slot b0 is overwritten and buffers already behind playback are recycled
                    // unshown. With slots at 100 and 140 and playback at 150, a queued 145 is
                    // dropped and 180 replaces 100, making 140 and 180 the pair.
                    if (_displayTimer > b1.TimeStamp)
                    {
                        // Find new buffer
                        while (_collection.TryDequeue(out var current))
                        {
                            if (current.TimeStamp > _displayTimer)
                            {
                                SwapDisplayBuffer(_renderer, b0, current);
                                break;
                            }
                            else
                            {
                                OnReleaseBuffer(current);
                            }
                        }
                    }
                }

                // Slots are read again because a swap above may have flipped _texIndex; the factor
                // then places playback between them, e.g. slots at 100 and 140 with playback at
                // 120 give 0.5, clamped to 0..1.
                var db0 = _displayBuffers[_texIndex];
                var db1 = _displayBuffers[1 - _texIndex];
                db0.UpdateTextures(_renderer);
                db1.UpdateTextures(_renderer);

                // Recalc current interpolation factor
                _factor = (float)Math.Max(0d, Math.Min(1d, (_displayTimer - db0.TimeStamp) / (double)(db1.TimeStamp - db0.TimeStamp)));
            }
        }
    }
}
