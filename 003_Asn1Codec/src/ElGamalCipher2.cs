/*
 * Implements the abstract algorithm with padded encryption over a modulus, generator, public key
 * and private key held in fields. Encrypt pads the message into a block as long as the modulus in
 * bytes, then produces two byte arrays from one random value. Decrypt takes that pair, combines it
 * with the private key and strips the padding. Keys come from ImportParameters, or from
 * GenerateKeys when parameters are exported before any are set. CryptoRandom adapts a
 * cryptographic byte source to System.Random for key generation.
 */
using System;
using System.IO;
using System.Security.Cryptography;
namespace Asn1Codec
{
	internal sealed class ElGamalCipher2 : ElGamalAlgorithm
	{
		public ElGamalCipher2()
			: this(false)
		{
		}

		/// <summary>
		/// validate turns on the LegalKeySizesValue check in ImportParameters. Legal sizes run from
		/// 512 to 4096 in steps of 64, and KeySizeValue starts at 1024, which GenerateKeys uses.
		/// </summary>
		public ElGamalCipher2(bool validate)
		{
			base.modulus = null;
			base.generator = null;
			this.publicKey = null;
			this.privateKey.d = null;
			base.validateKeySize = false;
			base.validateKeySize = validate;
			LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(512, 4096, 64)
			};
			KeySizeValue = 1024;
		}

		public override byte[] Decrypt(byte[][] data)
		{
			byte[] result = this.DecryptPadded(data);
			return result;
		}

		public override byte[][] Encrypt(byte[] data)
		{
			byte[][] result = this.EncryptPadded(data);
			return result;
		}

		/// <summary>
		/// If no generator is set yet, keys are generated first with fullExponent true, so
		/// exporting from a fresh instance yields new keys. Every value is written as magnitude
		/// bytes through CryptoHelper, and PrivateKey stays null unless includePrivateParameters is
		/// true.
		/// </summary>
		public override ElGamalParameters ExportParameters(bool includePrivateParameters)
		{
			bool flag = base.generator == null;
			if (flag)
			{
				this.GenerateKeys(true);
			}
			ElGamalParameters parameters = new ElGamalParameters();
			parameters.Modulus = CryptoHelper.ToMagnitudeBytes(base.modulus);
			parameters.Generator = CryptoHelper.ToMagnitudeBytes(base.generator);
			parameters.PublicKey = CryptoHelper.ToMagnitudeBytes(this.publicKey);
			flag = includePrivateParameters;
			if (flag)
			{
				parameters.PrivateKey = CryptoHelper.ToMagnitudeBytes(this.privateKey.d);
			}
			return parameters;
		}

		/// <summary>
		/// With skipGeneration false and no keys, keys are generated with the shorter exponent
		/// length from GetExponentBits. With skipGeneration true, ExportParameters still generates
		/// full-exponent keys if none exist, so skipGeneration only changes which kind of keys is
		/// produced.
		/// </summary>
		public ElGamalParameters GetParameters(bool includePrivateParameters, bool skipGeneration)
		{
			bool flag = base.generator == null && !skipGeneration;
			if (flag)
			{
				this.GenerateKeys(false);
			}
			return this.ExportParameters(includePrivateParameters);
		}

		/// <summary>
		/// Modulus, Generator and PublicKey are required, and the modulus value must return nonzero
		/// from a(); otherwise CryptographicException is thrown. The value from O() becomes
		/// KeySizeValue and is checked against LegalKeySizesValue only when validateKeySize is set.
		/// PrivateKey is optional, and when it is absent any earlier private key stays in place.
		/// </summary>
		public override void ImportParameters(ElGamalParameters parameters)
		{
			BigNumber2 candidate = null;
			bool flag = parameters.Modulus != null;
			if (flag)
			{
				candidate = new BigNumber2(1, parameters.Modulus);
				flag = candidate.a() != 0 && parameters.Generator != null && parameters.PublicKey != null;
			}
			else
			{
				flag = false;
			}
			bool flag2 = !flag;
			if (flag2)
			{
				throw new System.Security.Cryptography.CryptographicException("Specified ElGamal parameters are invalid.");
			}
			flag2 = base.validateKeySize && !CryptoHelper.IsValidKeySize(LegalKeySizesValue, candidate.O());
			if (flag2)
			{
				CryptoHelper.ThrowInvalidKeySize(LegalKeySizesValue);
			}
			KeySizeValue = candidate.O();
			base.modulus = candidate;
			base.generator = new BigNumber2(1, parameters.Generator);
			flag = parameters.PublicKey != null;
			if (flag)
			{
				this.publicKey = new BigNumber2(1, parameters.PublicKey);
			}
			flag = parameters.PrivateKey != null;
			if (flag)
			{
				this.privateKey.d = new BigNumber2(1, parameters.PrivateKey);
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

		~ElGamalCipher2()
		{
			this.Dispose(false);
		}

		protected override void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Requires exactly two arrays, set parameters and a private key. Both arrays are read as
		/// values and combined with the private key and modulus. The result is turned back into a
		/// block of at most (O() + 7) / 8 bytes, laid out as EncryptPadded builds it.
		/// </summary>
		private byte[] DecryptPadded(byte[][] data)
		{
			bool flag = data == null;
			if (flag)
			{
				throw new System.ArgumentNullException("rgb");
			}
			bool flag2 = data.Length != 2;
			if (flag2)
			{
				throw new System.Security.Cryptography.CryptographicException("Invlid ElGamal data.");
			}
			bool flag3 = base.generator == null;
			if (flag3)
			{
				throw new System.Security.Cryptography.CryptographicException("ElGamal parameters not set.");
			}
			bool flag4 = this.privateKey.d == null;
			if (flag4)
			{
				throw new System.Security.Cryptography.CryptographicException("Cannot decrypt without a private key.");
			}
			// Block size in bytes, rounded up from O(); for example, an O() of 1024 gives 128.
			int num = (base.modulus.O() + 7) / 8;
			BigNumber2 ephemeral = new BigNumber2(1, data[0]);
			BigNumber2 masked = new BigNumber2(1, data[1]);
			BigNumber2 plain = ephemeral.K(base.modulus.N(BigNumber2.amp).N(this.privateKey.d), base.modulus);
			plain = plain.r(masked).O(base.modulus);
			byte[] block = plain.q();
			flag4 = block.Length > num;
			if (flag4)
			{
				throw new System.Security.Cryptography.CryptographicException("Invalid cipher text length.");
			}
			// The leading byte must be at most 2; the padding scan starts after it.
			flag4 = block[0] > 2;
			if (flag4)
			{
				string message = "Invalid cipher text. The data may not have been encrypted with the public key corresponding to the specified private key data.";
				throw new System.Security.Cryptography.CryptographicException(message);
			}
			// i stops at the first zero byte after index 0, which is the separator. If there is no
			// zero byte, i equals block.Length.
			int i;
			for (i = 1; i < block.Length; i++)
			{
				if (block[i] == 0)
				{
					break;
				}
			}
			// Indices 1 through 8 must all be nonzero, so the separator must sit at index 9 or
			// later.
			flag4 = i < 9;
			if (flag4)
			{
				throw new System.Security.Cryptography.CryptographicException("Inadequate amount of padding in encrypted message.");
			}
			flag4 = i == block.Length;
			if (flag4)
			{
				throw new System.Security.Cryptography.CryptographicException("No delimiter between padding and encrypted data found.");
			}
			// Every byte after the separator is the message; for example, a 127-byte block with
			// the separator at 9 yields 117 bytes.
			byte[] result = new byte[block.Length - i - 1];
			Array.Copy(block, i + 1, result, 0, result.Length);
			return result;
		}

		/// <summary>
		/// Needs set parameters, and the message may use at most num - 11 bytes, for example 117 of
		/// 128. This leaves room for two header bytes, at least eight padding bytes and the zero
		/// separator.
		/// </summary>
		public byte[][] EncryptPadded(byte[] data)
		{
			bool flag = data == null;
			if (flag)
			{
				throw new System.ArgumentNullException("rgb");
			}
			bool flag2 = base.generator == null;
			if (flag2)
			{
				throw new System.Security.Cryptography.CryptographicException("ElGamal parameters not set.");
			}
			int num = (base.modulus.O() + 7) / 8;
			flag2 = data.Length > num - 11;
			if (flag2)
			{
				throw new System.Security.Cryptography.CryptographicException("Message too long.");
			}
			// In the block, byte 0 stays 0 and byte 1 is 2. Bytes 2 through num - data.Length - 2
			// hold random padding, byte num - data.Length - 1 stays 0 as the separator, and the
			// message fills the end. With num 128 and 117 data bytes, padding is at 2..9, the
			// separator at 10 and the data at 11..127.
			byte[] block = new byte[num];
			block[1] = 2;
			CryptoHelper.FillRandomRange(block, 2, num - data.Length - 3);
			// Zero padding bytes are replaced by 1 so that DecryptPadded cannot take one of them
			// for the separator.
			for (int i = 2; i < num - data.Length - 1; i++)
			{
				flag2 = block[i] == 0;
				if (flag2)
				{
					block[i] = 1;
				}
			}
			Array.Copy(data, 0, block, num - data.Length, data.Length);
			BigNumber2 message = new BigNumber2(1, block);
			// The random value comes from CryptoHelper.GenerateRandomBytes(KeySizeValue - 1). It
			// is redrawn once if qF against a value derived from the modulus returns a positive
			// result.
			BigNumber2 ephemeral = new BigNumber2(1, CryptoHelper.GenerateRandomBytes(base.KeySizeValue - 1));
			flag2 = ephemeral.qF(base.modulus.N(BigNumber2.amp)) > 0;
			if (flag2)
			{
				ephemeral = new BigNumber2(1, CryptoHelper.GenerateRandomBytes(base.KeySizeValue - 1));
			}
			// result[0] depends only on the generator and the random value. result[1] combines the
			// padded message with a value from publicKey and the same random value, so the two
			// arrays must be kept together as a pair.
			byte[][] result = new byte[2][];
			result[0] = base.generator.K(ephemeral, base.modulus).q();
			BigNumber2 shared = this.publicKey.K(ephemeral, base.modulus);
			result[1] = message.r(shared).O(base.modulus).q();
			return result;
		}

		/// <summary>
		/// Clears all key state. Encrypt and Decrypt then throw "parameters not set" until
		/// ImportParameters, ExportParameters or GetParameters sets keys again.
		/// </summary>
		public void Reset()
		{
			base.modulus = null;
			base.generator = null;
			this.publicKey = null;
			this.privateKey.d = null;
		}

		/// <summary>
		/// Builds keys in a fixed order. First come a factor value of num bits and a new modulus
		/// from KeySizeValue. Next, the generator is redrawn until neither check value returns 1
		/// from a(). Then the private value is redrawn while qF against a modulus-derived value
		/// returns zero or more. Finally publicKey is made from the generator and the private
		/// value. fullExponent selects num = KeySizeValue - 1; otherwise GetExponentBits supplies a
		/// shorter length.
		/// </summary>
		private void GenerateKeys(bool fullExponent)
		{
			Random random = new CryptoRandom();
			int num = base.KeySizeValue - 1;
			bool flag = !fullExponent;
			if (flag)
			{
				num = this.GetExponentBits(base.KeySizeValue);
			}
			BigNumber2 factor = new BigNumber2(num, 100, random);
			base.modulus = new BigNumber2(base.KeySizeValue, 100, random);
			do
			{
				base.generator = new BigNumber2(base.KeySizeValue / 2, random);
				BigNumber2 squared = base.generator.K(new BigNumber2(2, random), base.modulus);
				BigNumber2 powered = base.generator.K(factor, base.modulus);
				flag = squared.a() == 1 || powered.a() == 1;
			}
			while (flag);
			do
			{
				this.privateKey.d = new BigNumber2(base.KeySizeValue, random);
				flag = this.privateKey.d.qF(base.modulus.N(BigNumber2.amp)) >= 0;
			}
			while (flag);
			this.publicKey = base.generator.K(this.privateKey.d, base.modulus);
		}

		/// <summary>
		/// Maps a key size to an exponent length in 256-bit bands, taking the first band the size
		/// fits. For example, 1024 gives 165, 2048 gives 225 and 4096 gives 296. Sizes above 5120
		/// use keySize / 8 + 200, so 6144 gives 968.
		/// </summary>
		private int GetExponentBits(int keySize)
		{
			bool flag = keySize <= 512;
			int result;
			if (flag)
			{
				result = 119;
			}
			else
			{
				flag = keySize <= 768;
				if (flag)
				{
					result = 145;
				}
				else
				{
					flag = keySize <= 1024;
					if (flag)
					{
						result = 165;
					}
					else
					{
						flag = keySize <= 1280;
						if (flag)
						{
							result = 183;
						}
						else
						{
							flag = keySize <= 1536;
							if (flag)
							{
								result = 198;
							}
							else
							{
								flag = keySize <= 1792;
								if (flag)
								{
									result = 212;
								}
								else
								{
									flag = keySize <= 2048;
									if (flag)
									{
										result = 225;
									}
									else
									{
										flag = keySize <= 2304;
										if (flag)
										{
											result = 237;
										}
										else
										{
											flag = keySize <= 2560;
											if (flag)
											{
												result = 249;
											}
											else
											{
												flag = keySize <= 2816;
												if (flag)
												{
													result = 249;
												}
												else
												{
													flag = keySize <= 3072;
													if (flag)
													{
														result = 259;
													}
													else
													{
														flag = keySize <= 3328;
														if (flag)
														{
															result = 269;
														}
														else
														{
															flag = keySize <= 3584;
															if (flag)
															{
																result = 279;
															}
															else
															{
																flag = keySize <= 3840;
																if (flag)
																{
																	result = 288;
																}
																else
																{
																	flag = keySize <= 4096;
																	if (flag)
																	{
																		result = 296;
																	}
																	else
																	{
																		flag = keySize <= 4352;
																		if (flag)
																		{
																			result = 305;
																		}
																		else
																		{
																			flag = keySize <= 4608;
																			if (flag)
																			{
																				result = 313;
																			}
																			else
																			{
																				flag = keySize <= 4864;
																				if (flag)
																				{
																					result = 320;
																				}
																				else
																				{
																					flag = keySize <= 5120;
																					if (flag)
																					{
																						result = 328;
																					}
																					else
																					{
																						flag = keySize <= 2560;
																						if (flag)
																						{
																							result = 335;
																						}
																						else
																						{
																							result = keySize / 8 + 200;
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Set together with modulus and generator by ImportParameters or GenerateKeys, and cleared
		/// by Reset.
		/// </summary>
		private BigNumber2 publicKey;

		private EntryInfo.ParamHolder privateKey;

		/// <summary>
		/// Routes Random's Sample, Next, NextDouble and NextBytes through a RandomNumberGenerator
		/// instance instead of Random's own seeded sequence.
		/// </summary>
		private sealed class CryptoRandom : Random
		{
			private readonly RandomNumberGenerator source = RandomNumberGenerator.Create();

			protected override double Sample()
			{
				byte[] bytes = new byte[8];
				this.source.GetBytes(bytes);
				// The top 53 bits of a random 64-bit value are divided by 2^53, giving a double in
				// [0, 1) whose 53 mantissa bits are all random; all-ones input gives (2^53 - 1) /
				// 2^53.
				return (BitConverter.ToUInt64(bytes, 0) >> 11) / (double)(1UL << 53);
			}

			public override int Next()
			{
				return (int)(this.Sample() * int.MaxValue);
			}

			public override int Next(int maxValue)
			{
				return this.Next(0, maxValue);
			}

			public override int Next(int minValue, int maxValue)
			{
				// The range is computed in long so that maxValue - minValue cannot overflow int,
				// as it would for Next(int.MinValue, int.MaxValue).
				return minValue + (int)(long)(this.Sample() * ((long)maxValue - minValue));
			}

			public override double NextDouble()
			{
				return this.Sample();
			}

			public override void NextBytes(byte[] buffer)
			{
				this.source.GetBytes(buffer);
			}
		}
	}
}
