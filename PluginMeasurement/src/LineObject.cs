/*
 * Four object kinds built on VerexListObject, each keeping its points in _vertices in data pixels.
 * Line and multiline divide their pixel length by Measurement.Dpi to get the configured unit and
 * round it to two decimals; the calibration line reports its raw pixel length and the arrow
 * measures nothing but draws a head. ToString gives the label text, which
 * Measurement.UpdateAnnotationText copies into the object's label before each draw.
 */
using System.Drawing;

namespace PluginMeasurement
{
    /// <summary>
    /// A straight line between two points; its length in the configured unit.
    /// </summary>
    public class LineObject : VerexListObject, ILengthMeasurand
    {
        /// <summary>
        /// The parameterless constructors exist for Measurement.ReadObjects, which creates objects
        /// with Activator.CreateInstance before reading their points.
        /// </summary>
        public LineObject(PointF a, PointF b) : base("Line", a, b)
        { }
        public LineObject() : base("Line")
        { }

        public float Length
        {
            // An object that has no vertices yet gives 0; otherwise, e.g. a distance of 500 data
            // pixels with Dpi 100 gives 5.
            get { return _vertices == null ? 0 : Measurement.Round(getDistance(_vertices[0], _vertices[1]) / Measurement.Dpi); }
        }

        public override string ToString()
        {
            return "Length: " + Length + " " + Measurement.Config.SelectedConfiguration.Unit.ToFriendlyString();
        }
    }

    /// <summary>
    /// An open chain of lines; its length is the sum of the segments.
    /// </summary>
    public class MultilineObject : VerexListObject, ILengthMeasurand
    {
        public MultilineObject(params PointF[] vertices) : base("Multiline", vertices)
        { }
        public MultilineObject() : base("Multiline")
        { }

        public float Length
        {
            get
            {
                if (_vertices == null) return 0;
                float l = 0;
                // Segment lengths are summed in pixels and converted and rounded once, so rounding
                // does not add up per segment; with fewer than two vertices the loop does not run
                // and the length is 0.
                for (int i = 0; i < _vertices.Count - 1; i++)
                {
                    l += getDistance(_vertices[i], _vertices[i + 1]);
                }
                return Measurement.Round(l / Measurement.Dpi);
            }
        }

        public override string ToString()
        {
            return "Length: " + Length + " " + Measurement.Config.SelectedConfiguration.Unit.ToFriendlyString();
        }
    }

    /// <summary>
    /// The reference line of a calibration; Length is in data pixels.
    /// </summary>
    public class CalibObject : VerexListObject
    {
        public CalibObject(PointF a, PointF b) : base("Calibration", a, b)
        { }
        public CalibObject() : base("Calibration")
        { }

        /// <summary>
        /// A and B read the first two vertices, so they need an object that has both.
        /// </summary>
        public PointF A { get { return _vertices[0]; } }
        public PointF B { get { return _vertices[1]; } }

        public float Length
        {
            // Neither divided by Dpi nor rounded, unlike LineObject.Length.
            get { return getDistance(A, B); }
        }

        public override string ToString()
        {
            return "Calibration";
        }
    }

    /// <summary>
    /// An arrow from the first point to the second; it measures nothing and shows no label.
    /// </summary>
    public class ArrowObject : VerexListObject
    {
        public ArrowObject(PointF a, PointF b) : base("Arrow", a, b)
        { }
        public ArrowObject() : base("Arrow")
        { }

        public override void RenderOverlay(Rendering.IRenderer renderer)
        {
            base.RenderOverlay(renderer);
            // Both ends go through RenderPointFromDataPoint, so during RenderOverlayToBitmap the
            // bitmap mapping applies and the head keeps its 15-pixel size in render space.
            PointF a = Measurement.RenderPointFromDataPoint(_vertices[0]);
            PointF b = Measurement.RenderPointFromDataPoint(_vertices[1]);
            float angle = (float)System.Math.Atan2(b.Y - a.Y, b.X - a.X);
            renderer.Color = CurrentLineColor;
            // Each stroke is 15 pixels from the tip at ±2.6 rad from the direction a to b; 2.6 rad
            // is about 149°, so both strokes point back toward a, about 31° off the shaft.
            foreach (float side in new float[] { 2.6f, -2.6f })
            {
                renderer.DrawLine(b, new PointF(b.X + 15 * (float)System.Math.Cos(angle + side), b.Y + 15 * (float)System.Math.Sin(angle + side)));
            }
        }

        public override string ToString()
        {
            return "Arrow";
        }
    }
}
