/*
 * An RSA provider built on System.Security.Cryptography.RSA that runs the raw key operations on
 * Asn1Codec.BigNumber values and wraps them in PKCS#1 v1.5 and OAEP encryption padding and in
 * PKCS#1 v1.5 and PSS signature encodings. Key material lives in exponent, primeP, inverseQ and
 * keyData, and only ImportParameters, the two key generators and dz write it. Every encrypt,
 * decrypt, sign and verify path first requires keyData.T. Encryption and verification end in
 * PublicKeyOperation, while decryption and signing go through PrivateKeyOperation. A hash is given
 * either as a name or as a HashAlgorithm object; GetHashAlgorithm resolves it to an object, and
 * the GetDigestInfo overloads map it to a prefix.
 */
using System;
using System.Web;
using System.Data.SqlClient;
namespace kwo170n
{
	/// <summary>
	/// The constructor allows 384 to 4096 bits in steps of 8 and sets a default of 1024. The two
	/// key generators read KeySizeValue, and ImportParameters overwrites it with the imported
	/// modulus's bit length.
	/// </summary>
	internal sealed class REL : System.Security.Cryptography.RSA
	{
		/// <summary>
		/// The five empty-label arrays are filled in the static constructor. L and b pick one of
		/// them by hash length (20, 28, 32, 48 or 64 bytes) when the label is null or empty. Any
		/// other length falls back to emptySha1Hash.
		/// </summary>
		private static byte[] emptySha1Hash;

		private static byte[] emptySha224Hash;

		private static byte[] emptySha256Hash;

		private static byte[] emptySha384Hash;

		private static byte[] emptySha512Hash;

		/// <summary>
		/// SignPkcs1 writes these prefixes in front of the hash and VerifyPkcs1 compares against
		/// them. Both methods read a prefix's last byte as the required hash length, so each array
		/// must end with its own hash size.
		/// </summary>
		private static byte[] md2DigestInfo;

		private static byte[] md5DigestInfo;

		private static byte[] sha1DigestInfo;

		private static byte[] sha256DigestInfo;

		private static byte[] sha384DigestInfo;

		private static byte[] sha512DigestInfo;

		private static byte[] sha224DigestInfo;

		private static byte[] ripemd160DigestInfo;

		/// <summary>
		/// SignPkcs1 and VerifyPkcs1 test this array by reference, not by content. When this exact
		/// instance is passed, no prefix bytes are written or compared, and its single byte serves
		/// only as the required hash length.
		/// </summary>
		private static byte[] md5Sha1Marker;

		/// <summary>
		/// This prefix is empty, so SignPkcs1 skips its hash-size check and writes the hash
		/// directly after the zero separator.
		/// </summary>
		private static byte[] noDigestInfo;

		/// <summary>
		/// This one message is shared by every padding failure in the v1.5 decryption path i, so
		/// callers cannot tell which check failed.
		/// </summary>
		private static string invalidCipherTextMessage;

		/// <summary>
		/// ImportParameters sets this from Exponent and the generators set it to 65537. It stays
		/// null after an import that carries only D, and in that case PublicKeyOperation throws.
		/// </summary>
		private Asn1Codec.BigNumber exponent;

		private Asn1Codec.BigNumber primeP;

		/// <summary>
		/// This is taken from InverseQ on import, or derived from Q and P when InverseQ is absent.
		/// The CRT branch of PrivateKeyOperation needs it.
		/// </summary>
		private Asn1Codec.BigNumber inverseQ;

		/// <summary>
		/// When this is true, ImportParameters checks the modulus bit length against
		/// LegalKeySizesValue.
		/// </summary>
		private bool checkKeySize;

		/// <summary>
		/// ImportParameters and ExportParameters map Modulus to keyData.T, D to B, Q to x, DP to L
		/// and DQ to d. A null keyData.T means the instance holds no key.
		/// </summary>
		private nXT.acp keyData;

		/// <summary>
		/// The hash's runtime type is tested in a fixed order and the first match wins. A type
		/// outside the list throws "Unsupported hash.".
		/// </summary>
		private static byte[] GetDigestInfo(System.Security.Cryptography.HashAlgorithm hash)
		{
			byte[] digestInfo;
			if ((object) hash is RnT)
			{
				digestInfo = md5DigestInfo;
			}
			else
			{
				if ((object) hash is RnH)
				{
					digestInfo = md2DigestInfo;
				}
				else
				{
					if ((object) hash is REH)
					{
						digestInfo = sha1DigestInfo;
					}
					else
					{
						if ((object) hash is RET)
						{
							digestInfo = sha224DigestInfo;
						}
						else
						{
							if ((object) hash is REp)
							{
								digestInfo = sha256DigestInfo;
							}
							else
							{
								if ((object) hash is REw)
								{
									digestInfo = sha384DigestInfo;
								}
								else
								{
									if ((object) hash is REj)
									{
										digestInfo = sha512DigestInfo;
									}
									else
									{
										if ((object) hash is Rnj)
										{
											digestInfo = md5Sha1Marker;
										}
										else
										{
											if ((object) hash is REv)
											{
												digestInfo = ripemd160DigestInfo;
											}
											else
											{
												throw new System.Security.Cryptography.CryptographicException("Unsupported hash.");
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return digestInfo;
		}
		private static byte[] GetDigestInfo(string hashName)
		{
			byte[] digestInfo;
			// The name is transformed by ResultColumn.F before any comparison, and only when it is
			// not null.
			if (hashName != null)
			{
				hashName = ResultColumn.F<string>(hashName, 627, (char) 590);
			}
			// A null name selects the same prefix as "SHA1".
			if (hashName == null || StringEqualsProxy.Q<string, string>(hashName, "SHA1", 373, 335))
			{
				digestInfo = sha1DigestInfo;
			}
			else
			{
				if (StringEqualsProxy.Q<string, string>(hashName, "MD5", 79, 117))
				{
					digestInfo = md5DigestInfo;
				}
				else
				{
					if (StringEqualsProxy.Q<string, string>(hashName, "MD2", 315, 257))
					{
						digestInfo = md2DigestInfo;
					}
					else
					{
						if (StringEqualsProxy.Q<string, string>(hashName, "SHA256", 549, 543))
						{
							digestInfo = sha256DigestInfo;
						}
						else
						{
							if (StringEqualsProxy.Q<string, string>(hashName, "SHA384", 527, 565))
							{
								digestInfo = sha384DigestInfo;
							}
							else
							{
								if (StringEqualsProxy.Q<string, string>(hashName, "SHA512", 951, 909))
								{
									digestInfo = sha512DigestInfo;
								}
								else
								{
									if (StringEqualsProxy.Q<string, string>(hashName, "SHA224", 579, 633))
									{
										digestInfo = sha224DigestInfo;
									}
									else
									{
										// Both spellings of the name select the same prefix.
										if (StringEqualsProxy.Q<string, string>(hashName, "RIPEMD160", 27, 33) || StringEqualsProxy.Q<string, string>(hashName, "RIPEMD-160", 726, 748))
										{
											digestInfo = ripemd160DigestInfo;
										}
										else
										{
											// This comparison alone uses string.Equals directly
											// instead of StringEqualsProxy.Q.
											if (hashName.Equals("MD5SHA1"))
											{
												digestInfo = md5Sha1Marker;
											}
											else
											{
												throw new System.Security.Cryptography.CryptographicException("Unsupported hash.");
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return digestInfo;
		}
		/// <summary>
		/// A string is handed to EZd.yW and the result is cast. A HashAlgorithm is returned as it
		/// is. Null throws ArgumentNullException, and any other type throws ArgumentException.
		/// </summary>
		private static System.Security.Cryptography.HashAlgorithm GetHashAlgorithm(object halg)
		{
			System.Security.Cryptography.HashAlgorithm hash;
			if (halg == null)
			{
				throw new System.ArgumentNullException("halg");
			}
			if (halg is string)
			{
				hash = (System.Security.Cryptography.HashAlgorithm) EZd.yW((string) halg);
			}
			else
			{
				if (halg is System.Security.Cryptography.HashAlgorithm)
				{
					hash = (System.Security.Cryptography.HashAlgorithm) halg;
				}
				else
				{
					throw new System.ArgumentException("RSA requires a hash.");
				}
			}
			return hash;
		}
		/// <summary>
		/// The parameterless constructor turns off the key-size check in ImportParameters.
		/// </summary>
		public REL() : this(false)
		{
		}
		public REL(bool checkKeySize)
		{
			// All key fields start out null. Because of this, the first ExportParameters call
			// generates a key.
			keyData.T = null;
			exponent = null;
			keyData.B = null;
			primeP = null;
			keyData.x = null;
			inverseQ = null;
			keyData.L = null;
			keyData.d = null;
			this.checkKeySize = checkKeySize;
			System.Security.Cryptography.KeySizes[] legalKeySizes = new System.Security.Cryptography.KeySizes[1];
			legalKeySizes[0] = new System.Security.Cryptography.KeySizes(384, 4096, 8);
			this.LegalKeySizesValue = legalKeySizes;
			KeySizeValue = 1024;
		}
		/// <summary>
		/// This method needs both the modulus and the public exponent. The input is read with sign
		/// argument 1. The output is left-padded with zeros to KeySizeValue / 8 bytes; for example,
		/// a 127-byte result from a 1024-bit key gets one zero byte prepended.
		/// </summary>
		private byte[] PublicKeyOperation(byte[] data)
		{
			if (keyData.T == null || exponent == null)
			{
				throw new System.Security.Cryptography.CryptographicException("RSA parameters not set (public key data missing).");
			}
			Asn1Codec.BigNumber value = new Asn1Codec.BigNumber(1, data);
			byte[] result = EZd.yI(value.C(exponent, keyData.T));
			if (result.Length < KeySizeValue / 8)
			{
				byte[] padded = new byte[KeySizeValue / 8];
				HashtableProxy.r(result, 0, padded, padded.Length - result.Length, result.Length);
				result = padded;
			}
			return result;
		}
		private byte[] PrivateKeyOperation(byte[] data)
		{
			// Either D with the modulus, or P, Q and InverseQ, must be present. Otherwise the
			// method throws before any arithmetic.
			if (!(keyData.B != null && keyData.T != null || primeP != null && keyData.x != null && inverseQ != null))
			{
				throw new System.Security.Cryptography.CryptographicException("RSA parameters not set (private key data missing).");
			}
			Asn1Codec.BigNumber value = new Asn1Codec.BigNumber(1, data);
			byte[] result = null;
			// The CRT branch runs only when DP, DQ, P, Q and InverseQ are all set. Otherwise the
			// method falls back to D and the modulus.
			if (keyData.L != null && keyData.d != null && primeP != null && keyData.x != null && inverseQ != null)
			{
				Asn1Codec.BigNumber m1 = value.C(keyData.L, primeP);
				Asn1Codec.BigNumber m2 = value.C(keyData.d, keyData.x);
				Asn1Codec.BigNumber difference = m1.L(m2);
				Asn1Codec.BigNumber h = difference.P(inverseQ).u(primeP);
				Asn1Codec.BigNumber product = keyData.x.P(h);
				Asn1Codec.BigNumber sum = m2.T(product);
				result = sum.ys();
			}
			else
			{
				if (keyData.B != null && keyData.T != null)
				{
					result = value.C(keyData.B, keyData.T).ys();
				}
				else
				{
					throw new System.Security.Cryptography.CryptographicException("RSA parameters not set (private key data missing).");
				}
			}
			// One leading zero byte is dropped, so the output can be shorter than the key. Callers
			// right-align it again, either with PadLeft or with an offset copy.
			if (result[0] == 0)
			{
				byte[] trimmed = new byte[result.Length - 1];
				nFj.x<System.Array, System.Array>(result, 1, trimmed, 0, trimmed.Length, 633, 553);
				result = trimmed;
			}
			return result;
		}

		/// <summary>
		/// OAEP
		/// </summary>
		/// <param name="rgb">input data.</param> 
		/// <param name="label">label data.</param> 
		/// <param name="halg">hashAlgorithm object.</param> 
		/// <param name="mgf1HashAlg">mgf1 hash algorithm name.</param> 
		/// <returns></returns>
		internal byte[] L(byte[] rgb, byte[] label, object halg, string mgf1HashAlg)
		{
			// This method decrypts and removes OAEP padding. With halg null, the hash length is 20
			// bytes and a non-empty label is hashed with SHA1.
			if (rgb == null)
			{
				throw new System.ArgumentNullException("rgb");
			}
			if (keyData.T == null)
			{
				throw new System.Security.Cryptography.CryptographicException("RSA parameters not set.");
			}
			int hashLength = 20;
			System.Security.Cryptography.HashAlgorithm hash = null;
			if (halg != null)
			{
				hash = GetHashAlgorithm(halg);
				hashLength = EZd.yF(hash) / 8;
			}
			// The key length is the modulus bit length rounded up to whole bytes; for example,
			// 1023 bits gives 128.
			int keyLength = (keyData.T.yk() + 7) / 8;
			// The encoding needs two hashes plus two bytes. With a 20-byte hash, the key must be
			// at least 42 bytes.
			if (keyLength < 2 * hashLength + 2)
			{
				throw new System.Security.Cryptography.CryptographicException("RSA key too short.");
			}
			byte[] decrypted = PrivateKeyOperation(rgb);
			if (decrypted.Length > keyLength)
			{
				throw new System.Security.Cryptography.CryptographicException("Invalid cipher text length.");
			}
			byte[] encoded = new byte[keyLength];
			// The right-aligned copy restores any leading zeros that PrivateKeyOperation removed,
			// so the byte offsets below stay fixed.
			nFj.x<System.Array, System.Array>(decrypted, 0, encoded, keyLength - decrypted.Length, decrypted.Length, 159, 207);
			RnO mgf = new RnO();
			// The MGF1 hash name is applied only when TextByteUtil.ca returns false. Any exception
			// from S is swallowed, which leaves mgf as it was constructed.
			if (!TextByteUtil.ca(mgf1HashAlg))
			{
				try
				{
					mgf.S(mgf1HashAlg);
				}
				catch (System.Exception)
				{
				}
			}
			// The layout is encoded[0], then the masked seed at 1..hashLength, then the masked DB
			// in the rest. For a 128-byte key with a 20-byte hash, that means seed bytes 1–20 and
			// a DB of 107 bytes.
			byte[] maskedDb = new byte[keyLength - hashLength - 1];
			nFj.x<System.Array, System.Array>(encoded, hashLength + 1, maskedDb, 0, keyLength - hashLength - 1, 238, 190);
			byte[] seedMask = mgf.Yx(maskedDb, hashLength);
			byte[] seed = new byte[hashLength];
			int index;
			for (index = 0; index < hashLength; index++)
			{
				seed[index] = (byte) (encoded[index + 1] ^ seedMask[index]);
			}
			// The seed is unmasked first, because the DB mask is derived from the recovered seed;
			// this reverses the order used in b.
			byte[] dbMask = mgf.Yx(seed, maskedDb.Length);
			for (index = 0; index < maskedDb.Length; index++)
			{
				maskedDb[index] ^= dbMask[index];
			}
			// The first byte, the label hash and the separator are all ORed into check, so every
			// test runs before a single decision is made.
			int check = encoded[0];
			byte[] labelHash = null;
			if (label == null || label.Length == 0)
			{
				if (hashLength == 20)
				{
					labelHash = emptySha1Hash;
				}
				else
				{
					if (hashLength == 28)
					{
						labelHash = emptySha224Hash;
					}
					else
					{
						if (hashLength == 32)
						{
							labelHash = emptySha256Hash;
						}
						else
						{
							if (hashLength == 48)
							{
								labelHash = emptySha384Hash;
							}
							else
							{
								if (hashLength == 64)
								{
									labelHash = emptySha512Hash;
								}
								else
								{
									labelHash = emptySha1Hash;
								}
							}
						}
					}
				}
			}
			else
			{
				if (hash != null)
				{
					labelHash = ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(hash, label, 404, 386);
				}
				else
				{
					labelHash = System.Security.Cryptography.SHA1.Create().ComputeHash(label);
				}
			}
			for (index = 0; index < hashLength; index++)
			{
				check |= maskedDb[index] ^ labelHash[index];
			}
			// This loop skips the zero padding after the label hash. Its bound is maskedDb.Length
			// - 1, so index always stays inside the array.
			for (index = hashLength; index < keyLength - hashLength - 2 && maskedDb[index] == 0; index++)
			{
			}
			// The first non-zero byte after the padding must be 1.
			check |= maskedDb[index] ^ 1;
			if (check != 0)
			{
				throw new System.Security.Cryptography.CryptographicException("Invalid cipher text length.");
			}
			// The message starts after the 1 byte. It is empty when that byte is the last one.
			index++;
			byte[] result = new byte[maskedDb.Length - index];
			System.Array.Copy(maskedDb, index, result, 0, maskedDb.Length - index);
			return result;
		}
		/// <summary>
		/// PKCS#1 v1.5 type1 and type2 padding
		/// </summary>
		/// <param name="rgb">input ciphertext</param> 
		/// <returns></returns>
		internal byte[] i(byte[] rgb)
		{
			if (rgb == null)
			{
				throw new System.ArgumentNullException("rgb");
			}
			if (keyData.T == null)
			{
				throw new System.Security.Cryptography.CryptographicException("RSA parameters not set.");
			}
			int keyLength = (keyData.T.yk() + 7) / 8;
			if (keyLength < 11)
			{
				throw new System.Security.Cryptography.CryptographicException("RSA key too short to decrypt message.");
			}
			byte[] decrypted = PrivateKeyOperation(rgb);
			if (decrypted.Length > keyLength)
			{
				throw new System.Security.Cryptography.CryptographicException("Invalid cipher text length.");
			}
			// The leading zero was already trimmed by PrivateKeyOperation, so the byte tested here
			// is the block-type byte. Any value above 2 is rejected.
			if ((decrypted[0] & 255) > 2)
			{
				throw new System.Security.Cryptography.CryptographicException(invalidCipherTextMessage);
			}
			int index;
			// This loop scans from index 1 for the first zero byte, which separates the padding
			// from the message.
			for (index = 1; index < decrypted.Length && decrypted[index] != 0; index++)
			{
			}
			// A separator before index 9 means fewer than 8 padding bytes. For example, a
			// separator at index 9 leaves exactly 8 padding bytes, at 1..8.
			if (index < 9)
			{
				throw new System.Security.Cryptography.CryptographicException(invalidCipherTextMessage);
			}
			// A block with no zero separator is rejected.
			if (index == decrypted.Length)
			{
				throw new System.Security.Cryptography.CryptographicException(invalidCipherTextMessage);
			}
			byte[] result = new byte[decrypted.Length - index - 1];
			nFj.x<System.Array, System.Array>(decrypted, index + 1, result, 0, result.Length, 673, 753);
			return result;
		}
		/// <summary>
		/// This calls m with no label, halg or MGF1 name, so the OAEP path uses the 20-byte default
		/// described in L.
		/// </summary>
		public byte[] g(byte[] rgb, bool fOAEP)
		{
			byte[] result = m(rgb, fOAEP, (byte[]) null, (object) null, (string) null);
			return result;
		}
		public byte[] m(byte[] rgb, bool fOAEP, byte[] label, object halg, string mgf1HashAlg)
		{
			byte[] result;
			if (fOAEP)
			{
				result = this.L(rgb, label, halg, mgf1HashAlg);
			}
			else
			{
				result = this.i(rgb);
			}
			return result;
		}
		/// <summary>
		/// This override always takes the v1.5 path.
		/// </summary>
		public override byte[] DecryptValue(byte[] rgb)
		{
			byte[] result = this.i(rgb);
			return result;
		}
		/// <summary>
		/// OAEP
		/// </summary>
		/// <param name="rgb">input data.</param> 
		/// <param name="padding">padding string data.</param> 
		/// <param name="rng">random number generator.</param> 
		/// <param name="label">label data.</param> 
		/// <param name="halg">hashAlgorithm object.</param> 
		/// <param name="mgf1HashAlg">mgf1 hash algorithm name.</param> 
		/// <returns></returns>
		internal byte[] b(byte[] rgb, byte[] padding, System.Security.Cryptography.RandomNumberGenerator rng, byte[] label, object halg, string mgf1HashAlg)
		{
			if (rgb == null)
			{
				throw new System.ArgumentNullException("rgb");
			}
			if (keyData.T == null)
			{
				throw new System.Security.Cryptography.CryptographicException("RSA parameters not set.");
			}
			int hashLength = 20;
			System.Security.Cryptography.HashAlgorithm hash = null;
			if (halg != null)
			{
				hash = GetHashAlgorithm(halg);
				hashLength = EZd.yF(hash) / 8;
			}
			int keyLength = (keyData.T.yk() + 7) / 8;
			// The maximum message length is keyLength - 2 * hashLength - 2; for example, 86 bytes
			// for a 128-byte key with a 20-byte hash.
			if (rgb.Length > keyLength - 2 * hashLength - 2)
			{
				throw new System.Security.Cryptography.CryptographicException("Message too long.");
			}
			// DB is built as the label hash, then the padding area, then a 1 byte, then the
			// message. Its length is keyLength - hashLength - 1.
			byte[] db = new byte[keyLength - hashLength - 1];
			byte[] labelHash = null;
			if (label == null || label.Length == 0)
			{
				if (hashLength == 20)
				{
					labelHash = emptySha1Hash;
				}
				else
				{
					if (hashLength == 28)
					{
						labelHash = emptySha224Hash;
					}
					else
					{
						if (hashLength == 32)
						{
							labelHash = emptySha256Hash;
						}
						else
						{
							if (hashLength == 48)
							{
								labelHash = emptySha384Hash;
							}
							else
							{
								if (hashLength == 64)
								{
									labelHash = emptySha512Hash;
								}
								else
								{
									labelHash = emptySha1Hash;
								}
							}
						}
					}
				}
			}
			else
			{
				if (hash != null)
				{
					labelHash = ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(hash, label, 965, 979);
				}
				else
				{
					labelHash = System.Security.Cryptography.SHA1.Create().ComputeHash(label);
				}
			}
			int position = 0;
			nFj.x<System.Array, System.Array>(labelHash, 0, db, position, labelHash.Length, 518, 598);
			position += hashLength;
			// The padding area is zero unless padding is given. If padding is given, it is copied
			// in and cut at paddingLength, and a shorter array leaves the remaining bytes zero.
			int paddingLength = keyLength - rgb.Length - 2 * hashLength - 2;
			if (paddingLength > 0 && padding != null)
			{
				if (padding.Length <= paddingLength)
				{
					nFj.x<System.Array, System.Array>(padding, 0, db, position, padding.Length, 328, 280);
				}
				else
				{
					nFj.x<System.Array, System.Array>(padding, 0, db, position, paddingLength, 68, 20);
				}
			}
			position += paddingLength;
			db[position++] = 1;
			nFj.x<System.Array, System.Array>(rgb, 0, db, position, rgb.Length, 865, 817);
			RnO mgf = new RnO();
			if (!TextByteUtil.ca(mgf1HashAlg))
			{
				try
				{
					mgf.S(mgf1HashAlg);
				}
				catch (System.Exception)
				{
				}
			}
			// The seed has hashLength bytes and is taken from rng through EZd.yq.
			byte[] seed = EZd.yq(rng, hashLength);
			// DB is masked from the seed first, and then the seed is masked from the masked DB. L
			// undoes these steps in reverse order.
			byte[] dbMask = mgf.Yx(seed, db.Length);
			int index;
			for (index = 0; index < db.Length; index++)
			{
				db[index] ^= dbMask[index];
			}
			byte[] seedMask = mgf.Yx(db, hashLength);
			for (index = 0; index < hashLength; index++)
			{
				seed[index] ^= seedMask[index];
			}
			// encoded[0] stays zero, which keeps the value below 2^(8·(keyLength−1)) and therefore
			// below the modulus.
			byte[] encoded = new byte[keyLength];
			nFj.x<System.Array, System.Array>(seed, 0, encoded, 1, hashLength, 740, 692);
			System.Array.Copy(db, 0, encoded, hashLength + 1, db.Length);
			byte[] result = PublicKeyOperation(encoded);
			return result;
		}
		/// <summary>
		/// PKCS#1 v1.5 type1 and type2 padding
		/// </summary>
		/// <param name="rgb">input plaintext</param> 
		/// <param name="rng">rng only type2</param> 
		/// <returns></returns>
		internal byte[] m(byte[] rgb, System.Security.Cryptography.RandomNumberGenerator rng)
		{
			if (rgb == null)
			{
				throw new System.ArgumentNullException("rgb");
			}
			if (keyData.T == null)
			{
				throw new System.Security.Cryptography.CryptographicException("RSA parameters not set.");
			}
			int keyLength = (keyData.T.yk() + 7) / 8;
			if (rgb.Length > keyLength - 11)
			{
				throw new System.Security.Cryptography.CryptographicException("Message too long.");
			}
			byte[] encoded = new byte[keyLength];
			encoded[1] = 2;
			// EZd.y fills indices 2 up to keyLength - rgb.Length - 2. For a 128-byte key and a
			// 10-byte message, that is indices 2–116, with the separator at 117 and the message at
			// 118–127.
			EZd.y(encoded, 2, keyLength - rgb.Length - 3);
			// Zero filler bytes become 1, so the first zero that i finds is always the separator.
			for (int index = 2; index < keyLength - rgb.Length - 1; index++)
			{
				if (encoded[index] == 0)
				{
					encoded[index] = 1;
				}
			}
			nFj.x<System.Array, System.Array>(rgb, 0, encoded, keyLength - rgb.Length, rgb.Length, 659, 707);
			byte[] result = PublicKeyOperation(encoded);
			return result;
		}
		public byte[] T(byte[] rgb, bool fOAEP)
		{
			byte[] result = N(rgb, fOAEP, (byte[]) null, (object) null, (string) null);
			return result;
		}
		/// <summary>
		/// Each call creates a new RNGCryptoServiceProvider for the encoder.
		/// </summary>
		public byte[] N(byte[] rgb, bool fOAEP, byte[] label, object halg, string mgf1HashAlg)
		{
			byte[] result;
			if (fOAEP)
			{
				result = this.b(rgb, null, new System.Security.Cryptography.RNGCryptoServiceProvider(), label, halg, mgf1HashAlg);
			}
			else
			{
				result = m(rgb, (System.Security.Cryptography.RandomNumberGenerator) new System.Security.Cryptography.RNGCryptoServiceProvider());
			}
			return result;
		}
		/// <summary>
		/// This override always uses v1.5 padding.
		/// </summary>
		public override byte[] EncryptValue(byte[] rgb)
		{
			byte[] result = m(rgb, (System.Security.Cryptography.RandomNumberGenerator) new System.Security.Cryptography.RNGCryptoServiceProvider());
			return result;
		}
		/// <summary>
		/// When no key is set and skipKeyGeneration is false, a key is first created with the
		/// bounded-prime generator. The export itself is done by Rnj.e.
		/// </summary>
		public System.Security.Cryptography.RSAParameters H(bool includePrivateParameters, bool skipKeyGeneration)
		{
			if (keyData.T == null && !skipKeyGeneration)
			{
				GenerateKeyPairWithBoundedPrime();
			}
			System.Security.Cryptography.RSAParameters parameters = Rnj.e<System.Security.Cryptography.RSA>(this, includePrivateParameters, 481, 'Ǔ');
			return parameters;
		}
		public override System.Security.Cryptography.RSAParameters ExportParameters(bool includePrivateParameters)
		{
			// Unlike H, this method generates a missing key with GenerateKeyPair.
			if (keyData.T == null)
			{
				GenerateKeyPair();
			}
			System.Security.Cryptography.RSAParameters parameters = default(System.Security.Cryptography.RSAParameters);
			// The modulus is exported through ys, while every other value goes through EZd.yI.
			parameters.Modulus = keyData.T.ys();
			parameters.Exponent = EZd.yI(exponent);
			if (includePrivateParameters)
			{
				parameters.P = EZd.yI(primeP);
				parameters.Q = EZd.yI(keyData.x);
				parameters.DP = EZd.yI(keyData.L);
				parameters.DQ = EZd.yI(keyData.d);
				parameters.InverseQ = EZd.yI(inverseQ);
				parameters.D = EZd.yI(keyData.B);
			}
			return parameters;
		}
		/// <summary>
		/// The modulus is required. It, Exponent and D are each rejected when EwT.t matches them
		/// against BigNumber.gdh.
		/// </summary>
		public override void ImportParameters(System.Security.Cryptography.RSAParameters parameters)
		{
			Asn1Codec.BigNumber modulus = null;
			Asn1Codec.BigNumber publicExponent = null;
			Asn1Codec.BigNumber privateExponent = null;
			if (parameters.Modulus == null)
			{
				throw new System.Security.Cryptography.CryptographicException("Missing RSA parameter: Modulus.");
			}
			modulus = new Asn1Codec.BigNumber(1, parameters.Modulus);
			if (EwT.t<object, object>(modulus, Asn1Codec.BigNumber.gdh, 233, 212))
			{
				throw new System.Security.Cryptography.CryptographicException("Invalid RSA parameter: Modulus cannot be zero.");
			}
			// At least one of the two exponents must be present. An import with only D allows
			// decryption and signing, but not encryption or verification.
			if (parameters.Exponent == null && parameters.D == null)
			{
				throw new System.Security.Cryptography.CryptographicException("Missing RSA parameters: Public or Private exponent must be present.");
			}
			if (parameters.Exponent != null)
			{
				publicExponent = new Asn1Codec.BigNumber(1, parameters.Exponent);
				if (EwT.t<object, object>(publicExponent, Asn1Codec.BigNumber.gdh, 281, 292))
				{
					throw new System.Security.Cryptography.CryptographicException("Invalid RSA parameter: Exponent cannot be zero.");
				}
			}
			if (parameters.D != null)
			{
				privateExponent = new Asn1Codec.BigNumber(1, parameters.D);
				if (EwT.t<object, object>(privateExponent, Asn1Codec.BigNumber.gdh, 315, 262))
				{
					throw new System.Security.Cryptography.CryptographicException("Invalid RSA paramete: D cannot be zero.");
				}
			}
			// This check runs only when checkKeySize is true, and it hands the legal sizes to
			// EZd.ym when the modulus length fails.
			if (checkKeySize && !EZd.yW(this.LegalKeySizesValue, modulus.yk()))
			{
				EZd.ym(this.LegalKeySizesValue);
			}
			this.KeySizeValue = modulus.yk();
			this.keyData.T = modulus;
			exponent = publicExponent;
			this.keyData.B = privateExponent;
			// All CRT fields are cleared before they are repopulated, so values from a previous
			// key never mix with the new one.
			primeP = null;
			this.keyData.x = null;
			this.keyData.L = null;
			this.keyData.d = null;
			inverseQ = null;
			if (parameters.P != null && parameters.P.Length > 0)
			{
				primeP = new Asn1Codec.BigNumber(1, parameters.P);
			}
			if (parameters.Q != null && parameters.Q.Length > 0)
			{
				this.keyData.x = new Asn1Codec.BigNumber(1, parameters.Q);
			}
			// An empty array counts as absent. A missing DP is derived from D and P, a missing DQ
			// from D and Q, and a missing InverseQ from Q and P, when those inputs exist.
			if (parameters.DP != null && parameters.DP.Length > 0)
			{
				this.keyData.L = new Asn1Codec.BigNumber(1, parameters.DP);
			}
			else
			{
				if (keyData.B != null && primeP != null)
				{
					this.keyData.L = keyData.B.u(primeP.L(Asn1Codec.BigNumber.gdi));
				}
			}
			if (parameters.DQ != null && parameters.DQ.Length > 0)
			{
				this.keyData.d = new Asn1Codec.BigNumber(1, parameters.DQ);
			}
			else
			{
				if (keyData.B != null && keyData.x != null)
				{
					this.keyData.d = keyData.B.u(keyData.x.L(Asn1Codec.BigNumber.gdi));
				}
			}
			if (parameters.InverseQ != null && parameters.InverseQ.Length > 0)
			{
				inverseQ = new Asn1Codec.BigNumber(1, parameters.InverseQ);
			}
			else
			{
				if (primeP != null && keyData.x != null)
				{
					inverseQ = keyData.x.Q(primeP);
				}
			}
		}
		/// <summary>
		/// This method builds the v1.5 signature block: 0, 1, a run of 255 bytes, 0, the prefix,
		/// then the hash. It signs the block with PrivateKeyOperation.
		/// </summary>
		private byte[] SignPkcs1(byte[] rgbHash, byte[] digestInfo)
		{
			if (rgbHash == null)
			{
				throw new System.ArgumentNullException("rgbHash");
			}
			// The hash length must equal the prefix's last byte. An empty prefix skips this check.
			if (digestInfo.Length > 0 && rgbHash.Length != digestInfo[digestInfo.Length - 1])
			{
				throw new System.Security.Cryptography.CryptographicException("Hash size invalid.");
			}
			if (keyData.T == null)
			{
				throw new System.Security.Cryptography.CryptographicException("RSA parameters not set.");
			}
			int keyLength = (keyData.T.yk() + 7) / 8;
			// The key must hold the prefix, the hash and 11 bytes of framing. A prefix of p bytes
			// and a hash of h bytes need keyLength ≥ p + h + 11.
			if (keyLength < digestInfo.Length + rgbHash.Length + 11)
			{
				throw new System.Security.Cryptography.CryptographicException("RSA key too short to sign message.");
			}
			byte[] encoded = new byte[keyLength];
			encoded[1] = 1;
			if (digestInfo != md5Sha1Marker)
			{
				int digestStart = keyLength - digestInfo.Length - rgbHash.Length;
				// The 255 bytes end before digestStart - 1, which leaves a zero separator in front
				// of the prefix.
				for (int index = 2; index < digestStart - 1; index++)
				{
					encoded[index] = 255;
				}
				nFj.x<System.Array, System.Array>(digestInfo, 0, encoded, digestStart, digestInfo.Length, 752, 672);
				nFj.x<System.Array, System.Array>(rgbHash, 0, encoded, digestStart + digestInfo.Length, rgbHash.Length, 212, 132);
			}
			else
			{
				// For the marker, the 255 bytes occupy indices 2..paddingLength + 1 and index
				// paddingLength + 2 stays zero. The hash then fills the last rgbHash.Length bytes.
				int paddingLength = keyLength - rgbHash.Length - 3;
				for (int index = 2; index < paddingLength + 2; index++)
				{
					encoded[index] = 255;
				}
				nFj.x<System.Array, System.Array>(rgbHash, 0, encoded, paddingLength + 3, rgbHash.Length, 898, 978);
			}
			byte[] signature = PrivateKeyOperation(encoded);
			// Padding to keyLength puts back any leading zero that PrivateKeyOperation dropped.
			byte[] result = PadLeft(signature, keyLength);
			return result;
		}
		/// <summary>
		/// PadLeft returns the same array when it is already long enough, and it never truncates.
		/// </summary>
		private byte[] PadLeft(byte[] data, int length)
		{
			if (data.Length < length)
			{
				byte[] padded = new byte[length];
				nFj.x<System.Array, System.Array>(data, 0, padded, length - data.Length, data.Length, 807, 887);
				data = padded;
			}
			return data;
		}
		/// <summary>
		/// The MGF1 name must be non-null, and aR.h must not return 0 for it. emBits is the modulus
		/// bit length minus 1; for example, 1024 bits gives 1023 and a 128-byte encoding.
		/// </summary>
		private byte[] SignPss(byte[] rgbHash, object halg, string mgf1HashAlg, int saltLength, System.Security.Cryptography.RandomNumberGenerator rng)
		{
			if (mgf1HashAlg == null || aR.h<string>(mgf1HashAlg, 'Ò', '·') == 0)
			{
				throw new System.ArgumentNullException("mgf1HashAlg");
			}
			if (rgbHash == null)
			{
				throw new System.ArgumentNullException("rgbHash");
			}
			if (keyData.T == null)
			{
				throw new System.Security.Cryptography.CryptographicException("RSA parameters not set.");
			}
			byte[] encoded = EncodePss(rgbHash, halg, mgf1HashAlg, keyData.T.yk() - 1, saltLength, rng);
			byte[] signature = PrivateKeyOperation(encoded);
			int keyLength = (keyData.T.yk() + 7) / 8;
			byte[] result = PadLeft(signature, keyLength);
			return result;
		}
		private byte[] EncodePss(byte[] mHash, object halg, string mgf1HashAlg, int emBits, int saltLength, System.Security.Cryptography.RandomNumberGenerator rng)
		{
			System.Security.Cryptography.HashAlgorithm hash = GetHashAlgorithm(halg);
			int emLength = (emBits + 7) / 8;
			// A negative salt length means the salt takes the hash's size, which is EZd.yF(hash) /
			// 8.
			if (saltLength < 0)
			{
				saltLength = EZd.yF(hash) / 8;
			}
			if (emLength < mHash.Length + saltLength + 2)
			{
				throw new System.Security.Cryptography.CryptographicException("RSA key too short to sign message.");
			}
			byte[] salt = new byte[0];
			if (saltLength > 0)
			{
				salt = EZd.yq(rng, saltLength);
			}
			// The eight zero bytes, then mHash, then the salt are fed to hash in that order. Ov.h
			// then yields H, which replaces the placeholder array.
			byte[] h = new byte[mHash.Length];
			byte[] zeros = new byte[8];
			ETd.W<System.Security.Cryptography.HashAlgorithm>(hash, zeros, 0, zeros.Length, h, 0, 'ɑ', 596);
			ETd.W<System.Security.Cryptography.HashAlgorithm>(hash, mHash, 0, mHash.Length, h, 0, 'Ż', 382);
			RYO.l<System.Security.Cryptography.HashAlgorithm>(hash, salt, 0, salt.Length, 'ͫ', 877);
			h = Ov.h<System.Security.Cryptography.HashAlgorithm>(hash, 829, 815);
			int dbLength = emLength - mHash.Length - 1;
			RnO mgf = new RnO();
			try
			{
				mgf.S(mgf1HashAlg);
			}
			catch (System.Exception)
			{
			}
			byte[] dbMask = mgf.Yx(h, dbLength);
			byte[] db = new byte[dbLength];
			// DB is zeros, then a 1 byte at dbLength - saltLength - 1, then the salt at the end.
			db[dbLength - saltLength - 1] = 1;
			nFj.x<System.Array, System.Array>(salt, 0, db, dbLength - saltLength, saltLength, 50, 98);
			for (int index = 0; index < dbLength; index++)
			{
				db[index] ^= dbMask[index];
			}
			// This masks off the first byte's bits above emBits. For a 1024-bit modulus, topBits
			// is 7 and the mask is 127, which clears the top bit. When the modulus bit length
			// minus 1 is a multiple of 8, no masking happens.
			int topBits = keyData.T.yk() - 1 & 7;
			if (topBits > 0)
			{
				db[0] &= (byte) (255 >> 8 - topBits);
			}
			// The result is the masked DB, then H, then the trailer byte. That totals dbLength + H
			// length + 1 bytes.
			byte[] encoded = new byte[dbLength + h.Length + 1];
			nFj.x<System.Array, System.Array>(db, 0, encoded, 0, dbLength, 981, 901);
			System.Array.Copy(h, 0, encoded, dbLength, h.Length);
			// VerifyPssEncoding rejects any encoding whose last byte is not this trailer.
			encoded[encoded.Length - 1] = 188;
			return encoded;
		}
		/// <summary>
		/// The whole buffer is hashed and then signed with v1.5 and the prefix that matches the
		/// hash type.
		/// </summary>
		public byte[] i(byte[] buffer, object halg)
		{
			System.Security.Cryptography.HashAlgorithm hash = GetHashAlgorithm(halg);
			byte[] result = this.SignPkcs1(ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(hash, buffer, 101, 115), GetDigestInfo(hash));
			return result;
		}
		/// <summary>
		/// This passes false to x, so PSS is off and the salt length is unused.
		/// </summary>
		public byte[] f(byte[] buffer, int offset, int count, object halg)
		{
			byte[] result = x(buffer, offset, count, halg, false, "", 0);
			return result;
		}
		/// <summary>
		/// A salt length of -1 lets EncodePss use the hash's size.
		/// </summary>
		public byte[] g(byte[] buffer, int offset, int count, object halg, bool usePss, string mgf1HashAlg)
		{
			byte[] result = x(buffer, offset, count, halg, usePss, mgf1HashAlg, -1);
			return result;
		}
		/// <summary>
		/// Only buffer[offset .. offset + count) is hashed, through nOd.h.
		/// </summary>
		public byte[] x(byte[] buffer, int offset, int count, object halg, bool usePss, string mgf1HashAlg, int saltLength)
		{
			System.Security.Cryptography.HashAlgorithm hash = GetHashAlgorithm(halg);
			byte[] result;
			if (usePss)
			{
				result = SignPss(nOd.h<System.Security.Cryptography.HashAlgorithm>(hash, buffer, offset, count, 579, 522), halg, mgf1HashAlg, saltLength, new System.Security.Cryptography.RNGCryptoServiceProvider());
			}
			else
			{
				result = this.SignPkcs1(nOd.h<System.Security.Cryptography.HashAlgorithm>(hash, buffer, offset, count, 648, 705), GetDigestInfo(hash));
			}
			return result;
		}
		/// <summary>
		/// An IOException while reading the stream is rethrown as a CryptographicException.
		/// </summary>
		public byte[] C(System.IO.Stream inputStream, object halg)
		{
			System.Security.Cryptography.HashAlgorithm hash = GetHashAlgorithm(halg);
			byte[] result;
			try
			{
				result = this.SignPkcs1(nQp.A<System.Security.Cryptography.HashAlgorithm, System.IO.Stream>(hash, inputStream, '=', '@'), GetDigestInfo(hash));
			}
			catch (System.IO.IOException)
			{
				throw new System.Security.Cryptography.CryptographicException("Cannot read from input stream.");
			}
			return result;
		}
		/// <summary>
		/// PKCS#1 v1.5 message hashed&amp;padding method
		/// </summary>
		/// <param name="rgbHash">already computed hash value.</param>
		/// <param name="hashName">hash algorithm name.</param>
		/// <returns>signed hash value.</returns>
		public byte[] w(byte[] rgbHash, string hashName)
		{
			byte[] result = this.SignPkcs1(rgbHash, GetDigestInfo(hashName));
			return result;
		}
		/// <summary>
		/// For PSS, hashName is passed on as halg, so GetHashAlgorithm resolves it by name.
		/// </summary>
		public byte[] v(byte[] rgbHash, string hashName, bool usePss, string mgf1HashAlg, int saltLength)
		{
			byte[] result;
			if (usePss)
			{
				result = SignPss(rgbHash, hashName, mgf1HashAlg, saltLength, new System.Security.Cryptography.RNGCryptoServiceProvider());
			}
			else
			{
				result = this.SignPkcs1(rgbHash, GetDigestInfo(hashName));
			}
			return result;
		}
		/// <summary>
		/// The empty prefix makes the v1.5 path sign rgbHash with no hash-size check.
		/// </summary>
		public byte[] K(byte[] rgbHash, bool usePss, string mgf1HashAlg, int saltLength)
		{
			byte[] result;
			if (usePss)
			{
				result = SignPss(rgbHash, noDigestInfo, mgf1HashAlg, saltLength, new System.Security.Cryptography.RNGCryptoServiceProvider());
			}
			else
			{
				result = this.SignPkcs1(rgbHash, noDigestInfo);
			}
			return result;
		}
		public byte[] f(byte[] rgbHash)
		{
			byte[] result = K(rgbHash, false, "", -1);
			return result;
		}
		/// <summary>
		/// The signature must be exactly keyLength bytes, which is checked before any arithmetic.
		/// </summary>
		private bool VerifyPss(byte[] rgbHash, object halg, string mgf1HashAlg, byte[] rgbSignature, int saltLength)
		{
			if (rgbHash == null)
			{
				throw new System.ArgumentNullException("rgbHash");
			}
			if (rgbSignature == null)
			{
				throw new System.ArgumentNullException("rgbSignature");
			}
			if (mgf1HashAlg == null || aR.h<string>(mgf1HashAlg, '\u0081', 'ä') == 0)
			{
				throw new System.ArgumentNullException("mgf1HashAlg");
			}
			if (keyData.T == null)
			{
				throw new System.Security.Cryptography.CryptographicException("RSA parameters not set.");
			}
			int keyLength = (keyData.T.yk() + 7) / 8;
			if (rgbSignature.Length != keyLength)
			{
				throw new System.Security.Cryptography.CryptographicException("Invalid signature.");
			}
			byte[] encoded = PublicKeyOperation(rgbSignature);
			// The recovered block is padded to keyLength, and emBits is the modulus bit length
			// minus 1, matching what SignPss uses.
			bool result = this.VerifyPssEncoding(rgbHash, PadLeft(encoded, keyLength), halg, mgf1HashAlg, keyData.T.yk() - 1, saltLength);
			return result;
		}
		/// <summary>
		///  Verifies the specified RSA signature.
		/// </summary>
		/// <param name="mHash">The computed hash to verify.</param>
		/// <param name="encHash">encoded message</param>
		/// <param name="halg">hash algorithm</param>
		/// <param name="mgf1HashAlg">mgf1 hash algorithm name</param>
		/// <param name="emBits">intended encoded message length in bits</param>
		/// <param name="saltLength">salt length</param>
		/// <returns>true if the signature is valid.</returns>
		private bool VerifyPssEncoding(byte[] mHash, byte[] encHash, object halg, string mgf1HashAlg, int emBits, int saltLength)
		{
			System.Security.Cryptography.HashAlgorithm hash = GetHashAlgorithm(halg);
			int hashLength = mHash.Length;
			int emLength = (emBits + 7) / 8;
			if (saltLength < 0)
			{
				saltLength = EZd.yF(hash) / 8;
			}
			if (emLength < mHash.Length + saltLength + 2)
			{
				return false;
			}
			if (encHash[encHash.Length - 1] != 188)
			{
				return false;
			}
			int topBits = keyData.T.yk() - 1 & 7;
			// The bits above emBits must be zero. With topBits 7, the first byte must be below
			// 128.
			if ((encHash[0] & 255 << topBits) != 0)
			{
				return false;
			}
			// The block splits into a masked DB of emLength - hashLength - 1 bytes, followed by H.
			int dbLength = emLength - hashLength - 1;
			byte[] maskedDb = new byte[dbLength];
			byte[] h = new byte[hashLength];
			nFj.x<System.Array, System.Array>(encHash, 0, maskedDb, 0, maskedDb.Length, 1021, 941);
			nFj.x<System.Array, System.Array>(encHash, maskedDb.Length, h, 0, hashLength, 523, 603);
			RnO mgf = new RnO();
			try
			{
				mgf.S(mgf1HashAlg);
			}
			catch (System.Exception)
			{
			}
			byte[] dbMask = mgf.Yx(h, dbLength);
			byte[] db = new byte[dbLength];
			int index;
			for (index = 0; index < dbLength; index++)
			{
				db[index] = (byte) (maskedDb[index] ^ dbMask[index]);
			}
			if (topBits > 0)
			{
				// The same top-bit mask as in EncodePss is applied, so the unmasked DB matches the
				// one that was signed.
				db[0] &= (byte) (255 >> 8 - topBits);
			}
			// This loop skips leading zeros and stops at the last byte, so index never runs past
			// the array.
			for (index = 0; db[index] == 0 && index < dbLength - 1; index++)
			{
			}
			// The first non-zero byte must be 1, and the salt follows it.
			if (db[index++] != 1)
			{
				return false;
			}
			// When saltLength is positive, the bytes after the separator must number exactly
			// saltLength. When it is zero, their count is not checked.
			if (saltLength > 0 && dbLength - index != saltLength)
			{
				return false;
			}
			byte[] salt = new byte[saltLength];
			nFj.x<System.Array, System.Array>(db, dbLength - saltLength, salt, 0, saltLength, 802, 882);
			byte[] zeros = new byte[8];
			byte[] computed = new byte[hashLength];
			// RSn.x is called on hash before the eight zeros, mHash and salt are fed in, in the
			// same order as EncodePss.
			RSn.x<System.Security.Cryptography.HashAlgorithm>(hash, 462, 442);
			ETd.W<System.Security.Cryptography.HashAlgorithm>(hash, zeros, 0, zeros.Length, computed, 0, 'Ϩ', 1005);
			ETd.W<System.Security.Cryptography.HashAlgorithm>(hash, mHash, 0, mHash.Length, computed, 0, 'Ā', 261);
			RYO.l<System.Security.Cryptography.HashAlgorithm>(hash, salt, 0, salt.Length, 'ǝ', 475);
			computed = Ov.h<System.Security.Cryptography.HashAlgorithm>(hash, 910, 924);
			// This comparison returns false at the first differing byte of H.
			for (index = 0; index < h.Length; index++)
			{
				if (h[index] != computed[index])
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Verifies the specified RSA signature.
		/// </summary>
		/// <param name="rgbHash">The signed data hash value.</param>
		/// <param name="digestInfo">The digest info prefix of the hash algorithm.</param>
		/// <param name="rgbSignature">The RSA signature.</param>
		/// <param name="checkDigestInfo">Whether the digest info prefix is compared.</param>
		/// <returns>true if the signature is valid.</returns>
		private bool VerifyPkcs1(byte[] rgbHash, byte[] digestInfo, byte[] rgbSignature, bool checkDigestInfo)
		{
			if (rgbHash == null)
			{
				throw new System.ArgumentNullException("rgbHash");
			}
			if (rgbSignature == null)
			{
				throw new System.ArgumentNullException("rgbSignature");
			}
			if (rgbHash.Length != digestInfo[digestInfo.Length - 1])
			{
				throw new System.Security.Cryptography.CryptographicException("Invalid hash size.");
			}
			if (keyData.T == null)
			{
				throw new System.Security.Cryptography.CryptographicException("RSA parameters not set.");
			}
			int keyLength = (keyData.T.yk() + 7) / 8;
			if (keyLength < digestInfo.Length + rgbHash.Length + 11)
			{
				throw new System.Security.Cryptography.CryptographicException("RSA key too short to decrypt message.");
			}
			byte[] encoded = PublicKeyOperation(rgbSignature);
			encoded = PadLeft(encoded, keyLength);
			// After padding, the block must start with 0 then 1.
			if (encoded[0] != 0 || encoded[1] != 1)
			{
				return false;
			}
			// position marks the zero separator in front of the prefix, and every byte from 2 up
			// to it must be 255.
			int position = keyLength - digestInfo.Length - rgbHash.Length - 1;
			int index;
			for (index = 2; index < position; index++)
			{
				if (encoded[index] != 255)
				{
					return false;
				}
			}
			// When the prefix is not checked, or the marker is given, the separator and prefix
			// bytes are skipped without comparison but still counted.
			if (checkDigestInfo && digestInfo != md5Sha1Marker)
			{
				if (encoded[position++] != 0)
				{
					return false;
				}
				for (int offset = 0; offset < digestInfo.Length; offset++)
				{
					if (digestInfo[offset] != encoded[position + offset])
					{
						return false;
					}
				}
			}
			else
			{
				position++;
			}
			// The hash must fill the last rgbHash.Length bytes of the block.
			position += digestInfo.Length;
			for (index = 0; index < rgbHash.Length; index++)
			{
				if (encoded[position] != rgbHash[index])
				{
					return false;
				}
				position++;
			}
			return true;
		}
		public bool v(byte[] buffer, object halg, byte[] signature)
		{
			bool result = y(buffer, halg, signature, false, null, 0, true);
			return result;
		}
		public bool P(byte[] buffer, object halg, byte[] signature, bool usePss, string mgf1HashAlg)
		{
			bool result = y(buffer, halg, signature, usePss, mgf1HashAlg, -1, true);
			return result;
		}
		public bool F(byte[] buffer, object halg, byte[] signature, bool usePss, string mgf1HashAlg, int saltLength)
		{
			bool result = y(buffer, halg, signature, usePss, mgf1HashAlg, saltLength, true);
			return result;
		}
		/// <summary>
		/// The buffer is hashed once. The digest then goes to PSS verification, or to VerifyPkcs1
		/// with the prefix that matches the hash type.
		/// </summary>
		public bool y(byte[] buffer, object halg, byte[] signature, bool usePss, string mgf1HashAlg, int saltLength, bool checkDigestInfo)
		{
			System.Security.Cryptography.HashAlgorithm hash = GetHashAlgorithm(halg);
			bool result;
			if (usePss)
			{
				result = VerifyPss(ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(hash, buffer, 815, 825), halg, mgf1HashAlg, signature, saltLength);
			}
			else
			{
				result = VerifyPkcs1(ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(hash, buffer, 995, 1013), GetDigestInfo(hash), signature, checkDigestInfo);
			}
			return result;
		}
		public bool g(byte[] rgbHash, string hashName, byte[] signature)
		{
			// usePss is false here, so the hash name passed as the MGF1 name is unused.
			bool result = j(rgbHash, hashName, signature, false, hashName, 0);
			return result;
		}
		public bool j(byte[] rgbHash, string hashName, byte[] signature, bool usePss, string mgf1HashAlg, int saltLength)
		{
			bool result = this.k(rgbHash, hashName, signature, usePss, mgf1HashAlg, saltLength, true);
			return result;
		}
		public bool k(byte[] rgbHash, string hashName, byte[] signature, bool usePss, string mgf1HashAlg, int saltLength, bool checkDigestInfo)
		{
			bool result;
			if (usePss)
			{
				result = VerifyPss(rgbHash, (object) hashName, mgf1HashAlg, signature, saltLength);
			}
			else
			{
				result = VerifyPkcs1(rgbHash, GetDigestInfo(hashName), signature, checkDigestInfo);
			}
			return result;
		}
		/// <summary>
		/// This clears every key field. The next ExportParameters call will generate a fresh key.
		/// </summary>
		public void dz()
		{
			this.keyData.T = null;
			exponent = null;
			this.keyData.B = null;
			primeP = null;
			this.keyData.x = null;
			inverseQ = null;
			this.keyData.L = null;
			this.keyData.d = null;
		}
		/// <summary>
		/// primeP is chosen once by EZd.y between bounds that depend on KeySizeValue / 2. After
		/// that, only keyData.x is redrawn until the modulus bit length equals KeySizeValue.
		/// </summary>
		private void GenerateKeyPairWithBoundedPrime()
		{
			exponent = new Asn1Codec.BigNumber("65537");
			System.Random random = new Rgg();
			Asn1Codec.BigNumber two = Asn1Codec.BigNumber.v(2L);
			Asn1Codec.BigNumber lowerFactor = Asn1Codec.BigNumber.v(182L);
			Asn1Codec.BigNumber lowerBound = lowerFactor.w(KeySizeValue / 2 - 8);
			Asn1Codec.BigNumber upperBound = two.i(KeySizeValue / 2).L(Asn1Codec.BigNumber.gdi);
			primeP = EZd.y(lowerBound, upperBound, Asn1Codec.BigNumber.gdh, Asn1Codec.BigNumber.gdi, random);
			do
			{
				// A swap can move primeP into keyData.x, so the loop redraws whichever factor now
				// sits in keyData.x.
				this.keyData.x = new Asn1Codec.BigNumber(KeySizeValue / 2, 100, random);
				if (primeP.vh(keyData.x) < 0)
				{
					Asn1Codec.BigNumber swap = primeP;
					primeP = keyData.x;
					this.keyData.x = swap;
				}
				this.keyData.T = primeP.P(keyData.x);
			}
			while (keyData.T.yk() != KeySizeValue);
			// DP, DQ, D and InverseQ are derived only once, after the loop has settled on the
			// final pair.
			Asn1Codec.BigNumber pMinusOne = primeP.L(Asn1Codec.BigNumber.gdi);
			Asn1Codec.BigNumber qMinusOne = keyData.x.L(Asn1Codec.BigNumber.gdi);
			Asn1Codec.BigNumber phi = pMinusOne.P(qMinusOne);
			this.keyData.B = exponent.Q(phi);
			this.keyData.L = exponent.Q(pMinusOne);
			this.keyData.d = exponent.Q(qMinusOne);
			inverseQ = keyData.x.Q(primeP);
		}
		/// <summary>
		/// Both factors are redrawn until two things hold. The modulus must have exactly
		/// KeySizeValue bits, and D must fill KeySizeValue / 8 bytes; for 1024 bits, that means D
		/// must be 1017 to 1024 bits long.
		/// </summary>
		private void GenerateKeyPair()
		{
			exponent = new Asn1Codec.BigNumber("65537");
			System.Random random = new Rgg();
			while (true)
			{
				primeP = new Asn1Codec.BigNumber(KeySizeValue / 2, 100, random);
				this.keyData.x = new Asn1Codec.BigNumber(KeySizeValue / 2, 100, random);
				if (primeP.vh(keyData.x) < 0)
				{
					Asn1Codec.BigNumber swap = primeP;
					primeP = keyData.x;
					this.keyData.x = swap;
				}
				this.keyData.T = primeP.P(keyData.x);
				if (keyData.T.yk() == KeySizeValue)
				{
					Asn1Codec.BigNumber pMinusOne = primeP.L(Asn1Codec.BigNumber.gdi);
					Asn1Codec.BigNumber qMinusOne = keyData.x.L(Asn1Codec.BigNumber.gdi);
					Asn1Codec.BigNumber phi = pMinusOne.P(qMinusOne);
					this.keyData.B = exponent.Q(phi);
					this.keyData.L = exponent.Q(pMinusOne);
					this.keyData.d = exponent.Q(qMinusOne);
					inverseQ = keyData.x.Q(primeP);
					if ((keyData.B.yk() + 7) / 8 == KeySizeValue / 8)
					{
						break;
					}
				}
			}
		}
		public override string KeyExchangeAlgorithm
		{
			get
			{
				return "RSA-PKCS1-KeyEx";
			}
		}
		public override string SignatureAlgorithm
		{
			get
			{
				return "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
			}
		}
		/// <summary>
		/// The finalizer calls Dispose(false), and because Dispose is empty, no key fields are
		/// cleared.
		/// </summary>
		~REL()
		{
			Dispose(false);
		}
		protected override void Dispose(bool disposing)
		{
		}
		/// <summary>
		/// The static constructor fills the empty-label arrays, the prefixes, the marker and the
		/// shared error message before any instance method can read them.
		/// </summary>
		static REL()
		{
			emptySha1Hash = new byte[]{218, 57, 163, 238, 94, 107, 75, 13, 50, 85, 191, 239, 149, 96, 24, 144, 175, 216, 7, 9};
			emptySha224Hash = new byte[]{209, 74, 2, 140, 42, 58, 43, 201, 71, 97, 2, 187, 40, 130, 52, 196, 21, 162, 176, 31, 130, 142, 166, 42, 197, 179, 228, 47};
			emptySha256Hash = new byte[]{227, 176, 196, 66, 152, 252, 28, 20, 154, 251, 244, 200, 153, 111, 185, 36, 39, 174, 65, 228, 100, 155, 147, 76, 164, 149, 153, 27, 120, 82, 184, 85};
			emptySha384Hash = new byte[]{56, 176, 96, 167, 81, 172, 150, 56, 76, 217, 50, 126, 177, 177, 227, 106, 33, 253, 183, 17, 20, 190, 7, 67, 76, 12, 199, 191, 99, 246, 225, 218, 39, 78, 222, 191, 231, 111, 101, 251, 213, 26, 210, 241, 72, 152, 185, 91};
			emptySha512Hash = new byte[]{207, 131, 225, 53, 126, 239, 184, 189, 241, 84, 40, 80, 214, 109, 128, 7, 214, 32, 228, 5, 11, 87, 21, 220, 131, 244, 169, 33, 211, 108, 233, 206, 71, 208, 209, 60, 93, 133, 242, 176, 255, 131, 24, 210, 135, 126, 236, 47, 99, 185, 49, 189, 71, 65, 122, 129, 165, 56, 50, 122, 249, 39, 218, 62};
			md2DigestInfo = new byte[]{48, 32, 48, 12, 6, 8, 42, 134, 72, 134, 247, 13, 2, 2, 5, 0, 4, 16};
			md5DigestInfo = new byte[]{48, 32, 48, 12, 6, 8, 42, 134, 72, 134, 247, 13, 2, 5, 5, 0, 4, 16};
			sha1DigestInfo = new byte[]{48, 33, 48, 9, 6, 5, 43, 14, 3, 2, 26, 5, 0, 4, 20};
			sha256DigestInfo = new byte[]{48, 49, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 1, 5, 0, 4, 32};
			sha384DigestInfo = new byte[]{48, 65, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 2, 5, 0, 4, 48};
			sha512DigestInfo = new byte[]{48, 81, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 3, 5, 0, 4, 64};
			sha224DigestInfo = new byte[]{48, 45, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 4, 5, 0, 4, 28};
			ripemd160DigestInfo = new byte[]{48, 33, 48, 9, 6, 5, 43, 36, 3, 2, 1, 5, 0, 4, 20};
			byte[] marker = new byte[1];
			marker[0] = 36;
			md5Sha1Marker = marker;
			noDigestInfo = new byte[0];
			invalidCipherTextMessage = "Invalid cipher text. The data may not have been encrypted with the public key corresponding to the specified private key data.";
		}
	}
}
