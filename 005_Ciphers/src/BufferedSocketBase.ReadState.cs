namespace Ciphers {
    internal abstract partial class BufferedSocketBase {
        internal sealed class ReadState {
            internal int Position;
            internal System.Collections.ArrayList Items;
            internal ReadState() {
            }
        }
    }
}
