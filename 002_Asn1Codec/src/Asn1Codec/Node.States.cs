namespace Asn1Codec {
	public partial class Node {
		/// <summary>The node's column metadata (N) and children (k).</summary>
		internal AesGcmCipher.AesGcmEncryptor.GcmEncryptState p;
	}

	internal partial class AesGcmCipher {
		internal sealed partial class AesGcmEncryptor {
			/// <summary>State of a Node (Node.cs): its column metadata and its children.</summary>
			internal sealed class GcmEncryptState {
				internal EvdeFen.Sql.ColumnInfo N;
				internal TypedList<Node> k;
			}
		}
	}
}

namespace Asn1Codec {
	internal sealed partial class OperationNode {
		/// <summary>Options of an XmlDocumentBuilder: write the XML header (Flag), collapse rows (Ready), the root nodes (Buffer).</summary>
		internal sealed class OperationState {
			internal bool Flag;
			internal bool Ready;
			internal ObjectStack2 Buffer;
		}
	}
}
