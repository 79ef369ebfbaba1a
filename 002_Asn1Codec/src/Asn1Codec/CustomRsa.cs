/*
 * Implements RSA on top of the BigNumber type. It covers encryption and decryption with PKCS #1
 * v1.5 or OAEP padding, signing and verification with PKCS #1 v1.5 or PSS encoding, key import and
 * export, and key generation. Every public path builds or checks a block sized to the modulus and
 * hands it to ApplyPublicKey (encrypt, verify) or ApplyPrivateKey (decrypt, sign). Those two read
 * the key fields and keyParts that the whole instance shares. ImportParameters fills those fields,
 * or one of the two generators does when ExportParameters or ExportKeyMaterial runs with no
 * modulus set; ClearKeyMaterial empties them again. ResolveHash turns hash objects or names into
 * HashAlgorithm instances, and the two GetDigestInfoPrefix methods turn them into signature
 * prefixes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
namespace Asn1Codec
{
    sealed internal class CustomRsa : RSA
    {
        /// <summary>
        /// Message thrown by DecryptPkcs1 when any padding check fails; all of those checks feed
        /// one flag, so every cause ends in this same message.
        /// </summary>
        private const string InvalidCipherTextMessage = "Invalid cipher text. The data may not have been encrypted with the public key corresponding to the specified private key data.";
        /// <summary>
        /// Fixed label-hash values for OAEP, one for each hash length of 20, 28, 32, 48 and 64
        /// bytes. When the caller gives no label, both OAEP methods pick one of these by hashLength
        /// and fall back to emptySha1Hash for any other length.
        /// </summary>
        private static byte[] emptySha1Hash;
        private static byte[] emptySha224Hash;
        private static byte[] emptySha256Hash;
        private static byte[] emptySha384Hash;
        private static byte[] emptySha512Hash;
        /// <summary>
        /// Per-hash prefixes that PKCS #1 v1.5 signature blocks place before the hash value.
        /// SignPkcs1 and VerifyPkcs1 read the last byte of each prefix as the required hash length,
        /// so each prefix and its hash must stay in step.
        /// </summary>
        private static byte[] md2Prefix;
        private static byte[] md5Prefix;
        private static byte[] sha1Prefix;
        private static byte[] sha256Prefix;
        private static byte[] sha384Prefix;
        private static byte[] sha512Prefix;
        private static byte[] sha224Prefix;
        private static byte[] ripemd160Prefix;
        /// <summary>
        /// md5Sha1Prefix is one byte long and is compared by reference in SignPkcs1 and
        /// VerifyPkcs1, where it selects a layout that writes no prefix; its single byte serves
        /// only as the required hash length.
        /// </summary>
        private static byte[] md5Sha1Prefix;
        /// <summary>
        /// Empty prefix used by SignHashPss; because prefix.Length is 0, the hash-length check in
        /// SignPkcs1 is skipped.
        /// </summary>
        private static byte[] noPrefix;
        /// <summary>
        /// Key values for the modulus, the private exponent, the second factor and the two values
        /// exported as DP and DQ. They stay null until ImportParameters or a generator sets them,
        /// and ApplyPrivateKey chooses its path by which of them are present.
        /// </summary>
        private BigNumber modulus;
        private BigNumber privateExponent;
        private BigNumber primeQ;
        private BigNumber exponentP;
        private BigNumber exponentQ;
        /// <summary>
        /// When true, ImportParameters checks the modulus size against LegalKeySizesValue.
        /// </summary>
        private bool enforceKeySizes;
        /// <summary>
        /// Holds the remaining key values: ExportParameters writes primaryRule as Exponent,
        /// secondaryRule as P and fallbackRule as InverseQ.
        /// </summary>
        private IncludeCTag.IncludeArgs keyParts;
        /// <summary>
        /// Picks the signature prefix by the runtime type of the hash object. The checks run in a
        /// fixed order, and CombinedHashAlgorithm maps to md5Sha1Prefix. Any other type throws
        /// CryptographicException, so every PKCS #1 v1.5 signing or verification call with such a
        /// hash fails here.
        /// </summary>
        private static byte[] GetDigestInfoPrefix(HashAlgorithm hash)
        {
            if (hash is Md5Hash)
            {
                return md5Prefix;
            }
            if (hash is Md2Hash)
            {
                return md2Prefix;
            }
            if (hash is Sha1Hash)
            {
                return sha1Prefix;
            }
            if (hash is Sha224Hash)
            {
                return sha224Prefix;
            }
            if (hash is Sha256Hash)
            {
                return sha256Prefix;
            }
            if (hash is Sha384Hash)
            {
                return sha384Prefix;
            }
            if (hash is Sha512Hash)
            {
                return sha512Prefix;
            }
            if (hash is CombinedHashAlgorithm)
            {
                return md5Sha1Prefix;
            }
            if (hash is Ripemd160Hash)
            {
                return ripemd160Prefix;
            }
            throw new CryptographicException("Unsupported hash.");
        }
        /// <summary>
        /// Name-based counterpart of GetDigestInfoPrefix, used by SignHashByName,
        /// SignHashWithOptions and VerifyDataCore. A null name selects the SHA1 prefix. Any other
        /// name first goes through NormalizeName and is then compared with each supported name;
        /// both RIPEMD spellings are accepted.
        /// </summary>
        private static byte[] GetDigestInfoPrefixByName(string hashName)
        {
            if (hashName != null)
            {
                hashName = MelmeTro.unauth_rst.NormalizeName(hashName, 808, 894);
            }
            if (hashName == null || MelmeTro.unauth_rst.StringsEqual(hashName, "SHA1", 569, 580))
            {
                return sha1Prefix;
            }
            if (MelmeTro.unauth_rst.StringsEqual(hashName, "MD5", 355, 286))
            {
                return md5Prefix;
            }
            if (MelmeTro.unauth_rst.StringsEqual(hashName, "MD2", 264, 373))
            {
                return md2Prefix;
            }
            if (MelmeTro.unauth_rst.StringsEqual(hashName, "SHA256", 222, 163))
            {
                return sha256Prefix;
            }
            if (MelmeTro.unauth_rst.StringsEqual(hashName, "SHA384", 768, 893))
            {
                return sha384Prefix;
            }
            if (MelmeTro.unauth_rst.StringsEqual(hashName, "SHA512", 364, 273))
            {
                return sha512Prefix;
            }
            if (MelmeTro.unauth_rst.StringsEqual(hashName, "SHA224", 871, 794))
            {
                return sha224Prefix;
            }
            if (MelmeTro.unauth_rst.StringsEqual(hashName, "RIPEMD160", 340, 297) || MelmeTro.unauth_rst.StringsEqual(hashName, "RIPEMD-160", 317, 320))
            {
                return ripemd160Prefix;
            }
            // MD5SHA1 is the only name tested with string.Equals rather than StringsEqual; a name
            // that matches nothing throws.
            if (hashName.Equals("MD5SHA1"))
            {
                return md5Sha1Prefix;
            }
            throw new CryptographicException("Unsupported hash.");
        }
        /// <summary>
        /// Accepts either a hash name, which goes to CryptoHelper3.CreateHashAlgorithm, or a
        /// HashAlgorithm instance, which is returned as the same object. Null throws
        /// ArgumentNullException and any other type throws ArgumentException.
        /// </summary>
        private static HashAlgorithm ResolveHash(object halg)
        {
            if (halg == null)
            {
                throw new ArgumentNullException("halg");
            }
            else
            {
                object hash;
                if (halg is string)
                {
                    hash = CryptoHelper3.CreateHashAlgorithm((string)halg);
                }
                else
                {
                    if (halg is HashAlgorithm)
                    {
                        hash = (HashAlgorithm)halg;
                    }
                    else
                    {
                        throw new ArgumentException("RSA requires a hash.");
                    }
                }
                return hash as HashAlgorithm;
            }
        }
        /// <summary>
        /// Default instance, with no key-size check on import.
        /// </summary>
        public CustomRsa() : this(false)
        {
        }
        /// <summary>
        /// Starts with no key material. Unless ImportParameters runs first, the first
        /// ExportParameters or ExportKeyMaterial call generates a key of KeySizeValue bits.
        /// </summary>
        public CustomRsa(bool enforceKeySizes)
        {
            keyParts = new IncludeCTag.IncludeArgs();
            modulus = null;
            keyParts.primaryRule = null;
            privateExponent = null;
            keyParts.secondaryRule = null;
            primeQ = null;
            keyParts.fallbackRule = null;
            exponentP = null;
            exponentQ = null;
            this.enforceKeySizes = enforceKeySizes;
            // Accepted sizes run from 384 to 4096 in steps of 8. The generators use 1024 until an
            // import replaces it.
            LegalKeySizesValue = new KeySizes[] { new KeySizes(384, 4096, 8) };
            KeySizeValue = 1024;
        }
        /// <summary>
        /// Public-key step shared by both encryption paths and both verification paths. It needs
        /// the modulus and keyParts.primaryRule, so a key imported with only D cannot encrypt or
        /// verify.
        /// </summary>
        private byte[] ApplyPublicKey(byte[] data)
        {
            if (modulus == null || keyParts.primaryRule == null)
            {
                throw new CryptographicException("RSA parameters not set (public key data missing).");
            }
            BigNumber value = new BigNumber(1, data);
            byte[] result = CryptoHelper3.ToUnsignedByteArray(value.v(keyParts.primaryRule, modulus));
            // Brings the result up to KeySizeValue / 8 bytes with leading zeros, so callers get a
            // fixed-length block; for example, a 127-byte value under a 1024-bit size gets one
            // zero byte in front.
            if (result.Length < KeySizeValue / 8)
            {
                byte[] padded = new byte[KeySizeValue / 8];
                ArrayCopyHelper.F(result, 0, padded, padded.Length - result.Length, result.Length);
                result = padded;
            }
            return result;
        }
        /// <summary>
        /// Private-key step used by decryption and signing. It needs either the modulus with D, or
        /// P, Q and InverseQ (held in keyParts.secondaryRule, primeQ and keyParts.fallbackRule);
        /// with neither set it throws.
        /// </summary>
        private byte[] ApplyPrivateKey(byte[] data)
        {
            if (!(privateExponent != null && modulus != null || keyParts.secondaryRule != null && primeQ != null && keyParts.fallbackRule != null))
            {
                throw new CryptographicException("RSA parameters not set (private key data missing).");
            }
            BigNumber value = new BigNumber(1, data);
            BigNumber unblind = null;
            // Blinding runs only when the modulus and public exponent are known. Random bytes of
            // the modulus's byte length are drawn until the gy test against BigNumber.cnk passes,
            // then combined with the public exponent into the input. Their z result is kept in
            // unblind so the blinding can be taken off afterwards.
            if (modulus != null && keyParts.primaryRule != null)
            {
                RandomNumberGenerator rng = new RNGCryptoServiceProvider();
                int modulusLength = (modulus.U() + 7) / 8;
                BigNumber blinding;
                do
                {
                    blinding = new BigNumber(1, CryptoHelper3.GetRandomBytes(rng, modulusLength)).e(modulus);
                }
                while (blinding.gy(BigNumber.cnk) <= 0);
                unblind = blinding.z(modulus);
                value = value.h(blinding.v(keyParts.primaryRule, modulus)).e(modulus);
            }
            byte[] result = null;
            // CRT path, taken when DP, DQ, P, Q and InverseQ are all present. It works on the two
            // factor-sized parts and joins them with InverseQ, rather than using D with the full
            // modulus.
            if (exponentP != null && exponentQ != null && keyParts.secondaryRule != null && primeQ != null && keyParts.fallbackRule != null)
            {
                BigNumber partP = value.v(exponentP, keyParts.secondaryRule);
                BigNumber partQ = value.v(exponentQ, primeQ);
                BigNumber difference = partP.S(partQ);
                BigNumber coefficient = difference.h(keyParts.fallbackRule).e(keyParts.secondaryRule);
                BigNumber product = primeQ.h(coefficient);
                BigNumber combined = partQ.J(product);
                if (unblind != null)
                {
                    combined = combined.h(unblind).e(modulus);
                }
                result = combined.v();
            }
            else
            {
                // Fallback path that uses D and the modulus directly; it is reached only when the
                // CRT values are incomplete.
                if (privateExponent != null && modulus != null)
                {
                    BigNumber plain = value.v(privateExponent, modulus);
                    if (unblind != null)
                    {
                        plain = plain.h(unblind).e(modulus);
                    }
                    result = plain.v();
                }
                else
                {
                    throw new CryptographicException("RSA parameters not set (private key data missing).");
                }
            }
            // Drops a single leading zero byte, so the output can be one byte shorter than the
            // modulus. DecryptPkcs1 depends on this and reads the block type at index 0. The other
            // callers restore the full length with PadLeft or by right-aligning.
            if (result[0] == 0)
            {
                byte[] trimmed = new byte[result.Length - 1];
                Clock.c(result, 1, trimmed, 0, trimmed.Length);
                result = trimmed;
            }
            return result;
        }
        /// <summary>
        /// Removes OAEP padding from a ciphertext. Without halg, the hash length defaults to 20
        /// bytes and SHA1 serves for any label; with halg, both follow the resolved hash.
        /// </summary>
        internal byte[] DecryptOaep(byte[] data, byte[] label, object halg, string mgfHashName)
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
            HashAlgorithm hash = null;
            if (halg != null)
            {
                hash = ResolveHash(halg);
                hashLength = CryptoHelper3.GetHashSize(hash) / 8;
            }
            int keyLength = (modulus.U() + 7) / 8;
            // The key must hold the seed, the label hash and two more bytes; with a 20-byte hash
            // that means at least 42 bytes.
            if (keyLength < 2 * hashLength + 2)
            {
                throw new CryptographicException("RSA key too short.");
            }
            byte[] decrypted = this.ApplyPrivateKey(data);
            if (decrypted.Length > keyLength)
            {
                throw new CryptographicException("Invalid cipher text length.");
            }
            // Right-aligns the decrypted bytes in a keyLength block, which restores any leading
            // zero that ApplyPrivateKey dropped, so block[0] is the byte checked first.
            byte[] block = new byte[keyLength];
            Clock.c(decrypted, 0, block, keyLength - decrypted.Length, decrypted.Length);
            HashSeedDeriver generator = new HashSeedDeriver();
            // An error from SetAlgorithmName is ignored, and the generator keeps whatever
            // algorithm HashSeedDeriver starts with.
            if (!PemEncodingHelper.IsNullOrZeroLength(mgfHashName))
            {
                try
                {
                    generator.SetAlgorithmName(mgfHashName);
                }
                catch (Exception)
                {
                }
            }
            // The block holds index 0, then the masked seed at 1..hashLength, then the masked data
            // block. With keyLength 128 and hashLength 20, the seed sits at 1..20 and maskedData
            // takes the 107 bytes at 21..127.
            byte[] maskedData = new byte[keyLength - hashLength - 1];
            Clock.c(block, hashLength + 1, maskedData, 0, keyLength - hashLength - 1);
            // The seed mask is derived from the masked data block and the data mask from the
            // recovered seed. This reverses the order EncryptOaep used, so each mask is rebuilt
            // from values already known.
            byte[] seedMask = generator.DeriveBytesFromSeed(maskedData, hashLength);
            byte[] seed = new byte[hashLength];
            for (int index = 0; index < hashLength; index++)
            {
                seed[index] = (byte)(block[index + 1] ^ seedMask[index]);
            }
            byte[] dataMask = generator.DeriveBytesFromSeed(seed, maskedData.Length);
            for (int index = 0; index < maskedData.Length; index++)
            {
                maskedData[index] ^= dataMask[index];
            }
            // Failures are gathered in check rather than returned early. The leading byte, the
            // label-hash comparison and the separator byte all feed it, and a single exception is
            // thrown at the end.
            int check = block[0];
            byte[] labelHash = null;
            // With a label, its hash uses the resolved hash when halg was given, otherwise SHA1. A
            // null or empty label uses the fixed table, chosen by hash length.
            if (label != null && label.Length > 0)
            {
                if (hash != null)
                {
                    labelHash = ReplaySocket.ComputeKeyedHash(hash, label, 548, 558);
                }
                else
                {
                    labelHash = SHA1.Create().ComputeHash(label);
                }
            }
            else
            {
                if (hashLength == 20)
                {
                    labelHash = emptySha1Hash;
                }
                else
                {
                    if (hashLength == 28)
                    {
                        labelHash = emptySha224Hash;
                    }
                    else
                    {
                        if (hashLength == 32)
                        {
                            labelHash = emptySha256Hash;
                        }
                        else
                        {
                            if (hashLength == 48)
                            {
                                labelHash = emptySha384Hash;
                            }
                            else
                            {
                                if (hashLength == 64)
                                {
                                    labelHash = emptySha512Hash;
                                }
                                else
                                {
                                    labelHash = emptySha1Hash;
                                }
                            }
                        }
                    }
                }
            }
            int position;
            for (position = 0; position < hashLength; position++)
            {
                check |= maskedData[position] ^ labelHash[position];
            }
            // Skips the zero padding after the label hash. The scan stops at the last index of
            // maskedData (keyLength - hashLength - 2, which is 106 in the example), so position
            // stays in range.
            for (position = hashLength; position < keyLength - hashLength - 2; position++)
            {
                if (maskedData[position] != 0)
                {
                    break;
                }
            }
            // The byte where the scan stopped must be 1, the separator that comes before the
            // message.
            check |= maskedData[position] ^ 1;
            if (check != 0)
            {
                throw new CryptographicException("Invalid cipher text length.");
            }
            // The message is everything after the separator; a separator at the last index gives
            // an empty array.
            position++;
            byte[] message = new byte[maskedData.Length - position];
            Clock.c(maskedData, position, message, 0, maskedData.Length - position);
            return message;
        }
        /// <summary>
        /// Removes PKCS #1 v1.5 type-2 padding. ApplyPrivateKey has already dropped the leading
        /// zero, so decrypted[0] is the block type and the padding starts at index 1. The checks
        /// use arithmetic masks rather than branches, and all of them combine into one flag.
        /// </summary>
        internal byte[] DecryptPkcs1(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("rgb");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            int keyLength = (modulus.U() + 7) / 8;
            // 11 bytes is the smallest block that holds the leading zero, the type byte, eight
            // padding bytes and the separator.
            if (keyLength < 11)
            {
                throw new CryptographicException("RSA key too short to decrypt message.");
            }
            byte[] decrypted = this.ApplyPrivateKey(data);
            if (decrypted.Length > keyLength)
            {
                throw new CryptographicException("Invalid cipher text length.");
            }
            // (2 - b) >> 31 is -1 only when b is greater than 2, so a first byte of 3 or more sets
            // the flag.
            int invalid = ((2 - (decrypted[0] & 255)) >> 31) & 1;
            int separator = 0;
            int found = 0;
            for (int index = 1; index < decrypted.Length; index++)
            {
                // isZero is 1 only when the byte is 0, because only then is b - 1 negative. first
                // is 1 only at the first zero; there -first is all ones, so separator takes that
                // index, and later zeros leave it unchanged.
                int isZero = (((decrypted[index] & 255) - 1) >> 31) & 1;
                int first = isZero & ~found & 1;
                separator |= -first & index;
                found |= isZero;
            }
            // Rejects a block with no zero separator, or one whose separator index is below 9,
            // meaning fewer than eight padding bytes; for example, separator 8 gives (8 - 9) >> 31
            // = -1 and sets the flag.
            invalid |= ~found & 1;
            invalid |= ((separator - 9) >> 31) & 1;
            if (invalid != 0)
            {
                throw new CryptographicException(InvalidCipherTextMessage);
            }
            // The message follows the separator; with 127 decrypted bytes and separator 100, it is
            // the 26 bytes starting at index 101.
            byte[] message = new byte[decrypted.Length - separator - 1];
            Clock.c(decrypted, separator + 1, message, 0, message.Length);
            return message;
        }
        /// <summary>
        /// Decrypts with DecryptSelected's defaults: no label, the 20-byte default hash length on
        /// the OAEP path, and the default mask hash.
        /// </summary>
        public byte[] DecryptData(byte[] data, bool useOaep)
        {
            return this.DecryptSelected(data, useOaep, null, null, null);
        }
        public byte[] DecryptSelected(byte[] data, bool useOaep, byte[] label, object halg, string mgfHashName)
        {
            if (useOaep)
            {
                return this.DecryptOaep(data, label, halg, mgfHashName);
            }
            else
            {
                return DecryptPkcs1(data);
            }
        }
        /// <summary>
        /// The RSA base-class override always uses PKCS #1 v1.5 padding.
        /// </summary>
        public override byte[] DecryptValue(byte[] rgb)
        {
            return DecryptPkcs1(rgb);
        }
        /// <summary>
        /// Builds an OAEP block and applies the public key. If padding is given, it fills the gap
        /// between the label hash and the separator, up to paddingLength bytes. EncryptSelected
        /// always passes null, which leaves the gap as zeros.
        /// </summary>
        internal byte[] EncryptOaep(byte[] data, byte[] padding, RandomNumberGenerator rng, byte[] label, object halg, string mgfHashName)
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
            HashAlgorithm hash = null;
            if (halg != null)
            {
                hash = ResolveHash(halg);
                hashLength = CryptoHelper3.GetHashSize(hash) / 8;
            }
            int keyLength = (modulus.U() + 7) / 8;
            // The longest message is keyLength - 2 * hashLength - 2, for example 86 bytes for a
            // 128-byte key and a 20-byte hash.
            if (data.Length > keyLength - 2 * hashLength - 2)
            {
                throw new CryptographicException("Message too long.");
            }
            byte[] dataBlock = new byte[keyLength - hashLength - 1];
            byte[] labelHash = null;
            if (label != null && label.Length > 0)
            {
                if (hash != null)
                {
                    labelHash = ReplaySocket.ComputeKeyedHash(hash, label, 794, 784);
                }
                else
                {
                    labelHash = SHA1.Create().ComputeHash(label);
                }
            }
            else
            {
                if (hashLength == 20)
                {
                    labelHash = emptySha1Hash;
                }
                else
                {
                    if (hashLength == 28)
                    {
                        labelHash = emptySha224Hash;
                    }
                    else
                    {
                        if (hashLength == 32)
                        {
                            labelHash = emptySha256Hash;
                        }
                        else
                        {
                            if (hashLength == 48)
                            {
                                labelHash = emptySha384Hash;
                            }
                            else
                            {
                                if (hashLength == 64)
                                {
                                    labelHash = emptySha512Hash;
                                }
                                else
                                {
                                    labelHash = emptySha1Hash;
                                }
                            }
                        }
                    }
                }
            }
            // dataBlock holds the label hash at 0, then the padding, then the byte 1 and the
            // message at the end. For keyLength 128, hashLength 20 and a 30-byte message,
            // dataBlock is 107 bytes and paddingLength is 56; the 1 lands at index 76 and the
            // message fills 77..106.
            int offset = 0;
            Clock.c(labelHash, 0, dataBlock, offset, labelHash.Length);
            offset += hashLength;
            int paddingLength = keyLength - data.Length - 2 * hashLength - 2;
            if (paddingLength > 0 && padding != null)
            {
                if (padding.Length > paddingLength)
                {
                    Clock.c(padding, 0, dataBlock, offset, paddingLength);
                }
                else
                {
                    Clock.c(padding, 0, dataBlock, offset, padding.Length);
                }
            }
            // offset moves by paddingLength even when no padding bytes were copied, so the gap
            // stays in front of the separator.
            offset += paddingLength;
            dataBlock[offset++] = 1;
            Clock.c(data, 0, dataBlock, offset, data.Length);
            HashSeedDeriver generator = new HashSeedDeriver();
            if (!PemEncodingHelper.IsNullOrZeroLength(mgfHashName))
            {
                try
                {
                    generator.SetAlgorithmName(mgfHashName);
                }
                catch (Exception)
                {
                }
            }
            // A fresh random seed of hashLength bytes masks the data block, and the masked data
            // block then masks the seed; DecryptOaep undoes the two steps in reverse order.
            byte[] seed = CryptoHelper3.GetRandomBytes(rng, hashLength);
            byte[] dataMask = generator.DeriveBytesFromSeed(seed, dataBlock.Length);
            for (int index = 0; index < dataBlock.Length; index++)
            {
                dataBlock[index] ^= dataMask[index];
            }
            byte[] seedMask = generator.DeriveBytesFromSeed(dataBlock, hashLength);
            for (int index = 0; index < hashLength; index++)
            {
                seed[index] ^= seedMask[index];
            }
            // encoded[0] stays zero, the masked seed fills 1..hashLength and the masked data block
            // fills the rest, for exactly keyLength bytes.
            byte[] encoded = new byte[keyLength];
            Clock.c(seed, 0, encoded, 1, hashLength);
            Clock.c(dataBlock, 0, encoded, hashLength + 1, dataBlock.Length);
            return ApplyPublicKey(encoded);
        }
        /// <summary>
        /// Builds a PKCS #1 v1.5 type-2 block: a zero, the byte 2, nonzero random padding, a zero
        /// separator, and the message at the end.
        /// </summary>
        internal byte[] EncryptPkcs1(byte[] data, RandomNumberGenerator rng)
        {
            if (data == null)
            {
                throw new ArgumentNullException("rgb");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            int keyLength = (modulus.U() + 7) / 8;
            // keyLength - 11 keeps at least eight padding bytes, which matches the check in
            // DecryptPkcs1.
            if (data.Length > keyLength - 11)
            {
                throw new CryptographicException("Message too long.");
            }
            byte[] block = new byte[keyLength];
            block[1] = 2;
            // With keyLength 128 and a 20-byte message, random bytes go to indices 2..106. Any
            // zero among them becomes 1, so the first zero is the separator at 107, and the
            // message takes 108..127.
            CryptoHelper3.FillRandomSegment(block, 2, keyLength - data.Length - 3);
            for (int index = 2; index < keyLength - data.Length - 1; index++)
            {
                if (block[index] == 0)
                {
                    block[index] = 1;
                }
            }
            Clock.c(data, 0, block, keyLength - data.Length, data.Length);
            return ApplyPublicKey(block);
        }
        public byte[] EncryptData(byte[] data, bool useOaep)
        {
            return this.EncryptSelected(data, useOaep, null, null, null);
        }
        /// <summary>
        /// Each call creates a new RNGCryptoServiceProvider, and caller padding is never passed to
        /// EncryptOaep.
        /// </summary>
        public byte[] EncryptSelected(byte[] data, bool useOaep, byte[] label, object halg, string mgfHashName)
        {
            if (useOaep)
            {
                return this.EncryptOaep(data, null, new RNGCryptoServiceProvider(), label, halg, mgfHashName);
            }
            else
            {
                return (EncryptPkcs1(data, new RNGCryptoServiceProvider()));
            }
        }
        /// <summary>
        /// The RSA base-class override always uses PKCS #1 v1.5 padding with a fresh random source.
        /// </summary>
        public override byte[] EncryptValue(byte[] rgb)
        {
            return (EncryptPkcs1(rgb, new RNGCryptoServiceProvider()));
        }
        /// <summary>
        /// Unlike ExportParameters, this generates with GenerateKeyPairFromRange, and
        /// skipGeneration can suppress that; StreamSink.ExportRsaParameters then builds the
        /// parameters from this instance.
        /// </summary>
        public RSAParameters ExportKeyMaterial(bool includePrivateParameters, bool skipGeneration)
        {
            if (modulus == null && !skipGeneration)
            {
                GenerateKeyPairFromRange();
            }
            return StreamSink.ExportRsaParameters<RSA>(this, includePrivateParameters, 'ϭ', 'ϝ');
        }
        /// <summary>
        /// Generates a key with GenerateKeyPair when none is set. The public values are always
        /// exported, and the private values only when includePrivateParameters is true.
        /// </summary>
        public override RSAParameters ExportParameters(bool includePrivateParameters)
        {
            if (modulus == null)
            {
                GenerateKeyPair();
            }
            RSAParameters parameters = default(RSAParameters);
            parameters.Modulus = modulus.v();
            parameters.Exponent = CryptoHelper3.ToUnsignedByteArray(keyParts.primaryRule);
            if (includePrivateParameters)
            {
                parameters.P = CryptoHelper3.ToUnsignedByteArray(keyParts.secondaryRule);
                parameters.Q = CryptoHelper3.ToUnsignedByteArray(primeQ);
                parameters.DP = CryptoHelper3.ToUnsignedByteArray(exponentP);
                parameters.DQ = CryptoHelper3.ToUnsignedByteArray(exponentQ);
                parameters.InverseQ = CryptoHelper3.ToUnsignedByteArray(keyParts.fallbackRule);
                parameters.D = CryptoHelper3.ToUnsignedByteArray(privateExponent);
            }
            return parameters;
        }
        /// <summary>
        /// Replaces the whole key. Modulus must be present and nonzero, at least one of Exponent
        /// and D must be present, and any of them given must be nonzero. All checks run before any
        /// field changes, so a rejected import keeps the old key.
        /// </summary>
        public override void ImportParameters(RSAParameters parameters)
        {
            BigNumber modulusValue = null;
            BigNumber exponentValue = null;
            BigNumber privateValue = null;
            if (parameters.Modulus == null)
            {
                throw new CryptographicException("Missing RSA parameter: Modulus.");
            }
            modulusValue = new BigNumber(1, parameters.Modulus);
            if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(modulusValue, BigNumber.X, 801, 862))
            {
                throw new CryptographicException("Invalid RSA parameter: Modulus cannot be zero.");
            }
            if (parameters.Exponent == null && parameters.D == null)
            {
                throw new CryptographicException("Missing RSA parameters: Public or Private exponent must be present.");
            }
            if (parameters.Exponent != null)
            {
                exponentValue = new BigNumber(1, parameters.Exponent);
                if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(exponentValue, BigNumber.X, 781, 882))
                {
                    throw new CryptographicException("Invalid RSA parameter: Exponent cannot be zero.");
                }
            }
            if (parameters.D != null)
            {
                privateValue = new BigNumber(1, parameters.D);
                if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(privateValue, BigNumber.X, 510, 385))
                {
                    throw new CryptographicException("Invalid RSA paramete: D cannot be zero.");
                }
            }
            // With enforcement on, a size that IsValidKeySize rejects leads to a call to
            // CryptoHelper3.ValidateKeySizes with the legal sizes.
            if (enforceKeySizes && !CryptoHelper3.IsValidKeySize(LegalKeySizesValue, modulusValue.U()))
            {
                CryptoHelper3.ValidateKeySizes(LegalKeySizesValue);
            }
            // KeySizeValue follows the imported modulus, so the block lengths that later padding
            // uses match it.
            KeySizeValue = modulusValue.U();
            modulus = modulusValue;
            keyParts.primaryRule = exponentValue;
            privateExponent = privateValue;
            // CRT values left from a previous key are cleared before the optional ones are read,
            // so a public-only import never mixes with old private values.
            keyParts.secondaryRule = null;
            primeQ = null;
            exponentP = null;
            exponentQ = null;
            keyParts.fallbackRule = null;
            // For P, Q, DP, DQ and InverseQ, an empty array counts as absent; Modulus, Exponent
            // and D are checked only for null.
            if (parameters.P != null && parameters.P.Length > 0)
            {
                keyParts.secondaryRule = new BigNumber(1, parameters.P);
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
                // A missing DP is derived from D and P when both are known. DQ and InverseQ below
                // follow the same pattern, using Q, and Q with P.
                if (privateExponent != null && keyParts.secondaryRule != null)
                {
                    exponentP = privateExponent.e(keyParts.secondaryRule.S(BigNumber.cnk));
                }
            }
            if (parameters.DQ != null && parameters.DQ.Length > 0)
            {
                exponentQ = new BigNumber(1, parameters.DQ);
            }
            else
            {
                if (privateExponent != null && primeQ != null)
                {
                    exponentQ = privateExponent.e(primeQ.S(BigNumber.cnk));
                }
            }
            if (parameters.InverseQ != null && parameters.InverseQ.Length > 0)
            {
                keyParts.fallbackRule = new BigNumber(1, parameters.InverseQ);
            }
            else
            {
                if (keyParts.secondaryRule != null && primeQ != null)
                {
                    keyParts.fallbackRule = primeQ.z(keyParts.secondaryRule);
                }
            }
        }
        /// <summary>
        /// Builds a PKCS #1 v1.5 type-1 block and applies the private key. An empty prefix skips
        /// the hash-length check. The key must fit the prefix, the hash and 11 more bytes.
        /// </summary>
        private byte[] SignPkcs1(byte[] hashValue, byte[] prefix)
        {
            if (hashValue == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (prefix.Length > 0 && hashValue.Length != prefix[prefix.Length - 1])
            {
                throw new CryptographicException("Hash size invalid.");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            int keyLength = (modulus.U() + 7) / 8;
            if (keyLength < prefix.Length + hashValue.Length + 11)
            {
                throw new CryptographicException("RSA key too short to sign message.");
            }
            byte[] block = new byte[keyLength];
            block[1] = 1;
            // For a 128-byte key, a 19-byte prefix and a 32-byte hash, prefixStart is 77. Indices
            // 2..75 get 255, index 76 stays zero as the separator, the prefix fills 77..95 and the
            // hash fills 96..127.
            if (prefix != md5Sha1Prefix)
            {
                int prefixStart = keyLength - prefix.Length - hashValue.Length;
                for (int index = 2; index < prefixStart - 1; index++)
                {
                    block[index] = 255;
                }
                Clock.c(prefix, 0, block, prefixStart, prefix.Length);
                Clock.c(hashValue, 0, block, prefixStart + prefix.Length, hashValue.Length);
            }
            else
            {
                // The md5Sha1Prefix layout writes no prefix. For a 36-byte hash and a 128-byte
                // key, paddingLength is 89, 255 fills 2..90, index 91 stays zero, and the hash
                // fills 92..127.
                int paddingLength = keyLength - hashValue.Length - 3;
                for (int index = 2; index < paddingLength + 2; index++)
                {
                    block[index] = 255;
                }
                Clock.c(hashValue, 0, block, paddingLength + 3, hashValue.Length);
            }
            byte[] signature = this.ApplyPrivateKey(block);
            // ApplyPrivateKey may return fewer bytes, so the signature is padded back to
            // keyLength.
            return PadLeft(signature, keyLength);
        }
        /// <summary>
        /// Returns the same array when it is already at least length bytes long; otherwise returns
        /// a new array of length bytes with the data at its end.
        /// </summary>
        private byte[] PadLeft(byte[] data, int length)
        {
            if (data.Length < length)
            {
                byte[] padded = new byte[length];
                Clock.c(data, 0, padded, length - data.Length, data.Length);
                data = padded;
            }
            return data;
        }
        /// <summary>
        /// Signs with PSS. Here the mask hash name is required, which the OAEP paths do not demand.
        /// The encoding covers one bit less than modulus.U(), and the signature is padded to the
        /// key's byte length.
        /// </summary>
        private byte[] SignPss(byte[] hashValue, object halg, string mgfHashName, int saltLength, RandomNumberGenerator rng)
        {
            if (mgfHashName == null || ValueHelper.MeasureStringLength(mgfHashName, 978, 967) == 0)
            {
                throw new ArgumentNullException("mgf1HashAlg");
            }
            if (hashValue == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            byte[] encoded = EncodePss(hashValue, halg, mgfHashName, modulus.U() - 1, saltLength, rng);
            byte[] signature = this.ApplyPrivateKey(encoded);
            int keyLength = (modulus.U() + 7) / 8;
            return PadLeft(signature, keyLength);
        }
        /// <summary>
        /// Builds the PSS encoded message. A negative saltLength stands for the resolved hash's
        /// size in bytes, and the encoded length must hold the hash, the salt and two more bytes.
        /// </summary>
        private byte[] EncodePss(byte[] hashValue, object halg, string mgfHashName, int bits, int saltLength, RandomNumberGenerator rng)
        {
            HashAlgorithm hash = ResolveHash(halg);
            int encodedLength = (bits + 7) / 8;
            if (saltLength < 0)
            {
                saltLength = CryptoHelper3.GetHashSize(hash) / 8;
            }
            if (encodedLength < hashValue.Length + saltLength + 2)
            {
                throw new CryptographicException("RSA key too short to sign message.");
            }
            byte[] salt = new byte[0];
            if (saltLength > 0)
            {
                salt = CryptoHelper3.GetRandomBytes(rng, saltLength);
            }
            byte[] digest = new byte[hashValue.Length];
            // The digest is taken over eight zero bytes, the hash value and the salt, in that
            // order, through the resolved hash object; VerifyPssEncoding repeats the same
            // sequence.
            CacheEntry4.TransformBlocks(hash, new byte[8], 0, 8, digest, 0, 'ϫ', 920);
            CacheEntry4.TransformBlocks(hash, hashValue, 0, hashValue.Length, digest, 0, 'ʇ', 756);
            MelmeTro.Formatters.nchar.TransformFinal(hash, salt, 0, salt.Length, 759, 645);
            digest = CacheEntry3.ComputeHash(hash, 'ƅ', 486);
            // For bits 1023, encodedLength is 128. With a 32-byte hash, maskedLength is 95, and a
            // 32-byte salt puts the byte 1 at index 62 and the salt at 63..94.
            int maskedLength = encodedLength - hashValue.Length - 1;
            HashSeedDeriver generator = new HashSeedDeriver();
            // Errors from SetAlgorithmName are ignored here too, as in the OAEP methods.
            try
            {
                generator.SetAlgorithmName(mgfHashName);
            }
            catch (Exception)
            {
            }
            byte[] mask = generator.DeriveBytesFromSeed(digest, maskedLength);
            byte[] dataBlock = new byte[maskedLength];
            dataBlock[maskedLength - saltLength - 1] = 1;
            Clock.c(salt, 0, dataBlock, maskedLength - saltLength, saltLength);
            for (int index = 0; index < maskedLength; index++)
            {
                dataBlock[index] ^= mask[index];
            }
            // Clears the high bits of the first byte that lie beyond bits. When U() - 1 is 1023,
            // unusedBits is 7, and 255 >> 1 keeps only the low seven bits.
            int unusedBits = modulus.U() - 1 & 7;
            if (unusedBits > 0)
            {
                dataBlock[0] &= (byte)(255 >> 8 - unusedBits);
            }
            // The output is the masked block, then the digest, then a final trailer byte of 188,
            // for encodedLength bytes in all.
            byte[] encoded = new byte[maskedLength + digest.Length + 1];
            Clock.c(dataBlock, 0, encoded, 0, maskedLength);
            Clock.c(digest, 0, encoded, maskedLength, digest.Length);
            encoded[encoded.Length - 1] = 188;
            return encoded;
        }
        /// <summary>
        /// Signs with PKCS #1 v1.5 the value that ReplaySocket.ComputeKeyedHash returns for data
        /// with the resolved hash, using the prefix matched to that hash's type.
        /// </summary>
        public byte[] SignHash(byte[] data, object halg)
        {
            HashAlgorithm hash = ResolveHash(halg);
            return this.SignPkcs1(ReplaySocket.ComputeKeyedHash(hash, data, 149, 159), GetDigestInfoPrefix(hash));
        }
        /// <summary>
        /// Produces a PKCS #1 v1.5 signature over count bytes of data starting at offset.
        /// </summary>
        public byte[] SignData(byte[] data, int offset, int count, object halg)
        {
            return SignDataCore(data, offset, count, halg, false, "", 0);
        }
        /// <summary>
        /// Passes saltLength -1, which EncodePss turns into the hash's size in bytes.
        /// </summary>
        public byte[] SignDataWithOptions(byte[] data, int offset, int count, object halg, bool usePss, string mgfHashName)
        {
            return SignDataCore(data, offset, count, halg, usePss, mgfHashName, -1);
        }
        /// <summary>
        /// Resolves the hash once and uses it to hash the data and, on the PKCS #1 v1.5 path, to
        /// choose the prefix. On the PSS path, halg is passed on and resolved again inside
        /// EncodePss.
        /// </summary>
        public byte[] SignDataCore(byte[] data, int offset, int count, object halg, bool usePss, string mgfHashName, int saltLength)
        {
            HashAlgorithm hash = ResolveHash(halg);
            if (usePss)
            {
                return this.SignPss(MelmeTro.AppOps.GetAPIRequestLogs.ComputeHashBytes(hash, data, offset, count, 907, 913), halg, mgfHashName, saltLength, new RNGCryptoServiceProvider());
            }
            else
            {
                return this.SignPkcs1(MelmeTro.AppOps.GetAPIRequestLogs.ComputeHashBytes(hash, data, offset, count, 457, 467), GetDigestInfoPrefix(hash));
            }
        }
        /// <summary>
        /// Hashes the stream with WhoisQuery.ComputeDigest and turns IOException into
        /// CryptographicException, so callers see only cryptographic errors from this method.
        /// </summary>
        public byte[] SignStream(OutputStream input, object halg)
        {
            HashAlgorithm hash = ResolveHash(halg);
            byte[] signature;
            try
            {
                signature = this.SignPkcs1(WhoisQuery.ComputeDigest<HashAlgorithm, Stream>(hash, input, 'Ʈ', 415), GetDigestInfoPrefix(hash));
            }
            catch (IOException)
            {
                throw new CryptographicException("Cannot read from input stream.");
            }
            return signature;
        }
        /// <summary>
        /// Signs a ready hash value. hashName chooses the prefix, and the prefix's last byte sets
        /// the required hash length.
        /// </summary>
        public byte[] SignHashByName(byte[] hashValue, string hashName)
        {
            return this.SignPkcs1(hashValue, GetDigestInfoPrefixByName(hashName));
        }
        /// <summary>
        /// On the PSS path, hashName goes to SignPss as the hash selector, and ResolveHash creates
        /// the algorithm from it.
        /// </summary>
        public byte[] SignHashWithOptions(byte[] hashValue, string hashName, bool usePss, string mgfHashName, int saltLength)
        {
            if (usePss)
            {
                return this.SignPss(hashValue, hashName, mgfHashName, saltLength, new RNGCryptoServiceProvider());
            }
            else
            {
                return this.SignPkcs1(hashValue, GetDigestInfoPrefixByName(hashName));
            }
        }
        /// <summary>
        /// Signs a raw hash value with no prefix.
        /// </summary>
        public byte[] SignHashPss(byte[] hashValue, bool usePss, string mgfHashName, int saltLength)
        {
            if (usePss)
            {
                return this.SignPss(hashValue, noPrefix, mgfHashName, saltLength, new RNGCryptoServiceProvider());
            }
            else
            {
                return this.SignPkcs1(hashValue, noPrefix);
            }
        }
        /// <summary>
        /// Uses PKCS #1 v1.5 with no prefix; that path does not read the -1 salt length or the
        /// empty mask name.
        /// </summary>
        public byte[] SignHashDefault(byte[] hashValue)
        {
            return SignHashPss(hashValue, false, "", -1);
        }
        /// <summary>
        /// The signature must be exactly keyLength bytes, and any other length throws rather than
        /// returning false. After the public-key step, the result is padded back to keyLength
        /// before decoding.
        /// </summary>
        private bool VerifyPss(byte[] hashValue, object halg, string mgfHashName, byte[] signature, int saltLength)
        {
            if (hashValue == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (signature == null)
            {
                throw new ArgumentNullException("rgbSignature");
            }
            if (mgfHashName == null || ValueHelper.MeasureStringLength(mgfHashName, 91, 78) == 0)
            {
                throw new ArgumentNullException("mgf1HashAlg");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            int keyLength = (modulus.U() + 7) / 8;
            if (signature.Length != keyLength)
            {
                throw new CryptographicException("Invalid signature.");
            }
            byte[] decoded = ApplyPublicKey(signature);
            return this.VerifyPssEncoding(hashValue, PadLeft(decoded, keyLength), halg, mgfHashName, modulus.U() - 1, saltLength);
        }
        /// <summary>
        /// Structural failures return false rather than throwing: a key that is too short, a
        /// trailer other than 188, set high bits, a missing separator 1, or a salt of the wrong
        /// length.
        /// </summary>
        private bool VerifyPssEncoding(byte[] hashValue, byte[] encoded, object halg, string mgfHashName, int bits, int saltLength)
        {
            HashAlgorithm hash = ResolveHash(halg);
            int hashLength = hashValue.Length;
            int encodedLength = (bits + 7) / 8;
            if (saltLength < 0)
            {
                saltLength = CryptoHelper3.GetHashSize(hash) / 8;
            }
            if (encodedLength < hashValue.Length + saltLength + 2)
            {
                return false;
            }
            if (encoded[encoded.Length - 1] != 188)
            {
                return false;
            }
            int unusedBits = modulus.U() - 1 & 7;
            // 255 << unusedBits covers the bits of the first byte above its low unusedBits. With
            // unusedBits 7, only the top bit is tested, and it must be zero.
            if ((encoded[0] & 255 << unusedBits) != 0)
            {
                return false;
            }
            // maskedBlock takes the first maskedLength bytes and digest takes the hashLength bytes
            // after them. The mask is then rebuilt from digest, just as EncodePss derived it.
            int maskedLength = encodedLength - hashLength - 1;
            byte[] maskedBlock = new byte[maskedLength];
            byte[] digest = new byte[hashLength];
            Clock.c(encoded, 0, maskedBlock, 0, maskedBlock.Length);
            Clock.c(encoded, maskedBlock.Length, digest, 0, hashLength);
            HashSeedDeriver generator = new HashSeedDeriver();
            try
            {
                generator.SetAlgorithmName(mgfHashName);
            }
            catch (Exception)
            {
            }
            byte[] mask = generator.DeriveBytesFromSeed(digest, maskedLength);
            byte[] dataBlock = new byte[maskedLength];
            for (int index = 0; index < maskedLength; index++)
            {
                dataBlock[index] = (byte)(maskedBlock[index] ^ mask[index]);
            }
            if (unusedBits > 0)
            {
                dataBlock[0] &= (byte)(255 >> 8 - unusedBits);
            }
            // Skips leading zeros up to the last index, and the byte reached must be 1. The loop
            // reads dataBlock[position] before testing the bound; this stays in range because
            // position never goes past maskedLength - 1.
            int position;
            for (position = 0; dataBlock[position] == 0 && position < maskedLength - 1; position++)
            {
            }
            if (dataBlock[position++] != 1)
            {
                return false;
            }
            // With a positive saltLength, exactly that many bytes must follow the separator. A
            // saltLength of zero skips this check and reads an empty salt.
            if (saltLength > 0 && maskedLength - position != saltLength)
            {
                return false;
            }
            byte[] salt = new byte[saltLength];
            Clock.c(dataBlock, maskedLength - saltLength, salt, 0, saltLength);
            // Resets the hash object with HashDigestField.InitializeHash, then recomputes the
            // digest from eight zeros, the hash value and the extracted salt. The signature holds
            // only if every byte matches.
            byte[] zeros = new byte[8];
            byte[] expected = new byte[hashLength];
            HashDigestField.InitializeHash(hash, 608, 'Ƚ');
            CacheEntry4.TransformBlocks(hash, zeros, 0, zeros.Length, expected, 0, 'ȴ', 583);
            CacheEntry4.TransformBlocks(hash, hashValue, 0, hashValue.Length, expected, 0, 'Ÿ', 267);
            MelmeTro.Formatters.nchar.TransformFinal(hash, salt, 0, salt.Length, 640, 754);
            expected = CacheEntry3.ComputeHash(hash, '_', 60);
            for (position = 0; position < digest.Length; position++)
            {
                if (digest[position] != expected[position])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Checks a PKCS #1 v1.5 type-1 block. Bad arguments throw, while a block that does not
        /// match returns false.
        /// </summary>
        private bool VerifyPkcs1(byte[] hashValue, byte[] prefix, byte[] signature, bool checkPrefix)
        {
            if (hashValue == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (signature == null)
            {
                throw new ArgumentNullException("rgbSignature");
            }
            if (hashValue.Length != prefix[prefix.Length - 1])
            {
                throw new CryptographicException("Invalid hash size.");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            int keyLength = (modulus.U() + 7) / 8;
            if (keyLength < prefix.Length + hashValue.Length + 11)
            {
                throw new CryptographicException("RSA key too short to decrypt message.");
            }
            byte[] decoded = ApplyPublicKey(signature);
            decoded = PadLeft(decoded, keyLength);
            if (decoded[0] != 0 || decoded[1] != 1)
            {
                return false;
            }
            // offset marks the zero separator. For keyLength 128, a 15-byte prefix and a 20-byte
            // hash, it is 92: 255 is required at 2..91, zero at 92, the prefix at 93..107 and the
            // hash at 108..127.
            int offset = keyLength - prefix.Length - hashValue.Length - 1;
            for (int index = 2; index < offset; index++)
            {
                if (decoded[index] != 255)
                {
                    return false;
                }
            }
            // When checkPrefix is false, or for md5Sha1Prefix, the separator and prefix bytes are
            // stepped over without comparison, and only the padding and the hash are checked.
            if (checkPrefix && prefix != md5Sha1Prefix)
            {
                if (decoded[offset++] != 0)
                {
                    return false;
                }
                for (int index = 0; index < prefix.Length; index++)
                {
                    if (prefix[index] != decoded[offset + index])
                    {
                        return false;
                    }
                }
            }
            else
            {
                offset++;
            }
            offset += prefix.Length;
            // Compares the hash byte by byte and returns false at the first difference.
            for (int index = 0; index < hashValue.Length; index++)
            {
                if (decoded[offset] != hashValue[index])
                {
                    return false;
                }
                offset++;
            }
            return true;
        }
        /// <summary>
        /// Hashes data with the resolved hash and checks a PKCS #1 v1.5 signature, with prefix
        /// checking on.
        /// </summary>
        public bool VerifyHash(byte[] data, object halg, byte[] signature)
        {
            return this.VerifyHashCore(data, halg, signature, false, null, 0, true);
        }
        /// <summary>
        /// saltLength -1 makes the PSS check expect a salt as long as the hash.
        /// </summary>
        public bool VerifyHashWithOptions(byte[] data, object halg, byte[] signature, bool usePss, string mgfHashName)
        {
            return this.VerifyHashCore(data, halg, signature, usePss, mgfHashName, -1, true);
        }
        public bool VerifyHashWithSaltLength(byte[] data, object halg, byte[] signature, bool usePss, string mgfHashName, int saltLength)
        {
            return this.VerifyHashCore(data, halg, signature, usePss, mgfHashName, saltLength, true);
        }
        /// <summary>
        /// Both paths first hash data with ReplaySocket.ComputeKeyedHash, so data here is the
        /// message and not a hash value.
        /// </summary>
        public bool VerifyHashCore(byte[] data, object halg, byte[] signature, bool usePss, string mgfHashName, int saltLength, bool checkPrefix)
        {
            HashAlgorithm hash = ResolveHash(halg);
            if (usePss)
            {
                return this.VerifyPss(ReplaySocket.ComputeKeyedHash(hash, data, 111, 101), halg, mgfHashName, signature, saltLength);
            }
            return VerifyPkcs1(ReplaySocket.ComputeKeyedHash(hash, data, 17, 27), GetDigestInfoPrefix(hash), signature, checkPrefix);
        }
        /// <summary>
        /// Takes a ready hash value and its name. hashName is also passed as the mask hash name,
        /// which only the PSS path reads.
        /// </summary>
        public bool VerifyData(byte[] hashValue, string hashName, byte[] signature)
        {
            return this.VerifyDataWithOptions(hashValue, hashName, signature, false, hashName, 0);
        }
        public bool VerifyDataWithOptions(byte[] hashValue, string hashName, byte[] signature, bool usePss, string mgfHashName, int saltLength)
        {
            return this.VerifyDataCore(hashValue, hashName, signature, usePss, mgfHashName, saltLength, true);
        }
        /// <summary>
        /// Works on a ready hash value: hashName selects the prefix for PKCS #1 v1.5 and the hash
        /// for PSS.
        /// </summary>
        public bool VerifyDataCore(byte[] hashValue, string hashName, byte[] signature, bool usePss, string mgfHashName, int saltLength, bool checkPrefix)
        {
            if (usePss)
            {
                return this.VerifyPss(hashValue, hashName, mgfHashName, signature, saltLength);
            }
            return VerifyPkcs1(hashValue, GetDigestInfoPrefixByName(hashName), signature, checkPrefix);
        }
        /// <summary>
        /// Drops all key values. After this, the encryption, decryption, signing and verification
        /// paths throw until a key is imported, while ExportParameters generates a new one.
        /// </summary>
        public void ClearKeyMaterial()
        {
            modulus = null;
            keyParts.primaryRule = null;
            privateExponent = null;
            keyParts.secondaryRule = null;
            primeQ = null;
            keyParts.fallbackRule = null;
            exponentP = null;
            exponentQ = null;
        }
        /// <summary>
        /// Uses 65537 as the public exponent. P comes from CryptoHelper3.FindRandomRoot between the
        /// two bounds. Q is drawn at half of KeySizeValue, and the pair is swapped when the gy
        /// comparison is negative, until the modulus's U value equals KeySizeValue. D, DP, DQ and
        /// InverseQ are then derived from the factors.
        /// </summary>
        private void GenerateKeyPairFromRange()
        {
            keyParts.primaryRule = new BigNumber("65537");
            SecureRandom2 random = new SecureRandom2();
            BigNumber two = BigNumber.v(2L);
            BigNumber factor = BigNumber.v(182L);
            BigNumber lowerBound = factor.gv(KeySizeValue / 2 - 8);
            BigNumber upperBound = (two.i(KeySizeValue / 2)).S(BigNumber.cnk);
            keyParts.secondaryRule = CryptoHelper3.FindRandomRoot(lowerBound, upperBound, BigNumber.X, BigNumber.cnk, random);
            do
            {
                primeQ = new BigNumber(KeySizeValue / 2, 100, random);
                if (keyParts.secondaryRule.gy(primeQ) < 0)
                {
                    BigNumber previousP = keyParts.secondaryRule;
                    BigNumber previousQ = primeQ;
                    keyParts.secondaryRule = previousQ;
                    primeQ = previousP;
                }
                modulus = keyParts.secondaryRule.h(primeQ);
            }
            while (modulus.U() != KeySizeValue);
            BigNumber pMinusOne = keyParts.secondaryRule.S(BigNumber.cnk);
            BigNumber qMinusOne = primeQ.S(BigNumber.cnk);
            BigNumber phi = pMinusOne.h(qMinusOne);
            privateExponent = keyParts.primaryRule.z(phi);
            exponentP = keyParts.primaryRule.z(pMinusOne);
            exponentQ = keyParts.primaryRule.z(qMinusOne);
            keyParts.fallbackRule = primeQ.z(keyParts.secondaryRule);
        }
        /// <summary>
        /// Redraws both factors until the modulus's U value equals KeySizeValue and D's byte length
        /// equals KeySizeValue / 8, for example 128 bytes for a 1024-bit size. The loop exits only
        /// then, so the instance holds a complete key on return.
        /// </summary>
        private void GenerateKeyPair()
        {
            keyParts.primaryRule = new BigNumber("65537");
            SecureRandom2 random = new SecureRandom2();
            while (true)
            {
                keyParts.secondaryRule = new BigNumber(KeySizeValue / 2, 100, random);
                primeQ = new BigNumber(KeySizeValue / 2, 100, random);
                if (keyParts.secondaryRule.gy(primeQ) < 0)
                {
                    BigNumber previousP = keyParts.secondaryRule;
                    BigNumber previousQ = primeQ;
                    keyParts.secondaryRule = previousQ;
                    primeQ = previousP;
                }
                modulus = keyParts.secondaryRule.h(primeQ);
                if (modulus.U() == KeySizeValue)
                {
                    BigNumber pMinusOne = keyParts.secondaryRule.S(BigNumber.cnk);
                    BigNumber qMinusOne = primeQ.S(BigNumber.cnk);
                    BigNumber phi = pMinusOne.h(qMinusOne);
                    privateExponent = keyParts.primaryRule.z(phi);
                    exponentP = keyParts.primaryRule.z(pMinusOne);
                    exponentQ = keyParts.primaryRule.z(qMinusOne);
                    keyParts.fallbackRule = primeQ.z(keyParts.secondaryRule);
                    if ((privateExponent.U() + 7) / 8 == KeySizeValue / 8)
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Fixed identifiers reported through the RSA base class; they stay the same whatever
        /// padding or hash a call uses.
        /// </summary>
        public override string KeyExchangeAlgorithm
        {
            get
            {
                return "RSA-PKCS1-KeyEx";
            }
        }
        public override string SignatureAlgorithm
        {
            get
            {
                return "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
            }
        }
        ~CustomRsa()
        {
            Dispose(false);
        }
        protected override void Dispose(bool disposing)
        {
        }
        /// <summary>
        /// Fills the fixed label-hash and prefix tables once, before any instance exists; all
        /// instances share them.
        /// </summary>
        static CustomRsa()
        {
            emptySha1Hash = new byte[] { 218, 57, 163, 238, 94, 107, 75, 13, 50, 85, 191, 239, 149, 96, 24, 144, 175, 216, 7, 9 };
            emptySha224Hash = new byte[] { 209, 74, 2, 140, 42, 58, 43, 201, 71, 97, 2, 187, 40, 130, 52, 196, 21, 162, 176, 31, 130, 142, 166, 42, 197, 179, 228, 47 };
            emptySha256Hash = new byte[] { 227, 176, 196, 66, 152, 252, 28, 20, 154, 251, 244, 200, 153, 111, 185, 36, 39, 174, 65, 228, 100, 155, 147, 76, 164, 149, 153, 27, 120, 82, 184, 85 };
            emptySha384Hash = new byte[] { 56, 176, 96, 167, 81, 172, 150, 56, 76, 217, 50, 126, 177, 177, 227, 106, 33, 253, 183, 17, 20, 190, 7, 67, 76, 12, 199, 191, 99, 246, 225, 218, 39, 78, 222, 191, 231, 111, 101, 251, 213, 26, 210, 241, 72, 152, 185, 91 };
            emptySha512Hash = new byte[] { 207, 131, 225, 53, 126, 239, 184, 189, 241, 84, 40, 80, 214, 109, 128, 7, 214, 32, 228, 5, 11, 87, 21, 220, 131, 244, 169, 33, 211, 108, 233, 206, 71, 208, 209, 60, 93, 133, 242, 176, 255, 131, 24, 210, 135, 126, 236, 47, 99, 185, 49, 189, 71, 65, 122, 129, 165, 56, 50, 122, 249, 39, 218, 62 };
            md2Prefix = new byte[] { 48, 32, 48, 12, 6, 8, 42, 134, 72, 134, 247, 13, 2, 2, 5, 0, 4, 16 };
            md5Prefix = new byte[] { 48, 32, 48, 12, 6, 8, 42, 134, 72, 134, 247, 13, 2, 5, 5, 0, 4, 16 };
            sha1Prefix = new byte[] { 48, 33, 48, 9, 6, 5, 43, 14, 3, 2, 26, 5, 0, 4, 20 };
            sha256Prefix = new byte[] { 48, 49, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 1, 5, 0, 4, 32 };
            sha384Prefix = new byte[] { 48, 65, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 2, 5, 0, 4, 48 };
            sha512Prefix = new byte[] { 48, 81, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 3, 5, 0, 4, 64 };
            sha224Prefix = new byte[] { 48, 45, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 4, 5, 0, 4, 28 };
            ripemd160Prefix = new byte[] { 48, 33, 48, 9, 6, 5, 43, 36, 3, 2, 1, 5, 0, 4, 20 };
            md5Sha1Prefix = new byte[] { 36 };
            noPrefix = new byte[0];
        }
    }
}
