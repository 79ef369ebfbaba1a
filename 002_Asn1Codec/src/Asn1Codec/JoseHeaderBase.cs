namespace Asn1Codec {
 using System;
 using System.Collections;

 /// Abstract base class for JSON Web Tokens
 internal abstract partial class JoseHeaderBase : KeyBase {
 #region Fields
  private ByteBuffer3 critical;
  private ByteBuffer3 jku;
  private ByteBuffer3 keyId;
  private ByteBuffer3 tokenType;
  private ByteBuffer3 x5t;
  private ByteBuffer3 x5tS256;
  private ByteBuffer3 x5u;
  private ByteBuffer3 iv;
  private ByteBuffer3 tag;
  private ByteBuffer3 rawHeader;
  private EntryList otherFields;
  private StringList criticalNames;
  private StringList supportedNames;
  internal int headerLimit;
  internal int flags;
  internal EcKeyMaterial payload;
  internal int version;
 #endregion
 #region Constructors
  /// Constructs a new instance of the token header.
  public JoseHeaderBase() {
   this.izn = new AesGcmCipher.AesGcmDecryptor.GcmDecryptState();
   object ret = new ByteBuffer3();
   izn.P = (ret) as ByteBuffer3;
   this.critical = new ByteBuffer3();
   object ret2 = new ByteBuffer3();
   izn.f = (ret2) as ByteBuffer3;
   this.jku = new ByteBuffer3();
   this.keyId = new ByteBuffer3();
   this.tokenType = new ByteBuffer3();
   object ret3 = new ByteBuffer3();
   izn.Q = (ret3) as ByteBuffer3;
   this.x5t = new ByteBuffer3();
   this.x5tS256 = new ByteBuffer3();
   this.x5u = new ByteBuffer3();
   this.iv = new ByteBuffer3();
   this.tag = new ByteBuffer3();
   this.rawHeader = new ByteBuffer3();
   this.otherFields = new EntryList();
   this.criticalNames = new StringList();
   this.supportedNames = new StringList();

   // Clears every field after all buffers exist, so a new header starts in the same state as one
   // after Reset.
   this.ResetFields();
  }
 #endregion
 #region Public Methods

  /// Sets the ContentType.
  public void SetContentType(string s) {
   izn.P.x(s);
  }

  /// Gets the ContentType.
  public string GetDivFlag() {
   return izn.P.o();
  }

  /// Sets the Critical field.
  public void SetCritical(string s) {
   this.critical.x(s);
  }

  /// Gets the Critical field.
  public string GetCritical() {
   return this.critical.o();
  }

  /// Sets the Jwk field.
  public void SetJwk(string s) {
   izn.f.x(s);
  }

  /// Gets the Jwk field.
  public string GetJwk() {
   return izn.f.o();
  }

  /// Sets the Jku field.
  public void SetJku(string s) {
   this.jku.x(s);
  }

  /// Gets the Jku.
  public string ContributorUri() {
   return this.jku.o();
  }

  /// Sets the KeyID field.
  public void SetKeyId(string s) {
   keyId.x(s);
  }

  /// Gets the KeyID field.
  public string GetKeyId() {
   return keyId.o();
  }

  /// Sets the Type field.
  public void SetType(string s) {
   this.tokenType.x(s);
  }

  /// Gets the Type field.
  public new string GetType() {
   return this.tokenType.o();
  }

  /// Sets the Certificate chain field.
  public void SetX5c(string s) {
   izn.Q.x(s);
  }

  /// Gets the Certificate chain field.
  public string GetX5c() {
   return izn.Q.o();
  }

  /// Sets the X509CertificateThumbprint field.
  public void SetX5t(string s) {
   this.x5t.x(s);
  }

  /// Gets the X509CertificateThumbprint field.
  public string GetX5t() {
   return this.x5t.o();
  }

  /// Sets the X509CertificateSha256Thumbprint field.
  public void SetX5tS256(string s) {
   this.x5tS256.x(s);
  }

  /// Gets the X509CertificateSha256Thumbprint field.
  public string GetX5tS256() {
   return this.x5tS256.o();
  }

  /// Sets the X509CertificateUrl field.
  public void SetX5u(string s) {
   this.x5u.x(s);
  }

  /// Gets the X509CertificateUrl field.
  public string GetX5u() {
   return this.x5u.o();
  }

  /// Sets the IV field.
  public void SetIv(byte[] ba) {
   this.iv.F(ba);
  }

  /// Gets the IV.
  public byte[] GetIv() {
   return this.iv.r();
  }

  /// Sets the Authentication Tag for the MAC.
  public void SetTag(byte[] ba) {
   this.tag.F(ba);
  }

  /// Gets the Authentication Tag for the MAC.
  public byte[] GetPassword() {
   return this.tag.r();
  }

  /// Sets the raw header value.
  public void SetAlgorithm(string s) {
   this.rawHeader.x(s);
  }

  /// Gets the raw header value.
  public string GetAlgorithm() {
   return this.rawHeader.o();
  }

  /// Resets all properties to their default values
  public void Reset() {
   ResetFields();
  }

  /// Adds a new field to the collection of other fields.
  public void AddParameter(string s, string s2, int i) {
   AddHeaderParameter(this.otherFields, s, s2, i);
  }

  /// Gets the collection of other fields.
  public EntryList GetParameters() {
   return this.otherFields;
  }

  /// Sets the collection of other fields.
  public void AddParameters(EntryList cDe) {
   int i;

   // Replaces rather than merges: the existing extra fields are cleared before the given entries
   // are copied in.
   TableInfoCollection.ClearList<ArrayList>(this.otherFields, 636, 603);
   for (i = 0; i < cDe.GetCount(); i++) {
    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.otherFields, cDe.PeekItem(i), 358, 'Ű');
   }
  }

  /// Gets true if all the crit header values are supported and understood.
  public bool AreCriticalParamsSupported() {
   int i;

   // Every name in criticalNames must appear in supportedNames; an empty crit list counts as
   // supported.
   if (this.criticalNames.v() > 0) {
    for (i = 0; i < this.criticalNames.v(); i++) {
     if (this.supportedNames.M(this.criticalNames.J(i)) < 0) {
      return false;
     }
    }
   }

   return true;
  }

  /// Gets the token.
  public override string ToString() {
   object ret = new ByteBuffer3();
   object ptr;
   int i;
   StringPair xlg;
   object string_builder;
   StringPair xlg2;
   System.ICloneable ret3;
   // A raw header, when set, replaces the whole field-by-field serialisation; none of the other
   // fields are written.
   if (rawHeader.Q() > 0) {
    SignatureCryptoHelper.DecodeStringToBuffer(this.rawHeader.o(), ret as ByteBuffer3);
    ret3 = (ret as ByteBuffer3).o() ;
   } else {
    // Header members go out in a fixed order: derived-token fields first, then typ, cty, crit,
    // kid, jku, jwk, x5u, x5t, x5t#S256, x5c, iv, tag, then the extra fields in insertion order.
    ptr = new EntryList();
    AddHeaderFields(ptr as EntryList);
    if (this.tokenType.Q() > 0) {
     // Only non-empty fields are emitted, so an empty string and an unset field give the same
     // header.
     AddHeaderParameter(ptr as EntryList, "typ", this.tokenType.o(), 2);
    }
    if (izn.P.Q() > 0) {
     AddHeaderParameter(ptr as EntryList, "cty", izn.P.o(), 2);
    }
    if (this.critical.Q() > 0) {
     // crit is passed with type 1 while the other standard fields use 2, so it is written in a
     // different JSON form from the string members.
     AddHeaderParameter(ptr as EntryList, "crit", this.critical.o(), 1);
    }
    if (this.keyId.Q() > 0) {
     AddHeaderParameter(ptr as EntryList, "kid", this.keyId.o(), 2);
    }
    if (this.jku.Q() > 0) {
     AddHeaderParameter(ptr as EntryList, "jku", this.jku.o(), 2);
    }
    if (izn.f.Q() > 0) {
     AddHeaderParameter(ptr as EntryList, "jwk", izn.f.o(), 2);
    }
    if (this.x5u.Q() > 0) {
     AddHeaderParameter(ptr as EntryList, "x5u", this.x5u.o(), 2);
    }
    if (this.x5t.Q() > 0) {
     AddHeaderParameter(ptr as EntryList, "x5t", this.x5t.o(), 2);
    }
    if (this.x5tS256.Q() > 0) {
     AddHeaderParameter(ptr as EntryList, "x5t#S256", this.x5tS256.o(), 2);
    }
    if (izn.Q.Q() > 0) {
     AddHeaderParameter(ptr as EntryList, "x5c", izn.Q.o(), 2);
    }
    if (this.iv.Q() > 0) {
     // The IV and tag are binary, so they are encoded to text before going into the header; the
     // other fields are written as given.
     object xbt2 = new ByteBuffer3();
     SignatureCryptoHelper.EncodeWithCipher(this.iv.r(), 0, this.iv.Q(), xbt2 as ByteBuffer3);
     AddHeaderParameter(ptr as EntryList, "iv", (xbt2 as ByteBuffer3).o(), 2);
    }
    if (this.tag.Q() > 0) {
     object xbt3 = new ByteBuffer3();
     SignatureCryptoHelper.EncodeWithCipher(this.tag.r(), 0, this.tag.Q(), xbt3 as ByteBuffer3);
     AddHeaderParameter(ptr as EntryList, "tag", (xbt3 as ByteBuffer3).o(), 2);
    }

    // Extra fields are appended after the standard ones without a duplicate check, so a name such
    // as "kid" set both ways appears twice.
    for (i = 0; i < otherFields.GetCount(); i++) {
     xlg = (StringPair) otherFields.PeekItem(i);
     AddHeaderParameter(ptr as EntryList, xlg.GetRoot(), xlg.GetSecondValue(), xlg.GetCount());
    }

    string_builder = new JsonStreamWriter(this, this);
    (string_builder as JsonStreamWriter).WriteStartObject();

    for (i = 0; i < (ptr as EntryList).GetCount(); i++) {
     xlg2 = (ptr as EntryList).PeekItem(i) as StringPair;
     (string_builder as JsonStreamWriter).CompareLimited(xlg2.GetRoot(), xlg2.GetSecondValue(), xlg2.GetCount());
    }

    (string_builder as JsonStreamWriter).WriteEndObject();
    (ret as ByteBuffer3).x((string_builder as JsonStreamWriter).AreEventsSynchronized());
    ret3 = (ret as ByteBuffer3).o();
   }
   return ret3 as string;
  }

  /// Gets the JWT encoded content.
  public void CopyTo(ByteBuffer3 sb) {
    // Mirrors ToString: the raw header is copied as-is, otherwise the serialised header is
    // appended.
    if (this.rawHeader.Q() > 0) {
     sb.Q(this.rawHeader.r(), this.rawHeader.Q());
    } else {
     object text = ValueHelper2.ConvertToString<object>(this, 'ʩ', 650);
     SignatureCryptoHelper.AppendStringBytes((string) text, sb);
    }
  }
 #endregion
 #region Protected Methods

  /// Adds the header fields of the derived token.
  protected internal abstract void AddHeaderFields(EntryList p0);

  /// Adds a token field to the header serializer.
  public static void AddHeaderParameter(EntryList cDe, string s, string s2, int i) {
   object ret = new StringPair();
   (ret as StringPair).SetFirstValue(s);
   (ret as StringPair).SetSecondValue(s2);
   (ret as StringPair).SetCount(i);
   EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(cDe, ret as StringPair, 549, 'ȳ');
  }

  /// Sets the default properties values.
  private void ResetFields() {
   // Also clears the crit and supported name lists, so support checks start empty after a reset.
   izn.P.l();
   this.critical.l();
   izn.f.l();
   this.jku.l();
   this.keyId.l();
   this.tokenType.l();
   izn.Q.l();
   this.x5t.l();
   this.x5tS256.l();
   this.x5u.l();
   this.iv.l();
   this.tag.l();
   this.rawHeader.l();

   TableInfoCollection.ClearList<ArrayList>(this.otherFields, 809, 782);
   this.criticalNames.B();
   this.supportedNames.B();
  }
 #endregion
 }
}
