/*
 * Holds the per-connection TLS state for either side of a handshake: version, suite, randoms,
 * secrets, certificates, signature schemes and the read and write record states. The version
 * decides the PRF, the Finished labels and the length prefix. PrfAlgorithm decides the handshake
 * hash and the default signing hash. Key material is pulled from RSS certificates into .NET
 * RSA/DSA parameter structs for encryption, decryption, signing and verification. A single
 * 512-value temporary RSA key is created lazily and shared by every instance. IsClient decides
 * which of ReadState or WriteState receives client-side versus server-side secrets, keys and IVs.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
	internal sealed class SecurityParameters
	{
		public bool IsClient;

		public bool Resumable;

		public short Version;

		public short CipherSuite;

		public byte[] SessionId;

		public byte[] MasterSecret;

		public byte[] SessionTicket;

		public byte[] SessionContext;

		public RSS RemoteCertificate;

		/// <summary>
		/// 0, 1 and 2 select MD5SHA1, SHA256 and SHA384 in ComputeHandshakeHash and Sign;
		/// ComputeHandshakeHash throws for any other value, and Prf falls back to RRR.C for it.
		/// </summary>
		public int PrfAlgorithm;

		public RSS LocalCertificate;

		public RwC KeyExchange;

		public RYk ReadState;

		public RYk WriteState;

		public byte[] ClientRandom;

		public byte[] ServerRandom;

		public byte[] PreMasterSecret;

		public byte[] KeyBlock;

		public byte[] ClientVerifyData;

		public byte[] ServerVerifyData;

		public int RemoteSignatureAlgorithm;

		public byte[] PeerExtensionData;

		public int LocalSignatureAlgorithm;

		public bool SecureRenegotiation;

		public int MaxFragmentLength;

		public byte[] RenegotiationInfo;

		/// <summary>
		/// Static, so every connection that needs a temporary RSA key gets the same one; it is only
		/// valid once temporaryRsaKeyCreated is true.
		/// </summary>
		private static System.Security.Cryptography.RSAParameters temporaryRsaKey;

		private static object temporaryRsaKeyLock = new object();

		private static bool temporaryRsaKeyCreated = false;

		/// <summary>
		/// When its x flag is set, GetRsaPublicKey returns K instead of reading the remote
		/// certificate; SetRemotePublicKey and CopySessionFrom are the only writers besides the
		/// constructor.
		/// </summary>
		private RXZ.ajp remotePublicKeyOverride;

		public bool IsSsl3()
		{
			bool flag = this.Version == 768;
			return flag;
		}

		public bool IsTls10OrLater()
		{
			bool flag = this.Version >= 769;
			return flag;
		}

		public bool IsTls11OrLater()
		{
			bool flag = this.Version >= 770;
			return flag;
		}

		public bool IsTls12()
		{
			bool flag = this.Version == 771;
			return flag;
		}

		public bool IsTls13()
		{
			bool flag = SecurityParameters.IsTls13Version(this.Version);
			return flag;
		}

		/// <summary>
		/// Returns the i object of the chosen state cast to RwO, so it fails if that state has not
		/// been given a suite yet.
		/// </summary>
		public RwO GetCipherSuite(bool write)
		{
			object suite = write ? this.WriteState.i : this.ReadState.i;
			return (RwO)suite;
		}

		public bool IsWriteCipherActive()
		{
			bool flag = this.WriteState.X();
			return flag;
		}

		public bool IsReadCipherActive()
		{
			bool flag = this.ReadState.X();
			return flag;
		}

		public void SetRemotePublicKey(System.Security.Cryptography.RSAParameters rSAParameters)
		{
			this.remotePublicKeyOverride.K = rSAParameters;
			this.remotePublicKeyOverride.x = true;
		}

		/// <summary>
		/// Checks in order: a KeyExchange object reports its own value; otherwise a required
		/// temporary key gives a fixed 512; otherwise the yk value of the RSA modulus is used,
		/// taken from the peer certificate on a client and from the local one on a server. Any
		/// failure there yields 0.
		/// </summary>
		public int GetKeyStrength()
		{
			int result;
			if (this.KeyExchange != null)
			{
				result = this.KeyExchange.u();
			}
			else if (this.RequiresTemporaryRsaKey())
			{
				result = 512;
			}
			else
			{
				try
				{
					System.Security.Cryptography.RSAParameters rSAParameters = (!this.IsClient) ? this.GetRsaPrivateKey(this.LocalCertificate) : this.GetRsaPublicKey(this.RemoteCertificate);
					Asn1Codec.BigNumber rRM = new Asn1Codec.BigNumber(1, rSAParameters.Modulus);
					result = rRM.yk();
				}
				catch (System.Exception)
				{
					result = 0;
				}
			}
			return result;
		}

		/// <summary>
		/// Client secrets feed the state that writes client traffic: WriteState on a client,
		/// ReadState on a server; SetServerSecrets is the mirror image.
		/// </summary>
		public void SetClientSecrets(byte[] A, byte[] L)
		{
			if (this.IsClient)
			{
				this.WriteState.v(A, L);
			}
			else
			{
				this.ReadState.v(A, L);
			}
		}

		public void SetServerSecrets(byte[] A, byte[] L)
		{
			if (this.IsClient)
			{
				this.ReadState.v(A, L);
			}
			else
			{
				this.WriteState.v(A, L);
			}
		}

		/// <summary>
		/// L belongs to the client writer and A to the server writer, e.g. on a server ReadState
		/// gets L and WriteState gets A. SetIVs uses the same mapping.
		/// </summary>
		public void SetKeys(byte[] L, byte[] A)
		{
			if (this.IsClient)
			{
				this.ReadState.v(A);
				this.WriteState.v(L);
			}
			else
			{
				this.ReadState.v(L);
				this.WriteState.v(A);
			}
		}

		public void SetIVs(byte[] L, byte[] A)
		{
			if (this.IsClient)
			{
				this.ReadState.L(A);
				this.WriteState.L(L);
			}
			else
			{
				this.ReadState.L(L);
				this.WriteState.L(A);
			}
		}

		public static bool IsTls13Version(int i)
		{
			// 772 and the run 32530 to 32535 are all treated as TLS 1.3 values.
			bool flag = i == 772 || i == 32530 || i == 32531 || i == 32532 || i == 32533 || i == 32534 || i == 32535;
			return flag;
		}

		/// <summary>
		/// Pure numeric comparison of the codes, e.g. (772, 32530) is true and (32530, 772) is
		/// false.
		/// </summary>
		public static bool IsTls13Before(int i, int j)
		{
			bool flag = SecurityParameters.IsTls13Version(i) && i < j;
			return flag;
		}

		public static bool IsTls13After(int i, int j)
		{
			bool flag = SecurityParameters.IsTls13Version(i) && i > j;
			return flag;
		}

		/// <summary>
		/// Depends on ReadState.i already holding the negotiated suite and on Version being final.
		/// </summary>
		public void SelectPrfAlgorithm()
		{
			this.PrfAlgorithm = this.ReadState.i.m((int)this.Version);
		}

		public byte[] ComputeHandshakeHash(byte[] L)
		{
			object obj;
			if (this.PrfAlgorithm == 2)
			{
				obj = ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(EZd.yW("SHA384"), L, 278, 256);
			}
			else if (this.PrfAlgorithm == 1)
			{
				obj = ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(EZd.yW("SHA256"), L, 694, 672);
			}
			else
			{
				if (this.PrfAlgorithm != 0)
				{
					// Reached when PrfAlgorithm holds anything other than 0, 1 or 2.
					throw new CodedException(276, "Unsupported TLS version.");
				}
				obj = ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(EZd.ya("MD5SHA1"), L, 395, 413);
			}
			return (byte[])obj;
		}

		/// <summary>
		/// Builds the signed content as 64 bytes of 0x20, a context label, one zero byte, then the
		/// transcript hash, and hashes it with the hash named by the relevant signature scheme.
		/// </summary>
		public byte[] CreateCertificateVerifyData(byte[] L, bool K)
		{
			byte[] handshakeHash = this.ComputeHandshakeHash(L);
			ByteArrayBuilder rYa = new ByteArrayBuilder();
			for (int i = 0; i < 64; i++)
			{
				rYa.r((byte)32);
			}
			// The label follows which side made the signature: K true on a client or K false on a
			// server picks hxf, and the other two combinations pick hxe.
			if (!this.IsClient)
			{
				if (!K)
				{
					rYa.m(RwX.hxf);
				}
				else
				{
					rYa.m(RwX.hxe);
				}
			}
			else if (!K)
			{
				rYa.m(RwX.hxe);
			}
			else
			{
				rYa.m(RwX.hxf);
			}
			rYa.r((byte)0);
			rYa.m(handshakeHash);
			// K also picks whose scheme names the hash: the local scheme when signing, the remote
			// one when checking the peer.
			string hashName = RwX.B(K ? this.LocalSignatureAlgorithm : this.RemoteSignatureAlgorithm);
			return (byte[])ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(EZd.yW(hashName), rYa.D(), 842, 860);
		}

		/// <summary>
		/// X true gives this side's own label and X false the peer's, so a client with X false gets
		/// the server label; SSL 3 uses a separate pair of labels.
		/// </summary>
		public byte[] GetFinishedLabel(bool X)
		{
			if (X)
			{
				if (this.IsSsl3())
				{
					if (this.IsClient)
					{
						return RwX.hwo;
					}
					return RwX.hwp;
				}
				else
				{
					if (this.IsClient)
					{
						return RwX.hwi;
					}
					return RwX.hwj;
				}
			}
			else
			{
				if (this.IsSsl3())
				{
					if (this.IsClient)
					{
						return RwX.hwp;
					}
					return RwX.hwo;
				}
				else
				{
					if (this.IsClient)
					{
						return RwX.hwj;
					}
					return RwX.hwi;
				}
			}
		}

		public TlsSessionEntry CreateSessionEntry()
		{
			return new TlsSessionEntry(this.SessionId, this.MasterSecret);
		}

		/// <summary>
		/// Copies only resumable session state; randoms, key block, verify data, KeyExchange and
		/// the read/write states are left as they are. Arrays and certificates are shared by
		/// reference, not cloned.
		/// </summary>
		public void CopySessionFrom(SecurityParameters source)
		{
			this.SessionTicket = source.SessionTicket;
			this.CipherSuite = source.CipherSuite;
			this.Resumable = source.Resumable;
			this.MasterSecret = source.MasterSecret;
			this.remotePublicKeyOverride.K = source.remotePublicKeyOverride.K;
			this.remotePublicKeyOverride.x = source.remotePublicKeyOverride.x;
			this.LocalCertificate = source.LocalCertificate;
			this.RemoteCertificate = source.RemoteCertificate;
			this.Version = source.Version;
			this.SessionContext = source.SessionContext;
			this.SessionId = source.SessionId;
			this.PrfAlgorithm = source.PrfAlgorithm;
		}

		/// <summary>
		/// False whenever ReadState.i.fj() is false. Otherwise true with no local certificate, with
		/// a private key whose modulus yk value exceeds 512, or when reading that key throws a
		/// CryptographicException.
		/// </summary>
		public bool RequiresTemporaryRsaKey()
		{
			bool flag = !this.ReadState.i.fj();
			bool result;
			if (flag)
			{
				result = false;
			}
			else if (this.LocalCertificate == null)
			{
				result = true;
			}
			else
			{
				try
				{
					System.Security.Cryptography.RSAParameters rSAParameters = this.GetRsaPrivateKey(this.LocalCertificate);
					result = (new Asn1Codec.BigNumber(1, rSAParameters.Modulus).yk() > 512);
				}
				catch (System.Security.Cryptography.CryptographicException)
				{
					result = true;
				}
			}
			return result;
		}

		public static System.Security.Cryptography.RSAParameters GetTemporaryRsaKey()
		{
			// The flag is tested before and again after Yd.w on the shared lock object, with
			// MonitorExitProxy.e in finally, so threads that pass the first test together still
			// create the key only once.
			if (!SecurityParameters.temporaryRsaKeyCreated)
			{
				object keyLock = SecurityParameters.temporaryRsaKeyLock;
				Yd.w<object>(keyLock, 96, 87);
				try
				{
					if (!SecurityParameters.temporaryRsaKeyCreated)
					{
						System.Security.Cryptography.RSA rSA = (System.Security.Cryptography.RSA)EZd.yo("RSA");
						EZd.yx(rSA, 512);
						SecurityParameters.temporaryRsaKey = Rnj.e<System.Security.Cryptography.RSA>(rSA, true, 635, '\u0249');
						// Set only after temporaryRsaKey is assigned, so a reader that sees true
						// outside the lock also sees the key.
						SecurityParameters.temporaryRsaKeyCreated = true;
					}
				}
				finally
				{
					MonitorExitProxy.e<object>(keyLock, 460, '\u01B8');
				}
			}
			return SecurityParameters.temporaryRsaKey;
		}

		/// <summary>
		/// An empty L leaves m as the seed unchanged; a non-empty L is combined with m through
		/// RwX.y before Prf runs.
		/// </summary>
		public byte[] ComputePrf(byte[] A, byte[] L, byte[] m, int r)
		{
			byte[] seed = m;
			if (L.Length > 0)
			{
				seed = RwX.y(L, m);
			}
			return this.Prf(A, seed, r);
		}

		public byte[] Prf(byte[] A, byte[] L, int K)
		{
			byte[] result;
			// SSL 3 is tested before PrfAlgorithm, so an SSL 3 session ignores that field here.
			if (this.IsSsl3())
			{
				result = RRR.N(A, L, K);
			}
			else if (this.PrfAlgorithm == 1)
			{
				result = RRR.w(A, L, K);
			}
			else if (this.PrfAlgorithm == 2)
			{
				result = RRR.Q(A, L, K);
			}
			else
			{
				result = RRR.C(A, L, K);
			}
			return result;
		}

		public void WriteEncryptedPreMasterSecret(byte[] X, Rvp m)
		{
			RSS rSS = this.RemoteCertificate;
			if (rSS.Dv() != 1)
			{
				throw new CodedException(278, "Public Key Encryption only supported with RSA certificates");
			}
			byte[] encrypted = (byte[])EZd.L(this.GetRsaPublicKey(rSS), X, false);
			int num = encrypted.Length;
			// Only TLS 1.0 and later call m.uY with the ciphertext length before the bytes; SSL 3
			// writes the bytes alone.
			if (this.IsTls10OrLater())
			{
				m.uY(num);
			}
			m.w(encrypted, encrypted.Length - num, num);
		}

		public byte[] DecryptPreMasterSecret(byte[] X)
		{
			RSS rSS = this.LocalCertificate;
			if (rSS.Dv() != 1)
			{
				throw new CodedException(278, "Public Key Encryption only supported with RSA certificates");
			}
			// Uses the shared temporary key whenever RequiresTemporaryRsaKey holds, so the peer
			// must have encrypted to that key and not to the certificate.
			System.Security.Cryptography.RSAParameters r = this.RequiresTemporaryRsaKey() ? SecurityParameters.GetTemporaryRsaKey() : this.GetRsaPrivateKey(rSS);
			return SecurityParameters.TrimLeadingZero(EZd.C(r, X, false));
		}

		public bool VerifySignature(byte[] m, byte[] A, string q)
		{
			return this.VerifySignature(this.RemoteCertificate, m, A, q);
		}

		/// <summary>
		/// Dv 1 routes to RSA and 3 to EC; every other value is handled as DSA, and GetDsaPublicKey
		/// throws unless it is 2. The PSS choice always comes from RemoteSignatureAlgorithm, even
		/// when X is not the remote certificate.
		/// </summary>
		public bool VerifySignature(RSS X, byte[] m, byte[] A, string q)
		{
			if (X.Dv() == 1)
			{
				return EZd.B(this.GetRsaPublicKey(X), A, m, q, this.IsPssScheme(this.RemoteSignatureAlgorithm), q, -1);
			}
			if (X.Dv() == 3)
			{
				return EZd.C(this.GetEcKey(X), A, m, q);
			}
			return EZd.C(this.GetDsaPublicKey(X), A, m, q);
		}

		public byte[] Sign(byte[] X)
		{
			RSS rSS = this.LocalCertificate;
			byte[] result;
			if (rSS.Dv() == 1)
			{
				// Same hash choice as ComputeHandshakeHash before TLS 1.3; in TLS 1.3 the local
				// signature scheme overrides it.
				string text = "MD5SHA1";
				if (this.PrfAlgorithm == 1)
				{
					text = "SHA256";
				}
				if (this.PrfAlgorithm == 2)
				{
					text = "SHA384";
				}
				System.Security.Cryptography.RSAParameters rSAParameters = this.GetRsaPrivateKey(rSS);
				if (this.IsTls13())
				{
					text = RwX.B(this.LocalSignatureAlgorithm);
				}
				result = (byte[])EZd.a(rSAParameters, X, text, this.IsPssScheme(this.LocalSignatureAlgorithm));
			}
			else if (rSS.Dv() == 3)
			{
				string text2 = "MD5SHA1";
				if (this.PrfAlgorithm == 1)
				{
					text2 = "SHA256";
				}
				if (this.PrfAlgorithm == 2)
				{
					text2 = "SHA384";
				}
				if (this.IsTls13())
				{
					text2 = RwX.B(this.LocalSignatureAlgorithm);
				}
				result = (byte[])EZd.T(this.GetEcKey(rSS), X, text2, false, null, 0, true);
			}
			else
			{
				// The DSA signature is split into its first 20 bytes and the rest, e.g. 20 and 20
				// for a 40-byte signature; each part goes through rdF.O after rdF.ta, and JW gives
				// the encoded result.
				byte[] signature = (byte[])EZd.a(this.GetDsaPrivateKey(rSS), X, "SHA1");
				byte[] array = new byte[20];
				byte[] array2 = new byte[signature.Length - array.Length];
				RMO.y(signature, 0, array, 0, array.Length);
				RMO.y(signature, array.Length, array2, 0, array2.Length);
				BerEncodingBuffer rdF = new BerEncodingBuffer();
				rdF.ta();
				rdF.O(array, 2);
				rdF.O(array2, 2);
				result = (byte[])rdF.JW();
			}
			return result;
		}

		/// <summary>
		/// Removes at most one zero byte, e.g. {0, 0, 5} becomes {0, 5}; the input must be
		/// non-empty because X[0] is read unconditionally.
		/// </summary>
		public static byte[] TrimLeadingZero(byte[] X)
		{
			byte[] result;
			if (X[0] == 0)
			{
				byte[] array = new byte[X.Length - 1];
				RMO.y(X, 1, array, 0, array.Length);
				result = array;
			}
			else
			{
				result = X;
			}
			return result;
		}

		private System.Security.Cryptography.RSAParameters GetRsaPrivateKey(RSS certificate)
		{
			if (certificate == null)
			{
				throw new CodedException(278, "Have no Certificate to get private keys from");
			}
			System.Security.Cryptography.RSAParameters result = default(System.Security.Cryptography.RSAParameters);
			RFg privateKey = (RFg)certificate.AH();
			// Modulus and D are always filled; the exponent and CRT fields are filled only when
			// the key is an RFd.
			result.Modulus = this.ToUnsignedBytes(privateKey.je());
			result.D = this.ToUnsignedBytes(privateKey.jI());
			if (privateKey is RFd)
			{
				RFd rFd = (RFd)privateKey;
				result.Exponent = this.ToUnsignedBytes(rFd.jR());
				result.P = this.ToUnsignedBytes(rFd.jY());
				result.Q = this.ToUnsignedBytes(rFd.jk());
				result.DP = this.ToUnsignedBytes(rFd.jt());
				result.DQ = this.ToUnsignedBytes(rFd.jU());
				result.InverseQ = this.ToUnsignedBytes(rFd.jW());
			}
			return result;
		}

		private System.Security.Cryptography.RSAParameters GetRsaPublicKey(RSS certificate)
		{
			if (certificate == null || certificate.Dv() != 1)
			{
				throw new CodedException(278, "No RSA Public Key Available");
			}
			// The override is checked only after the certificate passes the RSA check, so a remote
			// RSA certificate is still required.
			if (this.remotePublicKeyOverride.x)
			{
				return this.remotePublicKeyOverride.K;
			}
			RFF publicKey = (RFF)certificate.AR();
			System.Security.Cryptography.RSAParameters result = default(System.Security.Cryptography.RSAParameters);
			// A null public key yields parameters with Modulus and Exponent left null rather than
			// an exception.
			if (publicKey != null)
			{
				result.Modulus = this.ToUnsignedBytes(publicKey.je());
				result.Exponent = this.ToUnsignedBytes(publicKey.jc());
			}
			return result;
		}

		private System.Security.Cryptography.DSAParameters GetDsaPrivateKey(RSS certificate)
		{
			if (certificate == null)
			{
				throw new CodedException(278, "Have no Certificate to get private keys from");
			}
			RFj privateKey = (RFj)certificate.AH();
			System.Security.Cryptography.DSAParameters result = default(System.Security.Cryptography.DSAParameters);
			object domain = null;
			if (privateKey != null)
			{
				result.X = this.ToUnsignedBytes(privateKey.jG());
				domain = privateKey.jq();
			}
			// P, G and Q stay null unless the domain object is an RFp.
			if (domain is RFp)
			{
				result.P = this.ToUnsignedBytes(((RFp)domain).jp());
				result.G = this.ToUnsignedBytes(((RFp)domain).jo());
				result.Q = this.ToUnsignedBytes(((RFp)domain).jn());
			}
			return result;
		}

		private System.Security.Cryptography.DSAParameters GetDsaPublicKey(RSS certificate)
		{
			if (certificate == null || certificate.Dv() != 2)
			{
				throw new CodedException(278, "No DSA Public Key Available");
			}
			RFw publicKey = (RFw)certificate.AR();
			if (publicKey == null)
			{
				throw new CodedException(278, "No DSA Public Key Available");
			}
			System.Security.Cryptography.DSAParameters result = default(System.Security.Cryptography.DSAParameters);
			object domain = null;
			if (publicKey != null)
			{
				result.Y = this.ToUnsignedBytes(publicKey.jd());
				domain = publicKey.jq();
			}
			if (domain is RFp)
			{
				result.P = this.ToUnsignedBytes(((RFp)domain).jp());
				result.G = this.ToUnsignedBytes(((RFp)domain).jo());
				result.Q = this.ToUnsignedBytes(((RFp)domain).jn());
			}
			return result;
		}

		private EcKeyParameters GetEcKey(RSS certificate)
		{
			return (EcKeyParameters)RSv.Q(certificate);
		}

		private byte[] ToUnsignedBytes(Asn1Codec.BigNumber value)
		{
			if (value == null)
			{
				return null;
			}
			// Rebuilds the value's bytes with sign 1 so they read as unsigned, then drops one
			// leading zero; a null value maps to null.
			return SecurityParameters.TrimLeadingZero(new Asn1Codec.BigNumber(1, value.ys()).ys());
		}

		private bool IsPssScheme(int scheme)
		{
			// Outside TLS 1.3 this is always false; inside it, only codes 2052, 2053 and 2054
			// count as PSS.
			return this.IsTls13() && (scheme == 2052 || scheme == 2053 || scheme == 2054);
		}

		/// <summary>
		/// New instances start as a client with PrfAlgorithm 0, no remote certificate, no key
		/// override and fresh read and write states.
		/// </summary>
		public SecurityParameters()
		{
			this.remotePublicKeyOverride = new RXZ.ajp();
			this.IsClient = true;
			this.Resumable = false;
			this.RemoteCertificate = null;
			this.PrfAlgorithm = 0;
			this.remotePublicKeyOverride.x = false;
			this.ReadState = new RYk();
			this.WriteState = new RYk();
		}
	}
}
