/*
 * Holds the standard dotted object identifiers for the rsaEncryption, DSA and EC public-key
 * algorithms, plus a helper that compares two strings.
 */
using System;

namespace Asn1Codec
{
    internal sealed class KeyAlgorithmOids
    {
        internal const string RsaEncryptionOid = "1.2.840.113549.1.1.1";

        internal const string DsaOid = "1.2.840.10040.4.1";

        internal const string EcPublicKeyOid = "1.2.840.10045.2.1";

        public KeyAlgorithmOids()
        {
        }
        /// <summary>
        /// Both arguments are cast to string; a null first argument throws, while a null second one
        /// yields false.
        /// </summary>
        internal static bool StringsEqual<T0, T1>(T0 first, T1 second, StringComparison comparison, char key1, int key2) where T0 : class where T1 : class
        {
            return ((string)(object)first).Equals((string)(object)second, comparison);
        }
    }
}
