using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// header.Version holds the state: 0 means ready, 1 means the associated data has been MACed, 2
	/// means data is being processed. header.Tag holds the key, and header.Iv holds the tag.
	/// </summary>
	internal sealed partial class ChaCha20Poly1305Cipher
	{
		private const int StateReady = 0;

		private const int StateAadDone = 1;

		private const int StateProcessing = 2;

		private ChaCha20Core cipher;

		private BlockMacComputer mac;

		private bool encrypting;

		private int tagBits;

		private byte[] associatedData;

		private byte[] nonce;

		private ElGamalAlgorithmBase.CipherHeader header;

		public ChaCha20Poly1305Cipher()
		{
			header = new ElGamalAlgorithmBase.CipherHeader();
			cipher = new ChaCha20Core();
			mac = new BlockMacComputer();
			int state = (header.Version = 0);
			long length = (header.Length = 0L);
			encrypting = true;
			header.Iv = new byte[16];
			tagBits = 128;
			associatedData = null;
			nonce = null;
			header.Tag = (byte[])null;
			long counter = (header.Offset = 0L);
			Reset();
		}

		public int Reset()
		{
			cipher.Reset();
			mac.Reset();
			ChaCha20Poly1305Cipher self = this;
			int result;
			int value = (result = 0);
			self.header.Version = result;
			ChaCha20Poly1305Cipher self2 = this;
			value = 0;
			self2.header.Length = value;
			encrypting = true;
			ChaCha20Poly1305Cipher self3 = this;
			byte[] tag = new byte[16];
			self3.header.Iv = (object)tag as byte[];
			tagBits = 128;
			associatedData = null;
			nonce = null;
			header.Tag = null;
			ChaCha20Poly1305Cipher self4 = this;
			value = 0;
			self4.header.Offset = value;
			return 0;
		}

		public byte[] GetTag()
		{
			return header.Iv;
		}

		public void SetTag(byte[] tag)
		{
			ChaCha20Poly1305Cipher self = this;
			object value = tag;
			self.header.Iv = value as byte[];
		}

		/// <summary>
		/// The key is only stored here. The MAC key is derived on the first data call from the key,
		/// nonce and counter.
		/// </summary>
		public void Initialize(byte[] keyBytes, byte[] nonceBytes, byte[] aad, byte[] tagBytes, int tagSize, long counter, bool encrypt)
		{
			ChaCha20Poly1305Cipher self = this;
			object key = keyBytes;
			self.header.Tag = key as byte[];
			nonce = nonceBytes;
			associatedData = aad;
			ChaCha20Poly1305Cipher self2 = this;
			object tag = tagBytes;
			self2.header.Iv = tag as byte[];
			tagBits = tagSize;
			ChaCha20Poly1305Cipher self3 = this;
			long offset = (self3.header.Offset = counter);
			encrypting = encrypt;
			mac.Restart();
		}

		public void Setup(byte[] nonceBytes, byte[] aad, byte[] tagBytes, int tagSize)
		{
			nonce = nonceBytes;
			associatedData = aad;
			ChaCha20Poly1305Cipher self = this;
			object tag = tagBytes;
			self.header.Iv = tag as byte[];
			tagBits = tagSize;
			cipher.Reset();
			mac.Reset();
			ChaCha20Poly1305Cipher self2 = this;
			long length = 0L;
			self2.header.Length = length;
			ChaCha20Poly1305Cipher self3 = this;
			int state;
			int value = (state = 0);
			self3.header.Version = state;
		}

		public byte[] Encrypt(byte[] data)
		{
			data = ProcessData(data, true);
			encrypting = true;
			return data;
		}

		public byte[] Decrypt(byte[] data)
		{
			data = ProcessData(data, false);
			encrypting = false;
			return data;
		}

		public byte[] ProcessBlock(byte[] data, int offset, int count)
		{
			return FinishData(data, offset, count, header.Iv, encrypting);
		}

		/// <summary>
		/// Encrypting 64 zero bytes takes the first keystream block as the one-time MAC key. This
		/// uses up exactly one block, so the data keystream starts at the next counter value.
		/// </summary>
		private void InitializeMac(byte[] keyBytes, byte[] nonceBytes, long counter)
		{
			object macKey = new byte[64];
			cipher.Reset();
			mac.Reset();
			cipher.SetKeyNonce(keyBytes, nonceBytes, counter);
			cipher.Update(macKey as byte[]);
			mac.LoadKey(macKey as byte[]);
			header.Length = 0L;
			ChaCha20Poly1305Cipher self = this;
			int state;
			int value = (state = 0);
			self.header.Version = state;
		}

		/// <summary>
		/// The associated data is zero-padded to a multiple of 16. For example, 20 bytes get 12
		/// padding bytes.
		/// </summary>
		private void ProcessAad(byte[] aad)
		{
			int remainder = aad.Length % 16;
			mac.Update(aad, 0, aad.Length);
			if (remainder > 0)
			{
				object padding = new byte[16 - remainder];
				mac.Update(padding as byte[], 0, ((byte[])padding).Length);
			}
			ChaCha20Poly1305Cipher self = this;
			int state;
			int value = (state = 1);
			self.header.Version = state;
		}

		/// <summary>
		/// The MAC and associated data are set up only on the first call after ready. Later calls
		/// continue the same keystream and MAC.
		/// </summary>
		private byte[] ProcessData(byte[] data, bool encrypt)
		{
			if (header.Version != 2)
			{
				InitializeMac(header.Tag, nonce, header.Offset);
				ProcessAad(associatedData);
			}
			if (header.Version == 1)
			{
				ChaCha20Poly1305Cipher self = this;
				int state;
				int value = (state = 2);
				self.header.Version = state;
			}
			if (header.Version != 2)
			{
				throw new CryptographicException("Invalid arguments.");
			}
			// Null data counts as empty, so a call with no payload still finishes the MAC.
			if (data == null)
			{
				data = new byte[0];
			}
			ChaCha20Poly1305Cipher self2 = this;
			long length = (self2.header.Length += data.Length);
			// The MAC always covers ciphertext. When encrypting, the data is encrypted first and
			// then MACed. When decrypting, it is MACed first and then decrypted in place.
			if (encrypt)
			{
				cipher.Update(data);
				mac.Update(data, 0, data.Length);
			}
			else
			{
				mac.Update(data, 0, data.Length);
				cipher.Update(data);
			}
			return data;
		}

		/// <summary>
		/// Only count bytes starting at offset are copied, so the caller's array is not changed.
		/// </summary>
		private byte[] FinishData(byte[] data, int offset, int count, byte[] expectedTag, bool encrypt)
		{
			object output = null;
			if (offset + count > data.Length)
			{
				throw new Exception("Offset and length combination goes beyond bounds of array.");
			}
			object block = new byte[count];
			ArrayCopier.Copy<Array, Array>(data, offset, (byte[])block, 0, count, 'ʏ', 643);
			output = ProcessData(block as byte[], encrypt);
			if (header.Version != 2)
			{
				throw new CryptographicException("Invalid arguments");
			}
			object lengthBytes = new byte[8];
			// The ciphertext is padded to 16 bytes using its total length across all calls, not
			// just this block's length.
			int remainder = (int)(header.Length % 16);
			if (remainder > 0)
			{
				object padding = new byte[16 - remainder];
				mac.Update((byte[])padding, 0, ((byte[])padding).Length);
			}
			// Two 8-byte little-endian lengths close the MAC: first the associated data length,
			// then the ciphertext length.
			WriteLength(lengthBytes as byte[], (ulong)associatedData.Length);
			mac.Update(lengthBytes as byte[], 0, ((byte[])lengthBytes).Length);
			WriteLength(lengthBytes as byte[], (ulong)header.Length);
			mac.Update(lengthBytes as byte[], 0, ((lengthBytes as byte[]).Length));
			mac.Finish();
			if (encrypt)
			{
				if (header.Iv == null)
				{
					ChaCha20Poly1305Cipher self = this;
					object tag = new byte[tagBits / 8];
					self.header.Iv = tag as byte[];
				}
				// Only tagBits / 8 bytes of the MAC tag are copied. For example, 128 bits gives 16
				// bytes.
				ArrayCopier.Copy<Array, Array>(mac.GetTag(), 0, header.Iv, 0, tagBits / 8, 'Ǥ', 488);
			}
			else
			{
				if (expectedTag == null || expectedTag.Length == 0)
				{
					throw new CryptographicException("tag not exists.");
				}
				// Decryption has already written the plaintext into the output by this point. The
				// exception is the only signal that the tag did not match.
				if (!TagEquals(expectedTag, mac.GetTag()))
				{
					throw new OpmlException(2001, "Failed to decrypt: invalid cipher/tag.");
				}
			}
			// The state goes back to ready, so the next data call derives a fresh MAC key.
			ChaCha20Poly1305Cipher self2 = this;
			int state = 0;
			self2.header.Version = state;
			object result = output;
			return result as byte[];
		}

		/// <summary>
		/// Compares both tags in time that does not depend on where they differ. Tags of different
		/// lengths never match.
		/// </summary>
		internal static bool TagEquals(byte[] expected, byte[] tag)
		{
			int diff = expected.Length ^ tag.Length;
			for (int i = 0; i < expected.Length && i < tag.Length; i++)
			{
				diff |= expected[i] ^ tag[i];
			}
			return diff == 0;
		}

		/// <summary>
		/// The value is written as 8 bytes little-endian, with the low 32 bits first and then the
		/// high 32 bits.
		/// </summary>
		private static void WriteLength(byte[] output, ulong value)
		{
			int high = (int)(value >> 32);
			if (output == null || output.Length < 8)
			{
				output = new byte[8];
			}
			int i = 0;
			while (i < 4)
			{
				output[i] = (byte)(value >> 8 * i);
				i++;
			}
			i = 0;
			while (i < 4)
			{
				output[4 + i] = (byte)(high >> 8 * i);
				i++;
			}
		}
	}
}
