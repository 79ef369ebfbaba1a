/*
 * Implements HMAC generically over a hash chosen by name, using two hash instances. The inner
 * instance is keyed with the inner pad, receives the message in block-sized chunks and produces an
 * inner digest. The outer instance, held in J.O, hashes the outer pad followed by that digest. The
 * constructor must run SetBlockSize, then InitializeHash, then SetKey, because the pads and the
 * key rules depend on the block size and the hash instances. J.r gates key changes and J.y counts
 * buffered bytes, and HashCore, HashFinal, Initialize and SetKey all share them. Create maps HMAC
 * names to concrete subclasses.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
internal abstract partial class HashProvider : KeyedHashAlgorithm
{
    /// <summary>
    /// The standard HMAC ipad byte (0x36); every byte of the zero-extended key is XORed with it.
    /// </summary>
    private const int InnerPadValue = 54;
    /// <summary>
    /// The standard HMAC opad byte (0x5C), used the same way for the outer pass.
    /// </summary>
    private const int OuterPadValue = 92;
    /// <summary>
    /// Runs the inner HMAC pass. SetKey also uses it to digest keys longer than one block.
    /// </summary>
    private HashAlgorithm innerHash;
    private string hashName;
    private byte[] innerPad;
    private byte[] outerPad;
    /// <summary>
    /// Caller's key as given, cloned, so that the HashName setter can re-apply it after switching
    /// algorithms; null stays null.
    /// </summary>
    private byte[] rawKey;
    /// <summary>
    /// Allocated as exactly one block on the first HashCore call, and holds input until a full
    /// block can be passed to innerHash.
    /// </summary>
    private byte[] buffer;

    public static HashAlgorithm CreateDefault()
    {
        // The default is HMACSHA1, which Create maps to ByteCodes.
        object algorithm = Create("HMACSHA1");
        return (HashAlgorithm)algorithm;
    }

    /// <summary>
    /// Tries each supported name in turn through PemEncodingHelper.EqualsIgnoreCase and returns the
    /// first match. For example, "HMACSHA256" yields a Sha256Hash. A name matching none of the
    /// seven throws CryptographicException.
    /// </summary>
    public static HashAlgorithm Create(string name)
    {
        object result;
        bool matched = PemEncodingHelper.EqualsIgnoreCase(name, "HMACSHA1");
        if (matched)
        {
            result = new ByteCodes();
        }
        else
        {
            matched = PemEncodingHelper.EqualsIgnoreCase(name, "HMACMD5");
            if (matched)
            {
                result = new Md5Hash();
            }
            else
            {
                matched = PemEncodingHelper.EqualsIgnoreCase(name, "HMACSHA224");
                if (matched)
                {
                    result = new Sha224Hmac();
                }
                else
                {
                    matched = PemEncodingHelper.EqualsIgnoreCase(name, "HMACSHA256");
                    if (matched)
                    {
                        result = new Sha256Hash();
                    }
                    else
                    {
                        matched = PemEncodingHelper.EqualsIgnoreCase(name, "HMACSHA384");
                        if (matched)
                        {
                            result = new Sha384Hash();
                        }
                        else
                        {
                            matched = PemEncodingHelper.EqualsIgnoreCase(name, "HMACSHA512");
                            if (matched)
                            {
                                result = new Sha512Hmac();
                            }
                            else
                            {
                                matched = PemEncodingHelper.EqualsIgnoreCase(name, "HMACRIPEMD160");
                                if (matched)
                                {
                                    result = new RoundingHelper();
                                }
                                else
                                {
                                    throw new CryptographicException(MessageBuilder.M(
                                        "Keyed hash algorithm ",
                                        name,
                                        " is not supported.",
                                        678,
                                        'ˇ'));
                                }
                            }
                        }
                    }
                }
            }
        }

        return result as HashAlgorithm;
    }

    protected HashProvider(string name) : this(name, default(byte[]))
    {
    }

    protected HashProvider(string name, byte[] key)
    {
        bool started = default(bool);
        int count = default(int);
        // J gets a fresh holder before any of its members are read or written. InitializeHash and
        // SetKey both use it.
        J = new CipherModeTransform.ConstantsHolderF();
        started = false;
        J.r = started;
        innerHash = default(HashAlgorithm);
        object outer = default(object);
        J.O = outer as HashAlgorithm;
        buffer = default(byte[]);
        count = 0;
        J.y = count;
        // The order matters: SetBlockSize sizes the pads, InitializeHash creates the hash that
        // SetKey needs for long keys, and SetKey fills the pads.
        SetBlockSize(name);
        InitializeHash(name);
        SetKey(key);
    }

    /// <summary>
    /// Sets the HMAC block size in bytes: 64 for SHA1, SHA224, SHA256, MD5 and RIPEMD160, and 128
    /// for SHA384 and SHA512. Any other name throws. Both pads are then reallocated empty, so
    /// SetKey has to run afterwards to refill them.
    /// </summary>
    public void SetBlockSize(string name)
    {
        bool other = default(bool);
        other = !PemEncodingHelper.EqualsIgnoreCase(name, "SHA1");
        if (!other)
        {
            blockSize = 64;
        }
        else
        {
            other = !PemEncodingHelper.EqualsIgnoreCase(name, "SHA224");
            if (!other)
            {
                blockSize = 64;
            }
            else
            {
                other = !PemEncodingHelper.EqualsIgnoreCase(name, "SHA256");
                if (!other)
                {
                    blockSize = 64;
                }
                else
                {
                    other = !PemEncodingHelper.EqualsIgnoreCase(name, "SHA384");
                    if (!other)
                    {
                        blockSize = 128;
                    }
                    else
                    {
                        other = !PemEncodingHelper.EqualsIgnoreCase(name, "SHA512");
                        if (!other)
                        {
                            blockSize = 128;
                        }
                        else
                        {
                            other = !PemEncodingHelper.EqualsIgnoreCase(name, "MD5");
                            if (!other)
                            {
                                blockSize = 64;
                            }
                            else
                            {
                                other = !PemEncodingHelper.EqualsIgnoreCase(name, "RIPEMD160");
                                if (!other)
                                {
                                    blockSize = 64;
                                }
                                else
                                {
                                    throw new CryptographicException(MessageBuilder.M(
                                        "Keyed hash algorithm ",
                                        name,
                                        " is not supported.",
                                        554,
                                        'ɋ'));
                                }
                            }
                        }
                    }
                }
            }
        }

        innerPad = new byte[blockSize];
        outerPad = new byte[blockSize];
    }

    public string GetHashName()
    {
        System.Collections.Generic.IEnumerable<char> name = hashName;
        return (string)(object)name;
    }

    /// <summary>
    /// Creates two separate instances of the named hash and stores the second in J.O. Separate
    /// instances let the outer pass start without disturbing the inner state. Clearing J.r here
    /// lets a following SetKey call pass its check.
    /// </summary>
    public void InitializeHash(string name)
    {
        hashName = name;
        innerHash = CreateHashAlgorithm(hashName);
        HashProvider self = this;
        object outer = CreateHashAlgorithm(hashName);
        self.J.O = outer as HashAlgorithm;
        self = this;
        bool started = false;
        self.J.r = started;
        // HashSizeValue is read from the outer instance. For SHA256 it is 256, so HashValue
        // becomes 32 bytes.
        HashSizeValue = CryptoHelper.GetHashSize(J.O);
        HashValue = new byte[HashSizeValue / 8];
    }

    /// <summary>
    /// Virtual, so a subclass can supply a different hash implementation for the same name.
    /// </summary>
    protected virtual HashAlgorithm CreateHashAlgorithm(string name)
    {
        object algorithm = CryptoHelper.CreateHashAlgorithm(name);
        return algorithm as HashAlgorithm;
    }

    public override byte[] Key
    {
        get
        {
            object key = base.Key;
            return (byte[])key;
        }

        set
        {
            SetKey(value);
        }
    }

    /// <summary>
    /// Rebuilds both pads from a key. It throws once J.r shows hashing has begun. A null key
    /// becomes an empty key, so both pads end up as plain 0x36 and 0x5C bytes. A key longer than
    /// blockSize is replaced by its digest; for example, a 100-byte key under SHA1 (block 64)
    /// becomes 20 bytes. Otherwise the key is cloned.
    /// </summary>
    public void SetKey(byte[] key)
    {
        int index = default(int);
        bool check = !J.r;
        if (!check)
        {
            throw new CryptographicException("Cannot set key once hashing has begun.");
        }

        rawKey = key == null ? null : (byte[])key.Clone();
        check = !(key == null);
        if (!check)
        {
            KeyValue = new byte[0];
        }
        else
        {
            // A key exactly blockSize long is kept as is; only a strictly longer key is hashed.
            check = key.Length <= blockSize;
            if (!check)
            {
                KeyValue = Asn1DigestReader.ComputeDigest(innerHash, key, 655, 744);
            }
            else
            {
                KeyValue = (byte[])ValueCloner.CloneValue<Array>(key, 119, 30);
            }
        }

        // Clears both pads over the whole block, so nothing from an earlier key survives in the
        // bytes past the new key's length.
        index = 0;
        for (;
 ;
        index++)
        {
            check = index < blockSize;
            if (!check)
            {
                break;
            }

            byte[] inner = innerPad;
            int innerIndex = index;
            byte[] outer = outerPad;
            int outerIndex = index;
            int zero = 0;
            byte value = (byte)zero;
            outer[outerIndex] = (byte)zero;
            inner[innerIndex] = value;
        }

        ServerEventForwarder.o<Array, Array>(KeyValue, 0, innerPad, 0, KeyValue.Length, 667, 'ˌ');
        ServerEventForwarder.o<Array, Array>(KeyValue, 0, outerPad, 0, KeyValue.Length, 674, '˵');
        // The XOR covers all blockSize bytes and not just the key length. Unused trailing bytes
        // become 0x36 in the inner pad and 0x5C in the outer pad, as HMAC requires.
        for (index = 0; index < blockSize; index++)
        {
            innerPad[index] ^= InnerPadValue;
            outerPad[index] ^= OuterPadValue;
        }
    }

    public string HashName
    {
        get
        {
            System.IComparable name = GetHashName();
            return (object)name as string;
        }

        // Switches algorithm in the same order as the constructor: block size, then new hash
        // instances, then the stored raw key re-applied. A long key is re-digested with the new
        // hash.
        set
        {
            SetBlockSize(value);
            InitializeHash(value);
            SetKey(rawKey);
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    /// <summary>
    /// Resets for a new message by clearing J.r and J.y and restarting both hash instances. The
    /// next HashCore call will then feed the inner pad again. The key and pads are kept.
    /// </summary>
    public override void Initialize()
    {
        HashProvider self = this;
        bool started = false;
        self.J.r = started;
        self = this;
        int count = 0;
        self.J.y = count;
        HashInitializer.InitializeHash(innerHash, 132, 248);
        J.O.Initialize();
    }

    /// <summary>
    /// The first call after construction or Initialize restarts innerHash, feeds it the whole inner
    /// pad block, allocates the one-block buffer and sets J.r. After that, setting a key throws.
    /// </summary>
    protected override void HashCore(byte[] array, int ibStart, int cbSize)
    {
        int offset = default(int);
        int count = default(int);
        bool check = J.r;
        bool started = default(bool);
        if (!check)
        {
            HashInitializer.InitializeHash(innerHash, 135, 251);
            CbcCipher.TransformHashBlock(innerHash, innerPad, 0, blockSize, innerPad, 0, 'ŕ', 293);
            buffer = new byte[blockSize];
            HashProvider self = this;
            started = true;
            self.J.r = started;
        }

        // Moves input into buffer in chunks of count bytes, raising J.y and offset by count each
        // time. Whenever J.y reaches buffer.Length, for example 64 for SHA1, the full buffer goes
        // to innerHash and J.y drops back to 0. Input therefore reaches innerHash only in whole
        // blocks until HashFinal.
        offset = 0;
        while (offset < cbSize)
        {
            count = ClampHelper.d((buffer.Length - J.y), (cbSize - offset), 'ō', 356);
            ServerEventForwarder.o<Array, Array>(array, (ibStart + offset), buffer, J.y, count, 338, 'ą');
            HashProvider self = this;
            int filled = self.J.y + count;
            self.J.y = filled;
            offset += count;
            check = !(J.y == buffer.Length);
            if (!check)
            {
                CbcCipher.TransformHashBlock(innerHash, buffer, 0, buffer.Length, buffer, 0, 'ȡ', 593);
                self = this;
                int reset = 0;
                self.J.y = reset;
            }
        }
    }

    /// <summary>
    /// Finishes the inner hash with the J.y leftover bytes and takes the inner digest. It then
    /// restarts the outer hash, feeds it the outer pad block, and finishes it with the inner
    /// digest. The first HashSizeValue / 8 bytes of the outer digest are copied into HashValue,
    /// which is 20 bytes for SHA1.
    /// </summary>
    protected override byte[] HashFinal()
    {
        ReadWriteBuffer.TransformData(innerHash, buffer, 0, J.y, 257, 304);
        HashProvider self = this;
        // J.y is cleared so that a later message does not reuse this message's leftover count.
        int reset = 0;
        self.J.y = reset;
        object innerResult = CryptoHelper.GetHashValue(innerHash);
        HashInitializer.InitializeHash(J.O, 562, 590);
        CbcCipher.TransformHashBlock(J.O, outerPad, 0, blockSize, outerPad, 0, 'ċ', 379);
        ReadWriteBuffer.TransformData(J.O, innerResult as byte[], 0, ((byte[])innerResult).Length, 602, 619);
        System.Array.Copy((Array)CryptoHelper.GetHashValue(J.O), 0, HashValue, 0, (int)(HashSizeValue / 8));
        System.Array result = HashValue;
        return (object)result as byte[];
    }

    /// <summary>
    /// The 64 here is replaced by SetBlockSize during construction; the field initializer runs
    /// before the constructor body.
    /// </summary>
    private int blockSize = 64;
}
}
