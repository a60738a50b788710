/*
 * Exposes three colors and a method that applies a color table to a RibbonForm.
 */
using System.Drawing;
using DevComponents.DotNetBar;

namespace ICCapture.Net
{
    interface ApplcationColors
    {
        Color CanvasColor { get; }
        Color BaseColor { get; }
        Color StatusBarLabelColor { get; }
        void UpdateColorTable(RibbonForm form);
    }
}
