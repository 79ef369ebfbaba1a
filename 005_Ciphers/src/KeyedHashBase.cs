/*
 * Computes an HMAC over a hash chosen by name. The key is padded to the hash's block size and
 * XORed with 0x36 for the inner pad and with 0x5C for the outer pad. On its first call, HashCore
 * starts the primary hash with the inner pad, then feeds it input in whole blocks through a
 * block-sized buffer. HashFinal finishes that digest, then runs the secondary hash over the outer
 * pad followed by the inner digest. The key cannot change once hashing has started, until
 * Initialize is called.
 */
using System;
using System.Security.Cryptography;
using CryptoBridge = Asn1Codec.CryptoHelper3;

namespace Ciphers
{
    internal abstract class KeyedHashBase : KeyedHashAlgorithm
    {
        private const int InnerPad = 0x36; 
        private const int OuterPad = 0x5C;
        /// <summary>
        /// Length in bytes of both pads and of the input buffer, set by ConfigureHash: 128 for
        /// SHA384 and SHA512, and 64 for the other names.
        /// </summary>
        private int blockSize = 64;
        /// <summary>
        /// Set on the first HashCore after construction or Initialize. While it is true, SetKey
        /// throws and HashCore skips the inner-pad step.
        /// </summary>
        private bool hashing;
        private string hashName;
        /// <summary>
        /// The key XORed with 0x36; the matching outer pad lives in state.hashBuffer.
        /// </summary>
        private byte[] innerKey;
        /// <summary>
        /// A copy of the key as given, kept so that a HashName change can rebuild the pads for a
        /// new block size.
        /// </summary>
        private byte[] rawKey;
        private HashState state;
        public static System.Security.Cryptography.HashAlgorithm CreateDefault()
        {
            return CreateNamed("HMACSHA1");
        }

        /// <summary>
        /// Maps seven HMAC names, compared through EqualsIgnoreCase, to their classes; any other
        /// name throws.
        /// </summary>
        public static System.Security.Cryptography.HashAlgorithm CreateNamed(string name)
        {
            if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, "HMACSHA1"))
            {
                return new Sha1Hash();
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, "HMACMD5"))
            {
                return new Md5Algorithm();
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, "HMACSHA224"))
            {
                return new Sha224Hash();
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, "HMACSHA256"))
            {
                return new Sha256Hash();
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, "HMACSHA384"))
            {
                return new Sha384Hash();
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, "HMACSHA512"))
            {
                return new Sha512Hash();
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, "HMACRIPEMD160"))
            {
                return new RipemdAlgorithm();
            }
            else
            {
                throw new CryptographicException("Keyed hash algorithm " + name + " is not supported.");
            }
        }

        protected KeyedHashBase(string name) : this(name, null)
        {
        }

        protected KeyedHashBase(string name, byte[] key)
        {
            this.hashing = false;
            state.primaryHash = null;
            state.secondaryHash = null;
            state.keyBytes = null;
            state.bufferLength = 0;
            // ConfigureHash must run first because it allocates the pad arrays, and
            // InitializeTransforms must run before SetKey because a long key is reduced with the
            // primary hash. A null key becomes an empty KeyValue, leaving the pads as plain 0x36
            // and 0x5C bytes.
            ConfigureHash(name);
            InitializeTransforms(name);
            SetKey(key);
        }

        public void ConfigureHash(string name)
        {
            if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, "SHA1"))
            {
                blockSize = 64;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, "SHA224"))
            {
                blockSize = 64;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, "SHA256"))
            {
                blockSize = 64;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, "SHA384"))
            {
                blockSize = 128;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, "SHA512"))
            {
                blockSize = 128;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, "MD5"))
            {
                blockSize = 64;
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, "RIPEMD160"))
            {
                blockSize = 64;
            }
            else
            {
                throw new CryptographicException("Keyed hash algorithm " + name + " is not supported.");
            }

            // Both pads are reallocated at the new size and hold zeros until SetKey fills them.
            innerKey = new byte[blockSize];

            state.hashBuffer = new byte[blockSize];
        }

        public string GetHashName()
        {
            return hashName;
        }

        public void InitializeTransforms(string name)
        {
            hashName = name;
            state.primaryHash = CreateHashAlgorithm(hashName);
            state.secondaryHash = CreateHashAlgorithm(hashName);
            hashing = false;
            // The hash size is in bits, so HashValue gets HashSizeValue / 8 bytes; for example,
            // 160 gives 20.
            HashSizeValue = CryptoBridge.GetHashSize(state.secondaryHash);
            HashValue = new byte[HashSizeValue / 8];
        }

        protected virtual System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm(string name)
        {
            return (System.Security.Cryptography.HashAlgorithm)CryptoBridge.CreateHashTransform(name);
        }

        public override byte[] Key
        {
            get
            {
                return base.Key;
            }

            set
            {
                // Going through SetKey rebuilds the pads and applies the hashing guard.
                this.SetKey(value);
            }
        }

        public void SetKey(byte[] key)
        {
            if (hashing)
            {
                throw new CryptographicException("Cannot set key once hashing has begun.");
            }

            // The clone means later changes to the caller's array do not reach a rebuild triggered
            // by HashName.
            rawKey = key == null ? null : (byte[])key.Clone();

            // A key longer than the block is replaced by its digest from the primary hash, while a
            // shorter one is copied and zero-padded. For example, with a 64-byte block and a
            // 20-byte key, inner pad bytes 0–19 are key ^ 0x36 and bytes 20–63 are 0x36.
            if (key == null)
            {
                KeyValue = new byte[0];
            }
            else if (key.Length > blockSize)
            {
                KeyValue = WideStateCipher.HashBytes(state.primaryHash, key, '\u02DD', 662);
            }
            else
            {
                KeyValue = (byte[])CryptoUtil.CloneArray<Array>(key, 123, 'G');
            }

            // Zeroing first removes bytes left over from an earlier, longer key.
            for (int i = 0; i < blockSize; i++)
            {
                innerKey[i] = 0;
                state.hashBuffer[i] = 0;
            }

            ArrayUtil.m(KeyValue, 0, innerKey, 0, KeyValue.Length);
            ArrayUtil.m(KeyValue, 0, state.hashBuffer, 0, KeyValue.Length);

            for (int i = 0; i < blockSize; i++)
            {
                innerKey[i] ^= InnerPad;
                state.hashBuffer[i] ^= OuterPad;
            }
        }
        public string HashName
        {
            get
            {
                return GetHashName();
            }

            set
            {
                ConfigureHash(value);
                InitializeTransforms(value);
                SetKey(rawKey);
            }
        }
        
        protected override void Dispose (bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Drops the buffered bytes and the hashing flag so that the next HashCore restarts the
        /// inner hash with the inner pad.
        /// </summary>
        public override void Initialize()
        {
            hashing = false;
            state.bufferLength = 0;

            MelmeTro.BeldeVio.GetInfo.InitializeHash(state.primaryHash, 889, '\u0350');
            state.secondaryHash.Initialize();
        }

        protected override void HashCore(byte[] rgb, int ib, int cb)
        {
            // On the first call, the primary hash takes the inner pad as its first block, and a
            // block-sized input buffer is created.
            if (!hashing)
            {
                MelmeTro.BeldeVio.GetInfo.InitializeHash(state.primaryHash, 668, '\u02B5');
                HashBlockWriter.Q(state.primaryHash, innerKey, 0, blockSize, innerKey, 0, 772, 868);
                state.keyBytes = new byte[blockSize];
                hashing = true;
            }

            // Input is copied into the buffer in chunks no larger than the free room, and each
            // full buffer goes to the primary hash. For example, with a 64-byte block, 50 bytes
            // buffered and 30 new bytes, 14 bytes fill and flush the block and 16 stay buffered.
            for (int done = 0; done < cb; )
            {
                int count = SpecialFolderEntry.Minimum(state.keyBytes.Length - state.bufferLength, cb - done, 390, 401);
                ArrayUtil.m(rgb, ib + done, state.keyBytes, state.bufferLength, count);
                state.bufferLength += count;
                done += count;

                if (state.bufferLength == state.keyBytes.Length)
                {
                    HashBlockWriter.Q(state.primaryHash, state.keyBytes, 0, state.keyBytes.Length, state.keyBytes, 0, 82, 50);
                    state.bufferLength = 0;
                }
            }
        }

        protected override byte[] HashFinal()
        {
            // The leftover buffered bytes close the inner hash, and its digest becomes the message
            // for the outer hash.
            ZipEntryMetadata.FinalizeTransform(state.primaryHash, state.keyBytes, 0, state.bufferLength, 922, 947);
            state.bufferLength = 0;
            byte[] innerHash = CryptoBridge.GetHashValue(state.primaryHash);
            MelmeTro.BeldeVio.GetInfo.InitializeHash(state.secondaryHash, 522, '\u0223');
            // The outer hash takes the 0x5C pad block first, then the inner digest.
            HashBlockWriter.Q(state.secondaryHash, state.hashBuffer, 0, blockSize, state.hashBuffer, 0, 862, 830);
            ZipEntryMetadata.FinalizeTransform(state.secondaryHash, innerHash, 0, innerHash.Length, 304, 281);
            // Only HashSizeValue / 8 bytes are copied into HashValue, which is the array returned
            // to callers.
            ArrayUtil.m(CryptoBridge.GetHashValue(state.secondaryHash), 0, HashValue, 0, HashSizeValue / 8);

            return HashValue;
        }

        /// <summary>The inner and outer digests, the block being filled (keyBytes, bufferLength) and the outer pad (hashBuffer).</summary>
        private struct HashState
        {
            internal System.Security.Cryptography.HashAlgorithm primaryHash;
            internal System.Security.Cryptography.HashAlgorithm secondaryHash;
            internal byte[] keyBytes;
            internal byte[] hashBuffer;
            internal int bufferLength;
        }
    }
}
