/*
 * Multi-point tool for polylines: while IsMultiPointTool is true, the tool manager keeps
 * collecting points. CreateObject then needs at least two of them.
 */
using System.Collections.Generic;
using System.Linq;

using PluginInterface;
using System.Drawing;

namespace PluginMeasurement
{
    public class MultilineTool : BaseTool
    {
        public override bool IsMultiPointTool { get { return true; } }
        
        public override ToolType ToolType { get { return ToolType.Multiline; } }

        public override BaseMeasurementObject CreateObject(List<PointF> _dropPoints)
        {
            // One point cannot form a segment, so two or more points are required before they are
            // copied to an array.
            if (_dropPoints != null && _dropPoints.Count > 1)
            {
                return Measurement.CreateMultilineObject(_dropPoints.ToArray());
            }
            return null;
        }
    }
}
