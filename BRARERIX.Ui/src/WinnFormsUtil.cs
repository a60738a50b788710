using System.Windows.Forms;
using Util;

namespace BRARERIX.Ui
{
    /// <summary>
    /// Screen scaling and drawing holds shared by the UI. DpiScaling is the screen's DPI over 96
    /// (1 until Init has read it from a control).
    /// </summary>
    public static class WinnFormsUtil
    {
        public static float DpiScaling { get; private set; } = 1.0f;

        public static void Init(Control control)
        {
            using (var g = control.CreateGraphics())
                DpiScaling = g.DpiX / 96f;
        }

        /// <summary>Holds layout and repaint of control (Util's drawing hold); a null control (no parent yet) is ignored.</summary>
        public static void SuspendDrawing(Control control)
        {
            control.SuspendDrawing();
        }

        public static void ResumeDrawing(Control control)
        {
            control.ResumeDrawing();
        }
    }
}
