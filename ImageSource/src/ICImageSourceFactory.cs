using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ImageSource
{
    /// <summary>
    /// The camera factory: offers the devices the camera library enumerates and opens them as
    /// ICImageSource. While anyone listens for DeviceListChnaged, the device list is checked once a
    /// second and a change (a camera plugged in or out) is reported.
    /// </summary>
    public class ICImageSourceFactory : ImageSourceFactory
    {
        private EventHandler<DeviceListChangedEventArgs> _deviceListChanged;
        private Timer _watchTimer;
        private string[] _lastDevices = new string[0];
        private readonly object _lockObj = new object();

        public event EventHandler<DeviceListChangedEventArgs> DeviceListChnaged
        {
            add
            {
                lock (_lockObj)
                {
                    _deviceListChanged += value;
                    if (_watchTimer == null)
                    {
                        _lastDevices = Sources.ToArray();
                        _watchTimer = new Timer(WatchDevices, null, 1000, 1000);
                    }
                }
            }
            remove
            {
                lock (_lockObj)
                {
                    _deviceListChanged -= value;
                    if (_deviceListChanged == null && _watchTimer != null)
                    {
                        _watchTimer.Dispose();
                        _watchTimer = null;
                    }
                }
            }
        }

        private void WatchDevices(object state)
        {
            var devices = Sources.ToArray();
            EventHandler<DeviceListChangedEventArgs> handler;
            lock (_lockObj)
            {
                if (devices.SequenceEqual(_lastDevices))
                    return;
                _lastDevices = devices;
                handler = _deviceListChanged;
            }
            if (handler != null)
                handler(this, new DeviceListChangedEventArgs(devices));
        }

        public ImageSource CreateSource(string name, ImageSourceEventContext context)
        {
            return new ICImageSource(name, context);
        }

        public IEnumerable<string> Sources
        {
            get
            {
                using (var ic = new BRARERIX.Imaging.ICImagingControl())
                {
                    return ic.Devices.Select(device => device.Name).ToList();
                }
            }
        }

        /// <summary>
        /// The serial number the device reports; for a device that reports none, the one its name
        /// carries.
        /// </summary>
        public string GetDeviceSerialNumber(string name)
        {
            using (var ic = new BRARERIX.Imaging.ICImagingControl())
            {
                var device = ic.Devices.FirstOrDefault(d => d.Name == name);
                string serial;
                if (device != null && device.GetSerialNumber(out serial))
                    return serial;
            }
            return SerialFromName(name);
        }

        public string FileFilter
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The serial number in the device name, written in brackets at its end as in
        /// "Camera (12345678)"; empty when the name carries none.
        /// </summary>
        public static string SerialFromName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            var trimmed = name.Trim();
            int open = trimmed.LastIndexOf('(');
            if (!trimmed.EndsWith(")") || open < 0)
                return string.Empty;
            return trimmed.Substring(open + 1, trimmed.Length - open - 2).Trim();
        }
    }
}
