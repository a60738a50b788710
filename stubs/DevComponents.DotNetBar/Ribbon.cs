// Stand-in for the DevComponents DotNetBar ribbon library: the ribbon (tab strip, tab panels, groups)
// and the ribbon form, on plain Windows Forms.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar.Rendering;

namespace DevComponents.DotNetBar
{
    public class RibbonForm : Form
    {
    }

    /// <summary>
    /// Ribbon: a strip with the tab items (and any other items) at the top; below it the panel of the
    /// selected tab. The panels are the RibbonPanel children in Controls.
    /// </summary>
    public class RibbonControl : Control
    {
        private readonly FlowLayoutPanel _strip;
        private RibbonTabItem _selected;

        public RibbonControl()
        {
            _strip = new FlowLayoutPanel { WrapContents = false, Height = 30, Padding = new Padding(2, 2, 2, 0) };
            Controls.Add(_strip);
            Items = new SubItemsCollection(null, RecalcLayout);
        }

        public SubItemsCollection Items { get; private set; }

        public RibbonTabItem SelectedRibbonTabItem
        {
            get { return _selected; }
            set { Select(value); }
        }

        internal int StripHeight { get { return _strip.Height; } }

        /// <summary>Rebuilds the tab strip from Items and shows the selected tab's panel.</summary>
        public void RecalcLayout()
        {
            _strip.SuspendLayout();
            _strip.Controls.Clear();
            foreach (BaseItem item in Items)
            {
                var tab = item as RibbonTabItem;
                if (tab != null)
                    tab.Owner = this;
                _strip.Controls.Add(item.View);
            }
            _strip.ResumeLayout(true);
            var tabs = Items.OfType<RibbonTabItem>().ToList();
            if (_selected == null || !tabs.Contains(_selected) || !_selected.Visible)
                _selected = tabs.FirstOrDefault(t => t.Visible);
            ShowSelected();
        }

        internal void Select(RibbonTabItem tab)
        {
            _selected = tab;
            ShowSelected();
        }

        private void ShowSelected()
        {
            var colors = ((Office2007Renderer)GlobalManager.Renderer).ColorTable.RibbonTabItemColors.FirstOrDefault();
            foreach (var tab in Items.OfType<RibbonTabItem>())
            {
                bool selected = tab == _selected;
                if (tab.Panel != null)
                    tab.Panel.Visible = selected;
                tab.SetSelectedLook(selected, colors);
            }
            PerformLayout();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Panels are placed by OnLayout below the strip.
            if (e.Control is RibbonPanel)
                e.Control.Dock = DockStyle.None;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            _strip.SetBounds(0, 0, Width, _strip.Height);
            foreach (var panel in Controls.OfType<RibbonPanel>())
                panel.SetBounds(0, _strip.Height, Width, Math.Max(0, Height - _strip.Height));
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            PerformLayout();
        }
    }

    /// <summary>A tab of the ribbon: its button in the strip selects its panel.</summary>
    public class RibbonTabItem : BaseItem
    {
        public RibbonPanel Panel { get; set; }
        internal RibbonControl Owner { get; set; }

        protected override Control CreateView()
        {
            var button = new Button { AutoSize = true, FlatStyle = FlatStyle.Flat, Margin = new Padding(1, 0, 1, 0) };
            button.FlatAppearance.BorderSize = 0;
            button.Click += (s, e) =>
            {
                if (Owner != null)
                    Owner.Select(this);
                RaiseClick();
            };
            return button;
        }

        internal void SetSelectedLook(bool selected, RibbonTabItemColorTable colors)
        {
            var button = View;
            button.BackColor = selected ? SystemColors.ControlLightLight : Color.Transparent;
            if (colors != null)
                button.ForeColor = selected ? colors.Selected.Text : colors.Default.Text;
            button.Font = new Font(button.Font, selected ? FontStyle.Bold : FontStyle.Regular);
        }
    }

    /// <summary>The area of one tab; holds RibbonBar groups side by side, in the order added.</summary>
    public class RibbonPanel : Panel
    {
        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public ElementStyle Style { get; } = new ElementStyle();

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int x = Padding.Left;
            foreach (Control bar in Controls)
            {
                if (!bar.Visible)
                    continue;
                bar.SetBounds(x, Padding.Top, bar.Width, Math.Max(0, Height - Padding.Vertical));
                x += bar.Width + 3;
            }
        }
    }

    /// <summary>A group of a tab: its items in a row with the group title below.</summary>
    public class RibbonBar : Panel
    {
        private readonly FlowLayoutPanel _flow;
        private readonly Label _title;
        private eVerticalItemsAlignment _verticalAlignment = eVerticalItemsAlignment.Top;

        public RibbonBar()
        {
            _flow = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false };
            _title = new Label { Dock = DockStyle.Bottom, TextAlign = ContentAlignment.MiddleCenter, Height = 16, ForeColor = SystemColors.GrayText };
            _flow.ControlAdded += (s, e) => e.Control.SizeChanged += FitItems;
            _flow.ControlRemoved += (s, e) => e.Control.SizeChanged -= FitItems;
            Controls.Add(_flow);
            Controls.Add(_title);
            Items = new SubItemsCollection(null, RecalcLayout);
            BorderStyle = BorderStyle.FixedSingle;
        }

        /// <summary>Only stored; no key is made or checked.</summary>
        public string LicenseKey { get; set; }
        public bool AutoOverflowEnabled { get; set; }
        public ElementStyle BackgroundMouseOverStyle { get; } = new ElementStyle();
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public ElementStyle TitleStyle { get; } = new ElementStyle();
        public bool ContainerControlProcessDialogKey { get; set; }
        public bool DragDropSupport { get; set; }
        public int ItemSpacing { get; set; }
        public eDotNetBarStyle Style { get; set; }
        public bool CanCustomize { get; set; }
        public bool ResizeItemsToFit { get; set; }
        public SubItemsCollection Items { get; private set; }

        public eVerticalItemsAlignment VerticalItemAlignment
        {
            get { return _verticalAlignment; }
            set { _verticalAlignment = value; PerformLayout(); }
        }

        public bool TitleVisible
        {
            get { return _title.Visible; }
            set { _title.Visible = value; }
        }

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; _title.Text = value; }
        }

        /// <summary>Puts the items' controls into the row and sizes the group to fit them.</summary>
        public void RecalcLayout()
        {
            _flow.SuspendLayout();
            _flow.Controls.Clear();
            foreach (BaseItem item in Items)
            {
                item.View.Margin = new Padding(Math.Max(1, ItemSpacing / 2));
                _flow.Controls.Add(item.View);
            }
            _flow.ResumeLayout(true);
            FitItems(this, EventArgs.Empty);
        }

        /// <summary>Sizes the group to its items, again whenever an item's control changes size.</summary>
        private void FitItems(object sender, EventArgs e)
        {
            _flow.Size = _flow.PreferredSize;
            Width = Math.Max(40, _flow.Width + 6);
            Parent?.PerformLayout();
            PlaceItems();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            PlaceItems();
        }

        private void PlaceItems()
        {
            int free = ClientSize.Height - (_title.Visible ? _title.Height : 0);
            int y = _verticalAlignment == eVerticalItemsAlignment.Middle ? Math.Max(0, (free - _flow.Height) / 2)
                : _verticalAlignment == eVerticalItemsAlignment.Bottom ? Math.Max(0, free - _flow.Height) : 0;
            _flow.Location = new Point(2, y);
        }
    }

    /// <summary>Applies the global colour table to the ribbons of a form.</summary>
    public static class RibbonPredefinedColorSchemes
    {
        public static void ApplyOffice2007ColorTable(RibbonForm form)
        {
            // The tab colours are read from the global table when the ribbon lays out its tabs.
            foreach (var ribbon in FindRibbons(form))
                ribbon.RecalcLayout();
        }

        private static System.Collections.Generic.IEnumerable<RibbonControl> FindRibbons(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is RibbonControl)
                    yield return (RibbonControl)c;
                foreach (var inner in FindRibbons(c))
                    yield return inner;
            }
        }
    }
}
