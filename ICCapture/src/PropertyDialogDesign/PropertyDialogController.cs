/*
 * Connects a property dialog view to a capture device. It builds one control row per property
 * element, writes user edits to the device and refreshes the other rows of the edited property.
 * Rows are grouped by category and page, and their names, pages, visibility and availability come
 * from a shared static PropertyDescription, looked up by braced upper-case GUIDs and localized
 * through resource keys prefixed "pDlg_". The view raises events that the handlers subscribed in
 * Reset serve. Loading goes through UpdateItems, which orders each property's elements and picks a
 * control per element interface. Visibility and availability expressions are evaluated against the
 * device's source each time rows are built or refreshed.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Collections.Generic;
using ImageSource;
using System.Collections.Concurrent;
using BRARERIX.Ui;
using BRARERIX.Ui.Controls;
using Util;
using ICCapture.Net;

namespace PropertyDialogDesign
{
    /// <summary>
    /// One controller serves one view; the device can be swapped with Reset(device) while the view
    /// stays bound.
    /// </summary>
    class PropertyDialogController
    {
        public PropertyDialogView View
        {
            get; private set;
        }

        private VideoCaptureDevice icImagingControl1;
        /// <summary>
        /// Static, so every controller shares one description. The first constructor that finds it
        /// null creates it, and later instances reuse it.
        /// </summary>
        public static PropertyDescription Description
        {
            get; private set;
        }

        private ConcurrentQueue<InterfaceUpdateItem> _updateQueue = new ConcurrentQueue<InterfaceUpdateItem>();
        private volatile bool _isRunning;

        public PropertyDialogController(PropertyDialogView view, VideoCaptureDevice ic)
        {
            // Descriptions start enabled. When they are turned off, GetDescription yields empty
            // strings and both event handlers leave the header and text untouched.
            DescriptionEnabled = true;
            if (Description == null)
            {
                Description = new PropertyDescription();
            }
            // Reset binds the device and subscribes the view events, so the view is live once the
            // constructor returns.
            Reset(view, ic);
        }
        /// <summary>
        /// Keys are generated resource identifiers and values are the original text; AddIdentifier
        /// uses it to emit each key only once.
        /// </summary>
        private Dictionary<string, string> Identifiers = new Dictionary<string, string>();

        public void Reset(PropertyDialogView view, VideoCaptureDevice ic)
        {
            icImagingControl1 = ic;
            View = view;
            View.LoadItems += View_Load;
            View.PropertyValueChanged += View_PropertyValueChanged;
            View.SetDefaultValuesClicked += View_SetDefaultValuesClicked;
            View.UpdateClicked += View_UpdateClicked;
            View.DescriptionUpdate += View_DescriptionUpdate;
            View.SearchTextChanged += View_SearchTextChanged;
        }

        /// <summary>
        /// Swaps only the device. The view keeps the event subscriptions made by the other Reset
        /// and is told to reset itself.
        /// </summary>
        public void Reset(VideoCaptureDevice device)
        {
            icImagingControl1 = device;
            View.Reset();
        }

        private void View_DescriptionUpdate(object sender, PropertyChangedEventArgs e)
        {
            if (DescriptionEnabled)
            {
                var header = string.Empty;
                var description = string.Empty;
                GetDescription(e.Interface, out header, out description);
                e.Header = header;
                e.Description = description;
            }
        }

        /// <summary>
        /// Refreshes every row from the device. Passing null as sender means UpdateControlValue
        /// skips no row. Each label's enabled state is copied from its control after the refresh,
        /// with drawing suspended around each row.
        /// </summary>
        private void View_UpdateClicked(object sender, EventArgs e)
        {
            View.BeginUpdate();
            foreach (var item in View.AllElements)
            {
                item.View.SuspendDrawing();
                UpdateControlValue(item.View, null);
                item.Label.Enabled = item.View.Enabled;
                item.View.ResumeDrawing();
            }
            View.EndUpdate();
        }

        private void View_SetDefaultValuesClicked(object sender, EventArgs e)
        {
            ResetProperties();
        }

        /// <summary>
        /// Dispatches on the interface type of the edited row. The control's value is written to
        /// the device only while the interface is available and writable, and then the other rows
        /// of the same property are re-read. Any exception is swallowed, whether from the device or
        /// from a null control left by the as cast, so a rejected value leaves the rows unchanged
        /// and the description below is still refreshed.
        /// </summary>
        private void View_PropertyValueChanged(object sender, PropertyChangedEventArgs e)
        {
            var itf = e.Interface;
            if (itf is ListValueInterface)
            {
                var ctrl = sender as MapStringView;
                var li = itf as ListValueInterface;
                try
                {
                    if (li.Available && !li.ReadOnly)
                    {
                        li.Value = ctrl.Value;
                        UpdateItem(itf);
                    }
                }
                catch
                {
                }
            }
            else if (itf is AbsoluetValueInterface)
            {
                var ctrl = sender as AbsoluteValueView;
                var av = itf as AbsoluetValueInterface;
                try
                {
                    if (av.Available && !av.ReadOnly)
                    {
                        av.Value = ctrl.Value;
                        // Only range and absolute-value rows of this property are refreshed; its
                        // switch and list rows are left as they are.
                        UpdateItem(itf, typeof(RangeValueView), typeof(AbsoluteValueView));
                    }
                }
                catch
                {
                }
            }
            else if (itf is SwitchInterface)
            {
                var ctrl = sender as SwitchView;
                var sw = itf as SwitchInterface;
                try
                {
                    if (sw.Available && !sw.ReadOnly)
                    {
                        sw.Switch = ctrl.Switch;
                        UpdateItem(itf);
                        // After the trigger mode's value switch changes, the exposure property's
                        // rows are re-read as well. UpdateSelf is true, so the exposure Value row
                        // itself is included, and no types are passed, so every row of that
                        // property passes the filter.
                        if (sw.Element.Property.ID == PropertyID.TriggerMode && sw.Element.ID == PropertyElementID.Value)
                        {
                            var exposure = icImagingControl1.FindInterface<RangeInterface>(PropertyID.Exposure, PropertyElementID.Value);
                            if (exposure != null)
                                UpdateElementValues(exposure, true);
                        }
                    }
                }
                catch
                {
                }
            }
            else if (itf is RangeInterface)
            {
                var ctrl = sender as RangeValueView;
                var ri = itf as RangeInterface;
                try
                {
                    if (ri.Available && !ri.ReadOnly)
                    {
                        ri.Value = ctrl.Value;
                        UpdateItem(itf, typeof(RangeValueView), typeof(AbsoluteValueView));
                    }
                }
                catch
                {
                }
            }
            else if (itf is ButtonInterface)
            {
                // A button has no value to write. After the push, every other row of the property
                // is re-read, since no types are passed.
                var bi = itf as ButtonInterface;
                try
                {
                    if (itf.Available)
                    {
                        bi.Push();
                        UpdateElementValues(itf);
                    }
                }
                catch
                {
                }
            }

            // The description is recomputed after the write, so the panel matches the element just
            // edited.
            if (DescriptionEnabled)
            {
                var header = string.Empty;
                var description = string.Empty;
                GetDescription(itf, out header, out description);
                e.Header = header;
                e.Description = description;
            }
        }

        /// <summary>
        /// Read by both description handlers and by GetDescription; the constructor sets it to
        /// true.
        /// </summary>
        public bool DescriptionEnabled
        {
            get; set;
        }

        /// <summary>
        /// The resource manager is set first because UpdateItems localizes every category, page and
        /// name through GetLocalized. When the event carries no item list, all device properties
        /// are loaded, and e.Elements is passed on as element IDs to leave out.
        /// </summary>
        private void View_Load(object sender, LoadEventArgs e)
        {
            LocalizationManager.Resource = ICCapture.Net.Localization.ResourceManager;
            var items = e.Items;
            if (items == null)
                items = icImagingControl1.Properties.ToList();
            UpdateItems(items, e.Elements);
            View.Updatelayout(Description.Categories);
        }

        /// <summary>
        /// Walks the description and hands every category, property name, element name and element
        /// page to AddIdentifier.
        /// </summary>
        private void CreateLOcalizationDict()
        {
            foreach (var item in Description.Description)
            {
                AddIdentifier(item.Category);
                AddIdentifier(item.Name);
                foreach (var elem in item.Elements)
                {
                    AddIdentifier(elem.Name);
                    AddIdentifier(elem.Page);
                }
            }
        }

        /// <summary>
        /// Builds a resource key from the text and prints it as a resx data entry. Example: "Auto
        /// Max-Value" becomes "pDlg_Auto_Max_Value". Empty text yields nothing, and a key already
        /// in Identifiers is not printed again, even when it came from different text.
        /// </summary>
        private void AddIdentifier(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                var identifier = str;
                identifier = identifier.Replace("//", "_");
                identifier = identifier.Replace(",", "_");
                identifier = identifier.Replace("-", "_");
                identifier = "pDlg_" + identifier.Replace(" ", "_");
                if (!Identifiers.ContainsKey(identifier))
                {
                    Identifiers.Add(identifier, str);
                    Console.WriteLine("<data name=\"" + identifier + "\" xml:space=\"preserve\">");
                    Console.WriteLine("<value>" + str + "</value>");
                    Console.WriteLine("</data>");
                }
            }
        }

        /// <summary>
        /// Rebuilds the Search category from comma-separated terms. Pieces shorter than three
        /// characters are dropped before trimming, so "gain,ex" searches only "gain", while " ex"
        /// (three characters counting its space) survives and becomes "ex". Matching is
        /// case-insensitive against the property name and its ID text, then against each element's
        /// display name.
        /// </summary>
        private void View_SearchTextChanged(object sender, SearchEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Text))
            {
                var words = e.Text.Split(new char[] { ',' }).Where((string text) => { return text.Length >= 3; }).ToArray();
                // The old Search category is removed before new results are added, so results from
                // the previous text are not mixed with the new ones.
                View.RemoveCategory("Search");
                for (int i = 0; i < words.Length; i++)
                {
                    words[i] = words[i].Trim().ToLower();
                }
                var list = icImagingControl1.Properties.ToList();
                // With no device properties, the old results are still removed, but nothing is
                // added or selected.
                if (list.Count > 0)
                {
                    List<ImageSource.Property> items = new List<ImageSource.Property>();
                    foreach (var item in list)
                    {
                        string itemName0 = item.Name.ToLower();
                        string itemName1 = item.ID.ToString().ToLower();
                        if (words.Any((c) => { return !string.IsNullOrEmpty(c.ToString()) && (itemName0.Contains(c.ToString()) || itemName1.Contains(c.ToString())); }))
                        {
                            items.Add(item);
                        }
                        else
                        {
                            // The break keeps a property from being added once per matching
                            // element.
                            foreach (var elem in item.Elements)
                            {
                                var elemName = GetElementName(elem).ToLower();
                                if (words.Any((c) => { return !string.IsNullOrEmpty(c.ToString()) && elemName.Contains(c.ToString()); }))
                                {
                                    items.Add(item);
                                    break;
                                }
                            }
                        }
                    }
                    // Passing "Search" as the category puts every matched element into that
                    // category regardless of its own, while its page is still derived as usual.
                    UpdateItems(items, null, "Search");
                    View.SelectedCategory = "Search";
                }
            }
        }

        /// <summary>
        /// Refreshes the rows of itf's property but skips itf's own row.
        /// </summary>
        public void UpdateElementValues(PropertyInterface itf, params Type[] types)
        {
            UpdateElementValues(itf, false, types);
        }

        /// <summary>
        /// Refreshes every row whose interface belongs to an element of the same property as itf.
        /// The types filter works like this: an empty array admits every row, a non-empty array
        /// admits only rows whose view is an instance of one of the types, and a null array admits
        /// none. For each admitted row, the visibility expression is re-evaluated and the value
        /// re-read only when the row is visible.
        /// </summary>
        public void UpdateElementValues(PropertyInterface itf, bool UpdateSelf, params Type[] types)
        {
            View.BeginUpdate();
            if (View is System.Windows.Forms.Control)
            {
                (View as System.Windows.Forms.Control).SuspendDrawing();
            }
            // The selected category is read here and assigned back at the end, after the changed
            // pages are laid out again.
            var sel = View.SelectedCategory;
            var prop = itf.Element.Property;
            var elements = prop.Elements.OfType<PropertyElement>().ToList();
            var updatelist = new List<AccordionPage>();
            foreach (var item in View.AllElements.Where((e) => { return elements.Contains((e.View.Tag as PropertyInterface).Element); }))
            {
                var ctrlItf = item.View.Tag as PropertyInterface;
                // Without UpdateSelf the edited row itself is skipped. With it, UpdateControlValue
                // also gets null as sender, so that row is re-read.
                if (!UpdateSelf && ctrlItf == itf)
                    continue;
                if (!(types != null && types.Length == 0) && (types == null || !types.Any((t) => { return t.IsAssignableFrom(item.View.GetType()); })))
                    continue;
                var visible = true;
                var page = item.Page as AccordionPage;
                // Each page's content holds a table whose column 0 is the label and column 1 the
                // control, at the row's RowIndex.
                var layout = page.Content.Controls[0] as System.Windows.Forms.TableLayoutPanel;
                var visi = GetVisibleExpression(ctrlItf.Element);
                if (visi != null)
                {
                    // Only rows with a visibility expression can change visibility here; rows
                    // without one keep their state from when they were built.
                    visible = visi.Eval(icImagingControl1.Source);
                    var lbl = layout.GetControlFromPosition(0, item.RowIndex) as PropertyLabel;
                    var ctrlInt = layout.GetControlFromPosition(1, item.RowIndex);
                    // Pages are collected only when a row's visibility actually changes, and each
                    // page is laid out once after the loop. The row's own flag is compared, since
                    // Visible is false for every row of a category that is not shown.
                    if (visible != lbl.Visible2)
                    {
                        lbl.Visible2 = visible;
                        ctrlInt.Visible = visible;
                        if (!updatelist.Contains(page))
                        {
                            updatelist.Add(page);
                        }
                    }
                }
                if (visible)
                {
                    UpdateControlValue(item.View, UpdateSelf ? null : itf);
                }
                // Hidden rows are not re-read, but their label still mirrors the control's enabled
                // state.
                item.Label.Enabled = item.View.Enabled;
            }
            foreach (var page in updatelist)
            {
                View.UpdateTableLayout(page);
            }
            View.SelectedCategory = sel;
            if (View is System.Windows.Forms.Control)
            {
                (View as System.Windows.Forms.Control).ResumeDrawing();
            }
            View.EndUpdate();
        }

        /// <summary>
        /// Same as UpdateElementValues without UpdateSelf: the row of itf is not re-read, since
        /// that control already shows the value just written.
        /// </summary>
        public void UpdateItem(PropertyInterface itf, params Type[] types)
        {
            var prop = itf.Element.Property;
            var elements = prop.Elements;
            UpdateElementValues(itf, types);
        }

        /// <summary>
        /// Includes itf's own row, so its control is re-read along with the rest of the property.
        /// </summary>
        public void UpdateItemExternal(PropertyInterface itf, params Type[] types)
        {
            var prop = itf.Element.Property;
            var elements = prop.Elements;
            UpdateElementValues(itf, true, types);
        }

        private void UpdateItemsThread()
        {
            if (_isRunning)
                return;
            _isRunning = true;
            new Thread(() =>
            {
                while (_updateQueue.TryDequeue(out var item))
                {
                }
            });
            _isRunning = false;
        }

        private class InterfaceUpdateItem
        {
            public PropertyInterface Interface
            {
                get; set;
            }
            public object Value
            {
                get; set;
            }
        }

        /// <summary>
        /// Re-reads the control's interface and pushes its value and enabled state into the
        /// control. Nothing happens when Tag carries no interface or when that interface is sender.
        /// A row is enabled only if the interface is available and writable and its availability
        /// expression, if any, holds for the device source. Values are assigned only when they
        /// differ, and exceptions leave the control unchanged.
        /// </summary>
        public void UpdateControlValue(PropertyInterfaceView ctrl, PropertyInterface sender)
        {
            var itf = ctrl.Tag as PropertyInterface;
            if (itf != null && itf != sender)
            {
                itf.Update();
                var available = itf.Available && !itf.ReadOnly;
                var availExpr = GetAvailableExpression(itf.Element);
                if (availExpr != null)
                {
                    available = available && availExpr.Eval(icImagingControl1.Source);
                }
                // Enabled is written only when it changes, so controls are not touched for an
                // unchanged state.
                if (available != ctrl.Enabled)
                {
                    ctrl.Enabled = available;
                }
                if (itf is ListValueInterface)
                {
                    var li = itf as ListValueInterface;
                    var lc = ctrl as MapStringView;
                    try
                    {
                        if (lc.Value != li.Value)
                            lc.Value = li.Value;
                    }
                    catch
                    {
                    }
                }
                else if (itf is AbsoluetValueInterface)
                {
                    var av = itf as AbsoluetValueInterface;
                    var absc = ctrl as AbsoluteValueView;
                    try
                    {
                        if (av.Value != absc.Value)
                            absc.Value = av.Value;
                    }
                    catch
                    {
                    }
                }
                else if (itf is SwitchInterface)
                {
                    var sw = itf as SwitchInterface;
                    var sc = ctrl as SwitchView;
                    try
                    {
                        if (sc.Switch != sw.Switch)
                        {
                            sc.Switch = sw.Switch;
                        }                        
                    }
                    catch
                    {
                    }
                }
                else if (itf is RangeInterface)
                {
                    var ri = itf as RangeInterface;
                    var rc = ctrl as RangeValueView;
                    try
                    {
                        if (rc.Value != ri.Value)
                            rc.Value = ri.Value;
                    }
                    catch
                    {
                    }
                }
                ctrl.Update();
            }
        }

        /// <summary>
        /// Finds the header and text by property GUID and then element GUID, both in braces and
        /// upper case; a missing entry or null field gives empty strings. Runs of two or more
        /// spaces are deleted, not collapsed: "a   b" becomes "ab", while single spaces stay.
        /// </summary>
        private void GetDescription(PropertyInterface itf, out string header, out string desc)
        {
            var header2 = string.Empty;
            var desc2 = string.Empty;
            if (DescriptionEnabled)
            {
                var id = "{" + itf.Element.Property.Guid.ToString().ToUpper() + "}";
                var propDesc = Description.Description.FirstOrDefault((d) => { return d.ID == id; });
                if (propDesc != null)
                {
                    id = "{" + itf.Element.Guid.ToString().ToUpper() + "}";
                    var eleDesc = propDesc.Elements.FirstOrDefault((e) => { return e.ID == id; });
                    if (eleDesc != null)
                    {
                        header2 = eleDesc.Header ?? string.Empty;
                        desc2 = eleDesc.Description ?? string.Empty;
                    }
                }
                header = header2;
                desc = Regex.Replace(desc2, @"[ ]{2,}", string.Empty);
            }
            else
            {
                header = header2;
                desc = desc2;
            }
        }

        /// <summary>
        /// Properties in the "Virtual" category get no rows.
        /// </summary>
        private void UpdateItems(List<ImageSource.Property> items, List<PropertyElementID> elements = null, string category = null, string page = null)
        {
            foreach (var item in items)
            {
                if (item.Category == "Virtual")
                    continue;
                UpdateElements(item, elements, category, page);
            }
        }

        /// <summary>
        /// Fixes the order of rows within a property: OnOff, Auto and Value come first when
        /// present, then AddElements adds the rest. Each of the three is put on the ignore list so
        /// AddElements does not add it a second time. The caller's list is copied, not modified.
        /// </summary>
        private void UpdateElements(ImageSource.Property item, List<PropertyElementID> ignore, string category = null, string page = null)
        {
            var ignoreList = new List<PropertyElementID>();
            if (ignore != null)
                ignoreList.AddRange(ignore.ToArray());

            var onOff = item.Elements.FirstOrDefault((e) => { return (e.ID == PropertyElementID.OnOff); });
            if (onOff != null)
            {
                ignoreList.Add(onOff.ID);
                AddElement(onOff, category, page);
            }
            var auto = item.Elements.FirstOrDefault((e) => { return (e.ID == PropertyElementID.Auto); });
            if (auto != null)
            {
                ignoreList.Add(auto.ID);
                AddElement(auto, category, page);
            }
            var value = item.Elements.FirstOrDefault((e) => { return (e.ID == PropertyElementID.Value); });
            if (value != null)
            {
                ignoreList.Add(value.ID);
                AddElement(value, category, page);
            }
            AddElements(item, ignoreList, category, page);
        }

        /// <summary>
        /// The auto lower and upper limits are placed next to each other, lower first, only when
        /// both exist and neither is ignored. If only one of them qualifies, it is added at its own
        /// place in the element order. Every remaining element not on ignoreList is then added in
        /// the property's order.
        /// </summary>
        private void AddElements(ImageSource.Property item, List<PropertyElementID> ignoreList, string category = null, string page = null)
        {
            var elements = item.Elements;

            var autoUpper = ignoreList.Contains(PropertyElementID.AutoMaxValue) ? null : elements.FirstOrDefault((e) => { return (e.ID == PropertyElementID.AutoMaxValue); });
            var autoLower = ignoreList.Contains(PropertyElementID.AutoMinValue) ? null : elements.FirstOrDefault((e) => { return (e.ID == PropertyElementID.AutoMinValue); });
            if (autoUpper != null && autoLower != null)
            {
                AddElement(autoLower, category, page);
                AddElement(autoUpper, category, page);
                ignoreList.Add(PropertyElementID.AutoMaxValue);
                ignoreList.Add(PropertyElementID.AutoMinValue);
            }
            foreach (var elem in elements)
            {
                if (!ignoreList.Contains(elem.ID))
                {
                    AddElement(elem, category, page);
                }                
            }           
        }

        /// <summary>
        /// Creates one row for the element, choosing the control by the first interface found in
        /// this order: absolute value, range, map strings, switch, button; an element with none of
        /// these gets no row. The row is enabled when the interface is available and the
        /// availability expression, if any, is true, and shown when the visibility expression, if
        /// any, is true. A missing category or page falls back to the derived names.
        /// </summary>
        private void AddElement(PropertyElement element, string category = null, string page = null)
        {
            bool visible = true;
            var visibleExpr = GetVisibleExpression(element);
            if (visibleExpr != null)
                visible = visibleExpr.Eval(icImagingControl1.Source);
            bool avaiable = true;
            var avaiableExpr = GetAvailableExpression(element);
            if (avaiableExpr != null)
                avaiable = avaiableExpr.Eval(icImagingControl1.Source);
            if (string.IsNullOrEmpty(category))
                category = GetCategoryName(element.Property);
            if (string.IsNullOrEmpty(page))
                page = GetPageName(element);
            var name = GetElementName(element);
            var absItf = element.Interfaces.FirstOrDefault((i) => { return i.ID == PropertyInterfaceID.AbsoluteValue; }) as AbsoluetValueInterface;
            if (absItf != null)
            {
                View.AddAbsValueCtrl(category, page, name, absItf, absItf.Available & avaiable, visible);
                return;
            }
            var rangeValue = element.Interfaces.FirstOrDefault((i) => { return i.ID == PropertyInterfaceID.Range; }) as RangeInterface;
            if (rangeValue != null)
            {
                View.AddRangeCtrl(category, page, name, rangeValue, rangeValue.Available & avaiable, visible);
                return;
            }
            var mapString = element.Interfaces.FirstOrDefault((i) => { return i.ID == PropertyInterfaceID.MapStrings; }) as ListValueInterface;
            if (mapString != null)
            {
                View.AddMapStringCtrl(category, page, name, mapString, mapString.Available & avaiable, visible);
                return;
            }
            var button = element.Interfaces.FirstOrDefault((i) => { return i.ID == PropertyInterfaceID.Switch; }) as SwitchInterface;
            if (button != null)
            {
                View.AddSwitchCtrl(category, page, name, button, button.Available & avaiable, visible);
                return;
            }
            var buttonItf = element.Interfaces.FirstOrDefault((i) => { return i.ID == PropertyInterfaceID.Button; }) as ButtonInterface;
            if (buttonItf != null)
            {
                View.AddButtonCtrl(category, page, name, buttonItf, buttonItf.Available & avaiable, visible);
                // The button's caption is set after the view creates the row, by finding the row
                // whose Tag is this interface.
                var row = View.AllElements.FirstOrDefault((E) => { return (E.View.Tag as PropertyInterface) == buttonItf; });
                if (row != null)
                {
                    var btn = row.View as ButtonControl;
                    if (btn != null)
                    {
                        btn.Text = GetButtonName(buttonItf.Element);
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Looks up the description entry for the element: first the property entry by "{GUID}" in
        /// upper case, then the element entry within it. Returns null when either is missing or the
        /// property entry has no element list.
        /// </summary>
        public static Element GetElementDesc(PropertyElement element)
        {
            var id = "{" + element.Property.Guid.ToString().ToUpper() + "}";
            var propDesc = Description.Description.FirstOrDefault((i) => { return i.ID == id; });
            if (propDesc != null)
            {
                if (propDesc.Elements != null)
                {
                    id = "{" + element.Guid.ToString().ToUpper() + "}";
                    return propDesc.Elements.FirstOrDefault((e) => { return (e.ID == id); });
                }
            }
            return null;
        }

        /// <summary>
        /// Null means no condition, and callers then treat the element as visible.
        /// </summary>
        public static Expr GetVisibleExpression(PropertyElement element)
        {
            var elementDesc = GetElementDesc(element);
            if (elementDesc != null && elementDesc.VisibleExpression != null)
            {
                return elementDesc.VisibleExpression;
            }
            return null;
        }

        /// <summary>
        /// Null means no condition, and callers then rely on the interface's own Available flag.
        /// </summary>
        public static Expr GetAvailableExpression(PropertyElement element)
        {
            var elementDesc = GetElementDesc(element);
            if (elementDesc != null && elementDesc.AvailableExpression != null)
            {
                return elementDesc.AvailableExpression;
            }
            return null;
        }

        /// <summary>
        /// Turns the text into a "pDlg_" resource key by replacing hyphens, spaces, commas, double
        /// slashes and square brackets with underscores. It returns the localized string, or the
        /// text itself when the key has no value. Example: "White Balance-Red" looks up
        /// "pDlg_White_Balance_Red".
        /// </summary>
        public static string GetLocalized(string text)
        {
            var identifier = text.Replace('-', '_');
            identifier = identifier.Replace(' ', '_');
            identifier = identifier.Replace(",", "_");
            identifier = identifier.Replace("//", "_");
            identifier = identifier.Replace("[", "_");
            identifier = identifier.Replace("]", "_");
            var s = LocalizationManager.GetString("pDlg_" + identifier);
            if (!string.IsNullOrEmpty(s))
                return s;
            return text;
        }

        /// <summary>
        /// A description entry for the property takes precedence over the device's category.
        /// Without an entry, an empty device category becomes "Unknown".
        /// </summary>
        public static string GetCategoryName(ImageSource.Property item)
        {
            var category = item.Category;
            if (string.IsNullOrEmpty(category))
                category = "Unknown";
            var id = "{" + item.Guid.ToString().ToUpper() + "}";
            var propDesc = Description.Description.FirstOrDefault((c) => { return c.ID == id; });
            if (propDesc != null)
            {
                category = propDesc.Category;
            }
            return GetLocalized(category);
        }

        /// <summary>
        /// Chooses the page for a row. The default is the property ID text; a single-element
        /// property other than PartialScanOffset goes to "Miscellaneous", and a multi-element
        /// Baudrate uses its name. A description entry then overrides this: the element's own Page
        /// comes first, and otherwise a multi-element property uses the described name or the
        /// device name. The page "[Category]" is replaced by the property's category when it has
        /// one.
        /// </summary>
        public static string GetPageName(PropertyElement elment)
        {
            var prop = elment.Property;
            var page = prop.ID.ToString();
            if (prop.ID != PropertyID.PartialScanOffset && (prop.Elements.Count() == 1))
                page = "Miscellaneous";
            else if (prop.ID == PropertyID.Baudrate)
                page = prop.Name;
            var id = "{" + prop.Guid.ToString().ToUpper() + "}";
            var propDesc = Description.Description.FirstOrDefault((c) => { return c.ID == id; });
            if (propDesc != null)
            {
                id = "{" + elment.Guid.ToString().ToUpper() + "}";
                var eleDesc = propDesc.Elements.FirstOrDefault((e) => { return e.ID == id; });
                if (eleDesc != null && !string.IsNullOrEmpty(eleDesc.Page))
                    page = eleDesc.Page;
                else if (prop.Elements.Count() > 1 && !string.IsNullOrEmpty(propDesc.Name))
                    page = propDesc.Name;
                else if (prop.Elements.Count() > 1)
                    page = prop.Name;
            }

            if (page == "[Category]")
            {
                var cat = prop.Category;
                if(!string.IsNullOrEmpty(cat))
                {
                    page = cat;
                }
            }
            return GetLocalized(page);
        }

        /// <summary>
        /// Picks the row label: the described element name, or else, for a single-element property,
        /// the described property name. Without either, a single-element property uses the property
        /// name, a Value element uses the property name plus the element name, and any other
        /// element uses its own name. Example: for a multi-element property "Gain" whose Value
        /// element is named "Value", the label is "Gain Value". Description IDs are upper-cased
        /// before comparing here.
        /// </summary>
        public static string GetElementName(PropertyElement element)
        {
            var prop = element.Property;
            var name = string.Empty;
            var id = "{" + prop.Guid.ToString().ToUpper() + "}";
            var propDesc = Description.Description.FirstOrDefault((c) => { return c.ID.ToUpper() == id; });
            if (propDesc != null)
            {
                id = "{" + element.Guid.ToString().ToUpper() + "}";
                var eleDesc = propDesc.Elements.FirstOrDefault((e) => { return (e.ID.ToUpper() == id); });
                if (eleDesc != null && !string.IsNullOrEmpty(eleDesc.Name))
                    name = string.IsNullOrEmpty(eleDesc.Name) ? name : eleDesc.Name;
                else if (prop.Elements.Count() == 1 && !string.IsNullOrEmpty(propDesc.Name))
                    name = propDesc.Name;
            }
            if (string.IsNullOrEmpty(name))
            {
                if (element.Property.Elements.Count() == 1)
                    name = prop.Name;
                else if (element.ID == PropertyElementID.Value)
                    name = element.Property.Name + " " + element.Name;
                else
                    name = element.Name;
            }
            return GetLocalized(name);
        }

        /// <summary>
        /// Finds the button's caption with the same description lookup as GetElementName,
        /// defaulting to the property name, and builds the key the way GetLocalized does, plus a
        /// "_Push" suffix. Example: a property named "Trigger" looks up "pDlg_Trigger_Push". When
        /// that key has no value, the caption is the fixed text "Push", not the name.
        /// </summary>
        public static string GetButtonName(PropertyElement element)
        {
            var prop = element.Property;
            var name = string.Empty;
            var id = "{" + prop.Guid.ToString().ToUpper() + "}";
            var propDesc = Description.Description.FirstOrDefault((c) => { return c.ID.ToUpper() == id; });
            if (propDesc != null)
            {
                id = "{" + element.Guid.ToString().ToUpper() + "}";
                var eleDesc = propDesc.Elements.FirstOrDefault((e) => { return (e.ID.ToUpper() == id); });
                if (eleDesc != null && !string.IsNullOrEmpty(eleDesc.Name))
                    name = string.IsNullOrEmpty(eleDesc.Name) ? name : eleDesc.Name;
                else if (prop.Elements.Count() == 1 && !string.IsNullOrEmpty(propDesc.Name))
                    name = propDesc.Name;
            }
            if (string.IsNullOrEmpty(name))
                name = prop.Name;
            var identifier = name.Replace('-', '_');
            identifier = identifier.Replace(' ', '_');
            identifier = identifier.Replace(",", "_");
            identifier = identifier.Replace("//", "_");
            identifier = identifier.Replace("[", "_");
            identifier = identifier.Replace("]", "_");
            var s = LocalizationManager.GetString("pDlg_" + identifier + "_Push");
            if (!string.IsNullOrEmpty(s))
                return s;
            return "Push";
        }

        /// <summary>
        /// Hands the reset of all property values to the device; no rows are refreshed in this
        /// method.
        /// </summary>
        public void ResetProperties()
        {
            icImagingControl1.ResetProperties();            
        }
    }
}
