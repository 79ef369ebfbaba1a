namespace Asn1Codec {

    internal sealed partial class MetadataWriter {
        internal sealed class PendingState {
            internal int Index;
            internal PathSegment2 Scope;
            internal EntryList Left;
            internal EntryList Right;

            internal PendingState() {
            }
        }
    }
}
