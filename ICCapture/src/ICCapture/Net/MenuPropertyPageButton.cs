/*
 * A ribbon menu button whose popup shows a compact page of device property controls. The
 * constructor nests _container inside _panel and hosts _panel in a ControlContainerItem. That item
 * sits in an ItemContainer, which is the button's only sub item. Update empties _container, builds
 * a PageView over it, hands the view to a property dialog controller for the main view model's
 * device, and calls Reset to load it. The PageView adds an accordion to the container, places one
 * control per property, and resizes the popup to the accordion's total height after each load,
 * expand and popup open. Opening the popup raises UpdateItems, which each PageView turns into
 * UpdateClicked followed by a resize.
 */
using DevComponents.DotNetBar;
using PluginInterface;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using BRARERIX.Ui;

namespace ICCapture.Net
{
    [System.ComponentModel.DesignerCategory("code")]
    [System.ComponentModel.ToolboxItem(true)]
    public class MenuPropertyPageButton : MenuButton, IMenuBaseItem
    {
        /// <summary>
        /// _panel is the control shown in the popup; _container is the child that callers fill
        /// through PanelContainer.
        /// </summary>
        private Panel _panel;
        private Panel _container;

        private BRARERIX.Ui.ParameterContainer paramContainer;

        public event EventHandler ValueChanged;
        protected void OnValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised on each popup open; the PageView built by Update subscribes to it in its
        /// constructor.
        /// </summary>
        public event EventHandler UpdateItems;
        protected void OnUpdateItems()
        {
            if (UpdateItems != null)
                UpdateItems(this, EventArgs.Empty);
        }

        public event EventHandler AutoChanged;
        protected void OnAutoChanged()
        {
            if (AutoChanged != null)
                AutoChanged(this, EventArgs.Empty);
        }


        public MenuPropertyPageButton(string name)
            : base(name)
        {
            ItemContainer container = new ItemContainer();
            ControlContainerItem item = new ControlContainerItem();

            _panel = new Panel();
            _panel.BackColor = SystemColors.ControlLightLight;

            _container = new Panel();
            _container.BackColor = SystemColors.ControlLightLight;
            // At this point the panel still has its default size; both sizes are set again further
            // down.
            _container.Parent = _panel;
            _container.Location = new System.Drawing.Point(0, 0);
            _container.Size = new System.Drawing.Size(_panel.Size.Width, _panel.Size.Height);
            // No right anchor, so widening the popup panel does not widen the container; Resize
            // sets both explicitly.
            _container.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left));

            container.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            container.SubItems.AddRange(new BaseItem[] { item });
            container.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            item.AllowItemResize = true;
            item.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
            item.Control = _panel;

            // 600 x 300 is only a starting size; PageView's Resize replaces it with a DPI-scaled
            // width and the accordion's measured height once content is loaded.
            _panel.Size = new Size(600, 300);
            _container.Size = _panel.Size;

            // UpdateItems is raised before focusing so that subscribers can rebuild the page
            // content each time the popup opens.
            this.PopupOpen += (s, e) =>
            {
                OnUpdateItems();
                _panel.Focus(); 
            };
            this.AutoExpandOnClick = true;
            this.CanCustomize = false;
            this.ButtonStyle = eButtonStyle.ImageAndText;
            this.ButtonImagePosition = PluginInterface.ImagePosition.Top;
            this.RibbonWordWrap = false;
            this.ShowSubItems = false;
            this.SubItemsExpandWidth = 14;
            this.SubItems.AddRange(new[] { container });
        }

        public Control PanelContainer
        {
            get { return _container; }
        }

        /// <summary>
        /// Panel and container always get the same size, so the content area fills the popup body;
        /// PageView calls this after every layout pass.
        /// </summary>
        public void Resize(Size s)
        {
            _panel.Size = s;
            _container.Size = s;
        }

        /// <summary>
        /// Fills the page with the controls of the given properties, leaving out the elements in
        /// ignore. A property dialog controller drives the page, so edits reach the device and the
        /// page is read again from the device each time it opens.
        /// </summary>
        public void Update(IMainView view, List<ImageSource.Property> properties, List<ImageSource.PropertyElementID> ignore = null)
        {
            Util.LocalizationManager.Resource = Localization.ResourceManager;
            // A page filled before is disposed: Mono fails when a dropped control is finalized.
            while (_container.Controls.Count > 0)
                _container.Controls[0].Dispose();
            // The PageView constructor adds a new accordion to _container and subscribes to this
            // button's UpdateItems, so it must run after the old controls are disposed.
            var pageView = new PageView(this, properties, ignore);
            var controller = new PropertyDialogDesign.PropertyDialogController(pageView, MainViewModel.Instance.Device);
            controller.DescriptionEnabled = false;
            // Reset clears the accordion pages, raises LoadItems with the property and ignore
            // lists, then resizes; the page content comes from whatever handles LoadItems.
            pageView.Reset();
        }

        /// <summary>
        /// The page's view: one accordion with a page per property page name.
        /// </summary>
        class PageView : PropertyDialogDesign.PropertyDialogView
        {
            private MenuPropertyPageButton _button;
            private Form _form;
            private List<ImageSource.Property> _properties;
            private List<ImageSource.PropertyElementID> _ignore;
            private AccordionControl _accordion;
            /// <summary>
            /// While true, OnChanged raises no PropertyValueChanged; BeginUpdate sets it and
            /// EndUpdate clears it, so changes made between the two calls are not reported.
            /// </summary>
            private bool _ignoreChangedEvents;
            private bool _resizing;

            public event EventHandler<PropertyDialogDesign.LoadEventArgs> LoadItems;
            public event EventHandler<PropertyDialogDesign.PropertyChangedEventArgs> PropertyValueChanged;
            public event EventHandler UpdateClicked;
            public event EventHandler SetDefaultValuesClicked;
            public event EventHandler<PropertyDialogDesign.PropertyChangedEventArgs> DescriptionUpdate;
            public event EventHandler<PropertyDialogDesign.SearchEventArgs> SearchTextChanged;

            public PageView(MenuPropertyPageButton button, List<ImageSource.Property> properties, List<ImageSource.PropertyElementID> ignore)
            {
                _button = button;
                // Labels are measured on a form of their own that is never shown: placing them on
                // the shown main form makes Mono's X11 backend fail.
                _form = new Form();
                _properties = properties;
                _ignore = ignore;
                // The accordion is a child of the button's content container, so the next Update
                // disposes it along with the rest of the old page.
                _accordion = PropertyDialogDesign.PropertyDialogViewBaseUtil.AddAccordionControl(button.PanelContainer);
                _accordion.EndExpand += (s, e) =>
                {
                    // Laying out the accordion ends an expand again, so a resize does not start another.
                    if (!_resizing)
                        Resize();
                };
                // The values are read again from the device each time the page opens.
                button.UpdateItems += (s, e) =>
                {
                    if (UpdateClicked != null)
                        UpdateClicked(this, EventArgs.Empty);
                    Resize();
                };
            }

            public string SelectedCategory { get; set; }

            /// <summary>
            /// Walks every accordion page with content and yields one row per table row. It takes
            /// the page's first control to be a TableLayoutPanel with labels in column 0 and
            /// property views in column 1. Pages with no controls are skipped, and an empty cell
            /// yields null for Label or View.
            /// </summary>
            public IEnumerable<BRARERIX.Ui.Controls.PropertyElementRow> AllElements
            {
                get
                {
                    foreach (AccordionPage page in _accordion.Pages)
                    {
                        if (page.Content.Controls.Count == 0)
                            continue;
                        var table = (TableLayoutPanel)page.Content.Controls[0];
                        for (int i = 0; i < table.RowCount; i++)
                        {
                            yield return new BRARERIX.Ui.Controls.TableLayoutRow()
                            {
                                Page = page,
                                Label = (BRARERIX.Ui.Controls.ILabel)table.GetControlFromPosition(0, i),
                                View = (BRARERIX.Ui.Controls.PropertyInterfaceView)table.GetControlFromPosition(1, i),
                                RowIndex = i
                            };
                        }
                    }
                }
            }

            public void Reset()
            {
                // Clearing first means a repeated Reset starts from empty pages instead of adding
                // controls to the old ones.
                _accordion.Pages.Clear();
                if (LoadItems != null)
                    LoadItems(this, new PropertyDialogDesign.LoadEventArgs() { Items = _properties, Elements = _ignore });
                Resize();
            }

            /// <summary>
            /// Height is the sum of all page heights after the accordion lays itself out. For
            /// example, pages of 120 and 200 pixels at a DpiScaling of 1 give a popup of 420 x 322.
            /// The _resizing flag stays set for the whole pass so that EndExpand handlers fired by
            /// UpdateLayout are ignored.
            /// </summary>
            void Resize()
            {
                _resizing = true;
                int height = 0;
                _accordion.UpdateLayout();
                foreach (AccordionPage page in _accordion.Pages)
                    height += page.Size.Height;
                _button.Resize(new Size((int)(WinnFormsUtil.DpiScaling * 420f), height + 2));
                _resizing = false;
            }

            /// <summary>
            /// These members do nothing here: the page lives in the ribbon popup rather than in a
            /// dialog window and keeps no category list.
            /// </summary>
            public void Show(IWin32Window owner) { }
            public void Updatelayout(List<PropertyDialogDesign.PropertyCategory> Categories) { }
            public void RemoveCategory(string name) { }
            public void BeginUpdate() { _ignoreChangedEvents = true; }
            public void EndUpdate() { _ignoreChangedEvents = false; }
            public void BeginPageUpdate() { }
            public void EndPageUpdate() { }

            /// <summary>
            /// Tables are laid out against the hidden _form, the same form Add passes to the helper
            /// when placing labels.
            /// </summary>
            public void UpdateTableLayout(AccordionPage page)
            {
                PropertyDialogDesign.PropertyDialogViewBaseUtil.UpdateTableLayout(page, _form);
            }

            /// <summary>
            /// Pages are looked up by name alone; the category argument that each Add method
            /// receives plays no part in where a control goes.
            /// </summary>
            AccordionPage Page(string page)
            {
                return PropertyDialogDesign.PropertyDialogViewBaseUtil.GetPage(_accordion, page, false);
            }

            void Add(AccordionPage page, Control ctrl, string name, bool available, bool visible)
            {
                PropertyDialogDesign.PropertyDialogViewBaseUtil.AddCtrlToTable(_form, _accordion, page, ctrl, name, available, visible);
            }

            /// <summary>
            /// The cast requires each control's Tag to be an ImageSource.PropertyInterface. The
            /// control itself is passed as the sender, so handlers receive both the control and its
            /// interface.
            /// </summary>
            void OnChanged(Control ctrl)
            {
                if (!_ignoreChangedEvents && PropertyValueChanged != null)
                    PropertyValueChanged(ctrl, new PropertyDialogDesign.PropertyChangedEventArgs() { Interface = (ImageSource.PropertyInterface)ctrl.Tag });
            }

            /// <summary>
            /// Each Add method follows one pattern: look up the page, build the control through the
            /// shared helper, route its change event to OnChanged, then place it in the page's
            /// table under its name.
            /// </summary>
            public void AddAbsValueCtrl(string category, string page, string name, ImageSource.AbsoluetValueInterface itf, bool available, bool visible)
            {
                var p = Page(page);
                var ctrl = (BRARERIX.Ui.Controls.AbsValueCtrl)PropertyDialogDesign.PropertyDialogViewBaseUtil.CreateAbsValueCtrl(itf, p);
                ctrl.ValueChanged += (s, e) => OnChanged(ctrl);
                Add(p, ctrl, name, available, visible);
            }

            public void AddRangeCtrl(string category, string page, string name, ImageSource.RangeInterface itf, bool available, bool visible)
            {
                var p = Page(page);
                var ctrl = (BRARERIX.Ui.Controls.RangeCtrl)PropertyDialogDesign.PropertyDialogViewBaseUtil.CreateRangeCtrl(itf, p);
                ctrl.ValueChanged += (s, e) => OnChanged(ctrl);
                Add(p, ctrl, name, available, visible);
            }

            public void AddSwitchCtrl(string category, string page, string name, ImageSource.SwitchInterface itf, bool available, bool visible)
            {
                var p = Page(page);
                var ctrl = (BRARERIX.Ui.Controls.SwitchControl)PropertyDialogDesign.PropertyDialogViewBaseUtil.CreateSwitchCtrl(itf, p);
                ctrl.CheckedChanged += (s, e) => OnChanged(ctrl);
                Add(p, ctrl, name, available, visible);
            }

            public void AddMapStringCtrl(string category, string page, string name, ImageSource.ListValueInterface itf, bool available, bool visible)
            {
                var p = Page(page);
                var ctrl = (BRARERIX.Ui.Controls.MapCtrl)PropertyDialogDesign.PropertyDialogViewBaseUtil.CreateMapStringsCtrl(itf, p);
                ctrl.SelectedItemChanged += (s, e) => OnChanged(ctrl);
                Add(p, ctrl, name, available, visible);
            }

            public void AddButtonCtrl(string category, string page, string name, ImageSource.ButtonInterface itf, bool available, bool visible)
            {
                var p = Page(page);
                var ctrl = (BRARERIX.Ui.Controls.ButtonControl)PropertyDialogDesign.PropertyDialogViewBaseUtil.CreateButtonCtrl(itf, p);
                // A button press goes out as a PropertyValueChanged like any other edit, with the
                // button's interface as the changed property.
                ctrl.Click += (s, e) => OnChanged(ctrl);
                Add(p, ctrl, name, available, visible);
            }
        }
     }
}
