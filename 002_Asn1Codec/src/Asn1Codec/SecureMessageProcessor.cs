/*
 * Performs elliptic-curve signing and verification over a hash of caller input, key derivation
 * against a recipient public key, and encryption and decryption of a payload, all through one
 * CryptoEngine held in state.field1. Input for hashing comes from a caller stream, a file path or
 * the payload buffer, and is hashed into inputData before signing or verifying; inputData set
 * directly is treated as the finished hash. Keys live in three EcKeyMaterial stores (own key,
 * signer key, recipient key), or in certificates, and are loaded into the engine just before each
 * operation. Settings can also be read and written by name through ApplyConfigProperty.
 * ResetOperationState restores the default hash, mode and scheme selectors and drops buffered
 * data.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
/// <summary>
/// Errors and progress are forwarded to the optional listener given to the constructor.
/// </summary>
internal sealed class SecureMessageProcessor : SessionBase
{
/// <summary>
/// Values for state.count1, turned into algorithm names by HashName; reset leaves count1 at 2, so
/// SHA256 is used unless changed.
/// </summary>
public const int HashSha1 = 0;
public const int HashSha224 = 1;
public const int HashSha256 = 2;
public const int HashSha384 = 3;
public const int HashSha512 = 4;
public const int HashMd2 = 5;
public const int HashMd4 = 6;
public const int HashMd5 = 7;
public const int HashMd5Sha1 = 8;
public const int HashRipeMd160 = 9;

	/// <summary>
	/// Public key for Encrypt and WrapKey.
	/// </summary>
	private EcKeyMaterial recipientKey;

	private ByteBuffer3 signature;

	private ByteBuffer3 inputData;

	private ByteBuffer3 output;

	/// <summary>
	/// Stays null when the constructor argument is not an IProgressListener, in which case progress
	/// and error reports are dropped.
	/// </summary>
	private IProgressListener listener;

	/// <summary>
	/// A stream set by the caller takes precedence over inputPath and payload in OpenInput;
	/// OpenInput also fills it from the path or payload when it is null.
	/// </summary>
	protected internal StreamAdapter inputSource;

	private ByteBuffer3 inputPath;

	private ByteBuffer3 payload;

	/// <summary>
	/// Expected input size for progress percentages; -1 when the size could not be read.
	/// </summary>
	private long totalBytes;

	private long processedBytes;

	private CertificateHolder keyCertificate;

	/// <summary>
	/// Passed to DeriveTlsKey in WrapKey for any mode other than 12 and 13, with appendSecret as
	/// the second secret.
	/// </summary>
	private ByteBuffer3 prependSecret;

	private ByteBuffer3 appendSecret;

	private	ByteBuffer3 hmacKey;

	private	ByteBuffer3 tlsSeed;

	/// <summary>
	/// Bits of the last curve selected by name or KeySize, replayed by ApplyPendingCurve after the
	/// engine drops its key material.
	/// </summary>
	private	int keySize;

	private	ByteBuffer3 publicKeyText;

	private	ByteBuffer3 partyUInfo;

	private	ByteBuffer3 partyVInfo;

	private	ByteBuffer3 suppPrivInfo;

	private	ByteBuffer3 kdfOptionalInfo;

	private	ByteBuffer3 hmacOptionalInfo;

	private	ByteBuffer3 iv;

	/// <summary>
	/// Handed to SetIeeeFormat before each signature; starts true.
	/// </summary>
	private	bool usePlainSignature;

	/// <summary>
	/// Shared per-operation state: field1 is the engine, field2 the own key store, field3 the
	/// Encrypt/Decrypt result, field4 the signer certificate, field5 the TLS label, field6 a
	/// pending curve name, field7 to field8 the concat-KDF algorithm ID and public info; flag1
	/// selects text-encoded hashes and signatures, flag2 and flag3 control closing the input
	/// stream, count1 to count5 are the hash, mode and ECIES selectors.
	/// </summary>
	private EcKeyFactory.KeyParseState state;

	/// <summary>
	/// The engine must exist before ResetOperationState runs, because the reset calls
	/// ClearKeyMaterial on it.
	/// </summary>
	public SecureMessageProcessor(object progressListener, object owner) : base(owner)
	{
		this.state.field2 = new EcKeyMaterial();
		InputSource = new EcKeyMaterial();
		this.recipientKey = new EcKeyMaterial();
		this.signature = new ByteBuffer3();
		this.inputData = new ByteBuffer3();
		this.output = new ByteBuffer3();
		this.listener = null;
		this.inputSource = null;
		this.inputPath = new ByteBuffer3();
		this.payload = new ByteBuffer3();
		this.state.field3 = new ByteBuffer3();
		this.keyCertificate = null;
		this.state.field4 = null;
		this.state.flag2 = false;
		// Caller streams are closed after processing unless CloseInputStreamAfterProcessing is set
		// to false.
		this.state.flag3 = true;
		this.prependSecret = new ByteBuffer3();
		this.appendSecret = new ByteBuffer3();
		this.hmacKey = new ByteBuffer3();
		this.state.field5 = new ByteBuffer3();
		this.tlsSeed = new ByteBuffer3();
		this.state.field6 = new ByteBuffer3();
		this.publicKeyText = new ByteBuffer3();
		this.state.field7 = new ByteBuffer3();
		this.partyUInfo = new ByteBuffer3();
		this.partyVInfo = new ByteBuffer3();
		this.state.field8 = new ByteBuffer3();
		this.suppPrivInfo = new ByteBuffer3();
		this.kdfOptionalInfo = new ByteBuffer3();
		this.hmacOptionalInfo = new ByteBuffer3();
		this.iv = new ByteBuffer3();
		// Any other object type is ignored rather than rejected.
		if (progressListener is IProgressListener)
		{
			this.listener = (IProgressListener)progressListener;
		}
		this.appendSecret.l();
		this.prependSecret.l();
		this.hmacKey.l();
		this.tlsSeed.l();
		this.state.field5.l();
		this.state.field6.l();
		this.state.field7.l();
		this.partyUInfo.l();
		this.partyVInfo.l();
		this.state.field8.l();
		this.suppPrivInfo.l();
		this.keySize = 0;
		this.usePlainSignature = true;
		// Must precede ResetOperationState below, which dereferences the engine.
		this.state.field1 = SecureMessageProcessor.CreateEngine();
		this.ResetOperationState();
	}

	public byte[] GetInputData()
	{
		return this.inputData.r();
	}

	/// <summary>
	/// Setting the hash directly detaches the stream, payload and path, so PrepareInputHash uses
	/// this data as the hash instead of hashing a source.
	/// </summary>
	public void SetInputData(byte[] data)
	{
		this.inputSource = null;
		this.payload.l();
		this.inputPath.l();
		this.inputData.F(data);
	}

	public byte[] GetSignatureBuffer()
	{
		return this.signature.r();
	}

	public void SetSignatureBuffer(byte[] data)
	{
		this.signature.F(data);
	}

	public byte[] GetOutputBuffer()
	{
		return this.output.r();
	}

	public void SetOutputBuffer(byte[] data)
	{
		this.output.F(data);
	}

	/// <summary>
	/// Returns state.count1, the hash algorithm index used by HashInput; IntToString sets it.
	/// </summary>
	public int ThrowPendingErrors()
	{
		return this.state.count1;
	}

	public void IntToString(int value)
	{
		this.state.count1 = value;
	}

	public byte[] GetPayloadBuffer()
	{
		return this.payload.r();
	}

	/// <summary>
	/// The payload is both a hashing source for Sign/Verify and the plaintext or ciphertext for
	/// Encrypt/Decrypt.
	/// </summary>
	public void SetPayloadBuffer(byte[] data)
	{
		this.inputData.l();
		this.payload.F(data);
	}

	/// <summary>
	/// Returns the raw Encrypt or Decrypt result held in state.field3.
	/// </summary>
	public byte[] IsSecurityBypassed()
	{
		return this.state.field3.r();
	}

	/// <summary>
	/// Writes the Encrypt/Decrypt result into target through AppendBase64; getHexOutputMessage in
	/// ApplyConfigProperty reads it this way.
	/// </summary>
	public void CopyResultTo(ByteBuffer3 target)
	{
		target.l();
		SignatureCryptoHelper.AppendBase64(this.state.field3.r(), this.state.field3.Q(), target);
	}

	public string GetInputPath()
	{
		return this.inputPath.o();
	}

	/// <summary>
	/// Leaves the stream reference and payload untouched; OpenInput uses the path only when no
	/// stream is set.
	/// </summary>
	public void SetInputPath(string path)
	{
		this.inputData.l();
		this.inputPath.x(path);
	}

	/// <summary>
	/// Indices 0, 1 and 2 correspond to secp256r1, secp384r1 and secp521r1, as GetCurveName and
	/// SetCurveByName show.
	/// </summary>
	public void SetCurveIndex(int index)
	{
		this.state.field1.SetCurveId(index);
	}

	public int GetCurveIndex()
	{
		return this.state.field1.GetCurveId();
	}

	public bool GetInputHashed()
	{
		return this.state.flag1;
	}

	/// <summary>
	/// When true, the computed hash is passed through AppendBase64, and SignCore and VerifyCore
	/// decode the hash and signature with AppendEncodedString before use and encode the new
	/// signature after.
	/// </summary>
	public void SetInputHashed(bool value)
	{
		this.state.flag1 = value;
	}

	/// <summary>
	/// Read by WrapKey: 13 selects the concat KDF, 12 the TLS label and seed, any other value the
	/// prepend and append secrets; reset sets it to 1.
	/// </summary>
	public void SetOperationMode(int mode)
	{
		this.state.count2 = mode;
	}

	public int GetSyncRoot()
	{
		return this.state.count2;
	}

	public void SetHmacKey(string value)
	{
		SecureMessageProcessor.SetBufferFromText(value, this.hmacKey);
	}

	/// <summary>
	/// Returns a fresh AppendBase64 text form of the stored HMAC key rather than the text
	/// originally given.
	/// </summary>
	public string GetHmacKey()
	{
		ByteBuffer3 buffer = new ByteBuffer3();
		SignatureCryptoHelper.AppendBase64(this.hmacKey.r(), this.hmacKey.Q(), buffer);
		return buffer.o();
	}

	/// <summary>
	/// The key text is decoded and parsed only when it has at least two characters and the first
	/// two pass IsAlphanumeric; otherwise the engine keeps its current key, and that key is what
	/// gets exported below.
	/// </summary>
	public void ImportCngKey(string key)
	{
		ByteBuffer3 buffer = new ByteBuffer3();
		buffer.x(key);
		bool flag = buffer.Q() < 2 || !SignatureCryptoHelper.IsAlphanumeric(buffer.hx(0)) || !SignatureCryptoHelper.IsAlphanumeric(buffer.hx(1));
		if (!flag)
		{
			buffer.l();
			SignatureCryptoHelper.AppendEncodedString(key, buffer);
			this.state.field1.ClearKeyMaterial();
			// ClearKeyMaterial is followed by ApplyPendingCurve so a curve chosen earlier by name
			// or size is in force before the blob is parsed.
			this.ApplyPendingCurve();
			this.state.field1.ParseCngBlob(buffer.r());
		}
		try
		{
			// The true argument requests the private part as well; the own key store is updated
			// only when a public X coordinate came back, while signer and recipient stores receive
			// the parameters in every case.
			EccParameters parameters = this.state.field1.ExportCurveParameters(true);
			flag = (parameters.PointX != null && parameters.PointX.Length > 0);
			if (flag)
			{
				this.state.field2.ImportParams(parameters);
			}
			InputSource.ImportParams(parameters);
			this.recipientKey.ImportParams(parameters);
		}
		catch (CryptographicException ex)
		{
			// Cryptographic failures are rethrown as OpmlException here and in every other engine
			// call in this class.
			throw new OpmlException(ex);
		}
	}

	/// <summary>
	/// Both flags go to GetPublicBlob; the text is cached in publicKeyText and also returned.
	/// </summary>
	public string ExportPublicKeyText(bool exportPrivate, bool keyAgreement)
	{
		ByteBuffer3 buffer = new ByteBuffer3();
		this.publicKeyText.l();
		buffer.F(this.state.field1.GetPublicBlob(exportPrivate, keyAgreement));
		SignatureCryptoHelper.AppendBase64(buffer.r(), buffer.Q(), this.publicKeyText);
		return this.publicKeyText.o();
	}

	public void SetTlsSeed(string value)
	{
		SecureMessageProcessor.SetBufferFromText(value, this.tlsSeed);
	}

	/// <summary>
	/// Index 0 gives 256, 1 gives 384, 2 gives 521; any other index gives 0.
	/// </summary>
	public int GetKeySizeBits()
	{
		int result;
		if (this.GetCurveIndex() == 0)
		{
			result = 256;
		}
		else
		{
			if (this.GetCurveIndex() == 1)
			{
				result = 384;
			}
			else
			{
				if (this.GetCurveIndex() == 2)
				{
					result = 521;
				}
				else
				{
					result = 0;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Both 520 and 521 select index 2; any other size other than 256 or 384 throws error 108
	/// without changing the curve.
	/// </summary>
	public void SetKeySizeBits(int size)
	{
		if (size == 256)
		{
			this.SetCurveIndex(0);
		}
		else
		{
			if (size == 384)
			{
				this.SetCurveIndex(1);
			}
			else
			{
				if (size == 521 || size == 520)
				{
					this.SetCurveIndex(2);
				}
				else
				{
					throw new OpmlException(108, "Invalid key Size.");
				}
			}
		}
		this.state.field6.l();
	}

	/// <summary>
	/// Algorithm ID, PartyUInfo, PartyVInfo, SuppPubInfo and SuppPrivInfo are consumed only by
	/// WrapKey in mode 13, passed to DeriveConcatKey in that order.
	/// </summary>
	public void SetAlgorithmIdData(byte[] data)
	{
		this.state.field7.F(data);
	}

	public void SetAlgorithmId(string value)
	{
		SecureMessageProcessor.SetBufferFromText(value, this.state.field7);
	}

	public byte[] GetAlgorithmIdData()
	{
		return this.state.field7.r();
	}

	public void SetPartyUInfoData(byte[] data)
	{
		this.partyUInfo.F(data);
	}

	public void SetPartyUInfo(string value)
	{
		SecureMessageProcessor.SetBufferFromText(value, this.partyUInfo);
	}

	public byte[] GetPartyUInfoData()
	{
		return this.partyUInfo.r();
	}

	public void SetPartyVInfoData(byte[] data)
	{
		this.partyVInfo.F(data);
	}

	public void SetPartyVInfo(string value)
	{
		SecureMessageProcessor.SetBufferFromText(value, this.partyVInfo);
	}

	public byte[] GetPartyVInfoData()
	{
		return this.partyVInfo.r();
	}

	public void SetSuppPubInfoData(byte[] data)
	{
		this.state.field8.F(data);
	}

	public void SetSuppPubInfo(string value)
	{
		SecureMessageProcessor.SetBufferFromText(value, this.state.field8);
	}

	public byte[] GetSuppPubInfoData()
	{
		return this.state.field8.r();
	}

	public void SetSuppPrivInfoData(byte[] data)
	{
		this.suppPrivInfo.F(data);
	}

	public void SetSuppPrivInfo(string value)
	{
		SecureMessageProcessor.SetBufferFromText(value, this.suppPrivInfo);
	}

	public byte[] GetSuppPrivInfoData()
	{
		return this.suppPrivInfo.r();
	}

	/// <summary>
	/// The KDF optional info, HMAC optional info and IV go to the engine as salt, MAC key and IV in
	/// both EncryptCore and DecryptCore.
	/// </summary>
	public void SetKdfOptionalInfo(string value)
	{
		SecureMessageProcessor.SetBufferFromText(value, this.kdfOptionalInfo);
	}

	public void SetHmacOptionalInfo(string value)
	{
		SecureMessageProcessor.SetBufferFromText(value, this.hmacOptionalInfo);
	}

	public void SetIv(string value)
	{
		SecureMessageProcessor.SetBufferFromText(value, this.iv);
	}

	/// <summary>
	/// The four ECIES selectors (HMAC count4, hash count3, symmetric ScanPosition, KDF count5) are
	/// applied to the engine before each Encrypt or Decrypt and reset to 0.
	/// </summary>
	public void SetEciesHmacAlg(int value)
	{
		this.state.count4 = value;
	}

	public int GetEciesHmacAlg()
	{
		return this.state.count4;
	}

	public void SetEciesHashAlg(int value)
	{
		this.state.count3 = value;
	}

	public int GetEciesHashAlg()
	{
		return this.state.count3;
	}

	public void SetEciesSymAlg(int value)
	{
		ScanPosition = value;
	}

	public int GetEciesSymAlg()
	{
		return ScanPosition;
	}

	public void SetEciesKdfType(int value)
	{
		this.state.count5 = value;
	}

	public int GetEciesKdfType()
	{
		return this.state.count5;
	}

	/// <summary>
	/// Own key for Sign, Decrypt and WrapKey; GenerateKeyPair and ImportCngKey fill it.
	/// </summary>
	public EcKeyMaterial GetKeyStore()
	{
		return this.state.field2;
	}

	public void SetKeyStore(EcKeyMaterial key)
	{
		this.state.field2 = key;
	}

	/// <summary>
	/// Signer key read by Verify through PrepareVerificationKey.
	/// </summary>
	public EcKeyMaterial GetSignerKeyStore()
	{
		return InputSource;
	}

	public void SetSignerKeyStore(EcKeyMaterial key)
	{
		InputSource = key;
	}

	public EcKeyMaterial GetRecipientKeyStore()
	{
		return this.recipientKey;
	}

	public void SetRecipientKeyStore(EcKeyMaterial key)
	{
		this.recipientKey = key;
	}

	/// <summary>
	/// Forwards to SetIsEphemeral on the current engine; an engine rebuilt by UseFIPSCompliantAPI
	/// starts again at true.
	/// </summary>
	public void SetUseInternalApi(bool value)
	{
		this.state.field1.SetIsEphemeral(value);
	}

	public bool GetUseInternalApi()
	{
		return this.state.field1.GetIsEphemeral();
	}

	/// <summary>
	/// When set, PrepareKey may take the key from this certificate instead of the own key store.
	/// </summary>
	public void SetKeyCertificate(CertificateHolder certificate)
	{
		this.keyCertificate = certificate;
	}

	public CertificateHolder GetKeyCertificate()
	{
		return this.keyCertificate;
	}

	public void SetSignerCertificate(CertificateHolder certificate)
	{
		this.state.field4 = certificate;
	}

	public CertificateHolder GetSignerCertificate()
	{
		return this.state.field4;
	}

	/// <summary>
	/// For most keys, when config.i() is true the current value is returned as text and nothing
	/// changes; otherwise the value is read from config and stored, and the method returns an empty
	/// string. Keys not matched here go to the base class.
	/// </summary>
	protected internal override string ApplyConfigProperty(IConfigReader config)
	{
		string result;
		if (config.r("CloseInputStreamAfterProcessing"))
		{
			if (config.i())
			{
				result = ColumnVisitor.ConcatToString<object, object>("", this.state.flag3, 357, 297);
				return result;
			}
			this.state.flag3 = config.a();
		}
		else
		{
			if (config.r("Curve"))
			{
				if (config.i())
				{
					result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", this.GetCurveName(), 999, 'Ϟ');
					return result;
				}
				// The name is kept in state.field6 so ApplyPendingCurve can reapply it after the
				// engine drops its key material.
				this.state.field6.x(config.B());
				this.SetCurveByName(this.state.field6.o());
			}
			else
			{
				if (config.r("KeySize"))
				{
					if (config.i())
					{
						result = ColumnVisitor.ConcatToString<object, object>("", this.GetKeySizeBits(), 951, 1019);
						return result;
					}
					// Stored in keySize as well, so later key generation or import reapplies the
					// size.
					this.keySize = config.c();
					this.SetKeySizeBits(this.keySize);
				}
				else
				{
					if (config.r("PrependSecret"))
					{
						if (config.i())
						{
							result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", this.prependSecret.o(), 791, '̮');
							return result;
						}
						this.prependSecret.x(config.B());
					}
					else
					{
						if (config.r("AppendSecret"))
						{
							if (config.i())
							{
								result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", this.appendSecret.o(), 436, 'ƍ');
								return result;
							}
							this.appendSecret.x(config.B());
						}
						else
						{
							if (config.r("TLSLabel"))
							{
								if (config.i())
								{
									result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", this.state.field5.o(), 771, '̺');
									return result;
								}
								this.state.field5.x(config.B());
							}
							else
							{
								if (config.r("HMACKey"))
								{
									if (config.i())
									{
										result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", this.GetHmacKey(), 772, '̽');
										return result;
									}
									this.SetHmacKey(config.K());
								}
								else
								{
									// TLSSeed and the other keys tested together with !config.i()
									// can only be written; when config.i() is true the test fails
									// and the chain continues, ending at the base class unless a
									// later test matches.
									if (config.r("TLSSeed") && !config.i())
									{
										this.SetTlsSeed(config.K());
									}
									else
									{
										if (config.r("HMACKey") && !config.i())
										{
											this.SetHmacKey(config.K());
										}
										else
										{
											// CNGECDSAKey and CNGECDHKey import through the same
											// method; on read they differ only in the keyAgreement
											// flag passed to ExportPublicKeyText.
											if (config.r("CNGECDSAKey"))
											{
												if (config.i())
												{
													result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", this.ExportPublicKeyText(false, false), 593, 'ɨ');
													return result;
												}
												this.ImportCngKey(config.K());
											}
											else
											{
												if (config.r("CNGECDHKey"))
												{
													if (config.i())
													{
														result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", this.ExportPublicKeyText(false, true), 329, 'Ű');
														return result;
													}
													this.ImportCngKey(config.K());
												}
												else
												{
													if (config.r("UseFIPSCompliantAPI"))
													{
														if (config.i())
														{
															result = base.ApplyConfigProperty(config);
															return result;
														}
														// The engine is rebuilt only when the FIPS setting
														// actually changes; the new engine holds no key
														// material and is back at its CreateEngine defaults.
														if (SessionBase.FipsCompliant != config.a())
														{
															base.ApplyConfigProperty(config);
															this.state.field1 = SecureMessageProcessor.CreateEngine();
														}
													}
													else
													{
														if (config.r("AlgorithmID") && !config.i())
														{
															this.SetAlgorithmId(config.K());
														}
														else
														{
															if (config.r("PartyUInfo") && !config.i())
															{
																this.SetPartyUInfo(config.K());
															}
															else
															{
																if (config.r("PartyVInfo") && !config.i())
																{
																	this.SetPartyVInfo(config.K());
																}
																else
																{
																	if (config.r("SuppPubInfo") && !config.i())
																	{
																		this.SetSuppPubInfo(config.K());
																	}
																	else
																	{
																		if (config.r("SuppPrivInfo") && !config.i())
																		{
																			this.SetSuppPrivInfo(config.K());
																		}
																		else
																		{
																			if (config.r("UseInternalSecurityAPI"))
																			{
																				if (config.i())
																				{
																					result = ColumnVisitor.ConcatToString<object, object>("", DisableSecurityChecks, 609, 557);
																					return result;
																				}
																				// The engine flag is the inverse of the configured
																				// value, and the base class also records the
																				// setting.
																				this.SetUseInternalApi(!config.a());
																				base.ApplyConfigProperty(config);
																			}
																			else
																			{
																				if (config.r("usePlainECDSASignature"))
																				{
																					if (config.i())
																					{
																						result = ColumnVisitor.ConcatToString<object, object>("", this.usePlainSignature, 726, 666);
																						return result;
																					}
																					this.usePlainSignature = config.a();
																				}
																				else
																				{
																					// Encrypt, Decrypt and getHexOutputMessage act only
																					// when config.i() is true; the first two return an
																					// empty string, the last returns the encoded result.
																					if (config.i() && config.r("Encrypt"))
																					{
																						this.Encrypt();
																					}
																					else
																					{
																						if (config.i() && config.r("Decrypt"))
																						{
																							this.Decrypt();
																						}
																						else
																						{
																							if (config.i() && config.r("getHexOutputMessage"))
																							{
																								ByteBuffer3 buffer = new ByteBuffer3();
																								this.CopyResultTo(buffer);
																								result = buffer.o();
																								return result;
																							}
																							if (!config.i() && config.r("KDFOptionalInfo"))
																							{
																								this.SetKdfOptionalInfo(config.K());
																							}
																							else
																							{
																								if (!config.i() && config.r("HMACOptionalInfo"))
																								{
																									this.SetHmacOptionalInfo(config.K());
																								}
																								else
																								{
																									if (!config.i() && config.r("IV"))
																									{
																										this.SetIv(config.K());
																									}
																									else
																									{
																										// Applies to the current engine only; rebuilding it
																										// for a FIPS change does not carry this setting
																										// over.
																										if (!config.i() && config.r("BCCompatible"))
																										{
																											this.state.field1.SetMacEnabled(config.a());
																										}
																										else
																										{
																											if (config.r("ECIESHMACAlg"))
																											{
																												if (config.i())
																												{
																													result = ColumnVisitor.ConcatToString<object, object>("", this.GetEciesHmacAlg(), 888, 820);
																													return result;
																												}
																												this.SetEciesHmacAlg(config.c());
																											}
																											else
																											{
																												if (config.r("ECIESHashAlg"))
																												{
																													if (config.i())
																													{
																														result = ColumnVisitor.ConcatToString<object, object>("", this.GetEciesHashAlg(), 494, 418);
																														return result;
																													}
																													this.SetEciesHashAlg(config.c());
																												}
																												else
																												{
																													if (config.r("ECIESSymAlg"))
																													{
																														if (config.i())
																														{
																															result = ColumnVisitor.ConcatToString<object, object>("", this.GetEciesSymAlg(), 973, 897);
																															return result;
																														}
																														this.SetEciesSymAlg(config.c());
																													}
																													else
																													{
																														if (config.r("ECIESKDFType"))
																														{
																															if (config.i())
																															{
																																// Unlike the other numeric keys, this value is
																																// formatted by plain string concatenation.
																																result = "" + this.GetEciesKdfType();
																																return result;
																															}
																															this.SetEciesKdfType(config.c());
																														}
																														else
																														{
																															result = base.ApplyConfigProperty(config);
																															return result;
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
										}
									}
								}
							}
						}
					}
				}
			}
		}
		// Reached after any branch that stored a value or ran an operation.
		result = "";
		return result;
	}

	/// <summary>
	/// ClearKeyMaterial then ApplyPendingCurve puts the chosen curve in force before the engine
	/// exports new parameters; only the own key store receives them.
	/// </summary>
	public void GenerateKeyPair()
	{
		this.state.field1.ClearKeyMaterial();
		this.ApplyPendingCurve();
		try
		{
			EccParameters parameters = this.state.field1.ExportCurveParameters(true);
			this.state.field2.ImportParams(parameters);
		}
		catch (CryptographicException ex)
		{
			throw new OpmlException(ex);
		}
	}

	public void Reset()
	{
		this.ResetOperationState();
	}

	/// <summary>
	/// PrepareInputHash must run first so inputData holds the hash that SignCore signs.
	/// </summary>
	public void Sign()
	{
		this.PrepareInputHash();
		this.SignCore();
	}

	public bool Verify()
	{
		this.PrepareInputHash();
		return this.VerifyCore();
	}

	/// <summary>
	/// Encrypt and Decrypt work on the payload directly and never hash input.
	/// </summary>
	public void Encrypt()
	{
		this.EncryptCore();
	}

	public void Decrypt()
	{
		this.DecryptCore();
	}

	/// <summary>
	/// The own key is loaded into the engine by PrepareKey; the recipient key supplies the other
	/// side, and the derived bytes end up in the output buffer.
	/// </summary>
	public void WrapKey()
	{
		this.EnsureFipsAllowed(false);
		EccParameters parameters = new EccParameters();
		this.PrepareKey();
		if (this.recipientKey.HasData())
		{
			throw new OpmlException(102, "No recipientKey specified.");
		}
		parameters.PointY = this.recipientKey.ExportPublicBytes();
		parameters.PrivateScalar = this.recipientKey.ExportEncodedBytes();
		parameters.CurveType = this.recipientKey.GetCurveSize();
		System.Array value = null;
		try
		{
			// Mode 12 uses the TLS label and seed, any other mode except 13 uses the prepend and
			// append secrets; the HMAC key is passed for both.
			if (this.state.count2 == 13)
			{
				value = this.state.field1.DeriveConcatKey(parameters, this.state.field7.r(), this.partyUInfo.r(), this.partyVInfo.r(), this.state.field8.r(), this.suppPrivInfo.r());
			}
			else
			{
				value = this.state.field1.DeriveTlsKey(parameters, this.state.count2, (this.state.count2 == 12) ? ((byte[])this.state.field5.r()) : ((byte[])this.prependSecret.r()), (this.state.count2 == 12) ? ((byte[])this.tlsSeed.r()) : ((byte[])this.appendSecret.r()), (byte[])this.hmacKey.r());
			}
		}
		catch (CryptographicException ex)
		{
			throw new OpmlException(ex);
		}
		this.output.F((byte[])value);
	}

	/// <summary>
	/// Attaching a stream makes OpenInput read from it instead of the path or payload.
	/// </summary>
	public void SetInputSource(StreamAdapter source)
	{
		this.inputData.l();
		this.inputSource = source;
	}

	/// <summary>
	/// Any failure extracting the key, of whatever type, becomes error 121.
	/// </summary>
	public static EccParameters GetKeyFromCertificate(CertificateHolder certificate)
	{
		EccParameters result;
		try
		{
			EccParameters parameters = (EccParameters)CertificateKeyExtractor.v(certificate);
			result = parameters;
		}
		catch (System.Exception)
		{
			throw new OpmlException(121, "The specified certificate is not suitable for this operation.");
		}
		return result;
	}

	/// <summary>
	/// Drops engine key material and buffered data and restores defaults: mode 1, hash index 2
	/// (SHA256), ECIES selectors 0 and the input-hashed flag false. CloseInput closes the stream
	/// only when state.flag2 says this class owns it.
	/// </summary>
	protected internal void ResetOperationState()
	{
		this.state.field1.ClearKeyMaterial();
		this.state.field2.GetDivFlag();
		InputSource.GetDivFlag();
		this.recipientKey.GetDivFlag();
		this.inputData.l();
		this.signature.l();
		this.output.l();
		this.payload.l();
		this.inputPath.l();
		this.CloseInput();
		this.state.count2 = 1;
		this.state.count1 = 2;
		this.totalBytes = 0L;
		this.processedBytes = 0L;
		this.state.flag1 = false;
		ScanPosition = 0;
		this.state.count4 = 0;
		this.state.count3 = 0;
		this.state.count5 = 0;
	}

	/// <summary>
	/// Throws 102 when there is no certificate and the own key store IsEmpty. Otherwise the key
	/// comes from the certificate when one is set and the store's HasData returns true, else from
	/// the store. Either way the curve index and keySize follow the loaded key.
	/// </summary>
	private void PrepareKey()
	{
		bool flag = this.keyCertificate != null;
		if (!flag)
		{
			if (this.state.field2.IsEmpty())
			{
				throw new OpmlException(102, "No Key specified.");
			}
		}
		EccParameters parameters = new EccParameters();
		if (flag && this.state.field2.HasData())
		{
			parameters = SecureMessageProcessor.GetKeyFromCertificate(this.keyCertificate);
			this.SetCurveIndex(parameters.CurveType);
		}
		else
		{
			this.state.field2.ExportParams(ref parameters);
			this.SetCurveIndex(this.state.field2.GetCurveSize());
		}
		try
		{
			this.state.field1.ImportCurveParameters(parameters);
		}
		catch (CryptographicException ex)
		{
			throw new OpmlException(ex);
		}
		this.keySize = this.GetKeySizeBits();
	}

	/// <summary>
	/// With useRecipient false the signer certificate or signer key store supplies the key, chosen
	/// by the same rule PrepareKey uses; VerifyCore passes false.
	/// </summary>
	private void PrepareVerificationKey(bool useRecipient)
	{
		bool flag = this.state.field4 != null;
		if (useRecipient)
		{
			if (this.recipientKey.HasData())
			{
				throw new OpmlException(102, "No RecipientKey specified.");
			}
		}
		else
		{
			if (!flag)
			{
				if (InputSource.HasData())
				{
					throw new OpmlException(102, "No SignerKey specified.");
				}
			}
		}
		EccParameters parameters = new EccParameters();
		if (useRecipient)
		{
			this.recipientKey.ExportParams(ref parameters);
			this.SetCurveIndex(this.recipientKey.GetCurveSize());
		}
		else
		{
			if (flag && InputSource.HasData())
			{
				parameters = SecureMessageProcessor.GetKeyFromCertificate(this.state.field4);
				this.SetCurveIndex(parameters.CurveType);
			}
			else
			{
				InputSource.ExportParams(ref parameters);
				this.SetCurveIndex(InputSource.GetCurveSize());
			}
		}
		try
		{
			this.state.field1.ImportCurveParameters(parameters);
		}
		catch (CryptographicException ex)
		{
			throw new OpmlException(ex);
		}
		this.keySize = this.GetKeySizeBits();
	}

	/// <summary>
	/// When inputPath and payload both report Q() of zero or less and no stream is set, inputData
	/// must already hold the hash, else error 113. Otherwise the input is hashed into inputData,
	/// and when state.flag1 is set the hash is rewritten in its AppendBase64 form.
	/// </summary>
	private void PrepareInputHash()
	{
		bool flag = this.inputPath.Q() <= 0 && this.payload.Q() <= 0 && this.inputSource == null;
		if (flag)
		{
			flag = (this.inputData.Q() <= 0);
			if (flag)
			{
				throw new OpmlException(113, "Input data or HashValue must be specified.");
			}
		}
		else
		{
			this.HashInput(this.inputData);
			flag = this.state.flag1;
			if (flag)
			{
				ByteBuffer3 buffer = new ByteBuffer3();
				SignatureCryptoHelper.AppendBase64(this.inputData.r(), this.inputData.Q(), buffer);
				this.inputData.B(buffer.r(), buffer.Q());
			}
		}
	}

	/// <summary>
	/// state.flag2 records whether CloseInput may close the stream: true when this method opened it
	/// from the path or payload, and equal to state.flag3 for a stream supplied by the caller.
	/// </summary>
	private void OpenInput()
	{
		this.totalBytes = (this.processedBytes = 0L);
		this.state.flag2 = false;
		bool fromFile = false;
		if (this.inputSource == null)
		{
			this.state.flag2 = true;
			if (this.inputPath.Q() > 0)
			{
				fromFile = true;
				try
				{
					this.inputSource = new FileStreamReader(this.inputPath.o());
				}
				catch (FileNotFoundException ex)
				{
					// A missing file becomes error 305 carrying the I/O message.
					throw new OpmlException(305, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 421, 'Ɯ'));
				}
			}
			else
			{
				this.inputSource = new ByteStream2(this.payload.r());
			}
		}
		else
		{
			this.state.flag2 = this.state.flag3;
		}
		try
		{
			if (fromFile)
			{
				// A file's size comes from its path; other streams report their own length through
				// ReadLength.
				this.totalBytes = SignatureCryptoHelper.GetStringLength(this.inputPath.o());
			}
			else
			{
				this.totalBytes = this.inputSource.ReadLength();
			}
		}
		catch (IOException)
		{
			// An unknown length makes ReportBytesProcessed report -1 as the percentage.
			this.totalBytes = -1L;
		}
	}

	private void CloseInput()
	{
		try
		{
			// After closing, the reference is cleared so the next OpenInput reopens from the path
			// or payload.
			bool flag = this.state.flag2 && this.inputSource != null;
			if (flag)
			{
				this.inputSource.Close();
				this.inputSource = null;
			}
		}
		catch (IOException)
		{
			throw new OpmlException(RecordWriteErrorCode, "Error writing data.");
		}
	}

	/// <summary>
	/// Reads the input in 262144-byte (256 KiB) chunks and feeds each to the hash, then finishes
	/// with an empty final block. The stream is closed in the finally block even when hashing
	/// fails.
	/// </summary>
	private void HashInput(ByteBuffer3 target)
	{
		// An unknown index yields an empty name, which goes to CreateHashAlgorithm as is.
		string text = this.HashName(this.state.count1);
		byte[] array = new byte[262144];
		int num = 0;
		this.OpenInput();
		try
		{
			IDisposable hash = CryptoHelper.CreateHashAlgorithm(text);
			do
			{
				num = this.inputSource.Read(array);
				if (num > 0)
				{
					SignatureCryptoHelper.AppendHashDigest((HashAlgorithm)hash, array, num, false, target);
				}
				// Also called with 0 at end of stream; ReportBytesProcessed ignores counts of zero
				// or less.
				this.ReportBytesProcessed(num);
			}
			while (num > 0);
			SignatureCryptoHelper.AppendHashDigest((HashAlgorithm)hash, SessionBase.EmptyBytes, 0, true, target);
		}
		catch (IOException ex)
		{
			// I/O failures become error 104 and cryptographic failures error 106.
			throw new OpmlException(104, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 890, '̓'));
		}
		catch (CryptographicException ex2)
		{
			throw new OpmlException(106, OpmlException.GetErrorText(ex2));
		}
		finally
		{
			this.CloseInput();
		}
	}

	/// <summary>
	/// Loads the own key, sets the signature format, then signs the hash held in inputData; with
	/// state.flag1 set the hash is decoded first and the signature encoded after, so input and
	/// output stay in text form.
	/// </summary>
	private void SignCore()
	{
		ByteBuffer3 buffer = new ByteBuffer3();
		this.signature.l();
		this.PrepareKey();
		this.state.field1.SetIeeeFormat(this.usePlainSignature);
		if (this.state.flag1)
		{
			SignatureCryptoHelper.AppendEncodedString(this.inputData.o(), buffer);
		}
		else
		{
			buffer.B(this.inputData.r(), this.inputData.Q());
		}
		try
		{
			if (!this.state.flag1)
			{
				this.signature.F(this.state.field1.SignHashValue(buffer.r()));
			}
			else
			{
				ByteBuffer3 signed = new ByteBuffer3();
				signed.F(this.state.field1.SignHashValue(buffer.r()));
				SignatureCryptoHelper.AppendBase64(signed.r(), signed.Q(), this.signature);
			}
		}
		catch (CryptographicException ex)
		{
			throw new OpmlException(ex);
		}
	}

	/// <summary>
	/// Loads the signer key and requires a non-empty signature (error 124); with state.flag1 set
	/// both the hash and the signature are decoded with AppendEncodedString before the check.
	/// </summary>
	private bool VerifyCore()
	{
		ByteBuffer3 data = new ByteBuffer3();
		ByteBuffer3 signatureData = new ByteBuffer3();
		this.PrepareVerificationKey(false);
		if (this.signature.Q() <= 0)
		{
			throw new OpmlException(124, "HashSignature must be specified.");
		}
		if (this.state.flag1)
		{
			SignatureCryptoHelper.AppendEncodedString(this.inputData.o(), data);
			SignatureCryptoHelper.AppendEncodedString(this.signature.o(), signatureData);
		}
		else
		{
			data.B(this.inputData.r(), this.inputData.Q());
			signatureData.B(this.signature.r(), this.signature.Q());
		}
		try
		{
			return this.state.field1.VerifyHashValue(data.r(), signatureData.r());
		}
		catch (CryptographicException ex)
		{
			throw new OpmlException(ex);
		}
	}

	/// <summary>
	/// The recipient key is imported straight into the engine rather than through PrepareKey, so
	/// the own key and keyCertificate play no part here.
	/// </summary>
	private void EncryptCore()
	{
		this.EnsureFipsAllowed(false);
		if (this.recipientKey.HasData())
		{
			throw new OpmlException(102, "No recipientKey specified.");
		}
		EccParameters parameters = new EccParameters();
		this.recipientKey.ExportParams(ref parameters);
		try
		{
			this.state.field1.ImportCurveParameters(parameters);
			this.state.field1.SetHmacAlgorithm(this.state.count4);
			this.state.field1.SetEncryptionAlgorithm(ScanPosition);
			this.state.field1.SetHashAlgorithm(this.state.count3);
			this.state.field1.SetPrfCounter(this.state.count5);
			this.state.field1.SetSalt(this.kdfOptionalInfo.r());
			this.state.field1.SetMacKey(this.hmacOptionalInfo.r());
			this.state.field1.SetIv(this.iv.r());
			// The ciphertext goes to state.field3, read back by IsSecurityBypassed or
			// CopyResultTo.
			System.Array value = this.state.field1.EncryptData(this.payload.r());
			this.state.field3.F((byte[])value);
		}
		catch (CryptographicException ex)
		{
			throw new OpmlException(ex);
		}
	}

	/// <summary>
	/// Decrypts with the own key loaded by PrepareKey, using the same scheme settings as
	/// EncryptCore; both sides must agree on all seven for the payload to decrypt.
	/// </summary>
	private void DecryptCore()
	{
		this.EnsureFipsAllowed(false);
		this.PrepareKey();
		try
		{
			this.state.field1.SetHmacAlgorithm(this.state.count4);
			this.state.field1.SetEncryptionAlgorithm(ScanPosition);
			this.state.field1.SetHashAlgorithm(this.state.count3);
			this.state.field1.SetPrfCounter(this.state.count5);
			this.state.field1.SetSalt(this.kdfOptionalInfo.r());
			this.state.field1.SetMacKey(this.hmacOptionalInfo.r());
			this.state.field1.SetIv(this.iv.r());
			byte[] value = this.state.field1.DecryptData(this.payload.r());
			this.state.field3.F(value);
		}
		catch (CryptographicException ex)
		{
			throw new OpmlException(ex);
		}
	}

	/// <summary>
	/// Each case matches the Hash constant with the same value, e.g. 2 gives "SHA256"; out-of-range
	/// values give an empty string.
	/// </summary>
	private string HashName(int algorithm)
	{
		string result;
		switch (algorithm)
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
			result = "MD2";
			break;
		case 6:
			result = "MD4";
			break;
		case 7:
			result = "MD5";
			break;
		case 8:
			result = "MD5SHA1";
			break;
		case 9:
			result = "RIPEMD160";
			break;
		default:
			result = "";
			break;
		}
		return result;
	}

	/// <summary>
	/// Runs after ClearKeyMaterial so the engine uses the chosen curve; keySize is applied last, so
	/// it wins when both it and a stored name are present.
	/// </summary>
	private void ApplyPendingCurve()
	{
		if (this.state.field6.Q() > 0)
		{
			this.SetCurveByName(this.state.field6.o());
		}
		if (this.keySize > 0)
		{
			this.SetKeySizeBits(this.keySize);
		}
	}

	/// <summary>
	/// A null or empty name is ignored; any name other than the three listed throws error 120. Each
	/// match sets both the curve index and keySize.
	/// </summary>
	private void SetCurveByName(string name)
	{
		if (name != null && GetLength(name) > 0)
		{
			ByteBuffer3 buffer = new ByteBuffer3();
			buffer.x(name);
			if (buffer.J("secp256r1"))
			{
				this.SetCurveIndex(0);
				this.keySize = 256;
			}
			else
			{
				if (buffer.J("secp384r1"))
				{
					this.SetCurveIndex(1);
					this.keySize = 384;
				}
				else
				{
					if (!buffer.J("secp521r1"))
					{
						throw new OpmlException(120, "Invalid curve.");
					}
					this.SetCurveIndex(2);
					this.keySize = 521;
				}
			}
		}
	}

	private string GetCurveName()
	{
		int num = this.GetCurveIndex();
		string result;
		if (num == 0)
		{
			result = "secp256r1";
		}
		else
		{
			if (num == 1)
			{
				result = "secp384r1";
			}
			else
			{
				if (num == 2)
				{
					result = "secp521r1";
				}
				else
				{
					result = "";
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Stores the text, then rebuilds target from AppendEncodedString when the text has at least
	/// two characters and the first two pass IsAlphanumeric. A one-character value is therefore
	/// never passed to AppendEncodedString.
	/// </summary>
	private static void SetBufferFromText(string text, ByteBuffer3 target)
	{
		target.x(text);
		bool flag = target.Q() < 2 || !SignatureCryptoHelper.IsAlphanumeric(target.hx(0)) || !SignatureCryptoHelper.IsAlphanumeric(target.hx(1));
		if (!flag)
		{
			target.l();
			SignatureCryptoHelper.AppendEncodedString(text, target);
		}
	}

	/// <summary>
	/// Every caller in this class passes false, so the check throws 101 whenever
	/// SessionBase.FipsCompliant is true.
	/// </summary>
	private void EnsureFipsAllowed(bool allowed)
	{
		bool flag = !allowed && SessionBase.FipsCompliant;
		if (flag)
		{
			throw new OpmlException(101, "This operation is not supported in FIPS compliance mode.");
		}
	}

	/// <summary>
	/// New engines start with SetIsEphemeral(true); UseInternalSecurityAPI can change that later.
	/// </summary>
	private static CryptoEngine CreateEngine()
	{
		CryptoEngine engine = (CryptoEngine)SignatureCryptoHelper.LoadKeyFromPem("ecdsa");
		engine.SetIsEphemeral(true);
		return engine;
	}

	/// <summary>
	/// Percent is processed * 100 / total, capped at 100; e.g. 250 of 1000 bytes gives 25, and -1
	/// is sent when the total is zero or unknown.
	/// </summary>
	public void ReportBytesProcessed(long count)
	{
		bool flag = count <= 0L;
		if (!flag)
		{
			this.processedBytes += count;
			int num = -1;
			flag = (this.totalBytes > 0L);
			if (flag)
			{
				num = (int)(this.processedBytes * 100L / this.totalBytes);
				flag = (num > 100);
				if (flag)
				{
					num = 100;
				}
			}
			this.ReportProgress(this.processedBytes, num);
		}
	}

	/// <summary>
	/// Errors go nowhere when no listener was supplied.
	/// </summary>
	public override void OnErrorReported(int code, string message)
	{
		bool flag = this.listener != null;
		if (flag)
		{
			this.listener.OnError(code, message);
		}
	}

	public void ReportProgress(long bytes, int percent)
	{
		bool flag = this.listener != null;
		if (flag)
		{
			this.listener.OnProgress(bytes, percent);
		}
	}
}
}
