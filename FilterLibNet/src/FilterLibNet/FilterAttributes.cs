/*
 * Attribute types that describe a filter kernel's source and destination image types and its named
 * parameters. Each parameter attribute inherits Name from FilterParamAttribute. The range form
 * carries an int minimum, maximum and default, the absolute form float ones, the switch form a
 * bool default and the list form a string default.
 */
namespace FilterLibNet
{
    public class FilterKernelAttribute : System.Attribute
    {
        public ImageType _srcType;
        public ImageType _dstType;

        public FilterKernelAttribute(ImageType srcType, ImageType dstType)
        {
            _srcType = srcType;
            _dstType = dstType;
        }
    }

    public class FilterParamAttribute : System.Attribute
    {
        public string Name;

        public FilterParamAttribute(string name)
        {
            Name = name;
        }
    }

    public class FilterParamRangeAttribute : FilterParamAttribute
    {
        public int Minimum;
        public int Maximum;
        public int Default;

        /// <summary>
        /// Values are stored as given; nothing checks that min ≤ default ≤ max.
        /// </summary>
        public FilterParamRangeAttribute(string name, int min, int max, int default_) : base(name)
        {
            Minimum = min;
            Maximum = max;
            Default = default_;
        }
    }

    public class FilterParamAbsoluteAttribute : FilterParamAttribute
    {
        public float Minimum;
        public float Maximum;
        public float Default;

        public FilterParamAbsoluteAttribute(string name, float min, float max, float default_) : base(name)
        {
            Minimum = min;
            Maximum = max;
            Default = default_;
        }
    }

    public class FilterParamSwitchAttribute : FilterParamAttribute
    {
        public bool Default;

        public FilterParamSwitchAttribute(string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool default_) : base(name)
        {
            Default = default_;
        }
    }

    public class FilterParamListAttribute : FilterParamAttribute
    {
        public string Default;

        /// <summary>
        /// The constructor takes only the name, so Default can be set only as a named argument
        /// where the attribute is applied.
        /// </summary>
        public FilterParamListAttribute(string name) : base(name)
        {
        }
    }
}
