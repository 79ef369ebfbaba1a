/*
 * Adds to AlgorithmIdentifierElement a generic stream-write helper and a struct holding a uint
 * array.
 */
#pragma warning disable

namespace kwo170n {
    internal sealed partial class AuxiliaryObject : AlgorithmIdentifierElement {
        public AuxiliaryObject() {
        }
        /// <summary>
        /// Writes only when key1 XOR key2 equals 24; any other pair leaves the stream untouched.
        /// </summary>
        internal static void WriteToStream<T0>(T0 stream, byte[] buffer, int offset, int count, int key1, short key2) where T0 : System.IO.Stream {
            if ((key2 ^ key1) - 24 == 0) {
                stream.Write(buffer, offset, count);
            }
        }
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct WordBuffer {
            internal uint[] Words;
        }
    }
}
