/*
 * Maps an algorithm name to the KeyParser subclass that builds key objects from specs. It also
 * keeps the object identifiers for RSA, DSA and EC public keys as constants that the encoders
 * write into their algorithm identifiers.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace Ciphers {
    internal sealed class AlgorithmOids {
        /// <summary>
        /// These are the standard OIDs for rsaEncryption, DSA and id-ecPublicKey.
        /// </summary>
        internal const string RsaOid = "1.2.840.113549.1.1.1";
        internal const string DsaOid = "1.2.840.10040.4.1";
        internal const string EcPublicKeyOid = "1.2.840.10045.2.1";

        public AlgorithmOids() {
        }
    }

    internal abstract partial class KeyParser {
        public abstract IPublicKey CreatePublicEncoder(AlgorithmParams keySpec_);

        public abstract AsymmetricKeyHandle CreatePrivateEncoder(AlgorithmParams keySpec_);

        /// <summary>
        /// Holds the algName_ given to the constructor, which is null when the parser comes from
        /// CreateDefault.
        /// </summary>
        protected string keyMaterial = null;

        protected KeyParser(string algName_) {
            this.keyMaterial = algName_;
        }

        /// <summary>
        /// Same as CreateForAlgorithm with a null algName_.
        /// </summary>
        public static KeyParser CreateDefault(string algorithm_) {
            return CreateForAlgorithm(algorithm_, null);
        }

        /// <summary>
        /// Names are tried in the order RSA, DSA, EC through ObjectStack.AreStringsEqual, and the
        /// first match decides. Any name matching none of them ends in a plain Exception that
        /// includes the name. algName_ is passed to the chosen parser unchanged.
        /// </summary>
        public static KeyParser CreateForAlgorithm(string algorithm_, string algName_) {
            if (ObjectStack.AreStringsEqual<string, string>(algorithm_, "RSA", 846, 816)) {
                return new RsaKeyParser(algName_);
            }
            if (ObjectStack.AreStringsEqual<string, string>(algorithm_, "DSA", 758, 648)) {
                return new DsaKeyFactory(algName_);
            }
            if (ObjectStack.AreStringsEqual<string, string>(algorithm_, "EC", 899, 1021)) {
                return new EcKeyFactory(algName_);
            }
            throw new Exception("Unknown private key algorithm: " + algorithm_);
        }



        internal static Stream GetResponseStream<T0>(T0 response_, char salt_, short seed_) where T0 : WebResponse {
            return response_.GetResponseStream();
        }
    }
}
