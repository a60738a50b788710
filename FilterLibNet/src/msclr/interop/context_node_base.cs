/*
 * Empty base class for marshalling helpers; its static _Needs_Context flag starts true and is
 * shared by all subclasses.
 */
namespace msclr.interop {
    internal class context_node_base {
        public context_node_base() {
        }
        public static bool _Needs_Context = true;
    }
}
