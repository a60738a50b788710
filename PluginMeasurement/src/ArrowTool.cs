/*
 * Creates an arrow object from exactly two dropped points, passed in drop order. A null list or
 * any other point count returns null.
 */
using System.Collections.Generic;

using System.Drawing;
using PluginInterface;

namespace PluginMeasurement
{
    public class ArrowTool : BaseTool
    {
        public override ToolType ToolType { get { return ToolType.Arrow; } }
        public override BaseMeasurementObject CreateObject(List<PointF> _dropPoints)
        {
            if (_dropPoints != null && _dropPoints.Count == 2)
            {
                return Measurement.CreateArrowObject(_dropPoints[0], _dropPoints[1]);
            }
            return null;
        }
    }
}
