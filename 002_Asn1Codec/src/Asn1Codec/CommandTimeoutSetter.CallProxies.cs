namespace Asn1Codec {
	internal partial class CommandTimeoutSetter {
		internal static System.Diagnostics.StackFrame[] k<T>(T trace, int key1, char key2) where T : System.Diagnostics.StackTrace {
			return trace.GetFrames();
		}
	}
}
