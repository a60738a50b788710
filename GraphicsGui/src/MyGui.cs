/*
 * Overlay manager: a static list of top-level gadgets plus the control whose mouse events it
 * listens to. Render and hit testing both walk the tree from TopLevel, drawing in ascending layer
 * order and testing in the reverse, so what is drawn on top is hit first. A press records the
 * gadget under the cursor, gives it focus and may start a drag that MouseMove follows. The release
 * ends the drag and raises Moved and MouseUp on that same gadget. Reset must run before Render
 * draws anything.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Rendering;

namespace GraphicsGui
{
    /// <summary>
    /// Holds the top-level gadgets of the overlay, draws them through the renderer given to Reset
    /// (panels sorted by Layer, the highest on top) and routes the mouse input of the control given
    /// to Init to them: focus on press, dragging of Dragable gadgets, MouseUp and MouseDoubleClick.
    /// </summary>
    public static class MyGui
    {
        /// <summary>
        /// Guards the top-level list and every gadget's child list.
        /// </summary>
        internal static readonly object SyncRoot = new object();
        private static readonly List<MyGadget> _gadgets = new List<MyGadget>();
        private static IRenderer _renderer;
        private static Control _control;
        /// <summary>
        /// The gadget hit by the last press, held until the release whatever lies under the cursor
        /// then.
        /// </summary>
        private static MyGadget _pressed;
        private static Point _dragOffset;
        private static Point _dragStart;

        public static bool IsDragging { get; private set; }

        public static void Init(Control control)
        {
            // Handlers are removed from the old control first, so calling Init twice, even with
            // the same control, routes each event only once.
            if (_control != null)
            {
                _control.MouseDown -= Control_MouseDown;
                _control.MouseMove -= Control_MouseMove;
                _control.MouseUp -= Control_MouseUp;
                _control.MouseDoubleClick -= Control_MouseDoubleClick;
            }
            _control = control;
            _control.MouseDown += Control_MouseDown;
            _control.MouseMove += Control_MouseMove;
            _control.MouseUp += Control_MouseUp;
            _control.MouseDoubleClick += Control_MouseDoubleClick;
        }

        public static void AddGadget(MyGadget gadget)
        {
            lock (SyncRoot)
            {
                if (!_gadgets.Contains(gadget))
                    _gadgets.Add(gadget);
            }
        }

        internal static void RemoveGadget(MyGadget gadget)
        {
            lock (SyncRoot)
            {
                _gadgets.Remove(gadget);
            }
        }

        private static MyGadget[] TopLevel()
        {
            lock (SyncRoot)
            {
                // OrderBy keeps insertion order for equal keys. Gadgets that are not MyPanel count
                // as layer 0, so a panel with Layer below 0 is drawn beneath them.
                return _gadgets.OrderBy(g => (g as MyPanel)?.Layer ?? 0).ToArray();
            }
        }

        public static void Reset(IRenderer renderer)
        {
            _renderer = renderer;
            foreach (var g in TopLevel())
                Reset(g, renderer);
        }

        private static void Reset(MyGadget gadget, IRenderer renderer)
        {
            gadget.Reset(renderer);
            foreach (var child in gadget.GetChildren())
                Reset(child, renderer);
        }

        public static void Render()
        {
            var renderer = _renderer;
            if (renderer == null)
                return;
            try
            {
                foreach (var g in TopLevel())
                    Paint(g, renderer, PointF.Empty);
            }
            finally
            {
                // Origin returns to zero even if a gadget's OnPaint throws, so later drawing is
                // not offset.
                renderer.Origin = PointF.Empty;
            }
        }

        private static void Paint(MyGadget gadget, IRenderer renderer, PointF parentOrigin)
        {
            // A hidden gadget hides its whole subtree.
            if (!gadget.Visible)
                return;
            // Offsets add up: a panel at 10,20 with a child at 5,5 draws the child at 15,25.
            var origin = new PointF(parentOrigin.X + gadget.Location.X, parentOrigin.Y + gadget.Location.Y);
            renderer.Origin = origin;
            renderer.Handle = PointF.Empty;
            gadget.OnPaint(renderer);
            foreach (var child in gadget.GetChildren())
                Paint(child, renderer, origin);
        }

        /// <summary>
        /// The topmost visible, enabled gadget under the point that takes mouse events; panels
        /// only pass the point on to their children.
        /// </summary>
        private static MyGadget HitTest(Point pt)
        {
            foreach (var g in TopLevel().Reverse())
            {
                var hit = HitTest(g, pt, Point.Empty);
                if (hit != null)
                    return hit;
            }
            return null;
        }

        private static MyGadget HitTest(MyGadget gadget, Point pt, Point parentOrigin)
        {
            if (!gadget.Visible || !gadget.Enabled)
                return null;
            var origin = new Point(parentOrigin.X + gadget.Location.X, parentOrigin.Y + gadget.Location.Y);
            // Children are tested before their parent, last child first, matching the drawing
            // order.
            foreach (var child in gadget.GetChildren().Reverse())
            {
                var hit = HitTest(child, pt, origin);
                if (hit != null)
                    return hit;
            }
            // Panels, and gadgets with mouse events off, let the point pass to whatever lies
            // beneath once their children miss.
            if (gadget is MyPanel || !gadget.MouseEventsEnabled)
                return null;
            // Rectangle.Contains excludes the right and bottom edges: at 15,25 with size 10 by 10,
            // x hits 15 to 24.
            return new Rectangle(origin, gadget.Size).Contains(pt) ? gadget : null;
        }

        private static void SetFocus(MyGadget focused)
        {
            foreach (var g in TopLevel())
                SetFocus(g, focused);
        }

        private static void SetFocus(MyGadget gadget, MyGadget focused)
        {
            // A press on empty space passes null, which clears Focus on every gadget.
            gadget.Focus = gadget == focused;
            foreach (var child in gadget.GetChildren())
                SetFocus(child, focused);
        }

        private static void Control_MouseDown(object sender, MouseEventArgs e)
        {
            _pressed = HitTest(e.Location);
            SetFocus(_pressed);
            if (_pressed != null && _pressed.Dragable && e.Button == MouseButtons.Left)
            {
                IsDragging = true;
                _dragStart = _pressed.Location;
                // Pressing at 50,40 on a gadget at 30,30 stores 20,10; moving to 70,60 then places
                // the gadget at 50,50.
                _dragOffset = new Point(e.X - _pressed.Location.X, e.Y - _pressed.Location.Y);
            }
        }

        private static void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsDragging && _pressed != null)
                _pressed.Location = new Point(e.X - _dragOffset.X, e.Y - _dragOffset.Y);
        }

        private static void Control_MouseUp(object sender, MouseEventArgs e)
        {
            var pressed = _pressed;
            // Cleared before the events run, so their handlers see no pressed gadget.
            _pressed = null;
            if (pressed == null)
                return;
            if (IsDragging)
            {
                IsDragging = false;
                if (pressed.Location != _dragStart)
                    pressed.OnMoved(EventArgs.Empty);
            }
            pressed.OnMouseUp(e);
        }

        private static void Control_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double click is hit-tested anew, not sent to the pressed gadget.
            HitTest(e.Location)?.OnMouseDoubleClick(e);
        }
    }
}
