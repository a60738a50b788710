using System;

namespace PluginInterface
{
    public enum PluginCategory
    {
        UserInterface,
        Capture,
    }

    public enum PluginType
    {
        UserInterface = PluginCategory.UserInterface,
    }

    /// <summary>
    /// Marks a PluginFactory for PluginManager. Plugins pass either a PluginType or a
    /// PluginCategory as int; both give the same Category.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginExportAttribute : Attribute
    {
        public PluginExportAttribute(int category)
        {
            Category = (PluginCategory)category;
        }

        public PluginExportAttribute(PluginType type) : this((int)type)
        {
        }

        public PluginCategory Category { get; private set; }
    }

    public abstract class PluginFactory
    {
        protected PluginFactory(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public abstract Plugin CreateInstance(IPluginContext ctx);
    }

    /// <summary>
    /// Creates plugin T through its (IPluginContext) constructor.
    /// </summary>
    public class PluginFactory<T> : PluginFactory where T : Plugin
    {
        public PluginFactory(string name) : base(name)
        {
        }

        public override Plugin CreateInstance(IPluginContext ctx)
        {
            return (T)Activator.CreateInstance(typeof(T), ctx);
        }
    }
}
