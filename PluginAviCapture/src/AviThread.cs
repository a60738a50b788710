/*
 * Moves captured frames off the caller's thread onto a background writer thread. AddFrame takes a
 * bitmap from a reuse pool or allocates one, lets the callback fill it, queues it and signals the
 * event. ThreadFunc wakes on that signal and drains the queue through TrySaveFrame, which draws
 * plugin overlays, hands the bitmap to the IAviWriter and returns it to the pool. Start sets the
 * writer and launches the thread, and Stop ends it.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;

namespace PluginAviCapture
{
    class AviThread
    {
        static class NativeMethods
        {
            [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
            public unsafe static extern void* MemCpy(void* dest, void* src, int count);
        }

        volatile bool _running;
        IAviWriter _aviFile;
        Thread _thread;

        ManualResetEventSlim _waitHandle = new ManualResetEventSlim();
        /// <summary>
        /// Filled frames waiting for the writer thread; AddFrame checks its Count before allocating
        /// a new bitmap.
        /// </summary>
        ConcurrentQueue<System.Drawing.Bitmap> _images = new ConcurrentQueue<System.Drawing.Bitmap>();
        /// <summary>
        /// Bitmaps that have been written, kept here for reuse so steady capture needs no new
        /// allocations.
        /// </summary>
        ConcurrentStack<System.Drawing.Bitmap> _imageStack = new ConcurrentStack<System.Drawing.Bitmap>();

        public void AddFrame(int width, int height, Action<System.Drawing.Bitmap> f)
        {
            System.Drawing.Bitmap bmp = null;
            if (!_imageStack.TryPop(out bmp))
            {
                // Only reached when the pool is empty: if more than 10 frames are already waiting,
                // the frame is dropped instead of allocating another bitmap, which bounds memory
                // when writing falls behind.
                if (_images.Count > 10)
                {
                    return;
                }
                bmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            }
            f?.Invoke(bmp);
            _images.Enqueue(bmp);
            _waitHandle.Set();
        }

        public void Start(IAviWriter aviFile)
        {
            _aviFile = aviFile;
            // Clears any signal left over from an earlier run before the new thread starts
            // waiting.
            _waitHandle.Reset();
            _running = true;
            _thread = new Thread(ThreadFunc);
            _thread.Name = nameof(AviThread);
            _thread.Start();
        }

        public void Stop()
        {
            // _running is cleared before the signal, so the woken thread drains the queue once
            // more and then leaves its loop; Join waits for that before the pooled bitmaps are
            // disposed.
            _running = false;
            _waitHandle.Set();
            _thread.Join();

            System.Drawing.Bitmap bmp = null;
            while (_imageStack.TryPop(out bmp))
            {
                bmp.Dispose();
            }
        }

        public void ThreadFunc()
        {
            try
            {
                while (_running)
                {
                    // Each wake re-arms the handle for the next signal, then saves every queued
                    // frame.
                    _waitHandle.Wait();
                    _waitHandle.Reset();
                    while (TrySaveFrame()) { }
                }
            }
            catch (Exception ex)
            {
                Util.Log.WriteException(ex);
            }
            finally
            {
                System.Drawing.Bitmap bmp = null;
                if (_images.TryDequeue(out bmp))
                {
                    bmp.Dispose();
                }
            }
        }

        bool TrySaveFrame()
        {
            BRARERIX.Helper.InStackProfiler.StartSection("AviThread::TrySaveFrame");
            System.Drawing.Bitmap bmp = null;
            var result = false;
            if (_images.TryDequeue(out bmp))
            {
                // Overlay failures are logged and do not stop the frame from being written.
                try
                {
                    foreach (var p in PluginInterface.PluginManager.EnabledPlugins)
                    {
                        if (p.HasOverlay)
                        {
                            p.RenderOverlay(bmp);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Util.Log.WriteException(ex);
                }
                _aviFile.AddFrame(bmp);
                // After writing, the bitmap goes back to the pool for a later AddFrame.
                _imageStack.Push(bmp);
                result = true;
            }
            BRARERIX.Helper.InStackProfiler.EndSection();
            return result;
        }
    }
}
