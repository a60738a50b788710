/*
 * Holds a locked view of a native buffer as a data pointer plus width, height and stride, all
 * exposed read-only. Disposing hands the buffer and the pointer back through Module1.UnlockBuffer
 * so the buffer is unlocked.
 */
using tisgx.D3D11;
using System.Runtime.InteropServices;
using std;
using brarerix.filter;
using brarerix.filter.d3d11;

namespace FilterLibNet {
    public partial class BufferData : System.IDisposable {
        /// <summary>
        /// The native buffer and the data pointer taken from it are handed back together through
        /// Module1.UnlockBuffer.
        /// </summary>
        private unsafe brarerix.filter.buffer* _buffer;
        private unsafe byte* _ptr;
        private int _width;
        private int _height;
        private int _stride;
        private bool _disposed;

        private unsafe void ReleaseData() {
            Module1.UnlockBuffer(_buffer, (void*)_ptr);
        }

        private void FinalizeData() {
        }

        public unsafe byte* Ptr {
            get {
                return _ptr;
            }
        }

        public int Width {
            get {
                return _width;
            }
        }

        public int Height {
            get {
                return _height;
            }
        }

        public int Stride {
            get {
                return _stride;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected virtual unsafe void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            // Only an explicit Dispose unlocks; the disposing-false path does nothing. Because
            // _disposed is set before the call, a second Dispose skips UnlockBuffer, whereas
            // ReleaseData calls it with no such guard.
            if (disposing && !_disposed) {
                _disposed = true;
                Module1.UnlockBuffer(_buffer, (void*)_ptr);
            }
        }

        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
