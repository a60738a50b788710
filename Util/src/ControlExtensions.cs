using System.Windows.Forms;

namespace Util
{
    /// <summary>
    /// Holds a control's layout (and so its re-flow and repaint) while it is filled; ResumeDrawing
    /// lays it out once and repaints it with its children. Calls nest.
    /// </summary>
    public static class ControlExtensions
    {
        public static void SuspendDrawing(this Control control)
        {
            if (control != null)
                control.SuspendLayout();
        }

        public static void ResumeDrawing(this Control control)
        {
            if (control == null)
                return;
            control.ResumeLayout(true);
            control.Invalidate(true);
        }
    }
}
