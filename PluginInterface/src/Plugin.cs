using System.Drawing;
using System.Windows.Forms;

namespace PluginInterface
{
    /// <summary>
    /// Base of every plugin. Context is set before the derived constructor runs, so a plugin may
    /// build its menus in its constructor. The host's mouse calls come out as the LiveViewMouse*
    /// events.
    /// </summary>
    public abstract class Plugin : IPlugin
    {
        public event MouseEventHandler LiveViewMouseDown;
        public event MouseEventHandler LiveViewMouseUp;
        public event MouseEventHandler LiveViewMouseMove;
        public event MouseEventHandler LiveViewMouseClick;

        protected Plugin(IPluginContext context)
        {
            Context = context;
        }

        public IPluginContext Context { get; private set; }

        public virtual void UpdateContext(IPluginContext context)
        {
            Context = context;
        }

        public virtual void OnLoad()
        {
        }

        public virtual void OnClose()
        {
        }

        public virtual void SetLanguage(string lang)
        {
        }

        public virtual bool HasOverlay
        {
            get { return false; }
        }

        public virtual void RenderOverlay(Bitmap image)
        {
        }

        public void OnMouseMove(MouseEventArgs e)
        {
            LiveViewMouseMove?.Invoke(this, e);
        }

        public void OnMouseClick(MouseEventArgs e)
        {
            LiveViewMouseClick?.Invoke(this, e);
        }

        /// <summary>
        /// No plugin handles double clicks.
        /// </summary>
        public void OnMouseDoubleClick(MouseEventArgs e)
        {
        }

        public void OnMouseDown(MouseEventArgs e)
        {
            LiveViewMouseDown?.Invoke(this, e);
        }

        public void OnMouseUp(MouseEventArgs e)
        {
            LiveViewMouseUp?.Invoke(this, e);
        }
    }
}
