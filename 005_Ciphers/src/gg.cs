/*
 * Decodes an elliptic-curve private key from a packet buffer and builds EC key objects that are
 * checked against a password. It also computes keyed hashes by hashing a padded key with the data
 * and then hashing a second padded key with that result. Paired codecs write and read a long into
 * a byte range in big-endian or little-endian order.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using PacketBuffer = Asn1Codec.PacketBuffer;
using Certificate = Asn1Codec.Certificate;

namespace Ciphers
{
	internal sealed class PasswordCipher : EcKeyBase
	{
		public PasswordCipher(byte[] array, string str)
		{
			IComparable comparable = null;
			object obj = null;
			// The buffer is declared outside the try so the later ReadBits call continues from
			// where the curve-name read stopped; these reads are sequential and must keep this
			// order.
			try
			{
				obj = new PacketBuffer(array);
				((PacketBuffer)obj).ReadInt32();
				((PacketBuffer)obj).ReadInt32();
				comparable = EcKeyBase.CurveNameToOid(((PacketBuffer)obj).ReadDefaultString());
			}
			catch (Exception)
			{
				// Any decoding failure is reported as error 280 and blamed on the password, since
				// a wrong password yields unreadable bytes.
				throw new CodecException(280, "Error decoding key: password was incorrect.");
			}
			Curve = EcKeyBase.CurveFromName(comparable as string);
			try
			{
				PrivateValue = new CipherKey(1, ((PacketBuffer)obj).ReadBits());
			}
			catch (Exception)
			{
				throw new CodecException(280, "Error decoding key: password was incorrect.");
			}
			// Validation runs only after Curve and PrivateValue are both set.
			ValidateKey(str);
		}

		internal static CipherMode GetCipherMode<T>(T t, char c, char c2) where T : SymmetricAlgorithm
		{
			return t.Mode;
		}
	}

	internal sealed class CipherSession : EcKeyBase
	{
		public CipherSession(string curveName, EcPoint point, CipherKey privateValue, string password)
		{
			Curve = EcKeyBase.CurveFromName(curveName);
			PublicPoint = point;
			PrivateValue = privateValue;
			// Called last so validation sees the curve, point and private value together.
			ValidateKey(password);
		}
	}

	internal class HmacBase
	{
		private const int SizeOfKey = 64;

		private const int InnerPad = 54;

		private const int OuterPad = 92;

		/// <summary>
		/// Requires a key of at least 64 bytes, as produced by NormalizeKey. The result is H(key
		/// XOR 54 repeated, then data), then H(key XOR 92 repeated, then that inner hash).
		/// </summary>
		internal static byte[] ComputeHmac(HashAlgorithm hashAlgorithm, byte[] key, byte[] data)
		{
			var innerKey = new byte[SizeOfKey];
			for (int i = 0; i < SizeOfKey; i++)
			{
				innerKey[i] = (byte)(key[i] ^ InnerPad);
			}
			var outerKey = new byte[SizeOfKey];
			for (int i = 0; i < SizeOfKey; i++)
			{
				outerKey[i] = (byte)(key[i] ^ OuterPad);
			}
			// The 64 inner-key bytes come first, then the data; empty data gives a 64-byte input.
			var innerData = new byte[SizeOfKey + data.Length];
			ArrayUtil.m(innerKey, 0, innerData, 0, SizeOfKey);
			ArrayUtil.m(data, 0, innerData, SizeOfKey, data.Length);
			byte[] innerHash = WideStateCipher.HashBytes<HashAlgorithm>(hashAlgorithm, innerData, 'A', 10);
			var outerData = new byte[SizeOfKey + innerHash.Length];
			ArrayUtil.m(outerKey, 0, outerData, 0, SizeOfKey);
			ArrayUtil.m(innerHash, 0, outerData, SizeOfKey, innerHash.Length);
			return WideStateCipher.HashBytes<HashAlgorithm>(hashAlgorithm, outerData, '\u0318', 851);
		}

		internal static byte[] NormalizeKey(HashAlgorithm hashAlgorithm, byte[] key)
		{
			if (key.Length > SizeOfKey)
			{
				// Keys over 64 bytes are first replaced by their hash; with MD5, a 100-byte key
				// becomes 16 bytes.
				key = WideStateCipher.HashBytes<HashAlgorithm>(hashAlgorithm, key, '\\', 23);
			}
			// The new array starts zeroed, so a shorter key ends with zero padding up to 64 bytes.
			var array = new byte[SizeOfKey];
			ArrayUtil.m(key, 0, array, 0, SpecialFolderEntry.Minimum(SizeOfKey, key.Length, 1008, 999));
			byte[] result = array;
			return result;
		}
	}

	internal sealed class HmacMd5 : HmacBase
	{
		internal byte[] DerivedKey;

		internal HashAlgorithm HashAlgorithm;

		internal HmacMd5(byte[] key)
		{
			try
			{
				// A failure to create MD5 is rethrown as CodecException with the original as inner
				// exception.
				HashAlgorithm = TeaCipher.CreateHashAlgorithm<string>("MD5", 969, 1018);
			}
			catch (Exception innerException)
			{
				throw new CodecException(innerException);
			}
			// The key is normalized once here and reused by every ComputeHash call.
			DerivedKey = HmacBase.NormalizeKey(HashAlgorithm, key);
		}

		public byte[] ComputeHash(byte[] data)
		{
			return HmacBase.ComputeHmac(HashAlgorithm, DerivedKey, data);
		}

		internal static float ConvertToFloat<T>(T t, int x, int y)
		{
			return Convert.ToSingle((object)t);
		}
	}

	internal abstract class Int64CodecBase
	{
		/// <summary>
		/// Implementations store value into length bytes of buffer starting at position, and
		/// ReadInt64 reads the same range back.
		/// </summary>
		public abstract void WriteInt64(long value, byte[] buffer, int position, int length);

		public abstract long ReadInt64(byte[] buffer, int position, int length);

		internal static void FillRandomBytes<T>(T t, byte[] buffer, char c, short n) where T : Random
		{
			t.NextBytes(buffer);
		}

		internal static StackFrame GetStackFrame<T>(T t, int x, char c, short n) where T : StackTrace
		{
			return t.GetFrame(x);
		}
	}

	internal sealed partial class Int64Codec : Int64CodecBase
	{
		public override void WriteInt64(long value, byte[] buffer, int position, int length)
		{
			// Bytes are written most significant first.
			Asn1Codec.PemEncodingHelper.WriteBigEndian(value, buffer, position, length);
		}

		public override long ReadInt64(byte[] buffer, int position, int length)
		{
			var result = Asn1Codec.PemEncodingHelper.ReadBigEndianValue(buffer, position, length);
			return result;
		}

	}

	internal sealed partial class BufferedInt64Codec : Int64CodecBase
	{
		public override void WriteInt64(long value, byte[] buffer, int position, int length)
		{
			// Bytes are written least significant first.
			Asn1Codec.PemEncodingHelper.WriteLittleEndian(value, buffer, position, length);
		}

		public override long ReadInt64(byte[] buffer, int position, int length)
		{
			long result = Asn1Codec.PemEncodingHelper.ReadLastBytesValue(buffer, position, length);
			return result;
		}

		internal static int FindParameterIndex<T, TName>(T parameters, TName name, short c, char n) where T : DbParameterCollection where TName : class
		{
			// The name is cast to string, so a TName that is not a string throws
			// InvalidCastException.
			return parameters.IndexOf((string)(object)name);
		}


		/// <summary>
		/// Holds per-session fields with no logic of its own; the constructor leaves every field at
		/// its default of zero, false or null.
		/// </summary>
		internal sealed class SessionState
		{
			internal int ByteCount;

			internal bool IsClosed;

			internal int Offset;

			internal string Label;

			internal bool IsReady;

			internal byte[] Buffer;

			internal byte[] Payload;

			internal DigestAuthenticator Header;

			internal string Name;

			internal int Length;

			internal int Position;

			internal byte[] Digest;

			internal StreamWrapper Owner;

			internal bool IsDirty;

			internal int Status;

			internal object Tag;

			internal string Path;

			internal string Title;

			internal Certificate Target;

			internal bool IsEnabled;

			internal bool IsLocked;

			internal bool IsHidden;

			internal IStatusSink Policy;

			internal int Index;

			internal SessionState()
			{
			}
		}
	}
}
