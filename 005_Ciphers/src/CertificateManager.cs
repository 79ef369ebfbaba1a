/*
 * Manages certificates, certificate stores and key containers, choosing per call between native
 * CryptoAPI calls through WinSSL (when IsManagedCrypto returns true) and .NET CSP classes,
 * registry keys or CA bundle files. Settings arrive through the setters and ResolveConfigValue and
 * are kept in fields and the shared state struct; operations such as CreateCertificate, ImportPfx,
 * ExportCertificate and GenerateCertificateRequest read them from there. CreateStore picks an
 * IRemoteStore implementation from the store type, and each operation that calls it runs Commit in
 * a finally block. Listing operations replace state.Output, write tab-separated rows through the
 * Log methods, which also forward to an optional IEntryWriter, and return the collected text.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.Win32;
using nsoftware.Sys.Internal.Public;
using PacketBuffer = Asn1Codec.PacketBuffer;
using Certificate = Asn1Codec.Certificate;
using WinSSL = nsoftware.Sys.Internal.Public.WinSSL;

namespace Ciphers
{
  /// <summary>
  /// One instance carries all certificate settings between calls, so set properties such as store
  /// type, store data and password before calling an operation that reads them.
  /// </summary>
  internal sealed class CertificateManager : CryptoProviderBase
  {
    /// <summary>
    /// Registry path whose subkey names are listed as store names when the native API is not used.
    /// </summary>
    private const string SystemCertificatesKey = "Software\\Microsoft\\SystemCertificates";
    public const int DefaultKeyLength = 1024;

    /// <summary>
    /// Shared by every instance and keyed by CA file path; each entry pairs a loaded
    /// CertificateStore2 with the file's last-write ticks. Access goes through lock(storeCache)
    /// because concurrent verifications on different instances can read and replace entries.
    /// </summary>
    private static Hashtable storeCache = new Hashtable();

    /// <summary>
    /// Created only when managedOnly is false, which is also the only case in which IsManagedCrypto
    /// can return true and the enumeration methods pass this delegate on. Keeping it in a field
    /// keeps the delegate referenced for the manager's lifetime, not only for one call.
    /// </summary>
    private WinSSL.StoreEnumCallbackDelegate storeEnumCallback;
    private int keyLength;
    private int keyType;
    private int publicExponent;
    private string passwordHash;
    private bool replaceKey;
    private byte[] storeData;
    private string[] outputFormats;
    private string[] exportFormats;
    public bool isManagedOnly;
    /// <summary>
    /// Field use in this class: Source is the current certificate, Start the ImportCertAction
    /// value, Length the store type, Index the validity, Limit the validity offset, Name the
    /// comment, Val the subject, Query the signature algorithm name, Authority the store password,
    /// Buffer the last exported bytes and Output the text sink for listing operations.
    /// </summary>
    private HuffmanDecoder.DecoderContext state;

    /// <summary>
    /// True selects the native WinSSL/CryptoAPI branches throughout the class; false selects the
    /// .NET CSP, registry or CA-file branches. Constructing with managedOnly = true forces false
    /// whatever PlatformSecurityEnabled reports.
    /// </summary>
    internal bool IsManagedCrypto()
    {
      return Asn1Codec.SessionBase.PlatformSecurityEnabled && !isManagedOnly;
    }

    private void InitializeEnumCallback()
    {
      storeEnumCallback = new WinSSL.StoreEnumCallbackDelegate(OnStoreEnumerated);
    }

    internal CertificateManager(object logger, object config) : this(logger, config, false) { }

    /// <summary>
    /// Fields are first given baseline values and SetDefaults then runs last, so its values for
    /// public exponent, key type, certificate, store type, store data, password, subject and
    /// password hash replace the ones assigned here.
    /// </summary>
    internal CertificateManager(object logger, object config, bool managedOnly) : base(config)
    {
      state.Source = new Certificate();
      innerBuffer = new ObjectList();
      keyLength = 1024;
      state.Start = 3;
      keyType = 0;
      publicExponent = 0;
      state.Length = 0;
      // Initial validity value, read back through CertValidityTime and passed as the validity
      // argument when certificates are created or signed.
      state.Index = 365;
      state.Limit = 0;
      state.Name = "";
      state.Val = "";
      passwordHash = "";
      state.Query = "SHA256";
      state.Authority = "";
      state.Fragment = "";
      sourceName = "";
      targetName = "Microsoft Base Cryptographic Provider v1.0";
      replaceKey = false;
      storeData = EncodingUtilities.EncodeUtf8("MY");
      state.Buffer = Asn1Codec.SessionBase.EmptyBytes;
      outputFormats = new string[] { "PEM" };
      exportFormats = new string[] { "PFX" };
      // Semicolon-separated list of CA bundle files; VerifyCertificates splits it on ';' and tries
      // the files in this order on Unix.
      hostName = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
      state.Output = null;
      configuration = null;
      localName = "";
      isManagedOnly = false;

      // A logger that does not implement IEntryWriter is ignored; the Log methods then write only
      // to state.Output.
      if (logger is IEntryWriter)
        configuration = (IEntryWriter)logger;

      isManagedOnly = managedOnly;
      if (!managedOnly)
      {
        // Only the native path enumerates stores through this callback, so it is not needed in
        // managed-only mode.
        InitializeEnumCallback();
      }

      // sets defaults
      SetDefaults();
    }

    /// <summary>
    /// Returns the extension list taken from the current certificate; GenerateCertificateRequest
    /// writes each entry as an extension, and the create and sign operations pass the list to the
    /// store.
    /// </summary>
    internal ObjectList ShouldSkipPlatformApi()
    {
      return (ObjectList)innerBuffer;
    }

    internal Certificate GetCertificate()
    {
      return state.Source;
    }

    /// <summary>
    /// Clearing with null leaves innerBuffer holding the previous certificate's list (or the empty
    /// list from the constructor), because the list is only replaced for a non-null certificate.
    /// </summary>
    internal void SetCertificate(Certificate value)
    {
      state.Source = value;
      if (value != null)
        innerBuffer = value.YT();
    }

    internal void SetStoreType(int value)
    {
      state.Length = value;
    }

    internal int GetStoreType()
    {
      return state.Length;
    }

    /// <summary>
    /// value must not be null, because its Length is read before any copy.
    /// </summary>
    internal void SetStoreData(byte[] value)
    {
      SetStoreDataRange(value, 0, value.Length);
    }

    internal void SetStoreDataRange(byte[] value, int offset, int length)
    {
      // Stores a copy of the selected range; CreateStore passes it to the store as its location or
      // name, and it defaults to the UTF-8 bytes of "MY".
      storeData = Asn1Codec.PemEncodingHelper.CopyRange(value, offset, length);
    }

    internal byte[] GetIntProperty()
    {
      return storeData;
    }

    internal void SetPassword(string value)
    {
      state.Authority = value;
    }

    internal string GetLastError()
    {
      return state.Authority;
    }

    internal int GetCertValidity()
    {
      return state.Index;
    }

    internal void SetCertValidity(int value)
    {
      state.Index = value;
    }

    internal int GetKeyLength()
    {
      return keyLength;
    }

    internal void SetKeyLength(int value)
    {
      keyLength = value;
    }

    internal int GetSyncRoot()
    {
      return keyType;
    }

    /// <summary>
    /// Only 1 and 2 are accepted; any other value throws code 202 and leaves the current key type
    /// unchanged. The value is passed as the key slot to the CryptoAPI key calls and as
    /// CspParameters.KeyNumber.
    /// </summary>
    internal void SetKeyType(int value)
    {
      if (value != 2 && value != 1)
      {
        throw new CodecException(202, "KeyType must be either 1 or 2.");
      }

      keyType = value;
    }

    internal string GetProviderName()
    {
      return targetName;
    }

    internal void SetProviderName(string value)
    {
      targetName = value;
    }

    internal int GetPublicExponent()
    {
      return publicExponent;
    }

    internal void SetPublicExponent(int value)
    {
      publicExponent = value;
    }

    internal void SetSubject(string value)
    {
      state.Val = value ?? "";
    }

    /// <summary>
    /// Null is treated as an empty string before the transform, so the stored hash is never null.
    /// </summary>
    internal void SetPasswordHash(string value)
    {
      if (value == null)
      {
        value = "";
      }

      passwordHash = Asn1Codec.PemEncodingHelper.TransformUtf8Text(8, value);
    }

    internal void SetSignatureAlgorithm(string value)
    {
      state.Query = value ?? "";
    }

    internal string GetSignatureAlgorithm()
    {
      return state.Query;
    }

    internal string GetStringProperty()
    {
      return hostName;
    }

    internal void SetCaCertFilePaths(string value)
    {
      hostName = value;
    }

    /// <summary>
    /// Each branch matches one setting name. When entry.n() is true the current value is returned
    /// as text; otherwise the entry's value is applied and control falls through to the
    /// empty-string return. Unmatched names go to the base implementation.
    /// </summary>
    protected internal override string ResolveConfigValue(ConfigEntry entry)
    {
      if (entry.x("CertValidityTime"))
      {
        if (entry.n())
          return GetCertValidity().ToString();
        else
          SetCertValidity(entry.K());
      }
      else if (entry.x("CertValidityOffset"))
      {
        if (entry.n())
          return state.Limit.ToString();
        else
          state.Limit = entry.K();
      }
      else if (entry.x("CertKeyLength"))
      {
        if (entry.n())
          return GetKeyLength().ToString();
        else
          SetKeyLength(entry.K());
      }
      else if (entry.x("CSP"))
      {
        if (entry.n())
          return GetProviderName();
        else
          SetProviderName(entry.x());
      }
      else if (entry.x("CertKeyType"))
      {
        if (entry.n())
          return GetSyncRoot().ToString();
        else
          SetKeyType(entry.K());
      }
      else if (entry.x("CertFriendlyName"))
      {
        // Read-only: with no current certificate, or when writing, the method returns an empty
        // string.
        if (entry.n() && state.Source != null)
          return state.Source.Ys();
      }
      else if (entry.x("CertificateOutputFormat"))
      {
        // The list is stored split on "|". Only the first element picks the format; for
        // SSH2PUBLICKEY a second element sets the line length, e.g. "SSH2PUBLICKEY|64" gives 64
        // characters per line.
        if (entry.n())
          return Asn1Codec.PemEncodingHelper.JoinWithLastSeparator(outputFormats, "|");
        else
          outputFormats = Asn1Codec.PemEncodingHelper.SplitWithOptions(entry.x(), "|", true);
      }
      else if (entry.x("ExportFormat"))
      {
        if (entry.n())
          return Asn1Codec.PemEncodingHelper.JoinWithLastSeparator(exportFormats, "|");
        else
          exportFormats = Asn1Codec.PemEncodingHelper.SplitWithOptions(entry.x(), "|", true);
      }
      else if (entry.x("CertComment"))
      {
        if (entry.n())
          return state.Name;
        else
          state.Name = entry.x();
      }
      else if (entry.x("ImportCertAction"))
      {
        if (entry.n())
          return state.Start.ToString();
        else
          state.Start = entry.K();
      }
      else if (entry.x("CertSignatureAlgorithm"))
      {
        if (entry.n())
          return GetSignatureAlgorithm();
        else
          SetSignatureAlgorithm(entry.x());
      }
      else if (entry.x("ReplaceKey"))
      {
        if (entry.n())
          return replaceKey.ToString();
        else
          replaceKey = entry.b();
      }
      else if (entry.x("KeyFormat"))
      {
        // LastParseState is reached through the type, so this setting is shared by every instance
        // rather than kept per manager.
        if (entry.n())
          return CertificateHelper.LastParseState.ToString();
        else
          CertificateHelper.LastParseState = entry.K();
      }
      else if (entry.x("RequestSubjectAltNames"))
      {
        if (entry.n())
          return localName;
        else
          localName = entry.H();
      }
      else if (entry.x("CertUsageFlags"))
      {
        if (entry.n())
          return state.Source == null ? "0" : state.Source.JF().ToString();

        // With no certificate a write is ignored without error.
        if (state.Source != null)
        {
          // The certificate's H flag is set to true only for the duration of the update; the
          // finally block restores the earlier value even if the setter throws.
          bool previous = state.Source.H();
          try
          {
            state.Source.n(true);
            state.Source.qL(entry.K());
          }
          finally
          {
            state.Source.n(previous);
          }
        }
      }
      else if (entry.x("CertUsage"))
      {
        if (entry.n())
          return state.Source == null ? "" : state.Source.JT();

        if (state.Source != null)
        {
          bool previous = state.Source.H();
          try
          {
            state.Source.n(true);
            state.Source.qn(entry.x());
          }
          finally
          {
            state.Source.n(previous);
          }
        }
      }
      else if (entry.x("SubjectAltNames"))
      {
        if (entry.n())
          return state.Source == null ? "" : state.Source.Yg();

        if (state.Source != null)
        {
          bool previous = state.Source.H();
          try
          {
            state.Source.n(true);
            state.Source.x(entry.x());
          }
          finally
          {
            state.Source.n(previous);
          }
        }
      }
      else if (entry.x("CertIsGenerated") && entry.n())
        return (state.Source != null && state.Source.JO()).ToString();
      else if (entry.x("ExportedCert"))
        return Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.PemEncodingHelper.ContainsNonAscii(state.Buffer) ? Asn1Codec.PemEncodingHelper.RunTransformAll(8, state.Buffer) : state.Buffer);
      else if (entry.x("CACertFilePaths"))
      {
        // CertIsGenerated matches only on reads, so writing it falls through to the later names
        // and then to the base class; ExportedCert returns the last export bytes as text on both
        // read and write, after transforming them when they contain non-ASCII bytes.
        if (entry.n())
          return hostName;
        else
          hostName = entry.H();
      }
      else
        return base.ResolveConfigValue(entry);

      // Reached after every successful write and after reads of a certificate-dependent setting
      // when no certificate exists.
      return "";
    }

    /// <summary>
    /// The new certificate replaces the current one and also replaces the extension list used for
    /// requests.
    /// </summary>
    internal void OpenCertificateFile(string fileName)
    {
      SetCertificate(new Certificate(fileName));
    }

    /// <summary>
    /// Writes only public material of the current certificate, in the format named by the first
    /// CertificateOutputFormat element; an empty format list or an empty first element means PEM.
    /// </summary>
    internal void ExportPublicKeyFile(string fileName)
    {
      if (state.Source == null)
      {
        throw new CodecException(272, "A certificate must be specified prior to this operation.");
      }

      // Upper-casing makes format names case-insensitive, so "openSSHpublickey" selects the
      // OpenSSH branch.
      string format = "";
      if (outputFormats.Length > 0)
        format = outputFormats[0].ToUpper();

      byte[] data;
      switch (format)
      {
        case "OPENSSHPUBLICKEY":
        case "SSH2PUBLICKEY":
          // Both SSH formats first build the same binary blob: an algorithm string followed by
          // length-prefixed blocks holding the key's numbers.
          PacketBuffer writer = new PacketBuffer();
          // Type code 1 writes exponent then modulus from an RsaPublicKey; code 2 writes prime,
          // subprime, generator and public value from a DsaPublicKey. For any other code the blob
          // stays empty.
          if (state.Source.JY() == 1)
          {
            // ssh-rsa
            writer.WriteString("ssh-rsa");
            RsaPublicKey rsaKey = (RsaPublicKey)state.Source.Ja();
            writer.WriteBlock(rsaKey.GetExponent().Yd());
            writer.WriteBlock(rsaKey.GetModulus().Yd());
          }
          else if (state.Source.JY() == 2)
          {
            // dsa
            writer.WriteString("");
            DsaPublicKey dsaKey = (DsaPublicKey)state.Source.Ja();
            writer.WriteBlock(dsaKey.GetKeyParameters().GetPrime().Yd());
            writer.WriteBlock(dsaKey.GetKeyParameters().GetSubPrime().Yd());
            writer.WriteBlock(dsaKey.GetKeyParameters().GetGenerator().Yd());
            writer.WriteBlock(dsaKey.GetPublicValue().Yd());
          }

          if (format == "SSH2PUBLICKEY")
          {
            // Default line width for the wrapped block; a non-numeric second format element makes
            // int.Parse throw FormatException.
            int lineLength = 72;
            if (outputFormats.Length > 1)
              lineLength = int.Parse(outputFormats[1]);
            data = Asn1Codec.PemEncodingHelper.WrapPemBlock(writer.ToArray(), "SSH2 PUBLIC KEY", 4, lineLength, state.Name);
          }
          else
          {
            // The OpenSSH form is a single text line: algorithm prefix, the blob as text with
            // CRLFs removed, then the CertComment value after a space when one is set.
            string line = "";
            if (state.Source.JY() == 1)
            {
              line = "ssh-rsa ";
            }
            else if (state.Source.JY() == 2)
            {
              line = "ssh-dsa ";
            }

            line = line + Asn1Codec.PemEncodingHelper.DecodeDefault(Asn1Codec.PemEncodingHelper.InflateAll(writer.ToArray())).Replace("\r\n", "");
            if (state.Name.Length > 0)
              line = line + " " + state.Name;
            data = EncodingUtilities.EncodeUtf8(line);
          }
          break;

        case "XML":
          data = state.Source.YX();
          break;

        case "P7B":
          data = state.Source.YR();
          break;

        case "PEM":
        case "":
          data = state.Source.YJ();
          break;

        // Any other name, such as "DER", throws code 202 before the file is touched.
        default:
          throw new CodecException(202, string.Format("CertificateOutputFormat \"{0}\" not supported.", format));
      }

      // Only CodecException from the wrapper is translated: a failure in the constructor leaves
      // file null and gives code 303, a failure in the write gives 305. Other exception types pass
      // through unchanged.
      FileStreamWrapper file = null;
      try
      {
        try
        {
          file = new FileStreamWrapper(fileName);
          file.fT(data);
        }
        catch (CodecException)
        {
          if (file == null)
          {
            throw new CodecException(303, "Can't open certificate file.");
          }
          throw new CodecException(305, "Can't read from certificate file.");
        }
      }
      finally
      {
        // A is run on the wrapper whenever its construction succeeded, whether or not the write
        // failed.
        if (file != null)
        {
          file.A();
        }
      }
    }

    /// <summary>
    /// Creates a certificate through the store for the current store type, then loads it back by
    /// subject so it becomes the current certificate.
    /// </summary>
    internal void CreateCertificate(string subject, int serialNumber)
    {
      IRemoteStore store = CreateStore();
      try
      {
        // Passes the validity offset, validity, provider name, key length and signature algorithm
        // set earlier. The sixth argument comes from the current certificate when one exists and
        // is null otherwise, while the fifth is always null here.
        store.Configure(subject, serialNumber, state.Limit, state.Index, null, state.Source == null ? null : state.Source.F(), ShouldSkipPlatformApi(), targetName, keyLength, state.Query);
      }
      finally
      {
        // Commit runs even when Configure throws; the certificate is reloaded only when Configure
        // succeeds.
        store.Commit();
      }

      // The lookup uses the same store type, store data and password as CreateStore, so changing
      // them between the two calls would load from a different store.
      state.Source = new Certificate(state.Length, storeData, state.Authority, subject);
    }

    /// <summary>
    /// Like CreateCertificate, but the current certificate goes in the fifth argument with null in
    /// the sixth; it must therefore be set beforehand for the store to receive it.
    /// </summary>
    internal void SignCertificate(string subject, int serialNumber)
    {
      IRemoteStore store = CreateStore();
      try
      {
        store.ApplyOptions(subject, serialNumber, state.Limit, state.Index, state.Source, null, ShouldSkipPlatformApi(), targetName, keyLength, state.Query);
      }
      finally
      {
        store.Commit();
      }

      state.Source = new Certificate(state.Length, storeData, state.Authority, subject);
    }

    /// <summary>
    /// Requires a current certificate (code 272 otherwise). After calling a on it the manager has
    /// no current certificate, while the extension list from that certificate remains in
    /// innerBuffer.
    /// </summary>
    internal void ThrowPendingErrors()
    {
      if (state.Source == null)
      {
        throw new CodecException(272, "A certificate must be specified prior to this operation.");
      }

      state.Source.a();
      SetCertificate((Certificate)null);
    }

    internal void ImportPfx(string fileName, string password, string subject)
    {
      IRemoteStore store = CreateStore();
      try
      {
        // state.Start holds the ImportCertAction setting (3 unless changed) and is the only
        // setting besides the store's own that reaches the import.
        store.Register(fileName, password, subject, state.Start);
      }
      finally
      {
        store.Commit();
      }
    }

    /// <summary>
    /// The exported bytes are kept in state.Buffer before any file write, so the ExportedCert
    /// setting can read them even when fileName is null or empty and nothing is written.
    /// </summary>
    internal void ExportCertificate(string fileName, string password)
    {
      // Errors from building the export data are already reported as code 288 by GetExportData and
      // are thrown before the try below is entered.
      state.Buffer = GetExportData(password);
      try
      {
        if (!Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(fileName))
        {
          File.WriteAllBytes(fileName, state.Buffer);
        }
      }
      catch (Exception ex)
      {
        throw new CodecException(288, "Cannot export certificate: " + CodecException.GetMessage(ex));
      }
    }

    /// <summary>
    /// Creates a key pair in the named container of the configured provider, reusing or creating
    /// the container itself; an existing key in the chosen slot is replaced only when ReplaceKey is
    /// true, otherwise code 221 is thrown.
    /// </summary>
    internal void CreateKeyContainer(string keyset)
    {
      // The provider name is passed by ref, so the name used afterwards is whatever
      // GetProviderType leaves in it.
      string provider = targetName;
      uint providerType = CryptoKeyContainer.GetProviderType(ref provider);
      if (IsManagedCrypto())
      {
        IntPtr context = IntPtr.Zero;
        IntPtr key = IntPtr.Zero;
        try
        {
          // get a context to this CSP
          if (!WinSSL.CryptAcquireContext.Invoke(ref context, keyset, provider, providerType, 0u))
          {
            // fails if no keyset has been established yet, try again
            if (!WinSSL.CryptAcquireContext.Invoke(ref context, keyset, provider, providerType, 8u))
            {
              throw new CodecException(221, string.Format("Could not create new keyset: {0}", ByteSourceStream.GetLastErrorText(351, 313)));
            }
          }

          // Success here means the key slot already holds a key.
          if (WinSSL.CryptGetUserKey.Invoke(context, keyType, ref key))
          {
            // key exists, replace it if permitted
            if (replaceKey)
            {
              DeleteKeyContainer(keyset);
            }
            else
            {
              throw new CodecException(221, "Could not generate key: a key with that name already exists.");
            }
          }

          // The key length sits in the upper 16 bits of the flags with 1 in the low bits; for 1024
          // this gives 0x04000000 | 1 = 0x04000001.
          if (!WinSSL.CryptGenKey.Invoke(context, keyType, (uint)(keyLength << 16 | 1), ref key))
          {
            throw new CodecException(222, "Could not generate key: " + ByteSourceStream.GetLastErrorText(943, 969));
          }
        }
        finally
        {
          // Both handles are released in finally, so a throw after acquiring the context does not
          // leave it open.
          if (context != IntPtr.Zero)
            WinSSL.CryptReleaseContext.Invoke(context, 0u);
          if (key != IntPtr.Zero)
            WinSSL.CryptDestroyKey.Invoke(key);
        }
      }
      else
      {
        // Accessible is true only when the container already exists and can be opened, which is
        // what triggers the replace-or-fail rule.
        CspKeyContainerInfo keyInfo = new CspKeyContainerInfo(new CspParameters((int)providerType, provider, keyset));
        if (keyInfo.Accessible)
        {
          if (replaceKey)
          {
            DeleteKeyContainer(keyset);
          }
          else
          {
            throw new CodecException(221, "Could not generate key: a key with that name already exists.");
          }
        }

        CspParameters parameters = new CspParameters((int)providerType, provider, keyset);
        parameters.KeyNumber = keyType;
        // Constructing the provider with a named container generates and persists the key; the
        // object itself is not kept.
        new RSACryptoServiceProvider(keyLength, parameters);
      }
    }

    /// <summary>
    /// Removes the whole named container, not just one key slot; CreateKeyContainer calls this when
    /// ReplaceKey allows replacing a key.
    /// </summary>
    internal void DeleteKeyContainer(string keyset)
    {
      string provider = targetName;
      uint providerType = CryptoKeyContainer.GetProviderType(ref provider);
      if (IsManagedCrypto())
      {
        IntPtr context = IntPtr.Zero;
        try
        {
          // The context is opened with flag 16 to delete the keyset; failure throws code 221.
          if (!WinSSL.CryptAcquireContext.Invoke(ref context, keyset, provider, providerType, 16u))
          {
            throw new CodecException(221, "Could not delete keyset.");
          }
        }
        finally
        {
          if (context != IntPtr.Zero)
            WinSSL.CryptReleaseContext.Invoke(context, 0u);
        }
      }
      else
      {
        RSACryptoServiceProvider keyProvider = new RSACryptoServiceProvider(new CspParameters((int)providerType, provider, keyset));
        // Turning off persistence before Clear makes Clear remove the key from the container
        // instead of only releasing the object.
        keyProvider.PersistKeyInCsp = false;
        keyProvider.Clear();
      }
    }

    /// <summary>
    /// Builds a PKCS#10 request signed by the key in the given container and returns it as PEM text
    /// with the "NEW CERTIFICATE REQUEST" label.
    /// </summary>
    internal string GenerateCertificateRequest(string subject, string keyset)
    {
      byte[] encoded;
      if (IsManagedCrypto())
      {
        ByteBuffer output = new ByteBuffer();
        CAPIBlob subjectBlob = new CAPIBlob();
        CryptoKeyContainer container = new CryptoKeyContainer();

        // get a context to this CSP and target keypair
        try
        {
          container.AcquireContextWithContainer(targetName, keyset);
          container.GetUserKey(keyType);
        }
        catch
        {
          // keypair doesn't exist, try to generate it
          CreateKeyContainer(keyset);
          // Retrying after creating the key: if this second attempt fails, its exception reaches
          // the caller.
          container.AcquireContextWithContainer(targetName, keyset);
          container.GetUserKey(keyType);
        }

        try
        {
          ArrayKeyModeTransform.EncodeBlobName(subjectBlob, subject, 248, 176);
        }
        catch (NSSystemException ex)
        {
          throw new CodecException(ex, 283, ex.Message);
        }

        CERT_REQUEST_INFO request = default(CERT_REQUEST_INFO);
        request.Subject = LocatedMirorelException.ExtractBlob(subjectBlob, 705, 656);
        request.cAttribute = 0;
        request.dwVersion = 0;
        // Starting size for the exported public key info.
        int publicKeyInfoSize = 1000;
        try
        {
          SetcElement.ExportPublicKey(publicKeyInfoSize, container.GetProviderHandle(), keyType, ref request.SubjectPublicKeyInfo, 298, 'Ŏ');
        }
        catch (NSSystemException ex)
        {
          throw new CodecException(ex, 283, ex.Message);
        }

        // The native signer takes the signature OID as a zero-terminated string, hence the
        // appended "\0"; the OID is chosen from the hash name, e.g. the default "SHA256".
        byte[] signatureOid = EncodingUtilities.EncodeUtf8(CertificateHelper.GetSignatureOidForHash(GetSignatureAlgorithm()) + "\0");
        // size goes in as the buffer capacity of 2000 bytes and comes back by ref as the encoded
        // length, which the CopyRange below uses to trim the array.
        int size = 2000;
        encoded = new byte[size];
        try
        {
          // Encoding and key export failures are reported as code 283, signing failures as 285.
          Sha512_256.SignCertificateRequest(container.GetProviderHandle(), keyType, signatureOid, request, encoded, ref size, 780, 782);
        }
        catch (NSSystemException ex)
        {
          throw new CodecException(ex, 285, ex.Message);
        }

        encoded = Asn1Codec.PemEncodingHelper.CopyRange(encoded, 0, size);
        output.I(Asn1Codec.PemEncodingHelper.WrapPemLabel(encoded, "NEW CERTIFICATE REQUEST"));
        return Asn1Codec.PemEncodingHelper.DecodeDefault(output.B());
      }
      else
      {
        // Unlike the native branch, this branch never generates a missing key; it throws code 221
        // instead.
        string provider = targetName;
        uint providerType = CryptoKeyContainer.GetProviderType(ref provider);
        CspKeyContainerInfo keyInfo = new CspKeyContainerInfo(new CspParameters((int)providerType, provider, keyset));
        if (!keyInfo.Accessible)
        {
          throw new CodecException(221, "Could not find key: a key with that name does not exist.");
        }

        // get RSA parameters
        CspParameters parameters = new CspParameters((int)providerType, provider, keyset);
        parameters.KeyNumber = keyType;
        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(parameters);
        // false exports only the public parameters, which is all the request carries.
        RSAParameters rsaParameters = rsa.ExportParameters(false);

        AlgorithmPair publicKey = new AlgorithmPair();
        publicKey.Primary.Value = new CipherKey(1, rsaParameters.Modulus).Yd();
        publicKey.Secondary.Value = new CipherKey(1, rsaParameters.Exponent).Yd();
        byte[] encodedKey = publicKey.DecodeValue();

        // DER BIT STRING contents start with an unused-bits count; the extra leading byte stays 0,
        // so a 140-byte key encoding becomes a 141-byte array starting with 0.
        byte[] keyBits = new byte[encodedKey.Length + 1];
        Array.Copy(encodedKey, 0, keyBits, 1, encodedKey.Length);

        PrivateKeyInfo request = new PrivateKeyInfo();
        request.Version.J.T = CertificateHelper.ParseDistinguishedName(subject);
        // rsaEncryption, the only key algorithm this branch produces since the key always comes
        // from RSACryptoServiceProvider.
        request.Version.F.b.F.P = "1.2.840.113549.1.1.1";
        request.Version.F.m.Value = keyBits;

        // The outer extensions SEQUENCE is created lazily, so when there are no extensions and no
        // SANs no attribute is added to the request.
        BerStream extensions = null;
        // Each extension from the current certificate becomes SEQUENCE { OID, OCTET STRING payload
        // }.
        for (int index = 0; index < innerBuffer.GetCount(); index++)
        {
          DataBlob extension = (DataBlob)innerBuffer[index];
          BerStream sequence = new BerStream();
          sequence.BeginSequence();
          sequence.WriteObjectIdentifier(extension.GetName());
          sequence.WriteOctetString(extension.GetPayload());
          if (extensions == null)
          {
            extensions = new BerStream();
            extensions.BeginSequence();
          }

          extensions.WriteReader(sequence);
        }

        // subject alternative names
        if (!Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(localName))
        {
          SubjectAltNameCollection altNames = CertificateHelper.ParseSubjectAltNames(localName);
          BerStream sequence = new BerStream();
          sequence.BeginSequence();
          sequence.WriteObjectIdentifier("2.5.29.17");
          sequence.WriteOctetString(altNames.DecodeValue());
          if (extensions == null)
          {
            extensions = new BerStream();
            extensions.BeginSequence();
          }

          extensions.WriteReader(sequence);
        }

        if (extensions != null)
        {
          PairEncoder attribute = new PairEncoder();
          Asn1ConstructedElement values = new Asn1ConstructedElement();
          values.ReadExact(extensions.GetEncodedBytes());
          // PKCS#9 extensionRequest attribute carrying the extensions sequence.
          attribute.primaryEncoder.P = "1.2.840.113549.1.9.14";
          attribute.secondaryEncoder.w(values);
          request.Version.B.w(attribute);
        }

        request.Algorithm.F.P = CertificateHelper.GetSignatureOidForHash(GetSignatureAlgorithm());

        // Signs the DER encoding of the request body with the configured hash name, so the hash
        // named here and the signature OID set above both come from GetSignatureAlgorithm.
        byte[] signature = rsa.SignData(request.Version.DecodeValue(), GetSignatureAlgorithm());

        // Same leading zero unused-bits byte as for the public key.
        byte[] signatureBits = new byte[signature.Length + 1];
        Array.Copy(signature, 0, signatureBits, 1, signature.Length);
        request.PrivateKey.Value = signatureBits;

        encoded = request.DecodeValue();
        return Asn1Codec.PemEncodingHelper.DecodeDefault(Asn1Codec.PemEncodingHelper.WrapPemLabel(encoded, "NEW CERTIFICATE REQUEST"));
      }
    }

    /// <summary>
    /// The current certificate must be set; the store is obtained from it, not from CreateStore,
    /// and no Commit is called here.
    /// </summary>
    internal string ExportStoreEntry(byte[] data, long serialNumber)
    {
      IRemoteStore store = (IRemoteStore)state.Source.n();
      return store.Format(data, serialNumber, state.Limit, state.Index, state.Query);
    }

    internal string ParseCertificateIdentifier(string identifier)
    {
      // One-element array used as an output slot by the parser.
      string[] result = new string[1];
      // The `as` cast means a parse result that is not a Certificate leaves the manager with no
      // current certificate.
      state.Source = CertificateHelper.ParseCertificateRequest(identifier, result) as Certificate;
      return result[0];
    }

    internal void ImportPkcs7(byte[] data, string password)
    {
      IRemoteStore store = CreateStore();
      // if PKCS#7 is PEM encoded then extract the certificates
      if (ByteBuffer.m(data, Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("-----BEGIN PKCS7-----")))
      {
        // Conversion happens before StoreBlob so the store receives only the selected certificate
        // bytes, not the PEM text.
        Pkcs7Signer converter = new Pkcs7Signer();
        converter.WriteEntry(12, data, "");
        data = converter.SelectCertificateBytes();
      }

      try
      {
        // The password, provider name and key type all go to the store; Commit still runs if
        // StoreBlob throws.
        store.StoreBlob(data, password, targetName, keyType);
      }
      finally
      {
        store.Commit();
      }
    }

    /// <summary>
    /// Lists every key container of the configured provider, one row per existing key slot, and is
    /// available only on the native path (code 702 otherwise).
    /// </summary>
    internal string GetProviderDetails()
    {
      if (IsManagedCrypto())
      {
        // The provider-level context is opened without a container name; it is used only to
        // enumerate container names.
        uint contextFlags = 0xF0000000u;
        uint enumFlags = 1u;
        byte[] buffer = new byte[1000];
        // One byte is kept free, so the name read from the buffer is zero-terminated.
        int size = buffer.Length - 1;
        // A fresh writer is set before logging, because the Log methods write into state.Output.
        state.Output = new StringWriter();
        CryptoKeyContainer provider = new CryptoKeyContainer();
        provider.AcquireContextInternal(targetName, (string)null, contextFlags);

        while (WinSSL.CryptGetProvParam.Invoke(provider.GetProviderHandle(), 2u, buffer, ref size, enumFlags))
        {
          base.ThrowPendingErrors();
          // The first call passes 1 to start the enumeration; later calls pass 0 to continue it
          // until the call returns false.
          enumFlags = 0u;
          string containerName = ReadNullTerminatedString(buffer);
          CryptoKeyContainer container = new CryptoKeyContainer();
          try
          {
            // Both key slots are queried; a container that cannot be opened is still logged, with
            // key spec 0, no algorithm and size 0.
            container.AcquireContextInternal(targetName, containerName, 0u);
            SaveKeyParameter(container, 1, containerName);
            SaveKeyParameter(container, 2, containerName);
          }
          catch
          {
            // failed to open container
            LogCertificateOperation(containerName, 0, "", 0);
          }

          // size is reset because each call overwrites it with the length of the returned name.
          size = buffer.Length - 1;
        }

        return state.Output.ToString();
      }
      else
      {
        throw new CodecException(702, "Functionality not available on " + ProtocolConstants.GetDotNetFrameworkLabel() + ".");
      }
    }

    /// <summary>
    /// Decodes the buffer from offset 0 up to the length found by searching for a single zero byte.
    /// </summary>
    private string ReadNullTerminatedString(byte[] buffer)
    {
      int length = ByteBuffer.Y(buffer, new byte[1]);
      return Asn1Codec.PemEncodingHelper.DecodeRangeDefault(buffer, 0, length);
    }

    internal void SaveKeyParameter(CryptoKeyContainer container, int keySpec, string containerName)
    {
      // A container with nothing in this slot produces no row.
      if (!container.TryGetUserKey(keySpec) || container.GetKeyHandle() == IntPtr.Zero)
      {
        return;
      }

      int keySize = 0;
      byte[] buffer = new byte[1000];
      int size = buffer.Length;
      string algorithm = "";

      // The first query supplies the algorithm name and the second the key size; a failed query
      // leaves "" or 0 in the logged row.
      if (WinSSL.CryptGetKeyParam.Invoke(container.GetKeyHandle(), 7u, buffer, ref size, 0u))
      {
        algorithm = AesEncryptStream.NormalizeEntryName(FeedParser.FindOidName(3u, buffer, 0, 737, 675), 805, 799);
      }

      if (WinSSL.CryptGetKeyParam.Invoke(container.GetKeyHandle(), 9u, buffer, ref size, 0u))
      {
        keySize = ByteDecoder.DecodeInt(buffer, 0, 919, 951);
      }

      LogCertificateOperation(containerName, keySpec, algorithm, keySize);
    }

    internal void Refresh()
    {
      SetDefaults();
    }

    /// <summary>
    /// Resets the settings that describe the current certificate and store; key length, provider
    /// name, validity and output formats keep their values, so Refresh does not undo them.
    /// </summary>
    private void SetDefaults()
    {
      sourceName = "";
      publicExponent = 65537;
      keyType = 1;
      // Clears the current certificate while keeping the current extension list, since
      // SetCertificate only replaces the list for a non-null value.
      SetCertificate((Certificate)null);
      state.Length = 0;
      storeData = EncodingUtilities.EncodeUtf8("MY");
      state.Authority = "";
      state.Fragment = "";
      state.Val = "";
      // Seeds the password hash from the current timestamp, so each reset gives a different value.
      SetPasswordHash(OaepParameters.GetTimestamp(831, 887).Ticks.ToString());
    }

    /// <summary>
    /// Lists the current user's store names, one per line, through the native enumeration callback
    /// or the registry.
    /// </summary>
    internal string EnumerateStores()
    {
      state.Output = new StringWriter();
      if (IsManagedCrypto())
      {
        // OnStoreEnumerated writes each name; a false result reports the last error as code 279.
        if (!ExtKeyUsageCollection.EnumerateStore(BufferSize64KAlt, IntPtr.Zero, IntPtr.Zero, storeEnumCallback, 364, 300))
        {
          base.ThrowPendingErrors();
          throw new CodecException(279, string.Format("Error enumerating certificate stores: {0}", ByteSourceStream.GetLastErrorText(591, 553)));
        }
      }
      else
      {
        // A missing registry key returns empty output rather than throwing.
        EnumerateRegistryStores(Registry.CurrentUser);
      }

      return state.Output.ToString();
    }

    internal string EnumerateMachineStores()
    {
      state.Output = new StringWriter();
      if (IsManagedCrypto())
      {
        // Same as EnumerateStores but for machine stores, using flag 131072 on the native path and
        // HKEY_LOCAL_MACHINE otherwise.
        if (!ExtKeyUsageCollection.EnumerateStore(131072, IntPtr.Zero, IntPtr.Zero, storeEnumCallback, 889, 825))
        {
          base.ThrowPendingErrors();
          throw new CodecException(279, string.Format("Error enumerating certificate stores: {0}", ByteSourceStream.GetLastErrorText(1, 103)));
        }
      }
      else
      {
        EnumerateRegistryStores(Registry.LocalMachine);
      }

      return state.Output.ToString();
    }

    private void EnumerateRegistryStores(RegistryKey root)
    {
      RegistryKey storesKey = root.OpenSubKey(SystemCertificatesKey);
      if (storesKey == null)
        return;

      string[] storeNames = storesKey.GetSubKeyNames();
      for (int index = 0; index < storeNames.Length; index++)
      {
        // Only the first letter of each name is capitalised, e.g. "my" becomes "My".
        LogMessage(Asn1Codec.PemEncodingHelper.CapitalizeFirstLetter(storeNames[index]));
      }
    }

    /// <summary>
    /// The store is given this manager; rows it writes through the manager's Log methods end up in
    /// state.Output, which is returned after Commit.
    /// </summary>
    internal string DescribeCertificate()
    {
      state.Output = new StringWriter();

      IRemoteStore store = CreateStore();
      try
      {
        store.Attach(this);
      }
      finally
      {
        store.Commit();
      }

      return state.Output.ToString();
    }

    // returns an instance of the certificate store class for the current store type
    private IRemoteStore CreateStore()
    {
      // State.Length picks the class in this order: 11 or 12 always gives Pkcs7Signer; otherwise
      // the native path always gives eV; otherwise 0 or 1 gives CertificateStore, 6 and above
      // CertificateStore2, 2 or 3 Pkcs12CertificateStore. For example, type 4 throws code 271 when
      // IsManagedCrypto is false but gets eV when it is true.
      IRemoteStore store;
      if (state.Length == 11 || state.Length == 12)
      {
        store = new Pkcs7Signer();
      }
      else if (IsManagedCrypto())
      {
        store = new eV();
      }
      else if (state.Length == 0 || state.Length == 1)
      {
        store = new CertificateStore();
      }
      else if (state.Length >= 6)
      {
        store = new CertificateStore2();
      }
      else if (state.Length == 3 || state.Length == 2)
      {
        store = new Pkcs12CertificateStore();
      }
      else
      {
        throw new CodecException(271, "Store type not supported.");
      }

      // Every store is opened with the current store type, store data and password; callers must
      // Commit the returned store.
      store.WriteEntry(state.Length, storeData, state.Authority);
      return store;
    }

    // retrieve the trust status of the certificate chain
    internal void GetTrustStatus(ref int errorStatus, ref int infoStatus)
    {
      // Requires a current certificate; when its context handle is zero both ref values are left
      // as the caller passed them.
      IntPtr chain = IntPtr.Zero;
      IntPtr context = state.Source.JH();
      if (context != IntPtr.Zero)
      {
        try
        {
          try
          {
            // Errors from building the chain or reading its status are reported as code 274; the
            // chain is freed in finally whether or not they occur.
            chain = MelmeTro.FeedOps.FeedOp.GetChainHandle(context, 207, 221);
            CERT_TRUST_STATUS trustStatus = MelmeTro.BeldeVio.Profile.O(chain, 167, 'Â');
            errorStatus = trustStatus.dwErrorStatus;
            infoStatus = trustStatus.dwInfoStatus;
          }
          catch (NSSystemException ex)
          {
            throw new CodecException(ex, 274, ex.Message);
          }
        }
        finally
        {
          if (chain != IntPtr.Zero)
          {
            WinSSL.CertFreeCertificateChain(chain);
          }
        }
      }
    }

    internal int ValidateChain(byte[][] chain)
    {
      return CacheProvider.EvaluateClientTrust(chain, 47, 96);
    }

    /// <summary>
    /// Chooses between the two Mono branches of VerifyCertificates.
    /// </summary>
    internal bool CanUseNativeStore()
    {
      return UnsetElement.IsCfSupported('\u0304', 868);
    }

    /// <summary>
    /// Builds the current certificate's chain, computes one error status and one info status for
    /// it, and writes one row per chain certificate carrying those same values.
    /// </summary>
    internal string VerifyCertificates()
    {
      if (state.Source == null)
      {
        throw new CodecException(272, "A certificate must be specified prior to this operation.");
      }

      state.Output = new StringWriter();
      int errorStatus = 0;
      int infoStatus = 0;
      // The chain is read before the trust check; every branch and the final logging loop use it.
      Certificate[] chain = state.Source.V();

      if (IsManagedCrypto())
      {
        GetTrustStatus(ref errorStatus, ref infoStatus);
      }
      else
      {
        // Starting error status for the non-native checks; each check sets it to 0 only on
        // success, so an unverified chain keeps this value.
        errorStatus = 32;
        // Mono with native support, or Mono on Unix, uses the first branch; everything else,
        // including non-Mono runtimes, checks against the Root and CA stores.
        if (Asn1Codec.SessionBase.RunningOnMono && (CanUseNativeStore() || Environment.OSVersion.Platform == PlatformID.Unix))
        {
          if (CanUseNativeStore())
          {
            byte[][] encodedChain = new byte[chain.Length][];
            for (int index = 0; index < chain.Length; index++)
            {
              encodedChain[index] = chain[index].Yq();
            }

            int result = ValidateChain(encodedChain);
            // Results 1 and 4 count as trusted; any other result becomes the error status as is.
            errorStatus = (result == 1 || result == 4) ? 0 : result;
          }
          else if (Environment.OSVersion.Platform == PlatformID.Unix && hostName != null)
          {
            // Files are tried in list order, and the loop stops at the first file that validates
            // the chain.
            string[] paths = hostName.Split(new char[] { ';' });
            for (int pathIndex = 0; pathIndex < paths.Length; pathIndex++)
            {
              string path = paths[pathIndex];
              Asn1Codec.FileItem file = new Asn1Codec.FileItem(path);
              // Missing or unreadable files are skipped without error.
              if (!file.IsAccessible())
                continue;

              CertificateStore2 store = null;
              lock (storeCache)
              {
                // A cached store is reused only while the file's last-write ticks still equal the
                // value stored with it; a changed file is loaded again and its entry overwritten.
                if (storeCache.ContainsKey(path))
                {
                  CachedStoreEntry cached = (CachedStoreEntry)storeCache[path];
                  // reuse the cached store only if the file is unchanged
                  if (cached.Identifier == file.GetLastWriteTicks())
                  {
                    store = cached.Store;
                  }
                }

                if (store == null)
                {
                  store = new CertificateStore2();
                  store.WriteEntry(6, Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(path), null);
                  CachedStoreEntry cached = new CachedStoreEntry();
                  cached.Store = store;
                  cached.Identifier = file.GetLastWriteTicks();
                  if (storeCache.ContainsKey(path))
                  {
                    storeCache[path] = cached;
                  }
                  else
                  {
                    storeCache.Add(path, cached);
                  }
                }
              }

              // The chain is walked from its last certificate toward the first, and the walk stops
              // at the first certificate that is trusted.
              for (int index = chain.Length - 1; index >= 0; index--)
              {
                Certificate certificate = chain[index];
                EntryMetadata root = null;
                try
                {
                  // Lookup failures are swallowed and treated as no entry, for this lookup and the
                  // one below.
                  root = store.LoadKeyBytes(certificate.Yn(), Asn1Codec.SessionBase.EmptyBytes) as EntryMetadata;
                }
                catch { }

                // Trusted when the first lookup returns an entry with a non-empty category whose
                // payload passes ByteBuffer.r against the certificate's Yq bytes; otherwise the
                // second lookup's entry is tried as an issuer whose payload must verify the
                // certificate's signature.
                if (root != null && !string.IsNullOrEmpty(root.GetCategory()) && ByteBuffer.r(certificate.Yq(), root.GetPayload()))
                {
                  errorStatus = 0;
                  break;
                }

                EntryMetadata issuer = null;
                try
                {
                  issuer = store.LoadKeyBytes(certificate.YH(), Asn1Codec.SessionBase.EmptyBytes) as EntryMetadata;
                }
                catch { }

                if (issuer != null && !string.IsNullOrEmpty(issuer.GetCategory()) && CertificateHelper.VerifyCertificateSignature(certificate.Yq(), issuer.GetPayload()))
                {
                  errorStatus = 0;
                  break;
                }
              }

              // Skips the remaining files once any file has trusted the chain.
              if (errorStatus == 0)
                break;
            }
          }
        }
        else
        {
          // check the last certificate against the Root and CA stores
          Certificate last = chain[chain.Length - 1];
          // Requires a non-empty chain, since only the last element is checked here, first against
          // "Root" and then against "CA" with the same store object reopened for each name.
          CertificateStore store = new CertificateStore();
          string[] storeNames = new string[] { "Root", "CA" };
          for (int index = 0; index < storeNames.Length; index++)
          {
            store.WriteEntry(0, Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(storeNames[index]), string.Empty);
            // Any failure in either lookup is ignored and the next store name is tried; Commit
            // runs for each name, including when break leaves the loop.
            try
            {
              try
              {
                EntryMetadata root = store.LoadKeyBytes(last.Yn(), Asn1Codec.SessionBase.EmptyBytes) as EntryMetadata;
                if (root != null && !string.IsNullOrEmpty(root.GetCategory()) && ByteBuffer.r(last.Yq(), root.GetPayload()))
                {
                  errorStatus = 0;
                  break;
                }

                EntryMetadata issuer = store.LoadKeyBytes(last.YH(), Asn1Codec.SessionBase.EmptyBytes) as EntryMetadata;
                if (issuer != null && !string.IsNullOrEmpty(issuer.GetCategory()) && CertificateHelper.VerifyCertificateSignature(last.Yq(), issuer.GetPayload()))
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
              store.Commit();
            }
          }
        }
      }

      // Rows are logged only after the trust decision, so every certificate in the chain gets the
      // same status.
      for (int index = 0; index < chain.Length; index++)
      {
        Certificate certificate = chain[index];
        LogCertificate(certificate.YJ(), certificate.Yn(), certificate.YH(), certificate.JX(), errorStatus, infoStatus);
      }

      return state.Output.ToString();
    }

    // returns the exported certificate data in the requested export format
    private byte[] GetExportData(string password)
    {
      // Format names are upper-cased, e.g. "pkcs8" selects the encrypted private key export.
      // Empty, "PFX" and "PKCS12" fall through to the store-based export below.
      try
      {
        string format = exportFormats.Length > 0 ? exportFormats[0].ToUpper() : "";
        if (format == "PKCS1" || format == "PEM")
        {
          return Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(CertificateHelper.ExportPrivateKeyPem(state.Source.Yc(), password));
        }

        if (format == "PKCS8")
        {
          return Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(CertificateHelper.ExportEncryptedPrivateKey(state.Source.Yc(), password));
        }

        // Thrown inside the try so it is reported, like helper failures, as code 288 "Cannot
        // export certificate".
        if (format.Length > 0 && format != "PFX" && format != "PKCS12")
        {
          throw new Exception("ExportFormat \"" + format + "\" not supported.");
        }
      }
      catch (Exception ex)
      {
        throw new CodecException(288, "Cannot export certificate: " + CodecException.GetMessage(ex));
      }

      // Store-based export runs outside the try, so its exceptions are not rewrapped.
      IRemoteStore store = (IRemoteStore)state.Source.n();
      return store.GetPayload(password);
    }

    /// <summary>
    /// Writes each enumerated store name and returns false, which stops the enumeration, once
    /// lastError holds a value.
    /// </summary>
    private bool OnStoreEnumerated(IntPtr storeName, uint flags, IntPtr storeInfo, IntPtr reserved, IntPtr argument)
    {
      LogMessage(Marshal.PtrToStringUni(storeName));
      return lastError == null;
    }

    /// <summary>
    /// The Log methods all require state.Output to have been set by the calling operation; each one
    /// forwards to the IEntryWriter, if any, before writing its tab-separated row.
    /// </summary>
    internal void LogCertificate(byte[] encoded, string subject, string issuer, string serialNumber, int errorStatus, int infoStatus)
    {
      if (configuration != null)
        configuration.EmitEntry(encoded, subject, issuer, serialNumber, errorStatus, infoStatus);

      // errorStatus is written in hexadecimal, so the default 32 appears as "20".
      state.Output.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}", subject, issuer, serialNumber, errorStatus, infoStatus);
    }

    internal void LogStoreEntry(byte[] encoded, string subject, string issuer, string serialNumber, bool hasPrivateKey)
    {
      if (configuration != null)
        configuration.WriteEntry(encoded, subject, issuer, serialNumber, hasPrivateKey);

      state.Output.WriteLine("{0}\t{1}\t{2}\t{3}", subject, issuer, serialNumber, hasPrivateKey);
    }

    internal void LogCertificateOperation(string containerName, int keySpec, string algorithm, int keySize)
    {
      if (configuration != null)
        configuration.InsertEntry(containerName, keySpec, algorithm, keySize);

      state.Output.WriteLine("{0}\t{1}\t{2}\t{3}", containerName, keySpec, algorithm, keySize);
    }

    /// <summary>
    /// Forwards result codes to the IEntryWriter only; nothing is added to state.Output.
    /// </summary>
    public override void OnResult(int code, string description)
    {
      if (configuration != null)
        configuration.RemoveEntry(code, description);
    }

    internal void LogMessage(string message)
    {
      if (configuration != null)
        configuration.DeleteEntry(message);

      state.Output.WriteLine(message);
    }

    /// <summary>
    /// Pairs a CA-file store with the file state it was loaded from, for storeCache.
    /// </summary>
    private sealed class CachedStoreEntry
    {
      public CertificateStore2 Store;
      /// <summary>
      /// Last-write ticks of the file when the store was loaded; compared with the file's current
      /// ticks to decide whether the cached store is still usable.
      /// </summary>
      public long Identifier;
    }
  }
}
