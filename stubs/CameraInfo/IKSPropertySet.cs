// Stand-in for the DirectShow COM interface IKsPropertySet as ImageSource.COM declares and uses it:
// property sets of a capture driver, read and written by set GUID and property id.
using System;
using System.Runtime.InteropServices;

namespace ImageSource.COM
{
    [ComImport, Guid("31EFAC30-515C-11d0-A9AA-00AA0061BE93"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IKSPropertySet
    {
        void Set([In] ref Guid guidPropSet, [In] int dwPropID,
            [In, MarshalAs(UnmanagedType.AsAny)] object pInstanceData, [In] int cbInstanceData,
            [In, MarshalAs(UnmanagedType.AsAny)] object pPropData, [In] int cbPropData);

        void Get([In] ref Guid guidPropSet, [In] int dwPropID,
            [In, MarshalAs(UnmanagedType.AsAny)] object pInstanceData, [In] int cbInstanceData,
            [In, Out, MarshalAs(UnmanagedType.AsAny)] object pPropData, [In] int cbPropData,
            [Out] out int pcbReturned);

        void QuerySupported([In] ref Guid guidPropSet, [In] int dwPropID, [Out] out uint pTypeSupport);
    }
}
