/*
 * Configures a DES-style cipher with fixed 64-bit key, block and feedback sizes, CBC mode and no
 * padding. Encryption and decryption are handed to separate transform classes built from the
 * current mode and padding. Keys are set through SetKeyBytes, which rejects any key whose first 8
 * bytes equal a row of the WeakKeys or SemiWeakKeys tables filled by the static constructor.
 * GenerateKey passes its random keys through that same check.
 */
using System.Web;
using System.Xml.XPath;
using System.Security;
using System.Security.Cryptography;
using System.Management;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Runtime.Remoting;
using CryptoBridge = Asn1Codec.CryptoHelper3;

namespace Ciphers
{
	internal class DesAlgorithm : CipherBase
	{
		protected const int KeyByteLength = 8;

		/// <summary>
		/// Filled once by the static constructor with 4 rows of 8 bytes, and read by
		/// MatchesWeakKey.
		/// </summary>
		private static byte[][] WeakKeys;

		/// <summary>
		/// Holds 12 rows of 8 bytes, read by MatchesSemiWeakKey.
		/// </summary>
		private static byte[][] SemiWeakKeys;

		public DesAlgorithm()
		{
			LegalKeySizesValue = new KeySizes[1]
			{
				new KeySizes(64, 64, 0)
			};
			LegalBlockSizesValue = new KeySizes[1]
			{
				new KeySizes(64, 64, 0)
			};
			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 64;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			// Decryption and encryption use different transform types. Both receive ModeValue and
			// PaddingValue as they stand when the call is made.
			object icryptoTransform1 = new BlockCipherModeTransform(rgbKey, rgbIV, ModeValue, PaddingValue);
			return icryptoTransform1 as ICryptoTransform;
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			object result = new BlockCipherEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue);
			return (ICryptoTransform)result;
		}

		public override void GenerateKey()
		{
			// KeySizeValue is 64, so 64 / 8 = 8 random bytes, which SetKeyBytes then checks. If a
			// random key matches a table row, the exception is thrown instead of retrying.
			SetKeyBytes(CryptoBridge.GenerateRandomBytes(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// FeedbackSizeValue is 64, giving an 8-byte IV.
			InitVector(CryptoBridge.GenerateRandomBytes(FeedbackSizeValue / 8));
		}

		public override void SetKeyBytes(byte[] rgbKey)
		{
			// Validation runs first, so a rejected key never reaches base.SetKeyBytes.
			ValidateKey(rgbKey, 0);
			base.SetKeyBytes(rgbKey);
		}

		/// <summary>
		/// Both matchers are called at offset 0 here, whatever index is passed.
		/// </summary>
		protected static void ValidateKey(byte[] bytes, int index)
		{
			if (MatchesWeakKey(bytes, 0) || MatchesSemiWeakKey(bytes, 0))
			{
				throw new CryptographicException("Invalid key: too weak.");
			}
		}

		public static bool IsSemiWeakKey(byte[] rgbKey)
		{
			bool result = MatchesSemiWeakKey(rgbKey, 0);
			return result;
		}

		/// <summary>
		/// Compares the 8 bytes starting at index against each row. The inner loop breaks on the
		/// first differing byte, so j reaches 8 only on a full match. The key must hold at least
		/// index + 8 bytes, or the array access throws IndexOutOfRangeException. Example: with
		/// index 0 and a key equal to row 3, rows 0 to 2 break early and row 3 returns true.
		/// </summary>
		public static bool MatchesSemiWeakKey(byte[] bytes, int index)
		{
			int i;
			for (i = 0; i < SemiWeakKeys.Length; i++)
			{
				int j;
				for (j = 0; j < 8; j++)
				{
					if (SemiWeakKeys[i][j] != bytes[j + index])
					{
						break;
					}
				}
				if (j == 8)
				{
					return true;
				}
			}
			return false;
		}

		public static bool IsWeakKey(byte[] rgbKey)
		{
			bool result = MatchesWeakKey(rgbKey, 0);
			return result;
		}

		/// <summary>
		/// Same comparison as MatchesSemiWeakKey, run over the 4 WeakKeys rows.
		/// </summary>
		public static bool MatchesWeakKey(byte[] bytes, int index)
		{
			int i;
			for (i = 0; i < WeakKeys.Length; i++)
			{
				int j;
				for (j = 0; j < 8; j++)
				{
					if (WeakKeys[i][j] != bytes[j + index])
					{
						break;
					}
				}
				if (j == 8)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Runs before any static member is used, so both tables are set before the first match.
		/// The local n is reused to build the second table.
		/// </summary>
		static DesAlgorithm()
		{
			byte[][] n = new byte[4][];
			n[0] = new byte[8] {
				1,
				1,
				1,
				1,
				1,
				1,
				1,
				1
			};
			n[1] = new byte[8] {
				254,
				254,
				254,
				254,
				254,
				254,
				254,
				254
			};
			n[2] = new byte[8] {
				31,
				31,
				31,
				31,
				14,
				14,
				14,
				14
			};
			n[3] = new byte[8] {
				224,
				224,
				224,
				224,
				241,
				241,
				241,
				241
			};
			WeakKeys = n;
			n = new byte[12][];
			n[0] = new byte[8] {
				1,
				254,
				1,
				254,
				1,
				254,
				1,
				254
			};
			n[1] = new byte[8] {
				254,
				1,
				254,
				1,
				254,
				1,
				254,
				1
			};
			n[2] = new byte[8] {
				31,
				224,
				31,
				224,
				14,
				241,
				14,
				241
			};
			n[3] = new byte[8] {
				224,
				31,
				224,
				31,
				241,
				14,
				241,
				14
			};
			n[4] = new byte[8] {
				1,
				224,
				1,
				224,
				1,
				241,
				1,
				241
			};
			n[5] = new byte[8] {
				224,
				1,
				224,
				1,
				241,
				1,
				241,
				1
			};
			n[6] = new byte[8] {
				31,
				254,
				31,
				254,
				14,
				254,
				14,
				254
			};
			n[7] = new byte[8] {
				254,
				31,
				254,
				31,
				254,
				14,
				254,
				14
			};
			n[8] = new byte[8] {
				1,
				31,
				1,
				31,
				1,
				14,
				1,
				14
			};
			n[9] = new byte[8] {
				31,
				1,
				31,
				1,
				14,
				1,
				14,
				1
			};
			n[10] = new byte[8] {
				224,
				254,
				224,
				254,
				241,
				254,
				241,
				254
			};
			n[11] = new byte[8] {
				254,
				224,
				254,
				224,
				254,
				241,
				254,
				241
			};
			SemiWeakKeys = n;
		}
	}
}
