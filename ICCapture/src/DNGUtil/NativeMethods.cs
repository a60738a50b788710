/*
 * Binds the cdecl native save_dng export; info is marshalled by value on each call.
 */
using System.Runtime.InteropServices;

namespace DNGUtil
{
    public static class NativeMethods
    {
        [DllImport("dng_dll.dll",CallingConvention=CallingConvention.Cdecl)]
        public static extern void save_dng(string filename, DNGInfoData info);
    }
}
