using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed class KeyDeriver
	{
		internal byte[] key = null;

		internal byte[] salt = null;

		internal int spinCount = 0;

		public KeyDeriver()
		{
		}

		public KeyDeriver(byte[] secret, byte[] label, int iterations)
		{
			key = secret;
			salt = label;
			spinCount = iterations;
		}

		public void SetKey(byte[] val)
		{
			key = val;
		}

		public void SetSalt(byte[] val)
		{
			salt = val;
		}

		public void SetSpinCount(int val)
		{
			spinCount = val;
		}

		/// <summary>
		/// Copies the password into a 64-byte block, zero-filled on the right and cut off after 64
		/// bytes.
		/// </summary>
		private byte[] PadKey(byte[] pw)
		{
			byte[] padded = new byte[64];
			if (pw.Length <= 64)
			{
				ArrayCopier.Copy(pw, 0, padded, 0, pw.Length);
			}
			else
			{
				ArrayCopier.Copy(pw, 0, padded, 0, 64);
			}
			return padded;
		}

		private byte[] Hmac(byte[] hmacKey, byte[] data)
		{
			return TaggedValue.ComputeDigest<HashAlgorithm>(new ByteCodes(hmacKey), data, 946, 954) as byte[];
		}

		private byte[] ComputeBlock(byte[] password, byte[] saltBytes, int pos)
		{
			byte[] block = new byte[saltBytes.Length + 4];
			ArrayCopier.Copy(saltBytes, 0, block, 0, saltBytes.Length);
			// Only the low byte of the block index is written, into the last of four bytes after
			// the salt.
			block[saltBytes.Length + 3] = (byte)pos;
			byte[] digest = block;
			byte[] array = new byte[20];
			// Each round hashes the previous digest and XORs it into a 20-byte result; with a spin
			// count of zero the result stays all zeros.
			for (int num = 1; num <= spinCount; num++)
			{
				digest = Hmac(password, digest);
				for (int num2 = 0; num2 < digest.Length; num2++)
				{
					array[num2] ^= digest[num2];
				}
			}
			return array;
		}

		public byte[] DeriveKey(int length)
		{
			// Output is built from 20-byte blocks. For a length of 50: three blocks, and the last
			// one contributes 10 bytes.
			int num = 20;
			int num2 = 1 + (length - 1) / num;
			int num3 = num * num2 - length;
			int num4 = num - num3;
			byte[] array = new byte[length];
			for (int i = 0; i < num2; i++)
			{
				byte[] block = ComputeBlock(key, salt, i + 1);
				int num5 = num;
				if (i + 1 == num2)
				{
					num5 = num4;
				}
				ArrayCopier.Copy(block, 0, array, 20 * i, num5);
			}
			return array;
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct Segment
		{
			internal int Start;

			internal int Size;

			internal S2kSpecifier Hash;

			internal ByteBuffer2 Cipher;
		}
	}
}
