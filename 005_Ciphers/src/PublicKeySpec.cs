/*
 * Holds an RSA public key as a modulus and exponent, which RsaKeyParser reads when it builds a
 * public key encoder, plus two small generic helpers over HttpWebRequest and SortedList.
 */
using System.Collections;
using System.Net;

namespace Ciphers {
    internal sealed class PublicKeySpec : AlgorithmParams {
        private CipherKey modulus = null;
        private CipherKey exponent = null;

        public PublicKeySpec(CipherKey modulus_, CipherKey exponent_) {
            this.modulus = modulus_;
            this.exponent = exponent_;
        }

        public CipherKey GetModulus() {
            return modulus;
        }

        public CipherKey GetExponent() {
            return exponent;
        }

        /// <summary>
        /// The double cast through object throws InvalidCastException when referer_ is a non-string
        /// object, while null gives a null Referer.
        /// </summary>
        internal static void SetReferer<T0, T1>(T1 request_, T0 referer_, short seed_, short salt_) where T0 : class where T1 : HttpWebRequest {
            request_.Referer = (string)(object)referer_;
        }

        internal static ICollection GetValues<T0>(T0 list_, char salt_, int seed_) where T0 : SortedList {
            return list_.Values;
        }
    }
}
