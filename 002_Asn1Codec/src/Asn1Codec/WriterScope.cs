namespace Asn1Codec {
	/// <summary>
	/// A scope (object or array) opened by the JSON writer.
	/// </summary>
	internal sealed partial class WriterScope {
		public int Kind = 0;
		public int ItemCount = 0;
		public int ExpectedState = 1;

		public WriterScope(int kind) {
			this.Kind = kind;
			// Arrays start in state 3 (accept values); objects start in state 1 (expect a
			// property).
			if (kind == 1) {
				this.ExpectedState = 3;
			}
		}
	}
}
