using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// String-to-key specifier (RFC 4880 3.7): type 0 simple, 1 salted, 3 iterated and salted.
	/// Reads and writes its octets and turns a passphrase into a key.
	/// </summary>
	internal sealed class S2k
	{
		private const int Simple = 0;
		private const int Salted = 1;
		private const int IteratedSalted = 3;

		private int type;
		private int hashAlgorithm;
		private int count;
		private ByteBuffer3 salt;

		public S2k()
		{
			salt = new ByteBuffer3();
			// Iterated and salted with SHA-1; count octet 96 stands for 65536 hashed octets.
			type = IteratedSalted;
			hashAlgorithm = 2;
			count = 96;
			CryptoHelper4.AppendInt(salt, 8);
		}

		/// <summary>Reads the specifier at offset and returns the number of octets it took.</summary>
		public int l(byte[] data, int offset)
		{
			if (data == null || offset < 0 || data.Length - offset < 2)
			{
				throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));
			}
			int start = offset;
			type = data[offset++] & 255;
			hashAlgorithm = data[offset++] & 255;
			if (type >= Salted)
			{
				if (data.Length - offset < 8)
				{
					throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));
				}
				byte[] bytes = new byte[8];
				Buffer.BlockCopy(data, offset, bytes, 0, 8);
				salt.B(bytes, 8);
				offset += 8;
			}
			if (type == IteratedSalted)
			{
				if (data.Length <= offset)
				{
					throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));
				}
				count = data[offset++] & 255;
			}
			return offset - start;
		}

		public void l(ByteBuffer3 output)
		{
			output.P((byte)(type & 255));
			output.P((byte)(hashAlgorithm & 255));
			if (type >= Salted)
			{
				output.S(salt.r(), salt.Q());
			}
			if (type == IteratedSalted)
			{
				output.P((byte)(count & 255));
			}
		}

		/// <summary>
		/// Puts keyBits bits of key made from the passphrase into key. Each further hash context
		/// is preloaded with one more zero octet, until the digests are long enough.
		/// </summary>
		public void l(ByteBuffer3 key, string passphrase, int keyBits)
		{
			ByteBuffer3 input = new ByteBuffer3();
			if (type >= Salted)
			{
				input.S(salt.r(), salt.Q());
			}
			CryptoHelper4.AppendEncodedString(input, passphrase);
			ByteBuffer3 digest = new ByteBuffer3();
			for (int preload = 0; digest.Q() * 8 < keyBits; preload++)
			{
				HashAlgorithm hash = CryptoHelper4.CreateHashAlgorithm(hashAlgorithm);
				CryptoHelper4.HashBlock(hash, new byte[preload], preload);
				CryptoHelper4.HashBlock(hash, input.r(), input.Q());
				if (type == IteratedSalted)
				{
					// The octet count includes the first pass; the last pass is cut to reach it.
					int remaining = (16 + (count & 15)) << ((count >> 4) + 6);
					for (remaining -= input.Q(); remaining > 0; remaining -= input.Q())
					{
						CryptoHelper4.HashBlock(hash, input.r(), Math.Min(remaining, input.Q()));
					}
				}
				CryptoHelper4.ApplyHashTransform(hash, null, 0);
				CryptoHelper4.WriteHashDigest(hash, digest);
			}
			key.B(digest.r(), (keyBits + 7) / 8);
		}

		public override string ToString()
		{
			ByteBuffer3 text = new ByteBuffer3();
			text.l("Type: ");
			if (type == Simple)
			{
				text.l("Simple S2K");
			}
			else if (type == Salted)
			{
				text.l("Salted S2K");
			}
			else if (type == IteratedSalted)
			{
				text.l("Iterated and Salted S2K");
			}
			else
			{
				return "Unknown S2K!!!";
			}
			text.l(", Hash: ");
			text.l(CryptoHelper4.GetHashAlgorithmName(hashAlgorithm));
			if (type >= Salted)
			{
				text.l(", Salt: ");
				CryptoHelper4.AppendEncodedData(salt.r(), salt.Q(), text);
			}
			if (type == IteratedSalted)
			{
				text.l(", Count: ");
				text.d(count);
				text.l(", real is: ");
				text.d((16 + (count & 15)) << ((count >> 4) + 6));
			}
			return text.o();
		}
	}
}
