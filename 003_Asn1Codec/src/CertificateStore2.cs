/*
 * Holds the settings for one current certificate and its key, and runs certificate-store,
 * key-container and request operations on them. Store work goes through CreateStore, which picks a
 * backend from storeType and from whether the Windows CryptoAPI path is enabled, and the store is
 * closed in a finally block. Methods that produce listings swap in a fresh StringWriter for output
 * and fill it through WriteLine and the Write... helpers. Those helpers also forward each entry to
 * the owner when it implements IPayloadWriter. Named settings are read and written as text through
 * ApplySetting, which stores into the same fields the typed setters use.
 */
using nsoftware.core;
using nsoftware.Sys.Internal.Public;
using Microsoft.Win32;
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec {
  /// <summary>
  /// Keeps the current certificate in aqh. Most settings live in plain fields or in the options
  /// object, and inherited members such as g, n and aqc are used alongside them.
  /// </summary>
  internal sealed class CertificateStore2 : BufferDefaults {
    /// <summary>
    /// Serves as the default key length in bits, copied into keyLength by the constructor.
    /// </summary>
    public const int BufferSize = 1024;

    /// <summary>
    /// Kept in a field so the delegate stays reachable while native store enumeration calls back
    /// into OnStoreEnumerated. It is created only when the instance is not built in fallback mode.
    /// </summary>
    private WinSSL.StoreEnumCallbackDelegate storeEnumCallback;

    /// <summary>
    /// Static, so every instance shares it. It maps a CA bundle path to a StoreEntry, which lets
    /// BuildCertificateChain reuse a parsed bundle instead of reopening the file on each call.
    /// </summary>
    private static Hashtable storeCache = new Hashtable();

    /// <summary>
    /// Returned by reference from GetCertificateList and passed to the store when certificates are
    /// added. It is replaced from the certificate in SetCurrentCertificate, and each item becomes
    /// one requested extension in the managed request path.
    /// </summary>
    private NamespaceList extensions;

    /// <summary>
    /// Passed as the key size to CryptGenKey, to RSACryptoServiceProvider and to the store's add
    /// calls. It starts at 1024.
    /// </summary>
    private int keyLength;

    /// <summary>
    /// Selects the backend in CreateStore and is passed to OpenStore and to the ByteSource built
    /// after a certificate is added.
    /// </summary>
    private int storeType;

    private int validityDays;

    /// <summary>
    /// The name is mapped to an OID for requests and is also given directly to
    /// RSACryptoServiceProvider.SignData, so it must be a hash name that both accept, such as the
    /// default "SHA256".
    /// </summary>
    private string signatureAlgorithm;

    private string reservedText;

    /// <summary>
    /// Given to ColumnTextSetter.i by ref before each key-container operation. The uint it returns
    /// is used as the provider type.
    /// </summary>
    private string providerName;

    /// <summary>
    /// When true, an existing key in the target container is deleted before a new one is generated;
    /// when false, finding one throws error 221.
    /// </summary>
    private bool replaceKey;

    /// <summary>
    /// Holds the bytes from the last ExportCertificateFile call, even when no file name was given,
    /// so the ExportedCert setting can return them.
    /// </summary>
    private byte[] exportedCert;

    /// <summary>
    /// The first entry picks the ExportPublicKeyFile format. For SSH2PUBLICKEY the second entry, if
    /// present, gives the line length.
    /// </summary>
    private string[] outputFormats;

    private StringWriter output;

    /// <summary>
    /// Set only when the owner passed to the constructor implements IPayloadWriter. Every output
    /// helper checks it for null before forwarding.
    /// </summary>
    private IPayloadWriter payloadWriter;

    /// <summary>
    /// When not null or short, a subjectAltName extension built from this text is added to
    /// certificate requests on both request paths.
    /// </summary>
    private string requestSubjectAltNames;

    /// <summary>
    /// Public and writable at any time. Setting it makes IsCryptoApiAvailable return false, which
    /// sends work to the managed and registry code paths.
    /// </summary>
    public bool FallbackMode;

    private Qbd.CertificateOptions options = new Qbd.CertificateOptions();

    internal bool IsCryptoApiAvailable() {
      // Both conditions must hold, so the inherited s flag alone cannot enable the CryptoAPI paths
      // once FallbackMode is true.
      bool available = BufferDefaults.s && !FallbackMode;
      return available;
    }

    private void InitializeCallback() {
      storeEnumCallback = new WinSSL.StoreEnumCallbackDelegate(OnStoreEnumerated);
    }

    internal CertificateStore2(object owner, object context)
      : this(owner, context, false) {
    }

    /// <summary>
    /// Assigns every field a starting value, then runs ResetDefaults last, which overrides several
    /// of them. As a result aqh ends up null, options.a becomes 1 and g becomes 65537, while the
    /// extensions list created here is kept.
    /// </summary>
    internal CertificateStore2(object owner, object context, bool fallbackMode)
      : base(context) {
      aqh = new ByteSource();
      extensions = new NamespaceList();
      keyLength = BufferSize;
      options.v = 3;
      options.a = 0;
      g = 0;
      storeType = 0;
      validityDays = 365;
      options.R = 0;
      options.W = "";
      options.L = "";
      options.J = "";
      signatureAlgorithm = "SHA256";
      options.o = "";
      options.M = "";
      reservedText = "";
      providerName = "Microsoft Base Cryptographic Provider v1.0";
      replaceKey = false;
      n = TextCodec3.EncodeDefault("MY");
      exportedCert = BufferDefaults.v;
      outputFormats = new string[1] {
        "PEM"
      };
      options.U = new string[1] {
        "PFX"
      };
      // A semicolon-separated list of CA bundle paths. BuildCertificateChain tries them in order
      // on Unix when no platform chain check is available.
      options.C = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
      output = null;
      payloadWriter = null;
      requestSubjectAltNames = "";
      FallbackMode = false;
      if (owner is IPayloadWriter) {
        payloadWriter = (IPayloadWriter)owner;
      }
      // Assigned after the default above so the argument wins. The callback is only needed for
      // native enumeration, so it is skipped in fallback mode.
      FallbackMode = fallbackMode;
      if (!fallbackMode) {
        InitializeCallback();
      }
      ResetDefaults();
    }

    internal NamespaceList GetCertificateList() {
      return extensions;
    }

    internal ByteSource GetCurrentCertificate() {
      return aqh;
    }

    /// <summary>
    /// Passing null clears aqh but leaves extensions as they were, so a later request still uses
    /// the previous list.
    /// </summary>
    internal void SetCurrentCertificate(ByteSource certificate) {
      aqh = certificate;
      if (certificate != null) {
        extensions = certificate.qh();
      }
    }

    internal void SetStoreType(int value) {
      storeType = value;
    }

    internal int GetStoreType() {
      return storeType;
    }

    internal void SetCertificateBytes(byte[] value) {
      // Covers the whole array. A null value throws NullReferenceException when Length is read,
      // before anything is stored.
      SetCertificateBytesRange(value, 0, value.Length);
    }

    internal void SetCertificateBytesRange(byte[] value, int offset, int length) {
      n = TextCodec3.CopySegment(value, offset, length);
    }

    internal byte[] GetCompressionId() {
      object storeName = n;
      return (byte[])storeName;
    }

    internal void SetStoreName(string value) {
      options.o = value;
    }

    /// <summary>
    /// Returns options.o through an as cast, so the result is null if options.o does not hold a
    /// string.
    /// </summary>
    internal string IsFlagSet() {
      return options.o as string;
    }

    internal int GetValidityDays() {
      return validityDays;
    }

    internal void SetValidityDays(int value) {
      validityDays = value;
    }

    /// <summary>
    /// Returns the key length in bits, the same value SetKeyLength stores.
    /// </summary>
    internal int GetSignerCertificate() {
      return keyLength;
    }

    internal void SetKeyLength(int value) {
      keyLength = value;
    }

    internal int GetKeyType() {
      int keyType = options.a;
      return keyType;
    }

    internal void SetKeyType(int value) {
      // Only 1 and 2 are accepted. Any other value, for example 0, throws error 202 and leaves
      // options.a unchanged.
      bool valid = value == 2 || value == 1;
      if (!valid) {
        throw new PgpException(202, "KeyType must be either 1 or 2.");
      }
      options.a = value;
    }

    internal string GetProviderName() {
      return providerName;
    }

    internal void SetProviderName(string value) {
      providerName = value;
    }

    internal int GetPublicExponent() {
      return g;
    }

    internal void SetPublicExponent(int value) {
      g = value;
    }

    internal void SetFriendlyName(string value) {
      // Null is stored as an empty string, so readers never see null here.
      options.L = (value != null) ? value : "";
    }

    internal void SetDistinguishedName(string value) {
      // Null is treated as an empty string before it is passed to TextCodec3.X with 8, and the
      // converted result is what gets stored.
      if (value == null) {
        value = "";
      }
      options.J = (string)(object)TextCodec3.X(8, value);
    }

    internal void SetSignatureAlgorithm(string value) {
      signatureAlgorithm = ((value != null) ? value : "");
    }

    internal string GetSignatureAlgorithm() {
      return signatureAlgorithm;
    }

    internal string GetCACertFilePaths() {
      return (string)options.C;
    }

    internal void SetCACertFilePaths(string value) {
      options.C = value;
    }

    /// <summary>
    /// Each known name is matched with setting.X. When setting.t() is true the branch returns the
    /// current value as text. Otherwise it stores the value taken from the setting and falls
    /// through to the empty-string return at the end. Names that match no branch are passed to the
    /// base class.
    /// </summary>
    protected internal override string ApplySetting(ConfigEntry2 setting) {
      if (setting.X("CertValidityTime")) {
        if (setting.t()) {
          return GetValidityDays().ToString();
        }
        // No range check is applied, so zero or negative day counts reach the store unchanged.
        SetValidityDays(setting.C());
      }
      else if (setting.X("CertValidityOffset")) {
        if (setting.t()) {
          return options.R.ToString();
        }
        options.R = setting.C();
      }
      else if (setting.X("CertKeyLength")) {
        if (setting.t()) {
          return GetSignerCertificate().ToString();
        }
        SetKeyLength(setting.C());
      }
      else if (setting.X("CSP")) {
        if (setting.t()) {
          return GetProviderName();
        }
        SetProviderName(setting.W());
      }
      else if (setting.X("CertKeyType")) {
        if (setting.t()) {
          return GetKeyType().ToString();
        }
        SetKeyType(setting.C());
      }
      else if (setting.X("CertFriendlyName")) {
        // Read-only. A write matches this branch and does nothing, and a read with no certificate
        // also returns an empty string.
        if (setting.t() && aqh != null) {
          return aqh.qr();
        }
      }
      else if (setting.X("CertificateOutputFormat")) {
        if (setting.t()) {
          // Joins entries with "|", so {"SSH2PUBLICKEY","64"} reads back as "SSH2PUBLICKEY|64".
          return TextCodec3.JoinWithSeparator(outputFormats, "|");
        }
        // Replaces the whole array, so writing "PEM" alone also drops any line-length entry set
        // earlier.
        outputFormats = TextCodec3.V(setting.W(), "|", true);
      }
      else if (setting.X("ExportFormat")) {
        if (setting.t()) {
          return TextCodec3.JoinWithSeparator(options.U, "|");
        }
        options.U = (string[])TextCodec3.V(setting.W(), "|", true);
      }
      else if (setting.X("CertComment")) {
        if (setting.t()) {
          return options.W;
        }
        options.W = setting.W();
      }
      else if (setting.X("ImportCertAction")) {
        if (setting.t()) {
          return options.v.ToString();
        }
        options.v = setting.C();
      }
      else if (setting.X("CertSignatureAlgorithm")) {
        if (setting.t()) {
          return GetSignatureAlgorithm();
        }
        SetSignatureAlgorithm(setting.W());
      }
      else if (setting.X("ReplaceKey")) {
        if (setting.t()) {
          return replaceKey.ToString();
        }
        replaceKey = setting.u();
      }
      else if (setting.X("KeyFormat")) {
        if (setting.t()) {
          // SequenceCounter is reached through the type name, so this setting is shared by every
          // instance, not only this one.
          return CertificateHelper.SequenceCounter.ToString();
        }
        CertificateHelper.SequenceCounter = setting.C();
      }
      else if (setting.X("RequestSubjectAltNames")) {
        if (setting.t()) {
          return requestSubjectAltNames;
        }
        requestSubjectAltNames = setting.b();
      }
      else if (setting.X("CertUsageFlags")) {
        if (setting.t()) {
          return ((aqh != null) ? aqh.JN().ToString() : "0");
        }
        // With no current certificate the write is silently ignored.
        if (aqh != null) {
          // The value from aqh.V() is saved and put back in the finally block, so m(true) stays in
          // effect only for this one write, even when the write throws.
          bool previous = aqh.V();
          try {
            aqh.m(true);
            aqh.fm(setting.C());
          }
          finally {
            aqh.m(previous);
          }
        }
      }
      else if (setting.X("CertUsage")) {
        if (setting.t()) {
          return ((aqh != null) ? aqh.Jh() : "");
        }
        if (aqh != null) {
          bool previous = aqh.V();
          try {
            aqh.m(true);
            aqh.z(setting.W());
          }
          finally {
            aqh.m(previous);
          }
        }
      }
      else if (setting.X("SubjectAltNames")) {
        if (setting.t()) {
          return ((aqh != null) ? aqh.qP() : "");
        }
        if (aqh != null) {
          bool previous = aqh.V();
          try {
            aqh.m(true);
            aqh.j(setting.W());
          }
          finally {
            aqh.m(previous);
          }
        }
      }
      else if (setting.X("CertIsGenerated") && setting.t()) {
        return (aqh != null && aqh.JO()).ToString();
      }
      else if (setting.X("ExportedCert")) {
        // Answers reads and writes alike. When exportedCert holds any non-ASCII byte, it is first
        // passed through TextCodec3.P with 8 before being decoded to text.
        return TextCodec3.DecodeAsciiOrLatin1(TextCodec3.HasNonAsciiByte(exportedCert) ? TextCodec3.P(8, exportedCert) : exportedCert);
      }
      else if (setting.X("CACertFilePaths")) {
        if (setting.t()) {
          return options.C;
        }
        options.C = setting.b();
      }
      else {
        return base.ApplySetting(setting);
      }
      return "";
    }

    internal void LoadCertificate(string text) {
      SetCurrentCertificate(new ByteSource(text));
    }

    /// <summary>
    /// Builds the public key or certificate bytes in the format chosen by outputFormats[0], then
    /// writes them to fileName. An empty format list falls into the PEM case.
    /// </summary>
    internal void ExportPublicKeyFile(string fileName) {
      if (aqh == null) {
        throw new PgpException(272, "A certificate must be specified prior to this operation.");
      }
      string format = "";
      if (outputFormats.Length > 0) {
        format = GeneralSettings.A<string>(outputFormats[0], 'ɘ', 518);
      }
      object data = BufferDefaults.v;
      switch (format) {
        case "OPENSSHPUBLICKEY":
        case "SSH2PUBLICKEY": {
          // Builds an SSH key blob. Type 1 writes the "ssh-rsa" name followed by two values from
          // the key; type 2 writes an empty name followed by four values.
          PacketBuffer packet = new PacketBuffer();
          if (aqh.qA() == 1) {
            packet.yp("ssh-rsa");
            IDecryptorFactory rsaKey = (IDecryptorFactory)aqh.Jt();
            packet.WritePayload(rsaKey.y().q());
            packet.WritePayload(rsaKey.J().q());
          }
          else if (aqh.qA() == 2) {
            packet.yp("");
            IResponseFactory dsaKey = (IResponseFactory)aqh.Jt();
            packet.WritePayload(dsaKey.DD().k().q());
            packet.WritePayload(dsaKey.DD().Z().q());
            packet.WritePayload(dsaKey.DD().Dv().q());
            packet.WritePayload(dsaKey.GetY().q());
          }
          if (TripleDesHelper.MatchStrings<string, string>(format, "SSH2PUBLICKEY", 512, 562)) {
            // 72 characters is the default wrap width. A second format entry replaces it, so
            // "SSH2PUBLICKEY|64" wraps at 64.
            int lineLength = 72;
            if (outputFormats.Length > 1) {
              lineLength = KeyStoreEntry.LookupTableIndex<string>(outputFormats[1], '˫', 670);
            }
            // Wraps the blob under an "SSH2 PUBLIC KEY" header, with options.W (the CertComment
            // setting) passed as the comment.
            data = TextCodec3.J(packet.V(), "SSH2 PUBLIC KEY", 4, lineLength, options.W);
          }
          else {
            // Builds the single-line form: a type prefix, then the encoded blob with "\r\n"
            // handled by MessageBuilder.Format. options.W is added only when it is non-empty.
            string prefix = "";
            if (aqh.qA() == 1) {
              prefix = "ssh-rsa ";
            }
            else if (aqh.qA() == 2) {
              prefix = "ssh-dsa ";
            }
            string line = AtomFeed.ConcatValues<string, string>(prefix, MessageBuilder.Format<string, string, string>(TextCodec3.DecodeDefaultText(TextCodec3.ToBytesOrNull(packet.V())) as string, "\r\n", "", 744, 'ʊ') as string, 902, 959) as string;
            if (StringLengthHelper.LengthOf<string>(options.W, 572, 543) > 0) {
              line = MessageBuilder.Format<string, string, string>(line, " ", options.W, 108, '\r') as string;
            }
            data = TextCodec3.EncodeDefault(line);
          }
          break;
        }
        case "XML":
          data = aqh.X();
          break;
        case "P7B":
          data = aqh.b();
          break;
        case "PEM":
        case "":
          data = aqh.K();
          break;
        default:
          // Reached before any file is opened, so an unsupported format never creates or truncates
          // the target file.
          throw new PgpException(202, Formatter.Format<string, object>("CertificateOutputFormat \"{0}\" not supported.", format, 651, 738) as string);
      }
      FileDataSink sink = null;
      try {
        try {
          sink = new FileDataSink(fileName);
          sink.Write((byte[])data);
        }
        catch (PgpException) {
          if (sink == null) {
            throw new PgpException(BufferDefaults.t, "Can't open certificate file.");
          }
          throw new PgpException(305, "Can't read from certificate file.");
        }
      }
      finally {
        // Closes the file on every path, including after either rethrow above.
        if (sink != null) {
          sink.Close();
        }
      }
    }

    /// <summary>
    /// Opens the store, asks it to add a new certificate for subject, and closes it even if the add
    /// throws. Only after a successful add is aqh replaced with a ByteSource that names the same
    /// store type, n, options.o and the subject. If the add fails, aqh keeps its old value.
    /// </summary>
    internal void CreateSelfSignedCertificate(string subject, int serialNumber) {
      INetworkService store = CreateStore();
      try {
        // The current certificate's aqh.r() is passed when one is set, otherwise null. options.R
        // is the CertValidityOffset setting.
        store.AddCertificate(subject, serialNumber, options.R, validityDays, null, aqh == null ? null : aqh.r(), GetCertificateList(), providerName, keyLength, signatureAlgorithm);
      }
      finally {
        store.CloseStore();
      }
      aqh = new ByteSource(storeType, n, (string)options.o, subject);
    }

    /// <summary>
    /// Like CreateSelfSignedCertificate, but hands the current aqh itself to
    /// AddPrivateKeyCertificate. Afterwards aqh is rebuilt from the store type, n, options.o and
    /// subject.
    /// </summary>
    internal void ReplaceCertificate(string subject, int serialNumber) {
      INetworkService store = CreateStore();
      try {
        store.AddPrivateKeyCertificate(subject, serialNumber, options.R, validityDays, aqh, null, GetCertificateList(), providerName, keyLength, signatureAlgorithm);
      }
      finally {
        store.CloseStore();
      }
      aqh = new ByteSource(storeType, n, (string)options.o, subject);
    }

    /// <summary>
    /// Requires a current certificate. After aqh.W() runs, aqh is cleared; the extensions list is
    /// left as it was.
    /// </summary>
    internal void DeleteCertificate() {
      if (aqh == null) {
        throw new PgpException(272, "A certificate must be specified prior to this operation.");
      }
      aqh.W();
      SetCurrentCertificate(null);
    }

    internal void AddPrivateKey(string certObjId, string extensionOid, string value) {
      INetworkService store = CreateStore();
      try {
        // options.v is the ImportCertAction setting, 3 unless changed.
        store.ImportPfx(certObjId, extensionOid, value, options.v);
      }
      finally {
        store.CloseStore();
      }
    }

    internal void ExportCertificateFile(string fileName, string password) {
      // Runs outside the try below, but ExportKeyData already wraps its format errors as 288. The
      // bytes are kept in exportedCert even when no file is written.
      exportedCert = ExportKeyData(password);
      try {
        // A null or short file name skips the write, so callers can export only to the
        // ExportedCert setting.
        if (!TextCodec3.IsNullOrShort(fileName)) {
          GcmCipher.SaveToFile<string>(fileName, exportedCert, 'ť', 'Ģ');
        }
      }
      catch (Exception ex) {
        string message = AtomFeed.ConcatValues<string, string>("Cannot export certificate: ", PgpException.Y(ex), 528, 553) as string;
        throw new PgpException(288, message);
      }
    }

    /// <summary>
    /// Creates or opens the named key container and generates a key of type options.a with
    /// keyLength bits. The native CryptoAPI is used when available, RSACryptoServiceProvider
    /// otherwise.
    /// </summary>
    internal void CreateKeyContainer(string containerName) {
      string provider = providerName;
      uint providerType = ColumnTextSetter.i(ref provider);
      if (IsCryptoApiAvailable()) {
        IntPtr context = IntPtr.Zero;
        IntPtr key = IntPtr.Zero;
        try {
          // Tries to open an existing keyset first. Only if that fails does it retry with flag 8,
          // and a second failure throws error 221 with the system error text.
          if (!WinSSL.CryptAcquireContext.Invoke(ref context, containerName, provider, providerType, 0u)) {
            if (!WinSSL.CryptAcquireContext.Invoke(ref context, containerName, provider, providerType, 8u)) {
              string message = Formatter.Format<string, object>("Could not create new keyset: {0}", QueryStringReader.J(426, 503), 778, 867) as string;
              throw new PgpException(221, message);
            }
          }
          // A key of this type already present is an error unless replaceKey is set, in which case
          // the container is deleted before the new key is made.
          if (WinSSL.CryptGetUserKey.Invoke(context, options.a, ref key)) {
            if (!replaceKey) {
              throw new PgpException(221, "Could not generate key: a key with that name already exists.");
            }
            DeleteKeyContainer(containerName);
          }
          // CryptGenKey takes the key size in the upper 16 bits of its flags word. For 2048 bits
          // this gives 2048 << 16 | 1 = 134217729.
          if (!WinSSL.CryptGenKey.Invoke(context, options.a, (uint)((keyLength << 16) | 1), ref key)) {
            string message = "Could not generate key: " + (QueryStringReader.J(964, 921) as string);
            throw new PgpException(222, message);
          }
        }
        finally {
          // Releases whichever handles were actually obtained, so an early throw does not leak the
          // context.
          if (context != IntPtr.Zero) {
            WinSSL.CryptReleaseContext.Invoke(context, 0u);
          }
          if (key != IntPtr.Zero) {
            WinSSL.CryptDestroyKey.Invoke(key);
          }
        }
      }
      else {
        CspKeyContainerInfo containerInfo = new CspKeyContainerInfo(new CspParameters((int)providerType, provider, containerName));
        // Does the same existence check and replaceKey rule as the native branch, using container
        // info.
        if (SymmetricDecryptor2.F<CspKeyContainerInfo>(containerInfo, 'ƥ', 440)) {
          if (!replaceKey) {
            throw new PgpException(221, "Could not generate key: a key with that name already exists.");
          }
          DeleteKeyContainer(containerName);
        }
        CspParameters cspParams = new CspParameters((int)providerType, provider, containerName);
        cspParams.KeyNumber = options.a;
        // Constructing the provider with these parameters is what generates the key in the named
        // container; no further call is made.
        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keyLength, cspParams);
      }
    }

    internal void DeleteKeyContainer(string containerName) {
      string provider = providerName;
      uint providerType = ColumnTextSetter.i(ref provider);
      if (IsCryptoApiAvailable()) {
        IntPtr context = IntPtr.Zero;
        try {
          // Opening the container with flag 16 is the whole delete operation. Failure throws error
          // 221, and any context handle returned is released in finally.
          if (!WinSSL.CryptAcquireContext.Invoke(ref context, containerName, provider, providerType, 16u)) {
            throw new PgpException(221, "Could not delete keyset.");
          }
        }
        finally {
          if (context != IntPtr.Zero) {
            WinSSL.CryptReleaseContext.Invoke(context, 0u);
          }
        }
      }
      else {
        // Opens the container through the managed provider, calls the Asn1IA5Reader helper with
        // false, then clears the provider.
        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(new CspParameters((int)providerType, provider, containerName));
        Asn1IA5Reader.O<RSACryptoServiceProvider>(rsa, false, 'ŕ', 'ċ');
        rsa.Clear();
      }
    }

    /// <summary>
    /// Returns a PEM "NEW CERTIFICATE REQUEST" signed with the key in keyContainer. The CryptoAPI
    /// branch creates the container when opening it fails. The managed branch requires the
    /// container to exist and also adds every entry from the extensions list.
    /// </summary>
    internal string CreateCertificateRequest(string subject, string keyContainer) {
      if (IsCryptoApiAvailable()) {
        ByteBuffer3 buffer = new ByteBuffer3();
        CAPIBlob subjectBlob = new CAPIBlob();
        ColumnTextSetter context = new ColumnTextSetter();
        try {
          context.X(providerName, keyContainer);
          context.N(options.a);
        }
        catch {
          CreateKeyContainer(keyContainer);
          context.X(providerName, keyContainer);
          context.N(options.a);
        }
        try {
          CHTTPContextWrapper.WriteEncodedName<CAPIBlob, string>(subjectBlob, subject, 1001, 904);
        }
        catch (NSSystemException ex) {
          throw new PgpException(ex, 283, AttributeCodec.ExtractErrorMessage<Exception>(ex, 423, 501));
        }
        // Version 0 with no attributes. Any subjectAltName extension is passed separately to the
        // signing helper below, not through cAttribute.
        CERT_REQUEST_INFO requestInfo = default(CERT_REQUEST_INFO);
        requestInfo.Subject = LineReader.FetchBlob<CAPIBlob>(subjectBlob, 589, 514);
        requestInfo.cAttribute = 0;
        requestInfo.dwVersion = 0;
        int encodingType = 1000;
        try {
          ArchiveSession.ExportPublicKeyInfo(encodingType, context.a(), options.a, ref requestInfo.SubjectPublicKeyInfo, 610, 'ȹ');
        }
        catch (NSSystemException ex) {
          throw new PgpException(ex, 283, AttributeCodec.ExtractErrorMessage<Exception>(ex, 565, 615));
        }
        // The OID is passed to native code as a NUL-terminated byte string, hence the appended
        // "\0".
        byte[] algorithmOid = (byte[])TextCodec3.EncodeDefault(CertificateHelper.MapSignatureAlgorithmOid(GetSignatureAlgorithm()) + "\0");
        // The output buffer is fixed at 2000 bytes. length goes in as the capacity and comes back
        // by ref as the encoded size.
        int length = 2000;
        byte[] encoded = new byte[length];
        try {
          if (!TextCodec3.IsNullOrShort(requestSubjectAltNames)) {
            SubjectAltNameCollection altNames = (SubjectAltNameCollection)CertificateHelper.ParseSubjectAltNames(requestSubjectAltNames);
            BerCodec extension = new BerCodec();
            extension.BeginSequence();
            extension.WriteObjectIdentifier("2.5.29.17");
            extension.WriteOctetString(altNames.W());
            BerCodec extensionList = new BerCodec();
            extensionList.BeginSequence();
            extensionList.WriteDecoderContent(extension);
            byte[] extensionBytes = extensionList.GetEncodedBytes();
            // 1.2.840.113549.1.9.14 is the PKCS#9 extensionRequest attribute, which carries the
            // extension list inside the request.
            byte[] attributeOid = (byte[])TextCodec3.EncodeDefault("1.2.840.113549.1.9.14");
            SignatureReference.r(context.a(), options.a, algorithmOid, requestInfo, encoded, extensionBytes, attributeOid, ref length, '\u0090', 'Ð');
          }
          else {
            DsaParams.V(context.a(), options.a, algorithmOid, requestInfo, encoded, ref length, 512, 573);
          }
        }
        catch (NSSystemException ex) {
          throw new PgpException(ex, U, AttributeCodec.ExtractErrorMessage<Exception>(ex, 239, 189));
        }
        // Trims the 2000-byte buffer to the size reported by the signing call, so no trailing
        // zeros reach the PEM text.
        encoded = (byte[])TextCodec3.CopySegment(encoded, 0, length);
        buffer.K(TextCodec3.z(encoded, "NEW CERTIFICATE REQUEST"));
        return TextCodec3.DecodeDefaultText(buffer.r()) as string;
      }
      string provider = providerName;
      uint providerType = ColumnTextSetter.i(ref provider);
      CspKeyContainerInfo containerInfo = new CspKeyContainerInfo(new CspParameters((int)providerType, provider, keyContainer));
      // Unlike the CryptoAPI branch, a missing container here is an error rather than being
      // created.
      if (!SymmetricDecryptor2.F<CspKeyContainerInfo>(containerInfo, 'Ô', 201)) {
        throw new PgpException(221, "Could not find key: a key with that name does not exist.");
      }
      CspParameters cspParams = new CspParameters((int)providerType, provider, keyContainer);
      cspParams.KeyNumber = options.a;
      RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(cspParams);
      RSAParameters rsaParameters = RsaExporter.j<RSA>(rsa, false, 1004, 'υ');
      DigestPairCodec publicKey = new DigestPairCodec();
      ((Asn1Reader)publicKey.LeftItem).Data = new BigNumber2(1, rsaParameters.Modulus).q();
      ((Asn1Reader)publicKey.RightItem).Data = new BigNumber2(1, rsaParameters.Exponent).q();
      byte[] encodedKey = publicKey.W() as byte[];
      // A BIT STRING value starts with an unused-bits count. Prepending one zero byte means a
      // 140-byte key encoding becomes 141 bytes.
      byte[] keyBits = new byte[encodedKey.Length + 1];
      ServerEventForwarder.o<Array, Array>(encodedKey, 0, keyBits, 1, encodedKey.Length, 969, 'Ξ');
      ConfigTripleSequence request = new ConfigTripleSequence();
      request.PrimaryBlock.i.Q = CertificateHelper.r(subject);
      // 1.2.840.113549.1.1.1 is the rsaEncryption algorithm identifier.
      request.PrimaryBlock.O.N.X.K = "1.2.840.113549.1.1.1";
      request.PrimaryBlock.O.j.r = keyBits;
      BerCodec requestedExtensions = null;
      // Each list item becomes SEQUENCE { OID from GetLabel, OCTET STRING of GetData }. The outer
      // sequence is created lazily, so no attribute is added when there are no extensions.
      for (int i = 0; i < extensions.ItemCount(); i++) {
        BinaryAttachment extension = (BinaryAttachment)KeyedModeTransform.GetListItem<ArrayList>(extensions, i, 949, '\u0381');
        BerCodec entry = new BerCodec();
        entry.BeginSequence();
        entry.WriteObjectIdentifier(extension.GetLabel());
        entry.WriteOctetString(extension.GetData());
        if (requestedExtensions == null) {
          requestedExtensions = new BerCodec();
          requestedExtensions.BeginSequence();
        }
        requestedExtensions.WriteDecoderContent(entry);
      }
      if (!TextCodec3.IsNullOrShort(requestSubjectAltNames)) {
        SubjectAltNameCollection altNames = (SubjectAltNameCollection)CertificateHelper.ParseSubjectAltNames(requestSubjectAltNames);
        BerCodec entry = new BerCodec();
        entry.BeginSequence();
        entry.WriteObjectIdentifier("2.5.29.17");
        entry.WriteOctetString(altNames.W());
        if (requestedExtensions == null) {
          requestedExtensions = new BerCodec();
          requestedExtensions.BeginSequence();
        }
        requestedExtensions.WriteDecoderContent(entry);
      }
      // Adds the extensionRequest attribute only when at least one extension or subjectAltName was
      // written.
      if (requestedExtensions != null) {
        EncryptedKeyInfo attribute = new EncryptedKeyInfo();
        Asn1Reader values = new Asn1DeferredReader();
        ((Asn1DeferredReader)values).t(requestedExtensions.GetEncodedBytes());
        attribute.algorithm.K = "1.2.840.113549.1.9.14";
        attribute.encryptedData.Y((Asn1DeferredReader)values);
        request.PrimaryBlock.r.Y(attribute);
      }
      request.SecondaryBlock.X.K = CertificateHelper.MapSignatureAlgorithmOid(GetSignatureAlgorithm());
      // Signs the encoded primary block with the named hash. The signature then gets the same
      // leading zero byte as the key so it can be stored as a BIT STRING.
      byte[] signature = (byte[])rsa.SignData(request.PrimaryBlock.W(), GetSignatureAlgorithm());
      byte[] signatureBits = new byte[signature.Length + 1];
      Array.Copy(signature, 0, signatureBits, 1, signature.Length);
      request.TrailerBlock.r = signatureBits;
      byte[] value = (byte[])request.W();
      return TextCodec3.DecodeDefaultText(TextCodec3.z(value, "NEW CERTIFICATE REQUEST")) as string;
    }

    /// <summary>
    /// Hands the data, the offset from options.R, validityDays and signatureAlgorithm to the store
    /// reached through aqh.t(), so a current certificate must be set.
    /// </summary>
    internal string ComputeSignature(byte[] data, long length) {
      object store = aqh.t();
      return ((INetworkService)store).CreateCertificateRequest(data, length, options.R, validityDays, signatureAlgorithm) as string;
    }

    internal string LoadCertificateStore(string certObjId) {
      string[] names = new string[1];
      // The one-element array receives a name from the parser. aqh is replaced with the parsed
      // result, and the name is returned.
      aqh = CertificateHelper.ParseCertificateRequest(certObjId, names);
      return names[0];
    }

    internal void ImportPkcs7Data(byte[] cert, string certObjId) {
      INetworkService store = CreateStore();
      // PEM-wrapped PKCS#7 input is opened as store type 12 and reduced to the bytes FindChainRoot
      // returns before being installed.
      if (ByteBuffer3.Q(cert, TextCodec3.EncodeAsciiOrLatin1Bytes("-----BEGIN PKCS7-----"))) {
        Pkcs7Reader reader = new Pkcs7Reader();
        reader.OpenStore(12, cert, "");
        cert = reader.FindChainRoot();
      }
      try {
        // options.a decides which key slot the certificate is bound to in the provider.
        store.InstallCspKeyCertificate(cert, certObjId, providerName, options.a);
      }
      finally {
        store.CloseStore();
      }
    }

    internal string ListProviders() {
      // Needs the native CryptoAPI and throws otherwise, since container enumeration has no
      // managed counterpart here.
      if (!IsCryptoApiAvailable()) {
        throw new PgpException(BufferDefaults.r, "Functionality not available on " + ProtocolConstants.GetNetVersion() + ".");
      }
      uint contextFlags = 4026531840u;
      uint enumFlags = 1u;
      byte[] buffer = new byte[1000];
      // One byte less than the buffer is offered, so the final byte stays zero and every name read
      // from the buffer has a terminator.
      int size = buffer.Length - 1;
      output = new StringWriter();
      ColumnTextSetter context = new ColumnTextSetter();
      context.b(providerName, null, contextFlags);
      string containerName = "";
      // The flag is 1 on the first call and 0 on every later call, so enumeration starts once and
      // then continues until the call returns false.
      while (WinSSL.CryptGetProvParam.Invoke(context.a(), 2u, buffer, ref size, enumFlags)) {
        base.IsFlagSet();
        enumFlags = 0u;
        containerName = ReadNullTerminatedString(buffer);
        ColumnTextSetter keyContext = new ColumnTextSetter();
        // Writes one line for key slot 1 and one for slot 2. If the container cannot be opened, a
        // single line with slot 0, an empty algorithm and 0 bits is written instead.
        try {
          keyContext.b(providerName, containerName, 0u);
          WriteKeyParameter(keyContext, 1, containerName);
          WriteKeyParameter(keyContext, 2, containerName);
        }
        catch {
          WriteKeyInfo(containerName, 0, "", 0);
        }
      }
      return PrimaryChannel.ConvertToString<object>(output, 157, 'Ö') as string;
    }

    private string ReadNullTerminatedString(byte[] buffer) {
      // Decodes only the bytes before the position ByteBuffer3.l reports for a one-byte zero
      // pattern, which drops the terminator and any leftover bytes from earlier entries.
      int length = ByteBuffer3.l(buffer, new byte[1]);
      return TextCodec3.DecodeWithDefaultEncoding(buffer, 0, length) as string;
    }

    internal void WriteKeyParameter(ColumnTextSetter context, int keySpec, string containerName) {
      // Writes nothing when the slot cannot be selected or has no key handle.
      if (context.r(keySpec) && context.W() != IntPtr.Zero) {
        int bits = 0;
        byte[] buffer = new byte[1000];
        int size = buffer.Length;
        string algorithm = "";
        // Parameter 7 gives an algorithm identifier that is turned into OID text, and parameter 9
        // gives the bit count as a 32-bit integer. A failed query leaves "" or 0 in the line.
        if (WinSSL.CryptGetKeyParam.Invoke(context.W(), 7u, buffer, ref size, 0u)) {
          algorithm = DialupConnection.NormalizeValue<string>(SecureHandle.FindOidString(3u, buffer, 0, 764, 'ʾ'), 793, 816) as string;
        }
        if (WinSSL.CryptGetKeyParam.Invoke(context.W(), 9u, buffer, ref size, 0u)) {
          bits = TransportBase.ReadInt32(buffer, 0, 653, 694);
        }
        WriteKeyInfo(containerName, keySpec, algorithm, bits);
      }
    }

    internal void Reset() {
      ResetDefaults();
    }

    /// <summary>
    /// Shared by the constructor and Reset. Clears the current certificate and restores the
    /// store-related fields. The distinguished name is set to text derived from the current time.
    /// </summary>
    private void ResetDefaults() {
      reservedText = "";
      g = 65537;
      options.a = 1;
      SetCurrentCertificate(null);
      storeType = 0;
      n = TextCodec3.EncodeDefault("MY");
      options.o = "";
      options.M = "";
      options.L = "";
      DateTime now = TokenBuffer.CurrentTimestamp(212, 159);
      SetDistinguishedName("" + Block16CipherTransform.ComputeTickValue(ref now, 515, 'ɗ'));
    }

    internal string EnumerateCurrentUserStores() {
      output = new StringWriter();
      if (IsCryptoApiAvailable()) {
        // Enumerates system stores natively. Each name reaches OnStoreEnumerated, which writes it
        // to output, and a false return becomes error 279.
        if (!PriorityFrame.EnumerateCertStore<WinSSL.StoreEnumCallbackDelegate>(65536, IntPtr.Zero, IntPtr.Zero, storeEnumCallback, 102, 9)) {
          base.IsFlagSet();
          string message = Formatter.Format<string, object>("Error enumerating certificate stores: {0}", QueryStringReader.J(933, 1016), 969, 928) as string;
          throw new PgpException(279, message);
        }
      }
      else {
        // Without the CryptoAPI, store names are read from registry subkeys instead.
        WriteStoreNames(Registry.CurrentUser);
      }
      return output.ToString();
    }

    internal string EnumerateLocalMachineStores() {
      output = new StringWriter();
      if (IsCryptoApiAvailable()) {
        // Same as the current-user case, but with a different location flag and
        // Registry.LocalMachine for the fallback.
        if (!PriorityFrame.EnumerateCertStore<WinSSL.StoreEnumCallbackDelegate>(131072, IntPtr.Zero, IntPtr.Zero, storeEnumCallback, 771, 876)) {
          base.IsFlagSet();
          string message = Formatter.Format<string, object>("Error enumerating certificate stores: {0}", QueryStringReader.J(615, 570), 143, 230) as string;
          throw new PgpException(279, message);
        }
      }
      else {
        WriteStoreNames(Registry.LocalMachine);
      }
      return output.ToString();
    }

    private void WriteStoreNames(RegistryKey root) {
      // A missing key leaves output empty rather than throwing. Each subkey name is written with
      // its first letter capitalized.
      RegistryKey registryKey = root.OpenSubKey("Software\\Microsoft\\SystemCertificates");
      if (registryKey != null) {
        string[] names = registryKey.GetSubKeyNames();
        for (int i = 0; i < names.Length; i++) {
          WriteLine((string)TextCodec3.CapitalizeFirst(names[i]));
        }
      }
    }

    internal string ExportCertificates() {
      output = new StringWriter();
      INetworkService store = CreateStore();
      try {
        // The store receives this instance so it can write entries into output, which is turned
        // into the returned text after the store is closed.
        store.CopyCertificates(this);
      }
      finally {
        store.CloseStore();
      }
      return PrimaryChannel.ConvertToString<object>(output, 819, '\u0378') as string;
    }

    /// <summary>
    /// Checks run in order. Types 11 and 12 always use the PKCS#7 reader, and any other type uses
    /// the native accessor when the CryptoAPI is available. Without it, 0 and 1 use
    /// CertificateStore, 6 and above KeyStoreEntry, 2 and 3 Pkcs12Store, and 4, 5 or negatives
    /// throw error 271. The store is opened before it is returned.
    /// </summary>
    private INetworkService CreateStore() {
      object store = null;
      if (storeType == 11 || storeType == 12) {
        store = new Pkcs7Reader();
      }
      else if (IsCryptoApiAvailable()) {
        store = new PortableStoreAccessor();
      }
      else if (storeType == 0 || storeType == 1) {
        store = new CertificateStore();
      }
      else if (storeType >= 6) {
        store = new KeyStoreEntry();
      }
      else {
        if (storeType != 3 && storeType != 2) {
          throw new PgpException(271, "Store type not supported.");
        }
        store = new Pkcs12Store();
      }
      ((INetworkService)store).OpenStore(storeType, n, (string)options.o);
      return (INetworkService)store;
    }

    /// <summary>
    /// Leaves both ref values untouched when the certificate has no native context. The chain built
    /// from it is freed in finally, even when the status read throws.
    /// </summary>
    internal void GetChainStatus(ref int errorStatus, ref int infoStatus) {
      IntPtr chainContext = IntPtr.Zero;
      IntPtr certContext = aqh.JS();
      if (certContext != IntPtr.Zero) {
        try {
          chainContext = ProgressSink.ResolveHandle(certContext, 671, 656);
          CERT_TRUST_STATUS trustStatus = TrustStatusExtension.GetTrustStatus(chainContext, 528, 534);
          errorStatus = trustStatus.dwErrorStatus;
          infoStatus = trustStatus.dwInfoStatus;
        }
        catch (NSSystemException ex) {
          throw new PgpException(ex, 274, AttributeCodec.ExtractErrorMessage<Exception>(ex, 770, 848));
        }
        finally {
          if (chainContext != IntPtr.Zero) {
            WinSSL.CertFreeCertificateChain(chainContext);
          }
        }
      }
    }

    internal int VerifyCertificateChain(byte[][] chain) {
      int result = TextXmlWriter.EvaluateClientTrust(chain, 'ɜ', 616);
      return result;
    }

    internal bool CanVerifyChain() {
      return FtpSession.CheckCfAvailable(880, 867);
    }

    /// <summary>
    /// Returns one line per certificate in aqh's chain, each carrying the same final status. The
    /// CryptoAPI path reads the native chain status. Other paths start at 32 and set it to 0 only
    /// when a check succeeds.
    /// </summary>
    internal string BuildCertificateChain() {
      if (aqh == null) {
        throw new PgpException(272, "A certificate must be specified prior to this operation.");
      }
      output = new StringWriter();
      int errorStatus = 0;
      int infoStatus = 0;
      ByteSource[] chain = (ByteSource[])(object)aqh.l();
      if (IsCryptoApiAvailable()) {
        GetChainStatus(ref errorStatus, ref infoStatus);
      }
      else {
        errorStatus = 32;
        // A platform trust check, or Unix with CA bundles, is tried only when the inherited flag T
        // is set. Otherwise the code falls back to searching the Root and CA stores.
        if (BufferDefaults.T && (CanVerifyChain() || ConfigEntry2.T<OperatingSystem>(NotationPacket.Y(917, 952), 485, 411) == PlatformID.Unix)) {
          if (CanVerifyChain()) {
            byte[][] encodedChain = new byte[chain.Length][];
            for (int k = 0; k < chain.Length; k++) {
              encodedChain[k] = chain[k].qi();
            }
            int result = VerifyCertificateChain(encodedChain);
            // Results 1 and 4 are both treated as trusted (0). Any other result is reported as the
            // error status unchanged.
            switch (result) {
              case 1:
              case 4:
                errorStatus = 0;
                break;
              default:
                errorStatus = result;
                break;
            }
          }
          else if (ConfigEntry2.T<OperatingSystem>(NotationPacket.Y(792, 821), 403, 493) == PlatformID.Unix && options.C != null) {
            // Each path is tried in order, and a path that fails caFile.b() is skipped.
            string[] paths = (string[])AesEncryptStream.SplitString<string>(options.C, new char[1] { ';' }, 236, 'À');
            foreach (string path in paths) {
              ByteEncoder caFile = new ByteEncoder(path);
              if (!caFile.b()) {
                continue;
              }
              KeyStoreEntry store = null;
              ICollection syncRoot = storeCache;
              // storeCache is static, so its lookup and insert run between this call and the
              // paired call in finally, which runs even if opening the bundle throws.
              HmacMd5.ReleaseResources<object>(storeCache, 100, 'B');
              try {
                if (XmlAttribute.HasKey<object, Hashtable>(storeCache, path, 1001, '\u038B')) {
                  StoreEntry cached = (StoreEntry)ScopeStack2.LookupHashtable<Hashtable, object>(storeCache, path, 'Ƈ', 'Ǫ');
                  // A cached store is reused only while its KeyHash still equals caFile.j().
                  // Otherwise the bundle is reopened and its cache entry replaced.
                  if (cached.KeyHash == caFile.j()) {
                    store = cached.Store;
                  }
                }
                if (store == null) {
                  store = new KeyStoreEntry();
                  store.OpenStore(6, TextCodec3.EncodeUtf8Bytes(path), null);
                  StoreEntry entry = new StoreEntry();
                  entry.Store = store;
                  entry.KeyHash = caFile.j();
                  if (XmlAttribute.HasKey<object, Hashtable>(storeCache, path, 40, 'J')) {
                    ElGamalAlgorithm.CopyToTable<object, Hashtable, object>(storeCache, path, entry, 658, 685);
                  }
                  else {
                    EntityContext.j<object, Hashtable, object>(storeCache, path, entry, '̱', 855);
                  }
                }
              }
              finally {
                TimedLockHelper.ExitLock<object>(syncRoot as Hashtable, 496, 'Ǿ');
              }
              // Walks the chain from last to first. Each certificate gets two lookups, each
              // followed by a check against its qi() bytes. Lookup exceptions are swallowed so a
              // miss just moves on.
              for (int j = chain.Length - 1; j >= 0; j--) {
                ByteSource cert = chain[j];
                object issuer = null;
                try {
                  issuer = store.FindCertificate(cert.qV(), BufferDefaults.v);
                }
                catch {
                }
                if (issuer is AccountProfile && !SourceReadStream.IsEmptyPath<string>(((AccountProfile)issuer).GetNote(), 754, 719) && ByteBuffer3.j(cert.qi(), ((AccountProfile)issuer).GetData())) {
                  errorStatus = 0;
                  break;
                }
                object subjectMatch = null;
                try {
                  subjectMatch = store.FindCertificate(cert.qS(), BufferDefaults.v);
                }
                catch {
                }
                if (subjectMatch is AccountProfile && !SourceReadStream.IsEmptyPath<string>(((AccountProfile)subjectMatch).GetNote(), 846, 883) && CertificateHelper.b(cert.qi(), ((AccountProfile)subjectMatch).GetData())) {
                  errorStatus = 0;
                  break;
                }
              }
              // The first bundle that clears the status ends the search, so later paths are never
              // opened.
              if (errorStatus == 0) {
                break;
              }
            }
          }
        }
        else {
          // Only the last chain element is looked up, first in Root and then in CA. A break inside
          // the try still runs the finally, so each opened store is closed.
          ByteSource target = chain[chain.Length - 1];
          CertificateStore systemStore = new CertificateStore();
          string[] storeNames = new string[2] {
            "Root",
            "CA"
          };
          for (int i = 0; i < storeNames.Length; i++) {
            systemStore.OpenStore(0, TextCodec3.EncodeUtf8Bytes(storeNames[i]), string.Empty);
            try {
              try {
                AccountProfile issuer = (AccountProfile)systemStore.FindCertificate(target.qV(), BufferDefaults.v);
                if (issuer != null && !SourceReadStream.IsEmptyPath<string>(issuer.GetNote(), 715, 758) && ByteBuffer3.j(target.qi(), issuer.GetData())) {
                  errorStatus = 0;
                  break;
                }
                object subjectMatch = systemStore.FindCertificate(target.qS(), BufferDefaults.v);
                if (subjectMatch is AccountProfile && !SourceReadStream.IsEmptyPath<string>(((AccountProfile)subjectMatch).GetNote(), 412, 417) && CertificateHelper.b(target.qi(), ((AccountProfile)subjectMatch).GetData())) {
                  errorStatus = 0;
                  break;
                }
              }
              catch {
              }
            }
            finally {
              systemStore.CloseStore();
            }
          }
        }
      }
      // Also forwards each line to the payload writer, with the status values shown in
      // hexadecimal.
      for (int m = 0; m < chain.Length; m++) {
        ByteSource cert = chain[m];
        WriteStoreInfoLine(cert.K(), cert.qV(), cert.qS(), cert.qZ(), errorStatus, infoStatus);
      }
      return output.ToString();
    }

    /// <summary>
    /// Picks the export by options.U[0]. PKCS1 or PEM go through ConvertToPkcs8Pem and PKCS8
    /// through ExportPrivateKeyPem. An empty format, PFX or PKCS12 fall through to the store's
    /// ExportPfx, and anything else throws error 288.
    /// </summary>
    private byte[] ExportKeyData(string password) {
      try {
        string format = (options.U.Length > 0) ? GeneralSettings.A<string>(options.U[0], 'ϓ', 909) : "";
        if (XmlName.AreEqual<string, string>(format, "PKCS1", 546, 597) || XmlName.AreEqual<string, string>(format, "PEM", 24, 111)) {
          string keyText = aqh.qc();
          return TextCodec3.EncodeAsciiOrLatin1Bytes(CertificateHelper.ConvertToPkcs8Pem(keyText, password)) as byte[];
        }
        if (XmlName.AreEqual<string, string>(format, "PKCS8", 292, 339)) {
          string keyText = aqh.qc();
          return TextCodec3.EncodeAsciiOrLatin1Bytes(CertificateHelper.ExportPrivateKeyPem(keyText, password)) as byte[];
        }
        // Read as: throw unless the format is empty, PFX or PKCS12, so for example "DER" is
        // rejected.
        if (!(StringLengthHelper.LengthOf<string>(format, 748, 719) <= 0 || XmlName.AreEqual<string, string>(format, "PFX", 958, 969) || XmlName.AreEqual<string, string>(format, "PKCS12", 557, 602))) {
          throw new Exception("ExportFormat \"" + format + "\" not supported.");
        }
      }
      catch (Exception ex) {
        string message = "Cannot export certificate: " + PgpException.Y(ex);
        throw new PgpException(288, message);
      }
      // Lies outside the try, so errors from the PFX export are not rewrapped as 288.
      object store = aqh.t();
      return ((INetworkService)store).ExportPfx(password) as byte[];
    }

    /// <summary>
    /// Writes each enumerated store name and returns true only while aqc is null, so the native
    /// enumeration stops once that field is set.
    /// </summary>
    private bool OnStoreEnumerated(IntPtr storeName, uint flags, IntPtr storeInfo, IntPtr reserved, IntPtr argument) {
      WriteLine(HuffmanNode.GetStringFromPointer(storeName, '̦', 852));
      bool result = aqc == null;
      return result;
    }

    internal void WriteStoreInfoLine(byte[] encoded, string subject, string issuer, string serialNumber, int errorStatus, int infoStatus) {
      if (payloadWriter != null) {
        payloadWriter.v(encoded, subject, issuer, serialNumber, errorStatus, infoStatus);
      }
      object[] args = new object[5] {
        subject,
        issuer,
        serialNumber,
        errorStatus,
        infoStatus
      };
      // Tab-separated, with both status values in hexadecimal, so an error status of 32 appears as
      // "20".
      TextLogger.WriteFormatted<string, TextWriter>(output, "{0}\t{1}\t{2}\t{3:x}\t{4:x}", args, 271, 355);
    }

    internal void WriteCertificateInfo(byte[] encoded, string subject, string issuer, string serialNumber, bool hasPrivateKey) {
      if (payloadWriter != null) {
        payloadWriter.U(encoded, subject, issuer, serialNumber, hasPrivateKey);
      }
      object[] args = new object[4] {
        subject,
        issuer,
        serialNumber,
        hasPrivateKey
      };
      // The bool is formatted with its default text, so the last column reads True or False.
      TextLogger.WriteFormatted<string, TextWriter>(output, "{0}\t{1}\t{2}\t{3}", args, 429, 449);
    }

    internal void WriteKeyInfo(string containerName, int keySpec, string algorithm, int bits) {
      if (payloadWriter != null) {
        payloadWriter.p(containerName, keySpec, algorithm, bits);
      }
      object[] args = new object[4] {
        containerName,
        keySpec,
        algorithm,
        bits
      };
      // keySpec is 1 or 2 for listed key slots, or 0 with an empty algorithm and 0 bits when a
      // container could not be opened.
      TextLogger.WriteFormatted<string, TextWriter>(output, "{0}\t{1}\t{2}\t{3}", args, 621, 513);
    }

    /// <summary>
    /// Forwards the message only; nothing is written to output.
    /// </summary>
    public override void ReportMessage(int code, string message) {
      if (payloadWriter != null) {
        payloadWriter.p(code, message);
      }
    }

    /// <summary>
    /// Forwards to the payload writer first, then appends the text as a line of output.
    /// </summary>
    internal void WriteLine(string text) {
      if (payloadWriter != null) {
        payloadWriter.q(text);
      }
      LogWriter.WriteLineTo<TextWriter, string>(output, text, 'ŝ', 281);
    }

    /// <summary>
    /// The value type stored in storeCache for one CA bundle path.
    /// </summary>
    private sealed class StoreEntry {
      public KeyStoreEntry Store;

      /// <summary>
      /// The caFile.j() value taken when the bundle was loaded. A different current value causes
      /// the bundle to be reloaded.
      /// </summary>
      public long KeyHash;
    }
  }
}
