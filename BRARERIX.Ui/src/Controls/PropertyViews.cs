using System;
using System.Windows.Forms;

namespace BRARERIX.Ui
{
    /// <summary>A panel of parameter controls shown in a ribbon popup.</summary>
    public class ParameterContainer : Panel
    {
    }
}

namespace BRARERIX.Ui.Controls
{
    /// <summary>
    /// A control showing one property interface; Tag holds the interface it edits.
    /// </summary>
    public interface PropertyInterfaceView
    {
        object Tag { get; set; }
        bool Enabled { get; set; }
        void Update();
        void SuspendDrawing();
        void ResumeDrawing();
    }

    public interface AbsoluteValueView : PropertyInterfaceView
    {
        double Value { get; set; }
    }

    public interface RangeValueView : PropertyInterfaceView
    {
        int Value { get; set; }
    }

    public interface MapStringView : PropertyInterfaceView
    {
        string Value { get; set; }
        /// <summary>Fits the control into a table row of the given height.</summary>
        void UpdateLayout(int rowHeight);
    }

    public interface SwitchView : PropertyInterfaceView
    {
        bool Switch { get; set; }
    }

    public interface ILabel
    {
        bool Enabled { get; set; }
    }

    /// <summary>One row of a property page: its label and the view of the element.</summary>
    public interface PropertyElementRow
    {
        AccordionPage Page { get; }
        ILabel Label { get; }
        PropertyInterfaceView View { get; }
        int RowIndex { get; }
    }

    /// <summary>A row of a page's TableLayoutPanel: label in column 0, view in column 1.</summary>
    public class TableLayoutRow : PropertyElementRow
    {
        public AccordionPage Page { get; set; }
        public ILabel Label { get; set; }
        public PropertyInterfaceView View { get; set; }
        public int RowIndex { get; set; }
    }

    /// <summary>
    /// The label of a property row. Visible2 is the row's own visibility, kept even while the
    /// page (and so Visible) is hidden.
    /// </summary>
    public class PropertyLabel : Label, ILabel
    {
        private bool _visible2 = true;

        public bool Visible2
        {
            get { return _visible2; }
            set
            {
                _visible2 = value;
                Visible = value;
            }
        }
    }

    /// <summary>A double-buffered TableLayoutPanel, so rows do not flicker while they change.</summary>
    public class CoTableLayoutPanel : TableLayoutPanel
    {
        public CoTableLayoutPanel()
        {
            DoubleBuffered = true;
        }
    }

    /// <summary>An on/off property: a check box.</summary>
    public class SwitchControl : CheckBox, SwitchView
    {
        public bool Switch
        {
            get { return Checked; }
            set { Checked = value; }
        }

        public void SuspendDrawing() { WinnFormsUtil.SuspendDrawing(this); }
        public void ResumeDrawing() { WinnFormsUtil.ResumeDrawing(this); }
    }

    /// <summary>A push property: a button.</summary>
    public class ButtonControl : Button, PropertyInterfaceView
    {
        // Under Mono a 24 px button draws no text unless a whole line of its font fits: one pixel more room.
        public ButtonControl() { Padding = new Padding(0, -1, 0, 0); }

        public void SuspendDrawing() { WinnFormsUtil.SuspendDrawing(this); }
        public void ResumeDrawing() { WinnFormsUtil.ResumeDrawing(this); }
    }

    /// <summary>A property chosen from a list of strings: a drop-down list.</summary>
    public class MapCtrl : UserControl, MapStringView
    {
        private readonly ComboBox _combo;

        public event EventHandler SelectedItemChanged;

        public MapCtrl()
        {
            _combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
            _combo.SelectedIndexChanged += (s, e) => SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            Controls.Add(_combo);
            Height = _combo.Height;
        }

        public System.Collections.Generic.IEnumerable<string> Items
        {
            set
            {
                _combo.Items.Clear();
                foreach (var item in value)
                    _combo.Items.Add(item);
            }
        }

        /// <summary>The selected string; setting one not in Items clears the selection.</summary>
        public string Value
        {
            get { return _combo.SelectedItem as string; }
            set { _combo.SelectedIndex = value == null ? -1 : _combo.Items.IndexOf(value); }
        }

        public void UpdateLayout(int rowHeight)
        {
            Padding = new Padding(0, Math.Max(0, (rowHeight - _combo.Height) / 2), 0, 0);
        }

        public void SuspendDrawing() { WinnFormsUtil.SuspendDrawing(this); }
        public void ResumeDrawing() { WinnFormsUtil.ResumeDrawing(this); }
    }
}
