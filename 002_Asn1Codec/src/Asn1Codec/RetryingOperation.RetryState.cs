using MelmeTro;

namespace Asn1Codec {
	public partial class RetryingOperation {

		internal sealed class RetryState {
			internal string Label;
			internal RequestContext Context;
			internal bool IsCached;
			internal string Message;
			internal string Key;
			internal long Timestamp;
			internal XmlNamespaceDeclaration Policy;

			internal RetryState() {
			}
		}
	}
}
