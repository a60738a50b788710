/*
 * Shows and edits one DrawingObject in a small tool window. Setting SelectedObject copies the
 * object's values into the controls through Fill, which holds _updating so that these changes made
 * from code raise nothing. After that, each control's own change raises one of the public events,
 * and the handler reads the new value back through the Image* and flag properties. Events are also
 * held back while no object is selected, when the whole panel is disabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Rendering;

namespace PluginDrawing
{
    /// <summary>
    /// Edits the selected image object: position and size in data pixels, colour, alpha, filter,
    /// position lock and auto reload. Each user change raises its event; the plugin reads the value
    /// back into the object. The fields are disabled while nothing is selected.
    /// </summary>
    class PropertiesDialog : Form
    {
        public event EventHandler PositionChanged;
        public event EventHandler ScalingChanged;
        public event EventHandler ColorChanged;
        public event EventHandler AlphaChnaged;
        public event EventHandler FilterChanged;
        public event EventHandler LockPositionChanged;
        public event EventHandler AutoReloadChanged;

        /// <summary>
        /// One three-column grid: a label, a first control and an optional second control. AddRow
        /// grows it by one row per call.
        /// </summary>
        TableLayoutPanel _panel = new TableLayoutPanel();
        NumericUpDown _x, _y, _width, _height, _alpha;
        Button _color = new Button();
        ComboBox _filter = new ComboBox();
        CheckBox _lock = new CheckBox();
        CheckBox _autoReload = new CheckBox();
        DrawingObject _selected;
        /// <summary>
        /// True while Fill writes into the controls; Raise checks it so that loading an object does
        /// not echo its own values back as user edits.
        /// </summary>
        bool _updating;

        public PropertiesDialog()
        {
            Text = "Image Properties";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            ClientSize = new Size(260, 230);

            // Both coordinates raise the same PositionChanged, so the handler reads the pair
            // through ImageLocation; negative coordinates are clamped to 0 when shown.
            _x = Number(0, 100000, 1, () => Raise(PositionChanged));
            _y = Number(0, 100000, 1, () => Raise(PositionChanged));
            // Sizes are limited to 2..4096 here; Fill clamps sizes outside that range, e.g. a
            // width of 5000 shows as 4096.
            _width = Number(2, 4096, 1, () => Raise(ScalingChanged));
            _height = Number(2, 4096, 1, () => Raise(ScalingChanged));
            // Alpha spans 0..1 with two decimals, and the increment below makes each arrow click
            // move it by 0.05.
            _alpha = Number(0, 1, 2, () => Raise(AlphaChnaged));
            _alpha.Increment = 0.05m;

            _color.Click += (s, e) =>
            {
                // The button's BackColor is the stored colour: the picker starts from it and
                // ImageColor reads it back; cancelling leaves it unchanged and raises nothing.
                using (var dlg = new ColorDialog { Color = _color.BackColor })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        _color.BackColor = dlg.Color;
                        Raise(ColorChanged);
                    }
                }
            };
            _filter.DropDownStyle = ComboBoxStyle.DropDownList;
            // Fill and ImageFilter cast between the item index and FilterMode, so this order must
            // match the numeric values of FilterMode.Point and FilterMode.Linear.
            _filter.Items.AddRange(new object[] { "Point", "Linear" });
            _filter.SelectedIndexChanged += (s, e) => Raise(FilterChanged);
            _lock.Text = "Lock position";
            _lock.AutoSize = true;
            _lock.CheckedChanged += (s, e) => Raise(LockPositionChanged);
            _autoReload.Text = "Auto reload";
            _autoReload.AutoSize = true;
            _autoReload.CheckedChanged += (s, e) => Raise(AutoReloadChanged);

            _panel.Dock = DockStyle.Fill;
            _panel.ColumnCount = 3;
            AddRow("Position", _x, _y);
            AddRow("Size", _width, _height);
            AddRow("Colour", _color, null);
            AddRow("Alpha", _alpha, null);
            AddRow("Filter", _filter, null);
            AddRow(null, _lock, null);
            AddRow(null, _autoReload, null);
            Controls.Add(_panel);
            // With no object yet, this first Fill only disables the panel.
            Fill();
        }

        public DrawingObject SelectedObject
        {
            get { return _selected; }
            set
            {
                _selected = value;
                // The plugin also sets it from the render thread while an object is dragged.
                if (InvokeRequired)
                    BeginInvoke(new MethodInvoker(Fill));
                else
                    Fill();
            }
        }

        public PointF ImageLocation { get { return new PointF((float)_x.Value, (float)_y.Value); } }
        public SizeF ImageScaling { get { return new SizeF((float)_width.Value, (float)_height.Value); } }
        public Color ImageColor { get { return _color.BackColor; } }
        public float ImageAlpha { get { return (float)_alpha.Value; } }
        public FilterMode ImageFilter { get { return (FilterMode)_filter.SelectedIndex; } }
        public bool LockPosition { get { return _lock.Checked; } }
        public bool AutoReload { get { return _autoReload.Checked; } }

        void Fill()
        {
            // Read once so that the whole fill uses one object even if SelectedObject changes
            // meanwhile.
            var obj = _selected;
            _updating = true;
            // With no object the controls keep the previous object's values but are disabled.
            _panel.Enabled = obj != null;
            if (obj != null)
            {
                // NumericUpDown.Value throws outside Minimum..Maximum, so each value goes through
                // Clamp first.
                _x.Value = Clamp(_x, obj.Location.X);
                _y.Value = Clamp(_y, obj.Location.Y);
                _width.Value = Clamp(_width, obj.Size.Width);
                _height.Value = Clamp(_height, obj.Size.Height);
                _alpha.Value = Clamp(_alpha, obj.Alpha);
                _color.BackColor = obj.Color;
                // ComboBox.SelectedIndex throws for an index outside the list, so Filter must be
                // one of the two listed modes.
                _filter.SelectedIndex = (int)obj.Filter;
                _lock.Checked = obj.LockLocation;
                _autoReload.Checked = obj.AutoReload;
            }
            _updating = false;
        }

        static decimal Clamp(NumericUpDown n, float value)
        {
            // Converts to decimal, then bounds the value: with Minimum 0 and Maximum 1, an alpha
            // of 1.3 gives 1 and -0.2 gives 0.
            return Math.Max(n.Minimum, Math.Min(n.Maximum, (decimal)value));
        }

        NumericUpDown Number(decimal min, decimal max, int decimals, Action changed)
        {
            var n = new NumericUpDown { Minimum = min, Maximum = max, DecimalPlaces = decimals, Width = 80 };
            // ValueChanged also fires when Fill sets Value, which is why changed goes through
            // Raise's _updating check.
            n.ValueChanged += (s, e) => changed();
            return n;
        }

        void AddRow(string label, Control a, Control b)
        {
            // The post-increment returns the old count as the new row's index: the first call uses
            // row 0 and leaves RowCount at 1.
            int row = _panel.RowCount++;
            if (label != null)
                _panel.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            _panel.Controls.Add(a, 1, row);
            if (b != null)
                _panel.Controls.Add(b, 2, row);
        }

        void Raise(EventHandler handler)
        {
            // Nothing is raised while Fill runs, while no object is selected, or when nothing has
            // subscribed.
            if (!_updating && _selected != null && handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
