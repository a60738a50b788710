/*
 * Creates a hardness measurement object from a single dropped point. A null list or any other
 * point count returns null, so nothing is created.
 */
using System.Collections.Generic;

using System.Drawing;
using PluginInterface;

namespace PluginMeasurement
{
    public class HardnessTool : BaseTool
    {
        public override ToolType ToolType
        {
            get { return ToolType.Hardness; }
        }

        public override BaseMeasurementObject CreateObject(List<PointF> _dropPoints)
        {
            if (_dropPoints != null && _dropPoints.Count == 1)
            {
                return Measurement.CreateHardnessMeasureObject(_dropPoints[0]);
            }
            return null;
        }
    }
}
