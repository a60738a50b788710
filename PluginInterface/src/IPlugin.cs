using System.Drawing;
using System.Windows.Forms;

namespace PluginInterface
{
    /// <summary>
    /// A loaded plugin as the host and PluginManager call it.
    /// </summary>
    public interface IPlugin
    {
        void OnLoad();
        void OnClose();
        void SetLanguage(string lang);

        /// <summary>
        /// True when the plugin draws into snapshots and saved images through RenderOverlay.
        /// </summary>
        bool HasOverlay { get; }
        void RenderOverlay(Bitmap image);

        void OnMouseMove(MouseEventArgs e);
        void OnMouseClick(MouseEventArgs e);
        void OnMouseDoubleClick(MouseEventArgs e);
        void OnMouseDown(MouseEventArgs e);
        void OnMouseUp(MouseEventArgs e);
    }
}
