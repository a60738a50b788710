// Stand-in for the native filter core's structs that FilterLibNet points at (brarerix.filter buffer, device,
// filter_base, the filter parameter objects, device_type/image_type, the D3D11 device and filter, and the std node
// kinds the parameter classes address). Layouts are this stand-in's own; the parameter objects keep the byte offsets
// the managed parameter classes read (+32 write node, +72 read node, +112 default, +120 minimum, +124 maximum).
using System.Runtime.InteropServices;

namespace brarerix.filter.@base
{
    public enum device_type : int
    {
        filterbase_device_type_cpu = 0,
        filterbase_device_type_d3d11 = 1,
    }

    /// <summary>Pixel layout of a buffer; the bytes per pixel are the low byte of the code.</summary>
    public enum image_type : int
    {
        filterbase_image_type_y8 = 0x001,
        filterbase_image_type_y16 = 0x102,
        filterbase_image_type_rgb24 = 0x203,
        filterbase_image_type_rgb32 = 0x304,
    }
}

namespace brarerix.filter
{
    /// <summary>Pixel memory with its geometry; <c>next</c> links it into its pool's free list.</summary>
    public unsafe struct buffer
    {
        public int width;
        public int height;
        public int stride;
        public @base.image_type type;
        public byte* data;
        public int locks;
        public int pooled;
        public buffer* next;
    }

    /// <summary>Lives in the 16 bytes the managed Device allocates.</summary>
    public struct device
    {
        public @base.device_type type;
        public int live;
    }

    public unsafe struct filter_base
    {
        public byte enabled;
        public @base.image_type input_type;
        public @base.image_type output_type;
        public int parameter_count;
        public filter_parameter_interface** parameters;
    }

    [StructLayout(LayoutKind.Explicit, Size = 136)]
    public unsafe struct filter_parameter_interface
    {
        [FieldOffset(0)] public int type;
        [FieldOffset(8)] public sbyte* name;
        [FieldOffset(32)] public void* write_node;   // points at value
        [FieldOffset(72)] public void* read_node;    // points at value
        [FieldOffset(112)] public int default_value;
        [FieldOffset(120)] public int minimum;
        [FieldOffset(124)] public int maximum;
        [FieldOffset(128)] public int value;
    }

    // The typed parameter objects share the layout of filter_parameter_interface.
    [StructLayout(LayoutKind.Sequential, Size = 136)] public struct NativeIntParameter { }
    [StructLayout(LayoutKind.Sequential, Size = 136)] public struct NativeFloatParameter { }
    [StructLayout(LayoutKind.Sequential, Size = 136)] public struct filter_parameter_range { }
    [StructLayout(LayoutKind.Sequential, Size = 136)] public struct filter_parameter_abs { }
    [StructLayout(LayoutKind.Sequential, Size = 136)] public struct filter_parameter_switch { }
}

namespace brarerix.filter.d3d11
{
    /// <summary>2D transform state of a drawing device: the current matrix, the pending one and a small stack.</summary>
    public unsafe struct device_d3d11
    {
        public fixed float current[6];
        public fixed float pending[6];
        public fixed float stack[6 * 16];
        public int depth;
    }

    /// <summary>A shader filter: its device at +84 and its pixel shader at +92, where FilterKernelD3D11 reads them.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 100)]
    public unsafe struct filter_d3d11
    {
        [FieldOffset(84)] public device_d3d11* device;
        [FieldOffset(92)] public tisgx.D3D11.NativePixelShader* shader;
    }
}

namespace tisgx.D3D11
{
    public struct NativePixelShader { }
}

namespace std
{
    // Value nodes inside a parameter object; each holds a pointer to the parameter's value.
    public struct NativeIntValueAccessor { }
    public struct MultiNodeBase { }
    public struct AltNodeBase { }
    public struct MapNodeBase { }
    public struct AnyNodeC { }
    public struct ListNodeBase { }
}

/// <summary>The native part of a managed FilterImpl.</summary>
public struct NativeFilterImpl { }

/// <summary>A pipeline: its device and its pool of buffers.</summary>
public unsafe struct filter_pipeline
{
    public brarerix.filter.device* device;
    public buffer_pool pool;
}

public unsafe struct buffer_pool
{
    public brarerix.filter.buffer* free;
    public int free_count;
    public int total;
}
