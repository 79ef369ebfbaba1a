namespace Asn1Codec {
    internal static partial class CipherUtilityBase {
        /// <summary>
        /// CipherSuite's settings: its name, cipher name, cipher mode, verify flags, key length in
        /// bytes, lowest protocol version, the HMAC and MAC keys and the current transform.
        /// </summary>
        internal struct ParseState {
            internal string keyText;

            internal string ivText;

            internal int mode;

            internal int padding;

            internal int blockSize;

            internal int offset;

            internal byte[] buffer;

            internal byte[] output;

            internal System.Security.Cryptography.ICryptoTransform transform;
        }
    }
}
