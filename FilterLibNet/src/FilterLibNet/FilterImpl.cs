/*
 * FilterImplKernelFactory is a plain set of fields grouping device type, source and destination
 * image types, kernel type and pipeline. FilterImpl holds a native pointer that Filter's
 * constructor casts to filter_base.
 */
namespace FilterLibNet
{
    internal class FilterImplKernelFactory
    {
        // Fields
        public DeviceType DevType;
        public ImageType SrcType;
        public ImageType DestType;
        public System.Type FilterKernelType;

        public FilterPipeline Pipeline;
    }

    public class FilterImpl
    {
        private unsafe NativeFilterImpl *_filter;
        private FilterPipeline _pipeline;

        internal unsafe NativeFilterImpl* get_internal()
        {
            return _filter;
        }
    }
}
