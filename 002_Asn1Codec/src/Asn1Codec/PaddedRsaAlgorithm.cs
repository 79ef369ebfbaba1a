/*
 * Implements RSA encryption, decryption, signing and verification with its own padding code over
 * the BigNumber type, as a subclass of the framework RSA class. Encryption builds an OAEP or
 * type-2 padded block and runs PublicOperation on it. Decryption runs PrivateOperation and then
 * strips the padding. Signing builds a PKCS #1 type-1 block or a PSS encoding and runs
 * PrivateOperation, while verification runs PublicOperation and checks the recovered block. Every
 * path reads the key state held in modulus, the CRT fields and gds.H and gds.O. That state is
 * filled by ImportParameters, by either key generator (called lazily from the export methods), and
 * cleared by Reset.
 */
namespace Asn1Codec
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    internal sealed partial class PaddedRsaAlgorithm : RSA
    {
        /// <summary>
        /// Fixed label hashes that OaepEncode and OaepDecode use when the label is null or empty,
        /// picked by hash length in bytes (20, 28, 32, 48 or 64).
        /// </summary>
        private static byte[] EmptySha1Hash;
        private static byte[] EmptySha224Hash;
        private static byte[] EmptySha256Hash;
        private static byte[] EmptySha384Hash;
        private static byte[] EmptySha512Hash;
        /// <summary>
        /// Prefixes that Pkcs1Sign places before the hash and Pkcs1Verify compares against. Both
        /// methods require the last byte of the chosen prefix to equal the hash length, so each
        /// table has to keep that last byte in step with its digest size.
        /// </summary>
        private static byte[] Md2Prefix;
        private static byte[] Md5Prefix;
        private static byte[] Sha1Prefix;
        private static byte[] Sha256Prefix;
        private static byte[] Sha384Prefix;
        private static byte[] Sha512Prefix;
        private static byte[] Sha224Prefix;
        private static byte[] Ripemd160Prefix;
        /// <summary>
        /// Tested by reference in Pkcs1Sign and Pkcs1Verify to choose a layout with no prefix
        /// bytes. Only its single byte is read, as the required hash length.
        /// </summary>
        private static byte[] Md5Sha1Prefix;
        /// <summary>
        /// Zero-length prefix for signing a bare hash. Pkcs1Sign skips its hash-size check when the
        /// prefix is empty.
        /// </summary>
        private static byte[] EmptyPrefix;
        /// <summary>
        /// Message for padding failures in Pkcs1Decode.
        /// </summary>
        private static string InvalidCipherTextMessage;
        /// <summary>
        /// Null means no key is loaded; almost every operation throws "RSA parameters not set" in
        /// that state. ExportParameters and ExportKeyParameters generate a key instead.
        /// </summary>
        private BigNumber modulus;
        /// <summary>
        /// primeP and primeQ are null unless the key came from a generator or from ImportParameters
        /// with non-empty P and Q.
        /// </summary>
        private BigNumber primeP;
        private BigNumber primeQ;
        /// <summary>
        /// Together with exponentP and exponentQ it enables the CRT branch of PrivateOperation.
        /// That branch runs only when all five CRT fields are set.
        /// </summary>
        private BigNumber inverseQ;
        private BigNumber exponentP;
        private BigNumber exponentQ;
        /// <summary>
        /// Read only by ImportParameters, to reject moduli whose size falls outside
        /// LegalKeySizesValue.
        /// </summary>
        private bool enforceKeySize;
        /// <summary>
        /// Maps a hash object to its prefix by runtime type tests, in the order written. The first
        /// type that matches wins.
        /// </summary>
        private static byte[] GetDigestPrefix(HashAlgorithm hashAlgorithm)
        {
            if (hashAlgorithm is Md5Hash)
            {
                return Md5Prefix;
            }
            if (hashAlgorithm is Md2Hash)
            {
                return Md2Prefix;
            }
            if (hashAlgorithm is Sha1Hash)
            {
                return Sha1Prefix;
            }
            if (hashAlgorithm is Sha224Hash)
            {
                return Sha224Prefix;
            }
            if (hashAlgorithm is Sha256Hash)
            {
                return Sha256Prefix;
            }
            if (hashAlgorithm is Sha384Hash)
            {
                return Sha384Prefix;
            }
            if (hashAlgorithm is Sha512Hash)
            {
                return Sha512Prefix;
            }
            if (hashAlgorithm is CombinedHashAlgorithm)
            {
                return Md5Sha1Prefix;
            }
            if (hashAlgorithm is Ripemd160Hash)
            {
                return Ripemd160Prefix;
            }
            // Any other hash type is rejected, so SignDigest, SignTransform, SignStream and
            // VerifyCore throw for it before any RSA work is done.
            throw new CryptographicException("Unsupported hash.");
        }
        /// <summary>
        /// Maps a hash name to a prefix for callers that pass the hash value directly. The name
        /// passes through MelmeTro.unauth_rst.NormalizeName, then through StringsEqual comparisons
        /// in the order written.
        /// </summary>
        private static byte[] GetDigestPrefix(string hashName)
        {
            if (hashName != null)
            {
                hashName = MelmeTro.unauth_rst.NormalizeName<string>(hashName, 516, 594);
            }
            // A null name selects the SHA-1 prefix.
            if (hashName == null || MelmeTro.unauth_rst.StringsEqual<string, string>(hashName, "SHA1", 642, 767))
            {
                return Sha1Prefix;
            }
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(hashName, "MD5", 789, 872))
            {
                return Md5Prefix;
            }
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(hashName, "MD2", 135, 250))
            {
                return Md2Prefix;
            }
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(hashName, "SHA256", 344, 293))
            {
                return Sha256Prefix;
            }
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(hashName, "SHA384", 116, 9))
            {
                return Sha384Prefix;
            }
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(hashName, "SHA512", 455, 442))
            {
                return Sha512Prefix;
            }
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(hashName, "SHA224", 154, 231))
            {
                return Sha224Prefix;
            }
            // Both spellings map to the same prefix.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(hashName, "RIPEMD160", 1017, 900) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashName, "RIPEMD-160", 764, 641))
            {
                return Ripemd160Prefix;
            }
            // This one test uses string.Equals on the normalized name instead of the StringsEqual
            // helper. It is reached only when every earlier comparison has failed.
            if (hashName.Equals("MD5SHA1"))
            {
                return Md5Sha1Prefix;
            }
            throw new CryptographicException("Unsupported hash.");
        }
        /// <summary>
        /// Turns the caller's hash argument into a HashAlgorithm. A string goes to
        /// CryptoHelper.CreateHashAlgorithm, a HashAlgorithm is used as is, and any other type
        /// throws ArgumentException. The exception for null names the parameter "halg".
        /// </summary>
        private static HashAlgorithm ResolveHashAlgorithm(object hash)
        {
            if (hash == null)
            {
                throw new ArgumentNullException("halg");
            }
            object result;
            // The same object value may arrive here more than once per call. SignTransform and
            // VerifyCore resolve it, then the PSS path resolves the original argument again in
            // PssEncode or PssVerifyEncoded.
            if (hash is string)
            {
                result = CryptoHelper.CreateHashAlgorithm((string)hash);
            }
            else
            {
                if (!(hash is HashAlgorithm))
                {
                    throw new ArgumentException("RSA requires a hash.");
                }
                result = (HashAlgorithm)hash;
            }
            return result as HashAlgorithm;
        }
        /// <summary>
        /// Defaults to not enforcing key sizes on import.
        /// </summary>
        public PaddedRsaAlgorithm()
            :
            this(false)
        {
        }
        /// <summary>
        /// Starts with no key material. A key appears only through ImportParameters or lazily
        /// through the export methods.
        /// </summary>
        public PaddedRsaAlgorithm(bool enforceKeySize)
        {
            // gds has to exist before any code reads or writes gds.H or gds.O, which nearly every
            // method here does.
            gds = new Block8PaddedTransform.Block8PaddedMarker();
            modulus = null;
            gds.H = null;
            gds.O = null as BigNumber;
            primeP = null;
            primeQ = null;
            inverseQ = null;
            exponentP = null;
            exponentQ = null;
            // The false assignment is overwritten at once by the argument.
            this.enforceKeySize = false;
            this.enforceKeySize = enforceKeySize;
            // Legal sizes run from 384 to 4096 in steps of 8. ImportParameters checks against this
            // only when enforceKeySize is set, but both generators always use KeySizeValue.
            LegalKeySizesValue = new KeySizes[]
            {
                new KeySizes(384, 4096, 8)
            }
            ;
            // The generators build keys of this size unless KeySizeValue is changed first.
            // ImportParameters replaces it with modulus.d().
            KeySizeValue = 1024;
        }
        /// <summary>
        /// Builds the result from input.c(gds.H, modulus) and returns it left-padded with zeros to
        /// KeySizeValue / 8 bytes. Encryption and both verify paths go through here.
        /// </summary>
        private byte[] PublicOperation(byte[] data)
        {
            // Needs modulus and gds.H. A key imported with only D fails here, so it can decrypt
            // and sign but cannot encrypt or verify.
            if (modulus == null || gds.H == null)
            {
                throw new CryptographicException("RSA parameters not set (public key data missing).");
            }
            BigNumber input = new BigNumber(1, data);
            byte[] result = CryptoHelper.GetUnsignedBytes(input.c(gds.H, modulus));
            // For example, with KeySizeValue 1024 a 127-byte result gets one leading zero and
            // comes back as 128 bytes. Longer results are returned unchanged.
            if (result.Length < KeySizeValue / 8)
            {
                byte[] padded = new byte[KeySizeValue / 8];
                DictionaryHelper.CopyBlock(result, 0, padded, padded.Length - result.Length, result.Length);
                result = padded;
            }
            return result;
        }
        /// <summary>
        /// Runs the private-key step used by decryption and signing. The CRT fields are used when
        /// all five are present; otherwise the method falls back to gds.O with modulus.
        /// </summary>
        private byte[] PrivateOperation(byte[] data)
        {
            // The entry check accepts either gds.O with modulus, or primeP, primeQ and inverseQ.
            // The branches below can still throw when neither full set is there.
            if (!(gds.O != null && modulus != null || primeP != null && primeQ != null && inverseQ != null))
            {
                throw new CryptographicException("RSA parameters not set (private key data missing).");
            }
            BigNumber input = new BigNumber(1, data);
            byte[] result = null;
            // CRT path: partP and partQ are computed per prime, then combined through inverseQ
            // into the values named difference, coefficient, product and sum. Its bytes come from
            // HE().
            if (exponentP != null && exponentQ != null && primeP != null && primeQ != null && inverseQ != null)
            {
                BigNumber partP = input.c(exponentP, primeP);
                BigNumber partQ = input.c(exponentQ, primeQ);
                BigNumber difference = partP.d(partQ);
                BigNumber coefficient = difference.g(inverseQ).F(primeP);
                BigNumber product = primeQ.g(coefficient);
                var sum = partQ.i(product);
                result = sum.HE();
            }
            else
            {
                // Used when the CRT parts are incomplete. For example, a key imported with P, Q
                // and InverseQ but without DP or D passes the entry check, skips the CRT path and
                // then throws here.
                if (gds.O != null && modulus != null)
                {
                    result = input.c(gds.O, modulus).HE();
                }
                else
                {
                    throw new CryptographicException("RSA parameters not set (private key data missing).");
                }
            }
            // Only one leading zero byte is dropped. Every caller restores full width: OaepDecode
            // and Pkcs1Decode copy into a keyLength block, and Pkcs1Sign and PssSign use PadLeft.
            if (result[0] == 0)
            {
                byte[] trimmed = new byte[result.Length - 1];
                ArrayCopier.s<Array, Array>(result, 1, trimmed, 0, trimmed.Length, '\u0325', 809);
                result = trimmed;
            }
            return result;
        }
        /// <summary>
        /// Reverses OaepEncode. The method decrypts, splits the block into the masked seed and the
        /// masked data block, and unmasks both with HashSeedDeriver. It then checks the leading
        /// byte, the label hash and the 0x01 separator before returning the bytes after the
        /// separator.
        /// </summary>
        internal byte[] OaepDecode(byte[] data, byte[] label, object hash, string maskHashName)
        {
            if (data == null)
            {
                throw new ArgumentNullException("rgb");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            // With no hash argument the sizes assume a 20-byte hash, and the label-hash fallbacks
            // below use SHA-1.
            int hashLength = 20;
            HashAlgorithm hashAlgorithm = null;
            if (hash != null)
            {
                hashAlgorithm = ResolveHashAlgorithm(hash);
                hashLength = CryptoHelper.GetHashSize(hashAlgorithm) / 8;
            }
            // keyLength rounds modulus.d() up to whole bytes, for example 1024 to 128 and 1025 to
            // 129.
            int keyLength = (modulus.d() + 7) / 8;
            // The room needed is the leading byte, the seed, the label hash and the separator. For
            // a 20-byte hash that is at least 42 bytes.
            if (keyLength < 2 * hashLength + 2)
            {
                throw new CryptographicException("RSA key too short.");
            }
            byte[] decrypted = PrivateOperation(data);
            // A longer result cannot fit the block. Shorter ones are right-aligned into block
            // below, restoring any leading zeros PrivateOperation removed.
            if (decrypted.Length > keyLength)
            {
                throw new CryptographicException("Invalid cipher text length.");
            }
            byte[] block = new byte[keyLength];
            ArrayCopier.s<Array, Array>(decrypted, 0, block, keyLength - decrypted.Length, decrypted.Length, '˄', 712);
            MaskGeneratorBase maskGenerator = new HashSeedDeriver();
            // Any exception from SetAlgorithmName is caught. The mask generator then keeps
            // whatever algorithm it already had, so a bad name does not stop decoding.
            if (!BufferHelper.IsNullOrEmpty(maskHashName))
            {
                try
                {
                    ((HashSeedDeriver)maskGenerator).SetAlgorithmName(maskHashName);
                }
                catch (Exception)
                {
                }
            }
            // Layout of block: byte 0, then hashLength bytes of masked seed, then the masked data
            // block. For keyLength 128 and hashLength 20, the seed is at 1..20 and dataBlock takes
            // bytes 21..127, 107 bytes in all.
            byte[] dataBlock = new byte[keyLength - hashLength - 1];
            ArrayCopier.s<Array, Array>(block, hashLength + 1, dataBlock, 0, keyLength - hashLength - 1, 'ɐ', 604);
            // The seed mask comes from the still-masked data block and the data mask from the
            // recovered seed. This is the reverse of the order OaepEncode uses.
            byte[] seedMask = ((HashSeedDeriver)maskGenerator).DeriveBytesFromSeed(dataBlock, hashLength);
            byte[] seed = new byte[hashLength];
            for (int index = 0;
                index < hashLength; index++)
            {
                seed[index] = (byte)(block[index + 1] ^ seedMask[index]);
            }
            byte[] dataMask = ((HashSeedDeriver)maskGenerator).DeriveBytesFromSeed(seed, dataBlock.Length);
            for (int index = 0;
                index < dataBlock.Length; index++)
            {
                dataBlock[index] ^= dataMask[index];
            }
            // check collects every failure as nonzero bits: a nonzero leading byte, any label-hash
            // byte mismatch, and a missing 0x01. One decision is made at the end.
            int check = block[0];
            byte[] labelHash = null;
            // An empty label uses the stored hash matching hashLength.
            if (label == null || label.Length == 0)
            {
                if (hashLength == 20)
                {
                    labelHash = EmptySha1Hash;
                }
                else
                {
                    if (hashLength == 28)
                    {
                        labelHash = EmptySha224Hash;
                    }
                    else
                    {
                        if (hashLength == 32)
                        {
                            labelHash = EmptySha256Hash;
                        }
                        else
                        {
                            if (hashLength == 48)
                            {
                                labelHash = EmptySha384Hash;
                            }
                            else
                            {
                                if (hashLength == 64)
                                {
                                    labelHash = EmptySha512Hash;
                                }
                                else
                                {
                                    // Any other hash length falls back to the 20-byte table. The
                                    // comparison loop below then reads hashLength bytes from it.
                                    labelHash = EmptySha1Hash;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A non-empty label is hashed with the hash object, or with SHA-1 when there is none.
                if (hashAlgorithm != null)
                {
                    labelHash = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hashAlgorithm, label, 131, 137);
                }
                else
                {
                    labelHash = SHA1.Create().ComputeHash(label);
                }
            }
            // The first hashLength bytes of the unmasked data block must equal the label hash.
            for (int index = 0;
                index < hashLength; index++)
            {
                check |= dataBlock[index] ^ labelHash[index];
            }
            // Skips the zero padding after the label hash. The scan stops at index keyLength -
            // hashLength - 2, the last byte of dataBlock, so it cannot run past the end.
            int position = hashLength;
            while (position < keyLength - hashLength - 2 && dataBlock[position] == 0)
            {
                position++;
            }
            // The first nonzero byte must be exactly 1.
            check |= dataBlock[position] ^ 1;
            if (check != 0)
            {
                throw new CryptographicException("Invalid cipher text length.");
            }
            // The message is everything after the separator. For example, with dataBlock length
            // 107 and the separator at 96, position becomes 97 and the message is 10 bytes.
            position++;
            byte[] message = new byte[dataBlock.Length - position];
            System.Array.Copy(dataBlock, position, message, 0, dataBlock.Length - position);
            return message;
        }
        /// <summary>
        /// Reverses Pkcs1Encode. It expects 00 02, at least eight nonzero padding bytes and a zero
        /// separator. The separator search reads every byte and uses bit masks rather than an early
        /// exit.
        /// </summary>
        internal byte[] Pkcs1Decode(byte[] data)
        {
            int keyLength;
            if (data == null)
            {
                throw new ArgumentNullException("rgb");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            keyLength = (modulus.d() + 7) / 8;
            // Eleven bytes is the minimum for the two header bytes, eight padding bytes and the
            // separator.
            if (keyLength < 11)
            {
                throw new CryptographicException("RSA key too short to decrypt message.");
            }
            byte[] decrypted = PrivateOperation(data);
            if (decrypted.Length > keyLength)
            {
                throw new CryptographicException("Invalid cipher text length.");
            }
            byte[] block = new byte[keyLength];
            // Right-aligns the decrypted value so a stripped leading zero comes back as block[0].
            System.Array.Copy(decrypted, 0, block, keyLength - decrypted.Length, decrypted.Length);
            // Nonzero unless block[0] is 0 and block[1] is 2.
            int check = block[0] | (block[1] ^ 2);
            int separator = 0;
            int found = 0;
            // Finds the index of the first zero byte at or after index 2 without branching on the
            // data.
            for (int index = 2;
                index < keyLength; index++)
            {
                // isZero is 1 only for a zero byte. For 0, (0 - 1) >> 31 is -1, whose low bit is
                // 1. For 1..255, b - 1 is not negative and shifts to 0.
                int isZero = ((block[index] - 1) >> 31) & 1;
                int first = isZero & ~found & 1;
                // first is 1 only at the first zero, when found is still 0. Then -first is all
                // ones and separator takes that index; at every other index it ORs in 0.
                separator |= index & -first;
                found |= isZero;
            }
            // Fails when no zero byte exists.
            check |= found ^ 1;
            // Fails when the separator comes before index 10, meaning fewer than eight padding
            // bytes. For example, a zero at index 9 gives (9 - 10) >> 31, whose low bit is 1.
            check |= ((separator - 10) >> 31) & 1;
            if (check != 0)
            {
                throw new CryptographicException(InvalidCipherTextMessage);
            }
            // The message follows the separator. With keyLength 128 and separator 10, it is bytes
            // 11..127, which is 117 bytes.
            byte[] message = new byte[keyLength - separator - 1];
            ArrayCopier.s<Array, Array>(block, separator + 1, message, 0, message.Length, 'ì', 224);
            return message;
        }
        /// <summary>
        /// Passes no label, hash or mask name, so the OAEP path uses the 20-byte defaults.
        /// </summary>
        public byte[] Decrypt(byte[] data, bool useOaep)
        {
            return DecryptWithPadding(data, useOaep, null, null, null);
        }
        /// <summary>
        /// Selects OAEP or type-2 decoding. The label, hash and mask name matter only for OAEP.
        /// </summary>
        public byte[] DecryptWithPadding(byte[] data, bool useOaep, byte[] label, object hash, string maskHashName)
        {
            if (useOaep)
            {
                return OaepDecode(data, label, hash, maskHashName);
            }
            return Pkcs1Decode(data);
        }
        /// <summary>
        /// The base-class override always uses type-2 decoding.
        /// </summary>
        public override byte[] DecryptValue(byte[] data)
        {
            return Pkcs1Decode(data);
        }
        /// <summary>
        /// Builds the OAEP block: a label hash, a zero (or caller-supplied) padding run, 0x01 and
        /// the message form the data block. A random seed masks the data block, the masked block
        /// then masks the seed, and the result goes through PublicOperation.
        /// </summary>
        internal byte[] OaepEncode(byte[] data, byte[] padding, RandomNumberGenerator random, byte[] label, object hash, string maskHashName)
        {
            if (data == null)
            {
                throw new ArgumentNullException("rgb");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            int hashLength = 20;
            HashAlgorithm hashAlgorithm = null;
            if (hash != null)
            {
                hashAlgorithm = ResolveHashAlgorithm(hash);
                hashLength = CryptoHelper.GetHashSize(hashAlgorithm) / 8;
            }
            int keyLength = (modulus.d() + 7) / 8;
            // The message may use at most keyLength - 2 * hashLength - 2 bytes. That is 86 for a
            // 128-byte key and a 20-byte hash.
            if (data.Length > keyLength - 2 * hashLength - 2)
            {
                throw new CryptographicException("Message too long.");
            }
            // Same data-block length that OaepDecode splits off after the seed.
            byte[] dataBlock = new byte[keyLength - hashLength - 1];
            byte[] labelHash = null;
            if (label == null || label.Length == 0)
            {
                if (hashLength == 20)
                {
                    labelHash = EmptySha1Hash;
                }
                else
                {
                    if (hashLength == 28)
                    {
                        labelHash = EmptySha224Hash;
                    }
                    else
                    {
                        if (hashLength == 32)
                        {
                            labelHash = EmptySha256Hash;
                        }
                        else
                        {
                            if (hashLength == 48)
                            {
                                labelHash = EmptySha384Hash;
                            }
                            else
                            {
                                if (hashLength == 64)
                                {
                                    labelHash = EmptySha512Hash;
                                }
                                else
                                {
                                    labelHash = EmptySha1Hash;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (hashAlgorithm != null)
                {
                    labelHash = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hashAlgorithm, label, 74, 64);
                }
                else
                {
                    labelHash = SHA1.Create().ComputeHash(label);
                }
            }
            // The label hash fills the first hashLength bytes of dataBlock.
            int offset = 0;
            ArrayCopier.s<Array, Array>(labelHash, 0, dataBlock, offset, labelHash.Length, 'ϳ', 1023);
            offset += hashLength;
            // For keyLength 128, hashLength 20 and a 10-byte message, paddingLength is 128 - 10 -
            // 40 - 2 = 76. The separator then lands at 20 + 76 = 96 and the message fills 97..106.
            int paddingLength = keyLength - data.Length - 2 * hashLength - 2;
            // When supplied, padding bytes overwrite the start of the zero run and are cut to
            // paddingLength. EncryptWithPadding always passes null here.
            if (paddingLength > 0 && padding != null)
            {
                if (padding.Length <= paddingLength)
                {
                    ArrayCopier.s<Array, Array>(padding, 0, dataBlock, offset, padding.Length, 'ϻ', 1015);
                }
                else
                {
                    ArrayCopier.s<Array, Array>(padding, 0, dataBlock, offset, paddingLength, 'Ǝ', 386);
                }
            }
            offset += paddingLength;
            // The separator byte that OaepDecode searches for.
            dataBlock[offset++] = 1;
            ArrayCopier.s<Array, Array>(data, 0, dataBlock, offset, data.Length, '>', 50);
            MaskGeneratorBase maskGenerator = new HashSeedDeriver();
            if (!BufferHelper.IsNullOrEmpty(maskHashName))
            {
                try
                {
                    ((HashSeedDeriver)maskGenerator).SetAlgorithmName(maskHashName);
                }
                catch (Exception)
                {
                }
            }
            // The seed is hashLength random bytes from the caller's generator.
            byte[] seed = CryptoHelper.GetRandomBytes(random, hashLength);
            byte[] dataMask = ((HashSeedDeriver)maskGenerator).DeriveBytesFromSeed(seed, dataBlock.Length);
            for (int index = 0;
                index < dataBlock.Length; index++)
            {
                dataBlock[index] ^= dataMask[index];
            }
            // The seed mask is taken from the masked data block. OaepDecode depends on this order
            // to recover the seed first.
            byte[] seedMask = ((HashSeedDeriver)maskGenerator).DeriveBytesFromSeed(dataBlock, hashLength);
            for (int index = 0;
                index < hashLength; index++)
            {
                seed[index] ^= seedMask[index];
            }
            // Byte 0 stays zero, the masked seed fills 1..hashLength, and the masked data block
            // fills the rest.
            byte[] block = new byte[keyLength];
            ArrayCopier.s<Array, Array>(seed, 0, block, 1, hashLength, '\u032E', 802);
            System.Array.Copy(dataBlock, 0, block, hashLength + 1, dataBlock.Length);
            return PublicOperation(block);
        }
        /// <summary>
        /// Builds the type-2 block 00 02, then nonzero random bytes, then 00, then the message, and
        /// runs PublicOperation on it. The random bytes come from CryptoHelper.FillRandom.
        /// </summary>
        internal byte[] Pkcs1Encode(byte[] data, RandomNumberGenerator random)
        {
            int keyLength;
            byte[] block;
            if (data == null)
            {
                throw new ArgumentNullException("rgb");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            keyLength = (modulus.d() + 7) / 8;
            // Needs at least 11 bytes of overhead, so a 128-byte key takes at most 117 message
            // bytes.
            if (data.Length > keyLength - 11)
            {
                throw new CryptographicException("Message too long.");
            }
            block = new byte[keyLength];
            // block[0] stays zero.
            block[1] = 2;
            // Fills keyLength - data.Length - 3 bytes starting at index 2. With a 117-byte message
            // and keyLength 128, that is 8 bytes at indices 2..9.
            CryptoHelper.FillRandom(block, 2, keyLength - data.Length - 3);
            // Zeros in the random run become 1 so the first zero seen by Pkcs1Decode is the
            // separator. That separator sits at keyLength - data.Length - 1, which the loop never
            // touches.
            for (int index = 2;
                index < keyLength - data.Length - 1; index++)
            {
                if (block[index] == 0)
                {
                    block[index] = 1;
                }
            }
            // The message fills the last data.Length bytes.
            ArrayCopier.s<Array, Array>(data, 0, block, keyLength - data.Length, data.Length, 'ʟ', 659);
            return PublicOperation(block);
        }
        /// <summary>
        /// Passes no label, hash or mask name, so the OAEP path uses 20-byte SHA-1 sizing.
        /// </summary>
        public byte[] Encrypt(byte[] data, bool useOaep)
        {
            return EncryptWithPadding(data, useOaep, null, null, null);
        }
        /// <summary>
        /// Each call creates a new RNGCryptoServiceProvider for the padding. OAEP gets no extra
        /// padding bytes.
        /// </summary>
        public byte[] EncryptWithPadding(byte[] data, bool useOaep, byte[] label, object hash, string maskHashName)
        {
            if (useOaep)
            {
                return OaepEncode(data, null, new RNGCryptoServiceProvider(), label, hash, maskHashName);
            }
            return Pkcs1Encode(data, new RNGCryptoServiceProvider());
        }
        /// <summary>
        /// The base-class override always uses type-2 padding.
        /// </summary>
        public override byte[] EncryptValue(byte[] data)
        {
            return Pkcs1Encode(data, new RNGCryptoServiceProvider());
        }
        /// <summary>
        /// Generates a key with GenerateKeyWithLargePrime when none is loaded, unless
        /// skipGeneration is set. Export then goes through StreamSink.ExportRsaParameters on this
        /// instance.
        /// </summary>
        public RSAParameters ExportKeyParameters(bool includePrivateParameters, bool skipGeneration)
        {
            // With skipGeneration set and no key, the export helper is called on an empty
            // instance.
            if (modulus == null && !skipGeneration)
            {
                this.GenerateKeyWithLargePrime();
            }
            // The two character arguments are passed through as written.
            RSAParameters parameters = StreamSink.ExportRsaParameters<RSA>(this, includePrivateParameters, 'ƌ', 'Ƽ');
            return parameters;
        }
        /// <summary>
        /// Exports the current key, first creating one with GenerateKey if none is loaded. Modulus
        /// comes from HE() and the other values from CryptoHelper.GetUnsignedBytes.
        /// </summary>
        public override RSAParameters ExportParameters(bool includePrivateParameters)
        {
            // This path uses GenerateKey, while ExportKeyParameters uses
            // GenerateKeyWithLargePrime.
            if (modulus == null)
            {
                GenerateKey();
            }
            RSAParameters parameters = new RSAParameters();
            parameters.Modulus = modulus.HE();
            parameters.Exponent = CryptoHelper.GetUnsignedBytes(gds.H);
            if (includePrivateParameters)
            {
                // D and the CRT parts are included only on request.
                parameters.P = CryptoHelper.GetUnsignedBytes(primeP);
                parameters.Q = CryptoHelper.GetUnsignedBytes(primeQ);
                parameters.DP = CryptoHelper.GetUnsignedBytes(exponentP);
                parameters.DQ = CryptoHelper.GetUnsignedBytes(exponentQ);
                parameters.InverseQ = CryptoHelper.GetUnsignedBytes(inverseQ);
                parameters.D = CryptoHelper.GetUnsignedBytes(gds.O);
            }
            return parameters;
        }
        /// <summary>
        /// Loads a key after validating it. It rejects a missing modulus, a missing public and
        /// private exponent, and a modulus, exponent or D that equals BigNumber.gep. It then stores
        /// the values, clears the CRT fields and refills them from P, Q, DP, DQ and InverseQ,
        /// deriving missing ones where it can.
        /// </summary>
        public override void ImportParameters(RSAParameters parameters)
        {
            BigNumber modulusValue = null;
            BigNumber exponentValue = null;
            BigNumber privateExponent = null;
            if (parameters.Modulus == null)
            {
                throw new CryptographicException("Missing RSA parameter: Modulus.");
            }
            modulusValue = new BigNumber(1, parameters.Modulus);
            // Comparison goes through MelmeTro.MIRORELDataCollection.ValuesEqual against
            // BigNumber.gep.
            if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(modulusValue, BigNumber.gep, 30, 97))
            {
                throw new CryptographicException("Invalid RSA parameter: Modulus cannot be zero.");
            }
            // Either exponent alone is accepted, which limits the key to public or private
            // operations only.
            if (parameters.Exponent == null && parameters.D == null)
            {
                throw new CryptographicException("Missing RSA parameters: Public or Private exponent must be present.");
            }
            if (parameters.Exponent != null)
            {
                exponentValue = new BigNumber(1, parameters.Exponent);
                if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(exponentValue, BigNumber.gep, 630, 521))
                {
                    throw new CryptographicException("Invalid RSA parameter: Exponent cannot be zero.");
                }
            }
            if (parameters.D != null)
            {
                privateExponent = new BigNumber(1, parameters.D);
                if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(privateExponent, BigNumber.gep, 864, 799))
                {
                    throw new CryptographicException("Invalid RSA paramete: D cannot be zero.");
                }
            }
            // Size checking happens only when enforceKeySize was set in the constructor.
            if (enforceKeySize && !CryptoHelper.IsValidKeySize(LegalKeySizesValue, modulusValue.d()))
            {
                CryptoHelper.ThrowInvalidKeySize(LegalKeySizesValue);
            }
            // KeySizeValue follows the imported modulus, so PublicOperation pads to that size
            // afterwards.
            KeySizeValue = modulusValue.d();
            modulus = modulusValue;
            gds.H = exponentValue;
            gds.O = privateExponent;
            // CRT parts from an earlier import or generation are cleared, so missing or empty
            // parts are left unset or derived below.
            primeP = null;
            primeQ = null;
            exponentP = null;
            exponentQ = null;
            inverseQ = null;
            // An empty array counts as absent.
            if (parameters.P != null && parameters.P.Length > 0)
            {
                primeP = new BigNumber(1, parameters.P);
            }
            if (parameters.Q != null && parameters.Q.Length > 0)
            {
                primeQ = new BigNumber(1, parameters.Q);
            }
            if (parameters.DP != null && parameters.DP.Length > 0)
            {
                exponentP = new BigNumber(1, parameters.DP);
            }
            else
            {
                // A missing DP is derived from gds.O and primeP. Without both, exponentP stays
                // null and PrivateOperation uses the non-CRT path.
                if (gds.O != null && primeP != null)
                {
                    exponentP = gds.O.F(primeP.d(BigNumber.geq));
                }
            }
            if (parameters.DQ != null && parameters.DQ.Length > 0)
            {
                exponentQ = new BigNumber(1, parameters.DQ);
            }
            else
            {
                if (gds.O != null && primeQ != null)
                {
                    exponentQ = gds.O.F(primeQ.d(BigNumber.geq));
                }
            }
            if (parameters.InverseQ != null && parameters.InverseQ.Length > 0)
            {
                inverseQ = new BigNumber(1, parameters.InverseQ);
            }
            else
            {
                // A missing InverseQ is derived from primeQ and primeP.
                if (primeP != null && primeQ != null)
                {
                    inverseQ = primeQ.Y(primeP);
                }
            }
        }
        /// <summary>
        /// Builds the type-1 block 00 01 FF..FF 00, then prefix, then hash, and runs
        /// PrivateOperation on it. The result is left-padded to keyLength.
        /// </summary>
        private byte[] Pkcs1Sign(byte[] hash, byte[] prefix)
        {
            if (hash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            // The last prefix byte has to equal the hash length. An empty prefix skips this check.
            if (prefix.Length > 0 && hash.Length != prefix[prefix.Length - 1])
            {
                throw new CryptographicException("Hash size invalid.");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            int keyLength = (modulus.d() + 7) / 8;
            // Needs room for the prefix, the hash and 11 bytes of framing.
            if (keyLength < prefix.Length + hash.Length + 11)
            {
                throw new CryptographicException("RSA key too short to sign message.");
            }
            byte[] block = new byte[keyLength];
            block[1] = 1;
            // Usual layout. For keyLength 128 and a 19-byte prefix with a 32-byte hash,
            // prefixStart is 77. FF fills 2..75, byte 76 stays zero, the prefix fills 77..95 and
            // the hash fills 96..127.
            if (prefix != Md5Sha1Prefix)
            {
                int prefixStart = keyLength - prefix.Length - hash.Length;
                for (int index = 2;
                    index < prefixStart - 1; index++)
                {
                    block[index] = 255;
                }
                ArrayCopier.s<Array, Array>(prefix, 0, block, prefixStart, prefix.Length, 'Ʈ', 418);
                ArrayCopier.s<Array, Array>(hash, 0, block, prefixStart + prefix.Length, hash.Length, '\u036D', 865);
            }
            else
            {
                // With Md5Sha1Prefix no prefix bytes are written. For keyLength 128 and a 36-byte
                // hash, paddingLength is 89, FF fills 2..90, byte 91 stays zero and the hash fills
                // 92..127.
                int paddingLength = keyLength - hash.Length - 3;
                for (int index = 2;
                    index < paddingLength + 2; index++)
                {
                    block[index] = 255;
                }
                ArrayCopier.s<Array, Array>(hash, 0, block, paddingLength + 3, hash.Length, '˼', 752);
            }
            // PrivateOperation may drop a leading zero byte, so PadLeft restores the full
            // keyLength width.
            byte[] signature = PrivateOperation(block);
            return PadLeft(signature, keyLength);
        }
        /// <summary>
        /// Prepends zero bytes up to length. Input that is already long enough is returned as the
        /// same array.
        /// </summary>
        private byte[] PadLeft(byte[] data, int length)
        {
            if (data.Length < length)
            {
                byte[] padded = new byte[length];
                ArrayCopier.s<Array, Array>(data, 0, padded, length - data.Length, data.Length, 'ʜ', 656);
                data = padded;
            }
            return data;
        }
        /// <summary>
        /// PSS signing requires a non-empty mask hash name. It encodes the hash into modulus.d() -
        /// 1 bits, runs PrivateOperation and pads the signature to keyLength.
        /// </summary>
        private byte[] PssSign(byte[] hash, object hashName, string maskHashName, int saltLength, RandomNumberGenerator random)
        {
            if (maskHashName == null || ValueHelper.MeasureStringLength<string>(maskHashName, 153, 140) == 0)
            {
                throw new ArgumentNullException("mgf1HashAlg");
            }
            if (hash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            // One bit fewer than the modulus keeps the encoded value's top bit clear. PssEncode
            // clears those bits with topBits.
            byte[] encoded = PssEncode(hash, hashName, maskHashName, modulus.d() - 1, saltLength, random);
            byte[] signature = PrivateOperation(encoded);
            int keyLength = (modulus.d() + 7) / 8;
            return PadLeft(signature, keyLength);
        }
        /// <summary>
        /// Builds the PSS encoding. The method hashes eight zero bytes, the message hash and a
        /// random salt. It places 0x01 and the salt at the end of a zero block, masks that block
        /// with HashSeedDeriver seeded by the digest, clears the unused top bits, and appends the
        /// digest and a trailing byte of 188.
        /// </summary>
        private byte[] PssEncode(byte[] hash, object hashName, string maskHashName, int encodedBits, int saltLength, RandomNumberGenerator random)
        {
            HashAlgorithm hashAlgorithm = ResolveHashAlgorithm(hashName);
            // For a 1024-bit modulus, encodedBits is 1023 and encodedLength is 128.
            int encodedLength = (encodedBits + 7) / 8;
            // A negative salt length means a salt as long as the hash algorithm's output.
            if (saltLength < 0)
            {
                saltLength = CryptoHelper.GetHashSize(hashAlgorithm) / 8;
            }
            // Needs room for the hash, the salt, the 0x01 byte and the trailer.
            if (encodedLength < hash.Length + saltLength + 2)
            {
                throw new CryptographicException("RSA key too short to sign message.");
            }
            byte[] salt = new byte[0];
            if (saltLength > 0)
            {
                salt = CryptoHelper.GetRandomBytes(random, saltLength);
            }
            byte[] digest = new byte[hash.Length];
            byte[] zeros = new byte[8];
            // Eight zero bytes, then the hash, then the salt are fed to hashAlgorithm in that
            // order. digest is then taken from CacheEntry3.ComputeHash, so PssVerifyEncoded has to
            // feed the same sequence.
            CacheEntry4.TransformBlocks<HashAlgorithm>(hashAlgorithm, zeros, 0, zeros.Length, digest, 0, 'Ħ', 341);
            CacheEntry4.TransformBlocks<HashAlgorithm>(hashAlgorithm, hash, 0, hash.Length, digest, 0, '˵', 646);
            MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(hashAlgorithm, salt, 0, salt.Length, 64, 50);
            digest = CacheEntry3.ComputeHash<HashAlgorithm>(hashAlgorithm, 'Ŭ', 271);
            // The masked block is sized from hash.Length, and digest fills the bytes after it.
            int maskLength = encodedLength - hash.Length - 1;
            MaskGeneratorBase maskGenerator = new HashSeedDeriver();
            try
            {
                ((HashSeedDeriver)maskGenerator).SetAlgorithmName(maskHashName);
            }
            catch (Exception)
            {
            }
            byte[] mask = ((HashSeedDeriver)maskGenerator).DeriveBytesFromSeed(digest, maskLength);
            byte[] dataBlock = new byte[maskLength];
            // The 0x01 marker sits just before the salt. With maskLength 95 and a 32-byte salt,
            // the marker is at 62 and the salt fills 63..94.
            dataBlock[maskLength - saltLength - 1] = 1;
            ArrayCopier.s<Array, Array>(salt, 0, dataBlock, maskLength - saltLength, saltLength, 'Û', 215);
            for (int index = 0;
                index < maskLength; index++)
            {
                dataBlock[index] ^= mask[index];
            }
            // topBits is (modulus.d() - 1) & 7. For a 1024-bit modulus it is 7, so the mask 255 >>
            // 1 clears only the top bit of byte 0.
            int topBits = modulus.d() - 1 & 7;
            if (topBits > 0)
            {
                dataBlock[0] &= (byte)(255 >> 8 - topBits);
            }
            // The result is maskLength bytes, then the digest, then the trailer byte. With
            // maskLength 95 and a 32-byte digest that makes 128 bytes.
            byte[] encoded = new byte[maskLength + digest.Length + 1];
            ArrayCopier.s<Array, Array>(dataBlock, 0, encoded, 0, maskLength, 'ɮ', 610);
            System.Array.Copy(digest, 0, encoded, maskLength, digest.Length);
            // PssVerifyEncoded rejects any encoding whose last byte is not 188.
            encoded[encoded.Length - 1] = 188;
            return encoded;
        }
        /// <summary>
        /// Hashes data with the resolved algorithm through ReplaySocket.ComputeKeyedHash and signs
        /// it with the matching prefix.
        /// </summary>
        public byte[] SignDigest(byte[] data, object hash)
        {
            HashAlgorithm hashAlgorithm = ResolveHashAlgorithm(hash);
            return Pkcs1Sign(ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hashAlgorithm, data, 528, 538), GetDigestPrefix(hashAlgorithm));
        }
        /// <summary>
        /// Type-1 signature over data[offset..offset+count). The empty mask name and zero salt
        /// length are not used on this path.
        /// </summary>
        public byte[] SignBlock(byte[] data, int offset, int count, object hash)
        {
            return SignTransform(data, offset, count, hash, false, "", 0);
        }
        /// <summary>
        /// A salt length of -1 makes PSS use the hash output size.
        /// </summary>
        public byte[] SignWithOptions(byte[] data, int offset, int count, object hash, bool usePss, string maskHashName)
        {
            return SignTransform(data, offset, count, hash, usePss, maskHashName, -1);
        }
        /// <summary>
        /// Hashes the given range once. It then uses PSS, passing the original hash argument so
        /// PssEncode can resolve it again, or the type-1 path with the prefix for the resolved
        /// type.
        /// </summary>
        public byte[] SignTransform(byte[] data, int offset, int count, object hash, bool usePss, string maskHashName, int saltLength)
        {
            HashAlgorithm hashAlgorithm = ResolveHashAlgorithm(hash);
            if (usePss)
            {
                return PssSign(MelmeTro.AppOps.GetAPIRequestLogs.ComputeHashBytes<HashAlgorithm>(hashAlgorithm, data, offset, count, 851, 841), hash, maskHashName, saltLength, new RNGCryptoServiceProvider());
            }
            return Pkcs1Sign(MelmeTro.AppOps.GetAPIRequestLogs.ComputeHashBytes<HashAlgorithm>(hashAlgorithm, data, offset, count, 831, 805), GetDigestPrefix(hashAlgorithm));
        }
        /// <summary>
        /// Hashes the stream through WhoisQuery.ComputeDigest and signs with the matching prefix.
        /// </summary>
        public byte[] SignStream(Stream input, object hash)
        {
            HashAlgorithm hashAlgorithm = ResolveHashAlgorithm(hash);
            try
            {
                return Pkcs1Sign(WhoisQuery.ComputeDigest<HashAlgorithm, Stream>(hashAlgorithm, input, 'Ÿ', 329), GetDigestPrefix(hashAlgorithm));
            }
            catch (IOException)
            {
                // Read failures become CryptographicException. Other exception types pass through
                // unchanged.
                throw new CryptographicException("Cannot read from input stream.");
            }
        }
        /// <summary>
        /// The caller supplies the finished hash, and the prefix is chosen by name.
        /// </summary>
        public byte[] SignHashByName(byte[] hash, string hashName)
        {
            return Pkcs1Sign(hash, GetDigestPrefix(hashName));
        }
        /// <summary>
        /// For PSS the name goes to ResolveHashAlgorithm for salt sizing and for hashing the
        /// encoding.
        /// </summary>
        public byte[] SignWithPaddingMode(byte[] hash, string hashName, bool usePss, string maskHashName, int saltLength)
        {
            if (usePss)
            {
                return PssSign(hash, (object)hashName, maskHashName, saltLength, new RNGCryptoServiceProvider());
            }
            return Pkcs1Sign(hash, GetDigestPrefix(hashName));
        }
        /// <summary>
        /// The type-1 branch signs the bare hash with no prefix.
        /// </summary>
        public byte[] SignWithDefaultPadding(byte[] hash, bool usePss, string maskHashName, int saltLength)
        {
            if (usePss)
            {
                return PssSign(hash, (object)EmptyPrefix, maskHashName, saltLength, new RNGCryptoServiceProvider());
            }
            return Pkcs1Sign(hash, EmptyPrefix);
        }
        /// <summary>
        /// Type-1 signature of a bare hash with no prefix.
        /// </summary>
        public byte[] SignPkcs1(byte[] hash)
        {
            return SignWithDefaultPadding(hash, false, "", -1);
        }
        /// <summary>
        /// Checks the argument and key preconditions and requires the signature to be exactly
        /// keyLength bytes. It then runs PublicOperation and hands the left-padded result to
        /// PssVerifyEncoded.
        /// </summary>
        private bool PssVerify(byte[] hash, object hashName, string maskHashName, byte[] signature, int saltLength)
        {
            if (hash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (signature == null)
            {
                throw new ArgumentNullException("rgbSignature");
            }
            if (maskHashName == null || ValueHelper.MeasureStringLength<string>(maskHashName, 191, 170) == 0)
            {
                throw new ArgumentNullException("mgf1HashAlg");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            int keyLength = (modulus.d() + 7) / 8;
            // Signatures of the wrong length throw instead of returning false.
            if (signature.Length != keyLength)
            {
                throw new CryptographicException("Invalid signature.");
            }
            byte[] decrypted = PublicOperation(signature);
            // Uses the same bit count, modulus.d() - 1, that PssSign passed to PssEncode.
            return this.PssVerifyEncoded(hash, PadLeft(decrypted, keyLength), hashName, maskHashName, modulus.d() - 1, saltLength);
        }
        /// <summary>
        /// Reverses PssEncode. It checks the sizes, the 188 trailer and the cleared top bits,
        /// unmasks the block with the embedded digest, finds the 0x01 marker and reads the salt. It
        /// then recomputes the digest over zeros, hash and salt, and returns true only when every
        /// byte matches.
        /// </summary>
        private bool PssVerifyEncoded(byte[] hash, byte[] encoded, object hashName, string maskHashName, int encodedBits, int saltLength)
        {
            HashAlgorithm hashAlgorithm = ResolveHashAlgorithm(hashName);
            int hashLength = hash.Length;
            int encodedLength = (encodedBits + 7) / 8;
            if (saltLength < 0)
            {
                saltLength = CryptoHelper.GetHashSize(hashAlgorithm) / 8;
            }
            // A key too short for the requested salt returns false here rather than throwing.
            if (encodedLength < hash.Length + saltLength + 2)
            {
                return false;
            }
            // The trailer written by PssEncode.
            if (encoded[encoded.Length - 1] != 188)
            {
                return false;
            }
            // For a 1024-bit modulus topBits is 7, so 255 << 7 tests only the top bit of
            // encoded[0]. When topBits is 0 the whole first byte must be zero.
            int topBits = modulus.d() - 1 & 7;
            if ((encoded[0] & 255 << topBits) != 0)
            {
                return false;
            }
            // Splits the encoding into the masked block and the digest that follows it, mirroring
            // PssEncode's layout.
            int maskLength = encodedLength - hashLength - 1;
            byte[] maskedBlock = new byte[maskLength];
            byte[] expectedDigest = new byte[hashLength];
            ArrayCopier.s<Array, Array>(encoded, 0, maskedBlock, 0, maskedBlock.Length, 'Ě', 278);
            ArrayCopier.s<Array, Array>(encoded, maskedBlock.Length, expectedDigest, 0, hashLength, 'j', 102);
            MaskGeneratorBase maskGenerator = new HashSeedDeriver();
            try
            {
                ((HashSeedDeriver)maskGenerator).SetAlgorithmName(maskHashName);
            }
            catch (Exception)
            {
            }
            byte[] mask = ((HashSeedDeriver)maskGenerator).DeriveBytesFromSeed(expectedDigest, maskLength);
            byte[] dataBlock = new byte[maskLength];
            for (int index = 0;
                index < maskLength; index++)
            {
                dataBlock[index] = (byte)(maskedBlock[index] ^ mask[index]);
            }
            // Clears the same top bits PssEncode cleared before masking.
            if (topBits > 0)
            {
                dataBlock[0] &= (byte)(255 >> 8 - topBits);
            }
            // Skips the leading zeros, stopping at the last index so the read never goes out of
            // range.
            int position = 0;
            while (dataBlock[position] == 0 && position < maskLength - 1)
            {
                position++;
            }
            // The first nonzero byte must be 1.
            if (dataBlock[position++] != 1)
            {
                return false;
            }
            // With a positive salt length, the bytes after the marker must equal the salt length
            // exactly. For saltLength 0 this check is skipped.
            if (saltLength > 0 && maskLength - position != saltLength)
            {
                return false;
            }
            // The salt is the last saltLength bytes of the unmasked block.
            byte[] salt = new byte[saltLength];
            ArrayCopier.s<Array, Array>(dataBlock, maskLength - saltLength, salt, 0, saltLength, '\u001B', 23);
            byte[] zeros = new byte[8];
            byte[] digest = new byte[hashLength];
            // The hash algorithm is initialized before the zeros, the hash and the salt are fed in
            // the same order PssEncode used.
            HashDigestField.InitializeHash<HashAlgorithm>(hashAlgorithm, 337, 'Č');
            CacheEntry4.TransformBlocks<HashAlgorithm>(hashAlgorithm, zeros, 0, zeros.Length, digest, 0, 'ʀ', 755);
            CacheEntry4.TransformBlocks<HashAlgorithm>(hashAlgorithm, hash, 0, hash.Length, digest, 0, 'ʶ', 709);
            MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(hashAlgorithm, salt, 0, salt.Length, 525, 639);
            digest = CacheEntry3.ComputeHash<HashAlgorithm>(hashAlgorithm, 'ɱ', 530);
            // Compares the recomputed digest byte by byte and returns false at the first
            // difference.
            for (position = 0;
                position < expectedDigest.Length; position++)
            {
                if (expectedDigest[position] != digest[position])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Runs PublicOperation on the signature and checks the type-1 layout that Pkcs1Sign
        /// builds. The layout is 00 01, then FF bytes, then 00, then the prefix and hash.
        /// checkPrefix, or Md5Sha1Prefix, makes the zero byte and prefix be stepped over without
        /// comparison.
        /// </summary>
        private bool Pkcs1Verify(byte[] hash, byte[] prefix, byte[] signature, bool checkPrefix)
        {
            if (hash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (signature == null)
            {
                throw new ArgumentNullException("rgbSignature");
            }
            // A hash whose length disagrees with the prefix's last byte throws rather than
            // returning false.
            if (hash.Length != prefix[prefix.Length - 1])
            {
                throw new CryptographicException("Invalid hash size.");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            int keyLength = (modulus.d() + 7) / 8;
            // Needs the same minimum length that Pkcs1Sign enforces.
            if (keyLength < prefix.Length + hash.Length + 11)
            {
                throw new CryptographicException("RSA key too short to decrypt message.");
            }
            byte[] block = PublicOperation(signature);
            block = PadLeft(block, keyLength);
            // PadLeft restores any leading zero byte, so block[0] can be tested directly.
            if (!(block[0] == 0 && block[1] == 1))
            {
                return false;
            }
            // For keyLength 128 and a 19-byte prefix with a 32-byte hash, position is 76. Bytes
            // 2..75 must be FF, byte 76 must be zero, and the prefix is compared at 77..95.
            int position = keyLength - prefix.Length - hash.Length - 1;
            for (int index = 2;
                index < position; index++)
            {
                if (block[index] != 255)
                {
                    return false;
                }
            }
            // Only this branch checks the zero separator and the prefix bytes.
            if (checkPrefix && prefix != Md5Sha1Prefix)
            {
                if (block[position++] != 0)
                {
                    return false;
                }
                for (int index = 0;
                    index < prefix.Length; index++)
                {
                    if (prefix[index] != block[position + index])
                    {
                        return false;
                    }
                }
            }
            else
            {
                // Steps over the separator byte without checking it. The line after also steps
                // over the prefix span.
                position++;
            }
            // Moves to where the hash starts, which is 96 in the 128-byte example.
            position += prefix.Length;
            for (int index = 0;
                index < hash.Length; index++)
            {
                if (block[position] != hash[index])
                {
                    return false;
                }
                position++;
            }
            return true;
        }
        /// <summary>
        /// Hashes the data and verifies a type-1 signature with prefix checking.
        /// </summary>
        public bool VerifyHash(byte[] data, object hash, byte[] signature)
        {
            return VerifyCore(data, hash, signature, false, null, 0, true);
        }
        /// <summary>
        /// With PSS, a salt length of -1 means the hash output size.
        /// </summary>
        public bool VerifyWithPadding(byte[] data, object hash, byte[] signature, bool usePss, string maskHashName)
        {
            return VerifyCore(data, hash, signature, usePss, maskHashName, -1, true);
        }
        /// <summary>
        /// Like VerifyWithPadding, but with an explicit salt length.
        /// </summary>
        public bool VerifyWithSaltLength(byte[] data, object hash, byte[] signature, bool usePss, string maskHashName, int saltLength)
        {
            return VerifyCore(data, hash, signature, usePss, maskHashName, saltLength, true);
        }
        /// <summary>
        /// Hashes data with the resolved algorithm and passes the result to PssVerify or
        /// Pkcs1Verify. For PSS, the original hash argument is passed on so it can be resolved
        /// again.
        /// </summary>
        public bool VerifyCore(byte[] data, object hash, byte[] signature, bool usePss, string maskHashName, int saltLength, bool checkPrefix)
        {
            HashAlgorithm hashAlgorithm = ResolveHashAlgorithm(hash);
            if (usePss)
            {
                return this.PssVerify(ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hashAlgorithm, data, 1017, 1011), hash, maskHashName, signature, saltLength);
            }
            return this.Pkcs1Verify(ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hashAlgorithm, data, 603, 593), GetDigestPrefix(hashAlgorithm), signature, checkPrefix);
        }
        /// <summary>
        /// Passes hashName again as the mask hash name. That only matters on the PSS path, and here
        /// usePss is false.
        /// </summary>
        public bool VerifyHashByName(byte[] hash, string hashName, byte[] signature)
        {
            return this.VerifyNamedHash(hash, hashName, signature, false, hashName, 0);
        }
        /// <summary>
        /// Always checks the prefix on the type-1 path.
        /// </summary>
        public bool VerifyNamedHash(byte[] hash, string hashName, byte[] signature, bool usePss, string maskHashName, int saltLength)
        {
            return this.VerifyNamedCore(hash, hashName, signature, usePss, maskHashName, saltLength, true);
        }
        /// <summary>
        /// Verifies a hash the caller computed. The PSS path resolves hashName itself, and the
        /// type-1 path looks up the prefix by name.
        /// </summary>
        public bool VerifyNamedCore(byte[] hash, string hashName, byte[] signature, bool usePss, string maskHashName, int saltLength, bool checkPrefix)
        {
            if (usePss)
            {
                return this.PssVerify(hash, (object)hashName, maskHashName, signature, saltLength);
            }
            return this.Pkcs1Verify(hash, GetDigestPrefix(hashName), signature, checkPrefix);
        }
        /// <summary>
        /// Clears all key material; KeySizeValue keeps its value. Afterwards operations throw "RSA
        /// parameters not set", except the export methods, which generate a new key.
        /// </summary>
        public void Reset()
        {
            modulus = null;
            gds.H = null as BigNumber;
            gds.O = null as BigNumber;
            primeP = null;
            primeQ = null;
            inverseQ = null;
            exponentP = null;
            exponentQ = null;
        }
        /// <summary>
        /// Generates a key with primeP from CryptoHelper.GeneratePrime within a range. It draws
        /// primeQ repeatedly until modulus.d() equals KeySizeValue, then derives gds.O, the CRT
        /// exponents and inverseQ.
        /// </summary>
        private void GenerateKeyWithLargePrime()
        {
            gds.H = new BigNumber("65537");
            SecureRandom2 random = new SecureRandom2();
            BigNumber two = BigNumber.l(2L);
            BigNumber factor = BigNumber.l(182L);
            // The range bounds are built from KeySizeValue / 2 through the BigNumber calls below.
            BigNumber lowerBound = factor.P(KeySizeValue / 2 - 8);
            BigNumber upperBound = two.T(KeySizeValue / 2).d(BigNumber.geq);
            primeP = CryptoHelper.GeneratePrime(lowerBound, upperBound, BigNumber.gep, BigNumber.geq, random);
            // Only primeQ is redrawn on each pass. The swap can move the earlier primeQ into
            // primeP, so primeP may change between passes too.
            do
            {
                primeQ = new BigNumber(KeySizeValue / 2, 100, random);
                // After the swap, primeP.hV(primeQ) is not negative.
                if (primeP.hV(primeQ) < 0)
                {
                    BigNumber swap = primeP;
                    primeP = primeQ;
                    primeQ = swap;
                }
                modulus = primeP.g(primeQ);
            }
            while (modulus.d() != KeySizeValue);
            // pMinusOne and qMinusOne feed phi and the two CRT exponents, all derived from gds.H.
            BigNumber pMinusOne = primeP.d(BigNumber.geq);
            BigNumber qMinusOne = primeQ.d(BigNumber.geq);
            BigNumber phi = pMinusOne.g(qMinusOne);
            gds.O = gds.H.Y(phi);
            exponentP = gds.H.Y(pMinusOne);
            exponentQ = gds.H.Y(qMinusOne);
            inverseQ = primeQ.Y(primeP);
        }
        /// <summary>
        /// Draws both primes at KeySizeValue / 2 until the modulus size is right and gds.O rounds
        /// to KeySizeValue / 8 bytes. It then keeps the derived CRT values.
        /// </summary>
        private void GenerateKey()
        {
            gds.H = new BigNumber("65537");
            SecureRandom2 random = new SecureRandom2();
            // Loops until both size conditions hold. Each pass replaces every field written
            // before.
            while (true)
            {
                primeP = new BigNumber(KeySizeValue / 2, 100, random);
                primeQ = new BigNumber(KeySizeValue / 2, 100, random);
                if (primeP.hV(primeQ) < 0)
                {
                    BigNumber swap = primeP;
                    primeP = primeQ;
                    primeQ = swap;
                }
                modulus = primeP.g(primeQ);
                // Only a modulus whose modulus.d() equals KeySizeValue is accepted.
                if (modulus.d() == KeySizeValue)
                {
                    BigNumber pMinusOne = primeP.d(BigNumber.geq);
                    BigNumber qMinusOne = primeQ.d(BigNumber.geq);
                    BigNumber phi = pMinusOne.g(qMinusOne);
                    gds.O = gds.H.Y(phi);
                    exponentP = gds.H.Y(pMinusOne);
                    exponentQ = gds.H.Y(qMinusOne);
                    inverseQ = primeQ.Y(primeP);
                    // gds.O also has to fill the full byte width. For KeySizeValue 1024,
                    // (gds.O.d() + 7) / 8 must be 128, so gds.O.d() must lie between 1017 and
                    // 1024.
                    if ((gds.O.d() + 7) / 8 == KeySizeValue / 8)
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Fixed name reported for key exchange.
        /// </summary>
        public override string KeyExchangeAlgorithm
        {
            get
            {
                return "RSA-PKCS1-KeyEx";
            }
        }
        /// <summary>
        /// Fixed identifier string reported as the signature algorithm.
        /// </summary>
        public override string SignatureAlgorithm
        {
            get
            {
                return "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
            }
        }
        /// <summary>
        /// Calls Dispose(false).
        /// </summary>
        ~PaddedRsaAlgorithm()
        {
            Dispose(false);
        }
        /// <summary>
        /// The override has an empty body, so disposing does not clear the key fields; Reset does
        /// that.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }
        /// <summary>
        /// Fills the fixed label hashes, prefixes and message before first use. Pkcs1Sign and
        /// Pkcs1Verify rely on each prefix's last byte matching its hash length.
        /// </summary>
        static PaddedRsaAlgorithm()
        {
            EmptySha1Hash = new byte[]
            {
                218
                , 57
                , 163
                , 238
                , 94
                , 107
                , 75
                , 13
                , 50
                , 85
                , 191
                , 239
                , 149
                , 96
                , 24
                , 144
                , 175
                , 216
                , 7
                , 9
            }
            ;
            EmptySha224Hash = new byte[]
            {
                209
                , 74
                , 2
                , 140
                , 42
                , 58
                , 43
                , 201
                , 71
                , 97
                , 2
                , 187
                , 40
                , 130
                , 52
                , 196
                , 21
                , 162
                , 176
                , 31
                , 130
                , 142
                , 166
                , 42
                , 197
                , 179
                , 228
                , 47
            }
            ;
            EmptySha256Hash = new byte[]
            {
                227
                , 176
                , 196
                , 66
                , 152
                , 252
                , 28
                , 20
                , 154
                , 251
                , 244
                , 200
                , 153
                , 111
                , 185
                , 36
                , 39
                , 174
                , 65
                , 228
                , 100
                , 155
                , 147
                , 76
                , 164
                , 149
                , 153
                , 27
                , 120
                , 82
                , 184
                , 85
            }
            ;
            EmptySha384Hash = new byte[]
            {
                56
                , 176
                , 96
                , 167
                , 81
                , 172
                , 150
                , 56
                , 76
                , 217
                , 50
                , 126
                , 177
                , 177
                , 227
                , 106
                , 33
                , 253
                , 183
                , 17
                , 20
                , 190
                , 7
                , 67
                , 76
                , 12
                , 199
                , 191
                , 99
                , 246
                , 225
                , 218
                , 39
                , 78
                , 222
                , 191
                , 231
                , 111
                , 101
                , 251
                , 213
                , 26
                , 210
                , 241
                , 72
                , 152
                , 185
                , 91
            }
            ;
            EmptySha512Hash = new byte[]
            {
                207
                , 131
                , 225
                , 53
                , 126
                , 239
                , 184
                , 189
                , 241
                , 84
                , 40
                , 80
                , 214
                , 109
                , 128
                , 7
                , 214
                , 32
                , 228
                , 5
                , 11
                , 87
                , 21
                , 220
                , 131
                , 244
                , 169
                , 33
                , 211
                , 108
                , 233
                , 206
                , 71
                , 208
                , 209
                , 60
                , 93
                , 133
                , 242
                , 176
                , 255
                , 131
                , 24
                , 210
                , 135
                , 126
                , 236
                , 47
                , 99
                , 185
                , 49
                , 189
                , 71
                , 65
                , 122
                , 129
                , 165
                , 56
                , 50
                , 122
                , 249
                , 39
                , 218
                , 62
            }
            ;
            Md2Prefix = new byte[]
            {
                48
                , 32
                , 48
                , 12
                , 6
                , 8
                , 42
                , 134
                , 72
                , 134
                , 247
                , 13
                , 2
                , 2
                , 5
                , 0
                , 4
                , 16
            }
            ;
            Md5Prefix = new byte[]
            {
                48
                , 32
                , 48
                , 12
                , 6
                , 8
                , 42
                , 134
                , 72
                , 134
                , 247
                , 13
                , 2
                , 5
                , 5
                , 0
                , 4
                , 16
            }
            ;
            Sha1Prefix = new byte[]
            {
                48
                , 33
                , 48
                , 9
                , 6
                , 5
                , 43
                , 14
                , 3
                , 2
                , 26
                , 5
                , 0
                , 4
                , 20
            }
            ;
            Sha256Prefix = new byte[]
            {
                48
                , 49
                , 48
                , 13
                , 6
                , 9
                , 96
                , 134
                , 72
                , 1
                , 101
                , 3
                , 4
                , 2
                , 1
                , 5
                , 0
                , 4
                , 32
            }
            ;
            Sha384Prefix = new byte[]
            {
                48
                , 65
                , 48
                , 13
                , 6
                , 9
                , 96
                , 134
                , 72
                , 1
                , 101
                , 3
                , 4
                , 2
                , 2
                , 5
                , 0
                , 4
                , 48
            }
            ;
            Sha512Prefix = new byte[]
            {
                48
                , 81
                , 48
                , 13
                , 6
                , 9
                , 96
                , 134
                , 72
                , 1
                , 101
                , 3
                , 4
                , 2
                , 3
                , 5
                , 0
                , 4
                , 64
            }
            ;
            Sha224Prefix = new byte[]
            {
                48
                , 45
                , 48
                , 13
                , 6
                , 9
                , 96
                , 134
                , 72
                , 1
                , 101
                , 3
                , 4
                , 2
                , 4
                , 5
                , 0
                , 4
                , 28
            }
            ;
            Ripemd160Prefix = new byte[]
            {
                48
                , 33
                , 48
                , 9
                , 6
                , 5
                , 43
                , 36
                , 3
                , 2
                , 1
                , 5
                , 0
                , 4
                , 20
            }
            ;
            Md5Sha1Prefix = new byte[1]
            {
                36
            }
            ;
            EmptyPrefix = new byte[0];
            InvalidCipherTextMessage = "Invalid cipher text. The data may not have been encrypted with the public key corresponding to the specified private key data.";
        }
    }
}
