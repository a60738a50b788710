/*
 * Builds a property editor in which each category of camera properties is a ribbon menu button
 * holding an accordion of pages, and each page holds a table of labelled controls. A caller adds
 * each control through one of the Add…Ctrl methods. Each method works out the category and its
 * key, then gets or creates the button with GetNode and its accordion with GetCathegoryAccordion,
 * finds the page and places the new control in its table. Control changes come back through
 * OnPropertyChanged as PropertyValueChanged, unless a BeginUpdate/EndUpdate bracket is muting
 * them. Resize sets every button and accordion to a DPI-scaled fixed width and to the summed
 * height of its pages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Linq;
using System.Reflection;

using PropertyDialogDesign;
using ImageSource;

using BRARERIX.Ui;
using BRARERIX.Ui.Controls;

namespace ICCapture.Net
{
    class GenericPropertyMenuView : PropertyDialogView
    {
        /// <summary>
        /// Width in unscaled units; Resize multiplies it by WinnFormsUtil.DpiScaling, so a scaling
        /// of 1.5 gives 630 pixels.
        /// </summary>
        const float PARAM_CONTAINER_WIDTH = 420f;
        /// <summary>
        /// Keyed by the category key with spaces turned into underscores. Once
        /// GetCathegoryAccordion has run for a button, that button's Tag holds its
        /// AccordionControl, which AllPages, Resize and the UpdateItems handler cast it to.
        /// </summary>
        private Dictionary<string, MenuPropertyPageButton> _categories;
        private MainViewController MainViewController;
        /// <summary>
        /// Labels are measured on this form, which is never shown: placing them on the shown main
        /// form makes Mono's X11 backend fail.
        /// </summary>
        private Form _measureForm = new Form();
        
        /// <summary>
        /// While true, every control change handler wired in the Add…Ctrl methods returns without
        /// raising PropertyValueChanged, so values set during an update bracket are not sent back.
        /// </summary>
        private volatile bool _ignoreChangedEvents;

        /// <summary>
        /// While true, Resize returns at once; BeginUpdate sets it and EndUpdate clears it together
        /// with _ignoreChangedEvents.
        /// </summary>
        private bool _ignoreResize;
        /// <summary>
        /// Set only for the duration of Resize; the EndExpand handler checks it, so an expansion
        /// ending inside Resize does not start a nested Resize.
        /// </summary>
        private bool isResize;

        public event EventHandler<LoadEventArgs> LoadItems;
        public event EventHandler<PropertyChangedEventArgs> PropertyValueChanged;
        public event EventHandler UpdateClicked;
        public event EventHandler SetDefaultValuesClicked;
        public event EventHandler<PropertyChangedEventArgs> DescriptionUpdate;
        public event EventHandler<SearchEventArgs> SearchTextChanged;

        private string _ribbonTab;
        private string _ribbonGroup;

        /// <summary>
        /// Property ID to category name; this takes precedence over both the property's own
        /// category and the description's category, in GetKey and in every Add…Ctrl method.
        /// </summary>
        private Dictionary<PropertyID, string> _customGroups;
        private PropertyID[] _items;
        /// <summary>
        /// Element IDs to show; OnLoadItems sends out every other PropertyElementID as the list to
        /// skip.
        /// </summary>
        private PropertyElementID[] _elements;

        public GenericPropertyMenuView(VideoCaptureDevice device, MainViewController controller, string tab, string ribbonGroup,
            PropertyID[] items, PropertyElementID[] elements, Dictionary<PropertyID, string> customGroups)
        {
            MainViewController = controller;
            _ribbonTab = tab;
            _ribbonGroup = ribbonGroup;
            _items = items;
            _elements = elements;
            _customGroups = customGroups;
            _categories = new Dictionary<string, MenuPropertyPageButton>();
        }

        /// <summary>
        /// Both the event and the Resize that follows it happen only when at least one handler is
        /// subscribed; the resize runs after the handlers have seen the change.
        /// </summary>
        protected void OnPropertyChanged(Control ctrl, PropertyInterface itf)
        {
            if (PropertyValueChanged != null)
            {
                var args = new PropertyChangedEventArgs() { Interface = itf };
                PropertyValueChanged(ctrl, args);

                Resize(null);
            }
        }

        protected void OnLoadItems(List<ImageSource.Property> items)
        {
            if (LoadItems != null)
            {
                // Complement of _elements over the whole enum: if the enum had values A, B and C
                // and _elements held only A, Elements would be B and C.
                var skipped = Enum.GetValues(typeof(PropertyElementID))
                    .OfType<PropertyElementID>()
                    .ToList()
                    .Where(peID => !_elements.Contains(peID));
                LoadItems(this, new LoadEventArgs()
                {
                    Items = items,
                    Elements = skipped.ToList()
                });
            }
        }

        #region PROPERTIES
        public PropertyDialogController Controller { get; set; }
        public string SelectedCategory { get; set; }
        /// <summary>
        /// Keeps the order of _items and drops IDs the device does not report; an ID listed twice
        /// yields the same property twice.
        /// </summary>
        List<ImageSource.Property> Items
        {
            get
            {
                var ret = new List<ImageSource.Property>();
                foreach (PropertyID i in _items)
                {
                    var p = MainViewController.Model.Device.Properties.FirstOrDefault(pi => pi.ID == i);
                    if (p != null)
                    {
                        ret.Add(p);
                    }
                }
                return ret;
            }
        }
        public IEnumerable<PropertyElementRow> AllElements
        {
            get
            {
                foreach (var a in AllPages)
                {
                    foreach (var r in GetPageRows((AccordionPage)a))
                    {
                        yield return r;
                    }
                }
            }
        }
        /// <summary>
        /// Reads the last control of the page content as a TableLayoutPanel with labels in column 0
        /// and views in column 1; a page with no content yields no rows, and an empty cell gives a
        /// null Label or View.
        /// </summary>
        private IEnumerable<TableLayoutRow> GetPageRows(AccordionPage page)
        {
            if (page.Content != null && page.Content.Controls.Count > 0)
            {
                var table = (TableLayoutPanel)page.Content.Controls[page.Content.Controls.Count - 1];
                for (int i = 0; i < table.RowCount; i++)
                {
                    Control ctrlName = table.GetControlFromPosition(0, i);
                    Control ctrlView = table.GetControlFromPosition(1, i);
                    yield return new TableLayoutRow() { Page = page, Label = (ILabel)ctrlName, View = (PropertyInterfaceView)ctrlView, RowIndex = i };
                }
            }
        }
        public IEnumerable<IAccordionPage> AllPages
        {
            get
            {
                // Each button reached here must already carry its AccordionControl in Tag;
                // GetCathegoryAccordion sets it right after GetNode registers the button.
                var nodes = _categories.Keys.Select(key => _categories[key]);
                foreach (MenuPropertyPageButton node in nodes)
                {
                    var pages = ((AccordionControl)node.Tag).Pages;
                    foreach (AccordionPage page in pages)
                    {
                        yield return page;
                    }
                }
            }
        }
        #endregion

        public void Show(IWin32Window owner)
        {
        }

        public void Updatelayout(List<PropertyCategory> Categories)
        {
        }

        public void RemoveCategory(string name)
        {
        }

        /// <summary>
        /// Not counted: nested Begin calls are all undone by the first EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            _ignoreChangedEvents = true;
            _ignoreResize = true;
        }

        public void EndUpdate()
        {
            _ignoreChangedEvents = false;
            _ignoreResize = false;
        }

        public void BeginPageUpdate()
        {
            // Only the first category whose container is visible is suspended. EndPageUpdate looks
            // it up again the same way, so visibility must not change between the two calls or a
            // different container gets resumed.
            MenuPropertyPageButton node = _categories.FirstOrDefault(kv => kv.Value.PanelContainer.Visible).Value;
            if (node != null)
            {
                WinnFormsUtil.SuspendDrawing(node.PanelContainer);
            }
        }

        public void EndPageUpdate()
        {
            MenuPropertyPageButton node = _categories.FirstOrDefault(kv => kv.Value.PanelContainer.Visible).Value;
            if (node != null)
            {
                WinnFormsUtil.ResumeDrawing(node.PanelContainer);
            }
        }

        /// <summary>
        /// Precedence, lowest to highest: the property's Category ("Unknown" when null or empty),
        /// then a description entry with a matching ID, then _customGroups. A property with
        /// category "Exposure", a description saying "Image" and no custom group gets "Image".
        /// </summary>
        private string GetKey(ImageSource.Property item)
        {
            //get category
            var category = item.Category;
            if (String.IsNullOrEmpty(category))
            {
                category = "Unknown";
            }

            //get from descriptor
            var idStr = "{" + item.Guid.ToString().ToUpper() + "}";
            var desc = PropertyDialogController.Description.Description.FirstOrDefault(c => c.ID == idStr);
            if (desc != null)
            {
                category = desc.Category;
            }

            //get from adjusted tree
            if (_customGroups != null && _customGroups.ContainsKey(item.ID))
            {
                category = _customGroups[item.ID];
            }
            return category;
        }

        #region CONTROLS
        public void AddAbsValueCtrl(string category, string page, string name, AbsoluetValueInterface itf, bool available, bool visible)
        {
            // The custom group replaces the caller's category, which becomes the button text;
            // GetKey applies the same override, so the text and the key come from the same group.
            if (_customGroups != null && _customGroups.ContainsKey(itf.Element.Property.ID))
            {
                category = _customGroups[itf.Element.Property.ID];
            }

            var accordionCtrl = GetCathegoryAccordion(category, GetKey(itf.Element.Property));
            var accordionPage = GetPage(accordionCtrl, page);
            var itfCtrl = (AbsValueCtrl)PropertyDialogViewBaseUtil.CreateAbsValueCtrl(itf, accordionPage);
            if (itfCtrl != null)
            {
                // The control's Tag carries its interface, which is passed along so handlers know
                // which property changed.
                itfCtrl.ValueChanged += (s, e) =>
                {
                    if (_ignoreChangedEvents)
                    {
                        return;
                    }

                    OnPropertyChanged(itfCtrl, (PropertyInterface)itfCtrl.Tag);
                };

                PropertyDialogViewBaseUtil.AddCtrlToTable(_measureForm, accordionCtrl, accordionPage, itfCtrl, name, available, visible);
            }
        }

        public void AddRangeCtrl(string category, string page, string name, RangeInterface itf, bool available, bool visible)
        {
            if (_customGroups != null && _customGroups.ContainsKey(itf.Element.Property.ID))
            {
                category = _customGroups[itf.Element.Property.ID];
            }

            var accordionCtrl = GetCathegoryAccordion(category, GetKey(itf.Element.Property));
            var accordionPage = GetPage(accordionCtrl, page);
            var itfCtrl = (RangeCtrl)PropertyDialogViewBaseUtil.CreateRangeCtrl(itf, accordionPage);
            if (itfCtrl != null)
            {
                itfCtrl.ValueChanged += (s, e) =>
                {
                    if (_ignoreChangedEvents)
                    {
                        return;
                    }

                    OnPropertyChanged(itfCtrl, (RangeInterface)itfCtrl.Tag);
                };

                PropertyDialogViewBaseUtil.AddCtrlToTable(_measureForm, accordionCtrl, accordionPage, itfCtrl, name, available, visible);
            }
        }

        public void AddSwitchCtrl(string category, string page, string name, SwitchInterface itf, bool available, bool visible)
        {
            if (_customGroups != null && _customGroups.ContainsKey(itf.Element.Property.ID))
            {
                category = _customGroups[itf.Element.Property.ID];
            }

            var accordionCtrl = GetCathegoryAccordion(category, GetKey(itf.Element.Property));
            var accordionPage = GetPage(accordionCtrl, page);
            var itfCtrl = (SwitchControl)PropertyDialogViewBaseUtil.CreateSwitchCtrl(itf, accordionPage);
            if (itfCtrl != null)
            {
                itfCtrl.CheckedChanged += (s, e) =>
                {
                    if (_ignoreChangedEvents)
                    {
                        return;
                    }

                    OnPropertyChanged(itfCtrl, (PropertyInterface)itfCtrl.Tag);
                };

                PropertyDialogViewBaseUtil.AddCtrlToTable(_measureForm, accordionCtrl, accordionPage, itfCtrl, name, available, visible);
            }
        }

        public void AddMapStringCtrl(string category, string page, string name, ListValueInterface itf, bool available, bool visible)
        {
            if (_customGroups != null && _customGroups.ContainsKey(itf.Element.Property.ID))
            {
                category = _customGroups[itf.Element.Property.ID];
            }

            var accordionCtrl = GetCathegoryAccordion(category, GetKey(itf.Element.Property));
            var accordionPage = GetPage(accordionCtrl, page);
            var itfCtrl = (MapCtrl)PropertyDialogViewBaseUtil.CreateMapStringsCtrl(itf, accordionPage);
            if (itfCtrl != null)
            {
                // Any exception thrown while raising the change, including in subscriber handlers,
                // is caught and discarded here, unlike in the other control types.
                itfCtrl.SelectedItemChanged += (s, e) =>
                {
                    try
                    {
                        if (_ignoreChangedEvents)
                        {
                            return;
                        }

                        OnPropertyChanged(itfCtrl, (PropertyInterface)itfCtrl.Tag);
                    }
                    catch { }
                };

                PropertyDialogViewBaseUtil.AddCtrlToTable(_measureForm, accordionCtrl, accordionPage, itfCtrl, name, available, visible);
            }
        }

        public void AddButtonCtrl(string category, string page, string name, ButtonInterface itf, bool available, bool visible)
        {
            if (_customGroups != null && _customGroups.ContainsKey(itf.Element.Property.ID))
            {
                category = _customGroups[itf.Element.Property.ID];
            }

            var accordionCtrl = GetCathegoryAccordion(category, GetKey(itf.Element.Property));
            var accordionPage = GetPage(accordionCtrl, page);
            var itfCtrl = (ButtonControl)PropertyDialogViewBaseUtil.CreateButtonCtrl(itf, accordionPage);
            if (itfCtrl != null)
            {
                itfCtrl.Click += (s, e) =>
                {
                    if (_ignoreChangedEvents)
                    {
                        return;
                    }

                    OnPropertyChanged(itfCtrl, (PropertyInterface)itfCtrl.Tag);

                    // After a click the element values are refreshed on a one-second one-shot
                    // timer that re-arms itself. The count goes 1 through 10 and re-arms only
                    // below 10, so there are ten refreshes over about ten seconds. These two
                    // fields are shared by all buttons, so a new click resets the count and
                    // replaces the timer.
                    updateCount = 0;
                    updateTimer = new System.Threading.Timer(o =>
                    {
                        // The timer callback runs on a thread-pool thread; BeginInvoke moves the
                        // controller call onto the control's UI thread.
                        itfCtrl.BeginInvoke((MethodInvoker)(() =>
                        {
                            Controller.UpdateElementValues((PropertyInterface)itfCtrl.Tag);
                        }));

                        updateCount++;
                        if (updateCount < 10)
                        {
                            updateTimer.Change(1000, Timeout.Infinite);
                        }
                    });
                    updateTimer.Change(1000, Timeout.Infinite);
                };

                PropertyDialogViewBaseUtil.AddCtrlToTable(_measureForm, accordionCtrl, accordionPage, itfCtrl, name, available, visible);
            }
        }
        #endregion
        private AccordionPage GetPage(AccordionControl accordionCtrl, string name)
        {
            return (AccordionPage)PropertyDialogViewBaseUtil.GetPage(accordionCtrl, name, false);
        }

        private AccordionControl GetCathegoryAccordion(string category, string key)
        {
            // The accordion is created lazily the first time a category is used and cached in the
            // button's Tag, so later controls for the same key share it.
            var node = GetNode(category, key);            
            if (node.Tag == null)
            {
                var accordionCtrl = PropertyDialogViewBaseUtil.AddAccordionControl(node.PanelContainer);
                // When an expand or collapse finishes, the page heights change, so the category is
                // resized unless a Resize is already running.
                accordionCtrl.EndExpand += (s, e) =>
                    {
                        if (!isResize)
                        {
                            Resize();
                        }
                    };

                node.Tag = accordionCtrl;
            }
            return (AccordionControl)node.Tag;
        }

        private MenuPropertyPageButton GetNode(string text, string name)
        {
            // The normalized key is used both as the ribbon control name and as the image name, so
            // "White Balance" is looked up as "White_Balance".
            name = name.Replace(' ', '_');

            if (_categories.ContainsKey(name))
            {
                return _categories[name];
            }

            // When the ribbon has no control with this name, nothing is cached and null is
            // returned, so the next call looks it up again.
            var ctrl = MainViewController.View.GetMenuControl<MenuPropertyPageButton>(_ribbonTab, _ribbonGroup, name);
            if (ctrl != null)
            {
                ctrl.Image = MainViewUtil.TryGetImage((Form)this.MainViewController.View, name);
                // The text is the category as given, not the key, followed by the expand marker.
                ctrl.Text = text + " <expand/>";
                _categories[name] = ctrl;

                // On request, every distinct view on this button's accordion pages is refreshed
                // through the controller, and then the sizes are recomputed.
                ctrl.UpdateItems += (s, e) =>
                {
                    // Buttons are matched by their shared accordion in Tag; because each button
                    // gets its own accordion, this normally selects only the pages of this button.
                    var m = _categories.Keys
                      .Select(key => _categories[key])
                      .Where(n => n.Tag == ctrl.Tag)
                      .SelectMany(node => ((AccordionControl)node.Tag).Pages.OfType<AccordionPage>().ToList());

                    foreach (var page in m.ToList())
                    {
                        var rows = AllElements
                          .Where(ee => ee.Page == page)
                          .Select(ev => ev.View)
                          .Distinct()
                          .ToList();
                        foreach (var ctrlView in rows)
                        {
                            PropertyInterface itf = (PropertyInterface)ctrlView.Tag;
                            Controller.UpdateItemExternal(itf);                                                        
                        }
                    }

                    Resize();
                };

                return ctrl;
            }

            return null;
        }

        /// <summary>
        /// Raises LoadItems with the device properties for the configured IDs, so subscribers can
        /// rebuild the controls, then resizes the result.
        /// </summary>
        public void Reset()
        {
            OnLoadItems(Items);
            Resize();
        }

        /// <summary>
        /// Uses the hidden measuring form for label sizes, for the same reason the Add…Ctrl methods
        /// do.
        /// </summary>
        public void UpdateTableLayout(AccordionPage page)
        {
            PropertyDialogViewBaseUtil.UpdateTableLayout(page, _measureForm);
        }

        private int updateCount;
        private System.Threading.Timer updateTimer;
        public void Resize(ParameterContainer paramContainer = null)
        {
            if (_ignoreResize)
            {
                return;
            }

            isResize = true;
            // The same width applies to every category; only the height varies.
            int width = (int)(WinnFormsUtil.DpiScaling * PARAM_CONTAINER_WIDTH);

            foreach (var key in _categories.Keys)
            {
                MenuPropertyPageButton node = _categories[key];
                AccordionControl accordionCtrl = _categories[key].Tag as AccordionControl;

                int height = 0;
                // Laying out first makes the page heights read below current.
                accordionCtrl.UpdateLayout();
                foreach (AccordionPage page in accordionCtrl.Pages)
                {
                    height += page.Size.Height;
                }

                // The height is the sum of the page heights plus 2; pages of 120 and 80 pixels at
                // scaling 1 give 420 × 202.
                var size = new Size(width, height + 2);
                node.Resize(size);
                accordionCtrl.Size = size;
                // The accordion's parent container gets the same size, so the whole button panel
                // matches its content.
                accordionCtrl.Parent.Size = new Size(accordionCtrl.Size.Width, accordionCtrl.Size.Height);
            }
            isResize = false;
        }
    }
}
