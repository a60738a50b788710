// Stand-in for the DevComponents DotNetBar ribbon library: the global renderer and its colour table
// (the entries the theme classes set; the ribbon reads the tab text colours).
using System.Collections.Generic;
using System.Drawing;

namespace DevComponents.DotNetBar.Rendering
{
    public abstract class BaseRenderer
    {
    }

    public static class GlobalManager
    {
        public static BaseRenderer Renderer { get; set; } = new Office2007Renderer();
    }

    public class Office2007Renderer : BaseRenderer
    {
        public Office2007ColorTable ColorTable { get; set; } = new Office2007ColorTable();
    }

    public class Office2007ColorTable
    {
        public Office2007SystemButtonColorTable SystemButton { get; } = new Office2007SystemButtonColorTable();
        public Office2007SystemButtonColorTable SystemButtonClose { get; } = new Office2007SystemButtonColorTable();
        public Office2007FormColorTable Form { get; } = new Office2007FormColorTable();
        public List<RibbonTabItemColorTable> RibbonTabItemColors { get; } = new List<RibbonTabItemColorTable> { new RibbonTabItemColorTable() };
    }

    public class Office2007SystemButtonColorTable
    {
        public Office2007SystemButtonStateColorTable Default { get; } = new Office2007SystemButtonStateColorTable();
    }

    public class Office2007SystemButtonStateColorTable
    {
        public LinearGradientColorTable Foreground { get; } = new LinearGradientColorTable();
    }

    public class LinearGradientColorTable
    {
        public Color Start { get; set; } = SystemColors.ControlText;
    }

    public class Office2007FormColorTable
    {
        public Office2007FormStateColorTable Active { get; } = new Office2007FormStateColorTable();
        public Office2007FormStateColorTable Inactive { get; } = new Office2007FormStateColorTable();
    }

    public class Office2007FormStateColorTable
    {
        public Color CaptionText { get; set; } = SystemColors.ActiveCaptionText;
    }

    public class RibbonTabItemColorTable
    {
        public RibbonTabItemStateColorTable Default { get; } = new RibbonTabItemStateColorTable();
        public RibbonTabItemStateColorTable MouseOver { get; } = new RibbonTabItemStateColorTable();
        public RibbonTabItemStateColorTable Selected { get; } = new RibbonTabItemStateColorTable();
        public RibbonTabItemStateColorTable SelectedMouseOver { get; } = new RibbonTabItemStateColorTable();
    }

    public class RibbonTabItemStateColorTable
    {
        public Color Text { get; set; } = SystemColors.ControlText;
    }
}
