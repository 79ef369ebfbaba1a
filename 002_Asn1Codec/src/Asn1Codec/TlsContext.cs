/*
 * Holds the negotiated state of one TLS or SSL connection and performs the cryptographic steps of
 * its handshake. The version, random values, master secret and certificates are kept in public
 * fields. The per-direction key, IV and cipher state live in two CsrfGuard objects, and the
 * IsClient flag decides which of them belongs to the local side. The code selects the PRF and
 * handshake hash from PrfAlgorithm, signs and verifies with the RSA, ECC or DSA key of a
 * certificate, and encrypts or decrypts the RSA premaster value. UpdatePrfAlgorithm must run
 * before any hashing, signing or PRF call that reads PrfAlgorithm.
 */
using System;
using System.Security.Cryptography;
namespace Asn1Codec
{
	internal sealed partial class TlsContext
	{
		public bool IsClient;

		public bool SecureRenegotiation;

		/// <summary>
		/// Wire encoding of the version, major*256+minor: 768 is 0x0300 and 771 is 0x0303, the
		/// values the predicates below compare against.
		/// </summary>
		public short ProtocolVersion;

		public short CipherSuite;

		public byte[] ClientRandom;

		public byte[] ServerRandom;

		public byte[] MasterSecret;

		public byte[] SessionId;

		public CertificateHolder PeerCertificate;

		public int PrfAlgorithm;

		public CertificateHolder LocalCertificate;

		/// <summary>
		/// When true, GetRsaPublicParameters returns the key stored by SetRsaParameters instead of
		/// the one in the certificate.
		/// </summary>
		private bool hasRsaParameters;

		/// <summary>
		/// Guards the single process-wide RSA key that GetGeneratedRsaParameters creates lazily;
		/// rsaGenerated records that it already exists.
		/// </summary>
		private static object rsaLock = new object();
		private static bool rsaGenerated = false;

		public KeyAgreement BulkCipher;

		public CsrfGuard ClientConnectionState;

		public CsrfGuard ServerConnectionState;

		public byte[] PendingScratchA;

		public byte[] PendingScratchB;

		public byte[] PendingScratchC;

		public byte[] PendingScratchD;

		public byte[] PendingScratchE;

		public byte[] PendingScratchF;

		public int KeyExchangeSuite;

		public byte[] PendingScratchG;

		public int SignatureScheme;

		public bool IsEncrypted;

		public int PaddingLength;

		public byte[] PaddingBytes;

		public bool IsSsl3()
		{
			return ProtocolVersion == 768;
		}

		public bool IsTls10OrLater()
		{
			return ProtocolVersion >= 769;
		}

		public bool IsTls11OrLater()
		{
			return ProtocolVersion >= 770;
		}

		public bool IsTls12()
		{
			return ProtocolVersion == 771;
		}

		public bool IsTls13()
		{
			return IsTls13Version(ProtocolVersion);
		}

		public CipherSuite GetConnectionStateKeys(bool j)
		{
			// False reads the client state's token and true reads the server state's; the `as`
			// cast yields null if that token is not a CipherSuite.
			return (!j) ? (ClientConnectionState.token as CipherSuite) : (ServerConnectionState.token as CipherSuite);
		}

		public bool IsServerStateReady()
		{
			return ServerConnectionState.GetFlag();
		}

		public bool IsClientStateReady()
		{
			return ClientConnectionState.GetFlag();
		}

		public void SetRsaParameters(RSAParameters j)
		{
			this.d.J = j;
			this.hasRsaParameters = true;
		}

		/// <summary>
		/// Order of precedence: a BulkCipher reports its own size; otherwise 512 when
		/// IsRsaKeyExchangeUnsupported holds, matching the generated key DecryptRsaKeyExchange then
		/// uses; otherwise d() of the modulus of the server's own certificate or the client's peer
		/// certificate. Any exception while reading the key yields 0.
		/// </summary>
		public int GetRsaKeySize()
		{
			int result;
			if (this.BulkCipher != null)
			{
				result = this.BulkCipher.GetKeyBits();
			}
			else if (this.IsRsaKeyExchangeUnsupported())
			{
				result = 512;
			}
			else
			{
				try
				{
					RSAParameters rsaparameters = (!this.IsClient) ? this.GetRsaPrivateParameters(this.LocalCertificate) : this.GetRsaPublicParameters(this.PeerCertificate);
					result = new BigNumber(1, rsaparameters.Modulus).d();
				}
				catch (Exception)
				{
					result = 0;
				}
			}
			return result;
		}

		public void InitializeOwnState(byte[] j, byte[] k)
		{
			// For a client the server state is written as its own side, so "own" and "peer" swap
			// objects with IsClient.
			if (this.IsClient)
			{
				this.ServerConnectionState.ProtectDataWithKey(j, k);
			}
			else
			{
				this.ClientConnectionState.ProtectDataWithKey(j, k);
			}
		}

		public void InitializePeerState(byte[] j, byte[] k)
		{
			if (this.IsClient)
			{
				this.ClientConnectionState.ProtectDataWithKey(j, k);
			}
			else
			{
				this.ServerConnectionState.ProtectDataWithKey(j, k);
			}
		}

		public void SetKeyMaterial(byte[] j, byte[] k)
		{
			// j always lands in the state InitializeOwnState writes, and k in the one
			// InitializePeerState writes. For example, on a server j goes to
			// ClientConnectionState.
			if (this.IsClient)
			{
				this.ClientConnectionState.ProtectData(k);
				this.ServerConnectionState.ProtectData(j);
			}
			else
			{
				this.ClientConnectionState.ProtectData(j);
				this.ServerConnectionState.ProtectData(k);
			}
		}

		public void SetIvMaterial(byte[] j, byte[] k)
		{
			// Same routing as SetKeyMaterial, but through SetPayload: j goes to the own-side state
			// and k to the peer-side state.
			if (this.IsClient)
			{
				this.ClientConnectionState.SetPayload(k);
				this.ServerConnectionState.SetPayload(j);
			}
			else
			{
				this.ClientConnectionState.SetPayload(j);
				this.ServerConnectionState.SetPayload(k);
			}
		}

		public static bool IsTls13Version(int j)
		{
			// Accepts 772 (0x0304) and the range 0x7F12 to 0x7F17.
			return j == 772 || j == 32530 || j == 32531 || j == 32532 || j == 32533 || j == 32534 || j == 32535;
		}

		public static bool IsTls13VersionBelow(int j, int k)
		{
			// Yields false for any non-TLS 1.3 value whatever k is. For example, (771, 772) gives
			// false even though 771 < 772.
			return IsTls13Version(j) && j < k;
		}

		public static bool IsTls13VersionAbove(int j, int k)
		{
			return IsTls13Version(j) && j > k;
		}

		public void UpdatePrfAlgorithm()
		{
			// The value is derived from the client state's token for the current version. Both the
			// token and ProtocolVersion must be set before this call.
			this.PrfAlgorithm = this.ClientConnectionState.token.GetPrimeFlags((int)this.ProtocolVersion);
		}

		public byte[] ComputeHandshakeHash(byte[] j)
		{
			byte[] result;
			// PrfAlgorithm 0 selects the combined MD5SHA1 provider, 1 selects SHA256 and 2 selects
			// SHA384; any other value throws.
			if (this.PrfAlgorithm != 0)
			{
				if (this.PrfAlgorithm == 1)
				{
					result = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(CryptoHelper.CreateHashAlgorithm("SHA256"), j, 260, 270) as byte[];
				}
				else
				{
					if (this.PrfAlgorithm != 2)
					{
						throw new OpmlException(276, "Unsupported TLS version.");
					}
					result = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(CryptoHelper.CreateHashAlgorithm("SHA384"), j, 440, 434) as byte[];
				}
			}
			else
			{
				result = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(CryptoHelper.CreateHashProvider("MD5SHA1"), j, 610, 616) as byte[];
			}
			return result;
		}

		public byte[] ComputeSsl3FinishedHash(byte[] j, bool k)
		{
			// The signed block is 64 bytes of 0x20, a context string, a zero byte and the
			// transcript hash, the TLS 1.3 CertificateVerify layout.
			byte[] array = this.ComputeHandshakeHash(j);
			ByteBuilder builder = new ByteBuilder();
			for (int i = 0; i < 64; i++)
			{
				builder.AppendByte(32);
			}
			// k=true picks this side's context (ids for a client, ServerCertificateVerifyContext
			// for a server), and false picks the peer's.
			if (this.IsClient)
			{
				if (k)
				{
					builder.Append(TlsConstants.ids);
				}
				else
				{
					builder.Append(TlsConstants.ServerCertificateVerifyContext);
				}
			}
			else if (k)
			{
				builder.Append(TlsConstants.ServerCertificateVerifyContext);
			}
			else
			{
				builder.Append(TlsConstants.ids);
			}
			builder.AppendByte(0);
			builder.Append(array);
			// Signing (k=true) takes its hash from SignatureScheme and verifying takes it from
			// KeyExchangeSuite.
			string hashName = TlsConstants.SignatureSchemeHashName((!k) ? this.KeyExchangeSuite : this.SignatureScheme);
			return ReplaySocket.ComputeKeyedHash<HashAlgorithm>(CryptoHelper.CreateHashAlgorithm(hashName), builder.ToArray(), 925, 919) as byte[];
		}

		public byte[] GetFinishedLabel(bool j)
		{
			byte[] array;
			// j=true returns this side's label and false returns the peer's. SSL 3.0 uses the
			// sender labels and later versions use the finished labels.
			if (j)
			{
				array = ((this.IsSsl3()) ? ((this.IsClient) ? TlsConstants.ClientSenderLabel : TlsConstants.ServerSenderLabel) : ((this.IsClient) ? TlsConstants.ClientFinishedLabel : TlsConstants.ServerFinishedLabel));
			}
			else
			{
				array = ((this.IsSsl3()) ? ((this.IsClient) ? TlsConstants.ServerSenderLabel : TlsConstants.ClientSenderLabel) : ((this.IsClient) ? TlsConstants.ServerFinishedLabel : TlsConstants.ClientFinishedLabel));
			}
			return array as byte[];
		}

		public CacheEntry GetHandshakeRandoms()
		{
			CacheEntry entry = new CacheEntry(this.ClientRandom, this.ServerRandom);
			return entry as CacheEntry;
		}

		/// <summary>
		/// Copies only session-level fields, by reference, so the arrays and certificates are
		/// shared with j. IsClient, the connection states, BulkCipher, KeyExchangeSuite,
		/// SignatureScheme and the scratch buffers keep their current values.
		/// </summary>
		public void CopyFrom(TlsContext j)
		{
			this.MasterSecret = j.MasterSecret;
			this.CipherSuite = j.CipherSuite;
			this.SecureRenegotiation = j.SecureRenegotiation;
			this.ServerRandom = j.ServerRandom;
			this.d.J = j.d.J;
			this.hasRsaParameters = j.hasRsaParameters;
			this.LocalCertificate = j.LocalCertificate;
			this.PeerCertificate = j.PeerCertificate;
			this.ProtocolVersion = j.ProtocolVersion;
			this.SessionId = j.SessionId;
			this.ClientRandom = j.ClientRandom;
			this.PrfAlgorithm = j.PrfAlgorithm;
		}

		public bool IsRsaKeyExchangeUnsupported()
		{
			bool result;
			// Returns false whenever the suite is not RSA key exchange. Otherwise it returns true
			// with no local certificate, when the key cannot be read (CryptographicException), or
			// when d() of the modulus exceeds 512.
			if (!this.ClientConnectionState.token.IsRsaKeyExchange())
			{
				result = false;
			}
			else if (this.LocalCertificate != null)
			{
				try
				{
					RSAParameters rsaparameters = this.GetRsaPrivateParameters(this.LocalCertificate);
					result = (new BigNumber(1, rsaparameters.Modulus).d() > 512);
				}
				catch (CryptographicException)
				{
					result = true;
				}
			}
			else
			{
				result = true;
			}
			return result;
		}

		public static RSAParameters GetGeneratedRsaParameters()
		{
			// The first caller creates and exports a 512-bit key including private fields. Later
			// calls return the same parameters, because rsaGenerated is set only after the export
			// succeeds.
			lock (rsaLock)
			{
				if (!rsaGenerated)
				{
					RSA rsa = CryptoHelper.CreateAsymmetricAlgorithm("RSA") as RSA;
					CryptoHelper.SetAsymmetricKeySize(rsa, 512);
					generatedRsaParameters = rsa.ExportParameters(true);
					rsaGenerated = true;
				}
			}

			return generatedRsaParameters;
		}

		public byte[] ComputePrf(byte[] j, byte[] k, byte[] n, int p)
		{
			byte[] array = n;
			// With an empty k the seed is n alone; otherwise it is k followed by n.
			if (k.Length > 0)
			{
				array = TlsConstants.Concat(k, n);
			}
			return this.ComputePrfForVersion(j, array as byte[], p);
		}

		public byte[] ComputePrfForVersion(byte[] j, byte[] k, int n)
		{
			byte[] array;
			// SSL 3.0 is tested first, so its routine applies whatever PrfAlgorithm holds;
			// PrfAlgorithm 0 or any other value falls to the last branch.
			if (this.IsSsl3())
			{
				array = RsaEncryptor.F(j, k, n);
			}
			else if (this.PrfAlgorithm == 1)
			{
				array = RsaEncryptor.S(j, k, n);
			}
			else if (this.PrfAlgorithm == 2)
			{
				array = RsaEncryptor.i(j, k, n);
			}
			else
			{
				array = RsaEncryptor.e(j, k, n);
			}
			return array as byte[];
		}

		public void WriteEncryptedKey(byte[] j, ByteBuffer k)
		{
			CertificateHolder certificate = this.PeerCertificate;
			if (certificate.Ty() != 1)
			{
				throw new OpmlException(278, "Public Key Encryption only supported with RSA certificates");
			}
			byte[] array = CryptoHelper.EncryptData(this.GetRsaPublicParameters(certificate), j, false) as byte[];
			int num = array.Length;
			// SSL 3.0 sends the encrypted premaster bare, while TLS 1.0 and later prefix it with a
			// two-byte length. num equals the full length, so the whole array is written.
			if (this.IsTls10OrLater())
			{
				k.WriteUInt16(num);
			}
			k.WriteBytesRange(array, array.Length - num, num);
		}

		public byte[] DecryptRsaKeyExchange(byte[] j)
		{
			CertificateHolder certificate = this.LocalCertificate;
			if (certificate.Ty() != 1)
			{
				throw new OpmlException(278, "Public Key Encryption only supported with RSA certificates");
			}
			// The generated process-wide key replaces the certificate key whenever
			// IsRsaKeyExchangeUnsupported holds. The decrypted output loses one leading zero byte,
			// if present.
			RSAParameters rsaparameters = (!this.IsRsaKeyExchangeUnsupported()) ? this.GetRsaPrivateParameters(certificate) : GetGeneratedRsaParameters();
			return StripLeadingZero(CryptoHelper.DecryptData(rsaparameters, j, false) as byte[]);
		}

		public bool VerifySignature(byte[] j, byte[] k, string n)
		{
			return this.VerifySignatureWithCertificate(this.PeerCertificate, j, k, n);
		}

		public bool VerifySignatureWithCertificate(CertificateHolder j, byte[] k, byte[] n, string p)
		{
			bool result;
			// A Ty() value of 1 takes the RSA path and 3 takes the ECC path. Any other value goes
			// to DSA, which throws unless Ty() is 2.
			if (j.Ty() == 1)
			{
				// PSS is used only in TLS 1.3 and only when KeyExchangeSuite is 2052, 2053 or
				// 2054.
				result = CryptoHelper.VerifySignatureWithOptions(this.GetRsaPublicParameters(j), n, k, p, this.IsPssScheme(this.KeyExchangeSuite), p, -1);
			}
			else if (j.Ty() == 3)
			{
				result = CryptoHelper.VerifySignature(this.GetEccParameters(j), n, k, p);
			}
			else
			{
				result = CryptoHelper.VerifySignature(this.GetDsaPublicParameters(j), n, k, p);
			}
			return result;
		}

		public byte[] SignHandshakeHash(byte[] j)
		{
			CertificateHolder certificate = this.LocalCertificate;
			byte[] result;
			if (certificate.Ty() == 1)
			{
				string hashName = "MD5SHA1";
				if (this.PrfAlgorithm == 1)
				{
					hashName = "SHA256";
				}
				if (this.PrfAlgorithm == 2)
				{
					hashName = "SHA384";
				}
				RSAParameters key = this.GetRsaPrivateParameters(certificate);
				// In TLS 1.3 the hash comes from SignatureScheme and overrides the PrfAlgorithm
				// choice above.
				if (this.IsTls13())
				{
					hashName = TlsConstants.SignatureSchemeHashName(this.SignatureScheme);
				}
				object signature = CryptoHelper.SignDataWithOptions(key, j, hashName, this.IsPssScheme(this.SignatureScheme));
				result = (signature as byte[]);
			}
			else if (certificate.Ty() == 3)
			{
				EccParameters eccParameters = this.GetEccParameters(certificate);
				string eccHashName = "MD5SHA1";
				if (this.PrfAlgorithm == 1)
				{
					eccHashName = "SHA256";
				}
				if (this.PrfAlgorithm == 2)
				{
					eccHashName = "SHA384";
				}
				if (this.IsTls13())
				{
					eccHashName = TlsConstants.SignatureSchemeHashName(this.SignatureScheme);
				}
				result = CryptoHelper.SignDataFull(eccParameters, j, eccHashName, false, null, 0, true);
			}
			else
			{
				DSAParameters dsaParameters = this.GetDsaPrivateParameters(certificate);
				object dsaSignature = CryptoHelper.SignDataDefault(dsaParameters, j, "SHA1");
				// The raw DSA signature is split into its first 20 bytes and the remainder, then
				// re-encoded as a BER SEQUENCE of two INTEGERs (tag 2). For example, a 40-byte
				// signature gives two 20-byte halves.
				byte[] array = new byte[20];
				byte[] array2 = new byte[(dsaSignature as byte[]).Length - array.Length];
				Buffer.BlockCopy(dsaSignature as byte[], 0, array, 0, array.Length);
				Buffer.BlockCopy(dsaSignature as byte[], array.Length, array2, 0, array2.Length);
				BerCodec codec = new BerCodec();
				codec.BeginSequence();
				codec.WriteTaggedRaw(array, 2);
				codec.WriteTaggedRaw(array2, 2);
				result = codec.ToBytes();
			}
			return result;
		}

		public static byte[] StripLeadingZero(byte[] j)
		{
			byte[] result;
			// Removes at most one zero byte. The array must be non-empty, because j[0] is read
			// unconditionally.
			if (j[0] == 0)
			{
				byte[] trimmed = new byte[j.Length - 1];
				Buffer.BlockCopy(j, 1, trimmed, 0, trimmed.Length);
				result = trimmed;
			}
			else
			{
				result = j;
			}
			return result;
		}

		private RSAParameters GetRsaPrivateParameters(CertificateHolder j)
		{
			if (j == null)
			{
				throw new OpmlException(278, "Have no Certificate to get private keys from");
			}
			IRootedNode rootedNode = null;
			RSAParameters result = default(RSAParameters);
			// The cast throws if the key node is not a CNT. Modulus and D are always filled, but
			// Exponent and the CRT fields come only from an IRootedNode.
			CNT keyNode = (CNT)j.Tn();
			result.Modulus = this.ToUnsignedBytes(keyNode.GetRoot());
			result.D = this.ToUnsignedBytes(keyNode.GetLeaf());
			if (keyNode is IRootedNode)
			{
				rootedNode = (IRootedNode)keyNode;
				result.Exponent = this.ToUnsignedBytes(rootedNode.GetFirstChild());
				result.P = this.ToUnsignedBytes(rootedNode.GetSecondChild());
				result.Q = this.ToUnsignedBytes(rootedNode.GetThirdChild());
				result.DP = this.ToUnsignedBytes(rootedNode.GetFourthChild());
				result.DQ = this.ToUnsignedBytes(rootedNode.GetFifthChild());
				result.InverseQ = this.ToUnsignedBytes(rootedNode.GetSixthChild());
			}
			return result;
		}

		private RSAParameters GetRsaPublicParameters(CertificateHolder j)
		{
			RSAParameters result;
			if (j == null || j.Ty() != 1)
			{
				throw new OpmlException(278, "No RSA Public Key Available");
			}
			// Even when stored parameters take precedence, j must still be an RSA certificate, or
			// the check above throws.
			if (this.hasRsaParameters)
			{
				result = this.d.J;
			}
			else
			{
				IBranchNode publicKey = (IBranchNode)j.Tx();
				RSAParameters rsaparameters = default(RSAParameters);
				// If j.Tx() is null, the parameters are returned empty and do not throw.
				if (publicKey != null)
				{
					rsaparameters.Modulus = this.ToUnsignedBytes(publicKey.GetRoot());
					rsaparameters.Exponent = this.ToUnsignedBytes(publicKey.GetBranch());
				}
				result = rsaparameters;
			}
			return result;
		}

		private DSAParameters GetDsaPrivateParameters(CertificateHolder j)
		{
			if (j == null)
			{
				throw new OpmlException(278, "Have no Certificate to get private keys from");
			}
			IPairedNode privateKey = (IPairedNode)j.Tn();
			DSAParameters result = default(DSAParameters);
			object domain = null;
			// Missing parts leave the matching DSAParameters fields null instead of throwing.
			if (privateKey != null)
			{
				result.X = this.ToUnsignedBytes(privateKey.GetPair());
				domain = privateKey.GetHeldNode();
			}
			INodeTriple parameters = domain as INodeTriple;
			if (parameters != null)
			{
				result.P = this.ToUnsignedBytes(parameters.GetLeft());
				result.G = this.ToUnsignedBytes(parameters.GetRight());
				result.Q = this.ToUnsignedBytes(parameters.GetMiddle());
			}
			return result;
		}

		private DSAParameters GetDsaPublicParameters(CertificateHolder j)
		{
			if (j == null || j.Ty() != 2)
			{
				throw new OpmlException(278, "No DSA Public Key Available");
			}
			IBranchPair publicKey = (IBranchPair)j.Tx();
			if (publicKey == null)
			{
				throw new OpmlException(278, "No DSA Public Key Available");
			}
			DSAParameters result = default(DSAParameters);
			object domain = null;
			result.Y = this.ToUnsignedBytes(publicKey.GetBranchNode());
			domain = publicKey.GetHeldNode();
			INodeTriple parameters = domain as INodeTriple;
			if (parameters != null)
			{
				result.P = this.ToUnsignedBytes(parameters.GetLeft());
				result.G = this.ToUnsignedBytes(parameters.GetRight());
				result.Q = this.ToUnsignedBytes(parameters.GetMiddle());
			}
			return result;
		}

		private EccParameters GetEccParameters(CertificateHolder j)
		{
			return (EccParameters)CertificateKeyExtractor.v(j);
		}

		private byte[] ToUnsignedBytes(BigNumber j)
		{
			if (j == null)
			{
				return null;
			}
			// The value is rebuilt as a positive BigNumber (sign 1), then loses one leading zero
			// byte, since RSAParameters and DSAParameters take unsigned big-endian magnitudes.
			return StripLeadingZero(new BigNumber(1, j.HE()).HE());
		}

		private bool IsPssScheme(int j)
		{
			// 2052 to 2054 are the rsa_pss_rsae signature schemes 0x0804 to 0x0806, recognised
			// only when the version is TLS 1.3.
			return this.IsTls13() && (j == 2052 || j == 2053 || j == 2054);
		}

		public TlsContext()
		{
			// The defaults are client role, PrfAlgorithm 0 (MD5SHA1) and two fresh connection
			// states, so the Client/Server state calls never meet null.
			this.d = new AesDecryptor.AesDecryptState();
			this.IsClient = true;
			this.SecureRenegotiation = false;
			this.PeerCertificate = null;
			this.PrfAlgorithm = 0;
			this.hasRsaParameters = false;
			this.ClientConnectionState = new CsrfGuard();
			this.ServerConnectionState = new CsrfGuard();
		}

		private static RSAParameters generatedRsaParameters;
	}
}
