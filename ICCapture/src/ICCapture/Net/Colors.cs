/*
 * Provides four interchangeable color schemes, each implementing ApplcationColors with a white
 * canvas, its own base color and its own status bar label color. UpdateColorTable edits the color
 * table of the global DotNetBar renderer and then applies that table to the given form. Every
 * scheme writes the same table entries, so when several are used, the one called last decides the
 * caption, system button and ribbon tab text colors. Within the method, all edits must come before
 * ApplyOffice2007ColorTable so they are part of what is applied.
 */
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Rendering;

namespace ICCapture.Net
{
    /// <summary>
    /// Uses white for caption, system button and unselected tab text, 0xC4 gray for hovered tabs,
    /// and 0x20 near-black for selected tabs whether hovered or not.
    /// </summary>
    public class PLMeasureApplicationColors : ApplcationColors
    {
        public System.Drawing.Color CanvasColor
        {
            get
            {
                // Every scheme returns this same white canvas; only BaseColor, StatusBarLabelColor
                // and the text colors differ between them.
                return System.Drawing.Color.White;
            }
        }

        public System.Drawing.Color BaseColor
        {
            get
            {
                // The three-argument FromArgb sets alpha to 255, so this and every other color in
                // this file is fully opaque.
                return System.Drawing.Color.FromArgb(0x0D, 0x47, 0x8A);
            }
        }

        public System.Drawing.Color StatusBarLabelColor
        {
            get
            {
                // Same white as the caption and unselected tab text set in UpdateColorTable, so
                // status bar labels match the title bar.
                return System.Drawing.Color.FromArgb(0xff, 0xff, 0xff);
            }
        }

        public void UpdateColorTable(RibbonForm form)
        {
            // The cast throws InvalidCastException if the global renderer is not an
            // Office2007Renderer, so that renderer must be installed before any scheme's
            // UpdateColorTable runs.
            Office2007ColorTable ct = ((Office2007Renderer)DevComponents.DotNetBar.Rendering.GlobalManager.Renderer).ColorTable;
            ct.SystemButton.Default.Foreground.Start = System.Drawing.Color.FromArgb(0xFF, 0xFF, 0xFF);
            ct.SystemButtonClose.Default.Foreground.Start = System.Drawing.Color.FromArgb(0xFF, 0xFF, 0xFF);
            ct.Form.Active.CaptionText = System.Drawing.Color.FromArgb(0xFF, 0xFF, 0xFF);
            ct.Form.Inactive.CaptionText = System.Drawing.Color.FromArgb(0xFF, 0xFF, 0xFF);

            // Every tab color entry gets the same four text colors; if RibbonTabItemColors is
            // empty the loop does nothing and only caption and button colors change.
            for (int i = 0; i < ct.RibbonTabItemColors.Count; i++)
            {
                ct.RibbonTabItemColors[i].Default.Text = System.Drawing.Color.FromArgb(0xFF, 0xFF, 0xFF);
                ct.RibbonTabItemColors[i].MouseOver.Text = System.Drawing.Color.FromArgb(0xc4, 0xc4, 0xc4);
                ct.RibbonTabItemColors[i].Selected.Text = System.Drawing.Color.FromArgb(0x20, 0x20, 0x20);
                ct.RibbonTabItemColors[i].SelectedMouseOver.Text = System.Drawing.Color.FromArgb(0x20, 0x20, 0x20);
            }

            // Must follow the edits above so that they are included when the table is applied to
            // the form.
            DevComponents.DotNetBar.RibbonPredefinedColorSchemes.ApplyOffice2007ColorTable(form);
        }
    }

    /// <summary>
    /// Unlike the other schemes, all text here is 0x40 dark gray, matching StatusBarLabelColor, and
    /// hovered tabs darken to 0x20 instead of lightening.
    /// </summary>
    public class BellerioApplicationColors : ApplcationColors
    {
        public System.Drawing.Color CanvasColor
        {
            get
            {
                return System.Drawing.Color.White;
            }
        }

        public System.Drawing.Color BaseColor
        {
            get
            {
                return System.Drawing.Color.FromArgb(0xFF, 0xd4, 0x0c);
            }
        }

        public System.Drawing.Color StatusBarLabelColor
        {
            get
            {
                // Same 0x40 gray that UpdateColorTable uses for captions, buttons and tab text in
                // this scheme.
                return System.Drawing.Color.FromArgb(0x40, 0x40, 0x40);
            }
        }

        public void UpdateColorTable(RibbonForm form)
        {
            Office2007ColorTable ct = ((Office2007Renderer)DevComponents.DotNetBar.Rendering.GlobalManager.Renderer).ColorTable;
            ct.SystemButton.Default.Foreground.Start = System.Drawing.Color.FromArgb(0x40, 0x40, 0x40);
            ct.SystemButtonClose.Default.Foreground.Start = System.Drawing.Color.FromArgb(0x40, 0x40, 0x40);
            ct.Form.Active.CaptionText = System.Drawing.Color.FromArgb(0x40, 0x40, 0x40);
            ct.Form.Inactive.CaptionText = System.Drawing.Color.FromArgb(0x40, 0x40, 0x40);

            for (int i = 0; i < ct.RibbonTabItemColors.Count; i++)
            {
                ct.RibbonTabItemColors[i].Default.Text = System.Drawing.Color.FromArgb(0x40, 0x40, 0x40);
                ct.RibbonTabItemColors[i].MouseOver.Text = System.Drawing.Color.FromArgb(0x20, 0x20, 0x20);
                ct.RibbonTabItemColors[i].Selected.Text = System.Drawing.Color.FromArgb(0x40, 0x40, 0x40);
                ct.RibbonTabItemColors[i].SelectedMouseOver.Text = System.Drawing.Color.FromArgb(0x20, 0x20, 0x20);
            }

            DevComponents.DotNetBar.RibbonPredefinedColorSchemes.ApplyOffice2007ColorTable(form);
        }
    }

    /// <summary>
    /// Same text colors as the first scheme except that selected, non-hovered tabs use 0x40 gray
    /// instead of 0x20.
    /// </summary>
    public class GARVOTIXColors : ApplcationColors
    {
        public System.Drawing.Color CanvasColor
        {
            get
            {
                return System.Drawing.Color.White;
            }
        }

        public System.Drawing.Color BaseColor
        {
            get
            {
                return System.Drawing.Color.FromArgb(0xFF, 0x0, 0x0);
            }
        }

        public System.Drawing.Color StatusBarLabelColor
        {
            get
            {
                return System.Drawing.Color.FromArgb(0xff, 0xff, 0xff);
            }
        }

        public void UpdateColorTable(RibbonForm form)
        {
            Office2007ColorTable ct = ((Office2007Renderer)DevComponents.DotNetBar.Rendering.GlobalManager.Renderer).ColorTable;
            ct.SystemButton.Default.Foreground.Start = System.Drawing.Color.FromArgb(0xFF, 0xFF, 0xFF);
            ct.SystemButtonClose.Default.Foreground.Start = System.Drawing.Color.FromArgb(0xFF, 0xFF, 0xFF);
            ct.Form.Active.CaptionText = System.Drawing.Color.FromArgb(0xFF, 0xFF, 0xFF);
            ct.Form.Inactive.CaptionText = System.Drawing.Color.FromArgb(0xFF, 0xFF, 0xFF);

            for (int i = 0; i < ct.RibbonTabItemColors.Count; i++)
            {
                ct.RibbonTabItemColors[i].Default.Text = System.Drawing.Color.FromArgb(0xFF, 0xFF, 0xFF);
                ct.RibbonTabItemColors[i].MouseOver.Text = System.Drawing.Color.FromArgb(0xc4, 0xc4, 0xc4);
                ct.RibbonTabItemColors[i].Selected.Text = System.Drawing.Color.FromArgb(0x40, 0x40, 0x40);
                ct.RibbonTabItemColors[i].SelectedMouseOver.Text = System.Drawing.Color.FromArgb(0x20, 0x20, 0x20);
            }

            DevComponents.DotNetBar.RibbonPredefinedColorSchemes.ApplyOffice2007ColorTable(form);
        }
    }

    /// <summary>
    /// Only scheme whose inactive caption differs from the active one: inactive captions and
    /// hovered tabs use 0xE4 light gray, selected tabs use 0x20, and selected hovered tabs use
    /// 0x40.
    /// </summary>
    public class ZalnevikApplicationColors : ApplcationColors
    {
        public System.Drawing.Color CanvasColor
        {
            get
            {
                return System.Drawing.Color.White;
            }
        }

        public System.Drawing.Color BaseColor
        {
            get
            {
                return System.Drawing.Color.FromArgb(0x00, 0x3e, 0x65);
            }
        }

        public System.Drawing.Color StatusBarLabelColor
        {
            get
            {
                return System.Drawing.Color.FromArgb(0xff, 0xff, 0xff);
            }
        }

        public void UpdateColorTable(RibbonForm form)
        {
            Office2007ColorTable ct = ((Office2007Renderer)DevComponents.DotNetBar.Rendering.GlobalManager.Renderer).ColorTable;
            ct.SystemButton.Default.Foreground.Start = System.Drawing.Color.White;
            ct.SystemButtonClose.Default.Foreground.Start = System.Drawing.Color.White;
            ct.Form.Active.CaptionText = System.Drawing.Color.White;
            ct.Form.Inactive.CaptionText = System.Drawing.Color.FromArgb(0xe4, 0xe4, 0xe4);

            for (int i = 0; i < ct.RibbonTabItemColors.Count; i++)
            {
                ct.RibbonTabItemColors[i].Default.Text = System.Drawing.Color.White;
                ct.RibbonTabItemColors[i].MouseOver.Text = System.Drawing.Color.FromArgb(0xe4, 0xe4, 0xe4);
                ct.RibbonTabItemColors[i].Selected.Text = System.Drawing.Color.FromArgb(0x20, 0x20, 0x20);
                ct.RibbonTabItemColors[i].SelectedMouseOver.Text = System.Drawing.Color.FromArgb(0x40, 0x40, 0x40);
            }

            DevComponents.DotNetBar.RibbonPredefinedColorSchemes.ApplyOffice2007ColorTable(form);
        }
    }
}
