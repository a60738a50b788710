/*
 * Carries the renderer to overlay handlers such as LiveViewRenderOverlay subscribers; it is set
 * once, in the constructor.
 */
using System;
using Rendering;

namespace PluginInterface
{
    public class RenderOverlayEventArgs : EventArgs
    {
        public RenderOverlayEventArgs(IRenderer renderer)
        {
            Renderer = renderer;
        }

        public IRenderer Renderer { get; private set; }
    }
}
