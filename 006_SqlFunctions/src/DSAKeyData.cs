/*
 * Builds DSA keys from six inputs: PKCS#8 private DER, X.509 public DER, a bit-count-prefixed
 * binary blob, byte-count-prefixed streams (public only, or split into public and private buffers)
 * and .NET DSAParameters. Each constructor only fills the inherited p, q, g, y and x fields, then
 * calls ValidateKey. ValidateKey checks that the domain values and at least one key value are
 * present, derives y from x when y is missing, and asks the "DSA" factory for the public engine
 * and private parameters. Exceptions inside each constructor's try come out as AuthException 280
 * with the password message, while ValidateKey's own errors keep their text.
 */
using BigNumber = Asn1Codec.BigNumber;
namespace SqlFunctions {
    using System;
    using System.Security.Cryptography;

    /// <summary>
    /// Base class for DSA keys.
    /// </summary>
    abstract class DsaKeyBase : AsymmetricKeyBase
    {
        /// <summary>
        /// These are the domain values p, q and g, the public y and the private x. Each stays null
        /// until a constructor sets it, and ValidateKey requires the first three and at least one
        /// of the last two.
        /// </summary>
        protected internal BigNumber Prime = null;
        protected internal BigNumber SubPrime = null;
        protected internal BigNumber Generator = null;
        protected internal BigNumber PublicValue = null;
        protected internal BigNumber PrivateValue = null;

        protected internal DsaKeyBase()
        {
            // Type code for DSA; the RSA and EC base constructors set 1 and 3.
            KeyType = 2;
        }

        /// <summary>
        /// Creates the public and private keys from the key components.
        /// </summary>
        protected internal void ValidateKey(string keyspec)
        {
            // These checks sit outside the try, so their messages reach the caller unchanged.
            if (Prime == null || SubPrime == null || Generator == null) throw new AuthException(280, "DSA key data is missing one or more parameters.");
            if (PublicValue == null && PrivateValue == null) throw new AuthException(280, "DSA key data contained no public or private values.");

            // A missing public value is derived as g^x mod p; for example g = 4, x = 3, p = 23
            // gives 64 mod 23 = 18.
            if (PublicValue == null) PublicValue = Generator.ModPow(PrivateValue, Prime);

            try
            {
                AsymmetricFactory f = CreateAlgorithm("DSA", keyspec);

                // After the derivation above, PublicValue is set for every key that passed the
                // checks, so Engine is built for all of them; KeyParameters is built only when x
                // is known.
                if (PublicValue != null) Engine = f.GeneratePublic(new DsaKeySpec(PublicValue, Prime, SubPrime, Generator));
                if (PrivateValue != null) KeyParameters = f.GeneratePrivate(new DsaPrivateKeyParams(PrivateValue, Prime, SubPrime, Generator));
            }
            catch (Exception)
            {
                // Any failure from the factory or key generation is replaced by this message, and
                // its details are dropped.
                throw new AuthException(280, "Could not validate DSA key data.");
            }
        }

        public override int KeySize()
        {
            // Reports the bit length of p, for example 2048 for a 2048-bit prime, or 0 before p is
            // set.
            return Prime != null ? Prime.BitLength() : 0;
        }

    } // DsaKeyBase

    /// <summary>
    /// Contains key data for a DSA private key in PKCS#8 DER format.
    /// </summary>
    sealed class DsaPkcs8Key : DsaKeyBase
    {
        /// <summary>
        /// Expects a SEQUENCE of a version, an optional algorithm identifier carrying p, q and g,
        /// and the key values, which may sit in an OCTET STRING and hold an optional y before x.
        /// </summary>
        internal DsaPkcs8Key(byte[] data, string keyspec)
        {
            Asn1Stream bbPKCS8, bbParams;
            string error;

            try
            {
                bbPKCS8 = new Asn1Stream(data);
                bbParams = bbPKCS8;

                try
                {
                    // A failure while reading the leading version becomes AuthException 280, and
                    // the outer catch then rethrows it with the same message.
                    bbPKCS8.Compact();
                    bbPKCS8.ReadInteger();
                }
                catch (Exception)
                {
                    error = "Error decoding key: password was incorrect.";
                    throw new AuthException(280, error);
                }

                // This reads the element after the version. A SEQUENCE tag such as 0x30 passes the
                // & 16 test below and an INTEGER tag 0x02 does not; in that case p, q and g are
                // read straight from the outer stream.
                byte[] bytes = bbPKCS8.ReadContentBytes();

                // the parameters follow the OID of the algorithm identifier
                if ((bbPKCS8.GetTag() & 16) == 16)
                {
                    // The algorithm OID is skipped and the parameter SEQUENCE becomes bbParams,
                    // whose first element p is read now so that bytes holds p on both paths.
                    Asn1Stream bbAlg = new Asn1Stream(bytes);
                    bbAlg.ReadOidText();
                    bbParams = new Asn1Stream(bbAlg.ReadContentBytes());
                    bytes = bbParams.ReadContentBytes();
                }

                // Only bit 2 of the tag is tested, and because this throw is inside the outer try,
                // the caller sees the password message instead of this text.
                if ((bbParams.GetTag() & 2) != 2)
                {
                    error = "Unknown ASN.1 format for DSA key.";
                    throw new AuthException(280, error);
                }

                Prime = new BigNumber(1, bytes);
                SubPrime = new BigNumber(1, bbParams.ReadContentBytes());
                Generator = new BigNumber(1, bbParams.ReadContentBytes());

                bytes = bbPKCS8.ReadContentBytes();

                // the key may be wrapped in an octet string
                if ((bbPKCS8.GetTag() & 4) == 4)
                {
                    // An OCTET STRING is parsed again as its own stream, and its first element
                    // replaces bytes.
                    bbPKCS8 = new Asn1Stream(bytes);
                    bytes = bbPKCS8.ReadContentBytes();
                }

                if ((bbPKCS8.GetTag() & 2) != 2)
                {
                    error = "Unknown ASN.1 format for DSA key.";
                    throw new AuthException(280, error);
                }

                // When another element follows, the first INTEGER was y and the next one is x;
                // with a single INTEGER only x is set, and ValidateKey derives y.
                if (bbPKCS8.HasNextElement())
                {
                    PublicValue = new BigNumber(1, bytes);
                    bytes = bbPKCS8.ReadContentBytes();

                    if ((bbPKCS8.GetTag() & 2) != 2)
                    {
                        error = "Unknown ASN.1 format for DSA key.";
                        throw new AuthException(280, error);
                    }
                }

                PrivateValue = new BigNumber(1, bytes);
            }
            catch (Exception)
            {
                // Every exception in the try, including the format errors above, leaves the
                // constructor with this one message.
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            ValidateKey(keyspec);
        }

    }

    /// <summary>
    /// Contains key data for a DSA public key in X.509 DER format.
    /// </summary>
    sealed class DsaPkcs1Key : DsaKeyBase
    {
        /// <summary>
        /// Expects a SEQUENCE holding an algorithm identifier with p, q and g, then a BIT STRING
        /// wrapping the INTEGER y. The result is a public-only key.
        /// </summary>
        internal DsaPkcs1Key(byte[] data, string keyspec)
        {
            Asn1Stream bbKey, bbParams;
            byte[] bytes;
            string error;

            try
            {
                bbKey = new Asn1Stream(data);
                bbParams = bbKey;
                bytes = null;

                try
                {
                    bbKey.Compact();
                    // No version is read here, so the first element is the algorithm identifier
                    // or, without one, p itself.
                    bytes = bbKey.ReadContentBytes();
                }
                catch (Exception)
                {
                    error = "Error decoding key: password was incorrect.";
                    throw new AuthException(280, error);
                }

                // the parameters follow the OID of the algorithm identifier
                if ((bbKey.GetTag() & 16) == 16)
                {
                    Asn1Stream bbAlg = new Asn1Stream(bytes);
                    bbAlg.ReadOidText();
                    bbParams = new Asn1Stream(bbAlg.ReadContentBytes());
                    bytes = bbParams.ReadContentBytes();
                }

                if ((bbParams.GetTag() & 2) != 2)
                {
                    error = "Unknown ASN.1 format for DSA key.";
                    throw new AuthException(280, error);
                }

                Prime = new BigNumber(1, bytes);
                SubPrime = new BigNumber(1, bbParams.ReadContentBytes());
                Generator = new BigNumber(1, bbParams.ReadContentBytes());

                bytes = bbKey.ReadContentBytes();

                // the first byte of the bit string is not part of the encoding
                if ((bbKey.GetTag() & 3) == 3)
                {
                    // Dropping byte 0 of the bit string content leaves the inner encoding (for
                    // example, 133 bytes become 132), which is parsed as a new stream.
                    bbKey = new Asn1Stream(ByteUtils.Copy(bytes, 1, bytes.Length - 1));
                    bytes = bbKey.ReadContentBytes();
                }

                if ((bbKey.GetTag() & 2) != 2)
                {
                    error = "Unknown ASN.1 format for DSA key.";
                    throw new AuthException(280, error);
                }

                // Only y is set, so ValidateKey builds the engine and leaves KeyParameters null.
                PublicValue = new BigNumber(1, bytes);
            }
            catch (Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            ValidateKey(keyspec);
        }

    }

    /// <summary>
    /// Contains key data for a DSA private key in a binary key blob.
    /// </summary>
    sealed class DsaPrivateKeyStream : DsaKeyBase
    {
        /// <summary>
        /// Reads a big-endian blob: two 32-bit words that are skipped, then p, g, q, y and x, each
        /// stored as a 32-bit bit count followed by (bits + 7) / 8 bytes.
        /// </summary>
        public DsaPrivateKeyStream(byte[] data, string keyspec)
        {
            ByteBuffer2 bbPKCS8 = new ByteBuffer2(data);
            string error;

            try
            {
                bbPKCS8.ReadInt32();
                bbPKCS8.ReadInt32();
                // Here g comes before q. A bit count of 1024 reads 128 bytes, 160 reads 20 and 161
                // reads 21.
                Prime = new BigNumber(1, bbPKCS8.ReadBigIntegerBytes());
                Generator = new BigNumber(1, bbPKCS8.ReadBigIntegerBytes());
                SubPrime = new BigNumber(1, bbPKCS8.ReadBigIntegerBytes());
                PublicValue = new BigNumber(1, bbPKCS8.ReadBigIntegerBytes());
                // A count that runs past the end of the data makes ReadBytesExact throw a
                // packet-too-short AuthException, which the catch replaces.
                PrivateValue = new BigNumber(1, bbPKCS8.ReadBigIntegerBytes());
            }
            catch (Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            ValidateKey(keyspec);
        }


    }

    /// <summary>
    /// Contains key data for a DSA public key in length-prefixed format.
    /// </summary>
    sealed class DsaPublicKeyStream : DsaKeyBase
    {
        /// <summary>
        /// Reads p, q, g and y from the caller's buffer, each as a 32-bit byte count followed by
        /// that many bytes, and leaves its position just past the key; no x is read.
        /// </summary>
        public DsaPublicKeyStream(ByteBuffer2 bb, string keyspec)
        {
            try
            {
                Prime = new BigNumber(1, bb.ReadLengthPrefixed());
                SubPrime = new BigNumber(1, bb.ReadLengthPrefixed());
                Generator = new BigNumber(1, bb.ReadLengthPrefixed());
                PublicValue = new BigNumber(1, bb.ReadLengthPrefixed());
            }
            catch (Exception)
            {
                string error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            ValidateKey(keyspec);
        }


    }

    /// <summary>
    /// Contains key data for a DSA private key split into a public and a private blob.
    /// </summary>
    sealed class DsaPrivateKeyComponents : DsaKeyBase
    {
        /// <summary>
        /// bb supplies p, q, g and y as in the public stream, and bb1 supplies only x; both buffers
        /// advance.
        /// </summary>
        public DsaPrivateKeyComponents(ByteBuffer2 bb, ByteBuffer2 bb1, string keyspec)
        {
            try
            {
                Prime = new BigNumber(1, bb.ReadLengthPrefixed());
                SubPrime = new BigNumber(1, bb.ReadLengthPrefixed());
                Generator = new BigNumber(1, bb.ReadLengthPrefixed());
                PublicValue = new BigNumber(1, bb.ReadLengthPrefixed());
                PrivateValue = new BigNumber(1, bb1.ReadLengthPrefixed());
            }
            catch (Exception)
            {
                string error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            ValidateKey(keyspec);
        }


    }

    /// <summary>
    /// Contains key data for a DSA key in DSAParameters format.
    /// </summary>
    sealed class DsaParametersKey : DsaKeyBase
    {
        /// <summary>
        /// Null or empty arrays leave their field null, so a missing Y is derived from X, and a
        /// missing X gives a public-only key.
        /// </summary>
        public DsaParametersKey(DSAParameters key, string keyspec)
        {
            string error;

            try
            {
                if (key.P != null && key.P.Length > 0) Prime = new BigNumber(1, key.P);
                if (key.Q != null && key.Q.Length > 0) SubPrime = new BigNumber(1, key.Q);
                if (key.G != null && key.G.Length > 0) Generator = new BigNumber(1, key.G);
                if (key.Y != null && key.Y.Length > 0) PublicValue = new BigNumber(1, key.Y);
                if (key.X != null && key.X.Length > 0) PrivateValue = new BigNumber(1, key.X);
            }
            catch (Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            ValidateKey(keyspec);
        }

    }
}
