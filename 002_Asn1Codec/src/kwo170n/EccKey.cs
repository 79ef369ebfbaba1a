/*
 * Holds an elliptic curve key as byte buffers for the private value and the public X and Y
 * coordinates, plus a curve index, and converts it to and from PEM text. Every setter goes through
 * SetBytes, which copies a checked slice of the input or calls D on the buffer when given null or
 * a count of zero or less. WritePem builds the DER structure from curve parameters looked up by
 * the current index and wraps it in a PEM block. ValidatePem checks the header and ReadPem parses
 * the structure back, matching the embedded domain parameters to a supported curve index.
 * FromParameters and ToParameters move the same values to and from EcKeyParameters fields.
 */
namespace kwo170n {
/// <summary>
/// Elliptic curve key: curve index, public point and optional private value,
/// with import and export as PEM text.
/// </summary>
internal sealed class EccKey : RdE {
  private GrowableByteBuffer privateKey = new GrowableByteBuffer();
  private GrowableByteBuffer publicX = new GrowableByteBuffer();
  private GrowableByteBuffer publicY = new GrowableByteBuffer();
  private GrowableByteBuffer publicKeyPem = new GrowableByteBuffer();
  private GrowableByteBuffer privateKeyPem = new GrowableByteBuffer();
  /// <summary>
  /// Curve index. SetCurve accepts only 0 to 2, but the constructors that take a curve store their
  /// argument without that check.
  /// </summary>
  private int curve;

  public EccKey() {
  }

  public EccKey(byte[] x, byte[] y) {
    // Clear runs first, so overloads without a curve argument leave the index at 0.
    Clear();
    publicX.SR(x);
    publicY.SR(y);
  }

  public EccKey(byte[] x, byte[] y, int curve) {
    Clear();
    publicX.SR(x);
    publicY.SR(y);
    this.curve = curve;
  }

  public EccKey(byte[] privateValue, byte[] x, byte[] y) {
    Clear();
    privateKey.SR(privateValue);
    publicX.SR(x);
    publicY.SR(y);
  }

  public EccKey(byte[] privateValue, byte[] x, byte[] y, int curve) {
    Clear();
    privateKey.SR(privateValue);
    publicX.SR(x);
    publicY.SR(y);
    this.curve = curve;
  }

  public byte[] GetPrivateKey() {
    return GetBytes(privateKey);
  }

  public void SetPrivateKey(byte[] value) {
    SetBytes(privateKey, value, 0, value == null ? 0 : value.Length);
  }

  public void SetPrivateKey(byte[] value, int offset, int count) {
    SetBytes(privateKey, value, offset, count);
  }

  public byte[] GetX() {
    return GetBytes(publicX);
  }

  public void SetX(byte[] value) {
    SetBytes(publicX, value, 0, value == null ? 0 : value.Length);
  }

  public void SetX(byte[] value, int offset, int count) {
    SetBytes(publicX, value, offset, count);
  }

  public byte[] GetY() {
    return GetBytes(publicY);
  }

  public void SetY(byte[] value) {
    SetBytes(publicY, value, 0, value == null ? 0 : value.Length);
  }

  public void SetY(byte[] value, int offset, int count) {
    SetBytes(publicY, value, offset, count);
  }

  public int GetCurve() {
    return curve;
  }

  public void SetCurve(int value) {
    // Out-of-range values are ignored and the previous index stays; for example, SetCurve(3)
    // leaves curve unchanged. FromParameters and CopyPublicFrom are also subject to this rule.
    if (value >= 0 && value <= 2) {
      curve = value;
    }
  }

  public string GetPublicKeyPem() {
    if (IsEmpty()) {
      return "";
    }
    // The PEM text is rebuilt from the current values on every call, so the cached buffer never
    // goes stale.
    publicKeyPem.D();
    WritePem(false, publicKeyPem);
    return publicKeyPem.i();
  }

  public void SetPublicKeyPem(string pem) {
    // When pem is null or the aR.h check does not return a positive value, the call does nothing
    // and the key keeps its current values.
    if (pem != null && aR.h<string>(pem, 'ƙ', 'Ǽ') > 0) {
      ValidatePem(pem, false);
      ReadPem(pem, false);
    }
  }

  public string GetPrivateKeyPem() {
    // This returns an empty string both for an empty key and for a key that has only public
    // values.
    if (HasNoPrivateKey()) {
      return "";
    }
    privateKeyPem.D();
    WritePem(true, privateKeyPem);
    return privateKeyPem.i();
  }

  public void SetPrivateKeyPem(string pem) {
    if (pem != null && aR.h<string>(pem, 'Ƀ', 'Ȧ') > 0) {
      ValidatePem(pem, true);
      ReadPem(pem, true);
    }
  }

  public void FromParameters(EcKeyParameters parameters) {
    SetX(parameters.t);
    SetY(parameters.M);
    SetPrivateKey(parameters.j);
    SetCurve(parameters.K);
  }

  public void ToParameters(ref EcKeyParameters parameters) {
    // Only components that are present overwrite the matching fields, so values already in
    // parameters survive for empty components. K is always overwritten.
    if (privateKey.O() > 0) {
      parameters.j = GetPrivateKey();
    }
    if (publicX.O() > 0) {
      parameters.t = GetX();
    }
    if (publicY.O() > 0) {
      parameters.M = GetY();
    }
    parameters.K = curve;
  }

  public void Clear() {
    privateKey.D();
    publicX.D();
    publicY.D();
    publicKeyPem.D();
    privateKeyPem.D();
    curve = 0;
  }

  public bool IsEmpty() {
    // The curve index is not considered, so a key with only a curve set still counts as empty.
    return !(publicX.O() > 0 || publicY.O() > 0 || privateKey.O() > 0);
  }

  public bool HasNoPrivateKey() {
    // This is equivalent to IsEmpty() returning true or the private buffer having a length of zero
    // or less.
    return !(!IsEmpty() && privateKey.O() > 0);
  }

  public void CopyPublicFrom(EccKey source) {
    publicX.g(source.publicX.w(), source.publicX.O());
    publicY.g(source.publicY.w(), source.publicY.O());
    // Because the copy goes through SetCurve, a source index outside 0 to 2 is not copied.
    SetCurve(source.curve);
  }

  public void CopyFrom(EccKey source) {
    CopyPublicFrom(source);
    privateKey.SN(source.privateKey);
  }

  private byte[] GetBytes(GrowableByteBuffer buffer) {
    return buffer.w();
  }

  private void SetBytes(GrowableByteBuffer buffer, byte[] value, int offset, int count) {
    // For example, with a 32-byte array, offset 4 and count 30 give 34, which is greater than 32,
    // so the call throws code 105.
    if (value == null || count <= 0) {
      buffer.D();
    } else {
      if (offset + count > value.Length) {
        throw new CodedException(105, "ECC key parameters incorrect.");
      }
      buffer.SR(TextByteUtil.S(value, offset, count));
    }
  }

  /// <summary>
  /// The domain structure is built as version 1, the X9.62 prime-field OID with the prime, the
  /// coefficients a and b, the base point, the order, and a trailing 1. The 2, 3 and 4 arguments
  /// match the DER tag numbers for INTEGER, BIT STRING and OCTET STRING.
  /// </summary>
  private void WritePem(bool isPrivate, GrowableByteBuffer output) {
    GrowableByteBuffer point = new GrowableByteBuffer();
    BerEncodingBuffer node = new BerEncodingBuffer();
    BerEncodingBuffer coefficients = new BerEncodingBuffer();
    BerEncodingBuffer domain = new BerEncodingBuffer();
    BerEncodingBuffer keySequence = new BerEncodingBuffer();
    EZM curveParameters = (EZM)EZO.Q(curve);

    node.Hn("1.2.840.10045.1.1");
    node.r(curveParameters.FieldPrime, 2);
    node.ta();

    coefficients.O(curveParameters.c, 4);
    coefficients.O(curveParameters.CurveCoefficientB, 4);
    coefficients.ta();

    domain.HV(1);
    domain.HD(node);
    domain.HD(coefficients);
    point.D();
    point.SR(EZO.u(false, curveParameters.BasePointX, curveParameters.BasePointY));
    domain.O(point.w(), 4);
    domain.r(curveParameters.CurveOrder, 2);
    domain.HV(1);
    domain.ta();

    output.D();
    if (isPrivate) {
      // For a private key, output receives an "EC PARAMETERS" block ahead of the key block.
      Fnp.f(domain.JW(), domain.JW().Length, "EC PARAMETERS", output);
    }

    node.Q();
    // In the private form, the key sequence is version 1, the private value, and then the domain
    // wrapped with tag 160 (context [0]). In the public form, node becomes the algorithm
    // identifier: the EZO.fwa OID followed by the domain.
    if (isPrivate) {
      node.HD(domain);
      keySequence.HV(1);
      keySequence.O(privateKey.w(), 4);
      node.Hc(160);
    } else {
      node.Hn(EZO.fwa);
      node.HD(domain);
      node.ta();
    }
    keySequence.HD(node);

    node.Q();
    point.D();
    // The leading zero is the unused-bits count that a BIT STRING carries before the point bytes.
    point.D(new byte[] { 0 });
    point.SR(EZO.u(false, publicX.w(), publicY.w()));
    node.N(point.w(), 3);
    if (isPrivate) {
      // In the private form, the public point is wrapped in context tag [1] (161).
      node.Hc(161);
    }
    keySequence.HD(node);
    keySequence.ta();

    Fnp.f(keySequence.JW(), keySequence.JW().Length, isPrivate ? "EC PRIVATE KEY" : "PUBLIC KEY", output);
  }

  private void ReadPem(string pem, bool isPrivate) {
    GrowableByteBuffer der = new GrowableByteBuffer();
    // When no block with the expected label is found, der stays empty and the key is left
    // unchanged.
    Fnp.K(pem, isPrivate ? "EC PRIVATE KEY" : "PUBLIC KEY", der);
    if (der.O() <= 0) {
      return;
    }

    GrowableByteBuffer publicPoint = new GrowableByteBuffer();
    GrowableByteBuffer basePoint = new GrowableByteBuffer();
    GrowableByteBuffer privateValue = new GrowableByteBuffer();
    GrowableByteBuffer algorithmOid = new GrowableByteBuffer();
    BerEncodingBuffer reader = new BerEncodingBuffer(der.w());
    BerEncodingBuffer parameters;
    BerEncodingBuffer item;
    EZM curveParameters;

    try {
      reader.S();
      // Parsing follows the order WritePem uses. For a private key, the private value comes before
      // the domain. For a public key, the algorithm identifier sequence comes first and the point
      // follows it.
      if (isPrivate) {
        privateValue.SR(reader.u(1));
        parameters = reader.WQ();
      } else {
        parameters = reader.WQ();
        publicPoint.SR(reader.WO());
        algorithmOid.m(parameters.WS());
      }

      curveParameters = new EZM();
      parameters.S();
      parameters.WJ();

      item = parameters.WQ();
      item.WS();
      GrowableByteBuffer prime = new GrowableByteBuffer();
      prime.SR(item.WL());
      // A zero first byte is the sign padding that an INTEGER carries when its top bit is set. In
      // that case Sz(1) is applied before the prime is stored.
      if (prime.Sp(0) == '\0') {
        prime.Sz(1);
      }
      curveParameters.FieldPrime = prime.w();

      item = parameters.WQ();
      curveParameters.c = item.WL();
      curveParameters.CurveCoefficientB = item.WL();

      basePoint.SR(parameters.WL());
      // An encoded point is one prefix byte followed by X and Y of equal length. For example, 65
      // bytes give (65-1)/2 = 32 bytes for each coordinate.
      curveParameters.BasePointX = new byte[(basePoint.O() - 1) / 2];
      curveParameters.BasePointY = new byte[(basePoint.O() - 1) / 2];
      EZO.B(basePoint.w(), ref curveParameters.BasePointX, ref curveParameters.BasePointY);

      GrowableByteBuffer order = new GrowableByteBuffer();
      order.SR(parameters.WL());
      if (order.Sp(0) == '\0') {
        order.Sz(1);
      }
      curveParameters.CurveOrder = order.w();
    } catch (CodedException) {
      throw new CodedException(105, "Cannot decode the key.");
    }

    // A public key is accepted only if its algorithm OID equals EZO.fwa. This is checked after the
    // structure has parsed.
    if (!isPrivate && !algorithmOid.Sj(EZO.fwa)) {
      throw new CodedException(105, "Cannot find EC public key.");
    }

    // A negative result from EZO.C means the decoded domain matched no supported curve.
    int curveIndex = EZO.C(curveParameters);
    if (curveIndex < 0) {
      throw new CodedException(105, "Unsupported Ellipse curve.");
    }
    curve = curveIndex;

    if (isPrivate) {
      // In the private form, the public point follows the domain, so it is read only after the
      // curve has been accepted.
      parameters = reader.WQ();
      publicPoint.SR(parameters.WO());
    }

    byte[] x = new byte[(publicPoint.O() - 1) / 2];
    byte[] y = new byte[(publicPoint.O() - 1) / 2];
    EZO.B(publicPoint.w(), ref x, ref y);
    publicX.SR(x);
    publicY.SR(y);

    if (isPrivate) {
      // The private value is stored last, after the curve and point, so a failure on an earlier
      // check never sets it.
      privateKey.g(privateValue.w(), privateValue.O());
    }
  }

  private void ValidatePem(string pem, bool isPrivate) {
    GrowableByteBuffer buffer = new GrowableByteBuffer();
    buffer.m(pem);
    buffer.C();
    bool valid = buffer.Sv("-----BEGIN EC ");
    if (!isPrivate) {
      // A private key needs a header starting with "-----BEGIN EC ". A public key also accepts
      // that header or "-----BEGIN PUBLIC KEY-----".
      valid = valid || buffer.Sv("-----BEGIN PUBLIC KEY-----");
    }
    if (!valid) {
      throw new CodedException(122, "The specified key is invalid.");
    }
  }

  public override object Clone() {
    // MemberwiseClone copies field references, so the clone shares the same buffer objects with
    // this instance.
    return MemberwiseClone();
  }

}

}
