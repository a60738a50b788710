using Rendering;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PluginInterface;

namespace PluginMeasurement
{
    /// <summary>
    /// Default tool: creates objects, needs a single drag, does no picking and draws no preview;
    /// derived tools override only what differs.
    /// </summary>
    public abstract class BaseTool : ITool
    {
        public abstract ToolType ToolType { get; }

        // Called when the tool is released, should create the object using the requested points.
        // If the tool needs to write something to the status bar this should already happen here.
        public abstract BaseMeasurementObject CreateObject(List<PointF> points);

        #region VTK-InfoVis

        public virtual bool IsPickTool { get { return false; } }
        public virtual bool IsMultiPointTool { get { return false; } }
        public virtual bool CustomCloseEnabled { get { return false; } }
        public virtual void MouseMove(MouseEventArgs e, List<Point> points) { }
        public virtual void RenderOverlay(IRenderer r, List<Point> points) { }


        #endregion
    }
}
