/*
 * Builds RSA keys from a bit-count-prefixed binary blob, PKCS#8 or bare private DER, X.509 or bare
 * public DER, byte-count-prefixed streams and .NET RSAParameters. Each constructor fills the
 * inherited modulus, exponents, primes and CRT values, then calls InitializeKey. InitializeKey
 * requires n plus at least one exponent and asks the "RSA" factory for a public engine when e is
 * known. It also builds private parameters: in CRT form when e, p and q are all present, deriving
 * any missing CRT values, or else from n and d alone.
 */
using BigNumber = Asn1Codec.BigNumber;
namespace SqlFunctions {
    using System;
    using System.Security.Cryptography;

    /// <summary>
    /// Base class for RSA keys.
    /// </summary>
    abstract class RsaKeyBase : AsymmetricKeyBase
    {
        /// <summary>
        /// These are the modulus n, the exponents e and d, the primes p and q, and the CRT values.
        /// When InitializeKey derives them, Exponent1 = d mod (p - 1), Exponent2 = d mod (q - 1)
        /// and Coefficient = q^-1 mod p.
        /// </summary>
        protected internal BigNumber Modulus = null;
        protected internal BigNumber PublicExponent = null;
        protected internal BigNumber PrivateExponent = null;
        protected internal BigNumber Prime1 = null;
        protected internal BigNumber Prime2 = null;
        protected internal BigNumber Exponent1 = null;
        protected internal BigNumber Exponent2 = null;
        protected internal BigNumber Coefficient = null;

        protected internal RsaKeyBase()
        {
            KeyType = 1;
        }

        /// <summary>
        /// Creates the public and private keys from the key components.
        /// </summary>
        protected internal void InitializeKey(string keyspec)
        {
            // These checks sit outside the try, so their messages reach the caller unchanged.
            if (Modulus == null) throw new AuthException(280, "RSA key data contained no modulus.");
            if (PublicExponent == null && PrivateExponent == null) throw new AuthException(280, "RSA key data contained no public or private values.");

            try
            {
                AsymmetricFactory f = CreateAlgorithm("RSA", keyspec);

                // The public engine needs e, so a key holding only n and d gets no engine.
                if (PublicExponent != null) Engine = f.GeneratePublic(new RsaKeySpec(Modulus, PublicExponent));
                if (PrivateExponent != null)
                {
                    // The CRT form needs e, p and q. Only missing CRT values are derived; supplied
                    // ones are kept as given.
                    if (PublicExponent != null && Prime1 != null && Prime2 != null)
                    {
                        // For p = 5, q = 11, d = 27: Exponent1 = 27 mod 4 = 3, Exponent2 = 27 mod
                        // 10 = 7, and Coefficient = 11^-1 mod 5 = 1, since 11 mod 5 = 1.
                        if (Exponent1 == null) Exponent1 = PrivateExponent.Remainder(Prime1.Subtract(BigNumber.One));
                        if (Exponent2 == null) Exponent2 = PrivateExponent.Remainder(Prime2.Subtract(BigNumber.One));
                        if (Coefficient == null) Coefficient = Prime2.ModInverse(Prime1);
                        KeyParameters = f.GeneratePrivate(new RsaCrtParams(Modulus, PublicExponent, PrivateExponent, Prime1, Prime2, Exponent1, Exponent2, Coefficient));
                    }
                    else
                    {
                        // Without e or both primes, the private parameters are built from n and d
                        // alone.
                        KeyParameters = f.GeneratePrivate(new RsaPrivateParams(Modulus, PrivateExponent));
                    }
                }
            }
            catch (Exception) 
            {
                // Any failure in the try, including the derivations, becomes this message.
                throw new AuthException(280, "Could not validate RSA key data.");
            }
        }

        public override int KeySize()
        {
            // Bit length of n, for example 2048, or 0 before n is set.
            return Modulus != null ? Modulus.BitLength() : 0;
        }

    } // RsaKeyBase

    /// <summary>
    /// Contains key data for an RSA private key in a binary key blob.
    /// </summary>
    sealed class RsaPkcs1PrivateKey : RsaKeyBase
    {
        /// <summary>
        /// Reads a big-endian blob: one 32-bit word that is skipped, then e, d, n, Coefficient, q
        /// and p, each as a 32-bit bit count followed by (bits + 7) / 8 bytes. Exponent1 and
        /// Exponent2 are derived later.
        /// </summary>
        public RsaPkcs1PrivateKey(byte[] data, string keyspec)
        {
            ByteBuffer2 bbPKCS8 = null;
            string error;

            try
            {
                bbPKCS8 = new ByteBuffer2(data);
                bbPKCS8.ReadInt32();
                PublicExponent = new BigNumber(1, bbPKCS8.ReadBigIntegerBytes());
                PrivateExponent = new BigNumber(1, bbPKCS8.ReadBigIntegerBytes());
                Modulus = new BigNumber(1, bbPKCS8.ReadBigIntegerBytes());
                Coefficient = new BigNumber(1, bbPKCS8.ReadBigIntegerBytes());
                // The fifth number goes into Prime2 and the sixth into Prime1.
                Prime2 = new BigNumber(1, bbPKCS8.ReadBigIntegerBytes());
                Prime1 = new BigNumber(1, bbPKCS8.ReadBigIntegerBytes());
            }
            catch (Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            InitializeKey(keyspec);
        }

    }

    /// <summary>
    /// Contains key data for an RSA private key in PKCS#8 or PKCS#1 DER format.
    /// </summary>
    sealed class EncryptedPkcs8RsaKey : RsaKeyBase
    {
        /// <summary>
        /// Accepts PKCS#8 (a version, an algorithm identifier and an OCTET STRING holding an RSA
        /// private key with its own version) or the bare RSA private key (a version followed by
        /// eight INTEGERs).
        /// </summary>
        public EncryptedPkcs8RsaKey(byte[] data, string keyspec)
        {
            Asn1Stream bbPEM = new Asn1Stream(data);
            byte[] bytes = null;
            string error;

            // the version
            try
            {
                bbPEM.Compact();
                bbPEM.ReadInteger();
            }
            catch (Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            // After the version, a SEQUENCE tag means the PKCS#8 form, and an INTEGER means bytes
            // already holds n.
            bytes = bbPEM.ReadContentBytes();

            // the algorithm identifier followed by the wrapped key
            if ((bbPEM.GetTag() & 16) == 16)
            {
                Asn1Stream bbSeed = new Asn1Stream(bytes);
                string encoding = bbSeed.ReadOidText();

                // The parameters after the algorithm OID are read as NULL.
                bbSeed.ReadNull();
                bytes = bbPEM.ReadContentBytes();

                // The OCTET STRING is reparsed, its own version is skipped, and its first element
                // n is read.
                if ((bbPEM.GetTag() & 4) == 4)
                {
                    bbPEM = new Asn1Stream(bytes);
                    bbPEM.Compact();
                    bbPEM.ReadInteger();
                    bytes = bbPEM.ReadContentBytes();
                }
            }

            // This check and the reads above lie outside a try, so their errors reach the caller
            // without the password message.
            if ((bbPEM.GetTag() & 2) != 2)
            {
                error = "Unknown ASN.1 format for RSA key.";
                throw new AuthException(280, error);
            }

            try
            {
                // All eight values are present, so InitializeKey derives nothing.
                Modulus = new BigNumber(1, bytes);
                PublicExponent = new BigNumber(1, bbPEM.ReadContentBytes());
                PrivateExponent = new BigNumber(1, bbPEM.ReadContentBytes());
                Prime1 = new BigNumber(1, bbPEM.ReadContentBytes());
                Prime2 = new BigNumber(1, bbPEM.ReadContentBytes());
                Exponent1 = new BigNumber(1, bbPEM.ReadContentBytes());
                Exponent2 = new BigNumber(1, bbPEM.ReadContentBytes());
                Coefficient = new BigNumber(1, bbPEM.ReadContentBytes());
            }
            catch (Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            InitializeKey(keyspec);
        }

    }

    /// <summary>
    /// Contains key data for an RSA public key in X.509 or PKCS#1 DER format.
    /// </summary>
    sealed class EncryptedPkcs1RsaKey : RsaKeyBase
    {

        /// <summary>
        /// Accepts X.509 (an algorithm identifier followed by a BIT STRING wrapping the RSA public
        /// key) or the bare public key of n then e; no private value results.
        /// </summary>
        public EncryptedPkcs1RsaKey(byte[] data, string keyspec)
        {
            Asn1Stream bbPEM = new Asn1Stream(data);
            byte[] bytes = null;
            string error;

            try
            {
                bbPEM.Compact();
                // No version is read, so the first element is the algorithm identifier or, in the
                // bare form, n.
                bytes = bbPEM.ReadContentBytes();
            }
            catch (Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            // the algorithm identifier
            if ((bbPEM.GetTag() & 16) == 16)
            {
                Asn1Stream bbSeed = new Asn1Stream(bytes);
                string encoding = bbSeed.ReadOidText();
                bbSeed.ReadNull();
                bytes = bbPEM.ReadContentBytes();
            }

            if ((bbPEM.GetTag() & 3) == 3)
            {
                // the first byte is probably 0x00 which is not part of the encoding
                int ignoreInitialByte = bytes[0];
                // The tag test above passes 0x03 (3 & 3 = 3) but not INTEGER 0x02 (2 & 3 = 2). The
                // content after byte 0 is parsed as a new stream whose first element is n.
                bbPEM = new Asn1Stream(ByteUtils.Copy(bytes, 1, bytes.Length - 1));
                bbPEM.Compact();
                bytes = bbPEM.ReadContentBytes();
            }

            if ((bbPEM.GetTag() & 2) != 2)
            {
                error = "Unknown ASN.1 format for RSA key.";
                throw new AuthException(280, error);
            }

            try
            {
                // Only n and e are set, so KeyParameters stays null.
                Modulus = new BigNumber(1, bytes);
                PublicExponent = new BigNumber(1, bbPEM.ReadContentBytes());
            }
            catch (Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            InitializeKey(keyspec);
        }

    }

    /// <summary>
    /// Contains key data for an RSA public key in length-prefixed format.
    /// </summary>
    sealed class RsaPublicKey : RsaKeyBase
    {
        /// <summary>
        /// Reads e before n from the caller's buffer, each as a 32-bit byte count followed by that
        /// many bytes, advancing the buffer past both.
        /// </summary>
        public RsaPublicKey(ByteBuffer2 data, string keyspec)
        {
            try
            {
                PublicExponent = new BigNumber(1, data.ReadLengthPrefixed());
                Modulus = new BigNumber(1, data.ReadLengthPrefixed());
            }
            catch (Exception)
            {
                string error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            InitializeKey(keyspec);
        }

    }

    /// <summary>
    /// Contains key data for an RSA private key split into a public and a private blob.
    /// </summary>
    sealed class RsaPrivateKeyComponents : RsaKeyBase
    {
        /// <summary>
        /// dataN supplies e and n, and dataE supplies d, p, q and Coefficient. Since e, p and q are
        /// present, InitializeKey derives Exponent1 and Exponent2.
        /// </summary>
        public RsaPrivateKeyComponents(ByteBuffer2 dataN, ByteBuffer2 dataE, string keyspec)
        {
            try
            {
                PublicExponent = new BigNumber(1, dataN.ReadLengthPrefixed());
                Modulus = new BigNumber(1, dataN.ReadLengthPrefixed());
                PrivateExponent = new BigNumber(1, dataE.ReadLengthPrefixed());
                Prime1 = new BigNumber(1, dataE.ReadLengthPrefixed());
                Prime2 = new BigNumber(1, dataE.ReadLengthPrefixed());
                Coefficient = new BigNumber(1, dataE.ReadLengthPrefixed());
            }
            catch (Exception)
            {
                string error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            InitializeKey(keyspec);
        }

    }

    /// <summary>
    /// Contains key data for an RSA key in RSAParameters format.
    /// </summary>
    sealed class RsaParametersKey : RsaKeyBase
    {
        /// <summary>
        /// Null or empty arrays leave their field null. DP and DQ are not read, so InitializeKey
        /// derives them whenever D, P, Q and the exponent are present.
        /// </summary>
        public RsaParametersKey(RSAParameters key, string keyspec)
        {
            string error;

            try
            {
                if (key.Exponent != null && key.Exponent.Length > 0) PublicExponent = new BigNumber(1, key.Exponent);
                if (key.Modulus != null && key.Modulus.Length > 0) Modulus = new BigNumber(1, key.Modulus);
                if (key.D != null && key.D.Length > 0) PrivateExponent = new BigNumber(1, key.D);
                if (key.P != null && key.P.Length > 0) Prime1 = new BigNumber(1, key.P);
                if (key.Q != null && key.Q.Length > 0) Prime2 = new BigNumber(1, key.Q);
                if (key.InverseQ != null && key.InverseQ.Length > 0) Coefficient = new BigNumber(1, key.InverseQ);
            }
            catch (Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            InitializeKey(keyspec);
        }

    }
}
