/*
 * Holds the negotiated state of one secure-channel handshake and performs the key operations that
 * depend on it. ProtocolVersion, IsClient and HashIndex steer nearly every method: version checks
 * pick labels and length prefixes, and HashIndex picks the digest for Finished hashes, signatures
 * and the derivation in ApplyBlockCipher. Key material flows out to the two SocketSession2
 * objects, ServerSecurity and ClientSecurity, and IsClient decides which one receives which
 * argument. RSA and DSA parameters are pulled from Certificate and PeerCertificate on demand. A
 * process-wide 512-bit RSA key is created lazily for when IsRsaKeyOversized holds, and HashIndex
 * stays 0 until SelectHashAlgorithm or CopyFrom sets it.
 */
using System;
using System.Security.Cryptography;
using MelmeTro;
using MelmeTro.ApiOps;

namespace Asn1Codec
{
  internal sealed class TlsSecurityContext
  {
    /// <summary>
    /// Exact match only, while IsTls11OrLater and IsTls12OrLater are open-ended thresholds: at 770,
    /// IsTls11OrLater and IsTls12OrLater are true but IsTls10 and IsTls13 are false.
    /// </summary>
    public bool IsTls10()
    {
      return this.ProtocolVersion == 768;
    }

    public bool IsTls11OrLater()
    {
      return this.ProtocolVersion >= 769;
    }

    public bool IsTls12OrLater()
    {
      return this.ProtocolVersion >= 770;
    }

    /// <summary>
    /// 771 also satisfies IsTls12OrLater, so callers testing both must check this one first.
    /// </summary>
    public bool IsTls13()
    {
      return this.ProtocolVersion == 771;
    }

    public bool IsDatagramTransport()
    {
      return TlsSecurityContext.IsDatagramVersion(this.ProtocolVersion);
    }

    /// <summary>
    /// Passing true picks the ClientSecurity transport. Because of the as cast, the result is null
    /// when that transport is not a TlsCipherSuite.
    /// </summary>
    public TlsCipherSuite SelectConnectionState(bool f)
    {
      return (f ? this.ClientSecurity.Transport : this.ServerSecurity.Transport) as TlsCipherSuite;
    }

    public bool IsClientStateActive()
    {
      return this.ClientSecurity.IsBuffered();
    }

    public bool IsServerStateActive()
    {
      return this.ServerSecurity.IsBuffered();
    }

    /// <summary>
    /// Once set, these parameters replace the key read from any certificate in
    /// GetPublicRsaParameters, for the lifetime of this instance or any copy made by CopyFrom.
    /// </summary>
    public void SetRsaParameters(RSAParameters f)
    {
      this.customRsaParameters = f;
      this.hasCustomRsaParameters = true;
    }

    /// <summary>
    /// Precedence: a BlockCipher exchange wins, then the fixed 512 when IsRsaKeyOversized.
    /// Otherwise U() of the modulus is used, taken from the peer's public key when acting as client
    /// or from our own private key when acting as server.
    /// </summary>
    public int GetRsaKeyBytes()
    {
      int num;
      if (this.BlockCipher != null)
      {
        num = this.BlockCipher.GetModulusBits();
      }
      else if (this.IsRsaKeyOversized())
      {
        num = 512;
      }
      else
      {
        try
        {
          // Any exception here, such as a missing certificate, is swallowed and the method returns
          // 0 instead.
          RSAParameters rsaparameters = (this.IsClient ? this.GetPublicRsaParameters(this.PeerCertificate) : this.GetPrivateRsaParameters(this.Certificate));
          num = new BigNumber(1, rsaparameters.Modulus).U();
          return num;
        }
        catch (Exception)
        {
        }
        num = 0;
      }
      return num;
    }

    /// <summary>
    /// Sends both arrays to the connection state of this side's own role; SetSecondaryKeys does the
    /// same for the peer's role.
    /// </summary>
    public void SetPrimaryKeys(byte[] first, byte[] second)
    {
      if (this.IsClient)
      {
        this.ClientSecurity.SendKeyedBytes(first, second);
        return;
      }
      this.ServerSecurity.SendKeyedBytes(first, second);
    }

    public void SetSecondaryKeys(byte[] first, byte[] second)
    {
      if (this.IsClient)
      {
        this.ServerSecurity.SendKeyedBytes(first, second);
        return;
      }
      this.ClientSecurity.SendKeyedBytes(first, second);
    }

    /// <summary>
    /// ServerSecurity is always fed first. As client, each state gets its own-named key; otherwise
    /// the arguments are crossed, so ServerSecurity receives clientKey.
    /// </summary>
    public void SetMacKeys(byte[] clientKey, byte[] serverKey)
    {
      if (this.IsClient)
      {
        this.ServerSecurity.SendBytes(serverKey);
        this.ClientSecurity.SendBytes(clientKey);
        return;
      }
      this.ServerSecurity.SendBytes(clientKey);
      this.ClientSecurity.SendBytes(serverKey);
    }

    /// <summary>
    /// Same crossing rule as SetMacKeys, applied to the IVs through SendFrame.
    /// </summary>
    public void SetIvs(byte[] clientIv, byte[] serverIv)
    {
      if (this.IsClient)
      {
        this.ServerSecurity.SendFrame(serverIv);
        this.ClientSecurity.SendFrame(clientIv);
        return;
      }
      this.ServerSecurity.SendFrame(clientIv);
      this.ClientSecurity.SendFrame(serverIv);
    }

    /// <summary>
    /// True only for 772 and 32530 through 32533. For example, 32531 gives true and 771 gives
    /// false. Note that 772 also passes IsTls12OrLater.
    /// </summary>
    public static bool IsDatagramVersion(short version)
    {
      switch (version)
      {
        case 772: break;
        case 32530: break;
        default:
          if (version != 32531 && version != 32532 && version != 32533)
          {
            return false;
          }
          break;
      }
      return true;
    }

    /// <summary>
    /// Index 0, 1 and 2 are the only values ComputeFinishedHash accepts; any other value makes
    /// later hashing throw code 276.
    /// </summary>
    public void SelectHashAlgorithm()
    {
      this.HashIndex = this.ServerSecurity.Transport.GetVersionDependentSize(this.ProtocolVersion);
    }

    /// <summary>
    /// HashIndex 0 uses the combined MD5SHA1 digest, 1 uses SHA256 and 2 uses SHA384.
    /// </summary>
    public byte[] ComputeFinishedHash(byte[] data)
    {
      byte[] result;
      switch (this.HashIndex)
      {
        case 0:
          result = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(CryptoHelper3.CreateHashAlgorithmFromFactory("MD5SHA1"), data, 426, 416);
          break;
        case 1:
          result = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(CryptoHelper3.CreateHashAlgorithm("SHA256"), data, 98, 104);
          break;
        case 2:
          result = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(CryptoHelper3.CreateHashAlgorithm("SHA384"), data, 135, 141);
          break;
        default:
          throw new MimeCodecException(276, "Unsupported TLS version.");
      }
      return result;
    }

    /// <summary>
    /// Builds the signed content as 64 bytes of value 32, then a role label, a zero separator byte
    /// and the Finished hash of data, then hashes the result.
    /// </summary>
    public byte[] ComputeVerifyData(byte[] data, bool local)
    {
      byte[] array = this.ComputeFinishedHash(data);
      ByteBuffer6 buffer = new ByteBuffer6();
      for (int num = 0; num < 64; num++)
      {
        buffer.AppendByte(32);
      }
      // The label names the side that produced the signature. A client signing locally uses the
      // client label, and a client checking the peer uses the server label; the server mirrors
      // this.
      if (this.IsClient)
      {
        if (local)
        {
          buffer.AppendBytes(TlsConstants2.ClientCertificateVerifyLabel);
        }
        else
        {
          buffer.AppendBytes(TlsConstants2.ServerCertificateVerifyLabel);
        }
      }
      else if (local)
      {
        buffer.AppendBytes(TlsConstants2.ServerCertificateVerifyLabel);
      }
      else
      {
        buffer.AppendBytes(TlsConstants2.ClientCertificateVerifyLabel);
      }
      buffer.AppendByte(0);
      buffer.AppendBytes(array);
      // The hash id is chosen by locality rather than role: local signatures use ClientHashId, and
      // remote ones use ServerHashId.
      object obj = TlsConstants2.GetSignatureHashName(local ? this.ClientHashId : this.ServerHashId);
      return (ReplaySocket.ComputeKeyedHash<HashAlgorithm>(CryptoHelper3.CreateHashAlgorithm((string)obj), buffer.ToArray(), 519, 525));
    }

    /// <summary>
    /// At version 768 the sender labels are used, otherwise the finished labels. When sending, the
    /// label matches our own role; when receiving, it matches the peer's. For example, a client
    /// receiving at 770 gets ServerFinishedLabel.
    /// </summary>
    public byte[] GetFinishedLabel(bool sending)
    {
      byte[] result;
      if (sending)
      {
        if (this.IsTls10())
        {
          result = (this.IsClient ? TlsConstants2.ClientSenderLabel : TlsConstants2.ServerSenderLabel);
        }
        else
        {
          result = (this.IsClient ? TlsConstants2.ClientFinishedLabel : TlsConstants2.ServerFinishedLabel);
        }
      }
      else if (this.IsTls10())
      {
        result = (this.IsClient ? TlsConstants2.ServerSenderLabel : TlsConstants2.ClientSenderLabel);
      }
      else
      {
        result = (this.IsClient ? TlsConstants2.ServerFinishedLabel : TlsConstants2.ClientFinishedLabel);
      }
      return result;
    }

    /// <summary>
    /// Client random comes first, then server random; the order passed to CacheEntry2 must stay
    /// fixed.
    /// </summary>
    public CacheEntry2 CreateKeyMaterial()
    {
      return new CacheEntry2(this.ClientRandom, this.ServerRandom);
    }

    /// <summary>
    /// Copies only session-level values. Keys, hash ids, IsClient, BlockCipher and the two
    /// SocketSession2 objects stay as they were, and the arrays and certificates are shared by
    /// reference.
    /// </summary>
    public void CopyFrom(TlsSecurityContext other)
    {
      this.MasterSecret = other.MasterSecret;
      this.RecordVersion = other.RecordVersion;
      this.IsCertificateRequested = other.IsCertificateRequested;
      this.ServerRandom = other.ServerRandom;
      this.customRsaParameters = other.customRsaParameters;
      this.hasCustomRsaParameters = other.hasCustomRsaParameters;
      this.Certificate = other.Certificate;
      this.PeerCertificate = other.PeerCertificate;
      this.ProtocolVersion = other.ProtocolVersion;
      this.PreMasterSecret = other.PreMasterSecret;
      this.ClientRandom = other.ClientRandom;
      this.HashIndex = other.HashIndex;
    }

    /// <summary>
    /// Only matters when the server transport is export grade. In that case a missing certificate
    /// or a CryptographicException counts as oversized, and otherwise the check is whether U() of
    /// the private modulus exceeds 512.
    /// </summary>
    public bool IsRsaKeyOversized()
    {
      if (this.ServerSecurity.Transport.IsExportGrade())
      {
        if (this.Certificate != null)
        {
          try
          {
            RSAParameters rsaparameters = this.GetPrivateRsaParameters(this.Certificate);
            return (new BigNumber(1, rsaparameters.Modulus).U() > 512);
          }
          catch (CryptographicException)
          {
            return true;
          }
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Checks the ready flag both before and inside the lock, so concurrent first callers generate
    /// only one 512-bit key, which every instance then shares.
    /// </summary>
    public static RSAParameters GetDefaultRsaParameters()
    {
      if (!TlsSecurityContext.defaultRsaParametersReady)
      {
        object lockObject;
        // The lock is released in the finally block, so a failure during key generation does not
        // leave syncLock held.
        ItemForwarder.EnterLock<object>(lockObject = TlsSecurityContext.syncLock, 'Ó', 187);
        try
        {
          if (!TlsSecurityContext.defaultRsaParametersReady)
          {
            RSA rsa = (RSA)CryptoHelper3.CreateAsymmetricAlgorithm("RSA");
            CryptoHelper3.SetAsymmetricKeySize(rsa, 512);
            TlsSecurityContext.defaultRsaParameters = StreamSink.ExportRsaParameters<RSA>(rsa, true, 'G', 'w');
            TlsSecurityContext.defaultRsaParametersReady = true;
          }
        }
        finally
        {
          Delete.ExitMonitor<object>(lockObject, 18, 26);
        }
      }
      return TlsSecurityContext.defaultRsaParameters;
    }

    /// <summary>
    /// The label is prepended to the seed only when non-empty. An empty label passes the seed array
    /// through unchanged.
    /// </summary>
    public byte[] CipherRecord(byte[] secret, byte[] label, byte[] seed, int length)
    {
      byte[] array = seed;
      if (label.Length > 0)
      {
        array = TlsConstants2.ConcatTwo(label, seed);
      }
      return this.ApplyBlockCipher(secret, array, length);
    }

    /// <summary>
    /// IsTls10 overrides HashIndex. After that, index 1 and 2 each use their own derivation, and
    /// every other index, including the default 0, falls through to DeriveXorSplit.
    /// </summary>
    public byte[] ApplyBlockCipher(byte[] secret, byte[] seed, int length)
    {
      byte[] result;
      if (this.IsTls10())
      {
        result = KeyDerivation2.DeriveLegacyPbkdf1(secret, seed, length);
      }
      else if (this.HashIndex == 1)
      {
        result = KeyDerivation2.DeriveWithKeyedHash(secret, seed, length);
      }
      else if (this.HashIndex == 2)
      {
        result = KeyDerivation2.DeriveWithHmac(secret, seed, length);
      }
      else
      {
        result = KeyDerivation2.DeriveXorSplit(secret, seed, length);
      }
      return result;
    }

    /// <summary>
    /// Encrypts preMaster with the peer's public RSA parameters and writes it to output. Any
    /// certificate whose fh() is not 1 throws code 278.
    /// </summary>
    public void WriteEncryptedPreMaster(byte[] preMaster, PacketBuffer output)
    {
      object obj = this.PeerCertificate;
      if ((obj as Certificate).fh() == 1)
      {
        RSAParameters rsaparameters = this.GetPublicRsaParameters(obj as Certificate);
        byte[] array = CryptoHelper3.EncryptAsymmetric(rsaparameters, preMaster, false);
        // Since length equals the array length, the offset passed to WriteBytesRange is always 0
        // and the whole ciphertext is written. For a 256-byte ciphertext at 769 or above, a 2-byte
        // 256 is written first; at 768 only the bytes are written.
        int length = array.Length;
        if (this.IsTls11OrLater())
        {
          output.WriteInt16(length);
        }
        output.WriteBytesRange(array, array.Length - length, length);
        return;
      }
      throw new MimeCodecException(278, "Public Key Encryption only supported with RSA certificates");
    }

    /// <summary>
    /// Despite its name, this decrypts data with our own private key. It falls back to the shared
    /// default key when IsRsaKeyOversized, then removes one leading zero byte from the plaintext.
    /// </summary>
    public byte[] EncryptPreMasterSecret(byte[] data)
    {
      CertificateBase certificate = this.Certificate;
      if (((Certificate)certificate).fh() == 1)
      {
        RSAParameters rsaparameters = (this.IsRsaKeyOversized() ? TlsSecurityContext.GetDefaultRsaParameters() : this.GetPrivateRsaParameters((Certificate)certificate));
        return TlsSecurityContext.StripLeadingZero(CryptoHelper3.DecryptAsymmetric(rsaparameters, data, false));
      }
      throw new MimeCodecException(278, "Public Key Encryption only supported with RSA certificates");
    }

    public bool VerifyPeerSignature(byte[] data, byte[] signature, string hashName)
    {
      return this.VerifyCertificateSignature(this.PeerCertificate, data, signature, hashName);
    }

    /// <summary>
    /// An fh() of 1 selects RSA verification. Every other value goes to the DSA path, which itself
    /// throws code 278 unless fh() is 2.
    /// </summary>
    public bool VerifyCertificateSignature(Certificate certificate, byte[] data, byte[] signature, string hashName)
    {
      bool result;
      if (certificate.fh() == 1)
      {
        result = CryptoHelper3.VerifyHash(this.GetPublicRsaParameters(certificate), signature, data, hashName);
      }
      else
      {
        result = CryptoHelper3.VerifyHash(this.GetPublicDsaParameters(certificate), signature, data, hashName);
      }
      return result;
    }

    /// <summary>
    /// The RSA path signs hash with our private key, and the hash name follows HashIndex unless
    /// datagram transport replaces it with ClientHashId. The DSA path always uses SHA1.
    /// </summary>
    public byte[] ComputeCertificateVerify(byte[] hash)
    {
      CertificateBase certificate = this.Certificate;
      if (((Certificate)certificate).fh() == 1)
      {
        string text = "MD5SHA1";
        if (this.HashIndex == 1)
        {
          text = "SHA256";
        }
        if (this.HashIndex == 2)
        {
          text = "SHA384";
        }
        RSAParameters rsaparameters = this.GetPrivateRsaParameters((Certificate)certificate);
        int num = rsaparameters.Modulus.Length;
        if (this.IsDatagramTransport())
        {
          text = TlsConstants2.GetSignatureHashName(this.ClientHashId);
        }
        byte[] array = CryptoHelper3.SignHash(rsaparameters, hash, text);
        // On datagram transport the signature is made to match the modulus length: equal is
        // returned as is, and one byte short gets a leading zero added. Longer signatures and all
        // non-datagram ones only lose a single leading zero.
        if (this.IsDatagramTransport())
        {
          if (((byte[])array).Length == num)
          {
            return array as byte[];
          }
          if ((array as byte[]).Length < num)
          {
            return CryptoHelper3.AddLeadingZero((byte[])array);
          }
        }
        return TlsSecurityContext.StripLeadingZero(array as byte[]);
      }
      // The raw DSA signature is split into its first 20 bytes and the remainder. For a 40-byte
      // signature that is 20 and 20, and the two parts are written as a BER sequence of two sized
      // values.
      byte[] array2 = CryptoHelper3.SignHash(this.GetPrivateDsaParameters((Certificate)certificate), hash, "SHA1");
      byte[] array3 = new byte[20];
      byte[] array4 = new byte[((byte[])array2).Length - ((byte[])array3).Length];
      Clock.c(array2 as byte[], 0, array3 as byte[], 0, (array3 as byte[]).Length);
      Clock.c((byte[])array2, (array3 as byte[]).Length, array4, 0, (array4 as byte[]).Length);
      BerStream writer = new BerStream();
      writer.BeginSequence();
      writer.WriteSizedBytes(array3, 2);
      writer.WriteSizedBytes(array4 as byte[], 2);
      return writer.ReadValueBytes();
    }

    /// <summary>
    /// Removes at most one leading zero byte. When the first byte is nonzero, the same array
    /// instance is returned. An empty array throws IndexOutOfRangeException at value[0].
    /// </summary>
    public static byte[] StripLeadingZero(byte[] value)
    {
      byte[] result;
      if (value[0] == 0)
      {
        byte[] array = new byte[value.Length - 1];
        Clock.c(value, 1, array, 0, array.Length);
        result = array;
      }
      else
      {
        result = value;
      }
      return result;
    }

    /// <summary>
    /// Modulus and D are always filled. Exponent and the CRT values are set only when the key is an
    /// RsaCrtKey, and stay null otherwise.
    /// </summary>
    private RSAParameters GetPrivateRsaParameters(Certificate certificate)
    {
      if (certificate == null)
      {
        throw new MimeCodecException(278, "Have no Certificate to get private keys from");
      }
      RSAParameters result = default(RSAParameters);
      KeyParameterBase privateKey = (RsaPrivateKey2)certificate.QJ();
      result.Modulus = this.ToUnsignedBytes(((RsaPrivateKey2)privateKey).uD());
      result.D = this.ToUnsignedBytes(((RsaPrivateKey2)privateKey).uV());
      if ((RsaPrivateKey2)privateKey is RsaCrtKey)
      {
        RsaCrtKey crtKey = (RsaCrtKey)(RsaPrivateKey2)privateKey;
        result.Exponent = this.ToUnsignedBytes(crtKey.ub());
        result.P = this.ToUnsignedBytes(crtKey.uk());
        result.Q = this.ToUnsignedBytes(crtKey.us());
        result.DP = this.ToUnsignedBytes(crtKey.uE());
        result.DQ = this.ToUnsignedBytes(crtKey.ut());
        result.InverseQ = this.ToUnsignedBytes(crtKey.uH());
      }
      return result;
    }

    /// <summary>
    /// Requires a non-null certificate whose fh() is 1, even when custom parameters are set, which
    /// are then returned instead of the certificate's key.
    /// </summary>
    private RSAParameters GetPublicRsaParameters(Certificate certificate)
    {
      if (certificate != null && certificate.fh() == 1)
      {
        if (this.hasCustomRsaParameters)
        {
          return this.customRsaParameters;
        }
        PublicKeyBase publicKey = (RsaPublicKey2)certificate.Qv();
        RSAParameters result = default(RSAParameters);
        if ((RsaPublicKey2)publicKey as RsaPublicKey2 != null)
        {
          result.Modulus = this.ToUnsignedBytes(((RsaPublicKey2)publicKey).uD());
          result.Exponent = this.ToUnsignedBytes(((RsaPublicKey2)publicKey).uf());
        }
        return result;
      }
      throw new MimeCodecException(278, "No RSA Public Key Available");
    }

    /// <summary>
    /// Fills X from the private key and P, G and Q from its domain. Y is never set here, and each
    /// part stays empty when its source is null.
    /// </summary>
    private DSAParameters GetPrivateDsaParameters(Certificate certificate)
    {
      if (certificate == null)
      {
        throw new MimeCodecException(278, "Have no Certificate to get private keys from");
      }
      DsaKeyBase3 dsaKey = (DsaPrivateKey2)certificate.QJ();
      DSAParameters result = default(DSAParameters);
      DsaDomainParameters domain = null;
      if ((DsaPrivateKey2)dsaKey != null)
      {
        result.X = this.ToUnsignedBytes(((DsaPrivateKey2)dsaKey).yj());
        domain = ((DsaPrivateKey2)dsaKey).yA();
      }
      if (domain != null)
      {
        result.P = this.ToUnsignedBytes(domain.uZ());
        result.G = this.ToUnsignedBytes(domain.yn());
        result.Q = this.ToUnsignedBytes(domain.yG());
      }
      return result;
    }

    /// <summary>
    /// Accepts only certificates whose fh() is 2. Anything else, including null, throws code 278.
    /// </summary>
    private DSAParameters GetPublicDsaParameters(Certificate certificate)
    {
      if (certificate != null && certificate.fh() == 2)
      {
        DsaKeyBase3 dsaKey = (DsaPublicKey)certificate.Qv();
        if ((DsaPublicKey)dsaKey as DsaPublicKey != null)
        {
          DSAParameters result = default(DSAParameters);
          DsaDomainParameters domain = null;
          if ((DsaPublicKey)dsaKey as DsaPublicKey != null)
          {
            result.Y = this.ToUnsignedBytes(((DsaPublicKey)dsaKey).yu());
            domain = ((DsaPublicKey)dsaKey).yA();
          }
          if (domain != null)
          {
            result.P = this.ToUnsignedBytes(domain.uZ());
            result.G = this.ToUnsignedBytes(domain.yn());
            result.Q = this.ToUnsignedBytes(domain.yG());
          }
          return result;
        }
      }
      throw new MimeCodecException(278, "No DSA Public Key Available");
    }

    /// <summary>
    /// Null passes through as null. Otherwise the value is rewrapped as a BigNumber with first
    /// argument 1 and one leading zero byte is stripped from the result.
    /// </summary>
    private byte[] ToUnsignedBytes(BigNumber number)
    {
      if (number == null)
      {
        return null;
      }
      return TlsSecurityContext.StripLeadingZero(new BigNumber(1, number.v()).v());
    }

    /// <summary>
    /// Defaults to the client role, which decides key routing, labels and which certificate
    /// GetRsaKeyBytes reads.
    /// </summary>
    public bool IsClient = true;

    public bool IsCertificateRequested;

    /// <summary>
    /// Compared against fixed values by the Is… version checks and IsDatagramVersion.
    /// </summary>
    public short ProtocolVersion;

    public short RecordVersion;

    public byte[] ClientRandom;

    public byte[] ServerRandom;

    public byte[] MasterSecret;

    public byte[] PreMasterSecret;

    public Certificate Certificate = null;

    public Certificate PeerCertificate = null;

    private RSAParameters customRsaParameters;

    /// <summary>
    /// When non-null, GetRsaKeyBytes takes its value from this exchange instead of any certificate.
    /// </summary>
    public DiffieHellmanExchange BlockCipher;

    public byte[] ClientWriteMacKey;

    public byte[] ServerWriteMacKey;

    public byte[] ClientWriteKey;

    public byte[] ServerWriteKey;

    public byte[] ClientWriteIv;

    public byte[] ServerWriteIv;

    /// <summary>
    /// Selects the digest and derivation. 0 is the default, and only 0, 1 and 2 are handled by
    /// ComputeFinishedHash.
    /// </summary>
    public int HashIndex = 0;

    public int ServerHashId;

    public byte[] FinishedHash;

    public int ClientHashId;

    public bool IsSessionResumed;

    public int RecordSequence;

    private bool hasCustomRsaParameters = false;

    /// <summary>
    /// Each instance gets its own pair of connection states, and CopyFrom never replaces them.
    /// </summary>
    public SocketSession2 ServerSecurity = new SocketSession2();

    public SocketSession2 ClientSecurity = new SocketSession2();

    /// <summary>
    /// Guards the one-time creation of the shared default RSA parameters below.
    /// </summary>
    private static readonly object syncLock = new object();

    private static bool defaultRsaParametersReady = false;

    private static RSAParameters defaultRsaParameters;
  }
}
