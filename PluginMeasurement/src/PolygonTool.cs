/*
 * Polygon tool that tracks the mouse while points are placed. Once two or more points exist and
 * the cursor is within 10 of the first point's mouse position, CustomCloseEnabled turns on.
 * RenderOverlay then draws a translucent light gray ring around that point. CreateObject needs at
 * least three points.
 */
using System.Collections.Generic;
using System.Linq;

using System.Drawing;
using PluginInterface;

using System.Windows.Forms;
using Rendering;

namespace PluginMeasurement
{
    public class PolygonTool : BaseTool
    {
        public override bool IsMultiPointTool { get { return true; } }
        
        /// <summary>
        /// Volatile so a read through CustomCloseEnabled sees the latest value MouseMove wrote.
        /// </summary>
        private volatile bool _customCloseEnabled = false;
        public override bool CustomCloseEnabled { get { return _customCloseEnabled; } }

        public override void MouseMove(MouseEventArgs e, List<Point> points)
        {
            bool newCustomCloseEnabled = false;
            if (points.Count > 1)
            {
                PointF firstPoint = Measurement.MousePointFromDataPoint(points[0]);
                Point mousePoint = e.Location;
                newCustomCloseEnabled = firstPoint.Distance(mousePoint) < 10;
            }
            // Reassigned on every move, so moving away, or having fewer than two points, clears
            // the flag.
            _customCloseEnabled = newCustomCloseEnabled;
        }

        public override void RenderOverlay(IRenderer r, List<Point> points)
        {
            if (points != null && points.Count > 1 && CustomCloseEnabled)
            {
                PointF rp = Measurement.RenderPointFromDataPoint(points[0]);
                r.Color = Color.LightGray;
                r.Alpha = 0.5f;
                // The ring is centred on the first point: the box is offset by the radius of 10 on
                // each axis and is 20 wide.
                r.DrawOval(rp.X - 10, rp.Y - 10, 20, 20);
                // Alpha is reset so later drawing is opaque again.
                r.Alpha = 1.0f;
            }
        }

        public override ToolType ToolType { get { return ToolType.Polygon; } }

        public override BaseMeasurementObject CreateObject(List<PointF> _dropPoints)
        {
            // Fewer than three points cannot enclose an area.
            if (_dropPoints != null && _dropPoints.Count > 2)
            {
                return Measurement.CreatePolygonObject(_dropPoints.ToArray());
            }
            return null;
        }
    }
}
