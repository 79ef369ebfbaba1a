namespace Asn1Codec {
    internal static partial class StackFrameCalls {
        internal static System.Reflection.MethodBase h<T>(T frame, char key1, char key2) where T : System.Diagnostics.StackFrame {
            return frame.GetMethod();
        }
    }
}
