namespace SqlFunctions {
    /// <summary>
    /// The two integers of a DSA or ECDSA signature, as unsigned big-endian bytes.
    /// </summary>
    internal sealed class SignatureParts {
        internal byte[] R;
        internal byte[] S;
    }
}
