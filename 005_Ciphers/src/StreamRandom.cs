using System.Security.Cryptography;
using CryptoBridge = Asn1Codec.CryptoHelper3;

namespace Ciphers
{
	/// <summary>
	/// RC4 keystream generator. As a random number generator it keys itself from the platform
	/// generator; ScheduleKey rekeys it for the arcfour cipher.
	/// </summary>
	internal sealed class StreamRandom : RandomNumberGenerator
	{
		private byte[] state = new byte[256];
		private int x;
		private int y;

		public StreamRandom()
		{
			byte[] seed = new byte[32];
			using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()) {
				rng.GetBytes(seed);
			}
			ScheduleKey(seed);
		}

		// the RC4 key schedule
		public void ScheduleKey(byte[] key)
		{
			for (int i = 0; i < 256; i++) {
				state[i] = (byte)i;
			}
			int j = 0;
			for (int i = 0; i < 256; i++) {
				j = (j + state[i] + key[i % key.Length]) & 0xFF;
				byte t = state[i];
				state[i] = state[j];
				state[j] = t;
			}
			x = 0;
			y = 0;
		}

		public override void GetBytes(byte[] data)
		{
			for (int k = 0; k < data.Length; k++) {
				x = (x + 1) & 0xFF;
				y = (y + state[x]) & 0xFF;
				byte t = state[x];
				state[x] = state[y];
				state[y] = t;
				data[k] = state[(state[x] + state[y]) & 0xFF];
			}
		}

		internal sealed class ByteHolder
		{
			internal byte[] Data;
		}
	}

	/// <summary>
	/// The RC4 (arcfour) algorithm: its transforms mask each block with the keystream.
	/// </summary>
	internal sealed class MaskingHelper : CipherBase
	{
		public MaskingHelper()
		{
			LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(40, 2048, 8)
			};
			LegalBlockSizesValue = new KeySizes[]
			{
				new KeySizes(64, 64, 0)
			};
			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 128;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			return new StreamKeyTransform(key, iv, ModeValue, PaddingValue);
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			return new ObjectKeyEncryptor(key, iv, ModeValue, PaddingValue);
		}

		public override void GenerateKey()
		{
			SetKeyBytes(CryptoBridge.GenerateRandomBytes(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			InitVector(CryptoBridge.GenerateRandomBytes(FeedbackSizeValue / 8));
		}

		// XORs the block with the next keystream bytes
		internal static void MaskWithRandom(byte[] block, StreamRandom keystream)
		{
			byte[] mask = new byte[block.Length];
			keystream.GetBytes(mask);
			for (int k = 0; k < block.Length; k++) {
				block[k] ^= mask[k];
			}
		}

		internal static void MaskWithRandomSource(byte[] block, StreamRandom keystream)
		{
			MaskWithRandom(block, keystream);
		}
	}
}
