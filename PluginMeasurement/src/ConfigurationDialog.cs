/*
 * Lets the user pick, add, remove and rename the entries of Measurement.Config.Configurations and,
 * when magnification is shown, edit the selected entry's zoom values. Every edit writes straight
 * into the shared configuration objects, and the list boxes are then rebuilt by UpdateConfigs,
 * which always ends by calling UpdateZoom. While either method refills the controls, _updating
 * makes every event handler return without acting, so the programmatic changes neither write back
 * nor trigger another refill. When the form closes, the entry selected in the list becomes
 * Measurement.Config.SelectedConfiguration.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static PluginMeasurement.Configuration;

namespace PluginMeasurement
{
    /// <summary>
    /// Edits the measurement configurations and their zoom factors; the configuration chosen
    /// here is selected when the dialog closes.
    /// </summary>
    public class ConfigurationDialog : Form
    {
        private ListBox _lstConfigs = new ListBox() { Location = new Point(10, 10), Size = new Size(180, 150) };
        private TextBox _txtName = new TextBox() { Location = new Point(10, 170), Width = 180 };
        private ListBox _lstZoom = new ListBox() { Location = new Point(210, 10), Size = new Size(180, 150) };
        private TextBox _txtZoomName = new TextBox() { Location = new Point(210, 170), Width = 100 };
        private NumericUpDown _numFactor = new NumericUpDown() { Location = new Point(320, 170), Width = 70, DecimalPlaces = 2, Minimum = 0.01m, Maximum = 10000m };
        /// <summary>
        /// True only while UpdateConfigs or UpdateZoom change the controls; the handlers check it
        /// so that Clear, SelectedItem and Text assignments made there are not taken as user edits.
        /// </summary>
        private bool _updating;

        /// <param name="editConfigurations">configurations can be added and removed</param>
        /// <param name="showMagnification">the zoom factors are shown</param>
        /// <param name="selected">the configuration selected first</param>
        public ConfigurationDialog(bool editConfigurations, bool showMagnification, Config selected)
        {
            Text = "Configurations";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(showMagnification ? 400 : 200, 270);

            var add = new Button() { Text = "Add", Location = new Point(10, 200), Width = 85, Enabled = editConfigurations };
            var remove = new Button() { Text = "Remove", Location = new Point(105, 200), Width = 85, Enabled = editConfigurations };
            add.Click += (s, e) =>
            {
                // The name counts from the current number of entries, e.g. with two configurations
                // the new one is "Configuration 3"; the unit is copied from
                // Measurement.Config.SelectedConfiguration, not from the entry selected in this
                // dialog.
                var c = new Config() { Name = "Configuration " + (Measurement.Config.Configurations.Count + 1), Unit = Measurement.Config.SelectedConfiguration.Unit };
                Measurement.Config.Configurations.Add(c);
                // Complete runs on the whole configuration after the entry is added and before the
                // list is refilled with the new entry selected.
                Measurement.Config.Complete();
                UpdateConfigs(c);
            };
            remove.Click += (s, e) =>
            {
                // At least one configuration always remains: with a single entry Remove does
                // nothing, otherwise the first remaining entry is selected.
                if (Measurement.Config.Configurations.Count > 1 && SelectedConfig != null)
                {
                    Measurement.Config.Configurations.Remove(SelectedConfig);
                    UpdateConfigs(Measurement.Config.Configurations[0]);
                }
            };
            _txtName.TextChanged += (s, e) =>
            {
                // An empty text is ignored, so the entry keeps its last name while the box is
                // cleared; the list is then refilled so it shows the new name.
                if (!_updating && SelectedConfig != null && _txtName.Text.Length > 0)
                {
                    SelectedConfig.Name = _txtName.Text;
                    UpdateConfigs(SelectedConfig);
                }
            };
            // Choosing another entry refills both lists from it, so its own zoom values and its
            // SelectedZoomFactor appear.
            _lstConfigs.SelectedIndexChanged += (s, e) => { if (!_updating) UpdateConfigs(SelectedConfig); };
            Controls.AddRange(new Control[] { _lstConfigs, _txtName, add, remove });

            if (showMagnification)
            {
                var addZoom = new Button() { Text = "Add", Location = new Point(210, 200), Width = 85 };
                var removeZoom = new Button() { Text = "Remove", Location = new Point(305, 200), Width = 85 };
                addZoom.Click += (s, e) =>
                {
                    // Name and factor both follow the count, e.g. with two zoom values the new one
                    // is "3x" with factor 3.
                    var z = new ConfigValues() { Name = (SelectedConfig.ZoomValues.Count + 1) + "x", Factor = SelectedConfig.ZoomValues.Count + 1 };
                    SelectedConfig.ZoomValues.Add(z);
                    UpdateZoom(z);
                };
                removeZoom.Click += (s, e) =>
                {
                    // One zoom value always remains; after removal the list is refilled with the
                    // configuration's SelectedZoomFactor as the selection.
                    if (SelectedConfig.ZoomValues.Count > 1 && SelectedZoom != null)
                    {
                        SelectedConfig.ZoomValues.Remove(SelectedZoom);
                        UpdateZoom(SelectedConfig.SelectedZoomFactor);
                    }
                };
                _txtZoomName.TextChanged += (s, e) =>
                {
                    if (!_updating && SelectedZoom != null && _txtZoomName.Text.Length > 0)
                    {
                        SelectedZoom.Name = _txtZoomName.Text;
                        UpdateZoom(SelectedZoom);
                    }
                };
                // The factor is written to the selected zoom value as float without refilling the
                // lists.
                _numFactor.ValueChanged += (s, e) => { if (!_updating && SelectedZoom != null) SelectedZoom.Factor = (float)_numFactor.Value; };
                _lstZoom.SelectedIndexChanged += (s, e) => { if (!_updating) UpdateZoom(SelectedZoom); };
                Controls.AddRange(new Control[] { _lstZoom, _txtZoomName, _numFactor, addZoom, removeZoom });
            }

            // The same button is Accept and Cancel, so Enter and Escape both close with
            // DialogResult.OK; its position is taken from the right edge, so it sits right for
            // both widths, 200 and 400.
            var close = new Button() { Text = "Close", DialogResult = DialogResult.OK, Location = new Point(ClientSize.Width - 95, 235), Width = 85 };
            AcceptButton = close;
            CancelButton = close;
            Controls.Add(close);
            FormClosed += (s, e) => { if (SelectedConfig != null) Measurement.Config.SelectedConfiguration = SelectedConfig; };

            // Without a given configuration the dialog starts on the one currently selected.
            UpdateConfigs(selected ?? Measurement.Config.SelectedConfiguration);
        }

        private Config SelectedConfig
        {
            get { return _lstConfigs.SelectedItem as Config; }
        }

        private ConfigValues SelectedZoom
        {
            get { return _lstZoom.SelectedItem as ConfigValues; }
        }

        /// <summary>
        /// Rebuilds the configuration list, selects the given entry and shows its name; _updating
        /// is cleared before UpdateZoom, which sets it again itself, is called with the entry's
        /// SelectedZoomFactor or with null.
        /// </summary>
        private void UpdateConfigs(Config selected)
        {
            _updating = true;
            _lstConfigs.Items.Clear();
            _lstConfigs.Items.AddRange(Measurement.Config.Configurations.ToArray());
            _lstConfigs.SelectedItem = selected;
            _txtName.Text = selected != null ? selected.Name : string.Empty;
            _updating = false;
            UpdateZoom(selected != null ? selected.SelectedZoomFactor : null);
        }

        /// <summary>
        /// Reads SelectedConfig from the configuration list, so it must run after that list's
        /// selection is set; it refills the zoom list, makes the given value the configuration's
        /// SelectedZoomFactor and shows its name and factor.
        /// </summary>
        private void UpdateZoom(ConfigValues selected)
        {
            _updating = true;
            _lstZoom.Items.Clear();
            if (SelectedConfig != null)
            {
                _lstZoom.Items.AddRange(SelectedConfig.ZoomValues.ToArray());
                _lstZoom.SelectedItem = selected;
                if (selected != null)
                {
                    // The calibration stays the same for the configuration's zoom factor 1.
                    SelectedConfig.SelectedZoomFactor = selected;
                }
            }
            _txtZoomName.Text = selected != null ? selected.Name : string.Empty;
            // NumericUpDown rejects a Value outside Minimum and Maximum, so the factor is clamped
            // to 0.01–10000 first, e.g. a factor of 0 shows as 0.01 and no selection shows 1;
            // since _updating is set, the clamped value is not written back.
            _numFactor.Value = selected != null ? Math.Max(_numFactor.Minimum, Math.Min(_numFactor.Maximum, (decimal)selected.Factor)) : 1m;
            _updating = false;
        }
    }
}
