using System;

namespace PluginInterface
{
    /// <summary>
    /// A plugin property that PluginManager publishes to the other plugins as "TypeName.Property".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExternalValueAttribute : Attribute
    {
    }

    /// <summary>
    /// A value stored in the host under a name, with the type of its first value.
    /// </summary>
    public class ExternalValueContainer
    {
        public ExternalValueContainer(Type type, object value)
        {
            ValueType = type;
            Value = value;
        }

        public Type ValueType { get; private set; }
        public object Value { get; set; }
    }
}
