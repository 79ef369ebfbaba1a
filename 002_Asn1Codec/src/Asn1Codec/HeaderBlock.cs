namespace Asn1Codec {
 using System;

 /// The JWE protected header (RFC 7516): the key management (alg) and content encryption (enc)
 /// algorithms, zip, and the parameters the key management needs (epk, apu, apv, p2s, p2c).
 internal partial class HeaderBlock : JoseHeaderBase {
 #region Fields
  // Indexes match JweWriter's EncryptionAlgorithm and ContentEncryptionAlgorithm values.
  private static readonly string[] AlgorithmNames = {
   "RSA1_5", "RSA-OAEP", "RSA-OAEP-256", "A128KW", "A192KW", "A256KW", "dir",
   "ECDH-ES", "ECDH-ES+A128KW", "ECDH-ES+A192KW", "ECDH-ES+A256KW",
   "A128GCMKW", "A192GCMKW", "A256GCMKW",
   "PBES2-HS256+A128KW", "PBES2-HS384+A192KW", "PBES2-HS512+A256KW" };
  private static readonly string[] EncryptionNames = {
   "A128CBC-HS256", "A192CBC-HS384", "A256CBC-HS512", "A128GCM", "A192GCM", "A256GCM" };
  // Content encryption key length in bytes for each enc value.
  private static readonly int[] KeyLengths = { 32, 48, 64, 16, 24, 32 };
  private static readonly string[] CurveNames = { "P-256", "P-384", "P-521" };

  private int keyEncryption;
  private int contentEncryption;
  private string compression;
  private EcKeyMaterial ephemeralKey;
  private byte[] partyUInfo;
  private byte[] partyVInfo;
  private byte[] pbes2Salt;
  private int pbes2Count;
 #endregion
 #region Constructors
  public HeaderBlock() {
   this.Y();
  }
 #endregion
 #region Public Methods
  /// Resets the common and the JWE header fields.
  public void Y() {
   this.Reset();
   this.keyEncryption = 0;
   this.contentEncryption = 0;
   this.compression = "";
   this.ephemeralKey = new EcKeyMaterial();
   this.partyUInfo = new byte[0];
   this.partyVInfo = new byte[0];
   this.pbes2Salt = new byte[0];
   this.pbes2Count = 0;
  }

  public void Clear() {
   this.Y();
  }

  public void SetRawHeader(string s) {
   this.SetAlgorithm(s);
  }

  /// The key management algorithm (alg) as its index.
  public new int GetAlgorithm() {
   return this.keyEncryption;
  }

  public void SetKeyEncryption(int i) {
   this.keyEncryption = i;
  }

  public string GetAlgorithmName() {
   return (this.keyEncryption >= 0 && this.keyEncryption < AlgorithmNames.Length) ? AlgorithmNames[this.keyEncryption] : "";
  }

  public void SetAlgorithmName(string s) {
   this.keyEncryption = Array.IndexOf(AlgorithmNames, s);
  }

  public bool IsAlgorithmUnsupported() {
   return this.keyEncryption < 0;
  }

  public int GetContentEncryption() {
   return this.contentEncryption;
  }

  public void SetContentEncryption(int i) {
   this.contentEncryption = i;
  }

  public string GetEncryptionName() {
   return (this.contentEncryption >= 0 && this.contentEncryption < EncryptionNames.Length) ? EncryptionNames[this.contentEncryption] : "";
  }

  public void SetEncryptionName(string s) {
   this.contentEncryption = Array.IndexOf(EncryptionNames, s);
  }

  public bool IsEncryptionUnsupported() {
   return this.contentEncryption < 0;
  }

  /// The length in bytes of the content encryption key enc needs.
  public int GetKeyLength() {
   return KeyLengths[this.contentEncryption];
  }

  public string GetCompression() {
   return this.compression;
  }

  public void SetCompression(string s) {
   this.compression = s ?? "";
  }

  public bool UsesRsa() {
   return this.keyEncryption >= 0 && this.keyEncryption <= 2;
  }

  public bool UsesAesKeyWrap() {
   return this.keyEncryption >= 3 && this.keyEncryption <= 5;
  }

  public bool UsesDirectKey() {
   return this.keyEncryption == 6;
  }

  public bool UsesEcdh() {
   return this.keyEncryption >= 7 && this.keyEncryption <= 10;
  }

  public bool UsesAesGcmKeyWrap() {
   return this.keyEncryption >= 11 && this.keyEncryption <= 13;
  }

  public bool UsesPbes2() {
   return this.keyEncryption >= 14 && this.keyEncryption <= 16;
  }

  public object GetEphemeralKey() {
   return this.ephemeralKey;
  }

  public void SetEphemeralKey(EcKeyMaterial key) {
   this.ephemeralKey = key;
  }

  /// Reads the epk JWK (kty EC, crv, x, y) the reader stands on; leaves the reader there.
  public void ReadEphemeralKey(JsonStreamWriter reader) {
   EccParameters parameters = new EccParameters();
   ByteBuffer3 decoded = new ByteBuffer3();
   int i = 1;
   bool found = reader.IsKnownName("[1]");
   while (found) {
    string name = reader.GetError();
    string value = reader.GetLastError();
    if (name == "crv") {
     parameters.CurveType = Array.IndexOf(CurveNames, value);
    } else if (name == "x" || name == "y") {
     decoded.Clear();
     SignatureCryptoHelper.DecodeStringToBuffer(value, decoded);
     if (name == "x") {
      parameters.PointX = decoded.ToArray();
     } else {
      parameters.PointY = decoded.ToArray();
     }
    }
    i++;
    found = reader.IsKnownName("../[" + i + "]");
   }
   if (i > 1) {
    reader.IsKnownName("..");
   }
   this.ephemeralKey = new EcKeyMaterial();
   this.ephemeralKey.ImportParams(parameters);
  }

  public string GetPartyUInfo() {
   return System.Text.Encoding.UTF8.GetString(this.partyUInfo);
  }

  public void SetPartyUInfo(string s) {
   this.partyUInfo = BufferHelper.GetUtf8Bytes(s ?? "");
  }

  public object GetPartyUInfoBytes() {
   return this.partyUInfo;
  }

  public void SetPartyUInfoBytes(byte[] ba) {
   this.partyUInfo = ba ?? new byte[0];
  }

  public string GetPartyVInfo() {
   return System.Text.Encoding.UTF8.GetString(this.partyVInfo);
  }

  public void SetPartyVInfo(string s) {
   this.partyVInfo = BufferHelper.GetUtf8Bytes(s ?? "");
  }

  public object GetPartyVInfoBytes() {
   return this.partyVInfo;
  }

  public void SetPartyVInfoBytes(byte[] ba) {
   this.partyVInfo = ba ?? new byte[0];
  }

  public object GetPbes2Salt() {
   return this.pbes2Salt;
  }

  public void SetPbes2Salt(byte[] ba) {
   this.pbes2Salt = ba ?? new byte[0];
  }

  public int GetPbes2Count() {
   return this.pbes2Count;
  }

  public void SetPbes2Count(int i) {
   this.pbes2Count = i;
  }
 #endregion
 #region Protected Methods
  /// Adds alg, enc, zip, epk, apu, apv, p2s and p2c, each only when set.
  protected internal override void AddHeaderFields(EntryList fields) {
   AddHeaderParameter(fields, "alg", this.GetAlgorithmName(), 2);
   AddHeaderParameter(fields, "enc", this.GetEncryptionName(), 2);
   if (this.compression.Length > 0) {
    AddHeaderParameter(fields, "zip", this.compression, 2);
   }
   if (this.UsesEcdh() && this.ephemeralKey.GetCurveSize() >= 0 && this.ephemeralKey.GetCurveSize() < CurveNames.Length) {
    EccParameters parameters = new EccParameters();
    this.ephemeralKey.ExportParams(ref parameters);
    if (parameters.PointX != null && parameters.PointY != null) {
     AddHeaderParameter(fields, "epk", "{\"kty\":\"EC\",\"crv\":\"" + CurveNames[this.ephemeralKey.GetCurveSize()]
      + "\",\"x\":\"" + Encode(parameters.PointX) + "\",\"y\":\"" + Encode(parameters.PointY) + "\"}", 1);
    }
   }
   if (this.partyUInfo.Length > 0) {
    AddHeaderParameter(fields, "apu", Encode(this.partyUInfo), 2);
   }
   if (this.partyVInfo.Length > 0) {
    AddHeaderParameter(fields, "apv", Encode(this.partyVInfo), 2);
   }
   if (this.pbes2Salt.Length > 0) {
    AddHeaderParameter(fields, "p2s", Encode(this.pbes2Salt), 2);
   }
   if (this.UsesPbes2() && this.pbes2Count > 0) {
    AddHeaderParameter(fields, "p2c", this.pbes2Count.ToString(), 3);
   }
  }

  private static string Encode(byte[] ba) {
   ByteBuffer3 text = new ByteBuffer3();
   SignatureCryptoHelper.EncodeWithCipher(ba, 0, ba.Length, text);
   return text.ToText();
  }
 #endregion
 }
}
