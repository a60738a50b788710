/*
 * Taps each frame passing through a filter chain, tags it with a two-bit counter read from the
 * frame's raw sample metadata, and hands it to ImageAvailable handlers. When a WDR filter is
 * enabled, the frame is first converted into a reused Y16 buffer. The sensor family picked from
 * the device name in the constructor decides which bits hold the counter. Transform reports no
 * output, so the filter only observes frames.
 */
using System;
using System.Linq;
using BRARERIX.Image;
using BRARERIX.Imaging;
using System.Collections;

namespace ImageSource
{
    public class FrameFilterContainer : FrameFilterImpl
    {
        ImageDescriptor _cachedInstance;

        WdrFilter _wdrFilter;

        public event EventHandler<ImageReadyEventArgs> ImageAvailable;

        enum SensorType
        {
            X252,
            X250,
            x267,
            x264
        };

        /// <summary>
        /// The constructor always overwrites this default.
        /// </summary>
        SensorType Type = SensorType.X250;

        public FrameFilterContainer(WdrFilter wdrFilter, string deviceName)
        {
            _wdrFilter = wdrFilter;

            // Case-insensitive substring checks in this order; any other name, including an empty
            // one, selects x267, and a null name throws.
            if (deviceName.ToLower().Contains("x250"))
            {
                Type = SensorType.X250;
            }
            else if (deviceName.ToLower().Contains("x252"))
            {
                Type = SensorType.X252;
            }
            else if (deviceName.ToLower().Contains("x264"))
            {
                Type = SensorType.x264;
            }
            else
            {
                Type = SensorType.x267;
            }

        }

        /// <summary>
        /// One default frame type is offered as input, and the output type is the input type
        /// unchanged.
        /// </summary>
        public override void GetSupportedInputTypes(ArrayList frameTypes)
        {
            frameTypes.Add(new FrameType());
        }

        public override bool GetTransformOutputTypes(FrameType inType, ArrayList outTypes)
        {
            outTypes.Add(inType);
            return true;
        }

        public override void NotifyStart(FrameType inType, FrameType outType)
        {
            base.NotifyStart(inType, outType);
        }



        public override void NotifyStop()
        {
            base.NotifyStop();
        }



        public override bool Transform(IFrame src, IFrame dest)
        {
            // Without handlers nothing is read or converted.
            if (ImageAvailable != null)
            {
                uint id = 0u;
                var b = new byte[256];
                if (MediaSampleInfo.TryQueryRaw(src, 0x13370005u, out b))
                {
                    // For example, 0x00C00000 gives counter 3 with the shift of 22 used for X250
                    // and X252; with the shift of 20 it gives 0.
                    var buffernumber = BitConverter.ToUInt32(b, 0);
                    // The frame counter is the two bits at 20 for x264 and other sensors, and at
                    // 22 for X250 and X252. Frames without this metadata get ID 0.
                    var bufferCouner = (buffernumber >> 20) & 0x3;

                    if (Type == SensorType.X250)
                    {
                        bufferCouner = (buffernumber >> 22) & 0x3;
                    }
                    else if (Type == SensorType.X252)
                    {
                        bufferCouner = (buffernumber >> 22) & 0x3;
                    }
                    else if (Type == SensorType.x264)
                    {
                        bufferCouner = (buffernumber >> 20) & 0x3;
                        Console.WriteLine($"{bufferCouner}/{Convert.ToString(buffernumber, 2)}");
                    }
                    id = bufferCouner;
                }
                var currentFrame = ImageDescriptor.Adapt(src.GetIntPtr(), src.FrameType.Width, src.FrameType.Height, src.FrameType.FourCC);
                currentFrame.ID = id;

                // The WDR path runs only when a filter was supplied and is enabled; otherwise the
                // adapted frame is passed on as is.
                if (_wdrFilter != null && _wdrFilter.Enabled)
                {
                    // The WDR output goes into a 16-bit buffer reused through the cache
                    // that belongs to this filter instance. Each frame overwrites the previous
                    // one, so handlers must finish with it before the next frame arrives.
                    var dest2 = ImageDescriptor.Create(new System.Drawing.Size(currentFrame.Width, currentFrame.Height), ImageType.Y16, ref _cachedInstance, true);
                    dest2.ID = id;

                    _wdrFilter.Transform(currentFrame, dest2);
                    ImageAvailable(this, new ImageReadyEventArgs(dest2));
                }
                else
                {
                    ImageAvailable(this, new ImageReadyEventArgs(currentFrame));
                }
            }
            // Always returns false, so the filter only taps frames for ImageAvailable and reports
            // no transformed output.
            return false;
        }

        private void SwapBuffers(ref IFrame tmpSrc, ref IFrame tmpDest)
        {
            var t = tmpSrc;
            tmpSrc = tmpDest;
            tmpDest = t;
        }
    }

    /// <summary>
    /// Carries a buffer to event handlers; the property can be replaced after construction.
    /// </summary>
    public class TransformReadyEventArgs : EventArgs
    {
        public FilterLibNet.Buffer Buffer { get; set; }

        public TransformReadyEventArgs(FilterLibNet.Buffer buffer)
        {
            this.Buffer = buffer;
        }
    }

}
