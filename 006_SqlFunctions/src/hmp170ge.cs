/*
 * Implements two asymmetric key classes: a DSA signer that generates or imports domain parameters
 * and keys, and signs and verifies hashes, plus an ECDSA key holder that creates key pairs through
 * Windows CNG or a software routine. DSA state lives in shared BigNumber fields, and generator
 * being null means no parameters exist yet. ExportParameters fills them on demand, while
 * CreateSignature and VerifySignature throw until an import or export has happened. On the ECC
 * side, EccKeyParameters carries coordinates in and out, and the first ExportEccParameters call
 * generates the key when none is held. The CNG path opens a provider, creates and finalizes a key,
 * then splits its exported blob into coordinates.
 */
using SqlFunctions;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace SqlFunctions
{
    #region DsaSignatureAlgorithm.cs
    /// <summary>
    /// DSA signer whose methods share the domain and key fields below. Signatures come out either
    /// as raw equal-width r and s halves or as a DER SEQUENCE of two INTEGERs, chosen by
    /// signatureFormat.
    /// </summary>
    internal sealed class DsaSignatureAlgorithm : AsymmetricSignatureBase
    {
        private int reserved = 0;
        private HashAlgorithm hashAlgorithm = new DefaultHashAlgorithm();
        /// <summary>
        /// prime, subgroupOrder and generator are always assigned together, by GenerateParameters
        /// or ImportParameters, so a null generator is the single test for whether parameters
        /// exist.
        /// </summary>
        private BigNumber prime = null;
        private BigNumber subgroupOrder = null;
        private BigNumber generator = null;
        private BigNumber publicKey = null;
        private BigNumber privateKey = null;
        private BigNumber unusedValue = null;
        /// <summary>
        /// Consulted only by ImportParameters, to reject a prime whose size falls outside
        /// LegalKeySizesValue.
        /// </summary>
        private bool checkKeySizeLegality = false;
        /// <summary>
        /// Selects the output layout in CreateSignature: 0 gives raw r followed by s, 1 gives DER,
        /// and any other value throws.
        /// </summary>
        private int signatureFormat = 0;

        #region public API

        /// <summary>
        /// Builds an instance that skips the key-size check on import.
        /// </summary>
        public DsaSignatureAlgorithm() : this(false)
        {

        }

        /// <summary>
        /// Legal sizes run from 512 to 4096 bits in steps of 64, and 1024 is the size used when
        /// ExportParameters first generates parameters.
        /// </summary>
        public DsaSignatureAlgorithm(bool bKeySizeLegalityCheck)
        {
            this.checkKeySizeLegality = bKeySizeLegalityCheck;
            this.LegalKeySizesValue = new KeySizes[] { new KeySizes(512, 4096, 64) };
            this.KeySizeValue = 1024;
            return;
        }

        /// <summary>
        /// Draws a fresh nonce on each pass and returns from the first pass whose r and s both
        /// encode to exactly length bytes. Rejected nonces or widths start a new pass, so the loop
        /// ends only by returning or by the unknown-format exception. Parameters are never
        /// generated here, so ExportParameters or ImportParameters must run first.
        /// </summary>
        public override byte[] CreateSignature(byte[] rgbHash)
        {
            if (rgbHash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            else if (this.generator == null)
            {
                throw new CryptographicException("DSA parameters not set.");
            }
            else if (this.privateKey == null)
            {
                throw new CryptographicException("Cannot sign without a private key.");
            }
            // Integer division sets the fixed width of each half: a value of 160 gives 20, and 161
            // would also give 20.
            int length = this.subgroupOrder.m() / 8;
            while (true)
            {
                byte[] randomBytes = CryptoUtil.GenerateRandomBytes(length);
                BigNumber nonce = new BigNumber(1, randomBytes);
                // Nonces failing the range test against subgroupOrder are discarded before any
                // arithmetic uses them.
                if (nonce.Equals(BigNumber.bnt) || nonce.DA(this.subgroupOrder) >= 0)
                {
                    continue;
                }
                BigNumber hash = new BigNumber(1, rgbHash);
                BigNumber r = this.generator.I(nonce, this.prime).DF(this.subgroupOrder);
                BigNumber nonceInverse = nonce.Dk(this.subgroupOrder);
                BigNumber sum = hash.m(this.privateKey.S(r));
                BigNumber s = nonceInverse.S(sum).DF(this.subgroupOrder);
                byte[] rBytes = CryptoUtil.ToUnsignedBytes(r);
                byte[] sBytes = CryptoUtil.ToUnsignedBytes(s);
                // Enforcing exact widths makes every raw signature exactly 2 * length bytes, which
                // is what lets VerifySignature split it down the middle.
                if (rBytes.Length != length || sBytes.Length != length)
                {
                    continue;
                }
                byte[] signature = null;
                // The DER branch below is used only for format 1.
                if (this.signatureFormat != 0)
                {
                    if (this.signatureFormat != 1)
                    {
                        throw new CryptographicException("Unknown signature format");
                    }
                    // The six header bytes are SEQUENCE tag+length plus two INTEGER tag+length
                    // pairs. The single length byte only holds short-form DER, so the sequence
                    // content (r+s+4) must stay below 128. For 20-byte halves that is 44 to 46, so
                    // the total is 46 to 48 bytes.
                    int rPad = (rBytes[0] & 128) != 0 ? 1 : 0;
                    int sPad = (sBytes[0] & 128) != 0 ? 1 : 0;
                    // Example: 20-byte r with its top bit set and 20-byte s without it gives rPad
                    // 1, sPad 0, a 47-byte buffer and a sequence length byte of 45.
                    signature = new byte[rBytes.Length + sBytes.Length + rPad + sPad + 6];
                    int offset = 0;
                    // 48 (0x30) is the DER SEQUENCE tag, and 2 marks each INTEGER that follows.
                    signature[offset++] = 48;
                    signature[offset++] = (byte)((rBytes.Length + sBytes.Length + rPad + sPad + 4) & 255);
                    signature[offset++] = 2;
                    signature[offset++] = (byte)((rBytes.Length + rPad) & 255);
                    // An r whose top bit is set gets a leading zero byte so it encodes as a
                    // positive DER INTEGER. The same applies to s.
                    offset += rPad;
                    // The pad gap skipped just before this copy stays zero, because a new byte
                    // array starts zero-filled.
                    SystemHelper.CopyArray(rBytes, 0, signature, offset, rBytes.Length);
                    offset += rBytes.Length;
                    signature[offset++] = 2;
                    signature[offset++] = (byte)((sBytes.Length + sPad) & 255);
                    offset += sPad;
                    SystemHelper.CopyArray(sBytes, 0, signature, offset, sBytes.Length);
                }
                else
                {
                    // Raw layout: r occupies the first half and s the second, each exactly length
                    // bytes wide.
                    signature = new byte[rBytes.Length + sBytes.Length];
                    SystemHelper.CopyArray(rBytes, 0, signature, 0, rBytes.Length);
                    SystemHelper.CopyArray(sBytes, 0, signature, rBytes.Length, sBytes.Length);
                }
                return signature;
            }
        }

        /// <summary>
        /// Builds a complete new domain and key pair sized by KeySizeValue. It picks the subgroup
        /// order size, searches for order and prime together, derives a generator from the first
        /// suitable candidate, draws a private key in range, and derives the public key. All
        /// randomness comes from the RandomNumberGenerator-backed SecureRandom.
        /// </summary>
        private void GenerateParameters()
        {
            int orderBits = 0;
            Random random = new SecureRandom();
            // Subgroup order bits depend on key size: below 2048 gives 160, 2048 to 3071 gives
            // 224, and 3072 or more gives 256. For example, the default 1024 gives 160.
            if (this.KeySizeValue >= 512 && this.KeySizeValue <= 4096 && this.KeySizeValue % 64 == 0)
            {
                if (this.KeySizeValue >= 2048)
                {
                    if (this.KeySizeValue < 3072)
                    {
                        orderBits = 224;
                    }
                    else
                    {
                        orderBits = 256;
                    }
                }
                else
                {
                    orderBits = 160;
                }
            }
            // The search bounds are computed once from orderBits and KeySizeValue and reused on
            // every pass of the search loop.
            BigNumber orderMin = DsaSignatureAlgorithm.Two.y(orderBits - 1);
            BigNumber orderMax = DsaSignatureAlgorithm.Two.y(orderBits).g(BigNumber.bnu);
            BigNumber primeMin = DsaSignatureAlgorithm.Two.y(this.KeySizeValue - 1);
            BigNumber primeMax = DsaSignatureAlgorithm.Two.y(this.KeySizeValue).g(BigNumber.bnu);
            // A null prime makes the loop repeat both searches, so each retry also draws a new
            // subgroupOrder, and the prime is always searched against the current one.
            do
            {
                this.subgroupOrder = CryptoUtil.FindRandomSquareRoot(orderMin, orderMax, BigNumber.bnt, BigNumber.bnu, random);
                this.prime = CryptoUtil.FindRandomSquareRoot(primeMin, primeMax, BigNumber.bnu, this.subgroupOrder, random);
            }
            while (this.prime == null);
            // Candidates start at Two and advance one step per pass. The first one whose computed
            // generator compares above BigNumber.bnu is kept.
            BigNumber candidate = DsaSignatureAlgorithm.Two;
            BigNumber exponent = this.prime.g(BigNumber.bnu).E(this.subgroupOrder);
            while (candidate.DA(this.prime.g(BigNumber.bnu)) < 0)
            {
                this.generator = candidate.I(exponent, this.prime);
                if (this.generator.DA(BigNumber.bnu) > 0)
                {
                    break;
                }
                candidate = candidate.m(BigNumber.bnu);
            }
            // The private key is drawn from orderBits random bits and redrawn until it compares
            // above BigNumber.bnt and below subgroupOrder.
            this.privateKey = new BigNumber(orderBits, random);
            while (this.privateKey.DA(BigNumber.bnt) <= 0 || this.privateKey.DA(this.subgroupOrder) >= 0)
            {
                this.privateKey = new BigNumber(orderBits, random);
            }
            // Computed last because it needs both the final generator and the final private key.
            this.publicKey = this.generator.I(this.privateKey, this.prime);
            return;
        }

        /// <summary>
        /// The first call on an instance without parameters generates a whole new domain and key
        /// pair, so later exports and signatures use that same key. Y is filled only when a public
        /// key is held, and X only on request.
        /// </summary>
        public override DSAParameters ExportParameters(bool bIncludePrivateParams)
        {
            if (this.generator == null)
            {
                this.GenerateParameters();
            }
            DSAParameters dsaParameters = new DSAParameters();
            dsaParameters.P = CryptoUtil.ToUnsignedBytes(this.prime);
            dsaParameters.Q = CryptoUtil.ToUnsignedBytes(this.subgroupOrder);
            dsaParameters.G = CryptoUtil.ToUnsignedBytes(this.generator);
            if (this.publicKey != null)
            {
                dsaParameters.Y = CryptoUtil.ToUnsignedBytes(this.publicKey);
            }
            if (bIncludePrivateParams)
            {
                dsaParameters.X = CryptoUtil.ToUnsignedBytes(this.privateKey);
            }
            return dsaParameters;
        }

        /// <summary>
        /// Accepts parameters only when P and Q are present with non-zero X() values, G is present,
        /// and at least one of Y or X is given. Any failure throws before a field changes. When the
        /// instance was built with the legality flag, the prime's size is also checked against
        /// LegalKeySizesValue.
        /// </summary>
        public override void ImportParameters(DSAParameters parameters)
        {
            BigNumber primeValue = null;
            BigNumber orderValue = null;
            bool valid;
            if (parameters.P == null)
            {
                valid = false;
            }
            else if ((primeValue = new BigNumber(1, parameters.P)).X() == 0)
            {
                valid = false;
            }
            else if (parameters.Q == null)
            {
                valid = false;
            }
            else if ((orderValue = new BigNumber(1, parameters.Q)).X() == 0)
            {
                valid = false;
            }
            else if (parameters.G == null)
            {
                valid = false;
            }
            else
            {
                // Either key part alone is enough: a Y-only import can verify, and an X-only
                // import keeps the earlier publicKey alongside the new private key.
                valid = (parameters.Y != null ? true : parameters.X != null);
            }
            if (!valid)
            {
                throw new CryptographicException("Specified DSA parameters are invalid.");
            }
            else if (this.checkKeySizeLegality && !CryptoUtil.IsValidKeySize(this.LegalKeySizesValue, primeValue.m()))
            {
                CryptoUtil.ThrowInvalidKeySize(this.LegalKeySizesValue);
            }
            // KeySizeValue follows the imported prime, so later exports and regeneration reflect
            // the imported size rather than the constructor default.
            this.KeySizeValue = primeValue.m();
            this.prime = primeValue;
            this.subgroupOrder = orderValue;
            this.generator = new BigNumber(1, parameters.G);
            // A missing Y keeps its previous value, while a missing X clears the private key.
            if (parameters.Y != null)
            {
                this.publicKey = new BigNumber(1, parameters.Y);
            }
            if (parameters.X != null)
            {
                this.privateKey = new BigNumber(1, parameters.X);
            }
            else
            {
                this.privateKey = null;
            }
            return;
        }

        /// <summary>
        /// Accepts either signature layout. It extracts r and s, rejects values outside the range
        /// bounded by BigNumber.bnt and subgroupOrder, then rebuilds a value from the hash, s, r,
        /// generator and publicKey and compares it with r. Malformed or mismatched input returns
        /// false, while null arguments and missing parameters throw.
        /// </summary>
        public override bool VerifySignature(byte[] rgbHash, byte[] rgbSignature)
        {
            byte[] rBytes = null;
            byte[] sBytes = null;
            int sequenceLength = 0;
            int offset = 0;
            int sLength = 0;
            if (rgbHash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            else if (rgbSignature == null)
            {
                throw new ArgumentNullException("rgbSignature");
            }
            else if (this.generator == null)
            {
                throw new CryptographicException("DSA parameters not set.");
            }
            else if (rgbSignature.Length < rgbHash.Length)
            {
                return false;
            }
            else
            {
                // DER is detected structurally, and anything that fails IsDerEncoded is treated as
                // the raw split form.
                if (DsaSignatureAlgorithm.IsDerEncoded(rgbSignature))
                {
                    // DER layout: [1] holds the sequence length, [3] the r length with r starting
                    // at index 4, then an INTEGER tag, the s length and s. Example 47-byte input:
                    // [1]=45, [3]=21, r at 4..24, tag at 25, [26]=20, s at 27..46.
                    sequenceLength = rgbSignature[1];
                    offset = 3;
                    rBytes = new byte[rgbSignature[offset++]];
                    SystemHelper.CopyArray(rgbSignature, offset, rBytes, 0, rBytes.Length);
                    offset = offset + rBytes.Length + 1;
                    sLength = rgbSignature[offset++];
                    if (sLength <= 0)
                    {
                        return false;
                    }
                    sBytes = new byte[sLength];
                    SystemHelper.CopyArray(rgbSignature, offset, sBytes, 0, sBytes.Length);
                    // Cross-checks the declared sequence length against the parsed parts, so 45
                    // passes only when 21 + 20 + 4 match.
                    if (sequenceLength != sBytes.Length + rBytes.Length + 4)
                    {
                        return false;
                    }
                }
                else
                {
                    // In the raw form, r is the first half of the signature and the remainder
                    // is s, matching the fixed equal widths used when signing.
                    rBytes = new byte[rgbSignature.Length / 2];
                    // Example: a 40-byte signature gives 20-byte r and s. A 41-byte one gives a
                    // 20-byte r and a 21-byte s, because the integer halving puts the extra byte
                    // in s.
                    SystemHelper.CopyArray(rgbSignature, 0, rBytes, 0, rBytes.Length);
                    sLength = rgbSignature.Length - rBytes.Length;
                    if (sLength <= 0)
                    {
                        return false;
                    }
                    sBytes = new byte[sLength];
                    SystemHelper.CopyArray(rgbSignature, rBytes.Length, sBytes, 0, sLength);
                }
                BigNumber r = new BigNumber(1, rBytes);
                BigNumber s = new BigNumber(1, sBytes);
                // Out-of-range r or s is rejected here before any arithmetic, with the same bounds
                // CreateSignature uses for its nonce.
                if (BigNumber.bnt.DA(r) >= 0 || this.subgroupOrder.DA(r) <= 0)
                {
                    return false;
                }
                if (BigNumber.bnt.DA(s) >= 0 || this.subgroupOrder.DA(s) <= 0)
                {
                    return false;
                }
                // The chain ends by comparing against r with Equals, so any mismatch, including a
                // different hash, yields false rather than an exception.
                BigNumber hash = new BigNumber(1, rgbHash);
                BigNumber sInverse = s.Dk(this.subgroupOrder);
                BigNumber u1 = hash.S(sInverse).DF(this.subgroupOrder);
                BigNumber u2 = r.S(sInverse).DF(this.subgroupOrder);
                return this.generator.I(u1, this.prime).S(this.publicKey.I(u2, this.prime)).DF(this.prime).DF(this.subgroupOrder).Equals(r);
            }
        }

        #endregion

        #region helper functions

        /// <summary>
        /// Shared starting value for the GenerateParameters bounds and the first generator
        /// candidate.
        /// </summary>
        private static BigNumber Two = BigNumber.D(2L);

        private static BigNumber TwoPow160 = DsaSignatureAlgorithm.Two.y(160);

        /// <summary>
        /// Returns null because this class only signs and verifies.
        /// </summary>
        public override string KeyExchangeAlgorithm
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Reports the XML signature identifier for DSA with SHA-1.
        /// </summary>
        public override string SignatureAlgorithm
        {
            get
            {
                return "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
            }
        }

        ~DsaSignatureAlgorithm()
        {
            this.Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Checks only the DER outline: SEQUENCE tag with a length that fits, INTEGER tag, skip
        /// over r, then an INTEGER tag whose length ends before the array does. For the 47-byte
        /// example, index becomes 3 + 21 + 1 = 25, data[25] is 2, and 26 + 20 = 46 &lt; 47 passes.
        /// Length agreement is left to VerifySignature.
        /// </summary>
        private static bool IsDerEncoded(byte[] data)
        {
            if (data == null || data.Length < 6)
            {
                return false;
            }
            int index = 0;
            // C# evaluates left to right, so the index added here is 1, the position of the length
            // byte, before the increment moves index to 2.
            if (data[index++] != 48 || index + (data[index++] & 255) > data.Length)
            {
                return false;
            }
            if (data[index++] != 2)
            {
                return false;
            }
            index = index + ((data[index] & 255) + 1);
            if (index >= data.Length)
            {
                return false;
            }
            return data[index++] == 2 && index + (data[index] & 255) < data.Length;
        }

        /// <summary>
        /// Random subclass whose every output comes from RandomNumberGenerator bytes, so the
        /// BigNumber and search calls that take a Random draw from that source.
        /// </summary>
        private sealed class SecureRandom : Random
        {
            private readonly RandomNumberGenerator source = RandomNumberGenerator.Create();

            /// <summary>
            /// Shifting 64 random bits right by 11 leaves 53 bits, and dividing by 2^53
            /// (9007199254740992) maps them into [0, 1). The largest result is (2^53 - 1) / 2^53,
            /// just below 1.
            /// </summary>
            protected override double Sample()
            {
                byte[] buffer = new byte[8];
                this.source.GetBytes(buffer);
                return (BitConverter.ToUInt64(buffer, 0) >> 11) / 9007199254740992.0;
            }

            public override int Next()
            {
                // Scales the sample to the range from 0 up to but excluding int.MaxValue.
                return (int)(this.Sample() * int.MaxValue);
            }

            public override int Next(int minValue, int maxValue)
            {
                if (minValue > maxValue)
                {
                    throw new ArgumentOutOfRangeException("minValue");
                }
                // The range is computed in long so extreme bounds cannot overflow: int.MinValue to
                // int.MaxValue spans 2^32 - 1. Example: 5 and 10 with sample 0.99 give 4 + 5 = 9,
                // so maxValue itself is never returned unless both bounds are equal.
                long range = (long)maxValue - minValue;
                return (int)((long)(this.Sample() * range) + minValue);
            }

            public override void NextBytes(byte[] buffer)
            {
                this.source.GetBytes(buffer);
            }
        }

        #endregion
    }
    #endregion

    #region EccAlgorithmBase.cs
    /// <summary>
    /// Abstract base that moves ECC key material in and out through EccKeyParameters.
    /// </summary>
    internal abstract class EccAlgorithmBase : AsymmetricAlgorithm
    {
        protected EccAlgorithmBase()
        {
        }

        public abstract EccKeyParameters ExportEccParameters(bool p0);

        public abstract void ImportEccParameters(EccKeyParameters p0);
    }
    #endregion

    #region EccKeyParameters.cs
    /// <summary>
    /// Plain carrier for ECC coordinates, an optional private scalar, the curve selector and the
    /// state reused by software generation.
    /// </summary>
    internal sealed class EccKeyParameters
    {
        public byte[] privateD = null;

        public byte[] publicX = null;

        public byte[] publicY = null;

        public EccKeyState keyContext = null;

        /// <summary>
        /// 0, 1 and 2 select the P-256, P-384 and P-521 names in GetAlgorithmName.
        /// </summary>
        public int curveKind;
    }
    #endregion

    #region CngEcdsaAlgorithm.cs
    /// <summary>
    /// ECDSA key holder. It keeps coordinate byte arrays and fills them lazily on the first export,
    /// through CNG when useCng is set and otherwise through GenerateSoftwareKey.
    /// </summary>
    internal sealed class CngEcdsaAlgorithm : EccAlgorithmBase
    {
        /// <summary>
        /// Each ncrypt import returns a status where 0 means success, and every non-zero status is
        /// passed to CheckStatus.
        /// </summary>
        [DllImport("ncrypt.dll", EntryPoint="NCryptOpenStorageProvider", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Winapi, SetLastError=false)]
        private static extern uint NCryptOpenStorageProvider(out IntPtr provider, string providerName, int flags);

        [DllImport("ncrypt.dll", EntryPoint="NCryptCreatePersistedKey", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Winapi, SetLastError=false)]
        private static extern uint NCryptCreatePersistedKey(IntPtr provider, out IntPtr key, string algorithmId, string keyName, int legacyKeySpec, int flags);

        [DllImport("ncrypt.dll", EntryPoint="NCryptSetProperty", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Winapi, SetLastError=false)]
        private static extern uint NCryptSetProperty(IntPtr handle, string propertyName, byte[] input, int inputLength, uint flags);

        [DllImport("ncrypt.dll", EntryPoint="NCryptFinalizeKey", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Winapi, SetLastError=false)]
        private static extern uint NCryptFinalizeKey(IntPtr key, int flags);

        [DllImport("ncrypt.dll", EntryPoint="NCryptExportKey", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Winapi, SetLastError=false)]
        private static extern uint NCryptExportKey(IntPtr key, IntPtr exportKey, string blobType, IntPtr parameterList, byte[] output, int outputLength, out int resultLength, int flags);

        [DllImport("ncrypt.dll", EntryPoint="NCryptFreeObject", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Winapi, SetLastError=false)]
        private static extern uint NCryptFreeObject(IntPtr handle);

        /// <summary>
        /// privateD, publicX and publicY hold the current key, and a null publicX is what
        /// ExportEccParameters treats as having no key yet.
        /// </summary>
        private byte[] privateD = null;

        private byte[] publicX = null;

        private byte[] publicY = null;

        private EccKeyState keyContext = null;

        private bool enabledOption = true;

        private bool extraOption = false;

        private int firstValue = 0;

        private int secondValue = 0;

        private int thirdValue = 0;

        private PaddingMode paddingMode = PaddingMode.PKCS7;

        private int fourthValue = 0;

        private bool firstState = false;

        private bool secondState = false;

        private int fifthValue = 0;

        public static string HashName;

        public static string HmacName;

        public static string TlsPrfName;

        public static string ConcatName;

        public static int FlagZero;

        public static int FlagOne;

        public static int FlagTwo;

        public static int FlagThree;

        public static int FlagFour;

        public static int FlagFive;

        public static int FlagEight;

        public static int FlagNine;

        public static int FlagTen;

        public static int FlagEleven;

        public static int FlagTwelve;

        private static string CurveP256Name;

        private static string CurveP384Name;

        private static string CurveP521Name;

        private static string StorageProviderName;

        private static int ExportPolicyValue;

        private static byte[] EmptyBytes;

        /// <summary>
        /// Curve selector shared with EccKeyParameters and used to pick the CNG algorithm name.
        /// </summary>
        private int curveKind = 0;

        /// <summary>
        /// Picks the CNG path over the software generator in ExportEccParameters.
        /// </summary>
        private bool useCng = true;

        public CngEcdsaAlgorithm()
        {
            this.curveKind = 0;
            this.useCng = true;
            return;
        }

        /// <summary>
        /// Generates a key on the first call, when publicX is still null. The returned arrays are
        /// the same instances this object holds, so a caller who changes them changes this object's
        /// key.
        /// </summary>
        public override EccKeyParameters ExportEccParameters(bool includePrivate)
        {
            if (this.publicX == null)
            {
                if (this.useCng)
                {
                    this.GenerateCngKey();
                }
                else
                {
                    EccKeyParameters generated = new EccKeyParameters();
                    generated.curveKind = this.curveKind;
                    CngEcdsaAlgorithm.GenerateSoftwareKey(generated);
                    this.publicX = generated.publicX;
                    this.publicY = generated.publicY;
                    this.privateD = generated.privateD;
                    this.keyContext = generated.keyContext;
                }
            }
            EccKeyParameters result = new EccKeyParameters();
            result.curveKind = this.curveKind;
            result.publicX = this.publicX;
            result.publicY = this.publicY;
            if (includePrivate)
            {
                result.privateD = this.privateD;
            }
            return result;
        }

        /// <summary>
        /// Rejects input unless both coordinates are present and non-zero by X(). Coordinates and
        /// any private scalar are copied into new arrays. When privateD is absent the old private
        /// scalar stays, and keyContext is shared by reference rather than copied.
        /// </summary>
        public override void ImportEccParameters(EccKeyParameters parameters)
        {
            if (parameters.publicX == null || (new BigNumber(1, parameters.publicX)).X() == 0 || parameters.publicY == null || (new BigNumber(1, parameters.publicY)).X() == 0)
            {
                throw new CryptographicException("Specified ECC parameters are invalid.");
            }
            this.publicX = new byte[parameters.publicX.Length];
            SystemHelper.CopyArray(parameters.publicX, 0, this.publicX, 0, this.publicX.Length);
            this.publicY = new byte[parameters.publicY.Length];
            SystemHelper.CopyArray(parameters.publicY, 0, this.publicY, 0, this.publicY.Length);
            if (parameters.privateD != null)
            {
                this.privateD = new byte[parameters.privateD.Length];
                SystemHelper.CopyArray(parameters.privateD, 0, this.privateD, 0, this.privateD.Length);
            }
            this.curveKind = parameters.curveKind;
            this.keyContext = parameters.keyContext;
        }

        /// <summary>
        /// Splits a CNG-exported blob as an 8-byte header followed by equal-length X, Y and, when
        /// present, D. Example: 104 bytes with an even blob[3] gives parts 3 and (104 - 8) / 3 = 32
        /// bytes each, while 72 bytes with an odd blob[3] gives (72 - 8) / 2 = 32. Parts under 32
        /// bytes throw.
        /// </summary>
        public void ParseEccBlob(byte[] blob)
        {
            bool hasPrivate = blob[3] % 2 == 0;
            int parts = (hasPrivate ? 3 : 2);
            int partLength = (blob.Length - 8) / parts;
            if (partLength < 32)
            {
                throw new ErrorFormatter("Invalid CNGKey");
            }
            this.publicX = new byte[partLength];
            this.publicY = new byte[partLength];
            int offset = 8;
            SystemHelper.CopyArray(blob, offset, this.publicX, 0, this.publicX.Length);
            offset = offset + partLength;
            SystemHelper.CopyArray(blob, offset, this.publicY, 0, this.publicY.Length);
            if (hasPrivate)
            {
                this.privateD = new byte[partLength];
                offset = offset + partLength;
                SystemHelper.CopyArray(blob, offset, this.privateD, 0, this.privateD.Length);
            }
        }

        /// <summary>
        /// Maps curveKind 0, 1 and 2 to the CNG ECDSA algorithm names for P-256, P-384 and P-521.
        /// </summary>
        private string GetAlgorithmName()
        {
            string name;
            if (this.curveKind == 0)
            {
                name = CngEcdsaAlgorithm.CurveP256Name;
            }
            else if (this.curveKind != 1)
            {
                name = (this.curveKind != 2 ? "" : CngEcdsaAlgorithm.CurveP521Name);
            }
            else
            {
                name = CngEcdsaAlgorithm.CurveP384Name;
            }
            return name;
        }

        /// <summary>
        /// Opens the storage provider only when the handle is still zero, so the caller must pass a
        /// zeroed handle to get a new one. A failing status reaches CheckStatus.
        /// </summary>
        private void OpenProvider(ref IntPtr provider)
        {
            uint status = 0;
            if (provider.Equals(IntPtr.Zero))
            {
                status = CngEcdsaAlgorithm.NCryptOpenStorageProvider(out provider, CngEcdsaAlgorithm.StorageProviderName, 0);
                if (status != 0)
                {
                    this.CheckStatus(status);
                }
            }
            return;
        }

        /// <summary>
        /// Turns a non-zero status into an ErrorFormatter, with fixed messages for a few known
        /// codes and a hex dump otherwise. Convert.ToString with base 16 writes lowercase digits
        /// without padding, so 2147483648 becomes "Inner Error: 0x80000000".
        /// </summary>
        private void CheckStatus(uint status)
        {
            if (status == 0)
            {
                return;
            }
            else if (status == 2148073510u)
            {
                throw new ErrorFormatter("Inner Error: The supplied handle is invalid.");
            }
            else if (status == 2148073512u || status == 2148073513u)
            {
                throw new ErrorFormatter("Inner Error: The buffer supplied to a function was too small.");
            }
            else if (status == 2148073511u)
            {
                throw new ErrorFormatter("Inner Error: The parameter is incorrect.");
            }
            else
            {
                throw new ErrorFormatter("Inner Error: 0x" + Convert.ToString((long)status, 16));
            }
        }

        /// <summary>
        /// Creates an unnamed key for the selected curve, sets its export policy, finalizes it and
        /// exports it as a private blob. ParseEccBlob then fills the coordinate and scalar fields.
        /// Both handles are released in the finally block on every path.
        /// </summary>
        private void GenerateCngKey()
        {
            uint status = 0;
            IntPtr provider = IntPtr.Zero;
            IntPtr key = IntPtr.Zero;
            try
            {
                this.OpenProvider(ref provider);
                status = CngEcdsaAlgorithm.NCryptCreatePersistedKey(provider, out key, this.GetAlgorithmName(), null, 0, 0);
                if (status != 0)
                {
                    this.CheckStatus(status);
                }
                byte[] policy = BitConverter.GetBytes(CngEcdsaAlgorithm.ExportPolicyValue);
                status = CngEcdsaAlgorithm.NCryptSetProperty(key, "Export Policy", policy, policy.Length, 2147483648u);
                if (status != 0)
                {
                    this.CheckStatus(status);
                }
                status = CngEcdsaAlgorithm.NCryptFinalizeKey(key, 0);
                if (status != 0)
                {
                    this.CheckStatus(status);
                    return;
                }
                int blobLength = 0;
                // The first export passes a null buffer only to learn blobLength, and the second
                // call fills a buffer of exactly that size.
                status = CngEcdsaAlgorithm.NCryptExportKey(key, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, null, 0, out blobLength, 0);
                if (status != 0)
                {
                    this.CheckStatus(status);
                }
                byte[] blob = new byte[blobLength];
                status = CngEcdsaAlgorithm.NCryptExportKey(key, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, blob, blob.Length, out blobLength, 0);
                if (status != 0)
                {
                    this.CheckStatus(status);
                }
                this.ParseEccBlob(blob);
            }
            finally
            {
                // Runs even when an earlier step threw. FreeHandle skips zero handles, so a
                // failure before a handle was opened is harmless.
                this.FreeHandle(ref provider);
                this.FreeHandle(ref key);
            }
        }

        /// <summary>
        /// Resets the handle to zero after freeing it, so a second call on the same variable does
        /// nothing.
        /// </summary>
        private void FreeHandle(ref IntPtr handle)
        {
            if (handle != IntPtr.Zero)
            {
                CngEcdsaAlgorithm.NCryptFreeObject(handle);
                handle = IntPtr.Zero;
            }
            return;
        }

        public override void FromXmlString(string xml)
        {
        }

        public override string ToXmlString(bool includePrivateParameters)
        {
            return "";
        }

        /// <summary>
        /// Sets the name and flag constants once per process, before any instance or static member
        /// is used.
        /// </summary>
        static CngEcdsaAlgorithm()
        {
            CngEcdsaAlgorithm.HashName = "HASH";
            CngEcdsaAlgorithm.HmacName = "HMAC";
            CngEcdsaAlgorithm.TlsPrfName = "TLS_PRF";
            CngEcdsaAlgorithm.ConcatName = "SP800_56A_CONCAT";
            CngEcdsaAlgorithm.FlagZero = 0;
            CngEcdsaAlgorithm.FlagOne = 1;
            CngEcdsaAlgorithm.FlagTwo = 2;
            CngEcdsaAlgorithm.FlagThree = 3;
            CngEcdsaAlgorithm.FlagFour = 4;
            CngEcdsaAlgorithm.FlagFive = 5;
            CngEcdsaAlgorithm.FlagEight = 8;
            CngEcdsaAlgorithm.FlagNine = 9;
            CngEcdsaAlgorithm.FlagTen = 10;
            CngEcdsaAlgorithm.FlagEleven = 11;
            CngEcdsaAlgorithm.FlagTwelve = 12;
            CngEcdsaAlgorithm.CurveP256Name = "ECDSA_P256";
            CngEcdsaAlgorithm.CurveP384Name = "ECDSA_P384";
            CngEcdsaAlgorithm.CurveP521Name = "ECDSA_P521";
            CngEcdsaAlgorithm.StorageProviderName = "Microsoft Software Key Storage Provider";
            CngEcdsaAlgorithm.ExportPolicyValue = 2;
            CngEcdsaAlgorithm.EmptyBytes = new byte[0];
            return;
        }

        public override string SignatureAlgorithm
        {
            get
            {
                return "ECDsa";
            }
        }

        public override string KeyExchangeAlgorithm
        {
            get
            {
                return null;
            }
        }

        ~CngEcdsaAlgorithm()
        {
        }

        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Software key generation. The keyContext is created on first use and stored back into
        /// parameters, so later calls with the same object reuse it. Curve constants from the state
        /// are loaded into DigestState values, then a scalar is drawn. One of two EccFieldMath
        /// routines is picked by state.x to compute the public point, and the scalar and point are
        /// written back as byte arrays.
        /// </summary>
        private static void GenerateSoftwareKey(EccKeyParameters parameters)
        {
            EccKeyState state;
            if (parameters.keyContext == null)
                parameters.keyContext = new EccKeyState();
            state = parameters.keyContext;
            if (state.R() != parameters.curveKind)
                state.C(parameters.curveKind);
            DigestState x = new DigestState();
            DigestState y = new DigestState();
            DigestState w = new DigestState();
            DigestState z = new DigestState();
            DigestState order = new DigestState();
            DigestState modulus = new DigestState();
            DigestState publicPointX = new DigestState();
            DigestState publicPointY = new DigestState();
            DigestState scalar = new DigestState();
            DigestState randomState = new DigestState();
            DigestState.g(state.t, 0, state.t.Length, modulus);
            DigestState.g(state.bhq, 0, state.bhq.Length, order);
            EccKeyState.n(state.bhp, modulus, ref x);
            EccKeyState.n(state.b, modulus, ref y);
            EccKeyState.n(state.L, modulus, ref w);
            EccKeyState.n(state.w, modulus, ref z);
            // The scalar is redrawn for as long as DigestState.t reports true for it, so only a
            // draw it rejects leaves the loop.
            while (true)
            {
                DigestState.W(randomState, order.x);
                DigestState.k(randomState, order, ref scalar);
                if (!DigestState.t(scalar))
                    break;
            }
            // Only the two state.x values handled here are accepted, and any other field kind
            // throws "Unsupported field" before any key output is written.
            if (state.x != 24577)
            {
                if (state.x != 24578)
                {
                    throw new CryptographicException("Unsupported field");
                }
                EccFieldMath.B(x, y, w, z, modulus, scalar, state.bht, ref publicPointX, ref publicPointY);
            }
            else
            {
                EccFieldMath.F(x, y, modulus, w, scalar, state.bht, ref publicPointX, ref publicPointY);
            }
            // These arrays are what ExportEccParameters copies into the instance fields, so
            // privateD is always present after software generation.
            parameters.privateD = EccFieldMath.t(scalar);
            parameters.publicX = EccFieldMath.t(publicPointX);
            parameters.publicY = EccFieldMath.t(publicPointY);
        }
    }
    #endregion

}
