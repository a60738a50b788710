/*
 * Collects an image's size, pixel pointer, sensor layout and camera and lens metadata through
 * write-only properties, each of which forwards its value straight into the matching member of the
 * public _Data field. Callers may set the properties in any order, and the values can be read back
 * only through _Data, because no property has a getter.
 */
using System;
using System.Drawing.Imaging;


namespace DNGUtil
{
    public class DNGInfo
    {
        /// <summary>
        /// Every setter below writes here, and this is the only place the set values can be read
        /// from.
        /// </summary>
        public DNGInfoData _Data;

        /// <summary>
        /// Only the address is stored, not the pixels, so the buffer it points to must stay alive
        /// and unmoved for as long as _Data is used.
        /// </summary>
        public unsafe void* Ptr
        {
            set
            {
                _Data.data = value;
            }

        }

        public int Width
        {
            set
            {
                _Data.width = value;
            }
        }

        public int Height
        {
            set
            {
                _Data.height = value;
            }
        }

        public int Type
        {
            set
            {
                _Data.type = value;
            }
        }

        public int BayerType
        {
            set
            {
                _Data.BayerType = value;
            }
        }

        public int BitDepth
        {
            set
            {
                _Data.BitDepth = value;
            }
        }

        public int ISO
        {
            set
            {
                _Data.ISO = value;
            }
        }


        public double ExposureTime
        {
            set
            {
                _Data.ExposureTime = value;
            }
        }

        public double LensAperture
        {
            set
            {
                _Data.LensAperture = value;
            }
        }

        public double FocalLength
        {
            set
            {
                _Data.FocalLength = value;
            }

        }

        /// <summary>
        /// The string setters store the references as given, and null is passed through unchanged.
        /// </summary>
        public string CameraMake
        {
            set
            {
                _Data.CameraMake = value;
            }
        }

        public string CameraModel
        {
            set
            {
                _Data.CameraModel = value;
            }
        }

        public string CameraSerialNumber
        {
            set
            {
                _Data.CameraSerialNumber = value;
            }
        }

        public string Software
        {
            set
            {
                _Data.Software = value;
            }
        }

        public string LensMake
        {
            set
            {
                _Data.LensMake = value;
            }
        }

        public string LensModel
        {
            set
            {
                _Data.LensModel = value;
            }
        }

        public string LensSerialNumber
        {
            set
            {
                _Data.LensSerialNumber = value;
            }
        }


    }




}
