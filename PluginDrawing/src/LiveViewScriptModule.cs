/*
 * Answers the live-view script functions from the plugin's static context, overriding each
 * placeholder in BaseLiveViewScriptModule. LuaProgram registers this module, so each call reads
 * PluginDrawing.UnsafeContext at that moment. That is whichever context the latest PluginDrawing
 * constructor or UpdateContext call stored.
 */
using PluginInterface;

namespace PluginDrawing
{
    class LiveViewScriptModule : BaseLiveViewScriptModule
    {
        [ScriptApiFunction(),
        ScriptApiDesc(Text = "Returns the rotation of the live view.")]
        public override float LiveViewAngle()
        {
            // UnsafeContext is only assigned by the PluginDrawing constructor and UpdateContext,
            // so these getters need a plugin instance to exist before a script calls them.
            return PluginDrawing.UnsafeContext.LiveViewAngle;
        }

        [ScriptApiFunction(),
        ScriptApiDesc(Text = "Returns the zoom factor of the live view.")]
        public override float LiveViewZoomFactor()
        {
            return PluginDrawing.UnsafeContext.LiveViewZoomfactor;
        }

        [ScriptApiFunction(),
        ScriptApiDesc(Text = "Returns the vertical drawing origin of the live view.")]
        public override float LiveViewOriginX()
        {
            // The origin is split into two script functions, returning the X component here and
            // the Y component in LiveViewOriginY.
            return PluginDrawing.UnsafeContext.LiveViewOrigin.X;
        }

        [ScriptApiFunction(),
        ScriptApiDesc(Text = "Returns the horitontal drawing origin of the live view.")]
        public override float LiveViewOriginY()
        {
            return PluginDrawing.UnsafeContext.LiveViewOrigin.Y;
        }

        [ScriptApiFunction(),
        ScriptApiDesc(Text = "Returns the horitontal flip of the live view.")]
        public override bool LiveViewHFlip()
        {
            return PluginDrawing.UnsafeContext.LiveViewHFlip;
        }

        [ScriptApiFunction(),
        ScriptApiDesc(Text = "Returns the vertical flip of the live view.")]
        public override bool LiveViewVFlip()
        {
            return PluginDrawing.UnsafeContext.LiveViewVFlip;
        }

        [ScriptApiFunction(),
        ScriptApiDesc(Text = "Returns the width of the live view.")]
        public override int LiveViewWidth()
        {
            // Width and height come from LiveViewSize, replacing the base module's 1024 by 1024
            // placeholder.
            return PluginDrawing.UnsafeContext.LiveViewSize.Width;
        }

        [ScriptApiFunction(),
        ScriptApiDesc(Text = "Returns the height of the live view.")]
        public override int LiveViewHeight()
        {
            return PluginDrawing.UnsafeContext.LiveViewSize.Height;
        }

    }
}
