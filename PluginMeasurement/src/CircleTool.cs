/*
 * Creates a circle object from exactly two dropped points. A null list or any other point count
 * returns null, so nothing is created.
 */
using System.Collections.Generic;

using System.Drawing;
using PluginInterface;

namespace PluginMeasurement
{
    public class CircleTool : BaseTool
    {
        public override ToolType ToolType { get { return ToolType.Circle; } }
        public override BaseMeasurementObject CreateObject(List<PointF> _dropPoints)
        {
            if (_dropPoints != null && _dropPoints.Count == 2)
            {
                // Arguments follow drop order: the first point, then the second.
                return Measurement.CreateCircleObject(_dropPoints[0], _dropPoints[1]);
            }
            return null;
        }
    }
}
