/*
 * Carries one image buffer plus its capture metadata to the native DNG writer as a single
 * marshalled value. Fields are laid out in declaration order, so reordering or retyping any of
 * them changes the native layout. Each string is marshalled inline as a fixed 256-character buffer
 * that includes the terminator, so longer text is truncated.
 */
using System.Runtime.InteropServices;

namespace DNGUtil
{
    public struct DNGInfoData
    {
        public unsafe void* data;
        public int width;
        public int height;
        public int type;
        public int BayerType;
        public int BitDepth;

        public int ISO;
        public double ExposureTime;
        public double LensAperture;
        public double FocalLength;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string CameraMake;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string CameraModel;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string CameraSerialNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string Software;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string LensMake;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string LensModel;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string LensSerialNumber;
    }
}
