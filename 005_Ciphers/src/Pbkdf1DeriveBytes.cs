/*
 * Produces output of any requested length by hashing a seed followed by a 4-byte big-endian
 * counter, in the same shape as the MGF1 mask generator of PKCS #1. The hash name is stored in the
 * inherited Label and defaults to SHA1. Transform concatenates the digests for counters 0, 1, 2
 * and so on, and truncates the result.
 */
using CryptoBridge = Asn1Codec.CryptoHelper3;
namespace Ciphers {
    using System;
    using System.IO;
    using System.Security.Cryptography;

    internal sealed class Pbkdf1DeriveBytes : ByteTransform
    {
                public Pbkdf1DeriveBytes()
                {
                                Label = "SHA1";
                }

                public string GetHashAlgorithmName()
                {
                                return Label;
                }

                public void SetHashAlgorithmName(string value)
                {
                                // A null name is rejected here, so Label can only become null
                                // through code that writes it directly.
                                if (value == null) {
                                                throw new ArgumentNullException("value");
                                }

                                Label = value;
                }

                public string HashAlgorithmName {
                        get {
                                return GetHashAlgorithmName();
                        }

                        set {
                                SetHashAlgorithmName(value);
                        }
                }

                /// <summary>
                /// For SHA-1 and length 50, the loop runs for counters 0, 1 and 2 and copies 20, 20
                /// and then 10 bytes. A length of 0 skips the loop and returns an empty array.
                /// </summary>
                public override byte[] Transform(byte[] seed, int length)
                {
                                if (seed == null) {
                                                throw new ArgumentNullException("rgbSeed");
                                }

                                if (length < 0) {
                                                throw new Exception("Argument cannot be neagtive (cbReturn).");
                                }

                                byte[] output = new byte[length];
                                HashAlgorithm hash = (HashAlgorithm)CryptoBridge.CreateHashTransform(Label);
                                byte[] counterBytes = new byte[4];
                                // Digest size converted from bits to bytes; offset advances by
                                // this amount on each pass.
                                int hashLength = CryptoBridge.GetHashSize(hash) / 8;
                                int counter = 0;
                                int offset = 0;
                                while (offset < length) {
                                                // Counter bytes are written most significant first.
                                                counterBytes[0] = (byte)(counter >> 24);
                                                counterBytes[1] = (byte)(counter >> 16);
                                                counterBytes[2] = (byte)(counter >> 8);
                                                counterBytes[3] = (byte)counter;
                                                // The seed is fed as a non-final block, and its copy
                                                // in scratch is never read; the counter then
                                                // finishes the hash.
                                                byte[] scratch = new byte[seed.Length];
                                                HashBlockWriter.TransformBlock<HashAlgorithm>(hash, seed, 0, seed.Length, scratch, 0, 323, 291);
                                                ZipEntryMetadata.FinalizeTransform<HashAlgorithm>(hash, counterBytes, 0, 4, 540, 565);
                                                byte[] digest = CryptoBridge.GetHashValue(hash);
                                                // The last digest is cut down when fewer than
                                                // hashLength bytes remain.
                                                if (hashLength > length - offset) {
                                                                ArrayUtil.Copy(digest, 0, output, offset, length - offset);
                                                } else {
                                                                ArrayUtil.Copy(digest, 0, output, offset, hashLength);
                                                }

                                                // The hash is reset so that the next counter's
                                                // digest starts again from the seed.
                                                MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(hash, 1009, 'Ϙ');
                                                counter++;
                                                offset += hashLength;
                                }

                                return output;
                }

                internal static string GetWorkingDirectory(char first, char second)
                {
                                return Directory.GetCurrentDirectory();
                }
    }
}
