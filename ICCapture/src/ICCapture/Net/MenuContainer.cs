/*
 * Provides a plugin menu group that stacks its child items, vertically by default, with 3 units
 * between them. Children are added and removed as DotNetBar items, so each must be a BaseItem. The
 * two boolean properties read and write the underlying alignment and orientation settings and keep
 * no separate state.
 */
using DevComponents.DotNetBar;
using PluginInterface;
using System.Collections.Generic;
using System.Linq;

namespace ICCapture.Net
{
    public class MenuContainer : ItemContainer,IMenuContainer
    {
        public MenuContainer(string name)
        {
            Name = name;
            BackgroundStyle.CornerType = eCornerType.Square;
            ItemSpacing = 3;
            LayoutOrientation =   eOrientation.Vertical;
            CenterAlignmentEnabled = true;
            CanCustomize = false;
        }
        public bool CenterAlignmentEnabled
        {
            get
            {
                // Reads true only for Middle, and setting false picks Top, so any other alignment
                // set elsewhere reads as false.
                return VerticalItemAlignment == eVerticalItemsAlignment.Middle;
            }
            set
            {
                if (value)
                {
                    VerticalItemAlignment = eVerticalItemsAlignment.Middle;
                }
                else
                {
                    VerticalItemAlignment = eVerticalItemsAlignment.Top;
                }
            }
        }
        public void AddItem(IMenuBaseItem item)
        {
            SubItems.Add((BaseItem)item);
        }
        public void AddItems(IMenuBaseItem[] items)
        {
            // OfType skips entries that are not a BaseItem, while AddItem casts and throws on
            // them.
            SubItems.AddRange(items.OfType<BaseItem>().ToArray());
        }

        public void RemoveItem(IMenuBaseItem item)
        {
            SubItems.Remove((BaseItem)item);
        }

        public void ClearItems()
        {
            SubItems.Clear();
        }

        public bool VerticalLayout
        {
            get
            {
                return LayoutOrientation == eOrientation.Vertical;
            }
            set
            {
                LayoutOrientation = value ? eOrientation.Vertical : eOrientation.Horizontal;
            }
        }
    }

    
}
