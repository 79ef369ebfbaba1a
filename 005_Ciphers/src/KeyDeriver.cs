/*
 * Derives key bytes in the PKCS #12 style from a hash name, a password and a salt kept on the
 * instance. Each public variant builds a 64-byte diversifier from one repeated byte value and
 * passes it to DeriveKey. DeriveKey concatenates the tiled salt and the tiled password into one
 * working buffer. It repeatedly hashes the diversifier and that buffer, then adds each digest back
 * into the buffer so the next block differs. Set the hash name, password and salt before deriving,
 * because DeriveKey reads them on every call.
 */
using CryptoBridge = Asn1Codec.CryptoHelper3;
namespace Ciphers {
    using System.Net;
    using System.Security.Cryptography;

    internal sealed class KeyDeriver
    {
                /// <summary>
                /// Block size for the diversifier, for tiling salt and password, and for the
                /// per-block addition in DeriveKey; the carry loop there hard-codes the matching
                /// index 63.
                /// </summary>
                private const int BlockLength = 64;
                private byte[] salt;
                /// <summary>
                /// Key holds the hash algorithm name and Value holds the password string; both are
                /// read on every derivation.
                /// </summary>
                private RssPushKeyword.AttributePair settings;

                public string GetHashName()
                {
                                return settings.Key;
                }

                public void SetHashName(string value)
                {
                                settings.Key = value;
                }

                public string GetPassword()
                {
                                return settings.Value;
                }

                public void SetPassword(string value)
                {
                                settings.Value = value;
                }

                public byte[] GetSalt()
                {
                                return salt;
                }

                public void SetSalt(byte[] value)
                {
                                salt = value;
                }

                /// <summary>
                /// The three variants differ only in the diversifier byte value (1, 2 or 3). The
                /// same password, salt and iteration count therefore give unrelated outputs for
                /// each variant.
                /// </summary>
                public byte[] DeriveKeyVariant1(int iterations, int length)
                {
                                byte[] diversifier = new byte[BlockLength];
                                for (int n = 0; n < BlockLength; n++) {
                                                diversifier[n] = 1;
                                }

                                return DeriveKey(iterations, diversifier, length);
                }

                public byte[] DeriveKeyVariant2(int iterations, int length)
                {
                                byte[] diversifier = new byte[BlockLength];
                                for (int n = 0; n < BlockLength; n++) {
                                                diversifier[n] = 2;
                                }

                                return DeriveKey(iterations, diversifier, length);
                }

                public byte[] DeriveKeyVariant3(int iterations, int length)
                {
                                byte[] diversifier = new byte[BlockLength];
                                for (int n = 0; n < BlockLength; n++) {
                                                diversifier[n] = 3;
                                }

                                return DeriveKey(iterations, diversifier, length);
                }

                private byte[] DeriveKey(int iterations, byte[] diversifier, int length)
                {
                                // The hash object is created anew on each call from the current
                                // name; hashLength is the digest size converted from bits to
                                // bytes.
                                HashAlgorithm hash = (HashAlgorithm)TeaCipher.CreateHashAlgorithm<string>(settings.Key, 23, 36);
                                int hashLength = ZipCryptoKeys.GetHashLength<HashAlgorithm>(hash, 455, 484) / 8;

                                byte[] saltBlock;
                                // Salt is repeated to fill whole 64-byte blocks; for example an
                                // 8-byte salt gives ceil(8/64) = 1 block holding the salt eight
                                // times, while a null or empty salt contributes nothing.
                                if (salt == null || salt.Length == 0) {
                                                saltBlock = Asn1Codec.SessionBase.EmptyBytes;
                                } else {
                                                saltBlock = new byte[BlockLength * (int)MathUtil.Ceiling(salt.Length / 64d, 930, 908)];
                                                for (int u = 0; u < saltBlock.Length; u++) {
                                                                saltBlock[u] = salt[u % salt.Length];
                                                }
                                }

                                byte[] passwordBlock;
                                // The password is tiled the same way; "ab" encodes to 6 bytes
                                // including its terminator, which fills one 64-byte block.
                                byte[] password = GetPasswordBytes();
                                if (password == null || password.Length == 0) {
                                                passwordBlock = Asn1Codec.SessionBase.EmptyBytes;
                                } else {
                                                passwordBlock = new byte[BlockLength * (int)MathUtil.Ceiling(password.Length / 64d, 59, 21)];
                                                for (int u = 0; u < passwordBlock.Length; u++) {
                                                                passwordBlock[u] = password[u % password.Length];
                                                }
                                }

                                // input is salt blocks followed by password blocks; it is changed
                                // in place after every output block, so each later block hashes
                                // different data.
                                ByteBuffer buffer = new ByteBuffer();
                                buffer.Append(saltBlock);
                                buffer.Append(passwordBlock);
                                byte[] input = buffer.ToArray();
                                // Enough digests are made to cover length; with a 20-byte SHA-1
                                // digest and length 24, blockCount is ceil(24/20) = 2, giving 40
                                // bytes that are later cut to 24.
                                int blockCount = (int)MathUtil.Ceiling((double)length / (double)hashLength, 513, 559);
                                byte[] result = Asn1Codec.SessionBase.EmptyBytes;

                                for (int u = 0; u < blockCount; u++) {
                                                // Each block starts from a fresh hash over the
                                                // diversifier followed by the whole working input.
                                                MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(hash, 874, '̓');
                                                HashBlockWriter.TransformBlock<HashAlgorithm>(hash, diversifier, 0, diversifier.Length, diversifier, 0, 823, 855);
                                                ZipEntryMetadata.FinalizeTransform<HashAlgorithm>(hash, input, 0, input.Length, 733, 756);
                                                byte[] digest = CryptoBridge.GetHashValue(hash);
                                                // The first round has already been hashed, so an
                                                // iterations value of 1 or less leaves the digest
                                                // from a single hash.
                                                for (int round = 1; round < iterations; round++) {
                                                                MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(hash, 438, 'Ɵ');
                                                                digest = WideStateCipher.HashBytes<HashAlgorithm>(hash, digest, 'Ķ', 381);
                                                }

                                                // The digest is repeated to 64 bytes; a 20-byte
                                                // digest fills bytes 0..19, then 20..39, and so on.
                                                byte[] digestBlock = new byte[BlockLength];
                                                for (int k = 0; k < digestBlock.Length; k++) {
                                                                digestBlock[k] = digest[k % digest.Length];
                                                }

                                                // Each 64-byte block of input is treated as a
                                                // big-endian number, and digestBlock + 1 is added to
                                                // it (carry starts at 1). The carry out of byte 0 is
                                                // dropped, so the sum wraps modulo 2^512; an empty
                                                // input skips this loop entirely.
                                                for (int block = 0; block < input.Length / BlockLength; block++) {
                                                                int carry = 1;
                                                                for (int k = 63; k >= 0; k--) {
                                                                                carry += (input[block * BlockLength + k] & 255) + (digestBlock[k] & 255);
                                                                                input[block * BlockLength + k] = (byte)carry;
                                                                                carry >>= 8;
                                                                }
                                                }

                                                // The digest is appended to the output gathered so
                                                // far by copying into a newly sized array.
                                                byte[] previous = Asn1Codec.PemEncodingHelper.CloneBytes(result);
                                                result = new byte[previous.Length + digest.Length];
                                                ArrayUtil.Copy(previous, 0, result, 0, previous.Length);
                                                ArrayUtil.Copy(digest, 0, result, previous.Length, digest.Length);
                                }

                                // The concatenated digests are cut to exactly the requested
                                // length.
                                buffer = new ByteBuffer();
                                buffer.Append(result);
                                return buffer.GetRange(0, length);
                }

                /// <summary>
                /// Password as big-endian UTF-16 (code page selected by RipemdAlgorithm.GetBigEndianEncoding) with two
                /// trailing zero bytes, empty when the string is empty.
                /// </summary>
                private byte[] GetPasswordBytes()
                {
                                // An empty password returns no bytes at all, not a lone
                                // terminator, so DeriveKey then adds no password block.
                                if (AtomFeedWriter3.GetStringLength<string>(settings.Value, '\u008F', 243) == 0) {
                                                return Asn1Codec.SessionBase.EmptyBytes;
                                }

                                byte[] bytes = new byte[(AtomFeedWriter3.GetStringLength<string>(settings.Value, 'Α', 1005) + 1) * 2];
                                RipemdAlgorithm.GetBigEndianEncoding(378, 360).GetBytes(settings.Value, 0, AtomFeedWriter3.GetStringLength<string>(settings.Value, 'ñ', 141), bytes, 0);
                                return bytes;
                }

                /// <summary>
                /// Defaults are MD5, an empty password and a zero-length salt, which send DeriveKey
                /// down both of its empty-input branches.
                /// </summary>
                public KeyDeriver()
                {
                                settings = new RssPushKeyword.AttributePair();
                                settings.Key = "MD5";
                                settings.Value = "";
                                salt = new byte[0];
                }

                internal static string GetRequestMethod<T0>(T0 request, char first, char second) where T0 : WebRequest
                {
                                return request.Method;
                }

                internal sealed class ParameterCache
                {
                                /// <summary>
                                /// The constructor leaves Table unassigned, so it is null until a
                                /// caller sets it.
                                /// </summary>
                                internal KeyValueMap<string, string> Table;
                                internal ParameterCache()
                                {
                                }
                }
    }
}
