/*
 * Managed wrappers over native filter structures. Buffer and BufferData read size and stride
 * straight from the native buffer. Filter walks the native parameter array once and wraps each
 * entry in the parameter class matching its reported type. Each parameter class keeps its pointer
 * cast to its own native layout.
 */
namespace FilterLibNet
{
    public partial class Buffer
    {
        /// <summary>
        /// Read from native memory on each access, so the values follow the native buffer.
        /// </summary>
        public unsafe int Width => _buffer->width;

        public unsafe int Height => _buffer->height;

        /// <summary>
        /// CPU buffers have no device texture, so viewers upload the pixels from BufferData.
        /// </summary>
        public System.IntPtr D3D11texture => System.IntPtr.Zero;
    }

    public partial class BufferData
    {
        /// <summary>
        /// Locks the buffer's pixels until Dispose.
        /// </summary>
        internal unsafe BufferData(brarerix.filter.buffer* buffer, AccesType accesType)
        {
            _buffer = buffer;
            // The access type reaches the native call as its enum number: RDonly is 0 and DIRECT
            // is 1.
            _ptr = Module1.LockBuffer(buffer, (int)accesType);
            // Size and stride are copied once, at lock time.
            _width = buffer->width;
            _height = buffer->height;
            _stride = buffer->stride;
        }
    }

    public partial class Filter
    {
        /// <summary>
        /// Takes the native filter and wraps each of its parameters in the class of its type.
        /// </summary>
        private unsafe void initialize(brarerix.filter.filter_base* filter)
        {
            _filter = filter;
            for (int i = 0; i < filter->parameter_count; i++)
            {
                brarerix.filter.filter_parameter_interface* p = filter->parameters[i];
                // Parameters whose type code matches none of the five cases get no wrapper, so
                // _parameters can hold fewer entries than parameter_count.
                switch ((ParameterType)Module1.GetParameterType(p))
                {
                    case ParameterType.Int: _parameters.Add(new IntFilterParameter(p)); break;
                    case ParameterType.Float: _parameters.Add(new FloatFilterParameter(p)); break;
                    case ParameterType.Range: _parameters.Add(new RangeFilterParameter(p)); break;
                    case ParameterType.Abs: _parameters.Add(new AbsFilterParameter(p)); break;
                    case ParameterType.Switch: _parameters.Add(new SwitchFilterParameter(p)); break;
                }
            }
        }
    }

    public partial class FilterParameter
    {
        /// <summary>
        /// Copies the native null-terminated name into a new string on every read.
        /// </summary>
        public unsafe string Name => new string(_baseParam->name);
    }

    public partial class IntFilterParameter
    {
        public unsafe IntFilterParameter(brarerix.filter.filter_parameter_interface* p) : base(p)
        {
            // The base class keeps the generic pointer. This typed view of the same memory is
            // valid only because initialize chose this class from the parameter's type code.
            _param = (brarerix.filter.NativeIntParameter*)p;
        }
    }

    public partial class FloatFilterParameter
    {
        public unsafe FloatFilterParameter(brarerix.filter.filter_parameter_interface* p) : base(p)
        {
            _param = (brarerix.filter.NativeFloatParameter*)p;
        }
    }

    public partial class RangeFilterParameter
    {
        public unsafe RangeFilterParameter(brarerix.filter.filter_parameter_interface* p) : base(p)
        {
            _param = (brarerix.filter.filter_parameter_range*)p;
        }
    }

    public partial class AbsFilterParameter
    {
        public unsafe AbsFilterParameter(brarerix.filter.filter_parameter_interface* p) : base(p)
        {
            _param = (brarerix.filter.filter_parameter_abs*)p;
        }
    }

    public partial class SwitchFilterParameter
    {
        public unsafe SwitchFilterParameter(brarerix.filter.filter_parameter_interface* p) : base(p)
        {
            _param = (brarerix.filter.filter_parameter_switch*)p;
        }
    }
}
