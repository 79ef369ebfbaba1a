namespace Asn1Codec {
    internal static partial class XFZ {
        internal static System.Reflection.MethodBase h<T>(T frame, char key1, char key2) where T : System.Diagnostics.StackFrame {
            return frame.GetMethod();
        }
    }
}
