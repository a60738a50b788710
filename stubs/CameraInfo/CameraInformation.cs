// Stand-in for the camera information library: reads the sensor kind and the sensor model of a
// capture device from the driver's camera-information property set.
using System;
using System.Runtime.InteropServices;
using ImageSource.COM;

namespace CameraInfo
{
    public enum DeviceType : uint
    {
        UNKNOWN = 0,
        MONO = 1,
        BAYER = 2
    }

    public enum SensorType : uint
    {
        Unknown = 0,
        DB21BG04, DB41BG02, ICX274AQG, ICX098AQ, IMX178LQJ, IMX183CQJ, IMX226CYK, IMX265CJK, IMX174LLJ,
        IMX252LQR, IMX252CQR, IMX253LLR, IMX273LQR, IMX264CQR, ICX285AL, IMX250CQR, IMX225LQR, IMX249CJK,
        IMX290LQR, IMX253CQR, MT9M021, ICX659
    }

    public interface ICameraInformation
    {
        DeviceType DeviceType { get; }
        SensorType SensorType { get; }
    }

    public static class CameraInformation
    {
        /// <summary>The driver's camera-information property set; property 0 holds CAMERA_INFO.</summary>
        public static readonly Guid PropertySet = new Guid("fea2fa56-76af-4287-88de-addeab10b487");

        [StructLayout(LayoutKind.Sequential)]
        struct CAMERA_INFO
        {
            public uint DeviceType;
            public uint SensorType;
        }

        class Info : ICameraInformation
        {
            public DeviceType DeviceType { get; set; }
            public SensorType SensorType { get; set; }
        }

        /// <summary>Queries the device object (the driver's COM object) for its camera information.</summary>
        public static ICameraInformation Get(object device)
        {
            var ps = device as IKSPropertySet;
            if (ps == null)
                throw new ArgumentException("The object does not offer driver property sets.");
            var guid = PropertySet;
            object box = new CAMERA_INFO();
            int returned;
            ps.Get(ref guid, 0, box, Marshal.SizeOf(typeof(CAMERA_INFO)), box, Marshal.SizeOf(typeof(CAMERA_INFO)), out returned);
            var info = (CAMERA_INFO)box;
            return new Info { DeviceType = (DeviceType)info.DeviceType, SensorType = (SensorType)info.SensorType };
        }
    }
}
