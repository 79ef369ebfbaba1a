namespace Asn1Codec {
	public partial class ConnectionComparer {
		internal sealed class ComparerState {
			internal CacheManager Settings;
		}
	}
}
