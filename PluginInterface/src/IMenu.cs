/*
 * Declares, as interfaces, the ribbon controls the host hands to plugins, so plugin code reads and
 * sets them without the host's concrete types. IMenuBaseItem ties most of them together so that
 * IMenuContainer.AddItem can take any of them; IMenuListItem and IMenuSwitchInterface do not
 * derive from it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace PluginInterface
{
    /// <summary>
    /// Any ribbon item a plugin gets from the host; an IMenuContainer holds them.
    /// </summary>
    public interface IMenuBaseItem
    {
    }

    public interface IMenuButton : IMenuBaseItem
    {
        event EventHandler Click;
        Image Image { get; set; }
        ImagePosition ButtonImagePosition { get; set; }
        string Text { get; set; }
        object Tag { get; set; }
        bool Enabled { get; set; }
        bool Checked { get; set; }
        bool AutoCheckOnClick { get; set; }
    }

    /// <summary>
    /// A drop-down button listing Items. ItemClick's sender is the clicked IMenuListItem.
    /// </summary>
    public interface IMenuListButton : IMenuButton
    {
        event EventHandler SelectedIndexChanged;
        event EventHandler ItemClick;
        IItemCollection Items { get; }
        object SelectedItem { get; set; }
        int SelectedIndex { get; set; }
        bool MultiSelectEnabled { get; set; }
        /// <summary>
        /// Sets the check state of one entry, chosen by its index in Items.
        /// </summary>
        void SetItemChecked(int index, bool _checked);

        /// <summary>
        /// Rebuilds the entries after Items changed.
        /// </summary>
        void UpdateCollection();
    }

    /// <summary>
    /// An IList plus AddRange, for adding several entries in one call.
    /// </summary>
    public interface IItemCollection : IList
    {
        void AddRange(object[] value);
    }

    public interface IMenuListItem
    {
        bool Checked { get; }
    }

    public interface IMenuLabel : IMenuBaseItem
    {
        string Text { get; set; }
    }

    public interface IMenuCheckBox : IMenuBaseItem
    {
        event EventHandler CheckedChanged;
        bool Checked { get; set; }
    }

    public interface IMenuComboBox : IMenuBaseItem
    {
        event EventHandler SelectedIndexChanged;
        /// <summary>
        /// Exposes the WinForms ComboBox item collection itself, so items are added as with an
        /// ordinary ComboBox.
        /// </summary>
        ComboBox.ObjectCollection Items { get; }
        object SelectedItem { get; set; }
        int SelectedIndex { get; set; }
        bool Enabled { get; set; }
    }

    /// <summary>
    /// Being an IMenuBaseItem itself, a container can be added to another container.
    /// </summary>
    public interface IMenuContainer : IMenuBaseItem
    {
        bool VerticalLayout { get; set; }
        bool CenterAlignmentEnabled { get; set; }
        void AddItem(IMenuBaseItem item);
    }

    /// <summary>
    /// Only the change is reported; this interface gives no access to the text.
    /// </summary>
    public interface IMenuTextBox : IMenuBaseItem
    {
        event EventHandler TextChanged;
    }

    /// <summary>
    /// Neither slider type adds members to IMenuButton, so code can tell them apart only by their
    /// type.
    /// </summary>
    public interface IMenuSliderButton : IMenuButton
    {
    }

    public interface IMenuAbsSliderButton : IMenuButton
    {
    }

    public interface IMenuSwitchInterface
    {
    }
}
