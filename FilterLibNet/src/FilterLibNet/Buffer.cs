/*
 * Wraps a native buffer taken from a FilterPipeline's pool and gives it back to that pool when
 * disposed. GetBufferData opens a BufferData view on the same native pointer. TimeStamp is a
 * managed-only value stored beside the pointer.
 */
using tisgx.D3D11;
using System.Runtime.InteropServices;
using std;
using brarerix.filter;
using brarerix.filter.d3d11;

namespace FilterLibNet {
    public partial class Buffer : System.IDisposable {
        private unsafe brarerix.filter.buffer* _buffer;
        private FilterPipeline _filterPipeline;
        private long _timestamp;

        internal unsafe Buffer(FilterPipeline filterPipeline, brarerix.filter.buffer* buff) {
            _filterPipeline = filterPipeline;
            _buffer = buff;
        }

        internal unsafe brarerix.filter.buffer* get_interface() {
            return _buffer;
        }

        private void DestroyBuffer() {
            ReleaseBuffer();
        }

        private unsafe void ReleaseBuffer() {
            FilterPipeline pipeline = _filterPipeline;
            // The buffer goes back to the pool only while the owning pipeline is still alive; if
            // the pipeline is already disposed, the pointer is left as it is. Clearing _buffer
            // afterwards means a repeat call, such as Dispose after DestroyBuffer, does nothing.
            if (pipeline != null && !pipeline.IsDisposed && _buffer != null) {
                Module1.ReturnBuffer(Module1.PipelinePool(_filterPipeline.get_interface()), _buffer);
                _buffer = null;
            }
        }

        public long TimeStamp {
            get {
                return _timestamp;
            }

            set {
                _timestamp = value;
            }
        }

        /// <summary>
        /// Each call wraps the current pointer in a new BufferData; once the buffer has been
        /// released, that pointer is null.
        /// </summary>
        public unsafe BufferData GetBufferData(AccesType accesType) {
            return new BufferData(_buffer, accesType);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                ReleaseBuffer();
            } else {
                ReleaseBuffer();
            }
        }

        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
