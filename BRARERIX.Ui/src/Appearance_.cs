/*
 * Bundles default fonts, colors, borders and spacing for accordion tables, headers and content.
 * Every property is a plain settable value, and the constructor fills in the defaults. The static
 * Instance is one shared set, from which AccordionPage takes its header font; it is separate from
 * the set each AccordionControl creates for its own Appearance property.
 */
using System.Drawing;
using System.Windows.Forms;
using static BRARERIX.Ui.AccordionPage;

namespace BRARERIX.Ui
{
    public class Appearance_
    {
        public int TableTopSpace { get; set; }
        public int TableBottomSpace { get; set; }
        public int TableRightSpace { get; set; }
        public int TableLeftSpace { get; set; }
        public int TableRowHeight { get; set; }

        public BorderStyle TableBorderStyle { get; set; }
        public Color TableBorderColor { get; set; }
        public float TableBorderWidth { get; set; }

        public Font HeaderTextFont { get; set; }
        public Color HeaderTextColor { get; set; }
        public ContentAlignment HeaderTextAlignment { get; set; }
        public Color HeaderBackColor { get; set; }
        public BorderStyle HeaderBorderStyle { get; set; }

        public Color ContentBackColor { get; set; }
        public BorderStyle ContentBorderStyle { get; set; }

        public Font ContentTextFont { get; set; }
        public Color ContentTextColor { get; set; }
        public ContentAlignment ContentLabelAlignement { get; set; }

        public int PageSpacing { get; set; }

        public Font ViewTextFont { get; set; }

        public Appearance_()
        {
            // Fonts are given in points with character set 0; headers and content use 9.75 points
            // and views use 8.25.
            ViewTextFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));

            TableTopSpace = 6;
            TableBottomSpace = 16;
            TableRightSpace = 6;
            TableLeftSpace = 5;
            TableRowHeight = 28;
            TableBorderStyle = BorderStyle.None;
            TableBorderColor = SystemColors.ControlLight;
            TableBorderWidth = 1.0f;

            HeaderTextFont = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            HeaderTextColor = Color.Black;
            HeaderTextAlignment = ContentAlignment.MiddleLeft;
            HeaderBackColor = SystemColors.ControlLight;
            HeaderBorderStyle = BorderStyle.None;

            ContentBackColor = SystemColors.ControlLightLight;
            ContentBorderStyle = BorderStyle.None;

            ContentTextFont = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            ContentTextColor = Color.Black;
            ContentLabelAlignement = ContentAlignment.MiddleLeft;
            // Matches the 1-pixel gap AccordionControl.UpdateLayout leaves between pages.
            PageSpacing = 1;
        }

        /// <summary>
        /// Created once when the type is first used; pages copy HeaderTextFont into their label
        /// during Initialize, so changing it here affects only pages built afterwards.
        /// </summary>
        public static Appearance_ Instance = new Appearance_();
    }
}
