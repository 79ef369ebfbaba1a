/*
 * Wraps an AsymmetricAlgorithm held in a ResponseAdapter.KeyHolder and routes each DSA operation
 * by the algorithm's runtime type. A DSACryptoServiceProvider is handed to static helpers, and
 * anything else is cast to ManagedDsa2 and called directly. The holder's keySize is set by the
 * second constructor or by a successful SetKeySize. GenerateKey reads it when it builds a fresh
 * provider, so the size must be set before GenerateKey for it to take effect.
 * CryptographicException from the key-size calls is rethrown as OpmlException.
 * DsaSignatureProcessor keeps one instance in state.Root and reuses it for key generation, signing
 * and verifying.
 */
namespace Asn1Codec
{
    using System.Security.Cryptography;

    internal sealed class DsaAlgorithmWrapper
    {
        internal sealed class KeySlots
        {
            internal int[] Slots;
            internal int Position;
            internal int Length;
            internal int Capacity;

            internal KeySlots()
            {
            }
        }

        private ResponseAdapter.KeyHolder keyHolder;

        internal DsaAlgorithmWrapper(AsymmetricAlgorithm csp)
        {
            this.keyHolder = new ResponseAdapter.KeyHolder();
            this.keyHolder.algorithm = null;
            this.keyHolder.algorithm = csp;
        }

        internal DsaAlgorithmWrapper(AsymmetricAlgorithm csp, int keySize)
        {
            this.keyHolder = new ResponseAdapter.KeyHolder();
            this.keyHolder.algorithm = null;
            this.keyHolder.algorithm = csp;
            // Stored so that GenerateKey can later build a DSACryptoServiceProvider of this size.
            this.keyHolder.keySize = keySize;
        }

        public int GetKeySize()
        {
            try
            {
                return CryptoHelper.GetAsymmetricKeySize(this.keyHolder.algorithm);
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ex);
            }
        }

        public void SetKeySize(int value)
        {
            try
            {
                CryptoHelper.SetAsymmetricKeySize(this.keyHolder.algorithm, value);
                // The size is stored only after the algorithm accepts it, so a rejected value
                // throws and leaves the holder's keySize unchanged.
                this.keyHolder.keySize = value;
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ex);
            }
        }

        public void GenerateKey()
        {
            if (this.keyHolder.algorithm is DSACryptoServiceProvider)
            {
                // The provider is replaced, not regenerated in place. The new instance of the
                // stored size carries none of the old instance's key, so any parameters imported
                // earlier must be imported again.
                this.keyHolder.algorithm = new DSACryptoServiceProvider(this.keyHolder.keySize);
            }
            else
            {
                ((ManagedDsa2) this.keyHolder.algorithm).ResetState();
            }
        }

        public void ImportParameters(DSAParameters csp)
        {
            if (this.keyHolder.algorithm is DSACryptoServiceProvider)
            {
                MessageChannel.ImportDsaKey<DSA>((DSACryptoServiceProvider) this.keyHolder.algorithm, csp, '̘', 852);
            }
            else
            {
                ((ManagedDsa2) this.keyHolder.algorithm).ImportParameters(csp);
            }
        }

        public DSAParameters ExportParameters(bool includePrivate)
        {
            // Fixes forExport to true. DsaSignatureProcessor.GenerateKeyPair instead calls
            // ExportKeyParameters directly with false when it copies a freshly generated pair out.
            return this.ExportKeyParameters(includePrivate, true);
        }

        public DSAParameters ExportKeyParameters(bool includePrivate, bool forExport)
        {
            if (this.keyHolder.algorithm is DSACryptoServiceProvider)
            {
                return MelmeTro.help.odata.pg_RSBbreak_rst.ExportDsaParameters<DSA>((DSACryptoServiceProvider) this.keyHolder.algorithm, includePrivate, 846, 873);
            }
            // forExport reaches only the managed implementation's ExportParametersOrGenerate; the
            // provider branch ignores it.
            return ((ManagedDsa2) this.keyHolder.algorithm).ExportParametersOrGenerate(includePrivate, forExport);
        }

        /// <summary>
        /// data is the digest that DsaSignatureProcessor.Sign has already computed and passed
        /// through AdjustHashSize, not the raw message.
        /// </summary>
        public byte[] CreateSignature(byte[] data, string hashStr, int format)
        {
            if (this.keyHolder.algorithm is DSACryptoServiceProvider)
            {
                return DsaSigner.s<string, DSACryptoServiceProvider>((DSACryptoServiceProvider) this.keyHolder.algorithm, data, hashStr, 141, 'õ');
            }
            ((ManagedDsa2) this.keyHolder.algorithm).SetSignatureFormat(format);
            // The signature format is set on the managed object just before signing. The format
            // argument therefore has an effect only on this path, and the provider branch ignores
            // it.
            return ((ManagedDsa2) this.keyHolder.algorithm).SignHashWithAlgorithm(data, hashStr);
        }

        public bool VerifySignatureData(byte[] hashValue, string hashStr, byte[] signature)
        {
            if (this.keyHolder.algorithm is DSACryptoServiceProvider)
            {
                return execmodel.UnionStatement.V<DSACryptoServiceProvider, string>((DSACryptoServiceProvider) this.keyHolder.algorithm, hashValue, hashStr, signature, 378, 281);
            }
            return ((ManagedDsa2) this.keyHolder.algorithm).VerifyHashWithAlgorithm(hashValue, hashStr, signature);
        }
    }
}
