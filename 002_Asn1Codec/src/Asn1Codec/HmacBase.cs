namespace Asn1Codec {
    using System.Security.Cryptography;

    /// <summary>
    /// HMAC implementation. HMAC is a keyed-hash authentication code defined in RFC
    /// 2104.  This is an abstract base class for HMAC implementations.
    /// </summary>

    internal abstract class HmacBase : System.Security.Cryptography.KeyedHashAlgorithm {
        //
        // Private constants
        //

        private const int InnerPad = 54;
        /// <summary>
        /// Standard HMAC pads: 54 is 0x36 for the inner key block and 92 is 0x5C for the outer one.
        /// </summary>
        private const int OuterPad = 92;

        //
        // Private data
        //

        private bool hashing;
        private System.Security.Cryptography.HashAlgorithm innerHash;
        private System.Security.Cryptography.HashAlgorithm outerHash;
        private byte[] outerPadKey;
        private byte[] rawKey;
        /// <summary>
        /// state.Payload holds the inner-pad key block. state.Digest buffers input until a whole
        /// block is ready, and state.Flags counts the bytes in that buffer.
        /// </summary>
        private QueuedFileMatcher.QueueEntry state;

        //
        // Constructors
        //

        /// <summary>
        /// Creates the default HMAC provider.
        /// </summary>
        public static System.Security.Cryptography.HashAlgorithm CreateDefault () {
            return CreateByName("HMACSHA1");
        }

        /// <summary>
        /// Creates an HMAC provider for the specified hash algorithm name.
        /// </summary>
        public static System.Security.Cryptography.HashAlgorithm CreateByName (string algName) {
            System.IDisposable hmac;
            // Names are compared without regard to case. Each maps to one concrete HMAC class, and
            // any other name throws.
            bool flag1 = !PemEncodingHelper.EqualsIgnoreCase(algName, "HMACSHA1");
            if (!flag1) {
                hmac = new HmacSha12();
            }
            else {
                flag1 = !PemEncodingHelper.EqualsIgnoreCase(algName, "HMACMD5");
                if (!flag1) {
                    hmac = new HmacMd54();
                }
                else {
                    flag1 = !PemEncodingHelper.EqualsIgnoreCase(algName, "HMACSHA224");
                    if (!flag1) {
                        hmac = new HmacSha2242();
                    }
                    else {
                        flag1 = !PemEncodingHelper.EqualsIgnoreCase(algName, "HMACSHA256");
                        if (!flag1) {
                            hmac = new HmacSha2562();
                        }
                        else {
                            flag1 = !PemEncodingHelper.EqualsIgnoreCase(algName, "HMACSHA384");
                            if (!flag1) {
                                hmac = new HmacSha3842();
                            }
                            else {
                                flag1 = !PemEncodingHelper.EqualsIgnoreCase(algName, "HMACSHA512");
                                if (!flag1) {
                                    hmac = new HmacSha5122();
                                }
                                else {
                                    flag1 = !PemEncodingHelper.EqualsIgnoreCase(algName, "HMACRIPEMD160");
                                    if (!flag1) {
                                        hmac = new HmacRipemd160();
                                    }
                                    else {
                                        throw new System.Security.Cryptography.CryptographicException(MessageFormatter.FormatMessage<string, string, string>("Keyed hash algorithm ", algName, " is not supported.", ' ', 12));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            //return value
            return (System.Security.Cryptography.HashAlgorithm)(System.Security.Cryptography.ICryptoTransform)hmac;
        }

        protected HmacBase(string str) : this(str, null) {
        }

        protected HmacBase(string str, byte[] rgbKey) {
            state = new QueuedFileMatcher.QueueEntry();
            hashing = false;
            innerHash = null;
            outerHash = null;
            state.Digest = null;
            state.Flags = 0;
            // The block size must be set before SetKey, because it sizes the pad buffers and
            // decides whether a key gets hashed.
            SetBlockSize(str);
            this.SetAlgorithmName(str);
            SetKey(rgbKey);
        }

        public void SetBlockSize(string str) {
            bool flag1 = !PemEncodingHelper.EqualsIgnoreCase(str, "SHA1");
            if (!flag1) {
                // Block sizes are 64 bytes for SHA1, SHA224, SHA256, MD5 and RIPEMD160, and 128
                // bytes for SHA384 and SHA512. Any other name throws.
                blockSize = 64;
            }
            else {
                flag1 = !PemEncodingHelper.EqualsIgnoreCase(str, "SHA224");
                if (!flag1) {
                    blockSize = 64;
                }
                else {
                    flag1 = !PemEncodingHelper.EqualsIgnoreCase(str, "SHA256");
                    if (!flag1) {
                        blockSize = 64;
                    }
                    else {
                        flag1 = !PemEncodingHelper.EqualsIgnoreCase(str, "SHA384");
                        if (!flag1) {
                            blockSize = 128;
                        }
                        else {
                            flag1 = !PemEncodingHelper.EqualsIgnoreCase(str, "SHA512");
                            if (!flag1) {
                                blockSize = 128;
                            }
                            else {
                                flag1 = !PemEncodingHelper.EqualsIgnoreCase(str, "MD5");
                                if (!flag1) {
                                    blockSize = 64;
                                }
                                else {
                                    flag1 = !PemEncodingHelper.EqualsIgnoreCase(str, "RIPEMD160");
                                    if (!flag1) {
                                        blockSize = 64;
                                    }
                                    else {
                                        throw new CryptographicException(MessageFormatter.FormatMessage<string, string, string>("Keyed hash algorithm ", str, " is not supported.", '\u03FD', 977));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Setting the block size reallocates both pad buffers, discarding any pads derived
            // from an earlier key.
            this.state.Payload = new byte[blockSize];
            this.outerPadKey = new byte[blockSize];
        }

        /// <summary>
        /// Gets the hash algorithm used for the core HMAC operation.
        /// </summary>
        public string GetAlgorithmName () {
            return this.state.Name;
        }

        /// <summary>
        /// Sets the hash algorithm used for the core HMAC operation.
        /// </summary>
        public void SetAlgorithmName (string value) {
            this.state.Name = value;
            innerHash = CreateHashAlgorithm(this.state.Name);
            outerHash = CreateHashAlgorithm(this.state.Name);

            hashing = false;
            // The output size follows the core hash. HashValue is sized in bytes, for example 256
            // / 8 = 32 for SHA256.
            HashSizeValue = CryptoHelper3.GetHashSize(outerHash);
            HashValue = new byte[HashSizeValue / 8];
        }

        /// <summary>
        /// Create the hash algorithm to be used for the inner and outer HMAC operations.
        /// </summary>
        protected virtual System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm (string alg) {
            return CryptoHelper3.CreateHashAlgorithm(alg);
        }

        /// <summary>
        /// Gets or sets the key to be used for the HMAC calculation in its original
        /// byte array form.
        /// </summary>
        public override byte[] Key {
            get {
                return base.Key;
            }
            set {
                SetKey(value);
            }
        }

        /// <summary>
        /// Sets the HMAC key; if greater in length than the block size of the
        /// core hash algorithm, the key is first hashed; if less in length,
        /// it will be padded with zeros.
        /// </summary>
        public void SetKey (byte[] value) {
            // The pads are absorbed when hashing starts, so changing the key mid-computation would
            // mix two keys. The key is only accepted before that point.
            bool flag1 = !hashing;
            if (!flag1) {
                throw new CryptographicException("Cannot set key once hashing has begun.");
            }
            rawKey = value == null ? null : (byte[])value.Clone();
            flag1 = !(value == null);
            if (!flag1) {
                // A null key is treated as empty, which makes both pads consist purely of their
                // constant bytes.
                KeyValue = new byte[0];
            }
            else {
                // Keys longer than the block size are first hashed down. Keys that fit are copied,
                // so later changes to the caller's array do not reach the pads.
                flag1 = value.Length <= blockSize;
                if (!flag1) {
                    KeyValue = ReplaySocket.ComputeKeyedHash<System.Security.Cryptography.HashAlgorithm>(innerHash, value, 555, 545);
                }
                else {
                    KeyValue = (byte[])EncryptingStream.CloneValue<System.Array>(value, 607, 536);
                }
            }
            // Clearing first makes the bytes past the key zero, so short keys are zero-padded to a
            // full block.
            for (int i = 0; i < blockSize; i++) {
                state.Payload[i] = 0;
                outerPadKey[i] = 0;
            }
            Clock.c(KeyValue, 0, state.Payload, 0, KeyValue.Length);
            Clock.c(KeyValue, 0, outerPadKey, 0, KeyValue.Length);
            for (int i = 0; i < blockSize; i++) {
                state.Payload[i] ^= InnerPad;
                outerPadKey[i] ^= OuterPad;
            }
        }

        /// <summary>
        /// Gets or sets the hash algorithm name of the core HMAC operation.
        /// </summary>
        public string HashName {
            get {
                return GetAlgorithmName();
            }
            set {
                SetBlockSize(value);
                SetAlgorithmName(value);
                SetKey(rawKey);
            }
        }

        /// <summary>
        /// Frees all resources used by the object.
        /// </summary>
        protected override void Dispose (bool disposing) {
            base.Dispose(disposing);
        }

        //
        // Public methods
        //

        /// <summary>
        /// Initializes an instance of an HMAC.
        /// </summary>
        public override void Initialize () {
            hashing = false;
            // Resets the buffered byte count so that stale partial input is not carried into the
            // next computation.
            this.state.Flags = 0;
            HashDigestField.InitializeHash<System.Security.Cryptography.HashAlgorithm>(innerHash, 911, '\u03D2');
            outerHash.Initialize();
        }

        /// <summary>
        /// When overridden in a derived class, it routes data to be hashed by
        /// the HashAlgorithm.
        /// </summary>
        protected override void HashCore (byte[] rgb, int ib, int cb) {
            // The first data after a key or Initialize starts the inner hash with the inner-pad
            // block. A Digest buffer of one block is then allocated for input.
            if (!hashing) {
                HashDigestField.InitializeHash<System.Security.Cryptography.HashAlgorithm>(innerHash, 905, '\u03D4');
                CacheEntry4.TransformBlocks<System.Security.Cryptography.HashAlgorithm>(innerHash, state.Payload, 0, blockSize, state.Payload, 0, '\u03E6', 917);
                this.state.Digest = new byte[blockSize];
                hashing = true;
            }
            int c = 0;
            // Input is copied into the block buffer, and the buffer goes to the inner hash each
            // time it fills. This keeps the inner hash fed in whole blocks whatever sizes the
            // caller passes.
            while (c < cb) {
                int count = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(state.Digest.Length - state.Flags, cb - c, 436, '\u0188');
                Clock.c(rgb, ib + c, state.Digest, state.Flags, count);
                state.Flags += count;
                c += count;
                if (this.state.Flags == this.state.Digest.Length) {
                    CacheEntry4.TransformBlocks<System.Security.Cryptography.HashAlgorithm>(innerHash, state.Digest, 0, state.Digest.Length, state.Digest, 0, 'm', 30);
                    this.state.Flags = 0;
                }
            }
        }

        /// <summary>
        /// When overridden in a derived class, finalizes the hash computation
        /// after the last data is processed by the cryptographic stream object.
        /// </summary>
        protected override byte[] HashFinal () {
            // Flushes the partly filled buffer, which may be empty, as the final inner-hash input.
            MelmeTro.Formatters.nchar.TransformFinal<System.Security.Cryptography.HashAlgorithm>(innerHash, state.Digest, 0, state.Flags, 732, 686);
            this.state.Flags = 0;
            byte[] innerResult = CryptoHelper3.GetHashValue(innerHash);
            HashDigestField.InitializeHash<System.Security.Cryptography.HashAlgorithm>(outerHash, 905, '\u03D4');
            // The outer hash takes the outer-pad block followed by the inner result, completing
            // HMAC = H(opad || H(ipad || data)).
            CacheEntry4.TransformBlocks<System.Security.Cryptography.HashAlgorithm>(outerHash, outerPadKey, 0, blockSize, outerPadKey, 0, '\u013E', 333);
            MelmeTro.Formatters.nchar.TransformFinal<System.Security.Cryptography.HashAlgorithm>(outerHash, innerResult, 0, innerResult.Length, 879, 797);
            Clock.c(CryptoHelper3.GetHashValue(outerHash), 0, HashValue, 0, HashSizeValue / 8);
            return HashValue;
        }

        private int blockSize = 64;
    }
}
namespace Asn1Codec {
    /// <summary>
    /// HMAC-MD5 implementation. 
    /// </summary>

    using System;
    using System.Security.Cryptography;

    internal sealed class HmacMd54 : HmacBase {
        //
        // Constructors
        //

        public HmacMd54() : this(null) {}

        public HmacMd54(byte[] key) : base("MD5",key) {}
    }
}
namespace Asn1Codec {
    /// <summary>
    /// HMAC-RIPEMD-160 implementation. 
    /// </summary>

    using System;
    using System.Security.Cryptography;

    internal sealed partial class HmacRipemd160 : HmacBase {
        //
        // Constructors
        //

        public HmacRipemd160(): this((byte[])null) {}

        public HmacRipemd160(byte[] key): base("RIPEMD160", key) {}
    }
}
namespace Asn1Codec {
    /// <summary>
    /// HMAC-SHA1 implementation. 
    /// </summary>

    using System;
    using System.Security.Cryptography;

    internal sealed class HmacSha12 : HmacBase {

        public HmacSha12() : this((byte[])null) {}

        public HmacSha12(byte[] key) : base("SHA1", key) {}
    }
}
namespace Asn1Codec {
    /// <summary>
    /// HMAC-SHA224 implementation. 
    /// </summary>

    using System;
    using System.Security.Cryptography;

    internal sealed class HmacSha2242 : HmacBase {

        //
        // Constructors
        //

        public HmacSha2242() : this((byte[])null) {}

        public HmacSha2242(byte[] key) : base("SHA224", key) {}
    }
}
namespace Asn1Codec {
    /// <summary>
    /// HMAC-SHA256 implementation. 
    /// </summary>

    using System;
    using System.Security.Cryptography;

    internal sealed class HmacSha2562 : HmacBase {
        //
        // Constructors
        //

        public HmacSha2562() : this((byte[])null) {}

        public HmacSha2562(byte[] key) : base("SHA256", key) {}
    }
}
namespace Asn1Codec {
    /// <summary>
    /// HMAC-SHA384 implementation. 
    /// </summary>

    using System;
    using System.Security.Cryptography;

    internal sealed class HmacSha3842 : HmacBase {


        public HmacSha3842() : this((byte[])null) {}

        public HmacSha3842(byte[] key) : base("SHA384", key) {}
    }
}
namespace Asn1Codec {
    /// <summary>
    /// HMAC-SHA512 implementation. 
    /// </summary>

    using System;
    using System.Security.Cryptography;

    internal sealed class HmacSha5122 : HmacBase {

        public HmacSha5122() : this((byte[])null) {}

        public HmacSha5122(byte[] key) : base("SHA512", key) {}
    }
}
