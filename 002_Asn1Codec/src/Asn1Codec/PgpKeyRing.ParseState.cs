namespace Asn1Codec
{
	internal sealed partial class PgpKeyRing {
		internal sealed class ParseState {
			internal int index;
			internal StringList errorSink;
			internal ParseState() {
			}
		}
	}
}
