/*
 * Lists available source names, creates a source bound to an event context, reports serial numbers
 * and announces device list changes.
 */
using System;
using System.Collections.Generic;
using BRARERIX.Image;

namespace ImageSource
{
    public interface ImageSourceFactory
    {
        event EventHandler<DeviceListChangedEventArgs> DeviceListChnaged;

        ImageSource CreateSource(string name,ImageSourceEventContext context);

        IEnumerable<string> Sources { get; }

        string GetDeviceSerialNumber(string name);

        string FileFilter { get; }
    }

    
}
