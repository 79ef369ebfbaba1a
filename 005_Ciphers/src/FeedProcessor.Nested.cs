namespace Ciphers {

internal sealed partial class FeedProcessor {
    internal sealed class FeedState
    {
        internal Asn1Codec.TokenReader Target;
    }
}
}
