namespace Asn1Codec {
	internal sealed partial class JsonStateTracker {

		internal sealed class ScopeFrame {
			internal bool IsEnabled;
			internal CacheDataAccess Scopes;

			internal ScopeFrame() {
			}
		}
	}
}
