/*
 * Static helpers that work on native structures through raw pointers, reading and writing 4-byte
 * fields at fixed byte offsets rather than through typed members. The largest pieces are a
 * 32-byte-aligned allocator, whose free routine recovers the raw block from a header word, and a
 * fixed table of named sections. StartProfileSection finds or claims a table entry by name and
 * nesting layer and records a start reading from blu(); StopProfileSection passes the elapsed
 * difference to blz. Several native objects keep a GCHandle in their first word so that managed
 * lists and kernel objects can be reached from native memory; that handle must be allocated before
 * its target is set or read, and freed once. Parameter proxies store a filter pointer and a slot
 * pointer, and their reads and writes go through the property objects held in those slots.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using ATL;
using FilterLibNet;
using std;
using brarerix.filter;
using brarerix.filter.@base;
using brarerix.filter.d3d11;
using tisgx.D3D11;
using win32.profile;
using win32.profile.detail;

internal partial class Module1
{
    internal static int GetMaxIntValue()
    {
        return int.MaxValue;
    }

    internal unsafe static void DestroyExceptionPtr(exception_ptr* e)
    {
        __ExceptionPtrDestroy((void*)e);
    }

    /// <summary>
    /// Copies _Rhs into e through __ExceptionPtrCopy and returns e, so the call can be chained like
    /// an assignment.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static exception_ptr* CopyExceptionPtr(exception_ptr* e, exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy((void*)e, (void*)_Rhs);
        return e;
    }

    /// <summary>
    /// Returns _Where unchanged and ignores _Size, so the caller supplies storage that is already
    /// allocated and construction happens in place.
    /// </summary>
    internal unsafe static void* PlacementNew(uint _Size, void* _Where)
    {
        return _Where;
    }

    internal unsafe static void delete(void* A_0, void* A_1)
    {
    }

    internal unsafe static void CopyByte(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    internal unsafe static void ResetContainerBase(_Container_base0* e)
    {
    }

    internal unsafe static void CopyContainerBase(_Container_base0* e, _Container_base0* A_0)
    {
    }

    internal unsafe static void InitIteratorBase(_Iterator_base0* e, void* A_0)
    {
    }

    /// <summary>
    /// Ignores A_0 and zeroes the first 4-byte field of e, so the target's first field is cleared
    /// rather than copied from the source.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static _Container_base12* AssignContainerBase(_Container_base12* e, _Container_base12* A_0)
    {
        *(int*)e = 0;
        return e;
    }

    /// <summary>
    /// Copies the parent's first 4-byte field into the iterator; with a null parent the iterator is
    /// left as it was.
    /// </summary>
    internal unsafe static void CopyIteratorFromParent(_Iterator_base12* e, _Container_base12* _Parent)
    {
        if (_Parent != null)
        {
            *(int*)e = *(int*)_Parent;
        }
    }

    /// <summary>
    /// Allocates _Count elements of _Sz bytes, and a zero count returns null without allocating.
    /// When _Try_aligned_allocation is set, blocks of 4096 bytes or more are over-allocated by 35
    /// bytes and aligned to 32, with the raw block address kept in the 4 bytes just below the
    /// returned pointer so FreeAligned can find it.
    /// </summary>
    internal unsafe static void* AllocateAligned(uint _Count, uint _Sz, [MarshalAs(UnmanagedType.U1)] bool _Try_aligned_allocation)
    {
        if (_Count == 0u)
        {
            return null;
        }
        // Tests by division whether _Count * _Sz would exceed 32 bits; e.g. _Sz = 8 gives a limit
        // of 536870911 elements, and any larger count goes to dne() before the multiply.
        if (uint.MaxValue / _Sz < _Count)
        {
            dne();
        }
        uint num = _Count * _Sz;
        if (_Try_aligned_allocation && 4096u <= num)
        {
            // The 35 extra bytes cover up to 31 bytes of alignment slack plus the 4-byte header;
            // if the addition wraps, num2 is not greater than num and dne() is called.
            uint num2 = num + 35u;
            if (num2 <= num)
            {
                dne();
            }
            uint num3 = (uint)@new(num2);
            if (num3 == 0)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            // Rounding num3 + 35 down to a multiple of 32 leaves between 4 and 35 bytes before the
            // result. Example: num3 = 0x1004 gives 0x1027, which is masked to 0x1020, so the
            // header at 0x101C stores 0x1004 and the gap is 28.
            uint num4 = num3 + 35u & 0xFFFFFFE0u;
            *(int*)((byte*)num4 - 4) = (int)num3;
            return (void*)(ulong)num4;
        }
        // Small or unaligned requests use @new directly with no header, so FreeAligned must see
        // the same size to take the matching path.
        void* ptr = @new(num);
        if (ptr == null)
        {
            _invalid_parameter_noinfo_noreturn();
        }
        return ptr;
    }

    /// <summary>
    /// _Count and _Sz must match the allocation. Any block of 4096 bytes or more is assumed to
    /// carry the aligned header, so it must have come from AllocateAligned with
    /// _Try_aligned_allocation set.
    /// </summary>
    internal unsafe static void FreeAligned(void* _Ptr, uint _Count, uint _Sz)
    {
        if (_Count > uint.MaxValue / _Sz)
        {
            _invalid_parameter_noinfo_noreturn();
        }
        if (4096u <= _Count * _Sz)
        {
            uint num = 0u;
            bool valid = false;
            // The header is read only when the pointer is 32-byte aligned; otherwise valid stays
            // false.
            if (((ulong)_Ptr & 31uL) == 0uL)
            {
                num = (uint)(*(int*)((byte*)_Ptr - 4));
                uint num2 = (uint)(int)((nint)_Ptr - (int)num);
                // The stored raw address is accepted only if it lies 4 to 35 bytes below _Ptr,
                // which is exactly the range AllocateAligned can produce; anything else goes to
                // _invalid_parameter_noinfo_noreturn.
                valid = num < (ulong)_Ptr && 4u <= num2 && num2 <= 35u;
            }
            if (!valid)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            // Frees the original raw block, not the aligned address that was handed out.
            _Ptr = (void*)(ulong)num;
        }
        delete(_Ptr);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool TypeInfoEquals(type_info* e, type_info* _Other)
    {
        // Compares the data starting 4 bytes into each type_info; a result of 0 from
        // __std_type_info_compare means the types are equal.
        return __std_type_info_compare((__std_type_info_data*)((byte*)e + 4), (__std_type_info_data*)((byte*)_Other + 4)) == 0;
    }

    internal unsafe static void* GetRefCountBaseStub(_Ref_count_base* e, type_info* A_0)
    {
        return null;
    }

    internal unsafe static void NoOpBinary(void* A_0, void* A_1)
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static gs* AssignSelf(gs* e, gs* A_0)
    {
        return e;
    }

    /// <summary>
    /// Values that are zero or already negative as an int pass through unchanged; all others keep
    /// their low 16 bits and get 0x80070000 set. Example: 5 becomes 0x80070005, while 0 stays 0.
    /// </summary>
    internal static int HRESULT_FROM_WIN32(uint x)
    {
        return (int)(((int)x <= 0) ? x : ((x & 0xFFFFu) | 0x80070000u));
    }

    /// <summary>
    /// The device type sits at byte offset 4 of the handle, the input image type at 8 and the
    /// output image type at 12.
    /// </summary>
    internal unsafe static device_type GetFilterDeviceType(filter_handle* e)
    {
        return (device_type)(*(int*)((byte*)e + 4));
    }

    internal unsafe static image_type GetFilterImageType(filter_handle* e)
    {
        return (image_type)(*(int*)((byte*)e + 8));
    }

    internal unsafe static image_type GetFilterOutputImageType(filter_handle* e)
    {
        return (image_type)(*(int*)((byte*)e + 12));
    }

    internal static ulong GetCurrentTimestamp()
    {
        return blu();
    }

    /// <summary>
    /// h holds 32 four-byte child slots starting at byte offset 28. The scan stops if e is already
    /// present, so e is not stored twice; otherwise e goes into the first empty slot.
    /// </summary>
    internal unsafe static void InsertProfileEntry(accu_section_provider.entry* h, accu_section_provider.entry* e)
    {
        int num = 0;
        accu_section_provider.entry* ptr = (accu_section_provider.entry*)((byte*)h + 28);
        while (true)
        {
            uint num2 = (uint)(*(int*)ptr);
            if ((int)num2 == (int)e)
            {
                break;
            }
            if (num2 == 0)
            {
                *(int*)((num << 2) + (byte*)h + 28L) = (int)e;
                break;
            }
            num++;
            ptr = (accu_section_provider.entry*)((byte*)ptr + 4L);
            // When all 32 slots are taken, e replaces the last slot, at 28 + 31 * 4 = 152, so each
            // later overflowing entry overwrites the one before it.
            if (num >= 32)
            {
                *(int*)((byte*)h + 152L) = (int)e;
                break;
            }
        }
    }

    /// <summary>
    /// Adds time to the 64-bit total at offset 8 and counts one more sample at offset 16.
    /// </summary>
    internal unsafe static void AddProfileSample(accu_section_provider.entry* e, long time)
    {
        *(long*)((byte*)e + 8L) += time;
        (*(int*)((byte*)e + 16L))++;
    }

    /// <summary>
    /// Looks up or claims an entry for entry_name at the provider's current layer, held at offset
    /// 10244; the 64 entries of 160 bytes fill exactly the first 10240 bytes. If the word at 10240
    /// is non-zero, the entry is linked under it as a child. The entry then records that word at
    /// offset 24 and the layer at offset 20, and the layer count is incremented.
    /// </summary>
    internal unsafe static accu_section_provider.entry* FindOrCreateSectionEntry(accu_section_provider* e, sbyte* entry_name)
    {
        accu_section_provider.entry* ptr = LookupSectionEntry(e, entry_name, *(int*)((byte*)e + 10244L));
        // A null result means either a null name or a full 64-entry table; the layer count is left
        // unchanged in that case.
        if (ptr == null)
        {
            return null;
        }
        uint num = (uint)(*(int*)((byte*)e + 10240L));
        if (num != 0)
        {
            InsertProfileEntry((accu_section_provider.entry*)(ulong)num, ptr);
        }
        *(int*)((byte*)ptr + 24L) = *(int*)((byte*)e + 10240L);
        *(int*)((byte*)ptr + 20L) = *(int*)((byte*)e + 10244L);
        (*(int*)((byte*)e + 10244L))++;
        return ptr;
    }

    /// <summary>
    /// Scans entries in order with a 160-byte stride. The first int of each entry is a name
    /// pointer, and a zero name marks the end of the used part. A match needs equal text and the
    /// same layer at offset 20, so one name can own separate entries at different layers.
    /// </summary>
    internal unsafe static accu_section_provider.entry* LookupSectionEntry(accu_section_provider* e, sbyte* pName, int layer)
    {
        if (pName == null)
        {
            return null;
        }
        uint num = 0u;
        accu_section_provider.entry* ptr = (accu_section_provider.entry*)e;
        while (true)
        {
            uint num2 = (uint)(*(int*)ptr);
            // An unused entry ends the loop, and the code after the loop claims it by storing the
            // caller's pName pointer itself, not a copy, so that string must stay valid for as
            // long as the table is used.
            if (num2 == 0)
            {
                break;
            }
            if (StringsEqual((sbyte*)num2, pName) && *(int*)((byte*)ptr + 20L) == layer)
            {
                return ptr;
            }
            num++;
            ptr = (accu_section_provider.entry*)((byte*)ptr + 160L);
            if (num >= 64)
            {
                return null;
            }
        }
        *(int*)ptr = (int)pName;
        return (accu_section_provider.entry*)ptr;
    }

    /// <summary>
    /// Walks both strings while their characters match and s0 has not ended, then compares the
    /// characters where it stopped. Example: "ab" against "abc" stops with 0 against 'c' and
    /// returns false; equal strings stop on two terminators and return true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool StringsEqual(sbyte* s0, sbyte* s1)
    {
        for (sbyte b = *s0; b != 0; s0++, s1++, b = *s0)
        {
            if (*s1 == 0 || b != *s1)
            {
                break;
            }
        }
        return *s0 == *s1;
    }

    /// <summary>
    /// Multiplies i by the 160-byte stride with no range check, so i must be below
    /// GetSectionCapacity.
    /// </summary>
    internal unsafe static accu_section_provider.entry* GetSectionEntryAt(accu_section_provider* e, uint i)
    {
        return (accu_section_provider.entry*)((int)(i * 160) + (byte*)e);
    }

    /// <summary>
    /// Fixed at 64, which matches the scan limit in LookupSectionEntry.
    /// </summary>
    internal unsafe static uint GetSectionCapacity(accu_section_provider* e)
    {
        return 64u;
    }

    /// <summary>
    /// Stores the entry for pName from the bma() table at offset 8 and the current blu() reading in
    /// the first 8 bytes. The entry is null when the table is full, and StopProfileSection then
    /// records nothing.
    /// </summary>
    internal unsafe static accu_section_profiler* StartProfileSection(accu_section_profiler* e, sbyte* pName)
    {
        *(int*)((byte*)e + 8) = (int)FindOrCreateSectionEntry(bma(), pName);
        *(long*)e = (long)blu();
        return e;
    }

    internal unsafe static void EndProfileSection(accu_section_profiler* e)
    {
        StopProfileSection(e);
    }

    /// <summary>
    /// Passes blz the saved entry and the difference between a new blu() reading and the stored
    /// start, then clears the entry so a second stop, such as one from EndProfileSection, adds
    /// nothing.
    /// </summary>
    internal unsafe static void StopProfileSection(accu_section_profiler* e)
    {
        if (*(int*)((byte*)e + 8) != 0)
        {
            long num = (long)blu();
            blz(bma(), *(int*)((byte*)e + 8), num - *(long*)e);
            *(int*)((byte*)e + 8) = 0;
        }
    }

    internal unsafe static void ReleaseFilterBase(filter_base* e)
    {
    }

    /// <summary>
    /// Raises the code through the Win32 RaiseException with no arguments, passing a zero count and
    /// a null argument array.
    /// </summary>
    internal unsafe static void RaiseSehException(uint dwExceptionCode, uint dwExceptionFlags)
    {
        RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
    }

    internal unsafe static CAtlException* SetAtlExceptionHResult(CAtlException* e, int hr)
    {
        *(int*)e = hr;
        return e;
    }

    internal unsafe static void DestroyCriticalSectionHolder(CComCriticalSection* e)
    {
    }

    /// <summary>
    /// Returns 0 when dlf returns non-zero. Otherwise the thread's last error is mapped as in
    /// HRESULT_FROM_WIN32: positive codes keep their low 16 bits and get 0x80070000 set.
    /// </summary>
    internal unsafe static int InitializeCriticalSectionHr(CComCriticalSection* e)
    {
        int num = 0;
        if (dlf((_RTL_CRITICAL_SECTION*)e, 0u, 0u) == 0)
        {
            uint lastError = GetLastError();
            num = (int)(((int)lastError > 0) ? ((lastError & 0xFFFFu) | 0x80070000u) : lastError);
        }
        return num;
    }

    /// <summary>
    /// Always returns 0, whatever DeleteCriticalSection does.
    /// </summary>
    internal unsafe static int DeleteCriticalSectionHr(CComCriticalSection* e)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)e);
        return 0;
    }

    internal unsafe static HINSTANCE__* GetModuleHandleFromBase(CAtlBaseModule* e)
    {
        return (HINSTANCE__*)(*(int*)((byte*)e + 4));
    }

    /// <summary>
    /// Stores a fresh copy of src's string in e. If src held a string but the copy came back null,
    /// the failure is reported through bmr with a fixed error code.
    /// </summary>
    [SpecialName]
    internal unsafe static CComBSTR* AssignBstr(CComBSTR* e, CComBSTR* src)
    {
        char* ptr = CopyBstr(src);
        *(int*)e = (int)ptr;
        if (*(int*)src != 0 && ptr == null)
        {
            bmr(-2147024882);
        }
        return e;
    }

    /// <summary>
    /// A null string yields null without allocating. Otherwise the copy uses the byte length, so
    /// odd byte counts and embedded zero characters survive.
    /// </summary>
    internal unsafe static char* CopyBstr(CComBSTR* e)
    {
        uint num = (uint)(*(int*)e);
        if (num == 0)
        {
            return null;
        }
        return SysAllocStringByteLen(*(int*)e, SysStringByteLen(num));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool BstrIsEmpty(CComBSTR* e)
    {
        return *(int*)e == 0;
    }

    /// <summary>
    /// Zeroes the first 16-bit field of e before VariantCopy, so the copy treats e as holding
    /// nothing. On a negative HRESULT, e gets type code 10 with that HRESULT at offset 8, and bmr
    /// is called.
    /// </summary>
    [SpecialName]
    internal unsafe static CComVariant* AssignVariant(CComVariant* e, CComVariant* varSrc)
    {
        *(short*)e = 0;
        int num = VariantCopy((tagVARIANT*)e, (tagVARIANT*)varSrc);
        if (num < 0)
        {
            *(short*)e = 10;
            *(int*)((byte*)e + 8) = num;
            bmr(num);
        }
        return e;
    }

    /// <summary>
    /// Returns VariantCopy's result without marking e or calling bmr, unlike SetVariantCopy.
    /// </summary>
    internal unsafe static int CopyVariant(CComVariant* e, tagVARIANT* pSrc)
    {
        return VariantCopy((tagVARIANT*)e, pSrc);
    }

    /// <summary>
    /// Handles failure the same way as AssignVariant, but does not zero e's first field first, so e
    /// must already hold a valid variant.
    /// </summary>
    internal unsafe static void SetVariantCopy(CComVariant* e, tagVARIANT* pSrc)
    {
        int num = VariantCopy((tagVARIANT*)e, pSrc);
        if (num < 0)
        {
            *(short*)e = 10;
            *(int*)((byte*)e + 8) = num;
            bmr(num);
        }
    }

    /// <summary>
    /// Moves ownership: h's value is read, h is cleared, and then e receives the value. e's old
    /// value is overwritten, not closed.
    /// </summary>
    [SpecialName]
    internal unsafe static CHandle* MoveHandle(CHandle* e, CHandle* h)
    {
        void* ptr = (void*)(*(int*)h);
        *(int*)h = 0;
        *(int*)e = (int)ptr;
        return e;
    }

    internal unsafe static void AttachHandle(CHandle* e, void* h)
    {
        *(int*)e = (int)h;
    }

    /// <summary>
    /// Gives up ownership by returning the stored value and leaving e holding 0.
    /// </summary>
    internal unsafe static void* DetachHandle(CHandle* e)
    {
        int result = *(int*)e;
        *(int*)e = 0;
        return (void*)(ulong)result;
    }

    internal unsafe static CAtlReleaseManagedClassFactories* ReturnSelfFactories(CAtlReleaseManagedClassFactories* e)
    {
        return e;
    }

    internal unsafe static void RegisterAtexitCleanup()
    {
        _atexit_m(&bpb);
    }

    /// <summary>
    /// Moves all three fields: the key handle, the int at offset 4 and the transaction manager
    /// pointer at offset 8. Reading them into locals before clearing key keeps a self-move intact:
    /// when e equals key, the cleared fields are rewritten from the locals.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static CRegKey* MoveRegKey(CRegKey* e, CRegKey* key)
    {
        HKEY__* ptr = (HKEY__*)(*(int*)key);
        uint num = (uint)(*(int*)((byte*)key + 4));
        CAtlTransactionManager* pTM = (CAtlTransactionManager*)(*(int*)((byte*)key + 8));
        *(int*)key = 0;
        *(int*)((byte*)key + 4) = 0;
        *(int*)((byte*)key + 8) = 0;
        *(int*)e = (int)ptr;
        *(int*)((byte*)e + 4) = (int)num;
        *(int*)((byte*)e + 8) = (int)pTM;
        return e;
    }

    /// <summary>
    /// Returns the key and zeroes all three fields, so the caller takes over the key.
    /// </summary>
    internal unsafe static HKEY__* DetachRegKey(CRegKey* e)
    {
        int result = *(int*)e;
        *(int*)e = 0;
        *(int*)((byte*)e + 4) = 0;
        *(int*)((byte*)e + 8) = 0;
        return (HKEY__*)result;
    }

    /// <summary>
    /// Stores hKey and zeroes the other two fields, dropping any transaction manager pointer.
    /// </summary>
    internal unsafe static void AttachRegKey(CRegKey* e, HKEY__* hKey)
    {
        *(int*)e = (int)hKey;
        *(int*)((byte*)e + 4) = 0;
        *(int*)((byte*)e + 8) = 0;
    }

    /// <summary>
    /// Returns a fixed error code for a null pointer or when the first int is not 44. Otherwise it
    /// clears the int at offset 28, initializes the critical section that starts at offset 4 and
    /// returns that result.
    /// </summary>
    internal unsafe static int InitWinModule(_ATL_WIN_MODULE70* pWinModule)
    {
        if (pWinModule == null)
        {
            return -2147024809;
        }
        if (*(int*)pWinModule != 44)
        {
            return -2147024809;
        }
        *(int*)((byte*)pWinModule + 28) = 0;
        return InitializeCriticalSectionHr((CComCriticalSection*)((byte*)pWinModule + 4));
    }

    internal unsafe static ID3D11Texture2D* GetSurfaceTexture(D3D11Surface* e)
    {
        return (ID3D11Texture2D*)(*(int*)((byte*)e + 16));
    }

    /// <summary>
    /// Calls dnc(e) before reading, and reads offset 20 rather than the offset 16 used by
    /// GetSurfaceTexture.
    /// </summary>
    internal unsafe static ID3D11Texture2D* GetSurfaceTextureChecked(D3D11Surface* e)
    {
        dnc(e);
        return (ID3D11Texture2D*)(*(int*)((byte*)e + 20));
    }

    internal unsafe static ID3D11DeviceContext* GetDeviceContext(D3D11GraphicsDriver* e)
    {
        return (ID3D11DeviceContext*)(*(int*)((byte*)e + 3320));
    }

    internal unsafe static D3D11Surface* GetBufferSurface(buffer_d3d11* e)
    {
        return (D3D11Surface*)(*(int*)((byte*)e + 40));
    }

    internal unsafe static NativePixelShader* GetFilterPixelShader(filter_d3d11* e)
    {
        return (NativePixelShader*)(*(int*)((byte*)e + 92));
    }

    internal unsafe static device_d3d11* GetFilterDevice(filter_d3d11* e)
    {
        return (device_d3d11*)(*(int*)((byte*)e + 84));
    }

    internal unsafe static void ReleaseLockManager(ih* e)
    {
        bvj((LmSource*)e);
    }

    /// <summary>
    /// Runs DestructDevice, then calls delete with a size of 16 only when bit 0 of A_0 is set; e is
    /// returned either way. DeleteKernelProxy and DeleteFilterPipeline use the same flag rule.
    /// </summary>
    internal unsafe static void* DeleteDeviceBuffer(device* e, uint A_0)
    {
        DestructDevice(e);
        if ((A_0 & 1u) != 0)
        {
            delete(e, 16u);
        }
        return (void*)(ulong)e;
    }

    internal unsafe static void* DeleteKernelProxy(KernelProxyCPU* e, uint A_0)
    {
        FreeKernelCpuHandle((jl*)e);
        if ((A_0 & 1u) != 0)
        {
            delete(e, 4u);
        }
        return (void*)(ulong)e;
    }

    internal unsafe static void ReleaseKernelProxy(KernelProxyCPU* e)
    {
        FreeKernelCpuHandle((jl*)e);
    }

    internal unsafe static void ReleaseBufferHandleDy(ParamSetDy* e, buffer_handle* A_0)
    {
    }

    internal unsafe static void ReleaseBufferHandleDz(ParamSetDz* e, buffer_handle* A_0)
    {
    }

    /// <summary>
    /// Zero at offset 4 means there is nothing to release; a non-zero value is passed to bku.
    /// ReleaseBufferIz and ReleaseBufferJa follow the same rule.
    /// </summary>
    internal unsafe static void ReleaseBuffer(buffer* e)
    {
        uint num = (uint)(*(int*)((byte*)e + 4));
        if (num != 0)
        {
            bku(num);
        }
    }

    internal unsafe static void ReleaseBufferHandleEa(ParamSetEa* e, buffer_handle* A_0)
    {
    }

    internal unsafe static void ReleaseBufferHandleEb(ParamSetEb* e, buffer_handle* A_0)
    {
    }

    internal unsafe static void SetIntParam(FilterLibNet.l.__l2.ed* e, int v)
    {
        SetIntProperty((FilterSlot*)(*(int*)((byte*)e + 4)), v);
    }

    /// <summary>
    /// Saves _This, plus the slot pointer read through h at this moment, so later changes to *h are
    /// not seen by the proxy. The int, float and bool proxies and getters all share this layout and
    /// forward the slot at offset 4.
    /// </summary>
    internal unsafe static FilterLibNet.l.__l2.ed* InitIntParamProxy(FilterLibNet.l.__l2.ed* e, NativeFilterImpl* _This, int_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    internal unsafe static int GetIntParam(FilterLibNet.l.__l2.ec* e)
    {
        return ReadPropertyValue((FilterSlot*)(*(int*)((byte*)e + 4)));
    }

    internal unsafe static FilterLibNet.l.__l2.ec* InitIntParamGetter(FilterLibNet.l.__l2.ec* e, NativeFilterImpl* _This, int_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    internal unsafe static void DestroyStdIi(ii* e)
    {
        ced((NativeIntValueAccessor*)e);
    }

    internal unsafe static void DestroyStdIj(ij* e)
    {
        ceh((MultiNodeBase*)e);
    }

    internal unsafe static void SetFloatParam(FilterLibNet.f.__l2.ef* e, float v)
    {
        SetFloatProperty((iv*)(*(int*)((byte*)e + 4)), v);
    }

    internal unsafe static FilterLibNet.f.__l2.ef* InitFloatParamProxy(FilterLibNet.f.__l2.ef* e, NativeFilterImpl* _This, float_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    internal unsafe static float GetFloatParam(FilterLibNet.f.__l2.ee* e)
    {
        return GetFloatProperty((iv*)(*(int*)((byte*)e + 4)));
    }

    internal unsafe static FilterLibNet.f.__l2.ee* InitFloatParamGetter(FilterLibNet.f.__l2.ee* e, NativeFilterImpl* _This, float_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    internal unsafe static void DestroyStdIk(ik* e)
    {
        cdv((AltNodeBase*)e);
    }

    internal unsafe static void DestroyStdIl(il* e)
    {
        cdz((MapNodeBase*)e);
    }

    internal unsafe static void SetBoolParam(FilterLibNet.g.__l2.eh* e, [MarshalAs(UnmanagedType.U1)] bool v)
    {
        SetBoolProperty((iw*)(*(int*)((byte*)e + 4)), v);
    }

    internal unsafe static FilterLibNet.g.__l2.eh* InitBoolParamProxy(FilterLibNet.g.__l2.eh* e, NativeFilterImpl* _This, bool_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetBoolParam(FilterLibNet.g.__l2.eg* e)
    {
        return GetBoolProperty((iw*)(*(int*)((byte*)e + 4)));
    }

    internal unsafe static FilterLibNet.g.__l2.eg* InitBoolParamGetter(FilterLibNet.g.__l2.eg* e, NativeFilterImpl* _This, bool_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    internal unsafe static void DestroyStdIm(im* e)
    {
        cdn((AnyNodeC*)e);
    }

    internal unsafe static void DestroyStdIo(io* e)
    {
        cdr((ListNodeBase*)e);
    }

    internal unsafe static FilterLibNet.j.__l2.ej* InitListParamProxy(FilterLibNet.j.__l2.ej* e, NativeFilterImpl* _This, list_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    internal unsafe static FilterLibNet.j.__l2.ei* InitListParamGetter(FilterLibNet.j.__l2.ei* e, NativeFilterImpl* _This, list_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    internal unsafe static void DestroyStdIp(ip* e)
    {
        cdf((AnyNodeA*)e);
    }

    internal unsafe static void DestroyStdIq(iq* e)
    {
        cdj((AnyNodeB*)e);
    }

    /// <summary>
    /// Replaces the target of the GCHandle stored at offset 56 of the filter, so that handle must
    /// already be allocated.
    /// </summary>
    internal unsafe static void SetKernelDescriptors(NativeFilterImpl* e, List<FilterImplKernelFactory> kernelDescs)
    {
        SetManagedList((jj*)((byte*)e + 56), kernelDescs);
    }

    internal unsafe static void* DeleteFilterPipeline(filter_pipeline* e, uint A_0)
    {
        dlr(e);
        if ((A_0 & 1u) != 0)
        {
            delete(e, 116u);
        }
        return (void*)(ulong)e;
    }

    /// <summary>
    /// Two iterators differ exactly when their first fields differ.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IxNotEqual(TreeIterator* e, TreeIterator* _Right)
    {
        return *(int*)e != *(int*)_Right;
    }

    /// <summary>
    /// Takes the address held in e's first field and adds 8 bytes, returning a pointer into the
    /// object it points to rather than into e.
    /// </summary>
    internal unsafe static filter_parameter_interface** GetParameterInterfaceSlot(iy* e)
    {
        return (filter_parameter_interface**)(*(int*)e + 8);
    }

    /// <summary>
    /// Has no bounds check, so _Pos must be below GetFloatCount. The first field is the start
    /// address and each element takes 4 bytes.
    /// </summary>
    internal unsafe static float* GetFloatAt(FloatBuffer* e, uint _Pos)
    {
        return (float*)((int)(_Pos * 4) + *(int*)e);
    }

    /// <summary>
    /// Takes the byte distance from the start field to the end field at offset 4 and shifts it
    /// right by 2. Example: start 0x1000 and end 0x1010 give 16 bytes, which is 4 floats.
    /// </summary>
    internal unsafe static uint GetFloatCount(FloatBuffer* e)
    {
        return (uint)(*(int*)((byte*)e + 4) - *(int*)e >> 2);
    }

    internal unsafe static std.ak.__l2.ek* InitFloatVectorIterator(std.ak.__l2.ek* e, FloatBuffer* _This)
    {
        *(int*)e = (int)_This;
        return e;
    }

    internal unsafe static void DestroyFloatVector(FloatBuffer* e)
    {
        ReleaseIt(e);
    }

    /// <summary>
    /// Move construction: e takes _Right's three fields and _Right is left all zero, so only e
    /// still refers to the storage.
    /// </summary>
    internal unsafe static FloatBuffer* ConstructFloatBuffer(FloatBuffer* e, FloatBuffer* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((byte*)e + 4) = *(int*)((byte*)_Right + 4);
        *(int*)((byte*)e + 8) = *(int*)((byte*)_Right + 8);
        *(int*)_Right = 0;
        *(int*)((byte*)_Right + 4) = 0;
        *(int*)((byte*)_Right + 8) = 0;
        return e;
    }

    internal unsafe static FloatBuffer* ConstructFloatBuffer(FloatBuffer* e)
    {
        *(int*)e = 0;
        *(int*)((byte*)e + 4) = 0;
        *(int*)((byte*)e + 8) = 0;
        return e;
    }

    internal unsafe static NativeFilterKernelD3D11* GetKernelD3D11(SharedHandleRef* e)
    {
        return (NativeFilterKernelD3D11*)(*(int*)e);
    }

    internal unsafe static void ReleaseBufferIz(SharedHandleRef* e)
    {
        uint num = (uint)(*(int*)((byte*)e + 4));
        if (num != 0)
        {
            bku(num);
        }
    }

    internal unsafe static void ReleaseBufferJa(CpuKernelRef* e)
    {
        uint num = (uint)(*(int*)((byte*)e + 4));
        if (num != 0)
        {
            bku(num);
        }
    }

    internal unsafe static void AssignJb(IntVector* e, IntSlot* _Val)
    {
        bsp(e, _Val);
    }

    internal unsafe static void DestroyJb(IntVector* e)
    {
        ClearListVector(e);
    }

    /// <summary>
    /// Zeroes all three fields, the same empty state as the default ConstructFloatBuffer; ResetJd,
    /// ResetJf and ResetJh do the same.
    /// </summary>
    internal unsafe static IntVector* ResetJb(IntVector* e)
    {
        *(int*)e = 0;
        *(int*)((byte*)e + 4) = 0;
        *(int*)((byte*)e + 8) = 0;
        return e;
    }

    /// <summary>
    /// A zero slot means nothing is owned; a non-zero pointer is passed to bzl together with the
    /// slot. ReleaseJe, ReleaseJg and ReleaseJi follow the same rule.
    /// </summary>
    internal unsafe static void ReleaseJc(IntSlot* e)
    {
        int num = *(int*)e;
        if (num != 0)
        {
            bzl((ListParamDeleter*)e, num);
        }
    }

    internal unsafe static IntSlot* InitJc(IntSlot* e, list_param_proxy* _Ptr)
    {
        *(int*)e = (int)_Ptr;
        return e;
    }

    internal unsafe static void AssignJd(BoolRange* e, BoolParamProxyPtr* _Val)
    {
        bsv(e, _Val);
    }

    internal unsafe static void DestroyJd(BoolRange* e)
    {
        ClearBoolVector(e);
    }

    internal unsafe static BoolRange* ResetJd(BoolRange* e)
    {
        *(int*)e = 0;
        *(int*)((byte*)e + 4) = 0;
        *(int*)((byte*)e + 8) = 0;
        return e;
    }

    internal unsafe static void ReleaseJe(BoolParamProxyPtr* e)
    {
        int num = *(int*)e;
        if (num != 0)
        {
            cab((BoolParamDeleter*)e, num);
        }
    }

    internal unsafe static BoolParamProxyPtr* InitJe(BoolParamProxyPtr* e, bool_param_proxy* _Ptr)
    {
        *(int*)e = (int)_Ptr;
        return e;
    }

    internal unsafe static void AssignJf(FloatParamRange* e, FloatParamProxyPtr* _Val)
    {
        btb(e, _Val);
    }

    internal unsafe static void DestroyJf(FloatParamRange* e)
    {
        ClearFloatVector(e);
    }

    internal unsafe static FloatParamRange* ResetJf(FloatParamRange* e)
    {
        *(int*)e = 0;
        *(int*)((byte*)e + 4) = 0;
        *(int*)((byte*)e + 8) = 0;
        return e;
    }

    internal unsafe static void ReleaseJg(FloatParamProxyPtr* e)
    {
        int num = *(int*)e;
        if (num != 0)
        {
            car((FloatParamDeleter*)e, num);
        }
    }

    internal unsafe static FloatParamProxyPtr* InitJg(FloatParamProxyPtr* e, float_param_proxy* _Ptr)
    {
        *(int*)e = (int)_Ptr;
        return e;
    }

    internal unsafe static void AssignJh(IntRange* e, IntParamProxyPtr* _Val)
    {
        bth(e, _Val);
    }

    internal unsafe static void DestroyJh(IntRange* e)
    {
        ClearObjectVector(e);
    }

    internal unsafe static IntRange* ResetJh(IntRange* e)
    {
        *(int*)e = 0;
        *(int*)((byte*)e + 4) = 0;
        *(int*)((byte*)e + 8) = 0;
        return e;
    }

    internal unsafe static void ReleaseJi(IntParamProxyPtr* e)
    {
        int num = *(int*)e;
        if (num != 0)
        {
            cbh((IntParamDeleter*)e, num);
        }
    }

    internal unsafe static IntParamProxyPtr* InitJi(IntParamProxyPtr* e, int_param_proxy* _Ptr)
    {
        *(int*)e = (int)_Ptr;
        return e;
    }

    /// <summary>
    /// Reads the GCHandle stored in e's first word and casts its target, so the slot must hold a
    /// handle from AllocGcHandle that has not been freed.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal unsafe static List<FilterImplKernelFactory> GetManagedList(jj* e)
    {
        IntPtr intPtr = new IntPtr(*(int*)e);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (List<FilterImplKernelFactory>)gCHandle.Target;
    }

    /// <summary>
    /// Changes the handle's target without allocating a new handle, so native code holding e still
    /// reaches the same handle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static jj* SetManagedList(jj* e, List<FilterImplKernelFactory> t)
    {
        IntPtr intPtr = new IntPtr(*(int*)e);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return e;
    }

    /// <summary>
    /// Frees the handle, which lets its target be collected, and zeroes the slot; this must happen
    /// once for each AllocGcHandle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeGcHandle(jj* e)
    {
        IntPtr intPtr = new IntPtr(*(int*)e);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(int*)e = 0;
    }

    /// <summary>
    /// Allocates a normal GCHandle with no target, which SetManagedList fills later; the handle's
    /// value is stored as a 4-byte int in e's first word.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal unsafe static jj* AllocGcHandle(jj* e)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)e = (int)intPtr.ToPointer();
        return e;
    }

    /// <summary>
    /// Uses the same handle scheme as the list helpers but holds a FilterKernelD3D11; the cast
    /// throws InvalidCastException if the target is of another type.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal unsafe static FilterKernelD3D11 GetManagedKernelD3D11(jk* e)
    {
        IntPtr intPtr = new IntPtr(*(int*)e);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (FilterKernelD3D11)gCHandle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static jk* SetManagedKernelD3D11(jk* e, FilterKernelD3D11 t)
    {
        IntPtr intPtr = new IntPtr(*(int*)e);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return e;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeKernelD3D11Handle(jk* e)
    {
        IntPtr intPtr = new IntPtr(*(int*)e);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(int*)e = 0;
    }

    [System.Security.SecuritySafeCritical]
    [DebuggerStepThrough]
    internal unsafe static jk* AllocKernelD3D11Handle(jk* e)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)e = (int)intPtr.ToPointer();
        return e;
    }

    /// <summary>
    /// Uses the same scheme again for a FilterKernelCPU; DeleteKernelProxy and ReleaseKernelProxy
    /// free this handle through FreeKernelCpuHandle.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal unsafe static FilterKernelCPU GetManagedKernelCpu(jl* e)
    {
        IntPtr intPtr = new IntPtr(*(int*)e);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (FilterKernelCPU)gCHandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static jl* SetManagedKernelCpu(jl* e, FilterKernelCPU t)
    {
        IntPtr intPtr = new IntPtr(*(int*)e);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return e;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeKernelCpuHandle(jl* e)
    {
        IntPtr intPtr = new IntPtr(*(int*)e);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(int*)e = 0;
    }

    [System.Security.SecuritySafeCritical]
    [DebuggerStepThrough]
    internal unsafe static jl* AllocKernelCpuHandle(jl* e)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)e = (int)intPtr.ToPointer();
        return e;
    }

    /// <summary>
    /// The object at offset 0 is the instance and the object at offset 4 describes the property; v
    /// is boxed and set on that instance.
    /// </summary>
    internal unsafe static void SetBoolProperty(iw* e, [MarshalAs(UnmanagedType.U1)] bool v)
    {
        ReadPropertyInfo((PropertyHandleRef*)((byte*)e + 4)).SetValue(ReadFilterImpl((FilterHandleRef*)e), v);
    }

    /// <summary>
    /// Casts the value read back to bool, so the property must yield a bool; the float and int
    /// accessors have the matching requirement.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetBoolProperty(iw* e)
    {
        return (bool)ReadPropertyInfo((PropertyHandleRef*)((byte*)e + 4)).GetValue(ReadFilterImpl((FilterHandleRef*)e));
    }

    internal unsafe static void SetFloatProperty(iv* e, float v)
    {
        ReadPropertyInfo((PropertyHandleRef*)((byte*)e + 4)).SetValue(ReadFilterImpl((FilterHandleRef*)e), v);
    }

    internal unsafe static float GetFloatProperty(iv* e)
    {
        return (float)ReadPropertyInfo((PropertyHandleRef*)((byte*)e + 4)).GetValue(ReadFilterImpl((FilterHandleRef*)e));
    }

    /// <summary>
    /// Works like SetFloatProperty but for int, reading FilterSlot with the same two-field layout
    /// as iv and iw.
    /// </summary>
    internal unsafe static void SetIntProperty(FilterSlot* e, int v)
    {
        ReadPropertyInfo((PropertyHandleRef*)((byte*)e + 4)).SetValue(ReadFilterImpl((FilterHandleRef*)e), v);
    }
}
