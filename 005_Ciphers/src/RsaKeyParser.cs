/*
 * Turns RSA key specs into key objects that report their parts and can produce an encoding.
 * CreatePublicEncoder accepts only a PublicKeySpec and yields RsaPublicKeyEncoder.
 * CreatePrivateEncoder accepts a PrivateKeySpec and picks RsaFullPrivateKeyEncoder when the spec
 * is a FullPrivateKeySpec, otherwise RsaPrivateKeyStub. Each key object copies the values out of
 * its spec in its constructor, so later getters and GetEncoded do not read the spec again.
 * Equality compares key values through AesKeyDeriver.ObjectsEqual, and the encoders build the
 * inner BerStream parts first and embed their bytes in an outer one.
 */
using System;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers {
    internal sealed partial class RsaKeyParser : KeyParser {
        /// <summary>
        /// The default constructor.
        /// </summary>
        internal RsaKeyParser()
            : base(null) {

        }

        /// <summary>
        /// algName_ goes to the KeyParser base, which keeps it in keyMaterial.
        /// </summary>
        internal RsaKeyParser(string algName_)
            : base(algName_) {

        }

        public override IPublicKey CreatePublicEncoder(AlgorithmParams keySpec_) {
            // Any other spec type, null included, fails the is check and raises a plain Exception.
            if (!(keySpec_ is PublicKeySpec)) {
                throw new Exception("KeySpec must be an RSA public key spec.");
            }
            return new RsaPublicKeyEncoder((PublicKeySpec)keySpec_);
        }

        public override AsymmetricKeyHandle CreatePrivateEncoder(AlgorithmParams keySpec_) {
            if (!(keySpec_ is PrivateKeySpec)) {
                throw new Exception("KeySpec must be an RSA public key spec.");
            }

            // A FullPrivateKeySpec also passed the PrivateKeySpec check above, so this test is
            // what sends it to the encoder that keeps its primes, CRT exponents and coefficient
            // instead of the two-value stub.
            if (keySpec_ is FullPrivateKeySpec) {
                return new RsaFullPrivateKeyEncoder((FullPrivateKeySpec)keySpec_);
            }
            else
                return new RsaPrivateKeyStub((PrivateKeySpec)keySpec_);
        }


        /// <summary>
        /// The out result of DateTime.TryParseExact lands in result_, so a failed parse returns
        /// false and leaves result_ as DateTime.MinValue, and a non-string text_ makes the double
        /// cast throw.
        /// </summary>
        internal static bool TryParseExactDate<T0, T1>(T0 text_, string[] formats_, T1 provider_, DateTimeStyles styles_, ref DateTime result_, short seed_, int salt_) where T0 : class where T1 : IFormatProvider {
            return DateTime.TryParseExact((string)(object)text_, formats_, provider_, styles_, out result_);
        }

        private sealed class RsaPublicKeyEncoder : RsaPublicKey, IPublicKey, IEncodable, IKeyData {
            /// <summary>
            /// First holds the modulus and Second the public exponent, both copied from the spec at
            /// construction.
            /// </summary>
            private ContextProvider.EntryPair keyValues;

            internal RsaPublicKeyEncoder(PublicKeySpec keySpec_) {
                keyValues.First = keySpec_.GetModulus();
                keyValues.Second = keySpec_.GetExponent();
            }

            public CipherKey GetExponent() {
                return keyValues.Second;
            }

            public CipherKey GetModulus() {
                return keyValues.First;
            }

            /// <summary>
            /// Builds three BerStreams: an algorithm identifier of the RSA OID followed by a NULL,
            /// then the modulus and exponent written with tag 2 and followed by BeginSequence, then
            /// an outer stream holding the identifier under tag 48 and the key bytes under tag 3.
            /// These tag arguments are the DER values for INTEGER, SEQUENCE and BIT STRING.
            /// </summary>
            public byte[] GetEncoded() {
                BerStream algorithm = new BerStream();
                algorithm.WriteObjectIdentifier(AlgorithmOids.RsaOid);
                algorithm.WriteNull();
                byte[] algorithmId = algorithm.GetEncodedBytes();

                BerStream key = new BerStream();
                key.WriteRawOctets(keyValues.First.ToByteArray(), 2);
                key.WriteRawOctets(keyValues.Second.ToByteArray(), 2);
                key.BeginSequence();
                byte[] encodedKey = key.GetEncodedBytes();

                // A BIT STRING body starts with a count of unused trailing bits, and the key bytes
                // are whole octets, so byte 0 is 0 and the key follows; a 140-byte key gives a
                // 141-byte body.
                byte[] bitString = new byte[encodedKey.Length + 1];
                Array.Copy(encodedKey, 0, bitString, 1, encodedKey.Length);
                bitString[0] = 0;

                BerStream info = new BerStream();
                info.WriteRawOctets(algorithmId, 48);
                info.WriteRawOctets(bitString, 3);
                info.BeginSequence();
                return info.GetEncodedBytes();
            }

            public override int GetHashCode() {
                return base.GetHashCode();
            }

            public override bool Equals(object obj_) {
                // Accepts any RsaPublicKey, not only this class, and compares the modulus before
                // the exponent, so the && stops at the first mismatch.
                if (!(obj_ is RsaPublicKey)) {
                    return false;
                }
                RsaPublicKey other = (RsaPublicKey)obj_;
                return AesKeyDeriver.ObjectsEqual<object, object>(other.GetModulus(), keyValues.First, '\u0342', 838)
                    && AesKeyDeriver.ObjectsEqual<object, object>(other.GetExponent(), keyValues.Second, '\u031A', 798);
            }
        }

        private sealed class RsaPrivateKeyStub : RsaKeyInfo, AsymmetricKeyHandle, IEncodable, IKeyData {
            private CipherKey firstValue;
            /// <summary>
            /// Holds the spec's second value, which GetPrivateExponent returns.
            /// </summary>
            private EventQueue.StateHolder secondHolder;

            /// <summary>
            /// GetSecondValue resolves on PrivateKeySpec here, so the second constructor argument
            /// of the spec becomes the private exponent and the first becomes the modulus.
            /// </summary>
            internal RsaPrivateKeyStub(PrivateKeySpec keySpec_) {
                firstValue = keySpec_.GetFirstValue();
                secondHolder.snapshot = keySpec_.GetSecondValue();
            }

            public CipherKey GetPrivateExponent() {
                return secondHolder.snapshot;
            }

            public CipherKey GetModulus() {
                return firstValue;
            }

            public byte[] GetEncoded() {
                return null;
            }

            public override int GetHashCode() {
                return base.GetHashCode();
            }

            /// <summary>
            /// Matches any RsaKeyInfo whose modulus and private exponent both compare equal,
            /// modulus first.
            /// </summary>
            public override bool Equals(object obj_) {
                if (!(obj_ is RsaKeyInfo)) {
                    return false;
                }
                RsaKeyInfo other = (RsaKeyInfo)obj_;
                return AesKeyDeriver.ObjectsEqual<object, object>(other.GetModulus(), firstValue, '\u03EB', 1007)
                    && AesKeyDeriver.ObjectsEqual<object, object>(other.GetPrivateExponent(), secondHolder.snapshot, '\u01F9', 509);
            }
        }

        private sealed class RsaFullPrivateKeyEncoder : global::RsaPrivateKey, RsaKeyInfo, AsymmetricKeyHandle, IEncodable, IKeyData {
            private CipherKey publicExponent;
            private CipherKey privateExponent;
            private CipherKey exponent1;
            private CipherKey exponent2;
            private CipherKey coefficient;
            /// <summary>
            /// Primary holds the modulus, Secondary prime1 and Tertiary prime2.
            /// </summary>
            private FeedLogger.PropertyTriple keyParts;

            internal RsaFullPrivateKeyEncoder(FullPrivateKeySpec keySpec_) {
                keyParts = new FeedLogger.PropertyTriple();
                keyParts.Primary = keySpec_.GetFirstValue();
                // The cast selects the base GetSecondValue, which returns the public exponent
                // given to base(...). FullPrivateKeySpec hides that method with one returning
                // prime1, which is used two lines down. Without the cast, prime1 would be stored
                // as the public exponent.
                publicExponent = ((PrivateKeySpec)keySpec_).GetSecondValue();
                privateExponent = keySpec_.GetPrimaryValue();
                keyParts.Secondary = keySpec_.GetSecondValue();
                keyParts.Tertiary = keySpec_.GetDataValue();
                exponent1 = keySpec_.GetSpareValue();
                exponent2 = keySpec_.GetExtraValue();
                coefficient = keySpec_.GetLastValue();
            }

            public CipherKey GetPrivateExponent() {
                return privateExponent;
            }

            public CipherKey GetPrime1() {
                return keyParts.Secondary;
            }

            public CipherKey GetPrime2() {
                return keyParts.Tertiary;
            }

            public CipherKey GetExponent1() {
                return exponent1;
            }

            public CipherKey GetExponent2() {
                return exponent2;
            }

            public CipherKey GetCoefficient() {
                return coefficient;
            }

            public CipherKey GetPublicExponent() {
                return publicExponent;
            }

            public CipherKey GetModulus() {
                return keyParts.Primary;
            }

            /// <summary>
            /// Writes an integer 0 and then the eight key values with tag 2 in the order modulus,
            /// private exponent, public exponent, prime1, prime2, exponent1, exponent2,
            /// coefficient. It then wraps them in an outer stream of integer 0, the RSA algorithm
            /// identifier under tag 48 and the key bytes under tag 4, the DER OCTET STRING tag.
            /// </summary>
            public byte[] GetEncoded() {
                BerStream algorithm = new BerStream();
                algorithm.WriteObjectIdentifier(AlgorithmOids.RsaOid);
                algorithm.WriteNull();
                byte[] algorithmId = algorithm.GetEncodedBytes();

                BerStream key = new BerStream();
                key.WriteIntegerValue(0);
                key.WriteRawOctets(keyParts.Primary.ToByteArray(), 2);
                key.WriteRawOctets(privateExponent.ToByteArray(), 2);
                key.WriteRawOctets(publicExponent.ToByteArray(), 2);
                key.WriteRawOctets(keyParts.Secondary.ToByteArray(), 2);
                key.WriteRawOctets(keyParts.Tertiary.ToByteArray(), 2);
                key.WriteRawOctets(exponent1.ToByteArray(), 2);
                key.WriteRawOctets(exponent2.ToByteArray(), 2);
                key.WriteRawOctets(coefficient.ToByteArray(), 2);
                key.BeginSequence();
                byte[] encodedKey = key.GetEncodedBytes();

                BerStream info = new BerStream();
                info.WriteIntegerValue(0);
                info.WriteRawOctets(algorithmId, 48);
                info.WriteRawOctets(encodedKey, 4);
                info.BeginSequence();
                return info.GetEncodedBytes();
            }

            public override int GetHashCode() {
                return base.GetHashCode();
            }

            public override bool Equals(object obj_) {
                // Compares all eight values against any global::RsaPrivateKey in field order. The
                // first six go through ObjectsEqual and the last two through the other key's own
                // Equals.
                if (!(obj_ is global::RsaPrivateKey)) {
                    return false;
                }
                global::RsaPrivateKey other = (global::RsaPrivateKey)obj_;
                return AesKeyDeriver.ObjectsEqual<object, object>(other.GetModulus(), keyParts.Primary, '\u0254', 592)
                    && AesKeyDeriver.ObjectsEqual<object, object>(other.GetPrivateExponent(), privateExponent, '\u010D', 265)
                    && AesKeyDeriver.ObjectsEqual<object, object>(other.GetPublicExponent(), publicExponent, '\u01A3', 423)
                    && AesKeyDeriver.ObjectsEqual<object, object>(other.GetPrime1(), keyParts.Secondary, '\u00E3', 231)
                    && AesKeyDeriver.ObjectsEqual<object, object>(other.GetPrime2(), keyParts.Tertiary, '\u0170', 372)
                    && AesKeyDeriver.ObjectsEqual<object, object>(other.GetExponent1(), exponent1, '\u034D', 841)
                    && other.GetExponent2().Equals((object)exponent2)
                    && other.GetCoefficient().Equals((object)coefficient);
            }
        }
    }
}
