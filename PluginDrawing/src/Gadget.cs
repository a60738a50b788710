/*
 * Wraps Windows Forms controls as script-facing gadgets whose state can be read without touching
 * the control. Each property setter writes a volatile buffered copy and then the control, while
 * getters return only the buffer, and control change events copy user edits back into it. Most
 * gadgets build their control inside a synchronous invoke on the main form, while freeing and
 * focusing are posted asynchronously to the control's thread. Windows and menu buttons have their
 * own setup: a window is shown later through the main form's message loop, and a menu button owns
 * no control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static PluginDrawing.PluginDrawing;

namespace PluginDrawing
{
    class Gadget<T> : IGadget where T : Control
    {
        /// <summary>
        /// Cached copies returned by the getters; volatile so a write made on one thread is seen by
        /// reads on another.
        /// </summary>
        protected volatile int buffered_x;
        protected volatile int buffered_y;
        protected volatile int buffered_w;
        protected volatile int buffered_h;
        protected volatile bool buffered_visible;
        protected volatile bool buffered_enabled;
        protected volatile int buffered_value;
        protected volatile string buffered_text;

        /// <summary>
        /// The whole setup runs synchronously on the main form's thread, so the control has its
        /// parent, text, bounds and state before the constructor returns; with no group it has no
        /// parent.
        /// </summary>
        public Gadget(T ctrl, string text, int x, int y, int width, int height, IGadget group)
        {
            UnsafeContext.MainForm.Invoke((MethodInvoker)(() =>
            {
                this.Ctrl = ctrl;
                // Keeps the text buffer in step with edits made in the control itself.
                this.Ctrl.TextChanged += (s, e) =>
                {
                    this.buffered_text = this.Ctrl.Text;
                };
                this.Ctrl.Parent = group != null ? group.Ctrl : null;
                this.Text = text;
                this.Location = new Point(x, y);
                this.Size = new Size(width, height);
                this.Enabled = true;
                this.Visible = true;
            }));
        }

        /// <summary>
        /// Sets up on the calling thread and leaves Visible unset; MyForm uses this overload and
        /// shows its window itself.
        /// </summary>
        public Gadget(T ctrl, string text, int x, int y, int width, int height)
        {
            this.Ctrl = ctrl;
            this.Text = text;
            this.Location = new Point(x, y);
            this.Size = new Size(width, height);
            this.Enabled = true;
        }


        public Control Ctrl { get; private set; }

        private void GadgetAction(Action<T> method)
        {
            var ctrl = Ctrl;
            if (ctrl != null && ctrl.Created)
            {
                ctrl.BeginInvoke((MethodInvoker)(() =>
                {
                    method(Ctrl as T);
                }));
            }
        }

        /// <summary>
        /// Does nothing when the control's handle was never created; otherwise disposal is queued
        /// on the control's thread and may happen after Free returns.
        /// </summary>
        public void Free()
        {
            var ctrl = Ctrl;
            if (ctrl != null && ctrl.Created)
            {
                ctrl.BeginInvoke((MethodInvoker)(() =>
                {
                    ctrl.Dispose();
                }));
            }
        }

        public void Focus()
        {
            var ctrl = Ctrl;
            if (ctrl != null && ctrl.Created)
            {
                ctrl.BeginInvoke((MethodInvoker)(() =>
                {
                    ctrl.Focus();
                }));
            }
        }

        public Point Location
        {
            get
            {
                return new Point(buffered_x, buffered_y);
            }

            set
            {
                this.buffered_x = value.X;
                this.buffered_y = value.Y;
                Ctrl.Location = value;
            }
        }

        public Size Size
        {
            get
            {
                return new Size(buffered_w, buffered_h);
            }

            set
            {
                this.buffered_w = value.Width;
                this.buffered_h = value.Height;
                Ctrl.Size = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return this.buffered_enabled;
            }

            set
            {
                this.buffered_enabled = value;
                Ctrl.Enabled = value;
            }
        }

        public bool Visible
        {
            get
            {
                return this.buffered_visible;
            }

            set
            {
                this.buffered_visible = value;
                Ctrl.Visible = value;
            }
        }

        /// <summary>
        /// Base gadgets have no numeric value: reads give 0 and writes are dropped, and the numeric
        /// and slider gadgets override this.
        /// </summary>
        virtual public int Value
        {
            get
            {
                return 0;
            }

            set
            {
            }
        }

        public string Text
        {
            get { return this.buffered_text; }
            set
            {
                this.buffered_text = value;
                Ctrl.Text = value;
            }
        }
    }

    class ScriptForm : Form
    {
        /// <summary>
        /// Returning true lets a script window be shown without taking activation from the window
        /// that has focus.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }
    }


    class MyForm : Gadget<ScriptForm>
    {
        protected const int WINDOW_RESIZABLE = 2;
        protected const int WINDOW_TOOL = 4;
        protected const int WINDOW_MAXIMIZE = 8;
        protected const int WINDOW_MINIMIZE = 16;
        /// <summary>
        /// Default style 8 | 16 | 2 = 26: minimize and maximize boxes with a sizable normal border.
        /// </summary>
        protected const int WINDOW_DEFAULT = WINDOW_MAXIMIZE | WINDOW_MINIMIZE | WINDOW_RESIZABLE;

        /// <summary>
        /// With no group the form is a top-level window, and with a group it is placed inside
        /// group.Ctrl; Manual start position keeps the given x and y. Style 4 alone gives a fixed
        /// tool window, 6 a sizable tool window, and 0 a fixed dialog with no boxes.
        /// </summary>
        public MyForm(string text, int x, int y, int width, int height, IGadget group, int style) : base(new ScriptForm(), text, x, y, width, height)
        {
            (Ctrl as Form).TopLevel = group == null;
            (Ctrl as Form).Parent = group == null ? null : group.Ctrl;
            (Ctrl as Form).StartPosition = FormStartPosition.Manual;
            (Ctrl as Form).MinimizeBox = (style & WINDOW_MINIMIZE) != 0;
            (Ctrl as Form).MaximizeBox = (style & WINDOW_MAXIMIZE) != 0;
            (Ctrl as Form).FormBorderStyle = (style & WINDOW_TOOL) != 0 ?
                ((style & WINDOW_RESIZABLE) != 0 ? FormBorderStyle.SizableToolWindow : FormBorderStyle.FixedToolWindow) :
                ((style & WINDOW_RESIZABLE) != 0 ? FormBorderStyle.Sizable : FormBorderStyle.FixedDialog);
            // Showing is deferred to the main form's message loop, with the main form as owner of
            // a top-level window.
            UnsafeContext.MainForm.BeginInvoke((MethodInvoker)(() =>
            {
                (Ctrl as Form).AutoScaleMode = AutoScaleMode.None;
                if ((Ctrl as Form).TopLevel)
                    (Ctrl as Form).Show(UnsafeContext.MainForm);
                else
                    (Ctrl as Form).Show();
            }));
        }
    }


    /// <summary>
    /// Stands for a menu button added through UnsafeContext rather than a control: Ctrl stays null,
    /// and Location, Size, Enabled, Visible and Value are only stored.
    /// </summary>
    class MyMenuButton : IGadget
    {
        public Point Location { get; set; } = new Point(0, 0);
        public Size Size { get; set; } = new Size(0, 0);
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public PluginInterface.IMenuButton _button;

        public MyMenuButton(string tab, string group, string name)
        {
            Text = name;
            _button = UnsafeContext.AddMenuButton(tab, group, name);
            // The icon is read from a manifest resource resolved against this type's namespace.
            _button.Image = new Bitmap(this.GetType(), "images.enabled_scripts.png");
        }

        public void Free()
        {
            // Removes the menu item by the current Text, which starts as the name passed in.
            UnsafeContext.RemoveMenuItem(Text);
        }

        public void Focus()
        {
        }

        public Control Ctrl { get; }

        public int Value { get; set; }
        public string Text { get; set; }
    }


    class MyButton : Gadget<Button>
    {
        public MyButton(string text, int x, int y, int width, int height, IGadget group, int style) : base(new Button(), text, x, y, width, height, group)
        {
        }
    }

    class MyLabel : Gadget<Label>
    {
        public MyLabel(string text, int x, int y, int width, int height, IGadget group) : base(new Label(), text, x, y, width, height, group)
        {
        }
    }

    class MyTextBox : Gadget<TextBox>
    {
        public MyTextBox(string text, int x, int y, int width, int height, IGadget group) : base(new TextBox(), text, x, y, width, height, group)
        {
        }
    }

    class MyNumericUpDown : Gadget<NumericUpDown>
    {
        public MyNumericUpDown(int x, int y, int width, int height, IGadget group) : base(new NumericUpDown(), string.Empty, x, y, width, height, group)
        {
            // Runs on the calling thread, after the base constructor's invoke has finished.
            this.Ctrl.Font = new Font("arial", 10);
            (this.Ctrl as NumericUpDown).Value = 1;
            (this.Ctrl as NumericUpDown).Value = 0;
            (this.Ctrl as NumericUpDown).ValueChanged += (s, e) =>
            {
                // The (int) cast drops any fractional part of the decimal value.
                this.buffered_value = (int)(this.Ctrl as NumericUpDown).Value;
            };
        }

        public override int Value
        {
            get
            {
                return this.buffered_value;
            }

            // The control is set first, so a value outside Minimum..Maximum (0..100 by default)
            // throws and the buffer keeps its old value.
            set
            {
                (Ctrl as NumericUpDown).Value = value;
                this.buffered_value = value;
            }
        }
    }

    class MySlider : Gadget<TrackBar>
    {
        public MySlider(int x, int y, int width, int height, IGadget group) : base(new TrackBar(), string.Empty, x, y, width, height, group)
        {
            (this.Ctrl as TrackBar).ValueChanged += (s, e) =>
            {
                this.buffered_value = (this.Ctrl as TrackBar).Value;
            };
        }

        public override int Value
        {
            get
            {
                return this.buffered_value;
            }

            // The TrackBar likewise throws for values outside Minimum..Maximum (0..10 by default)
            // before the buffer is written.
            set
            {
                (Ctrl as TrackBar).Value = value;
                this.buffered_value = value;
            }
        }
    }
}
