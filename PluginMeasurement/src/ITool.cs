using PluginInterface;
using Rendering;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;


namespace PluginMeasurement
{
    /// <summary>
    /// Interface how a tool needs to support the needed behaviours to behave correctly.
    /// </summary>
    public interface ITool
    {
        // Tool identifier
        ToolType ToolType { get; }

        // Called when the tool is released, should create the object using the requested points.
        // If the tool needs to write something to the status bar this should already happen here.
        BaseMeasurementObject CreateObject(List<PointF> points);


        /// <summary>
        /// Called on every pointer move during input with the points placed so far, for live
        /// previews.
        /// </summary>
        void MouseMove(MouseEventArgs e, List<Point> points);

        // Will return true if the tool needs multiple points, then the tool manger will execute
        // multiple set loops until the tool says otherwise.
        bool IsMultiPointTool { get; }
        /// <summary>
        /// True when the next click should finish a multi-point shape.
        /// </summary>
        bool CustomCloseEnabled { get; }

        // The tool manager checks for this to make sure if the tool picks or creates an object.
        // The tool must be able to differentiate between the two.
        bool IsPickTool { get; }

        /// <summary>
        /// Draws the in-progress preview over the view using the points placed so far.
        /// </summary>
        void RenderOverlay(IRenderer r, List<Point> points);
    }
}
