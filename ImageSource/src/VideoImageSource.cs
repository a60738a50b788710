/*
 * Wraps a VideoFile as an image source. The constructor opens the file between the prepare and
 * prepared notifications and builds a read-only format property and a read-only frame rate
 * property. StartLive and StopLive start and stop the playback thread, whose per-frame ImageReady
 * events are forwarded to the event context. Pause and steps pass straight through to VideoFile,
 * and Dispose detaches the handler before releasing the file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BRARERIX.Image;

using BRARERIX.Imaging;
using static ImageSource.COM.KsPropertySet;

using Util;

using BRARERIX.Helper;

namespace ImageSource
{
    /// <summary>
    /// Exposes a VideoFile through the ImageSource interface, with read-only format and frame rate
    /// properties.
    /// </summary>
    public class VideoImageSource : ImageSource,IDisposable
    {
        /// <summary>
        /// Receives every device, live and image notification this source raises.
        /// </summary>
        private ImageSourceEventContext _eventContext;
        public bool AutoWDR { get; set; }

        private string _filename = string.Empty;
      
        private ImageDescriptor _img;
        

        private object _lockObj = new object();
        private volatile bool _disposed;

        

        private VideoFile _videoFile;

        /// <summary>
        /// Replaced by the file's Bayer format in the constructor; RGGB is only the initial value.
        /// </summary>
        public BayerFormat BayerFormat { get; private set; } = BayerFormat.RGGB;

        public List<Property> PropertyList { get; private set; } = new List<Property>();

        /// <summary>
        /// If the file cannot be opened, VideoFile's constructor throws, so this constructor fails
        /// after OnDevicePrepare and OnDevicePrepared is not raised.
        /// </summary>
        public VideoImageSource(string name, ImageSourceEventContext eventContext)
        {
            _eventContext = eventContext;
            // The prepare and prepared notifications bracket opening the file and building the
            // property list.
            _eventContext.OnDevicePrepare();
            this._filename = name;
            _videoFile = new VideoFile(_filename);
            _videoFile.ImageReady += _videoFile_ImageReady;
            // The format property says Y16 for raw files and RGB32 for all others.
            if (_videoFile.IsOpen)
            {
                this.BayerFormat = _videoFile.Format;
                if (_videoFile.IsRawVideo)
                {
                    PropertyList.Add(new VirtualVideoformatProperty("Y16", _videoFile.Width, _videoFile.Height));
                }
                else
                {
                    PropertyList.Add(new VirtualVideoformatProperty("RGB32", _videoFile.Width, _videoFile.Height));
                    
                }
                PropertyList.Add(new VirtualFramerateProperty((float)_videoFile.FrameRate));


            } 
            _eventContext.OnDevicePrepared();
        }

        /// <summary>
        /// Runs on the VideoFile playback thread once per decoded frame, not on the caller's
        /// thread.
        /// </summary>
        private void _videoFile_ImageReady(object sender, EventArgs e)
        {
            InStackProfiler.StartSection("CreateCopy");
            // The descriptor is passed to the handler as it is, and the next frame may overwrite
            // it.
            _eventContext.OnImageReady(new ImageReadyEventArgs(_videoFile.ImageDescriptor));
            InStackProfiler.EndSection();
        }

        private void StartVideo()
        {
            // Play does nothing when a playback thread already exists, so repeated starts do not
            // create a second thread.
            if (_videoFile.IsOpen)
            {
                _videoFile.Play();
            }
        }

        public bool LivePause
        {
            get
            {
                return _videoFile.Pause;
            }

            // Setting the value it already has returns at once; otherwise the call waits for the
            // playback thread's current frame to finish.
            set
            {
                _videoFile.Pause = value;
            }
        }

        public IEnumerable<Property> Properties
        {
            get
            {
                return PropertyList;
            }
        }
        public bool DeviceValid
        {
            get
            {
                return _videoFile != null && _videoFile.IsOpen;
            }
        }

        /// <summary>
        /// True from Play until Stop clears the running flag, and pausing leaves it true.
        /// </summary>
        public bool LiveVideoRunning
        {
            get
            {
                return (_videoFile != null && _videoFile.IsRunning);
            }
        }

        public void StartLive()
        {
            StartVideo();
            // OnLiveStart is raised even when the file is not open and no thread was started.
            _eventContext.OnLiveStart();
        }

        public void StopLive()
        {
            // Stop is asynchronous with the event; a frame in flight finishes and is raised before
            // Join returns.
            _videoFile.Stop();            
            _eventContext.OnLiveStop();
        }

        public string SerialNumber
        {
            get
            {
                return string.Empty;
            }
        }

        public override string ToString()
        {
            return _filename;
        }

        public void StepForward(uint step = 1)
        {
            _videoFile.StepForward(step);
        }
        public Size Size
        {
            get
            {
                return new Size(_videoFile.Width, _videoFile.Height);
            }
        }

        /// <summary>
        /// Releases _img and stops and releases the VideoFile.
        /// </summary>
        public void Dispose()
        {            
            // A repeat call after the first has run returns here without touching the file again.
            if (_disposed)
                return;
            lock(_lockObj)
            {
                _disposed = true;
                if (_videoFile != null)
                {
                    // Detached first so that frames the stopping thread still raises after this
                    // line are no longer forwarded to the event context.
                    _videoFile.ImageReady -= _videoFile_ImageReady;
                    _videoFile.Dispose();
                }
                if (_img != null)
                {
                    _img.Dispose();
                    _img = null;
                }
            }
        }
    }
}
