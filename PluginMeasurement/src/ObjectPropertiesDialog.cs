/*
 * Shows a PropertyGrid, docked to fill the window, loaded with the given measurement objects so
 * their common properties can be viewed and edited at once.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PluginMeasurement
{
    /// <summary>
    /// Shows the properties of the selected measurement objects.
    /// </summary>
    public class ObjectPropertiesDialog : Form
    {
        private PropertyGrid _grid = new PropertyGrid() { Dock = DockStyle.Fill };

        public ObjectPropertiesDialog(List<BaseMeasurementObject> objects)
        {
            Text = "Properties";
            ClientSize = new Size(300, 400);
            Controls.Add(_grid);
            SelectedObjects = objects;
        }

        public List<BaseMeasurementObject> SelectedObjects
        {
            // Builds a new list on each get, skipping grid objects that are not
            // BaseMeasurementObject.
            get { return _grid.SelectedObjects.OfType<BaseMeasurementObject>().ToList(); }
            set { _grid.SelectedObjects = value.ToArray(); }
        }
    }
}
