namespace FilterLibNet
{
    /// <summary>
    /// How BufferData reaches the pixels: RDonly to read them, DIRECT to work on the buffer's own memory.
    /// </summary>
    public enum AccesType
    {
        RDonly,
        DIRECT,
    }

    /// <summary>
    /// Follows the native device_type.
    /// </summary>
    public enum DeviceType
    {
        CPU = brarerix.filter.@base.device_type.filterbase_device_type_cpu,
        D3D11 = brarerix.filter.@base.device_type.filterbase_device_type_d3d11,
    }

    /// <summary>
    /// Follows the native image_type (Filter casts the native code to it).
    /// </summary>
    public enum ImageType
    {
        Y8 = brarerix.filter.@base.image_type.filterbase_image_type_y8,
        Y16 = brarerix.filter.@base.image_type.filterbase_image_type_y16,
        RGB24 = brarerix.filter.@base.image_type.filterbase_image_type_rgb24,
        RGB32 = brarerix.filter.@base.image_type.filterbase_image_type_rgb32,
    }

    /// <summary>
    /// Follows the native parameter type code (FilterParameter casts it), one per parameter class.
    /// </summary>
    public enum ParameterType
    {
        Int,
        Float,
        Range,
        Abs,
        Switch,
    }
}
