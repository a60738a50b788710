/*
 * Base classes for user filter kernels. A CPU kernel overrides transform(src, dst), whose default
 * does nothing. A D3D11 kernel keeps its shader source and receives its pipeline and native handle
 * through internal setters. It exposes a D3D11Device built from that handle, and its default
 * transform returns true.
 */
namespace FilterLibNet
{
    public class FilterKernelCPU
    {
        public virtual void transform(Buffer src, Buffer dst)
        {
        }

        public FilterKernelCPU()
        {
        }
    }

    public class FilterKernelD3D11
    {
        private string _source;

        // Variables
        private unsafe brarerix.filter.d3d11.filter_d3d11* _filterHandle;
        private D3D11Device _device;
        private FilterPipeline _pipeline;

        // Methods
        internal void set_pipeline(FilterPipeline pipeline)
        {
            _pipeline = pipeline;
        }

        // Get the device pointer from the handle
        internal unsafe void set_filterHandle(brarerix.filter.d3d11.filter_d3d11* handle)
        {
            _filterHandle = handle;
            // Reads a pointer stored at byte offset 84 inside the native handle and wraps it; each
            // call replaces any earlier D3D11Device with a new one.
            brarerix.filter.d3d11.device_d3d11* handletemp = *(brarerix.filter.d3d11.device_d3d11**)((nint)handle + 84);
            _device = new D3D11Device(handletemp); // Set the device pointer
        }

        internal unsafe tisgx.D3D11.NativePixelShader* get_shader()
        {
            // Reads the shader pointer at byte offset 92 of the handle, so set_filterHandle must
            // have run first.
            return *(tisgx.D3D11.NativePixelShader**)((nint)_filterHandle + 92); // Get the value at offset 92
        }

        public FilterKernelD3D11(string shaderSource)
        {
            _source = shaderSource;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool transform(FilterImpl ctx, Buffer src, Buffer dst)
        {
            return true;
        }

        // Properties
        public string Source
        {
            get
            {
                return _source;
            }
        }

        public D3D11Device Device
        {
            get
            {
                return _device;
            }
        }

        public FilterPipeline Pipeline
        {
            get
            {
                return _pipeline;
            }
        }
        /// <summary>
        /// Returns the smallest power of two that is at least n, found by doubling. For example, n
        /// = 5 steps through 2, 4, 8 and returns 8; n = 4 returns 4; any n ≤ 1 returns 1.
        /// </summary>
        public int pow_2_size(int n)
        {
            int ret = 1; // Start with 1 (2^0)
            if(n > 1)
            {
                do
                {
                    ret <<= 1; // Multiply by 2
                }
                while (ret < n);
            }
            return ret;
        }
    }


}
