namespace Asn1Codec {
    internal static partial class ConnectionTester {
        internal static class @do {
            internal static string t<T0, T1>(T0 format, T1 arg, int key1, char key2) {
                return string.Format((string)(object)format, arg);
            }
        }
    }
}
