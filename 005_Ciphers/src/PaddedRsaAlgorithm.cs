/*
 * Implements RSA on top of CipherKey numbers: key generation, import and export of RSAParameters,
 * PKCS#1 v1.5 and OAEP encryption and decryption, and PKCS#1 v1.5 and PSS signatures. Each padding
 * routine builds or parses a block of keyLength bytes and hands it to ApplyPublicKey (encrypt,
 * verify) or ApplyPrivateKey (decrypt, sign), and both read the shared key fields modulus,
 * publicExponent, privateExponent, primeP and crtParams. Most public members are thin wrappers
 * that resolve a hash, pick the padding and pass a new RNGCryptoServiceProvider where random bytes
 * are needed. Key fields are filled by ImportParameters, or created lazily by ExportParameters or
 * ExportKey while modulus is still null, and ClearKeys empties them again.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using CryptoBridge = Asn1Codec.CryptoHelper3;
namespace Ciphers
{
    /// <summary>
    /// Overrides DecryptValue, EncryptValue, ExportParameters and ImportParameters of RSA, so
    /// framework code that holds it as an RSA reaches the PKCS#1 v1.5 paths below; the legal and
    /// default key sizes are set in the constructor.
    /// </summary>
    sealed class PaddedRsaAlgorithm : RSA
    {
        /// <summary>
        /// Shared text for both failure exits of DecryptPkcs1, so a bad length and bad padding
        /// raise the same message.
        /// </summary>
        private const string InvalidCipherTextMessage = "Invalid cipher text. The data may not have been encrypted with the public key corresponding to the specified private key data.";
        /// <summary>
        /// Label hashes used by OAEP when no label is given, picked by hash length in DecryptOaep
        /// and EncryptOaep; filled once in the static constructor.
        /// </summary>
        private static byte[] Sha1EmptyHash;
        private static byte[] Sha224EmptyHash;
        private static byte[] Sha256EmptyHash;
        private static byte[] Sha384EmptyHash;
        private static byte[] Sha512EmptyHash;
        /// <summary>
        /// Prefixes that SignPkcs1 writes in front of the hash and VerifyPkcs1 compares; the last
        /// byte of each must equal the hash length, which both methods check before padding.
        /// </summary>
        private static byte[] Md2DigestInfo;
        private static byte[] Md5DigestInfo;
        private static byte[] Sha1DigestInfo;
        private static byte[] Sha256DigestInfo;
        private static byte[] Sha384DigestInfo;
        private static byte[] Sha512DigestInfo;
        private static byte[] Sha224DigestInfo;
        private static byte[] Ripemd160DigestInfo;
        /// <summary>
        /// One byte long, so SignPkcs1 and VerifyPkcs1 recognise it by reference and write or skip
        /// no prefix; EmptyDigestInfo has length zero and makes SignPkcs1 skip the hash size check.
        /// </summary>
        private static byte[] Md5Sha1DigestInfo;
        private static byte[] EmptyDigestInfo;
        /// <summary>
        /// Null until a key is imported or generated; every padding routine throws "RSA parameters
        /// not set" while it is null, and its U() value also sets KeySizeValue on import.
        /// </summary>
        private CipherKey modulus;
        private CipherKey publicExponent;
        /// <summary>
        /// Used by ApplyPrivateKey only when the CRT values in primeP and crtParams are incomplete.
        /// </summary>
        private CipherKey privateExponent;
        /// <summary>
        /// Exported as RSAParameters.P; needed together with all four crtParams elements for the
        /// CRT branch of ApplyPrivateKey.
        /// </summary>
        private CipherKey primeP;
        /// <summary>
        /// When true, ImportParameters rejects a modulus whose U() value is outside
        /// LegalKeySizesValue; when false any size is accepted.
        /// </summary>
        private bool strictKeySize;
        /// <summary>
        /// Holds the remaining private parts; ExportParameters maps FirstElement to Q,
        /// SecondElement to InverseQ, ThirdElement to DP and FourthElement to DQ.
        /// </summary>
        private Asn1BitStringElement.ElementGroup crtParams;
        /// <summary>
        /// Picks the DigestInfo prefix from the runtime type of the hash object; the tests run in
        /// order and the first match wins, and a type matching none of them throws "Unsupported
        /// hash.".
        /// </summary>
        private static byte[] GetDigestInfo(HashAlgorithm hash)
        {
            if (hash is Md5Hasher)
            {
                return Md5DigestInfo;
            }
            else if (hash is Asn1Codec.Md2Hash)
            {
                return Md2DigestInfo;
            }
            else if (hash is Sha1Algorithm)
            {
                return Sha1DigestInfo;
            }
            else if (hash is Sha224Algorithm)
            {
                return Sha224DigestInfo;
            }
            else if (hash is Sha256Algorithm)
            {
                return Sha256DigestInfo;
            }
            else if (hash is Sha384)
            {
                return Sha384DigestInfo;
            }
            else if (hash is Sha512Base)
            {
                return Sha512DigestInfo;
            }
            else if (hash is Asn1Codec.CombinedHashAlgorithm)
            {
                return Md5Sha1DigestInfo;
            }
            else if (hash is Asn1Codec.Ripemd160Hash)
            {
                return Ripemd160DigestInfo;
            }
            throw new CryptographicException("Unsupported hash.");
        }
        /// <summary>
        /// Name-based counterpart of GetDigestInfo: a null name selects the SHA1 prefix, RIPEMD160
        /// accepts two spellings, and any other unmatched name throws.
        /// </summary>
        private static byte[] GetDigestInfoByName(string name)
        {
            if (name != null)
            {
                // The name is passed through OtherPrimeInfoList.FormatText before any comparison;
                // a null name skips this and falls to the SHA1 default below.
                name = OtherPrimeInfoList.FormatText<string>(name, 74, 47);
            }
            if (name == null || ObjectStack.AreStringsEqual<string, string>(name, "SHA1", 976, 942))
            {
                return Sha1DigestInfo;
            }
            else if (ObjectStack.AreStringsEqual<string, string>(name, "MD5", 174, 208))
            {
                return Md5DigestInfo;
            }
            else if (ObjectStack.AreStringsEqual<string, string>(name, "MD2", 407, 489))
            {
                return Md2DigestInfo;
            }
            else if (ObjectStack.AreStringsEqual<string, string>(name, "SHA256", 548, 602))
            {
                return Sha256DigestInfo;
            }
            else if (ObjectStack.AreStringsEqual<string, string>(name, "SHA384", 249, 135))
            {
                return Sha384DigestInfo;
            }
            else if (ObjectStack.AreStringsEqual<string, string>(name, "SHA512", 546, 604))
            {
                return Sha512DigestInfo;
            }
            else if (ObjectStack.AreStringsEqual<string, string>(name, "SHA224", 343, 297))
            {
                return Sha224DigestInfo;
            }
            else if (ObjectStack.AreStringsEqual<string, string>(name, "RIPEMD160", 617, 535) || ObjectStack.AreStringsEqual<string, string>(name, "RIPEMD-160", 357, 283))
            {
                return Ripemd160DigestInfo;
            }
            else if (name.Equals("MD5SHA1"))
            {
                return Md5Sha1DigestInfo;
            }
            throw new CryptographicException("Unsupported hash.");
        }
        /// <summary>
        /// Accepts either a hash name, which CryptoBridge.CreateHashTransform turns into an
        /// instance, or a ready HashAlgorithm; null throws ArgumentNullException and any other type
        /// throws ArgumentException.
        /// </summary>
        private static HashAlgorithm ResolveHash(object hash)
        {
            HashAlgorithm algorithm;
            if (hash == null)
            {
                throw new ArgumentNullException("halg");
            }
            else if (hash is string)
            {
                algorithm = (HashAlgorithm)CryptoBridge.CreateHashTransform((string)hash);
            }
            else if (hash is HashAlgorithm)
            {
                algorithm = (HashAlgorithm)hash;
            }
            else
            {
                throw new ArgumentException("RSA requires a hash.");
            }
            return algorithm;
        }
        /// <summary>
        /// Non-strict by default, so imported moduli of any size are accepted.
        /// </summary>
        public PaddedRsaAlgorithm() : this(false)
        {
        }
        /// <summary>
        /// Sets all key fields to null so the first export generates a key; legal sizes are 384 to
        /// 4096 in steps of 8 and the default KeySizeValue is 1024.
        /// </summary>
        public PaddedRsaAlgorithm(bool strict)
        {
            crtParams = new Asn1BitStringElement.ElementGroup();
            modulus = null;
            publicExponent = null;
            privateExponent = null;
            primeP = null;
            KeySizes[] legalSizes;
            crtParams.FirstElement = null;
            crtParams.SecondElement = null;
            crtParams.ThirdElement = null;
            crtParams.FourthElement = null;
            strictKeySize = false;
            strictKeySize = strict;
            legalSizes = new KeySizes[1];
            legalSizes[0] = new KeySizes(384, 4096, 8);
            LegalKeySizesValue = legalSizes;
            KeySizeValue = 1024;
        }
        /// <summary>
        /// Public-key operation used by encryption and by signature checks; the result is
        /// left-padded with zeros to KeySizeValue / 8 bytes, so a 1024-bit key turns a 127-byte
        /// result into 128 bytes.
        /// </summary>
        private byte[] ApplyPublicKey(byte[] data)
        {
            if (modulus == null || publicExponent == null)
            {
                throw new CryptographicException("RSA parameters not set (public key data missing).");
            }
            CipherKey input = new CipherKey(1, data);
            byte[] result = CryptoBridge.ToUnsignedByteArray(input.j(publicExponent, modulus));
            if (result.Length < KeySizeValue / 8)
            {
                byte[] padded = new byte[KeySizeValue / 8];
                NetworkHelpers.CopyBytes(result, 0, padded, padded.Length - result.Length, result.Length);
                result = padded;
            }
            return result;
        }
        private byte[] ApplyPrivateKey(byte[] data)
        {
            // Requires either privateExponent with modulus, or primeP with FirstElement and
            // SecondElement; otherwise no private operation is possible.
            if (!(privateExponent != null && modulus != null || primeP != null && crtParams.FirstElement != null && crtParams.SecondElement != null))
            {
                throw new CryptographicException("RSA parameters not set (private key data missing).");
            }
            CipherKey input = new CipherKey(1, data);
            byte[] result = null;
            // The CRT branch needs primeP and all four crtParams elements; importing only P and Q
            // without D leaves DP and DQ null, so that key takes the check at the top yet fails in
            // the final else.
            if (crtParams.ThirdElement != null && crtParams.FourthElement != null && primeP != null && crtParams.FirstElement != null && crtParams.SecondElement != null)
            {
                // ThirdElement (DP) is used with primeP and FourthElement (DQ) with FirstElement
                // (Q); the two results are combined with SecondElement (InverseQ) and Q into one
                // value.
                CipherKey resultP = input.j(crtParams.ThirdElement, primeP);
                CipherKey resultQ = input.j(crtParams.FourthElement, crtParams.FirstElement);
                CipherKey difference = resultP.a(resultQ);
                CipherKey coefficient = difference.D(crtParams.SecondElement).U(primeP);
                CipherKey product = crtParams.FirstElement.D(coefficient);
                CipherKey combined = resultQ.E(product);
                result = combined.Yd();
            }
            else if (privateExponent != null && modulus != null)
            {
                // Plain path with privateExponent and modulus, taken when any CRT value is
                // missing.
                result = input.j(privateExponent, modulus).Yd();
            }
            else
            {
                throw new CryptographicException("RSA parameters not set (private key data missing).");
            }
            // Drops one leading zero byte from the result; callers restore the full width with
            // PadToLength or by copying into a keyLength buffer.
            if (result[0] == 0)
            {
                byte[] trimmed = new byte[result.Length - 1];
                Array.Copy(result, 1, trimmed, 0, trimmed.Length);
                result = trimmed;
            }
            return result;
        }
        /// <summary>
        /// Reverses EncryptOaep: private-key operation, then unmasking of the seed and data block,
        /// then checks on the first byte, the label hash and the 0x01 separator before the message
        /// is cut out.
        /// </summary>
        internal byte[] DecryptOaep(byte[] data, byte[] label, object hash, string mgfHashName)
        {
            if (data == null)
            {
                throw new ArgumentNullException("rgb");
            }
            else if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            // SHA-1 length is the default when no hash is given, which also makes SHA1 hash a
            // non-empty label below.
            int hashLength = 20;
            HashAlgorithm hashAlgorithm = null;
            if (hash != null)
            {
                hashAlgorithm = ResolveHash(hash);
                hashLength = CryptoBridge.GetHashSize(hashAlgorithm) / 8;
            }
            // keyLength rounds modulus.U() up to whole bytes, for example (1023 + 7) / 8 = 128.
            int keyLength = (modulus.U() + 7) / 8;
            // The block needs a zero byte, a seed and a label hash, each hashLength long, plus the
            // 0x01 separator; with SHA-1 the key must have at least 42 bytes.
            if (keyLength < 2 * hashLength + 2)
            {
                throw new CryptographicException("RSA key too short.");
            }
            byte[] decrypted = ApplyPrivateKey(data);
            if (decrypted.Length > keyLength)
            {
                throw new CryptographicException("Invalid cipher text length.");
            }
            byte[] encoded = new byte[keyLength];
            // Right-aligns the decrypted value in a keyLength buffer, restoring the leading zero
            // that ApplyPrivateKey strips.
            Array.Copy(decrypted, 0, encoded, keyLength - decrypted.Length, decrypted.Length);
            ByteTransform mgf = new Pbkdf1DeriveBytes();
            // An empty or null name keeps the transform's own hash; an exception from
            // SetHashAlgorithmName is swallowed, so an unknown name does not stop decryption.
            if (!Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(mgfHashName))
            {
                try
                {
                    ((Pbkdf1DeriveBytes)mgf).SetHashAlgorithmName(mgfHashName);
                }
                catch (Exception)
                {
                }
            }
            // The masked data block follows the first byte and the masked seed; with keyLength 128
            // and hashLength 20 it is 107 bytes, copied from offset 21.
            byte[] maskedDb = new byte[keyLength - hashLength - 1];
            Array.Copy(encoded, hashLength + 1, maskedDb, 0, keyLength - hashLength - 1);
            // The seed mask is derived from the still-masked data block, which is why maskedDb is
            // unmasked only after the seed is recovered.
            byte[] seedMask = ((Pbkdf1DeriveBytes)mgf).Transform(maskedDb, hashLength);
            byte[] seed = new byte[hashLength];
            for (int i = 0; i < hashLength; i++)
            {
                seed[i] = (byte)(encoded[i + 1] ^ seedMask[i]);
            }
            byte[] dbMask = ((Pbkdf1DeriveBytes)mgf).Transform(seed, maskedDb.Length);
            for (int i = 0; i < maskedDb.Length; i++)
            {
                maskedDb[i] ^= dbMask[i];
            }
            // Errors are gathered with bitwise OR into invalid and checked once: a nonzero first
            // byte, a label hash mismatch or a missing 0x01 all end in one exception.
            int invalid = encoded[0];
            byte[] labelHash = null;
            // Without a label the stored empty-label hash is picked by length; a length other than
            // 20, 28, 32, 48 or 64 falls back to the SHA-1 value.
            if (label == null || label.Length <= 0)
            {
                if (hashLength == 20)
                {
                    labelHash = Sha1EmptyHash;
                }
                else if (hashLength == 28)
                {
                    labelHash = Sha224EmptyHash;
                }
                else if (hashLength == 32)
                {
                    labelHash = Sha256EmptyHash;
                }
                else if (hashLength == 48)
                {
                    labelHash = Sha384EmptyHash;
                }
                else if (hashLength == 64)
                {
                    labelHash = Sha512EmptyHash;
                }
                else
                {
                    labelHash = Sha1EmptyHash;
                }
            }
            else
            {
                if (hashAlgorithm != null)
                {
                    labelHash = WideStateCipher.HashBytes<HashAlgorithm>(hashAlgorithm, label, '\u010D', 326);
                }
                else
                {
                    labelHash = SHA1.Create().ComputeHash(label);
                }
            }
            for (int i = 0; i < hashLength; i++)
            {
                invalid |= maskedDb[i] ^ labelHash[i];
            }
            int index = hashLength;
            // Skips the zero padding that follows the label hash; the scan stops at keyLength -
            // hashLength - 2, the last index of maskedDb, so index never leaves the array.
            while (index < keyLength - hashLength - 2 && maskedDb[index] == 0)
            {
                index++;
            }
            // The byte after the zeros must be exactly 1; any other value, including a run of
            // zeros up to the end, marks the text invalid.
            invalid |= maskedDb[index] ^ 1;
            if (invalid != 0)
            {
                throw new CryptographicException("Invalid cipher text length.");
            }
            // The message starts just after the 0x01 byte and runs to the end of maskedDb; it may
            // be empty.
            index++;
            byte[] message = new byte[maskedDb.Length - index];
            Array.Copy(maskedDb, index, message, 0, maskedDb.Length - index);
            return message;
        }
        /// <summary>
        /// PKCS#1 v1.5 decryption: after the private-key operation the block must read 0x00 0x02,
        /// at least eight nonzero padding bytes, a zero separator, then the message.
        /// </summary>
        internal byte[] DecryptPkcs1(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("rgb");
            }
            else if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            int keyLength = (modulus.U() + 7) / 8;
            // Eleven bytes is the smallest block that holds the two header bytes, eight padding
            // bytes and the separator.
            if (keyLength < 11)
            {
                throw new CryptographicException("RSA key too short to decrypt message.");
            }
            byte[] decrypted = ApplyPrivateKey(data);
            if (decrypted.Length > keyLength)
            {
                throw new CryptographicException(InvalidCipherTextMessage);
            }
            byte[] encoded = this.PadToLength(decrypted, keyLength);
            // invalid becomes nonzero if the first byte is not 0 or the second is not 2.
            int invalid = (encoded[0] & 255) | ((encoded[1] & 255) ^ 2);
            int separator = 0;
            int found = 0;
            // Finds the first zero byte from index 2 on without data-dependent branches; the loop
            // always runs to keyLength.
            for (int i = 2; i < keyLength; i++)
            {
                // For byte 0, (0 - 1) >> 31 is -1 and the mask gives 1; for bytes 1 to 255 the
                // difference is not negative and the result is 0.
                int isZero = (((encoded[i] & 255) - 1) >> 31) & 1;
                // first is 1 only at the first zero byte, because found is still 0 there and
                // becomes 1 afterwards.
                int first = isZero & ~found & 1;
                // -1 AND i equals i, so separator takes the index of the first zero and keeps it;
                // for later zeros first is 0 and nothing is added.
                separator |= -first & i;
                found |= isZero;
            }
            // No zero byte at all sets invalid.
            invalid |= found ^ 1;
            // A separator below index 10 means fewer than eight padding bytes; for 9, (9 - 10) >>
            // 31 is -1 and the mask gives 1, for 10 it gives 0.
            invalid |= ((separator - 10) >> 31) & 1;
            if (invalid != 0)
            {
                throw new CryptographicException(InvalidCipherTextMessage);
            }
            // The message is everything after the separator, for example 128 - 100 - 1 = 27 bytes
            // when the zero sits at index 100.
            byte[] message = new byte[keyLength - separator - 1];
            Array.Copy(encoded, separator + 1, message, 0, message.Length);
            return message;
        }
        /// <summary>
        /// Uses the defaults: no label, the SHA-1 length and the transform's own hash for OAEP.
        /// </summary>
        public byte[] DecryptMessage(byte[] data, bool useOaep)
        {
            byte[] result = this.DecryptMessageWithOptions(data, useOaep, (byte[])null, (object)null, (string)null);
            return result;
        }
        /// <summary>
        /// Selects OAEP or PKCS#1 v1.5; label, hash and mgfHashName only matter for OAEP.
        /// </summary>
        public byte[] DecryptMessageWithOptions(byte[] data, bool useOaep, byte[] label, object hash, string mgfHashName)
        {
            byte[] result;
            if (useOaep)
            {
                result = DecryptOaep(data, label, hash, mgfHashName);
            }
            else
            {
                result = DecryptPkcs1(data);
            }
            return result;
        }
        /// <summary>
        /// Framework entry point; always uses PKCS#1 v1.5 padding.
        /// </summary>
        public override byte[] DecryptValue(byte[] rgb)
        {
            byte[] result = DecryptPkcs1(rgb);
            return result;
        }
        /// <summary>
        /// Builds the OAEP block 0x00, masked seed, masked data block (label hash, padding, 0x01,
        /// message) and applies the public key.
        /// </summary>
        internal byte[] EncryptOaep(byte[] data, byte[] padding, RandomNumberGenerator rng, byte[] label, object hash, string mgfHashName)
        {
            if (data == null)
            {
                throw new ArgumentNullException("rgb");
            }
            else if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            int hashLength = 20;
            HashAlgorithm hashAlgorithm = null;
            if (hash != null)
            {
                hashAlgorithm = ResolveHash(hash);
                hashLength = CryptoBridge.GetHashSize(hashAlgorithm) / 8;
            }
            int keyLength = (modulus.U() + 7) / 8;
            // With keyLength 128 and a 20-byte hash at most 128 - 40 - 2 = 86 message bytes fit.
            if (data.Length > keyLength - 2 * hashLength - 2)
            {
                throw new CryptographicException("Message too long.");
            }
            byte[] db = new byte[keyLength - hashLength - 1];
            byte[] labelHash = null;
            if (label == null || label.Length <= 0)
            {
                if (hashLength == 20)
                {
                    labelHash = Sha1EmptyHash;
                }
                else if (hashLength == 28)
                {
                    labelHash = Sha224EmptyHash;
                }
                else if (hashLength == 32)
                {
                    labelHash = Sha256EmptyHash;
                }
                else if (hashLength == 48)
                {
                    labelHash = Sha384EmptyHash;
                }
                else if (hashLength == 64)
                {
                    labelHash = Sha512EmptyHash;
                }
                else
                {
                    labelHash = Sha1EmptyHash;
                }
            }
            else
            {
                if (hashAlgorithm != null)
                {
                    labelHash = WideStateCipher.HashBytes<HashAlgorithm>(hashAlgorithm, label, '\u01D3', 408);
                }
                else
                {
                    labelHash = SHA1.Create().ComputeHash(label);
                }
            }
            // The data block starts with the label hash and is hashLength bytes long up to the
            // padding.
            int position = 0;
            Array.Copy(labelHash, 0, db, position, labelHash.Length);
            position += hashLength;
            // Padding bytes between the label hash and the 0x01 byte; for keyLength 128,
            // hashLength 20 and a 10-byte message it is 76, so 0x01 lands at index 96 and the
            // message fills 97 through 106.
            int paddingLength = keyLength - data.Length - 2 * hashLength - 2;
            // Caller-supplied padding bytes are copied in, cut to paddingLength when longer;
            // without them, or when shorter, the rest stays zero as the new array was.
            if (paddingLength > 0 && padding != null)
            {
                if (padding.Length <= paddingLength)
                {
                    Array.Copy(padding, 0, db, position, padding.Length);
                }
                else
                {
                    Array.Copy(padding, 0, db, position, paddingLength);
                }
            }
            position += paddingLength;
            db[position++] = 1;
            Array.Copy(data, 0, db, position, data.Length);
            ByteTransform mgf = new Pbkdf1DeriveBytes();
            if (!Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(mgfHashName))
            {
                try
                {
                    ((Pbkdf1DeriveBytes)mgf).SetHashAlgorithmName(mgfHashName);
                }
                catch (Exception)
                {
                }
            }
            // A fresh random seed of hashLength bytes from the caller's generator; it masks the
            // data block and is itself masked below.
            byte[] seed = CryptoBridge.GetRandomBytes(rng, hashLength);
            byte[] dbMask = ((Pbkdf1DeriveBytes)mgf).Transform(seed, db.Length);
            for (int i = 0; i < db.Length; i++)
            {
                db[i] ^= dbMask[i];
            }
            // The seed mask is taken from the already masked data block, the order DecryptOaep
            // reverses.
            byte[] seedMask = ((Pbkdf1DeriveBytes)mgf).Transform(db, hashLength);
            for (int i = 0; i < hashLength; i++)
            {
                seed[i] ^= seedMask[i];
            }
            // encoded[0] is left zero, so the block starts 0x00, then the masked seed at 1, then
            // the masked data block at hashLength + 1, filling exactly keyLength bytes.
            byte[] encoded = new byte[keyLength];
            Array.Copy(seed, 0, encoded, 1, hashLength);
            Array.Copy(db, 0, encoded, hashLength + 1, db.Length);
            byte[] result = this.ApplyPublicKey(encoded);
            return result;
        }
        /// <summary>
        /// PKCS#1 v1.5 encryption: block 0x00 0x02, nonzero random bytes, a zero separator, then
        /// the message at the end.
        /// </summary>
        internal byte[] EncryptPkcs1(byte[] data, RandomNumberGenerator rng)
        {
            if (data == null)
            {
                throw new ArgumentNullException("rgb");
            }
            else if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            int keyLength = (modulus.U() + 7) / 8;
            // Keeps room for the two header bytes, eight padding bytes and the separator.
            if (data.Length > keyLength - 11)
            {
                throw new CryptographicException("Message too long.");
            }
            byte[] encoded = new byte[keyLength];
            encoded[1] = 2;
            CryptoBridge.FillRandomBytesRange(encoded, 2, keyLength - data.Length - 3);
            // Turns any zero in positions 2 through keyLength - data.Length - 2 into 1, so the
            // first zero DecryptPkcs1 finds is the separator at keyLength - data.Length - 1; with
            // keyLength 128 and a 20-byte message that is index 107 and the message starts at 108.
            for (int i = 2; i < keyLength - data.Length - 1; i++)
            {
                if (encoded[i] == 0)
                {
                    encoded[i] = 1;
                }
            }
            Array.Copy(data, 0, encoded, keyLength - data.Length, data.Length);
            byte[] result = this.ApplyPublicKey(encoded);
            return result;
        }
        /// <summary>
        /// Uses no label and default hashes when OAEP is chosen.
        /// </summary>
        public byte[] EncryptMessage(byte[] data, bool useOaep)
        {
            byte[] result = this.EncryptMessageWithOptions(data, useOaep, (byte[])null, (object)null, (string)null);
            return result;
        }
        /// <summary>
        /// Each call creates its own RNGCryptoServiceProvider; OAEP gets null padding, so its
        /// padding area stays zero.
        /// </summary>
        public byte[] EncryptMessageWithOptions(byte[] data, bool useOaep, byte[] label, object hash, string mgfHashName)
        {
            byte[] result;
            if (useOaep)
            {
                result = this.EncryptOaep(data, null as byte[], (RandomNumberGenerator)new RNGCryptoServiceProvider(), label, hash, mgfHashName);
            }
            else
            {
                result = EncryptPkcs1(data, (RandomNumberGenerator)new RNGCryptoServiceProvider());
            }
            return result;
        }
        /// <summary>
        /// Framework entry point; always PKCS#1 v1.5 with a new random source.
        /// </summary>
        public override byte[] EncryptValue(byte[] rgb)
        {
            byte[] result = EncryptPkcs1(rgb, (RandomNumberGenerator)new RNGCryptoServiceProvider());
            return result;
        }
        /// <summary>
        /// Generates a key with GenerateKeyFromRange when none is set, unless skipGeneration is
        /// true; then builds the parameters through Model.i.
        /// </summary>
        public RSAParameters ExportKey(bool includePrivateParameters, bool skipGeneration)
        {
            RSAParameters parameters;
            if (modulus == null && !skipGeneration)
            {
                GenerateKeyFromRange();
            }
            parameters = Model.i<RSA>(this, includePrivateParameters, 416, 488);
            return parameters;
        }
        /// <summary>
        /// Creates a key with GenerateKey on first use, so exporting an empty instance never
        /// returns a null modulus.
        /// </summary>
        public override RSAParameters ExportParameters(bool includePrivateParameters)
        {
            RSAParameters parameters;
            if (modulus == null)
            {
                GenerateKey();
            }
            parameters = new RSAParameters();
            parameters.Modulus = modulus.Yd();
            // The public exponent is exported even when only D was imported, in which case the
            // conversion gets a null value.
            parameters.Exponent = CryptoBridge.ToUnsignedByteArray(publicExponent);
            if (includePrivateParameters)
            {
                // D and the CRT parts are included only on request.
                parameters.P = CryptoBridge.ToUnsignedByteArray(primeP);
                parameters.Q = CryptoBridge.ToUnsignedByteArray(crtParams.FirstElement);
                parameters.DP = CryptoBridge.ToUnsignedByteArray(crtParams.ThirdElement);
                parameters.DQ = CryptoBridge.ToUnsignedByteArray(crtParams.FourthElement);
                parameters.InverseQ = CryptoBridge.ToUnsignedByteArray(crtParams.SecondElement);
                parameters.D = CryptoBridge.ToUnsignedByteArray(privateExponent);
            }
            return parameters;
        }
        /// <summary>
        /// Validates the modulus and exponents, then replaces all key fields; missing DP, DQ or
        /// InverseQ are derived from D, P and Q where those are present.
        /// </summary>
        public override void ImportParameters(RSAParameters parameters)
        {
            CipherKey modulusValue = null;
            CipherKey exponentValue = null;
            CipherKey privateValue = null;
            if (parameters.Modulus == null)
            {
                throw new CryptographicException("Missing RSA parameter: Modulus.");
            }
            modulusValue = new CipherKey(1, parameters.Modulus);
            // The modulus is compared with CipherKey.t and rejected on a match, as the message
            // states.
            if (AesKeyDeriver.ObjectsEqual<object, object>(modulusValue, CipherKey.t, '\u0007', 3))
            {
                throw new CryptographicException("Invalid RSA parameter: Modulus cannot be zero.");
            }
            else if (parameters.Exponent == null && parameters.D == null)
            {
                throw new CryptographicException("Missing RSA parameters: Public or Private exponent must be present.");
            }
            if (parameters.Exponent != null)
            {
                exponentValue = new CipherKey(1, parameters.Exponent);
                if (AesKeyDeriver.ObjectsEqual<object, object>(exponentValue, CipherKey.t, '\u026E', 618))
                {
                    throw new CryptographicException("Invalid RSA parameter: Exponent cannot be zero.");
                }
            }
            if (parameters.D != null)
            {
                privateValue = new CipherKey(1, parameters.D);
                if (AesKeyDeriver.ObjectsEqual<object, object>(privateValue, CipherKey.t, '\u00C6', 194))
                {
                    throw new CryptographicException("Invalid RSA paramete: D cannot be zero.");
                }
            }
            // The size check runs only in strict mode, against the 384 to 4096 range set in the
            // constructor.
            if (strictKeySize && !CryptoBridge.IsValidKeySize(LegalKeySizesValue, modulusValue.U()))
            {
                CryptoBridge.ThrowInvalidKeySize(LegalKeySizesValue);
            }
            // KeySizeValue follows the imported modulus, so ApplyPublicKey pads to the new size
            // from here on.
            KeySizeValue = modulusValue.U();
            modulus = modulusValue;
            publicExponent = exponentValue;
            privateExponent = privateValue;
            // CRT parts from an earlier import or generation are cleared first. Empty arrays
            // count as absent for every CRT part.
            primeP = null;
            crtParams.FirstElement = null;
            crtParams.SecondElement = null;
            crtParams.ThirdElement = null;
            crtParams.FourthElement = null;
            if (parameters.P != null && parameters.P.Length > 0)
            {
                primeP = new CipherKey(1, parameters.P);
            }
            if (parameters.Q != null && parameters.Q.Length > 0)
            {
                crtParams.FirstElement = new CipherKey(1, parameters.Q);
            }
            if (parameters.DP != null && parameters.DP.Length > 0)
            {
                crtParams.ThirdElement = new CipherKey(1, parameters.DP);
            }
            else if (privateExponent != null && primeP != null)
            {
                crtParams.ThirdElement = privateExponent.U(primeP.a(CipherKey.P));
            }
            if (parameters.DQ != null && parameters.DQ.Length > 0)
            {
                crtParams.FourthElement = new CipherKey(1, parameters.DQ);
            }
            else if (privateExponent != null && crtParams.FirstElement != null)
            {
                crtParams.FourthElement = privateExponent.U(crtParams.FirstElement.a(CipherKey.P));
            }
            if (parameters.InverseQ != null && parameters.InverseQ.Length > 0)
            {
                crtParams.SecondElement = new CipherKey(1, parameters.InverseQ);
            }
            else if (primeP != null && crtParams.FirstElement != null)
            {
                crtParams.SecondElement = crtParams.FirstElement.M(primeP);
            }
        }
        /// <summary>
        /// PKCS#1 v1.5 signature block: 0x00 0x01, 0xFF bytes, a zero byte, the DigestInfo prefix
        /// and the hash, then the private-key operation.
        /// </summary>
        private byte[] SignPkcs1(byte[] hash, byte[] digestInfo)
        {
            if (hash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            else if (digestInfo.Length > 0 && hash.Length != digestInfo[digestInfo.Length - 1])
            {
                throw new CryptographicException("Hash size invalid.");
            }
            else if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            int keyLength = (modulus.U() + 7) / 8;
            // Eleven bytes cover the header, at least eight 0xFF bytes and the separator.
            if (keyLength < digestInfo.Length + hash.Length + 11)
            {
                throw new CryptographicException("RSA key too short to sign message.");
            }
            byte[] encoded = new byte[keyLength];
            encoded[1] = 1;
            if (digestInfo != Md5Sha1DigestInfo)
            {
                // With keyLength 128, a 19-byte prefix and a 32-byte hash, digestStart is 77: 0xFF
                // fills 2 through 75, index 76 stays zero, the prefix fills 77 through 95 and the
                // hash 96 through 127.
                int digestStart = keyLength - digestInfo.Length - hash.Length;
                for (int i = 2; i < digestStart - 1; i++)
                {
                    encoded[i] = 255;
                }
                Array.Copy(digestInfo, 0, encoded, digestStart, digestInfo.Length);
                Array.Copy(hash, 0, encoded, digestStart + digestInfo.Length, hash.Length);
            }
            else
            {
                // The one-byte Md5Sha1 prefix is not written; for a 36-byte hash and keyLength
                // 128, paddingLength is 89, 0xFF fills 2 through 90, index 91 stays zero and the
                // hash starts at 92.
                int paddingLength = keyLength - hash.Length - 3;
                for (int i = 2; i < paddingLength + 2; i++)
                {
                    encoded[i] = 255;
                }
                Array.Copy(hash, 0, encoded, paddingLength + 3, hash.Length);
            }
            byte[] signature = ApplyPrivateKey(encoded);
            // Restores the leading zero bytes ApplyPrivateKey may drop, so signatures always have
            // keyLength bytes.
            byte[] result = this.PadToLength(signature, keyLength);
            return result;
        }
        /// <summary>
        /// Left-pads with zeros up to length; a longer or equal array is returned unchanged, not
        /// trimmed.
        /// </summary>
        private byte[] PadToLength(byte[] data, int length)
        {
            if (data.Length < length)
            {
                byte[] padded = new byte[length];
                Array.Copy(data, 0, padded, length - data.Length, data.Length);
                data = padded;
            }
            return data;
        }
        /// <summary>
        /// PSS signing: EncodePss builds a block for modulus.U() - 1 bits, the private key is
        /// applied and the signature is padded to keyLength bytes.
        /// </summary>
        private byte[] SignPss(byte[] hash, object hashAlgorithm, string mgfHashName, int saltLength, RandomNumberGenerator rng)
        {
            if (mgfHashName == null || AtomFeedWriter3.GetStringLength<string>(mgfHashName, '+', 87) == 0)
            {
                throw new ArgumentNullException("mgf1HashAlg");
            }
            else if (hash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            else if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            byte[] encoded = EncodePss(hash, hashAlgorithm, mgfHashName, modulus.U() - 1, saltLength, rng);
            byte[] signature = ApplyPrivateKey(encoded);
            int keyLength = (modulus.U() + 7) / 8;
            byte[] result = this.PadToLength(signature, keyLength);
            return result;
        }
        /// <summary>
        /// Builds the PSS block: maskedDB, the hash over eight zero bytes, the message hash and the
        /// salt, then the fixed trailing byte 188.
        /// </summary>
        private byte[] EncodePss(byte[] hash, object hashAlgorithm, string mgfHashName, int emBits, int saltLength, RandomNumberGenerator rng)
        {
            HashAlgorithm digest = ResolveHash(hashAlgorithm);
            int emLength = (emBits + 7) / 8;
            // A negative salt length means a salt as long as the digest output, for example 32
            // bytes with SHA-256.
            if (saltLength < 0)
            {
                saltLength = CryptoBridge.GetHashSize(digest) / 8;
            }
            // emBits 1023 gives emLength 128, which holds a 32-byte hash, a 32-byte salt and the
            // two fixed bytes.
            if (emLength < hash.Length + saltLength + 2)
            {
                throw new CryptographicException("RSA key too short to sign message.");
            }
            byte[] salt = new byte[0];
            if (saltLength > 0)
            {
                salt = CryptoBridge.GetRandomBytes(rng, saltLength);
            }
            byte[] mPrimeHash = new byte[hash.Length];
            byte[] zeroPrefix = new byte[8];
            // Eight zero bytes, the message hash and the salt are fed into digest in that order;
            // the final value from EntrySource.F becomes the hash placed in the block.
            HashBlockWriter.Q<HashAlgorithm>(digest, zeroPrefix, 0, zeroPrefix.Length, mPrimeHash, 0, 679, 711);
            HashBlockWriter.Q<HashAlgorithm>(digest, hash, 0, hash.Length, mPrimeHash, 0, 807, 839);
            ZipEntryMetadata.FinalizeTransform<HashAlgorithm>(digest, salt, 0, salt.Length, 226, 203);
            mPrimeHash = EntrySource.F<HashAlgorithm>(digest, 296, 267);
            // The data block fills everything before that hash and the trailing byte; for emLength
            // 128 and a 32-byte hash it is 95 bytes.
            int dbLength = emLength - hash.Length - 1;
            // As in OAEP, an exception from SetHashAlgorithmName is swallowed and the transform
            // keeps running.
            ByteTransform mgf = new Pbkdf1DeriveBytes();
            try
            {
                ((Pbkdf1DeriveBytes)mgf).SetHashAlgorithmName(mgfHashName);
            }
            catch (Exception)
            {
            }
            byte[] dbMask = ((Pbkdf1DeriveBytes)mgf).Transform(mPrimeHash, dbLength);
            byte[] db = new byte[dbLength];
            // The data block is zeros, a single 0x01, then the salt at the end; with dbLength 95
            // and a 32-byte salt the 0x01 sits at index 62.
            db[dbLength - saltLength - 1] = 1;
            Array.Copy(salt, 0, db, dbLength - saltLength, saltLength);
            for (int i = 0; i < dbLength; i++)
            {
                db[i] ^= dbMask[i];
            }
            // Keeps only the low bits of the first byte that fit in emBits; for modulus.U() 1024
            // the value is 7 and 255 >> 1 clears the top bit, while for a multiple of 8 plus one
            // it is 0 and nothing is masked.
            int unusedBits = (modulus.U() - 1) & 7;
            if (unusedBits > 0)
            {
                db[0] &= (byte)(255 >> (8 - unusedBits));
            }
            byte[] encoded = new byte[db.Length + mPrimeHash.Length + 1];
            Array.Copy(db, 0, encoded, 0, db.Length);
            Array.Copy(mPrimeHash, 0, encoded, db.Length, mPrimeHash.Length);
            encoded[encoded.Length - 1] = 188;
            return encoded;
        }
        /// <summary>
        /// Hashes data with the resolved algorithm and signs the result with PKCS#1 v1.5 and the
        /// matching DigestInfo.
        /// </summary>
        public byte[] SignDigest(byte[] data, object hashAlgorithm)
        {
            HashAlgorithm digest = ResolveHash(hashAlgorithm);
            byte[] result = SignPkcs1(WideStateCipher.HashBytes<HashAlgorithm>(digest, data, '\u039D', 982), GetDigestInfo(digest));
            return result;
        }
        /// <summary>
        /// PKCS#1 v1.5 over data[offset .. offset + count); the empty MGF name and salt length 0
        /// are not used on that path.
        /// </summary>
        public byte[] SignBytes(byte[] data, int offset, int count, object hashAlgorithm)
        {
            byte[] result = this.SignBytesCore(data, offset, count, hashAlgorithm, false, "", 0);
            return result;
        }
        /// <summary>
        /// Passes salt length -1, so a PSS salt has the digest output length.
        /// </summary>
        public byte[] SignBytesWithPadding(byte[] data, int offset, int count, object hashAlgorithm, bool usePss, string mgfHashName)
        {
            byte[] result = this.SignBytesCore(data, offset, count, hashAlgorithm, usePss, mgfHashName, -1);
            return result;
        }
        /// <summary>
        /// Hashes the byte range first; for PSS the original hashAlgorithm object is passed on so
        /// EncodePss resolves the same algorithm again.
        /// </summary>
        public byte[] SignBytesCore(byte[] data, int offset, int count, object hashAlgorithm, bool usePss, string mgfHashName, int saltLength)
        {
            HashAlgorithm digest = ResolveHash(hashAlgorithm);
            byte[] result;
            if (usePss)
            {
                result = SignPss(FileEntry.ComputeHash<HashAlgorithm>(digest, data, offset, count, 8, 9), hashAlgorithm, mgfHashName, saltLength, (RandomNumberGenerator)new RNGCryptoServiceProvider());
            }
            else
            {
                result = SignPkcs1(FileEntry.ComputeHash<HashAlgorithm>(digest, data, offset, count, 841, 840), GetDigestInfo(digest));
            }
            return result;
        }
        /// <summary>
        /// Hashes the whole stream and signs with PKCS#1 v1.5; read errors arrive as
        /// CryptographicException instead of IOException.
        /// </summary>
        public byte[] SignStream(StreamWrapper input, object hashAlgorithm)
        {
            HashAlgorithm digest = ResolveHash(hashAlgorithm);
            byte[] result;
            try
            {
                result = SignPkcs1(ByteBuffer.N<Stream, HashAlgorithm>(digest, (Stream)input, '\u01C2', 511), GetDigestInfo(digest));
            }
            catch (IOException)
            {
                throw new CryptographicException("Cannot read from input stream.");
            }
            return result;
        }
        /// <summary>
        /// The hash is already computed; the name only selects the DigestInfo prefix, with null
        /// meaning SHA1.
        /// </summary>
        public byte[] SignDigestByName(byte[] hash, string hashName)
        {
            byte[] result = SignPkcs1(hash, GetDigestInfoByName(hashName));
            return result;
        }
        public byte[] SignDigestWithPadding(byte[] hash, string hashName, bool usePss, string mgfHashName, int saltLength)
        {
            byte[] result;
            if (usePss)
            {
                result = SignPss(hash, hashName, mgfHashName, saltLength, (RandomNumberGenerator)new RNGCryptoServiceProvider());
            }
            else
            {
                result = SignPkcs1(hash, GetDigestInfoByName(hashName));
            }
            return result;
        }
        /// <summary>
        /// Signs a caller-supplied hash with the empty prefix, so only the raw hash follows the
        /// padding.
        /// </summary>
        public byte[] SignDigestWithOptions(byte[] hash, bool usePss, string mgfHashName, int saltLength)
        {
            byte[] result;
            if (usePss)
            {
                result = SignPss(hash, EmptyDigestInfo, mgfHashName, saltLength, (RandomNumberGenerator)new RNGCryptoServiceProvider());
            }
            else
            {
                result = SignPkcs1(hash, EmptyDigestInfo);
            }
            return result;
        }
        /// <summary>
        /// PKCS#1 v1.5 with the empty prefix; the MGF name and salt length are not used on that
        /// path.
        /// </summary>
        public byte[] SignDigestDefault(byte[] hash)
        {
            byte[] result = this.SignDigestWithOptions(hash, false, "", -1);
            return result;
        }
        /// <summary>
        /// Checks that the signature has exactly keyLength bytes before the public-key operation,
        /// then hands the padded block to VerifyPssEncoding.
        /// </summary>
        private bool VerifyPss(byte[] hash, object hashAlgorithm, string mgfHashName, byte[] signature, int saltLength)
        {
            if (hash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            else if (signature == null)
            {
                throw new ArgumentNullException("rgbSignature");
            }
            else if (mgfHashName == null || AtomFeedWriter3.GetStringLength<string>(mgfHashName, '\u01E9', 405) == 0)
            {
                throw new ArgumentNullException("mgf1HashAlg");
            }
            else if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            int keyLength = (modulus.U() + 7) / 8;
            if (signature.Length != keyLength)
            {
                throw new CryptographicException("Invalid signature.");
            }
            byte[] decrypted = this.ApplyPublicKey(signature);
            bool valid = this.VerifyPssEncoding(hash, this.PadToLength(decrypted, keyLength), hashAlgorithm, mgfHashName, modulus.U() - 1, saltLength);
            return valid;
        }
        /// <summary>
        /// Reverses EncodePss and returns false, instead of throwing, for every mismatch in layout,
        /// salt length or hash.
        /// </summary>
        private bool VerifyPssEncoding(byte[] hash, byte[] encoded, object hashAlgorithm, string mgfHashName, int emBits, int saltLength)
        {
            HashAlgorithm digest = ResolveHash(hashAlgorithm);
            int hashLength = hash.Length;
            int emLength = (emBits + 7) / 8;
            if (saltLength < 0)
            {
                saltLength = CryptoBridge.GetHashSize(digest) / 8;
            }
            if (emLength < hash.Length + saltLength + 2)
            {
                return false;
            }
            else if (encoded[encoded.Length - 1] != 188)
            {
                return false;
            }
            int unusedBits = (modulus.U() - 1) & 7;
            // With unusedBits 7 only the top bit of the first byte must be zero; with 0 the mask
            // is 255 and the whole first byte must be zero.
            if ((encoded[0] & 255 << unusedBits) != 0)
            {
                return false;
            }
            int dbLength = emLength - hashLength - 1;
            byte[] maskedDb = new byte[dbLength];
            byte[] mPrimeHash = new byte[hashLength];
            Array.Copy(encoded, 0, maskedDb, 0, maskedDb.Length);
            Array.Copy(encoded, maskedDb.Length, mPrimeHash, 0, hashLength);
            ByteTransform mgf = new Pbkdf1DeriveBytes();
            try
            {
                ((Pbkdf1DeriveBytes)mgf).SetHashAlgorithmName(mgfHashName);
            }
            catch (Exception)
            {
            }
            // The mask is derived from the hash part of the block, as in EncodePss, so the same
            // MGF hash must be given on both sides.
            byte[] dbMask = ((Pbkdf1DeriveBytes)mgf).Transform(mPrimeHash, dbLength);
            byte[] db = new byte[dbLength];
            for (int i = 0; i < dbLength; i++)
            {
                db[i] = (byte)(maskedDb[i] ^ dbMask[i]);
            }
            if (unusedBits > 0)
            {
                db[0] &= (byte)(255 >> (8 - unusedBits));
            }
            int index;
            // Skips leading zeros but stops at the last byte, so index stays inside db even if the
            // block is all zeros.
            for (index = 0; db[index] == 0 && index < dbLength - 1; index++)
            {
            }
            if (db[index++] != 1)
            {
                return false;
            }
            // A positive expected salt length must match the bytes after 0x01 exactly; with 0 the
            // check is skipped.
            if (saltLength > 0 && dbLength - index != saltLength)
            {
                return false;
            }
            byte[] salt = new byte[saltLength];
            Array.Copy(db, dbLength - saltLength, salt, 0, saltLength);
            byte[] zeroPrefix = new byte[8];
            byte[] expectedHash = new byte[hashLength];
            // Resets digest before hashing the eight zero bytes, the hash and the recovered salt,
            // the same sequence EncodePss uses.
            MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(digest, 129, '\u00A8');
            HashBlockWriter.Q<HashAlgorithm>(digest, zeroPrefix, 0, zeroPrefix.Length, expectedHash, 0, 410, 506);
            HashBlockWriter.Q<HashAlgorithm>(digest, hash, 0, hash.Length, expectedHash, 0, 737, 641);
            ZipEntryMetadata.FinalizeTransform<HashAlgorithm>(digest, salt, 0, salt.Length, 185, 144);
            expectedHash = EntrySource.F<HashAlgorithm>(digest, 614, 581);
            for (index = 0; index < mPrimeHash.Length; index++)
            {
                if (mPrimeHash[index] != expectedHash[index])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Rebuilds the PKCS#1 v1.5 layout from the public-key result; with checkDigestInfo false
        /// the separator and prefix bytes are skipped unchecked and only the header, 0xFF run and
        /// hash are compared.
        /// </summary>
        private bool VerifyPkcs1(byte[] hash, byte[] digestInfo, byte[] signature, bool checkDigestInfo)
        {
            if (hash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            else if (signature == null)
            {
                throw new ArgumentNullException("rgbSignature");
            }
            else if (hash.Length != digestInfo[digestInfo.Length - 1])
            {
                throw new CryptographicException("Invalid hash size.");
            }
            else if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            int keyLength = (modulus.U() + 7) / 8;
            if (keyLength < digestInfo.Length + hash.Length + 11)
            {
                throw new CryptographicException("RSA key too short to decrypt message.");
            }
            byte[] decrypted = this.ApplyPublicKey(signature);
            // Restores leading zeros so indexes match the layout SignPkcs1 wrote.
            decrypted = this.PadToLength(decrypted, keyLength);
            if (decrypted[0] != 0 || decrypted[1] != 1)
            {
                return false;
            }
            // position is the zero separator; with keyLength 128, a 19-byte prefix and a 32-byte
            // hash it is 76, so bytes 2 through 75 must be 0xFF.
            int position = keyLength - digestInfo.Length - hash.Length - 1;
            for (int i = 2; i < position; i++)
            {
                if (decrypted[i] != 255)
                {
                    return false;
                }
            }
            // For the one-byte Md5Sha1 prefix the else branch and the later increment together
            // skip two bytes and land on keyLength - hash.Length, where SignPkcs1 wrote that hash.
            if (checkDigestInfo && digestInfo != Md5Sha1DigestInfo)
            {
                if (decrypted[position++] != 0)
                {
                    return false;
                }
                for (int i = 0; i < digestInfo.Length; i++)
                {
                    if (digestInfo[i] != decrypted[position + i])
                    {
                        return false;
                    }
                }
            }
            else
            {
                position++;
            }
            position += digestInfo.Length;
            for (int i = 0; i < hash.Length; i++)
            {
                if (decrypted[position] != hash[i])
                {
                    return false;
                }
                position++;
            }
            return true;
        }
        /// <summary>
        /// Hashes data and checks a PKCS#1 v1.5 signature, including the DigestInfo prefix.
        /// </summary>
        public bool VerifyDigest(byte[] data, object hashAlgorithm, byte[] signature)
        {
            bool valid = VerifyDigestCore(data, hashAlgorithm, signature, false, (string)null, 0, true);
            return valid;
        }
        /// <summary>
        /// Salt length -1 makes PSS expect a salt as long as the digest output.
        /// </summary>
        public bool VerifyDigestWithOptions(byte[] data, object hashAlgorithm, byte[] signature, bool usePss, string mgfHashName)
        {
            bool valid = VerifyDigestCore(data, hashAlgorithm, signature, usePss, mgfHashName, -1, true);
            return valid;
        }
        public bool VerifyDigestWithPadding(byte[] data, object hashAlgorithm, byte[] signature, bool usePss, string mgfHashName, int saltLength)
        {
            bool valid = VerifyDigestCore(data, hashAlgorithm, signature, usePss, mgfHashName, saltLength, true);
            return valid;
        }
        /// <summary>
        /// Hashes data with the resolved algorithm, then checks it with PSS or with PKCS#1 v1.5 and
        /// that algorithm's prefix.
        /// </summary>
        public bool VerifyDigestCore(byte[] data, object hashAlgorithm, byte[] signature, bool usePss, string mgfHashName, int saltLength, bool checkDigestInfo)
        {
            HashAlgorithm digest = ResolveHash(hashAlgorithm);
            bool valid;
            if (usePss)
            {
                valid = VerifyPss(WideStateCipher.HashBytes<HashAlgorithm>(digest, data, '\u03D6', 925), hashAlgorithm, mgfHashName, signature, saltLength);
            }
            else
            {
                valid = VerifyPkcs1(WideStateCipher.HashBytes<HashAlgorithm>(digest, data, '\u0243', 520), GetDigestInfo(digest), signature, checkDigestInfo);
            }
            return valid;
        }
        /// <summary>
        /// PKCS#1 v1.5 check of an already computed hash; hashName is also passed as the MGF name,
        /// which this path does not use.
        /// </summary>
        public bool VerifyDigestByName(byte[] hash, string hashName, byte[] signature)
        {
            bool valid = VerifyDigestByNameWithOptions(hash, hashName, signature, false, hashName, 0);
            return valid;
        }
        public bool VerifyDigestByNameWithOptions(byte[] hash, string hashName, byte[] signature, bool usePss, string mgfHashName, int saltLength)
        {
            bool valid = VerifyDigestByNameCore(hash, hashName, signature, usePss, mgfHashName, saltLength, true);
            return valid;
        }
        /// <summary>
        /// The hash is taken as given; the name selects the PKCS#1 prefix or, for PSS, the
        /// algorithm for rebuilding the hash.
        /// </summary>
        public bool VerifyDigestByNameCore(byte[] hash, string hashName, byte[] signature, bool usePss, string mgfHashName, int saltLength, bool checkDigestInfo)
        {
            bool valid;
            if (usePss)
            {
                valid = VerifyPss(hash, hashName, mgfHashName, signature, saltLength);
            }
            else
            {
                valid = VerifyPkcs1(hash, GetDigestInfoByName(hashName), signature, checkDigestInfo);
            }
            return valid;
        }
        /// <summary>
        /// Empties every key field but leaves KeySizeValue; a later export creates a new key of
        /// that size.
        /// </summary>
        public void ClearKeys()
        {
            modulus = null;
            publicExponent = null;
            privateExponent = null;
            primeP = null;
            crtParams.FirstElement = null;
            crtParams.SecondElement = null;
            crtParams.ThirdElement = null;
            crtParams.FourthElement = null;
        }
        /// <summary>
        /// Sets the public exponent to 65537, picks primeP with CryptoBridge.FindRandomSquareRoot
        /// between lowerBound and upperBound, then draws the second factor until modulus.U() equals
        /// KeySizeValue; the private parts are derived afterwards.
        /// </summary>
        private void GenerateKeyFromRange()
        {
            publicExponent = new CipherKey("65537");
            SecureRandom2 random = new SecureRandom2();
            CipherKey two = CipherKey.R(2);
            CipherKey lowerSeed = CipherKey.R(182);
            CipherKey lowerBound, upperBound;
            // Both bounds are built from KeySizeValue / 2, so for the default 1024 the range is
            // set from 504 and 512.
            lowerBound = lowerSeed.Y(KeySizeValue / 2 - 8);
            upperBound = two.Q(KeySizeValue / 2).a(CipherKey.P);
            primeP = CryptoBridge.FindRandomSquareRoot(lowerBound, upperBound, CipherKey.t, CipherKey.P, (Random)random);
            while (true)
            {
                // primeP stays fixed across attempts except for the swap, which can exchange it
                // with the new draw.
                crtParams.FirstElement = new CipherKey(KeySizeValue / 2, 100, (Random)random);
                // When primeP.iM of the other factor is negative the two are swapped, so later
                // swaps and exports see a fixed order.
                if (primeP.iM(crtParams.FirstElement) < 0)
                {
                    CipherKey swap = primeP;
                    primeP = crtParams.FirstElement;
                    crtParams.FirstElement = swap;
                }
                modulus = primeP.D(crtParams.FirstElement);
                if (modulus.U() == KeySizeValue)
                {
                    break;
                }
            }
            // privateExponent, DP and DQ are derived from the public exponent and the values built
            // from primeP and Q, and InverseQ from Q and primeP; ExportParameters reads them back
            // in that mapping.
            CipherKey pMinusOne = primeP.a(CipherKey.P);
            CipherKey qMinusOne = crtParams.FirstElement.a(CipherKey.P);
            CipherKey phi = pMinusOne.D(qMinusOne);
            privateExponent = publicExponent.M(phi);
            crtParams.ThirdElement = publicExponent.M(pMinusOne);
            crtParams.FourthElement = publicExponent.M(qMinusOne);
            crtParams.SecondElement = crtParams.FirstElement.M(primeP);
        }
        /// <summary>
        /// Draws both factors with the same constructor, orders them, and retries until modulus.U()
        /// equals KeySizeValue and privateExponent fills KeySizeValue / 8 bytes.
        /// </summary>
        private void GenerateKey()
        {
            publicExponent = new CipherKey("65537");
            Random random = new SecureRandom2();
            CipherKey swap, pMinusOne, qMinusOne;
            while (true)
            {
                primeP = new CipherKey(KeySizeValue / 2, 100, random);
                crtParams.FirstElement = new CipherKey(KeySizeValue / 2, 100, random);
                if (primeP.iM(crtParams.FirstElement) < 0)
                {
                    swap = primeP;
                    primeP = crtParams.FirstElement;
                    crtParams.FirstElement = swap;
                }
                modulus = primeP.D(crtParams.FirstElement);
                if (modulus.U() != KeySizeValue)
                {
                    continue;
                }
                pMinusOne = primeP.a(CipherKey.P);
                qMinusOne = crtParams.FirstElement.a(CipherKey.P);
                CipherKey phi = pMinusOne.D(qMinusOne);
                privateExponent = publicExponent.M(phi);
                crtParams.ThirdElement = publicExponent.M(pMinusOne);
                crtParams.FourthElement = publicExponent.M(qMinusOne);
                crtParams.SecondElement = crtParams.FirstElement.M(primeP);
                // For a 1024-bit key (U() + 7) / 8 must be 128, so privateExponent.U() must lie
                // between 1017 and 1024.
                if ((privateExponent.U() + 7) / 8 == KeySizeValue / 8)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Fixed name reported to RSA consumers; it names PKCS#1 key exchange, the padding
        /// EncryptValue and DecryptValue use.
        /// </summary>
        public override string KeyExchangeAlgorithm
        {
            get
            {
                return "RSA-PKCS1-KeyEx";
            }
        }
        /// <summary>
        /// Fixed SHA-1 signature identifier reported to RSA consumers.
        /// </summary>
        public override string SignatureAlgorithm
        {
            get
            {
                return "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
            }
        }
        /// <summary>
        /// Calls Dispose(false), which does nothing here.
        /// </summary>
        ~PaddedRsaAlgorithm()
        {
            Dispose(false);
        }
        /// <summary>
        /// No resources to release; the key fields stay set until ClearKeys or ImportParameters
        /// replaces them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }
        /// <summary>
        /// Fills the lookup tables once per process; the methods compare the Md5Sha1DigestInfo and
        /// EmptyDigestInfo arrays by reference and read the others by content.
        /// </summary>
        static PaddedRsaAlgorithm()
        {
            Sha1EmptyHash = new byte[] { 218, 57, 163, 238, 94, 107, 75, 13, 50, 85, 191, 239, 149, 96, 24, 144, 175, 216, 7, 9 };
            Sha224EmptyHash = new byte[] { 209, 74, 2, 140, 42, 58, 43, 201, 71, 97, 2, 187, 40, 130, 52, 196, 21, 162, 176, 31, 130, 142, 166, 42, 197, 179, 228, 47 };
            Sha256EmptyHash = new byte[] { 227, 176, 196, 66, 152, 252, 28, 20, 154, 251, 244, 200, 153, 111, 185, 36, 39, 174, 65, 228, 100, 155, 147, 76, 164, 149, 153, 27, 120, 82, 184, 85 };
            Sha384EmptyHash = new byte[] { 56, 176, 96, 167, 81, 172, 150, 56, 76, 217, 50, 126, 177, 177, 227, 106, 33, 253, 183, 17, 20, 190, 7, 67, 76, 12, 199, 191, 99, 246, 225, 218, 39, 78, 222, 191, 231, 111, 101, 251, 213, 26, 210, 241, 72, 152, 185, 91 };
            Sha512EmptyHash = new byte[] { 207, 131, 225, 53, 126, 239, 184, 189, 241, 84, 40, 80, 214, 109, 128, 7, 214, 32, 228, 5, 11, 87, 21, 220, 131, 244, 169, 33, 211, 108, 233, 206, 71, 208, 209, 60, 93, 133, 242, 176, 255, 131, 24, 210, 135, 126, 236, 47, 99, 185, 49, 189, 71, 65, 122, 129, 165, 56, 50, 122, 249, 39, 218, 62 };
            Md2DigestInfo = new byte[] { 48, 32, 48, 12, 6, 8, 42, 134, 72, 134, 247, 13, 2, 2, 5, 0, 4, 16 };
            Md5DigestInfo = new byte[] { 48, 32, 48, 12, 6, 8, 42, 134, 72, 134, 247, 13, 2, 5, 5, 0, 4, 16 };
            Sha1DigestInfo = new byte[] { 48, 33, 48, 9, 6, 5, 43, 14, 3, 2, 26, 5, 0, 4, 20 };
            Sha256DigestInfo = new byte[] { 48, 49, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 1, 5, 0, 4, 32 };
            Sha384DigestInfo = new byte[] { 48, 65, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 2, 5, 0, 4, 48 };
            Sha512DigestInfo = new byte[] { 48, 81, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 3, 5, 0, 4, 64 };
            Sha224DigestInfo = new byte[] { 48, 45, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 4, 5, 0, 4, 28 };
            Ripemd160DigestInfo = new byte[] { 48, 33, 48, 9, 6, 5, 43, 36, 3, 2, 1, 5, 0, 4, 20 };
            Md5Sha1DigestInfo = new byte[] { 36 };
            EmptyDigestInfo = new byte[0];
        }
    }
}
