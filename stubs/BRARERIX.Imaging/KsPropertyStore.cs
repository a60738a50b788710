// Stand-in for the camera SDK's internal driver interface: the driver property sets of a simulated
// camera (driver information, colour pattern, camera information), served through IKSPropertySet.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ImageSource.COM;

namespace BRARERIX.Imaging.Interfaces
{
    /// <summary>
    /// Values live as byte arrays keyed by set and id. Set keeps each entry's stored length, Get
    /// copies at most the caller's size, and an unknown key throws a COMException with a
    /// set-not-found HRESULT.
    /// </summary>
    public class KsPropertyStore : IKSPropertySet
    {
        private readonly Dictionary<Tuple<Guid, int>, byte[]> _values = new Dictionary<Tuple<Guid, int>, byte[]>();

        internal void Put(Guid set, int id, byte[] data)
        {
            lock (_values) _values[Tuple.Create(set, id)] = data;
        }

        private byte[] Find(Guid set, int id)
        {
            byte[] data;
            lock (_values)
                if (_values.TryGetValue(Tuple.Create(set, id), out data))
                    return data;
            // ERROR_SET_NOT_FOUND as an HRESULT, as a driver reports an unknown property
            throw new COMException("Property not supported.", unchecked((int)0x80070492));
        }

        private static void Copy(object target, byte[] data, int size)
        {
            var handle = GCHandle.Alloc(target, GCHandleType.Pinned);
            try { Marshal.Copy(data, 0, handle.AddrOfPinnedObject(), Math.Min(size, data.Length)); }
            finally { handle.Free(); }
        }

        public void Set(ref Guid guidPropSet, int dwPropID, object pInstanceData, int cbInstanceData, object pPropData, int cbPropData)
        {
            var old = Find(guidPropSet, dwPropID);
            var data = new byte[old.Length];
            var handle = GCHandle.Alloc(pPropData, GCHandleType.Pinned);
            try { Marshal.Copy(handle.AddrOfPinnedObject(), data, 0, Math.Min(cbPropData, data.Length)); }
            finally { handle.Free(); }
            Put(guidPropSet, dwPropID, data);
        }

        public void Get(ref Guid guidPropSet, int dwPropID, object pInstanceData, int cbInstanceData, object pPropData, int cbPropData, out int pcbReturned)
        {
            var data = Find(guidPropSet, dwPropID);
            Copy(pPropData, data, cbPropData);
            pcbReturned = Math.Min(cbPropData, data.Length);
        }

        public void QuerySupported(ref Guid guidPropSet, int dwPropID, out uint pTypeSupport)
        {
            Find(guidPropSet, dwPropID);
            pTypeSupport = 3; // get and set
        }
    }
}
