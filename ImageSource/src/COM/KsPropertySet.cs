using System;
using System.Runtime.InteropServices;

namespace ImageSource.COM
{
    static class KsPropertySet
    {
        
        public static bool IsPropertySetSupported(IKSPropertySet ps, Guid pset, int id)
        {
            try
            {
                uint typeSupport;
                
                ps.QuerySupported(ref pset, id, out typeSupport);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The struct is boxed so that the COM call can fill it, and the filled box is then copied
        /// back into buffer.
        /// </summary>
        public static int Get<TStruct>(IKSPropertySet ps, Guid guid, int id, ref TStruct buffer)
        {
            int size = Marshal.SizeOf(buffer);
            object _buffer = buffer;

            int returned;
            
            ps.Get(ref guid, id, _buffer, size, _buffer, size, out returned);

            buffer = (TStruct)_buffer;

            return returned;
        }

        public static TStruct Get<TStruct>(IKSPropertySet ps, Guid guid, int id)
        {
            int size = Marshal.SizeOf(default(TStruct));
            object _buffer = default(TStruct); //out handling for a struct does not work for .NET (maybe never)

            int returned;
            ps.Get(ref guid, id, _buffer, size, _buffer, size, out returned);
            // A second call with a char buffer of the same byte size; its result is thrown away.
            char[] test = new char[size / sizeof(char)]; //this is needed something is broken in .NET KS support
            ps.Get(ref guid, id, test, size, test, size, out returned);
            
            return (TStruct)_buffer;
        }

        public static void Set<TStruct>(IKSPropertySet ps, Guid guid, int id,TStruct buffer)
        {
            // Marshal.SizeOf gives the unmanaged size, which the property set expects as the
            // buffer length.
            int size = Marshal.SizeOf(buffer);
            object _buffer = buffer; //out handling for a struct does not work for .NET (maybe never)

            ps.Set(ref guid, id, _buffer, size, _buffer, size);
        }

    }
}
