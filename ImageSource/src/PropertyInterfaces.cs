/*
 * Typed views on a property: a push button, a string pick list, a numeric value with range,
 * default and unit, and a settable set of binning and skipping formats.
 */
using System.Collections.Generic;

namespace ImageSource
{
    public interface ButtonInterface : PropertyInterface
    {
        void Push();
    }

    public interface BinningSkippingProperty
    {
        IEnumerable<BinningSkippingDesc> Formats { get; set; }
    }

    public interface ListValueInterface : PropertyInterface
    {
        string Value { get; set; }

        string Default { get; }

        IEnumerable<string> Values { get; }

    }

    public interface AbsoluetValueInterface : PropertyInterface
    {
        double Value { get; set; }

        double Minimum { get; }
        double Maximum { get; }
        double Default { get; }
        string Unit { get; }

        /// <summary>
        /// Tells how the value maps to a scale: linear, logarithmic or other.
        /// </summary>
        AbsoluteValueDimFunction DimFunction { get; }

    }

    public enum AbsoluteValueDimFunction
    {
        Linear = 1,
        Log = 2,
        Other = 3
    }
}
