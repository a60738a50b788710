using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BRARERIX.Image;
using PluginInterface;
using Rendering;

namespace PluginDrawing
{
    /// <summary>
    /// Marks a module method that scripts can call; BaseScriptApi registers it under its own name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    class ScriptApiFunctionAttribute : Attribute
    {
    }

    /// <summary>
    /// The help text of a script function.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    class ScriptApiDescAttribute : Attribute
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// A gadget a script created, known to the script by an int handle.
    /// </summary>
    interface IGadget
    {
        Control Ctrl { get; }
        Point Location { get; set; }
        Size Size { get; set; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
        int Value { get; set; }
        string Text { get; set; }
        void Free();
        void Focus();
    }

    /// <summary>
    /// A part of the script API. Functions are registered as Lua globals; the rest is called by the
    /// LuaProgram around the script's own OnLoad, OnRender and OnClose.
    /// </summary>
    interface IScriptModule
    {
        Dictionary<string, MethodInfo> Functions { get; }
        void BeginRender();
        void EndRender();
        void OnLoad();
        void OnClose();
        string UpdateScript(string script);
        void UpdateContext(IPluginContext ctx, IRenderer r);
        void UpdateImageData(ImageData data);
    }
}
