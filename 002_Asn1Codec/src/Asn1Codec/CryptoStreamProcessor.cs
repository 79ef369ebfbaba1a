/*
 * Configures a symmetric cipher from a numeric algorithm id and runs encryption or decryption
 * either over byte arrays passed in chunks or over whole input and output streams. Setters store
 * the key, IV, password, salt, AEAD data and options; most of them call ResetPhase so that the
 * next TransformData call rebuilds the transform through InitializeTransform. TransformData keeps
 * a phase value and a pendingData buffer across calls, holds back trailing bytes until the final
 * call, and adds or strips the IV and authentication tag. ProcessStream wraps this with
 * PrepareStreams, a read loop, one final call, and CloseStreams in a finally block. Many values
 * live in the shared settings object: nameText holds the key, rootText the password, typeText the
 * salt, commentText the hash name, and keyInfo the input stream.
 */
using MelmeTro;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// Cipher session built on SessionBase. Callers configure it through the setters or through
	/// ApplyConfigProperty, then call EncryptBytes and DecryptBytes, or EncryptStream and
	/// DecryptStream.
	/// </summary>
	internal class CryptoStreamProcessor : SessionBase
	{
		/// <summary>
		/// The listener is kept only when it implements IBlockCipher2, and it then receives
		/// progress and error notifications. Defaults set here include: closing both streams after
		/// processing, no IV or tag embedded in the data, a 12-byte ChaCha20 IV and the "MD5" key
		/// hash. The id is passed through InitializeAlgorithm, which throws OpmlException 101 for
		/// an unknown id.
		/// </summary>
		public CryptoStreamProcessor(object listener, object owner, int algorithm) : base(owner)
		{
			settings = new MelmeTro.src.saveSPsSchema_mirorel.SpsSchemaBuffer();
			ResultBuffer = new ByteBuffer3();
			IvBuffer = new ByteBuffer3();
			bool noListener;
			settings.nameText = new ByteBuffer3();
			inputBytes = new ByteBuffer3();
			settings.titleText = new ByteBuffer3();
			inputFile = new ByteBuffer3();
			settings.pathText = new ByteBuffer3();
			settings.rootText = new ByteBuffer3();
			settings.keyInfo = null;
			outputStream = null;
			outputData = new ByteBuffer4();
			pendingData = new ByteBuffer4();
			settings.precision = 0;
			additionalAuthData = new ByteBuffer3();
			authTag = new ByteBuffer3();
			additionalAuthDataText = new ByteBuffer3();
			authTagText = new ByteBuffer3();
			settings.defaultText = new ByteBuffer3();
			settings.extraInfo = null;
			settings.isPrimary = false;
			settings.isUnique = false;
			settings.isIndexed = true;
			settings.isReadOnly = true;
			settings.commentText = new ByteBuffer3();
			settings.typeText = new ByteBuffer3();
			noListener = !(listener is IBlockCipher2);
			if (!noListener)
			{
				settings.extraInfo = (IBlockCipher2)listener;
			}
			algorithmId = algorithm;
			settings.isHidden = false;
			ReadCompleted = false;
			settings.isLocked = false;
			chaChaAead = false;
			blockSizeOverride = 0;
			BufferedCount = 12;
			// commentText is not cleared by ResetInternalState, so this default hash name survives
			// later ResetSession calls.
			this.SetHashAlgorithm("MD5");
			// The algorithm is built before ResetInternalState runs. CloseStreams closes nothing
			// at this point because isPrimary and isUnique are still false.
			InitializeAlgorithm();
			ResetInternalState();
			SetPaddingIndex(0);
		}
		/// <summary>
		/// Returns the IV from ResultBuffer when ResultBuffer.Q() is positive. Otherwise it returns
		/// IvBuffer, which InitializeTransform fills for the transform that last ran.
		/// </summary>
		public byte[] GetResult()
		{
			byte[] result;
			bool useIv = ResultBuffer.Q() <= 0;
			if (!useIv)
			{
				result = ResultBuffer.r();
			}
			else
			{
				result = IvBuffer.r();
			}
			return result;
		}
		/// <summary>
		/// Resetting the phase makes the next TransformData call re-run InitializeTransform so that
		/// the new IV takes effect.
		/// </summary>
		public void SetResult(byte[] value)
		{
			this.ResetPhase();
			ResultBuffer.F(value);
		}
		public byte[] GetKey()
		{
			return settings.nameText.r();
		}
		public void SetKey(byte[] value)
		{
			this.ResetPhase();
			settings.nameText.F(value);
		}
		public int GetIterations()
		{
			return settings.orderIndex;
		}
		public void SetIterations(int value)
		{
			settings.orderIndex = value;
		}
		public bool IsStreamingMode()
		{
			return settings.isLocked;
		}
		public void SetStreamingMode(bool value)
		{
			settings.isLocked = value;
		}
		/// <summary>
		/// Returns the cipher mode index stored in BytesConsumed, the same value SetCipherMode
		/// writes and ApplyCipherMode consumes.
		/// </summary>
		public int ThrowPendingErrors()
		{
			return BytesConsumed;
		}
		public void SetCipherMode(int value)
		{
			BytesConsumed = value;
		}
		public int GetPaddingIndex()
		{
			return paddingIndex;
		}
		public void SetPaddingIndex(int value)
		{
			paddingIndex = value;
		}
		/// <summary>
		/// Block size in bits. It is the explicit override when one has been set, and otherwise the
		/// value read from the current algorithm.
		/// </summary>
		public int GetSyncRoot()
		{
			int blockSize;
			bool useDefault = blockSizeOverride == 0;
			if (!useDefault)
			{
				blockSize = blockSizeOverride;
			}
			else
			{
				blockSize = this.GetDefaultBlockSize();
			}
			return blockSize;
		}
		public void SetBlockSizeOverride(int value)
		{
			blockSizeOverride = value;
		}
		public void ApplyBlockSize(int value)
		{
			OpmlException.ConfigureCipher<SymmetricAlgorithm>(CryptoAlgorithm, value, 359, 'ř');
		}
		/// <summary>
		/// Any CryptographicException from the algorithm is reported as OpmlException 108.
		/// </summary>
		public int GetKeySize()
		{
			int keySize;
			try
			{
				keySize = CryptoHelper.GetBlockSize(CryptoAlgorithm);
			}
			catch (System.Security.Cryptography.CryptographicException)
			{
				throw new OpmlException(108, "Key size is not valid for this algorithm.");
			}
			return keySize;
		}
		public void SetKeySize(int value)
		{
			try
			{
				CryptoHelper.SetBlockSize(CryptoAlgorithm, value);
			}
			catch (System.Security.Cryptography.CryptographicException)
			{
				throw new OpmlException(108, "Key size is not valid for this algorithm.");
			}
		}
		/// <summary>
		/// In-memory input that PrepareStreams reads when neither an input stream nor an input file
		/// path has been given.
		/// </summary>
		public byte[] GetKeyMaterial()
		{
			return inputBytes.r();
		}
		public void SetKeyMaterial(byte[] value)
		{
			this.ResetPhase();
			inputBytes.F(value);
		}
		/// <summary>
		/// After ProcessStream has written to an internal StreamBuffer, CloseStreams copies that
		/// buffer's bytes into titleText, so this returns the processed output.
		/// </summary>
		public byte[] GetIvBytes()
		{
			return settings.titleText.r();
		}
		public string GetTimeout2()
		{
			return inputFile.o();
		}
		/// <summary>
		/// Stores the input file path. PrepareStreams opens a file reader on it when no input
		/// stream has been set.
		/// </summary>
		public void ParseInteger(string value)
		{
			this.ResetPhase();
			inputFile.x(value);
		}
		public string GetOutputFileName()
		{
			return settings.pathText.o();
		}
		/// <summary>
		/// Stores the output file path. PrepareStreams creates a FileOutputStream on it when no
		/// output stream has been set.
		/// </summary>
		public void QueryProperty(string value)
		{
			this.ResetPhase();
			settings.pathText.x(value);
		}
		public void SetAlgorithmId(int value)
		{
			algorithmId = value;
		}
		public int GetError()
		{
			return algorithmId;
		}
		/// <summary>
		/// When true, ProcessStream Base64-encodes encrypted output chunk by chunk. When
		/// decrypting, it first passes each input chunk through SignatureCryptoHelper.AppendBytes.
		/// </summary>
		public bool GetBufferedMode()
		{
			return settings.isNullable;
		}
		public void SetBufferedMode(bool value)
		{
			settings.isNullable = value;
		}
		/// <summary>
		/// When false, PrepareStreams throws 111 for an output path that
		/// SignatureCryptoHelper.IsWellFormed accepts, unless an output stream was set explicitly.
		/// </summary>
		public bool GetOverwrite()
		{
			return settings.isEnabled;
		}
		public void SetOverwrite(bool value)
		{
			settings.isEnabled = value;
		}
		/// <summary>
		/// When true, encryption writes the IV ahead of the ciphertext and decryption reads the
		/// first IV-sized bytes of input as the IV.
		/// </summary>
		public bool GetIncludeIv()
		{
			return settings.isHidden;
		}
		public void BooleanToDigit(bool value)
		{
			settings.isHidden = value;
		}
		/// <summary>
		/// When true, AEAD encryption appends the tag to the output and AEAD decryption expects the
		/// tag as the last bytes of input. It also lifts the requirement to set AuthTag before
		/// decrypting.
		/// </summary>
		public bool GetIncludeAuthTag()
		{
			return ReadCompleted;
		}
		public void SetIncludeAuthTag(bool value)
		{
			ReadCompleted = value;
		}
		/// <summary>
		/// FramesSent holds the tag length in bits. TransformData divides it by 8, so the default
		/// of 128 gives a 16-byte tag.
		/// </summary>
		public void SetAuthTagLength(int value)
		{
			FramesSent = value;
		}
		public int GetAuthTagLength()
		{
			return FramesSent;
		}
		/// <summary>
		/// rootText is what InitializeTransform hands to the deriver as the password. Key and IV
		/// derivation runs only while it is non-empty.
		/// </summary>
		public void SetSalt(string value)
		{
			settings.rootText.x(value);
		}
		public string GetSalt()
		{
			return settings.rootText.o();
		}
		/// <summary>
		/// Variant 0 selects XXTEA, 1 selects XTEA and 2 selects TEA. Any other value is stored but
		/// leaves CryptoAlgorithm unchanged. Creation failures become OpmlException 101.
		/// </summary>
		public void ApplyTeaVariant(int value)
		{
			settings.precision = value;
			try
			{
				bool skip = !(settings.precision == 0);
				if (!skip)
				{
					CryptoAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("xxtea");
				}
				else
				{
					skip = !(settings.precision == 1);
					if (!skip)
					{
						CryptoAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("xtea");
					}
					else
					{
						skip = !(settings.precision == 2);
						if (!skip)
						{
							CryptoAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("tea");
						}
					}
				}
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new OpmlException(101, OperationDispatcher.GetExceptionMessage<System.Exception>(ex, 'ĩ', 262));
			}
		}
		public int GetTeaVariant()
		{
			return settings.precision;
		}
		/// <summary>
		/// The rounds value is always stored, but it reaches the algorithm only for variant 2
		/// (through SetKeySize) or variant 1 (through Y). The casts require CryptoAlgorithm to be
		/// the object that ApplyTeaVariant created.
		/// </summary>
		public void SetTeaRounds(int value)
		{
			settings.scale = value;
			bool skip = !(settings.precision == 2);
			if (!skip)
			{
				((TeaSymmetricAlgorithm)(object)CryptoAlgorithm).SetKeySize(settings.scale);
			}
			else
			{
				skip = !(settings.precision == 1);
				if (!skip)
				{
					((XteaCipher)(object)CryptoAlgorithm).Y(settings.scale);
				}
			}
		}
		/// <summary>
		/// For ChaCha20, InitializeTransform passes this value to SetCounter on the algorithm or on
		/// the AEAD wrapper.
		/// </summary>
		public void SetInitialCounter(long value)
		{
			settings.createdTicks = value;
		}
		public long GetInitialCounter()
		{
			return settings.createdTicks;
		}
		public void SetHashAlgorithm(string value)
		{
			settings.commentText.x(value);
		}
		public virtual void SetAuthTag(byte[] value)
		{
			authTag.F(value);
		}
		public virtual byte[] GetAuthTag()
		{
			return authTag.r();
		}
		/// <summary>
		/// Clears any previous tag first, so the text replaces the tag instead of extending it.
		/// </summary>
		public void SetAuthTagFromHex(string value)
		{
			authTag.l();
			SignatureCryptoHelper.AppendEncodedString(value, authTag);
		}
		/// <summary>
		/// Rebuilt on every call as Base64 of the current tag. It is empty when no tag is held.
		/// </summary>
		public string GetAuthTagText()
		{
			string text;
			authTagText.l();
			bool skip = !(authTag.Q() > 0);
			if (!skip)
			{
				SignatureCryptoHelper.AppendBase64(authTag.r(), authTag.Q(), authTagText);
			}
			text = authTagText.o();
			return text;
		}
		public void SetAdditionalAuthDataText(string value)
		{
			additionalAuthDataText.x(value);
		}
		/// <summary>
		/// Text that was set or produced earlier is returned as it stands. Base64 of the bytes is
		/// generated only when no text exists yet and bytes are present, and that text is then kept
		/// for later calls.
		/// </summary>
		public string GetAdditionalAuthDataText()
		{
			string text;
			bool skip = additionalAuthDataText.Q() > 0 || !(additionalAuthData.Q() > 0);
			if (!skip)
			{
				SignatureCryptoHelper.AppendBase64(additionalAuthData.r(), additionalAuthData.Q(), additionalAuthDataText);
			}
			text = additionalAuthDataText.o();
			return text;
		}
		public void SetAdditionalAuthData(byte[] value)
		{
			// Clearing the text makes InitializeTransform use these bytes instead of re-parsing
			// old text, and makes the getter re-encode them.
			additionalAuthDataText.l();
			additionalAuthData.F(value);
		}
		public byte[] GetAdditionalAuthData()
		{
			return additionalAuthData.r();
		}
		public bool IsChaChaAeadEnabled()
		{
			return chaChaAead;
		}
		public void SetChaChaAeadEnabled(bool value)
		{
			chaChaAead = value;
		}
		public bool GetCloseInputStream()
		{
			return settings.isIndexed;
		}
		public void SetCloseInputStream(bool value)
		{
			settings.isIndexed = value;
		}
		public void EncryptStream()
		{
			this.ProcessStream(true);
		}
		public void DecryptStream()
		{
			this.ProcessStream(false);
		}
		/// <summary>
		/// The whole array is passed as input. With isFinal false, trailing bytes stay buffered in
		/// pendingData until a later call with isFinal true.
		/// </summary>
		public byte[] EncryptBytes(byte[] data, bool isFinal)
		{
			return this.TransformData(true, data, data.Length, isFinal);
		}
		public byte[] DecryptBytes(byte[] data, bool isFinal)
		{
			return this.TransformData(false, data, data.Length, isFinal);
		}
		public virtual void ResetSession()
		{
			this.ResetInternalState();
		}
		/// <summary>
		/// An explicitly set input stream takes precedence over the input file and the in-memory
		/// bytes. It is closed after processing only when CloseInputStream is true.
		/// </summary>
		public void SetInputStream(StreamAdapter stream)
		{
			settings.keyInfo = stream;
		}
		public void SetOutputStreamTarget(StreamAdapter stream)
		{
			outputStream = stream;
		}
		/// <summary>
		/// Matches the property name in a fixed order. For each match, the current value is
		/// returned as text when config.i() is true, and otherwise the value from config is stored.
		/// Names that match nothing go to SessionBase.
		/// </summary>
		internal protected override string ApplyConfigProperty(IConfigReader config)
		{
			string result = "";
			bool skip = !config.r("CloseInputStreamAfterProcessing");
			if (!skip)
			{
				skip = !config.i();
				if (!skip)
				{
					result = "" + settings.isIndexed;
				}
				else
				{
					settings.isIndexed = config.a();
				}
			}
			else
			{
				skip = !config.r("CloseOutputStreamAfterProcessing");
				if (!skip)
				{
					skip = !config.i();
					if (!skip)
					{
						result = "" + settings.isReadOnly;
					}
					else
					{
						settings.isReadOnly = config.a();
					}
				}
				else
				{
					// BlockSize is not handled for RC4 or ChaCha20. For those, the name falls
					// through to the remaining checks and finally to the base class.
					skip = !config.r("BlockSize") || this.IsStreamAlgorithm();
					if (!skip)
					{
						skip = !config.i();
						if (!skip)
						{
							result = "" + GetSyncRoot();
						}
						else
						{
							this.SetBlockSizeOverride(config.c());
						}
					}
					else
					{
						skip = !config.r("KeySize");
						if (!skip)
						{
							skip = !config.i();
							if (!skip)
							{
								result = "" + GetKeySize();
							}
							else
							{
								SetKeySize(config.c());
							}
						}
						else
						{
							// IncludeIV is not handled for RC4 (id 6) and falls through in the
							// same way.
							skip = !config.r("IncludeIV") || algorithmId == 6;
							if (!skip)
							{
								skip = !config.i();
								if (!skip)
								{
									result = "" + GetIncludeIv();
								}
								else
								{
									this.BooleanToDigit(config.a());
								}
							}
							else
							{
								skip = !config.r("IncludeAuthTag");
								if (!skip)
								{
									skip = !config.i();
									if (!skip)
									{
										result = "" + GetIncludeAuthTag();
									}
									else
									{
										this.SetIncludeAuthTag(config.a());
									}
								}
								else
								{
									skip = !config.r("TeaRounds");
									if (!skip)
									{
										skip = !config.i();
										if (!skip)
										{
											result = "" + settings.scale;
										}
										else
										{
											this.SetTeaRounds(config.c());
										}
									}
									else
									{
										skip = !config.r("XTEAAlgorithm");
										if (!skip)
										{
											skip = !config.i();
											if (!skip)
											{
												result = "" + xteaVariant;
											}
											else
											{
												xteaVariant = config.c();
											}
										}
										else
										{
											skip = !config.r("KeyPasswordAlgorithm");
											if (!skip)
											{
												skip = !config.i();
												if (!skip)
												{
													result = "" + settings.commentText.o();
												}
												else
												{
													this.SetHashAlgorithm(config.K());
												}
											}
											else
											{
												skip = !config.r("UseFIPSCompliantAPI");
												if (!skip)
												{
													skip = !config.i();
													if (!skip)
													{
														result = base.ApplyConfigProperty(config);
													}
													else
													{
														// The algorithm is rebuilt only when the FIPS flag
														// actually changes. Rebuilding creates a new
														// CryptoAlgorithm, so values such as a key size
														// applied to the old object are discarded.
														skip = SessionBase.FipsCompliant == config.a();
														if (!skip)
														{
															base.ApplyConfigProperty(config);
															this.InitializeAlgorithm();
														}
													}
												}
												else
												{
													skip = !config.r("CipherMode");
													if (!skip)
													{
														skip = !config.i();
														if (!skip)
														{
															result = "" + this.ThrowPendingErrors();
														}
														else
														{
															this.SetCipherMode(config.c());
														}
													}
													else
													{
														skip = !config.r("KeyPasswordSalt");
														if (!skip)
														{
															skip = !config.i();
															if (!skip)
															{
																result = "" + settings.typeText.o();
															}
															else
															{
																settings.typeText.x(config.K());
															}
														}
														else
														{
															skip = !config.r("DigestPasswordIterations");
															if (!skip)
															{
																skip = !config.i();
																if (!skip)
																{
																	result = "" + settings.orderIndex;
																}
																else
																{
																	settings.orderIndex = config.c();
																}
															}
															else
															{
																skip = !config.r("AdditionalAuthData");
																if (!skip)
																{
																	skip = !config.i();
																	if (!skip)
																	{
																		result = GetAdditionalAuthDataText();
																	}
																	else
																	{
																		this.SetAdditionalAuthDataText(config.K());
																	}
																}
																else
																{
																	skip = !config.r("AuthTag");
																	if (!skip)
																	{
																		skip = !config.i();
																		if (!skip)
																		{
																			result = GetAuthTagText();
																		}
																		else
																		{
																			SetAuthTagFromHex(config.K());
																		}
																	}
																	else
																	{
																		skip = !config.r("AuthTagLength");
																		if (!skip)
																		{
																			skip = !config.i();
																			if (!skip)
																			{
																				result = "" + FramesSent;
																			}
																			else
																			{
																				FramesSent = config.c();
																			}
																		}
																		else
																		{
																			skip = !config.r("InitialCounter");
																			if (!skip)
																			{
																				skip = !config.i();
																				if (!skip)
																				{
																					result = "" + GetInitialCounter();
																				}
																				else
																				{
																					SetInitialCounter(config.o());
																				}
																			}
																			else
																			{
																				skip = !config.r("IVLength");
																				if (!skip)
																				{
																					skip = !config.i();
																					if (!skip)
																					{
																						result = "" + BufferedCount;
																					}
																					else
																					{
																						BufferedCount = config.c();
																					}
																				}
																				else
																				{
																					skip = !config.r("ChaChaAEAD");
																					if (!skip)
																					{
																						skip = !config.i();
																						if (!skip)
																						{
																							result = "" + chaChaAead;
																						}
																						else
																						{
																							chaChaAead = config.a();
																						}
																					}
																					else
																					{
																						result = base.ApplyConfigProperty(config);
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
		/// Clears every buffer and closes only the streams this instance owns. It then restores
		/// defaults: a 128-bit tag, 64 TEA rounds, TEA variant 0, and iterations -1, which
		/// InitializeTransform treats as automatic. The algorithm id, hash name, block size
		/// override, IncludeIV, IncludeAuthTag, IV length and ChaCha AEAD flag are left as they
		/// are.
		/// </summary>
		internal protected virtual void ResetInternalState()
		{
			this.ResetPhase();
			inputBytes.l();
			settings.titleText.l();
			inputFile.l();
			settings.pathText.l();
			outputData.e();
			pendingData.e();
			settings.nameText.l();
			ResultBuffer.l();
			IvBuffer.l();
			settings.defaultText.l();
			settings.rootText.l();
			settings.typeText.l();
			additionalAuthData.l();
			authTag.l();
			additionalAuthDataText.l();
			authTagText.l();
			this.CloseStreams();
			totalLength = 0L;
			settings.sizeLimit = 0L;
			FramesSent = 128;
			settings.isEnabled = false;
			settings.isNullable = false;
			paddingIndex = 0;
			BytesConsumed = 0;
			settings.createdTicks = 0L;
			xteaVariant = 0;
			settings.scale = 64;
			settings.precision = 0;
			settings.orderIndex = -1;
		}
		/// <summary>
		/// Replaces CryptoAlgorithm with a new instance for algorithmId. Id 7 goes through
		/// ApplyTeaVariant using the stored variant, and ids outside 0 to 11 throw 101. Creation
		/// errors are rethrown as 101.
		/// </summary>
		internal protected virtual void InitializeAlgorithm()
		{
			try
			{
				int algorithm = algorithmId;
				switch (algorithm)
				{
				case 0:
					CryptoAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("aes");
					break;
				case 3:
					CryptoAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("des");
					break;
				case 4:
					CryptoAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("idea");
					break;
				case 5:
					CryptoAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("rc2");
					break;
				case 6:
					CryptoAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("rc4");
					break;
				case 11:
					CryptoAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("chacha20");
					break;
				case 8:
					CryptoAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("3des");
					break;
				case 1:
					CryptoAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("blowfish");
					break;
				case 9:
					CryptoAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("twofish");
					break;
				case 2:
					CryptoAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("cast5");
					break;
				case 7:
				{
					bool unsupported = settings.precision != 0 && settings.precision != 1 && !(settings.precision == 2);
					if (!unsupported)
					{
						this.ApplyTeaVariant(settings.precision);
					}
					else
					{
						throw new OpmlException(101, "Unsupported algorithm");
					}
					break;
				}
				case 10:
					CryptoAlgorithm = CryptoHelper.CreateSymmetricAlgorithm("Rijndael");
					break;
				default:
					throw new OpmlException(101, "Unsupported algorithm");
				}
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new OpmlException(101, OperationDispatcher.GetExceptionMessage<System.Exception>(ex, 'Ò', 253));
			}
		}
		/// <summary>
		/// Only applies to TEA-family algorithms. For XXTEA with a block size above 2048 bits,
		/// padding indices 0, 3 and 4 throw 119; for example, a 4096-bit block with padding 0
		/// fails. Rounds are then reapplied, and for XTEA the xteaVariant value is passed through
		/// M.
		/// </summary>
		internal protected virtual void ValidateSettings(bool encrypting)
		{
			bool skip = !(algorithmId == 7);
			if (!skip)
			{
				skip = !(settings.precision == 0);
				if (!skip)
				{
					skip = (GetSyncRoot() <= 2048 || this.GetPaddingIndex() != 0 && this.GetPaddingIndex() != 3 && !(this.GetPaddingIndex() == 4));
					if (!skip)
					{
						throw new OpmlException(119, "Invalid PaddingMode.");
					}
				}
				this.SetTeaRounds(settings.scale);
				skip = !(settings.precision == 1);
				if (!skip)
				{
					((XteaCipher)(object)CryptoAlgorithm).M(xteaVariant);
				}
			}
		}
		/// <summary>
		/// Resets the progress counters, then picks the input in this order: the explicit stream,
		/// the input file, then inputBytes. isPrimary marks an input this call opened, or an
		/// explicit one the caller asked to close. Output follows the same pattern: the explicit
		/// stream, a file, or an internal StreamBuffer.
		/// </summary>
		private void PrepareStreams()
		{
			settings.sizeLimit = 0L;
			totalLength = 0L;
			// The overwrite check throws only when there is no explicit output stream, a path is
			// set, Overwrite is false and SignatureCryptoHelper.IsWellFormed accepts the path.
			bool skip = outputStream != null || settings.pathText.Q() <= 0 || settings.isEnabled || !(SignatureCryptoHelper.IsWellFormed(settings.pathText.o()));
			if (!skip)
			{
				throw new OpmlException(111, "OutputFile already exists and Overwrite is False.");
			}
			settings.isUnique = false;
			settings.isPrimary = false;
			bool fromFile;
			fromFile = false;
			skip = !(settings.keyInfo == null);
			if (!skip)
			{
				settings.isPrimary = true;
				skip = inputFile.Q() <= 0;
				if (!skip)
				{
					fromFile = true;
					try
					{
						object reader = new FileStreamReader(inputFile.o());
						settings.keyInfo = (StreamAdapter)reader;
					}
					catch (System.IO.FileNotFoundException ex)
					{
						throw new OpmlException(305, "An I/O exception has occurred: " + OpmlException.GetErrorText(ex));
					}
				}
				else
				{
					object reader = new ByteStream2(inputBytes.r());
					settings.keyInfo = (StreamAdapter)reader;
				}
			}
			else
			{
				settings.isPrimary = settings.isIndexed;
			}
			// A length that cannot be read becomes -1, which makes AdvanceProgress report a
			// percentage of -1.
			try
			{
				skip = !(fromFile);
				if (!skip)
				{
					totalLength = SignatureCryptoHelper.GetStringLength(inputFile.o());
				}
				else
				{
					totalLength = settings.keyInfo.ReadLength();
				}
			}
			catch (System.IO.IOException)
			{
				totalLength = -1L;
			}
			skip = !(outputStream == null);
			if (!skip)
			{
				settings.isUnique = true;
				skip = settings.pathText.Q() <= 0;
				if (!skip)
				{
					try
					{
						outputStream = new FileOutputStream(settings.pathText.o());
					}
					catch (System.IO.FileNotFoundException ex)
					{
						throw new OpmlException(306, "An I/O exception has occurred: " + OpmlException.GetErrorText(ex));
					}
				}
				else
				{
					outputStream = new StreamBuffer();
				}
			}
			else
			{
				settings.isUnique = settings.isReadOnly;
			}
		}
		/// <summary>
		/// Closes only the streams marked as owned. An internal StreamBuffer has its bytes copied
		/// into titleText before closing, so GetIvBytes can return them. IOExceptions become
		/// OpmlException with SessionBase.RecordWriteErrorCode.
		/// </summary>
		private void CloseStreams()
		{
			try
			{
				bool skip = !(settings.isPrimary);
				if (!skip)
				{
					skip = !(settings.keyInfo != null);
					if (!skip)
					{
						settings.keyInfo.Close();
						settings.keyInfo = null;
					}
				}
				skip = !(settings.isUnique);
				if (!skip)
				{
					skip = !(outputStream != null);
					if (!skip)
					{
						skip = !(outputStream is StreamBuffer);
						if (!skip)
						{
							settings.titleText.F(((StreamBuffer)outputStream).ToBytes());
						}
						outputStream.Close();
						outputStream = null;
					}
				}
			}
			catch (System.IO.IOException)
			{
				throw new OpmlException(SessionBase.RecordWriteErrorCode, "Error writing data.");
			}
		}
		/// <summary>
		/// Builds CryptoTransform for one direction. The steps run in order: validation,
		/// replacement with an AEAD cipher for GCM or ChaCha20 AEAD, mode, padding and block size,
		/// optional password derivation, key and IV or nonce, AEAD data and tag, then creation of
		/// the transform. Mode and padding must be applied to the final CryptoAlgorithm object, so
		/// they come after the AEAD replacement.
		/// </summary>
		private void InitializeTransform(bool encrypting)
		{
			this.ValidateSettings(encrypting);
			bool isGcm = this.IsAesGcm();
			int aeadKind = this.GetAeadKind();
			bool isAead = !(aeadKind == 2);
			bool skip = !isAead;
			if (!skip)
			{
				skip = !isGcm;
				if (!skip)
				{
					try
					{
						CryptoAlgorithm = AeadCipher.CreateAesGcm();
					}
					catch (System.Security.Cryptography.CryptographicException)
					{
					}
				}
				else
				{
					try
					{
						CryptoAlgorithm = AeadCipher.CreateById(aeadKind);
					}
					catch (System.Security.Cryptography.CryptographicException)
					{
					}
				}
			}
			this.ApplyCipherMode(BytesConsumed);
			this.ApplyPadding(paddingIndex);
			skip = !(this.HasBlockSizeOverride());
			if (!skip)
			{
				this.ApplyBlockSizeOverride(blockSizeOverride);
			}
			try
			{
				// Key size is in bits and converted to bytes. The IV size comes from GetIvSize: 12
				// for GCM, IVLength for ChaCha20, otherwise the block size divided by 8.
				int keySize = this.GetKeySize() / 8;
				int ivSize = this.GetIvSize(this.GetSyncRoot());
				// With a password set, the derived key and IV overwrite any key or IV set
				// directly.
				skip = settings.rootText.Q() <= 0;
				if (!skip)
				{
					byte[] derivedKey = new byte[keySize];
					byte[] derivedIv = new byte[ivSize];
					this.ValidateKeyPasswordAlgorithm();
					ByteBuffer3 hashName = new ByteBuffer3();
					hashName.x(settings.commentText.o());
					hashName.pi("-", "");
					hashName.pi("_", "");
					hashName.P();
					int iterations = 0;
					// With iterations left at -1, the count is 10, or HmacIterations (10000) when
					// the processed hash name passes the hi("HMAC") test. Any explicit
					// DigestPasswordIterations value is used unchanged.
					skip = !(settings.orderIndex == -1);
					if (!skip)
					{
						iterations = 10;
						skip = hashName.hi("HMAC") < 0;
						if (!skip)
						{
							iterations = HmacIterations;
						}
					}
					else
					{
						iterations = settings.orderIndex;
					}
					ByteBuffer3 salt = new ByteBuffer3();
					// A salt is used only when typeText has at least two characters and the first
					// two are alphanumeric. Otherwise the deriver runs without one.
					skip = settings.typeText.Q() < 2 || !SignatureCryptoHelper.IsAlphanumeric(settings.typeText.hx(0)) || !SignatureCryptoHelper.IsAlphanumeric(settings.typeText.hx(1));
					if (!skip)
					{
						salt.F(BufferHelper.g(8, settings.typeText.r()));
					}
					HmacComputer deriver = new HmacComputer();
					skip = salt.Q() <= 0;
					if (!skip)
					{
						deriver.SetSalt(salt.r());
					}
					deriver.SetHashName(hashName.o());
					deriver.SetPassword(settings.rootText.o());
					deriver.ComputeIndexedBlock(iterations, derivedKey, derivedIv);
					ResultBuffer.B(derivedIv, ivSize);
					settings.nameText.B(derivedKey, keySize);
				}
				// For GCM encryption, throws 129 when IvBuffer passes z against the current IV and
				// settings.defaultText passes z against the current key. defaultText is set to the
				// key further down after every GCM encryption setup.
				skip = !isGcm || !encrypting || !IvBuffer.z(ResultBuffer.r(), ResultBuffer.Q()) || !settings.defaultText.z(settings.nameText.r(), settings.nameText.Q());
				if (!skip)
				{
					throw new OpmlException(129, "Cannot reuse IV for AES GCM encryption.");
				}
				skip = settings.nameText.Q() > 0;
				if (!skip)
				{
					throw new OpmlException(102, "No Key specified.");
				}
				Rc2CipherHelper.SetKey<SymmetricAlgorithm>(CryptoAlgorithm, settings.nameText.r(), 'î', 181);
				IvBuffer.hB(ResultBuffer);
				// An IV is required except for RC4 and cipher mode 1. When it is missing,
				// decryption throws 103, while encryption calls SignatureCryptoHelper.AppendInt on
				// IvBuffer with the IV size.
				skip = algorithmId == 6 || this.ThrowPendingErrors() == 1;
				if (!skip)
				{
					skip = IvBuffer.Q() > 0;
					if (!skip)
					{
						skip = encrypting;
						if (!skip)
						{
							throw new OpmlException(103, "IV must be specified.");
						}
						SignatureCryptoHelper.AppendInt(IvBuffer, ivSize);
					}
				}
				skip = IvBuffer.Q() <= 0;
				if (!skip)
				{
					skip = !isAead;
					if (!skip)
					{
						// AEAD ciphers take the IV as a nonce, and a nonce TrySetNonce rejects
						// raises 123.
						skip = ((AeadCipher)(object)CryptoAlgorithm).TrySetNonce(IvBuffer.r());
						if (!skip)
						{
							throw new OpmlException(123, "Specified IV is not a valid size for this algorithm.");
						}
					}
					else
					{
						MelmeTro.src.createResources_mirorel.Y<SymmetricAlgorithm>(CryptoAlgorithm, IvBuffer.r(), 897, 931);
					}
				}
				skip = !isAead;
				if (!skip)
				{
					// Text set through AdditionalAuthData is hex-decoded into the byte buffer and
					// replaces any bytes set directly. Non-hex text throws 127.
					skip = additionalAuthDataText.Q() <= 0;
					if (!skip)
					{
						skip = SignatureCryptoHelper.IsHexString(additionalAuthDataText.o());
						if (!skip)
						{
							throw new OpmlException(127, "AdditionalAuthData must be hex encoded.");
						}
						additionalAuthData.l();
						SignatureCryptoHelper.AppendEncodedString(additionalAuthDataText.o(), additionalAuthData);
					}
					((AeadCipher)(object)CryptoAlgorithm).SetAssociatedData(additionalAuthData.r());
					skip = !encrypting;
					if (!skip)
					{
						skip = !isGcm;
						if (!skip)
						{
							settings.defaultText.x(settings.nameText.o());
						}
					}
					else
					{
						// When decrypting, an explicitly set tag is passed to the AEAD cipher
						// through SetNonce, with errors reported as 125. Without one,
						// IncludeAuthTag must be true or 126 is thrown.
						skip = authTag.Q() <= 0;
						if (!skip)
						{
							try
							{
								((AeadCipher)(object)CryptoAlgorithm).SetNonce(authTag.r());
							}
							catch (System.Security.Cryptography.CryptographicException ex)
							{
								throw new OpmlException(125, OpmlException.GetErrorText(ex));
							}
						}
						else
						{
							skip = ReadCompleted;
							if (!skip)
							{
								throw new OpmlException(126, "AuthTag must be specified.");
							}
						}
					}
					skip = FramesSent <= 0;
					if (!skip)
					{
						try
						{
							((AeadCipher)(object)CryptoAlgorithm).SetTagLength(FramesSent);
						}
						catch (System.Security.Cryptography.CryptographicException ex)
						{
							throw new OpmlException(125, OpmlException.GetErrorText(ex));
						}
					}
				}
				skip = isAead;
				if (!skip)
				{
					skip = !(algorithmId == CryptoStreamProcessor.AlgorithmChaCha20);
					if (!skip)
					{
						((ChaChaSymmetricAlgorithm)(object)CryptoAlgorithm).SetCounter(GetInitialCounter());
					}
					skip = !(encrypting);
					if (!skip)
					{
						CryptoTransform = CryptoTransformBase.CreateCipherTransform<SymmetricAlgorithm>(CryptoAlgorithm, '̊', '̯');
					}
					else
					{
						CryptoTransform = DebugRequestHandler.CreateDecryptor<SymmetricAlgorithm>(CryptoAlgorithm, 958, 'Ϗ');
					}
				}
				else
				{
					skip = !(chaChaAead);
					if (!skip)
					{
						((AeadWrappers)(object)CryptoAlgorithm).SetCounter(GetInitialCounter());
					}
					skip = !(encrypting);
					if (!skip)
					{
						CryptoTransform = CryptoTransformBase.CreateCipherTransform<SymmetricAlgorithm>((AeadCipher)(object)CryptoAlgorithm, 'ǔ', 'Ǳ');
					}
					else
					{
						CryptoTransform = DebugRequestHandler.CreateDecryptor<SymmetricAlgorithm>((AeadCipher)(object)CryptoAlgorithm, 844, '̽');
					}
				}
				// Feedback modes 5 and 7 map onto OFB and CFB like modes 2 and 3, but they pass
				// false here instead of true.
				skip = !(CryptoTransform is CipherTransformBase);
				if (!skip)
				{
					bool standardFeedback = this.ThrowPendingErrors() != 5 && !(this.ThrowPendingErrors() == 7);
					((CipherTransformBase)(object)CryptoTransform).SetEncrypting(standardFeedback);
				}
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new OpmlException((Exception)ex);
			}
		}
		/// <summary>
		/// Returns the output produced by this chunk. The phase value is 0 when idle, 1 while
		/// collecting an embedded IV, 2 while encrypting and 3 while decrypting. Data a transform
		/// cannot yet finish stays in pendingData between calls, and isFinal flushes it.
		/// </summary>
		private byte[] TransformData(bool encrypting, byte[] data, int length, bool isFinal)
		{
			int index = 0;
			int count = 0;
			int tagSize = FramesSent / 8;
			int written = 0;
			bool isGcm = this.IsAesGcm();
			bool isStream = this.IsStreamAlgorithm();
			int aeadKind = this.GetAeadKind();
			bool isAead = !(aeadKind == 2);
			outputData.e();
			int errorCode;
			byte[] tag;
			// A call in the opposite direction from the active one drops back to idle, forcing a
			// fresh InitializeTransform. A leftover IV-collecting phase is likewise discarded when
			// encrypting.
			bool skip = phase != 2 && phase != 3 || phase == (encrypting ? 2 : 3);
			if (!skip)
			{
				phase = 0;
			}
			skip = !encrypting || !(phase == 1);
			if (!skip)
			{
				phase = 0;
			}
			int blockBytes = GetSyncRoot() / 8;
			int ivSize = GetIvSize(GetSyncRoot());
			skip = phase != 0 && !(phase == 1);
			if (!skip)
			{
				// When decrypting with IncludeIV, the first IV-sized bytes are gathered into
				// ResultBuffer across calls. For example, with a 16-byte IV, a 10-byte first chunk
				// returns empty and stays in phase 1. A following 20-byte chunk supplies 6 more IV
				// bytes and the remaining 14 go on as data.
				skip = !settings.isHidden ? true : encrypting;
				if (!skip)
				{
					skip = !(phase == 0);
					if (!skip)
					{
						ResultBuffer.l();
						phase = 1;
					}
					index = 0;
					while (ResultBuffer.Q() < ivSize && index < length)
					{
						ResultBuffer.P(data[index++]);
					}
					skip = ResultBuffer.Q() >= ivSize;
					if (skip)
					{
						length -= index;
						byte[] remaining = new byte[length];
						SocketHelper.c(data, index, remaining, 0, length);
						data = remaining;
					}
					else
					{
						return SessionBase.EmptyBytes;
					}
				}
				InitializeTransform(encrypting);
				pendingData.e();
				// With IncludeIV, the IV used is written before any ciphertext in this call's
				// output.
				skip = !settings.isHidden || !encrypting;
				if (!skip)
				{
					outputData.d(IvBuffer.r(), IvBuffer.Q());
				}
				phase = encrypting ? 2 : 3;
			}
			pendingData.h(data, length);
			// Block ciphers always hold back at least one block, or one block plus the tag when
			// decrypting AEAD data with an embedded tag. For example, with 16-byte blocks and 40
			// pending bytes, (40/16-1)*16 = 16 bytes are transformed and 24 wait. With a 16-byte
			// tag the formula gives ((40-16)/16-1)*16 = 0. RC4 and ChaCha20 transform everything
			// pending.
			skip = !isGcm || encrypting || !ReadCompleted;
			if (!skip)
			{
				count = ((pendingData.F() - tagSize) / blockBytes - 1) * blockBytes;
			}
			else
			{
				skip = !isAead || encrypting || !ReadCompleted;
				if (!skip)
				{
					count = ((pendingData.F() - FramesSent / 8) / blockBytes - 1) * blockBytes;
				}
				else
				{
					skip = !isStream;
					if (!skip)
					{
						count = pendingData.F();
					}
					else
					{
						count = (pendingData.F() / blockBytes - 1) * blockBytes;
					}
				}
			}
			skip = count <= 0;
			if (!skip)
			{
				try
				{
					byte[] block = new byte[count];
					written = CryptoTransform.TransformBlock(pendingData.i(), 0, count, block, 0);
					outputData.h(block, written);
				}
				catch (System.Exception ex)
				{
					throw new OpmlException(0, OpmlException.GetErrorText(ex));
				}
				pendingData.vw(count);
			}
			skip = !isFinal;
			if (!skip)
			{
				count = pendingData.F();
				// An embedded tag is split off the final bytes and handed to the transform through
				// SetBlock. If fewer bytes than the tag length remain, 128 is thrown.
				skip = !isAead || encrypting || !ReadCompleted;
				if (!skip)
				{
					skip = count >= tagSize;
					if (!skip)
					{
						throw new OpmlException(128, "No AuthTag found!");
					}
					count -= tagSize;
					((IBlockTransform)(object)CryptoTransform).SetBlock(pendingData.vv(count));
				}
				try
				{
					byte[] block = CryptoTransform.TransformFinalBlock(pendingData.i(), 0, count);
					outputData.h(block, block.Length);
				}
				catch (System.Exception ex)
				{
					errorCode = OpmlException.GetErrorCode(ex);
					// Error code 2001 from the final block is reported as 128, "Invalid cipher
					// text"; other codes are passed through unchanged.
					skip = !(errorCode == 2001);
					if (!skip)
					{
						throw new OpmlException(128, "Invalid cipher text.");
					}
					throw new OpmlException(errorCode, OpmlException.GetErrorText(ex));
				}
				// The phase is reset after the final block so that the next call starts a new
				// message.
				this.ResetPhase();
				// After AEAD encryption, the tag from the transform is always kept in authTag for
				// GetAuthTag. It is appended to the output only when IncludeAuthTag is true.
				skip = !isAead || !encrypting;
				if (!skip)
				{
					authTag.l();
					tag = ((IBlockTransform)(object)CryptoTransform).GetBlock();
					skip = !ReadCompleted;
					if (!skip)
					{
						outputData.v(tag);
					}
					authTag.B(tag, tag.Length);
				}
			}
			return outputData.i();
		}
		/// <summary>
		/// Streams input in 262144-byte reads, writing each non-final chunk as it is produced and
		/// reporting progress. It then makes one final TransformData call with empty data. Streams
		/// are closed in finally even when an error is thrown, and I/O errors become 104.
		/// </summary>
		private void ProcessStream(bool encrypting)
		{
			byte[] buffer = new byte[262144];
			int count = 0;
			ByteBuffer3 encoded = new ByteBuffer3();
			this.PrepareStreams();
			try
			{
				bool skip;
				do
				{
					count = settings.keyInfo.Read(buffer);
					skip = count <= 0;
					if (!skip)
					{
						skip = !(settings.isNullable);
						if (!skip)
						{
							encoded.l();
							skip = !(encrypting);
							if (!skip)
							{
								byte[] processed = this.TransformData(encrypting, buffer, count, false);
								SignatureCryptoHelper.AppendBase64(processed, processed.Length, encoded);
								outputStream.WriteRange(encoded.r(), 0, encoded.Q());
							}
							else
							{
								SignatureCryptoHelper.AppendBytes(buffer, 0, count, encoded);
								outputStream.WriteBytes(this.TransformData(encrypting, encoded.r(), encoded.Q(), false));
							}
						}
						else
						{
							outputStream.WriteBytes(this.TransformData(encrypting, buffer, count, false));
						}
					}
					this.AdvanceProgress(count);
				} while (count > 0);
				// After the loop, count is never positive, so this throws 112 only when
				// decrypting, when the transform never reached phase 3 and when the algorithm is
				// not RC4. An empty input while decrypting is one such case.
				skip = count > 0 || encrypting || phase == 3 || algorithmId == 6;
				if (!skip)
				{
					throw new OpmlException(112, "Input cannot be empty.");
				}
				buffer = this.TransformData(encrypting, SessionBase.EmptyBytes, 0, true);
				skip = !(settings.isNullable && encrypting);
				if (!skip)
				{
					encoded.l();
					SignatureCryptoHelper.AppendBase64(buffer, buffer.Length, encoded);
				}
				else
				{
					encoded.F(buffer);
				}
				outputStream.WriteRange(encoded.r(), 0, encoded.Q());
			}
			catch (System.IO.IOException ex)
			{
				throw new OpmlException(104, "An I/O exception has occurred: " + OpmlException.GetErrorText(ex));
			}
			finally
			{
				this.CloseStreams();
			}
		}
		/// <summary>
		/// Forces the next TransformData call to re-run InitializeTransform.
		/// </summary>
		private void ResetPhase()
		{
			phase = 0;
		}
		/// <summary>
		/// Maps the padding indices onto System.Security.Cryptography.PaddingMode: 0 to PKCS7, 1 to
		/// Zeros, 2 to None, 3 to ANSIX923 and 4 to ISO10126. Any other index is passed on as -1.
		/// </summary>
		private void ApplyPadding(int padding)
		{
			this.ResetPhase();
			int mode = -1;
			bool skip = !(padding == 0);
			if (!skip)
			{
				mode = 2;
			}
			else
			{
				skip = !(padding == 1);
				if (!skip)
				{
					mode = 3;
				}
				else
				{
					skip = !(padding == 2);
					if (!skip)
					{
						mode = 1;
					}
					else
					{
						skip = !(padding == 3);
						if (!skip)
						{
							mode = 4;
						}
						else
						{
							skip = !(padding == 4);
							if (!skip)
							{
								mode = 5;
							}
						}
					}
				}
			}
			CryptoHelper.SetPadding(CryptoAlgorithm, (System.Security.Cryptography.PaddingMode)mode);
		}
		/// <summary>
		/// Maps the mode indices onto System.Security.Cryptography.CipherMode: 0 to CBC, 1 to ECB,
		/// 2 and 5 to OFB, 3 and 7 to CFB, 4 to CTS. For 6 (GCM) nothing is set, and unknown
		/// indices throw 101.
		/// </summary>
		private void ApplyCipherMode(int cipherMode)
		{
			this.ResetPhase();
			int mode = 0;
			int selected = cipherMode;
			switch (selected)
			{
			case 0:
				mode = 1;
				break;
			case 1:
				mode = 2;
				break;
			case 2:
			case 5:
				mode = 3;
				break;
			case 3:
			case 7:
				mode = 4;
				break;
			case 4:
				mode = 5;
				break;
			case 6:
				return;
			default:
				throw new OpmlException(101, "Invalid CipherMode.");
			}
			CryptoHelper.SetCipherMode(CryptoAlgorithm, (System.Security.Cryptography.CipherMode)mode);
		}
		/// <summary>
		/// The hash name is accepted as soon as either the first hi-based test or the second
		/// c-based test returns. Names that pass neither throw 101.
		/// </summary>
		private void ValidateKeyPasswordAlgorithm()
		{
			ByteBuffer3 name = new ByteBuffer3();
			name.x(settings.commentText.o());
			name.v();
			bool check = name.hi("hmac") != 0 || name.hi("ripemd160") < 0 && name.hi("sha1") < 0 && name.hi("md5") < 0 && name.hi("sha224") < 0 && name.hi("sha256") < 0 && name.hi("sha384") < 0 && name.hi("sha512") < 0;
			if (!check)
			{
				return;
			}
			check = !name.c("sha1") && !name.c("md5") && !name.c("md2");
			if (!check)
			{
				return;
			}
			throw new OpmlException(101, "Invalid KeyPasswordAlgorithm.");
		}
		/// <summary>
		/// Returns bytes. For example, a 128-bit block gives 16, while GCM always uses 12 and
		/// ChaCha20 uses the IVLength value.
		/// </summary>
		private int GetIvSize(int blockSize)
		{
			int size;
			bool skip = !(this.IsAesGcm());
			if (!skip)
			{
				size = 12;
			}
			else
			{
				skip = !(algorithmId == CryptoStreamProcessor.AlgorithmChaCha20);
				if (!skip)
				{
					size = BufferedCount;
				}
				else
				{
					size = blockSize / 8;
				}
			}
			return size;
		}
		/// <summary>
		/// GCM counts only with AES (id 0). Rijndael with mode 6 is not treated as AEAD.
		/// </summary>
		private bool IsAesGcm()
		{
			return BytesConsumed == 6 && algorithmId == 0;
		}
		/// <summary>
		/// Returns 0 for AES-GCM, 1 for ChaCha20 with ChaChaAEAD enabled and 2 otherwise. Callers
		/// treat every value except 2 as AEAD and pass the value to AeadCipher.CreateById.
		/// </summary>
		private int GetAeadKind()
		{
			int kind;
			bool skip = !(this.IsAesGcm());
			if (!skip)
			{
				kind = 0;
			}
			else
			{
				skip = algorithmId != CryptoStreamProcessor.AlgorithmChaCha20 || !chaChaAead;
				if (!skip)
				{
					kind = 1;
				}
				else
				{
					kind = 2;
				}
			}
			return kind;
		}
		private bool IsStreamAlgorithm()
		{
			return algorithmId == 6 || algorithmId == CryptoStreamProcessor.AlgorithmChaCha20;
		}
		/// <summary>
		/// The override is applied only when it is positive and differs from the algorithm's
		/// current value, so an unchanged size leaves the algorithm untouched.
		/// </summary>
		private bool HasBlockSizeOverride()
		{
			return blockSizeOverride > 0 && !(blockSizeOverride == GetDefaultBlockSize());
		}
		private int GetDefaultBlockSize()
		{
			return CryptoHelper.GetKeySize(CryptoAlgorithm);
		}
		/// <summary>
		/// An unsupported size becomes 107. Both IV buffers are then passed through hF with the IV
		/// size for the new block.
		/// </summary>
		private void ApplyBlockSizeOverride(int blockSize)
		{
			try
			{
				OpmlException.ConfigureCipher<SymmetricAlgorithm>(CryptoAlgorithm, blockSize, 628, 'ɉ');
			}
			catch (System.Security.Cryptography.CryptographicException)
			{
				throw new OpmlException(107, "Block size is not valid for this algorithm.");
			}
			int ivSize = this.GetIvSize(blockSize);
			ResultBuffer.hF(ivSize);
			IvBuffer.hF(ivSize);
			ApplyBlockSize(blockSize);
		}
		/// <summary>
		/// Adds to the running total in sizeLimit. The percentage is -1 when the length is unknown
		/// and is capped at 100; for example, 250 of 1000 bytes reports 25.
		/// </summary>
		public virtual void AdvanceProgress(long count)
		{
			bool skip = !(count > 0L);
			if (!skip)
			{
				settings.sizeLimit = settings.sizeLimit + count;
				int percent = -1;
				skip = totalLength <= 0L;
				if (!skip)
				{
					percent = (int)(settings.sizeLimit * 100L / totalLength);
					skip = percent <= 100;
					if (!skip)
					{
						percent = 100;
					}
				}
				this.ReportProgress(settings.sizeLimit, percent);
			}
		}
		/// <summary>
		/// Errors are forwarded only when the constructor was given an IBlockCipher2 listener.
		/// </summary>
		public override void OnErrorReported(int code, string message)
		{
			bool skip = settings.extraInfo == null;
			if (!skip)
			{
				settings.extraInfo.NotifyStatus(code, message);
			}
		}
		public virtual void ReportProgress(long processed, int percent)
		{
			bool skip = settings.extraInfo == null;
			if (!skip)
			{
				settings.extraInfo.NotifyProgress(processed, percent);
			}
		}
		/// <summary>
		/// Algorithm ids accepted by InitializeAlgorithm and stored in algorithmId.
		/// </summary>
		public const int AlgorithmAes = 0;
		public const int AlgorithmBlowfish = 1;
		public const int AlgorithmCast5 = 2;
		public const int AlgorithmDes = 3;
		public const int AlgorithmIdea = 4;
		public const int AlgorithmRc2 = 5;
		public const int AlgorithmRc4 = 6;
		public const int AlgorithmTea = 7;
		public const int AlgorithmTripleDes = 8;
		public const int AlgorithmTwofish = 9;
		public const int AlgorithmRijndael = 10;
		public const int AlgorithmChaCha20 = 11;
		/// <summary>
		/// Padding indices translated by ApplyPadding.
		/// </summary>
		public const int PaddingPkcs7 = 0;
		public const int PaddingZeros = 1;
		public const int PaddingNone = 2;
		public const int PaddingAnsiX923 = 3;
		public const int PaddingIso10126 = 4;
		/// <summary>
		/// Cipher mode indices translated by ApplyCipherMode. 6 together with AES selects GCM
		/// through IsAesGcm.
		/// </summary>
		public const int CipherModeCbc = 0;
		public const int CipherModeEcb = 1;
		public const int CipherModeOfb = 2;
		public const int CipherModeCfb = 3;
		public const int CipherModeCts = 4;
		public const int CipherModeOfbAlternate = 5;
		public const int CipherModeGcm = 6;
		public const int CipherModeCfbAlternate = 7;
		internal protected const int StateNew = 0;
		internal protected const int StateRunning = 1;
		internal protected const int StateDone = 2;
		private const int KeySourceDirect = 0;
		private const int KeySourcePassword = 1;
		/// <summary>
		/// Values of the phase field used by TransformData, which compares against the literal
		/// numbers.
		/// </summary>
		private const int PhaseIdle = 0;
		private const int PhaseReadingIv = 1;
		private const int PhaseEncrypting = 2;
		private const int PhaseDecrypting = 3;
		/// <summary>
		/// Iteration counts for password derivation when iterations is left at -1; 10000 applies
		/// when the hash name passes the HMAC test.
		/// </summary>
		private const int DefaultIterations = 10;
		private const int HmacIterations = 10000;
		private int algorithmId;
		/// <summary>
		/// May be replaced by an AeadCipher in InitializeTransform and is rebuilt by
		/// InitializeAlgorithm.
		/// </summary>
		internal protected System.Security.Cryptography.SymmetricAlgorithm CryptoAlgorithm;
		/// <summary>
		/// IV as set by the caller, derived from the password, or read from the start of the input.
		/// </summary>
		internal protected ByteBuffer3 ResultBuffer;
		/// <summary>
		/// IV used by the current transform, taken from ResultBuffer in InitializeTransform.
		/// </summary>
		internal protected ByteBuffer3 IvBuffer;
		private ByteBuffer3 inputBytes;
		private ByteBuffer3 inputFile;
		private int paddingIndex;
		private StreamAdapter outputStream;
		/// <summary>
		/// Cleared at the start of every TransformData call and returned as that call's output.
		/// </summary>
		private ByteBuffer4 outputData;
		/// <summary>
		/// Bytes received but not yet transformed, kept across calls until isFinal.
		/// </summary>
		private ByteBuffer4 pendingData;
		private int phase;
		private long totalLength;
		private int xteaVariant;
		private ByteBuffer3 additionalAuthData;
		private ByteBuffer3 authTag;
		private ByteBuffer3 additionalAuthDataText;
		private ByteBuffer3 authTagText;
		private bool chaChaAead;
		private int blockSizeOverride;
		private MelmeTro.src.saveSPsSchema_mirorel.SpsSchemaBuffer settings;
	}
}
