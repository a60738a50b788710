using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ImageSource.COM
{
    /// <summary>
    /// Reads the driver information of a capture device through its property sets: device class and
    /// subclass, model name, driver version and the colour pattern of the sensor.
    /// </summary>
    public class BRARERIXDriverInfoPropertySet
    {
        /// <summary>The driver-information property set; ids 0..3 as below.</summary>
        private static readonly Guid DriverInfoSet = new Guid("484d0972-6e95-432b-ab93-27a3d3a47c88");
        /// <summary>The colour-enhancement property set (COLOR_ENHANCE_PROP).</summary>
        private static readonly Guid ColorEnhanceSet = new Guid("517938b2-24ea-4fff-afd7-3b43fda1ad57");

        private const int DeviceClassId = 0;
        private const int DeviceSubClassId = 1;
        private const int ModelNameId = 2;
        private const int DriverVersionId = 3;

        private unsafe struct MODEL_NAME_S
        {
            public fixed byte Name[64];
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DRIVER_VERSION_S
        {
            public ushort Major;
            public ushort Minor;
            public ushort Build;
            public ushort Revision;
        }

        private IKSPropertySet _ps;

        public BRARERIXDriverInfoPropertySet(IKSPropertySet ps)
        {
            if (ps == null)
                throw new ArgumentNullException("ps");
            _ps = ps;
        }

        public global::ImageSource.DeviceClass DeviceClass
        {
            get { return (global::ImageSource.DeviceClass)KsPropertySet.Get<uint>(_ps, DriverInfoSet, DeviceClassId); }
        }

        public uint DeviceSubClass
        {
            get { return KsPropertySet.Get<uint>(_ps, DriverInfoSet, DeviceSubClassId); }
        }

        public unsafe string ModelName
        {
            get
            {
                var name = KsPropertySet.Get<MODEL_NAME_S>(_ps, DriverInfoSet, ModelNameId);
                int length = 0;
                while (length < 64 && name.Name[length] != 0)
                    length++;
                return Encoding.ASCII.GetString(name.Name, length);
            }
        }

        public Version DriverVersion
        {
            get
            {
                var v = KsPropertySet.Get<DRIVER_VERSION_S>(_ps, DriverInfoSet, DriverVersionId);
                return new Version(v.Major, v.Minor, v.Build, v.Revision);
            }
        }

        /// <summary>
        /// The sensor's colour pattern: 0..3 = BGGR, GBRG, GRBG, RGGB, -1 for mono, and -2 when the
        /// driver does not offer the property.
        /// </summary>
        public int ColorEnhancePropValue
        {
            get
            {
                try
                {
                    var prop = KsPropertySet.Get<COLOR_ENHANCE_PROP_S>(_ps, ColorEnhanceSet, (int)COLOR_ENHANCE_PROP.COLOR_ENHANCE_PROP_HARDWARE_BY8PATTERN);
                    return prop.Value;
                }
                catch (COMException)
                {
                    return -2;
                }
            }
        }
    }
}
