/*
 * Owns a native byte pointer and frees it with Module1.FreeNative on either dispose path. As a
 * context_node_base that implements IDisposable, it can sit in a marshal_context clean-up list and
 * be freed when that context is disposed.
 */
namespace msclr.interop {
    internal class NativePointerHolder : context_node_base, System.IDisposable {
        private unsafe sbyte* _ptr;

        private unsafe void ReleasePointer() {
            Module1.FreeNative((void*)_ptr);
        }

        private unsafe void ReleasePointerOnFinalize() {
            Module1.FreeNative((void*)_ptr);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected virtual unsafe void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                Module1.FreeNative((void*)_ptr);
            } else {
                ReleasePointerOnFinalize();
            }
        }

        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
