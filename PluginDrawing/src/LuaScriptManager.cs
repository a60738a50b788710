using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using BRARERIX.Image;
using NLua;
using PluginInterface;
using Rendering;
using Util;

namespace PluginDrawing
{
    /// <summary>
    /// The script list (Items, in drawing order) and a running LuaProgram for each enabled script.
    /// A Lua state is not thread-safe: scripts run only inside Render, under one lock, and UI events
    /// reach them through AddEvent, which queues the handler for the next Render.
    /// </summary>
    static class LuaScriptManager
    {
        const string LIST_FILE = "scripts.xml";

        static object _lock = new object();
        static string _path;
        static Dictionary<ScriptItem, LuaProgram> _programs = new Dictionary<ScriptItem, LuaProgram>();
        static ConcurrentQueue<LuaFunction> _events = new ConcurrentQueue<LuaFunction>();

        public static List<ScriptItem> Items { get; private set; } = new List<ScriptItem>();

        /// <summary>
        /// The errors of the last Render, one line each; empty when the scripts ran cleanly.
        /// </summary>
        public static string RuntimeError { get; private set; } = string.Empty;

        /// <summary>
        /// Reads the list from path and each script's source beside it (a listed file that is gone is
        /// dropped), then starts the enabled scripts.
        /// </summary>
        public static void LoadScripts(string path)
        {
            OnClose();
            lock (_lock)
                Items.Clear();
            _path = path;

            var file = Path.Combine(path, LIST_FILE);
            if (!File.Exists(file))
                return;

            foreach (var item in (List<ScriptItem>)Serialization.DeserializeFromXML(typeof(List<ScriptItem>), file))
            {
                var source = Path.Combine(path, item.FileName);
                if (!File.Exists(source))
                    continue;
                item.Source = File.ReadAllText(source);
                lock (_lock)
                    Items.Add(item);
                Update(item);
            }
        }

        /// <summary>
        /// Writes the list (file names and enabled state, in order); the sources are saved by the editor.
        /// </summary>
        public static void SaveScripts(string path)
        {
            Serialization.SerializeToXML(typeof(List<ScriptItem>), Items, Path.Combine(path, LIST_FILE));
        }

        /// <summary>
        /// Restarts item's script from its Source. The script is first run once against the neutral
        /// modules; if that fails it is disabled and the message kept in Error.
        /// </summary>
        public static void Update(ScriptItem item)
        {
            Close(item);
            item.Error = null;
            try
            {
                using (var api = new BaseScriptApi())
                    api.Test(item.Source ?? string.Empty, item.FileName);
            }
            catch (Exception e)
            {
                item.Error = e.Message;
                item.Enabled = false;
                return;
            }
            if (!item.Enabled)
                return;

            // Made outside the lock: the script's OnLoad may create gadgets on the UI thread.
            var program = new LuaProgram(item.FileName, item.Source ?? string.Empty);
            lock (_lock)
                _programs[item] = program;
        }

        public static ScriptItem CreateScript(string fileName)
        {
            var item = new ScriptItem { FileName = fileName, Source = string.Empty };
            lock (_lock)
                Items.Add(item);
            return item;
        }

        /// <summary>
        /// Stops the script and deletes it from the list and from the script folder.
        /// </summary>
        public static void Remove(ScriptItem item)
        {
            Close(item);
            lock (_lock)
                Items.Remove(item);
            if (_path != null && File.Exists(Path.Combine(_path, item.FileName)))
                File.Delete(Path.Combine(_path, item.FileName));
        }

        public static void MoveUp(ScriptItem item)
        {
            Move(item, -1);
        }

        public static void MoveDown(ScriptItem item)
        {
            Move(item, 1);
        }

        static void Move(ScriptItem item, int step)
        {
            lock (_lock)
            {
                int i = Items.IndexOf(item);
                if (i < 0 || i + step < 0 || i + step >= Items.Count)
                    return;
                Items[i] = Items[i + step];
                Items[i + step] = item;
            }
        }

        /// <summary>
        /// Stops every script; the list stays.
        /// </summary>
        public static void OnClose()
        {
            List<ScriptItem> running;
            lock (_lock)
                running = _programs.Keys.ToList();
            foreach (var item in running)
                Close(item);
        }

        static void Close(ScriptItem item)
        {
            LuaProgram program;
            lock (_lock)
            {
                if (!_programs.TryGetValue(item, out program))
                    return;
                _programs.Remove(item);
            }

            try
            {
                program.OnClose();
            }
            catch (Exception e)
            {
                Log.WriteException(e);
            }
            finally
            {
                program.Dispose();
            }
        }

        /// <summary>
        /// Runs the queued UI events, then each enabled script's OnRender in list order.
        /// </summary>
        public static void Render(IRenderer r, IPluginContext ctx)
        {
            var errors = new StringBuilder();
            lock (_lock)
            {
                LuaFunction f;
                while (_events.TryDequeue(out f))
                {
                    try
                    {
                        f.Call();
                    }
                    catch (Exception e)
                    {
                        errors.AppendLine(e.Message);
                    }
                }

                foreach (var item in Items)
                {
                    LuaProgram program;
                    if (!_programs.TryGetValue(item, out program))
                        continue;
                    try
                    {
                        program.OnRender(r, ctx);
                    }
                    catch (Exception e)
                    {
                        errors.AppendLine(item.FileName + ": " + e.Message);
                    }
                }
            }
            RuntimeError = errors.ToString();
        }

        /// <summary>
        /// Hands the new frame's pixels to the running scripts' modules while it is locked.
        /// </summary>
        public static void ImageReady(ImageDescriptor desc)
        {
            lock (_lock)
            {
                if (_programs.Count == 0)
                    return;
                using (var data = desc.GetImageData(ImageLockMode.ReadOnly, false))
                {
                    foreach (var program in _programs.Values)
                        program.OnImageReady(data);
                }
            }
        }

        /// <summary>
        /// Queues a script's event handler (a gadget click, value change or close) for the next Render.
        /// </summary>
        public static void AddEvent(LuaFunction f)
        {
            _events.Enqueue(f);
        }
    }
}
