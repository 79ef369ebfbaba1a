using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// This is PBKDF2. It defaults to HMACSHA1 with an empty password and an empty salt.
	/// </summary>
	internal sealed class Pbkdf2KeyDerivation
	{
		public const int MaxKeyLength = 200;

		private byte[] password;

		private int iterationCount;

		private byte[] derivedKey;

		private SocketEventForwarder.PendingSend settings;

		private static byte[] Empty = new byte[0];

		public string GetAlgorithmName()
		{
			return settings.Target;
		}

		public void SetAlgorithmName(string name)
		{
			Pbkdf2KeyDerivation self = this;
			object value = name;
			self.settings.Target = value as string;
		}

		public byte[] GetPassword()
		{
			return password;
		}

		public void SetPassword(byte[] value)
		{
			password = value;
		}

		public byte[] GetSalt()
		{
			return settings.Payload;
		}

		public void SetSalt(byte[] salt)
		{
			Pbkdf2KeyDerivation self = this;
			object value = salt;
			self.settings.Payload = (byte[])value;
		}

		public int GetIterationCount()
		{
			return iterationCount;
		}

		public void SetIterationCount(int count)
		{
			iterationCount = count;
		}

		public int GetDerivedLength()
		{
			return settings.Length;
		}

		/// <summary>
		/// The length is given in bits. Pbkdf2 divides it by 8, so 256 gives a 32-byte key.
		/// </summary>
		public void SetDerivedLength(int length)
		{
			Pbkdf2KeyDerivation self = this;
			int value = length;
			self.settings.Length = value;
		}

		public byte[] DeriveKey()
		{
			return Pbkdf2(CryptoHelper.CreateKeyedHashAlgorithm(GetAlgorithmName()), GetPassword(), this.GetSalt(), GetIterationCount(), GetDerivedLength());
		}

		/// <summary>
		/// Example: keyLength 256 with SHA1 gives 32 bytes and a 20-byte hash. That needs 2 blocks
		/// (40 bytes), truncated to 32.
		/// </summary>
		public byte[] Pbkdf2(KeyedHashAlgorithm hmac, byte[] passwordBytes, byte[] salt, int iterations, int keyLength)
		{
			keyLength /= 8;
			int hashLength = CryptoHelper.GetHashSize((HashAlgorithm)hmac) / 8;
			derivedKey = new byte[keyLength];
			// The output is limited to (2^32 - 1) hash-sized blocks, because block indices are
			// 32-bit.
			if (keyLength > (ResponseAdapter.ComputePower(2d, 32d, 190, 255) - 1d) * hashLength)
			{
				throw new OpmlException(200, "derived key too long");
			}
			// A null password or salt is treated as empty instead of throwing.
			if (passwordBytes == null)
			{
				passwordBytes = Empty;
			}
			if (salt == null)
			{
				salt = Empty;
			}
			int blockCount = CeilingDivide(keyLength, hashLength);
			object blocks = new byte[blockCount * hashLength];
			int offset = 0;
			int index = 0;
			while (index < blockCount)
			{
				ComputeBlock(hmac, passwordBytes, salt, iterations, index, (byte[])blocks, offset);
				offset += hashLength;
				index++;
			}
			SocketHelper.CopyBlock((byte[])blocks, 0, derivedKey, 0, keyLength);
			return derivedKey;
		}

		private static void ComputeBlock(KeyedHashAlgorithm hmac, byte[] passwordBytes, byte[] salt, int iterations, int blockIndex, byte[] output, int outputOffset)
		{
			// Block indices are 1-based. Each index is appended to the salt as 4 big-endian bytes;
			// for example, block 1 appends 00 00 00 01.
			blockIndex++;
			object block = new byte[salt.Length + 4];
			SocketHelper.CopyBlock(salt, 0, block as byte[], 0, salt.Length);
			(block as byte[])[salt.Length] = (byte)(((long)blockIndex & 0xFF000000L) >> 24);
			((byte[])block)[salt.Length + 1] = (byte)((blockIndex & 16711680) >> 16);
			(block as byte[])[salt.Length + 2] = (byte)((blockIndex & 65280) >> 8);
			(block as byte[])[salt.Length + 3] = (byte)(blockIndex & 255);
			object accumulated = new byte[CryptoHelper.GetHashSize((HashAlgorithm)hmac) / 8];
			int i = 0;
			// Each pass hashes the previous result, starting from salt plus index. All results are
			// XORed together. If iterations is 0 or less, the block is all zero bytes.
			while (i < iterations)
			{
				// The HMAC is reinitialized and rekeyed on every pass, so no state carries over
				// from the previous pass.
				HashDigestField.InitializeHash<HashAlgorithm>(hmac, 367, 'Ĳ');
				CryptoHelper.SetHmacKey(hmac, passwordBytes);
				MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(hmac, block as byte[], 0, (block as byte[]).Length, 468, 422);
				block = CryptoHelper.GetHashValue(hmac);
				XorInto(accumulated as byte[], (byte[])block);
				i++;
			}
			SocketHelper.CopyBlock(accumulated as byte[], 0, output, outputOffset, ((byte[])accumulated).Length);
		}

		private static void XorInto(byte[] target, byte[] source)
		{
			int i = 0;
			while (i < target.Length)
			{
				target[i] ^= source[i];
				i++;
			}
		}

		private int CeilingDivide(int value, int divisor)
		{
			// This rounds up; for example, 32 / 20 gives 2.
			int result = value / divisor + ((value % divisor > 0) ? 1 : 0);
			return result;
		}

		public Pbkdf2KeyDerivation()
		{
			settings = new SocketEventForwarder.PendingSend();
			settings.Target = "HMACSHA1";
			password = new byte[0];
			object salt = new byte[0];
			settings.Payload = (byte[])salt;
		}
	}
}
