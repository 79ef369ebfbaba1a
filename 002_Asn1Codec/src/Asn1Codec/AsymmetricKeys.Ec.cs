using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Asn1.X9;

namespace Asn1Codec {
// Named curves and points of the EC keys below: an SSH curve name ("nistp256") gives the curve's OID.
internal static class EcCurveHelper {
  public static string GetCurveName(string name) {
    DerObjectIdentifier oid = ECNamedCurveTable.GetOid(name.StartsWith("nistp") ? "P-" + name.Substring(5) : name);
    if (oid == null) throw new OpmlException(280, "Error decoding key: unsupported EC curve.");
    return oid.Id;
  }

  internal static X9ECParameters GetCurve(Asn1Encodable parameters) {
    X9ECParameters curve = parameters is DerObjectIdentifier ? ECNamedCurveTable.GetByOid((DerObjectIdentifier)parameters) : X9ECParameters.GetInstance(parameters);
    if (curve == null) throw new OpmlException(280, "Error decoding key: unsupported EC curve.");
    return curve;
  }

  internal static EcPoint DecodePoint(byte[] data, X9ECParameters curve) {
    Org.BouncyCastle.Math.EC.ECPoint point = curve.Curve.DecodePoint(data).Normalize();
    return new EcPoint(ToNumber(point.AffineXCoord.ToBigInteger()), ToNumber(point.AffineYCoord.ToBigInteger()));
  }

  public static EcPoint DecodePoint(byte[] data, string curveOid) {
    return DecodePoint(data, GetCurve(new DerObjectIdentifier(curveOid)));
  }

  internal static BigNumber ToNumber(Org.BouncyCastle.Math.BigInteger value) {
    return new BigNumber(1, value.ToByteArrayUnsigned());
  }

  internal static EcDomainParameters GetDomain(X9ECParameters curve) {
    EcCurve field = new EcCurve(new PrimeField(ToNumber(curve.Curve.Field.Characteristic)), ToNumber(curve.Curve.A.ToBigInteger()), ToNumber(curve.Curve.B.ToBigInteger()), curve.GetSeed());
    return new EcDomainParameters(field, new EcPoint(ToNumber(curve.G.AffineXCoord.ToBigInteger()), ToNumber(curve.G.AffineYCoord.ToBigInteger())), ToNumber(curve.N), curve.H.IntValue);
  }

  // CryptoEngine's id of the curve (P-256, P-384 or P-521), found by its order; -1 for another.
  public static int GetCurveId(EcDomainParameters parameters) {
    foreach (string name in new string[] { "P-256", "P-384", "P-521" }) {
      if (ToNumber(ECNamedCurveTable.GetByName(name).N).Equals(parameters.GetOrder())) return CryptoEngine.CurveIdFromOid(ECNamedCurveTable.GetOid(name).Id);
    }
    return -1;
  }

  public static byte[] EncodePoint(byte[] x, byte[] y, int curveId) {
    int length = CryptoEngine.CurveByteLength(curveId);
    return CryptoEngine.EncodePoint(false, CryptoEngine.PadToLength(x, length), CryptoEngine.PadToLength(y, length));
  }
}

// Base class for EC key pairs: the curve, with the public point and/or the private value.
internal abstract class EcKeyPairBase : AsymmetricKeyBase {
  protected internal X9ECParameters Curve = null;
  protected internal EcPoint PublicPoint = null;
  protected internal BigNumber PrivateValue = null;

  protected internal EcKeyPairBase() : base() {
    KeyType = 3;
  }

  protected internal void ValidateKey(string password) {
    if (Curve == null) {
      throw new OpmlException(280, "EC key data contained no EC parameter.");
    }
    if (PublicPoint == null && PrivateValue == null) {
      throw new OpmlException(280, "EC key data contained no public or private values.");
    }
    try {
      AsymmetricAlgorithm2 algorithm = AsymmetricKeyBase.CreateKey("EC", password);
      EcDomainParameters domain = EcCurveHelper.GetDomain(Curve);
      if (PublicPoint != null) Instance = algorithm.ToPublicKey(new EcPublicKeySpec(PublicPoint, domain));
      if (PrivateValue != null) Params = algorithm.ToPrivateKey(new EcPrivateKeySpec(PrivateValue, domain));
    } catch (Exception) {
      throw new OpmlException(280, "Could not validate EC key data.");
    }
  }

  // The DER structure of the key data; undecodable data is reported as a wrong password.
  protected static T Decode<T>(byte[] data, Func<Asn1Object, T> read) {
    try {
      return read(Asn1Object.FromByteArray(data));
    } catch (Exception) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
  }

  // An ECPrivateKey (RFC 5915); its curve is taken from the key, else from the one given.
  protected internal void ReadPrivateKey(byte[] data, Asn1Encodable parameters, string password) {
    ECPrivateKeyStructure key = Decode(data, ECPrivateKeyStructure.GetInstance);
    Curve = EcCurveHelper.GetCurve(key.Parameters ?? parameters);
    PrivateValue = EcCurveHelper.ToNumber(key.GetKey());
    if (key.PublicKey != null) PublicPoint = EcCurveHelper.DecodePoint(key.PublicKey.GetOctets(), Curve);
    ValidateKey(password);
  }

  public IKeyProvider ToPrivateKey() {
    return Params;
  }

  public override int KeySize() {
    return Curve == null ? 0 : Curve.N.BitLength;
  }
}

// An EC key from its curve, public point and private value (an OpenSSH private key).
internal sealed class EcdsaKeyPair : EcKeyPairBase {
  public EcdsaKeyPair(string curveOid, EcPoint point, BigNumber privateValue, string password) {
    Curve = EcCurveHelper.GetCurve(new DerObjectIdentifier(curveOid));
    PublicPoint = point;
    PrivateValue = privateValue;
    ValidateKey(password);
  }
}

// An "ec-modp" SSH2 private key blob: two skipped 32-bit fields, the curve name and the private value.
internal sealed class EcEncryptedKey : EcKeyPairBase {
  public EcEncryptedKey(byte[] data, string password) {
    try {
      ByteBuffer buffer = new ByteBuffer(data);
      buffer.ReadInt32();
      buffer.ReadInt32();
      Curve = EcCurveHelper.GetCurve(new DerObjectIdentifier(EcCurveHelper.GetCurveName(buffer.ReadDefaultString())));
      PrivateValue = new BigNumber(1, buffer.ReadBitBytes());
    } catch (Exception) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    ValidateKey(password);
  }
}

// An "EC PRIVATE KEY" (RFC 5915).
internal sealed class EcPemPrivateKey : EcKeyPairBase {
  public EcPemPrivateKey(byte[] data, string password) {
    ReadPrivateKey(data, null, password);
  }
}

// An EC SubjectPublicKeyInfo.
internal partial class EcPublicKey : EcKeyPairBase {
  public EcPublicKey(byte[] data, string password) {
    Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo info = Decode(data, Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo.GetInstance);
    if (info.Algorithm.Algorithm.Id != "1.2.840.10045.2.1") throw new OpmlException(280, "Unknown EC public key format.");
    Curve = EcCurveHelper.GetCurve(info.Algorithm.Parameters);
    PublicPoint = EcCurveHelper.DecodePoint(info.PublicKey.GetOctets(), Curve);
    ValidateKey(password);
  }
}

// An SSH "ecdsa-sha2-*" public key: the curve name and the point.
internal partial class SshEcdsaWireKey : EcKeyPairBase {
  public SshEcdsaWireKey(ByteBuffer buffer, string password) {
    try {
      Curve = EcCurveHelper.GetCurve(new DerObjectIdentifier(EcCurveHelper.GetCurveName(buffer.ReadDefaultString())));
      PublicPoint = EcCurveHelper.DecodePoint(buffer.ReadPrefixedBytes(), Curve);
    } catch (Exception) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    ValidateKey(password);
  }
}

// A PKCS#8 PrivateKeyInfo of an EC key.
internal partial class ArrayCopier : EcKeyPairBase {
  public ArrayCopier(byte[] data, string password) {
    Org.BouncyCastle.Asn1.Pkcs.PrivateKeyInfo info = Decode(data, Org.BouncyCastle.Asn1.Pkcs.PrivateKeyInfo.GetInstance);
    ReadPrivateKey(info.PrivateKey.GetOctets(), info.PrivateKeyAlgorithm.Parameters, password);
  }
}
}
