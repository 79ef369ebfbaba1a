namespace Ciphers {

internal sealed partial class FeedProcessor {
    internal sealed class FeedState
    {
        internal TextScanner Target;
    }
}
}
