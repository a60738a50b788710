/*
 * Wraps an NLua interpreter with a script API made of modules whose functions are registered as
 * Lua globals. BaseScriptApi uses placeholder modules, and LuaProgram swaps in live ones by
 * overriding GetModules. Before DoString, each script gets a Lua getGlobals helper prefixed and is
 * passed through every module's UpdateScript; the helper's output is later split to list global
 * values and function names. LuaProgram compiles once when constructed and keeps the script's
 * OnLoad, OnClose and OnRender functions. On each render it pushes the context and renderer into
 * the modules and calls OnRender between BeginRender and EndRender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendering;
using BRARERIX.Image;
using NLua;


namespace PluginDrawing
{
    class BaseScriptApi : Lua
    {
        /// <summary>
        /// Called from the base constructor, so an override runs before the derived constructor
        /// body and cannot rely on fields set there.
        /// </summary>
        protected virtual List<IScriptModule> GetModules()
        {
            return new List<IScriptModule>{
                new BaseLiveViewScriptModule(),
                new BaseGuiScriptModule(),
                new BaseGraphicsScriptModule(),
                new BaseDeviceScriptModule()
            };
        }

        public string Name { get; set; }
        Random _rand = new Random();
        LuaFunction getGlobals;
     

        List<IScriptModule> _modules = new List<IScriptModule>();

        public BaseScriptApi()
        {
          

            this.RegisterFunction("SaveState", this, this.GetType().GetMethod("SaveState"));
            this.RegisterFunction("LoadState", this, this.GetType().GetMethod("LoadState"));

            // SaveState and LoadState are registered first and bound to this instance, then each
            // module's Functions map is registered under its keys.
            _modules = GetModules();

            foreach (var m in _modules)
            {
                foreach (var func in m.Functions)
                {
                    this.RegisterFunction(func.Key, m, func.Value);
                }
            }
        }

        /// <summary>
        /// getGlobals returns entries such as ",x:number=5,". Splitting on commas yields empty
        /// pieces and entries, and the filter keeps entries longer than one character that are not
        /// userdata, functions or tables. Compile must have run first, because it sets getGlobals.
        /// </summary>
        public string GetGlobals()
        {
            List<string> globals = ((((getGlobals.Call()[0] as string)).Split(','))
                .Where(str => str.Length > 1 && !str.Contains("userdata") && !str.Contains("function") && !str.Contains("table"))).ToList();

            return string.Join(",", globals);
        }


        /// <summary>
        /// Keeps function entries and cuts each one at its first colon, so "OnRender:function=..."
        /// becomes "OnRender". The names are joined by spaces.
        /// </summary>
        public string GetFunctions()
        {
            List<string> globals = ((((getGlobals.Call()[0] as string)).Split(','))
                .Where(str => str.Length > 1 && str.Contains("function")).Select(s => s.Split(':')[0])).ToList();

            return string.Join(" ", globals);
        }

        public virtual void SaveState()
        { }

        public virtual void LoadState()
        { }

        protected void BeginRender()
        {
            foreach (var m in _modules)
                m.BeginRender();
        }

        protected void EndRender()
        {
            foreach (var m in _modules)
                m.EndRender();
        }

        public void OnImageReady(ImageData data)
        {
            foreach (var m in _modules)
                m.UpdateImageData(data);
        }

        protected void UpdateContext(PluginInterface.IPluginContext ctx, IRenderer r)
        {
            foreach (var m in _modules)
                m.UpdateContext(ctx, r);
        }

        /// <summary>
        /// Runs a script once as a check: it compiles the script, then calls OnLoad, OnClose and
        /// OnRender in that order if each is defined, and returns the function names. Unlike
        /// LuaProgram, it neither loads the modules nor pushes a context.
        /// </summary>
        public string Test(string script, string filename)
        {
            BeginRender();
            script = UpdateScript(script);
            string s = Compile(script, filename);
            var onLoad = this["OnLoad"] as LuaFunction;
            var onClose = this["OnClose"] as LuaFunction;
            var onRender = this["OnRender"] as LuaFunction;

            if (onLoad != null) onLoad.Call();
            if (onClose != null) onClose.Call();
            if (onRender != null) onRender.Call();

            EndRender();
            return s;
        }

        public string Compile(string Script, string filename)
        {

            DoString(Script, filename);

            // Looked up after DoString because the helper is defined by the prefix that
            // UpdateScript adds.
            getGlobals = this["getGlobals"] as LuaFunction;
            return GetFunctions();
        }

        public virtual string UpdateScript(string script)
        {
            // Prepends the getGlobals helper, then lets each module rewrite the text in list
            // order.
            script = @"function getGlobals()
                            local str = """"
                            for n,v in pairs(_G) do
                                str = str .. "",""..  tostring(n) .. "":"".. type(v) ..""="" .. tostring(v) .. "",""
                            end
                            return str
                        end
                        " + script;

            foreach (var module in _modules)
                script = module.UpdateScript(script);

            return script;
        }

        public virtual void OnClose()
        {
            foreach (var m in _modules)
                m.OnClose();
        }

        public virtual void OnLoad()
        {
            foreach (var m in _modules)
                m.OnLoad();
        }
    }


    class LuaProgram : BaseScriptApi
    {
        /// <summary>
        /// _closing stops rendering once OnClose begins, and _hasError, set when construction
        /// fails, blocks all rendering.
        /// </summary>
        volatile bool _closing;
        LuaFunction onLoad, onClose, onRender;
      
        volatile bool _initialized, _hasError;

        public string Script { get; private set; }

        /// <summary>
        /// Script keeps the rewritten text, including the helper. If compiling or the initial
        /// OnLoad throws, the error goes to the console and this program never renders.
        /// </summary>
        public LuaProgram(string name, string script)
        {
            Name = name;
            Script = UpdateScript(script);
            try
            {
             
                Compile(Script, Name);

                onLoad = this["OnLoad"] as LuaFunction;
                onClose = this["OnClose"] as LuaFunction;
                onRender = this["OnRender"] as LuaFunction;

                //init the api
                OnLoad();

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                _hasError = true;
            }
            
        }

        protected override List<IScriptModule> GetModules()
        {
            return new List<IScriptModule>{
                new LiveViewScriptModule(),
                new GuiScriptModule(),
                new GraphicsScriptModule(),
                new DeviceScriptModule()
            };
        }

        public override void OnLoad()
        {
            // Modules load before the script's own OnLoad runs, and OnClose likewise closes the
            // modules before calling the script.
            base.OnLoad();
            if (onLoad != null)
                onLoad.Call();
        }

        public override void OnClose()
        {
            base.OnClose();
            _closing = true;
            if (onClose != null)
                onClose.Call();
        }

        public void OnRender(IRenderer r, PluginInterface.IPluginContext ctx)
        {
           
            if (!_closing && !_hasError)
            {
                // The modules receive this frame's context and renderer before BeginRender, so
                // they are in place before OnRender calls into them.
                UpdateContext(ctx, r);
                BeginRender();

                if (!_initialized)
                {
                    _initialized = true;
                }

                if (onRender != null)
                    onRender.Call();

                EndRender();
                
            }
        }
    }
}
