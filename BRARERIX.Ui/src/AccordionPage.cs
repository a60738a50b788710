/*
 * A collapsible panel with an optional clickable header strip, made of an arrow image and a
 * caption, above a content panel that callers fill through Content. Clicking the arrow or the
 * header toggles Collapse and Expand. These resize the page to header-only or header-plus-content
 * height and then ask the Owner to lay out all pages again. Owner must be set, and must be an
 * AccordionControl, before any toggle or UpdateLayout, because those cast it to read its
 * ClientRectangle. The two arrow bitmaps are static and shared by every page.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BRARERIX.Ui.Controls;
using System.Drawing;
namespace BRARERIX.Ui
{
    public class AccordionPage : Panel, IAccordionPage
    {

        /// <summary>
        /// Win32 interop: WM_SETREDRAW with wParam false stops the window from repainting, and true
        /// turns repainting back on.
        /// </summary>
        public static class NativeMethods
        {
            public const int WM_SETREDRAW = 0x000B;

            [DllImport("user32.dll", EntryPoint = "SendMessage")]
            public static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

            [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
            public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

            public static int WS_EX_COMPOSITED = 0x02000000;

        }

        /// <summary>
        /// Reading Handle creates the window handle if it does not exist yet; pair each call with
        /// ResumeDrawing.
        /// </summary>
        public void SuspendDrawing()
        {
            NativeMethods.SendMessage(this.Handle, NativeMethods.WM_SETREDRAW, false, 0);
        }

        /// <summary>
        /// Turning redraw back on does not repaint by itself, so an Invalidate is needed afterwards
        /// to show changes made while it was off.
        /// </summary>
        public void ResumeDrawing()
        {
            NativeMethods.SendMessage(this.Handle, NativeMethods.WM_SETREDRAW, true, 0);
        }


        #region eventHlers

        public event EventHandler ExpandEvent;

        public event EventHandler CollapseEvent;

        protected void OnExpandEvent()
        {
            if (ExpandEvent != null)
            {
                ExpandEvent(this, EventArgs.Empty);
            };
        }

        protected void OnCollapseEvent()
        {
            if (CollapseEvent != null)
            {
                CollapseEvent(this, EventArgs.Empty);
            };
        }

        #endregion eventHlers

        /// <summary>
        /// Both fields must be set before Initialize, because it reads them to size the header and
        /// decide whether an arrow is shown.
        /// </summary>
        public AccordionPage(bool showHeader, bool expandable = true)
        {
            _showHeader = showHeader;
            this.Expandable = expandable;
            Initialize();
        }

        public AccordionPage()
        {
            _showHeader = true;
            Expandable = true;
            Initialize();
        }

        public bool Expandable { get; set; }

        private Label _headerText;

        private Panel _header;

        private Panel _content;

        public IAccordionControl Owner { get; set; }

        public int HeaderHeight { get; set; }
        public int ContentHeight { get; set; }

        public Panel Content
        {
            get
            {
                return _content;
            }
        }

        public bool IsExpanded { get { return _isExpanded; } }
        /// <summary>
        /// Starts true to match the initial header-plus-content size set in Initialize.
        /// </summary>
        private bool _isExpanded = true;

        private PictureBox _pictureBox;

        private bool _showHeader;

        /// <summary>
        /// Filled by the first page constructed and reused by all later pages.
        /// </summary>
        private static Bitmap ExpandImage = null;
        private static Bitmap CollapseImage = null;

        private void Initialize()
        {
            if (ExpandImage == null)
            {
                // Bitmap(Type, string) loads an embedded manifest resource whose name is resolved
                // against the namespace of the runtime type.
                ExpandImage = new Bitmap(this.GetType(), "images.expand.png");
            }
            if (CollapseImage == null)
            {
                CollapseImage = new Bitmap(this.GetType(), "images.collapse.png");
            }
            // Scaled for DPI, e.g. a factor of 1.5 gives a 45-pixel header and 135-pixel content;
            // without a header the height is 0, so the content starts at the top.
            this.HeaderHeight = _showHeader ? (int)(30 * WinnFormsUtil.DpiScaling) : 0;
            this.ContentHeight = (int)(90 * WinnFormsUtil.DpiScaling);
            // A width of 300 is provisional; AccordionControl.UpdateLayout stretches the page to
            // the control's client width.
            this.Size = new Size(300, HeaderHeight + ContentHeight);
            this.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            _header = new Panel();
            _header.Parent = this;
            _header.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _header.Location = new Point(0, 0);
            _header.Size = new Size(this.Width, HeaderHeight);
            _header.BackColor = SystemColors.ControlLight;
            _header.BorderStyle = BorderStyle.None;
            _content = new Panel();
            _content.Parent = this;
            _content.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            _content.Location = new Point(0, HeaderHeight);
            _content.Size = new Size(this.Width, ContentHeight);
            _content.BackColor = SystemColors.ControlLightLight;
            _content.BorderStyle = BorderStyle.None;

            _pictureBox = new PictureBox();
            _pictureBox.Parent = _header;
            _pictureBox.BackColor = Color.Transparent;
            // Non-expandable pages get no arrow image.
            if (Expandable)
            {
                _pictureBox.BackgroundImage = CollapseImage;
            }
            _pictureBox.BackgroundImageLayout = ImageLayout.Center;
            _pictureBox.Location = new Point(0, 0);
            _pictureBox.Size = new Size(26, HeaderHeight);
            _pictureBox.TabIndex = 2;
            _pictureBox.TabStop = false;

            _headerText = new Label();
            _headerText.Parent = _header;
            _headerText.Font = Appearance_.Instance.HeaderTextFont;
            // An offset of 26 matches the arrow box width so the caption sits right of the arrow;
            // without an arrow the caption gets a 6-pixel margin.
            _headerText.Location = new Point(Expandable ? 26 : 6, 0);
            _headerText.Size = new Size((_header.Width) - 26, HeaderHeight);
            _content.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _headerText.TabIndex = 1;
            _headerText.Text = "Exposure";
            _headerText.TextAlign = ContentAlignment.MiddleLeft;
            _headerText.Visible = _showHeader;
            _pictureBox.Visible = this.Expandable && _showHeader;

            // The arrow is always wired but is hidden when there is no header; header and caption
            // clicks are wired only when a header is shown, so headerless pages cannot be toggled
            // by mouse.
            _pictureBox.MouseDown += AccordionPage_MouseClick;
            if (_showHeader)
            {
                _header.MouseDown += AccordionPage_MouseClick;
                _headerText.MouseDown += AccordionPage_MouseClick;
            }

        }

        /// <summary>
        /// Runs on MouseDown rather than on a full click, and does nothing for non-expandable
        /// pages.
        /// </summary>
        private void AccordionPage_MouseClick(object sender, MouseEventArgs e)
        {
            if (Expandable)
            {
                if (_isExpanded)
                {
                    Collapse();
                }
                else
                {
                    Expand();
                }

            }
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                // Mirrors the caption into the header label; both constructors run Initialize
                // first, so the label exists.
                _headerText.Text = value;
            }
        }

        public void ClearContent()
        {
            Content.Controls.Clear();
        }

        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                _headerText.Font = value;
            }
        }

        /// <summary>
        /// Hides and repaints the content before shrinking, swaps the arrow to the expand image,
        /// then has the owner move the following pages up.
        /// </summary>
        public void Collapse()
        {
            _isExpanded = false;
            Content.Visible = false;
            this.Invalidate();
            this.Update();
            var rectangle = ((AccordionControl)Owner).ClientRectangle;
            // Header-only height, which is 0 for a headerless page.
            this.Size = new Size(rectangle.Width, HeaderHeight);
            _pictureBox.BackgroundImage = ExpandImage;
            _pictureBox.Refresh();
            Owner.UpdateLayout();
        }

        public void Expand()
        {
            _isExpanded = true;
            Content.Visible = true;
            this.Invalidate();
            this.Update();
            var rectangle = ((AccordionControl)Owner).ClientRectangle;
            this.Size = new Size(rectangle.Width, HeaderHeight + ContentHeight);
            _pictureBox.BackgroundImage = CollapseImage;
            _pictureBox.Refresh();
            Owner.UpdateLayout();

        }

        /// <summary>
        /// Sets the full header-plus-content height whatever the current expanded state, with the
        /// width taken from the owner.
        /// </summary>
        public void UpdateLayout()
        {
            var rectangle = ((AccordionControl)Owner).ClientRectangle;
            this.Size = new Size(rectangle.Width, HeaderHeight + ContentHeight);
        }
    }


}
