using System;
using System.Collections.Generic;
using System.Linq;

using System.Reflection;
using PluginInterface;
using System.Drawing;

namespace PluginMeasurement
{
    // This is a tool enumerator, technically all tools are derived from BaseTool
    public static class ToolEnumerator
    {
        // Static cache for tool instances
        private static Dictionary<ToolType, ITool> _tools;

        /// <summary>
        /// Runs once on first use; every concrete ITool in this assembly needs a public
        /// parameterless constructor, or the type initializer fails.
        /// </summary>
        static ToolEnumerator()
        {
            _tools = new Dictionary<ToolType, ITool>();

            // Reflect the executing assembly, all classes that implement ITool are put into
            // the cache
            Type type = typeof(ITool);
            var types = Assembly.GetExecutingAssembly().GetTypes().Where(p => type.IsAssignableFrom(p));
            foreach (var t in types)
            {
                if (!t.IsInterface && !t.IsAbstract)
                {
                    ITool instance = Activator.CreateInstance(t) as ITool;
                    if (instance != null)
                    {
                        // Two tools reporting the same ToolType make Add throw, which breaks the
                        // whole enumerator.
                        _tools.Add(instance.ToolType, instance);
                    }
                }
            }
        }

        // Create an object by using a cached tool object, returns null on invalid tool type
        public static BaseMeasurementObject Create(ToolType type, List<PointF> points)
        {
            // Returns the tool's result, which may also be null when the point count does not suit
            // the tool.
            if (_tools.ContainsKey(type))
                return _tools[type].CreateObject(points);
            return null;
        }
        /// <summary>
        /// Null for a tool type with no implementing class.
        /// </summary>
        public static ITool GetTool(ToolType t)
        {
            return _tools.ContainsKey(t) ? _tools[t] : null;
        }
    }
}
