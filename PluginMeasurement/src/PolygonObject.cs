/*
 * Closed polygon built on VerexListObject, with AutoClose drawing and picking an edge back to the
 * first vertex. Area uses the shoelace formula, and Perimeter sums every edge including the
 * closing one. Both are scaled by Measurement.Dpi (squared for area) and rounded, and ToString
 * shows both with the configured unit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Rendering;
using PluginInterface;
using UnitsNet.Units;

namespace PluginMeasurement
{
    public class PolygonObject : VerexListObject, IAreaMeasurand, IPerimeterMeasurand
    {
        public PolygonObject(params PointF[] vertices) : base("Polygon", vertices)
        { }
        public PolygonObject() : base("Polygon")
        { }

        protected override void Create(List<PointF> vertices)
        {
            base.Create(vertices);
            // Set after base.Create because it resets AutoClose to false. Rotate, flip and restore
            // all rebuild through Create, so this keeps the polygon closed.
            AutoClose = true;
        }

        public float Area
        {
            get { return Measurement.Round(GetArea(_vertices)); }
        }

        public float Perimeter
        {
            get
            {
                if (_vertices == null) return 0;
                List<PointF> list = _vertices.ToList();
                // Repeats the first vertex so the loop also counts the closing edge. For the
                // square (0,0),(10,0),(10,10),(0,10) there are four edges, totalling 40 before the
                // Dpi division.
                list.Add(list[0]);

                float p = 0;
                for (int i = 0; i < list.Count - 1; i++)
                {
                    p += list[i].Distance(list[i + 1]);
                }
                return Measurement.Round(p / Measurement.Dpi);
            }
        }

        public override string ToString()
        {
            string suffix = Measurement.Config.SelectedConfiguration.Unit.ToFriendlyString();
            try
            {
                return "Circumference: " + this.Perimeter.ToString() + " " + suffix + "\n"
                    + "Area: " + this.Area.ToString() + " " + suffix + "²";
            }
            catch
            {
                // Fallback when the values cannot be computed, for example an empty vertex list
                // makes list[0] throw.
                return "Circumference: 0 " + suffix + "\nArea: 0 " + suffix + "²";
            }
        }

        
        private static float GetDeterminant(float x1, float y1, float x2, float y2)
        {
            return (x1 * y2) - (x2 * y1);
        }

        private static float GetArea(IList<PointF> vertices)
        {
            if (vertices == null || vertices.Count < 3) return 0;

            // Starts with the closing pair (last, first), then adds each consecutive pair. For the
            // square (0,0),(10,0),(10,10),(0,10), the determinants are 0, 0, 100 and 100, giving a
            // sum of 200.
            float areavalue = GetDeterminant(vertices[vertices.Count - 1].X, vertices[vertices.Count - 1].Y,
                                                  vertices[0].X, vertices[0].Y);
            for (int i = 1; i < vertices.Count; i++)
            {
                areavalue += GetDeterminant(vertices[i - 1].X, vertices[i - 1].Y, vertices[i].X, vertices[i].Y);
            }

            // Halving the determinant sum gives the signed area, 100 in the square example.
            areavalue = areavalue / 2.0f;

            // Abs removes the sign that depends on winding direction. Dividing by Dpi squared
            // scales the area, since area has two length dimensions.
            return Math.Abs(areavalue) / (Measurement.Dpi * Measurement.Dpi);
        }
    }
}
