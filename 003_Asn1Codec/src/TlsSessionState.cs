/*
 * Holds the per-connection state of a TLS or SSL handshake and runs the key, hash and signature
 * steps that depend on it; that state covers role, negotiated version, randoms, secrets,
 * certificates and two HashContext objects. The negotiated version drives most choices: SSL3 gets
 * its own PRF and finished labels, and TLS 1.3 family versions switch to suite-specific hashes and
 * PSS padding. HashAlgorithmIndex, which SelectHashAlgorithm sets from ServerState.Hasher, picks
 * MD5SHA1, SHA256 or SHA384 elsewhere. IsClient decides which HashContext receives keys, IVs and
 * MAC secrets and which labels are used. Public-key operations read LocalCertificate and
 * private-key operations read PeerCertificate, with an optional RSA override in rsaKeyHolder and a
 * shared 512-bit ephemeral RSA key.
 */
using System;
using System.Security.Cryptography;
using MelmeTro.System;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
    internal sealed class TlsSessionState
    {
        public bool IsClient;
        public bool Resumed;
        /// <summary>
        /// Stored as a short. The TLS 1.3 family values checked by IsTls13Family, 32530 to 32535,
        /// still fit below the short maximum of 32767.
        /// </summary>
        public short ProtocolVersion;
        public short CompressionMethod;
        public byte[] ClientRandom;
        public byte[] ServerRandom;
        public byte[] SessionId;
        public byte[] MasterSecret;
        /// <summary>
        /// Read for public-key work: encrypting the pre-master secret, verifying signatures, and
        /// the client branch of GetSignatureSize.
        /// </summary>
        public ByteSource LocalCertificate;
        /// <summary>
        /// 0 selects MD5SHA1, 1 SHA256 and 2 SHA384 in the hash, PRF and signing methods. It stays
        /// 0 until SelectHashAlgorithm runs.
        /// </summary>
        public int HashAlgorithmIndex;
        /// <summary>
        /// Read for private-key work: decrypting in EncryptForPeer, signing the handshake hash, and
        /// the export-key size check in HasUsableRsaKey.
        /// </summary>
        public ByteSource PeerCertificate;
        /// <summary>
        /// When set, GetSignatureSize returns its GetPrimeBits value and skips every RSA-based
        /// branch.
        /// </summary>
        public DhKeyAgreement RecordCipher;
        /// <summary>
        /// Created in the constructor, like ClientState, so the Apply methods and readiness checks
        /// never meet a null context on a fresh instance.
        /// </summary>
        public HashContext ServerState;
        public HashContext ClientState;
        public byte[] ClientMacSecret;

        public byte[] ServerMacSecret;

        public byte[] ClientWriteKey;

        public byte[] ServerWriteKey;

        public byte[] ClientWriteIv;

        public byte[] ServerWriteIv;

        public int ServerSuiteId;

        public byte[] HandshakeHash;

        public int ClientSuiteId;
        public bool SecureRenegotiation;
        public int SequenceNumber;

        public byte[] CertificateVerifyData;

        /// <summary>
        /// Static, so one ephemeral key is shared by every TlsSessionState in the process once
        /// GetEphemeralRsaParameters has created it.
        /// </summary>
        private static RSAParameters ephemeralRsaParameters;

        public bool IsSsl3()
        {
            bool flag = ProtocolVersion == 768;
            return flag;
        }

        public bool IsTls10OrLater()
        {
            // A plain lower bound, so TLS 1.3 family values, including 32530 and above, also count
            // as TLS 1.0 or later.
            bool flag = ProtocolVersion >= 769;
            return flag;
        }

        public bool IsTls11OrLater()
        {
            bool flag = ProtocolVersion >= 770;
            return flag;
        }

        public bool IsTls12()
        {
            // An exact match. With ProtocolVersion 772, IsTls10OrLater and IsTls11OrLater are
            // true, this is false and IsTls13OrDtls is true.
            bool flag = ProtocolVersion == 771;
            return flag;
        }

        public bool IsTls13OrDtls()
        {
            bool flag = IsTls13Family(ProtocolVersion);
            return flag;
        }

        public CipherSuite SelectCipherParameters(bool client)
        {
            // Client mode takes the hasher of ClientState and server mode takes the one of
            // ServerState. Any hasher that is not a CipherSuite, null included, yields null.
            object obj = !client ? (object)ServerState.Hasher : (object)ClientState.Hasher;
            bool flag = obj is CipherSuite;
            CipherSuite result;
            if (flag)
            {
                result = (CipherSuite)obj;
            }
            else
            {
                result = null;
            }
            return result;
        }

        public bool IsClientReady()
        {
            bool flag = ClientState.IsFinished();
            return flag;
        }

        public bool IsServerReady()
        {
            bool flag = ServerState.IsFinished();
            return flag;
        }

        /// <summary>
        /// Shared lock object for the one-time creation of the static ephemeral RSA key.
        /// </summary>
        private static object syncRoot = new object();

        private static bool ephemeralKeyCreated = false;

        /// <summary>
        /// Once called, GetPublicRsaParameters returns these parameters for any RSA certificate and
        /// ignores the certificate's own key.
        /// </summary>
        public void SetRsaParameters(RSAParameters parameters)
        {
            this.rsaKeyHolder.RsaParameters = parameters;
            this.rsaKeyHolder.IsLoaded = true;
        }

        /// <summary>
        /// Tried in order: the RecordCipher prime size, then a fixed 512 whenever HasUsableRsaKey
        /// says an export key must be used, then the O() value of a BigNumber2 built from the RSA
        /// modulus. A client reads LocalCertificate's public key here and a server reads
        /// PeerCertificate's private key. Any exception in that last branch, such as a missing
        /// certificate, gives 0.
        /// </summary>
        public int GetSignatureSize()
        {
            bool flag = RecordCipher != null;
            int result;
            if (flag)
            {
                result = RecordCipher.GetPrimeBits();
            }
            else
            {
                bool flag2 = HasUsableRsaKey();
                if (flag2)
                {
                    result = 512;
                }
                else
                {
                    try
                    {
                        RSAParameters rSAParameters = IsClient ? GetPublicRsaParameters(LocalCertificate) : GetPrivateRsaParameters(PeerCertificate);
                        result = new BigNumber2(1, rSAParameters.Modulus).O();
                    }
                    catch (Exception)
                    {
                        result = 0;
                    }
                }
            }
            return result;
        }

        private IcmpPinger.RsaKeyHolder rsaKeyHolder;

        /// <summary>
        /// The keys go to the context opposite to the local role: ClientState for a server and
        /// ServerState for a client. ApplyServerKeys does the reverse.
        /// </summary>
        public void ApplyClientKeys(byte[] first, byte[] second)
        {
            bool flag = !IsClient;
            if (flag)
            {
                ClientState.Transform(first, second);
            }
            else
            {
                ServerState.Transform(first, second);
            }
        }

        public void ApplyServerKeys(byte[] first, byte[] second)
        {
            bool flag = !IsClient;
            if (flag)
            {
                ServerState.Transform(first, second);
            }
            else
            {
                ClientState.Transform(first, second);
            }
        }

        /// <summary>
        /// A server gives first to ClientState and second to ServerState. A client swaps them, so
        /// first always belongs to the context that ApplyClientKeys also targets.
        /// </summary>
        public void ApplyIvs(byte[] first, byte[] second)
        {
            bool flag = !IsClient;
            if (flag)
            {
                ServerState.Update(second);
                ClientState.Update(first);
            }
            else
            {
                ServerState.Update(first);
                ClientState.Update(second);
            }
        }

        /// <summary>
        /// The same role-based pairing as ApplyIvs, but each context receives its value through
        /// Finish instead of Update.
        /// </summary>
        public void ApplyMacSecrets(byte[] first, byte[] second)
        {
            bool flag = !IsClient;
            if (flag)
            {
                ServerState.Finish(second);
                ClientState.Finish(first);
            }
            else
            {
                ServerState.Finish(first);
                ClientState.Finish(second);
            }
        }

        /// <summary>
        /// Only 772 and the six values 32530 to 32535 are accepted, and every other version,
        /// earlier TLS included, returns false.
        /// </summary>
        public static bool IsTls13Family(int version)
        {
            bool result;
            switch (version)
            {
                case 32530:
                case 32531:
                case 32532:
                case 32533:
                case 32534:
                case 32535:
                case 772:
                    {
                        result = true;
                        break;
                    }
                default:
                    {
                        result = false;
                        break;
                    }
            }
            bool flag = result;
            return flag;
        }

        /// <summary>
        /// Only version must belong to the TLS 1.3 family, and the two values are compared as plain
        /// numbers. For example, (32530, 772) is false here and true in IsNewerTls13Version.
        /// </summary>
        public static bool IsOlderTls13Version(int version, int other)
        {
            bool flag = IsTls13Family(version) && version < other;
            return flag;
        }

        public static bool IsNewerTls13Version(int version, int other)
        {
            bool flag = IsTls13Family(version) && version > other;
            return flag;
        }

        /// <summary>
        /// Must run after ServerState.Hasher is in place and before the hash, PRF or signing
        /// methods that switch on HashAlgorithmIndex.
        /// </summary>
        public void SelectHashAlgorithm()
        {
            HashAlgorithmIndex = ServerState.Hasher.GetProtocolVersion(ProtocolVersion);
        }

        /// <summary>
        /// An unknown index throws instead of falling back. Because the digest is returned with an
        /// as-cast, a non-byte[] result becomes null.
        /// </summary>
        public byte[] ComputeVerifyHash(byte[] data)
        {
            object obj;
            switch (HashAlgorithmIndex)
            {
                case 0:
                    {
                        // Only this branch uses the OrNull factory, so an unavailable MD5SHA1
                        // algorithm reaches ComputeDigest as null instead of failing at creation.
                        obj = Asn1DigestReader.ComputeDigest<HashAlgorithm>(CryptoBridge.CreateHashAlgorithmOrNull("MD5SHA1"), data, 274, 373);
                        break;
                    }
                case 1:
                    {
                        obj = Asn1DigestReader.ComputeDigest<HashAlgorithm>(CryptoBridge.CreateHashAlgorithm("SHA256"), data, 726, 689);
                        break;
                    }
                case 2:
                    {
                        obj = Asn1DigestReader.ComputeDigest<HashAlgorithm>(CryptoBridge.CreateHashAlgorithm("SHA384"), data, 181, 210);
                        break;
                    }
                default:
                    throw new PgpException(276, "Unsupported TLS version.");
            }
            return obj as byte[];
        }

        /// <summary>
        /// The transcript digest from ComputeVerifyHash is wrapped before being hashed again. The
        /// buffer gets u(32) 64 times, then K with a CertificateVerify label, then u(0), then K
        /// with the digest. The bytes from r() are hashed with the algorithm named for
        /// ClientSuiteId when useClientScheme is set, and ServerSuiteId otherwise.
        /// </summary>
        public byte[] ComputeSignatureHash(byte[] data, bool useClientScheme)
        {
            byte[] array = ComputeVerifyHash(data);
            ByteBuffer3 buffer = new ByteBuffer3();
            for (int i = 0; i < 64; i++)
            {
                buffer.u(32);
            }
            // Label choice: a client with useClientScheme takes the client label and without it
            // the server label. A server gets the opposite of each.
            bool flag = IsClient;
            if (flag)
            {
                bool flag2 = useClientScheme;
                if (flag2)
                {
                    buffer.K(TlsConstants.LabelClientCertificateVerify);
                }
                else
                {
                    buffer.K(TlsConstants.LabelServerCertificateVerify);
                }
            }
            else
            {
                bool flag3 = useClientScheme;
                if (flag3)
                {
                    buffer.K(TlsConstants.LabelServerCertificateVerify);
                }
                else
                {
                    buffer.K(TlsConstants.LabelClientCertificateVerify);
                }
            }
            buffer.u(0);
            buffer.K(array);
            ICloneable value = TlsConstants.GetHashAlgorithmName(useClientScheme ? ClientSuiteId : ServerSuiteId);
            object obj = Asn1DigestReader.ComputeDigest<HashAlgorithm>(CryptoBridge.CreateHashAlgorithm(value as string), buffer.r(), 475, 444);
            byte[] array2 = (byte[])obj;
            return array2;
        }

        /// <summary>
        /// When sending, the local role's label is returned and when receiving the peer's. SSL3
        /// uses the Clnt/Srvr pair and later versions the finished-label pair.
        /// </summary>
        public byte[] SelectSenderLabel(bool sending)
        {
            bool flag = sending;
            byte[] result;
            if (flag)
            {
                bool flag2 = IsSsl3();
                if (flag2)
                {
                    result = (IsClient ? TlsConstants.LabelClnt : TlsConstants.LabelSrvr);
                }
                else
                {
                    result = (IsClient ? TlsConstants.LabelClientFinished : TlsConstants.LabelServerFinished);
                }
            }
            else
            {
                bool flag3 = IsSsl3();
                if (flag3)
                {
                    result = (IsClient ? TlsConstants.LabelSrvr : TlsConstants.LabelClnt);
                }
                else
                {
                    result = (IsClient ? TlsConstants.LabelServerFinished : TlsConstants.LabelClientFinished);
                }
            }
            return result;
        }

        public CacheEntry CreateSeedBlock()
        {
            // The client random is passed first and the server random second, whatever the local
            // role.
            CacheEntry result = new CacheEntry(ClientRandom, ServerRandom);
            return result;
        }

        /// <summary>
        /// Copies only the resumable session values: ID, version, randoms, master secret,
        /// certificates, hash index and RSA override. IsClient, suite IDs, derived keys and both
        /// HashContext objects are left as they are. Arrays and certificates are shared by
        /// reference. The two rsaKeyHolder fields are copied one at a time into this instance's own
        /// holder.
        /// </summary>
        public void CopyFrom(TlsSessionState other)
        {
            SessionId = other.SessionId;
            CompressionMethod = other.CompressionMethod;
            Resumed = other.Resumed;
            ServerRandom = other.ServerRandom;
            this.rsaKeyHolder.RsaParameters = other.rsaKeyHolder.RsaParameters;
            this.rsaKeyHolder.IsLoaded = other.rsaKeyHolder.IsLoaded;
            PeerCertificate = other.PeerCertificate;
            LocalCertificate = other.LocalCertificate;
            ProtocolVersion = other.ProtocolVersion;
            MasterSecret = other.MasterSecret;
            ClientRandom = other.ClientRandom;
            HashAlgorithmIndex = other.HashAlgorithmIndex;
        }

        /// <summary>
        /// False for every non-export hasher. For an export hasher it is true when there is no
        /// PeerCertificate, when its modulus's O() value exceeds 512, or when reading the key
        /// throws CryptographicException. Other exceptions propagate.
        /// </summary>
        public bool HasUsableRsaKey()
        {
            bool flag = ServerState.Hasher.IsExport();
            bool result;
            if (flag)
            {
                bool flag2 = PeerCertificate != null;
                if (flag2)
                {
                    try
                    {
                        RSAParameters rSAParameters = GetPrivateRsaParameters(PeerCertificate);
                        result = (new BigNumber2(1, rSAParameters.Modulus).O() > 512);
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
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Creates a 512-bit RSA key once and caches it in static fields. ephemeralKeyCreated is
        /// tested before and again after the call on syncRoot, so a caller that waited there does
        /// not create a second key. ExitLock is in the finally block, so it runs even when key
        /// creation throws.
        /// </summary>
        public static RSAParameters GetEphemeralRsaParameters()
        {
            object obj = syncRoot;
            bool flag = ephemeralKeyCreated;
            if (!flag)
            {
                HmacMd5.ReleaseResources<object>(obj, 0x74, 'R');
                try
                {
                    flag = ephemeralKeyCreated;
                    if (!flag)
                    {
                        RSA rSA = (RSA)CryptoBridge.CreateAsymmetricAlgorithm("RSA");
                        CryptoBridge.SetAsymmetricKeySize(rSA, 512);
                        ephemeralRsaParameters = RsaExporter.j<RSA>(rSA, true, 0xc7, '\u00ee');
                        // Set only after the parameters are stored, so a reader that sees true
                        // also finds ephemeralRsaParameters filled.
                        ephemeralKeyCreated = true;
                    }
                }
                finally
                {
                    TimedLockHelper.ExitLock<object>(obj, 0x3c6, '\u03c8');
                }
            }
            return ephemeralRsaParameters;
        }

        /// <summary>
        /// A non-empty prefix is joined in front of the seed with ConcatBytes, while an empty
        /// prefix leaves the seed as it is. A null prefix throws when Length is read.
        /// </summary>
        public byte[] ComputeMasterSecret(byte[] secret, byte[] prefix, byte[] seed, int length)
        {
            byte[] array = seed;
            bool flag = prefix.Length > 0;
            if (flag)
            {
                array = TlsConstants.ConcatBytes(prefix, seed);
            }
            object result = ComputePrfHash(secret, array, length);
            return (byte[])result;
        }

        /// <summary>
        /// SSL3 always uses DeriveKeyPkcs12, whatever the hash index. Otherwise index 1 and index 2
        /// each have their own PRF, and index 0 or any other value falls to ComputeCombinedPrf
        /// instead of throwing as ComputeVerifyHash does.
        /// </summary>
        public byte[] ComputePrfHash(byte[] secret, byte[] seed, int length)
        {
            bool flag = IsSsl3();
            byte[] result;
            if (flag)
            {
                result = KeyDerivation.DeriveKeyPkcs12(secret, seed, length);
            }
            else
            {
                bool flag2 = HashAlgorithmIndex == 1;
                if (flag2)
                {
                    result = KeyDerivation.ComputeHmacPrf(secret, seed, length);
                }
                else
                {
                    bool flag3 = HashAlgorithmIndex == 2;
                    if (flag3)
                    {
                        result = KeyDerivation.ComputeHmacPrfAlt(secret, seed, length);
                    }
                    else
                    {
                        result = KeyDerivation.ComputeCombinedPrf(secret, seed, length);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Requires LocalCertificate's qA() to be 1 and otherwise throws. The pre-master secret is
        /// encrypted with that certificate's public RSA parameters, or with the SetRsaParameters
        /// override if one is loaded.
        /// </summary>
        public void WriteEncryptedPreMaster(byte[] preMaster, PacketBuffer packet)
        {
            IInterfaceInfo certificate = LocalCertificate;
            byte[] array = null;
            bool flag = ((ByteSource)certificate).qA() == 1;
            if (flag)
            {
                array = CryptoBridge.EncryptData(GetPublicRsaParameters((ByteSource)certificate), preMaster, false);
                int num = array.Length;
                bool flag2 = IsTls10OrLater();
                // The yv call with the ciphertext length happens only for TLS 1.0 and later, so
                // SSL3 output carries the ciphertext alone.
                if (flag2)
                {
                    packet.yv(num);
                }
                // Because num equals array.Length, the offset is always 0 and the whole ciphertext
                // is passed.
                packet.S(array, array.Length - num, num);
            }
            else
            {
                throw new PgpException(278, "Public Key Encryption only supported with RSA certificates");
            }
        }

        /// <summary>
        /// Requires an RSA PeerCertificate and calls DecryptData on the input. When HasUsableRsaKey
        /// holds, the shared ephemeral key is used instead of the certificate's private key. One
        /// leading zero byte is stripped from the result.
        /// </summary>
        public byte[] EncryptForPeer(byte[] data)
        {
            ConnectionBase peer = PeerCertificate;
            bool flag = ((ByteSource)peer).qA() == 1;
            object result;
            if (flag)
            {
                RSAParameters rsa = HasUsableRsaKey() ? TlsSessionState.GetEphemeralRsaParameters() : GetPrivateRsaParameters((ByteSource)peer);
                result = TlsSessionState.StripLeadingZero(CryptoBridge.DecryptData(rsa, data, false));
            }
            else
            {
                throw new PgpException(278, "Public Key Encryption only supported with RSA certificates");
            }
            return result as byte[];
        }

        public bool VerifySignature(byte[] signature, byte[] data, string hashName)
        {
            bool result = VerifyCertificateSignature(LocalCertificate, signature, data, hashName);
            return result;
        }

        /// <summary>
        /// The qA() value picks the path: 1 means RSA, using PSS only for a TLS 1.3 family PSS
        /// ServerSuiteId, and 3 means EC. Anything else goes to DSA, which throws unless qA() is 2.
        /// </summary>
        public bool VerifyCertificateSignature(ByteSource certificate, byte[] signature, byte[] data, string hashName)
        {
            bool flag = certificate.qA() == 1;
            bool result;
            if (flag)
            {
                result = CryptoBridge.VerifySignatureOptions(GetPublicRsaParameters(certificate), data, signature, hashName, IsRsaPssScheme(ServerSuiteId), hashName, -1);
            }
            else
            {
                bool flag2 = certificate.qA() == 3;
                if (flag2)
                {
                    result = CryptoBridge.VerifySignatureCore(GetEcKeyData(certificate), data, signature, hashName);
                }
                else
                {
                    result = CryptoBridge.VerifySignatureCore(GetPublicDsaParameters(certificate), data, signature, hashName);
                }
            }
            return result;
        }

        /// <summary>
        /// Signs with PeerCertificate's private key. For RSA and EC the hash name follows
        /// HashAlgorithmIndex, unless a TLS 1.3 family version replaces it with the name for
        /// ClientSuiteId. RSA PSS is chosen from ClientSuiteId too.
        /// </summary>
        public byte[] SignHandshakeHash(byte[] hash)
        {
            IInterfaceInfo certificate = PeerCertificate;
            bool flag = ((ByteSource)certificate).qA() == 1;
            object result;
            if (flag)
            {
                object obj = "MD5SHA1";
                bool flag2 = HashAlgorithmIndex == 1;
                if (flag2)
                {
                    obj = "SHA256";
                }
                flag2 = (HashAlgorithmIndex == 2);
                if (flag2)
                {
                    obj = "SHA384";
                }
                RSAParameters rsaParameters = GetPrivateRsaParameters((ByteSource)certificate);
                flag2 = this.IsTls13OrDtls();
                if (flag2)
                {
                    obj = TlsConstants.GetHashAlgorithmName(ClientSuiteId);
                }
                byte[] bytes = CryptoBridge.SignWithOptions(rsaParameters, hash, obj as string, IsRsaPssScheme(ClientSuiteId));
                result = bytes;
            }
            else
            {
                bool flag3 = ((ByteSource)certificate).qA() == 3;
                if (flag3)
                {
                    object obj2 = "MD5SHA1";
                    bool flag4 = HashAlgorithmIndex == 1;
                    if (flag4)
                    {
                        obj2 = "SHA256";
                    }
                    flag4 = (HashAlgorithmIndex == 2);
                    if (flag4)
                    {
                        obj2 = "SHA384";
                    }
                    flag4 = this.IsTls13OrDtls();
                    if (flag4)
                    {
                        obj2 = TlsConstants.GetHashAlgorithmName(ClientSuiteId);
                    }
                    result = CryptoBridge.SignWithOptionsExtended(GetEcKeyData((ByteSource)certificate), hash, (string)obj2, false, null, 0, true);
                }
                else
                {
                    // The DSA path always uses SHA1, whatever the index or version. The first 20
                    // bytes become the first value and the rest the second; a 40-byte result gives
                    // two 20-byte halves. Both are written under tag 2, the ASN.1 INTEGER tag,
                    // inside one sequence.
                    object obj3 = CryptoBridge.SignWithHashName(GetPrivateDsaParameters((ByteSource)certificate), hash, "SHA1");
                    object obj4 = new byte[20];
                    object obj5 = new byte[((byte[])obj3).Length - ((byte[])obj4).Length];
                    ArrayCopier.F((byte[])obj3, 0, (byte[])obj4, 0, ((byte[])obj4).Length);
                    ArrayCopier.F((byte[])obj3, ((byte[])obj4).Length, (byte[])obj5, 0, ((byte[])obj5).Length);
                    object obj6 = new BerCodec();
                    ((BerCodec)obj6).BeginSequence();
                    ((BerCodec)obj6).WriteContent((byte[])obj4, 2);
                    ((BerCodec)obj6).WriteContent((byte[])obj5, 2);
                    result = ((BerCodec)obj6).GetEncodedBytes();
                }
            }
            return (byte[])result;
        }

        /// <summary>
        /// Removes at most one zero byte: {0, 0x81} becomes {0x81}, while {0, 0, 5} becomes {0, 5}.
        /// An empty array throws on value[0].
        /// </summary>
        public static byte[] StripLeadingZero(byte[] value)
        {
            bool flag = value[0] == 0;
            object obj;
            if (flag)
            {
                byte[] array = new byte[value.Length - 1];
                ArrayCopier.F(value, 1, array, 0, array.Length);
                obj = array;
            }
            else
            {
                obj = value;
            }
            return obj as byte[];
        }

        /// <summary>
        /// A null certificate throws. Modulus and D are always filled. The exponent and CRT fields
        /// are filled only when the key object also implements ITransformFactory and stay null
        /// otherwise.
        /// </summary>
        private RSAParameters GetPrivateRsaParameters(ByteSource certificate)
        {
            bool flag = certificate == null;
            if (flag)
            {
                throw new PgpException(278, "Have no Certificate to get private keys from");
            }
            RSAParameters result = default(RSAParameters);
            IEncryptorSource privateKey = (IEncryptorSource)certificate.JW();
            result.Modulus = ToUnsignedBytes(privateKey.J());
            result.D = ToUnsignedBytes(privateKey.A());
            bool flag2 = privateKey is ITransformFactory;
            if (flag2)
            {
                ITransformFactory fullKey = (ITransformFactory)privateKey;
                result.Exponent = ToUnsignedBytes(fullKey.h());
                result.P = ToUnsignedBytes(fullKey.n());
                result.Q = ToUnsignedBytes(fullKey.M());
                result.DP = ToUnsignedBytes(fullKey.B());
                result.DQ = ToUnsignedBytes(fullKey.q());
                result.InverseQ = ToUnsignedBytes(fullKey.w());
            }
            return result;
        }

        /// <summary>
        /// A null or non-RSA certificate throws. A loaded override wins over the certificate. If
        /// Jt() returns null, the result has null Modulus and Exponent instead of throwing.
        /// </summary>
        private RSAParameters GetPublicRsaParameters(ByteSource certificate)
        {
            bool flag = certificate != null && certificate.qA() == 1;
            RSAParameters result;
            if (flag)
            {
                bool isLoaded = this.rsaKeyHolder.IsLoaded;
                if (isLoaded)
                {
                    result = this.rsaKeyHolder.RsaParameters;
                }
                else
                {
                    IKeyProvider publicKey = (IDecryptorFactory)certificate.Jt();
                    RSAParameters result2 = default(RSAParameters);
                    bool flag2 = publicKey != null;
                    if (flag2)
                    {
                        result2.Modulus = ToUnsignedBytes(((IDecryptorFactory)publicKey).J());
                        result2.Exponent = ToUnsignedBytes(((IDecryptorFactory)publicKey).y());
                    }
                    result = result2;
                }
            }
            else
            {
                throw new PgpException(278, "No RSA Public Key Available");
            }
            return result;
        }

        /// <summary>
        /// A null certificate throws. A null key leaves every field null, and P, G and Q are filled
        /// only when GetParams returns an IFetcher.
        /// </summary>
        private DSAParameters GetPrivateDsaParameters(ByteSource certificate)
        {
            bool flag = certificate == null;
            if (flag)
            {
                throw new PgpException(278, "Have no Certificate to get private keys from");
            }
            IProvider provider = (IFactory)certificate.JW();
            DSAParameters result = default(DSAParameters);
            object obj = null;
            bool flag2 = provider != null;
            if (flag2)
            {
                result.X = ToUnsignedBytes(((IFactory)provider).GetX());
                obj = provider.GetParams();
            }
            bool flag3 = obj is IFetcher;
            if (flag3)
            {
                result.P = ToUnsignedBytes(((IFetcher)obj).GetP());
                result.G = ToUnsignedBytes(((IFetcher)obj).GetG());
                result.Q = ToUnsignedBytes(((IFetcher)obj).GetQ());
            }
            return result;
        }

        private DSAParameters GetPublicDsaParameters(ByteSource certificate)
        {
            // Only qA() value 2 is accepted here. A null Jt() result also throws below, because
            // the is-test is false for null.
            bool flag = certificate == null || certificate.qA() != 2;
            DSAParameters result;
            if (flag)
            {
                throw new PgpException(278, "No DSA Public Key Available");
            }
            IProvider provider = (IResponseFactory)certificate.Jt();
            bool flag1 = provider is IResponseFactory;
            if (!flag1)
            {
                throw new PgpException(278, "No DSA Public Key Available");
            }
            DSAParameters result2 = default(DSAParameters);
            object obj = null;
            bool flag2 = provider is IResponseFactory;
            if (flag2)
            {
                result2.Y = ToUnsignedBytes(((IResponseFactory)provider).GetY());
                obj = ((IResponseFactory)provider).GetParams();
            }
            bool flag3 = obj is IFetcher;
            if (flag3)
            {
                result2.P = ToUnsignedBytes(((IFetcher)obj).GetP());
                result2.G = ToUnsignedBytes(((IFetcher)obj).GetG());
                result2.Q = ToUnsignedBytes(((IFetcher)obj).GetQ());
            }
            result = result2;
            return result;
        }

        private CertificateInfo2 GetEcKeyData(ByteSource certificate)
        {
            object obj = (CertificateInfo2)CertificateHelper.GetEcKeyParameters(certificate);
            return obj as CertificateInfo2;
        }

        /// <summary>
        /// Null stays null. Otherwise a BigNumber2 is rebuilt with sign argument 1 from value.q(),
        /// and one leading zero byte is stripped from its q() output.
        /// </summary>
        private byte[] ToUnsignedBytes(BigNumber2 value)
        {
            bool flag = value == null;
            object result;
            if (flag)
            {
                result = null;
            }
            else
            {
                result = StripLeadingZero(new BigNumber2(1, value.q()).q());
            }
            return result as byte[];
        }

        private bool IsRsaPssScheme(int scheme)
        {
            // The three accepted scheme values are 0x0804 to 0x0806. Outside the TLS 1.3 family
            // this is always false, so older versions never request PSS.
            bool result = IsTls13OrDtls() && (scheme == 2052 || scheme == 2053 || scheme == 2054);
            return result;
        }

        /// <summary>
        /// Defaults to client mode with hash index 0 and no RSA override. All key, random and
        /// secret arrays stay null until set.
        /// </summary>
        public TlsSessionState()
        {
            rsaKeyHolder = new IcmpPinger.RsaKeyHolder();
            IsClient = true;
            Resumed = false;
            LocalCertificate = null;
            HashAlgorithmIndex = 0;
            bool isLoaded = false;
            rsaKeyHolder.IsLoaded = isLoaded;
            ServerState = new HashContext();
            ClientState = new HashContext();
        }
    }
}
