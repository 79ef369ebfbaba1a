/*
 * Pairs a private value with its domain parameters. The constructor rejects null for either with
 * NullReferenceException, so the getters never return null.
 */
namespace Ciphers {

    using System;


    internal sealed class EcPrivateKeySpec : AlgorithmParams {

        public EcPrivateKeySpec(CipherKey s, EcDomainParameters parameters) {
            if (s == null) {
                throw new
                    System.NullReferenceException("S is null");
            }
            if (parameters == null) {
                throw new
                    System.NullReferenceException("Params is null");
            }
            // The references are stored as given and returned unchanged by the getters; nothing is
            // copied.
            this.s = s;
            this.parameters = parameters;
        }

        // returns this.s
        public CipherKey GetPrivateValue() {
            return s;
        }

        // returns this.parameters
        public EcDomainParameters GetDomainParameters() {
            return parameters;
        }

        // ------------------------------------------------------------
        // Constants
        // ------------------------------------------------------------

        // The private value.
        private CipherKey s;

        // The domain parameters
        private EcDomainParameters parameters;
    }
}
