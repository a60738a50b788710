/*
 * Stacks accordion pages vertically in a user control and fills the space left below them with a
 * filler panel. Pages enter through the Pages collection, whose ItemAdded and ItemRemoved events
 * attach or detach each page as a child control. Adding a page runs UpdateLayout, which
 * repositions every page from the top. Pages also call back into UpdateLayout when they expand or
 * collapse, so the collection must give each page this control as its Owner before the page is
 * toggled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BRARERIX.Ui.Controls;

namespace BRARERIX.Ui
{

    public class AccordionControl : UserControl, IAccordionControl
    {
        #region eventHlers

        public event EventHandler BeginExpand;

        public event EventHandler BeginCollapse;

        public event EventHandler EndExpand;

        public event EventHandler EndCollapse;

        /// <summary>
        /// UpdateLayout raises this before every restack, so it fires on collapses as well as
        /// expansions.
        /// </summary>
        public void OnBeginExpand()
        {
            if (BeginExpand != null)
            {
                BeginExpand(this, EventArgs.Empty);
            };
        }

        public void OnBeginCollapse()
        {
            if (BeginCollapse != null)
            {
                BeginCollapse(this, EventArgs.Empty);
            };
        }

        public void OnEndExpand()
        {
            if (EndExpand != null)
            {
                EndExpand(this, EventArgs.Empty);
            };
        }

        public void OnEndCollapse()
        {
            if (EndCollapse != null)
            {
                EndCollapse(this, EventArgs.Empty);
            };
        }

        #endregion eventHlers

        public AccordionPageCollection Pages { get; private set; }

        public Appearance_ Appearance { get; private set; }


        private Panel _bottomPanel;

        private IContainer components;


        public void SuspendDrawing()
        {
            WinnFormsUtil.SuspendDrawing(this);
        }

        public void ResumeDrawing()
        {
            WinnFormsUtil.ResumeDrawing(this);
        }

        /// <summary>
        /// Builds a new list on each read, so adds or removes made later in Pages do not change a
        /// sequence already handed out.
        /// </summary>
        public IEnumerable<IAccordionPage> PageList
        {
            get
            {
                return Pages.OfType<IAccordionPage>().ToList();
            }
        }

        public void AddPage(IAccordionPage page)
        {
            this.Pages.Add(page);
        }

        public void ClearPages()
        {
            this.Pages.Clear();
        }

        public AccordionControl()
        {
            InitializeComponent();
            this.Appearance = new Appearance_();
            // Created before Pages so the filler exists by the time the first added page triggers
            // UpdateLayout.
            _bottomPanel = new Panel();
            _bottomPanel.Parent = this;
            _bottomPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            _bottomPanel.BackColor = SystemColors.ControlLightLight;

            this.Pages = new AccordionPageCollection(this);
            // Subscribed right after the collection is built so that every page added through
            // Pages gets parented and laid out.
            this.Pages.ItemAdded += Pages_ItemAdded;
            this.Pages.ItemRemoved += Pages_ItemRemoved;

            // All painting goes through WM_PAINT into an off-screen buffer, which cuts flicker
            // when many pages move at once.
            this.SetStyle(ControlStyles.UserPaint |
                         ControlStyles.AllPaintingInWmPaint |
                         ControlStyles.OptimizedDoubleBuffer|
                         ControlStyles.CacheText,
                            true);
            this.DoubleBuffered = true;
        }

        private void Pages_ItemRemoved(object sender, AccordionPageCollectionEventArgs e)
        {
            this.Controls.Remove(e.Item as AccordionPage);
        }

        private void Pages_ItemAdded(object sender, AccordionPageCollectionEventArgs e)
        {
            (e.Item as AccordionPage).Parent = this;
            // The page was made a child above, so the restack can position it together with the
            // others.
            this.UpdateLayout();
        }

        public void UpdateLayout()
        {
            // Starting at minus the scroll offset shifts all pages up by the scrolled amount; with
            // scroll 0 and page heights 120 and 30, pages sit at 0 and 121 and top ends at 152.
            var top = -VerticalScroll.Value;
            this.SuspendLayout();
            WinnFormsUtil.SuspendDrawing(this.Parent);

            OnBeginExpand();
            foreach (AccordionPage p in this.Pages)
            {
                p.SuspendLayout();
                p.Parent = this;
                p.Location = new Point(0,top);
                // Width follows the control's client width while each page keeps the height it set
                // for its expanded or collapsed state.
                p.Size = new Size(this.ClientRectangle.Width, p.Height);
                top += p.Size.Height + 1;
                p.ResumeLayout();
                p.Invalidate();
            };
            // The 1-pixel gaps left between pages show the ControlDark background as separator
            // lines; when the last page is expanded its trailing gap is closed so the filler meets
            // its content, e.g. top 152 becomes 151.
            if (this.Pages.Count > 0 && this.Pages[this.Pages.Count -1].IsExpanded)
            {
                top = top - 1;
            }

            this._bottomPanel.Size = new Size(ClientRectangle.Width, 1);
            this._bottomPanel.Location = new Point(0, top);
          
            // The filler runs from the end of the last page to the bottom edge, e.g. Height 437
            // and top 151 give 286.
            this._bottomPanel.Size = new Size(ClientRectangle.Width, Height - top);

            OnEndExpand();
            WinnFormsUtil.ResumeDrawing(this.Parent);
            this.ResumeLayout();
            this.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();            
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.ControlDark;
            Name = "AccordionControl";
            Size = new Size(357, 437);            
            ResumeLayout(false);
        }

        /// <summary>
        /// Explicit interface member, so the collection can request a repaint through
        /// IAccordionControl.
        /// </summary>
        void IAccordionControl.Invalidate()
        {
            Invalidate();
        }
    }
}
