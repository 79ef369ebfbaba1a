/*
 * Stores private key parameters. PrivateKeySpec keeps two values, and FullPrivateKeySpec adds the
 * six further parts of an RSA private key that RsaFullPrivateKeyEncoder reads. The subclass passes
 * the modulus and public exponent to the base pair, and puts the remaining parts into its own
 * fields and the inherited x and spareValue.
 */
using System.Collections;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers {
    internal class PrivateKeySpec : AlgorithmParams {
        private ContextProvider.EntryPair values;
        /// <summary>
        /// Only FullPrivateKeySpec assigns x and spareValue, so in a plain PrivateKeySpec both stay
        /// null.
        /// </summary>
        internal CipherKey x;
        internal CipherKey spareValue;

        public PrivateKeySpec(CipherKey x_, CipherKey s_) {
            values.First = x_;
            values.Second = s_;
        }

        public CipherKey GetFirstValue() {
            return values.First;
        }

        public CipherKey GetSecondValue() {
            return values.Second;
        }

        /// <summary>
        /// The SortedList indexer returns null for an absent key and throws ArgumentNullException
        /// for a null key.
        /// </summary>
        internal static object LookupByKey<T0, T1>(T1 list_, T0 key_, char salt_, short seed_) where T1 : SortedList {
            return list_[key_];
        }
    }

    internal sealed class FullPrivateKeySpec : PrivateKeySpec {
        private CipherKey secondValue;
        private FeedLogger.PropertyTriple extraValues;

        /// <summary>
        /// The getters map as follows: GetFirstValue returns the modulus, GetPrimaryValue the
        /// private exponent, GetDataValue prime2, GetSpareValue exponent1, GetExtraValue exponent2
        /// and GetLastValue the coefficient.
        /// </summary>
        public FullPrivateKeySpec(CipherKey modulus_, CipherKey privateExponent_, CipherKey publicExponent_, CipherKey prime1_, CipherKey prime2_, CipherKey exponent1_, CipherKey exponent2_, CipherKey coefficient_)
            : base(modulus_, publicExponent_) {
            extraValues = new FeedLogger.PropertyTriple();
            x = privateExponent_;
            secondValue = prime1_;
            extraValues.Primary = prime2_;
            spareValue = exponent1_;
            extraValues.Secondary = exponent2_;
            extraValues.Tertiary = coefficient_;
        }

        public CipherKey GetPrimaryValue() {
            return x;
        }

        /// <summary>
        /// This hides the base GetSecondValue rather than overriding it. Called through a
        /// PrivateKeySpec reference it still returns the public exponent, and through a
        /// FullPrivateKeySpec reference it returns prime1.
        /// </summary>
        public new CipherKey GetSecondValue() {
            return secondValue;
        }

        public CipherKey GetDataValue() {
            return extraValues.Primary;
        }

        public CipherKey GetSpareValue() {
            return spareValue;
        }

        public CipherKey GetExtraValue() {
            return extraValues.Secondary;
        }

        public CipherKey GetLastValue() {
            return extraValues.Tertiary;
        }
    }
}
