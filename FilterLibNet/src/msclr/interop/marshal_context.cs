/*
 * Collects marshalling helpers in a linked list and, on an explicit Dispose, disposes each one
 * that implements IDisposable.
 */
namespace msclr.interop {
    internal class marshal_context : System.IDisposable {
        internal readonly System.Collections.Generic.LinkedList<object> _clean_up_list = new System.Collections.Generic.LinkedList<object>();

        public marshal_context() {
        }

        private void CleanUp() {
            // Walks the list from first node to last, so helpers are disposed in list order;
            // entries that are not IDisposable are skipped.
            foreach (object currentItem in this._clean_up_list) {
                System.IDisposable disposable = currentItem as System.IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                CleanUp();
            }
        }

        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
