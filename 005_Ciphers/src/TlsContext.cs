/*
 * Holds one connection's TLS handshake state and runs the crypto steps that depend on the
 * negotiated version. That state is the version, the randoms, the secrets, the certificates and
 * the two directional CipherState objects. The version predicates decide which hash, key
 * derivation and encoding are used. SelectHashMode must run once Version is set, because
 * ComputeHash, ComputeHmac, ComputeTlsPrf and SignHash all read HashMode. IsServer decides which
 * CipherState counts as local, and the key-installing methods route their arguments by that role.
 * RSA and DSA parameters are read from certificates and trimmed of leading zero bytes. A
 * process-wide 512-bit RSA key is created once, under a lock, for the case CanUseRsaCertificate
 * approves.
 */
using System;
using System.Security.Cryptography;

namespace Ciphers
{
    internal sealed class TlsContext
    {
        /// <summary>
        /// Version uses the TLS wire encoding of major and minor bytes, so 768 is 0x0300, which is
        /// SSL 3.0. This is an exact match.
        /// </summary>
        public bool IsSsl30()
        {
            return this.Version == 768;
        }

        /// <summary>
        /// The check is ordered, so 769 (0x0301) and every higher version, including TLS 1.3, count
        /// as TLS 1.0 or later.
        /// </summary>
        public bool IsTls10OrLater()
        {
            return this.Version >= 769;
        }

        public bool IsTls11OrLater()
        {
            return this.Version >= 770;
        }

        /// <summary>
        /// This is an exact match on 771 (0x0303). TLS 1.3 values therefore return false here.
        /// </summary>
        public bool IsTls12()
        {
            return this.Version == 771;
        }

        public bool UsesTls13()
        {
            return TlsContext.IsTls13Version(this.Version);
        }

        public HashProvider GetHashProvider(bool useServer)
        {
            // useServer picks the server or client CipherState. The `as` cast yields null when
            // that state's cdf is not a HashProvider.
            return (useServer ? this.ServerState : this.ClientState).cdf as HashProvider;
        }

        public bool IsServerCipherNull()
        {
            return this.ServerState.n();
        }

        public bool IsClientCipherNull()
        {
            return this.ClientState.n();
        }

        public void SetRsaParameters(RSAParameters parameters)
        {
            // Setting flags.h makes GetRsaPublicParameters return these parameters in place of the
            // certificate's key. CopyFrom carries both the parameters and the flag over to another
            // context.
            this.rsaParameters = parameters;
            this.flags.h = true;
        }

        /// <summary>
        /// The order matters. A key exchange object, when present, decides the size. Otherwise the
        /// approved temporary key gives 512. Otherwise the size is read from the certificate
        /// modulus, and any failure, such as a missing or non-RSA certificate, yields 0.
        /// </summary>
        public int GetKeySize()
        {
            if (this.keyExchange != null)
            {
                return this.keyExchange.n();
            }
            if (this.CanUseRsaCertificate())
            {
                return 512;
            }
            int result;
            try
            {
                // A server reads the public key of LocalCertificate, and a client reads the
                // private parameters of PeerCertificate. Only the modulus is used.
                RSAParameters rSAParameters = this.IsServer ? this.GetRsaPublicParameters(this.LocalCertificate) : this.GetRsaPrivateParameters(this.PeerCertificate);
                result = new CipherKey(1, rSAParameters.Modulus).U();
            }
            catch (Exception)
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Installs into the local side's CipherState: ServerState when acting as server,
        /// ClientState otherwise. WriteClientKeys is the mirror image.
        /// </summary>
        public void WriteServerKeys(byte[] key, byte[] iv)
        {
            if (this.IsServer)
            {
                this.ServerState.x(key, iv);
                return;
            }
            this.ClientState.x(key, iv);
        }

        public void WriteClientKeys(byte[] key, byte[] iv)
        {
            if (this.IsServer)
            {
                this.ClientState.x(key, iv);
                return;
            }
            this.ServerState.x(key, iv);
        }

        /// <summary>
        /// The first array always goes to the local role's state and the second to the remote one.
        /// For example, on a client, first goes to ClientState. SwapKeys routes the same way but
        /// calls the other x overload.
        /// </summary>
        public void SetKeys(byte[] first, byte[] second)
        {
            if (this.IsServer)
            {
                this.ClientState.l(second);
                this.ServerState.l(first);
                return;
            }
            this.ClientState.l(first);
            this.ServerState.l(second);
        }

        public void SwapKeys(byte[] first, byte[] second)
        {
            if (this.IsServer)
            {
                this.ClientState.x(second);
                this.ServerState.x(first);
                return;
            }
            this.ClientState.x(first);
            this.ServerState.x(second);
        }

        /// <summary>
        /// Returns true for 772 (0x0304). It also returns true for the four values 32530 through
        /// 32533, which are treated as TLS 1.3. Any other value returns false.
        /// </summary>
        public static bool IsTls13Version(short version)
        {
            if (version != 772)
            {
                switch (version)
                {
                    case 32530:
                    case 32531:
                    case 32532:
                    case 32533:
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Must run after Version is set. The chosen mode (0, 1 or 2) then drives hashing, key
        /// derivation and the signature hash for the rest of the connection.
        /// </summary>
        public void SelectHashMode()
        {
            this.HashMode = this.ClientState.cdf.j(this.Version);
        }

        /// <summary>
        /// HashMode 0 uses the combined MD5SHA1 hash, 1 uses SHA256 and 2 uses SHA384. Any other
        /// value throws, so SelectHashMode must have produced one of these three.
        /// </summary>
        public byte[] ComputeHash(byte[] data)
        {
            int f = this.HashMode;
            if (f == 0)
            {
                return (byte[])WideStateCipher.HashBytes<HashAlgorithm>(CryptoBridge.CreateHashAlgorithm("MD5SHA1"), data, '\u0085', 206);
            }
            if (f == 1)
            {
                return (byte[])WideStateCipher.HashBytes<HashAlgorithm>(CryptoBridge.CreateHashTransform("SHA256"), data, '\u028F', 708);
            }
            if (f != 2)
            {
                throw new CodecException(276, "Unsupported TLS version.");
            }
            return (byte[])WideStateCipher.HashBytes<HashAlgorithm>(CryptoBridge.CreateHashTransform("SHA384"), data, '\u02FF', 692);
        }

        /// <summary>
        /// The data is first hashed with the mode hash. That digest is then wrapped in a block: 64
        /// bytes of value 32 (spaces), a context string, one zero byte, then the digest. The block
        /// is hashed again with the algorithm named by KeyHashIndex (own) or PeerHashIndex (peer).
        /// </summary>
        public byte[] ComputeFinished(byte[] data, bool own)
        {
            byte[] array = this.ComputeHash(data);
            ByteBuffer buffer = new ByteBuffer();
            for (int j = 0; j < 64; j++)
            {
                buffer.ar(32);
            }
            // Which context string is used depends on role and direction. On a server, own selects
            // the client context; on a client, own selects the server context.
            if (this.IsServer)
            {
                if (own)
                {
                    buffer.I(TlsProtocol.ClientCertVerifyContext);
                }
                else
                {
                    buffer.I(TlsProtocol.ServerCertVerifyContext);
                }
            }
            else if (own)
            {
                buffer.I(TlsProtocol.ServerCertVerifyContext);
            }
            else
            {
                buffer.I(TlsProtocol.ClientCertVerifyContext);
            }
            buffer.ar(0);
            buffer.I(array);
            string u = TlsProtocol.GetHashAlgorithmName(own ? this.KeyHashIndex : this.PeerHashIndex);
            return (byte[])WideStateCipher.HashBytes<HashAlgorithm>(CryptoBridge.CreateHashTransform(u), buffer.B(), '\u00E6', 173);
        }

        /// <summary>
        /// SSL 3.0 uses sender tags and later versions use finished labels. For each role and
        /// direction, the choice follows the same pattern as the context choice in ComputeFinished.
        /// For example, on a server with own set, the client tag or label is returned.
        /// </summary>
        public byte[] GetPrfLabel(bool own)
        {
            if (own)
            {
                if (this.IsSsl30())
                {
                    return (this.IsServer ? TlsProtocol.ClientSenderTag : TlsProtocol.ServerSenderTag) as byte[];
                }
                return (this.IsServer ? TlsProtocol.ClientFinishedLabel : TlsProtocol.ServerFinishedLabel) as byte[];
            }
            else
            {
                if (this.IsSsl30())
                {
                    return (this.IsServer ? TlsProtocol.ServerSenderTag : TlsProtocol.ClientSenderTag) as byte[];
                }
                return (this.IsServer ? TlsProtocol.ServerFinishedLabel : TlsProtocol.ClientFinishedLabel) as byte[];
            }
        }

        public CacheEntry CreateSecurityParameters()
        {
            return new CacheEntry(this.ClientRandom, this.ServerRandom);
        }

        /// <summary>
        /// Copies the negotiated session values, including the forced RSA parameters and their
        /// flag. The arrays and certificates are assigned by reference, so both contexts share
        /// them. IsServer, the two CipherStates, keyExchange, the hash indexes and the handshake
        /// buffers are left untouched.
        /// </summary>
        public void CopyFrom(TlsContext other)
        {
            this.SessionId = other.SessionId;
            this.CipherSuite = other.CipherSuite;
            this.Renegotiating = other.Renegotiating;
            this.ServerRandom = other.ServerRandom;
            this.rsaParameters = other.rsaParameters;
            this.flags.h = other.flags.h;
            this.PeerCertificate = other.PeerCertificate;
            this.LocalCertificate = other.LocalCertificate;
            this.Version = other.Version;
            this.MasterSecret = other.MasterSecret;
            this.ClientRandom = other.ClientRandom;
            this.HashMode = other.HashMode;
        }

        /// <summary>
        /// Returns true only when the client cipher state's VK check passes. It then also needs
        /// either no peer certificate, a peer modulus larger than 512 bits, or a
        /// CryptographicException while reading it. A modulus of 512 bits or fewer returns false.
        /// </summary>
        public bool CanUseRsaCertificate()
        {
            if (!this.ClientState.cdf.VK())
            {
                return false;
            }
            if (this.PeerCertificate == null)
            {
                return true;
            }
            try
            {
                if (new CipherKey(1, this.GetRsaPrivateParameters(this.PeerCertificate).Modulus).U() > 512)
                {
                    return true;
                }
            }
            catch (CryptographicException)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Double-checked locking. The unlocked read skips the lock once the key exists, and the
        /// second check inside the lock stops two threads from both generating it. The key is
        /// shared by every context in the process.
        /// </summary>
        public static RSAParameters GetCachedRsaParameters()
        {
            if (!TlsContext.cachedRsaReady)
            {
                object syncRoot = TlsContext.syncLock;
                lock (syncRoot)
                {
                    if (!TlsContext.cachedRsaReady)
                    {
                        RSA rsa = (RSA)CryptoBridge.CreateAsymmetricAlgorithm("RSA");
                        CryptoBridge.SetAsymmetricKeySize(rsa, 512);
                        TlsContext.cachedRsaParameters = Model.i<RSA>(rsa, true, 786, 858);
                        // The ready flag is set only after cachedRsaParameters is assigned. A
                        // thread that sees the flag therefore reads filled parameters.
                        TlsContext.cachedRsaReady = true;
                    }
                }
            }
            return TlsContext.cachedRsaParameters;
        }

        /// <summary>
        /// An empty label leaves the seed unchanged. Otherwise the label is prepended to the seed
        /// before derivation.
        /// </summary>
        public byte[] ComputeTlsPrf(byte[] secret, byte[] label, byte[] seed, int length)
        {
            byte[] array = seed;
            if (label.Length > 0)
            {
                array = TlsProtocol.ConcatTwoArrays(label, seed);
            }
            return this.ComputeHmac(secret, array, length);
        }

        /// <summary>
        /// SSL 3.0 is checked first, whatever HashMode is. HashMode 1 and 2 pick their own
        /// derivations, and mode 0 (or any other value) falls through to DeriveXorSplit.
        /// </summary>
        public byte[] ComputeHmac(byte[] secret, byte[] seed, int length)
        {
            if (this.IsSsl30())
            {
                return Asn1Codec.KeyDerivation2.DeriveLegacyPbkdf1(secret, seed, length);
            }
            if (this.HashMode == 1)
            {
                return Asn1Codec.KeyDerivation2.DeriveWithKeyedHash(secret, seed, length);
            }
            if (this.HashMode == 2)
            {
                return Asn1Codec.KeyDerivation2.DeriveWithHmac(secret, seed, length);
            }
            return Asn1Codec.KeyDerivation2.DeriveXorSplit(secret, seed, length);
        }

        /// <summary>
        /// Requires LocalCertificate to have key type 1, which the error message ties to RSA. TLS
        /// 1.0 and later prefix the ciphertext with its 16-bit length; SSL 3.0 writes it bare.
        /// </summary>
        public void EncryptWithPublicKey(byte[] data, PacketBuffer output)
        {
            Certificate certificate = this.LocalCertificate;
            if (certificate.JY() != 1)
            {
                throw new CodecException(278, "Public Key Encryption only supported with RSA certificates");
            }
            byte[] sourceArray = CryptoBridge.EncryptData(this.GetRsaPublicParameters(certificate), data, false);
            int num = sourceArray.Length;
            if (this.IsTls10OrLater())
            {
                output.WriteUInt16(num);
            }
            // num equals the full length, so the offset is 0 and the whole ciphertext is written.
            output.WriteBytesRange(sourceArray, checked(sourceArray.Length - num), num);
        }

        public byte[] DecryptWithPrivateKey(byte[] data)
        {
            Certificate certificate = this.PeerCertificate;
            if (certificate.JY() != 1)
            {
                throw new CodecException(278, "Public Key Encryption only supported with RSA certificates");
            }
            // When CanUseRsaCertificate approves, the shared 512-bit key decrypts instead of the
            // certificate's own key. One leading zero byte is removed from the result.
            RSAParameters rsaparameters = this.CanUseRsaCertificate() ? TlsContext.GetCachedRsaParameters() : this.GetRsaPrivateParameters(certificate);
            return TlsContext.StripLeadingZero(CryptoBridge.DecryptData(rsaparameters, data, false));
        }

        public bool VerifySignature(byte[] signature, byte[] hash, string hashAlgorithm)
        {
            return this.VerifySignatureWithCertificate(this.LocalCertificate, signature, hash, hashAlgorithm);
        }

        /// <summary>
        /// Key type 1 uses RSA. Any other type goes to the DSA path, which throws unless the type
        /// is 2.
        /// </summary>
        public bool VerifySignatureWithCertificate(Certificate certificate, byte[] signature, byte[] hash, string hashAlgorithm)
        {
            if (certificate.JY() == 1)
            {
                return CryptoBridge.VerifySignature(this.GetRsaPublicParameters(certificate), hash, signature, hashAlgorithm);
            }
            return CryptoBridge.VerifySignature(this.GetDsaPublicParameters(certificate), hash, signature, hashAlgorithm);
        }

        public byte[] SignHash(byte[] hash)
        {
            Certificate certificate = this.PeerCertificate;
            // For DSA, the SHA1 signature is split into its first 20 bytes and the remainder. The
            // two parts are written as a BER sequence of two integers.
            if (certificate.JY() != 1)
            {
                byte[] array = CryptoBridge.SignBytes(this.GetDsaPrivateParameters(certificate), hash, "SHA1");
                byte[] array2 = new byte[20];
                byte[] array3 = new byte[checked(array.Length - array2.Length)];
                Buffer.BlockCopy(array, 0, array2, 0, array2.Length);
                Buffer.BlockCopy(array, array2.Length, array3, 0, array3.Length);
                BerStream js = new BerStream();
                js.BeginSequence();
                js.WriteRawOctets(array2, 2);
                js.WriteRawOctets(array3, 2);
                return js.GetEncodedBytes();
            }
            RSAParameters rsaparameters = this.GetRsaPrivateParameters(certificate);
            int num = rsaparameters.Modulus.Length;
            // The hash name follows HashMode. TLS 1.3 overrides it with the algorithm at
            // KeyHashIndex.
            string text = "MD5SHA1";
            if (this.HashMode == 1)
            {
                text = "SHA256";
            }
            if (this.HashMode == 2)
            {
                text = "SHA384";
            }
            if (this.UsesTls13())
            {
                text = TlsProtocol.GetHashAlgorithmName(this.KeyHashIndex);
            }
            byte[] array4 = CryptoBridge.SignBytes(rsaparameters, hash, text);
            // Before TLS 1.3 the signature is returned without one leading zero byte. From TLS 1.3
            // on it is sized to the modulus length. For example, with a 256-byte modulus, a
            // 255-byte result gains a zero byte and a 257-byte result loses one.
            if (!this.UsesTls13())
            {
                return TlsContext.StripLeadingZero(array4);
            }
            if (array4.Length == num)
            {
                return array4;
            }
            if (array4.Length < num)
            {
                return CryptoBridge.AddLeadingZero(array4);
            }
            return TlsContext.StripLeadingZero(array4);
        }

        /// <summary>
        /// Removes at most one zero byte: {0,0,5} becomes {0,5}. An empty array throws, because
        /// value[0] is read before any length check.
        /// </summary>
        public static byte[] StripLeadingZero(byte[] value)
        {
            if (value[0] != 0)
            {
                return value;
            }
            byte[] array = new byte[checked(value.Length - 1)];
            Buffer.BlockCopy(value, 1, array, 0, array.Length);
            return array;
        }

        /// <summary>
        /// Modulus and D are always filled. The CRT fields and the public exponent are filled only
        /// when the key info is an RsaPrivateKey. A key that is not RsaKeyInfo fails the cast.
        /// </summary>
        private RSAParameters GetRsaPrivateParameters(Certificate certificate)
        {
            if (certificate == null)
            {
                throw new CodecException(278, "Have no Certificate to get private keys from");
            }
            RSAParameters result = default(RSAParameters);
            RsaKeyInfo keyInfo = (RsaKeyInfo)certificate.JW();
            result.Modulus = this.ToUnsignedBytes(keyInfo.GetModulus());
            result.D = this.ToUnsignedBytes(keyInfo.GetPrivateExponent());
            global::RsaPrivateKey privateKey = keyInfo as global::RsaPrivateKey;
            if (privateKey != null)
            {
                result.Exponent = this.ToUnsignedBytes(privateKey.GetPublicExponent());
                result.P = this.ToUnsignedBytes(privateKey.GetPrime1());
                result.Q = this.ToUnsignedBytes(privateKey.GetPrime2());
                result.DP = this.ToUnsignedBytes(privateKey.GetExponent1());
                result.DQ = this.ToUnsignedBytes(privateKey.GetExponent2());
                result.InverseQ = this.ToUnsignedBytes(privateKey.GetCoefficient());
            }
            return result;
        }

        private RSAParameters GetRsaPublicParameters(Certificate certificate)
        {
            if (certificate == null || certificate.JY() != 1)
            {
                throw new CodecException(278, "No RSA Public Key Available");
            }
            // Once SetRsaParameters has run, the stored parameters win. The certificate must still
            // be non-null and of type 1.
            if (this.flags.h)
            {
                return this.rsaParameters;
            }
            RsaPublicKey publicKey = (RsaPublicKey)certificate.Ja();
            RSAParameters result = default(RSAParameters);
            if (publicKey != null)
            {
                result.Modulus = this.ToUnsignedBytes(publicKey.GetModulus());
                result.Exponent = this.ToUnsignedBytes(publicKey.GetExponent());
            }
            return result;
        }

        private DSAParameters GetDsaPrivateParameters(Certificate certificate)
        {
            if (certificate == null)
            {
                throw new CodecException(278, "Have no Certificate to get private keys from");
            }
            // X is taken from the key's GetPublicValue. P, G and Q are filled only when the key
            // parameters are a DsaPrivateKey, and are otherwise left null.
            DsaEncodedKeyBase key = (DsaEncodedKeyBase)certificate.JW();
            DSAParameters result = default(DSAParameters);
            object domain = null;
            if (key != null)
            {
                result.X = this.ToUnsignedBytes(key.GetPublicValue());
                domain = key.GetKeyParameters();
            }
            DsaPrivateKey domainParameters = domain as DsaPrivateKey;
            if (domainParameters != null)
            {
                result.P = this.ToUnsignedBytes(domainParameters.GetPrime());
                result.G = this.ToUnsignedBytes(domainParameters.GetGenerator());
                result.Q = this.ToUnsignedBytes(domainParameters.GetSubPrime());
            }
            return result;
        }

        private DSAParameters GetDsaPublicParameters(Certificate certificate)
        {
            if (certificate == null || certificate.JY() != 2)
            {
                throw new CodecException(278, "No DSA Public Key Available");
            }
            // A null public key is rejected here as well, so the Y assignment below never reads
            // from null.
            DsaPublicKey publicKey = (DsaPublicKey)certificate.Ja();
            if (publicKey == null)
            {
                throw new CodecException(278, "No DSA Public Key Available");
            }
            DSAParameters result = default(DSAParameters);
            result.Y = this.ToUnsignedBytes(publicKey.GetPublicValue());
            DsaPrivateKey domainParameters = publicKey.GetKeyParameters() as DsaPrivateKey;
            if (domainParameters != null)
            {
                result.P = this.ToUnsignedBytes(domainParameters.GetPrime());
                result.G = this.ToUnsignedBytes(domainParameters.GetGenerator());
                result.Q = this.ToUnsignedBytes(domainParameters.GetSubPrime());
            }
            return result;
        }

        /// <summary>
        /// A null value stays null. Otherwise the bytes are re-wrapped in a CipherKey and one
        /// leading zero is dropped, so {0x00,0xC3,…} becomes {0xC3,…}.
        /// </summary>
        private byte[] ToUnsignedBytes(CipherKey value)
        {
            if (value == null)
            {
                return null;
            }
            return TlsContext.StripLeadingZero(new CipherKey(1, value.Yd()).Yd());
        }

        /// <summary>
        /// New contexts start in the server role with HashMode 0 and no forced RSA parameters.
        /// Fresh, separate CipherStates are created for the two directions.
        /// </summary>
        public TlsContext()
        {
            this.flags = new ConnectionFlags();
            this.IsServer = true;
            this.Renegotiating = false;
            this.LocalCertificate = null;
            this.HashMode = 0;
            this.flags.h = false;
            this.ClientState = new CipherState();
            this.ServerState = new CipherState();
        }

        /// <summary>
        /// This lock guards the one-time creation of cachedRsaParameters and cachedRsaReady.
        /// </summary>
        private static object syncLock = new object();

        public bool IsServer;

        public bool Renegotiating;

        public short Version;

        public short CipherSuite;

        public byte[] ClientRandom;

        public byte[] ServerRandom;

        public byte[] SessionId;

        public byte[] MasterSecret;

        public Certificate LocalCertificate;

        /// <summary>
        /// Holds 0, 1 or 2, as set by SelectHashMode. It selects the hash in ComputeHash, the
        /// derivation in ComputeHmac and the signature hash in SignHash.
        /// </summary>
        public int HashMode;

        public Certificate PeerCertificate;

        private RSAParameters rsaParameters;

        public KeyExchange keyExchange;

        public CipherState ClientState;

        public CipherState ServerState;

        public byte[] HandshakeBuffer;

        public byte[] ClientWriteKey;

        public byte[] ServerWriteKey;

        public byte[] PreMasterSecret;

        public byte[] FinishedData;

        public byte[] VerifyData;

        /// <summary>
        /// This index is passed to TlsProtocol.GetHashAlgorithmName when ComputeFinished hashes for
        /// the peer's direction.
        /// </summary>
        public int PeerHashIndex;

        public byte[] PendingData;

        /// <summary>
        /// This index names the hash for the own direction in ComputeFinished and the TLS 1.3
        /// signature hash in SignHash.
        /// </summary>
        public int KeyHashIndex;

        public bool Closed;

        public int RecordCount;

        private static RSAParameters cachedRsaParameters;

        /// <summary>
        /// Only its h member is used here: it marks that rsaParameters was set explicitly and
        /// should replace the certificate's public key.
        /// </summary>
        private ConnectionFlags flags;

        private static bool cachedRsaReady = false;
    }
}
