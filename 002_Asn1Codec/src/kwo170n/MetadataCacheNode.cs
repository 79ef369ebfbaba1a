/*
 * Base for the metadata cache tree. It keeps the connection and a creation stamp, and w(seconds)
 * reports expiry once E.T() has moved more than seconds*1000 past that stamp. Constants 1 to 3 are
 * the status codes used by the subclasses.
 */
namespace kwo170n {
	internal abstract class MetadataCacheNode {
		protected internal MetadataCacheNode(IConnectionInfo connection) {
			this.metadataConnection = connection;
			this.createdAt = E.T();
		}

		public bool w(int seconds) {
			return this.createdAt >= 0L && E.T() - this.createdAt > (long)(seconds * 1000);
		}

		public const int R = 1;

		public const int v = 2;

		public const int n = 3;

		protected internal string T;

		protected internal IConnectionInfo metadataConnection;

		internal int b;

		internal string f;

		internal SchemaDescription j;

		internal nn<string, string> e;

		internal nn<string, string> K;

		private long createdAt;
	}
}
