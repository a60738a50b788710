/*
 * Builds a camera property dialog in which each tree node on the left is a category whose Tag
 * holds an accordion control, and each accordion page holds a table of property controls. Content
 * is not created here: Reset clears the tree and raises LoadItems, and a listener then fills it
 * back in through the Add*Ctrl methods. Those methods find or create the category and page, build
 * the control through PropertyDialogViewBaseUtil, and wire its change event to raise
 * PropertyValueChanged. The shared _ignoreChangedEvents flag, set between BeginUpdate and
 * EndUpdate, silences those events. Search text is sent out through SearchTextChanged, and a
 * "Search" category is removed when the text is too short.
 */
using ImageSource;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BRARERIX.Ui.Controls;


using WinFormsUtil = BRARERIX.Ui.WinnFormsUtil;
using System.Text.RegularExpressions;

namespace PropertyDialogDesign
{
    /// <summary>
    /// Assume the category are pre-loaded. We need to add new category or page if it does not exist
    /// </summary>
    public partial class PropertyDialog2 : Form, PropertyDialogView
    {
        /// <summary>
        /// While true, every control change handler returns early, so values set in code between
        /// BeginUpdate and EndUpdate are not reported back as user edits.
        /// </summary>
        private volatile bool _ignoreChangedEvents;
        /// <summary>
        /// Holds the name of the last category selected that was not "Search", so that removing the
        /// "Search" node can return the user there.
        /// </summary>
        private String _categoryBeforeSearch = String.Empty;

        public event EventHandler<LoadEventArgs> LoadItems;

        public event EventHandler<PropertyChangedEventArgs> PropertyValueChanged;
        public event EventHandler UpdateClicked;
        public event EventHandler SetDefaultValuesClicked;

        public event EventHandler<PropertyChangedEventArgs> DescriptionUpdate;

        /// <summary>
        /// Unscaled width, in pixels, given to property content text. The constructor multiplies it
        /// by the DPI factor, so a scaling of 1.5 gives 270.
        /// </summary>
        private const float leftWidth = 180;

        /// <summary>
        /// Holds the accordion that is currently shown. Selecting another category hides it before
        /// showing the next one, so at most one accordion tracked here is visible.
        /// </summary>
        private Control currentCtrl;
        TreeNode current;
        /// <summary>
        /// Set around the re-selection inside treeView1_AfterSelect so that the nested AfterSelect
        /// it may raise is swallowed instead of being handled twice.
        /// </summary>
        bool skip;
        /// <summary>
        /// These three bitmaps are copies of the toolbar resources and are swapped into btnSearch's
        /// background to give hover and pressed states.
        /// </summary>
        private Bitmap serachImg;
        private Bitmap serachImgOver;
        private Bitmap serachImgDown;

        public PropertyDialog2()
        {
            // Sets the localization resource before any GetLocalized call below, so the button
            // captions are looked up in the right resources.
            Util.LocalizationManager.Resource = ICCapture.Net.Localization.ResourceManager;

            serachImg = new Bitmap(ICCapture.Net.Properties.Resources.toolbar_find);
            serachImgOver = new Bitmap(ICCapture.Net.Properties.Resources.toolbar_find_over);
            serachImgDown = new Bitmap(ICCapture.Net.Properties.Resources.toolbar_find_down);

            InitializeComponent();
            cmdDefault.Text = PropertyDialogController.GetLocalized("Default");
            cmdUpdate.Text = PropertyDialogController.GetLocalized("Update");

            this.btnSearch.MouseEnter += (s, e) => btnSearch.BackgroundImage = serachImgOver;
            this.btnSearch.MouseLeave += (s, e) => btnSearch.BackgroundImage = serachImg;
            this.btnSearch.MouseDown += (s, e) => btnSearch.BackgroundImage = serachImgDown;
            this.btnSearch.MouseUp += (s, e) => btnSearch.BackgroundImage = serachImgOver;

            // Closing the window by user action only hides it, so the same form instance and its
            // built controls can be shown again. Other close reasons, such as application
            // shutdown, are not intercepted.
            this.FormClosing += (s, e) =>
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    this.Visible = false;
                }
            };

            // Scales the designer's 30-pixel row height by the DPI factor, so a factor of 1.25
            // gives rows 37 pixels high after the int cast.
            treeView1.ItemHeight = (int)(30.0f * WinFormsUtil.DpiScaling);

            this.cmdUpdate.FlatAppearance.BorderSize = 0;
            this.cmdUpdate.FlatAppearance.BorderColor = Color.Red;
            PropertyDialogViewBaseUtil.MaxContentTextWidth =  (int)(leftWidth * WinFormsUtil.DpiScaling);
        }

        /// <summary>
        /// Rebuilds all content and then selects the first category. Setting SelectedNode raises
        /// AfterSelect, and that handler shows the category's accordion.
        /// </summary>
        private void PropertyDialog_Load(object sender, EventArgs e)
        {
            Reset();
            treeView1.SelectedNode = treeView1.Nodes[0];
            if (treeView1.SelectedNode != null)
            {
                _categoryBeforeSearch = treeView1.SelectedNode.Name;
            }
        }

        /// <summary>
        /// Must be paired with EndUpdate. Layout stays suspended and change events are ignored
        /// until then.
        /// </summary>
        public void BeginUpdate()
        {
            SuspendLayout();
            _ignoreChangedEvents = true;
        }

        public void EndUpdate()
        {
            _ignoreChangedEvents = false;
            ResumeLayout();
        }

        /// <summary>
        /// Suspends layout for the whole drag-resize, so layout runs once in OnResizeEnd instead of
        /// on every size step.
        /// </summary>
        protected override void OnResizeBegin(EventArgs e)
        {
            SuspendLayout();
            base.OnResizeBegin(e);
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            ResumeLayout();
            base.OnResizeEnd(e);
        }

        #region View Event

        /// <summary>
        /// Only acts when a handler is attached. The args carry placeholder header and description
        /// text, which handlers may overwrite. Whatever values remain after the handlers return are
        /// shown in the description panel.
        /// </summary>
        protected void OnPropertyChanged(Control ctrl, ImageSource.PropertyInterface itf)
        {
            if (this.PropertyValueChanged != null)
            {
                PropertyChangedEventArgs arg = new PropertyChangedEventArgs()
                {
                    Interface = itf,
                    Header = "Header",
                    Description = "Description"
                };

                PropertyValueChanged(ctrl, arg);

                UpdateDescription(arg.Header, arg.Description);
            }
        }

        /// <summary>
        /// Works like OnPropertyChanged but passes the form as sender and changes no value. It only
        /// refreshes the description text from what handlers put into the args.
        /// </summary>
        protected void OnDescriptionUpdate(ImageSource.PropertyInterface itf)
        {
            if (this.DescriptionUpdate != null)
            {
                PropertyChangedEventArgs arg = new PropertyChangedEventArgs()
                {
                    Interface = itf,
                    Header = "Header",
                    Description = "Description"
                };

                DescriptionUpdate(this, arg);

                UpdateDescription(arg.Header, arg.Description);
            }
        }

        /// <summary>
        /// Reset passes null here, so listeners must build their own items rather than rely on
        /// Items.
        /// </summary>
        protected void OnLoadItems(List<ImageSource.Property> items)
        {
            if (this.LoadItems != null)
                LoadItems(this, new LoadEventArgs() { Items = items });
        }

        protected void OnSetDefaultValuesClicked()
        {
            if (this.SetDefaultValuesClicked != null)
            {
                SetDefaultValuesClicked(this, EventArgs.Empty);
            }
        }

        public void OnUpdateClicked()
        {
            if (this.UpdateClicked != null)
            {
                UpdateClicked(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Add Controls
        /// <param name="category">if category not exists, will make a new one</param>
        private BRARERIX.Ui.AccordionControl GetCathegoryAccordion(string category)
        {
            TreeNode node = GetNode(category);

            // The node's Tag doubles as the cache, so later calls for the same category reuse one
            // accordion instead of adding another to panel1.
            if (node.Tag == null)
            {
                var accordionCtrl = PropertyDialogViewBaseUtil.AddAccordionControl(panel1);

                accordionCtrl.Visible = false;
                node.Tag = accordionCtrl;
            }

            return (BRARERIX.Ui.AccordionControl)node.Tag;
        }

        public void AddAbsValueCtrl(string category, string page, string name, ImageSource.AbsoluetValueInterface itf, bool available, bool visible)
        {
            var accordionCtrl = GetCathegoryAccordion(category);
            var pageCtrl = GetPage(accordionCtrl, page);

            // The pattern match skips the whole method when the factory does not return an
            // AbsValueCtrl, so no handler is wired and no table row is added.
            if (PropertyDialogViewBaseUtil.CreateAbsValueCtrl(itf, pageCtrl) is BRARERIX.Ui.Controls.AbsValueCtrl itfCtrl)
            {
                itfCtrl.ValueChanged += (s, e) =>
                {
                    if (_ignoreChangedEvents) return;

                    // Reads the interface back from the control's Tag, so the factory must have
                    // stored it there.
                    OnPropertyChanged(itfCtrl, (ImageSource.PropertyInterface)itfCtrl.Tag);
                };


                AddCtrlToTable(accordionCtrl, pageCtrl, itfCtrl, name, available, visible);
            }
        }

        public void AddRangeCtrl(string category, string page, string name, ImageSource.RangeInterface itf, bool available, bool visible)
        {
            var accordionCtrl = GetCathegoryAccordion(category);
            var pageCtrl = GetPage(accordionCtrl, page);

            if (PropertyDialogViewBaseUtil.CreateRangeCtrl(itf, pageCtrl) is BRARERIX.Ui.Controls.RangeCtrl itfCtrl)
            {
                // when to add value to interface?
                // we subscribe to value changed event -> get selected item -> set to interface
                itfCtrl.ValueChanged += (s, e) =>
                {
                    if (_ignoreChangedEvents) return;

                    OnPropertyChanged(itfCtrl, (ImageSource.RangeInterface)itfCtrl.Tag);
                };


                AddCtrlToTable(accordionCtrl, pageCtrl, itfCtrl, name, available, visible);
            }
        }

        public void AddSwitchCtrl(string category, string page, string name, ImageSource.SwitchInterface itf, bool available, bool visible)
        {
            var accordionCtrl = GetCathegoryAccordion(category);
            var pageCtrl = GetPage(accordionCtrl, page);

            // Unlike the pattern matches above, this is a direct cast: a null result is skipped,
            // but a control of another type throws here.
            var itfCtrl = (BRARERIX.Ui.Controls.SwitchControl)PropertyDialogViewBaseUtil.CreateSwitchCtrl(itf, pageCtrl);
            if (itfCtrl != null)
            {

                // when to add value to interface?
                // we subscribe to value changed event -> get selected item -> set to interface
                itfCtrl.CheckedChanged += (s, e) =>
                {
                    if (_ignoreChangedEvents) return;

                    OnPropertyChanged(itfCtrl, (ImageSource.PropertyInterface)itfCtrl.Tag);
                };


                AddCtrlToTable(accordionCtrl, pageCtrl, itfCtrl, name, available, visible);
            }
        }

        public void AddMapStringCtrl(string category, string page, string name, ImageSource.ListValueInterface itf, bool available, bool visible)
        {
            var accordionCtrl = GetCathegoryAccordion(category);
            var pageCtrl = GetPage(accordionCtrl, page);

            var itfCtrl = (BRARERIX.Ui.Controls.MapCtrl)PropertyDialogViewBaseUtil.CreateMapStringsCtrl(itf, pageCtrl);
            if (itfCtrl != null)
            {

                // when to add value to interface?
                // we subscribe to value changed event -> get selected item -> set to interface
                itfCtrl.SelectedItemChanged += (s, e) =>
                {
                    // Any exception raised by the change handlers or the description update is
                    // swallowed here, so a failing property write does not escape the selection
                    // event.
                    try
                    {
                        if (_ignoreChangedEvents)
                            return;


                        OnPropertyChanged(itfCtrl, (ImageSource.PropertyInterface)itfCtrl.Tag);
                    }
                    catch { }
                };


                AddCtrlToTable(accordionCtrl, pageCtrl, itfCtrl, name, available, visible);
            }
        }

        public void AddButtonCtrl(string category, string page, string name, ImageSource.ButtonInterface itf, bool available, bool visible)
        {
            var accordionCtrl = GetCathegoryAccordion(category);
            var pageCtrl = GetPage(accordionCtrl, page);

            var itfCtrl = (BRARERIX.Ui.Controls.ButtonControl)PropertyDialogViewBaseUtil.CreateButtonCtrl(itf, pageCtrl);
            if (itfCtrl != null)
            {
                // when to add value to interface?
                // we subscribe to value changed event -> get selected item -> set to interface
                itfCtrl.Click += (s, e) =>
                {
                    if (_ignoreChangedEvents)
                        return;

                    OnPropertyChanged(itfCtrl, (ImageSource.PropertyInterface)itfCtrl.Tag);
                };

                AddCtrlToTable(accordionCtrl, pageCtrl, itfCtrl, name, available, visible);
            }
        }
        #endregion

        #region Helper and View Implementation 
        private void cmdDefault_Click(object sender, EventArgs e)
        {
            SetDefaultValues();
        }
        private void cmdUpdate_Click(object sender, EventArgs e)
        {
            OnUpdateClicked();
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (skip)
            {
                skip = false;
                return;
            }

            BRARERIX.Ui.WinnFormsUtil.SuspendDrawing(splitContainer1);

            // A category node whose accordion was never created has a null Tag. In that case the
            // previous accordion stays visible.
            var tagAcc = (BRARERIX.Ui.AccordionControl)e.Node.Tag;
            if (tagAcc != null)
            {
                if (currentCtrl != null)
                    currentCtrl.Hide();

                currentCtrl = tagAcc;

                if (currentCtrl != null)
                    currentCtrl.Show();
            }

            this.current = e.Node;
            // Only nodes with children are collapsed, expanded and re-selected. The skip flag
            // stays set during the re-selection so the nested AfterSelect returns at once.
            if (this.current != null && this.current.Nodes.Count > 0)  // workaround for WinForms Bug: it's an assert in dev if there is no child node, so we have to skip
            {
                skip = true;
                treeView1.CollapseAll();
                current.Expand();
                treeView1.SelectedNode = e.Node;
                skip = false;

                // Leaving for a normal category records it as the return target. Selecting
                // "Search" instead raises UpdateClicked.
                if (current.Name != "Search")
                {
                    _categoryBeforeSearch = current.Name;
                }
                else
                {
                    OnUpdateClicked();
                }
            }

            // Clears the description so text from a property in the previous category is not left
            // on screen.
            UpdateDescription(string.Empty, string.Empty);

            BRARERIX.Ui.WinnFormsUtil.ResumeDrawing(splitContainer1);
        }

        /// <summary>
        /// Clears every category and accordion reference from the tree, then raises LoadItems so
        /// listeners can rebuild everything. Drawing is suspended on the form, panel1 and the tree
        /// and resumed in reverse order, so the rebuild is painted only once.
        /// </summary>
        public void Reset()
        {
            SuspendLayout();
            WinFormsUtil.SuspendDrawing(this);
            WinFormsUtil.SuspendDrawing(panel1);
            WinFormsUtil.SuspendDrawing(treeView1);
            treeView1.Nodes.Clear();
            splitContainer1.Panel1.Controls.Clear();

            OnLoadItems(null);

            WinFormsUtil.ResumeDrawing(treeView1);
            WinFormsUtil.ResumeDrawing(panel1);
            WinFormsUtil.ResumeDrawing(this);
            ResumeLayout();

            // Needs listeners to have added at least one category during LoadItems. Indexing an
            // empty node collection throws here, before the setter's own try block is reached.
            SelectedCategory = treeView1.Nodes[0].Name;
        }

        public void RemoveCategory(string name)
        {
            try
            {
                // Moves the selection back to the remembered category before the "Search" node is
                // removed, so the selection does not fall on an arbitrary node.
                if (name == "Search")
                    SelectedCategory = _categoryBeforeSearch;

                // Finds the node by key across all levels but removes it from the root collection
                // only. A missing name leaves the tree unchanged, and any exception is swallowed.
                var nodes = treeView1.Nodes.Find(name, true);
                if (nodes != null && nodes.Length > 0)
                    treeView1.Nodes.Remove(nodes[0]);
            }
            catch
            {

            }

        }

        /// <summary>
        /// Reorders root categories to match the list order, then reorders each category's pages. A
        /// category missing from the tree still uses up a position. For example, with [A, X, B]
        /// where X is absent, B is inserted at index min(2, count).
        /// </summary>
        public void Updatelayout(List<PropertyCategory> Categories)
        {
            WinFormsUtil.SuspendDrawing(panel1);
            WinFormsUtil.SuspendDrawing(treeView1);

            var categoryCnt = 0;
            foreach (var catItem in Categories)
            {
                var node = treeView1.Nodes.OfType<TreeNode>().FirstOrDefault(n => n.Name == catItem.Name);
                if (node != null)
                {
                    treeView1.Nodes.Remove(node);
                    // Math.Min keeps the insert index within range when earlier list entries had
                    // no matching node.
                    treeView1.Nodes.Insert(Math.Min(categoryCnt, treeView1.Nodes.Count), node);

                    if (catItem.Pages != null)
                    {
                        var accordinCtrl = (BRARERIX.Ui.AccordionControl)node.Tag;

                        // Unlike categoryCnt, this counter advances only for pages that were
                        // found, so the matched pages are packed to the front in list order.
                        var pageCnt = 0;
                        foreach (var pageItem in catItem.Pages)
                        {
                            var ap = ((BRARERIX.Ui.AccordionControl)node.Tag).Pages.OfType<BRARERIX.Ui.AccordionPage>().FirstOrDefault(p => p.Name == pageItem.Name);

                            if (ap != null)
                            {
                                accordinCtrl.Pages.Remove(ap);
                                accordinCtrl.Pages.Insert(pageCnt, ap);
                                // Pages are only ever collapsed here. A page that is not marked
                                // collapsed keeps its current state rather than being expanded.
                                if (pageItem.Collapsed)
                                    ap.Collapse();

                                pageCnt++;
                            }
                        }
                    }
                }

                categoryCnt += 1;
            }

            WinFormsUtil.ResumeDrawing(treeView1);
            WinFormsUtil.ResumeDrawing(panel1);
        }

        public void AddCtrlToTable(BRARERIX.Ui.AccordionControl accordionCtrl, BRARERIX.Ui.AccordionPage page, Control itfCtrl, string name, bool available, bool visible)
        {
            PropertyDialogViewBaseUtil.AddCtrlToTable(this, accordionCtrl, page, itfCtrl, name, available, visible);
        }

        public void UpdateTableLayout(BRARERIX.Ui.AccordionPage page)
        {
            PropertyDialogViewBaseUtil.UpdateTableLayout(page, this);
        }

        /// <summary>
        /// Finds a root node by its Name key and appends a new one with matching Name and Text if
        /// none exists, so repeated calls for one category return the same node.
        /// </summary>
        public TreeNode GetNode(string category)
        {
            var node = treeView1.Nodes.OfType<TreeNode>().FirstOrDefault(n => n.Name == category);
            if (node == null)
            {
                node = new TreeNode();
                node.Name = category;
                node.Text = category;

                treeView1.Nodes.Add(node);
            }

            return node;
        }

        private BRARERIX.Ui.AccordionPage GetPage(BRARERIX.Ui.AccordionControl accordionCtrl, string name)
        {
            // The true argument is passed to the shared helper's GetPage; the Add*Ctrl methods
            // rely on it to create a page that is not yet there.
            return PropertyDialogViewBaseUtil.GetPage(accordionCtrl, name, true);
        }

        private void UpdateDescription(string header, string desc)
        {
            WinFormsUtil.SuspendDrawing(splitContainer1.Panel2);

            lblDescHeader.Text = header;
            // Runs of two or more spaces are removed entirely, not shortened to one, so "a   b"
            // becomes "ab". A null desc makes Regex.Replace throw.
            lblDescText.Text = Regex.Replace(desc, @"[ ]{2,}", string.Empty);

            WinFormsUtil.ResumeDrawing(splitContainer1.Panel2);
        }

        /// <summary>
        /// Must be paired with EndPageUpdate, which resumes drawing in the reverse order.
        /// </summary>
        public void BeginPageUpdate()
        {
            WinFormsUtil.SuspendDrawing(splitContainer1);

            WinFormsUtil.SuspendDrawing(treeView1);
        }

        public void EndPageUpdate()
        {
            WinFormsUtil.ResumeDrawing(treeView1);

            WinFormsUtil.ResumeDrawing(splitContainer1);
        }

        public string SelectedCategory
        {
            get
            {
                // Throws a NullReferenceException when no node is selected.
                return this.treeView1.SelectedNode.Name;
            }
            set
            {
                try
                {
                    // Clears the description and, unless the outgoing category is "Search",
                    // remembers it as the return target before moving.
                    if (treeView1.SelectedNode != null)
                    {
                        if (treeView1.SelectedNode.Name != "Search")
                        {
                            UpdateDescription(string.Empty, string.Empty);

                            _categoryBeforeSearch = treeView1.SelectedNode.Name;
                        }
                        else
                        {
                            UpdateDescription(string.Empty, string.Empty);
                        }
                    }

                    // Find returns an empty array for an unknown name. The index then throws and
                    // the catch below swallows it, leaving the selection unchanged.
                    treeView1.SelectedNode = treeView1.Nodes.Find(value, true)[0];
                }
                catch { }
            }
        }

        /// <summary>
        /// Raises SetDefaultValuesClicked, then rebuilds all controls so they show the new values.
        /// The selected category name is kept across Reset and selected again if that category
        /// still exists.
        /// </summary>
        private void SetDefaultValues()
        {
            this.OnSetDefaultValuesClicked();


            var sc = treeView1.SelectedNode.Name;

            // reset propeties
            Reset();

            var nodes = treeView1.Nodes.Find(sc, true);
            if (nodes != null && nodes.Length > 0)
                treeView1.SelectedNode = nodes[0];
        }
        #endregion

        #region Layout Change
        /// <summary>
        /// Assumes the last control in the page content is a TableLayoutPanel with labels in column
        /// 0 and property views in column 1. It yields one row per table row. An empty cell gives
        /// null, which the casts let through.
        /// </summary>
        IEnumerable<TableLayoutRow> GetPageRows(BRARERIX.Ui.AccordionPage page)
        {
            if (page.Content != null && page.Content.Controls.Count > 0)
            {
                var table = (TableLayoutPanel)page.Content.Controls[page.Content.Controls.Count - 1];
                for (int i = 0; i < table.RowCount; i++)
                {
                    var lbl = table.GetControlFromPosition(0, i);
                    var view = table.GetControlFromPosition(1, i);

                    yield return new TableLayoutRow() { Page = page, Label = (BRARERIX.Ui.Controls.ILabel)lbl, View = (PropertyInterfaceView)view, RowIndex = i };
                }
            }

        }

        /// <summary>
        /// Unlike GetPageRows, this takes the first control of each page's content. It visits root
        /// categories only and casts each Tag, so every category must already have an accordion.
        /// </summary>
        IEnumerable<Control> AllTableLayouts
        {
            get
            {
                foreach (TreeNode cat in treeView1.Nodes)
                {
                    BRARERIX.Ui.AccordionPageCollection pages = ((BRARERIX.Ui.AccordionControl)cat.Tag).Pages;
                    foreach (BRARERIX.Ui.AccordionPage page in pages)
                    {
                        if (page.Content.Controls.Count > 0)
                            yield return page.Content.Controls[0];
                    }
                }
            }
        }

        IEnumerable<Control> AllACcordions
        {
            get
            {
                foreach (TreeNode cat in treeView1.Nodes)
                {
                    yield return (BRARERIX.Ui.AccordionControl)cat.Tag;
                }
            }
        }

        /// <summary>
        /// Evaluated lazily through yield, so the tree is walked only when enumerated. Changing the
        /// tree during enumeration invalidates the iteration.
        /// </summary>
        public IEnumerable<IAccordionPage> AllPages
        {
            get
            {
                foreach (TreeNode cat in treeView1.Nodes)
                {
                    BRARERIX.Ui.AccordionPageCollection pages = ((BRARERIX.Ui.AccordionControl)cat.Tag).Pages;
                    foreach (BRARERIX.Ui.AccordionPage page in pages)
                    {
                        yield return page;
                    }
                }
            }
        }

        /// <summary>
        /// Flattens every table row of every page into one sequence, in tree order and then page
        /// order.
        /// </summary>
        public IEnumerable<PropertyElementRow> AllElements
        {
            get
            {
                foreach (BRARERIX.Ui.Controls.IAccordionPage page in this.AllPages)
                {
                    foreach (TableLayoutRow row in GetPageRows((BRARERIX.Ui.AccordionPage)page))
                    {
                        yield return row;
                    }
                }
            }
        }
        #endregion

        #region Searching
        public event EventHandler<SearchEventArgs> SearchTextChanged;
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            // Runs on every keystroke, and btnSearch clicks run the same path.
            this.OnSerach();
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {

            this.OnSerach();
        }

        private void OnSerach()
        {
            var panel = this.panel1;

            // Drawing is suspended so that adding or removing the "Search" category is painted in
            // one pass.
            BRARERIX.Ui.WinnFormsUtil.SuspendDrawing(this);
            BRARERIX.Ui.WinnFormsUtil.SuspendDrawing(panel);
            BRARERIX.Ui.WinnFormsUtil.SuspendDrawing(treeView1);

            var text = textBox1.Text;
            // Only text longer than two characters that differs from the "Search" placeholder
            // starts a search. For example, "ab" removes the Search category and "abc" raises
            // SearchTextChanged.
            if (!String.IsNullOrEmpty(text) && text != "Search" && text.Length > 2)
            {
                if (SearchTextChanged != null)
                {
                    SearchTextChanged(this, new SearchEventArgs() { Text = text });
                }
            }
            else
            {
                this.RemoveCategory("Search");
            }

            BRARERIX.Ui.WinnFormsUtil.ResumeDrawing(treeView1);
            BRARERIX.Ui.WinnFormsUtil.ResumeDrawing(panel);
            BRARERIX.Ui.WinnFormsUtil.ResumeDrawing(this);
        }

        #endregion


    }
}
