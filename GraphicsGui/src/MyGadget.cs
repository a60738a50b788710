/*
 * A node of the overlay's gadget tree. It holds drawing properties, a parent link and a child
 * list, and exposes mouse events that MyGui raises through the internal On methods. Parent changes
 * and child snapshots lock MyGui.SyncRoot, the same lock MyGui uses for its top-level list, so
 * painting and hit testing can walk the tree while other code reparents gadgets. OnPaint draws
 * only the background and border, in local coordinates. Dispose detaches the gadget from both its
 * parent and the top-level list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Rendering;

namespace GraphicsGui
{
    /// <summary>
    /// A widget of the overlay. It draws in its own coordinates: MyGui sets the renderer's Origin
    /// to the gadget's place in the window before OnPaint, and then draws the children.
    /// </summary>
    public class MyGadget : IDisposable
    {
        private readonly List<MyGadget> _children = new List<MyGadget>();
        private MyGadget _parent;
        private Point _location;
        private string _text = string.Empty;
        private Color _backColor = Color.Transparent;

        public MyGadget(string name)
        {
            Name = name;
            Text = name;
        }

        public string Name { get; set; }
        /// <summary>
        /// Null is stored as an empty string.
        /// </summary>
        public virtual string Text { get => _text; set => _text = value ?? string.Empty; }
        public virtual Color BackColor { get => _backColor; set => _backColor = value; }
        public Color Color { get; set; } = Color.Black;
        public virtual Font Font { get; set; } = new Font("Arial", 10f);
        public Size Size { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public float Alpha { get; set; } = 1.0f;
        public bool MouseEventsEnabled { get; set; } = true;
        public bool BorderEnabled { get; set; }
        public Color BorderColor { get; set; } = Color.Black;
        public float BorderWidth { get; set; } = 1.0f;
        public Padding Padding { get; set; }
        public bool Dragable { get; set; }
        public object DataSource { get; set; }
        public bool Focus { get; set; }

        public Rectangle ClientRectangle => new Rectangle(Point.Empty, Size);

        public event MouseEventHandler MouseDoubleClick;
        public event MouseEventHandler MouseUp;
        /// <summary>Raised whenever Location changes, also while dragging.</summary>
        public event EventHandler Move;
        /// <summary>Raised when a drag that moved the gadget ends.</summary>
        public event EventHandler Moved;

        public Point Location
        {
            get => _location;
            set
            {
                // Setting the same point raises no Move.
                if (_location == value)
                    return;
                _location = value;
                Move?.Invoke(this, EventArgs.Empty);
            }
        }

        public MyGadget Parent
        {
            get => _parent;
            set
            {
                lock (MyGui.SyncRoot)
                {
                    // Assigning the same parent again moves the gadget to the end of the child
                    // list, so it is drawn last and hit-tested first among its siblings.
                    _parent?._children.Remove(this);
                    _parent = value;
                    _parent?._children.Add(this);
                }
            }
        }

        internal MyGadget[] GetChildren()
        {
            lock (MyGui.SyncRoot)
            {
                // Returns a copy, so callers can loop over it outside the lock while children are
                // added or removed.
                return _children.ToArray();
            }
        }

        internal void OnMouseUp(MouseEventArgs e) => MouseUp?.Invoke(this, e);
        internal void OnMouseDoubleClick(MouseEventArgs e) => MouseDoubleClick?.Invoke(this, e);
        internal void OnMoved(EventArgs e) => Moved?.Invoke(this, e);

        /// <summary>
        /// Called when the renderer is replaced; resources made by the old one are dropped here.
        /// </summary>
        public virtual void Reset(IRenderer renderer)
        {
        }

        /// <summary>
        /// Draws the background and the border.
        /// </summary>
        public virtual void OnPaint(IRenderer renderer)
        {
            // One renderer paints every gadget in turn, so transforms and blending left by the
            // previous gadget are reset first.
            renderer.Scaling = new SizeF(1f, 1f);
            renderer.Rotation = 0f;
            renderer.Blending = BlendMode.Alpha;
            // A transparent BackColor draws no background.
            if (BackColor.A > 0)
            {
                renderer.Color = BackColor;
                renderer.Alpha = Alpha;
                renderer.DrawFilledRectangle(0, 0, Size.Width, Size.Height);
            }
            if (BorderEnabled)
            {
                renderer.Color = BorderColor;
                renderer.Alpha = Alpha;
                renderer.LineWidth = BorderWidth;
                // The border keeps its last pixel row and column inside Size: a 100 by 20 gadget
                // is outlined from 0,0 to 99,19.
                renderer.DrawRectangle(new RectangleF(0, 0, Size.Width - 1, Size.Height - 1));
            }
        }

        public virtual void Dispose()
        {
            // Children stay attached to this gadget, so they leave the drawn tree with it.
            Parent = null;
            MyGui.RemoveGadget(this);
        }
    }
}
