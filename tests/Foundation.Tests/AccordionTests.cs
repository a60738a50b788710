using System.Drawing;
using System.Windows.Forms;
using BRARERIX.Ui;
using BRARERIX.Ui.Controls;
using Xunit;

namespace Foundation.Tests
{
    public class AccordionTests
    {
        [Fact]
        public void PagesStackCollapseAndExpand()
        {
            using (var form = new Form { ClientSize = new Size(320, 400) })
            {
                var accordion = new AccordionControl { Dock = DockStyle.Fill };
                form.Controls.Add(accordion);
                var p1 = new AccordionPage(true) { Text = "Exposure" };
                var p2 = new AccordionPage(true) { Text = "Gain" };
                accordion.Pages.Add(p1);
                accordion.Pages.Add(p2);
                form.Show();

                Assert.Same(accordion, p1.Parent);
                Assert.Equal(0, p1.Top);
                Assert.Equal(p1.HeaderHeight + p1.ContentHeight + 1, p2.Top);
                Assert.Equal(accordion.ClientRectangle.Width, p2.Width);

                p1.Collapse();
                Assert.False(p1.IsExpanded);
                Assert.Equal(p1.HeaderHeight, p1.Height);
                Assert.Equal(p1.HeaderHeight + 1, p2.Top);

                p1.Expand();
                Assert.True(p1.IsExpanded);
                Assert.Equal(p1.HeaderHeight + p1.ContentHeight + 1, p2.Top);
            }
        }
    
        [Fact]
        public void ValueViewsReportChangesAndKeepRange()
        {
            var abs = new AbsoluteValueControlExposureCtrl { DimFunction = AbsDimFunction.Logarithmic, Minimum = 0.001, Maximum = 1 };
            int changes = 0;
            abs.ValueChanged += (s, e) => changes++;
            var slider = (TrackBar)abs.Controls[0];
            slider.Value = slider.Maximum / 2;
            Assert.Equal(1, changes);
            Assert.Equal(System.Math.Sqrt(0.001), ((AbsoluteValueView)abs).Value, 6);
            Assert.Equal("1/32", abs.Controls[1].Text);
            abs.Value = 5;
            Assert.Equal(1.0, abs.Value);

            var range = new RangeCtrl { Minimum = 0, Maximum = 255 };
            RangeValueView view = range;
            view.Value = 300;
            Assert.Equal(255, view.Value);
        }
    }
}
