/*
 * Derives key and IV bytes from a password, a salt and a hash name. Names that pass the "hmac"
 * comparison are handed to Pbkdf2KeyGenerator. Any other name uses a chained digest: each output
 * block hashes the previous block's digest, the UTF-8 password and the salt, and is then rehashed
 * iterations - 1 more times. DeriveAndCopy makes one derivation long enough for both buffers and
 * splits it between them.
 */
using CryptoBridge = Asn1Codec.CryptoHelper3;
namespace Ciphers {
    using System.Security.Cryptography;

    internal sealed class Pbkdf2DeriveBytes
    {
                private string password;
                /// <summary>
                /// Holds the hash name and the salt; the password is kept separately in its own
                /// field.
                /// </summary>
                private ProviderDataAdapter.HashSettings settings;

                public string GetHashName()
                {
                                return settings.HashName;
                }

                public void SetHashName(string value)
                {
                                settings.HashName = value;
                }

                public string GetPassword()
                {
                                return password;
                }

                public void SetPassword(string value)
                {
                                password = value;
                }

                public byte[] GetSaltBytes()
                {
                                return settings.Salt;
                }

                public void SetSaltBytes(byte[] value)
                {
                                settings.Salt = value;
                }

                /// <summary>
                /// These two methods use one iteration or the given count, always with the digest
                /// placed before the password.
                /// </summary>
                public void DeriveFirstBlock(byte[] key, byte[] iv)
                {
                                DeriveAndCopy(1, key, iv, false);
                }

                public void DeriveBlocks(int iterations, byte[] key, byte[] iv)
                {
                                DeriveAndCopy(iterations, key, iv, false);
                }

                /// <summary>
                /// The derived length is the sum of the non-null buffer lengths; with both buffers
                /// null it is 0.
                /// </summary>
                public void DeriveAndCopy(int iterations, byte[] key, byte[] iv, bool digestAfterPassword)
                {
                                int total = 0;
                                if (key != null) {
                                                total += key.Length;
                                }

                                if (iv != null) {
                                                total += iv.Length;
                                }

                                // A single derivation feeds both outputs. For key 16 and iv 8, 24
                                // bytes are made: key receives bytes 0..15 and iv receives bytes
                                // 16..23.
                                byte[] derived = ComputePbkdf2Block(iterations, settings.HashName, password, settings.Salt, total, digestAfterPassword);
                                int offset = 0;
                                if (key != null) {
                                                ArrayUtil.Copy(derived, offset, key, 0, key.Length);
                                                offset += key.Length;
                                }

                                if (iv != null) {
                                                ArrayUtil.Copy(derived, offset, iv, 0, iv.Length);
                                }
                }

                public static byte[] DeriveKeyBytes(int iterations, string hashName, string password, byte[] salt, int length)
                {
                                return ComputePbkdf2Block(iterations, hashName, password, salt, length, false);
                }

                public static byte[] ComputePbkdf2Block(int iterations, string hashName, string password, byte[] salt, int length, bool digestAfterPassword)
                {
                                // When the transformed name compares at or above "hmac",
                                // derivation is delegated, with the length converted to bits and
                                // the password encoded as UTF-8. The iteration count, digest order
                                // and empty-password handling below do not apply to this branch.
                                if (CatchKeyword.CompareText<string, string>(CsvWriter.TransformValue<string>(hashName, 369, 363), "hmac", 331, 383) >= 0) {
                                                Pbkdf2KeyGenerator generator = new Pbkdf2KeyGenerator();
                                                generator.SetAlgorithmName(hashName);
                                                generator.SetDerivedKeyBits(length * 8);
                                                generator.SetPassword(EncodingUtilities.EncodeUtf8(password));
                                                generator.SetIterationCount(iterations);
                                                generator.SetSalt(salt);
                                                return generator.DeriveKey();
                                }

                                HashAlgorithm hash = (HashAlgorithm)CryptoBridge.CreateHashTransform(hashName);
                                byte[] passwordBytes = Empty;
                                // A null or empty password contributes no bytes to the hash.
                                if (password != null && AtomFeedWriter3.GetStringLength<string>(password, 'ì', 144) > 0) {
                                                passwordBytes = EncodingUtilities.EncodeUtf8(password);
                                }

                                // Only the local parameter is replaced, so the caller's argument
                                // is left unchanged.
                                if (salt == null) {
                                                salt = Empty;
                                }

                                byte[] result = new byte[length];
                                // The digest starts empty, so the first block hashes only the
                                // password and the salt.
                                byte[] digest = Empty;
                                int written = 0;
                                // With MD5 (16 bytes) and length 24, two blocks are made: all 16
                                // bytes of the first digest and the first 8 of the second.
                                while (written < length) {
                                                MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(hash, 884, '͝');
                                                // digestAfterPassword chooses the order, either
                                                // digest, password, salt or password, digest, salt;
                                                // the salt is always fed last, as the final block.
                                                if (!digestAfterPassword) {
                                                                HashBlockWriter.TransformBlock<HashAlgorithm>(hash, digest, 0, digest.Length, digest, 0, 158, 254);
                                                }

                                                HashBlockWriter.TransformBlock<HashAlgorithm>(hash, passwordBytes, 0, passwordBytes.Length, passwordBytes, 0, 691, 723);
                                                if (digestAfterPassword) {
                                                                HashBlockWriter.TransformBlock<HashAlgorithm>(hash, digest, 0, digest.Length, digest, 0, 399, 495);
                                                }

                                                ZipEntryMetadata.FinalizeTransform<HashAlgorithm>(hash, salt, 0, salt.Length, 317, 276);
                                                digest = CryptoBridge.GetHashValue(hash);
                                                // The extra rounds rehash only the digest; an
                                                // iterations value of 1 or less leaves one hash per
                                                // block.
                                                for (int round = 1; round < iterations; round++) {
                                                                MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(hash, 987, 'ϲ');
                                                                digest = WideStateCipher.HashBytes<HashAlgorithm>(hash, digest, 'ɼ', 567);
                                                }

                                                // Copying stops at length, so the final digest may
                                                // be used only in part.
                                                for (int k = 0; written < length && k < digest.Length; k++) {
                                                                result[written++] = digest[k];
                                                }
                                }

                                return result;
                }

                public Pbkdf2DeriveBytes()
                {
                                settings = new ProviderDataAdapter.HashSettings();
                                settings.HashName = "MD5";
                                password = "";
                                settings.Salt = new byte[0];
                }

                /// <summary>
                /// A shared zero-length array; it is never written because it has no elements.
                /// </summary>
                private static byte[] Empty = new byte[0];
    }
}
