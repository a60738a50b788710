/*
 * Supplies fixed placeholder answers for the live-view script API: angle 0, zoom 1, origin (0, 0),
 * no flips and a 1024 by 1024 view. Script text passes through unchanged, and load and close do
 * nothing. BaseScriptApi builds one of these by default, so a script compiled without a running
 * live view still finds every live-view function. LiveViewScriptModule overrides each getter with
 * real values.
 */
using PluginInterface;

namespace PluginDrawing
{
    class BaseLiveViewScriptModule : BaseScriptModule
    {
        public override string UpdateScript(string script)
        {
            return script;
        }

        public override void OnLoad()
        {
       
        }

        public override void OnClose()
        {
         
        }

        [ScriptApiFunction]
        public virtual float LiveViewAngle()
        {
            return 0.0f;
        }

        [ScriptApiFunction]
        public virtual float LiveViewZoomFactor()
        {
            return 1.0f;
        }

        [ScriptApiFunction]
        public virtual float LiveViewOriginX()
        {
            return 0.0f;
        }

        [ScriptApiFunction]
        public virtual float LiveViewOriginY()
        {
            return 0.0f;
        }

        [ScriptApiFunction]
        public virtual bool LiveViewHFlip()
        {
            return false;
        }

        [ScriptApiFunction]
        public virtual bool LiveViewVFlip()
        {
            return false;
        }

        [ScriptApiFunction]
        public virtual int LiveViewWidth()
        {
            return 1024;
        }

        [ScriptApiFunction]
        public virtual int LiveViewHeight()
        {
            return 1024;
        }

    }
}
