namespace Asn1Codec {
    internal sealed partial class ChaCha20Poly1305Cipher {
        /// <summary>MatchState's place in a path: its segments, its depth and its node.</summary>
        internal struct SavedState {
            internal ByteBuffer3 Nonce;

            internal int Counter;

            internal object Key;
        }
    }
}
