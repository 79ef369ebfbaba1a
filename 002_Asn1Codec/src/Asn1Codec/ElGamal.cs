namespace Asn1Codec {

using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

/// <summary>
/// ElGamal implementation.  This is an abstract base class for an ElGamal
/// algorithm implementation.
/// </summary>

internal abstract class ElGamalAlgorithmBase : AsymmetricAlgorithm {
    //
    // Constructor
    //
    protected ElGamalAlgorithmBase() : base() {}

    /// <summary>
    /// Creates the default ElGamal provider.
    /// </summary>
    public static AsymmetricAlgorithm CreateDefault () {
        return CreateByName("ElGamal");
    }

    /// <summary>
    /// Creates a new ElGamal provider.  The implementation is specified by a string;
    /// only "ElGamal" is accepted.
    /// </summary>
    public static AsymmetricAlgorithm CreateByName (string algName) {
        AsymmetricAlgorithm elGamal;
        
        // Only the exact name "ElGamal" is accepted. Any other name, including null, throws.
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(algName, "ElGamal", 332, 305)) {
            elGamal = new ElGamalProvider();
        }
        else {
            throw new CryptographicException(MessageFormatter.FormatMessage<string, string, string>("ElGamal implementation ", algName, " is not supported.", '\u0147', 363));
        }
        return elGamal;
    }

    /// <summary>
    /// Reading key parameters from an XML string is not supported; the string is ignored.
    /// </summary>   
    public override void FromXmlString (string xmlString) {
    }

    /// <summary>
    /// Returns an empty string; XML export of the parameters is not supported.
    /// </summary>    
    public override string ToXmlString (bool includePrivateParameters) {
        return "";
    }

    /// <summary>
    /// Decrypts the specified cipher text pair.
    /// </summary>
    public abstract byte[] DecryptBlock (byte[][] rgb);

    /// <summary>
    /// Encrypts the specified data.
    /// </summary>
    public abstract byte[][] EncryptBlock (byte[] rgb);

    /// <summary>
    /// Exports the current ElGamal key.
    /// </summary>
    public abstract ElGamalParameters2 ExportParameters (bool includePrivateParameters);

    /// <summary>
    /// Imports the specified ElGamal key.
    /// </summary>
    public abstract void ImportParameters (ElGamalParameters2 parameters);

    //
    // Private data
    //

    internal sealed class KeyContext {
        internal ByteBuffer3 Store;
        internal bool IsOpen;
    }

    internal sealed class CipherHeader {
        internal int Version;
        internal long Length;
        internal byte[] Iv;
        internal byte[] Tag;
        internal long Offset;
    }

    //
    // Private members
    //

    internal BigNumber Modulus;
    internal BigNumber PrivateKey;
}
}
namespace Asn1Codec {

using System;
using System.Security.Cryptography;

/// <summary>
/// ElGamal implementation.  This is a managed code implementation of the
/// ElGamal public key cryptosystem.
/// </summary>

internal sealed class ElGamalProvider : ElGamalAlgorithmBase {

    public ElGamalProvider () : this(false) {}
    public ElGamalProvider (bool checkKeySize) {
        state = new JsonDocumentWriter.ScopeEntry();
        state.Parent = null;
        Modulus = null;
        publicValue = null;
        PrivateKey = null;
        // The checkKeySize flag is kept in state.IsRoot and later read by ImportParameters.
        state.IsRoot = checkKeySize;
        // Allowed key sizes are 512 to 4096 bits in 64-bit steps. The default key size is 1024.
        LegalKeySizesValue = new KeySizes[] { new KeySizes(512, 4096, 64) };
        KeySizeValue = 1024;
    }

    /// <summary>
    /// Decrypts the specified cipher text pair using the ElGamal algorithm.
    /// </summary>
    public override byte[] DecryptBlock (byte[][] rgb) {
        return DecryptPayload(rgb);
    }

    /// <summary>
    /// Encrypts the specified data using the ElGamal algorithm.
    /// </summary>
    public override byte[][] EncryptBlock (byte[] rgb) {
        return EncryptPayload(rgb);
    }

    /// <summary>
    /// Exports the ElGamal key and its parameters.
    /// </summary>
    public override ElGamalParameters2 ExportParameters (bool includePrivateParameters) {
        ElGamalParameters2 parameters;
        
        // Make sure we have a key to work with.  If not, create a new one.
        if (Modulus == null) GenerateKeyPair(true);
        
        parameters = new ElGamalParameters2();
        // The prime is held in state.Parent, while the Modulus field holds the generator. The
        // exported fields map from them crosswise on purpose.
        parameters.Modulus = CryptoHelper3.ToUnsignedByteArray(state.Parent);
        parameters.Generator = CryptoHelper3.ToUnsignedByteArray(Modulus);
        parameters.PublicValue = CryptoHelper3.ToUnsignedByteArray(publicValue);
        if (includePrivateParameters) parameters.PrivateValue = CryptoHelper3.ToUnsignedByteArray(PrivateKey);
        
        return(parameters);
    }

    public ElGamalParameters2 ExportParametersOrGenerate (bool includePrivateParameters, bool strongKey) {
        // A reduced-size key pair is generated only when no key exists and strongKey is false.
        // Otherwise ExportParameters generates a full-strength pair if one is still needed.
        bool flag1 = (Modulus != null ? true : strongKey);
        if (!flag1) GenerateKeyPair(false);
        return ExportParameters(includePrivateParameters);
    }

    /// <summary>
    /// Imports an ElGamal key from the specified ElGamal parameters.
    /// </summary>
    public override void ImportParameters (ElGamalParameters2 parameters) {
        BigNumber prime = null;
        // Parameters are valid only when the prime, generator and public value are all present and
        // the prime is nonzero. The private value is optional, so a public-only key can be
        // imported.
        bool flag1 = (parameters.Modulus != null && (prime = new BigNumber(1, parameters.Modulus)).J() != 0 && parameters.Generator != null && parameters.PublicValue != null);
        
        if (!flag1) {
            throw new CryptographicException("Specified ElGamal parameters are invalid.");
        }
        // The legal-size check runs only when the provider was built with checkKeySize set (kept
        // in state.IsRoot). Otherwise any prime length is accepted and becomes the key size.
        flag1 = (!state.IsRoot || CryptoHelper3.IsValidKeySize(LegalKeySizesValue, prime.U()));
        if (!flag1) {
            CryptoHelper3.ValidateKeySizes(LegalKeySizesValue);
        }
        // The key size follows the imported prime's bit length, not the size set before.
        // EncryptPayload and DecryptPayload size their blocks from it.
        KeySizeValue = prime.U();
        state.Parent = prime;
        Modulus = new BigNumber(1, parameters.Generator);
        if (parameters.PublicValue != null) publicValue = new BigNumber(1, parameters.PublicValue);
        // A null private value leaves the PrivateKey field as it was before the import.
        if (parameters.PrivateValue != null) PrivateKey = new BigNumber(1, parameters.PrivateValue);
    }


    /// <summary>
    /// Gets the key exchange algorithm name; none is defined.
    /// </summary>
    public override string KeyExchangeAlgorithm {
        get { 
            return null;
        }
    }

    /// <summary>
    /// Gets the XML signature algorithm URI of the ElGamal algorithm.
    /// </summary>
    public override string SignatureAlgorithm {
        get {
            return "http://www.w3.org/2000/09/xmldsig#elgamal";
        }
    }

    //
    // IDisposable
    //

    ~ElGamalProvider () {
        // Nothing is held beyond managed fields, so Dispose does no work.
        Dispose(false);
    }

    protected override void Dispose(bool disposing) {}

    //
    // Utility Methods
    //

    private byte[] DecryptPayload(byte[][] rgb) {
        if (rgb == null) throw new ArgumentNullException("rgb");
        if (rgb.Length != 2) {
            throw new CryptographicException("Invlid ElGamal data.");
        }
        if (Modulus == null) {
            throw new CryptographicException("ElGamal parameters not set.");
        }
        if (PrivateKey == null) {
            throw new CryptographicException("Cannot decrypt without a private key.");
        }

        // Byte length of the prime, rounded up. For example, a 1024-bit prime gives (1024 + 7) / 8
        // = 128 bytes.
        int cbMax = (state.Parent.U() + 7) / 8;
        BigNumber c1 = new BigNumber(1, rgb[0]);
        BigNumber c2 = new BigNumber(1, rgb[1]);

        // Combines c1 with an exponent derived from the prime and the private key, reduced mod the
        // prime. Multiplying by c2 mod the prime below then yields the padded message block.
        BigNumber m = c1.v(state.Parent.S(BigNumber.cnk).S(PrivateKey), state.Parent);
        m = m.h(c2).e(state.Parent);
        byte[] cb = m.v();
        if (cb.Length > cbMax) {
            throw new CryptographicException("Invalid cipher text length.");
        }
        // A padded block starts with a 2 after any leading zero is dropped. Anything above 2 means
        // the pair was not produced for this key.
        if (cb[0] > 2) {
            throw new CryptographicException("Invalid cipher text. The data may not have been encrypted with the public key corresponding to the specified private key data.");
        }
        // Padding runs from index 1 up to the first zero byte, which is the delimiter before the
        // message.
        int lPadLen = 1;
        while (lPadLen < cb.Length && cb[lPadLen] != 0) lPadLen++;
        // At least 8 nonzero padding bytes are required, so the delimiter cannot be before index
        // 9.
        if (lPadLen < 9) {
            throw new CryptographicException("Inadequate amount of padding in encrypted message.");
        }
        if (lPadLen == cb.Length) {
            throw new CryptographicException("No delimiter between padding and encrypted data found.");
        }
        // Everything after the delimiter is the message. A delimiter at the last byte gives an
        // empty result.
        byte[] result = new byte[cb.Length - lPadLen - 1];
        Clock.c(cb, lPadLen + 1, result, 0, result.Length);
        return(result);
    }

    public byte[][] EncryptPayload(byte[] rgb) {
        if (rgb == null) throw new ArgumentNullException("rgb");
        if (Modulus == null) {
            throw new CryptographicException("ElGamal parameters not set.");
        }

        int cbMax = (state.Parent.U() + 7) / 8;
        // Eleven bytes are reserved for the 0x00, 0x02 header, at least 8 padding bytes and the
        // zero delimiter. For example, a 1024-bit key gives 128 - 11 = 117 bytes at most.
        if (rgb.Length > cbMax - 11) {
            throw new CryptographicException("Message too long.");
        }
        // The block layout is pb[0] = 0, pb[1] = 2, nonzero random padding, one zero byte, then
        // the message at the end.
        byte[] pb = new byte[cbMax];
        pb[1] = 2;
        // Fills cbMax - len - 3 bytes starting at index 2, which ends just before the delimiter at
        // cbMax - len - 1. For example, 128 bytes with a 117-byte message fills indexes 2 to 9,
        // and index 10 stays zero.
        CryptoHelper3.FillRandomSegment(pb, 2, cbMax - rgb.Length - 3);
        // Zero padding bytes become 1, so the first zero after index 1 is always the delimiter.
        // DecryptPayload relies on that to find where the message starts.
        for (int i = 2; i < cbMax - rgb.Length - 1; i++) {
            if (pb[i] == 0) {
                pb[i] = 1;
            }
        }
        Clock.c(rgb, 0, pb, cbMax - rgb.Length, rgb.Length);
        BigNumber p = new BigNumber(1, pb);
        BigNumber k = new BigNumber(1, CryptoHelper3.GenerateRandomBytes(KeySizeValue - 1));
        // If the random k compares above the bound derived from the prime, it is drawn once more.
        // The second draw is not checked again.
        if (k.gy(state.Parent.S(BigNumber.cnk)) > 0) {
            k = new BigNumber(1, CryptoHelper3.GenerateRandomBytes(KeySizeValue - 1));
        }

        byte[][] result = new byte[2][];
        // The first element is the generator raised to k. The second is the padded message times
        // the public value raised to k, all mod the prime. DecryptPayload expects exactly this
        // two-element order.
        result[0] = Modulus.v(k, state.Parent).v();
        BigNumber s = publicValue.v(k, state.Parent);
        result[1] = p.h(s).e(state.Parent).v();
        return(result);
    }

    /// <summary>
    /// Clears all parameters.
    /// </summary>
    public void ClearKeys() {
        state.Parent = null;
        Modulus = null;
        publicValue = null;
        PrivateKey = null;
    }

    /// <summary>
    /// Generates a ElGamal key pair.
    /// </summary>
    private void GenerateKeyPair(bool strong) {
        Random rnd = new CryptoRandom();
        // Strong keys use a random value of key size minus one bits in the generator check.
        // Otherwise GetNBitDiv supplies a shorter length.
        int nbitDiv = KeySizeValue - 1;
        if (!strong) nbitDiv = GetNBitDiv(KeySizeValue);
        BigNumber divByMinMin = new BigNumber(nbitDiv, 100, rnd);

        state.Parent = new BigNumber(KeySizeValue, 100, rnd);
        BigNumber divByMin;
        BigNumber divByMax;
        // Candidate generators are drawn until neither of the two powers below equals 1 mod the
        // prime.
        do {
            Modulus = new BigNumber(KeySizeValue / 2, rnd);
            divByMin = Modulus.v(new BigNumber(2, rnd), state.Parent);
            divByMax = Modulus.v(divByMinMin, state.Parent);
        }
        while (divByMin.J() == 1 || divByMax.J() == 1);
        // The private key is redrawn until it compares below the bound derived from the prime.
        do {
            PrivateKey = new BigNumber(KeySizeValue, rnd);
        }
        while (PrivateKey.gy(state.Parent.S(BigNumber.cnk)) >= 0);
        // The public value is the generator raised to the private key, mod the prime.
        publicValue = Modulus.v(PrivateKey, state.Parent);
    }

    /// <summary>
    /// Gets the bit length of the value used in key generation for the given key size.
    /// </summary>
    private int GetNBitDiv(int nBit) {
        // Maps the key size in bits to the bit length used in key generation. Above the table the
        // value is nBit / 8 + 200, so for example 6000 bits gives 950.
        int div;
        
        if (nBit <= 512) div = 119;
        else if (nBit <= 768) div = 145;
        else if (nBit <= 1024) div = 165;
        else if (nBit <= 1280) div = 183;
        else if (nBit <= 1536) div = 198;
        else if (nBit <= 1792) div = 212;
        else if (nBit <= 2048) div = 225;
        else if (nBit <= 2304) div = 237;
        else if (nBit <= 2560) div = 249;
        else if (nBit <= 2816) div = 249;
        else if (nBit <= 3072) div = 259;
        else if (nBit <= 3328) div = 269;
        else if (nBit <= 3584) div = 279;
        else if (nBit <= 3840) div = 288;
        else if (nBit <= 4096) div = 296;
        else if (nBit <= 4352) div = 305;
        else if (nBit <= 4608) div = 313;
        else if (nBit <= 4864) div = 320;
        else if (nBit <= 5120) div = 328;
        else if (nBit <= 2560) div = 335;
        else div = nBit / 8 + 200;

        return(div);
    }

    //
    // private members
    //

    private BigNumber publicValue;
    private JsonDocumentWriter.ScopeEntry state;

    /// <summary>
    /// Random source backed by a cryptographic random number generator.
    /// </summary>
    private sealed class CryptoRandom : Random {
        private readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();

        protected override double Sample() {
            byte[] bytes = new byte[8];
            rng.GetBytes(bytes);
            // Keeps the top 53 bits of a random 64-bit value and divides by 2^53. The result is
            // uniform in [0, 1), which the Next overloads scale.
            return (BitConverter.ToUInt64(bytes, 0) >> 11) / (double)(1UL << 53);
        }

        public override int Next() { return (int)(Sample() * int.MaxValue); }
        public override int Next(int maxValue) { return (int)(Sample() * maxValue); }
        /// <summary>
        /// The range is computed in long, so maxValue - minValue cannot overflow int when the
        /// bounds span most of the int range.
        /// </summary>
        public override int Next(int minValue, int maxValue) { return (int)(minValue + (long)(Sample() * ((long)maxValue - minValue))); }
        public override double NextDouble() { return Sample(); }
        /// <summary>
        /// Bytes come straight from the generator rather than from Sample.
        /// </summary>
        public override void NextBytes(byte[] buffer) { rng.GetBytes(buffer); }
    }
}
}
namespace Asn1Codec {
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    
    /// <summary>
    /// Parameter set of an ElGamal key.
    /// </summary>
    internal sealed class ElGamalParameters2 {
        
        /// <summary>
        /// The ElGamal prime p parameter.
        /// </summary>
        public byte[] Modulus = null;
        
        /// <summary>
        /// The ElGamal generator g parameter.
        /// </summary>
        public byte[] Generator = null;
        
        /// <summary>
        /// The ElGamal public key y parameter.
        /// </summary>
        public byte[] PublicValue = null;
        
        /// <summary>
        /// The ElGamal private key x parameter (optional).
        /// </summary>
        public byte[] PrivateValue = null;

        public ElGamalParameters2() {
        }

        [StructLayout(LayoutKind.Auto)]
        internal struct BigIntegerBox {
            internal BigNumber Value;
        }
    }
}
namespace Asn1Codec {
    using System;
    using System.Security.Cryptography;
    
    /// <summary>
    /// Holds the working buffers and counters of a hash computation.
    /// </summary>
    internal sealed class HashState {
        
        public ulong[] LongBuffer = null;
        
        public byte[] ByteBuffer = null;

        public byte[] Digest = null;
        
        public byte[] Block = null;
        
        public byte[] Message = null;
        
        public byte[] Pad = null;
        
        public ulong[] WordBuffer = null;
        
        public uint Counter = 0U;

        public int Rounds = -1;
        
        public int Index = 0;
        
        public int Offset = 0;
        
        public bool IsFirstBlock = true;
        
        public uint[] State = null;
        
        public ulong BitLength = 0UL;
        
        public ulong TotalBits = 0UL;

        public HashState() {
        }
    }
}
