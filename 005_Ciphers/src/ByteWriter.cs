/*
 * Provides an ElGamal-style asymmetric cipher on top of AsymmetricAlgorithm. The abstract base
 * holds the modulus, generator and public value, and its name-based factory builds
 * ElGamalAlgorithm, which adds the private value. Keys either come in through ImportParameters or
 * are generated by ExportParameters when no Generator is set yet. Encrypt and Decrypt throw until
 * one of those has set Generator. Encrypt pads the message into a block sized from the modulus and
 * returns two arrays; Decrypt takes them back in the same order, checks the padding and strips it.
 * Reset clears every key part, so the next export generates a fresh set.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Net;
using CryptoBridge = Asn1Codec.CryptoHelper3;

namespace Ciphers
{
    internal abstract partial class ByteWriter : AsymmetricAlgorithm
    {
        /// <summary>
        /// Key parts shared with ElGamalAlgorithm. Generator being null is the test that the
        /// encrypt, decrypt and export paths use to tell that no key is present yet.
        /// </summary>
        internal CipherKey Modulus;
        internal CipherKey Generator;
        internal CipherKey PublicValue;

        public abstract byte[] Decrypt(byte[][] rgb);
        public abstract byte[][] Encrypt(byte[] rgb);
        public abstract MathUtil ExportParameters(bool includePrivateParameters);
        public abstract void ImportParameters(MathUtil parameters);

        /// <summary>
        /// Same as CreateNamed("ElGamal"), so it yields a new ElGamalAlgorithm built through the
        /// parameterless constructor.
        /// </summary>
        public static AsymmetricAlgorithm CreateDefault()
        {
            return CreateNamed("ElGamal");
        }

        /// <summary>
        /// Only a name that AreStringsEqual matches against "ElGamal" gives an instance; every
        /// other name throws a CryptographicException.
        /// </summary>
        public static AsymmetricAlgorithm CreateNamed(string algName)
        {
            if (ObjectStack.AreStringsEqual(algName, "ElGamal", 531, 621))
            {
                return new ElGamalAlgorithm();
            }
            else
            {
                throw new CryptographicException("ElGamal implementation " + algName + " is not supported.");
            }
        }

        public override void FromXmlString(string xmlString)
        {
        }
        
        public override string ToXmlString(bool includePrivateParameters)
        {
            return "";
        }
        
        protected ByteWriter()
        {
        }

        internal static void WriteStreamBytes<T0>(T0 stream, byte value, int key, char salt) where T0 : Stream
        {
            stream.WriteByte(value);
        }

        internal static void AssignCredentials<T0, T1>(T0 request, T1 credentials, char key, short salt) where T0 : WebRequest where T1 : ICredentials
        {
            request.Credentials = credentials;
        }

        internal sealed class KeyData
        {
            internal uint[] Words;
            internal byte[] Salt;
            internal byte[] Digest;
            
            internal KeyData()
            {
            }
        }
        internal sealed class Poly1305State
        {
            internal byte[] Buffer;
            internal uint[] Pad;
            internal byte[] Tag;
        }
    }

	internal sealed class ElGamalAlgorithm : ByteWriter
	{
		private CipherKey privateValue;
		private ListAccess.fs.HeaderState flags;

		/// <summary>
		/// Passes false, so ImportParameters on such an instance skips the key-size check.
		/// </summary>
		public ElGamalAlgorithm() : this(false)
		{
		}


        public ElGamalAlgorithm(bool containsPrivateKey)
		{
			flags = new ListAccess.fs.HeaderState();
			Modulus = null;
			Generator = null;
			PublicValue = null;
			privateValue = null;

			// Legal sizes run from 512 to 4096 in steps of 64. The default of 1024 is also the
			// size GenerateKeys works with when no key has been imported.
			LegalKeySizesValue = new KeySizes[] {
				new KeySizes(512, 4096, 64)
			};

            // This flag is read only by ImportParameters, which then rejects a modulus whose U()
            // falls outside LegalKeySizesValue.
            flags.h = containsPrivateKey;
			KeySizeValue = 1024;
		}
		
		
		public override byte[] Decrypt(byte[][] rgb)
		{
			return DecryptCore(rgb);
		}
		
		
		public override byte[][] Encrypt(byte[] rgb)
		{
			return EncryptCore(rgb);
		}
		
		
		/// <summary>
		/// With no Generator present, it first generates a whole key set using KeySizeValue - 1 as
		/// the exponent size. Each part is converted through ToUnsignedByteArray, and the private
		/// value is added only when asked for.
		/// </summary>
		public override MathUtil ExportParameters(bool includePrivateKey)
		{
			if (Generator == null)
			{
				GenerateKeys(true);
			}

			MathUtil parameters = new MathUtil();

			parameters.Modulus = CryptoBridge.ToUnsignedByteArray(Modulus);
			parameters.Generator = CryptoBridge.ToUnsignedByteArray(Generator);
			parameters.PublicValue = CryptoBridge.ToUnsignedByteArray(PublicValue);

			if (includePrivateKey)
			{
				parameters.PrivateValue = CryptoBridge.ToUnsignedByteArray(privateValue);
			}

			return parameters;
		}

        /// <summary>
        /// Like ExportParameters, but a missing key is generated with the table-based size from
        /// GetExponentBits. With forceError true that step is skipped, and ExportParameters then
        /// generates with KeySizeValue - 1 instead.
        /// </summary>
        public MathUtil ExportParametersChecked(bool includePrivateKey, bool forceError)
		{
			if (Generator == null && !forceError)
			{
				GenerateKeys(false);
			}
            return ExportParameters(includePrivateKey);
		}


		public override void ImportParameters(MathUtil parameters)
		{
			CipherKey modulus = null;

            // Modulus, Generator and PublicValue are required, and the modulus is also rejected
            // when its YY() result is 0. The modulus object built inside this condition is reused
            // below.
            if (parameters.Modulus == null || (modulus = new CipherKey(1, parameters.Modulus)).YY() == 0 || parameters.Generator == null || parameters.PublicValue == null)
			{
				throw new CryptographicException("Specified ElGamal parameters are invalid.");
			}

            if (flags.h && !CryptoBridge.IsValidKeySize(LegalKeySizesValue, modulus.U()))
            {
                CryptoBridge.ThrowInvalidKeySize(LegalKeySizesValue);
            }

			// The key size follows the imported modulus. For example, a U() of 2048 sets
			// KeySizeValue to 2048, which later sizes the padding and the ephemeral draws.
			KeySizeValue = modulus.U();
			Modulus = modulus;
			Generator = new CipherKey(1, parameters.Generator);

			if (parameters.PublicValue != null)
			{
				PublicValue = new CipherKey(1, parameters.PublicValue);
			}

            // A missing PrivateValue leaves privateValue as it was rather than clearing it.
            if (parameters.PrivateValue != null)
			{
				privateValue = new CipherKey(1, parameters.PrivateValue);
			}
		}


		public override string KeyExchangeAlgorithm
		{
			get
			{
				return null;
			}
		}
		

		public override string SignatureAlgorithm
		{
			get
			{
				return "http://www.w3.org/2000/09/xmldsig#elgamal";
			}
		}


		~ElGamalAlgorithm()
        {
            Dispose(false);
        }
        
        
        protected override void Dispose(bool disposing)
        {
        }


		/// <summary>
		/// Takes the two arrays in the order EncryptCore produced them. rgb[0] goes through j with
		/// a value built from the private value, and rgb[1] is combined with that result under
		/// Modulus. The bytes that come out are then checked as a padded block and the padding is
		/// removed.
		/// </summary>
		private byte[] DecryptCore(byte[][] rgb)
		{
			if (rgb == null)
			{
				throw new ArgumentNullException("rgb");
			}

			if (rgb.Length != 2)
			{
				throw new CryptographicException("Invlid ElGamal data.");
			}

			if (Generator == null)
			{
				throw new CryptographicException("ElGamal parameters not set.");
			}

			if (privateValue == null)
			{
				throw new CryptographicException("Cannot decrypt without a private key.");
			}

			// U() is rounded up to whole bytes: 1024 gives 128 and 1030 gives 129. A recovered
			// block longer than this is rejected below.
			int i = (Modulus.U() + 7) / 8;

			CipherKey first = new CipherKey(1, rgb[0]);
			byte[] plain;

			{
				CipherKey shared = first.j(Modulus.a(CipherKey.P).a(privateValue), Modulus);
				CipherKey message = shared.D(new CipherKey(1, rgb[1])).U(Modulus);
				plain = message.Yd();
			}

			if (plain.Length > i)
			{
				throw new CryptographicException("Invalid cipher text length.");
			}

			// The first byte must be at most 2. After that, v scans from index 1 to the first zero
			// byte, which marks the end of the padding.
			if (plain[0] > 2)
			{
				throw new CryptographicException("Invalid cipher text. The data may not have been encrypted with the public key corresponding to the specified private key data.");
			}

			int v = 1;

			while (v < plain.Length && plain[v] != 0)
            {
                v++;
            }

			// Bytes 1 to 8 must all be non-zero, so v below 9 throws. A v equal to the length
			// means no zero was found.
			if (v < 9)
			{
				throw new CryptographicException("Inadequate amount of padding in encrypted message.");
			}

			if (v == plain.Length)
			{
				throw new CryptographicException("No delimiter between padding and encrypted data found.");
			}

			// Everything after the zero is the message. For example, a 20-byte block whose first
			// zero is at index 12 yields 7 bytes.
			byte[] result = new byte[plain.Length - v - 1];
			ArrayUtil.m(plain, v + 1, result, 0, result.Length);

			return result;
		}


		/// <summary>
		/// Builds a block of (U() + 7) / 8 bytes laid out as follows: byte 0 stays zero, byte 1 is
		/// 0x02, non-zero random filler follows, then one zero byte, then the message at the end.
		/// That block and a random ephemeral value produce the two output arrays.
		/// </summary>
		public byte[][] EncryptCore(byte[] rgb)
		{
			if (rgb == null)
			{
				throw new ArgumentNullException("rgb");
			}

			if (Generator == null)
			{
				throw new CryptographicException("ElGamal parameters not set.");
			}

			int paddedlength = (Modulus.U() + 7) / 8;

			// Eleven bytes are reserved for the 0x00 0x02 lead, at least eight filler bytes and
			// the separator. So a 128-byte block takes at most 117 message bytes.
			if (rgb.Length > paddedlength - 11)
			{
				throw new CryptographicException("Message too long.");
			}

			byte[] paddedmsg = new byte[paddedlength];

			paddedmsg[1] = 0x02;

			CryptoBridge.FillRandomBytesRange(paddedmsg, 2, paddedlength - rgb.Length - 3);
			
			// Zero filler bytes become 1 so that DecryptCore's search for the first zero cannot
			// stop early. The loop stops one byte before the message and leaves that byte as the
			// separator. For example, with a 128-byte block and a 10-byte message, the filler is
			// 2–116, the separator is 117 and the message is 118–127.
			for (int i = 2; i < paddedlength - rgb.Length - 1; i++)
			{
				if (paddedmsg[i] == 0)
				{
					paddedmsg[i] = 1;
				}
			}

			ArrayUtil.m(rgb, 0, paddedmsg, paddedlength - rgb.Length, rgb.Length);

			CipherKey message = new CipherKey(1, paddedmsg);
			CipherKey ephemeral = new CipherKey(1, CryptoBridge.GenerateRandomBytes(KeySizeValue - 1));

			// If the iM comparison against Modulus.a(CipherKey.P) comes out positive, one new
			// ephemeral value is drawn.
			if (ephemeral.iM(Modulus.a(CipherKey.P)) > 0)
			{
				ephemeral = new CipherKey(1, CryptoBridge.GenerateRandomBytes(KeySizeValue - 1));
			}
			
			byte[][] result = new byte[2][];

			// result[0] depends only on Generator and the ephemeral value. result[1] combines the
			// padded message with the value derived from PublicValue and the same ephemeral value.
			// DecryptCore expects the two arrays in this order.
			result[0] = Generator.j(ephemeral, Modulus).Yd();


		    CipherKey shared = PublicValue.j(ephemeral, Modulus);

		    result[1] = message.D(shared).U(Modulus).Yd();
            
            return result;
        }


		/// <summary>
		/// After this, Encrypt and Decrypt throw until keys are imported, and the next
		/// ExportParameters generates a new set.
		/// </summary>
		public void Reset()
		{
		    Modulus = null;

		    Generator = null;

		    PublicValue = null;

		    privateValue = null;
		}


		/// <summary>
		/// The flag picks the exponent size: true uses KeySizeValue - 1 and false uses
		/// GetExponentBits. Modulus must exist before the generator tests, and privateValue before
		/// PublicValue, which is derived from both.
		/// </summary>
		private void GenerateKeys(bool b)
		{
			Random random = new CryptoRandom();

			int exponentBits = (b ? KeySizeValue - 1 : GetExponentBits(KeySizeValue));

            CipherKey lowExponent = new CipherKey(exponentBits, 100, random);
			Modulus = new CipherKey(KeySizeValue, 100, random);

			// b is reused as the loop flag: Generator is drawn again while the YY() of either test
			// value equals 1.
			do
			{
                Generator = new CipherKey(KeySizeValue / 2, random);

                CipherKey firstTest = Generator.j(new CipherKey(2, random), Modulus);

                CipherKey secondTest = Generator.j(lowExponent, Modulus);

                b = firstTest.YY() == 1 || secondTest.YY() == 1;
            } while (b);

			// privateValue is drawn again while its iM comparison with Modulus.a(CipherKey.P) is
			// zero or more.
			do
			{
                privateValue = new CipherKey(KeySizeValue, random);
                b = privateValue.iM(Modulus.a(CipherKey.P)) >= 0;
            } while (b);

            PublicValue = Generator.j(privateValue, Modulus);
		}
		
		
		/// <summary>
		/// Maps a key size to an exponent size by range, each range closed at its top. For example,
		/// 1024 gives 165, 1025 gives 183 and 2048 gives 225. Sizes up to 512 give 119, and above
		/// 5120 the result is n / 8 + 200, so 6144 gives 968. The ranges 2305–2560 and 2561–2816
		/// both give 249.
		/// </summary>
		private int GetExponentBits(int n)
		{
			if (n > 512)
			{
				if (n > 768)
				{
					if (n > 1024)
					{
						if (n > 1280)
						{
							if (n > 1536)
							{
								if (n > 1792)
								{
									if (n > 2048)
									{
										if (n > 2304)
										{
											if (n > 2560)
											{
												if (n > 2816)
												{
													if (n > 3072)
													{
														if (n > 3328)
														{
															if (n > 3584)
															{
																if (n > 3840)
																{
																	if (n > 4096)
																	{
																		if (n > 4352)
																		{
																			if (n > 4608)
																			{
																				if (n > 4864)
																				{
																					if (n > 5120)
																					{
																						return n / 8 + 200;
																					}
																					else
																					   return 328;
																				}
																				else
																				   return 320;
																			}
																			else
																			   return 313;
																		}
																		else
																		   return 305;
																	}
																	else
																	   return 296;
																}
																else
																   return 288;
															}
															else
															   return 279;
														}
														else
														   return 269;
													}
													else
													   return 259;
												}
												else
												   return 249;
											}
											else
											   return 249;
										}
										else
										   return 237;
									}
									else
									   return 225;
								}
								else
								   return 212;
							}
							else
							   return 198;
						}
						else
						   return 183;
					}
					else
					   return 165;
				}
				else
				   return 145;
			}
			else
			   return 119;
		}


		/// <summary>
		/// A Random whose values come from RNGCryptoServiceProvider rather than a seeded sequence;
		/// only GenerateKeys creates one.
		/// </summary>
		private sealed class CryptoRandom : Random
		{
			private readonly RandomNumberGenerator generator = new RNGCryptoServiceProvider();

			/// <summary>
			/// Keeps the top 53 bits of 8 random bytes and divides by 2^53. The result is a double
			/// in [0, 1) with every step equally likely.
			/// </summary>
			protected override double Sample()
			{
				byte[] bytes = new byte[8];
				generator.GetBytes(bytes);
				return (BitConverter.ToUInt64(bytes, 0) >> 11) / 9007199254740992.0;
			}

			public override int Next()
			{
				return (int)(Sample() * int.MaxValue);
			}

			/// <summary>
			/// Works in long so that the span maxValue - minValue cannot overflow, as with
			/// int.MinValue to int.MaxValue. When minValue equals maxValue, the result is minValue.
			/// </summary>
			public override int Next(int minValue, int maxValue)
			{
				if (minValue > maxValue)
				{
					throw new ArgumentOutOfRangeException("minValue");
				}

				return (int)(minValue + (long)(Sample() * ((long)maxValue - minValue)));
			}

			/// <summary>
			/// Fills the whole buffer straight from the generator, bypassing Sample.
			/// </summary>
			public override void NextBytes(byte[] buffer)
			{
				generator.GetBytes(buffer);
			}
		}
	}
}
