/*
 * Shows an AccordionControl with two pages in a real form and checks the layout. Pages stack from
 * the top with a 1 px gap and take the full client width. Collapse shrinks a page to its header
 * and pulls the next page up; Expand undoes this.
 */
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
                // p2 starts one pixel below p1's header plus content.
                Assert.Equal(p1.HeaderHeight + p1.ContentHeight + 1, p2.Top);
                Assert.Equal(accordion.ClientRectangle.Width, p2.Width);

                p1.Collapse();
                Assert.False(p1.IsExpanded);
                Assert.Equal(p1.HeaderHeight, p1.Height);
                // Collapsed, p1 is header only and p2 moves up to just below it.
                Assert.Equal(p1.HeaderHeight + 1, p2.Top);

                p1.Expand();
                Assert.True(p1.IsExpanded);
                Assert.Equal(p1.HeaderHeight + p1.ContentHeight + 1, p2.Top);

                // A page put in by Insert, as the property dialog does, collapses like an added one.
                var p3 = new AccordionPage(true) { Text = "White Balance" };
                // Index 1 puts p3 between p1 and p2.
                accordion.Pages.Insert(1, p3);
                p3.Collapse();
                Assert.Equal(p3.HeaderHeight, p3.Height);
            }
        }
    
    }
}
