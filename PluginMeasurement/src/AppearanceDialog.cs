/*
 * Builds, in code, a fixed-size dialog that edits a copy of the current measurement appearance.
 * The constructor copies each value from Measurement.Appearance into its own property. It then
 * lays out one labelled row per setting through AddRow, which stacks rows 34 pixels apart using a
 * running row counter. AddColorRow adds a colour button whose click opens a ColorDialog and writes
 * the result back through a setter delegate. Nothing here writes to Measurement.Appearance; a
 * caller reads LineColor, LineWidth, SelectedFont and the other properties after an OK result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PluginMeasurement
{
    /// <summary>
    /// Edits the colours, line width and annotation font; starts from Measurement.Appearance.
    /// </summary>
    public class AppearanceDialog : Form
    {
        private NumericUpDown _numLineWidth;
        private int _row;

        public Color LineColor { get; private set; }
        public Color EdgeColor { get; private set; }
        /// <summary>
        /// Read from the spinner on each access rather than stored like the other properties.
        /// </summary>
        public float LineWidth { get { return (float)_numLineWidth.Value; } }
        public Font SelectedFont { get; private set; }
        public Color BackgroundColor { get; private set; }
        public Color BorderColor { get; private set; }
        public Color TextColor { get; private set; }

        public AppearanceDialog()
        {
            var a = Measurement.Appearance;
            LineColor = a.LineColor;
            EdgeColor = a.EdgeColor;
            SelectedFont = a.AnnotationFont;
            BackgroundColor = a.AnnotationBackColor;
            BorderColor = a.AnnotationBorderColor;
            TextColor = a.AnnotationTextColor;

            Text = "Appearance";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(300, 290);

            AddColorRow("Line color", LineColor, c => LineColor = c);
            AddColorRow("Edge color", EdgeColor, c => EdgeColor = c);
            AddRow("Line width", _numLineWidth = new NumericUpDown() { DecimalPlaces = 1, Minimum = 0.5m, Maximum = 20m, Increment = 0.5m });
            // Clamps the stored width into the spinner's 0.5 to 20 range, because setting Value
            // outside Minimum..Maximum throws; for example, a stored 25 shows as 20 and 0.2 shows
            // as 0.5.
            _numLineWidth.Value = Math.Max(_numLineWidth.Minimum, Math.Min(_numLineWidth.Maximum, (decimal)a.LineWidth));
            var font = new Button() { Text = SelectedFont.Name + ", " + SelectedFont.SizeInPoints };
            font.Click += (s, e) =>
            {
                using (var dlg = new FontDialog() { Font = SelectedFont })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // The button caption is refreshed with the new font's name and point size
                        // only when the font dialog returns OK.
                        SelectedFont = dlg.Font;
                        font.Text = SelectedFont.Name + ", " + SelectedFont.SizeInPoints;
                    }
                }
            };
            AddRow("Annotation font", font);
            AddColorRow("Annotation text", TextColor, c => TextColor = c);
            AddColorRow("Annotation background", BackgroundColor, c => BackgroundColor = c);
            AddColorRow("Annotation border", BorderColor, c => BorderColor = c);

            // Both buttons carry a DialogResult, so clicking either one closes the modal dialog
            // with that result; AcceptButton and CancelButton map Enter and Escape to them.
            var ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 255), Width = 75 };
            var cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(215, 255), Width = 75 };
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(ok);
            Controls.Add(cancel);
        }

        private void AddRow(string text, Control control)
        {
            Controls.Add(new Label() { Text = text, Location = new Point(10, 14 + _row * 34), AutoSize = true });
            // Controls sit 4 pixels above their label; for row 2 the label lands at y 82 (14 + 2 *
            // 34) and the control at y 78 (10 + 2 * 34).
            control.Location = new Point(160, 10 + _row * 34);
            control.Width = 130;
            Controls.Add(control);
            _row++;
        }

        private void AddColorRow(string text, Color color, Action<Color> set)
        {
            // The swatch is shown with alpha forced to 255, so the annotation defaults with alpha
            // 150 appear opaque here.
            var button = new Button() { BackColor = Color.FromArgb(255, color), FlatStyle = FlatStyle.Flat };
            button.Click += (s, e) =>
            {
                // color is the captured parameter and is reassigned below, so each later click
                // opens the dialog at the last choice made in this row.
                using (var dlg = new ColorDialog() { Color = color })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // The alpha of the colour chosen before is kept.
                        color = Color.FromArgb(color.A, dlg.Color);
                        // The swatch takes the dialog's colour as is, while set receives it with
                        // the earlier alpha; for example, a background with alpha 150 stays at 150
                        // whatever is picked.
                        button.BackColor = dlg.Color;
                        set(color);
                    }
                }
            };
            AddRow(text, button);
        }
    }
}
