/*
 * Holds an ElGamal key as byte buffers for the prime, generator, public value and private value,
 * and converts it to and from PEM text. All setters go through SetBytes, which copies a checked
 * slice or calls D on the buffer when given null or a non-positive count. WritePem writes the
 * components with Fnp.H in the fixed order p, g, y, and then x for a private key. ReadPem reads
 * them back with Fnp.u in that same order, so the two must stay aligned. FromParameters and
 * ToParameters move all four values to and from RkB fields.
 */
namespace kwo170n {
/// <summary>
/// ElGamal key: prime, generator, public value and optional private value,
/// with import and export as PEM text.
/// </summary>
internal sealed class ElGamalKey : RdE {
  private GrowableByteBuffer prime = new GrowableByteBuffer();
  private GrowableByteBuffer generator = new GrowableByteBuffer();
  private GrowableByteBuffer publicValue = new GrowableByteBuffer();
  private GrowableByteBuffer privateValue = new GrowableByteBuffer();
  private GrowableByteBuffer publicKeyPem = new GrowableByteBuffer();
  private GrowableByteBuffer privateKeyPem = new GrowableByteBuffer();

  public ElGamalKey() {
  }

  public ElGamalKey(byte[] p, byte[] g, byte[] y) {
    // Clear runs first, so any component not passed in ends up empty.
    Clear();
    prime.SR(p);
    generator.SR(g);
    publicValue.SR(y);
  }

  public ElGamalKey(byte[] p, byte[] g, byte[] y, byte[] x) {
    Clear();
    prime.SR(p);
    generator.SR(g);
    publicValue.SR(y);
    privateValue.SR(x);
  }

  public byte[] GetG() {
    return GetBytes(generator);
  }

  public void SetG(byte[] value) {
    SetBytes(generator, value, 0, value == null ? 0 : value.Length);
  }

  public void SetG(byte[] value, int offset, int count) {
    SetBytes(generator, value, offset, count);
  }

  public byte[] GetP() {
    return GetBytes(prime);
  }

  public void SetP(byte[] value) {
    SetBytes(prime, value, 0, value == null ? 0 : value.Length);
  }

  public void SetP(byte[] value, int offset, int count) {
    SetBytes(prime, value, offset, count);
  }

  public byte[] GetX() {
    return GetBytes(privateValue);
  }

  public void SetX(byte[] value) {
    SetBytes(privateValue, value, 0, value == null ? 0 : value.Length);
  }

  public void SetX(byte[] value, int offset, int count) {
    SetBytes(privateValue, value, offset, count);
  }

  public byte[] GetY() {
    return GetBytes(publicValue);
  }

  public void SetY(byte[] value) {
    SetBytes(publicValue, value, 0, value == null ? 0 : value.Length);
  }

  public void SetY(byte[] value, int offset, int count) {
    SetBytes(publicValue, value, offset, count);
  }

  public string GetPublicKeyPem() {
    if (IsEmpty()) {
      return "";
    }
    publicKeyPem.D();
    WritePem(false, publicKeyPem);
    return publicKeyPem.i();
  }

  public void SetPublicKeyPem(string pem) {
    // When pem is null or the aR.h check does not return a positive value, the call does nothing.
    if (pem != null && aR.h<string>(pem, '¥', 'À') > 0) {
      ValidatePem(pem, false);
      ReadPem(pem, false);
    }
  }

  public string GetPrivateKeyPem() {
    // This returns an empty string both for an empty key and for a key without x.
    if (HasNoPrivateKey()) {
      return "";
    }
    privateKeyPem.D();
    WritePem(true, privateKeyPem);
    return privateKeyPem.i();
  }

  public void SetPrivateKeyPem(string pem) {
    if (pem != null && aR.h<string>(pem, 'ł', 'ħ') > 0) {
      ValidatePem(pem, true);
      ReadPem(pem, true);
    }
  }

  public void FromParameters(RkB parameters) {
    SetP(parameters.i);
    SetG(parameters.p);
    SetY(parameters.Q);
    SetX(parameters.u);
  }

  /// <summary>
  /// All four fields are overwritten, including with empty values, and the method always returns 0.
  /// </summary>
  public int ToParameters(RkB parameters) {
    parameters.i = GetP();
    parameters.p = GetG();
    parameters.Q = GetY();
    parameters.u = GetX();
    return 0;
  }

  public void Clear() {
    prime.D();
    generator.D();
    publicValue.D();
    privateValue.D();
    publicKeyPem.D();
    privateKeyPem.D();
  }

  public bool IsEmpty() {
    // A key is empty only when all four component buffers have a length of zero or less.
    return !(prime.O() > 0 || publicValue.O() > 0 || generator.O() > 0 || privateValue.O() > 0);
  }

  public bool HasNoPrivateKey() {
    return !(!IsEmpty() && privateValue.O() > 0);
  }

  /// <summary>
  /// Only p, g and y are copied; the private value x is not.
  /// </summary>
  public void CopyPublicFrom(ElGamalKey source) {
    prime.g(source.prime.w(), source.prime.O());
    generator.g(source.generator.w(), source.generator.O());
    publicValue.g(source.publicValue.w(), source.publicValue.O());
  }

  public override object Clone() {
    // The clone shares the same buffer objects with this instance.
    return MemberwiseClone();
  }

  private byte[] GetBytes(GrowableByteBuffer buffer) {
    return buffer.w();
  }

  private void SetBytes(GrowableByteBuffer buffer, byte[] value, int offset, int count) {
    // For example, with a 16-byte array, offset 10 and count 8 give 18, which is greater than 16,
    // so the call throws code 105.
    if (value == null || count <= 0) {
      buffer.D();
    } else {
      if (offset + count > value.Length) {
        throw new CodedException(105, "ElGamal key parameters incorrect.");
      }
      buffer.SR(TextByteUtil.S(value, offset, count));
    }
  }

  private void WritePem(bool isPrivate, GrowableByteBuffer output) {
    GrowableByteBuffer data = new GrowableByteBuffer();
    Fnp.H(data, prime);
    Fnp.H(data, generator);
    Fnp.H(data, publicValue);
    if (isPrivate) {
      Fnp.H(data, privateValue);
    }
    output.D();
    Fnp.f(data.w(), data.O(), isPrivate ? "ELGAMAL PRIVATE KEY" : "ELGAMAL PUBLIC KEY", output);
  }

  private void ReadPem(string pem, bool isPrivate) {
    GrowableByteBuffer data = new GrowableByteBuffer();
    Fnp.K(pem, isPrivate ? "ELGAMAL PRIVATE KEY" : "ELGAMAL PUBLIC KEY", data);
    // When no block with the expected label is found, every component keeps its old value.
    if (data.O() > 0) {
      Fnp.u(data, prime);
      Fnp.u(data, generator);
      Fnp.u(data, publicValue);
      if (isPrivate) {
        Fnp.u(data, privateValue);
      }
    }
  }

  private void ValidatePem(string pem, bool isPrivate) {
    string header;
    GrowableByteBuffer buffer = new GrowableByteBuffer();
    buffer.m(pem);
    buffer.C();
    // The public header prefix also matches private headers. ReadPem then looks only for the
    // "ELGAMAL PUBLIC KEY" label, so a private block leaves the key unchanged.
    if (isPrivate) {
      header = "-----BEGIN ELGAMAL PRIVATE";
    } else {
      header = "-----BEGIN ELGAMAL";
    }
    if (!buffer.Sv(header)) {
      throw new CodedException(122, "The specified key is invalid.");
    }
  }

}

}
