using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using PluginInterface;
using Rendering;
using System.Drawing;

namespace PluginMeasurement
{
    // Base class for multipoint objects

    public abstract class VerexListObject : BaseMeasurementObject
    {
        /// <summary>
        /// Vertices scaled to 0..1 of the data size; only filled by StoreRelativeLocation or
        /// ReadXml.
        /// </summary>
        protected List<PointF> _relativeVertices;

        // Added open close option for multi point tools

        // Vertex list with implicit property backing field
        protected List<PointF> _vertices { get; set; }

        // Backing field for the auto close option for multi point objects
        protected bool AutoClose { get; set; }

        public IEnumerable<PointF> Vertices
        {
            // Returns a copy, so callers cannot alter the stored list.
            get { return _vertices.ToList(); }
            private set { _vertices = value.ToList(); }
        }

        /// <summary>
        /// Index of the grabbed vertex, MOVE_ALL when a segment was grabbed, -1 when nothing is
        /// picked.
        /// </summary>
        protected int _pickedIndex = -1;

        protected const float DEG_TO_RAD = (float)(Math.PI / 180.0);
        protected const float RAD_TO_DEG = (float)(180.0 / Math.PI);

        /// <summary>
        /// Constructor with parameter array of points
        /// </summary>
        /// <param name="name">Name of the object to create</param>
        /// <param name="vertices">Parameter array of points</param>
        public VerexListObject(string name, params PointF[] vertices) : base(name)
        {
            // Throws if vertices is null.
            Create(vertices.ToList());
        }

        /// <summary>
        /// Constructor for an object to be picked interactively by the user
        /// </summary>
        /// <param name="name">Name of the object</param>
        public VerexListObject(string name) : base(name)
        {
            // Create a fake empty list
            Create(new List<PointF> { PointF.Empty, PointF.Empty, PointF.Empty });
        }

        /// <summary>
        /// Base create method which sets the annotation location.
        /// </summary>
        /// <param name="vertices">Vertices of the object</param>
        protected virtual void Create(List<PointF> vertices)
        {
            // Reset here; closed subclasses set it again after calling the base.
            AutoClose = false;
            Vertices = vertices;
            // Must come after the vertices are set, since the label is placed relative to the
            // first vertex.
            UpdateAnnotationLocation();
        }

        #region Datamodel and MeasurementsPlugin View transformations
        public override void StoreRelativeLocation(Size s)
        {
            // A zero width or height gives infinite or NaN coordinates.
            _relativeVertices = _vertices.Select(v => new PointF(v.X / s.Width, v.Y / s.Height)).ToList();
        }

        public override void RestoreFromRelativeLocation(Size s)
        {
            // Throws if StoreRelativeLocation or ReadXml has not run first.
            Create(_relativeVertices.Select(v => new PointF(v.X * s.Width, v.Y * s.Height)).ToList());
        }

        public override void RotateRight()
        {
            // Going through Create keeps the label in step with the new vertices; the same holds
            // for the other transforms below.
            Create(_vertices.Select(v => RotateRight(v)).ToList());
        }

        public override void RotateLeft()
        {
            Create(_vertices.Select(v => RotateLeft(v)).ToList());
        }

        public override void FlipVertical()
        {
            Create(_vertices.Select(v => FlipVertical(v)).ToList());
        }

        public override void FlipHorizontal()
        {
            Create(_vertices.Select(v => FlipHorizontal(v)).ToList());
        }
        #endregion

        //Implements IMeasurementObject
        /// <summary>
        /// This method returns nothing cause WriteXML puts everything into the schema
        /// </summary>
        /// <returns>Null</returns>
        public override XmlSchema GetSchema() { return null; }

        //Implements IMeasurementObject
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Identifier", Name);
            writer.WriteElementString("LineColor", LineColor.ToArgb().ToString());
            writer.WriteElementString("EdgeColor", EdgeColor.ToArgb().ToString());
            //Line Width
            writer.WriteElementString("LineWidth", LineWidth.ToString());

            //Annotation
            writer.WriteElementString("BorderColor", Annotation.BorderColor.ToArgb().ToString());
            writer.WriteElementString("BackColor", Annotation.BackColor.ToArgb().ToString());
            writer.WriteElementString("Color", Annotation.Color.ToArgb().ToString());
            writer.WriteElementString("FontName", Annotation.Font.Name.ToString());
            writer.WriteElementString("FontSize", Annotation.Font.Size.ToString());
            // The label position is saved as a fraction of the data size, like the points; e.g. x
            // 200 in a width of 800 is stored as 0.25.
            PointF loc = new PointF((float)Annotation.Location.X / (float)Measurement.DataSize.Width, (float)Annotation.Location.Y / (float)Measurement.DataSize.Height);
            // Points are written as "x/y" using current culture number formatting, so a file must
            // be read under the same culture.
            writer.WriteElementString("Annotation", loc.X + "/" + loc.Y);

            // Stores at the current data size, so the file stays valid when the image is loaded at
            // another resolution.
            StoreRelativeLocation(Measurement.DataSize);
            foreach (PointF p in _relativeVertices)
            {
                writer.WriteElementString("Point", p.X + "/" + p.Y);
            }
        }

        //Implements IMeasurementObject
        public override void ReadXml(XmlReader reader)
        {
            // Elements are read by position and must match the order WriteXml writes them.
            this.Name = reader.ReadElementString();
            this.LineColor = Color.FromArgb(Convert.ToInt32(reader.ReadElementString()));
            this.EdgeColor = Color.FromArgb(Convert.ToInt32(reader.ReadElementString()));
            LineWidth = Convert.ToSingle(reader.ReadElementString());

            //Annotation
            this.Annotation.BorderColor = Color.FromArgb(Convert.ToInt32(reader.ReadElementString()));
            this.Annotation.BackColor = Color.FromArgb(Convert.ToInt32(reader.ReadElementString()));
            this.Annotation.Color = Color.FromArgb(Convert.ToInt32(reader.ReadElementString()));
            string AnnotationFontName = reader.ReadElementString();
            float AnnotationFontSize = Convert.ToSingle(reader.ReadElementString());
            this.Annotation.Font = new Font(AnnotationFontName, AnnotationFontSize);

            _relativeVertices = new List<PointF>();
            PointF AnnotationLocation = PointFFromString(reader.ReadElementString());
            // Every element left after the label is a vertex, so at least one is needed to avoid
            // an empty list.
            while (reader.IsStartElement())
            {
                _relativeVertices.Add(PointFFromString(reader.ReadElementString()));
            }
            RestoreFromRelativeLocation(Measurement.DataSize);
            // Set after the restore, because Create moves the label while rebuilding the vertices.
            Annotation.Location = new Point((int)(AnnotationLocation.X * Measurement.DataSize.Width), (int)(AnnotationLocation.Y * Measurement.DataSize.Height));
            UpdateRelativeAnnotationLocation();
        }

        public override bool checkMouseOver(float x, float y, bool linePick)
        {
            int index = 0;
            // Vertex hits use an 8x8 box in mouse space, so the tolerance is about 4 px at any
            // zoom.
            RectangleF mr = new RectangleF(x - 4, y - 4, 8, 8);
            // Vertices are tested before segments, so a corner grab wins over moving the whole
            // shape.
            foreach (PointF vertex in _vertices)
            {
                PointF vp = Measurement.MousePointFromDataPoint(vertex);
                RectangleF vr = new RectangleF(vp.X - 4, vp.Y - 4, 8, 8);

                if (RectangleF.Intersect(mr, vr) != RectangleF.Empty)
                {
                    _pickedIndex = index;
                    return true;
                }
                index++;
            }

            if (linePick)
            {
                List<PointF> lp = GetLinePoints();
                PointF p = new PointF(x, y);

                for (int i = 0; i < lp.Count - 1; i++)
                {
                    PointF p1 = Measurement.MousePointFromDataPoint(lp[i]);
                    PointF p2 = Measurement.MousePointFromDataPoint(lp[i + 1]);

                    if (PointOnLine(p1, p2, x, y))
                    {
                        _pickedIndex = BaseMeasurementObject.MOVE_ALL;
                        // The offset is stored in data space relative to the first vertex, so a
                        // drag keeps the grab point fixed.
                        p = Measurement.DataPointFromWindowPoint(new PointF(x, y));
                        // WARNING:
                        // Storing an offset based on an API point may not be the best idea, as this point
                        // can be transformed. What should be stored here is a distance along one of the main
                        // axis of the view.
                        Offset = new PointF(p.X - _vertices[0].X, p.Y - _vertices[0].Y);
                        return true;
                    }
                }
            }

            // A miss clears both the pick and the offset.
            _pickedIndex = -1;
            Offset = Point.Empty;
            return false;
        }

        // Returns the points of the line
        public virtual List<PointF> GetLinePoints()
        {
            var list = _vertices.ToList();
            
            // Adds the closing segment so line picking also hits it.
            if (AutoClose)
                list.Add(_vertices[0]);
            return list;
        }

        public override void FixAnnotationLocation()
        {
            base.FixAnnotationLocation();
            UpdateRelativeAnnotationLocation();
        }

        public void UpdateRelativeAnnotationLocation()
        {
            var p = Measurement.DataPointFromWindowPoint(Annotation.Location);
            // Stored relative to the first vertex in data space, so moving or reshaping carries
            // the label along.
            _relativeAnnotationLocation = new Point((int)(p.X - _vertices[0].X), (int)(p.Y - _vertices[0].Y));
        }

        public override void UpdateAnnotationLocation()
        {
            var rp = new PointF(_relativeAnnotationLocation.X + _vertices[0].X, _relativeAnnotationLocation.Y + _vertices[0].Y);
            var wp = Measurement.MousePointFromDataPoint(rp);
            // FixAnnotationLocation then keeps the label inside the view.
            Annotation.Location = wp.Round();
            // in resize methods only _vertices points are transformed and _annotation.Location is only transformed here
            // point must be in border, otherwise annotation can't be moved back into the image
            FixAnnotationLocation();
        }

        public override void Move(float dx, float dy)
        {
            for (int i = 0; i < _vertices.Count; i++)
            {
                // Point is a struct, so each element is replaced rather than changed in place.
                _vertices[i] = new PointF(_vertices[i].X + dx, _vertices[i].Y + dy);    
            }
            
            base.Move(dx, dy);
            UpdateAnnotationLocation();
        }

        public override void Update(PointF p, Point pickOffset)
        {
            // The range check skips MOVE_ALL and -1, leaving those cases to the base class.
            if (_pickedIndex >= 0 && _pickedIndex < _vertices.Count)
            {
                // FixLocation keeps the dragged vertex within allowed bounds.
                _vertices[_pickedIndex] = FixLocation(p);
            }
            // Called after the vertex move so the label keeps its screen position even when vertex
            // 0 moved.
            UpdateRelativeAnnotationLocation();
            base.Update(p, pickOffset);
        }

        /// <summary>
        /// Default variant draws small boxes in the corners
        /// Can be overwritten to fit special needs.
        /// </summary>
        /// <param name="renderer"></param>
        public override void DrawEdges(IRenderer renderer)
        {
            int index = 0;
            foreach (PointF vertex in _vertices)
            {
                PointF rv = Measurement.RenderPointFromDataPoint(vertex);

                // Only the picked vertex of the picked object is highlighted.
                if (Measurement.PickedObject == this)
                {
                    if (_pickedIndex == index)
                    {
                        renderer.Color = this.EdgeOverColor;
                        RenderEdge(renderer, rv);
                    }
                    else
                    {
                        renderer.Color = this.EdgeColor;
                        RenderEdge(renderer, rv);
                    }
                }
                else
                {
                    renderer.Color = this.EdgeColor;
                    RenderEdge(renderer, rv);
                }
                index++;
            }
        }

        public override void RenderOverlay(IRenderer renderer)
        {
            renderer.LineWidth = this.LineWidth;
            // Resets rotation and scaling left by earlier draws, since vertices are already in
            // render space.
            renderer.Rotation = 0;
            renderer.Scaling = new SizeF(1, 1);

            renderer.Color = CurrentLineColor;
            for (int i = 0; i < _vertices.Count - 1; i++)
            {
                PointF rp1 = Measurement.RenderPointFromDataPoint(_vertices[i]);
                PointF rp2 = Measurement.RenderPointFromDataPoint(_vertices[i + 1]);
                renderer.DrawLine(rp1, rp2);
            }
            // Adds the closing edge from the last vertex to the first.
            if (AutoClose)
            {
                PointF p1 = Measurement.RenderPointFromDataPoint(_vertices[_vertices.Count - 1]);
                PointF p2 = Measurement.RenderPointFromDataPoint(_vertices[0]);
                renderer.DrawLine(p1, p2);
            }
            // Move pickpoints into parent object for easier updating and movement, not yet doable for annotations
            DrawEdges(renderer);
        }

        /// <summary>
        /// Calculates angle between line A-B and X-axis based at A
        /// </summary>
        /// <param name="A">start of line</param>
        /// <param name="B">end of line</param>
        /// <returns>rigth angle in 0..360 degrees</returns>
        protected static float getAngle(float dy, float dx)
        {
            // Adding 450 (360 + 90) before the modulo keeps the result in 0..360 and turns zero
            // toward the positive Y axis; dx 1, dy 0 gives 90.
            return
            ((float)Math.Atan2(dy, dx) * RAD_TO_DEG + 450) % 360;
        }

        protected static float getAngle(PointF A, PointF B)
        {
            float xDiff = B.X - A.X;
            return getAngle((B.Y - A.Y), xDiff);
        }


        /// <summary>
        /// Euclidean distance in the units of the input points.
        /// </summary>
        protected static float getDistance(PointF A, PointF B)
        {
            float xDiff = B.X - A.X;
            float yDiff = B.Y - A.Y;

            return (float)Math.Sqrt(xDiff * xDiff + yDiff * yDiff);
        }

        protected static float Cos(float x)
        {
            return (float)Math.Cos(x * DEG_TO_RAD);
        }

        protected static float Sin(float x)
        {
            return (float)Math.Sin(x * DEG_TO_RAD);
        }

        protected static bool linesIntersect(
            float ax, float ay, // start of line A
            float bx, float by, // end of line A
            float cx, float cy, // start of line B
            float dx, float dy, // End of line B
            ref PointF p // output parameter which returns the intersection point.
            )
        {
            // Intersection by parametric form: u is the position along A, v the position along B.
            float distA = (ay - cy) * (dx - cx) - (ax - cx) * (dy - cy);
            float distB = (bx - ax) * (dy - cy) - (by - ay) * (dx - cx);

            // can't divide by zero => lines are parallel
            if (distB == 0)
                return false;

            float distAB = (ay - cy) * (bx - ax) - (ax - cx) * (by - ay);

            float u = distA / distB;
            float v = distAB / distB;

            p.X = ax + u * (bx - ax);
            p.Y = ay + u * (by - ay);

            // Strict bounds mean touching at an endpoint does not count; p is filled even when
            // false is returned.
            return (u > 0 && u < 1) && (v > 0 && v < 1);
        }

        
    }
}
