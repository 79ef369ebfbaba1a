namespace Ciphers
{
	// The key state of the 64- and 128-bit block cipher transforms (TEA family, Twofish, XXTEA,
	// triple-key TEA): the pieces of these partial classes that hold their fields.

	internal abstract partial class CipherModeBase
	{
		// the working block the transforms encrypt or decrypt in place
		protected byte[] Block
		{
			get { return ago; }
		}
	}

	internal struct IntValue
	{
		internal int Value;
	}

	internal sealed partial class CounterCipher
	{
		private uint[] keyWords;
		private int roundCount;
		private IntValue variant;
	}

	internal sealed partial class CounterCipherWithTime
	{
		private uint[] keyWords;
		private IntValue roundCount;
		private int variant;
	}

	internal sealed partial class ExpandedKeyCipher
	{
		private uint[] firstKey;
		private uint[] secondKey;
		private ResponseWriter.WordTable thirdKeyTable;
	}

	internal sealed partial class FeedbackCipher32
	{
		private ResolvedMethod.HashBuffer keyBuffer;
		private int roundCount;
	}

	internal sealed partial class ModeCipherState
	{
		private uint[] keyWords;
	}

	internal sealed partial class WideStateModeCipher
	{
		private DeflateBlockWriter.ChecksumTable subKeyTable;
		private uint[] sBoxes;
	}

	internal sealed partial class DualKeyCipher
	{
		private uint[] firstKey;
		private uint[] secondKey;
		private uint[] thirdKey;
	}

	internal sealed partial class SingleStateCipher
	{
		private WildcardFilter.WordBuffer keyBuffer;
	}

	internal sealed partial class WideStateCipher
	{
		private RdnSequenceEncoder.UintBuffer sBoxes;
		private uint[] subKeys;
	}
}

namespace Ciphers
{
	// The key state of the transforms in BrameLix.6.cs and of BlockCipherEncryptor2.

	internal sealed partial class BlockCipherEncryptor
	{
		private uint[] x;
	}

	internal sealed partial class UshortKeyEncryptor
	{
		private ushort[] w;
	}

	internal sealed partial class UshortKeyModeTransform
	{
		private ushort[] A;
	}

	internal sealed partial class IntArrayKeyTransform
	{
		private IntKeyHolders.IntKeyHolder h;
	}

	internal sealed partial class ObjectKeyEncryptor
	{
		private DefaultCryptoProvider.CryptoState w;
	}

	internal sealed partial class StreamKeyTransform
	{
		private StreamRandom J;
	}

	internal sealed partial class ExpandedKeyTransform
	{
		// the expanded key, the block size (P.h) and the round count
		private uint[] F;
		private BlockSizeValue P;
		private int s;

		private struct BlockSizeValue
		{
			internal int h;
		}
	}

	internal sealed partial class ExpandedKeyModeTransform
	{
		// the expanded key, with its block size (n.m) and round count (n.y)
		private uint[] y;
		private ScheduleSizes n;

		private struct ScheduleSizes
		{
			internal int m;
			internal int y;
		}
	}

	internal sealed partial class FourWordKeyTransform
	{
		private uint[] avc;
		private int c;
	}

	internal sealed partial class BlockCipherEncryptor2
	{
		// the round count, shared by every instance
		private static RoundCount M;
		private uint[] KeySchedule;

		private struct RoundCount
		{
			internal int h;
		}
	}

	/// <summary>
	/// Holder of an integer key schedule.
	/// </summary>
	internal sealed class IntKeyHolders
	{
		internal sealed class IntKeyHolder
		{
			internal int[] x;
		}
	}
}

namespace Ciphers
{
	// The key state of the transforms in BrameLix.5.cs (AES, AES-GCM, Blowfish, CAST5, ChaCha20,
	// ChaCha20-Poly1305).

	internal sealed partial class KeyScheduleCipher
	{
		private uint[] X;
		private RoundCount b;

		private struct RoundCount
		{
			internal int h;
		}
	}

	internal partial class TransformHost
	{
		internal sealed partial class CbcEncryptor
		{
			// GCM state, nonce, associated data (v.t) and tag length in bits
			private GcmState J;
			private byte[] M;
			private AssociatedData v;
			private int T;

			private struct AssociatedData
			{
				internal byte[] t;
			}
		}

		internal sealed partial class AuthenticatedDecryptor
		{
			// GCM state, nonce, associated data and expected tag
			private GcmState S;
			private byte[] J;
			private byte[] s;
			private byte[] O;
		}
	}

	internal sealed partial class SboxCipher
	{
		private OaepParameters.KeyWords ahn;
		private uint[] F;
		private uint[] R;
	}

	internal sealed partial class SboxCipherB
	{
		private SubkeyTables I;
		private uint[] ahb;
		private uint[] q;
		private uint[] N;

		private struct SubkeyTables
		{
			internal uint[] O;
			internal uint[] V;
		}
	}

	internal sealed partial class HashKeyCipher
	{
		private uint[] B;
		private byte[] agw;
		private RoundCount I;

		private struct RoundCount
		{
			internal int h;
		}
	}

	internal sealed partial class SchemaCipher
	{
		private PpmdDecoder.DataBuffer m;
		private byte[] aht;
		private int N;
	}

	internal sealed partial class BlockCipher64
	{
		private uint[] ahy;
		private uint[] Y;
		private byte[] agx;
		private int b;
	}

	internal sealed partial class Block64Cipher
	{
		private uint[] M;
		private uint[] s;
		private byte[] T;
		private int F;
	}

	internal partial class AeadCipher
	{
		internal sealed partial class AeadDecryptor
		{
			// cipher state, nonce, key, associated data (w.M), tag length and block counter
			private CipherContext J;
			private byte[] M;
			private byte[] ahz;
			private AssociatedData w;
			private int agy;
			private long T;

			private struct AssociatedData
			{
				internal byte[] M;
			}
		}

		internal sealed partial class AeadEncryptor
		{
			// cipher state, nonce, key, associated data, tag and block counter
			private CipherContext ahc;
			private byte[] b;
			private byte[] O;
			private byte[] t;
			private byte[] q;
			private long h;
		}
	}
}
