/*
 * Reports itself as a pick tool, so the tool manager picks with it. CreateObject always returns
 * null, so releasing it never creates a measurement.
 */
using System.Collections.Generic;

using System.Drawing;
using PluginInterface;

namespace PluginMeasurement
{
    public class SelectTool : BaseTool
    {
        public override bool IsPickTool { get { return true; } }

        public override ToolType ToolType { get { return ToolType.Select; } }

        public override BaseMeasurementObject CreateObject(List<PointF> _dropPoints)
        {
            return null;
        }
    }
}
