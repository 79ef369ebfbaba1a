/*
 * Static helpers for signature handling. They append fixed-width values and two-byte
 * length-prefixed records to ByteBuffer3, feed data into a HashAlgorithm, map hash ids to names,
 * test characters and strings, and run TextCodec2 or BufferHelper over a byte range, appending the
 * result. The class has no fields, so each call depends only on its arguments. AppendHashDigest
 * and LoadKeyFromPem rethrow CryptographicException as OpmlException. The constants supply error
 * codes, the hash ids 0–8 used by GetHashAlgorithmName, and the encoding formats that
 * MapEncodingFormat translates for EncodeBuffer and DecodeBuffer.
 */
using System;
using System.Security.Cryptography;
namespace Asn1Codec
{
	internal sealed class SignatureCryptoHelper
	{
		public const int ErrorCode101 = 101;
		public const int ErrorCode102 = 102;
		public const int ErrorCode103 = 103;
		public const int ErrorCode104 = 104;
		public const int ErrorCode105 = 105;
		public const int ErrorCode106 = 106;
		public const int ErrorCode107 = 107;
		public const int ErrorCode108 = 108;
		public const int ErrorCode109 = 109;
		public const int ErrorCode110 = 110;
		public const int ErrorCode111 = 111;
		public const int ErrorCode112 = 112;
		public const int ErrorCode113 = 113;
		public const int ErrorCode114 = 114;
		public const int ErrorCode115 = 115;
		public const int ErrorCode116 = 116;
		public const int ErrorCode117 = 117;
		public const int ErrorCode118 = 118;
		public const int ErrorCode119 = 119;
		public const int ErrorCode120 = 120;
		public const int ErrorCode121 = 121;
		public const int ErrorCode122 = 122;
		public const int ErrorCode123 = 123;
		public const int ErrorCode124 = 124;
		public const int ErrorCode125 = 125;
		public const int ErrorCode126 = 126;
		public const int ErrorCode127 = 127;
		public const int ErrorCode128 = 128;
		public const int ErrorCode129 = 129;
		/// <summary>
		/// Error code thrown by EncodeBuffer and DecodeBuffer when MapEncodingFormat does not
		/// recognise the requested format.
		/// </summary>
		public const int ErrorUnsupportedEncoding = 500;
		/// <summary>
		/// Hash ids 0–8, which GetHashAlgorithmName turns into names; for example HashSha384 (3)
		/// gives "SHA384".
		/// </summary>
		public const int HashSha1 = 0;
		public const int HashSha224 = 1;
		public const int HashSha256 = 2;
		public const int HashSha384 = 3;
		public const int HashSha512 = 4;
		public const int HashRipemd160 = 5;
		public const int HashMd2 = 6;
		public const int HashMd5 = 7;
		public const int HashMd5Sha1 = 8;
		/// <summary>
		/// Formats accepted by EncodeBuffer and DecodeBuffer: None (0) copies the bytes through
		/// unchanged, while One (1) and Two (2) go through MapEncodingFormat to codec states 1 and
		/// 8.
		/// </summary>
		public const int EncodingFormatNone = 0;
		public const int EncodingFormatOne = 1;
		public const int EncodingFormatTwo = 2;
		public const int MaxBufferSize = 262144;
		public const int DefaultFlagTwo = 2;
		public const int NoEncoding = -1;
		public const int EncodingZero = 0;
		public const int EncodingOne = 1;
		public const int EncodingTwo = 2;
		public static long GetCurrentTicks()
		{
			DateTime j = DateValue.CreateDefault().GetDate();
			return TimeConverter.S(CommandBase.GetTicks(ref j, ErrorCode115, 't'));
		}
		public static void AppendLong(ByteBuffer3 j, long n, int p)
		{
			// The array is exactly p bytes long, so Array.Copy takes only the first p bytes of the
			// BufferHelper result and p fixes the written width, for example 2 in
			// AppendLengthPrefixed.
			byte[] array = new byte[p];
			System.Array.Copy(BufferHelper.hE(n, p), array, p);
			j.Append(array);
		}
		public static int ReadInt32(byte[] j, int n, int p)
		{
			return BufferHelper.P(j, n, p);
		}
		public static void AppendInt(ByteBuffer3 j, int n)
		{
			// Appends whatever CryptoHelper.GenerateRandomBytes returns for n, not the integer n
			// itself.
			j.Append(CryptoHelper.GenerateRandomBytes(n));
		}
		public static void TrimLeadingZeros(ByteBuffer3 j)
		{
			// Removes zero bytes from the front one at a time; a buffer holding only zeros ends up
			// empty, and an empty buffer is left as it is.
			while (j.GetLength() > 0 && j.ByteAt(0) == 0)
			{
				j.RemoveLeading(1);
			}
		}
		public static void AppendHashDigest(HashAlgorithm j, byte[] n, int p, bool q, ByteBuffer3 t)
		{
			try
			{
				// With q set, the hash is finished over the first p bytes of n and the digest is
				// stored in t; GetHashSize is in bits, so a 256-bit hash gives 32 bytes. Without
				// q, the bytes are only fed in as a block, with n passed as both the input and the
				// output buffer, and t is not touched.
				if (q)
				{
					MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(j, n, 0, p, 241, 131);
					t.SetBytes(CryptoHelper.GetHashValue(j), CryptoHelper.GetHashSize(j) / 8);
				}
				else
				{
					CacheEntry4.TransformBlocks<HashAlgorithm>(j, n, 0, p, n, 0, 'ƺ', 457);
				}
			}
			catch (CryptographicException ex)
			{
				// Wrapping the error means callers only have to handle OpmlException.
				throw new OpmlException(ex);
			}
		}
		public static bool IsWellFormed(string j)
		{
			return new FileNode(j).IsAccessible();
		}
		public static string GetHashAlgorithmName(int j)
		{
			string result;
			// Any value outside 0–8 gives an empty string rather than an exception.
			switch (j)
			{
			case 0:
				result = "SHA1";
				break;
			case 1:
				result = "SHA224";
				break;
			case 2:
				result = "SHA256";
				break;
			case 3:
				result = "SHA384";
				break;
			case 4:
				result = "SHA512";
				break;
			case 5:
				result = "RIPEMD160";
				break;
			case 6:
				result = "MD2";
				break;
			case 7:
				result = "MD5";
				break;
			case 8:
				result = "MD5SHA1";
				break;
			default:
				result = "";
				break;
			}
			return result;
		}
		public static void AppendLengthPrefixed(ByteBuffer3 j, ByteBuffer3 n)
		{
			ByteBuffer3 prefix = new ByteBuffer3();
			// The prefix is always two bytes, so a 5-byte body adds 7 bytes to j.
			SignatureCryptoHelper.AppendLong(prefix, (long)n.GetLength(), 2);
			j.AppendBytes(prefix.GetBytes(), prefix.GetLength());
			j.AppendBytes(n.GetBytes(), n.GetLength());
		}
		public static void ReadLengthPrefixed(ByteBuffer3 j, ByteBuffer3 n)
		{
			// Reads the two-byte prefix, copies that many following bytes into n, then drops
			// prefix and body from j so the next record starts at offset 0; a prefix of 5 removes
			// 7 bytes.
			int num = SignatureCryptoHelper.ReadInt32(j.GetBytes(), 0, 2);
			n.SetBytes(j.GetBytesFrom(2), num);
			j.RemoveLeading(num + 2);
		}
		public static void AppendBase64(byte[] j, int n, ByteBuffer3 p)
		{
			p.AppendText(BufferHelper.BytesToString(BufferHelper.Encode(8, j, 0, n, true)));
		}
		public static void AppendEncodedBytes(byte[] j, int n, string p, ByteBuffer3 q)
		{
			q.Append(BufferHelper.PemEncode(j, p));
		}
		public static void AppendHashOfString(string j, string n, ByteBuffer3 p)
		{
			p.Append(BufferHelper.Y(BufferHelper.GetBytes(j), n));
		}
		public static bool IsAlphanumeric(char j)
		{
			bool result;
			// Only ASCII letters and digits count; accented letters, underscores and other Unicode
			// characters return false.
			if ((j >= 'a' && j <= 'z') || (j >= 'A' && j <= 'Z'))
			{
				result = true;
			}
			else
			{
				if (j >= '0' && j <= '9')
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}
		public static void AppendEncodedString(string j, ByteBuffer3 n)
		{
			// When MeasureStringLength gives an odd value, nothing is appended and no error is
			// raised.
			if (ValueHelper.MeasureStringLength<string>(j, 663, 642) % 2 == 0)
			{
				n.Append(BufferHelper.Decode(8, BufferHelper.GetBytes(j)));
			}
		}
		public static bool IsHexString(string j)
		{
			bool result;
			// An odd count fails at once. Otherwise every character must be 0–9, a–f or A–F, so
			// "0aF9" passes and "0g" returns false at the g.
			if (ValueHelper.MeasureStringLength<string>(j, 848, 837) % 2 == 0)
			{
				int length = ValueHelper.MeasureStringLength<string>(j, 1019, 1006);
				int num = 0;
				while (num < length)
				{
					char c = ColumnVisitor.ReadCharAt<string>(j, num, 'ϝ', 'β');
					bool flag = c < 'a' || c > 'f';
					bool flag2;
					if (flag)
					{
						flag = (c < 'A' || c > 'F');
						if (flag)
						{
							flag2 = (c >= '0' && c <= '9');
						}
						else
						{
							flag2 = true;
						}
					}
					else
					{
						flag2 = true;
					}
					bool flag3 = !flag2;
					if (flag3)
					{
						return false;
					}
					num++;
				}
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public static bool IsPemEncoded(string j)
		{
			ByteBuffer3 xbT = new ByteBuffer3();
			xbT.SetText(j);
			xbT.Trim();
			xbT.ToUpper();
			bool result;
			if (xbT.StartsWith("-----BEGIN"))
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		public static AsymmetricAlgorithm LoadKeyFromPem(string j)
		{
			object result;
			try
			{
				result = CryptoHelper.CreateAsymmetricAlgorithm(j);
			}
			catch (CryptographicException ex)
			{
				// Any CryptographicException from creating the key becomes OpmlException 101,
				// carrying the original exception's message.
				throw new OpmlException(101, OperationDispatcher.GetExceptionMessage<Exception>(ex, '\u0092', 189));
			}
			// The as-cast gives null, rather than throwing, when the created object is not an
			// AsymmetricAlgorithm.
			return result as AsymmetricAlgorithm;
		}
		public static void AppendBytes(byte[] j, int n, int p, ByteBuffer3 q)
		{
			q.Append(BufferHelper.Encode(8, j, n, p, false));
		}
		public static void AppendStringBytes(string j, ByteBuffer3 n)
		{
			byte[] array = BufferHelper.GetBytes(j);
			SignatureCryptoHelper.EncodeWithCipher(array, 0, array.Length, n);
		}
		public static void EncodeWithCipher(byte[] j, int n, int p, ByteBuffer3 q)
		{
			// The codec takes the range of j given by n and p as its input, runs Decode with state
			// 14, and whatever output bytes it holds are appended to q.
			TextCodec2 codec = new TextCodec2(null, new object());
			codec.SetBase64LineBreak(false);
			codec.SetMimeMode(false);
			codec.SetInputBytesRange(j, n, p);
			codec.SetProgressState(14);
			try
			{
				codec.Decode();
			}
			catch (OpmlException)
			{
			}
			q.Append(codec.GetOutputBytes());
		}
		public static void DecodeStringToBuffer(string j, ByteBuffer3 n)
		{
			byte[] array = BufferHelper.GetBytes(j);
			SignatureCryptoHelper.DecodeWithCipher(array, 0, array.Length, n);
		}
		public static void DecodeWithCipher(byte[] j, int n, int p, ByteBuffer3 q)
		{
			// Does the same as EncodeWithCipher with the roles swapped: the bytes go in as the
			// output range, Encode runs with state 14, and the input bytes are appended to q.
			TextCodec2 codec = new TextCodec2(null, new object());
			codec.SetOutputBytesRange(j, n, p);
			codec.SetProgressState(14);
			try
			{
				codec.Encode();
			}
			catch (OpmlException)
			{
			}
			q.Append(codec.GetInputBytes());
		}
		/// <summary>
		/// Maps 1 to codec state 1 and 2 to state 8; any other value gives -1, which EncodeBuffer
		/// and DecodeBuffer turn into ErrorUnsupportedEncoding.
		/// </summary>
		private static int MapEncodingFormat(int j)
		{
			int result;
			bool flag = j == 1;
			if (flag)
			{
				result = 1;
			}
			else
			{
				bool flag2 = j == 2;
				if (flag2)
				{
					result = 8;
				}
				else
				{
					result = -1;
				}
			}
			return result;
		}
		public static void EncodeBuffer(ByteBuffer4 j, int n, ByteBuffer4 p)
		{
			// Format 0 copies j to p unchanged. Formats 1 and 2 run the codec, with 2 becoming
			// state 8. Any other value throws 500 before a codec is built.
			bool flag = n == 0;
			if (flag)
			{
				p.SetBytes(j.GetBytes(), j.GetLength());
			}
			else
			{
				int num = SignatureCryptoHelper.MapEncodingFormat(n);
				flag = (num == -1);
				if (flag)
				{
					throw new OpmlException(ErrorUnsupportedEncoding, "Unsupported encoding format.");
				}
				TextCodec2 codec = new TextCodec2(null, new object());
				codec.SetOutputBytesRange(j.GetBytes(), 0, j.GetLength());
				codec.SetProgressState(num);
				codec.Encode();
				p.SetBytes(codec.GetInputBytes());
			}
		}
		public static void DecodeBuffer(ByteBuffer4 j, int n, ByteBuffer4 p)
		{
			// Uses the same format rules as EncodeBuffer, but here the bytes enter as codec input,
			// Decode runs, and the output bytes go to p.
			bool flag = n == 0;
			if (flag)
			{
				p.SetBytes(j.GetBytes(), j.GetLength());
			}
			else
			{
				int num = SignatureCryptoHelper.MapEncodingFormat(n);
				flag = (num == -1);
				if (flag)
				{
					throw new OpmlException(ErrorUnsupportedEncoding, "Unsupported encoding format.");
				}
				TextCodec2 codec = new TextCodec2(null, new object());
				codec.SetInputBytesRange(j.GetBytes(), 0, j.GetLength());
				codec.SetProgressState(num);
				codec.Decode();
				p.SetBytes(codec.GetOutputBytes());
			}
		}
		public static long GetStringLength(string j)
		{
			return new FileNode(j).Size;
		}
	}
}
