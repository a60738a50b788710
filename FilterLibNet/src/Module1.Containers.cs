/*
 * Treats raw memory blocks as fixed-layout native containers and reads or writes their fields by
 * byte offset. The containers are three-word vectors (first, last, end of storage) with 4-, 8- and
 * 24-byte elements, two-word owner pairs whose second word is passed to bku, strings with a
 * 16-byte inline buffer, and single node blocks. Pointers and sizes are stored as 32-bit ints, so
 * these layouts only hold in a 32-bit process. Storage comes from AllocateAligned and goes back to
 * FreeAligned with an element count and element size; the Allocate, Clear and Release helpers for
 * a given layout compute matching counts. Move helpers copy the words and zero the source, so a
 * later release through the source finds zero and does nothing.
 */
using FilterLibNet;
using System;
using System.Runtime.InteropServices;
using brarerix.filter.@base;
using tisgx.D3D11;

// Class Module1
internal partial class Module1
{
    /// <summary>
    /// Imported from the C runtime with the cdecl convention; p2 is a byte count. The image range
    /// moves use it because memmove allows the source and destination ranges to overlap.
    /// </summary>
    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void* memmove(void* p0, void* p1, uint p2);

    /// <summary>
    /// The slot holds a pointer value in its first 32-bit word; this reads that word and returns it
    /// as a proxy pointer.
    /// </summary>
    internal static unsafe FilterLibNet.int_param_proxy* ReadParamProxyPointer(IntParamProxyPtr* e)
    {
        return (FilterLibNet.int_param_proxy*)*(int*)e;
    }

    /// <summary>
    /// Pure reinterpretation: the holder's own address is treated as an array of shader pointer
    /// slots, and nothing is read.
    /// </summary>
    internal static unsafe NativePixelShader** CastToPixelShaderSlots(PixelShaderHolder* e)
    {
        return (NativePixelShader**)e;
    }

    /// <summary>
    /// The word at +4 is the owned value and zero means nothing is held. The field is not cleared,
    /// so a second call passes the same value to bku again unless the pair was zeroed first.
    /// </summary>
    internal static unsafe void ReleaseHandlePairSecond(HandlePair* e)
    {
        var num = (uint)(*(int*)((IntPtr)e + 4));
        if (num != 0U)
        {
            bku(num);
        }
    }

    /// <summary>
    /// Returns the first 32-bit word of the pair as a parameter pointer.
    /// </summary>
    internal static unsafe D3D11ShaderParameter* ReadShaderParameterPointer(HandlePair* e)
    {
        return (D3D11ShaderParameter*)*(int*)e;
    }

    /// <summary>
    /// Copies both words from _Right into e, then zeroes _Right. After the move only e owns the
    /// value, and ReleaseHandlePairSecond on _Right sees zero and skips bku.
    /// </summary>
    internal static unsafe HandlePair* MoveHandlePair(HandlePair* e, HandlePair* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((IntPtr)e + 4) = *(int*)((IntPtr)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((IntPtr)_Right + 4) = 0;
        return e;
    }

    /// <summary>
    /// Returns e as is and touches neither block.
    /// </summary>
    internal static unsafe HandleAllocator* CopyAllocatorPassthrough(HandleAllocator* e, HandleAllocator* _Al)
    {
        return e;
    }

    /// <summary>
    /// HandleSlotHeader layout: first pointer at +0, last pointer at +4, end-of-storage pointer at
    /// +8. The Second helpers return the address of the +4 field.
    /// </summary>
    internal static unsafe HandleSlot** HandleSlotsSecondView(HandleSlotHeader* e)
    {
        return (HandleSlot**)((IntPtr)e + 4);
    }

    internal static unsafe HandleSlot** HandleSlotsSecondCopy(HandleSlotHeader* e)
    {
        return (HandleSlot**)((IntPtr)e + 4);
    }

    /// <summary>
    /// Returns the address of the first-pointer field at offset 0.
    /// </summary>
    internal static unsafe HandleSlot** HandleSlotsFirstView(HandleSlotHeader* e)
    {
        return (HandleSlot**)e;
    }

    internal static unsafe HandleSlot** HandleSlotsFirstCopy(HandleSlotHeader* e)
    {
        return (HandleSlot**)e;
    }

    /// <summary>
    /// The allocator shares the header's address, so this is a cast with no offset.
    /// </summary>
    internal static unsafe HandleAllocator* AsHandleAllocator(HandleSlotHeader* e)
    {
        return (HandleAllocator*)e;
    }

    internal static unsafe HandleAllocator* AsHandleAllocatorCopy(HandleSlotHeader* e)
    {
        return (HandleAllocator*)e;
    }

    /// <summary>
    /// Destroys every constructed slot, frees the storage and leaves the vector empty.
    /// </summary>
    internal static unsafe void ClearHandleVector(HandleVector* e)
    {
        // A zero first pointer means nothing is allocated, so calling this on an empty or already
        // cleared vector does nothing.
        var num = (uint)(*(int*)e);
        if (num != 0U)
        {
            var num2 = (uint)(*(int*)((IntPtr)e + 4));
            // Walks 8-byte slots from first up to last, so only constructed slots are visited and
            // spare capacity is not.
            for (var ptr = (HandleSlot*)num; ptr != (HandleSlot*)num2; ptr = (HandleSlot*)((IntPtr)ptr + 8))
            {
                // The owned value in each slot is its second word, at slot+4; zero entries are
                // skipped.
                var num5 = (uint)(*(int*)((IntPtr)ptr + 4));
                if (num5 != 0U)
                {
                    bku(num5);
                }
            }
            num = (uint)(*(int*)e);
            // The count given to FreeAligned is the capacity, (end − first) >> 3. For example, a
            // 48-byte span frees 6 slots, which matches the count AllocateHandleVector passed in.
            FreeAligned((void*)num, (uint)(*(int*)((IntPtr)e + 8) - (int)num >> 3), 8U);
            *(int*)e = 0;
            *(int*)((IntPtr)e + 4) = 0;
            *(int*)((IntPtr)e + 8) = 0;
        }
    }

    /// <summary>
    /// Returns true only when storage was allocated. The three fields are zeroed first, so the
    /// vector is validly empty on either result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AllocateHandleVector(HandleVector* e, uint _Newcapacity)
    {
        *(int*)e = 0;
        *(int*)((IntPtr)e + 4) = 0;
        *(int*)((IntPtr)e + 8) = 0;
        // A capacity of zero allocates nothing and leaves all three pointers at zero.
        if (_Newcapacity == 0U)
        {
            return false;
        }
        // 536870911 × 8 = 4294967288, the largest multiple of 8 below 2^32. Above this value,
        // _Newcapacity × 8 would overflow the 32-bit end-pointer arithmetic, so cbq is called
        // instead.
        if (_Newcapacity > 536870911U)
        {
            cbq();
        }
        // Starts with first == last (no elements) and end = first + capacity × 8. For example, a
        // capacity of 4 at address A gives an end of A + 32.
        var num = (uint)AllocateAligned(_Newcapacity, 8U, true);
        *(int*)e = (int)num;
        *(int*)((IntPtr)e + 4) = (int)num;
        *(int*)((IntPtr)e + 8) = (int)(num + _Newcapacity * 8U);
        return true;
    }

    /// <summary>
    /// The same bound as the allocation check in AllocateHandleVector.
    /// </summary>
    internal static unsafe uint HandleVectorMaxSize(HandleVector* e)
    {
        return 536870911U;
    }

    /// <summary>
    /// Number of constructed slots: (last − first) &gt;&gt; 3, since each slot is 8 bytes.
    /// </summary>
    internal static unsafe uint HandleVectorCount(HandleVector* e)
    {
        return (uint)(*(int*)((IntPtr)e + 4) - *(int*)e >> 3);
    }

    /// <summary>
    /// Asks AllocateAligned for _Count elements of 8 bytes each.
    /// </summary>
    internal static unsafe HandleSlot* AllocateHandleArray(HandleAllocator* e, uint _Count)
    {
        return (HandleSlot*)((byte*)AllocateAligned(_Count, 8U, true));
    }

    /// <summary>
    /// Must receive the same count used at allocation; the element size is fixed at 8.
    /// </summary>
    internal static unsafe void DeallocateHandleArray(HandleAllocator* e, HandleSlot* _Ptr, uint _Count)
    {
        FreeAligned(_Ptr, _Count, 8U);
    }

    /// <summary>
    /// Frees the whole 4-byte-element buffer, using the capacity (end − first) &gt;&gt; 2 as the
    /// count, and zeroes the three pointers. Does nothing when first is zero.
    /// </summary>
    internal static unsafe void ReleaseImageVector(ImageRange* e)
    {
        var num = (uint)(*(int*)e);
        if (num != 0U)
        {
            FreeAligned((void*)num, (uint)(*(int*)((IntPtr)e + 8) - (int)num >> 2), 4U);
            *(int*)e = 0;
            *(int*)((IntPtr)e + 4) = 0;
            *(int*)((IntPtr)e + 8) = 0;
        }
    }

    /// <summary>
    /// Installs a buffer the caller already filled: the old storage, if any, is freed first, then
    /// first = _Newvec, last = _Newvec + _Newsize × 4 and end = _Newvec + _Newcapacity × 4. For
    /// example, size 3 and capacity 6 put last 12 bytes and end 24 bytes past the start.
    /// </summary>
    internal static unsafe void ReplaceImageBuffer(ImageRange* e, image_type* _Newvec, uint _Newsize, uint _Newcapacity)
    {
        var num = (uint)(*(int*)e);
        if (num != 0U)
        {
            FreeAligned((void*)num, (uint)(*(int*)((IntPtr)e + 8) - (int)num >> 2), 4U);
        }
        *(int*)e = (int)_Newvec;
        *(int*)((IntPtr)e + 4) = (int)((IntPtr)_Newvec + (int)_Newsize * 4);
        *(int*)((IntPtr)e + 8) = (int)((IntPtr)_Newvec + (int)_Newcapacity * 4);
    }

    /// <summary>
    /// Proposes a new capacity: the current capacity plus half of it, but never less than _Newsize.
    /// </summary>
    internal static unsafe uint GrowImageCapacity(ImageRange* e, uint _Newsize)
    {
        // Current capacity in 4-byte elements; num2 is half of it, rounded down.
        var num = (uint)(*(int*)((IntPtr)e + 8) - *(int*)e >> 2);
        var num2 = num >> 1;
        // If growing by half would exceed 1073741823 (the most 4-byte elements that fit below 2^32
        // bytes), _Newsize is returned unchanged.
        if (num > 1073741823U - num2)
        {
            return _Newsize;
        }
        var num3 = num2 + num;
        uint result;
        // Example: a capacity of 10 proposes 15. With _Newsize 12 the result is 15; with _Newsize
        // 20 it is 20. A capacity of 0 always yields _Newsize.
        if (num3 >= _Newsize)
        {
            result = num3;
        }
        else
        {
            result = _Newsize;
        }
        return result;
    }

    /// <summary>
    /// Moves the bytes from _First up to _Last to _Dest with memmove, so overlapping ranges are
    /// allowed. The vector e itself is not read.
    /// </summary>
    internal static unsafe void MoveImageRange(ImageRange* e, image_type* _First, image_type* _Last, image_type* _Dest)
    {
        memmove(_Dest, _First, (uint)((byte*)_Last - (byte*)_First));
    }

    /// <summary>
    /// Compares end of storage (+8) with last (+4). The result is true while spare capacity remains
    /// and false when the buffer is full, including when both fields are zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ImageVectorHasItems(ImageRange* e)
    {
        return *(int*)((IntPtr)e + 8) != *(int*)((IntPtr)e + 4);
    }

    internal static unsafe uint ImageVectorMaxSize(ImageRange* e)
    {
        return 1073741823U;
    }

    internal static unsafe uint ImageVectorCount(ImageRange* e)
    {
        // Number of stored elements: (last − first) >> 2.
        return (uint)(*(int*)((IntPtr)e + 4) - *(int*)e >> 2);
    }

    /// <summary>
    /// Takes over all three pointers and zeroes _Right, so a later ReleaseImageVector on _Right
    /// does nothing. The tag is not read.
    /// </summary>
    internal static unsafe void MoveImageVector(ImageRange* e, ImageRange* _Right, AllocTag tag)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((IntPtr)e + 4) = *(int*)((IntPtr)_Right + 4);
        *(int*)((IntPtr)e + 8) = *(int*)((IntPtr)_Right + 8);
        *(int*)_Right = 0;
        *(int*)((IntPtr)_Right + 4) = 0;
        *(int*)((IntPtr)_Right + 8) = 0;
    }

    /// <summary>
    /// Allocates _Count elements of 4 bytes each.
    /// </summary>
    internal static unsafe image_type* AllocateImageArray(ImageAllocator* e, uint _Count)
    {
        return (image_type*)AllocateAligned(_Count, 4U, true);
    }

    internal static unsafe void DeallocateImageArray(ImageAllocator* e, image_type* _Ptr, uint _Count)
    {
        FreeAligned(_Ptr, _Count, 4U);
    }

    /// <summary>
    /// Delegates entirely to cii.
    /// </summary>
    internal static unsafe void ClearKeyListHolder(KeyListHolder* e)
    {
        cii(e);
    }

    /// <summary>
    /// The first word of the holder is a pointer to a single 12-byte node, which is freed as a
    /// count of 1 with size 12. The pointer field itself is left unchanged.
    /// </summary>
    internal static unsafe void FreeNodeBlock12(NodeBlock12Holder* e)
    {
        FreeAligned(*(byte**)e, 1U, 12U);
    }

    /// <summary>
    /// Delegates entirely to cil.
    /// </summary>
    internal static unsafe void ClearLinkListHolder(LinkListHolder* e)
    {
        cil(e);
    }

    /// <summary>
    /// Same pattern as ReleaseHandlePairSecond: the word at +4 is passed to bku when non-zero and
    /// is left in place.
    /// </summary>
    internal static unsafe void ReleaseHandleOwnerSecond(FilterHandleRef* e)
    {
        var num = (uint)(*(int*)((IntPtr)e + 4));
        if (num != 0U)
        {
            bku(num);
        }
    }

    /// <summary>
    /// Zeroes both words without passing the old second word to bku, so any value still held there
    /// is no longer reachable through e.
    /// </summary>
    internal static unsafe FilterHandleRef* ResetHandleOwner(FilterHandleRef* e)
    {
        *(int*)e = 0;
        *(int*)((IntPtr)e + 4) = 0;
        return e;
    }

    /// <summary>
    /// Frees the single 32-byte node whose pointer is stored in the holder's first word.
    /// </summary>
    internal static unsafe void FreeNodeBlock32(NodeBlock32Holder* e)
    {
        FreeAligned(*(byte**)e, 1U, 32U);
    }

    internal static unsafe NameStringAllocator* PassthroughNameAllocator(NameStringAllocator* e, NameStringAllocator* _Al)
    {
        return e;
    }

    /// <summary>
    /// NameStorage uses the same three-word layout; this returns the address of the last-pointer
    /// field at +4.
    /// </summary>
    internal static unsafe GtPtr** NameStorageSecondView(NameStorage* e)
    {
        return (GtPtr**)((IntPtr)e + 4);
    }

    internal static unsafe GtPtr** NameStorageSecondCopy(NameStorage* e)
    {
        return (GtPtr**)((IntPtr)e + 4);
    }

    /// <summary>
    /// Returns the address of the first-pointer field at offset 0.
    /// </summary>
    internal static unsafe GtPtr** NameStorageFirstView(NameStorage* e)
    {
        return (GtPtr**)e;
    }

    internal static unsafe GtPtr** NameStorageFirstCopy(NameStorage* e)
    {
        return (GtPtr**)e;
    }

    internal static unsafe NameStringAllocator* AsNameAllocator(NameStorage* e)
    {
        return (NameStringAllocator*)e;
    }

    internal static unsafe NameStringAllocator* AsNameAllocatorCopy(NameStorage* e)
    {
        return (NameStringAllocator*)e;
    }

    /// <summary>
    /// Zeroes first, last and end without freeing anything, so it is only suitable for storage that
    /// is not currently allocated or has been moved out.
    /// </summary>
    internal static unsafe NameStorage* ResetNameStorage(NameStorage* e)
    {
        *(int*)e = 0;
        *(int*)((IntPtr)e + 4) = 0;
        *(int*)((IntPtr)e + 8) = 0;
        return e;
    }

    /// <summary>
    /// Same pattern as AllocateHandleVector, but with 24-byte elements. The fields are zeroed
    /// first, and false means a zero capacity was requested.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AllocateNameVector(GtRange* e, uint _Newcapacity)
    {
        *(int*)e = 0;
        *(int*)((IntPtr)e + 4) = 0;
        *(int*)((IntPtr)e + 8) = 0;
        if (_Newcapacity == 0U)
        {
            return false;
        }
        // 178956970 × 24 = 4294967280, which is still below 2^32. Larger capacities would overflow
        // the end-pointer arithmetic, so ccv is called instead.
        if (_Newcapacity > 178956970U)
        {
            ccv();
        }
        // The end is placed capacity × 24 bytes past first; for example, a capacity of 2 puts it
        // 48 bytes in.
        var num = (uint)AllocateAligned(_Newcapacity, 24U, true);
        *(int*)e = (int)num;
        *(int*)((IntPtr)e + 4) = (int)num;
        *(int*)((IntPtr)e + 8) = (int)(num + _Newcapacity * 24U);
        return true;
    }

    /// <summary>
    /// Same 1.5× growth rule as GrowImageCapacity, but the capacity is measured in 24-byte elements
    /// by dividing rather than shifting. For example, a 96-byte span is a capacity of 4, which
    /// proposes 6.
    /// </summary>
    internal static unsafe uint GrowNameVectorCapacity(GtRange* e, uint _Newsize)
    {
        var num = (uint)((*(int*)((IntPtr)e + 8) - *(int*)e) / 24);
        var num2 = num >> 1;
        // If growing would pass the element limit, _Newsize is returned as requested.
        if (num > 178956970U - num2)
        {
            return _Newsize;
        }
        var num3 = num2 + num;
        uint result;
        if (num3 >= _Newsize)
        {
            result = num3;
        }
        else
        {
            result = _Newsize;
        }
        return result;
    }

    /// <summary>
    /// Forwards to crz, passing the vector's address reinterpreted as its allocator.
    /// </summary>
    internal static unsafe void MoveNameRange(GtRange* e, GtPtr* _First, GtPtr* _Last, GtPtr* _Dest)
    {
        crz(_First, _Last, _Dest, (NameStringAllocator*)e);
    }

    /// <summary>
    /// As with the image vector, this is true while end of storage differs from last, meaning spare
    /// capacity remains.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NameVectorHasItems(GtRange* e)
    {
        return *(int*)((IntPtr)e + 8) != *(int*)((IntPtr)e + 4);
    }

    internal static unsafe uint NameVectorMaxSize(GtRange* e)
    {
        return 178956970U;
    }

    /// <summary>
    /// Allocates _Count elements of 24 bytes each, the size of one string object in this layout.
    /// </summary>
    internal static unsafe GtPtr* AllocateNameArray(NameStringAllocator* e, uint _Count)
    {
        return (GtPtr*)((byte*)AllocateAligned(_Count, 24U, true));
    }

    internal static unsafe void DeallocateNameArray(NameStringAllocator* e, GtPtr* _Ptr, uint _Count)
    {
        FreeAligned(_Ptr, _Count, 24U);
    }

    /// <summary>
    /// Each of these node types keeps a word at +36. The ResetTreeHead helpers clear that word and
    /// return the node for chaining.
    /// </summary>
    internal static unsafe AnyNodeA* ResetTreeHeadA(AnyNodeA* e)
    {
        *(int*)((IntPtr)e + 36) = 0;
        return e;
    }

    internal static unsafe AnyNodeB* ResetTreeHeadB(AnyNodeB* e)
    {
        *(int*)((IntPtr)e + 36) = 0;
        return e;
    }

    internal static unsafe AnyNodeC* ResetTreeHeadC(AnyNodeC* e)
    {
        *(int*)((IntPtr)e + 36) = 0;
        return e;
    }

    internal static unsafe ListNodeBase* ResetTreeHeadD(ListNodeBase* e)
    {
        *(int*)((IntPtr)e + 36) = 0;
        return e;
    }

    internal static unsafe AltNodeBase* ResetTreeHeadE(AltNodeBase* e)
    {
        *(int*)((IntPtr)e + 36) = 0;
        return e;
    }

    internal static unsafe MapNodeBase* ResetTreeHeadF(MapNodeBase* e)
    {
        *(int*)((IntPtr)e + 36) = 0;
        return e;
    }

    internal static unsafe NativeIntValueAccessor* ResetTreeHeadG(NativeIntValueAccessor* e)
    {
        *(int*)((IntPtr)e + 36) = 0;
        return e;
    }

    internal static unsafe MultiNodeBase* ResetTreeHeadH(MultiNodeBase* e)
    {
        *(int*)((IntPtr)e + 36) = 0;
        return e;
    }

    /// <summary>
    /// Passes the owned value at +4 to bku if it is non-zero and leaves the field unchanged.
    /// </summary>
    internal static unsafe void ReleaseHandleOwnerB(DeviceHandleRef* e)
    {
        var num = (uint)(*(int*)((IntPtr)e + 4));
        if (num != 0U)
        {
            bku(num);
        }
    }

    /// <summary>
    /// The device handle pointer is the first 32-bit word.
    /// </summary>
    internal static unsafe device_handle* ReadDeviceHandle(DeviceHandleRef* e)
    {
        return (device_handle*)*(int*)e;
    }

    /// <summary>
    /// Clears both words without releasing the value held at +4.
    /// </summary>
    internal static unsafe DeviceHandleRef* ResetHandleOwnerB(DeviceHandleRef* e)
    {
        *(int*)e = 0;
        *(int*)((IntPtr)e + 4) = 0;
        return e;
    }

    /// <summary>
    /// Same release pattern for buffer owners: the word at +4 is passed to bku when non-zero.
    /// </summary>
    internal static unsafe void ReleaseBufferOwner(BufferOwner* e)
    {
        var num = (uint)(*(int*)((IntPtr)e + 4));
        if (num != 0U)
        {
            bku(num);
        }
    }

    internal static unsafe buffer_handle* ReadBufferHandle(BufferOwner* e)
    {
        return (buffer_handle*)*(int*)e;
    }

    internal static unsafe void ReleaseStringBufferTag(NodeCoreView.BxtyRef* e)
    {
    }

    /// <summary>
    /// String layout: a 16-byte inline buffer or a heap pointer at +0, the length at +16 and the
    /// capacity at +20. A capacity of 16 or more means the characters are on the heap.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StringBufferIsLong(NodeCoreView* e)
    {
        return 16U <= (uint)(*(int*)((IntPtr)e + 20));
    }

    /// <summary>
    /// Returns the inline buffer's address while the capacity is below 16, otherwise the heap
    /// pointer stored in the first word.
    /// </summary>
    internal static unsafe sbyte* GetStringBufferData(NodeCoreView* e)
    {
        sbyte* result = (sbyte*)e;
        if (16U <= (uint)(*(int*)((IntPtr)e + 20)))
        {
            result = (sbyte*)*(int*)e;
        }
        return result;
    }

    internal static unsafe sbyte* GetStringBufferDataCopy(NodeCoreView* e)
    {
        sbyte* result = (sbyte*)e;
        if (16U <= (uint)(*(int*)((IntPtr)e + 20)))
        {
            result = (sbyte*)*(int*)e;
        }
        return result;
    }

    internal static unsafe ByteBuffer* PassthroughCharAllocator(ByteBuffer* e, ByteBuffer* _Al)
    {
        return e;
    }

    internal static unsafe NodeCoreView* AsStringBuffer(StringHolder* e)
    {
        return (NodeCoreView*)e;
    }

    internal static unsafe NodeCoreView* AsStringBufferCopy(StringHolder* e)
    {
        return (NodeCoreView*)e;
    }

    internal static unsafe ByteBuffer* AsCharAllocator(StringHolder* e)
    {
        return (ByteBuffer*)e;
    }

    internal static unsafe ByteBuffer* AsCharAllocatorCopy(StringHolder* e)
    {
        return (ByteBuffer*)e;
    }

    internal static unsafe void ReleaseStringHolder(StringHolder* e)
    {
    }

    /// <summary>
    /// Frees heap storage if there is any, then returns the string to the empty inline state:
    /// length 0, capacity 15 and a terminating zero in the first byte.
    /// </summary>
    internal static unsafe void ResetNameString(GtPtr* e)
    {
        var num = (uint)(*(int*)((IntPtr)e + 20));
        if (16U <= num)
        {
            // Frees capacity + 1 bytes, because the capacity does not count the terminating zero.
            // For example, a capacity of 31 frees 32 bytes.
            FreeAligned(*(byte**)e, num + 1, 1U);
        }
        *(int*)((IntPtr)e + 16) = 0;
        *(int*)((IntPtr)e + 20) = 15;
        *(byte*)e = 0;
    }

    /// <summary>
    /// Sets the empty inline state without freeing. This is only correct when no heap buffer is
    /// held, or when its ownership has already passed elsewhere.
    /// </summary>
    internal static unsafe void ClearNameStringFast(GtPtr* e)
    {
        *(int*)((IntPtr)e + 16) = 0;
        *(int*)((IntPtr)e + 20) = 15;
        *(byte*)e = 0;
    }

    /// <summary>
    /// Records the new length and writes a terminating zero at that index. The caller must keep
    /// _Newsize within the current capacity, because nothing is checked here.
    /// </summary>
    internal static unsafe void ResizeNameString(GtPtr* e, uint _Newsize)
    {
        *(int*)((IntPtr)e + 16) = (int)_Newsize;
        sbyte* ptr = (sbyte*)e;
        // Picks the inline or heap buffer using the same capacity test as GetStringBufferData.
        if (16U <= (uint)(*(int*)((IntPtr)e + 20)))
        {
            ptr = (sbyte*)*(int*)e;
        }
        *(sbyte*)((IntPtr)ptr + (int)_Newsize) = 0;
    }

    internal static unsafe uint NameStringMaxSize(GtPtr* e)
    {
        return 2147483647U;
    }

    /// <summary>
    /// Returns whichever pointer refers to the larger value; on a tie _Left is returned.
    /// </summary>
    internal static unsafe uint* LargerOfUintPointers(uint* _Left, uint* _Right)
    {
        uint* result;
        if (*(uint*)_Left >= *(uint*)_Right)
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }
        return result;
    }

    /// <summary>
    /// The length field at +16; the terminating zero is not counted.
    /// </summary>
    internal static unsafe uint NameStringLength(GtPtr* e)
    {
        return (uint)(*(int*)((IntPtr)e + 16));
    }

    /// <summary>
    /// Allocates _Count single-byte characters.
    /// </summary>
    internal static unsafe sbyte* AllocateCharArray(ByteBuffer* e, uint _Count)
    {
        return (sbyte*)((byte*)AllocateAligned(_Count, 1U, true));
    }

    internal static unsafe void DeallocateCharArray(ByteBuffer* e, sbyte* _Ptr, uint _Count)
    {
        FreeAligned(_Ptr, _Count, 1U);
    }

    /// <summary>
    /// Stores only the node pointer in the iterator's first word; _Plist is not recorded.
    /// </summary>
    internal static unsafe TreeIterator* InitTreeIterator(TreeIterator* e, NodeBlock* _Pnode, AllocView* _Plist)
    {
        *(int*)e = (int)_Pnode;
        return e;
    }

    internal static unsafe AllocView* AsTreeNodeList(NodeVectorHeader* e)
    {
        return (AllocView*)e;
    }

    /// <summary>
    /// Tree nodes here are 12-byte blocks, freed one at a time.
    /// </summary>
    internal static unsafe void FreeTreeNode(NodeVectorHeader* e, NodeBlock* _Pnode)
    {
        FreeAligned(_Pnode, 1U, 12U);
    }

    internal static unsafe FloatAllocator* AsFloatBuffer(FloatBufferHolder* e)
    {
        return (FloatAllocator*)e;
    }

    /// <summary>
    /// In FloatBufferPair the pointers sit one word later: the +8 field is returned here and the +4
    /// field by FloatBufferFirstView.
    /// </summary>
    internal static unsafe float** FloatBufferSecondView(FloatBufferPair* e)
    {
        return (float**)((IntPtr)e + 8);
    }

    internal static unsafe float** FloatBufferFirstView(FloatBufferPair* e)
    {
        return (float**)((IntPtr)e + 4);
    }

    internal static unsafe EmptyHeader* AsFloatAllocator(FloatBufferPair* e)
    {
        return (EmptyHeader*)e;
    }

    internal static unsafe EmptyHeader* AsFloatAllocatorCopy(FloatBufferPair* e)
    {
        return (EmptyHeader*)e;
    }

    internal static unsafe void NoOpFloatAssign(FloatBufferPair* e, FloatBufferPair* _Right)
    {
    }

    internal static unsafe void NoOpFloatReset(FloatBufferPair* e)
    {
    }

    internal static unsafe void NoOpFloatRangeFree(FloatBuffer* e, float* _First, float* _Last)
    {
    }

    /// <summary>
    /// Computes (end − first) &gt;&gt; 2 from the fields at +8 and +0, which is the capacity in
    /// floats rather than the number of floats stored.
    /// </summary>
    internal static unsafe uint FloatRangeCount(FloatBuffer* e)
    {
        return (uint)(*(int*)((IntPtr)e + 8) - *(int*)e >> 2);
    }

    /// <summary>
    /// Must receive the count used at allocation; the element size is fixed at 4.
    /// </summary>
    internal static unsafe void DeallocateFloatArray(FloatAllocator* e, float* _Ptr, uint _Count)
    {
        FreeAligned(_Ptr, _Count, 4U);
    }

    internal static unsafe ImageAllocator* AsImageHolder(ColorVector* e)
    {
        return (ImageAllocator*)e;
    }

    internal static unsafe uint ImageAllocatorMaxSize(ImageAllocator* allocator)
    {
        return 1073741823U;
    }

    /// <summary>
    /// ColorAllocHandle views: the Second helpers return +8, ImagePtrFirstView returns +4 and
    /// ImagePtrFirstCopy returns +0.
    /// </summary>
    internal static unsafe image_type** ImagePtrSecondView(ColorAllocHandle* e)
    {
        return (image_type**)((IntPtr)e + 8);
    }

    internal static unsafe image_type** ImagePtrSecondCopy(ColorAllocHandle* e)
    {
        return (image_type**)((IntPtr)e + 8);
    }

    internal static unsafe image_type** ImagePtrFirstView(ColorAllocHandle* e)
    {
        return (image_type**)((IntPtr)e + 4);
    }

    internal static unsafe image_type** ImagePtrFirstCopy(ColorAllocHandle* e)
    {
        return (image_type**)e;
    }

    internal static unsafe ColorBuffer* AsImageVectorAllocator(ColorAllocHandle* e)
    {
        return (ColorBuffer*)e;
    }

    internal static unsafe ImageAllocator* AsImageVectorAllocatorCopy(ColorAllocHandle* e)
    {
        return (ImageAllocator*)e;
    }

    internal static unsafe void NoOpImageVectorAssign(ColorAllocHandle* e, ColorAllocHandle* _Right)
    {
    }

    internal static unsafe void NoOpImageVectorReset(ColorAllocHandle* e)
    {
    }

    /// <summary>
    /// These helpers only reinterpret one parameter holder type as another at the same address.
    /// </summary>
    internal static unsafe ListParamDeleter* AsImageSlot(ImageSlot* e)
    {
        return (ListParamDeleter*)e;
    }

    internal static unsafe list_param_proxy** ParamListProxySlots(ListParamHolder* e)
    {
        return (list_param_proxy**)e;
    }

    internal static unsafe BoolParamDeleter* AsParamListAllocator(BoolParamArray* e)
    {
        return (BoolParamDeleter*)e;
    }

    internal static unsafe bool_param_proxy** BoolParamProxySlots(BoolParamHolder* e)
    {
        return (bool_param_proxy**)e;
    }

    internal static unsafe FloatParamDeleter* AsBoolParamAllocator(BoolParamAllocator* e)
    {
        return (FloatParamDeleter*)e;
    }

    internal static unsafe float_param_proxy** FloatParamProxySlots(FloatParamHolder* e)
    {
        return (float_param_proxy**)e;
    }

    internal static unsafe IntParamDeleter* AsFloatParamAllocator(FloatParamAllocator* e)
    {
        return (IntParamDeleter*)e;
    }

    internal static unsafe int_param_proxy** IntParamProxySlots(IntParamHolder* e)
    {
        return (int_param_proxy**)e;
    }

    internal static unsafe IntParamVector* AsIntParamAllocator(IntParamAllocator* e)
    {
        return (IntParamVector*)e;
    }

    /// <summary>
    /// Same 4-byte-element bound as ImageVectorMaxSize.
    /// </summary>
    internal static unsafe uint IntParamAllocatorMaxSize(IntParamVector* allocator)
    {
        return 1073741823U;
    }

    /// <summary>
    /// JcSlots views: the Second helpers return +8, JcFirstView returns +4 and JcFirstCopy returns
    /// +0.
    /// </summary>
    internal static unsafe IntSlot** JcSecondView(JcSlots* e)
    {
        return (IntSlot**)((IntPtr)e + 8);
    }

    internal static unsafe IntSlot** JcSecondCopy(JcSlots* e)
    {
        return (IntSlot**)((IntPtr)e + 8);
    }

    internal static unsafe IntSlot** JcFirstView(JcSlots* e)
    {
        return (IntSlot**)((IntPtr)e + 4);
    }

    internal static unsafe IntSlot** JcFirstCopy(JcSlots* e)
    {
        return (IntSlot**)e;
    }

    internal static unsafe JcAllocatorHolder* AsJcAllocator(JcSlots* e)
    {
        return (JcAllocatorHolder*)e;
    }

    internal static unsafe IntParamVector* AsJcAllocatorCopy(JcSlots* e)
    {
        return (IntParamVector*)e;
    }

    internal static unsafe void NoOpJcReset(JcSlots* e)
    {
    }

    /// <summary>
    /// Walks 4-byte slots from _First to _Last and calls bzl for every non-zero slot, passing the
    /// slot address and its value. Slots are not zeroed afterwards.
    /// </summary>
    internal static unsafe void DestroyIntRange(IntVector* e, IntSlot* _First, IntSlot* _Last)
    {
        var ptr = (IntPtr)_First;
        while (ptr != (IntPtr)_Last)
        {
            var num = *(int*)ptr;
            if (num != 0)
            {
                bzl((ListParamDeleter*)ptr, num);
            }
            ptr += 4;
        }
    }

    /// <summary>
    /// Forwards to crj, passing the container reinterpreted as IntParamVector; the tag is not read.
    /// </summary>
    internal static unsafe void MoveIntRange(IntVector* e, IntSlot* _First, IntSlot* _Last, IntSlot* _Dest, AllocTag tag)
    {
        crj(_First, _Last, _Dest, (IntParamVector*)e);
    }

    /// <summary>
    /// Computes (end − first) &gt;&gt; 2, the capacity in 4-byte slots.
    /// </summary>
    internal static unsafe uint IntRangeCount(IntVector* e)
    {
        return (uint)(*(int*)((IntPtr)e + 8) - *(int*)e >> 2);
    }

    internal static unsafe BoolAllocator* AsOpAllocator(BoolParamVector* e)
    {
        return (BoolAllocator*)e;
    }

    internal static unsafe uint OpAllocatorMaxSize(BoolAllocator* allocator)
    {
        return 1073741823U;
    }

    /// <summary>
    /// BoolParamAllocHandle views follow the same +8, +4 and +0 offsets as JcSlots.
    /// </summary>
    internal static unsafe BoolParamProxyPtr** JeSecondView(BoolParamAllocHandle* e)
    {
        return (BoolParamProxyPtr**)((IntPtr)e + 8);
    }

    internal static unsafe BoolParamProxyPtr** JeSecondCopy(BoolParamAllocHandle* e)
    {
        return (BoolParamProxyPtr**)((IntPtr)e + 8);
    }

    internal static unsafe BoolParamProxyPtr** JeFirstView(BoolParamAllocHandle* e)
    {
        return (BoolParamProxyPtr**)((IntPtr)e + 4);
    }

    internal static unsafe BoolParamProxyPtr** JeFirstCopy(BoolParamAllocHandle* e)
    {
        return (BoolParamProxyPtr**)e;
    }

    internal static unsafe BoolParamBuffer* AsRrAllocator(BoolParamAllocHandle* e)
    {
        return (BoolParamBuffer*)e;
    }

    internal static unsafe BoolAllocator* AsOpAllocatorCopy(BoolParamAllocHandle* e)
    {
        return (BoolAllocator*)e;
    }

    internal static unsafe void NoOpJeReset(BoolParamAllocHandle* e)
    {
    }

    /// <summary>
    /// Same walk as DestroyIntRange, but non-zero slots go to cab.
    /// </summary>
    internal static unsafe void DestroyLinkRange(BoolRange* e, BoolParamProxyPtr* _First, BoolParamProxyPtr* _Last)
    {
        var ptr = (IntPtr)_First;
        while (ptr != (IntPtr)_Last)
        {
            var num = *(int*)ptr;
            if (num != 0)
            {
                cab((BoolParamDeleter*)ptr, num);
            }
            ptr += 4;
        }
    }

    /// <summary>
    /// Forwards to crl, passing the range reinterpreted as BoolAllocator.
    /// </summary>
    internal static unsafe void MoveLinkRange(BoolRange* e, BoolParamProxyPtr* _First, BoolParamProxyPtr* _Last, BoolParamProxyPtr* _Dest, AllocTag tag)
    {
        crl(_First, _Last, _Dest, (BoolAllocator*)e);
    }

    /// <summary>
    /// Capacity in 4-byte slots, computed as (end − first) &gt;&gt; 2.
    /// </summary>
    internal static unsafe uint LinkRangeCount(BoolRange* e)
    {
        return (uint)(*(int*)((IntPtr)e + 8) - *(int*)e >> 2);
    }

    internal static unsafe FloatAllocatorRef* AsOsAllocator(FloatParamVector* e)
    {
        return (FloatAllocatorRef*)e;
    }

    internal static unsafe uint OsAllocatorMaxSize(FloatAllocatorRef* allocator)
    {
        return 1073741823U;
    }

    /// <summary>
    /// FloatParamAllocHandle views use the same +8, +4 and +0 offsets.
    /// </summary>
    internal static unsafe FloatParamProxyPtr** JgSecondView(FloatParamAllocHandle* e)
    {
        return (FloatParamProxyPtr**)((IntPtr)e + 8);
    }

    internal static unsafe FloatParamProxyPtr** JgSecondCopy(FloatParamAllocHandle* e)
    {
        return (FloatParamProxyPtr**)((IntPtr)e + 8);
    }

    internal static unsafe FloatParamProxyPtr** JgFirstView(FloatParamAllocHandle* e)
    {
        return (FloatParamProxyPtr**)((IntPtr)e + 4);
    }

    internal static unsafe FloatParamProxyPtr** JgFirstCopy(FloatParamAllocHandle* e)
    {
        return (FloatParamProxyPtr**)e;
    }

    internal static unsafe BoolHeader* AsRuAllocator(FloatParamAllocHandle* e)
    {
        return (BoolHeader*)e;
    }

    internal static unsafe FloatAllocatorRef* AsOsAllocatorCopy(FloatParamAllocHandle* e)
    {
        return (FloatAllocatorRef*)e;
    }

    internal static unsafe void NoOpJgReset(FloatParamAllocHandle* e)
    {
    }

    /// <summary>
    /// Same walk again, with car receiving each non-zero slot.
    /// </summary>
    internal static unsafe void DestroyJgRange(FloatParamRange* e, FloatParamProxyPtr* _First, FloatParamProxyPtr* _Last)
    {
        var ptr = (IntPtr)_First;
        while (ptr != (IntPtr)_Last)
        {
            var num = *(int*)ptr;
            if (num != 0)
            {
                car((FloatParamDeleter*)ptr, num);
            }
            ptr += 4;
        }
    }

    /// <summary>
    /// Forwards to crn, passing the range reinterpreted as FloatAllocatorRef.
    /// </summary>
    internal static unsafe void MoveJgRange(FloatParamRange* e, FloatParamProxyPtr* _First, FloatParamProxyPtr* _Last, FloatParamProxyPtr* _Dest, AllocTag tag)
    {
        crn(_First, _Last, _Dest, (FloatAllocatorRef*)e);
    }

    internal static unsafe uint JgRangeCount(FloatParamRange* e)
    {
        return (uint)(*(int*)((IntPtr)e + 8) - *(int*)e >> 2);
    }

    internal static unsafe IntAllocator* AsOuAllocator(IntParamVector2* e)
    {
        return (IntAllocator*)e;
    }

    internal static unsafe uint OuAllocatorMaxSize(IntAllocator* allocator)
    {
        return 1073741823U;
    }

    /// <summary>
    /// IntParamAllocHandle views use the same +8, +4 and +0 offsets.
    /// </summary>
    internal static unsafe IntParamProxyPtr** JiSecondView(IntParamAllocHandle* e)
    {
        return (IntParamProxyPtr**)((IntPtr)e + 8);
    }

    internal static unsafe IntParamProxyPtr** JiSecondCopy(IntParamAllocHandle* e)
    {
        return (IntParamProxyPtr**)((IntPtr)e + 8);
    }

    internal static unsafe IntParamProxyPtr** JiFirstView(IntParamAllocHandle* e)
    {
        return (IntParamProxyPtr**)((IntPtr)e + 4);
    }

    internal static unsafe IntParamProxyPtr** JiFirstCopy(IntParamAllocHandle* e)
    {
        return (IntParamProxyPtr**)e;
    }

    internal static unsafe FloatHeader* AsRxAllocator(IntParamAllocHandle* e)
    {
        return (FloatHeader*)e;
    }

    internal static unsafe IntAllocator* AsOuAllocatorCopy(IntParamAllocHandle* e)
    {
        return (IntAllocator*)e;
    }

    internal static unsafe void NoOpJiReset(IntParamAllocHandle* e)
    {
    }

    /// <summary>
    /// Same walk, with cbh receiving each non-zero slot.
    /// </summary>
    internal static unsafe void DestroyParamProxyRange(IntRange* e, IntParamProxyPtr* _First, IntParamProxyPtr* _Last)
    {
        var ptr = (IntPtr)_First;
        while (ptr != (IntPtr)_Last)
        {
            var num = *(int*)ptr;
            if (num != 0)
            {
                cbh((IntParamDeleter*)ptr, num);
            }
            ptr += 4;
        }
    }

    internal static unsafe void MoveParamProxyRange(IntRange* e, IntParamProxyPtr* _First, IntParamProxyPtr* _Last, IntParamProxyPtr* _Dest, AllocTag tag)
    {
        // Forwards to crp, passing the range reinterpreted as IntAllocator.
        crp(_First, _Last, _Dest, (IntAllocator*)e);
    }

    internal static unsafe uint ParamProxyRangeCount(IntRange* e)
    {
        return (uint)(*(int*)((IntPtr)e + 8) - *(int*)e >> 2);
    }

    internal static unsafe NativePixelShader** AsPixelShaderSlots(PixelShaderSlots* e)
    {
        return (NativePixelShader**)e;
    }

    internal static unsafe HandleAllocator* AsHandleAllocatorB(HandleAllocatorB* e)
    {
        return (HandleAllocator*)e;
    }

    internal static unsafe HandleAllocator* AsHandleAllocatorBCopy(HandleAllocatorB* e)
    {
        return (HandleAllocator*)e;
    }

    internal static unsafe uint HandleAllocatorMaxSize(HandleAllocator* allocator)
    {
        return 536870911U;
    }

    /// <summary>
    /// Returns the address of the end-of-storage field at +8.
    /// </summary>
    internal static unsafe HandleSlot** HandleSlotsThirdView(HandleSlotHeader* e)
    {
        return (HandleSlot**)((IntPtr)e + 8);
    }

    internal static unsafe HandleSlot** HandleSlotsThirdCopy(HandleSlotHeader* e)
    {
        return (HandleSlot**)((IntPtr)e + 8);
    }

    internal static unsafe IntHeader* AsSvAllocator(HandleSlotHeader* e)
    {
        return (IntHeader*)e;
    }

    internal static unsafe IntHeader* AsSvAllocatorCopy(HandleSlotHeader* e)
    {
        return (IntHeader*)e;
    }

    internal static unsafe void NoOpHandleSlotsReset(HandleSlotHeader* e)
    {
    }

    /// <summary>
    /// Visits each 8-byte slot and passes its non-zero second word to bku. The loop pointer runs 4
    /// bytes into each slot, so it stops when pointer − 4 reaches _Last. _Last − _First must
    /// therefore be a multiple of 8, or the loop never meets _Last.
    /// </summary>
    internal static unsafe void DestroyHandleRange(HandleVector* e, HandleSlot* _First, HandleSlot* _Last)
    {
        if ((IntPtr)_First != (IntPtr)_Last)
        {
            var ptr = (IntPtr)_First + 4;
            do
            {
                var num = (uint)(*(int*)ptr);
                if (num != 0U)
                {
                    bku(num);
                }
                ptr += 8;
            }
            while (ptr - 4 != (IntPtr)_Last);
        }
    }

    /// <summary>
    /// Computes (end − first) &gt;&gt; 3, the capacity in slots. HandleVectorCount returns the
    /// stored count instead.
    /// </summary>
    internal static unsafe uint HandleVectorSize(HandleVector* e)
    {
        return (uint)(*(int*)((IntPtr)e + 8) - *(int*)e >> 3);
    }

    internal static unsafe void NoOpImageRangeFree(ImageRange* e, image_type* _First, image_type* _Last)
    {
    }

    /// <summary>
    /// Same overlapping byte move as MoveImageRange; the tag is ignored.
    /// </summary>
    internal static unsafe void MoveImageRangeWithTag(ImageRange* e, image_type* _First, image_type* _Last, image_type* _Dest, AllocTag tag)
    {
        memmove(_Dest, _First, (uint)((byte*)_Last - (byte*)_First));
    }

    /// <summary>
    /// Computes (end − first) &gt;&gt; 2, the capacity in 4-byte elements.
    /// </summary>
    internal static unsafe uint ImageVectorSize(ImageRange* e)
    {
        return (uint)(*(int*)((IntPtr)e + 8) - *(int*)e >> 2);
    }

    internal static unsafe NodeBlock12Pointer** NodeBlock12Slots(NodeBlock12Holder* e)
    {
        return (NodeBlock12Pointer**)e;
    }

    /// <summary>
    /// Frees one 12-byte node; the holder is not modified.
    /// </summary>
    internal static unsafe void FreeNodeBlock12Pointer(NodeBlock12Holder* e, NodeBlock12Pointer* _Pnode)
    {
        FreeAligned(_Pnode, 1U, 12U);
    }

    internal static unsafe NodeBlock32Pointer** NodeBlock32Slots(NodeBlock32Holder* e)
    {
        return (NodeBlock32Pointer**)e;
    }

    /// <summary>
    /// Frees one 32-byte node; the holder is not modified.
    /// </summary>
    internal static unsafe void FreeNodeBlock32Pointer(NodeBlock32Holder* e, NodeBlock32Pointer* _Pnode)
    {
        FreeAligned(_Pnode, 1U, 32U);
    }

    /// <summary>
    /// Copies one 32-bit word from e into result and returns result.
    /// </summary>
    internal static unsafe LmTarget* CopyLmIntoSy(LmSource* e, LmTarget* result)
    {
        *(int*)result = *(int*)e;
        return result;
    }

    internal static unsafe NameStringAllocator* AsNameAllocatorB(NameAllocatorB* e)
    {
        return (NameStringAllocator*)e;
    }

    internal static unsafe NameStringAllocator* AsNameAllocatorBCopy(NameAllocatorB* e)
    {
        return (NameStringAllocator*)e;
    }

    internal static unsafe uint NameAllocatorMaxSize(NameStringAllocator* allocator)
    {
        return 178956970U;
    }

    internal static unsafe GtPtr** NameStorageThirdView(NameStorage* e)
    {
        // Returns the address of the end-of-storage field at +8.
        return (GtPtr**)((IntPtr)e + 8);
    }

    internal static unsafe GtPtr** NameStorageThirdCopy(NameStorage* e)
    {
        return (GtPtr**)((IntPtr)e + 8);
    }

    internal static unsafe HandleHeader* AsTaAllocator(NameStorage* e)
    {
        return (HandleHeader*)e;
    }

    internal static unsafe HandleHeader* AsTaAllocatorCopy(NameStorage* e)
    {
        return (HandleHeader*)e;
    }

    internal static unsafe void NoOpNameStorageReset(NameStorage* e)
    {
    }

    internal static unsafe void MoveNameRangeWithTag(GtRange* e, GtPtr* _First, GtPtr* _Last, GtPtr* _Dest, AllocTag tag)
    {
        crz(_First, _Last, _Dest, (NameStringAllocator*)e);
    }

    /// <summary>
    /// Computes (end − first) / 24, the capacity in 24-byte elements.
    /// </summary>
    internal static unsafe uint NameVectorCount(GtRange* e)
    {
        return (uint)((*(int*)((IntPtr)e + 8) - *(int*)e) / 24);
    }

    internal static unsafe void* TreeHeadAsVoid(AnyNodeA* e)
    {
        return e;
    }

    /// <summary>
    /// Stores the pointer into the word at +36, the same word the ResetTreeHead helpers clear.
    /// </summary>
    internal static unsafe void SetTreeHeadSentinel(AnyNodeA* e, TreeHeadSentinelA* _Ptr)
    {
        *(int*)((IntPtr)e + 36) = (int)_Ptr;
    }

    internal static unsafe TreeHeadSentinelA* GetTreeHeadSentinel(AnyNodeA* e)
    {
        return (TreeHeadSentinelA*)*(int*)((IntPtr)e + 36);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TreeHeadIsSelf(AnyNodeA* e)
    {
        // True when the word at +36 holds the node's own address.
        return *(int*)((IntPtr)e + 36) == (int)e;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TreeHeadIsNull(AnyNodeA* e)
    {
        // True when the word at +36 is zero, which is the state ResetTreeHeadA leaves.
        return *(int*)((IntPtr)e + 36) == 0;
    }

    internal static unsafe void* TreeHeadBAsVoid(AnyNodeB* e)
    {
        return e;
    }

    /// <summary>
    /// The B and C variants below repeat the A helpers on their own node types, using the same +36
    /// word.
    /// </summary>
    internal static unsafe void SetTreeHeadBSentinel(AnyNodeB* e, TreeHeadSentinelB* _Ptr)
    {
        *(int*)((IntPtr)e + 36) = (int)_Ptr;
    }

    internal static unsafe TreeHeadSentinelB* GetTreeHeadBSentinel(AnyNodeB* e)
    {
        return (TreeHeadSentinelB*)*(int*)((IntPtr)e + 36);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TreeHeadBIsSelf(AnyNodeB* e)
    {
        return *(int*)((IntPtr)e + 36) == (int)e;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TreeHeadBIsNull(AnyNodeB* e)
    {
        return *(int*)((IntPtr)e + 36) == 0;
    }

    internal static unsafe void* TreeHeadCAsVoid(AnyNodeC* e)
    {
        return e;
    }

    internal static unsafe void SetTreeHeadCSentinel(AnyNodeC* e, TreeHeadSentinelC* _Ptr)
    {
        *(int*)((IntPtr)e + 36) = (int)_Ptr;
    }

    internal static unsafe TreeHeadSentinelC* GetTreeHeadCSentinel(AnyNodeC* e)
    {
        return (TreeHeadSentinelC*)*(int*)((IntPtr)e + 36);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TreeHeadCIsSelf(AnyNodeC* e)
    {
        return *(int*)((IntPtr)e + 36) == (int)e;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TreeHeadCIsNull(AnyNodeC* e)
    {
        return *(int*)((IntPtr)e + 36) == 0;
    }
}
