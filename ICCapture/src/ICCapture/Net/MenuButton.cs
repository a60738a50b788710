/*
 * Adapts a ribbon ButtonItem to the plugin menu interfaces so plugins can add buttons with an
 * image above the text. The constructor sets a fixed look and turns off auto-expand, auto-check
 * and user customization. The plugin-facing image position, click event and image are translated
 * to, or forwarded to, the ribbon item's own members.
 */
using System;
using System.Drawing;
using DevComponents.DotNetBar;

namespace ICCapture.Net
{
    public class MenuButton : ButtonItem, PluginInterface.IMenuButton, PluginInterface.IMenuBaseItem
    {
        public MenuButton(string name)
        {
            ButtonImagePosition = PluginInterface.ImagePosition.Top;
            ButtonStyle = eButtonStyle.ImageAndText;
            Stretch = false;
            Checked = false;
            SubItemsExpandWidth = 14;
            RibbonWordWrap = false;
            this.Name = name;
            this.Text = name;
            AutoExpandOnClick = false;
            CanCustomize = false;
            AutoCheckOnClick = false;
        }

        /**
         * ButtonImagePosition
         */
        public PluginInterface.ImagePosition ButtonImagePosition
        {
            // eImagePosition
            get {
                // Bottom, Left and Right map directly; Top and any other ribbon position are
                // reported as Top.
                switch ( ImagePosition ) {
                    case eImagePosition.Bottom:
                        return PluginInterface.ImagePosition.Bottom;
                    default:
                    case eImagePosition.Top:
                        return PluginInterface.ImagePosition.Top;
                    case eImagePosition.Left:
                        return PluginInterface.ImagePosition.Left;
                    case eImagePosition.Right:
                        return PluginInterface.ImagePosition.Right;
                }
            }
            set {
                // Values outside the four known positions are ignored and leave the current
                // position unchanged.
                switch ( value ) {
                    case PluginInterface.ImagePosition.Bottom:
                        ImagePosition = eImagePosition.Bottom;
                        break;
                    case PluginInterface.ImagePosition.Top:
                        ImagePosition = eImagePosition.Top;
                        break;
                    case PluginInterface.ImagePosition.Left:
                        ImagePosition = eImagePosition.Left;
                        break;
                    case PluginInterface.ImagePosition.Right:
                        ImagePosition = eImagePosition.Right;
                        break;
                    default:
                        break;
                }
            }
        }

        /**
         * onClickメソッド委譲
         */
        event EventHandler PluginInterface.IMenuButton.Click
        {
            // Forwards plugin subscriptions to the ribbon item's own Click event, so handlers fire
            // on a normal button click.
            add { Click += value; }
            remove { Click -= value; }
        }

        /**
         * Image委譲
         */
        Image PluginInterface.IMenuButton.Image
        {
            // Reads and writes the ribbon item's own Image, so an image set by a plugin is shown
            // on the button.
            get { return Image; }
            set { Image = value; }
        }
    }
}
