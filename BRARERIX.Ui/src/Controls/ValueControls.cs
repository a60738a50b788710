/*
 * Two property editors built from a slider plus a text or number box, each keeping one clamped
 * value as the source of truth. AbsValueCtrl maps a real value onto 1000 slider steps, linearly or
 * logarithmically, and takes typed text on Enter or when the box loses focus.
 * AbsoluteValueControlExposureCtrl changes only how that text is formatted and parsed. RangeCtrl
 * rounds to whole numbers and mirrors the value into both its slider and its up-down box. In both,
 * every input path goes through the Value setter, which clamps, updates the child controls under
 * an _updating guard and raises ValueChanged only for a real change.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace BRARERIX.Ui.Controls
{
    public enum AbsDimFunction
    {
        Linear,
        Logarithmic,
    }

    /// <summary>
    /// A real-valued property: a slider over [Minimum, Maximum] (linear or logarithmic steps),
    /// a text box that takes a typed value on Enter or when left, and the unit. ValueChanged is
    /// raised whenever Value changes, from the slider, the text box or code.
    /// </summary>
    public class AbsValueCtrl : UserControl, AbsoluteValueView
    {
        /// <summary>
        /// Slider resolution: positions run 0..1000, so a linear range of 0..100 moves in steps of
        /// 0.1.
        /// </summary>
        private const int Steps = 1000;
        private readonly TrackBar _slider;
        private readonly TextBox _text;
        private readonly Label _unit;
        private double _value;
        /// <summary>
        /// True while ShowValue writes the child controls, so their change events are not taken as
        /// user input.
        /// </summary>
        private bool _updating;

        public event EventHandler ValueChanged;

        public AbsValueCtrl()
        {
            _slider = new TrackBar { AutoSize = false, Minimum = 0, Maximum = Steps, TickStyle = TickStyle.None, Dock = DockStyle.Fill, Height = 24 };
            _text = new TextBox { Dock = DockStyle.Right, Width = 70 };
            _unit = new Label { Dock = DockStyle.Right, AutoSize = true, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
            Controls.Add(_slider);
            Controls.Add(_text);
            Controls.Add(_unit);
            Height = 24;
            _slider.ValueChanged += (s, e) =>
            {
                // Without the guard, showing 12.345 on a linear 0..100 range would set position
                // 123, and this handler would snap Value to 12.3.
                if (!_updating)
                    Value = FromPosition(_slider.Value);
            };
            _text.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    TakeText();
            };
            // Leaving the box commits the text the same way Enter does; text that does not parse
            // is replaced by the current value.
            _text.Leave += (s, e) => TakeText();
            ShowValue();
        }

        /// <summary>
        /// The bounds are plain properties: the value is clamped and the slider remapped to new
        /// bounds only at the next Value set or taken text.
        /// </summary>
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 100;
        public AbsDimFunction DimFunction { get; set; }

        public string Unit
        {
            get { return _unit.Text; }
            set { _unit.Text = value; }
        }

        /// <summary>The value, kept within [Minimum, Maximum].</summary>
        public double Value
        {
            get { return _value; }
            set
            {
                value = Math.Max(Minimum, Math.Min(Maximum, value));
                // An unchanged value still updates the controls, without raising ValueChanged. So
                // with Value already 100 on 0..100, typing 500 clamps to 100 and the box is reset
                // to show 100.
                if (value == _value)
                {
                    ShowValue();
                    return;
                }
                _value = value;
                ShowValue();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual string FormatValue(double value)
        {
            return value.ToString("G5", CultureInfo.CurrentCulture);
        }

        protected virtual bool TryParseValue(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>
        /// The log scale needs a positive Minimum; otherwise the slider falls back to linear steps.
        /// </summary>
        private bool Logarithmic => DimFunction == AbsDimFunction.Logarithmic && Minimum > 0;

        private int ToPosition(double value)
        {
            // An empty or inverted range pins the slider to position 0.
            if (Maximum <= Minimum)
                return 0;
            // Fraction of the way along the range. On log 1..1000, the value 10 gives
            // log(10)/log(1000) = 1/3, position 333. On linear 0..100, the value 25 gives 0.25,
            // position 250.
            double f = Logarithmic ? Math.Log(value / Minimum) / Math.Log(Maximum / Minimum) : (value - Minimum) / (Maximum - Minimum);
            return (int)Math.Round(Math.Max(0, Math.Min(1, f)) * Steps);
        }

        private double FromPosition(int position)
        {
            double f = (double)position / Steps;
            // Inverse of ToPosition: position 333 on log 1..1000 gives 1000^0.333, about 9.98,
            // which the Value setter then clamps.
            return Logarithmic ? Minimum * Math.Pow(Maximum / Minimum, f) : Minimum + f * (Maximum - Minimum);
        }

        private void TakeText()
        {
            double v;
            if (TryParseValue(_text.Text, out v))
                Value = v;
            else
                ShowValue();
        }

        private void ShowValue()
        {
            _updating = true;
            _slider.Value = ToPosition(_value);
            _text.Text = FormatValue(_value);
            _updating = false;
        }

        public void SuspendDrawing() { WinnFormsUtil.SuspendDrawing(this); }
        public void ResumeDrawing() { WinnFormsUtil.ResumeDrawing(this); }
    }

    /// <summary>
    /// Exposure time in seconds: times below one second read and parse as fractions ("1/250"),
    /// longer ones as seconds.
    /// </summary>
    public class AbsoluteValueControlExposureCtrl : AbsValueCtrl
    {
        protected override string FormatValue(double value)
        {
            // Values strictly between 0 and 1 show as a rounded reciprocal: 0.004 becomes 1/250,
            // and 0.3 becomes 1/3.
            if (value > 0 && value < 1)
                return "1/" + Math.Round(1 / value).ToString(CultureInfo.CurrentCulture);
            return base.FormatValue(value);
        }

        protected override bool TryParseValue(string text, out double value)
        {
            var parts = text.Split('/');
            double n, d;
            // Only a single slash between two numbers with a nonzero divisor counts as a fraction.
            // Text like 2/0 or 1/2/3 falls to the plain parser, which rejects it, so TakeText
            // restores the shown value.
            if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.CurrentCulture, out n)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.CurrentCulture, out d) && d != 0)
            {
                value = n / d;
                return true;
            }
            return base.TryParseValue(text, out value);
        }
    }

    /// <summary>
    /// An integer-stepped property: a slider and an up-down box over [Minimum, Maximum].
    /// ValueChanged is raised whenever Value changes.
    /// </summary>
    public class RangeCtrl : UserControl, RangeValueView
    {
        private readonly TrackBar _slider;
        private readonly NumericUpDown _number;
        private float _value;
        private bool _updating;

        public event EventHandler ValueChanged;

        public RangeCtrl()
        {
            _slider = new TrackBar { AutoSize = false, TickStyle = TickStyle.None, Dock = DockStyle.Fill, Height = 24 };
            _number = new NumericUpDown { Dock = DockStyle.Right, Width = 70 };
            Controls.Add(_slider);
            Controls.Add(_number);
            Height = 24;
            _slider.ValueChanged += (s, e) =>
            {
                if (!_updating)
                    Value = _slider.Value;
            };
            _number.ValueChanged += (s, e) =>
            {
                if (!_updating)
                    Value = (float)_number.Value;
            };
        }

        private float _minimum;
        private float _maximum = 100;

        public float Minimum
        {
            get { return _minimum; }
            set { _minimum = value; ShowValue(); }
        }

        public float Maximum
        {
            get { return _maximum; }
            set { _maximum = value; ShowValue(); }
        }

        /// <summary>The value, rounded to a whole step and kept within [Minimum, Maximum].</summary>
        public float Value
        {
            get { return _value; }
            set
            {
                // Math.Round rounds halves to even: with bounds 0..10, 2.5 gives 2, 3.5 gives 4,
                // and 12.7 is first clamped to 10.
                value = (float)Math.Round(Math.Max(_minimum, Math.Min(_maximum, value)));
                // An equal rounded value returns without updating the controls or raising
                // ValueChanged.
                if (value == _value)
                    return;
                _value = value;
                ShowValue();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        int RangeValueView.Value
        {
            // Value only ever holds rounded numbers, so the cast drops no fraction.
            get { return (int)Value; }
            set { Value = value; }
        }

        private void ShowValue()
        {
            _updating = true;
            // Integer bounds for the child controls; Maximum is raised to Minimum when set below
            // it, so their ranges stay valid.
            int min = (int)_minimum, max = Math.Max(min, (int)_maximum);
            _slider.Minimum = min;
            _slider.Maximum = max;
            _number.Minimum = min;
            _number.Maximum = max;
            // The Minimum and Maximum setters do not clamp _value, so it is clamped here;
            // NumericUpDown.Value throws outside its range.
            int v = Math.Max(min, Math.Min(max, (int)_value));
            _slider.Value = v;
            _number.Value = v;
            _updating = false;
        }

        public void SuspendDrawing() { WinnFormsUtil.SuspendDrawing(this); }
        public void ResumeDrawing() { WinnFormsUtil.ResumeDrawing(this); }
    }
}
