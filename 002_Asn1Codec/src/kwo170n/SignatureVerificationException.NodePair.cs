namespace kwo170n
{
    internal sealed partial class SignatureVerificationException
    {
        /// <summary>
        /// Nested holder pairing u and t; both fields start null.
        /// </summary>
        internal sealed class M {
            // Fields
            internal IFeedElement u;
            internal Asn1Codec.PathNode2 t;
        }
    }
}
