/*
 * Groups mutable view settings: a zoom factor, an angle, vertical and horizontal flip flags, and
 * an origin point.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace ICCapture.Net
{
    public class Transform
    {
        public  float Zoomfactor;
        public float Angle;
        public bool VFlip;
        public bool HFlip;
        public PointF Origin;

    }

}
