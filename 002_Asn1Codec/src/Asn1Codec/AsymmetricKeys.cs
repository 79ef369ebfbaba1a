/*
 * Decodes RSA and DSA key material from DER structures read through BerCodec, from prefixed or
 * bit-sized ByteBuffer fields, and from .NET RSAParameters and DSAParameters, storing it in
 * BigNumber fields. Each concrete constructor fills only the fields its format carries and then
 * calls its family's ValidateKey. ValidateKey checks the required fields, derives the values that
 * can be derived, and builds the public key into Instance and the private key into Params through
 * the algorithm object from CreateKey. Most read failures surface as OpmlException 280 with a
 * password message. The family base constructor sets KeyType to 1 for RSA or 2 for DSA.
 */
using System;
using System.Collections.Specialized;
using System.Data.Common;
using System.IO;
using System.Net.Sockets;
using MelmeTro;


namespace Asn1Codec {
// Base representation of an asymmetric (public/private) key.
internal abstract class AsymmetricKeyBase {
  // Return the size of the key in bits.
  public abstract int KeySize();

  // Create the algorithm instance for the given key type.
  protected internal static AsymmetricAlgorithm2 CreateKey(string algorithmName, string password) {
    // The password-taking factory v is used only when password is non-null and
    // ValueHelper.MeasureStringLength returns a positive value for it. A null password, or one
    // measured as zero, goes to the single-argument T instead.
    AsymmetricAlgorithm2 algorithm;
    if (password != null && ValueHelper.MeasureStringLength(password, 276, 257) > 0) {
      algorithm = AsymmetricAlgorithm2.v(algorithmName, password);
    } else {
      algorithm = AsymmetricAlgorithm2.T(algorithmName);
    }
    return algorithm;
  }

  /// <summary>
  /// Passes the whole array (offset 0, full length) to CompressedDataPacket.Q and then returns the
  /// same array reference it was given.
  /// </summary>
  protected static byte[] ToBytes(byte[] data) {
    CompressedDataPacket.Q<Array>(data, 0, data.Length, 'Ή', 947);
    return data;
  }

  /// <summary>
  /// Private-key object built by ValidateKey through ToPrivateKey. It stays null when the key data
  /// had no private part, so callers of GetKeyParams must handle null.
  /// </summary>
  protected internal IKeyProvider Params = null;
  /// <summary>
  /// Public-key object built by ValidateKey through ToPublicKey. It is null until validation
  /// succeeds.
  /// </summary>
  protected internal IPublicKey Instance = null;

  public IKeyProvider GetKeyParams() {
    return this.Params;
  }

  public IPublicKey GetKeyInstance() {
    return this.Instance;
  }

  /// <summary>
  /// Family marker: 0 here, overwritten with 1 by the RsaKeyBase constructor and 2 by the
  /// DsaKeyBase constructor.
  /// </summary>
  protected internal int KeyType = 0;

  public int GetKeyType() {
    return this.KeyType;
  }

  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
  internal struct SocketInfo {
    internal int Offset;
    internal SocketFlags Flags;
  }
}

// Base class for RSA-based key pairs.
internal abstract class RsaKeyBase : AsymmetricKeyBase {
  /// <summary>
  /// Filled by subclass constructors from their own formats. A field left null is either derived in
  /// ValidateKey or makes it choose a narrower key spec.
  /// </summary>
  protected internal BigNumber Modulus = null;
  protected internal BigNumber PublicExponent = null;
  protected internal BigNumber PrivateExponent = null;
  protected internal BigNumber PrimeP = null;
  protected internal BigNumber PrimeQ = null;
  protected internal BigNumber ExponentP = null;
  protected internal BigNumber ExponentQ = null;
  protected internal BigNumber Coefficient = null;

  protected internal RsaKeyBase() : base() {
    KeyType = 1;
  }

  // Validate the key components.
  protected internal void ValidateKey(string password) {
    // These checks run before the try, so their specific messages reach the caller unchanged.
    if (Modulus == null) {
      throw new OpmlException(280, "RSA key data contained no modulus.");
    }
    if (PublicExponent == null && PrivateExponent == null) {
      throw new OpmlException(280, "RSA key data contained no public or private values.");
    }
    try {
      // Create the RSA keys using the parameters given.
      AsymmetricAlgorithm2 algorithm = AsymmetricKeyBase.CreateKey("RSA", password);
      // A public exponent always yields Instance, even when a private exponent is also present, so
      // a full pair fills both Instance and Params.
      if (PublicExponent != null) {
        Instance = algorithm.ToPublicKey(new IRsaPublicKeySpec(Modulus, PublicExponent));
      }
      if (PrivateExponent != null) {
        // The CRT spec is chosen only when e, p and q are all known. Missing CRT exponents and the
        // coefficient are then derived from d and the primes, so RsaReaderKey, RsaSplitKey and
        // RsaParametersKey, which omit some of them, still take this branch.
        if (PublicExponent != null && PrimeP != null && PrimeQ != null) {
          if (ExponentP == null) {
            ExponentP = PrivateExponent.F(PrimeP.d(BigNumber.geq));
          }
          if (ExponentQ == null) {
            ExponentQ = PrivateExponent.F(PrimeQ.d(BigNumber.geq));
          }
          if (Coefficient == null) {
            Coefficient = PrimeQ.Y(PrimeP);
          }
          Params = algorithm.ToPrivateKey(new RsaPrivateCrtKeySpec(Modulus, PublicExponent, PrivateExponent, PrimeP, PrimeQ, ExponentP, ExponentQ, Coefficient));
        } else {
          // Without both primes, the private key is built from the modulus and private exponent
          // alone, passed in an RsaPublicKeySpec.
          Params = algorithm.ToPrivateKey(new RsaPublicKeySpec(Modulus, PrivateExponent));
        }
      }
    } catch (Exception ) {
      // Any failure inside the try, including one from the derivations above, becomes this single
      // message and the original exception is discarded.
      throw new OpmlException(280, "Could not validate RSA key data.");
    }
  }

  public override int KeySize() {
    // Returns 0 when no modulus was decoded; otherwise the result comes from Modulus.d().
    return Modulus != null ? Modulus.d() : 0;
  }
}

// Represents a PKCS#1-based RSA key pair.
internal sealed class RsaPrivateKey : RsaKeyBase {

  /// <summary>
  /// Accepts PKCS#1, SEQUENCE{version, n, e, d, p, q, dP, dQ, qInv}, or PKCS#8, SEQUENCE{version,
  /// AlgorithmIdentifier, OCTET STRING wrapping the PKCS#1 sequence}. The element after the outer
  /// version decides the path.
  /// </summary>
  public RsaPrivateKey(byte[] data, string password) : base() {
    BerCodec reader = new BerCodec(data);
    int version;
    try {
      // Steps into the outer SEQUENCE so that later reads return its children in order.
      reader.TrimToContent();
      version = reader.ReadIntValue();
    } catch (Exception ) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    // This read sits outside any try, so an error here is not converted to OpmlException.
    Array content = reader.ReadContent();
    // Tags are tested by bit mask, not equality. A SEQUENCE tag 0x30 gives 0x30 & 16 = 16 and
    // selects the PKCS#8 path, while an INTEGER tag 0x02 gives 0 and keeps the PKCS#1 path.
    if ((reader.GetTag() & 16) == 16) {
      BerCodec algorithm = new BerCodec(content as byte[]);
      // Read the algorithm identifier.
      algorithm.ReadTaggedOidString();
      // Skip over parameters.
      algorithm.ReadNull();
      // Key is placed inside of OCTET STRING.
      content = reader.ReadContent();
      // The reader is replaced by one over the OCTET STRING bytes, and the nested sequence and its
      // version are consumed. This leaves content holding the modulus, exactly as in the plain
      // layout.
      if ((reader.GetTag() & 4) == 4) {
        reader = new BerCodec(content as byte[]);
        // Load sequence.
        reader.TrimToContent();
        // Load version.
        int innerVersion = reader.ReadIntValue();
        // Get the key.
        content = reader.ReadContent();
      }
    }
    // Content must now be the modulus INTEGER. For example, an OCTET STRING tag gives 0x04 & 2 = 0
    // and is rejected.
    if ((reader.GetTag() & 2) != 2) {
      throw new OpmlException(280, "Unknown ASN.1 format for RSA key.");
    }
    try {
      // The reader is sequential, so these reads must follow PKCS#1 order. A truncated sequence
      // throws and is reported with the password message.
      Modulus = new BigNumber(1, (byte[])content);
      PublicExponent = new BigNumber(1, reader.ReadContent());
      PrivateExponent = new BigNumber(1, reader.ReadContent());

      PrimeP = new BigNumber(1, reader.ReadContent());
      PrimeQ = new BigNumber(1, reader.ReadContent());
      ExponentP = new BigNumber(1, reader.ReadContent());

      ExponentQ = new BigNumber(1, reader.ReadContent());
      Coefficient = new BigNumber(1, reader.ReadContent());
    } catch (Exception ) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    // Validate the key.
    ValidateKey(password);
  }
}

// Represents a SubjectPublicKeyInfo-based RSA public key.
internal sealed partial class RsaPublicKey : RsaKeyBase {

  /// <summary>
  /// Accepts SubjectPublicKeyInfo, SEQUENCE{AlgorithmIdentifier, BIT STRING wrapping SEQUENCE{n,
  /// e}}, or a bare SEQUENCE{n, e} whose first element is already the modulus.
  /// </summary>
  public RsaPublicKey(byte[] data, string password) : base() {
    BerCodec reader = new BerCodec(data);
    byte[] content = null;
    try {
      reader.TrimToContent();
      content = reader.ReadContent();
    } catch (Exception ) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    // The AlgorithmIdentifier's OID and NULL are consumed but not compared, and the element after
    // them is loaded.
    if ((reader.GetTag() & 16) == 16) {
      // Skip over the parameters, we already know which kind of key this is.
      BerCodec algorithm = new BerCodec(content);
      algorithm.ReadTaggedOidString();
      algorithm.ReadNull();
      // Load the key.
      content = reader.ReadContent();
    }
    // A BIT STRING tag passes this mask (0x03 & 3 = 3). The reader is rebuilt from content
    // starting at index 1 with length content.Length - 1, then stepped into the inner sequence to
    // reach the modulus. An empty BIT STRING makes content[0] throw outside any try.
    if ((reader.GetTag() & 3) == 3) {
      // The first octet of the bit string holds the number of unused bits.
      int unusedBits = content[0];
      reader = new BerCodec(BufferHelper.F(content, 1, content.Length - 1));
      reader.TrimToContent();
      content = reader.ReadContent();
    }
    // This checks the tag from whichever reader was used last, after both optional unwrapping
    // steps.
    if ((reader.GetTag() & 2) != 2) {
      throw new OpmlException(280, "Unknown ASN.1 format for RSA key.");
    }
    try {
      Modulus = new BigNumber(1, content);
      PublicExponent = new BigNumber(1, reader.ReadContent());
    } catch (Exception ) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    // No private exponent is read, so only Instance is set and Params stays null.
    ValidateKey(password);
  }

  /// <summary>
  /// Returns collection.IndexOf(name) only when second XOR first equals 92, for example first 0
  /// with second '\\' (code 92). Any other pair returns the fixed value 2.
  /// </summary>
  internal static int FindIndex(DbParameterCollection collection, string name, short first, char second) {
    int index;
    if ((second ^ first) - 92 == 0) {
      index = collection.IndexOf(name);
    } else {
      index = 2;
    }
    return index;
  }

  internal sealed class RsaDecodeError {
    internal MelmeTro.MIRORELException Error;
    internal string Name;
    internal string Value;
  }
}

// Represents an RSA key pair read from a binary key buffer.
internal sealed partial class RsaReaderKey : RsaKeyBase {

  /// <summary>
  /// Reads a leading Int32, then six ReadBitBytes fields in the fixed order e, d, n, qInv, q, p.
  /// Swapping any two reads would assign values to the wrong components.
  /// </summary>
  public RsaReaderKey(byte[] key, string password) : base() {
    try {
      ByteBuffer decoder = new ByteBuffer(key);
      // Skip the leading header value.
      decoder.ReadInt32();
      PublicExponent = new BigNumber(1, decoder.ReadBitBytes());
      PrivateExponent = new BigNumber(1, decoder.ReadBitBytes());
      Modulus = new BigNumber(1, decoder.ReadBitBytes());
      Coefficient = new BigNumber(1, decoder.ReadBitBytes());
      PrimeQ = new BigNumber(1, decoder.ReadBitBytes());
      PrimeP = new BigNumber(1, decoder.ReadBitBytes());
    } catch (Exception ) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    // ExponentP and ExponentQ are never read here. Because e, p and q are all present, ValidateKey
    // derives them and builds a CRT private key.
    ValidateKey(password);
  }

  /// <summary>
  /// Returns values[name] only when second XOR first equals 72, for example first 72 with second
  /// '\0'; otherwise it returns null.
  /// </summary>
  internal static string LookupValue(NameValueCollection values, string name, short first, char second) {
    string value;
    if ((second ^ first) - 72 == 0) {
      value = values[name];
    } else {
      value = null;
    }
    return value;
  }
}

// Represents a PublicKeyBlob-based RSA public key.
internal sealed class RsaExponentKey : RsaKeyBase {

  /// <summary>
  /// Reads the exponent and then the modulus as prefixed fields. There is no private part, so
  /// ValidateKey fills only Instance.
  /// </summary>
  public RsaExponentKey(ByteBuffer buffer, string password) : base() {
    try {
      PublicExponent = new BigNumber(1, buffer.ReadPrefixedBytes());
      Modulus = new BigNumber(1, buffer.ReadPrefixedBytes());
    } catch (Exception ) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    ValidateKey(password);
  }
}

// Represents a PrivateKeyBlob-based RSA key.
internal sealed class RsaSplitKey : RsaKeyBase {

  /// <summary>
  /// The public buffer supplies e then n; the private buffer supplies d, p, q and qInv in that
  /// order. The CRT exponents are left for ValidateKey to derive.
  /// </summary>
  public RsaSplitKey(ByteBuffer publicPart, ByteBuffer privatePart, string password) : base() {
    try {
      PublicExponent = new BigNumber(1, publicPart.ReadPrefixedBytes());
      Modulus = new BigNumber(1, publicPart.ReadPrefixedBytes());
      PrivateExponent = new BigNumber(1, privatePart.ReadPrefixedBytes());
      PrimeP = new BigNumber(1, privatePart.ReadPrefixedBytes());
      PrimeQ = new BigNumber(1, privatePart.ReadPrefixedBytes());
      Coefficient = new BigNumber(1, privatePart.ReadPrefixedBytes());
    } catch (Exception ) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    ValidateKey(password);
  }

  /// <summary>
  /// Parses text only when first XOR second equals 78, otherwise it returns 0. uint.Parse throws on
  /// null, non-numeric or out-of-range text.
  /// </summary>
  internal static uint ParseUnsigned(string text, short first, int second) {
    uint result;
    if ((first ^ second) - 78 == 0) {
      result = uint.Parse(text);
    } else {
      result = default(uint);
    }
    return result;
  }

  internal sealed class RsaKeyHolder {
    internal ConnectionObserver Material;
  }
}

// Represents an RSA key built from RSAParameters.
internal sealed class RsaParametersKey : RsaKeyBase {

  /// <summary>
  /// A null or empty array is treated as absent and leaves its field null. DP and DQ are never
  /// copied. If Modulus is absent, or both Exponent and D are absent, ValidateKey throws.
  /// </summary>
  public RsaParametersKey(System.Security.Cryptography.RSAParameters parameters, string password) : base() {
    try {
      if (parameters.Exponent != null && parameters.Exponent.Length > 0) {
        PublicExponent = new BigNumber(1, parameters.Exponent);
      }
      if (parameters.Modulus != null && parameters.Modulus.Length > 0) {
        Modulus = new BigNumber(1, parameters.Modulus);
      }
      if (parameters.D != null && parameters.D.Length > 0) {
        PrivateExponent = new BigNumber(1, parameters.D);
      }
      if (parameters.P != null && parameters.P.Length > 0) {
        PrimeP = new BigNumber(1, parameters.P);
      }
      if (parameters.Q != null && parameters.Q.Length > 0) {
        PrimeQ = new BigNumber(1, parameters.Q);
      }
      if (parameters.InverseQ != null && parameters.InverseQ.Length > 0) {
        Coefficient = new BigNumber(1, parameters.InverseQ);
      }
    } catch (Exception ) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    ValidateKey(password);
  }
}

// Base class for DSA-based key pairs.
internal abstract class DsaKeyBase : AsymmetricKeyBase {
  protected internal BigNumber PrivateValue = null;
  protected internal BigNumber PrimeP = null;
  protected internal BigNumber PrimeQ = null;
  protected internal BigNumber Generator = null;
  protected internal BigNumber PublicValue = null;

  protected internal DsaKeyBase() : base() {
    KeyType = 2;
  }

  // Validate the key components.
  protected internal void ValidateKey(string password) {
    // Unlike RSA, where only the modulus is mandatory, all three domain parameters p, q and g are
    // required here.
    if (PrimeP == null || PrimeQ == null || Generator == null) {
      throw new OpmlException(280, "DSA key data is missing one or more parameters.");
    }
    if (this.PublicValue == null && this.PrivateValue == null) {
      throw new OpmlException(280, "DSA key data contained no public or private values.");
    }
    // When only the private value is known, the public value is derived from g, x and p. This step
    // sits before the try, so an error here is not converted to OpmlException.
    if (this.PublicValue == null) {
      this.PublicValue = Generator.c(this.PrivateValue, PrimeP);
    }
    try {
      AsymmetricAlgorithm2 algorithm = AsymmetricKeyBase.CreateKey("DSA", password);
      if (this.PublicValue != null) {
        Instance = algorithm.ToPublicKey(new EncryptionKeySpec(this.PublicValue, PrimeP, PrimeQ, Generator));
      }
      // Params is built only for formats that carried x; DsaSubjectKey and DsaPartsKey leave it
      // null.
      if (PrivateValue != null) {
        Params = algorithm.ToPrivateKey(new DsaKeySpec(PrivateValue, PrimeP, PrimeQ, Generator));
      }
    } catch (Exception ) {
      throw new OpmlException(280, "Could not validate DSA key data.");
    }
  }

  public override int KeySize() {
    // Returns 0 when PrimeP is null; otherwise the result comes from PrimeP.d().
    return PrimeP != null ? PrimeP.d() : 0;
  }
}

// Represents a PKCS#8-based DSA key pair.
internal sealed class DsaPrivateKey : DsaKeyBase {
  /// <summary>
  /// Handles PKCS#8, SEQUENCE{version, AlgorithmIdentifier{OID, SEQUENCE{p, q, g}}, OCTET
  /// STRING{INTEGER x}}, and a flat SEQUENCE{version, p, q, g, y, x}. parameters starts as the
  /// outer reader, so the flat layout reads p, q, g, y and x from one stream.
  /// </summary>
  internal DsaPrivateKey(byte[] data, string password) {
    try {
      BerCodec reader = new BerCodec(data);
      BerCodec parameters = reader;
      Array content;
      try {
        reader.TrimToContent();
        // Load version.
        int version = reader.ReadIntValue();
        // Load the algorithm identifier.
        content = reader.ReadContent();
      } catch (Exception ) {
        // This throw is inside the outer try. It, and the "Unknown ASN.1 format" throws below, are
        // caught and replaced by the outer password message; only ValidateKey's errors keep their
        // own wording.
        throw new OpmlException(280, "Error decoding key: password was incorrect.");
      }
      // The OID is skipped, the parameter SEQUENCE gets its own reader, and its first INTEGER, p,
      // becomes content.
      if ((reader.GetTag() & 16) == 16) {
        // Read the algorithm identifier and its domain parameters.
        BerCodec algorithm = new BerCodec(content as byte[]);
        algorithm.ReadTaggedOidString();
        parameters = new BerCodec(algorithm.ReadContent());
        content = parameters.ReadContent();
      }
      if ((parameters.GetTag() & 2) != 2) {
        throw new OpmlException(280, "Unknown ASN.1 format for DSA key.");
      }
      PrimeP = new BigNumber(1, content as byte[]);
      PrimeQ = new BigNumber(1, parameters.ReadContent());
      Generator = new BigNumber(1, parameters.ReadContent());
      // Load the private value, unwrapping an OCTET STRING if present.
      content = reader.ReadContent();
      if ((reader.GetTag() & 4) == 4) {
        reader = new BerCodec(content as byte[]);
        content = reader.ReadContent();
      }
      if ((reader.GetTag() & 2) != 2) {
        throw new OpmlException(280, "Unknown ASN.1 format for DSA key.");
      }
      // The two layouts are told apart by what follows. In the flat layout x still remains after
      // y, so the first INTEGER is taken as y and the next as x. Inside the unwrapped OCTET STRING
      // only x exists, so it becomes the private value.
      if (reader.HasMoreData()) {
        this.PublicValue = new BigNumber(1, content as byte[]);
        content = reader.ReadContent();
        if ((reader.GetTag() & 2) != 2) {
          throw new OpmlException(280, "Unknown ASN.1 format for DSA key.");
        }
      }
      PrivateValue = new BigNumber(1, content as byte[]);
    } catch (Exception ) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    // Validate the key.
    ValidateKey(password);
  }

  /// <summary>
  /// Ignores first and second and calls Directory.Move, which throws IOException if the destination
  /// already exists.
  /// </summary>
  internal static void MoveDirectory(string source, string destination, char first, short second) {
    System.IO.Directory.Move(source, destination);
  }
}

// Represents a SubjectPublicKeyInfo-based DSA public key.
internal sealed partial class DsaSubjectKey : DsaKeyBase {
  /// <summary>
  /// Parses SEQUENCE{AlgorithmIdentifier{OID, SEQUENCE{p, q, g}}, BIT STRING{INTEGER y}}. If the
  /// first element is not a SEQUENCE, it is taken as p, and q, g and y all come from the outer
  /// reader.
  /// </summary>
  internal DsaSubjectKey(byte[] data, string password) {
    try {
      BerCodec reader = new BerCodec(data);
      BerCodec parameters = reader;
      byte[] content = null;
      try {
        reader.TrimToContent();
        content = reader.ReadContent();
      } catch (Exception ) {
        throw new OpmlException(280, "Error decoding key: password was incorrect.");
      }
      if ((reader.GetTag() & 16) == 16) {
        // Read the algorithm identifier and its domain parameters.
        BerCodec algorithm = new BerCodec(content);
        algorithm.ReadTaggedOidString();
        parameters = new BerCodec(algorithm.ReadContent());
        content = parameters.ReadContent();
      }
      if ((parameters.GetTag() & 2) != 2) {
        throw new OpmlException(280, "Unknown ASN.1 format for DSA key.");
      }
      PrimeP = new BigNumber(1, content);
      PrimeQ = new BigNumber(1, parameters.ReadContent());
      Generator = new BigNumber(1, parameters.ReadContent());
      // Load the public value from the bit string.
      content = reader.ReadContent();
      // The unused-bits octet at index 0 is skipped. No TrimToContent call precedes the read, so
      // the wrapped value itself must be the INTEGER y.
      if ((reader.GetTag() & 3) == 3) {
        int unusedBits = content[0];
        reader = new BerCodec(BufferHelper.F(content, 1, content.Length - 1));
        content = reader.ReadContent();
      }
      if ((reader.GetTag() & 2) != 2) {
        throw new OpmlException(280, "Unknown ASN.1 format for DSA key.");
      }
      this.PublicValue = new BigNumber(1, content);
    } catch (Exception ) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    // Only the public value was read, so ValidateKey fills Instance and leaves Params null.
    ValidateKey(password);
  }

}

// Represents a DSA key read from a binary key buffer.
internal sealed class DsaReaderKey : DsaKeyBase {
  /// <summary>
  /// Skips two Int32 header values, then reads p, g, q, y, x. Here g comes before q, unlike the
  /// other DSA readers. The ByteBuffer is built outside the try, so a failure there is not
  /// converted to OpmlException.
  /// </summary>
  public DsaReaderKey(byte[] data, string password) {
    ByteBuffer buffer = new ByteBuffer(data);
    try {
      // Skip magic and bitlen.
      buffer.ReadInt32();
      buffer.ReadInt32();
      PrimeP = new BigNumber(1, buffer.ReadBitBytes());
      Generator = new BigNumber(1, buffer.ReadBitBytes());
      PrimeQ = new BigNumber(1, buffer.ReadBitBytes());
      this.PublicValue = new BigNumber(1, buffer.ReadBitBytes());
      this.PrivateValue = new BigNumber(1, buffer.ReadBitBytes());
    } catch (Exception ) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    ValidateKey(password);
  }

  /// <summary>
  /// Returns control.Text only when second XOR first equals 92; any other pair returns null without
  /// reading the control.
  /// </summary>
  internal static string GetControlText(System.Windows.Forms.Control control, int first, short second) {
    string text;
    if ((second ^ first) - 92 == 0) {
      text = control.Text;
    } else {
      text = null;
    }
    return text;
  }
}

// Represents a DSA public key read from prefixed values.
internal sealed class DsaPartsKey : DsaKeyBase {
  /// <summary>
  /// Reads p, q, g and y in that order. There is no private value, so the result is public-only.
  /// </summary>
  public DsaPartsKey(ByteBuffer buffer, string password) : base() {
    try {
      PrimeP = new BigNumber(1, buffer.ReadPrefixedBytes());
      PrimeQ = new BigNumber(1, buffer.ReadPrefixedBytes());
      Generator = new BigNumber(1, buffer.ReadPrefixedBytes());
      this.PublicValue = new BigNumber(1, buffer.ReadPrefixedBytes());
    } catch (Exception ) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    ValidateKey(password);
  }
}

// Represents a DSA key pair read from separate public and private buffers.
internal sealed class DsaSplitKey : DsaKeyBase {
  /// <summary>
  /// The public buffer supplies p, q, g and y, and the private buffer supplies only x. Reads on
  /// each buffer must keep this order.
  /// </summary>
  public DsaSplitKey(ByteBuffer publicPart, ByteBuffer privatePart, string password) : base() {
    try {
      PrimeP = new BigNumber(1, publicPart.ReadPrefixedBytes());
      PrimeQ = new BigNumber(1, publicPart.ReadPrefixedBytes());
      Generator = new BigNumber(1, publicPart.ReadPrefixedBytes());
      this.PublicValue = new BigNumber(1, publicPart.ReadPrefixedBytes());
      this.PrivateValue = new BigNumber(1, privatePart.ReadPrefixedBytes());
    } catch (Exception ) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    ValidateKey(password);
  }

  /// <summary>
  /// Returns reader.LocalName only when first XOR second equals 29; otherwise it returns null.
  /// </summary>
  internal static string ReadLocalName(System.Xml.XmlReader reader, char first, int second) {
    string name;
    if ((first ^ second) - 29 == 0) {
      name = reader.LocalName;
    } else {
      name = null;
    }
    return name;
  }

  internal sealed class DsaNameHolder {
    internal CacheConfig Slot;
  }
}

// Represents a DSAParameters-based DSA key.
internal sealed class DsaParametersKey : DsaKeyBase {
  /// <summary>
  /// Only P, Q, G, Y and X are copied, and null or empty arrays count as absent. A missing P, Q or
  /// G makes ValidateKey throw. Y may be absent when X is present, because ValidateKey derives it.
  /// </summary>
  public DsaParametersKey(System.Security.Cryptography.DSAParameters parameters, string password) : base() {
    try {
      if (parameters.P != null && parameters.P.Length > 0) {
        PrimeP = new BigNumber(1, parameters.P);
      }
      if (parameters.Q != null && parameters.Q.Length > 0) {
        PrimeQ = new BigNumber(1, parameters.Q);
      }
      if (parameters.G != null && parameters.G.Length > 0) {
        Generator = new BigNumber(1, parameters.G);
      }
      if (parameters.Y != null && parameters.Y.Length > 0) {
        this.PublicValue = new BigNumber(1, parameters.Y);
      }
      if (parameters.X != null && parameters.X.Length > 0) {
        this.PrivateValue = new BigNumber(1, parameters.X);
      }
    } catch (Exception ) {
      throw new OpmlException(280, "Error decoding key: password was incorrect.");
    }
    ValidateKey(password);
  }

  /// <summary>
  /// Converts value only when first XOR second equals 20; otherwise it returns IntPtr.Zero.
  /// </summary>
  internal static IntPtr ToIntPtr(int value, char first, int second) {
    IntPtr pointer;
    if ((first ^ second) - 20 == 0) {
      pointer = (System.IntPtr)value;
    } else {
      pointer = default(IntPtr);
    }
    return pointer;
  }

  internal sealed class DsaHolder {
    internal Rc4Generator Tag;
  }
}
}
