using System.Drawing;

namespace PluginMeasurement
{
    // This is the interface which declares how the measurement API, or the measurement plugin
    // will transform coordinates. Disregarding certain special treatments, there are three 
    // different domains. 

    // The first domain is the actual data domain. The measurements API will store the points 
    // provided by tools and the loaded annotation file as relative points, with values 
    // ranged between 0 and 1. The API will recalculate the points in this domain
    // using the proper transform from data to mouse, as will be shown later on. 
    // The data domain usually relates
    // to points as given by BRARERIX.Image.

    // The second domain is the mouse domain, it is the current view relating to the data
    // window, as shown on the screen. The point this points translate to is the point
    // as it would be calculated using PointToScreen on System.Drawing.Controls. The
    // calculation of those points are absolute.

    // The last domain is the render domain, this is the domain that has been transformed
    // by the measurement plugin, usually by zooming in or out. Instead of transforming the
    // whole image buffer, the measurement just makes the objects to render between the
    // correct points. Functions used in this domain are usually part of the IRenderer and
    // omit the transform task.

    public interface IViewTransform
    {
        // Transforms a point, usually a mouse event point, to the data point. 
        PointF DataPointFromWindowPoint(PointF p);

        // Transforms a point, this is what usually is used in the API, into a screen space point, usually
        // used when rendering objects, for shapes such as lines etc. that do not have a specific program logic
        // which decides how they are rendered a render domain point is used.
        PointF RenderPointFromDataPoint(PointF p);

        // Transforms a point into a screen space point, but this is mainly used during the overlay rendering,
        // convenience functions such as draw overlay webbing for custom objects with direct point properties
        // use this.
        PointF MousePointFromDataPoint(PointF p);

        // Gets the view rectangle that is currently being rendered in the view.
        Rectangle ViewRectangle();

        /// <summary>
        /// Pixel size of the data domain; relative 0..1 points are multiplied by it to get data
        /// points.
        /// </summary>
        Size DataSize { get; }
    }
}
