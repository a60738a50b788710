/*
 * Property id and fixed-layout struct for a color-enhance property: a 24-byte header, then value,
 * flags, capabilities, range and default.
 */
using System;

namespace ImageSource
{
    public enum COLOR_ENHANCE_PROP : uint
    {
        COLOR_ENHANCE_PROP_HARDWARE_BY8PATTERN = 12
    }

    public unsafe struct COLOR_ENHANCE_PROP_S
    {
        public fixed byte Property[24];
        public int Value;
        public uint Flags;
        public uint Capabilities;
        public int MinValue;
        public int MaxValue;
        public int Default;
    }
}
