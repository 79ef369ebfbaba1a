/*
 * Manages one current certificate along with key, request and store settings, and exposes them
 * both as named properties and as operations that generate, sign, import, export and validate
 * certificates and create, delete and list key containers. Settings live in the state record and a
 * few fields: dx reads or writes them by name, and the operations read them when they run.
 * CreateStore picks a store class from state.c, and each caller releases the store with Fl in a
 * finally block. When y() is true, key and chain work use native calls; otherwise they use
 * RSACryptoServiceProvider, the registry or CA bundle files. Listing methods start a new writer,
 * fill it through the reporting methods at the end, and return its text.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace kwo170n {
  /// <summary>
  /// Holds a single current certificate. Operations that have none fail with code 272 or, where no
  /// check exists, with a null dereference.
  /// </summary>
  internal sealed class RCL : ComponentCore {
    /// <summary>
    /// Registry path whose subkey names ListRegistryStores reports as store names when the native
    /// path is off.
    /// </summary>
    private const String SystemCertificatesKey = "Software\\Microsoft\\SystemCertificates";
    /// <summary>
    /// Static, so one table is shared by every instance. Keys are CA bundle file paths and values
    /// are CachedBundle entries; yI brackets every read and write of it with calls on the table
    /// object itself.
    /// </summary>
    private static Hashtable bundleCache = new Hashtable();

    /// <summary>
    /// A loaded bundle store plus the stamp its file reported at load time. yI reuses Store only
    /// while the file still reports the same stamp; otherwise it loads the file again and replaces
    /// the entry.
    /// </summary>
    private sealed class CachedBundle {
      public RYg Store;
      public long Stamp;
    }

    /// <summary>
    /// Wraps OnSystemStore and is set only when the instance is not managed-only. ya and yj hand it
    /// to the native store enumeration, so each store name found reaches gm.
    /// </summary>
    private event EMj.Wr storeListed;
    /// <summary>
    /// When true, y() returns false, so every branch that tests y() takes the managed, registry or
    /// bundle path.
    /// </summary>
    public bool managedCodeOnly = false;
    /// <summary>
    /// Default key length that the constructor puts into state.N. The CertKeyLength property and f
    /// override it later.
    /// </summary>
    public const int j = 1024;

    /// <summary>
    /// Settings shared by the key, request and store methods: T is the attribute list, N the key
    /// length, H the key type, c the store type, d the comment, O the provider name, B the
    /// signature algorithm, E the replace-existing flag, S the last export and j the listener.
    /// </summary>
    private dbops.RealDbMultipleResultSet.a state = new dbops.RealDbMultipleResultSet.a();
    private RSS certificate = new RSS();
    /// <summary>
    /// Passed unchanged as the last argument of the store's lo call in P. ImportCertAction reads
    /// and writes it.
    /// </summary>
    private int importAction = 3;
    /// <summary>
    /// Passed, together with validityOffset, to the store's generate, sign and issue calls. Reset
    /// leaves both untouched.
    /// </summary>
    private int validityDays = 365;
    private int validityOffset = 0;
    private String extraValue = "";
    private String storePassword = "";
    private String spareValue = "";
    /// <summary>
    /// Store name as bytes, "MY" until changed and again after Reset. CreateStore and the RSS built
    /// after generation both use it.
    /// </summary>
    private byte[] storeName = TextByteUtil.HP("MY");
    /// <summary>
    /// Entry 0 selects gj's output format. For SSH2PUBLICKEY, entry 1 gives the line width: the
    /// setting "SSH2PUBLICKEY|64" wraps at 64 columns instead of 72.
    /// </summary>
    private String[] outputFormats = new String[] { "PEM" };
    /// <summary>
    /// Only entry 0 is read, by ExportKey.
    /// </summary>
    private String[] exportFormats = new String[] { "PFX" };
    /// <summary>
    /// Semicolon-separated list of bundle files that yI tries in order on Unix. Paths whose file
    /// check fails are skipped.
    /// </summary>
    private String caFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
    /// <summary>
    /// Receives the tab-separated lines written by the reporting methods. Each listing method
    /// replaces it before it runs, so output never carries over from an earlier call.
    /// </summary>
    private StringWriter writer = null;
    private String requestAltNames = "";

    /// <summary>
    /// Same as the full constructor with the native path allowed.
    /// </summary>
    internal RCL(object listener, object owner) : this(listener, owner, false) {
    }

    /// <summary>
    /// Fills the settings with starting values. The listener is kept only when it is an Ewj;
    /// otherwise state.j stays null and the reporting methods write only to writer.
    /// </summary>
    internal RCL(object listener, object owner, bool managedOnly) : base(owner) {
      state.T = new ObjectVector();
      state.N = j;
      state.H = 0;
      state.p = 0;
      state.c = 0;
      state.d = "";
      state.F = "";
      state.B = "SHA256";
      state.G = "";
      state.O = "Microsoft Base Cryptographic Provider v1.0";
      state.E = false;
      state.S = ComponentCore.gfr;
      state.j = null;
      if (listener is Ewj) {
        state.j = (Ewj)listener;
      }
      managedCodeOnly = managedOnly;
      // The native store callback is needed only when native enumeration can run.
      if (!managedOnly) {
        InitStoreCallback();
      }
      // Reset runs last, so its values replace some set above: H becomes 1, p becomes 65537 and F
      // receives the current time as text.
      Reset();
    }

    /// <summary>
    /// The single switch between the native and managed branches throughout the class: native needs
    /// ComponentCore.l and not managed-only.
    /// </summary>
    internal bool y() {
      return ComponentCore.l && !managedCodeOnly;
    }

    private void InitStoreCallback() {
      storeListed = new EMj.Wr(this.OnSystemStore);
    }

    private String ToText(byte[] data) {
      return TextByteUtil.Hi(TextByteUtil.K(8, data));
    }

    internal ObjectVector a() {
      return state.T as ObjectVector;
    }

    internal RSS L() {
      return certificate;
    }

    /// <summary>
    /// A non-null certificate also replaces the attribute list with the one from cert.DK(). Passing
    /// null clears the certificate but leaves the attribute list as it was.
    /// </summary>
    internal void E(RSS cert) {
      certificate = cert;
      if (cert != null) {
        state.T = (ObjectVector)cert.DK();
      }
    }

    internal void O(int storeType) {
      state.c = storeType;
    }

    internal int C() {
      return state.c;
    }

    /// <summary>
    /// Takes the whole array, so a null name fails on Length before anything is stored.
    /// </summary>
    internal void K(byte[] name) {
      y(name, 0, name.Length);
    }

    internal void y(
        byte[] name,
        int offset,
        int length) {
      storeName = TextByteUtil.S(name, offset, length);
    }

    internal byte[] m() {
      return storeName;
    }

    internal void C(String password) {
      storePassword = password;
    }

    internal String B() {
      return storePassword;
    }

    internal int yx() {
      return validityDays;
    }

    internal void m(int days) {
      validityDays = days;
    }

    internal int yy() {
      return state.N;
    }

    internal void f(int length) {
      state.N = length;
    }

    internal int yk() {
      return state.H;
    }

    /// <summary>
    /// Accepts only 1 or 2. Any other value throws code 202 and leaves the current key type
    /// unchanged.
    /// </summary>
    internal void gv(int keyType) {
      if (keyType != 2 && keyType != 1) {
        throw new CodedException(
          202, "KeyType must be either 1 or 2.");
      }
      state.H = keyType;
    }

    internal String yF() {
      return state.O;
    }

    internal void gg(String provider) {
      state.O = provider;
    }

    internal int ys() {
      return state.p;
    }

    internal void gW(int exponent) {
      state.p = exponent;
    }

    /// <summary>
    /// A null value is stored as "".
    /// </summary>
    internal void gn(String value) {
      extraValue = value != null ? value : "";
    }

    internal void gS(String value) {
      if (value == null) {
        value = "";
      }
      // A null value becomes "" before the conversion, so the conversion never gets null. Reset
      // uses this to store a time string.
      state.F = TextByteUtil.J(8, value) as String;
    }

    internal void gq(String algorithm) {
      state.B = (algorithm != null ? algorithm : "");
    }

    internal String yP() {
      return state.B;
    }

    internal String yn() {
      return caFilePaths;
    }

    internal void gE(String paths) {
      caFilePaths = paths;
    }

    /// <summary>
    /// Property dispatcher. For each known name, a() true returns the current value, and otherwise
    /// the property's value is stored and "" is returned. Unknown names go to the base class.
    /// CertFriendlyName ignores writes. A write to CertIsGenerated fails its condition and ends in
    /// the base class, while ExportedCert returns state.S on reads and writes alike.
    /// </summary>
    protected override internal String dx(RTZ property) {
      if (property.y("CertValidityTime")) {
        if (property.a()) {
          return ConcatProxy.K<object, object>(
            "",
            yx(),
            'Λ',
            'Ϥ');
        }
        m(property.yx());
      } else if (property.y("CertValidityOffset")) {
        if (property.a()) {
          return ConcatProxy.K<object, object>(
            "",
            validityOffset,
            's',
            '\u000C');
        }
        validityOffset = property.yx();
      } else if (property.y("CertKeyLength")) {
        if (property.a()) {
          return ConcatProxy.K<object, object>(
            "",
            yy(),
            'Ɍ',
            'ȳ');
        }
        f(property.yx());
      } else if (property.y("CSP")) {
        if (property.a()) {
          return yF();
        }
        this.gg(property.C());
      } else if (property.y("CertKeyType")) {
        if (property.a()) {
          return ConcatProxy.K<object, object>(
            "",
            yk(),
            'Ǒ',
            'Ʈ');
        }
        this.gv(property.yx());
      } else if (property.y("CertFriendlyName")) {
        // With no certificate, a read falls through and returns "".
        if (property.a() && certificate != null) {
          return certificate.Dy();
        }
      } else if (property.y("CertificateOutputFormat")) {
        if (property.a()) {
          return TextByteUtil.Bz(outputFormats, "|");
        }
        // The value is split on "|", so "PEM|x" stores two entries and only the first picks the
        // format.
        outputFormats = TextByteUtil.SR(property.C(), "|", true);
      } else if (property.y("ExportFormat")) {
        if (property.a()) {
          return TextByteUtil.Bz(exportFormats, "|");
        }
        exportFormats = TextByteUtil.SR(property.C(), "|", true);
      } else if (property.y("CertComment")) {
        if (property.a()) {
          return state.d;
        }
        state.d = property.C();
      } else if (property.y("ImportCertAction")) {
        if (property.a()) {
          return ConcatProxy.K<object, object>(
            "",
            importAction,
            'ϳ',
            'Ό');
        }
        importAction = property.yx();
      } else if (property.y("CertSignatureAlgorithm")) {
        if (property.a()) {
          return yP();
        }
        gq(property.C());
      } else if (property.y("ReplaceKey")) {
        if (property.a()) {
          return ConcatProxy.K<object, object>(
            "",
            state.E,
            'Ɇ',
            'ȹ');
        }
        state.E = property.B();
      } else if (property.y("KeyFormat")) {
        if (property.a()) {
          return ConcatProxy.K<object, object>(
            "",
            RSv.ak,
            'Â',
            '½');
        }
        // The value lives on the type RSv, not on this instance, so every instance sees the same
        // setting.
        RSv.ak = property.yx();
      } else if (property.y("RequestSubjectAltNames")) {
        if (property.a()) {
          return requestAltNames;
        }
        requestAltNames = property.m();
      } else if (property.y("CertUsageFlags")) {
        if (property.a()) {
          return certificate == null ? "0" :
            ConcatProxy.K<object, object>(
              "",
              certificate.Aw(),
              '̠',
              '͟');
        }
        // The prior H() value is saved and K(true) is called before the change. The finally block
        // calls K with the saved value, so the prior value returns even when the setter throws.
        // With no certificate, writes are ignored.
        if (certificate != null) {
          bool wasWritable = certificate.H();
          try {
            certificate.K(true);
            certificate.HK(property.yx());
          } finally {
            certificate.K(wasWritable);
          }
        }
      } else if (property.y("CertUsage")) {
        if (property.a()) {
          return certificate == null ? "" : certificate.AK();
        }
        if (certificate != null) {
          bool wasWritable = certificate.H();
          try {
            certificate.K(true);
            certificate.Z(property.C());
          } finally {
            certificate.K(wasWritable);
          }
        }
      } else if (property.y("SubjectAltNames")) {
        if (property.a()) {
          return certificate == null ? "" : certificate.De();
        }
        if (certificate != null) {
          bool wasWritable = certificate.H();
          try {
            certificate.K(true);
            certificate.u(property.C());
          } finally {
            certificate.K(wasWritable);
          }
        }
      } else if (property.y("CertIsGenerated") && property.a()) {
        return ConcatProxy.K<object, object>("",
          certificate != null && certificate.An(),
          'X',
          '\'');
      } else if (property.y("ExportedCert")) {
        // Returns the bytes that B last stored in state.S, passed through K(8, ...) first when
        // TextByteUtil.HV accepts them, then turned into text.
        return
          Asn1Codec.PemEncodingHelper.DecodeAsciiText(
            TextByteUtil.HV(state.S) ?
            TextByteUtil.K(8, state.S) :
            state.S);
      } else if (property.y("CACertFilePaths")) {
        if (property.a()) {
          return caFilePaths;
        }
        caFilePaths = property.m();
      } else {
        return base.dx(property);
      }
      return "";
    }

    /// <summary>
    /// Goes through E so that the attribute list is taken from the parsed certificate.
    /// </summary>
    internal void gh(String encoded) {
      E(new RSS(encoded));
    }

    /// <summary>
    /// Writes the current certificate to fileName in the format named by outputFormats[0]. An empty
    /// list or an empty name gives the same PEM output as "PEM". Any name not handled below throws
    /// code 202 before the file is touched.
    /// </summary>
    internal void gj(String fileName) {
      if (certificate == null) {
        throw new CodedException(
          272,
          "A certificate must be specified prior to this operation.");
      }

      String format = "";
      if (outputFormats.Length > 0) {
        format = ResultColumn.F<String>(outputFormats[0], 598, 'ɫ');
      }

      byte[] output = ComponentCore.gfr;
      switch (format) {
        case "OPENSSHPUBLICKEY":
        case "SSH2PUBLICKEY": {
          Rvp publicKey = new Rvp();
          // Key kind 1 puts "ssh-rsa" and two integers from the RSA key into the blob, and kind 2
          // puts four integers. Any other kind leaves the blob without fields.
          if (certificate.Dv() == 1) {
            publicKey.uG("ssh-rsa");
            RFF rsaKey = (RFF)certificate.AR();
            publicKey.jk(rsaKey.jc().ys());
            publicKey.jk(rsaKey.je().ys());
          } else if (certificate.Dv() == 2) {
            publicKey.uG("");
            RFw dsaKey = (RFw)certificate.AR();
            publicKey.jk(dsaKey.jq().jp().ys());
            publicKey.jk(dsaKey.jq().jn().ys());
            publicKey.jk(dsaKey.jq().jo().ys());
            publicKey.jk(dsaKey.jd().ys());
          }

          // The SSH2 form wraps the blob in a "SSH2 PUBLIC KEY" block with width 72, or
          // outputFormats[1], and passes the comment in state.d.
          if (FRC.F<String, String>(format, "SSH2PUBLICKEY", 681, 656)) {
            int lineLength = 72;
            if (outputFormats.Length > 1) {
              lineLength = aR.h<String>(outputFormats[1], '̳', '͕');
            }
            output = TextByteUtil.C(publicKey.r(), "SSH2 PUBLIC KEY", 4, lineLength, state.d);
          } else {
            // The one-line form is the type prefix followed by the encoded blob text, with a space
            // and the comment appended only when the check on state.d is positive.
            String line = "";
            if (certificate.Dv() == 1) {
              line = "ssh-rsa ";
            } else if (certificate.Dv() == 2) {
              line = "ssh-dsa ";
            }
            line = TwoPartConcatProxy.B<String, String>(line,
              jO.G<String, String, String>(TextByteUtil.Hi(TextByteUtil.r(publicKey.r())),
              "\r\n",
              "",
              445,
              'Ƣ'),
              '·',
              167);
            if (aR.h<String>(state.d, 'ʇ', 'ˢ') > 0) {
              line = RvB.J<String, String, String>(line,
                " ",
                state.d,
                'Η',
                929);
            }
            output = TextByteUtil.HP(line);
          }
          break;
        }
        case "XML":
          output = certificate.DD();
          break;
        case "P7B":
          output = certificate.DF();
          break;
        case "PEM":
        case "":
          output = certificate.v();
          break;
        default:
          throw new CodedException(202,
            FRp.T<object, String>("CertificateOutputFormat \"{0}\" not supported.", format, 'ɞ', 'ɪ'));
      }

      // Only CodedException is caught. If constructing RiM failed, file is still null and code
      // ComponentCore.c is raised; a failure after opening raises 305. The file is closed in
      // finally either way.
      RiM file = null;
      try {
        file = new RiM(fileName);
        file.jY(output);
      } catch (CodedException) {
        if (file == null) {
          throw new CodedException(ComponentCore.c, "Can't open certificate file.");
        }
        throw new CodedException(305, "Can't read from certificate file.");
      } finally {
        if (file != null) {
          file.bF();
        }
      }
    }

    internal void a(String subject, int serialNumber) {
      RYF store = CreateStore();
      try {
        store.I(
          subject,
          serialNumber,
          validityOffset,
          validityDays,
          null,
          certificate == null ? null : certificate.K(),
          this.a(),
          state.O,
          state.N,
          state.B);
      } finally {
        store.Fl();
      }
      certificate = new RSS(state.c, storeName, storePassword, subject);
    }

    /// <summary>
    /// Same flow as a(subject, serialNumber), but it calls R, passes the current certificate object
    /// in the fifth slot and null in the sixth.
    /// </summary>
    internal void m(String subject, int serialNumber) {
      RYF store = CreateStore();
      try {
        store.R(
          subject,
          serialNumber,
          validityOffset,
          validityDays,
          certificate,
          null,
          this.a(),
          state.O,
          state.N,
          state.B);
      } finally {
        store.Fl();
      }
      certificate = new RSS(state.c, storeName, storePassword, subject);
    }

    /// <summary>
    /// After certificate.w() runs, E(null) clears the certificate. The attribute list stays,
    /// because E(null) does not touch it.
    /// </summary>
    internal void yU() {
      if (certificate == null) {
        throw new CodedException(
          272,
          "A certificate must be specified prior to this operation.");
      }
      certificate.w();
      this.E(null);
    }

    /// <summary>
    /// The store and its type come from CreateStore, and importAction is passed through unchanged.
    /// </summary>
    internal void P(
        String source,
        String password,
        String subject) {
      RYF store = CreateStore();
      try {
        store.lo(source, password, subject, importAction);
      } finally {
        store.Fl();
      }
    }

    /// <summary>
    /// The export runs and is kept in state.S, readable through ExportedCert, before any file work.
    /// When TextByteUtil.ca accepts fileName, nothing is written. Errors from ExportKey surface
    /// before the try, and only write errors are wrapped here as 288.
    /// </summary>
    internal void B(
        String fileName,
        String password) {
      state.S = ExportKey(password);
      try {
        if (!TextByteUtil.ca(fileName)) {
          ES.F<String>(fileName, state.S, 766, 646);
        }
      } catch (Exception ex) {
        throw new CodedException(288,
          TwoPartConcatProxy.B<String, String>("Cannot export certificate: ", CodedException.P(ex), 'ȴ', 548));
      }
    }

    /// <summary>
    /// Creates a key of type state.H in the named container. The native path opens the container
    /// with flags 0, and when that fails retries with 8 before giving up with 221. An existing key
    /// of that type is deleted through gp when state.E is set, and otherwise raises 221.
    /// </summary>
    internal void gA(String containerName) {
      String provider = state.O;
      // The provider name is passed by ref, so this call may change it. Both the name and the
      // returned type feed every container call below.
      uint providerType = Rug.T(ref provider);

      if (y()) {
        IntPtr context = IntPtr.Zero;
        IntPtr key = IntPtr.Zero;

        try {
          if (!EMj.frf.Invoke(ref context, containerName, provider, providerType, 0u)) {
            // New keyset
            if (!EMj.frf.Invoke(ref context, containerName, provider, providerType, 8u)) {
              throw new CodedException(221,
                FRp.T<object, String>("Could not create new keyset: {0}", EMY.B(), '\u0080', '´'));
            }
          }
          if (EMj.frk.Invoke(context, state.H, ref key)) {
            // Key exists
            if (state.E) {
              this.gp(containerName);
            } else {
              throw new CodedException(221, "Could not generate key: a key with that name already exists.");
            }
          }

          // Generate key
          if (!EMj.frg.Invoke(context, state.H, (uint)(state.N << 16 | 1), ref key)) {
            throw new CodedException(222,
              TwoPartConcatProxy.B<String, String>(
                  "Could not generate key: ",
                  EMY.B(),
                  'ʉ',
                  665));
          }
        } finally {
          // Close context
          if (FBB.K(context, IntPtr.Zero, 614, 'ȷ')) {
            EMj.G.Invoke(context, 0u);
          }

          // Destroy key
          if (FBB.K(key, IntPtr.Zero, 473, 'ƈ')) {
            EMj.frh.Invoke(key);
          }
        }
      } else {
        // Managed path: the existence check and the replace rule match the native branch.
        // Constructing RSACryptoServiceProvider on a named container is what creates the key, and
        // the instance itself is then dropped.
        CspKeyContainerInfo containerInfo =
          new CspKeyContainerInfo(
            new CspParameters((int)providerType, provider, containerName));
        if (Utf8StringElement.T<CspKeyContainerInfo>(containerInfo, 'Ω', 957)) {
          if (state.E) {
            this.gp(containerName);
          } else {
            throw new CodedException(221, "Could not generate key: a key with that name already exists.");
          }
        }

        CspParameters parameters = new CspParameters((int)providerType, provider, containerName);
        parameters.KeyNumber = state.H;

        new RSACryptoServiceProvider(state.N, parameters);
      }
    }

    /// <summary>
    /// Deletes the named container. The native path acquires with flag 16 and raises 221 on
    /// failure. The managed path opens the container, passes the instance with false to Save.n,
    /// then calls Clear.
    /// </summary>
    internal void gp(String containerName) {
      String provider = state.O;
      uint providerType = Rug.T(ref provider);

      if (y()) {
        IntPtr context = IntPtr.Zero;

        try {
          if (!EMj.frf.Invoke(ref context, containerName, provider, providerType, 16u)) {
            throw new CodedException(221, "Could not delete keyset.");
          }
        } finally {
          // Close context
          if (FBB.K(context, IntPtr.Zero, 855, '̆')) {
            EMj.G.Invoke(context, 0u);
          }
        }
      } else {
        RSACryptoServiceProvider rsa =
          new RSACryptoServiceProvider(new CspParameters((int)providerType, provider, containerName));
        MelmeTro.FeedOps.Save.n<RSACryptoServiceProvider>(rsa, false, 233, 'Å');
        rsa.Clear();
      }
    }

    /// <summary>
    /// Returns a PEM request labelled "NEW CERTIFICATE REQUEST". The native path creates the key
    /// through gA when opening fails, and a second failure propagates. The managed path requires
    /// the key to exist and raises 221 otherwise. Only the managed path adds the attributes from
    /// state.T.
    /// </summary>
    internal String X(String subject, String containerName) {
      String result;
      if (y()) {
        ByteArrayBuilder request = new ByteArrayBuilder();
        EMQ subjectName = new EMQ();
        Rug context = new Rug();
        try {
          context.r(state.O, containerName);
          context.L(state.H);
        } catch {
          gA(containerName);
          context.r(state.O, containerName);
          context.L(state.H);
        }

        try {
          subjectName.Gx(subject);
        } catch (EMp ex) {
          throw new CodedException(
            ex,
            283,
            EYR.T<Exception>(ex, 665, '˹'));
        }

        ECH requestInfo = default(ECH);
        requestInfo.Q = subjectName.f();
        requestInfo.u = 0;
        requestInfo.N = 0;
        int bufferSize = 1000;
        try {
          EMO.r(bufferSize, context.D(), state.H, ref requestInfo.a);
        } catch (EMp ex) {
          throw new CodedException(
            ex,
            283,
            EYR.T<Exception>(ex, 190, 'Þ'));
        }

        // The algorithm OID text gets a trailing zero character before it becomes bytes for the
        // native call.
        byte[] algorithmId =
          TextByteUtil.HP(ConcatProxy.K<object, object>(RSv.fE(yP()), '\0', 'ʦ', '˙'));
        int size = 2000;
        byte[] encoded = new byte[size];
        try {
          if (!TextByteUtil.ca(requestAltNames)) {
            CollectionElement altNames = RSv.fn(requestAltNames);
            BerEncodingBuffer altNameExtension = new BerEncodingBuffer();
            altNameExtension.ta();
            altNameExtension.Hn("2.5.29.17");
            altNameExtension.Hb(((RXZ)altNames).u());

            BerEncodingBuffer extensions = new BerEncodingBuffer();
            extensions.ta();
            extensions.HD(altNameExtension);

            byte[] extensionData = extensions.JW();
            byte[] extensionOid = TextByteUtil.HP("1.2.840.113549.1.9.14");
            // OID 1.2.840.113549.1.9.14 marks the extension request that carries the alternative
            // names.
            EMO.j(context.D(), state.H, algorithmId, requestInfo, encoded, extensionData, extensionOid, ref size);
          } else {
            EMO.u(context.D(), state.H, algorithmId, requestInfo, encoded, ref size);
          }
        } catch (EMp ex) {
          throw new CodedException(
            ex,
            285,
            EYR.T<Exception>(ex, 691, '˓'));
        }

        encoded = TextByteUtil.S(encoded, 0, size);
        request.m(TextByteUtil.r(encoded, "NEW CERTIFICATE REQUEST"));
        result = TextByteUtil.Hi(request.D());
      } else {
        String provider = state.O;
        uint providerType = Rug.T(ref provider);
        CspKeyContainerInfo containerInfo =
          new CspKeyContainerInfo(new CspParameters((int)providerType, provider, containerName));
        if (!Utf8StringElement.T<CspKeyContainerInfo>(containerInfo, 'Ƚ', 553)) {
          throw new CodedException(
            221,
            "Could not find key: a key with that name does not exist.");
        }

        CspParameters parameters = new CspParameters((int)providerType, provider, containerName);
        parameters.KeyNumber = state.H;
        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(parameters);
        RSAParameters keyParameters = Rnj.e<RSA>(rsa, false, 515, 'ȱ');

        ROu publicKey = new ROu();
        // BigNumber with 1 treats the modulus and exponent bytes as positive values.
        publicKey.w.t = new Asn1Codec.BigNumber(1, keyParameters.Modulus).ys();
        publicKey.F.t = new Asn1Codec.BigNumber(1, keyParameters.Exponent).ys();
        byte[] keyData = publicKey.u();
        // Bit string contents need a leading unused-bits byte. The new array starts as zeros, so
        // copying from index 1 leaves it 0: a 270-byte key encoding becomes 271 bytes.
        byte[] keyBits = new byte[keyData.Length + 1];
        nFj.x<Array, Array>(keyData, 0, keyBits, 1, keyData.Length, 997, 949);

        RMw request = new RMw();
        request.F.G.v = RSv.P(subject);
        request.F.E.t.x.R = "1.2.840.113549.1.1.1";
        request.F.E.T.t = keyBits;

        BerEncodingBuffer extensions = null;
        // Each attribute in state.T becomes one extension with OID attribute.i() and value
        // attribute.C(). The alternative names are appended after them.
        for (int i = 0; i < state.T.v(); ++i) {
          RSg attribute = (RSg)MM.E<ArrayList>(state.T, i, 551, 553);

          BerEncodingBuffer extension = new BerEncodingBuffer();
          extension.ta();
          extension.Hn(attribute.i());
          extension.Hb(attribute.C());
          if (extensions == null) {
            extensions = new BerEncodingBuffer();
            extensions.ta();
          }
          extensions.HD(extension);
        }

        if (!TextByteUtil.ca(requestAltNames)) {
          CollectionElement altNames = RSv.fn(requestAltNames);

          BerEncodingBuffer altNameExtension = new BerEncodingBuffer();
          altNameExtension.ta();
          altNameExtension.Hn("2.5.29.17");
          altNameExtension.Hb(((RXZ)altNames).u());

          if (extensions == null) {
            extensions = new BerEncodingBuffer();
            extensions.ta();
          }

          extensions.HD(altNameExtension);
        }

        // Extensions are wrapped in an extension request attribute only when at least one exists,
        // so a request without any has no attributes.
        if (extensions != null) {
          AttributeElement extensionRequest = new AttributeElement();
          Rgj extensionValue = new Rgj();
          extensionValue.u(extensions.JW());
          extensionRequest.n.R = "1.2.840.113549.1.9.14";
          extensionRequest.i.a(extensionValue);
          request.F.a.a(extensionRequest);
        }

        request.n.x.R = RSv.fE(yP());
        // The signature covers the encoded request body request.F with algorithm yP(). It is
        // stored with the same leading zero byte, so a 256-byte signature becomes 257 bytes.
        byte[] signature = kwo170n.p.b<RSACryptoServiceProvider, object>(
          rsa,
          request.F.u(),
          yP(),
          'Ķ',
          355);
        byte[] signatureBits = new byte[signature.Length + 1];
        System.Array.Copy(
          signature,
          0,
          signatureBits,
          1,
          signature.Length);
        request.R.t = signatureBits;
        byte[] encoded = request.u();
        result = TextByteUtil.Hi(TextByteUtil.r(encoded, "NEW CERTIFICATE REQUEST"));
      }

      return result;
    }

    /// <summary>
    /// Signs data with the store behind the current certificate, using the validity settings and
    /// state.B. With no certificate, this fails on the first line.
    /// </summary>
    internal string D(byte[] data, long serialNumber) {
      RYF store = (RYF)certificate.y();
      return store.lo(data, serialNumber, validityOffset, validityDays, state.B);
    }

    /// <summary>
    /// RSv.vF returns the parsed certificate and places a name in names[0], which is returned. The
    /// certificate is assigned directly, not through E, so the attribute list keeps its old
    /// contents.
    /// </summary>
    internal String gO(String encoded) {
      String[] names = new String[1];
      certificate = RSv.vF(encoded, names);
      return names[0];
    }

    internal void C(
        byte[] data,
        String password) {
      RYF store = CreateStore();
      // When ByteArrayBuilder.D matches the PKCS7 PEM header, the data is loaded as type 12 and
      // replaced by the bytes from P() before the import.
      if (ByteArrayBuilder.D(data, Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("-----BEGIN PKCS7-----"))) {
        RYd pkcs7 = new RYd();
        pkcs7.ch(12, data, "");
        data = pkcs7.P();
      }
      try {
        store.lq(data, password, state.O, state.H);
      } finally {
        store.Fl();
      }
    }

    /// <summary>
    /// Lists every key container of the provider in state.O as writer lines. This is native only;
    /// otherwise it throws.
    /// </summary>
    internal String yq() {
      if (!y()) {
        throw new CodedException(
          r,
          RvB.J<String, String, String>(
              "Functionality not available on ",
              Rdn.a(),
              ".",
              'ȁ',
              567));
      }

      uint contextFlags = 4026531840u;
      uint enumFlags = 1u;
      byte[] buffer = new byte[1000];
      int length = buffer.Length - 1;
      writer = new StringWriter();
      Rug provider = new Rug();
      provider.T(state.O, null, contextFlags);
      // enumFlags is 1 for the first enumeration call and 0 for every later one, so each call
      // returns the next container name in buffer.
      while (EMj.fri.Invoke(
        provider.D(),
        2u,
        buffer,
        ref length,
        enumFlags)) {
        base.B();
        enumFlags = 0u;

        String containerName = ReadContainerName(buffer);
        Rug keyContext = new Rug();
        try {
          keyContext.T(state.O, containerName, 0u);
          this.a(keyContext, 1, containerName);
          this.a(keyContext, 2, containerName);
        } catch {
          y(containerName, 0, "", 0);
        }
      }

      return nXk.Y<object>(writer, 603, 'Ȗ');
    }

    /// <summary>
    /// The name ends at the position of a single zero byte, as found by ByteArrayBuilder.P.
    /// </summary>
    private String ReadContainerName(byte[] buffer) {
      int end = ByteArrayBuilder.P(buffer, new byte[1]);
      return TextByteUtil.Sc(buffer, 0, end);
    }

    /// <summary>
    /// Reports one key of a container. It returns quietly when P(keyType) fails or the key handle
    /// is zero. The parameters are queried with 7 and 9 into one buffer, and a failed query leaves
    /// "" or 0 while the line is still written.
    /// </summary>
    internal void a(Rug context, int keyType, String containerName) {
      if (!context.P(keyType) || !FBB.K(context.u(), IntPtr.Zero, 791, '͆')) {
        return;
      }

      int keyLength = 0;
      byte[] buffer = new byte[1000];
      int size = buffer.Length;
      String algorithm = "";
      if (EMj.frj.Invoke(
        context.u(), 7u, buffer, ref size, 0u)) {
        algorithm = EMw.FY(EMj.B(3u, buffer, 0));
      }
      if (EMj.frj.Invoke(
        context.u(), 9u, buffer, ref size, 0u)) {
        keyLength = RZa.S(buffer, 0, 883, 768);
      }
      y(containerName, keyType, algorithm, keyLength);
    }

    internal void yt() {
      Reset();
    }

    /// <summary>
    /// Restores the store, key-type, exponent and certificate defaults and sets F to the current
    /// time. Validity, key length, provider, algorithm, formats, CA paths and requested alternative
    /// names are left as they are.
    /// </summary>
    private void Reset() {
      state.G = "";
      state.p = 65537;
      state.H = 1;
      this.E(null);
      state.c = 0;
      storeName = TextByteUtil.HP("MY");
      storePassword = "";
      spareValue = "";
      extraValue = "";
      DateTime now = FYu.f(76, 39);
      this.gS(
        "" + nkw.T(ref now, '\u0090', 'ù'));
    }

    /// <summary>
    /// Lists the user's certificate stores. The native path enumerates with the callback and raises
    /// 279 on failure; the managed path reads subkeys under HKEY_CURRENT_USER.
    /// </summary>
    internal String ya() {
      writer = new StringWriter();
      if (y()) {
        if (!EMj.O(b, IntPtr.Zero, IntPtr.Zero, storeListed)) {
          base.B();
          throw new CodedException(
            279,
            FRp.T<object, String>("Error enumerating certificate stores: {0}", EMY.B(), 'Ģ', 'Ė'));
        }
      } else {
        ListRegistryStores(Registry.CurrentUser);
      }

      return nXk.Y<object>(writer, 139, 'Æ');
    }

    /// <summary>
    /// Same as ya, but for the machine's stores: native flag 131072, or HKEY_LOCAL_MACHINE when the
    /// native path is off.
    /// </summary>
    internal String yj() {
      writer = new StringWriter();
      if (y()) {
        if (!EMj.O(131072, IntPtr.Zero, IntPtr.Zero, storeListed)) {
          base.B();
          throw new CodedException(
            279,
            FRp.T<object, String>(
              "Error enumerating certificate stores: {0}",
              EMY.B(), '\u0016', '"'));
        }
      } else {
        ListRegistryStores(Registry.LocalMachine);
      }

      return nXk.Y<object>(writer, 472, 'ƕ');
    }

    /// <summary>
    /// A missing SystemCertificates key produces no output. Each subkey name is converted with HJ
    /// and reported through gm.
    /// </summary>
    private void ListRegistryStores(
        RegistryKey root) {
      RegistryKey storesKey = Ekv.f<RegistryKey, string>(root, SystemCertificatesKey, 'Ή', 929) as RegistryKey;
      if (storesKey == null) {
        return;
      }
      String[] names = Rjg.S<RegistryKey>(storesKey, 'ų', 301) as String[];
      for (int i = 0; i < names.Length; ++i) {
        gm(TextByteUtil.HJ(names[i]));
      }
    }

    private String NormalizeList(String list) {
      return TextByteUtil.Bz(TextByteUtil.g(list, ",", true, false), ",");
    }

    /// <summary>
    /// Hands this component to store.he. The lines that reach writer during that call are returned.
    /// </summary>
    internal String yo() {
      writer = new StringWriter();
      RYF store = CreateStore();
      try {
        store.he(this);
      } finally {
        store.Fl();
      }
      return nXk.Y<object>(writer, 751, 'ʢ');
    }

    /// <summary>
    /// Store type decision: 11 or 12 gives RYd on any path. Otherwise native gives RiR; managed
    /// gives SystemCertificateStore for 0 or 1, RYg for 6 and above, and RYv for 2 or 3. Type 4 or
    /// 5 on the managed path raises 271, so type 7 gives RiR natively and RYg otherwise. Callers
    /// must call Fl.
    /// </summary>
    private RYF CreateStore() {
      RYF store;
      if (state.c == 11 || state.c == 12) {
        store = new RYd();
      } else if (y()) {
        store = new RiR();
      } else if (state.c == 0 || state.c == 1) {
        store = new SystemCertificateStore();
      } else if (state.c >= 6) {
        store = new RYg();
      } else if (state.c == 3 || state.c == 2) {
        store = new RYv();
      } else {
        throw new CodedException(
          271,
          "Store type not supported.");
      }

      store.ch(state.c, storeName, storePassword);
      return store;
    }

    /// <summary>
    /// Fills both statuses from the native chain of the current certificate. When the certificate
    /// handle is zero, the caller's values stay unchanged. A chain context that was obtained is
    /// freed in finally, even when the status read throws 274.
    /// </summary>
    internal void y(ref int errorStatus, ref int infoStatus) {
      IntPtr chainContext = IntPtr.Zero;
      IntPtr certContext = certificate.AP();
      if (FBB.K(certContext, IntPtr.Zero, 122, '+')) {
        try {
          try {
            chainContext = EMO.g(certContext);
            ECp trustStatus = EMO.L(chainContext);
            errorStatus = trustStatus.y;
            infoStatus = trustStatus.D;
          } catch (EMp ex) {
            throw new CodedException(
              ex,
              274,
              EYR.T<Exception>(ex, 320, 'Ġ'));
          }
        } finally {
          if (FBB.K(chainContext, IntPtr.Zero, 175, 'þ')) {
            EMj.N(chainContext);
          }
        }
      }
    }

    internal int gI(byte[][] chain) {
      return ECE.T(chain);
    }

    internal bool yL() {
      return ECE.T();
    }

    /// <summary>
    /// Validates the current certificate's chain and writes one line per element with the same two
    /// statuses. Off the native path, errorStatus starts at 32 and drops to 0 only when a trust
    /// source accepts the chain.
    /// </summary>
    internal String yI() {
      if (certificate == null) {
        throw new CodedException(
          272,
          "A certificate must be specified prior to this operation.");
      }
      writer = new StringWriter();
      int errorStatus = 0;
      int infoStatus = 0;
      RSS[] chain = certificate.B() as RSS[];

      if (y()) {
        y(ref errorStatus, ref infoStatus);
      } else {
        // 0x020 - RootSupported
        errorStatus = 32;

        // ComponentCore.gfq together with yL() or a Unix platform selects the chain checker or the
        // CA bundles. In every other case, the system Root and CA stores are used.
        if (ComponentCore.gfq && (yL() ||
            RMp.R<OperatingSystem>(REB.T(1023, 'π'), 216, 244) == PlatformID.Unix)) {
          if (yL()) {
            byte[][] encodedChain = new byte[chain.Length][];
            for (int i = 0; i < chain.Length; ++i) {
              encodedChain[i] = chain[i].DA();
            }
            int result = gI(encodedChain);
            // Checker results 1 and 4 count as trusted (0); any other result becomes errorStatus.
            errorStatus = (result == 1 || result == 4) ? 0 : result;
          } else if (RMp.R<OperatingSystem>(REB.T(723, 'ˬ'), 401, 445) == PlatformID.Unix) {
            if (caFilePaths != null) {
              String[] bundlePaths = caFilePaths.Split(';');
              for (int i = 0; i < bundlePaths.Length; ++i) {
                String path = bundlePaths[i];
                RMM bundleFile = new RMM(path);
                if (!bundleFile.i()) {
                  continue;
                }

                RYg bundle = null;
                Hashtable cache = bundleCache;
                // Lookup and insertion happen between the two calls on the shared table. The
                // release call sits in finally, so a failure while loading a bundle still runs it.
                Yd.w<object>(cache, 685, 666);
                try {
                  if (OrdinalKeyList.b<object, Hashtable>(bundleCache, path, 654, 'ʊ')) {
                    CachedBundle cached = (CachedBundle)Log10Formatter.S<Hashtable, object>(bundleCache, path, 'Ɍ', 634);
                    if (cached.Stamp == bundleFile.N()) {
                      bundle = cached.Store;
                    }
                  }
                  if (bundle == null) {
                    bundle = new RYg();
                    bundle.ch(6, TextByteUtil.HW(path), null);
                    CachedBundle entry = new CachedBundle();
                    entry.Store = bundle;
                    entry.Stamp = bundleFile.N();
                    if (OrdinalKeyList.b<object, Hashtable>(bundleCache, path, 777, '̍')) {
                      FSX.T<object, Hashtable, object>(bundleCache, path, entry, 996, 'έ');
                    } else {
                      nTB.F<object, Hashtable, object>(bundleCache, path, entry, 20, 4);
                    }
                  }
                } finally {
                  MonitorExitProxy.e<object>(cache, 13, 'y');
                }

                // Walks from the last chain element to the first. An element counts as trusted
                // when the bundle holds an entry under its DG() key with identical encoded bytes,
                // or holds an entry under its DP() key that RSv.vn accepts against it. Lookup
                // exceptions count as no match.
                for (int n = chain.Length - 1; n >= 0; --n) {
                  RSS cert = chain[n];
                  object match = null;
                  try {
                    match = bundle.kA(cert.DG(), ComponentCore.gfr);
                  } catch {
                  }
                  if (match is Raa &&
                      !MemoryStreamWrapper.R<String>(((Raa)match).r(), 420, 504) &&
                      ByteArrayBuilder.r(cert.DA(), ((Raa)match).y())) {
                    errorStatus = 0;
                    break;
                  }
                  object issuer = null;
                  try {
                    issuer = bundle.kA(cert.DP(), ComponentCore.gfr);
                  } catch {
                  }
                  if (!((Raa)issuer == null ||
                      MemoryStreamWrapper.R<String>(((Raa)issuer).r(), 65, 29) ||
                      !RSv.vn(cert.DA(), ((Raa)issuer).y()))) {
                    errorStatus = 0;
                    break;
                  }
                }
                // The first bundle that clears the status ends the search, so later paths are not
                // opened.
                if (errorStatus == 0) {
                  break;
                }
              }
            }
          }
        } else {
          // Only the last chain element is checked, against Root and then CA. Each store is opened
          // with ch and closed in finally, and any exception simply moves on to the next store
          // name.
          RSS last = chain[chain.Length - 1];
          SystemCertificateStore store = new SystemCertificateStore();
          String[] storeNames = new String[] { "Root", "CA" };

          for (int i = 0; i < storeNames.Length; ++i) {
            store.ch(0, TextByteUtil.HW(storeNames[i]), string.Empty);

            try {
              Raa match = (Raa)store.kA(last.DG(), ComponentCore.gfr);
              if (match != null &&
                  !MemoryStreamWrapper.R<String>(match.r(), 140, 208) &&
                  ByteArrayBuilder.r(last.DA(), match.y())) {
                errorStatus = 0;
                break;
              }

              object issuer = store.kA(last.DP(), ComponentCore.gfr);
              if (issuer is Raa &&
                  !MemoryStreamWrapper.R<String>(((Raa)issuer).r(), 927, 963) &&
                  RSv.vn(last.DA(), ((Raa)issuer).y())) {
                errorStatus = 0;
                break;
              }
            } catch {
            } finally {
              store.Fl();
            }
          }
        }
      }

      foreach (RSS cert in chain) {
        y(cert.v(),
          cert.DG(),
          cert.DP(),
          cert.AD(),
          errorStatus,
          infoStatus);
      }

      return writer.ToString();
    }

    /// <summary>
    /// PKCS1 and PEM export the certificate's DQ() key through RSv.vg, and PKCS8 exports it through
    /// RSv.vA. Empty, PFX and PKCS12 fall through to the store's hI, whose errors are not wrapped.
    /// Any other name raises 288.
    /// </summary>
    private byte[] ExportKey(string password) {
      try {
        String format = exportFormats.Length > 0 ?
          ResultColumn.F<String>(exportFormats[0], 839, 'ͺ') :
          "";
        if (StringEqualsProxy.Q<String, string>(format, "PKCS1", 881, 843) ||
            StringEqualsProxy.Q<String, string>(format, "PEM", 203, 241)) {
          return Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(RSv.vg(certificate.DQ(), password));
        }
        if (StringEqualsProxy.Q<String, string>(format, "PKCS8", 362, 336)) {
          return Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(RSv.vA(certificate.DQ(), password));
        }

        if (aR.h<String>(format, '̶', '͓') > 0 &&
            !StringEqualsProxy.Q<String, string>(format, "PFX", 786, 808) &&
            !StringEqualsProxy.Q<String, string>(format, "PKCS12", 508, 454)) {
          throw new Exception(
            RvB.J<String, string, string>(
                "ExportFormat \"",
                format,
                "\" not supported.",
                '\u0015',
                35));
        }
      } catch (Exception ex) {
        throw new CodedException(
          288,
          "Cannot export certificate: " + CodedException.P(ex));
      }
      RYF store = (RYF)certificate.y();
      return store.hI(password);
    }

    private bool OnSystemStore(
        IntPtr storeName,
        uint flags,
        IntPtr storeInfo,
        IntPtr reserved,
        IntPtr argument) {
      gm(REM.t(storeName, 'Ƃ', 'Ƽ'));
      return gga == null;
    }

    /// <summary>
    /// Reports one chain element to the listener, if present, then writes it as a tab-separated
    /// line with both statuses in hexadecimal. With {3:x}, an errorStatus of 32 is written as 20.
    /// </summary>
    internal void y(
        byte[] encoded,
        String subject,
        String issuer,
        String detail,
        int errorStatus,
        int infoStatus) {
      if (state.j != null) {
        state.j.x(encoded, subject, issuer, detail, errorStatus, infoStatus);
      }
      ETu.T<TextWriter, string>(writer, "{0}\t{1}\t{2}\t{3:x}\t{4:x}", new object[] { subject, issuer, detail, errorStatus, infoStatus }, 476, 415);
    }

    /// <summary>
    /// Same pattern for certificate listings, with the private-key flag written as a bool.
    /// </summary>
    internal void P(
        byte[] encoded,
        String subject,
        String issuer,
        String detail,
        bool hasPrivateKey) {
      if (state.j != null) {
        state.j.d(encoded, subject, issuer, detail, hasPrivateKey);
      }
      ETu.T<TextWriter, string>(writer, "{0}\t{1}\t{2}\t{3}", new object[] { subject, issuer, detail, hasPrivateKey }, 500, 439);
    }

    /// <summary>
    /// Same pattern for key container listings, used by yq and a(context, keyType, containerName).
    /// </summary>
    internal void y(
        String containerName,
        int keyType,
        String algorithm,
        int keyLength) {
      if (state.j != null) {
        state.j.lA(containerName, keyType, algorithm, keyLength);
      }
      ETu.T<TextWriter, string>(writer, "{0}\t{1}\t{2}\t{3}", new object[] {
          containerName, keyType, algorithm, keyLength
        }, 619, 552);
    }

    /// <summary>
    /// Forwards to the listener only; nothing is written to writer.
    /// </summary>
    public override void YI(int code, String message) {
      if (state.j != null) {
        state.j.II(code, message);
      }
    }

    /// <summary>
    /// Notifies the listener, then writes the store name to writer. Both ya/yj and
    /// ListRegistryStores report through here.
    /// </summary>
    internal void gm(String storeName) {
      if (state.j != null) {
        state.j.nt(storeName);
      }
      nSw.w<String, TextWriter>(writer, storeName, 'ζ', 984);
    }
  }
}
