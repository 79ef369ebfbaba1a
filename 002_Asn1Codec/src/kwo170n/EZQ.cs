/*
 * Abstract base for an asymmetric key type whose keys move in and out as EcKeyParameters through
 * Go and Gq. Subclasses share its internal padding, transform, HMAC and byte-array fields. Create
 * accepts only the name "ECC" and returns a new EZO.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
    internal abstract class EZQ : AsymmetricAlgorithm
    {
        internal byte[] u;
        internal int fz;
        internal bool x;
        internal bool s;
        internal PaddingMode o;
        internal byte[] E;
        internal ICryptoTransform e;
        internal Asn1Codec.HmacBase hmacEngine;
        internal byte[] r;
        internal bool U;
        internal byte[] F;

        public abstract EcKeyParameters Go(bool includePrivateParameters);
        public abstract void Gq(EcKeyParameters parameters);

        public static AsymmetricAlgorithm Create()
        {
            return Create("ECC");
        }

        public static AsymmetricAlgorithm Create(string str)
        {
            object o;
            // Any other name, including one differing only in case, throws; a null name fails on
            // the Equals call.
            if (!str.Equals("ECC"))
            {
                throw new CryptographicException("ECC implementation " + str + " is not supported.");
            }
            else
            {
                o = new EZO();
            }
            return o as AsymmetricAlgorithm;
        }

        protected EZQ()
        {
        }
    }
}
