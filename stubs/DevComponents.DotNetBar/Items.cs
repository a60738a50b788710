// Stand-in for the DevComponents DotNetBar ribbon library: ribbon items shown as plain Windows Forms
// controls (buttons, drop-down menus, check boxes, combo boxes, labels, text boxes, containers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>Ordered list of items; tells its owner after every change.</summary>
    public class SubItemsCollection : IEnumerable
    {
        private readonly List<BaseItem> _items = new List<BaseItem>();
        private readonly BaseItem _owner;
        private readonly Action _changed;

        internal SubItemsCollection(BaseItem owner, Action changed)
        {
            _owner = owner;
            _changed = changed;
        }

        public int Count { get { return _items.Count; } }
        public BaseItem this[int index] { get { return _items[index]; } }

        public void Add(BaseItem item)
        {
            Attach(item);
            _items.Add(item);
            _changed();
        }

        public void AddRange(BaseItem[] items)
        {
            foreach (var item in items)
            {
                Attach(item);
                _items.Add(item);
            }
            _changed();
        }

        public void Insert(int index, BaseItem item)
        {
            Attach(item);
            _items.Insert(Math.Max(0, Math.Min(index, _items.Count)), item);
            _changed();
        }

        public void Remove(BaseItem item)
        {
            if (item != null && _items.Remove(item))
            {
                item.Parent = null;
                _changed();
            }
        }

        public void Clear()
        {
            foreach (var item in _items)
                item.Parent = null;
            _items.Clear();
            _changed();
        }

        public IEnumerator GetEnumerator()
        {
            // A copy, so handlers may change the list while it is walked.
            return _items.ToArray().GetEnumerator();
        }

        private void Attach(BaseItem item)
        {
            item.Parent = _owner;
        }
    }

    /// <summary>
    /// Base of every ribbon item. Each item has one Windows Forms control (View) that its host places.
    /// </summary>
    public class BaseItem
    {
        private string _text = string.Empty;
        private string _name = string.Empty;
        private bool _enabled = true;
        private bool _visible = true;
        private Control _view;

        public BaseItem()
        {
            SubItems = new SubItemsCollection(this, OnSubItemsChanged);
        }

        public event EventHandler Click;

        public virtual string Text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; UpdateView(); }
        }

        public virtual string Name
        {
            get { return _name; }
            set { _name = value ?? string.Empty; }
        }

        public virtual Size Size
        {
            get { return View.Size; }
            set { View.Size = value; }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; UpdateView(); }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; UpdateView(); }
        }

        public bool CanCustomize { get; set; }
        public object Tag { get; set; }
        public BaseItem Parent { get; internal set; }
        public SubItemsCollection SubItems { get; private set; }

        /// <summary>The control that shows this item; made on first use.</summary>
        internal Control View
        {
            get
            {
                if (_view == null)
                {
                    _view = CreateView();
                    UpdateView();
                }
                return _view;
            }
        }

        internal bool HasView { get { return _view != null; } }

        /// <summary>
        /// Each item gets its own Windows Forms control here, unlike DotNetBar, whose items are not
        /// controls but are painted by the container that hosts them.
        /// </summary>
        protected virtual Control CreateView()
        {
            return new Label { AutoSize = true };
        }

        /// <summary>Copies the item's state into its control.</summary>
        protected virtual void UpdateView()
        {
            if (_view == null)
                return;
            _view.Text = DisplayText;
            _view.Enabled = _enabled;
            _view.Visible = _visible;
        }

        protected virtual void OnSubItemsChanged()
        {
        }

        /// <summary>Text without the markup tags (such as &lt;expand/&gt;); other text in angle brackets stays.</summary>
        internal string DisplayText
        {
            get { return Regex.Replace(Text ?? string.Empty, "</?[A-Za-z]+/?>", string.Empty).Trim(); }
        }

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This only resizes an existing control to its preferred size, and does nothing before the
        /// control is made, while DotNetBar's RecalcSize measures the item for its container's
        /// layout.
        /// </summary>
        public void RecalcSize()
        {
            if (_view != null)
                _view.Size = _view.GetPreferredSize(Size.Empty);
        }

        public void Refresh()
        {
            UpdateView();
            if (_view != null)
                _view.Invalidate();
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>Button; its sub items open as a drop-down menu below it.</summary>
    public class ButtonItem : BaseItem
    {
        private bool _checked;
        private Image _image;
        private eImagePosition _imagePosition = eImagePosition.Left;
        private ContextMenuStrip _popup;
        private ToolStripMenuItem _menuItem;

        public event EventHandler PopupOpen;

        public eButtonStyle ButtonStyle { get; set; }
        public bool Stretch { get; set; }
        public int SubItemsExpandWidth { get; set; }
        public bool RibbonWordWrap { get; set; }
        public bool AutoExpandOnClick { get; set; }
        public bool AutoCheckOnClick { get; set; }
        public bool ShowSubItems { get; set; } = true;
        public bool SplitButton { get; set; }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; UpdateView(); }
        }

        public Image Image
        {
            get { return _image; }
            set { _image = value; UpdateView(); }
        }

        public eImagePosition ImagePosition
        {
            get { return _imagePosition; }
            set { _imagePosition = value; UpdateView(); }
        }

        protected override Control CreateView()
        {
            var button = new Button
            {
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                FlatStyle = FlatStyle.Flat,
                MinimumSize = new Size(48, 24),
                Margin = new Padding(2),
            };
            button.FlatAppearance.BorderSize = 0;
            button.Click += (s, e) => OnViewClick();
            return button;
        }

        protected override void UpdateView()
        {
            base.UpdateView();
            if (_menuItem != null)
            {
                _menuItem.Text = DisplayText;
                _menuItem.Checked = _checked;
                _menuItem.Enabled = Enabled;
                _menuItem.Image = _image;
            }
            var button = HasView ? View as Button : null;
            if (button == null)
                return;
            button.Name = Name;
            bool expands = SubItems.Count > 0;
            button.Text = DisplayText + (expands ? " \u25BE" : string.Empty);
            button.Image = _image;
            switch (_imagePosition)
            {
                case eImagePosition.Top: button.TextImageRelation = TextImageRelation.ImageAboveText; break;
                case eImagePosition.Bottom: button.TextImageRelation = TextImageRelation.TextAboveImage; break;
                case eImagePosition.Right: button.TextImageRelation = TextImageRelation.TextBeforeImage; break;
                default: button.TextImageRelation = TextImageRelation.ImageBeforeText; break;
            }
            button.BackColor = _checked ? Color.LightSteelBlue : Color.Transparent;
        }

        protected override void OnSubItemsChanged()
        {
            UpdateView();
        }

        private void OnViewClick()
        {
            if (!Enabled)
                return;
            if (SubItems.Count > 0 && (AutoExpandOnClick || !SplitButton))
            {
                ShowPopup();
                return;
            }
            PerformClick();
        }

        /// <summary>Toggles when AutoCheckOnClick is set, then raises Click.</summary>
        internal void PerformClick()
        {
            if (AutoCheckOnClick)
                Checked = !Checked;
            RaiseClick();
        }

        /// <summary>Builds the drop-down from the sub items and opens it below the button.</summary>
        private void ShowPopup()
        {
            if (_popup == null)
            {
                _popup = new ContextMenuStrip();
                _popup.Opened += (s, e) =>
                {
                    PopupOpen?.Invoke(this, EventArgs.Empty);
                    // Hosted controls are fitted again after the handlers have filled them.
                    foreach (var host in _popup.Items.OfType<ToolStripControlHost>())
                        host.Control.Size = host.Control.GetPreferredSize(Size.Empty);
                };
                View.ContextMenuStrip = _popup;
            }
            _popup.Items.Clear();
            foreach (BaseItem sub in SubItems)
                _popup.Items.Add(CreateMenuEntry(sub));
            _popup.Show(View, new Point(0, View.Height));
        }

        internal static ToolStripItem CreateMenuEntry(BaseItem sub)
        {
            var button = sub as ButtonItem;
            if (button != null)
            {
                button._menuItem = new ToolStripMenuItem();
                button.UpdateView();
                button._menuItem.Click += (s, e) => button.PerformClick();
                foreach (BaseItem inner in button.SubItems)
                    button._menuItem.DropDownItems.Add(CreateMenuEntry(inner));
                return button._menuItem;
            }
            var host = new ToolStripControlHost(sub.View) { AutoSize = true, ControlAlign = ContentAlignment.TopLeft };
            sub.View.Size = sub.View.GetPreferredSize(Size.Empty);
            return host;
        }
    }

    public class CheckBoxItem : BaseItem
    {
        private bool _checked;

        public event CheckBoxChangeEventHandler CheckedChanged;

        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                UpdateView();
                CheckedChanged?.Invoke(this, new CheckBoxChangeEventArgs(value));
            }
        }

        protected override Control CreateView()
        {
            var box = new CheckBox { AutoSize = true, Margin = new Padding(2) };
            box.CheckedChanged += (s, e) => Checked = box.Checked;
            return box;
        }

        protected override void UpdateView()
        {
            base.UpdateView();
            if (HasView)
                ((CheckBox)View).Checked = _checked;
        }
    }

    public class ComboBoxItem : BaseItem
    {
        private readonly ComboBox _combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(2) };

        public event EventHandler SelectedIndexChanged;

        public ComboBoxItem()
        {
            _combo.SelectedIndexChanged += (s, e) => SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        public ComboBox.ObjectCollection Items { get { return _combo.Items; } }
        public object SelectedItem { get { return _combo.SelectedItem; } set { _combo.SelectedItem = value; } }
        public int SelectedIndex { get { return _combo.SelectedIndex; } set { _combo.SelectedIndex = value; } }
        public int ComboWidth { get { return _combo.Width; } set { _combo.Width = value; } }
        public int DropDownHeight { get { return _combo.DropDownHeight; } set { _combo.DropDownHeight = value; } }
        public int DropDownWidth { get { return _combo.DropDownWidth; } set { _combo.DropDownWidth = value; } }
        public int ItemHeight { get { return _combo.ItemHeight; } set { _combo.ItemHeight = value; } }

        protected override Control CreateView()
        {
            return _combo;
        }

        protected override void UpdateView()
        {
            // The combo shows its selection, not the item's text.
            if (!HasView)
                return;
            _combo.Enabled = Enabled;
            _combo.Visible = Visible;
        }
    }

    public class LabelItem : BaseItem
    {
        public bool AutoExpand { get; set; }

        protected override Control CreateView()
        {
            return new Label { AutoSize = true, Margin = new Padding(3, 6, 3, 3) };
        }
    }

    public class TextBoxItem : BaseItem
    {
        private readonly TextBox _box = new TextBox { Width = 120, Margin = new Padding(2) };

        public event EventHandler TextChanged;

        public TextBoxItem()
        {
            _box.TextChanged += (s, e) => TextChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The text in the box.</summary>
        public override string Text
        {
            get { return _box.Text; }
            set { _box.Text = value ?? string.Empty; }
        }

        public int TextBoxWidth { get { return _box.Width; } set { _box.Width = value; } }
        public int TextBoxHeight
        {
            get { return _box.Height; }
            set { _box.Multiline = value > _box.PreferredHeight; _box.Height = value; }
        }

        protected override Control CreateView()
        {
            return _box;
        }

        protected override void UpdateView()
        {
            if (!HasView)
                return;
            _box.Enabled = Enabled;
            _box.Visible = Visible;
        }
    }

    /// <summary>Hosts any control; without one it shows its text.</summary>
    public class ControlContainerItem : BaseItem
    {
        private Control _control;
        private Label _label;

        public bool AllowItemResize { get; set; }
        public eMenuVisibility MenuVisibility { get; set; }

        public Control Control
        {
            get { return _control; }
            set { _control = value; }
        }

        protected override Control CreateView()
        {
            if (_control != null)
                return _control;
            _label = new Label { AutoSize = true, Margin = new Padding(3, 6, 3, 3) };
            return _label;
        }

        protected override void UpdateView()
        {
            if (_label != null)
            {
                _label.Text = DisplayText;
                _label.Visible = Visible;
            }
            if (_control != null && HasView)
            {
                _control.Enabled = Enabled;
                _control.Visible = Visible;
            }
        }
    }

    /// <summary>Lays its sub items out in a row or a column.</summary>
    public class ItemContainer : BaseItem
    {
        private eOrientation _orientation = eOrientation.Horizontal;
        private eVerticalItemsAlignment _verticalAlignment = eVerticalItemsAlignment.Top;
        private int _spacing;

        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public ElementStyle TitleStyle { get; } = new ElementStyle();
        public eHorizontalItemsAlignment HorizontalItemAlignment { get; set; }

        public eOrientation LayoutOrientation
        {
            get { return _orientation; }
            set { _orientation = value; UpdateView(); }
        }

        public eVerticalItemsAlignment VerticalItemAlignment
        {
            get { return _verticalAlignment; }
            set { _verticalAlignment = value; UpdateView(); }
        }

        public int ItemSpacing
        {
            get { return _spacing; }
            set { _spacing = value; UpdateView(); }
        }

        protected override Control CreateView()
        {
            return new FlowLayoutPanel
            {
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                WrapContents = false,
                Margin = new Padding(2),
                Padding = new Padding(0),
            };
        }

        protected override void UpdateView()
        {
            if (!HasView)
                return;
            var flow = (FlowLayoutPanel)View;
            flow.Enabled = Enabled;
            flow.Visible = Visible;
            flow.FlowDirection = _orientation == eOrientation.Vertical ? FlowDirection.TopDown : FlowDirection.LeftToRight;
            flow.SuspendLayout();
            flow.Controls.Clear();
            foreach (BaseItem item in SubItems)
            {
                item.View.Margin = new Padding(_spacing / 2 + 1);
                flow.Controls.Add(item.View);
            }
            flow.ResumeLayout(true);
            flow.Size = flow.PreferredSize;
        }

        protected override void OnSubItemsChanged()
        {
            UpdateView();
        }
    }
}
