/*
 * Plays a video file on a background thread, using the custom raw reader when the file starts with
 * a known 16-byte signature and the FFmpeg-based reader otherwise. The thread reads frames into a
 * shared descriptor, paces them to the frame rate and raises ImageReady after each one. A gate
 * event lets the thread run a pass, and a second event stays reset while a pass runs, so Pause and
 * StepBackward can block until the current frame is done. While paused, stepping asks the thread
 * for one read; reaching the end reopens the file.
 */
using System;
using System.Linq;
using System.Threading;
using System.IO;

using BRARERIX.Image;
using BRARERIX.Image.Video;

namespace ImageSource
{
    public class VideoFile : IDisposable
    {
        private CancellationTokenSource _cancel;
        private volatile bool _isRunning;
        private volatile bool _pause;
        private Thread _videoThread;

        private IVideoFileReader _reader;

        private ImageDescriptor _desc;

        public event EventHandler ImageReady;

        public string Filename { get; private set; }

        /// <summary>
        /// Frames the thread still reads while paused; the step methods set it to 1.
        /// </summary>
        private volatile int _framesToRead;
        public ImageDescriptor ImageDescriptor
        {
            get
            {
                return _desc;
            }
        }
        /// <summary>
        /// Milliseconds per frame, truncated, e.g. 30 fps gives 1000/30 = 33.
        /// </summary>
        public int FrameTime { get; private set; } //es wird mit einer genauenigkeit von ms gearbeitet

        public int CurrentFrame { get; private set; }

        public double FrameRate { get { return _reader.FrameRate; } }

        public int FrameCount { get { return _reader.FrameCount; } }

        public int BitRate { get { return _reader.BitRate; } }

        public string CodecName { get { return _reader.CodecName; } }

        public bool IsOpen { get { return _reader.IsOpen; } }

        public int Height { get { return _reader.Height; } }

        public int Width { get { return _reader.Width; } }
        public BayerFormat Format { get; private set; }

        public bool IsRawVideo { get { return _reader is CustomVideoFileReader; } }

        /// <summary>
        /// Gate: the thread waits on it before each pass.
        /// </summary>
        private ManualResetEventSlim _waitHandle = new ManualResetEventSlim();
        /// <summary>
        /// Reset during a pass and set after it, so other callers can wait for a pass to finish;
        /// starts set because no pass runs yet.
        /// </summary>
        private ManualResetEventSlim _waitHandle2 = new ManualResetEventSlim(true);
        private object lockObj = new object();



        public VideoFile(string filename)
        {
            this.Filename = filename;
            OpenFile();
        }

        /// <summary>
        /// An open reader is closed and dropped so the file is sniffed afresh; the descriptor is
        /// disposed so the next read creates a new one.
        /// </summary>
        private void OpenFile() 
        {

            if (_reader != null && _reader.IsOpen)
            {
                _reader.Close();
                _reader = null;
            }
            if (_reader == null)
            {
                //check if custom file format
                Guid ZALVATEC_SIGNITURE = Guid.Parse("{809d6b26-65d2-4048-ad50-dc67c08cce30}");
                // Compares the first 16 bytes, read as a GUID, with the raw format's signature.
                using (var stream = new FileStream(Filename, FileMode.Open, FileAccess.Read))
                {
                    byte[] data = new byte[16];
                    stream.Read(data, 0, data.Length);
                    var guid = new Guid(data);
                    if (guid == ZALVATEC_SIGNITURE)
                    {
                        _reader = new CustomVideoFileReader();
                    }
                }
                if(_reader == null)
                    _reader = new FFMEGVideoFile();
            }

            _reader.Open(Filename);
            if (_reader.IsOpen)
            {
                CurrentFrame = 0;
                FrameTime = (int)(1000/FrameRate);
                if (_desc != null)
                {
                    _desc.Dispose();
                    _desc = null;
                }
                Format = _reader.Format;
            }
            else
            {
                // Readers swallow open errors, so a reader left closed becomes an exception here.
                throw new Exception();
            }
        }





        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
        }

        private static long Millisecs { get { return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond; } }
        /// <summary>
        /// Does nothing if a thread already exists; Stop clears it so Play can start again.
        /// </summary>
        public void Play()
        {
            if (_videoThread != null)
                return;
            _isRunning = true;
            _waitHandle.Set();
            _cancel = new CancellationTokenSource();
            _videoThread = new Thread(ThreadFunc);
            _videoThread.Name = "VideoFileThread";
            _videoThread.Start();
        }

       
        private void ThreadFunc()
        {
            try
            {
                
                long start = Millisecs;
                while (_isRunning)
                {
                    _waitHandle.Wait(_cancel.Token);
                    _waitHandle2.Reset();
                    // Reopening resets CurrentFrame to 0, so playback loops.
                    if (CurrentFrame >= FrameCount) //wenn das Endedes Videos erreicht ist wird Wiedergabe von vorne gestartet
                        OpenFile();
                    if (!_pause || _framesToRead>0)
                    {
                        BRARERIX.Helper.InStackProfiler.StartSection("ReadVideoFrame");
                        // Closing the gate makes the thread block after this single frame until
                        // stepping or resuming opens it again.
                        if (_pause)
                        {
                            _waitHandle.Reset();
                            _reader.ReadVideoFrame(ref _desc);
                            _framesToRead--;
                        }

                        else
                            _reader.ReadVideoFrame(ref _desc);

                        BRARERIX.Helper.InStackProfiler.EndSection();
                        if (!_pause)
                        {
                            CurrentFrame++;
                            // Sleeps in 1 ms steps until FrameTime has passed since the previous
                            // frame; after a pause start is old, so the first frame goes out at
                            // once.
                            while (Millisecs - start < FrameTime) //Warte bis zur Ablauf der Framezeit
                                Thread.Sleep(1);
                            start = Millisecs;
                        }

                        // Raised on the video thread, with the frame in ImageDescriptor.
                        if (ImageReady != null)
                            ImageReady(this, EventArgs.Empty);
                    }
                    _waitHandle2.Set();
                }
            }
            catch (OperationCanceledException)
            {

            }
            catch
            { }
            finally
            {
                // Set on every exit so a caller waiting in Pause or StepBackward is not left
                // blocked.
                _waitHandle2.Set();
            }
            
        }
        public void Stop() 
        {
            if (_videoThread == null)
                return;
            try
            {
                _isRunning = false;
                // Cancelling wakes a thread blocked on the gate, which then leaves through
                // OperationCanceledException.
                _cancel.Cancel();
                _videoThread.Join();
                _videoThread = null;
            }
            catch
            { }
        }
        public bool Pause
        {
            get
            {
                return _pause;
            }
            set
            {
                if (_pause == value)
                    return;
                // Closes the gate and waits for any pass in progress, so the flag never flips
                // mid-frame.
                _waitHandle.Reset();
                _waitHandle2.Wait();
                if (value)
                {
                    _waitHandle.Reset();//Pasue by wait
                    _pause = true;
                }
                else
                {
                    _pause = false;
                    _waitHandle.Set();
                }


            }
        }
        /// <summary>
        /// Only acts while paused. CurrentFrame moves by step, clamped to FrameCount - 1, but the
        /// thread reads one frame; e.g. step 5 at frame 10 sets CurrentFrame to 15 and shows the
        /// next frame.
        /// </summary>
        public void StepForward(uint step = 1)
        {

            if (_pause)
            {
                _framesToRead = 1;
                CurrentFrame += (int)step;
                if (CurrentFrame >= FrameCount)
                    CurrentFrame = FrameCount - 1;
                _waitHandle.Set();

            }
        }
        /// <summary>
        /// Only has an effect while paused; CurrentFrame is clamped at 0, and the file is reopened
        /// and read forward so that the thread's one read shows the frame before CurrentFrame, as
        /// during play.
        /// </summary>
        public void StepBackward(uint step = 1)
        {

            if (_pause)
            {
                // Waits until no pass runs, since OpenFile below replaces the reader the thread
                // uses.
                _waitHandle2.Wait();
                _framesToRead = 1;
                CurrentFrame -= (int)step;
                if (CurrentFrame < 0)
                    CurrentFrame = 0;
                // The readers cannot seek back, so the reopened file is read forward again.
                int frame = CurrentFrame;
                OpenFile();
                // Reads frame - 1 frames, e.g. frame 5 reads frames 0 to 3, so the thread's single
                // read shows frame 4.
                for (int i = 1; i < frame; i++)
                    _reader.ReadVideoFrame(ref _desc);
                // Restored because OpenFile set CurrentFrame to 0.
                CurrentFrame = frame;
                _waitHandle.Set();
            }
        }

        #region IDisposable Support
        private bool disposedValue = false; // Dient zur Erkennung redundanter Aufrufe.

        /// <summary>
        /// Stops the thread before releasing the reader, descriptor and events it uses; later calls
        /// do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    //freier Zustand (verwaltete Objekte) entsorgen.
                    Stop();
                    if (_reader != null && _reader.IsOpen)
                        _reader.Close();
                    if (_desc != null)
                        _desc.Dispose();
                    if (_cancel != null)
                        _cancel.Dispose();
                    _waitHandle.Dispose();
                    _waitHandle2.Dispose();
                }


                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }



        #endregion


    }
}
