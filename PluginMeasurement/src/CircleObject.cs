using System;
using System.Collections.Generic;
using System.Drawing;
using Rendering;

namespace PluginMeasurement
{
    /// <summary>
    /// A circle whose diameter runs from the first vertex to the second (as the tool previews it).
    /// </summary>
    public class CircleObject : VerexListObject, IDiameterMeasurand, IAreaMeasurand, IPerimeterMeasurand
    {
        public CircleObject(PointF a, PointF b) : base("Circle", a, b)
        { }
        public CircleObject() : base("Circle")
        { }

        private float Radius
        {
            get { return _vertices == null ? 0 : getDistance(_vertices[0], _vertices[1]) / 2; }
        }

        public float Diameter
        {
            get { return Measurement.Round(2 * Radius / Measurement.Dpi); }
        }

        public float Perimeter
        {
            get { return Measurement.Round(2 * (float)Math.PI * Radius / Measurement.Dpi); }
        }

        public float Area
        {
            get { return Measurement.Round((float)Math.PI * Radius * Radius / (Measurement.Dpi * Measurement.Dpi)); }
        }

        /// <summary>
        /// The rim as a closed chain of points, so the rim can be picked like a line.
        /// </summary>
        public override List<PointF> GetLinePoints()
        {
            var c = new PointF((_vertices[0].X + _vertices[1].X) / 2, (_vertices[0].Y + _vertices[1].Y) / 2);
            var list = new List<PointF>();
            for (int i = 0; i <= 36; i++)
            {
                list.Add(new PointF(c.X + Radius * Cos(i * 10), c.Y + Radius * Sin(i * 10)));
            }
            return list;
        }

        public override void RenderOverlay(IRenderer renderer)
        {
            renderer.LineWidth = LineWidth;
            renderer.Rotation = 0;
            renderer.Scaling = new SizeF(1, 1);
            renderer.Color = CurrentLineColor;
            renderer.DrawCircle(Measurement.RenderPointFromDataPoint(_vertices[0]), Measurement.RenderPointFromDataPoint(_vertices[1]));
            DrawEdges(renderer);
        }

        public override string ToString()
        {
            string suffix = Measurement.Config.SelectedConfiguration.Unit.ToFriendlyString();
            return "Diameter: " + Diameter + " " + suffix + "\n"
                + "Circumference: " + Perimeter + " " + suffix + "\n"
                + "Area: " + Area + " " + suffix + "²";
        }
    }

    /// <summary>
    /// An angle: vertices are the first arm's end, the vertex and the second arm's end.
    /// </summary>
    public class AngularObject : VerexListObject, IAngleMeasurand
    {
        public AngularObject(PointF vertex, PointF a, PointF b) : base("Angle", a, vertex, b)
        { }
        public AngularObject() : base("Angle")
        { }

        /// <summary>
        /// The angle between the arms in degrees, 0..180.
        /// </summary>
        public float Angle
        {
            get
            {
                if (_vertices == null) return 0;
                float d = Math.Abs(getAngle(_vertices[1], _vertices[0]) - getAngle(_vertices[1], _vertices[2]));
                return Measurement.Round(d > 180 ? 360 - d : d);
            }
        }

        public override string ToString()
        {
            return "Angle: " + Angle + "°";
        }
    }

    /// <summary>
    /// A hardness indentation: a rhombus around the clicked point whose two diagonals are measured.
    /// </summary>
    public class HardnessMeasureObject : VerexListObject, IHardnessMeasurandX, IHardnessMeasurandY
    {
        public HardnessMeasureObject(PointF p) : base("Hardness", Rhombus(p))
        { }
        public HardnessMeasureObject() : base("Hardness")
        { }

        private static PointF[] Rhombus(PointF p)
        {
            float r = Math.Max(8f, Measurement.DataSize.Width / 20f);
            return new PointF[] { new PointF(p.X - r, p.Y), new PointF(p.X, p.Y - r), new PointF(p.X + r, p.Y), new PointF(p.X, p.Y + r) };
        }

        protected override void Create(List<PointF> vertices)
        {
            base.Create(vertices);
            AutoClose = true;
        }

        /// <summary>
        /// The horizontal diagonal in the configured unit.
        /// </summary>
        public float X
        {
            get { return _vertices == null ? 0 : Measurement.Round(getDistance(_vertices[0], _vertices[2]) / Measurement.Dpi); }
        }

        /// <summary>
        /// The vertical diagonal in the configured unit.
        /// </summary>
        public float Y
        {
            get { return _vertices == null ? 0 : Measurement.Round(getDistance(_vertices[1], _vertices[3]) / Measurement.Dpi); }
        }

        public override void RenderOverlay(IRenderer renderer)
        {
            base.RenderOverlay(renderer);
            renderer.Color = CurrentLineColor;
            renderer.DrawLine(Measurement.RenderPointFromDataPoint(_vertices[0]), Measurement.RenderPointFromDataPoint(_vertices[2]));
            renderer.DrawLine(Measurement.RenderPointFromDataPoint(_vertices[1]), Measurement.RenderPointFromDataPoint(_vertices[3]));
        }

        public override string ToString()
        {
            string suffix = Measurement.Config.SelectedConfiguration.Unit.ToFriendlyString();
            return "D1: " + X + " " + suffix + "\nD2: " + Y + " " + suffix;
        }
    }
}
