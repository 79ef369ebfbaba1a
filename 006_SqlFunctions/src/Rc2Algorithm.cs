/*
 * Builds block-transform objects for two cipher configurations and supplies the keystream
 * generator they use. Each algorithm class sets its legal and default sizes, mode and padding,
 * then hands a key, an IV and those settings to a matching encryptor or decryptor. The "Rc2"
 * transforms XOR each buffer with bytes from their own Rc4KeyStream, whose swap state and two
 * indices carry over from call to call. The Rijndael transforms expand the key into a round-key
 * table once at construction and reuse it for every block.
 */
using System.Security.Cryptography;
using System.Text;

namespace SqlFunctions
{
	internal class Rc2Algorithm : CipherBase
	{
		public Rc2Algorithm()
		{
			// Keys and blocks may be any whole number of bytes from 8 to 2048 bits.
			LegalKeySizesValue = new KeySizes[] { new KeySizes(8, 2048, 8) };
			LegalBlockSizesValue = new KeySizes[] { new KeySizes(8, 2048, 8) };
			BlockSizeValue = 64;
			FeedbackSizeValue = BlockSizeValue;
			KeySizeValue = 128;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override void GenerateKey()
		{
			// The key length follows KeySizeValue, so with the default of 128 bits this draws 128
			// / 8 = 16 bytes.
			Te(CryptoUtil.GenerateRandomBytes(KeySizeValue / 8));
			return;
		}

		public override void GenerateIV()
		{
			// The IV length follows the feedback size: 64 / 8 = 8 bytes by default.
			Td(CryptoUtil.GenerateRandomBytes(FeedbackSizeValue / 8));
			return;
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			ICryptoTransform result = new Rc2Decryptor(rgbKey, rgbIV, ModeValue, PaddingValue);
			return result;
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			ICryptoTransform result = new Rc2Encryptor(rgbKey, rgbIV, ModeValue, PaddingValue);
			return result;
		}
	}
	internal sealed class Rc2Encryptor : BlockEncryptorBase
	{
		/// <summary>
		/// Each transform owns its keystream, so two transforms built from the same key both start
		/// at the beginning of the same byte sequence.
		/// </summary>
		private Rc4KeyStream keyStream = new Rc4KeyStream();
		internal Rc2Encryptor(byte[] rgbKey, byte[] rgbIV, CipherMode mode, PaddingMode padding)
			: base(rgbIV, 8, 8, mode, padding)
		{
			keyStream.SetKey(rgbKey);
			bfx = true;
			bfy = true;
			p = true;
		}

		protected override void ApplyKeystream()
		{
			// Each call uses up as many keystream bytes as the buffer holds, so the encrypting and
			// decrypting sides stay aligned only if they handle the same byte counts in the same
			// order.
			KeystreamXor.XorInPlace(bga, keyStream);
			return;
		}
	}
	internal sealed class Rc2Decryptor : BlockDecryptorBase
	{
		private Rc4KeyStream keyStream = new Rc4KeyStream();
		internal Rc2Decryptor(byte[] rgbKey, byte[] rgbIV, CipherMode mode, PaddingMode padding)
			: base(rgbIV, 8, 8, mode, padding)
		{
			keyStream.SetKey(rgbKey);
			bfx = true;
			bfy = true;
			p = true;
		}

		protected override void ApplyKeystream()
		{
			// XORing the same keystream bytes a second time gives back the input, so decryption
			// repeats the encryption step.
			KeystreamXor.ApplyXor(bga, keyStream);
			return;
		}
	}
	internal sealed class KeystreamXor : Rc2Algorithm
	{
		internal static void XorInPlace(byte[] buffer, Rc4KeyStream keyStream)
		{
			// Fresh keystream bytes are drawn for the whole buffer. An empty buffer draws none and
			// leaves the stream where it was.
			byte[] buffer2 = new byte[buffer.Length];
			keyStream.GetBytes(buffer2);
			for (int loop2 = 0; loop2 < buffer.Length; loop2++)
			{
				buffer[loop2] ^= buffer2[loop2];
			}
			return;
		}

		internal static void ApplyXor(byte[] buffer, Rc4KeyStream keyStream)
		{
			XorInPlace(buffer, keyStream);
			return;
		}
	}
	internal sealed class Rc4KeyStream : RandomNumberGenerator
	{
		private int[] State = new int[256];
		/// <summary>
		/// Holds the two stream indices between calls, element 0 for i and element 1 for j.
		/// </summary>
		private int[] Permutation = new int[2];

		public Rc4KeyStream()
		{
			Permutation[0] = (Permutation[1] = 0);
		}

		public void SetKey(byte[] Key)
		{
			// Resetting the indices first means a new key always restarts the stream. A null or
			// empty key returns after only this reset, leaving State as it was.
			Permutation[0] = (Permutation[1] = 0);
			if (Key == null || Key.Length == 0)
				return;
			int index;
			for (index = 0; index < 256; index += 1)
			{
				this.State[index] = index;
			}
			for (int index1 = (index = 0); index < 256; index += 1)
			{
				// The key repeats cyclically: with a 5-byte key, index 7 mixes in Key[7 % 5] =
				// Key[2]. The mask keeps index1 within 0..255.
				index1 = (index1 + this.State[index] + Key[index % Key.Length]) & 0xff;
				int num = this.State[index];
				this.State[index] = this.State[index1];
				this.State[index1] = num;
			}
			return;
		}

		public override void GetBytes(byte[] data)
		{
			GetNonZeroBytes(data);
			return;
		}

		public override void GetNonZeroBytes(byte[] data)
		{
			if (data == null || data.Length <= 0)
				return;
			// The stream resumes from the saved indices, so output continues across calls instead
			// of repeating.
			int i = Permutation[0];
			int index = Permutation[1];
			int index1 = 0;
			for (int loop2 = 0; loop2 < data.Length; loop2 += 1)
			{
				i = (i + 1) & 0xff;
				index = (index + this.State[i]) & 0xff;
				index1 = this.State[i];
				this.State[i] = this.State[index];
				this.State[index] = index1;
				// Each output byte is State at the index given by the sum of the two just-swapped
				// entries, masked to 0..255.
				data[loop2] = ((byte)this.State[(this.State[i] + this.State[index]) & 0xff]);
			}
			// The indices are saved back so the next call carries on from here.
			this.Permutation[0] = i;
			this.Permutation[1] = index;
			return;
		}
	}
	internal class RijndaelAlgorithm : CipherBase
	{
		public RijndaelAlgorithm()
		{
			// Allowed key and block sizes are 128, 192 and 256 bits.
			LegalKeySizesValue = new KeySizes[1]
			{
				new KeySizes(128, 256, 64)
			};
			LegalBlockSizesValue = new KeySizes[1]
			{
				new KeySizes(128, 256, 64)
			};
			BlockSizeValue = 128;
			FeedbackSizeValue = BlockSizeValue;
			KeySizeValue = 256;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override void GenerateKey()
		{
			Te(CryptoUtil.GenerateRandomBytes(KeySizeValue / 8));
			return;
		}

		public override void GenerateIV()
		{
			Td(CryptoUtil.GenerateRandomBytes(FeedbackSizeValue / 8));
			return;
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			// The block length is passed in bytes, so the default of 128 bits becomes 16.
			ICryptoTransform result = new RijndaelDecryptor(rgbKey, rgbIV, ModeValue, PaddingValue, BlockSizeValue / 8);
			return result;
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			ICryptoTransform result = new RijndaelEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue, BlockSizeValue / 8);
			return result;
		}
	}
	internal sealed class RijndaelEncryptor : BlockEncryptorBase
	{
		/// <summary>
		/// 120 words is (14 + 1) rounds times 8 words, enough for the largest 256-bit block and
		/// key.
		/// </summary>
		private uint[] roundKeys = new uint[120];
		private int blockSize = RijndaelCipher.C;
		private int rounds = 10;
		internal RijndaelEncryptor(byte[] key, byte[] IV, CipherMode mode, PaddingMode padding, int blockLength)
			: base(IV, blockLength, blockLength, mode, padding)
		{
			blockSize = blockLength;
			// The round count comes from the return value of a and replaces the initial 10.
			rounds = RijndaelCipher.a(key, blockLength, roundKeys, new uint[120]);
			bfx = true;
			bfy = true;
		}

		protected override void EncryptBlocks()
		{
			RijndaelCipher.B(bga, roundKeys, rounds, blockSize);
			return;
		}
	}
	internal sealed class RijndaelDecryptor : BlockDecryptorBase
	{
		private uint[] roundKeys = new uint[120];
		private int blockSize = RijndaelCipher.C;
		private int rounds = 10;
		internal RijndaelDecryptor(byte[] key, byte[] IV, CipherMode mode, PaddingMode padding, int blockLength)
			: base(IV, blockLength, blockLength, mode, padding)
		{
			this.blockSize = blockLength;
			// In CFB and OFB, decryption runs the cipher's forward direction. The table is
			// therefore filled through the same argument position the encryptor uses, and the
			// other position is used only for the remaining modes.
			if (bgc != CipherMode.CFB && bgc != CipherMode.OFB)
			{
				rounds = RijndaelCipher.a(key, blockLength, new uint[120], this.roundKeys);
			}
			else
			{
				rounds = RijndaelCipher.a(key, blockLength, roundKeys, new uint[120]);
			}
			bfx = true;
			bfy = true;
		}

		protected override void DecryptBlocks()
		{
			// This branch must test the same mode condition as the constructor, so that the table
			// filled there is the one used here.
			if (bgc != CipherMode.CFB && bgc != CipherMode.OFB)
			{
				RijndaelCipher.k(bga, roundKeys, rounds, this.blockSize);
			}
			else
			{
				RijndaelCipher.B(bga, roundKeys, rounds, this.blockSize);
			}
			return;
		}
	}
}
