using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PluginInterface
{
    /// <summary>
    /// Finds the plugin factories in the Plugin*.dll files beside the program (Init), creates and
    /// loads the plugins (OnLoad) and closes them (DestroyInstances).
    /// </summary>
    public static class PluginManager
    {
        static List<PluginFactory> _factories = new List<PluginFactory>();
        static string _language;

        public static List<IPlugin> EnabledPlugins { get; private set; } = new List<IPlugin>();

        public static bool Initialized { get; private set; }

        /// <summary>
        /// Collects every class marked [PluginExport] that derives from PluginFactory, in file name
        /// order. The plugins are created later by OnLoad, once there is a context.
        /// </summary>
        public static void Init(string lang)
        {
            _language = lang;
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Plugin*.dll").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    if (!type.IsAbstract && typeof(PluginFactory).IsAssignableFrom(type) && type.IsDefined(typeof(PluginExportAttribute), false))
                        _factories.Add((PluginFactory)Activator.CreateInstance(type));
                }
            }
            Initialized = true;
        }

        /// <summary>
        /// Creates each plugin, loads it, applies the language and publishes its [ExternalValue]
        /// properties as "TypeName.Property". A plugin that fails is logged and left out.
        /// </summary>
        public static void OnLoad(IPluginContext ctx)
        {
            foreach (var factory in _factories)
            {
                try
                {
                    var plugin = factory.CreateInstance(ctx);
                    plugin.OnLoad();
                    plugin.SetLanguage(_language);
                    var type = plugin.GetType();
                    foreach (var prop in type.GetProperties().Where(p => p.IsDefined(typeof(ExternalValueAttribute), true)))
                        ctx.SetExternalValue(type.Name + "." + prop.Name, prop, plugin);
                    EnabledPlugins.Add(plugin);
                }
                catch (Exception ex)
                {
                    Util.Log.WriteLine("Plugin " + factory.Name + " failed to load.");
                    Util.Log.WriteException(ex);
                }
            }
        }

        public static void SetLanguage(string lang)
        {
            _language = lang;
            foreach (var plugin in EnabledPlugins)
                plugin.SetLanguage(lang);
        }

        public static void DestroyInstances()
        {
            foreach (var plugin in EnabledPlugins)
                plugin.OnClose();
            EnabledPlugins.Clear();
        }
    }
}
