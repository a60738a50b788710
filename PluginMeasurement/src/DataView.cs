/*
 * Shows one row per measurement object, calibration lines excepted, with the object ID in the
 * first column and the values in the selected configuration's unit. It acts on the objects only
 * through its events: a row selection sets SelectedObjectID and raises SelectedObjectChanged, the
 * Delete key and button raise SelectedObjectRemoved, and the export button raises SaveObjects,
 * leaving the work to the subscribers. It rebuilds itself when Measurement.UndoRedoStackChanged or
 * Configuration.ValuesChanged fires, and _updating keeps its own refills from being reported as
 * user selections.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PluginMeasurement
{
    /// <summary>
    /// The table of measured values, one row per object; the CSV export writes this table.
    /// </summary>
    public class DataView : Form
    {
        private DataGridView _grid;
        /// <summary>
        /// Set while UpdateData or UpdateSelection change rows or selection, so SelectionChanged
        /// raised by them is not passed on.
        /// </summary>
        private bool _updating;

        public event EventHandler SelectedObjectChanged;
        public event EventHandler SelectedObjectRemoved;
        public event EventHandler SaveObjects;

        public DataView()
        {
            Text = "Measured Values";
            ClientSize = new Size(700, 300);
            _grid = new DataGridView()
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
            };
            _grid.SelectionChanged += (s, e) =>
            {
                if (!_updating && _grid.SelectedRows.Count > 0)
                {
                    // Column 0 holds the ID that UpdateData added as an int, so the cast matches;
                    // only the first selected row is used.
                    SelectedObjectID = (int)_grid.SelectedRows[0].Cells[0].Value;
                    if (SelectedObjectChanged != null) SelectedObjectChanged(this, EventArgs.Empty);
                }
            };
            // The key only raises the event; what gets removed is up to the subscribers.
            _grid.KeyDown += (s, e) => { if (e.KeyCode == Keys.Delete) OnSelectedObjectRemoved(); };

            // With right-to-left flow the export button, added first, ends up at the far right and
            // Delete to its left.
            var buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var export = new Button() { Text = "Export .CSV", Width = 100 };
            export.Click += (s, e) => { if (SaveObjects != null) SaveObjects(this, EventArgs.Empty); };
            var delete = new Button() { Text = "Delete", Width = 100 };
            delete.Click += (s, e) => OnSelectedObjectRemoved();
            buttons.Controls.Add(export);
            buttons.Controls.Add(delete);
            Controls.Add(_grid);
            Controls.Add(buttons);

            // The table follows the objects (every change of them is an undo step) and the
            // configuration values they are measured in.
            Measurement.UndoRedoStackChanged += Measurement_UndoRedoStackChanged;
            // Both events share the handler, so a change of unit or calibration rebuilds the table
            // like a change of the objects.
            Configuration.ValuesChanged += Measurement_UndoRedoStackChanged;
        }

        public DataGridView DataGrid
        {
            get { return _grid; }
        }

        /// <summary>
        /// ID of the object whose row the user selected last.
        /// </summary>
        public int SelectedObjectID { get; private set; } = -1;

        private void OnSelectedObjectRemoved()
        {
            if (SelectedObjectRemoved != null) SelectedObjectRemoved(this, EventArgs.Empty);
        }

        /// <summary>
        /// BeginInvoke needs a created handle, hence the check; it posts the refresh to the UI
        /// thread, so the events may come from any thread and the table is rebuilt after the
        /// raising code has finished. A hidden window is not refreshed and shows old rows until
        /// UpdateData is called.
        /// </summary>
        private void Measurement_UndoRedoStackChanged(object sender, EventArgs e)
        {
            if (IsHandleCreated && Visible)
            {
                BeginInvoke(new MethodInvoker(UpdateData));
            }
        }

        /// <summary>
        /// Fills the table from Measurement.Objects, values in the configured unit.
        /// </summary>
        public void UpdateData()
        {
            _updating = true;
            // The unit is read once per rebuild and goes into the headers.
            string u = Measurement.Config.SelectedConfiguration.Unit.ToFriendlyString();
            _grid.Rows.Clear();
            // Columns are rebuilt on every call so that the headers follow the current unit.
            _grid.Columns.Clear();
            foreach (var header in new[] { "ID", "Object", "Length [" + u + "]", "Perimeter [" + u + "]", "Area [" + u + "²]", "Diameter [" + u + "]", "Angle [°]", "D1 [" + u + "]", "D2 [" + u + "]" })
            {
                _grid.Columns.Add(header, header);
            }
            foreach (var obj in Measurement.Objects.Where(o => !(o is CalibObject)))
            {
                // Each object fills only the columns of the interfaces it implements and the
                // others get null, shown empty; a LineObject, for example, fills only Length.
                _grid.Rows.Add(obj.ID, obj.Name,
                    (obj as ILengthMeasurand)?.Length,
                    (obj as IPerimeterMeasurand)?.Perimeter,
                    (obj as IAreaMeasurand)?.Area,
                    (obj as IDiameterMeasurand)?.Diameter,
                    (obj as IAngleMeasurand)?.Angle,
                    (obj as IHardnessMeasurandX)?.X,
                    (obj as IHardnessMeasurandY)?.Y);
            }
            _updating = false;
            // Rows.Clear dropped the selection, so it is taken again from
            // Measurement.SelectedObjects.
            UpdateSelection();
        }

        /// <summary>
        /// Selects the rows of Measurement.SelectedObjects.
        /// </summary>
        public void UpdateSelection()
        {
            // Without the flag, each row.Selected change would raise SelectedObjectChanged back to
            // the subscribers.
            _updating = true;
            var ids = Measurement.SelectedObjects.Select(o => o.ID).ToList();
            _grid.ClearSelection();
            foreach (DataGridViewRow row in _grid.Rows)
            {
                row.Selected = ids.Contains((int)row.Cells[0].Value);
            }
            _updating = false;
        }

        protected override void Dispose(bool disposing)
        {
            // The events are static, so without unsubscribing they would keep this form reachable
            // and keep calling its handler after disposal.
            Measurement.UndoRedoStackChanged -= Measurement_UndoRedoStackChanged;
            Configuration.ValuesChanged -= Measurement_UndoRedoStackChanged;
            base.Dispose(disposing);
        }
    }
}
