/*
 * Exposes a ribbon TextBoxItem to plugins, with Size read and written through the text box's own
 * width and height.
 */
using System;
using System.Drawing;
using DevComponents.DotNetBar;

namespace ICCapture.Net
{
    /**
     * メニューに埋め込まれるテキストボックス
     */
    public class MenuTextBox : TextBoxItem, PluginInterface.IMenuTextBox, PluginInterface.IMenuBaseItem
    { 
        public MenuTextBox(string name)
        {
            this.Name = name;
        }

        /**
         * 入力欄サイズをオーバーライド
         */
        public override Size Size
        {
            get {
                return new Size(TextBoxWidth, TextBoxHeight);
            }
            set {
                TextBoxWidth = value.Width;
                TextBoxHeight = value.Height;
            }
        }

        /// <summary>
        /// Plugin subscriptions go straight to the base TextChanged event.
        /// </summary>
        event EventHandler PluginInterface.IMenuTextBox.TextChanged
        {
            add { base.TextChanged += value; }
            remove { base.TextChanged -= value; }
        }
    }
}
