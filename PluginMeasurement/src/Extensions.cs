using System;
using System.Drawing;
using UnitsNet.Units;

namespace PluginMeasurement
{
    public static class Extensions
    {
        /// <summary>
        /// Euclidean distance between two points, in the units of the points.
        /// </summary>
        public static float Distance(this PointF a, PointF b)
        {
            float dx = b.X - a.X;
            float dy = b.Y - a.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// The unit's abbreviation as shown beside measured values, e.g. "mm" or "µm".
        /// </summary>
        public static string ToFriendlyString(this LengthUnit unit)
        {
            return UnitsNet.Length.GetAbbreviation(unit, (IFormatProvider)null);
        }
    }
}
