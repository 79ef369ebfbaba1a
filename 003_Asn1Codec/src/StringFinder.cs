using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace Asn1Codec
{
	/// <summary>
	/// The AES-GCM packet transform of SSH (aes128-gcm@openssh.com, aes256-gcm@openssh.com,
	/// RFC 5647): the 4-byte packet length goes in clear as associated data, the rest of the
	/// packet is encrypted and a tag of macBits bits follows it. The 12-byte nonce is the IV
	/// the session passes; its last 8 bytes count the packets (incremented after each one).
	/// </summary>
	internal sealed partial class StringFinder : ICryptoTransform
	{
		private byte[] key;
		private readonly byte[] iv;
		private readonly int macBits;
		private readonly bool encrypt;

		public StringFinder(byte[] key, byte[] iv, int macBits, bool encrypt)
		{
			this.key = (byte[])key.Clone();
			this.iv = iv;
			this.macBits = macBits;
			this.encrypt = encrypt;
		}

		/// <summary>
		/// Encrypting: count bytes hold the length, the packet and room for the tag; all are
		/// written to output and count is returned. Decrypting: returns 0 until count bytes hold
		/// a whole packet (length, packet, tag); then the packet is decrypted and checked, written
		/// to output behind its length, and the bytes taken are returned.
		/// </summary>
		public int A(byte[] nonce, byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			int tagLength = this.macBits / 8;
			int taken;
			if (this.encrypt)
			{
				taken = count;
			}
			else
			{
				if (count < 4)
				{
					return 0;
				}
				taken = 4 + PemEncodingHelper.ReadInt32(input, inputOffset) + tagLength;
				if (count < taken)
				{
					return 0;
				}
			}
			byte[] lengthBytes = new byte[4];
			Array.Copy(input, inputOffset, lengthBytes, 0, 4);
			byte[] body = new byte[taken - 4 - (this.encrypt ? tagLength : 0)];
			Array.Copy(input, inputOffset + 4, body, 0, body.Length);
			byte[] nonceBytes = new byte[12];
			Array.Copy(nonce, 0, nonceBytes, 0, 12);
			GcmBlockCipher cipher = new GcmBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine());
			cipher.Init(this.encrypt, new AeadParameters(new KeyParameter(this.key), this.macBits, nonceBytes, lengthBytes));
			byte[] result = new byte[cipher.GetOutputSize(body.Length)];
			try
			{
				int length = cipher.ProcessBytes(body, 0, body.Length, result, 0);
				cipher.DoFinal(result, length);
			}
			catch (InvalidCipherTextException ex)
			{
				throw new CryptographicException(ex.Message);
			}
			Array.Copy(lengthBytes, 0, output, outputOffset, 4);
			Array.Copy(result, 0, output, outputOffset + 4, result.Length);
			for (int i = 11; i >= 4; i--)
			{
				if (++nonce[i] != 0)
				{
					break;
				}
			}
			return taken;
		}

		public int InputBlockSize
		{
			get { return 16; }
		}

		public int OutputBlockSize
		{
			get { return 16; }
		}

		public bool CanTransformMultipleBlocks
		{
			get { return true; }
		}

		public bool CanReuseTransform
		{
			get { return false; }
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			return this.A(this.iv, inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] output = new byte[inputCount];
			int length = this.A(this.iv, inputBuffer, inputOffset, inputCount, output, 0);
			return PemEncodingHelper.CopyRange(output, 0, length);
		}

		public void Dispose()
		{
			if (this.key != null)
			{
				Array.Clear(this.key, 0, this.key.Length);
				this.key = null;
			}
		}
	}
}
