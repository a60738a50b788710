/*
 * Builds a horizontal, right-aligned menu row made of a text label followed by a combo box, both
 * added as sub-items of this container. Items, the selection and Name are forwarded to the inner
 * combo, while Text goes to the label. The combo's own selection change is re-raised as this
 * item's SelectedIndexChanged with empty arguments.
 */
using DevComponents.DotNetBar;
using PluginInterface;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ICCapture.Net
{
    public class MenuComboBox : ItemContainer, IMenuComboBox
    {
        /// <summary>
        /// Holds the list and the selection, and every Items, SelectedItem, SelectedIndex and Name
        /// access goes through it.
        /// </summary>
        private ComboBoxItem _comboBox;
        /// <summary>
        /// Supplies only the caption text that sits beside the combo.
        /// </summary>
        private ControlContainerItem _label;
        public event EventHandler SelectedIndexChanged;

        protected void OnSelectedIndexChanged()
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Name is assigned once _comboBox exists, since the Name setter passes it to the combo.
        /// </summary>
        public MenuComboBox(string name)
        {
            _label = new ControlContainerItem();
            _label.AllowItemResize = false;
            _label.MenuVisibility = eMenuVisibility.VisibleAlways;
            _comboBox = new ComboBoxItem();
            Name = name;
            _comboBox.ComboWidth = 150;
            _comboBox.DropDownHeight = 106;
            _comboBox.DropDownWidth = 242;
            _comboBox.Enabled = true;
            _comboBox.ItemHeight = 14;
            // Wrapping the event makes this container, not the inner combo, the sender that
            // handlers see.
            _comboBox.SelectedIndexChanged += (s, e) =>
            {
                OnSelectedIndexChanged();
            };
            this.RecalcSize();
            BackgroundStyle.CornerType = eCornerType.Square;
            HorizontalItemAlignment = eHorizontalItemsAlignment.Right;
            LayoutOrientation = eOrientation.Horizontal;
            ItemSpacing = 3;
            TitleStyle.CornerType = eCornerType.Square;
            // Sub-item order sets the row layout, so the label comes first and the combo follows
            // it.
            SubItems.AddRange(new BaseItem[]{
                _label,
                _comboBox
            });

        }

        public System.Windows.Forms.ComboBox.ObjectCollection Items
        {
            get
            {
                return _comboBox.Items;
            }
        }

        public object SelectedItem
        {
            get
            {
                return _comboBox.SelectedItem;
            }
            set
            {
                _comboBox.SelectedItem = value;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return _comboBox.SelectedIndex;
            }
            set
            {
                _comboBox.SelectedIndex = value;
            }
        }

        public override string Name
        {
            get
            {
                // Before the constructor creates _comboBox the name has nowhere to live, so reads
                // return an empty string and writes are dropped.
                if (_comboBox != null)
                {
                    return _comboBox.Name;
                }
                return string.Empty;
            }
            set
            {
                if(_comboBox != null)
                {
                    _comboBox.Name = value;
                }
            }
        }
        /// <summary>
        /// Text is the label caption, not the combo's text; the chosen value comes from
        /// SelectedItem.
        /// </summary>
        public override string Text
        {
            get
            {
                return _label.Text;
            }
            set
            {
                _label.Text = value;
            }
        }

    }
}
