/*
 * Triple DES counterpart of the RC2 helpers, without the FIPS check. Each method gets its
 * algorithm from CryptoHelper3.CreateSymmetricAlgorithm("3des") and sets PKCS7 padding. It builds
 * the transform from a new array of iv's length, filled by ArrayCopier.s, rather than from iv
 * itself. The whole-array methods make one TransformFinalBlock call. The stream methods move data
 * in buffers of 1000 cipher blocks, sending full buffers through TransformBlock and the rest
 * through TransformFinalBlock.
 */
using System.Security.Cryptography;
using MelmeTro.OdataOps;

namespace Asn1Codec
{
    internal sealed partial class TripleDesHelper
    {
        /// <summary>
        /// The transform comes from DsaEncodedKey.CreateTransform, and the whole of data is
        /// processed in a single call.
        /// </summary>
        public static byte[] EncryptTripleDes(byte[] data, byte[] key, byte[] iv)
        {
            ICryptoTransform cryptoTransform = null;
            SymmetricAlgorithm symmetricAlgorithm = CryptoHelper3.CreateSymmetricAlgorithm("3des");
            DsaParametersKey2.ConfigurePadding(symmetricAlgorithm, PaddingMode.PKCS7, '\\', 62);
            byte[] ivCopy = new byte[iv.Length];
            ArrayCopier.s(iv, 0, ivCopy, 0, iv.Length, '͓', 863);
            cryptoTransform = DsaEncodedKey.CreateTransform(symmetricAlgorithm, key, ivCopy, 256, 'Ő');
            return cryptoTransform.TransformFinalBlock(data, 0, data.Length);
        }

        /// <summary>
        /// Same setup as EncryptTripleDes, except that the transform comes from
        /// FeedRequestHandler.DecryptWith.
        /// </summary>
        public static byte[] DecryptTripleDes(byte[] data, byte[] key, byte[] iv)
        {
            ICryptoTransform cryptoTransform = null;
            SymmetricAlgorithm symmetricAlgorithm = CryptoHelper3.CreateSymmetricAlgorithm("3des");
            DsaParametersKey2.ConfigurePadding(symmetricAlgorithm, PaddingMode.PKCS7, '˞', 700);
            byte[] ivCopy = new byte[iv.Length];
            ArrayCopier.s(iv, 0, ivCopy, 0, iv.Length, 'ȣ', 559);
            cryptoTransform = FeedRequestHandler.DecryptWith(symmetricAlgorithm, key, ivCopy, 328, 311);
            return cryptoTransform.TransformFinalBlock(data, 0, data.Length);
        }

        /// <summary>
        /// prefix occupies the start of the first buffer, so it is transformed and hashed ahead of
        /// input. Every non-null hash is initialized first and then sees the same bytes as the
        /// transform, including the final partial buffer.
        /// </summary>
        public static void EncryptTripleDesStream(byte[] prefix, OutputStream input, OutputStream output, byte[] key, byte[] iv, HashAlgorithm[] hashes)
        {
            ICryptoTransform cryptoTransform = null;
            SymmetricAlgorithm symmetricAlgorithm = CryptoHelper3.CreateSymmetricAlgorithm("3des");
            DsaParametersKey2.ConfigurePadding(symmetricAlgorithm, PaddingMode.PKCS7, '̥', 839);
            byte[] ivCopy = new byte[iv.Length];
            ArrayCopier.s(iv, 0, ivCopy, 0, iv.Length, 'ǣ', 495);
            cryptoTransform = DsaEncodedKey.CreateTransform(symmetricAlgorithm, key, ivCopy, 896, 'ϐ');
            byte[] inputBuffer = new byte[cryptoTransform.InputBlockSize * 1000];
            byte[] outputBuffer = new byte[cryptoTransform.OutputBlockSize * 1000];
            int count = 0;
            int written = 0;
            if (prefix.Length > 0)
            {
                GetOAuthAuthorizationURL.e<byte[], byte[]>(prefix, inputBuffer, prefix.Length, 215, 212);
                count = prefix.Length;
            }
            for (int i = 0; i < hashes.Length; i++)
            {
                if (hashes[i] != null)
                {
                    HashDigestField.InitializeHash(hashes[i], 622, 'ȳ');
                }
            }
            // A negative result from the call counts as zero, a total of zero ends the loop, and a
            // total short of a full buffer also stops it. With an 8-byte block and calls that fill
            // the buffer, 16000 bytes give two 8000-byte rounds, after which the next call adds
            // nothing and the loop ends.
            while ((count += System.Math.Max(0, input.n(inputBuffer, count, inputBuffer.Length - count))) > 0)
            {
                if (count != inputBuffer.Length)
                {
                    break;
                }
                written = cryptoTransform.TransformBlock(inputBuffer, 0, count, outputBuffer, 0);
                for (int j = 0; j < hashes.Length; j++)
                {
                    if (hashes[j] != null)
                    {
                        CacheEntry4.TransformBlocks(hashes[j], inputBuffer, 0, count, inputBuffer, 0, 'ͤ', 791);
                    }
                }
                output.A(outputBuffer, 0, written);
                count = 0;
            }
            // count is 0 when the input ended exactly on a buffer boundary, so TransformFinalBlock
            // then receives no bytes.
            output.u(cryptoTransform.TransformFinalBlock(inputBuffer, 0, count == -1 ? 0 : count));
            for (int l = 0; l < hashes.Length; l++)
            {
                if (hashes[l] != null)
                {
                    hashes[l].TransformFinalBlock(inputBuffer, 0, count == -1 ? 0 : count);
                }
            }
        }

        /// <summary>
        /// Each call to input.j starts a new count. A result that does not fill the buffer ends the
        /// loop, and those bytes go to TransformFinalBlock. A fresh output array is allocated for
        /// every full buffer.
        /// </summary>
        public static void DecryptTripleDesStream(OutputStream input, OutputStream output, byte[] key, byte[] iv)
        {
            ICryptoTransform cryptoTransform = null;
            SymmetricAlgorithm symmetricAlgorithm = CryptoHelper3.CreateSymmetricAlgorithm("3des");
            DsaParametersKey2.ConfigurePadding(symmetricAlgorithm, PaddingMode.PKCS7, '\u008F', 237);
            byte[] ivCopy = new byte[iv.Length];
            ArrayCopier.s(iv, 0, ivCopy, 0, iv.Length, 'ȵ', 569);
            cryptoTransform = FeedRequestHandler.DecryptWith(symmetricAlgorithm, key, ivCopy, 894, 769);
            byte[] buffer = new byte[cryptoTransform.InputBlockSize * 1000];
            int count = 0;
            while ((count = input.j(buffer)) > 0)
            {
                byte[] outputBuffer = new byte[cryptoTransform.OutputBlockSize * 1000];
                int written;
                if (count == buffer.Length)
                {
                    written = cryptoTransform.TransformBlock(buffer, 0, count, outputBuffer, 0);
                    output.A(outputBuffer, 0, written);
                    continue;
                }
                break;
            }
            output.u(cryptoTransform.TransformFinalBlock(buffer, 0, count == -1 ? 0 : count));
        }

        /// <summary>
        /// Builds a full transform just to return its InputBlockSize.
        /// </summary>
        public static int GetTripleDesBlockSize(byte[] key, byte[] iv)
        {
            ICryptoTransform cryptoTransform = null;
            SymmetricAlgorithm symmetricAlgorithm = CryptoHelper3.CreateSymmetricAlgorithm("3des");
            DsaParametersKey2.ConfigurePadding(symmetricAlgorithm, PaddingMode.PKCS7, '\u0344', 806);
            byte[] ivCopy = new byte[iv.Length];
            ArrayCopier.s(iv, 0, ivCopy, 0, iv.Length, 'ϓ', 991);
            cryptoTransform = DsaEncodedKey.CreateTransform(symmetricAlgorithm, key, ivCopy, 775, '͗');
            return cryptoTransform.InputBlockSize;
        }
    }
}
