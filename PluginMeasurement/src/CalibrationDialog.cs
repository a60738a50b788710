/*
 * Builds, in code, a small modal form with a length spinner and a unit list, prefilled from the
 * passed length and the selected configuration's unit. A caller reads DeninedLength and Unit after
 * an OK result, and both read the controls directly. OK and Cancel set DialogResult before calling
 * Close, so ShowDialog returns the chosen result.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UnitsNet.Units;

namespace PluginMeasurement
{
    /// <summary>
    /// Asks for the real length of the calibration line and its unit.
    /// </summary>
    public class CalibrationDialog : Form
    {
        private NumericUpDown _numLength;
        private ComboBox _cboUnit;

        public CalibrationDialog(float length)
        {
            Text = "Calibration";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(320, 90);

            var label = new Label() { Text = "Length:", Location = new Point(10, 14), AutoSize = true };
            _numLength = new NumericUpDown() { Location = new Point(80, 10), Width = 110, DecimalPlaces = 3, Minimum = 0.001m, Maximum = 1000000m };
            // Clamped because NumericUpDown throws for values outside 0.001 to 1000000; a passed
            // length of 0 shows as 0.001.
            _numLength.Value = Math.Max(_numLength.Minimum, Math.Min(_numLength.Maximum, (decimal)length));
            _cboUnit = new ComboBox() { Location = new Point(200, 10), Width = 110, DropDownStyle = ComboBoxStyle.DropDownList };
            // The list holds every LengthUnit as a boxed enum value, so SelectedItem can be set
            // from a LengthUnit and cast back to one in Unit.
            _cboUnit.Items.AddRange(Enum.GetValues(typeof(LengthUnit)).OfType<object>().ToArray());
            _cboUnit.SelectedItem = Measurement.Config.SelectedConfiguration.Unit;

            var ok = new Button() { Text = "OK", Location = new Point(150, 52), Width = 75 };
            ok.Click += (s, e) => { DialogResult = DialogResult.OK; Close(); };
            var cancel = new Button() { Text = "Cancel", Location = new Point(235, 52), Width = 75 };
            cancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { label, _numLength, _cboUnit, ok, cancel });
        }

        /// <summary>
        /// The length entered for the calibration line.
        /// </summary>
        public float DeninedLength
        {
            // The decimal spinner value is converted to float here, so it carries at most the
            // three decimal places the spinner allows.
            get { return (float)_numLength.Value; }
        }

        public LengthUnit Unit
        {
            get { return (LengthUnit)_cboUnit.SelectedItem; }
        }
    }
}
