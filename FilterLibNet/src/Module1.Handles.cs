/*
 * Static helpers that reach into native object layouts of a 32-bit build by reading and writing
 * 4-byte words at fixed offsets. One group stores a GCHandle's value in a native word, so native
 * structs can point at a managed FilterImpl or PropertyInfo; the order is Alloc (no target), Write
 * (set the target), Read, and Free (which also zeroes the word). Another group handles pairs made
 * of an object pointer at offset 0 and a control word at offset 4: release calls
 * ReleaseSharedCount only when the control word is nonzero, and moves copy both words and then
 * zero the source. Four sets of methods manage three-word vectors of parameter proxy pointers
 * (first, last, end): they count items, grow capacity, reallocate and clear, and delete each
 * nonzero slot before freeing the block. The rest read parameter values, string data, buffers and
 * ranges at fixed offsets.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal unsafe partial class Module1
{
    /// <summary>
    /// Resolves two GCHandles packed into the slot: the word at offset 0 gives the FilterImpl and
    /// the word at offset 4 gives the PropertyInfo. The property is then read through reflection on
    /// that filter instance. The result is unboxed as int, so the property must return a boxed int
    /// or the cast throws InvalidCastException.
    /// </summary>
    internal static int ReadPropertyValue(FilterLibNet.FilterSlot* self)
    {
        return (int)ReadPropertyInfo((PropertyHandleRef*)((byte*)self + 4)).GetValue(ReadFilterImpl((FilterHandleRef*)self));
    }

    [SecuritySafeCritical]
    internal static PropertyInfo ReadPropertyInfo(PropertyHandleRef* self)
    {
        // The first word holds the GCHandle value as a 32-bit int. It must have been filled by
        // AllocPropertyHandle; a zero word makes the explicit conversion to GCHandle throw.
        IntPtr handle = new IntPtr(*(int*)self);
        GCHandle gCHandle = (GCHandle)handle;
        // AllocPropertyHandle creates the handle with a null target, so this returns null until
        // WritePropertyInfo has run.
        return (PropertyInfo)gCHandle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static PropertyHandleRef* WritePropertyInfo(PropertyHandleRef* self, PropertyInfo property)
    {
        // Changes the target of the existing handle in place. The stored handle value does not
        // change, so every native copy of this word resolves to the new PropertyInfo.
        IntPtr handle = new IntPtr(*(int*)self);
        GCHandle gCHandle = (GCHandle)handle;
        gCHandle.Target = property;
        return self;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreePropertyHandle(PropertyHandleRef* self)
    {
        // The handle is freed first and the word is zeroed afterwards. Any later Read, Write or
        // Free on this reference then meets a zero handle rather than a freed one.
        IntPtr handle = new IntPtr(*(int*)self);
        GCHandle gCHandle = (GCHandle)handle;
        gCHandle.Free();
        *(int*)self = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static PropertyHandleRef* AllocPropertyHandle(PropertyHandleRef* self)
    {
        // Allocates a handle with no target and keeps only its low 32 bits, matching the 4-byte
        // slot that the Read, Write and Free helpers decode.
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(int*)self = (int)handle.ToPointer();
        return self;
    }

    [SecuritySafeCritical]
    internal static FilterLibNet.FilterImpl ReadFilterImpl(FilterHandleRef* self)
    {
        // Same decoding as ReadPropertyInfo, but the target is cast to FilterImpl. A handle whose
        // target is of another type makes the cast throw.
        IntPtr handle = new IntPtr(*(int*)self);
        GCHandle gCHandle = (GCHandle)handle;
        return (FilterLibNet.FilterImpl)gCHandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static FilterHandleRef* WriteFilterImpl(FilterHandleRef* self, FilterLibNet.FilterImpl filter)
    {
        // Retargets the filter handle in place; the native word keeps the same value.
        IntPtr handle = new IntPtr(*(int*)self);
        GCHandle gCHandle = (GCHandle)handle;
        gCHandle.Target = filter;
        return self;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeFilterHandle(FilterHandleRef* self)
    {
        // The handle is freed, then the word is zeroed so the reference reads as empty.
        IntPtr handle = new IntPtr(*(int*)self);
        GCHandle gCHandle = (GCHandle)handle;
        gCHandle.Free();
        *(int*)self = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static FilterHandleRef* AllocFilterHandle(FilterHandleRef* self)
    {
        // The filter reference starts with a null target; WriteFilterImpl must run before
        // ReadFilterImpl returns anything useful.
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(int*)self = (int)handle.ToPointer();
        return self;
    }

    internal static tisgx.D3D11.NativePixelShader* ReadPixelShader(std.PixelShaderRef* self)
    {
        // A plain pointer read from the first word; no reference count changes.
        return *(tisgx.D3D11.NativePixelShader**)self;
    }

    internal static ID3D11DeviceContext* ReadDeviceContext(ATL.DeviceContextRef* self)
    {
        return *(ID3D11DeviceContext**)self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasHandleValue(std.HandleSlot* self)
    {
        // True when the pair's object-pointer word is nonzero. Only offset 0 is checked; the
        // control word at offset 4 is not.
        return *(int*)self != 0;
    }

    internal static tisgx.D3D11.D3D11ShaderParameter* ReadShaderParameter(std.HandleSlot* self)
    {
        return *(tisgx.D3D11.D3D11ShaderParameter**)self;
    }

    internal static void ReleaseShaderParameter(std.HandleSlot* self)
    {
        // The control word at offset 4 is released only when present, so an empty or moved-from
        // pair does nothing. Neither word is cleared here.
        uint control = *(uint*)((byte*)self + 4);
        if (control != 0)
        {
            ReleaseSharedCount(control);
        }
    }

    /// <summary>
    /// Takes ownership: both words are copied, then the source is zeroed, so a later
    /// ReleaseShaderParameter on _Right finds no control word. Anything self held before is
    /// overwritten without a release.
    /// </summary>
    internal static std.HandleSlot* MoveShaderHandle(std.HandleSlot* self, std.HandleSlot* _Right)
    {
        *(int*)self = *(int*)_Right;
        *(int*)((byte*)self + 4) = *(int*)((byte*)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((byte*)_Right + 4) = 0;
        return self;
    }

    internal static ushort* GetElementAt(ATL.CategoryRecord* self, int nIndex)
    {
        // Record layout is a data pointer at offset 0 and an element count at offset 4, with
        // 2-byte elements. For example, nIndex 3 with count 5 returns data + 6. A negative index
        // or an index equal to the count goes to RaiseSehException instead.
        if (nIndex >= 0 && nIndex < *(int*)((byte*)self + 4))
        {
            return (ushort*)(nIndex * 2 + *(int*)self);
        }
        RaiseSehException(3221225612u, 1u);
        // Reached only if RaiseSehException returns to its caller.
        return null;
    }

    internal static void ResetBuffer(ATL.CategoryRecord* self)
    {
        // The block is freed only when the data word is nonzero. The words at offsets 4 and 8 are
        // zeroed in every case, leaving the record in the state InitBuffer produces.
        uint data = *(uint*)self;
        if (data != 0)
        {
            free((void*)data);
            *(int*)self = 0;
        }
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
    }

    internal static int GetBufferSize(ATL.CategoryRecord* self)
    {
        // Returns the same count word that GetElementAt uses as its upper bound.
        return *(int*)((byte*)self + 4);
    }

    internal static ATL.CategoryRecord* InitBuffer(ATL.CategoryRecord* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    internal static void AddImageType(std.ImageRange* self, brarerix.filter.@base.image_type* _Val)
    {
        PushImageType(self, _Val);
    }

    internal static void DisposeImageTypes(std.ImageRange* self)
    {
        ReleaseImageVector(self);
    }

    /// <summary>
    /// Moves all three words from _Right and zeroes _Right, so a later dispose of _Right has
    /// nothing to release. The previous contents of self are overwritten without being disposed.
    /// </summary>
    internal static std.ImageRange* MoveImageTypes(std.ImageRange* self, std.ImageRange* _Right)
    {
        *(int*)self = *(int*)_Right;
        *(int*)((byte*)self + 4) = *(int*)((byte*)_Right + 4);
        *(int*)((byte*)self + 8) = *(int*)((byte*)_Right + 8);
        *(int*)_Right = 0;
        *(int*)((byte*)_Right + 4) = 0;
        *(int*)((byte*)_Right + 8) = 0;
        return self;
    }

    internal static std.ImageRange* InitImageTypes(std.ImageRange* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    internal static std.ListIterator* CopyNodeHandle(std.KeyListHolder* self, std.ListIterator* iterator)
    {
        *(int*)iterator = *(int*)self;
        return iterator;
    }

    internal static void ReleaseLinkHandle(std.SharedHandlePair* self)
    {
        uint control = *(uint*)((byte*)self + 4);
        if (control != 0)
        {
            ReleaseSharedCount(control);
        }
    }

    [SpecialName]
    internal static std.SharedHandlePair* MoveLinkHandle(std.SharedHandlePair* self, std.SharedHandlePair* _Other)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        // Self's two words are zeroed before AssignFilterHandle copies from _Other, so the
        // assignment always starts from an empty pair.
        AssignFilterHandle((std.FilterHandleRef*)self, (std.FilterHandleRef*)_Other);
        return self;
    }

    internal static std.GtPtr* GetNodeAt(std.GtRange* self, uint _Pos)
    {
        // Nodes sit 24 bytes apart from the base pointer in the first word; _Pos 2 gives base +
        // 48. The position is not checked against GetNodeCount.
        return (std.GtPtr*)((int)(_Pos * 24u) + *(int*)self);
    }

    internal static uint GetNodeCount(std.GtRange* self)
    {
        // The byte distance between the words at offsets 0 and 4, divided by the 24-byte node
        // size. A 72-byte span gives 3.
        return (uint)((*(int*)((byte*)self + 4) - *(int*)self) / 24);
    }

    internal static void AddNode(std.GtRange* self, std.GtPtr* _Val)
    {
        PushNode(self, _Val);
    }

    internal static void ClearNodes(std.GtRange* self)
    {
        ReleaseNodeVector(self);
    }

    internal static std.GtRange* InitNodes(std.GtRange* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    internal static void DestroyLo(std.AnyNodeA* self)
    {
        DestroyAnyNodeACore(self);
    }

    internal static void DestroyLq(std.AnyNodeB* self)
    {
        DestroyAnyNodeBCore(self);
    }

    internal static void DestroyLr(std.AnyNodeC* self)
    {
        DestroyAnyNodeCCore(self);
    }

    internal static void DestroyLs(std.ListNodeBase* self)
    {
        DestroyListNodeCore(self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetLtFlag(brarerix.filter.NativeBoolParameter* self)
    {
        // Reading goes through the sub-object at offset 72, while SetLtFlag writes through the one
        // at offset 32, so the two calls use different parts of the parameter.
        return GetAnyNodeCValue((std.AnyNodeC*)((byte*)self + 72));
    }

    internal static void SetLtFlag(brarerix.filter.NativeBoolParameter* self, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        SetListNodeValue((std.ListNodeBase*)((byte*)self + 32), value);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLtEnabled(brarerix.filter.NativeBoolParameter* self)
    {
        // Reads the raw byte at offset 112; any nonzero value counts as true.
        return *((byte*)self + 112) != 0;
    }

    internal static void DestroyLu(std.AltNodeBase* self)
    {
        DestroyAltNodeCore(self);
    }

    internal static void DestroyLv(std.MapNodeBase* self)
    {
        DestroyMapNodeCore(self);
    }

    internal static float GetDwValue(brarerix.filter.NativeFloatParameter* self)
    {
        // Same split as the bool parameter: the value is read through offset 72 and written
        // through offset 32.
        return GetAltNodeValue((std.AltNodeBase*)((byte*)self + 72));
    }

    internal static void SetDwValue(brarerix.filter.NativeFloatParameter* self, float value)
    {
        SetMapNodeValue((std.MapNodeBase*)((byte*)self + 32), value);
    }

    internal static float GetDwStoredFloat(brarerix.filter.NativeFloatParameter* self)
    {
        // Reads the float at offset 112 directly, without going through the accessor at offset 72
        // that GetDwValue uses.
        return *(float*)((byte*)self + 112);
    }

    internal static float GetLwMax(brarerix.filter.NativeFloatRange* self)
    {
        // The range stores its minimum at offset 120 and its maximum at offset 124. Nothing here
        // checks that min is not above max.
        return *(float*)((byte*)self + 124);
    }

    internal static float GetLwMin(brarerix.filter.NativeFloatRange* self)
    {
        return *(float*)((byte*)self + 120);
    }

    internal static void DestroyLx(std.NativeIntValueAccessor* self)
    {
        DestroyIntAccessorCore(self);
    }

    internal static void DestroyLy(std.MultiNodeBase* self)
    {
        DestroyMultiNodeCore(self);
    }

    internal static int GetDvValue(brarerix.filter.NativeIntParameter* self)
    {
        // The int parameter uses the same layout as the float one: read through offset 72, write
        // through offset 32, and a raw stored value at offset 112.
        return GetIntAccessorValue((std.NativeIntValueAccessor*)((byte*)self + 72));
    }

    internal static void SetDvValue(brarerix.filter.NativeIntParameter* self, int value)
    {
        SetMultiNodeValue((std.MultiNodeBase*)((byte*)self + 32), value);
    }

    internal static int GetDvStoredInt(brarerix.filter.NativeIntParameter* self)
    {
        return *(int*)((byte*)self + 112);
    }

    internal static int GetLzMax(brarerix.filter.NativeIntRange* self)
    {
        // Int range bounds use the same offsets as the float range: 120 for the minimum and 124
        // for the maximum.
        return *(int*)((byte*)self + 124);
    }

    internal static int GetLzMin(brarerix.filter.NativeIntRange* self)
    {
        return *(int*)((byte*)self + 120);
    }

    internal static brarerix.filter.buffer* GetMaBuffer(std.BufferSharedPtr* self)
    {
        // A non-owning read of the buffer pointer; the control word at offset 4 is not touched.
        return *(brarerix.filter.buffer**)self;
    }

    internal static void ReleaseMa(std.BufferSharedPtr* self)
    {
        uint control = *(uint*)((byte*)self + 4);
        if (control != 0)
        {
            ReleaseSharedCount(control);
        }
    }

    internal static brarerix.filter.@base.device_handle* GetDeviceHandle(std.DeviceSharedPtr* self)
    {
        return *(brarerix.filter.@base.device_handle**)self;
    }

    internal static void ReleaseDeviceHandle(std.DeviceSharedPtr* self)
    {
        uint control = *(uint*)((byte*)self + 4);
        if (control != 0)
        {
            ReleaseSharedCount(control);
        }
    }

    [SpecialName]
    internal static std.DeviceSharedPtr* MoveDeviceHandle(std.DeviceSharedPtr* self, std.DeviceSharedPtr* _Other)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        // Self is zeroed first so that AssignDeviceHandle starts from an empty pointer and control
        // pair.
        AssignDeviceHandle((std.DeviceHandleRef*)self, (std.DeviceHandleRef*)_Other);
        return self;
    }

    internal static long GetTimePoint(std.chrono.ChronoValue* self)
    {
        // The time point is a single 64-bit count stored at offset 0.
        return *(long*)self;
    }

    internal static brarerix.filter.@base.buffer_handle* GetBufferHandle(std.FilterBuffer* self)
    {
        return *(brarerix.filter.@base.buffer_handle**)self;
    }

    internal static void ReleaseBufferHandle(std.FilterBuffer* self)
    {
        uint control = *(uint*)((byte*)self + 4);
        if (control != 0)
        {
            ReleaseSharedCount(control);
        }
    }

    internal static sbyte* TakeCString(msclr.interop.details.CharBuffer* self)
    {
        // Hands the pointer to the caller and zeroes the stored word. A FreeCString on this buffer
        // afterwards passes a null pointer instead of freeing memory the caller now owns.
        int data = *(int*)self;
        *(int*)self = 0;
        return (sbyte*)data;
    }

    internal static sbyte* GetCString(msclr.interop.details.CharBuffer* self)
    {
        return *(sbyte**)self;
    }

    internal static void FreeCString(msclr.interop.details.CharBuffer* self)
    {
        // Frees whatever pointer is stored; the word itself keeps its value.
        FreeNative((void*)*(int*)self);
    }

    internal static msclr.interop.details.CharBuffer* AllocCString(msclr.interop.details.CharBuffer* self, uint _size)
    {
        *(int*)self = (int)AllocNative(_size);
        return self;
    }

    internal static void ResizeString(std.GtPtr* self, uint _Newsize, sbyte _Ch)
    {
        // The current length is the word at offset 16. With length 5, a _Newsize of 8 appends 3
        // copies of _Ch, while a _Newsize of 5 or less goes to ResizeNameString.
        uint size = *(uint*)((byte*)self + 16);
        if (_Newsize <= size)
        {
            ResizeNameString(self, _Newsize);
        }
        else
        {
            AppendChars(self, _Newsize - size, _Ch);
        }
    }

    internal static sbyte* GetStringData(std.GtPtr* self)
    {
        sbyte* data = (sbyte*)self;
        // The word at offset 20 picks where the characters live. At 16 or more, the first word is
        // a pointer to them. Below 16, they are stored inline from offset 0 of the struct itself,
        // so a value of 15 returns self.
        if (16u <= *(uint*)((byte*)self + 20))
        {
            data = *(sbyte**)self;
        }
        return data;
    }

    internal static sbyte* GetStringDataAt(std.GtPtr* self, uint _Off)
    {
        sbyte* data = (sbyte*)self;
        if (16u <= *(uint*)((byte*)self + 20))
        {
            data = *(sbyte**)self;
        }
        // Adds _Off bytes to the chosen start. The offset is not compared with the length at
        // offset 16.
        return (sbyte*)((byte*)data + (int)_Off);
    }

    internal static void ReleaseNf(std.NodeAllocHandle* self)
    {
        // Frees one 12-byte block whose address is in the first word.
        FreeAligned((void*)*(int*)self, 1u, 12u);
    }

    internal static void ReleaseNg(std.TokenSequence* self)
    {
        FreeAligned((void*)*(int*)self, 1u, 12u);
    }

    /// <summary>
    /// Has nothing to release, so destroying it does no work; the same holds for the next two
    /// methods.
    /// </summary>
    internal static void DestroyNk(std.StringHolder* self)
    {
    }

    internal static void DestroyNo(std.NodeCore* self)
    {
    }

    internal static void DestroyNs(std.NodeCoreView* self)
    {
    }

    internal static void ReleaseNt(std.BufferSharedRef* self)
    {
        uint control = *(uint*)((byte*)self + 4);
        if (control != 0)
        {
            // Same release rule as the other pairs: only a nonzero control word is released.
            ReleaseSharedCount(control);
        }
    }

    internal static brarerix.filter.buffer* GetNtBuffer(std.BufferSharedRef* self)
    {
        return *(brarerix.filter.buffer**)self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsSameIx(std.TreeIterator* self, std.TreeIterator* _Right)
    {
        // Two iterators are equal when they point at the same node; only the pointer words are
        // compared.
        return *(int*)self == *(int*)_Right;
    }

    internal static brarerix.filter.filter_parameter_interface** GetIxParams(std.TreeIterator* self)
    {
        // Returns the address of the field 8 bytes into the current node, not the value stored
        // there.
        return (brarerix.filter.filter_parameter_interface**)(*(int*)self + 8);
    }

    internal static std.ListIterator* InitIy(std.ListIterator* self, std.NodeBlock* _Pnode, std.AllocView* _Plist)
    {
        *(int*)self = (int)_Pnode;
        return self;
    }

    internal static std.NodeBlock** GetNuNode(std.NodeVectorHeader* self)
    {
        return (std.NodeBlock**)self;
    }

    internal static void ReleaseNw(std.NodeVectorHeader* self)
    {
        FreeAligned((void*)*(int*)self, 1u, 12u);
    }

    internal static float** GetNxFloatsAt(std.FloatBufferPair* self)
    {
        // For this pair, the At accessor returns the address of the second word (offset 4) and the
        // other two return the address of the first word.
        return (float**)((byte*)self + 4);
    }

    internal static float** GetNxFloats(std.FloatBufferPair* self)
    {
        return (float**)self;
    }

    internal static float** GetNxFloatsCopy(std.FloatBufferPair* self)
    {
        return (float**)self;
    }

    internal static std.FloatAllocator* CastNx(std.FloatBufferPair* self)
    {
        return (std.FloatAllocator*)self;
    }

    /// <summary>
    /// Zeroing all three words is the empty state; ReleaseIt skips such a buffer because its first
    /// word is zero.
    /// </summary>
    internal static std.FloatBufferPair* InitNx(std.FloatBufferPair* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    internal static void ReleaseIt(std.FloatBuffer* self)
    {
        uint data = *(uint*)self;
        if (data != 0)
        {
            // Capacity is (end - first) >> 2 floats, freed with element size 4; for example, an
            // end 40 bytes past first frees 10 elements. All three words are then zeroed, so
            // calling again does nothing.
            FreeAligned((void*)data, (uint)((int)(*(uint*)((byte*)self + 8) - data) >> 2), 4u);
            *(int*)self = 0;
            *(int*)((byte*)self + 4) = 0;
            *(int*)((byte*)self + 8) = 0;
        }
    }

    /// <summary>
    /// Moves all three words from _Right and zeroes _Right. Self's old block is overwritten without
    /// being freed, so it has to be released with ReleaseIt first if it held one.
    /// </summary>
    internal static void MoveIt(std.FloatBuffer* self, std.FloatBuffer* _Right, std.AllocTag tag)
    {
        *(int*)self = *(int*)_Right;
        *(int*)((byte*)self + 4) = *(int*)((byte*)_Right + 4);
        *(int*)((byte*)self + 8) = *(int*)((byte*)_Right + 8);
        *(int*)_Right = 0;
        *(int*)((byte*)_Right + 4) = 0;
        *(int*)((byte*)_Right + 8) = 0;
    }

    internal static void ReleaseNz(std.SharedHandleBase* self)
    {
        uint control = *(uint*)((byte*)self + 4);
        if (control != 0)
        {
            ReleaseSharedCount(control);
        }
    }

    internal static FilterLibNet.NativeFilterKernelD3D11* GetKernel(std.SharedHandleBase* self)
    {
        // A non-owning read of the kernel pointer from the first word.
        return *(FilterLibNet.NativeFilterKernelD3D11**)self;
    }

    internal static void ReleaseOa(std.SharedHandleAlt* self)
    {
        uint control = *(uint*)((byte*)self + 4);
        if (control != 0)
        {
            ReleaseSharedCount(control);
        }
    }

    internal static brarerix.filter.@base.image_type** GetImageTypesAt(std.ColorAllocHandle* self)
    {
        // Offset 4 is the second word of the three-word block; GetImageTypes returns the first.
        return (brarerix.filter.@base.image_type**)((byte*)self + 4);
    }

    internal static brarerix.filter.@base.image_type** GetImageTypes(std.ColorAllocHandle* self)
    {
        return (brarerix.filter.@base.image_type**)self;
    }

    internal static std.ImageAllocator* CastOb(std.ColorAllocHandle* self)
    {
        return (std.ImageAllocator*)self;
    }

    internal static std.ColorAllocHandle* InitOb(std.ColorAllocHandle* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    /// <summary>
    /// The holder is used as its deleter at the same address, with no offset.
    /// </summary>
    internal static std.ListParamDeleter* CastOd(std.ListParamHolder* self)
    {
        return (std.ListParamDeleter*)self;
    }

    internal static std.BoolParamDeleter* CastOf(std.BoolParamHolder* self)
    {
        return (std.BoolParamDeleter*)self;
    }

    internal static std.FloatParamDeleter* CastOh(std.FloatParamHolder* self)
    {
        return (std.FloatParamDeleter*)self;
    }

    internal static std.IntParamDeleter* CastOj(std.IntParamHolder* self)
    {
        return (std.IntParamDeleter*)self;
    }

    internal static std.IntSlot** GetJcAt(std.JcSlots* self)
    {
        // Same pattern: the At accessor returns the address of offset 4, and GetJc returns the
        // address of offset 0.
        return (std.IntSlot**)((byte*)self + 4);
    }

    internal static std.IntSlot** GetJc(std.JcSlots* self)
    {
        return (std.IntSlot**)self;
    }

    internal static std.IntParamVector* CastOl(std.JcSlots* self)
    {
        return (std.IntParamVector*)self;
    }

    internal static std.JcSlots* InitOl(std.JcSlots* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    internal static void ClearListVector(std.IntVector* self)
    {
        // The vector is three words: first element, one past the last element, and end of
        // capacity. Nothing happens when first is zero.
        uint first = *(uint*)self;
        if (first != 0)
        {
            std.IntSlot* ptr = (std.IntSlot*)first;
            std.IntSlot* last = *(std.IntSlot**)((byte*)self + 4);
            while (ptr != last)
            {
                // Each slot holds an owned proxy pointer. Nonzero slots are passed to
                // DeleteListParam together with the slot address, and zero slots are skipped.
                int item = *(int*)ptr;
                if (item != 0)
                {
                    DeleteListParam((std.ListParamDeleter*)ptr, item);
                }
                ptr = (std.IntSlot*)((byte*)ptr + 4);
            }
            first = *(uint*)self;
            // Frees the block using its capacity in elements, (end - first) >> 2, at 4 bytes each,
            // then zeroes all three words.
            FreeAligned((void*)first, (uint)((int)(*(uint*)((byte*)self + 8) - first) >> 2), 4u);
            *(int*)self = 0;
            *(int*)((byte*)self + 4) = 0;
            *(int*)((byte*)self + 8) = 0;
        }
    }

    /// <summary>
    /// Deletes every nonzero slot in the old block and frees it, then installs _Newvec. Slots still
    /// nonzero in the old block are deleted, so elements that must survive need zeroed old slots.
    /// Example: _Newsize 3 and _Newcapacity 6 set last to _Newvec + 12 and end to _Newvec + 24.
    /// </summary>
    internal static void ReallocListVector(std.IntVector* self, std.IntSlot* _Newvec, uint _Newsize, uint _Newcapacity)
    {
        uint first = *(uint*)self;
        if (first != 0)
        {
            std.IntSlot* ptr = (std.IntSlot*)first;
            std.IntSlot* last = *(std.IntSlot**)((byte*)self + 4);
            while (ptr != last)
            {
                int item = *(int*)ptr;
                if (item != 0)
                {
                    DeleteListParam((std.ListParamDeleter*)ptr, item);
                }
                ptr = (std.IntSlot*)((byte*)ptr + 4);
            }
            first = *(uint*)self;
            FreeAligned((void*)first, (uint)((int)(*(uint*)((byte*)self + 8) - first) >> 2), 4u);
        }
        *(int*)self = (int)_Newvec;
        *(int*)((byte*)self + 4) = (int)_Newsize * 4 + (int)_Newvec;
        *(int*)((byte*)self + 8) = (int)_Newcapacity * 4 + (int)_Newvec;
    }

    internal static uint CalcListGrowth(std.IntVector* self, uint _Newsize)
    {
        // Capacity in elements comes from the end and first words. The new capacity grows by half:
        // capacity 10 gives 15, which is returned for _Newsize 12, while _Newsize 20 is returned
        // as is. An empty vector (capacity 0) returns _Newsize.
        uint capacity = (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
        uint half = capacity >> 1;
        // If capacity + half would pass the cap that GetListMaxSize returns, the growth step is
        // skipped and exactly _Newsize is returned.
        if (capacity <= 1073741823u - half)
        {
            return (capacity + half >= _Newsize) ? (capacity + half) : _Newsize;
        }
        return _Newsize;
    }

    internal static void RelocateListVector(std.IntVector* self, std.IntSlot* _First, std.IntSlot* _Last, std.IntSlot* _Dest)
    {
        // Moving slots into _Dest is done by MoveListItems, using this vector as its allocator.
        MoveListItems(_First, _Last, _Dest, (std.IntParamVector*)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasListItems(std.IntVector* self)
    {
        // Compares end with last, so this is true when spare capacity remains and false when the
        // vector is full, including the all-zero empty state.
        return *(int*)((byte*)self + 8) != *(int*)((byte*)self + 4);
    }

    internal static uint GetListMaxSize(std.IntVector* self)
    {
        // A fixed cap on the element count. At 4 bytes per slot, 1073741823 slots make 4294967292
        // bytes, which still fits in 32 bits.
        return 1073741823u;
    }

    internal static uint GetListCount(std.IntVector* self)
    {
        // The size in elements is (last - first) >> 2; a 12-byte span gives 3.
        return (uint)(*(int*)((byte*)self + 4) - *(int*)self >> 2);
    }

    internal static std.IntSlot* AllocListItems(std.IntParamVector* self, uint _Count)
    {
        // Requests _Count slots of 4 bytes each, matching the sizes later passed to FreeListItems.
        return (std.IntSlot*)AllocateAligned(_Count, 4u, true);
    }

    internal static void FreeListItems(std.IntParamVector* self, std.IntSlot* _Ptr, uint _Count)
    {
        FreeAligned((void*)_Ptr, _Count, 4u);
    }

    /// <summary>
    /// Reads the proxy pointer stored in a single slot.
    /// </summary>
    internal static FilterLibNet.list_param_proxy* GetListParamProxy(std.IntSlot* self)
    {
        return *(FilterLibNet.list_param_proxy**)self;
    }

    internal static std.BoolParamProxyPtr** GetBoolVectorAt(std.BoolParamAllocHandle* self)
    {
        return (std.BoolParamProxyPtr**)((byte*)self + 4);
    }

    internal static std.BoolParamProxyPtr** GetBoolVector(std.BoolParamAllocHandle* self)
    {
        return (std.BoolParamProxyPtr**)self;
    }

    internal static std.BoolAllocator* CastOo(std.BoolParamAllocHandle* self)
    {
        return (std.BoolAllocator*)self;
    }

    internal static std.BoolParamAllocHandle* InitOo(std.BoolParamAllocHandle* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    internal static void ClearBoolVector(std.BoolRange* self)
    {
        // Same clearing rule as ClearListVector, except that slots are deleted through
        // DeleteBoolParam.
        uint first = *(uint*)self;
        if (first != 0)
        {
            std.BoolParamProxyPtr* ptr = (std.BoolParamProxyPtr*)first;
            std.BoolParamProxyPtr* last = *(std.BoolParamProxyPtr**)((byte*)self + 4);
            while (ptr != last)
            {
                int item = *(int*)ptr;
                if (item != 0)
                {
                    DeleteBoolParam((std.BoolParamDeleter*)ptr, item);
                }
                ptr = (std.BoolParamProxyPtr*)((byte*)ptr + 4);
            }
            first = *(uint*)self;
            // Frees with the capacity in elements and element size 4, then leaves all three words
            // zero.
            FreeAligned((void*)first, (uint)((int)(*(uint*)((byte*)self + 8) - first) >> 2), 4u);
            *(int*)self = 0;
            *(int*)((byte*)self + 4) = 0;
            *(int*)((byte*)self + 8) = 0;
        }
    }

    /// <summary>
    /// Same as ReallocListVector for bool proxies: nonzero old slots are deleted, the old block is
    /// freed, and the new first, last and end words are computed as _Newvec plus 4 bytes per
    /// element.
    /// </summary>
    internal static void ReallocBoolVector(std.BoolRange* self, std.BoolParamProxyPtr* _Newvec, uint _Newsize, uint _Newcapacity)
    {
        uint first = *(uint*)self;
        if (first != 0)
        {
            std.BoolParamProxyPtr* ptr = (std.BoolParamProxyPtr*)first;
            std.BoolParamProxyPtr* last = *(std.BoolParamProxyPtr**)((byte*)self + 4);
            while (ptr != last)
            {
                int item = *(int*)ptr;
                if (item != 0)
                {
                    DeleteBoolParam((std.BoolParamDeleter*)ptr, item);
                }
                ptr = (std.BoolParamProxyPtr*)((byte*)ptr + 4);
            }
            first = *(uint*)self;
            FreeAligned((void*)first, (uint)((int)(*(uint*)((byte*)self + 8) - first) >> 2), 4u);
        }
        *(int*)self = (int)_Newvec;
        *(int*)((byte*)self + 4) = (int)_Newsize * 4 + (int)_Newvec;
        *(int*)((byte*)self + 8) = (int)_Newcapacity * 4 + (int)_Newvec;
    }

    internal static uint CalcBoolGrowth(std.BoolRange* self, uint _Newsize)
    {
        // Same growth by half as CalcListGrowth, with the same overflow check against 1073741823.
        uint capacity = (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
        uint half = capacity >> 1;
        if (capacity <= 1073741823u - half)
        {
            return (capacity + half >= _Newsize) ? (capacity + half) : _Newsize;
        }
        return _Newsize;
    }

    internal static void RelocateBoolVector(std.BoolRange* self, std.BoolParamProxyPtr* _First, std.BoolParamProxyPtr* _Last, std.BoolParamProxyPtr* _Dest)
    {
        MoveBoolItems(_First, _Last, _Dest, (std.BoolAllocator*)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasBoolItems(std.BoolRange* self)
    {
        // True while last differs from end, that is, while spare capacity remains.
        return *(int*)((byte*)self + 8) != *(int*)((byte*)self + 4);
    }

    internal static uint GetBoolMaxSize(std.BoolRange* self)
    {
        return 1073741823u;
    }

    internal static uint GetBoolCount(std.BoolRange* self)
    {
        // The count is the byte span between first and last, divided by 4.
        return (uint)(*(int*)((byte*)self + 4) - *(int*)self >> 2);
    }

    internal static std.BoolParamProxyPtr* AllocBoolItems(std.BoolAllocator* self, uint _Count)
    {
        // Slot storage of _Count 4-byte entries, released later by FreeBoolItems with the same
        // count.
        return (std.BoolParamProxyPtr*)AllocateAligned(_Count, 4u, true);
    }

    internal static void FreeBoolItems(std.BoolAllocator* self, std.BoolParamProxyPtr* _Ptr, uint _Count)
    {
        FreeAligned((void*)_Ptr, _Count, 4u);
    }

    internal static FilterLibNet.bool_param_proxy* GetBoolParamProxy(std.BoolParamProxyPtr* self)
    {
        return *(FilterLibNet.bool_param_proxy**)self;
    }

    internal static std.FloatParamProxyPtr** GetFloatVectorAt(std.FloatParamAllocHandle* self)
    {
        return (std.FloatParamProxyPtr**)((byte*)self + 4);
    }

    internal static std.FloatParamProxyPtr** GetFloatVector(std.FloatParamAllocHandle* self)
    {
        return (std.FloatParamProxyPtr**)self;
    }

    internal static std.FloatAllocatorRef* CastOq(std.FloatParamAllocHandle* self)
    {
        return (std.FloatAllocatorRef*)self;
    }

    internal static std.FloatParamAllocHandle* InitOq(std.FloatParamAllocHandle* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    internal static void ClearFloatVector(std.FloatParamRange* self)
    {
        // Float proxy vector: same three-word layout; nonzero slots go to DeleteFloatParam before
        // the block is freed.
        uint first = *(uint*)self;
        if (first != 0)
        {
            std.FloatParamProxyPtr* ptr = (std.FloatParamProxyPtr*)first;
            std.FloatParamProxyPtr* last = *(std.FloatParamProxyPtr**)((byte*)self + 4);
            while (ptr != last)
            {
                int item = *(int*)ptr;
                if (item != 0)
                {
                    DeleteFloatParam((std.FloatParamDeleter*)ptr, item);
                }
                ptr = (std.FloatParamProxyPtr*)((byte*)ptr + 4);
            }
            first = *(uint*)self;
            FreeAligned((void*)first, (uint)((int)(*(uint*)((byte*)self + 8) - first) >> 2), 4u);
            *(int*)self = 0;
            *(int*)((byte*)self + 4) = 0;
            *(int*)((byte*)self + 8) = 0;
        }
    }

    /// <summary>
    /// Old slots that are still nonzero are deleted, then the block is replaced. Example: _Newsize
    /// 0 and _Newcapacity 4 set last equal to _Newvec and end to _Newvec + 16.
    /// </summary>
    internal static void ReallocFloatVector(std.FloatParamRange* self, std.FloatParamProxyPtr* _Newvec, uint _Newsize, uint _Newcapacity)
    {
        uint first = *(uint*)self;
        if (first != 0)
        {
            std.FloatParamProxyPtr* ptr = (std.FloatParamProxyPtr*)first;
            std.FloatParamProxyPtr* last = *(std.FloatParamProxyPtr**)((byte*)self + 4);
            while (ptr != last)
            {
                int item = *(int*)ptr;
                if (item != 0)
                {
                    DeleteFloatParam((std.FloatParamDeleter*)ptr, item);
                }
                ptr = (std.FloatParamProxyPtr*)((byte*)ptr + 4);
            }
            first = *(uint*)self;
            FreeAligned((void*)first, (uint)((int)(*(uint*)((byte*)self + 8) - first) >> 2), 4u);
        }
        *(int*)self = (int)_Newvec;
        *(int*)((byte*)self + 4) = (int)_Newsize * 4 + (int)_Newvec;
        *(int*)((byte*)self + 8) = (int)_Newcapacity * 4 + (int)_Newvec;
    }

    internal static uint CalcFloatGrowth(std.FloatParamRange* self, uint _Newsize)
    {
        // Growth by half again: capacity 4 gives 6, so _Newsize 5 returns 6 and _Newsize 9 returns
        // 9.
        uint capacity = (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
        uint half = capacity >> 1;
        if (capacity <= 1073741823u - half)
        {
            return (capacity + half >= _Newsize) ? (capacity + half) : _Newsize;
        }
        return _Newsize;
    }

    internal static void RelocateFloatVector(std.FloatParamRange* self, std.FloatParamProxyPtr* _First, std.FloatParamProxyPtr* _Last, std.FloatParamProxyPtr* _Dest)
    {
        MoveFloatItems(_First, _Last, _Dest, (std.FloatAllocatorRef*)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasFloatItems(std.FloatParamRange* self)
    {
        // Reports spare capacity: end is compared with last, not with first.
        return *(int*)((byte*)self + 8) != *(int*)((byte*)self + 4);
    }

    internal static uint GetFloatMaxSize(std.FloatParamRange* self)
    {
        return 1073741823u;
    }

    internal static uint GetFloatCount(std.FloatParamRange* self)
    {
        return (uint)(*(int*)((byte*)self + 4) - *(int*)self >> 2);
    }

    internal static std.FloatParamProxyPtr* AllocFloatItems(std.FloatAllocatorRef* self, uint _Count)
    {
        // Allocates _Count slots of 4 bytes for float proxy pointers.
        return (std.FloatParamProxyPtr*)AllocateAligned(_Count, 4u, true);
    }

    internal static void FreeFloatItems(std.FloatAllocatorRef* self, std.FloatParamProxyPtr* _Ptr, uint _Count)
    {
        FreeAligned((void*)_Ptr, _Count, 4u);
    }

    internal static FilterLibNet.float_param_proxy* GetFloatParamProxy(std.FloatParamProxyPtr* self)
    {
        return *(FilterLibNet.float_param_proxy**)self;
    }

    internal static std.IntParamProxyPtr** GetObjectVectorAt(std.IntParamAllocHandle* self)
    {
        return (std.IntParamProxyPtr**)((byte*)self + 4);
    }

    internal static std.IntParamProxyPtr** GetObjectVector(std.IntParamAllocHandle* self)
    {
        return (std.IntParamProxyPtr**)self;
    }

    internal static std.IntAllocator* CastOt(std.IntParamAllocHandle* self)
    {
        return (std.IntAllocator*)self;
    }

    internal static std.IntParamAllocHandle* InitOt(std.IntParamAllocHandle* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return self;
    }

    internal static void ClearObjectVector(std.IntRange* self)
    {
        // Int proxy vector: same clearing steps, with DeleteIntParam as the deleter.
        uint first = *(uint*)self;
        if (first != 0)
        {
            std.IntParamProxyPtr* ptr = (std.IntParamProxyPtr*)first;
            std.IntParamProxyPtr* last = *(std.IntParamProxyPtr**)((byte*)self + 4);
            while (ptr != last)
            {
                int item = *(int*)ptr;
                if (item != 0)
                {
                    DeleteIntParam((std.IntParamDeleter*)ptr, item);
                }
                ptr = (std.IntParamProxyPtr*)((byte*)ptr + 4);
            }
            first = *(uint*)self;
            FreeAligned((void*)first, (uint)((int)(*(uint*)((byte*)self + 8) - first) >> 2), 4u);
            *(int*)self = 0;
            *(int*)((byte*)self + 4) = 0;
            *(int*)((byte*)self + 8) = 0;
        }
    }

    /// <summary>
    /// Deletes the old nonzero slots, frees the old block and installs _Newvec, using the same end
    /// arithmetic as the other three vector kinds.
    /// </summary>
    internal static void ReallocObjectVector(std.IntRange* self, std.IntParamProxyPtr* _Newvec, uint _Newsize, uint _Newcapacity)
    {
        uint first = *(uint*)self;
        if (first != 0)
        {
            std.IntParamProxyPtr* ptr = (std.IntParamProxyPtr*)first;
            std.IntParamProxyPtr* last = *(std.IntParamProxyPtr**)((byte*)self + 4);
            while (ptr != last)
            {
                int item = *(int*)ptr;
                if (item != 0)
                {
                    DeleteIntParam((std.IntParamDeleter*)ptr, item);
                }
                ptr = (std.IntParamProxyPtr*)((byte*)ptr + 4);
            }
            first = *(uint*)self;
            FreeAligned((void*)first, (uint)((int)(*(uint*)((byte*)self + 8) - first) >> 2), 4u);
        }
        *(int*)self = (int)_Newvec;
        *(int*)((byte*)self + 4) = (int)_Newsize * 4 + (int)_Newvec;
        *(int*)((byte*)self + 8) = (int)_Newcapacity * 4 + (int)_Newvec;
    }

    internal static uint CalcObjectGrowth(std.IntRange* self, uint _Newsize)
    {
        // Growth by half with the same overflow check; capacity 2 gives 3, so _Newsize 3 returns 3
        // and _Newsize 4 returns 4.
        uint capacity = (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
        uint half = capacity >> 1;
        if (capacity <= 1073741823u - half)
        {
            return (capacity + half >= _Newsize) ? (capacity + half) : _Newsize;
        }
        return _Newsize;
    }

    internal static void RelocateObjectVector(std.IntRange* self, std.IntParamProxyPtr* _First, std.IntParamProxyPtr* _Last, std.IntParamProxyPtr* _Dest)
    {
        MoveIntItems(_First, _Last, _Dest, (std.IntAllocator*)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasObjectItems(std.IntRange* self)
    {
        // True when end and last differ, meaning there is room to add an element without growing.
        return *(int*)((byte*)self + 8) != *(int*)((byte*)self + 4);
    }

    internal static uint GetObjectMaxSize(std.IntRange* self)
    {
        return 1073741823u;
    }

    internal static uint GetObjectCount(std.IntRange* self)
    {
        // The count is (last - first) >> 2.
        return (uint)(*(int*)((byte*)self + 4) - *(int*)self >> 2);
    }

    internal static std.IntParamProxyPtr* AllocObjectItems(std.IntAllocator* self, uint _Count)
    {
        // Slot storage for int proxy pointers: _Count entries of 4 bytes.
        return (std.IntParamProxyPtr*)AllocateAligned(_Count, 4u, true);
    }

    internal static void FreeObjectItems(std.IntAllocator* self, std.IntParamProxyPtr* _Ptr, uint _Count)
    {
        // The count passed must match the one used at allocation, because FreeAligned receives
        // both the count and the 4-byte element size.
        FreeAligned((void*)_Ptr, _Count, 4u);
    }
}
