using System;
using System.Collections.Generic;


namespace ImageSource
{
    public interface ImageSource : IDisposable
    {
        /// <summary>
        /// Information about the used  bayer-color filter.
        /// </summary>
        BayerFormat BayerFormat
        {
            get;
        }

        IEnumerable<Property> Properties { get; }

        /// <summary>
        /// The same collection as Properties, but as a list that can be changed.
        /// </summary>
        List<Property> PropertyList { get; }
      
        /// <summary>
        /// Does the device is valid
        /// </summary>
        bool DeviceValid
        {
            get;
        }

        bool LiveVideoRunning
        {
            get;
        }

        /// <summary>
        /// Starts the Video-Feed.
        /// </summary>
        void StartLive();

        /// <summary>
        /// Stops the Video-Feed
        /// </summary>
        void StopLive();

        /// <summary>
        /// Returns the unique serial number of the device
        /// </summary>
        string SerialNumber
        {
            get;
        }

        /// <summary>
        /// While paused, stepping functions can advance the source one frame at a time.
        /// </summary>
        bool LivePause { get; set; }

        bool AutoWDR { get; set; }
    }
}
