/*
 * Holds one parsed key, its normalized form, and a value that may be null.
 */
namespace Asn1Codec {
	public partial class ConnectionStringEntry {
		public string Key;
		public string NormalizedKey;
		public string Value;
		public ConnectionStringEntry() {
		}
	}
}
