namespace Asn1Codec {
    /// <summary>
    /// Raised with code mirorel:auth and no source node.
    /// </summary>
    internal sealed class AccessDeniedException : SourceSyntaxException {
        public AccessDeniedException()
                : base("mirorel:auth", "Access denied.", null) {
        }
    }
}
