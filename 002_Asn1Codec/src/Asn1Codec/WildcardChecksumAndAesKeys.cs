/*
 * Provides a wildcard matcher, an Adler-32 checksum and AES key handling. The matcher walks text
 * and pattern with two indexes and recurses only on '*'. AesKeyStrength2 turns a strength level
 * into key and salt lengths. EncryptionKeys uses those lengths to size a salt and to split one
 * derived block into an encryption key, an HMAC key and a two-byte verifier.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Asn1Codec
{
	/// <summary>
	/// Matches text against wildcard patterns.
	/// </summary>
	internal sealed class WildcardMatcher3
	{
		public static bool MatchPattern(string c, string d)
		{
			return MatchCharsFrom(c.ToCharArray(), 0, d.ToCharArray(), 0);
		}

		public static bool MatchPatternFlag(string c, string d, bool e)
		{
			return MatchCharsAt(c.ToCharArray(), 0, d.ToCharArray(), 0, e);
		}

		public static bool MatchChars(char[] c, char[] d)
		{
			return MatchCharsFrom(c, 0, d, 0);
		}

		public static bool MatchCharsFrom(char[] c, int d, char[] e, int f)
		{
			return MatchCharsAt(c, d, e, f, false);
		}

		/// <summary>
		/// c is the text and e the pattern, read from d and f; j compares through Char.ToUpper. '*'
		/// matches any run, '?' one character, '[...]' one listed character or range, and '\\'
		/// makes the next pattern character literal. An empty rest of pattern matches only an empty
		/// rest of text.
		/// </summary>
		public static bool MatchCharsAt(char[] c, int d, char[] e, int f, bool j)
		{
			char k;
			char l;
			char n;
			while (true)
			{
				if (e.Length == f)
				{
					return c.Length == d;
				}
				if (c.Length == d && e[f] != '*')
				{
					return false;
				}
				if (e[f] == '*')
				{
					// Tries the rest of the pattern at each later text position; a trailing '*'
					// matches at once.
					f++;
					if (e.Length == f)
					{
						return true;
					}
					while (true)
					{
						if (MatchCharsAt(c, d, e, f, j))
						{
							return true;
						}
						if (c.Length == d)
						{
							return false;
						}
						d++;
					}
				}
				if (e[f] == '?')
				{
					f++;
					d++;
				}
				else if (e[f] == '[')
				{
					// Example: for pattern "a[0-9]*" against "a5x", '5' fails against '0', then
					// the '-' forms the range 0 to 9, which holds 5. f skips past ']' and the
					// trailing '*' returns true. Ranges match in either order, so "[9-0]" also
					// works.
					f++;
					bool matched = false;
					while (!matched)
					{
						if (e.Length == f || e[f] == ']')
						{
							return false;
						}
						l = j ? Char.ToUpper(e[f]) : e[f];
						n = j ? Char.ToUpper(c[d]) : c[d];
						if (l == n)
						{
							matched = true;
						}
						else if (f + 1 < e.Length && e[f + 1] == '-')
						{
							if (e.Length <= f + 2)
							{
								return false;
							}
							k = j ? Char.ToUpper(e[f + 2]) : e[f + 2];
							if ((l <= n && k >= n) || (l >= n && k <= n))
							{
								matched = true;
							}
							else
							{
								f += 3;
							}
						}
						else
						{
							f++;
						}
					}
					while (e.Length != f && e[f] != ']')
					{
						f++;
					}
					// An unclosed set that matched leaves f at the end of the pattern.
					if (e.Length == f)
					{
						f--;
					}
					f++;
					d++;
				}
				else
				{
					if (e[f] == '\\')
					{
						f++;
						if (e.Length == f)
						{
							return false;
						}
					}
					l = e[f];
					n = c[d];
					if (j)
					{
						l = Char.ToUpper(l);
						n = Char.ToUpper(n);
					}
					if (l != n)
					{
						return false;
					}
					f++;
					d++;
				}
			}
		}
	}

	/// <summary>
	/// Computes an Adler-32 checksum
	/// </summary>
	internal sealed class Adler32Checksum2 : Checksum
	{
		byte[] Checksum.GetDigest() { return this.GetBytes(); }
		/// <summary>
		/// Example: updating with the single byte 97 gives LowSum 98 and HighSum 98, so GetValue is
		/// 98*65536+98 and GetBytes is 00 62 00 62.
		/// </summary>
		internal int LowSum = 1;
		internal int HighSum = 0;
		internal int Modulus = 65521;

		public void Update(byte[] c, int d, int e)
		{
			for (int f = d; f < d + e; f++)
			{
				this.LowSum = (this.LowSum + (c[f]&0xff))%this.Modulus;
				HighSum = (HighSum + this.LowSum)%this.Modulus;
			}
		}

		public long GetValue()
		{
			return ((long)HighSum << 16) + LowSum;
		}

		public byte[] GetBytes()
		{
			long c = GetValue();
			byte[] d = new byte[4];
			for (int e = 0; e < 4; ++e)
			{
				// Big-endian, so the first two bytes come from HighSum.
				d[e] = (byte)((c >> (24-8*e)) & 0xff);
			}
			return d;
		}
	}

	/// <summary>
	/// Maps an AES encryption strength level to its key lengths.
	/// </summary>
	internal sealed partial class AesKeyStrength2
	{
		int halfKeyLength;
		ProviderLimits.ValueHolder keyLength = new ProviderLimits.ValueHolder();

		public int GetKeyLength()
		{
			return keyLength.Value;
		}

		public int GetHalfKeyLength()
		{
			return halfKeyLength;
		}

		/// <summary>
		/// Levels 1, 2 and 3 give 16, 24 and 32 bytes, with half lengths 8, 12 and 16; any other
		/// level throws IOException.
		/// </summary>
		public AesKeyStrength2(int d)
		{
			keyLength.Value = 0;
			halfKeyLength = 0;
			if (d == 3)
			{
				this.keyLength.Value = 32;
			}
			else if (d == 2)
			{
				this.keyLength.Value = 24;
			}
			else if (d == 1)
			{
				this.keyLength.Value = 16;
			}
			else
			{
				throw new IOException("Unknown level of AES encryption strength.");
			}
			halfKeyLength = keyLength.Value/2;
		}

		internal static nint GetCertificateInfo(nint d, short e, int j)
		{
			return nsoftware.Sys.Internal.Public.CertMgrLib.GetCertInfo(d);
		}
	}

	/// <summary>
	/// Derives and caches the AES keys and password verifier for a password and salt.
	/// </summary>
	internal sealed class EncryptionKeys
	{
		internal byte[] encryptionKey = null;
		internal byte[] hmacKey = null;
		internal byte[] passwordVerifier = null;
		internal int lastKeyLength = 0;
		internal byte[] salt = new byte[0];
		internal byte[] lastPassword = new byte[0];
		internal bool reuseSalt = false;

		public void SetReuseSalt(bool c)
		{
			reuseSalt = c;
		}
		public byte[] GetEncryptionKey()
		{
			return this.encryptionKey;
		}
		public byte[] GetHmacKey()
		{
			return this.hmacKey;
		}
		public byte[] GetPasswordVerifier()
		{
			return passwordVerifier;
		}
		public byte[] GetSalt()
		{
			return this.salt;
		}

		/// <summary>
		/// Derives only when password, salt or key length differ from the last call, so repeated
		/// calls with the same inputs keep the current arrays.
		/// </summary>
		public void DeriveKeys(byte[] c, byte[] d, AesKeyStrength2 e)
		{
			bool f = !PemEncodingHelper.BytesEqual(c, lastPassword) || !PemEncodingHelper.BytesEqual(d, salt) || lastKeyLength != e.GetKeyLength();
			if (f)
			{
				KeyDerivation j = new KeyDerivation(c, d, 1000);
				int k = e.GetKeyLength();
				// The block is 2k+2 bytes: offsets 0 to k-1 form the encryption key, k to 2k-1 the
				// HMAC key, and the last two the verifier; for k 32 that is 66 bytes.
				byte[] l = j.DeriveBytes(2+2*k);
				encryptionKey = new byte[k];
				hmacKey = new byte[k];
				passwordVerifier = new byte[2];
				Clock.c(l,0,encryptionKey,0,k);
				Clock.c(l,k,hmacKey,0,k);
				Clock.c(l,k*2,passwordVerifier,0,2);
				lastPassword = c;
				salt = d;
				lastKeyLength = e.GetKeyLength();
			}
		}

		/// <summary>
		/// Keeps the current salt only when reuse is on and its length equals the half key length;
		/// otherwise a new salt of that length comes from CryptoHelper3.GenerateRandomBytes.
		/// </summary>
		public void GenerateKeys(byte[] c, AesKeyStrength2 d)
		{
			object e = null;
			bool f = this.reuseSalt && this.salt.Length == d.GetHalfKeyLength();
			if(f)
			{
				e = this.salt;
			}
			else
			{
				e = CryptoHelper3.GenerateRandomBytes(d.GetHalfKeyLength());
			}
			DeriveKeys(c,e as byte[],d);
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct SubQueryHolder
		{
			internal EvdeFen.Sql.SqlSubQueryExpression Expression;
		}
	}
}
