/*
 * Declares what every measurement object must support: keeping its location relative to a size,
 * rotating, flipping, mouse hit-testing, dragging and overlay drawing. The small interfaces below
 * expose one measured value each, so callers can query area, length, angle and similar values only
 * from objects that supply them.
 */
using System.Drawing;

using System.Xml.Schema;
using Rendering;

namespace PluginMeasurement
{
    /// <summary>
    /// For detailed explanations, also for the properties, see <see cref="BaseMeasurementObject"/>.
    /// </summary>
    public interface IMeasurementObject
    {
        /// <summary>
        /// VerexListObject divides each vertex by the size to get 0..1 values.
        /// RestoreFromRelativeLocation multiplies them back, so points survive a change of data
        /// size.
        /// </summary>
        void StoreRelativeLocation(Size s);
        void RestoreFromRelativeLocation(Size s);
        void RotateRight();
        void RotateLeft();
        void FlipVertical();
        void FlipHorizontal();
        /// <summary>
        /// When linePick is true, VerexListObject also tests the segments between vertices, not
        /// only the vertex handles.
        /// </summary>
        bool checkMouseOver(float x, float y, bool linePick);
        /// <summary>
        /// In VerexListObject this moves the vertex chosen by the last checkMouseOver to p.
        /// </summary>
        void Update(PointF p, Point pickOffset);
        void Move(float dx, float dy);
        void RenderOverlay(IRenderer renderer);
    }
    public interface IAreaMeasurand
    {
        float Area
        {
            get;
        }
    }
    public interface IPerimeterMeasurand
    {
        float Perimeter
        {
            get;
        }
    }
    public interface IDiameterMeasurand
    {
        float Diameter
        {
            get;
        }
    }
    public interface ILengthMeasurand
    {
        float Length
        {
            get;
        }
    }
    public interface IAngleMeasurand
    {
        float Angle
        {
            get;
        }
    }
    public interface IHardnessMeasurandX
    {
        float X { get; }
    }
    public interface IHardnessMeasurandY
    {
        float Y { get; }
    }
}
