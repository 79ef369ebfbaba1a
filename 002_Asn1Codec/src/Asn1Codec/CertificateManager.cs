using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.Win32;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{

  /// <summary>
  /// Manages certificates, certificate stores and key containers.
  /// </summary>
  internal sealed class CertificateManager : SessionBase
  {
    #region Fields

    private const string CertStoreRoot = @"Software\Microsoft\SystemCertificates";
    public const int BufferSize = 1024;

    private CertificateHolder certificate;
    private EntryList extensions;
    private int keyType;
    private int publicExponent;
    private int storeType;
    private int validityOffset;
    private string subjectName;
    private string password;
    private string storeName;
    private string cryptoProvider;
    private byte[] storeData;
    private string[] certificateOutputFormats;
    private string[] exportFormats;
    public bool isPassive;
    private MatchDirective.MatchState state;

    private static Hashtable storeCache = new Hashtable();

    private event WinSSL.StoreEnumCallbackDelegate storeEnumCallback;

    #endregion
    #region Constructors

    internal CertificateManager(object logger, object dispatcher)
      : this(logger, dispatcher, false)
    {
    }

    internal CertificateManager(object logger, object dispatcher, bool passive)
      : base(dispatcher)
    {
      state = new MatchDirective.MatchState();
      certificate = new CertificateHolder();
      extensions = new EntryList();

      state.indent = BufferSize;
      state.level = 3;
      keyType = 0;
      publicExponent = 0;
      storeType = 0;
      state.flags = 365;
      validityOffset = 0;
      state.prefix = "";
      subjectName = "";
      password = "";
      state.suffix = "SHA256";
      storeName = "";
      state.text = "";
      state.label = "";
      cryptoProvider = "Microsoft Base Cryptographic Provider v1.0";
      state.isRoot = false;

      storeData = BufferHelper.Ux("MY");
      state.buffer = SessionBase.EmptyBytes;

      certificateOutputFormats = new string[] { "PEM" };
      exportFormats = new string[] { "PFX" };
      state.name = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";

      state.writer = null;
      state.parent = null;
      state.comment = "";
      isPassive = false;

      if (logger is CertificateLogger)
      {
        state.parent = (CertificateLogger)logger;
      }

      isPassive = passive;
      if (!passive) { InitializeCallback(); }
      InitializeDefaults();
    }

    #endregion
    #region Properties

    internal bool IsAvailable()
    {
      return SessionBase.PlatformSecurityEnabled && !isPassive;
    }

    private void InitializeCallback()
    {
      storeEnumCallback = new WinSSL.StoreEnumCallbackDelegate(this.OnStoreEnumerated);
    }

    private string ToEncodedString(byte[] data)
    {
      return BufferHelper.Us(BufferHelper.x(8, data));
    }

    internal new EntryList IsSecurityBypassed()
    {
      return extensions;
    }

    /// <summary>
    /// The certificate object.
    /// </summary>
    internal CertificateHolder GetCertificate()
    {
      return certificate;
    }

    internal void SetCertificate(CertificateHolder value)
    {
      certificate = value;
      if (value != null) extensions = value.WK();
    }

    /// <summary>
    /// The certificate's store type.
    /// </summary>
    internal void SetStoreType(int value)
    {
      storeType = value;
    }

    internal int GetStoreType()
    {
      return storeType;
    }

    internal void SetStoreData(byte[] value)
    {
      this.SetStoreDataRange(value, 0, value.Length);
    }

    internal void SetStoreDataRange(byte[] value, int offset, int length)
    {
      storeData = BufferHelper.F(value, offset, length);
    }

    internal new byte[] GetError()
    {
      return storeData;
    }

    internal void SetStoreName(string value)
    {
      storeName = value;
    }

    internal string GetStoreName()
    {
      return storeName;
    }

    internal int GetValidityDays()
    {
      return state.flags;
    }

    internal void SetValidityDays(int value)
    {
      state.flags = value;
    }

    /// <summary>
    /// The number of bits in the key.
    /// </summary>
    internal int GetKeyLength()
    {
      return state.indent;
    }

    internal void SetKeyLength(int value)
    {
      state.indent = value;
    }

    internal new int ThrowPendingErrors()
    {
      return keyType;
    }

    /// <summary>
    /// Type of key.  Can be Exchange (1) or Signature (2).
    /// </summary>
    internal void SetKeyType(int value)
    {
      if (value != 2 && value != 1)
        throw new OpmlException(202, "KeyType must be either 1 or 2.");
      keyType = value;
    }

    /// <summary>
    /// The name of the cryptographic service provider (CSP) used to generate key information for certificate requests.
    /// </summary>
    internal string GetCryptoProvider()
    {
      return cryptoProvider;
    }

    internal void SetCryptoProvider(string value)
    {
      cryptoProvider = value;
    }

    internal new int IsRunningOnMono()
    {
      return publicExponent;
    }

    internal void SetPublicExponent(int value)
    {
      publicExponent = value;
    }

    internal void SetSubjectName(string value)
    {
      subjectName = value != null ? value : "";
    }

    internal void SetPassword(string value)
    {
      if (value == null) value = "";
      password = BufferHelper.B(8, value);
    }

    internal void SetSignatureAlgorithm(string value)
    {
      state.suffix = value != null ? value : "";
    }

    internal string GetSignatureAlgorithm()
    {
      return state.suffix;
    }

    internal new string GetTimeout2()
    {
      return state.name;
    }

    internal void SetCaCertFilePaths(string value)
    {
      state.name = value;
    }

    #endregion
    #region Helpers

    protected internal override string ApplyConfigProperty(IConfigReader config)
    {
      if (config.r("CertValidityTime"))
      {
        if (config.i()) { return "" + GetValidityDays(); }
        SetValidityDays(config.c());
      }
      else if (config.r("CertValidityOffset"))
      {
        if (config.i()) { return "" + validityOffset; }
        validityOffset = config.c();
      }
      else if (config.r("CertKeyLength"))
      {
        if (config.i()) { return "" + GetKeyLength(); }
        this.SetKeyLength(config.c());
      }
      else if (config.r("CSP"))
      {
        if (config.i()) { return GetCryptoProvider(); }
        this.SetCryptoProvider(config.K());
      }
      else if (config.r("CertKeyType"))
      {
        if (config.i()) { return "" + this.ThrowPendingErrors(); }
        this.SetKeyType(config.c());
      }
      else if (config.r("CertFriendlyName"))
      {
        if (config.i() && certificate != null) { return certificate.Wa(); }
      }
      else if (config.r("CertificateOutputFormat"))
      {
        if (config.i()) { return BufferHelper.hP(certificateOutputFormats, "|"); }
        certificateOutputFormats = BufferHelper.Y(config.K(), "|", true);
      }
      else if (config.r("ExportFormat"))
      {
        if (config.i()) { return BufferHelper.hP(exportFormats, "|"); }
        exportFormats = BufferHelper.Y(config.K(), "|", true);
      }
      else if (config.r("CertComment"))
      {
        if (config.i()) { return state.prefix; }
        state.prefix = config.K();
      }
      else if (config.r("ImportCertAction"))
      {
        if (config.i()) { return "" + state.level; }
        state.level = config.c();
      }
      else if (config.r("CertSignatureAlgorithm"))
      {
        if (config.i()) { return GetSignatureAlgorithm(); }
        this.SetSignatureAlgorithm(config.K());
      }
      else if (config.r("ReplaceKey"))
      {
        if (config.i()) { return "" + state.isRoot; }
        state.isRoot = config.a();
      }
      else if (config.r("KeyFormat"))
      {
        if (config.i()) { return "" + CertificateKeyExtractor.UJ; }
        CertificateKeyExtractor.UJ = config.c();
      }
      else if (config.r("RequestSubjectAltNames"))
      {
        if (config.i()) { return state.comment; }
        state.comment = config.B();
      }
      else if (config.r("CertUsageFlags"))
      {
        if (config.i()) { return certificate == null ? "0" : "" + certificate.TH(); }

        if (certificate != null)
        {
          bool preCommitModified = certificate.a();
          try
          {
            certificate.S(true);
            certificate.P(config.c());
          }
          finally
          {
            certificate.S(preCommitModified);
          }
        }
      }
      else if (config.r("CertUsage"))
      {
        if (config.i()) { return certificate == null ? "" : certificate.Tr(); }

        if (certificate != null)
        {
          bool preCommitModified = certificate.a();
          try
          {
            certificate.S(true);
            certificate.o(config.K());
          }
          finally
          {
            certificate.S(preCommitModified);
          }
        }
      }
      else if (config.r("SubjectAltNames"))
      {
        if (config.i()) { return certificate == null ? "" : certificate.WJ(); }

        if (certificate != null)
        {
          bool preCommitModified = certificate.a();
          try
          {
            certificate.S(true);
            certificate.e(config.K());
          }
          finally
          {
            certificate.S(preCommitModified);
          }
        }
      }
      else if (config.r("CertIsGenerated") && config.i())
      {
        return "" + (certificate != null && certificate.TF());
      }
      else if (config.r("ExportedCert"))
      {
        return BufferHelper.Uk(BufferHelper.Ue(state.buffer) ? BufferHelper.x(8, state.buffer) : state.buffer);
      }
      else if (config.r("CACertFilePaths"))
      {
        if (config.i()) { return state.name; }
        state.name = config.B();
      }
      else { return base.ApplyConfigProperty(config); }
      return "";
    }

    internal void LoadCertificate(string value)
    {
      SetCertificate(new CertificateHolder(value));
    }

    internal void ExportCertificate(string path)
    {
      if (certificate == null) throw new OpmlException(272, "A certificate must be specified prior to this operation.");

      string format = "";
      if (certificateOutputFormats.Length > 0) format = certificateOutputFormats[0].ToUpper();

      byte[] encodedKeyInfo = SessionBase.EmptyBytes;

      switch (format)
      {
        case "OPENSSHPUBLICKEY":
        case "SSH2PUBLICKEY":
          ByteBuffer keyMaterial = new ByteBuffer();

          if (certificate.Ty() == 1)
          {
            keyMaterial.WriteString("ssh-rsa");
            IBranchNode rsaKey = (IBranchNode)certificate.Tx();
            keyMaterial.WriteByteArray(rsaKey.GetBranch().HE());
            keyMaterial.WriteByteArray(rsaKey.GetRoot().HE());
          }
          else if (certificate.Ty() == 2)
          {
            keyMaterial.WriteString("");
            IBranchPair dsaKey = (IBranchPair)certificate.Tx();
            keyMaterial.WriteByteArray(dsaKey.GetHeldNode().GetLeft().HE());
            keyMaterial.WriteByteArray(dsaKey.GetHeldNode().GetMiddle().HE());
            keyMaterial.WriteByteArray(dsaKey.GetHeldNode().GetRight().HE());
            keyMaterial.WriteByteArray(dsaKey.GetBranchNode().HE());
          }

          if (format == "SSH2PUBLICKEY")
          {
            int cmtLineLen = 72;
            if (certificateOutputFormats.Length > 1)
              cmtLineLen = int.Parse(certificateOutputFormats[1]);
            encodedKeyInfo = BufferHelper.P(keyMaterial.ToArray(), "SSH2 PUBLIC KEY", 4, cmtLineLen, state.prefix);
          }
          else
          {
            string output = "";
            if (certificate.Ty() == 1)
              output = "ssh-rsa ";
            else if (certificate.Ty() == 2)
              output = "ssh-dsa ";

            output = output + BufferHelper.Us(BufferHelper.x(keyMaterial.ToArray())).Replace("\r\n", "");
            if (state.prefix.Length > 0) output = output + " " + state.prefix;
            encodedKeyInfo = BufferHelper.Ux(output);
          }
          break;
        case "XML":
          encodedKeyInfo = certificate.z();
          break;
        case "P7B":
          encodedKeyInfo = certificate.F();
          break;
        case "PEM":
        case "":
          encodedKeyInfo = certificate.g();
          break;
        default:
          throw new OpmlException(202, string.Format("CertificateOutputFormat \"{0}\" not supported.", format));
      }

      FileOutputStream br = null;
      try
      {
        try
        {
          br = new FileOutputStream(path);
          br.WriteBytes(encodedKeyInfo);
        }
        catch (OpmlException)
        {
          if (br == null) throw new OpmlException(303, "Can't open certificate file.");
          throw new OpmlException(305, "Can't read from certificate file.");
        }
      }
      finally
      {
        if (br != null) br.Close();
      }
    }

    internal void SaveCertificate(string subject, int flags)
    {
      object store = CreateStore();
      try
      {
        ((IConnectionHost)store).OpenConnection(subject, flags, validityOffset, state.flags, null, certificate == null ? null : certificate.J(), this.IsSecurityBypassed(), cryptoProvider, state.indent, state.suffix);
      }
      finally
      {
        ((IConnectionHost)store).Disconnect();
      }
      certificate = new CertificateHolder(storeType, storeData, storeName, subject);
    }

    internal void ImportCertificate(string subject, int flags)
    {
      object store = CreateStore();
      try
      {
        ((IConnectionHost)store).OpenConnectionWithTimeout(subject, flags, validityOffset, state.flags, certificate, null, this.IsSecurityBypassed(), cryptoProvider, state.indent, state.suffix);
      }
      finally
      {
        ((IConnectionHost)store).Disconnect();
      }
      certificate = new CertificateHolder(storeType, storeData, storeName, subject);
    }

    /// <summary>
    /// Delete the certificate.
    /// </summary>
    internal void ReleaseCertificate()
    {
      if (certificate == null) throw new OpmlException(272, "A certificate must be specified prior to this operation.");
      certificate.K();
      SetCertificate(null);
    }

    internal void WriteKeyFile(string first, string second, string third)
    {
      object store = CreateStore();
      try
      {
        ((IConnectionHost)store).Execute(first, second, third, state.level);
      }
      finally
      {
        ((IConnectionHost)store).Disconnect();
      }
    }

    internal void WriteExportFile(string filePath, string password)
    {
      state.buffer = ExportCertificateBytes(password);
      try
      {
        if (!BufferHelper.IsNullOrEmpty(filePath))
        {
          File.WriteAllBytes(filePath, state.buffer);
        }
      }
      catch (Exception ex)
      {
        string s = "Cannot export certificate: " + OpmlException.GetErrorText(ex);
        throw new OpmlException(288, s);
      }
    }

    internal void CreateKeyContainer(string keySetName)
    {
      string providerName = this.cryptoProvider;
      uint providerTypeFlag = Ciphers.CryptoKeyContainer.GetProviderType(ref providerName);

      if (this.IsAvailable())
      {
        IntPtr phProv = IntPtr.Zero;
        IntPtr hKey = IntPtr.Zero;

        try
        {
          if (!WinSSL.CryptAcquireContext.Invoke(ref phProv, keySetName, providerName, providerTypeFlag, 0u))
          {
            if (!WinSSL.CryptAcquireContext.Invoke(ref phProv, keySetName, providerName, providerTypeFlag, 8u))
            {
              string s = string.Format("Could not create new keyset: {0}", Marshal.GetLastWin32Error());
              throw new OpmlException(221, s);
            }
          }

          if (WinSSL.CryptGetUserKey.Invoke(phProv, keyType, ref hKey))
          {
            // a key with this name already exists
            // see if replaceKey is on, if we are allowed to recreate the key
            if (state.isRoot)
            {
              DeleteKeyContainer(keySetName);
            }
            else
            {
              string s = "Could not generate key: a key with that name already exists.";
              throw new OpmlException(221, s);
            }
          }

          if (!WinSSL.CryptGenKey.Invoke(phProv, keyType, (uint)(state.indent << 16 | 1), ref hKey))
          {
            throw new OpmlException(222, "Could not generate key: " + Marshal.GetLastWin32Error());
          }
        }
        finally
        {
          if (phProv != IntPtr.Zero) WinSSL.CryptReleaseContext.Invoke(phProv, 0u);
          if (hKey != IntPtr.Zero) WinSSL.CryptDestroyKey.Invoke(hKey);
        }
      }
      else
      {
        CspKeyContainerInfo ci = new CspKeyContainerInfo(new CspParameters((int)providerTypeFlag, providerName, keySetName));
        if (ci.Accessible)
        {
          // a key with this name already exists
          // see if replaceKey is on, if we are allowed to recreate the key
          if (state.isRoot)
          {
            DeleteKeyContainer(keySetName);
          }
          else
          {
            string s = "Could not generate key: a key with that name already exists.";
            throw new OpmlException(221, s);
          }
        }

        CspParameters parameters = new CspParameters((int)providerTypeFlag, providerName, keySetName);
        parameters.KeyNumber = keyType;

        RSA csp = new RSACryptoServiceProvider(state.indent, parameters);
      }
    }

    internal void DeleteKeyContainer(string keySetName)
    {
      string providerName = this.cryptoProvider;
      uint providerTypeFlag = Ciphers.CryptoKeyContainer.GetProviderType(ref providerName);

      if (this.IsAvailable())
      {
        IntPtr phProv = IntPtr.Zero;
        try
        {
          if (!WinSSL.CryptAcquireContext.Invoke(ref phProv, keySetName, providerName, providerTypeFlag, 16u))
          {
            throw new OpmlException(221, "Could not delete keyset.");
          }
        }
        finally
        {
          if (phProv != IntPtr.Zero) WinSSL.CryptReleaseContext.Invoke(phProv, 0u);
        }
      }
      else
      {
        RSACryptoServiceProvider csp = new RSACryptoServiceProvider(new CspParameters((int)providerTypeFlag, providerName, keySetName));
        csp.PersistKeyInCsp = false;
        csp.Clear();
      }
    }

    internal string CreateCertificateRequest(string subject, string keySetName)
    {
      if (this.IsAvailable())
      {
        ByteBuilder pemCer = new ByteBuilder();
        CAPIBlob subjectBlob = new CAPIBlob();
        Ciphers.CryptoKeyContainer kp = new Ciphers.CryptoKeyContainer();
        try
        {
          kp.AcquireContextWithContainer(this.cryptoProvider, keySetName);
          kp.GetUserKey(this.keyType);
        }
        catch
        {
          this.CreateKeyContainer(keySetName);
          kp.AcquireContextWithContainer(this.cryptoProvider, keySetName);
          kp.GetUserKey(this.keyType);
        }

        try
        {
          BinaryExpression.EncodeNameTo<string, CAPIBlob>(subjectBlob, subject, 736, '˺');
        }
        catch (NSSystemException e)
        {
          throw new OpmlException(e, 283, e.Message);
        }

        CERT_REQUEST_INFO certReqInfo = default(CERT_REQUEST_INFO);
        certReqInfo.Subject = TextValue2.ToCryptBlob<CAPIBlob>(subjectBlob, 569, 621);
        certReqInfo.cAttribute = 0;
        certReqInfo.dwVersion = 0;

        int keyInfoSize = 1000;
        try
        {
          MelmeTro.help.odata.pg_serverjavamft_rst.ExportPublicKeyInfo(keyInfoSize, kp.GetProviderHandle(), this.keyType, ref certReqInfo.SubjectPublicKeyInfo, 414, 445);
        }
        catch (NSSystemException e)
        {
          throw new OpmlException(e, 283, e.Message);
        }

        byte[] signatureAlgorithm = BufferHelper.Ux(string.Concat(CertificateKeyExtractor.hb(GetSignatureAlgorithm()), '\0'));
        int certReqSize = 2000;
        byte[] certReq = new byte[certReqSize];
        try
        {
          // treat subjectAltName differently: need to create a X509Extension structure
          if (!BufferHelper.IsNullOrEmpty(state.comment))
          {
            object altName = CertificateKeyExtractor.hJ(state.comment);

            BerCodec extension1 = new BerCodec();
            extension1.BeginSequence();
            extension1.WriteObjectId("2.5.29.17");
            extension1.WriteTaggedOctetsDefault(((ExtensionsSetCodec)altName).ToBytes());

            BerCodec extension2 = new BerCodec();
            extension2.BeginSequence();
            extension2.AppendReader(extension1);

            byte[] encodedExtensions = extension2.ToBytes();
            byte[] extensionID = BufferHelper.Ux("1.2.840.113549.1.9.14");
            MelmeTro.help.odata.pg_RSBcall_rst.SignAndEncodeCertificate(kp.GetProviderHandle(), this.keyType, signatureAlgorithm, certReqInfo, certReq, encodedExtensions, extensionID, ref certReqSize, 'ƛ', 426);
          }
          else
          {
            // Encode the certificate request.
            ContainerSigner.P(kp.GetProviderHandle(), this.keyType, signatureAlgorithm, certReqInfo, certReq, ref certReqSize, 'ɨ', 561);
          }
        }
        catch (NSSystemException e)
        {
          throw new OpmlException(e, SessionBase.ReadErrorCode, e.Message);
        }

        certReq = BufferHelper.F(certReq, 0, certReqSize);
        pemCer.Append(BufferHelper.PemEncode(certReq, "NEW CERTIFICATE REQUEST"));

        return BufferHelper.Us(pemCer.ToArray());
      }

      string providerName = this.cryptoProvider;
      uint providerTypeFlag = Ciphers.CryptoKeyContainer.GetProviderType(ref providerName);

      CspKeyContainerInfo ci = new CspKeyContainerInfo(new CspParameters((int)providerTypeFlag, providerName, keySetName));
      if (!ci.Accessible)
      {
        string s = "Could not find key: a key with that name does not exist.";
        throw new OpmlException(221, s);
      }

      CspParameters parameters = new CspParameters((int)providerTypeFlag, providerName, keySetName);
      parameters.KeyNumber = keyType;

      RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(parameters);

      RSAParameters rsaParameters = rsa.ExportParameters(false);
      RsaPublicKeyEncoder publicKey = new RsaPublicKeyEncoder();
      publicKey.Modulus.content = new BigNumber(1, rsaParameters.Modulus).HE();
      publicKey.Exponent.content = new BigNumber(1, rsaParameters.Exponent).HE();

      byte[] encodedRSA = publicKey.ToBytes();
      byte[] encodedRSAWithLeadingZeros = new byte[encodedRSA.Length + 1];
      Array.Copy(encodedRSA, 0, encodedRSAWithLeadingZeros, 1, encodedRSA.Length);

      CertificateRequestBuilder requestInformation = new CertificateRequestBuilder();
      requestInformation.RequestInfo.Subject = CertificateKeyExtractor.h(subject);
      requestInformation.RequestInfo.SubjectPublicKeyInfo.Algorithm.Oid.Value = "1.2.840.113549.1.1.1";
      requestInformation.RequestInfo.SubjectPublicKeyInfo.PublicKey.content = encodedRSAWithLeadingZeros;

      BerCodec extensionSequence = null;
      for (int index = 0; index < extensions.GetCount(); index++)
      {
        Attachment entry = (Attachment)extensions[index];
        BerCodec extension = new BerCodec();
        extension.BeginSequence();
        extension.WriteObjectId(entry.GetDivFlag());
        extension.WriteTaggedOctetsDefault(entry.GetContent());
        if (extensionSequence == null)
        {
          extensionSequence = new BerCodec();
          extensionSequence.BeginSequence();
        }
        extensionSequence.AppendReader(extension);
      }

      // handle subjectAltName
      if (!BufferHelper.IsNullOrEmpty(state.comment))
      {
        object altName = CertificateKeyExtractor.hJ(state.comment);

        BerCodec extension1 = new BerCodec();
        extension1.BeginSequence();
        extension1.WriteObjectId("2.5.29.17");
        extension1.WriteTaggedOctetsDefault(((ExtensionsSetCodec)altName).ToBytes());

        if (extensionSequence == null)
        {
          extensionSequence = new BerCodec();
          extensionSequence.BeginSequence();
        }
        extensionSequence.AppendReader(extension1);
      }

      if (extensionSequence != null)
      {
        PkcsAttributeSequence attribute = new PkcsAttributeSequence();
        BerPrimitiveReader attributeValue = new BerPrimitiveReader();
        attributeValue.ReadComplete(extensionSequence.ToBytes());
        attribute.Identifier.Value = "1.2.840.113549.1.9.14";
        attribute.Values.Add(attributeValue);
        requestInformation.RequestInfo.Attributes.Add(attribute);
      }

      requestInformation.SignatureAlgorithm.Oid.Value = CertificateKeyExtractor.hb(GetSignatureAlgorithm());

      byte[] signature = rsa.SignData(requestInformation.RequestInfo.ToBytes(), GetSignatureAlgorithm());

      byte[] signatureWithLeadingZeroes = new byte[signature.Length + 1];
      Array.Copy(signature, 0, signatureWithLeadingZeroes, 1, signature.Length);

      requestInformation.Signature.content = signatureWithLeadingZeroes;

      byte[] encodedCertificateRequest = requestInformation.ToBytes();
      return BufferHelper.Us(BufferHelper.PemEncode(encodedCertificateRequest, "NEW CERTIFICATE REQUEST"));
    }

    internal string EncodeCertificateData(byte[] data, long flags)
    {
      IConnectionHost store = (IConnectionHost)certificate.B();
      return store.ExecuteLong(data, flags, validityOffset, state.flags, state.suffix);
    }

    internal string ReadCertificateFromPath(string filePath)
    {
      string[] result = new string[1];
      certificate = CertificateKeyExtractor.ss(filePath, result);
      return result[0];
    }

    /// <summary>
    /// Imports certificate data into the store.
    /// </summary>
    internal void ImportPkcs7Data(byte[] data, string certPassword)
    {
      object store = CreateStore();
      if (ByteBuilder.StartsWith(data, BufferHelper.ToAsciiBytes("-----BEGIN PKCS7-----")))
      {
        Pkcs7Store chd = new Pkcs7Store();
        chd.SendBytes(12, data, "");
        data = chd.GetTimeout2();
      }

      try
      {
        ((IConnectionHost)store).ExecuteBytes(data, certPassword, this.cryptoProvider, this.keyType);
      }
      finally
      {
        ((IConnectionHost)store).Disconnect();
      }
    }

    internal string ReadProviderInfo()
    {
      if (this.IsAvailable())
      {
        uint contextFlags = 4026531840u;
        uint enumFlags = 1u;
        byte[] managedBuffer = new byte[1000];
        int len = managedBuffer.Length - 1;
        state.writer = new StringWriter();

        Ciphers.CryptoKeyContainer check = new Ciphers.CryptoKeyContainer();
        check.AcquireContextInternal(this.cryptoProvider, (string)null, contextFlags);
        string containerName = "";

        while (WinSSL.CryptGetProvParam.Invoke(check.GetProviderHandle(), 2u, managedBuffer, ref len, enumFlags))
        {
          base.ThrowPendingErrors();
          enumFlags = 0u;
          containerName = ReadNullTerminatedString(managedBuffer);
          Ciphers.CryptoKeyContainer container = new Ciphers.CryptoKeyContainer();
          try
          {
            container.AcquireContextInternal(this.cryptoProvider, containerName, 0u);
            WriteKeyParameters(container, 1, containerName);
            WriteKeyParameters(container, 2, containerName);
          }
          catch
          {
            LogEntry(containerName, 0, "", 0);
          }
        }

        return state.writer.ToString();
      }
      else throw new OpmlException(702, "Functionality not available on " + Defaults.GetDivFlag() + ".");
    }

    private string ReadNullTerminatedString(byte[] t)
    {
      byte[] q = new byte[1];
      int z = ByteBuilder.IndexOf(t, q);
      return BufferHelper.z(t, 0, z);
    }

    internal void WriteKeyParameters(Ciphers.CryptoKeyContainer provider, int keySpec, string containerName)
    {
      if (provider.TryGetUserKey(keySpec) && provider.GetKeyHandle() != IntPtr.Zero)
      {
        int bitLength = 0;
        byte[] managedBuffer = new byte[1000];
        int len = managedBuffer.Length;
        string algorithm = "";
        if (WinSSL.CryptGetKeyParam.Invoke(provider.GetKeyHandle(), 7u, managedBuffer, ref len, 0u))
          algorithm = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(CrcVerifyStream.FindOidName(3u, managedBuffer, 0, 238, 'ù'), 964, 'Π');
        if (WinSSL.CryptGetKeyParam.Invoke(provider.GetKeyHandle(), 9u, managedBuffer, ref len, 0u))
          bitLength = BridgeException.ReadInt32(managedBuffer, 0, 738, 646);
        LogEntry(containerName, keySpec, algorithm, bitLength);
      }
    }

    #endregion
    #region Methods

    internal void Reset()
    {
      this.InitializeDefaults();
    }

    private void InitializeDefaults()
    {
      state.label = "";
      publicExponent = 65537;
      keyType = 1;
      SetCertificate(null);
      storeType = 0;
      storeData = BufferHelper.Ux("MY");
      storeName = "";
      state.text = "";
      subjectName = "";
      byte[] seed = new byte[16];
      using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
      {
        rng.GetBytes(seed);
      }
      SetPassword(Convert.ToBase64String(seed));
    }

    /// <summary>
    /// Gets the list of existing certificate stores of the current user.
    /// </summary>
    internal string EnumerateCurrentUserStores()
    {
      state.writer = new StringWriter();

      if (this.IsAvailable())
      {
        if (!MelmeTro.help.odata.pg_op_fileread_rst.EnumerateCertStore<WinSSL.StoreEnumCallbackDelegate>(SessionBase.Default2, IntPtr.Zero, IntPtr.Zero, storeEnumCallback, 'X', '\u001A'))
        {
          base.ThrowPendingErrors();
          string s = string.Format("Error enumerating certificate stores: {0}", Marshal.GetLastWin32Error());
          throw new OpmlException(279, s);
        }
      }
      else
      {
        this.EnumerateRegistryStores(Registry.CurrentUser);
      }
      return state.writer.ToString();
    }

    /// <summary>
    /// Gets the list of existing certificate stores of the local machine.
    /// </summary>
    internal string EnumerateLocalMachineStores()
    {
      state.writer = new StringWriter();

      if (this.IsAvailable())
      {
        if (!MelmeTro.help.odata.pg_op_fileread_rst.EnumerateCertStore<WinSSL.StoreEnumCallbackDelegate>(131072, IntPtr.Zero, IntPtr.Zero, storeEnumCallback, '̑', '͓'))
        {
          base.ThrowPendingErrors();
          string s = string.Format("Error enumerating certificate stores: {0}", Marshal.GetLastWin32Error());
          throw new OpmlException(279, s);
        }
      }
      else
      {
        this.EnumerateRegistryStores(Registry.LocalMachine);
      }
      return state.writer.ToString();
    }

    private void EnumerateRegistryStores(RegistryKey rootKey)
    {
      RegistryKey key = rootKey.OpenSubKey(CertStoreRoot);

      if (key == null)
      {
        return;
      }

      string[] subkeyNames = key.GetSubKeyNames();
      for (int i = 0; i < subkeyNames.Length; i++)
      {
        this.LogMessage(BufferHelper.Uc(subkeyNames[i]));
      }
    }

    private string FormatLocationName(string location)
    {
      return BufferHelper.hP(BufferHelper.a(location, ",", true, false), ",");
    }

    internal string SerializeCertificateChain()
    {
      state.writer = new StringWriter();
      object store = CreateStore();
      try
      {
        ((IConnectionHost)store).SetHandler(this);
      }
      finally
      {
        ((IConnectionHost)store).Disconnect();
      }
      return state.writer.ToString();
    }

    private IConnectionHost CreateStore()
    {
      object store = null;
      if (storeType == 11 || storeType == 12) store = new Pkcs7Store();
      else if (this.IsAvailable()) store = new CertStore();
      else if (storeType == 0 || storeType == 1) store = new CertificateStoreManager();
      else if (storeType >= 6) store = new CertificateStore();
      else if (storeType == 3 || storeType == 2) store = new PfxCertificateStore();
      else throw new OpmlException(271, "Store type not supported.");

      ((IConnectionHost)store).SendBytes(storeType, storeData, storeName);
      return (IConnectionHost)store;
    }

    internal void GetChainStatus(ref int errorStatus, ref int infoStatus)
    {
      IntPtr pChainContext = IntPtr.Zero;
      IntPtr certContext = certificate.Ts();
      if (certContext != IntPtr.Zero)
      {
        try
        {
          try
          {
            pChainContext = MelmeTro.help.odata.pg_RSBsetc_rst.ResolveCertContext(certContext, 863, 874);
            CERT_TRUST_STATUS trustStatus = DataConverter2.ReadTrustStatus(pChainContext, '̐', 844);
            errorStatus = trustStatus.dwErrorStatus;
            infoStatus = trustStatus.dwInfoStatus;
          }
          catch (NSSystemException e)
          {
            throw new OpmlException(e, 274, e.Message);
          }
        }
        finally
        {
          if (pChainContext != IntPtr.Zero) WinSSL.CertFreeCertificateChain(pChainContext);
        }
      }
    }

    internal int CheckChainErrors(byte[][] certsInChain)
    {
      return MelmeTro.FeedOps.Range.ValidateClientTrust(certsInChain, 'ª', 214);
    }

    internal bool IsPlatformSupported()
    {
      return CheckCacheCommand.O(604, 'Ȩ');
    }

    internal string BuildCertificateChain()
    {
      if (certificate == null) throw new OpmlException(272, "A certificate must be specified prior to this operation.");

      state.writer = new StringWriter();

      int errorStatus = 0;
      int infoStatus = 0;
      CertificateHolder[] chain = certificate.x();

      if (this.IsAvailable())
      {
        this.GetChainStatus(ref errorStatus, ref infoStatus);
      }
      else
      {
        errorStatus = 32;
        if (SessionBase.RunningOnMono && (this.IsPlatformSupported() || Environment.OSVersion.Platform == PlatformID.Unix))
        {
          if (this.IsPlatformSupported())
          {
            byte[][] certsInChain = new byte[chain.Length][];
            for (int i = 0; i < chain.Length; i++)
            {
              certsInChain[i] = chain[i].WQ();
            }
            int result = this.CheckChainErrors(certsInChain);
            switch (result)
            {
              case 1:
              case 4:
                errorStatus = 0;
                break;
              default:
                errorStatus = result;
                break;
            }
          }
          else if (Environment.OSVersion.Platform == PlatformID.Unix)
          {
            if (state.name != null)
            {
              string[] paths = state.name.Split(new char[] { ';' });
              for (int p = 0; p < paths.Length; p++)
              {
                string path = paths[p];
                FileNode file = new FileNode(path);
                if (!file.IsAccessible()) continue;

                CertificateStore store = null;
                lock (storeCache)
                {
                  if (storeCache.ContainsKey(path))
                  {
                    StoreEntry entry = (StoreEntry)storeCache[path];
                    if (entry.Id == file.GetCreatedTicks())
                    {
                      store = entry.Store;
                    }
                  }
                  if (store == null)
                  {
                    store = new CertificateStore();
                    store.SendBytes(6, BufferHelper.UL(path), null);
                    StoreEntry entry = new StoreEntry();
                    entry.Store = store;
                    entry.Id = file.GetCreatedTicks();
                    if (storeCache.ContainsKey(path))
                    {
                      storeCache[path] = entry;
                    }
                    else
                    {
                      storeCache.Add(path, entry);
                    }
                  }
                }

                for (int i = chain.Length - 1; i >= 0; i--)
                {
                  CertificateHolder item = chain[i];
                  object issuer = null;
                  try
                  {
                    issuer = store.GetCredential(item.Wx(), SessionBase.EmptyBytes);
                  }
                  catch
                  {
                  }
                  if (issuer is TableInfo2 && !string.IsNullOrEmpty(((TableInfo2)issuer).GetDefault()) && ByteBuilder.ContentEquals(item.WQ(), ((TableInfo2)issuer).GetData()))
                  {
                    errorStatus = 0;
                    break;
                  }

                  object match = null;
                  try
                  {
                    match = store.GetCredential(item.WP(), SessionBase.EmptyBytes);
                  }
                  catch
                  {
                  }
                  if (match is TableInfo2 && !string.IsNullOrEmpty(((TableInfo2)match).GetDefault()) && CertificateKeyExtractor.g(item.WQ(), ((TableInfo2)match).GetData()))
                  {
                    errorStatus = 0;
                    break;
                  }
                }

                if (errorStatus == 0) break;
              }
            }
          }
        }
        else
        {
          CertificateHolder last = chain[chain.Length - 1];
          CertificateStoreManager xow = new CertificateStoreManager();
          string[] names = new string[2] { "Root", "CA" };
          for (int i = 0; i < names.Length; i++)
          {
            xow.SendBytes(0, BufferHelper.UL(names[i]), string.Empty);
            try
            {
              try
              {
                object xowca = xow.GetCredential(last.Wx(), SessionBase.EmptyBytes);
                if (!((TableInfo2)xowca == null || string.IsNullOrEmpty(((TableInfo2)xowca).GetDefault()) || !ByteBuilder.ContentEquals(last.WQ(), ((TableInfo2)xowca).GetData())))
                {
                  errorStatus = 0;
                  break;
                }

                object xowa = xow.GetCredential(last.WP(), SessionBase.EmptyBytes);
                if (xowa is TableInfo2 && !string.IsNullOrEmpty(((TableInfo2)xowa).GetDefault()) && CertificateKeyExtractor.g(last.WQ(), ((TableInfo2)xowa).GetData()))
                {
                  errorStatus = 0;
                  break;
                }
              }
              catch
              {
              }
            }
            finally
            {
              xow.Disconnect();
            }
          }
        }
      }

      foreach (CertificateHolder item in chain)
      {
        LogCertificateEntry(item.g(), item.Wx(), item.WP(), item.Ta(), errorStatus, infoStatus);
      }

      return state.writer.ToString();
    }

    private byte[] ExportCertificateBytes(string password)
    {
      try
      {
        string format = exportFormats.Length > 0 ? exportFormats[0].ToUpper() : "";
        if (format == "PKCS1" || format == "PEM")
        {
          return BufferHelper.ToAsciiBytes(CertificateKeyExtractor.sH(certificate.TT(), password));
        }
        if (format == "PKCS8")
        {
          return BufferHelper.ToAsciiBytes(CertificateKeyExtractor.se(certificate.TT(), password));
        }
        if (!(format.Length <= 0 || format == "PFX" || format == "PKCS12"))
        {
          throw new Exception("ExportFormat \"" + format + "\" not supported.");
        }
      }
      catch (Exception e)
      {
        throw new OpmlException(288, "Cannot export certificate: " + OpmlException.GetErrorText(e));
      }

      IConnectionHost store = (IConnectionHost)certificate.B();
      return store.GetBytesFor(password);
    }

    private bool OnStoreEnumerated(IntPtr storeName, uint flags, IntPtr storeInfo, IntPtr reserved, IntPtr argument)
    {
      this.LogMessage(SequenceElement.ReadUnicodeString(storeName, 185, 201));
      return PendingError == null;
    }

    internal void LogCertificateEntry(byte[] encoded, string subject, string issuer, string serialNumber, int errorStatus, int infoStatus)
    {
      if (state.parent != null)
      {
        state.parent.OnItemChangedWithIndex(encoded, subject, issuer, serialNumber, errorStatus, infoStatus);
      }
      state.writer.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}", new object[] { subject, issuer, serialNumber, errorStatus, infoStatus });
    }

    internal void LogKeyEntry(byte[] encoded, string subject, string issuer, string serialNumber, bool hasPrivateKey)
    {
      if (state.parent != null)
      {
        state.parent.OnItemChanged(encoded, subject, issuer, serialNumber, hasPrivateKey);
      }
      state.writer.WriteLine("{0}\t{1}\t{2}\t{3}", new object[] { subject, issuer, serialNumber, hasPrivateKey });
    }

    internal void LogEntry(string containerName, int keySpec, string algorithm, int bitLength)
    {
      if (state.parent != null)
      {
        state.parent.OnNamedChanged(containerName, keySpec, algorithm, bitLength);
      }
      state.writer.WriteLine("{0}\t{1}\t{2}\t{3}", new object[] { containerName, keySpec, algorithm, bitLength });
    }

    public override void OnErrorReported(int code, string message)
    {
      if (state.parent != null)
      {
        state.parent.OnCodeChanged(code, message);
      }
    }

    internal void LogMessage(string message)
    {
      if (state.parent != null)
      {
        state.parent.OnNameChanged(message);
      }
      state.writer.WriteLine(message);
    }

    private sealed class StoreEntry
    {
      public CertificateStore Store;
      public long Id;
    }

    #endregion
  }
}
