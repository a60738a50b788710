/*
 * Numeric codes for device class, sensor type and driver class; DeviceType values combine as bit
 * flags, and Sensor_Flags masks them.
 */
using System;

namespace ImageSource
{
    public enum DeviceClass : uint
    {
        FWCAM = 0,
        BT878 = 1,
        VID21394 = 2,
        DFG_USB2 = 3,
        UVC = 4,
        UVC_MPIA_CMOS = 5,
        UVC_CCD = 6,
        GIGECAM = 7,
        USBCONVERTER_CONEXANT = 8
    }

    [Flags]
    public enum DeviceType : uint
    {
        Sensor_Flags = 15,
        Sensor_Unknown = 0,
        Sensor_Mono = 1,
        Sensor_Bayer = 2,
        Sensor_Color = 4
    }

    public enum DriverClass : uint
    {
        FWCAM = 0,
        BT878 = 1,
        VID21394 = 2,
        DFG_USB2 = 3,
        UVC = 4,
        /// <summary>
        /// Numbers differ from DeviceClass here: GIGECAM is 5, not 7.
        /// </summary>
        GIGECAM = 5,
        USBCONVERTER_CONEXANT = 6
    }
}
