/*
 * Runs elliptic-curve signing, verification, key agreement derivation and ECIES encryption and
 * decryption on top of an EcMath calculator, keeping inputs, keys and derivation parameters
 * between calls. Input comes from a byte hash value, a file name, plain bytes or a caller stream;
 * PrepareHash streams the last three through a named hash into state.e before SignHash or
 * VerifyHash hand it to the calculator. Before each operation a key is chosen (private, signer,
 * recipient or certificate) and loaded into the calculator, and the curve and key size are
 * reapplied after each calculator reset. Named settings from ApplySetting read or write the same
 * fields and can trigger Encrypt and Decrypt. Progress and messages go to the optional writer
 * given at construction.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed class EciesTransform : BufferDefaults
	{
		/// <summary>
		/// Replaced by a fresh CreateCalculator result when UseFIPSCompliantAPI is written with a
		/// new value, so curve and key calls made on the earlier instance are not carried over.
		/// </summary>
		private EcMath calculator;

		/// <summary>
		/// These values are the indexes that GetHashName turns into algorithm names; ResetState
		/// sets hashAlgorithm to 2, SHA256.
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
		/// Written by SignPreparedHash and read by VerifyPreparedHash; it holds encoded text rather
		/// than raw bytes when hexEncoded is true.
		/// </summary>
		private ByteBuffer2 hashSignature;
		private int hashAlgorithm;
		/// <summary>
		/// Read and written as PreHashed; when true, PrepareHash stores the digest through
		/// PemEncoder.e, and signing and verifying convert it and the signature back with
		/// PemEncoder.S.
		/// </summary>
		private bool hexEncoded;
		
		/// <summary>
		/// Takes priority over the file name and plain bytes in OpenInput; CloseInput sets it to
		/// null after closing it.
		/// </summary>
		protected internal BufferedStreamBase DataSource;
		private ByteBuffer2 result;
		private long totalBytes;
		private long processedBytes;
		private ByteSource signerCertificate;
		/// <summary>
		/// True when OpenInput built the stream itself; for a caller stream it copies the
		/// CloseInputStreamAfterProcessing flag.
		/// </summary>
		private bool closeDataSource;
		private ByteBuffer2 prependSecret;
		private ByteBuffer2 tlsLabel;
		/// <summary>
		/// Remembered size that ApplyCurveSettings passes to SetKeySize again after the calculator
		/// is reset; 0 means none.
		/// </summary>
		private int keySize;
		private ByteBuffer2 exportBuffer;
		private ByteBuffer2 partyUInfo;
		private ByteBuffer2 partyVInfo;
		private ByteBuffer2 suppPrivInfo;
		private int eciesHashAlg;
		private int eciesHmacAlg;
		private bool usePlainSignature;
		private SecretKeyPacket.SecretKeyState state;

		/// <summary>
		/// The calculator is created before ResetState because ResetState calls calculator.l(); a
		/// writer that is not an IOffsetWriter leaves state.S null, so ReportMessage and
		/// ReportProgress then do nothing.
		/// </summary>
		public EciesTransform(object writer, object owner) : base(owner)
		{
			state.A = new EcKeyPair() as EcKeyPair;
			state.B = new EcKeyPair() as EcKeyPair;
			state.k = new EcKeyPair();
			hashSignature = new ByteBuffer2();
			state.e = new ByteBuffer2();
			state.y = new ByteBuffer2();
			state.S = null;
			DataSource = null;
			state.I = new ByteBuffer2() as ByteBuffer2;
			state.q = new ByteBuffer2();
			result = new ByteBuffer2();
			state.l = null;
			signerCertificate = null;
			closeDataSource = false;
			state.o = true;
			prependSecret = new ByteBuffer2();
			state.V = new ByteBuffer2();
			state.u = new ByteBuffer2();
			tlsLabel = new ByteBuffer2();
			state.f = new ByteBuffer2();
			state.M = new ByteBuffer2() as ByteBuffer2;
			exportBuffer = new ByteBuffer2();
            state.D = new ByteBuffer2() as ByteBuffer2;
            partyUInfo = new ByteBuffer2();
			partyVInfo = new ByteBuffer2();
            state.c = new ByteBuffer2();
            suppPrivInfo = new ByteBuffer2();
            state.w = new ByteBuffer2() as ByteBuffer2;
            state.x = new ByteBuffer2();
            state.P = new ByteBuffer2();

			if(writer is IOffsetWriter)
				state.S = (IOffsetWriter) writer as IOffsetWriter;

			state.V.K();
			prependSecret.K();
			state.u.K();
			state.f.K();
			tlsLabel.K();
			state.M.K();
			state.D.K();
			partyUInfo.K();
			partyVInfo.K();
			state.c.K();
			suppPrivInfo.K();

			keySize = 0;
			usePlainSignature = true;
			calculator = CreateCalculator();
			ResetState();
		}

		public byte[] GetInputData()
		{ return (byte [])state.e.j(); }

		/// <summary>
		/// Bytes given here are used as the hash value itself: PrepareHash hashes only when a file
		/// name, plain data or DataSource is present, which is why all three are reset here.
		/// </summary>
		public void SetInputData(byte[] data)
		{
			DataSource = null;
			state.q.K();
			state.I.K();
			state.e.u(data);
		}

		/// <summary>
		/// Returns the hashSignature bytes, the value SignHash writes and VerifyHash checks.
		/// </summary>
		public byte[] IsFlagSet()
		{ return hashSignature.j() as byte[]; }

		public void SetHashSignature(byte[] signature)
		{
			hashSignature.u(signature);
		}

		public byte[] GetOutputData()
		{ return (byte[]) state.y.j(); }

		public void SetOutputData(byte[] data)
		{
			state.y.u(data);
		}

		public int GetHashAlgorithm()
		{
			int algorithm = hashAlgorithm;
			return algorithm;
		}

		public void SetHashAlgorithm(int algorithm)
		{
			hashAlgorithm = algorithm;
		}

		public byte[] GetPlainData()
		{ return state.q.j() as byte[]; }

		public void SetPlainData(byte[] data)
		{
			state.e.K();
			state.q.u(data);
		}

		public byte[] GetResult()
		{ return result.j() as byte[]; }

		/// <summary>
		/// Writes the PemEncoder.e form of result into target; the getHexOutputMessage setting
		/// reads it this way.
		/// </summary>
		public void CopyResultTo(ByteBuffer2 target)
		{
			target.K();
			PemEncoder.e(result.j(), result.S(), target);
		}

		/// <summary>
		/// This text is the name OpenInput opens as a FileBackedStream.
		/// </summary>
		public string GetInputString()
		{ return (string) state.I.Q(); }

		public void SetInputString(string value)
		{
            state.e.K();
			state.I.i(value);
		}

		/// <summary>
		/// Curve indexes 0, 1 and 2 map to secp256r1, secp384r1 and secp521r1 in GetCurveName and
		/// to 256, 384 and 521 in GetKeySize.
		/// </summary>
		public void SetCurve(int curve)
		{
			calculator.z(curve);
		}

		public int GetCompressionId()
		{
			int curve = calculator.e();
			return curve;
		}

		public bool GetPreHashed()
		{
			bool value = hexEncoded;
			return value;
		}

		public void SetPreHashed(bool value)
		{
			hexEncoded = value;
		}

		/// <summary>
		/// ProcessCipher reads this value: 13 takes the AlgorithmID and party-info path, 12 uses
		/// the TLS label and seed, and any other value uses the prepend and append secrets;
		/// ResetState sets it to 1.
		/// </summary>
		public void SetMode2(int mode)
		{
			state.r = mode;
		}

		public int GetSignerCertificate()
		{
			int mode = state.r;
			return mode;
		}

		/// <summary>
		/// Passed as the last argument to calculator.c by ProcessCipher for every mode except 13.
		/// </summary>
		public void SetHmacKey(string key)
		{
            ParseInput(key, state.u);
        }

		public string GetHmacKey()
		{
			ByteBuffer2 hex = new ByteBuffer2();
			PemEncoder.e(state.u.j(), state.u.S(), hex);
			return (string) hex.Q();
		}

		/// <summary>
		/// Only when the first two characters pass PemEncoder.G is the calculator reset, given the
		/// curve settings and fed the parsed bytes; in every case the calculator's key data is then
		/// copied to the signer and recipient keys, and to the private key only when keyData.j is
		/// non-empty.
		/// </summary>
		public void ImportKeyPair(string key)
		{
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.i(key);

			if(buffer.S() >= 2 && PemEncoder.G(buffer.jL(0)) && PemEncoder.G(buffer.jL(1)))
			{
				buffer.K();
				PemEncoder.S(key, buffer);

				calculator.l();
				ApplyCurveSettings();
				calculator.Yk(buffer.j());
			}

			try
			{
				CertificateInfo2 keyData = (CertificateInfo2) calculator.c(true);

				if(keyData.j != null && keyData.j.Length > 0)
				{ state.A.SetParameters(keyData); }

				state.B.SetParameters(keyData);
				state.k.SetParameters(keyData);
			}
			catch(CryptographicException ex)
			{ throw new PgpException(ex); }
		}

		/// <summary>
		/// exportBuffer is reused on each call; the CNGECDSAKey setting passes forKeyAgreement
		/// false and CNGECDHKey passes true.
		/// </summary>
		public string ExportPublicKey(bool exportPrivate, bool forKeyAgreement)
		{
			ByteBuffer2 exported = new ByteBuffer2();

			exportBuffer.K();
			exported.u(calculator.B(exportPrivate, forKeyAgreement));
			PemEncoder.e(exported.j(), exported.S(), exportBuffer);
			return (string) exportBuffer.Q();
		}

		public void SetTlsSeed(string seed)
		{
            ParseInput(seed, state.f);
		}

		public int GetKeySize()
		{
			int size;

			if(GetCompressionId() == 0)
				size = 256;
			else if(GetCompressionId() == 1)
				size = 384;
			else if(GetCompressionId() == 2)
				size = 521;
			else
				size = 0;

			return size;
		}

		/// <summary>
		/// Sizes 520 and 521 both choose curve 2; any other size throws 108 before the curve
		/// changes. Unlike the KeySize setting, this does not update keySize, so ApplyCurveSettings
		/// will not reapply it.
		/// </summary>
		public void SetKeySize(int size)
		{
			if(size == 256)
				SetCurve(0);
			else if(size == 384)
				SetCurve(1);
			else if(size == 521 || size == 520)
				SetCurve(2);
			else
				throw new PgpException(108, "Invalid key Size.");

			state.M.K();
		}

		public void SetAlgorithmIdBytes(byte[] value)
		{
			state.D.u(value);
		}

		public void SetAlgorithmId(string value)
		{
            ParseInput(value, state.D);
		}

		public byte[] GetAlgorithmIdBytes()
		{ return state.D.j() as byte[]; }

		public void SetPartyUInfoBytes(byte[] value)
		{
			partyUInfo.u(value);
		}

		public void SetPartyUInfo(string value)
		{
            ParseInput(value, partyUInfo);
        }

		public byte[] GetPartyUInfoBytes()
		{ return partyUInfo.j() as byte[]; }

		public void SetPartyVInfoBytes(byte[] value)
		{
			partyVInfo.u(value);
		}

		public void SetPartyVInfo(string value)
		{
            ParseInput(value, partyVInfo);
		}

		public byte[] GetPartyVInfoBytes()
		{ return (byte[]) partyVInfo.j(); }

		public void SetSuppPubInfoBytes(byte[] value)
		{
			state.c.u(value);
		}

		public void SetSuppPubInfo(string value)
		{
            ParseInput(value, state.c);
		}

		public byte[] GetSuppPubInfoBytes()
		{ return state.c.j() as byte[]; }

		public void SetSuppPrivInfoBytes(byte[] value)
		{
			suppPrivInfo.u(value);
		}

		public void SetSuppPrivInfo(string value)
		{
            ParseInput(value, suppPrivInfo);
		}

		public byte[] GetSuppPrivInfoBytes()
		{ return suppPrivInfo.j() as byte[]; }

		public void SetKdfOptionalInfo(string value)
		{
            ParseInput(value, state.w);
		}

		public void SetHmacOptionalInfo(string value)
		{
            ParseInput(value, state.x);
		}

		public void SetIv(string value)
		{
            ParseInput(value, state.P);
		}

		public void SetEciesHmacAlg(int algorithm)
		{
			eciesHmacAlg = algorithm;
		}

		public int GetEciesHmacAlg()
		{
			int algorithm = eciesHmacAlg;
			return algorithm;
		}

		public void SetEciesHashAlg(int algorithm)
		{
			eciesHashAlg = algorithm;
		}

		public int GetEciesHashAlg()
		{
			int algorithm = eciesHashAlg;
			return algorithm;
		}

		public void SetEciesSymAlg(int algorithm)
		{
			state.G = algorithm;
		}

		public int GetEciesSymAlg()
		{
			int algorithm = state.G;
			return algorithm;
		}

		public void SetEciesKdfType(int kdfType)
		{
			state.J = kdfType;
		}

		public int GetEciesKdfType()
		{
			int kdfType = state.J;
			return kdfType;
		}

		public EcKeyPair GetPrivateKey()
		{ return state.A as EcKeyPair; }

		public void SetPrivateKey(EcKeyPair key)
		{ state.A = key as EcKeyPair; }

		public EcKeyPair GetSignerKey()
		{ return (EcKeyPair)state.B; }

		public void SetSignerKey(EcKeyPair key)
		{ state.B = (EcKeyPair) key; }

		public EcKeyPair GetRecipientKey()
		{ return state.k as EcKeyPair; }

		public void SetRecipientKey(EcKeyPair key)
		{ state.k = (EcKeyPair)(object)key; }

		public void SetUseInternalSecurityApi(bool value)
		{
			calculator.k(value);
		}

		public bool GetUseInternalSecurityApi()
		{
			bool value = calculator.K();
			return value;
		}

		public void SetCertificate(ByteSource certificate)
		{
			state.l = certificate as ByteSource;
		}

		public ByteSource GetCertificate()
		{ return state.l as ByteSource; }

		public void SetSignerCertificate(ByteSource certificate)
		{ signerCertificate = certificate; }

		public ByteSource GetSignerCertificate2()
		{ return signerCertificate as ByteSource; }

		/// <summary>
		/// For each name, t() true returns the current value as a string and false stores the new
		/// one. Names with only a write branch, such as TLSSeed, are not matched when read and fall
		/// through to base.ApplySetting; Encrypt, Decrypt and getHexOutputMessage act only when t()
		/// is true, Encrypt and Decrypt then returning "".
		/// </summary>
		protected internal override string ApplySetting(ConfigEntry2 setting)
		{
			if(setting.X("CloseInputStreamAfterProcessing"))
				if(setting.t())
					return "" + state.o;
				else
				{
					state.o = setting.u();
				}
			else if(setting.X("Curve"))
				if(setting.t())
					return "" + GetCurveName();
				else
				{
					// Stored in state.M as well so ApplyCurveSettings can apply the name again
					// after a calculator reset.
					state.M.i(setting.b());
					SetCurveName((string) state.M.Q());
				}
			else if(setting.X("KeySize"))
				if(setting.t())
					return "" + GetKeySize();
				else
				{
					// Saved in keySize before SetKeySize so later resets in GenerateKeyPair and
					// ImportKeyPair apply the same size.
					keySize = setting.C();
					SetKeySize(keySize);
				}
			else if(setting.X("PrependSecret"))
				if(setting.t())
					return "" + prependSecret.Q();
				else
					prependSecret.i(setting.b());
			else if(setting.X("AppendSecret"))
				if(setting.t())
					return "" + state.V.Q();
				else
					state.V.i(setting.b());
			else if(setting.X("TLSLabel"))
				if(setting.t())
					return "" + tlsLabel.Q();
				else
					tlsLabel.i(setting.b());
			else if(setting.X("HMACKey"))
				if(setting.t())
					return "" + GetHmacKey();
				else
					SetHmacKey(setting.W());
			else if(setting.X("TLSSeed") && !setting.t())
				SetTlsSeed(setting.W());
			else if(setting.X("HMACKey") && !setting.t())
				SetHmacKey(setting.W());
			else if(setting.X("CNGECDSAKey"))
				if(setting.t())
					return "" + ExportPublicKey(false, false);
				else
					ImportKeyPair(setting.W());
			else if(setting.X("CNGECDHKey"))
				if(setting.t())
					return "" + ExportPublicKey(false, true);
				else
					ImportKeyPair(setting.W());
			else if(setting.X("UseFIPSCompliantAPI"))
				if(setting.t())
					return base.ApplySetting(setting);
				else
				{
					// The base handler runs first, then a new calculator is built; writing the
					// current value again keeps the existing calculator.
					if(BufferDefaults.aqa != setting.u())
					{
						base.ApplySetting(setting);
						calculator = CreateCalculator();
					}
				}
			else if(setting.X("AlgorithmID") && !setting.t())
				SetAlgorithmId(setting.W());
			else if(setting.X("PartyUInfo") && !setting.t())
				SetPartyUInfo(setting.W());
			else if(setting.X("PartyVInfo") && !setting.t())
				SetPartyVInfo(setting.W());
			else if(setting.X("SuppPubInfo") && !setting.t())
				SetSuppPubInfo(setting.W());
			else if(setting.X("SuppPrivInfo") && !setting.t())
				SetSuppPrivInfo(setting.W());
			else if(setting.X("UseInternalSecurityAPI"))
				if(setting.t())
					return "" + aqg;
				else
				{
					// The calculator receives the inverse of the written value, while reads return
					// the inherited aqg.
					SetUseInternalSecurityApi(!setting.u());
					base.ApplySetting(setting);
				}
			else if(setting.X("usePlainECDSASignature"))
				if(setting.t())
					return "" + usePlainSignature;
				else
					usePlainSignature = setting.u();
			else if(setting.t() && setting.X("Encrypt"))
				Encrypt();
			else if(setting.t() && setting.X("Decrypt"))
				Decrypt();
			else if(setting.t() && setting.X("getHexOutputMessage"))
			{
				ByteBuffer2 hexOutput = new ByteBuffer2();
				CopyResultTo(hexOutput);
				return((string) hexOutput.Q());
			}
			else if(!setting.t() && setting.X("KDFOptionalInfo"))
				SetKdfOptionalInfo(setting.W());
			else if(!setting.t() && setting.X("HMACOptionalInfo"))
				SetHmacOptionalInfo(setting.W());
			else if(!setting.t() && setting.X("IV"))
				SetIv(setting.W());
			else if(!setting.t() && setting.X("BCCompatible"))
				calculator.m(setting.u());
			else if(setting.X("ECIESHMACAlg"))
				if(setting.t())
					return "" + GetEciesHmacAlg();
				else
					SetEciesHmacAlg(setting.C());
			else if(setting.X("ECIESHashAlg"))
				if(setting.t())
					return "" + GetEciesHashAlg();
				else
					SetEciesHashAlg(setting.C());
			else if(setting.X("ECIESSymAlg"))
				if(setting.t())
					return "" + GetEciesSymAlg();
				else
					SetEciesSymAlg(setting.C());
			else if(setting.X("ECIESKDFType"))
				if(setting.t())
					return "" + GetEciesKdfType();
				else
					SetEciesKdfType(setting.C());
			else
				return base.ApplySetting(setting);

			return "";
		}

		/// <summary>
		/// The curve settings are reapplied after calculator.l() and before calculator.c(true);
		/// only the private key receives the result, unlike ImportKeyPair, which fills the signer
		/// and recipient keys as well.
		/// </summary>
		public void GenerateKeyPair()
		{
			calculator.l();
			ApplyCurveSettings();

			try
			{
				CertificateInfo2 keyData = calculator.c(true) as CertificateInfo2;
				state.A.SetParameters(keyData);
			}
			catch(CryptographicException ex)
			{ throw new PgpException(ex); }
		}
		public void Reset()
		{
			ResetState();
		}

		/// <summary>
		/// PrepareHash must run first: it either hashes the current input into state.e or checks
		/// that a hash value was supplied.
		/// </summary>
		public void SignHash()
		{
			PrepareHash();
			SignPreparedHash();
		}

		public bool VerifyHash()
		{
			bool verified;

			PrepareHash();
			verified = VerifyPreparedHash();

			return verified;
		}

		public void Encrypt()
		{
			EncryptCore();
		}

		public void Decrypt()
		{ DecryptCore(); }
		
		/// <summary>
		/// After the private key is loaded, the recipient's private value, public point and curve
		/// are copied into a new CertificateInfo2 for the calculator; the derived bytes go to
		/// state.y, read by GetOutputData.
		/// </summary>
		public void ProcessCipher()
		{
			CheckFipsMode(false);
			CertificateInfo2 recipient = new CertificateInfo2();
			LoadPrivateKey();

			if(state.k.HasPrivateKey())
				throw new PgpException(102, "No recipientKey specified.");

			recipient.W = state.k.GetPrivateKey();
			recipient.i = state.k.GetPublicPoint();
			recipient.S = state.k.GetCurve();
			object output = null;
			
			try
			{
				if(state.r == 13)
					output = calculator.W(recipient, state.D.j(), partyUInfo.j(), partyVInfo.j(), state.c.j(), suppPrivInfo.j());
				else
					output = calculator.c(recipient, state.r, state.r == 12? tlsLabel.j() : prependSecret.j(), state.r == 12? state.f.j() : state.V.j(), state.u.j());
			}
			catch(CryptographicException ex)
			{ throw new PgpException(ex); }

			state.y.u(output as byte[]);
		}

		public void SetDataSource(BufferedStreamBase source)
		{
			state.e.K();
			DataSource = source;
		}

		/// <summary>
		/// Any exception from the helper is replaced by PgpException 121, so the original cause is
		/// not passed on.
		/// </summary>
		public static CertificateInfo2 ConvertCertificateToKey(ByteSource certificate)
		{
			CertificateInfo2 keyData;
			
			try
			{
				keyData = (CertificateInfo2) CertificateHelper.GetEcKeyParameters(certificate);
			}
			catch(Exception)
			{ throw new PgpException(121, "The specified certificate is not suitable for this operation.");	}

			return keyData;
		}
		
		/// <summary>
		/// Keys, input buffers, signature and output are reset and the input is closed, but result,
		/// keySize, curve name, certificates, secrets, party info and usePlainSignature are kept.
		/// </summary>
		protected internal void ResetState()
		{
			calculator.l();
			state.A.Reset();
			state.B.Reset();
			state.k.Reset();
			state.e.K();
			hashSignature.K();
			state.y.K();
			state.q.K();
			state.I.K();
			CloseInput();
			state.r = 1;
			hashAlgorithm = 2;
			totalBytes = 0L;
			processedBytes = 0L;
			hexEncoded = false;
			state.G = 0;
			eciesHmacAlg = 0;
			eciesHashAlg = 0;
			state.J = 0;
		}

		/// <summary>
		/// A certificate is used only when one is set and state.A.HasPrivateKey() returns true;
		/// otherwise the parameters and curve come from state.A. keySize is then refreshed from the
		/// curve just loaded.
		/// </summary>
		private void LoadPrivateKey()
		{
			bool useCertificate;
			CertificateInfo2 keyData;

			useCertificate = state.l != null;

			if(!useCertificate && state.A.IsPublicOnly())
				throw new PgpException(102, "No Key specified.");

			keyData = new CertificateInfo2();

			if(useCertificate && state.A.HasPrivateKey())
			{
				keyData = ConvertCertificateToKey(state.l);
				SetCurve(keyData.S);
			}
			else
			{
				state.A.GetParameters(ref keyData);
				SetCurve(state.A.GetCurve());
			}

			try
			{
				calculator.L(keyData);
			}
			catch(CryptographicException ex)
			{ throw new PgpException(ex); }

			this.keySize = GetKeySize();
		}

		/// <summary>
		/// With useRecipient true the recipient key is loaded; otherwise the signer certificate,
		/// when set and state.B.HasPrivateKey() is true, or else the signer key's parameters.
		/// </summary>
		private void LoadPublicKey(bool useRecipient)
		{
			bool useCertificate;
			CertificateInfo2 keyData;
			
			useCertificate = signerCertificate != null;

			if(useRecipient && state.k.HasPrivateKey())
				throw new PgpException(102, "No RecipientKey specified.");

			if(!useRecipient && !useCertificate && state.B.HasPrivateKey())
				throw new PgpException(102, "No SignerKey specified.");
			
			keyData = new CertificateInfo2();

			if(useRecipient)
			{
				state.k.GetParameters(ref keyData);
				SetCurve(state.k.GetCurve());
			}
			else if(useCertificate && state.B.HasPrivateKey())
			{
				keyData = ConvertCertificateToKey(signerCertificate);
				SetCurve(keyData.S);
			}
			else
			{
				state.B.GetParameters(ref keyData);
				SetCurve(state.B.GetCurve());
			}

			try
			{ calculator.L(keyData); }
			catch(CryptographicException ex)
			{ throw new PgpException(ex); }

			this.keySize = GetKeySize();
		}
		/// <summary>
		/// When a file name, plain bytes or a stream is present they are hashed into state.e,
		/// replacing any earlier value; otherwise a supplied state.e is required, and error 113 is
		/// raised when S() is zero or less.
		/// </summary>
		private void PrepareHash()
		{
			if(state.I.S() > 0 || state.q.S() > 0 || DataSource != null)
			{
				ComputeInputHash(state.e);

				if(hexEncoded)
				{
					ByteBuffer2 hexInput = new ByteBuffer2();

					PemEncoder.e(state.e.j(), state.e.S(), hexInput);
					state.e.X(hexInput.j(), hexInput.S());
				}
			}
			else if(state.e.S() <= 0)
				throw new PgpException(113, "Input data or HashValue must be specified.");
		}
		
		/// <summary>
		/// Source priority is the caller stream, then the file name, then the plain bytes. Stream
		/// length failures set totalBytes to -1, which makes UpdateProgress report percent -1.
		/// </summary>
		private void OpenInput()
		{
			totalBytes = processedBytes = 0L;
			closeDataSource = false;
			bool fromFile = false;

			if(DataSource == null)
			{
				closeDataSource = true;

				if(state.I.S() > 0)
				{
					fromFile = true;

					try
					{ DataSource = new FileBackedStream(state.I.Q()); }
					catch(FileNotFoundException ex)
					{ throw new PgpException(305, $"An I/O exception has occurred: {PgpException.Y(ex)}"); }
				}
				else
					DataSource = new MemoryBackedStream(state.q.j());
			}
			else
				closeDataSource = state.o;

			try
			{
				if(fromFile)
					totalBytes = PemEncoder.X(state.I.Q());
				else
					totalBytes = DataSource.GetLength();
			}
			catch(IOException)
			{ totalBytes = -1L; }
		}

		/// <summary>
		/// IOException while closing becomes PgpException 304.
		/// </summary>
		private void CloseInput()
		{
			try
			{
				if(closeDataSource && DataSource != null)
				{
					DataSource.Close();
					DataSource = null;
				}
			}
			catch(IOException)
			{ throw new PgpException(304, "Error writing data."); }
		}

		/// <summary>
		/// Input is read in 262144-byte chunks, and each non-empty chunk goes to PemEncoder.h with
		/// flag false. A final zero-length call with flag true follows the loop, and the finally
		/// block closes the input even when hashing fails.
		/// </summary>
		private void ComputeInputHash(ByteBuffer2 target)
		{
			string hashName = GetHashName(hashAlgorithm);
			byte[] chunk = new byte[262144];
			int read = 0;
			OpenInput();
			IDisposable hasher;
			
			try
			{
				hasher = CryptoBridge.CreateHashAlgorithm(hashName);
				
				do
				{
					read = DataSource.Read(chunk);

					if(read > 0)
						PemEncoder.h((HashAlgorithm) hasher, chunk, read, false, target);

					UpdateProgress((long) read);
				}
				while(read > 0);
				
				PemEncoder.h((HashAlgorithm) hasher, BufferDefaults.v, 0, true, target);
			}
			catch(IOException ex)
			{ throw new PgpException(104, $"An I/O exception has occurred: {PgpException.Y(ex)}"); }
			catch(System.Security.Cryptography.CryptographicException ex)
			{ throw new PgpException(106, PgpException.Y(ex)); }
			finally
			{ CloseInput(); }
		}

		/// <summary>
		/// The padding mode flag goes to calculator.W before signing. In hexEncoded mode the stored
		/// hash text is converted with PemEncoder.S before signing, and the signature is converted
		/// with PemEncoder.e afterwards.
		/// </summary>
		private void SignPreparedHash()
		{
			ByteBuffer2 hash = new ByteBuffer2();

			hashSignature.K();
			LoadPrivateKey();
			calculator.W(usePlainSignature);

			if(hexEncoded)
				PemEncoder.S(state.e.Q(), hash);
			else
				hash.X(state.e.j(), state.e.S());

			try
			{
				if(hexEncoded)
				{
					ByteBuffer2 signature = new ByteBuffer2();

					signature.u(calculator.YV(hash.j()));
					PemEncoder.e(signature.j(), signature.S(), hashSignature);
				}
				else
					hashSignature.u(calculator.YV(hash.j()));
			}
			catch(CryptographicException ex)
			{ throw new PgpException(ex); }
		}

		/// <summary>
		/// The key is loaded before the signature check, so key errors are reported ahead of error
		/// 124.
		/// </summary>
		private bool VerifyPreparedHash()
		{
			ByteBuffer2 hashValue = new ByteBuffer2();
            ByteBuffer2 signature = new ByteBuffer2();
            
			LoadPublicKey(false);

			if(hashSignature.S() <= 0)
				throw new PgpException(124, "HashSignature must be specified.");

			if(hexEncoded)
			{
				PemEncoder.S(state.e.Q(), hashValue);
				PemEncoder.S(hashSignature.Q(), signature);
			}
			else
			{
				hashValue.X(state.e.j(), state.e.S());
				signature.X(hashSignature.j(), hashSignature.S());
			}

			try
			{
				bool verified = calculator.c(hashValue.j(), signature.j());
				return verified;
			}
			catch(CryptographicException ex)
			{ throw new PgpException(ex); }
		}

		/// <summary>
		/// Only the plain bytes in state.q are encrypted; file and stream input are not read here.
		/// The seven ECIES settings are pushed on every call, so changes since the last call apply.
		/// </summary>
		private void EncryptCore()
		{
			CheckFipsMode(false);

			if(state.k.HasPrivateKey())
				throw new PgpException(102, "No recipientKey specified.");
			
			CertificateInfo2 keyData = new CertificateInfo2();
			state.k.GetParameters(ref keyData);
			SetCurve(state.k.GetCurve());

			try
			{
				calculator.L(keyData);
				calculator.C(eciesHmacAlg);
				calculator.B(state.G);
				calculator.G(eciesHashAlg);
				calculator.r(state.J);
				calculator.i(state.w.j());
				calculator.J(state.x.j());
				calculator.X(state.P.j());
				Array encrypted = (Array)calculator.YB(state.q.j());
				result.u(encrypted as byte[]);
			}
			catch(CryptographicException ex)
			{ throw new PgpException(ex); }
		}

		/// <summary>
		/// The private key replaces the recipient key, and the ciphertext is taken from state.q, so
		/// SetPlainData must be called with it first.
		/// </summary>
		private void DecryptCore()
		{
			CheckFipsMode(false);
			LoadPrivateKey();

			try
			{
				calculator.C(eciesHmacAlg);
				calculator.B(state.G);
				calculator.G(eciesHashAlg);
				calculator.r(state.J);
				calculator.i(state.w.j());
				calculator.J(state.x.j());
				calculator.X(state.P.j());
				
				Array decrypted = (Array)calculator.Yo(state.q.j());
				result.u(decrypted as byte[]);
			}
			catch(CryptographicException ex)
			{ throw new PgpException(ex); }
		}

		/// <summary>
		/// An index outside 0 to 9 yields "", which is then passed to
		/// CryptoBridge.CreateHashAlgorithm.
		/// </summary>
		private string GetHashName(int algorithm)
		{
			string name;

			switch(algorithm)
			{
				case 0: 
					name = "SHA1";
					break;
				case 1: 
					name = "SHA224";
					break;
				case 2: 
					name = "SHA256";
					break;
				case 3: 
					name = "SHA384";
					break;
				case 4: 
					name = "SHA512";
					break;
				case 5: 
					name = "MD2";
					break;
				case 6: 
					name = "MD4";
					break;
				case 7: 
					name = "MD5";
					break;
				case 8: 
					name = "MD5SHA1";
					break;
				case 9: 
					name = "RIPEMD160";
					break;
				default:
					name = "";
					break;
			}

			return name;
		}

		/// <summary>
		/// The curve name is applied before the remembered size, so a nonzero keySize decides the
		/// final curve.
		/// </summary>
		private void ApplyCurveSettings()
		{
			if(state.M.S() > 0)
				SetCurveName((string) state.M.Q());

			if(this.keySize > 0)
				SetKeySize(this.keySize);
		}

		/// <summary>
		/// Returns without change for null or when base.SetInputString gives 0 or less; an
		/// unmatched name throws 120.
		/// </summary>
		private void SetCurveName(string curveName)
		{
			if(curveName == null || base.SetInputString(curveName) <= 0)
				return;
			
			ByteBuffer2 curve = new ByteBuffer2();
			curve.i(curveName);

			if(curve.jF("secp256r1"))
			{
				SetCurve(0);
				this.keySize = 256;
			}
			else if(curve.jF("secp384r1"))
			{
				SetCurve(1);
				this.keySize = 384;
			}
			else if(curve.jF("secp521r1"))
			{
				SetCurve(2);
				this.keySize = 521;
			}
			else
				throw new PgpException(120, "Invalid curve.");
		}

		private string GetCurveName()
		{
			int curve = GetCompressionId();
			string name;

			if(curve == 0)
				name = "secp256r1";
			else if(curve == 1)
				name = "secp384r1";
			else if(curve == 2)
				name = "secp521r1";
			else
				name = "";

			return name;
		}

		/// <summary>
		/// The text is stored as given unless its first two characters pass PemEncoder.G, in which
		/// case the buffer is refilled from PemEncoder.S(value).
		/// </summary>
		private void ParseInput(string value, ByteBuffer2 target)
		{
			target.i(value);

			if(target.S() >= 2 && PemEncoder.G(target.jL(0)) && PemEncoder.G(target.jL(1)))
			{
				target.K();
				PemEncoder.S((string) value, target);
			}
		}

		/// <summary>
		/// Every caller in this class passes false, so this throws 101 whenever BufferDefaults.aqa
		/// is true.
		/// </summary>
		private void CheckFipsMode(bool allowed)
		{
			if(!allowed && BufferDefaults.aqa)
				throw new PgpException(101, "This operation is not supported in FIPS compliance mode.");
		}

		private static EcMath CreateCalculator()
		{
			EcMath created = (EcMath) PemEncoder.S("ecdsa");
			created.k(true);
			return created;
		}

		/// <summary>
		/// Example: 131072 of 262144 bytes gives 131072 * 100 / 262144 = 50. When totalBytes is 0
		/// or -1 the percent stays -1, and if more bytes arrive than the reported length, it is
		/// capped at 100.
		/// </summary>
		public void UpdateProgress(long bytesRead)
		{
			int percent;

			if(bytesRead <= 0L)
				return;
			
			processedBytes += bytesRead;
			percent = -1;

			if(totalBytes > 0L)
			{
				percent = (int)(processedBytes * 100L / totalBytes);

				if(percent > 100)
					percent = 100;
			}

			ReportProgress(processedBytes, percent);
		}

		/// <summary>
		/// Without an IOffsetWriter writer, messages are dropped.
		/// </summary>
		public override void ReportMessage(int code, string message)
		{
			if(state.S != null)
				state.S.F(code, message);
		}

		public void ReportProgress(long bytesProcessed, int percent)
		{
			if(state.S != null)
				state.S.r(bytesProcessed, percent);
		}
	}
}
