/*
 * Copies a managed string into a UTF-16 block from Marshal.StringToHGlobalUni and writes the
 * block's address into the caller's char* slot. The block is freed with FreeHGlobal on either
 * dispose path.
 */
namespace msclr.interop {
    internal class UnmanagedString : context_node_base, System.IDisposable {
        private nint _ip;

        public unsafe UnmanagedString(char** _to_object, string _from_object) {
            // A null string yields IntPtr.Zero, so the caller's pointer is set to null and
            // FreeString later skips the free.
            _ip = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)((System.IntPtr)_ip).ToPointer();
        }

        private void Destroy() {
            FreeString();
        }

        private void FreeString() {
            if (_ip != System.IntPtr.Zero) {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(_ip);
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                FreeString();
            } else {
                FreeString();
            }
        }

        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
