/*
 * Wraps an AsymmetricAlgorithm and sends each key, cipher and signature operation down one of two
 * paths. When the instance is an RSACryptoServiceProvider, the call goes to a static helper.
 * Otherwise the instance is cast to IRsaAlgorithm and the interface method is called. Key size
 * reads and writes go through CryptoHelper on both paths, and CryptographicExceptions from them
 * are rethrown as OpmlException. Callers set a size, call Initialize, then import or export
 * parameters and encrypt, decrypt, sign or verify.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed class RsaKeyWrapper
    {
        private AsymmetricAlgorithm algorithm;
        /// <summary>
        /// Stays zero when the one-argument constructor is used. Only Initialize reads it, when it
        /// builds a new RSACryptoServiceProvider.
        /// </summary>
        private int keySize;
        internal RsaKeyWrapper(AsymmetricAlgorithm algorithm)
        {
            this.algorithm = algorithm;
        }

        internal RsaKeyWrapper(AsymmetricAlgorithm algorithm, int keySize)
        {
            this.algorithm = algorithm;
            this.keySize = keySize;
        }

        public int GetKeySize()
        {
            try
            {
                return CryptoHelper.GetAsymmetricKeySize(algorithm);
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ex);
            }
        }

        public void SetKeySize(int size)
        {
            try
            {
                CryptoHelper.SetAsymmetricKeySize(algorithm, size);
                // Stored only after CryptoHelper accepts the size, so a rejected size leaves the
                // previous value for the next Initialize.
                keySize = size;
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ex);
            }
        }

        /// <summary>
        /// On the RSACryptoServiceProvider path, the wrapped instance is replaced by a new provider
        /// of the stored size, so a key imported earlier is no longer held. Any other algorithm
        /// must implement IRsaAlgorithm, or the cast throws InvalidCastException.
        /// </summary>
        public void Initialize()
        {
            if (algorithm is RSACryptoServiceProvider)
            {
                algorithm = new RSACryptoServiceProvider(keySize);
            }
            else
            {
                ((IRsaAlgorithm)algorithm).Q();
            }
        }

        public void ImportKey(RSAParameters parameters)
        {
            if (algorithm is RSACryptoServiceProvider)
            {
                BufferedStreamWriter.ImportKey((RSACryptoServiceProvider)algorithm, parameters, 64, '\u0076');
            }
            else
            {
                ((IRsaAlgorithm)algorithm).ImportParameters(parameters);
            }
        }

        /// <summary>
        /// Always asks for the extended form. ExportParameters called directly lets the caller pass
        /// false instead.
        /// </summary>
        public RSAParameters ExportKey(bool includePrivate)
        {
            RSAParameters parameters = ExportParameters(includePrivate, true);
            return parameters;
        }

        public RSAParameters ExportParameters(bool includePrivate, bool extended)
        {
            RSAParameters parameters;
            if (algorithm is RSACryptoServiceProvider)
            {
                parameters = RsaExporter.j((RSACryptoServiceProvider)algorithm, includePrivate, 879, '͆');
            }
            else
            {
                parameters = ((IRsaAlgorithm)algorithm).j(includePrivate, extended);
            }

            return parameters;
        }

        /// <summary>
        /// On the RSACryptoServiceProvider path only the data and the OAEP flag reach the helper.
        /// The label, hash name and MGF hash name are used only by IRsaAlgorithm implementations. A
        /// result that is not a byte array comes back as null.
        /// </summary>
        public byte[] EncryptData(byte[] data, bool useOaep, byte[] label, object hashName, string mgfHashName)
        {
            object result;
            if (algorithm is RSACryptoServiceProvider)
            {
                result = WebSocketConnection.I((RSACryptoServiceProvider)algorithm, data, useOaep, 'τ', 1006);
            }
            else
            {
                result = ((IRsaAlgorithm)algorithm).B(data, useOaep, label, hashName, mgfHashName);
            }

            return result as byte[];
        }

        /// <summary>
        /// Parameters are forwarded in the same way as in EncryptData, and a non-byte-array result
        /// is likewise returned as null.
        /// </summary>
        public byte[] DecryptData(byte[] data, bool useOaep, byte[] label, object hashName, string mgfHashName)
        {
            object result;
            if (algorithm is RSACryptoServiceProvider)
            {
                result = WebSocketConnection.I((RSACryptoServiceProvider)algorithm, data, useOaep, 'ƃ', 424);
            }
            else
            {
                result = ((IRsaAlgorithm)algorithm).T(data, useOaep, label, hashName, mgfHashName);
            }

            return result as byte[];
        }

        public byte[] SignHash(byte[] hash, string hashName, bool usePss, int saltLength)
        {
            Array result;
            if (algorithm is RSACryptoServiceProvider)
            {
                // PSS is rejected with code 101 before any signing work is done on this path. The
                // salt length reaches only IRsaAlgorithm implementations.
                if (usePss)
                {
                    throw new OpmlException(101, "Not supported.");
                }

                result = RsaSigner.K((RSACryptoServiceProvider)algorithm, hash, hashName, 159, '\u008B');
            }
            else
            {
                result = ((IRsaAlgorithm)algorithm).h(hash, hashName, usePss, hashName, saltLength);
            }

            return result as byte[];
        }

        public bool VerifyHash(byte[] hash, string hashName, byte[] signature, bool usePss, int saltLength, bool checkDigestInfo)
        {
            bool result;
            if (algorithm is RSACryptoServiceProvider)
            {
                if (usePss)
                {
                    throw new OpmlException(101, "Not supported.");
                }

                // The salt length and the checkDigestInfo flag are not passed on this path.
                result = InputStreamAdapter.e<string, RSACryptoServiceProvider>((RSACryptoServiceProvider)algorithm, hash, hashName, signature, 476, 'ƛ');
            }
            else
            {
                result = ((IRsaAlgorithm)algorithm).g(hash, hashName, signature, usePss, hashName, saltLength, checkDigestInfo);
            }

            return result;
        }

        /// <summary>
        /// Nested holder with one IStatusReporter field and no behaviour.
        /// </summary>
        internal sealed class KeyHolder
        {
            internal IStatusReporter Provider;
            internal KeyHolder() {}
        }
    }
}
