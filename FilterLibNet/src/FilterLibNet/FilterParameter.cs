/*
 * Typed wrappers over native filter parameter objects. The base class keeps the generic interface
 * pointer and reads the parameter kind. Each subclass keeps its own typed pointer, reads the
 * current value through a Module1 accessor at byte offset 72 and writes it through one at offset
 * 32. Default is read directly from memory at offset 112, and for range and absolute parameters so
 * are Minimum at 120 and Maximum at 124. Int and float kinds use the same offsets; only the
 * element type differs.
 */
using tisgx.D3D11;
using System.Runtime.InteropServices;
using std;
using brarerix.filter;
using brarerix.filter.d3d11;

namespace FilterLibNet {
public partial class
FilterParameter {
    /// <summary>
    /// _baseParam is separate from each subclass's _param: the Type getter uses only _baseParam,
    /// while Value, Default, Minimum and Maximum use only _param.
    /// </summary>
    protected
    unsafe brarerix.filter.filter_parameter_interface* _baseParam;
    public unsafe FilterParameter(brarerix.filter.filter_parameter_interface* p) {
        _baseParam = p;
    }

    public unsafe ParameterType
    Type {
        get {
            // The native kind code is cast to ParameterType without any check.
            return (ParameterType)Module1.GetParameterType(_baseParam);
        }
    }
}

public partial class
IntFilterParameter: FilterParameter {
    private
    unsafe brarerix.filter.NativeIntParameter* _param;
    public unsafe int
        Value {
            get {
                // Reads and writes go through different offsets of the same object: 72 for the
                // getter and 32 for the setter.
                return Module1.GetIntValue((std.NativeIntValueAccessor*)((nint)_param + 72));
            }

            set {
                // The int is forwarded unchanged; nothing here checks it against any bounds.
                Module1.SetIntValue((std.MultiNodeBase*)((nint)_param + 32), value);
            }
        }

    public unsafe int
        Default {
            get {
                // A raw 4-byte read with no Module1 call, so it returns whatever the native memory
                // holds at that moment.
                return *(int*)((nint)_param + 112);
            }
        }
}

public partial class FloatFilterParameter: FilterParameter {
    private
    unsafe brarerix.filter.NativeFloatParameter* _param;
    public unsafe float
        Value {
            get {
                return Module1.GetFloatValue((std.AltNodeBase*)((nint)_param + 72));
            }

            set {
                Module1.SetFloatValue((std.MapNodeBase*)((nint)_param + 32), value);
            }
        }

    public unsafe float
        Default {
            get {
            float returnValue = *(float*)((nint)_param + 112);
            return returnValue;
        }
    }
}

public partial class
RangeFilterParameter: FilterParameter {
    private
    unsafe brarerix.filter.filter_parameter_range* _param;
    public unsafe int
        Value {
            get {
                return Module1.GetIntValue((std.NativeIntValueAccessor*)((nint)_param + 72));
            }

            set {
                Module1.SetIntValue((std.MultiNodeBase*)((nint)_param + 32), value);
            }
        }

    public unsafe int
        Minimum {
            get {
                return *(int*)((nint)_param + 120);
            }
        }

    /// <summary>
    /// Maximum sits at offset 124, directly after Minimum's 4 bytes at 120.
    /// </summary>
    public unsafe int Maximum {
        get
        {
            return *(int*)((nint)_param + 124);
        }
    }

    public unsafe int
        Default {
            get {
                return *(int*)((nint)_param + 112);
            }
        }
}

public partial class
AbsFilterParameter: FilterParameter {
    private
    unsafe brarerix.filter.filter_parameter_abs* _param;
    public unsafe float
        Value {
            get {
                return Module1.GetFloatValue((std.AltNodeBase*)((nint)_param + 72));
            }

            set {
                // The float goes to native code unchanged; Minimum and Maximum are not applied
                // here.
                Module1.SetFloatValue((std.MapNodeBase*)((nint)_param + 32), value);
            }
        }

    public unsafe float
        Minimum {
            get {
            float returnValue = *(float*)((nint)_param + 120);
            return returnValue;
        }
    }

    public unsafe float
        Maximum {
            get {
            float returnValue = *(float*)((nint)_param + 124);
            return returnValue;
        }
    }

    public unsafe float
        Default {
            get {
            float returnValue = *(float*)((nint)_param + 112);
            return returnValue;
        }
    }
}

public partial class
SwitchFilterParameter: FilterParameter {
    private
    unsafe brarerix.filter.filter_parameter_switch* _param;
    public unsafe bool
        Value {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get {
                return Module1.GetBoolValue((std.AnyNodeC*)((nint)_param + 72));
            }

            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set {
                Module1.SetBoolValue((std.ListNodeBase*)((nint)_param + 32), value);
            }
        }

    public unsafe bool
        Default {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get {
                // Only one byte is read, and any nonzero byte counts as true.
                return *(byte*)((nint)_param + 112) != 0;
            }
        }
}
}
