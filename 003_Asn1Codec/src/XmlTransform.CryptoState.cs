using System.Security.Cryptography;

namespace Asn1Codec
{
	internal partial class XmlTransform
	{
		/// <summary>
		/// The transport state SshSession keeps (003 names this holder TransformSettings.CryptoState):
		/// the outgoing cipher and MACs, compression names and inflater, the read positions in the
		/// packet buffer, queued packet processors, the client certificate, counters and flags.
		/// </summary>
		internal sealed class CryptoState
		{
			internal int depth;
			internal int endPosition;
			internal int index;
			internal int offset;
			internal int width;
			internal int total;
			internal int outputCount;
			internal int bufferSize;
			internal long byteCount;
			internal HashAlgorithm macAlgorithm;
			internal KeyedHashAlgorithm hmacAlgorithm;
			internal ICryptoTransform transform;
			internal Certificate input;
			internal string[] names;
			internal Inflater reader;
			internal EntryList processors;
			internal byte[] buffer;
			internal bool isReady;
			internal bool isComplete;
			internal bool isValid;
			internal bool isOpen;
			internal bool isFinal;
			internal bool isDirty;
		}
	}
}
