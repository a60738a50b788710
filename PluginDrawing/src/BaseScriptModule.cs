using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BRARERIX.Image;
using PluginInterface;
using Rendering;

namespace PluginDrawing
{
    /// <summary>
    /// Base of the script modules: Functions holds every public [ScriptApiFunction] method by name.
    /// Key and mouse state are static, written by the plugin from the live view's events and read
    /// by every script.
    /// </summary>
    abstract class BaseScriptModule : IScriptModule
    {
        /// <summary>
        /// Indexed by key code (Keys without modifiers).
        /// </summary>
        public static bool[] _KeyStates = new bool[256];
        public static volatile int _MouseX, _MouseY;
        /// <summary>
        /// Bit 1 left, bit 2 right, bit 4 middle button.
        /// </summary>
        public static volatile int _MouseDown;

        volatile bool _rendering;

        protected BaseScriptModule()
        {
            Functions = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.IsDefined(typeof(ScriptApiFunctionAttribute), true))
                .ToDictionary(m => m.Name);
        }

        public Dictionary<string, MethodInfo> Functions { get; private set; }

        protected IRenderer Renderer { get; private set; }
        protected IPluginContext Context { get; private set; }
        protected static IPluginContext UnsafeContext { get { return PluginDrawing.UnsafeContext; } }

        /// <summary>
        /// True while drawing into a snapshot rather than the live view.
        /// </summary>
        protected bool IsGDI { get { return Renderer is GDIRenderer; } }

        public virtual void BeginRender()
        {
            _rendering = true;
        }

        public virtual void EndRender()
        {
            _rendering = false;
        }

        public virtual void OnLoad()
        {
        }

        public virtual void OnClose()
        {
        }

        public virtual string UpdateScript(string script)
        {
            return script;
        }

        public virtual void UpdateContext(IPluginContext ctx, IRenderer r)
        {
            Context = ctx;
            Renderer = r;
        }

        public virtual void UpdateImageData(ImageData data)
        {
        }

        /// <summary>
        /// Drawing functions need the frame's renderer, which exists only inside OnRender; called
        /// elsewhere they raise a script error saying so.
        /// </summary>
        protected void DebugRender()
        {
            if (!_rendering || Renderer == null)
                throw new InvalidOperationException("Drawing functions can only be called from OnRender.");
        }
    }

    /// <summary>
    /// The device part of the API; it has no functions.
    /// </summary>
    class BaseDeviceScriptModule : BaseScriptModule
    {
    }

    class DeviceScriptModule : BaseDeviceScriptModule
    {
    }
}
