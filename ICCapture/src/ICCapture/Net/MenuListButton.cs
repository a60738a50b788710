/*
 * Implements a drop-down menu button whose choices come from a plain object list. The
 * ItemCollection stores the objects and, after each change, asks its owner to rebuild one
 * checkable ButtonItem per entry. Clicks on those sub-items update check marks, raise ItemCheck
 * and ItemClick, and then set SelectedItem, which re-checks the matching entry and raises
 * SelectedIndexChanged. Sub-items are matched to objects by their ToString text, so entries with
 * equal text are treated alike. In single-select mode at most the selected entry is checked; in
 * multi-select mode each click toggles only its own entry.
 */
using DevComponents.DotNetBar;
using PluginInterface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ICCapture.Net
{
    /// <summary>
    /// Holds one entry as a snapshot: Object is the stored value (the Tag) in MenuListItems, but in
    /// ItemClick it is the clicked sub-item itself.
    /// </summary>
    public class MenuListItem : IMenuListItem
    {
        public object Object { get; set; }
        public bool Checked { get; set; }
        public override string ToString()
        {
            return Object.ToString();
        }

    }
    public class MenuListButton : MenuButton, IMenuListButton
    {
        public bool MultiSelectEnabled { get; set; }

        public event EventHandler SelectedIndexChanged;
        public event EventHandler ItemCheck;
        public event EventHandler ItemClick;

        /// <summary>
        /// Handlers receive the MenuListItem as sender, not this button.
        /// </summary>
        protected void OnItemClick(MenuListItem sender)
        {
            if (ItemClick != null)
            {
                ItemClick(sender, EventArgs.Empty);
            }
        }
        protected void OnItemCheck()
        {
            if (ItemCheck != null)
            {
                ItemCheck(this, EventArgs.Empty);
            }
        }
        protected void OnSelectedIndexChanged()
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        private object _selectedItem;
        public object SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // The set is ignored when the value is already selected or is not in Items, so
                // neither case raises an event.
                if (_selectedItem != value && Items.OfType<object>().ToList().Contains(value))
                {
                    _selectedItem = value;
                    UpdateInternal();
                    OnSelectedIndexChanged();
                }
            }
        }

        public IEnumerable<IMenuListItem> MenuListItems
        {
            get
            {
                // Builds a new list on each read, so changing Checked on the returned entries does
                // not reach the sub-items.
                return this.SubItems.OfType<ButtonItem>()
                    .Select(item => new MenuListItem() { Object = item.Tag, Checked = item.Checked }).ToList();
            }
        }

        public void SetItemChecked(int index, bool _checked)
        {
            // ElementAt throws for an out-of-range index, and the empty catch turns that into a
            // silent no-op.
            try
            {
                var sub = this.SubItems.OfType<ButtonItem>()
                    .ElementAt(index);
                if (sub != null)
                {
                    sub.Checked = _checked;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Matches by ToString text, so two items with the same text report the first index; returns
        /// -1 if nothing is selected.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return SelectedItem == null ? -1 : Items.OfType<object>().ToList().FindIndex(
                    obj => obj.ToString() == SelectedItem.ToString());
            }
            set
            {
                // Compares by reference and skips the update when the object at that index is
                // already selected; Items[value] throws for an out-of-range index.
                if (Items[value] != _selectedItem)
                {
                    _selectedItem = Items[value];
                    UpdateInternal();
                    OnSelectedIndexChanged();
                }
            }
        }


        /// <summary>
        /// Does nothing in multi-select mode; otherwise clears every check and then checks the
        /// first sub-item whose text equals the selected item's ToString.
        /// </summary>
        private void UpdateInternal()
        {
            if (!MultiSelectEnabled)
            {
                foreach (ButtonItem sub in SubItems)
                {
                    if (sub != null)
                    {
                        sub.Checked = false;
                    }
                }
                var item = this.SubItems.OfType<ButtonItem>()
                    .FirstOrDefault(i => i.Text == _selectedItem.ToString());
                if (item != null)
                {
                    item.Checked = true;
                }
            }
        }

        public MenuListButton(string name)
            : base(name + " <expand/>")
        {
            MultiSelectEnabled = false;
            AutoExpandOnClick = true;
            CanCustomize = false;
            ButtonStyle = eButtonStyle.ImageAndText;

            this.Text = name + "   <expand/>";

            // Created last, because its changes call UpdateCollection, which rebuilds SubItems
            // from it.
            Items = new ItemCollection(this);
        }


        public IItemCollection Items { get; private set; }


        public void UpdateCollection()
        {
            // Rebuilds from scratch, so check marks on the old sub-items are lost, except the one
            // restored for SelectedItem in single-select mode.
            SubItems.Clear();
            foreach (string item in Items)
            {
                var subItem = new ButtonItem();
                if (!MultiSelectEnabled && SelectedItem != null && SelectedItem.ToString() == item.ToString())
                {
                    subItem.Checked = true;
                }
                subItem.Text = item.ToString();
                // Tag keeps the stored value so the click handler can pass it back to
                // SelectedItem.
                subItem.Tag = item;
                subItem.Click += (s, e) =>
                {
                    if (!MultiSelectEnabled)
                    {
                        foreach (var subitm in subItem.Parent.SubItems)
                        {
                            ((ButtonItem)subitm).Checked = false;//make sure all unchecked
                        }
                        if (!subItem.Checked)
                        {
                            subItem.Checked = true;//request check, so that  clicking the checked item does nothing.
                            OnItemCheck();
                        }
                        OnItemClick(new MenuListItem() { Object = subItem, Checked = subItem.Checked });
                    }
                    else
                    {
                        // In multi-select mode the click toggles only this entry, and ItemCheck is
                        // raised only when the entry becomes checked.
                        subItem.Checked = !subItem.Checked;
                        OnItemClick(new MenuListItem() { Object = subItem, Checked = subItem.Checked });
                        if (subItem.Checked)
                        {
                            OnItemCheck();
                        }
                    }
                    // Runs last, after the click events. In multi-select mode UpdateInternal
                    // leaves the checks alone, so this only records the selection and may raise
                    // SelectedIndexChanged.
                    SelectedItem = ((ButtonItem)s).Tag;
                };
                subItem.CanCustomize = false;
                SubItems.Add(subItem);
            }
        }

        /// <summary>
        /// Explicit interface members forward to the base button's Click and Image, so callers
        /// using IMenuButton reach the same state.
        /// </summary>
        event EventHandler IMenuButton.Click
        {
            add
            {
                base.Click += value;
            }
            remove
            {
                base.Click -= value;
            }
        }

        System.Drawing.Image IMenuButton.Image
        {
            get
            {
                return base.Image;
            }
            set
            {
                Image = value;
            }
        }
    }
    /// <summary>
    /// Keeps the objects in a private list and calls the owner's UpdateCollection after each
    /// mutation, so the sub-items follow the list.
    /// </summary>
    public class ItemCollection : IItemCollection
    {
        private IMenuListButton _owner;
        public ItemCollection(IMenuListButton owner)
        {
            _owner = owner;
        }

        private List<object> _items = new List<object>();

        public int Count
        {
            get
            {
                return _items.Count;
            }
        }

        public object this[int index]
        {
            get
            {
                return _items[index];
            }
            set
            {
                _items[index] = value;
                _owner.UpdateCollection();
            }
        }

        public int Add(object item)
        {
            _items.Add(item);
            _owner.UpdateCollection();
            return _items.Count;
        }

        public void AddRange(object[] value)
        {
            _items.AddRange(value);
            _owner.UpdateCollection();
        }

        public void Insert(int index, object value)
        {
            _items.Insert(index, value);
            _owner.UpdateCollection();
        }

        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public int IndexOf(object value)
        {
            // Matches by reference through ==, while Contains and Remove use Equals.
            return _items.FindIndex(obj => obj == value);
        }

        public void Remove(object value)
        {
            _items.Remove(value);
            _owner.UpdateCollection();
        }

        public void RemoveAt(int index)
        {
            _items.RemoveAt(index);
            _owner.UpdateCollection();
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public void CopyTo(Array array, int index)
        {
            ((System.Collections.ICollection)_items).CopyTo(array, index);
            _owner.UpdateCollection();
        }

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public object SyncRoot
        {
            get
            {
                return this;
            }
        }
        public void Clear()
        {
            _items.Clear();
            _owner.UpdateCollection();
        }
        public bool Contains(object value)
        {
            return _items.Contains(value);
        }
    }
}
