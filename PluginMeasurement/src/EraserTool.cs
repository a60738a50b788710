/*
 * Reports itself as a pick tool, so the tool manager picks with it rather than creating. Its
 * CreateObject always returns null.
 */
using System.Collections.Generic;

using PluginInterface;
using System.Drawing;

namespace PluginMeasurement
{
    public class EraserTool : BaseTool
    {
        public override bool IsPickTool { get { return true; } }

        public override ToolType ToolType { get { return ToolType.Eraser; } }

        public override BaseMeasurementObject CreateObject(List<PointF> _dropPoints)
        {
            return null;
        }
    }
}
