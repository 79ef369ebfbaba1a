/*
 * Runs RC2 through SymmetricAlgorithm transforms set to PKCS7 padding, either on whole arrays or
 * streamed in buffers of 1000 cipher blocks. Every method first throws a CryptographicException
 * about FIPS mode when EmptyByteArrays.bco is set. It then applies the requested key size and
 * builds the transform with DsaEncodedKey.CreateTransform or FeedRequestHandler.DecryptWith. In
 * the stream methods, only full buffers go through TransformBlock; whatever is left, possibly
 * nothing, goes to TransformFinalBlock, where the padding is handled.
 */
using System.Security.Cryptography;
using MelmeTro.Formatters;
using MelmeTro.OdataOps;

namespace Asn1Codec
{
    internal sealed class Rc2Helper
    {
        /// <summary>
        /// One-shot form: the whole of data goes through a single TransformFinalBlock call.
        /// </summary>
        public static byte[] DecryptRc2(byte[] data, byte[] key, byte[] iv, int keySize)
        {
            if (EmptyByteArrays.bco)
            {
                throw new CryptographicException(string.Format("Symmetric algorithm \"{0}\" is not supported in FIPS compliance mode.", "RC2"));
            }
            ICryptoTransform cryptoTransform = null;
            SymmetricAlgorithm symmetricAlgorithm = new Rc2Algorithm2();
            patindex.SetKeySize<SymmetricAlgorithm>(symmetricAlgorithm, keySize, 706, '˚');
            DsaParametersKey2.ConfigurePadding(symmetricAlgorithm, PaddingMode.PKCS7, '"', 64);
            cryptoTransform = DsaEncodedKey.CreateTransform(symmetricAlgorithm, key, iv, 613, 'ȵ');
            return cryptoTransform.TransformFinalBlock(data, 0, data.Length);
        }

        /// <summary>
        /// Same steps as DecryptRc2, except that the transform comes from
        /// FeedRequestHandler.DecryptWith instead of DsaEncodedKey.CreateTransform.
        /// </summary>
        public static byte[] DecryptRc2Fallback(byte[] data, byte[] key, byte[] iv, int keySize)
        {
            if (EmptyByteArrays.bco)
            {
                throw new CryptographicException(string.Format("Symmetric algorithm \"{0}\" is not supported in FIPS compliance mode.", "RC2"));
            }
            ICryptoTransform cryptoTransform = null;
            SymmetricAlgorithm symmetricAlgorithm = new Rc2Algorithm2();
            patindex.SetKeySize<SymmetricAlgorithm>(symmetricAlgorithm, keySize, 280, 'Ā');
            DsaParametersKey2.ConfigurePadding(symmetricAlgorithm, PaddingMode.PKCS7, 'Ğ', 380);
            cryptoTransform = FeedRequestHandler.DecryptWith(symmetricAlgorithm, key, iv, 33, 94);
            return cryptoTransform.TransformFinalBlock(data, 0, data.Length);
        }

        /// <summary>
        /// Streams input through the transform while feeding the same bytes to every non-null hash.
        /// prefix sits at the front of the first buffer, so it is transformed and hashed as if it
        /// had come from input. With an 8-byte block the buffer holds 8000 bytes. If every call
        /// fills it, 20000 bytes give two full rounds and a 4000-byte final block.
        /// </summary>
        public static void EncryptRc2Stream(byte[] prefix, OutputStream input, OutputStream output, byte[] key, byte[] iv, int keySize, HashAlgorithm[] hashes)
        {
            if (EmptyByteArrays.bco)
            {
                throw new CryptographicException(string.Format("Symmetric algorithm \"{0}\" is not supported in FIPS compliance mode.", "RC2"));
            }
            ICryptoTransform cryptoTransform = null;
            SymmetricAlgorithm symmetricAlgorithm = new Rc2Algorithm2();
            patindex.SetKeySize<SymmetricAlgorithm>(symmetricAlgorithm, keySize, 253, 'å');
            DsaParametersKey2.ConfigurePadding(symmetricAlgorithm, PaddingMode.PKCS7, 'y', 27);
            cryptoTransform = DsaEncodedKey.CreateTransform(symmetricAlgorithm, key, iv, 494, 'ƾ');
            byte[] inputBuffer = new byte[cryptoTransform.InputBlockSize * 1000];
            byte[] outputBuffer = new byte[cryptoTransform.OutputBlockSize * 1000];
            int count = 0;
            int written = 0;
            if (prefix.Length > 0)
            {
                GetOAuthAuthorizationURL.e<byte[], byte[]>(prefix, inputBuffer, prefix.Length, 959, 956);
                count = prefix.Length;
            }
            for (int i = 0; i < hashes.Length; i++)
            {
                if (hashes[i] != null)
                {
                    // Each hash is initialized before any data reaches it.
                    HashDigestField.InitializeHash(hashes[i], 219, '\u0086');
                }
            }
            // count grows by the call's result, with a negative result counted as zero. A total of
            // zero ends the loop, and any total short of a full buffer breaks out so that those
            // bytes become the final block.
            while ((count += System.Math.Max(input.n(inputBuffer, count, inputBuffer.Length - count), 0)) > 0)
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
                        CacheEntry4.TransformBlocks(hashes[j], inputBuffer, 0, count, inputBuffer, 0, '\u0378', 779);
                    }
                }
                output.A(outputBuffer, 0, written);
                // The buffer is refilled from the start in the next round.
                count = 0;
            }
            // The leftover bytes, possibly none, are transformed last. Each hash is finished on
            // the same bytes, so the digests cover exactly the input that went through the
            // transform.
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
        /// Streams input through the transform in buffers of 1000 blocks. Each full buffer is
        /// transformed into a freshly allocated output array and passed to output, and the
        /// remainder goes to TransformFinalBlock.
        /// </summary>
        public static void DecryptRc2Stream(OutputStream input, OutputStream output, byte[] key, byte[] iv, int keySize)
        {
            if (EmptyByteArrays.bco)
            {
                throw new CryptographicException(string.Format("Symmetric algorithm \"{0}\" is not supported in FIPS compliance mode.", "RC2"));
            }
            ICryptoTransform cryptoTransform = null;
            SymmetricAlgorithm symmetricAlgorithm = new Rc2Algorithm2();
            patindex.SetKeySize<SymmetricAlgorithm>(symmetricAlgorithm, keySize, 878, 'Ͷ');
            DsaParametersKey2.ConfigurePadding(symmetricAlgorithm, PaddingMode.PKCS7, 'Ƣ', 448);
            cryptoTransform = FeedRequestHandler.DecryptWith(symmetricAlgorithm, key, iv, 808, 855);
            byte[] buffer = new byte[cryptoTransform.InputBlockSize * 1000];
            int count = 0;
            // A short read is topped up until the buffer is full or the stream ends, so only the
            // true tail goes to the final block.
            while ((count = input.j(buffer)) > 0)
            {
                int read;
                while (count < buffer.Length && (read = input.n(buffer, count, buffer.Length - count)) > 0)
                {
                    count += read;
                }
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
            // A count of -1 from the last call is passed as an empty final block.
            output.u(cryptoTransform.TransformFinalBlock(buffer, 0, count == -1 ? 0 : count));
        }

        /// <summary>
        /// Builds a transform only to report its InputBlockSize; key and iv are used just to build
        /// it.
        /// </summary>
        public static int GetRc2BlockSize(byte[] key, byte[] iv, int keySize)
        {
            if (EmptyByteArrays.bco)
            {
                throw new CryptographicException(string.Format("Symmetric algorithm \"{0}\" is not supported in FIPS compliance mode.", "RC2"));
            }
            ICryptoTransform cryptoTransform = null;
            SymmetricAlgorithm symmetricAlgorithm = new Rc2Algorithm2();
            patindex.SetKeySize<SymmetricAlgorithm>(symmetricAlgorithm, keySize, 121, 'a');
            DsaParametersKey2.ConfigurePadding(symmetricAlgorithm, PaddingMode.PKCS7, 'Ȇ', 612);
            return (cryptoTransform = DsaEncodedKey.CreateTransform(symmetricAlgorithm, key, iv, 687, '˿')).InputBlockSize;
        }
    }
}
