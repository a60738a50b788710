/*
 * Turns exactly three dropped points into an angle measurement object. A null list or any other
 * count gives null, so nothing is created.
 */
using System.Collections.Generic;

using System.Drawing;
using PluginInterface;

namespace PluginMeasurement
{
    public class AngleTool : BaseTool
    {
        public override ToolType ToolType { get { return ToolType.Angle; } }

        public override BaseMeasurementObject CreateObject(List<PointF> _dropPoints)
        {
            if (_dropPoints != null && _dropPoints.Count == 3)
            {
                // The second drop point is passed first, followed by the first and third points.
                return Measurement.CreateAngularObject(_dropPoints[1], _dropPoints[0], _dropPoints[2]);
            }
            return null;
        }
    }
}
