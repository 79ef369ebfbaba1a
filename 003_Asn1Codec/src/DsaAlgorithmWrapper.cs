using System.Security.Cryptography;

#pragma warning disable
namespace Asn1Codec {
	// This class wraps all the CryptographicAlgorithm operations, and works with the DSA algorithm.
	internal sealed class DsaAlgorithmWrapper {

		// The particular CryptoAPI/CNG Signing object handled by this object.
        private AsymmetricAlgorithm algorithm = null;
		// A container for properties of the CryptoAPI/CNG Signing object handled by this object.
		private Support.ParseState parameters = new Support.ParseState();

        // Constructor. Keeps the specific CryptoAPI/CNG Asymmetric algorithm object.
		internal DsaAlgorithmWrapper(AsymmetricAlgorithm alg)
		{
			algorithm = alg;
		}

        // Constructor. Keeps the specific CryptoAPI/CNG Asymmetric algorithm object, and sets the keysize.
        internal DsaAlgorithmWrapper(AsymmetricAlgorithm alg, int keySize)
		{
			algorithm = alg;
			// Kept so GenerateKeyPair can rebuild a DSACryptoServiceProvider at this size.
			parameters.KeySize = keySize;
		}

        // Gets the key size in bits.
        public int GetKeySize()
		{
            try
            {
                return CryptoBridge.GetAsymmetricKeySize(algorithm);
            }
            catch (CryptographicException e)
			{
				throw new PgpException(e);
			}
		}

        // Sets the key size in bits.
        public void SetKeySize(int keySize)
		{
            try
            {
                CryptoBridge.SetAsymmetricKeySize(algorithm, keySize);
                // Recorded only after the algorithm has accepted the size.
                parameters.KeySize = keySize;
            }
            catch (CryptographicException e)
			{
				throw new PgpException(e);
			}
		}

        // Generates a random public/private key pair.
        public void GenerateKeyPair()
        {
            if (algorithm is DSACryptoServiceProvider)
            {
                // A new provider object replaces the old one, so any key imported earlier is gone.
                // Any other algorithm is cast to DsaAlgorithm, which throws InvalidCastException
                // for an unrelated type.
                algorithm = new DSACryptoServiceProvider(parameters.KeySize);
            }
            else
            {
                ((DsaAlgorithm)algorithm).GenerateKey();
            }
        }

        // Loads key parameters from a public/private key pair parameters. 
        public void ImportParameters(DSAParameters keyParameters)
        {
            if (algorithm is DSACryptoServiceProvider)
            {
                NamespaceList.ImportDsaParameters<DSA>((DSACryptoServiceProvider)algorithm, keyParameters, 900, 937);
            }
            else
            {
                ((DsaAlgorithm)algorithm).ImportParameters(keyParameters);
            }
        }

        // Exports the DSA key information. 
        public DSAParameters ExportParameters(bool includePrivateParameters)
        {
            // X is requested whenever private parameters are. On the DSACryptoServiceProvider path
            // exportX has no effect.
            return this.ExportKeyParameters(includePrivateParameters, true);
        }

        // Exports the DSA key information. 
        public DSAParameters ExportKeyParameters(bool includePrivateParameters, bool exportX)
        {
            DSAParameters param;

            if (algorithm is DSACryptoServiceProvider)
            {
                param = KeyedCipherStage.ExportDsaParameters<DSA>((DSACryptoServiceProvider)algorithm, includePrivateParameters, 802, 869);
            }
            else
            {
                param = ((DsaAlgorithm)algorithm).ExportParameters(includePrivateParameters, exportX);
            }
            return param;
        }
        
        // Signs the given hash value using the specified hash algorithm.
        public byte[] SignHashData(byte[] hash, string hashAlgName, int format)
        {
            byte[] signature;
            if (algorithm is DSACryptoServiceProvider)
            {
                // The signature format is not applied on this path.
                signature = CompressedPacket.SignDsaData<string, DSACryptoServiceProvider>((DSACryptoServiceProvider)algorithm, hash, hashAlgName, 894, 860);
            }
            else
            {
                ((DsaAlgorithm)algorithm).SetSignatureFormat(format);
                signature = ((DsaAlgorithm)algorithm).SignHash(hash, hashAlgName);
            }
            return signature;
        }

        // Verifies that the signature matches the given hash value.
        public bool VerifyHashData(byte[] hash, string hashAlgName, byte[] sigBytes)
        {
            bool valid;
            if (algorithm is DSACryptoServiceProvider)
            {
                valid = PpmdEncoder.VerifyDsaData<DSACryptoServiceProvider, string>((DSACryptoServiceProvider)algorithm, hash, hashAlgName, sigBytes, 'Ǒ', 506);
            }
            else
            {
                valid = ((DsaAlgorithm)algorithm).VerifyHash(hash, hashAlgName, sigBytes);
            }
            return valid;
        }  
    }
}
