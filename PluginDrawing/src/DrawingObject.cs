/*
 * Base for the overlay objects the drawing manager draws: it holds placement and drawing settings
 * and leaves texture creation and drawing to subclasses.
 */
using System;
using System.Drawing;
using Rendering;

namespace PluginDrawing
{
    abstract public class DrawingObject : IDisposable
    {
        public PointF RelativeLocation { get; set; }
        public bool NeedUpdate { get; protected set; }
        public bool AutoReload { get; set; }
        public bool LockLocation { get; set; }
        public FilterMode Filter { get; set; }
        public float Alpha { get; set; }
        public Color Color { get; set; }
        virtual public SizeF Scaling { get; set; }
        private SizeF _size = new SizeF(1, 1);
        public SizeF Size
        {
            get
            {
                return _size;
            }

            set
            {
                // Each axis is clamped to 2..4096, e.g. (1, 5000) becomes (2, 4096); the (1, 1)
                // field default skips this setter.
                float x = Math.Max(2, Math.Min(4096, value.Width));
                float y = Math.Max(2, Math.Min(4096, value.Height));
                _size = new SizeF(x, y);
            }
        }
        private PointF _location;
        public PointF Location
        {
            get { return _location; }
            set
            {
                // Negative coordinates become 0, e.g. (-5, 10) becomes (0, 10).
                float x = Math.Max(0, value.X);
                float y = Math.Max(0, value.Y);
                _location = new PointF(x, y);
            }
        }

        abstract public DrawingObject UpdateResource(IRenderer r);
        abstract public void Draw(IRenderer r, bool selected);

        protected DrawingObject()
        {
        }

        /// <summary>
        /// Subclasses free their resources by overriding Dispose(bool); this base version does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
