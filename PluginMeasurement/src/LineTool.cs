/*
 * Creates a line object from exactly two dropped points, passed in drop order. A null list or any
 * other count returns null.
 */
using System.Collections.Generic;

using System.Drawing;
using PluginInterface;

namespace PluginMeasurement
{
    public class LineTool : BaseTool
    {
        public override ToolType ToolType
        {
            get
            {
                return ToolType.Line;
            }
        }

        public override BaseMeasurementObject CreateObject(List<PointF> _dropPoints)
        {
            // Exactly two points are required, which also keeps both indices in range.
            if (_dropPoints != null && _dropPoints.Count == 2)
            {
                return Measurement.CreateLineObject(_dropPoints[0], _dropPoints[1]);
            }
            return null;
        }
    }
}
