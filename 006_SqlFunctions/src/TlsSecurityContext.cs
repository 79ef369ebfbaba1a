/*
 * Holds one connection's TLS handshake state (version, randoms, certificates, secrets, PRF choice)
 * and does the work that depends on it: PRF expansion, transcript hashing, CertificateVerify
 * content hashing, RSA encryption and decryption of handshake data, and signing and verifying with
 * RSA, EC or DSA keys. Key, IV and MAC material goes to two SequencedChannel objects chosen by
 * IsClient: PrimaryState always gets the peer side's values and SecondaryState the local side's.
 * SetPrfAlgorithm must run after Version and the primary transport are known, because
 * ComputeVerifyHash, ComputePrf and SignHash branch on PrfAlgorithm, which otherwise stays 0. One
 * 512-bit RSA key, made once per process under a lock, is shared by all instances.
 */
using System.Security.Cryptography;
using BigNumber = Asn1Codec.BigNumber;
namespace SqlFunctions
{
    internal sealed class TlsSecurityContext
    {
        /// <summary>
        /// Checked against fixed values: IsSsl3 wants exactly 768, the two later-than checks at
        /// least 769 or 770, IsTls12 exactly 771, and IsTls13Version its own set.
        /// </summary>
        public short Version;

        public short CipherSuite;

        public byte[] ClientRandom;

        public byte[] ServerRandom;

        public byte[] SessionId;

        public byte[] HandshakeMessages;

        public CertificateInfo LocalCertificate;

        /// <summary>
        /// Public key set through SetRsaParameters; while hasRsaParameters is true,
        /// GetRsaPublicParameters returns it for any RSA certificate in place of the certificate's
        /// own key.
        /// </summary>
        private RSAParameters rsaParameters;

        /// <summary>
        /// When not null, its GetKeyBitLength wins over every other source in GetRsaKeyBits.
        /// </summary>
        public KeyAgreement Session;

        public byte[] PremasterSecret;

        public byte[] ClientExtensions;

        public byte[] ServerExtensions;

        public byte[] MasterSecret;

        public byte[] SessionTicket;

        public byte[] PskBinder;

        public int LocalSignatureScheme;

        public byte[] Cookie;

        public int PeerSignatureScheme;

        public bool IsRenegotiating;

        public int ProtocolState;

        public byte[] HandshakeHash;

        public bool IsSsl3()
        {
            bool result = this.Version == 768;
            return result;
        }

        /// <summary>
        /// These checks use ordering, so a TLS 1.3 value such as 772 also counts as TLS 1.0 and TLS
        /// 1.1 or later, while IsTls12 matches 771 only.
        /// </summary>
        public bool IsTls10OrLater()
        {
            bool result = this.Version >= 769;
            return result;
        }

        public bool IsTls11OrLater()
        {
            bool result = this.Version >= 770;
            return result;
        }

        public bool IsTls12()
        {
            bool result = this.Version == 771;
            return result;
        }

        public bool IsTls13Negotiated()
        {
            bool result = IsTls13Version(this.Version);
            return result;
        }

        /// <summary>
        /// Returns SecondaryState's transport when secondary is true, otherwise PrimaryState's.
        /// </summary>
        public CipherSuite GetConnectionState(bool secondary)
        {
            CipherSuite suite = secondary ? SecondaryState.transport : PrimaryState.transport;
            return suite;
        }

        public bool IsServerStateActive()
        {
            bool result = SecondaryState.IsClosed();
            return result;
        }

        public bool IsClientStateActive()
        {
            bool result = PrimaryState.IsClosed();
            return result;
        }

        /// <summary>
        /// Once set, hasRsaParameters stays true; only CopyFrom can change it, by copying another
        /// context's flag.
        /// </summary>
        public void SetRsaParameters(RSAParameters parameters)
        {
            rsaParameters = parameters;
            hasRsaParameters = true;
        }

        /// <summary>
        /// Takes the first source that applies: the Session key length, then a fixed 512 when
        /// HasOversizedRsaKey is true, then the bit length of the RSA modulus.
        /// </summary>
        public int GetRsaKeyBits()
        {
            RSAParameters parameters;
            int bits;
            if (Session != null)
            {
                bits = Session.GetKeyBitLength();
            }
            else if (this.HasOversizedRsaKey())
            {
                bits = 512;
            }
            else
            {
                try
                {
                    // A client measures the peer certificate's public modulus and a server its own
                    // private modulus; any exception, including AuthException for a missing or
                    // non-RSA certificate, gives 0.
                    parameters = IsClient ? GetRsaPublicParameters(PeerCertificate) : GetRsaPrivateParameters(this.LocalCertificate);
                    bits = new BigNumber(1, parameters.Modulus).bitLength();
                }
                catch (System.Exception)
                {
                    bits = 0;
                }
            }

            return bits;
        }

        /// <summary>
        /// A client's own keys go to SecondaryState and a server's view of the client keys to
        /// PrimaryState, keeping the rule that PrimaryState holds the peer's material.
        /// </summary>
        public void SetClientKeys(byte[] key, byte[] secret)
        {
            if (IsClient)
            {
                SecondaryState.SendHeaderAndBody(key, secret);
            }
            else
            {
                PrimaryState.SendHeaderAndBody(key, secret);
            }
        }

        public void SetServerKeys(byte[] key, byte[] secret)
        {
            if (IsClient)
            {
                PrimaryState.SendHeaderAndBody(key, secret);
            }
            else
            {
                SecondaryState.SendHeaderAndBody(key, secret);
            }
        }

        /// <summary>
        /// For a client PrimaryState gets serverIv and SecondaryState clientIv; for a server the
        /// pair is swapped.
        /// </summary>
        public void SetIvs(byte[] clientIv, byte[] serverIv)
        {
            if (IsClient)
            {
                PrimaryState.Send(serverIv);
                SecondaryState.Send(clientIv);
            }
            else
            {
                PrimaryState.Send(clientIv);
                SecondaryState.Send(serverIv);
            }
        }

        /// <summary>
        /// Same peer-to-PrimaryState split as SetIvs.
        /// </summary>
        public void SetMacKeys(byte[] clientKey, byte[] serverKey)
        {
            if (IsClient)
            {
                PrimaryState.Receive(serverKey);
                SecondaryState.Receive(clientKey);
            }
            else
            {
                PrimaryState.Receive(clientKey);
                SecondaryState.Receive(serverKey);
            }
        }

        /// <summary>
        /// 772 or any value from 32530 to 32535 inclusive counts as TLS 1.3.
        /// </summary>
        public static bool IsTls13Version(int version)
        {
            return version == 772 || (version >= 32530 && version <= 32535);
        }

        /// <summary>
        /// Only version must be a TLS 1.3 value; other is compared numerically, so (772, 32530)
        /// gives true and (32530, 772) false.
        /// </summary>
        public static bool IsEarlierTls13Version(int version, int other)
        {
            bool result = IsTls13Version(version) && version < other;
            return result;
        }

        public static bool IsLaterTls13Version(int version, int other)
        {
            bool result = IsTls13Version(version) && version > other;
            return result;
        }

        /// <summary>
        /// Lets the primary transport choose the PRF code for the current Version; call it after
        /// Version is set and before any method that reads PrfAlgorithm.
        /// </summary>
        public void SetPrfAlgorithm()
        {
            PrfAlgorithm = PrimaryState.transport.GetPriorityFor(this.Version);
        }

        /// <summary>
        /// Code 2 hashes with SHA384, 1 with SHA256 and 0 with the combined MD5SHA1 digest; any
        /// other value throws AuthException 276.
        /// </summary>
        public byte[] ComputeVerifyHash(byte[] data)
        {
            byte[] hash;
            switch (PrfAlgorithm)
            {
                case 2:
                    hash = CryptoHelper.CreateHashAlgorithm("SHA384").ComputeHash(data);
                    break;
                case 1:
                    hash = CryptoHelper.CreateHashAlgorithm("SHA256").ComputeHash(data);
                    break;
                case 0:
                    hash = CryptoHelper.CreateDigest("MD5SHA1").ComputeHash(data);
                    break;
                default:
                    throw new AuthException(276, "Unsupported TLS version.");
            }

            return hash;
        }

        /// <summary>
        /// Builds TLS 1.3 CertificateVerify content and hashes it. The transcript hash comes from
        /// ComputeVerifyHash, so it follows PrfAlgorithm, while the outer hash follows the peer or
        /// local signature scheme. Example: PrfAlgorithm 1 and PeerSignatureScheme 2053 give a
        /// 32-byte SHA256 transcript hash inside content hashed with SHA384.
        /// </summary>
        public byte[] ComputeFinishedVerifyData(byte[] data, bool peer)
        {
            byte[] transcriptHash = this.ComputeVerifyHash(data);
            ByteBuilder content = new ByteBuilder();
            // Layout: 64 bytes of value 32, the context string picked from IsClient and peer, one
            // zero byte, then the transcript hash.
            for (int index = 0; index < 64; index++)
            {
                content.AppendByte(32);
            }

            if (IsClient)
            {
                if (peer)
                {
                    content.AppendBytes(TlsProtocolUtilities.ClientCertificateVerifyContext);
                }
                else
                {
                    content.AppendBytes(TlsProtocolUtilities.ServerCertificateVerifyContext);
                }
            }
            else
            {
                if (peer)
                {
                    content.AppendBytes(TlsProtocolUtilities.ServerCertificateVerifyContext);
                }
                else
                {
                    content.AppendBytes(TlsProtocolUtilities.ClientCertificateVerifyContext);
                }
            }

            content.AppendByte(0);
            content.AppendBytes(transcriptHash);
            // GetHashName throws for ed25519, ed448 or an unset scheme, so this fails before
            // hashing in those cases.
            string hashName = TlsProtocolUtilities.GetHashName(peer ? PeerSignatureScheme : LocalSignatureScheme);
            byte[] result = CryptoHelper.CreateHashAlgorithm(hashName).ComputeHash(content.ToArray());
            return result;
        }

        /// <summary>
        /// local picks this side's label and false the peer's; SSL3 uses the sender labels, other
        /// versions the finished labels. Example: a server with local false under TLS 1.2 gets
        /// ClientFinishedLabel.
        /// </summary>
        public byte[] GetFinishedLabel(bool local)
        {
            byte[] label;
            if (local)
            {
                if (IsSsl3())
                {
                    label = IsClient ? TlsProtocolUtilities.SslClientSenderLabel : TlsProtocolUtilities.SslServerSenderLabel;
                }
                else
                {
                    label = IsClient ? TlsProtocolUtilities.ClientFinishedLabel : TlsProtocolUtilities.ServerFinishedLabel;
                }
            }
            else
            {
                if (IsSsl3())
                {
                    label = IsClient ? TlsProtocolUtilities.SslServerSenderLabel : TlsProtocolUtilities.SslClientSenderLabel;
                }
                else
                {
                    label = IsClient ? TlsProtocolUtilities.ServerFinishedLabel : TlsProtocolUtilities.ClientFinishedLabel;
                }
            }

            return label;
        }

        /// <summary>
        /// Reads ClientRandom and ServerRandom as they are at call time, so call it after both are
        /// set.
        /// </summary>
        public CacheEntry5 CreateSecurityParameters()
        {
            CacheEntry5 entry = new CacheEntry5(ClientRandom, ServerRandom);
            return entry;
        }

        /// <summary>
        /// Copies references to session identity, version, randoms, certificates, RSA override, PRF
        /// choice and handshake messages, so arrays are shared with other. Secrets, Session,
        /// extensions, ticket, binder, cookie, signature schemes, IsClient, IsRenegotiating and
        /// both channels are left as they were.
        /// </summary>
        public void CopyFrom(TlsSecurityContext other)
        {
            SessionId = other.SessionId;
            CipherSuite = other.CipherSuite;
            ResumedSession = other.ResumedSession;
            ServerRandom = other.ServerRandom;
            rsaParameters = other.rsaParameters;
            hasRsaParameters = other.hasRsaParameters;
            this.LocalCertificate = other.LocalCertificate;
            PeerCertificate = other.PeerCertificate;
            this.Version = other.Version;
            HandshakeMessages = other.HandshakeMessages;
            ClientRandom = other.ClientRandom;
            PrfAlgorithm = other.PrfAlgorithm;
        }

        /// <summary>
        /// Only an export cipher on the primary transport can give true: with no local certificate,
        /// with a private modulus above 512 bits, or when reading the key throws
        /// CryptographicException; other exceptions propagate.
        /// </summary>
        public bool HasOversizedRsaKey()
        {
            RSAParameters parameters;
            bool result;
            if (PrimaryState.transport.IsExportCipher())
            {
                if (this.LocalCertificate != null)
                {
                    try
                    {
                        parameters = GetRsaPrivateParameters(this.LocalCertificate);
                        result = new BigNumber(1, parameters.Modulus).bitLength() > 512;
                    }
                    catch (System.Security.Cryptography.CryptographicException)
                    {
                        // A key that can't be read counts as oversized, which sends
                        // EncryptPreMaster to the shared 512-bit key.
                        result = true;
                    }
                }
                else
                {
                    result = true;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Chooses the channel for each key, the Finished label, and whether key size comes from
        /// the peer or local certificate.
        /// </summary>
        public bool IsClient = true;

        public bool ResumedSession = false;

        public CertificateInfo PeerCertificate = null;

        /// <summary>
        /// 0 selects MD5SHA1 hashing and the mixed PRF, 1 SHA256 and DeriveWithFirstHash, 2 SHA384
        /// and DeriveWithSecondHash; SetPrfAlgorithm assigns it.
        /// </summary>
        public int PrfAlgorithm = 0;

        private bool hasRsaParameters = false;

        /// <summary>
        /// PrimaryState gets the peer's keys, IVs and MAC keys and its transport decides PRF and
        /// export status; SecondaryState gets the local side's.
        /// </summary>
        public SequencedChannel PrimaryState = new SequencedChannel();

        public SequencedChannel SecondaryState = new SequencedChannel();

        public TlsSecurityContext()
        {
        }

        /// <summary>
        /// Makes a 512-bit RSA key pair on first call and returns the same private parameters to
        /// every instance afterwards; the flag is checked once without the lock for speed and again
        /// inside it.
        /// </summary>
        public static RSAParameters GetExportRsaParameters()
        {
            RSA rsa;
            if (!exportKeyGenerated)
            {
                System.Threading
                    .Monitor.Enter(exportKeyLock);
                try
                {
                    // The second check stops a thread that waited on the lock from generating a
                    // second key after another thread already did.
                    if (!exportKeyGenerated)
                    {
                        rsa = (RSA) CryptoHelper.CreateAsymmetric("RSA");
                        CryptoHelper
                            .SetAsymmetricKeySize(rsa, 512);
                        cachedExportRsaParameters = rsa.ExportParameters(
                            true);
                        exportKeyGenerated = true;
                    }
                }
                finally
                {
                    System.Threading
                        .Monitor.Exit(exportKeyLock);
                }
            }

            return cachedExportRsaParameters;
        }

        /// <summary>
        /// Prepends prefix to seed only when prefix has bytes, so a label with seed {1,2} becomes
        /// label followed by {1,2}; a null prefix throws on its Length.
        /// </summary>
        public byte[] ComputePrfSecret(byte[] secret, byte[] prefix, byte[] seed, int length)
        {
            byte[] fullSeed = seed;
            if (prefix.Length > 0)
            {
                fullSeed = TlsProtocolUtilities.Concatenate(prefix, seed);
            }

            byte[] result = ComputePrf(secret, fullSeed, length);
            return result;
        }

        /// <summary>
        /// SSL3 overrides PrfAlgorithm and always uses the MD5/SHA1 derivation; codes 1 and 2 pick
        /// the single-hash derivations, and 0 or any other value falls back to DeriveMixed.
        /// </summary>
        public byte[] ComputePrf(byte[] secret, byte[] seed, int length)
        {
            byte[] result;
            if (IsSsl3())
            {
                result = KeyDerivation.DeriveMd5Sha1(secret, seed, length);
            }
            else if (PrfAlgorithm == 1)
            {
                result = KeyDerivation.DeriveWithFirstHash(secret, seed, length);
            }
            else if (PrfAlgorithm == 2)
            {
                result = KeyDerivation.DeriveWithSecondHash(secret, seed, length);
            }
            else
            {
                result = KeyDerivation.DeriveMixed(secret, seed, length);
            }

            return result;
        }

        /// <summary>
        /// Encrypts data with the peer certificate's RSA public key (or the SetRsaParameters
        /// override) and writes the result to output, with a 16-bit length prefix from version 769
        /// up. A null PeerCertificate throws on tk, and any tk other than 1 throws AuthException
        /// 278.
        /// </summary>
        public void DecryptPreMaster(byte[] data, ByteBuffer2 output)
        {
            CertificateInfo certificate = PeerCertificate;
            byte[] encrypted;
            int length;
            if (certificate.tk() == 1)
            {
                encrypted = CryptoHelper.EncryptWithKey(this.GetRsaPublicParameters(certificate), data, false);
                length = encrypted.Length;
                if (this.IsTls10OrLater())
                {
                    output.WriteInt16(length);
                }

                // length equals encrypted.Length, so the offset is 0 and the whole ciphertext is
                // written.
                output.WriteRange(encrypted, encrypted.Length - length, length);
            }
            else
            {
                throw new AuthException(278, "Public Key Encryption only supported with RSA certificates");
            }
        }

        /// <summary>
        /// Decrypts data with the local RSA private key, or with the shared export key when
        /// HasOversizedRsaKey is true, then removes one leading zero byte; any tk other than 1
        /// throws AuthException 278.
        /// </summary>
        public byte[] EncryptPreMaster(byte[] data)
        {
            CertificateInfo certificate = this.LocalCertificate;
            RSAParameters parameters;
            byte[] result;
            if (certificate.tk() == 1)
            {
                parameters = this.HasOversizedRsaKey() ? TlsSecurityContext.GetExportRsaParameters() : this.GetRsaPrivateParameters(certificate);
                result = TlsSecurityContext.StripLeadingZero(CryptoHelper.DecryptWithKey(parameters, data, false));
            }
            else
            {
                throw new AuthException(278, "Public Key Encryption only supported with RSA certificates");
            }

            return result;
        }

        public bool VerifySignature(byte[] signature, byte[] data, string hashName)
        {
            bool result = this.VerifyWithCertificate(this.PeerCertificate, signature, data, hashName);
            return result;
        }

        /// <summary>
        /// tk 1 verifies with RSA public parameters, 3 with the EC key, and anything else goes to
        /// the DSA path, which throws AuthException unless tk is 2.
        /// </summary>
        public bool VerifyWithCertificate(CertificateInfo certificate, byte[] signature, byte[] data, string hashName)
        {
            bool result;
            if (certificate.tk() == 1)
            {
                result = CryptoHelper.VerifyHashValue(this.GetRsaPublicParameters(certificate), data, signature, hashName, this.UsesPss(this.LocalSignatureScheme), hashName, -1);
            }
            else if (certificate.tk() == 3)
            {
                result = CryptoHelper.VerifyData(this.GetEcKey(certificate), data, signature, hashName);
            }
            else
            {
                result = CryptoHelper.VerifyData(this.GetDsaPublicParameters(certificate), data, signature, hashName);
            }

            return result;
        }

        /// <summary>
        /// RSA and EC first derive the hash name from PrfAlgorithm (MD5SHA1, SHA256 or SHA384), and
        /// under TLS 1.3 take it from PeerSignatureScheme instead; PSS padding applies only for TLS
        /// 1.3 PSS schemes. Any other key type is signed as DSA with SHA1.
        /// </summary>
        public byte[] SignHash(byte[] hash)
        {
            CertificateInfo certificate = this.LocalCertificate;
            string hashName;
            RSAParameters parameters;
            byte[] dsaSignature, rPart, sPart;
            Asn1Stream sequence;
            byte[] signature;
            if (certificate.tk() == 1)
            {
                hashName = "MD5SHA1";
                if (PrfAlgorithm == 1)
                {
                    hashName = "SHA256";
                }

                if (PrfAlgorithm == 2)
                {
                    hashName = "SHA384";
                }

                parameters = GetRsaPrivateParameters(certificate);

                if (this.IsTls13Negotiated())
                {
                    hashName = TlsProtocolUtilities.GetHashName(PeerSignatureScheme);
                }

                signature = CryptoHelper.SignDataPadded(parameters, hash, hashName, this.UsesPss(PeerSignatureScheme));
            }
            else if (certificate.tk() == 3)
            {
                hashName = "MD5SHA1";
                if (PrfAlgorithm == 1)
                {
                    hashName = "SHA256";
                }

                if (PrfAlgorithm == 2)
                {
                    hashName = "SHA384";
                }

                if (this.IsTls13Negotiated())
                {
                    hashName = TlsProtocolUtilities.GetHashName(PeerSignatureScheme);
                }

                signature = CryptoHelper.SignHashValue(
                    this.GetEcKey(certificate), hash, hashName, false, null,
                    0, true);
            }
            else
            {
                // The DSA result is split into r, the first 20 bytes, and s, the rest, then
                // wrapped as an ASN.1 SEQUENCE of two elements with tag 2; a 40-byte result gives
                // 20 bytes each, and under 20 bytes the array size is negative and throws.
                dsaSignature = CryptoHelper.SignData(this.GetDsaPrivateParameters(certificate), hash, "SHA1");
                rPart = new byte[20];
                sPart = new byte[dsaSignature.Length - rPart.Length];
                ArrayUtils.g(dsaSignature, 0, rPart, 0, rPart.Length);
                ArrayUtils.g(dsaSignature, rPart.Length, sPart, 0, sPart.Length);
                sequence = new Asn1Stream();
                sequence.BeginSequence();
                sequence.WriteTagged(rPart, 2);
                sequence.WriteTagged(sPart, 2);
                signature = sequence.GetEncodedBytes();
            }

            return signature;
        }

        /// <summary>
        /// Removes at most one leading zero byte, so {0,0,5} becomes {0,5}; an empty array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static byte[] StripLeadingZero(byte[] value)
        {
            byte[] trimmed;
            if (value[0] == 0)
            {
                trimmed = new byte[value.Length - 1];
                ArrayUtils.g(value, 1, trimmed, 0, trimmed.Length);
                return trimmed;
            }

            return value;
        }

        /// <summary>
        /// Modulus and D come from the key as IRecordCollection; the other CRT fields are filled
        /// only when the same key also implements IRecordAdapter and are null otherwise. A key of
        /// another type throws InvalidCastException.
        /// </summary>
        private RSAParameters GetRsaPrivateParameters(CertificateInfo certificate)
        {
            RSAParameters parameters;
            IRecordCollection key;
            IRecordAdapter fullKey;
            if (certificate == null)
            {
                throw new AuthException(278, "Have no Certificate to get private keys from");
            }

            parameters = default(RSAParameters);
            key = (IRecordCollection) certificate.tb();
            parameters.Modulus = this.ToParameterBytes(key.GetRecords());
            parameters.D = this.ToParameterBytes(key.GetPage());
            fullKey = key as IRecordAdapter;
            if (fullKey != null)
            {
                parameters.Exponent = this.ToParameterBytes(fullKey.GetFirst());
                parameters.P = this.ToParameterBytes(fullKey.GetLast());
                parameters.Q = this.ToParameterBytes(fullKey.GetNext());
                parameters.DP = this.ToParameterBytes(fullKey.GetPrevious());
                parameters.DQ = this.ToParameterBytes(fullKey.GetCurrent());
                parameters.InverseQ = this.ToParameterBytes(fullKey.GetAll());
            }

            return parameters;
        }

        private RSAParameters GetRsaPublicParameters(CertificateInfo certificate)
        {
            IRowCommand key;
            RSAParameters parameters;
            if (certificate == null || certificate.tk() != 1)
            {
                throw new AuthException(278, "No RSA Public Key Available");
            }

            // The override applies only after the certificate has passed the RSA check above.
            if (hasRsaParameters)
            {
                return rsaParameters;
            }

            key = (IRowCommand) certificate.tn();
            parameters = default(RSAParameters);
            // When the certificate yields no key, parameters with all fields null are returned
            // instead of an exception.
            if (key != null)
            {
                parameters.Modulus = this.ToParameterBytes(key.GetRecords());
                parameters.Exponent = this.ToParameterBytes(key.GetAllRecords());
            }

            return parameters;
        }

        /// <summary>
        /// Unlike the public variant, tk is not checked; a null key leaves X unset, and P, G and Q
        /// are filled only when an accessor exists.
        /// </summary>
        private DSAParameters GetDsaPrivateParameters(CertificateInfo certificate)
        {
            IRecordView key;
            DSAParameters parameters;
            IFieldAccessor accessor;
            if (certificate == null)
            {
                throw new AuthException(278, "Have no Certificate to get private keys from");
            }

            key = (IRecordView) certificate.tb();
            parameters = default(DSAParameters);
            accessor = null;
            if (key != null)
            {
                parameters.X = this.ToParameterBytes(key.GetView());
                accessor = key.GetAccessor();
            }

            if (accessor != null)
            {
                parameters.P = this.ToParameterBytes(accessor.GetKey());
                parameters.G = this.ToParameterBytes(accessor.GetIndexOf());
                parameters.Q = this.ToParameterBytes(accessor.GetValueOf());
            }

            return parameters;
        }

        /// <summary>
        /// Requires tk 2 and a non-null key, throwing AuthException 278 otherwise; Y is always set
        /// and P, G and Q only when the key supplies an accessor.
        /// </summary>
        private DSAParameters GetDsaPublicParameters(CertificateInfo certificate)
        {
            IRecordDescriber key;
            DSAParameters parameters;
            IFieldAccessor accessor;
            if (certificate == null || certificate.tk() != 2)
            {
                throw new AuthException(278, "No DSA Public Key Available");
            }

            key = (IRecordDescriber) certificate.tn();
            if (key == null)
            {
                throw new AuthException(278, "No DSA Public Key Available");
            }

            parameters = default(DSAParameters);
            parameters.Y = this.ToParameterBytes(key.GetBatch());
            accessor = key.GetAccessor();
            if (accessor != null)
            {
                parameters.P = this.ToParameterBytes(accessor.GetKey());
                parameters.G = this.ToParameterBytes(accessor.GetIndexOf());
                parameters.Q = this.ToParameterBytes(accessor.GetValueOf());
            }

            return parameters;
        }

        private KeyBlob GetEcKey(CertificateInfo certificate)
        {
            KeyBlob key = (KeyBlob) CertificateKeyConverter.ExtractEcKeyParameters(certificate);
            return key;
        }

        /// <summary>
        /// null stays null; any other value is rebuilt as a positive BigNumber from its bytes,
        /// turned back into bytes, and stripped of one leading zero byte if there is one.
        /// </summary>
        private byte[] ToParameterBytes(BigNumber value)
        {
            byte[] bytes;
            if (value == null)
            {
                bytes = null;
            }
            else
            {
                bytes = TlsSecurityContext.StripLeadingZero(new BigNumber(1, value.ToByteArray()).ToByteArray());
            }

            return bytes;
        }

        /// <summary>
        /// True only under TLS 1.3 and for codes 2052 to 2054, which GetSignatureScheme gives the
        /// rsa_pss names.
        /// </summary>
        private bool UsesPss(int scheme)
        {
            bool result = this.IsTls13Negotiated() && (scheme == 2052 || scheme == 2053 || scheme == 2054);
            return result;
        }

        /// <summary>
        /// Static state behind GetExportRsaParameters, shared by every instance in the process.
        /// </summary>
        private static object exportKeyLock = new object();

        private static RSAParameters cachedExportRsaParameters;

        private static bool exportKeyGenerated = false;
    }
}
