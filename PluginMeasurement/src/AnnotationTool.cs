/*
 * Builds an annotation object from one dropped point. A null list or any other point count returns
 * null, so no object is created.
 */
using System.Collections.Generic;

using System.Drawing;
using PluginInterface;

namespace PluginMeasurement
{
    public class AnnotationTool : BaseTool
    {
        public override ToolType ToolType { get { return ToolType.Annotation; } }

        public override BaseMeasurementObject CreateObject(List<PointF> _dropPoints)
        {
            if (_dropPoints != null && _dropPoints.Count == 1)
                return Measurement.CreateAnnotationObject(_dropPoints[0]);
            return null;
        }
    }
}
