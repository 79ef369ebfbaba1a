/*
 * Provides ChaCha20 stream encryption and an authenticated mode that pairs it with a Poly1305 tag.
 * ChaCha20Algorithm and AeadCipher set the key, block and nonce sizes, and each keeps a starting
 * block counter that it passes to the transforms it creates. AeadEngine moves a CipherContext
 * through Initialize, UpdateAad, EncryptUpdate and FinalizeTag, with the State field enforcing
 * that order. ChaCha20Core builds the 16-word ChaCha state and produces the 64-byte keystream
 * blocks that both paths XOR into data. PacketCodes holds packet-kind constants and an envelope
 * struct.
 */
namespace Ciphers
{
	internal partial class ChaCha20Algorithm : CipherBase
	{
		/// <summary>
		/// Starting block counter. It is handed to each transform when the transform is created, so
		/// SetCounter only affects transforms created after it is called.
		/// </summary>
		private AssemblyResolver.PositionCounter counter;

		public ChaCha20Algorithm()
		{
			this.counter = new AssemblyResolver.PositionCounter();
			long initial = 0L;
			this.counter.P = initial;
			object obj = new System.Security.Cryptography.KeySizes[1];
			(obj as System.Security.Cryptography.KeySizes[])[0] = new System.Security.Cryptography.KeySizes(256, 256, 0);
			base.LegalKeySizesValue = (System.Security.Cryptography.KeySizes[])obj;
			obj = new System.Security.Cryptography.KeySizes[1];
			(((System.Security.Cryptography.KeySizes[])(obj as System.Security.Cryptography.KeySizes[]))[0]) = new System.Security.Cryptography.KeySizes(512, 512, 0);
			base.LegalBlockSizesValue = obj as System.Security.Cryptography.KeySizes[];
			// 512 bits is one 64-byte ChaCha keystream block. The key is fixed at 256 bits, the 32
			// bytes SetupState reads into words 4 to 11.
			base.BlockSizeValue = 512;
			base.FeedbackSizeValue = 512;
			base.KeySizeValue = 256;
			base.ModeValue = System.Security.Cryptography.CipherMode.CBC;
			base.PaddingValue = System.Security.Cryptography.PaddingMode.None;
		}//ChaCha20Algorithm

		public void SetCounter(long value)
		{
			this.counter.P = value;
		}//SetCounter

		public long GetCounter()
		{
			return this.counter.P;
		}//GetCounter

		public override byte[] IV
		{
			get
			{
				// The getter and setter both go through InitVector, so a value set here and one
				// set by GenerateIV end up in the same IVValue.
				return (byte[])(this.InitVector());
			}//get
			set
			{
				this.InitVector(value);
			}//set
		}

		public override void InitVector(byte[] value)
		{
			// Stores the array returned by CryptoUtil.CloneArray for the given value, not the
			// value itself.
			base.IVValue = (byte[])Ciphers.CryptoUtil.CloneArray<System.Array>(value, 838, 'ͺ');
		}//InitVector

		public override byte[] InitVector()
		{
			return (byte[])base.IVValue;
		}//InitVector

		public override void GenerateKey()
		{
			// KeySizeValue is 256, so this asks for 32 random bytes.
			this.SetKeyBytes(Ciphers.CryptoBridge.GenerateRandomBytes(base.KeySizeValue / 8));
		}//GenerateKey

		public override void GenerateIV()
		{
			// A 12-byte nonce selects the 32-bit counter layout in SetupState.
			this.InitVector(Ciphers.CryptoBridge.GenerateRandomBytes(12));
		}//GenerateIV

		public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			// The counter is read here as a long and passed by value, so later SetCounter calls do
			// not change a transform that already exists.
			return new Block64Cipher(key, iv, base.ModeValue, base.PaddingValue, (long)this.counter.P) as System.Security.Cryptography.ICryptoTransform;
		}//CreateDecryptor

		public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			return new Ciphers.BlockCipher64(key, iv, base.ModeValue, base.PaddingValue, (long)this.counter.P) as System.Security.Cryptography.ICryptoTransform;
		}//CreateEncryptor

//ResolvePath

//ExtractSecond
	}//ChaCha20Algorithm

	internal partial class AeadCipher : AeadAlgorithmBase
	{
		/// <summary>
		/// Starting counter for AEAD transforms. It works like the counter in ChaCha20Algorithm and
		/// defaults to 0.
		/// </summary>
		private AssemblyResolver.PositionCounter counter;

		public AeadCipher()
		{
			System.Array sizes;
			this.counter = new AssemblyResolver.PositionCounter();
			long initial = 0L;
			this.counter.P = initial;
			sizes = new System.Security.Cryptography.KeySizes[1];
			((sizes as System.Security.Cryptography.KeySizes[])[0]) = new System.Security.Cryptography.KeySizes(128, 128, 0);
			base.LegalBlockSizesValue = (System.Security.Cryptography.KeySizes[])sizes;
			sizes = new System.Security.Cryptography.KeySizes[1];
			(((System.Security.Cryptography.KeySizes[])(sizes))[0]) = new System.Security.Cryptography.KeySizes(256, 256, 0);
			base.LegalKeySizesValue = sizes as System.Security.Cryptography.KeySizes[];
			sizes = new System.Security.Cryptography.KeySizes[1];
			((sizes as System.Security.Cryptography.KeySizes[])[0]) = new System.Security.Cryptography.KeySizes(128, 128, 64);
			base.ahj = sizes as System.Security.Cryptography.KeySizes[];
			base.KeySizeValue = 256;
			base.BlockSizeValue = 128;
			base.FeedbackSizeValue = 128;
			// A CryptographicException from n(128) is caught, so construction still finishes with
			// the sizes set above.
			try
			{
				this.n(128);
			}
			catch(System.Security.Cryptography.CryptographicException)
			{
			}
		}//AeadCipher

		public override void GenerateKey()
		{
			// 256 / 8 gives 32 random key bytes.
			this.f(Ciphers.CryptoBridge.GenerateRandomBytes(base.KeySizeValue / 8));
		}//GenerateKey

		public override void GenerateIV()
		{
			// Twelve bytes matches the nonce length that SetupState maps to one counter word and
			// three nonce words.
			this.T(Ciphers.CryptoBridge.GenerateRandomBytes(12));
		}//GenerateIV

		public void SetCounterValue(long value)
		{
			this.counter.P = value;
		}//SetCounterValue

		public long GetCounterValue()
		{
			return this.counter.P;
		}//GetCounterValue

		public override IAuthenticatedTransform CreateEncryptorCore(byte[] key, byte[] nonce, byte[] aad)
		{
			// Passes the current counter value along with key, nonce and AAD, so changing the
			// counter later does not affect this transform.
			return new Ciphers.AeadCipher.AeadDecryptor(key, nonce, aad, base.s(), (long)this.counter.P) as IAuthenticatedTransform;
		}//CreateEncryptorCore

		public override IAuthenticatedTransform CreateDecryptorCore(byte[] key, byte[] nonce, byte[] aad, byte[] tag)
		{
			return new Ciphers.AeadCipher.AeadEncryptor(key, nonce, aad, tag, (long)this.counter.P);
		}//CreateDecryptorCore

		internal static System.Net.EndPoint GetLocalEndPoint<T0>(T0 socket, short check1, char check2) where T0 : System.Net.Sockets.Socket
		{
			return socket.LocalEndPoint;
		}//GetLocalEndPoint

		internal static System.Collections.IEnumerator EnumerateItems<T0>(T0 items, short check1, char check2) where T0 : System.Collections.IEnumerable
		{
			return items.GetEnumerator();
		}//EnumerateItems
	}//AeadCipher

	internal sealed class AeadEngine : AeadCipher
	{
		/// <summary>
		/// StateIdle, StateAad and StateData track where a CipherContext is in the sequence
		/// Initialize, UpdateAad, EncryptUpdate, FinalizeTag.
		/// </summary>
		public const int StateIdle = 0;

		public const int StateAad = 1;

		public const int StateData = 2;

		public AeadEngine()
		{
		}//AeadEngine

		/// <summary>
		/// Encrypts context.keystream in place using a zeroed temporary buffer for the keystream,
		/// so context.keystream receives one whole block. If it starts zeroed, it ends up holding
		/// exactly that block. context.keyWords must already hold a state built by SetupState. Word
		/// 12 advances past this block, so data is later encrypted with the following blocks while
		/// this block keys the MAC.
		/// </summary>
		internal static void Initialize(Ciphers.CipherContext context)
		{
			try
			{
				Ciphers.ChaCha20Core.EncryptBytes(context.keystream, context.keyWords, context.stateWords, new byte[64], 0);
				// Each context keeps its own Poly1305 instance, so operations on different
				// contexts do not share MAC state.
				context.mac.SetKey(context.keystream);
				context.ByteCount = 0uL;
				context.State = StateIdle;
			}
			catch(System.Security.Cryptography.CryptographicException)
			{
			}
		}//Initialize

		/// <summary>
		/// The state is not checked here, but EncryptUpdate accepts only StateAad or StateData, so
		/// this must run, even with an empty array, between Initialize and the first data call. Aad
		/// keeps only the last array passed, and FinalizeTag uses its length.
		/// </summary>
		public static void UpdateAad(Ciphers.CipherContext context, byte[] aad)
		{
			int remainder = aad.Length % 16;
			context.Aad = aad;
			context.mac.Update(aad, 0, aad.Length);
			// Zero-pads the MAC input to a 16-byte boundary. For example, 20 AAD bytes leave
			// remainder 4, so 12 zero bytes are added and none are added for 32 bytes.
			if(remainder > 0)
			{
				System.Array padding = new byte[16 - remainder];
				context.mac.Update(padding as byte[], 0, (padding as byte[]).Length);
			}
			context.State = StateAad;
		}//UpdateAad

		public static void EncryptUpdate(Ciphers.CipherContext context, byte[] data, bool encrypt)
		{
			// The first data call moves from StateAad to StateData. Later calls stay in StateData,
			// and a context still in StateIdle throws.
			if(context.State == StateAad)
			{
				context.State = StateData;
			}
			if(context.State != StateData)
			{
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
			}
			if(data == null)
			{
				data = new byte[0];
			}
			// Offset is the position inside the current keystream block. For example, after 10
			// bytes the next call starts at position 10 and uses bytes left in context.keystream
			// before EncryptBytes generates a fresh block at position 0.
			int offset = (int)(context.ByteCount % 64uL);
			context.ByteCount += (ulong)data.Length;
			// Data is changed in place. Encryption XORs first and then MACs the result, while
			// decryption MACs first and then XORs, so the MAC covers the ciphertext either way.
			if(true == encrypt)
			{
				Ciphers.ChaCha20Core.EncryptBytes(data, context.keyWords, context.stateWords, context.keystream, offset);
				context.mac.Update(data, 0, data.Length);
			}
			else
			{
				context.mac.Update(data, 0, data.Length);
				Ciphers.ChaCha20Core.EncryptBytes(data, context.keyWords, context.stateWords, context.keystream, offset);
			}
		}//EncryptUpdate

		public static void FinalizeTag(Ciphers.CipherContext context, byte[] tag, bool encrypt)
		{
			System.Array array;
			int remainder;
			// Needs at least one EncryptUpdate call after UpdateAad, because only that call
			// reaches StateData.
			if(context.State != StateData)
			{
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments");
			}
			array = new byte[8];
			// Pads the ciphertext part of the MAC input to 16 bytes, the same way UpdateAad pads
			// the AAD.
			remainder = (int)(context.ByteCount % 16uL);
			if(remainder > 0)
			{
				byte[] padding = new byte[16 - remainder];
				context.mac.Update(padding, 0, padding.Length);
			}
			// The MAC input ends with the AAD length and then the data length, each as 8
			// little-endian bytes. The second one goes through Finish.
			Ciphers.AeadEngine.WriteLength(array as byte[], (ulong)context.Aad.Length);
			context.mac.Update(array as byte[], 0, (array as byte[]).Length);
			Ciphers.AeadEngine.WriteLength(array as byte[], context.ByteCount);
			context.mac.Finish(array as byte[], 0, (array as byte[]).Length);
			if(true == encrypt)
			{
				// Copies GetBlockSize() / 8 bytes of the computed tag into the caller's tag array,
				// so that array must be at least that long.
				Ciphers.ArrayUtil.m(context.mac.GetTag(), 0, tag, 0, context.mac.GetBlockSize() / 8);
			}
			else
			{
				if(tag == null || tag.Length == 0)
				{
					throw new System.Security.Cryptography.CryptographicException("tag not exists.");
				}
				// A tag mismatch throws CodecException, and the context then stays in StateData.
				if(Ciphers.AeadEngine.TagEquals(tag, context.mac.GetTag()) == false)
				{
					throw new Ciphers.CodecException(AeadAlgorithmBase.N, "Failed to decrypt: invalid cipher/tag.");
				}
			}
			context.State = StateIdle;
		}//FinalizeTag

		/// <summary>
		/// Compares both tags in time that does not depend on where they differ; tags of
		/// different lengths never match.
		/// </summary>
		private static bool TagEquals(byte[] expected, byte[] tag)
		{
			// Starting with the XOR of the lengths makes diff nonzero whenever the lengths differ,
			// and the loop runs only over the shorter array.
			int diff = expected.Length ^ tag.Length;
			for(int i = 0; i < expected.Length && i < tag.Length; i++)
			{
				diff |= expected[i] ^ tag[i];
			}
			return diff == 0;
		}//TagEquals

		/// <summary>
		/// Writes value as 8 little-endian bytes, low 32 bits first. For example, 0x100000005
		/// becomes 05 00 00 00 01 00 00 00.
		/// </summary>
		private static void WriteLength(byte[] buffer, ulong value)
		{
			int high = (int)(value >> 32);
			if(buffer == null || buffer.Length < 8)
			{
				buffer = new byte[8];
			}
			for(int i = 0; i < 4; i++)
			{
				buffer[i] = (byte)(value >> 8 * i);
			}
			for(int i = 0; i < 4; i++)
			{
				buffer[4 + i] = (byte)(high >> 8 * i);
			}
		}//WriteLength
	}//AeadEngine

	internal sealed class CipherContext
	{
		public CipherContext()
		{
		}//CipherContext

		/// <summary>
		/// Holds one of the AeadEngine state constants.
		/// </summary>
		public int State = 0;

		public byte[] Nonce = null;

		public byte[] Aad = null;

		/// <summary>
		/// keyWords is the 16-word ChaCha input state, and word 12 is its block counter. stateWords
		/// is scratch space for the rounds, and keystream is the current 64-byte block. ByteCount
		/// counts data bytes only, not AAD.
		/// </summary>
		public uint[] keyWords = new uint[16];

		public uint[] stateWords = new uint[16];

		public byte[] keystream = new byte[64];

		public ulong ByteCount = 0uL;

		public Poly1305 mac = new Poly1305();
	}//CipherContext

	internal sealed class ChaCha20Core : ChaCha20Algorithm
	{
		public const int Rounds = 20;

		public const int WordsPerBlock = 16;

		public ChaCha20Core()
		{
		}//ChaCha20Core

		internal static void SetupState(uint[] state, byte[] key, byte[] nonce, long counter)
		{
			// Words 0 to 3 get the four fixed Sigma constants, and words 4 to 11 get the key in
			// little-endian order. The key must be at least 32 bytes.
			Ciphers.ArrayUtil.m(Ciphers.ChaCha20Core.Sigma, 0, state, 0, 4);
			state[4] = Ciphers.ChaCha20Core.ReadLittleEndian32(key, 0);
			state[5] = Ciphers.ChaCha20Core.ReadLittleEndian32(key, 4);
			state[6] = Ciphers.ChaCha20Core.ReadLittleEndian32(key, 8);
			state[7] = Ciphers.ChaCha20Core.ReadLittleEndian32(key, 12);
			state[8] = Ciphers.ChaCha20Core.ReadLittleEndian32(key, 16);
			state[9] = Ciphers.ChaCha20Core.ReadLittleEndian32(key, 20);
			state[10] = Ciphers.ChaCha20Core.ReadLittleEndian32(key, 24);
			state[11] = Ciphers.ChaCha20Core.ReadLittleEndian32(key, 28);
			// A 12-byte nonce gives a 32-bit counter in word 12 and three nonce words. An 8-byte
			// nonce splits the 64-bit counter across words 12 and 13 with the low half first. Any
			// other length leaves words 12 to 15 unchanged.
			if(nonce.Length == 12)
			{
				state[12] = (uint)counter;
				state[13] = Ciphers.ChaCha20Core.ReadLittleEndian32(nonce, 0);
				state[14] = Ciphers.ChaCha20Core.ReadLittleEndian32(nonce, 4);
				state[15] = Ciphers.ChaCha20Core.ReadLittleEndian32(nonce, 8);
			}
			else
			{
				if(nonce.Length == 8)
				{
					state[12] = (uint)counter;
					state[13] = (uint)(counter >> 32);
					state[14] = Ciphers.ChaCha20Core.ReadLittleEndian32(nonce, 0);
					state[15] = Ciphers.ChaCha20Core.ReadLittleEndian32(nonce, 4);
				}
			}
		}//SetupState

		internal static void EncryptBytes(byte[] data, uint[] input, uint[] working, byte[] keystream, int offset)
		{
			// A new block is generated only when position returns to 0. When offset is nonzero,
			// the first bytes come from what remains of the keystream block already present.
			for(int index = 0; index < data.Length; index++)
			{
				int position = (index + offset) % 64;
				if(position == 0)
				{
					Ciphers.ChaCha20Core.DoubleRounds(Ciphers.ChaCha20Core.Rounds, input, working, keystream);
					// Only word 12 is incremented and checked. The method throws once it wraps to
					// 0, which is after 2^32 blocks counted from 0.
					input[12]++;
					if(input[12] == 0u)
					{
						throw new System.Security.Cryptography.CryptographicException("The ChaCha counter overflow.");
					}
				}
				data[index] = (byte)(keystream[position] ^ data[index]);
			}
		}//EncryptBytes

		protected static void DoubleRounds(int rounds, uint[] input, uint[] working, byte[] output)
		{
			// Rounds run on a copy, so input keeps its values for the final addition and for the
			// next counter step.
			Ciphers.ArrayUtil.m(input, 0, working, 0, WordsPerBlock);
			// Twenty rounds with a step of 2 gives 10 passes. Each pass runs four column
			// quarter-rounds and then four diagonal quarter-rounds.
			for(int remaining = rounds; remaining > 0; remaining -= 2)
			{
				Ciphers.ChaCha20Core.QuarterRound(working, 0, 4, 8, 12);
				Ciphers.ChaCha20Core.QuarterRound(working, 1, 5, 9, 13);
				Ciphers.ChaCha20Core.QuarterRound(working, 2, 6, 10, 14);
				Ciphers.ChaCha20Core.QuarterRound(working, 3, 7, 11, 15);
				Ciphers.ChaCha20Core.QuarterRound(working, 0, 5, 10, 15);
				Ciphers.ChaCha20Core.QuarterRound(working, 1, 6, 11, 12);
				Ciphers.ChaCha20Core.QuarterRound(working, 2, 7, 8, 13);
				Ciphers.ChaCha20Core.QuarterRound(working, 3, 4, 9, 14);
			}
			for(int word = 0; word < WordsPerBlock; word++)
			{
				// Adding the original input words to the mixed words, with wraparound, forms the
				// keystream block, which is written as 16 little-endian words.
				Ciphers.ChaCha20Core.WriteLittleEndian32(working[word] + input[word], output, word * 4);
			}
		}//DoubleRounds

		private static void QuarterRound(uint[] state, int a, int b, int c, int d)
		{
			// Each step adds, XORs and rotates by 16, 12, 8 and 7 bits, mixing the four words at
			// indexes a, b, c and d in place.
			state[a] += state[b];
			state[d] = Ciphers.ChaCha20Core.RotateLeft(state[d] ^ state[a], 16);
			state[c] += state[d];
			state[b] = Ciphers.ChaCha20Core.RotateLeft(state[b] ^ state[c], 12);
			state[a] += state[b];
			state[d] = Ciphers.ChaCha20Core.RotateLeft(state[d] ^ state[a], 8);
			state[c] += state[d];
			state[b] = Ciphers.ChaCha20Core.RotateLeft(state[b] ^ state[c], 7);
		}//QuarterRound

		public static uint ReadLittleEndian32(byte[] buffer, int offset)
		{
			// Builds a word from four bytes with the lowest byte first. For example, bytes 01 02
			// 03 04 give 0x04030201.
			return buffer[offset] & 255u
				| (uint)buffer[offset + 1] << 8 & 65280u
				| (uint)buffer[offset + 2] << 16 & 16711680u
				| (uint)buffer[offset + 3] << 24 & 4278190080u;
		}//ReadLittleEndian32

		public static void WriteLittleEndian32(uint value, byte[] buffer, int offset)
		{
			buffer[offset++] = (byte)value;
			buffer[offset++] = (byte)(value >> 8);
			buffer[offset++] = (byte)(value >> 16);
			buffer[offset++] = (byte)(value >> 24);
		}//WriteLittleEndian32

		private static uint RotateLeft(uint value, int bits)
		{
			// Bits is always 16, 12, 8 or 7 here, so neither shift amount is 0 or 32.
			return value << bits | value >> (32 - bits);
		}//RotateLeft

		private static uint[] Sigma = new uint[] { 1634760805u, 857760878u, 2036477234u, 1797285236u };
	}//ChaCha20Core

	internal sealed class PacketCodes
	{
		internal const int PacketKindInit = 2800;

		internal const int PacketKindData = 2801;

		internal const int PacketKindClose = 2802;

		internal const int PacketKindAck = 2803;

		public PacketCodes()
		{
		}//PacketCodes

		/// <summary>
		/// Auto layout lets the runtime choose the field order, so Envelope should not be relied on
		/// for a fixed memory layout.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct Envelope
		{
			internal FiniteFieldBase Header;

			internal byte[] Payload;
		}//Envelope
	}//PacketCodes
}//Ciphers
