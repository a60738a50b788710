/*
 * Wraps a DotNetBar check box item as a plugin menu check box: it sets the name, blocks
 * customizing, and re-raises the base check change as a plain EventHandler event with empty
 * arguments.
 */
using DevComponents.DotNetBar;
using PluginInterface;
using System;

namespace ICCapture.Net
{
    public class MenuCheckBox : CheckBoxItem, IMenuCheckBox
    {
        public event EventHandler CheckedChanged;
        public MenuCheckBox(string name)
        {
            Name = name;
            CanCustomize = false;
            base.CheckedChanged += MenuCheckBox_CheckedChanged;
        }

        private void MenuCheckBox_CheckedChanged(object sender, CheckBoxChangeEventArgs e)
        {
            if (CheckedChanged != null)
            {
                CheckedChanged(this, EventArgs.Empty);
            }
        }


    }
}
