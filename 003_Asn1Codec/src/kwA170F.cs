/*
 * Two building blocks: a password-based key derivation over a keyed hash, and a Poly1305 one-time
 * MAC. Pbkdf2KeyDerivation gets its hash name, password, salt, iteration count and key length in
 * bits through setters. DeriveKeyBytes then builds each hash-sized block as the XOR of chained
 * keyed hashes and keeps the leading bytes. Poly1305Mac needs its 32-byte key through Finish after
 * each Reset. It absorbs data through UpdateRange in 16-byte blocks, buffering any tail, and
 * ComputeTag folds in the tail, reduces the accumulator and adds the pad to form a 16-byte tag.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using System.Runtime.CompilerServices;

namespace Asn1Codec
{
	internal sealed class Pbkdf2KeyDerivation
	{
		/// <summary>
		/// This is the code carried by the PgpException thrown when the requested key is longer
		/// than the allowed bound.
		/// </summary>
		public const int MaxDerivedKeyError = 200;

		/// <summary>
		/// BlobTag holds the iteration count, BlobLength holds the key length in bits, and BlobData
		/// receives the derived bytes.
		/// </summary>
		private KerberosChecker.KerberosBlob parameters;

		public string GetAlgorithmName()
		{
			return (string)algorithmName;
		}

		public void SetAlgorithmName(string q)
		{
			algorithmName = q;
		}

		public byte[] GetPassword()
		{
			return (byte[])password;
		}

		public void SetPassword(byte[] q)
		{
			password = q;
		}

		public byte[] GetSalt()
		{
			return (byte[])salt;
		}

		public void SetSalt(byte[] q)
		{
			salt = q;
		}

		public int GetIterations()
		{
			int result = parameters.BlobTag;
			return result;
		}

		public void SetIterations(int q)
		{
			Pbkdf2KeyDerivation kEy = this;
			int iterationCount = q;
			kEy.parameters.BlobTag = iterationCount;
		}

		public int GetKeyLength()
		{
			int result = parameters.BlobLength;
			return result;
		}

		/// <summary>
		/// The value is in bits; Pbkdf2 divides it by 8, so 256 yields 32 bytes, and values that
		/// are not a multiple of 8 lose their remainder.
		/// </summary>
		public void SetKeyLength(int q)
		{
			Pbkdf2KeyDerivation kEy = this;
			int derivedKeyLength = q;
			kEy.parameters.BlobLength = derivedKeyLength;
		}

		public byte[] DeriveKeyBytes()
		{
			return (byte[])Pbkdf2(CryptoBridge.CreateKeyedHashAlgorithm(GetAlgorithmName()), GetPassword(), GetSalt(), GetIterations(), GetKeyLength());
		}

		/// <summary>
		/// Example: a requested length of 256 bits with a 20-byte hash gives 32 bytes, so two
		/// blocks (40 bytes) are computed and the first 32 are kept. The result is stored in
		/// parameters.BlobData and returned.
		/// </summary>
		public byte[] Pbkdf2(System.Security.Cryptography.KeyedHashAlgorithm q, byte[] password, byte[] salt, int count, int derivedKeyLength)
		{
			derivedKeyLength /= 8;
			int num = CryptoBridge.GetHashSize((System.Security.Cryptography.HashAlgorithm)q) / 8;
			parameters.BlobData = new byte[derivedKeyLength];
			if (derivedKeyLength > (MathUtil.h(2d, 32d, 659, '\u02D2') - 1d) * num)
			{
				throw new PgpException(MaxDerivedKeyError, "derived key too long");
			}
			// A null password or salt is processed as empty rather than rejected.
			if (password == null)
			{
				password = EmptyBytes;
			}
			if (salt == null)
			{
				salt = EmptyBytes;
			}
			int num2 = this.GetBlockCount(derivedKeyLength, num);
			object obj = new byte[num2 * num];
			int num3 = 0;
			int i = 0;
			while (i < num2)
			{
				// Block i fills bytes num3 to num3+num of the buffer, so blocks sit back to back
				// in order.
				Pbkdf2KeyDerivation.ComputeBlock(q, password, salt, count, i, (byte[])obj, num3);
				num3 += num;
				i++;
			}
			HashtableUtil.t((byte[])obj, 0, parameters.BlobData, 0, derivedKeyLength);
			return (byte[])parameters.BlobData;
		}

		/// <summary>
		/// The zero-based block index is made one-based and appended to the salt as four big-endian
		/// bytes; block 0 adds 00 00 00 01. Each round keys q with the password and hashes obj, and
		/// the output replaces obj, so every round chains on the previous one. Every output is
		/// XORed into array, which stays all zeros if count is 0 or less.
		/// </summary>
		private static void ComputeBlock(System.Security.Cryptography.KeyedHashAlgorithm q, byte[] password, byte[] salt, int count, int block, byte[] dest, int offset)
		{
			block++;
			object obj = new byte[salt.Length + 4];
			HashtableUtil.t(salt, 0, (byte[])obj, 0, salt.Length);
			((byte[])obj)[salt.Length] = (byte)((block & 4278190080L) >> 24);
			((byte[])obj)[salt.Length + 1] = (byte)(((long)block & 16711680L) >> 16);
			((byte[])obj)[salt.Length + 2] = (byte)(((long)block & 65280L) >> 8);
			((byte[])obj)[salt.Length + 3] = (byte)((long)block & 255L);
			byte[] array = new byte[CryptoBridge.GetHashSize(q) / 8];
			for (int i = 0; i < count; i++)
			{
				HashInitializer.InitializeHash<System.Security.Cryptography.HashAlgorithm>(q, 424, 468);
				CryptoBridge.SetHashKey(q, password);
				ReadWriteBuffer.TransformData<System.Security.Cryptography.HashAlgorithm>(q, (byte[])obj, 0, ((byte[])obj).Length, 43, 26);
				obj = CryptoBridge.GetHashValue(q);
				Pbkdf2KeyDerivation.XorInto(array, (byte[])obj);
			}
			HashtableUtil.t(array, 0, dest, offset, array.Length);
		}

		/// <summary>
		/// The loop length comes from q, so v must be at least as long as q.
		/// </summary>
		private static void XorInto(byte[] q, byte[] v)
		{
			for (int i = 0; i < q.Length; i++)
			{
				ref byte reference = ref q[i];
				reference ^= v[i];
			}
		}

		/// <summary>
		/// Ceiling division: (32, 20) gives 1 + 1 = 2, and (40, 20) gives exactly 2.
		/// </summary>
		private int GetBlockCount(int q, int v)
		{
			int result = q / v + ((q % v > 0) ? 1 : 0);
			return result;
		}

		/// <summary>
		/// This name is passed to CryptoBridge.CreateKeyedHashAlgorithm by DeriveKeyBytes.
		/// </summary>
		private string algorithmName = "HMACSHA1";

		private byte[] password = new byte[0];

		private byte[] salt = new byte[0];

		public Pbkdf2KeyDerivation()
		{
		}

		private static byte[] EmptyBytes = new byte[0];
	}
}
namespace Asn1Codec
{
	internal sealed class Poly1305Mac
	{
		public const int BlockSize = 16;

		public const int KeyBits = 128;

		private const int CarryShift = 31;

		/// <summary>
		/// These are the four little-endian words of key bytes 16–31, added to the reduced
		/// accumulator at the very end.
		/// </summary>
		private uint[] pad;

		private byte[] tag;

		/// <summary>
		/// Words holds the clamped multiplier, Schedule is the accumulator (four full words plus
		/// two low bits in the fifth), and Block with ByteCount buffers an incomplete 16-byte
		/// block.
		/// </summary>
		private MatchEnumerator.DigestState state;

		public Poly1305Mac()
		{
			state = new MatchEnumerator.DigestState();
			pad = new uint[4];
			state.Words = new uint[4];
			state.Schedule = new uint[5];
			state.ByteCount = 0;
			state.Block = new byte[16];
			this.tag = new byte[0];

			this.Reset();
		}

		/// <summary>
		/// Zeroes the key words as well, so Finish must supply a key again before any data.
		/// </summary>
		public void Reset()
		{
			Poly1305Mac poly1305_ = this;
			int i;
			poly1305_.state.ByteCount = 0;
			for (i = 0; i < 16; i++)
			{
				state.Block[i] = 0;
			}
			for (i = 0; i < 4; i++)
			{
				uint[] padWords = pad;
				int num = i;
				uint[] array2 = state.Words;
				int num2 = i;
				uint u = 0u;
				padWords[num] = (array2[num2] = u);
			}
			for (i = 0; i < 5; i++)
			{
				state.Schedule[i] = 0u;
			}
			tag = new byte[0];
		}

		public void ResetState()
		{
			this.Reset();
		}

		/// <summary>
		/// q must hold at least 32 bytes. It loads the multiplier and the pad and clamps the
		/// multiplier, and it always returns 0.
		/// </summary>
		public int Finish(byte[] q)
		{
			LoadWords(q, 0, 16, state.Words);
			LoadWords(q, 16, 16, pad);
			ClampKey();
			return 0;
		}

		public void UpdateRange(byte[] q, int v, int count)
		{
			AppendData(q, v, count, this);
		}

		/// <summary>
		/// v is a byte count from offset 0, not an offset.
		/// </summary>
		public void Update(byte[] q, int v)
		{
			this.UpdateRange(q, 0, v);
		}

		public void ComputeTag()
		{
			tag = FinalizeTag(this);
		}

		public byte[] GetTag()
		{
			return (byte[])tag;
		}

		/// <summary>
		/// Example: with ByteCount 10 and count 20, i is 6, so one buffered block is processed and
		/// count drops to 14. Then 14 % 16 leaves no full block, and ByteCount ends at 14.
		/// </summary>
		private void AppendData(byte[] data, int offset, int count, Poly1305Mac mac)
		{
			int i;
			if (data == null)
			{
				throw new System.ArgumentNullException("data");
			}
			if (count == 0)
			{
				return;
			}
			if (mac.state.ByteCount > 0)
			{
				i = 16 - mac.state.ByteCount;
				if (count >= i)
				{
					ServerEventForwarder.o<System.Array, System.Array>(data, offset, mac.state.Block, mac.state.ByteCount, i, 876, '\u033B');
					ProcessBlocks(mac.state.Block, 16, 0, 1u, mac);
					offset += i;
					count -= i;
				}
				else
				{
					ServerEventForwarder.o<System.Array, System.Array>(data, offset, mac.state.Block, mac.state.ByteCount, count, 287, '\u0148');
					mac.state.ByteCount = mac.state.ByteCount + count;
					return;
				}
			}
			i = count % 16;
			count -= i;
			if (count >= 16)
			{
				ProcessBlocks(data, count, offset, 1u, mac);
				offset += count;
			}
			if (i > 0)
			{
				ServerEventForwarder.o<System.Array, System.Array>(data, offset, mac.state.Block, 0, i, 12, '[');
			}
			mac.state.ByteCount = i;
		}

		/// <summary>
		/// A buffered tail is finished with a 0x01 byte and zeros. It is processed with hibit 0
		/// because that byte already marks its end.
		/// </summary>
		private byte[] FinalizeTag(Poly1305Mac mac)
		{
			uint[] array = new uint[5];
			uint u;
			ulong num;
			if (mac.state.ByteCount > 0)
			{
				mac.state.Block[mac.state.ByteCount++] = 1;
				for (int i = mac.state.ByteCount; i < 16; i++)
				{
					mac.state.Block[i] = 0;
				}
				ProcessBlocks(mac.state.Block, 16, 0, 0u, mac);
			}
			// Computes h + 5 with carries. If the result reaches 2^130, h was at least 2^130 − 5,
			// and the low 130 bits of h + 5 are h reduced once.
			array[0] = (uint)(num = (mac.state.Schedule[0] & 4294967295ul) + 5ul);
			array[1] = (uint)(num = (mac.state.Schedule[1] & 4294967295ul) + (num >> 32));
			array[2] = (uint)(num = (mac.state.Schedule[2] & 4294967295ul) + (num >> 32));
			array[3] = (uint)(num = (mac.state.Schedule[3] & 4294967295ul) + (num >> 32));
			array[4] = mac.state.Schedule[4] + (uint)(num >> 32);
			// u is all ones when bit 130 of h + 5 is set and zero otherwise. The masks then pick
			// one of the two values without branching.
			u = 0u - (array[4] >> 2);
			array[0] &= u;
			array[1] &= u;
			array[2] &= u;
			array[3] &= u;
			u = ~u;
			mac.state.Schedule[0] = (mac.state.Schedule[0] & u) | array[0];
			mac.state.Schedule[1] = (mac.state.Schedule[1] & u) | array[1];
			mac.state.Schedule[2] = (mac.state.Schedule[2] & u) | array[2];
			mac.state.Schedule[3] = (mac.state.Schedule[3] & u) | array[3];
			// Adds the pad modulo 2^128, and the carry out of word 3 is dropped.
			mac.state.Schedule[0] = (uint)(num = (mac.state.Schedule[0] & 4294967295ul) + (mac.pad[0] & 4294967295ul));
			mac.state.Schedule[1] = (uint)(num = (mac.state.Schedule[1] & 4294967295ul) + (num >> 32) + (mac.pad[1] & 4294967295ul));
			mac.state.Schedule[2] = (uint)(num = (mac.state.Schedule[2] & 4294967295ul) + (num >> 32) + (mac.pad[2] & 4294967295ul));
			mac.state.Schedule[3] = (uint)(num = (mac.state.Schedule[3] & 4294967295ul) + (num >> 32) + (mac.pad[3] & 4294967295ul));
			mac.tag = WordsToBytes(mac.state.Schedule);
			return (byte[])mac.tag;
		}

		/// <summary>
		/// Writes each word least-significant byte first; the word 0x04030201 gives 01 02 03 04.
		/// </summary>
		private byte[] WordsToBytes(uint[] HA)
		{
			object result = new byte[16];
			byte[] array = (byte[])result;
			uint num = 0u;
			uint num2 = 0u;
			while (num2 < 16u)
			{
				array[num2++] = (byte)(HA[num] & 255u);
				array[num2++] = (byte)(HA[num] >> 8 & 255u);
				array[num2++] = (byte)(HA[num] >> 16 & 255u);
				array[num2++] = (byte)(HA[num] >> 24 & 255u);
				num += 1u;
			}
			return array;
		}

		/// <summary>
		/// Reads HC bytes from offset HI as little-endian 32-bit words into HA; HC is expected to
		/// be a multiple of 4.
		/// </summary>
		private void LoadWords(byte[] HG, int HI, int HC, uint[] HA)
		{
			HC += HI;
			int num = 0;
			int j;
			for (j = HI; j < HC; j += 4)
			{
				HA[num] = (uint)(int)HG[j] & 255u | ((uint)(int)HG[j + 1] << 8 & 65280u) | ((uint)(int)HG[j + 2] << 16 & 16711680u) | ((uint)HG[j + 3] << 24 & 4278190080u);
				num++;
			}
		}

		/// <summary>
		/// Clears the top four bits of every word and the low two bits of words 1–3. This keeps the
		/// products within 64 bits and makes the r + r/4 values in ProcessBlocks exact.
		/// </summary>
		private void ClampKey()
		{
			state.Words[0] &= 268435455u;
			state.Words[1] &= 268435452u;
			state.Words[2] &= 268435452u;
			state.Words[3] &= 268435452u;
		}

		private void ProcessBlocks(byte[] data, int length, int offset, uint hibit, Poly1305Mac mac)
		{
			// 2^130 is congruent to 5 modulo 2^130 − 5, so product terms at or above 2^128 are
			// folded back by multiplying with r·5/4, which is exact because of the clamping.
			uint s1 = mac.state.Words[1] + (mac.state.Words[1] >> 2);
			uint s2 = mac.state.Words[2] + (mac.state.Words[2] >> 2);
			uint s3 = mac.state.Words[3] + (mac.state.Words[3] >> 2);
			while (length >= 16)
			{
				uint u = (uint)(data[offset++] & 255 | data[offset++] << 8 & 65280 | data[offset++] << 16 & 16711680) | (uint)data[offset++] << 24 & 4278190080u;
				ulong d0;
				mac.state.Schedule[0] = (uint)(d0 = (mac.state.Schedule[0] & 4294967295ul) + (u & 4294967295ul));
				u = (uint)(data[offset++] & 255 | data[offset++] << 8 & 65280 | data[offset++] << 16 & 16711680) | (uint)data[offset++] << 24 & 4278190080u;
				ulong d1;
				mac.state.Schedule[1] = (uint)(d1 = (mac.state.Schedule[1] & 4294967295ul) + (d0 >> 32) + (u & 4294967295ul));
				u = (uint)(data[offset++] & 255 | data[offset++] << 8 & 65280 | data[offset++] << 16 & 16711680) | (uint)data[offset++] << 24 & 4278190080u;
				ulong d2;
				mac.state.Schedule[2] = (uint)(d2 = (mac.state.Schedule[2] & 4294967295ul) + (d1 >> 32) + (u & 4294967295ul));
				u = (uint)(data[offset++] & 255 | data[offset++] << 8 & 65280 | data[offset++] << 16 & 16711680) | (uint)data[offset++] << 24 & 4278190080u;
				ulong d3;
				mac.state.Schedule[3] = (uint)(d3 = (mac.state.Schedule[3] & 4294967295ul) + (d2 >> 32) + (u & 4294967295ul));
				// hibit adds 2^128 to each full block, which acts as the 0x01 byte after its 16
				// bytes.
				mac.state.Schedule[4] += (uint)(d3 >> 32) + hibit;
				d0 = (mac.state.Schedule[0] & 4294967295ul) * mac.state.Words[0] + (mac.state.Schedule[1] & 4294967295ul) * s3 + (mac.state.Schedule[2] & 4294967295ul) * s2 + (mac.state.Schedule[3] & 4294967295ul) * s1;
				d1 = (mac.state.Schedule[0] & 4294967295ul) * mac.state.Words[1] + (mac.state.Schedule[1] & 4294967295ul) * mac.state.Words[0] + (mac.state.Schedule[2] & 4294967295ul) * s3 + (mac.state.Schedule[3] & 4294967295ul) * s2 + (ulong)mac.state.Schedule[4] * (ulong)s1;
				d2 = (mac.state.Schedule[0] & 4294967295ul) * mac.state.Words[2] + (mac.state.Schedule[1] & 4294967295ul) * mac.state.Words[1] + (mac.state.Schedule[2] & 4294967295ul) * mac.state.Words[0] + (mac.state.Schedule[3] & 4294967295ul) * s3 + (ulong)mac.state.Schedule[4] * (ulong)s2;
				d3 = (mac.state.Schedule[0] & 4294967295ul) * mac.state.Words[3] + (mac.state.Schedule[1] & 4294967295ul) * mac.state.Words[2] + (mac.state.Schedule[2] & 4294967295ul) * mac.state.Words[1] + (mac.state.Schedule[3] & 4294967295ul) * mac.state.Words[0] + (ulong)mac.state.Schedule[4] * (ulong)s3;
				mac.state.Schedule[4] *= mac.state.Words[0];
				mac.state.Schedule[0] = (uint)d0;
				mac.state.Schedule[1] = (uint)(d1 += d0 >> 32);
				mac.state.Schedule[2] = (uint)(d2 += d1 >> 32);
				mac.state.Schedule[3] = (uint)(d3 += d2 >> 32);
				mac.state.Schedule[4] += (uint)(d3 >> 32);
				// h4 & ~3 equals 4·(h4 >> 2), so c is 5 times the part above 2^130, folded back
				// into the low word.
				uint c = (mac.state.Schedule[4] >> 2) + (uint)(mac.state.Schedule[4] & 18446744073709551612ul);
				mac.state.Schedule[4] &= 3u;
				mac.state.Schedule[0] += c;
				// This sets c to 1 exactly when the preceding addition wrapped past 2^32, and the
				// carry then moves up word by word.
				c = (mac.state.Schedule[0] ^ ((mac.state.Schedule[0] ^ c) | ((mac.state.Schedule[0] - c) ^ c))) >> CarryShift;
				mac.state.Schedule[1] += c;
				c = (mac.state.Schedule[1] ^ ((mac.state.Schedule[1] ^ c) | ((mac.state.Schedule[1] - c) ^ c))) >> CarryShift;
				mac.state.Schedule[2] += c;
				c = (mac.state.Schedule[2] ^ ((mac.state.Schedule[2] ^ c) | ((mac.state.Schedule[2] - c) ^ c))) >> CarryShift;
				mac.state.Schedule[3] += c;
				c = (mac.state.Schedule[3] ^ ((mac.state.Schedule[3] ^ c) | ((mac.state.Schedule[3] - c) ^ c))) >> CarryShift;
				mac.state.Schedule[4] += c;
				length -= 16;
			}
		}

		/// <summary>
		/// Both arguments are cast to string, and String.EndsWith(string) compares them using the
		/// current culture.
		/// </summary>
		internal static bool EndsWithText<T0, T1>(T1 b, T0 d, char g, char i)
		where T0 : class
		where T1 : class
		{
			return ((string)(object)b).EndsWith((string)(object)d);
		}
	}
}
