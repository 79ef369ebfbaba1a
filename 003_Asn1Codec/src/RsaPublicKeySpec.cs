/*
 * Holds RSA key material as key specs and turns specs into key objects.
 * RsaKeyFactory.CreatePublicKey accepts only an RsaPublicKeySpec and wraps its modulus and
 * exponent. CreatePrivateKey yields a full CRT key when given an RsaPrivateCrtKeySpec, and
 * otherwise a key holding only the modulus and private exponent. The key objects read their values
 * from the spec at construction, compare by those values and hash on the modulus. The public and
 * CRT keys encode their fields in the order and with the tags of the X.509 SubjectPublicKeyInfo
 * and PKCS#8 PrivateKeyInfo layouts.
 */
using System;

namespace Asn1Codec
{
    /// <summary>
    /// Carries a public modulus and exponent for RsaKeyFactory.CreatePublicKey; null values are not
    /// rejected here.
    /// </summary>
    internal sealed class RsaPublicKeySpec : KeySpecBase
    {
        private BigNumber2 exponent;
        /// <summary>
        /// modulus.d holds the modulus.
        /// </summary>
        private EntryInfo.ParamHolder modulus;
        public RsaPublicKeySpec(BigNumber2 modulus, BigNumber2 exponent)
            : base()
        {
            this.modulus.d = null;
            this.exponent = null;
            this.modulus.d = modulus;
            this.exponent = exponent;
        }
        public BigNumber2 Modulus()
        {
            return this.modulus.d;
        }
        public BigNumber2 Exponent()
        {
            return this.exponent;
        }
        /// <summary>
        /// Plain holder of buffers, counters and flags with no behaviour of its own.
        /// </summary>
        internal sealed class State
        {
            internal ByteBuffer2 ModulusBuffer;
            internal ByteBuffer2 ExponentBuffer;
            internal ByteBuffer2 PrivateBuffer;
            internal ExtensionChecks Digest;
            internal bool Flag;
            internal long Length;
            internal int Count;
            internal ByteBuffer2 Cursor;
            internal ITimedSource Extra;
            internal bool Ready;
            internal bool Done;
            internal bool Valid;
            internal int Index;
            internal bool Failed;
            internal State()
            {
            }
        }
    }
    /// <summary>
    /// Private key spec holding only the modulus and private exponent. Prime1, Prime2 and Exponent2
    /// live here as internal fields but are filled only by RsaPrivateCrtKeySpec.
    /// </summary>
    internal class RsaPrivateKeySpec : KeySpecBase
    {
        private BigNumber2 modulus;
        /// <summary>
        /// privateExponent.d holds the private exponent.
        /// </summary>
        private EntryInfo.ParamHolder privateExponent;
        internal BigNumber2 Prime1;
        internal BigNumber2 Prime2;
        internal BigNumber2 Exponent2;
        public RsaPrivateKeySpec(BigNumber2 modulus, BigNumber2 privateExponent)
            : base()
        {
            this.modulus = null;
            this.privateExponent.d = null;
            this.modulus = modulus;
            this.privateExponent.d = privateExponent;
        }
        public BigNumber2 Modulus()
        {
            return this.modulus;
        }
        public BigNumber2 PrivateExponent()
        {
            return this.privateExponent.d;
        }
        /// <summary>
        /// Returns the response carried by the exception, which is null when no response was
        /// received.
        /// </summary>
        internal static System.Net.WebResponse GetWebResponse<T0>(T0 exception, int key1, short key2) where T0 : System.Net.WebException
        {
            return exception.Response;
        }
        /// <summary>
        /// Completes an asynchronous ReceiveFrom started on the socket and returns the number of
        /// bytes received; endPoint is replaced with the sender's endpoint.
        /// </summary>
        internal static int EndReceiveFromSocket<T0, T1>(T0 socket, T1 result, ref System.Net.EndPoint endPoint, char key1, int key2) where T0 : System.Net.Sockets.Socket where T1 : IAsyncResult
        {
            int received;
            received = socket.EndReceiveFrom(result, ref endPoint);
            return received;
        }
    }
    /// <summary>
    /// Full CRT private key spec: modulus, public and private exponents, both primes, the two prime
    /// exponents and the coefficient. Its constructor first passes the modulus and private exponent
    /// to the base, then fills the rest, keeping the primes and second exponent in the base-class
    /// fields.
    /// </summary>
    internal sealed class RsaPrivateCrtKeySpec : RsaPrivateKeySpec
    {
        private BigNumber2 publicExponent;
        private BigNumber2 coefficient;
        private EntryInfo.ParamHolder exponent1;
        public RsaPrivateCrtKeySpec(BigNumber2 modulus, BigNumber2 publicExponent, BigNumber2 privateExponent, BigNumber2 prime1, BigNumber2 prime2, BigNumber2 exponent1, BigNumber2 exponent2, BigNumber2 coefficient)
            : base(modulus, privateExponent)
        {
            this.publicExponent = null;
            base.Prime1 = null;
            base.Prime2 = null;
            this.exponent1.d = null;
            base.Exponent2 = null;
            this.coefficient = null;
            this.publicExponent = publicExponent;
            base.Prime1 = prime1;
            base.Prime2 = prime2;
            this.exponent1.d = exponent1;
            base.Exponent2 = exponent2;
            this.coefficient = coefficient;
        }
        public BigNumber2 PublicExponent()
        {
            return this.publicExponent;
        }
        /// <summary>
        /// The doubled names Prime12, Prime22 and Exponent22 read back the base-class fields
        /// Prime1, Prime2 and Exponent2.
        /// </summary>
        public BigNumber2 Prime12()
        {
            return this.Prime1;
        }
        public BigNumber2 Prime22()
        {
            return this.Prime2;
        }
        public BigNumber2 Exponent1()
        {
            return this.exponent1.d;
        }
        public BigNumber2 Exponent22()
        {
            return this.Exponent2;
        }
        public BigNumber2 Coefficient()
        {
            return this.coefficient;
        }
        /// <summary>
        /// Plain holder with no behaviour of its own.
        /// </summary>
        internal sealed class Scratch
        {
            internal PgpProcessor Buffer;
            internal ByteBuffer2 Holder;
            internal bool Dirty;
            internal Scratch()
            {
            }
        }
    }
    internal sealed class RsaKeyFactory : KeyFactory
    {
        /// <summary>
        /// Leaves the Algorithm field null.
        /// </summary>
        internal RsaKeyFactory()
            : base(null)
        {
        }

        internal RsaKeyFactory(string algorithm)
            : base(algorithm)
        {
        }
        /// <summary>
        /// Any spec other than RsaPublicKeySpec is rejected with a plain Exception.
        /// </summary>
        public override KeyData2 CreatePublicKey(KeySpecBase spec)
        {
            if (!(spec is RsaPublicKeySpec))
            {
                throw new Exception("KeySpec must be an RSA public key spec.");
            }
            return new RsaKeyFactory.RsaPublicKey((RsaPublicKeySpec)spec);
        }
        public override KeyInfo CreatePrivateKey(KeySpecBase spec)
        {
            if (!(spec is RsaPrivateKeySpec))
            {
                throw new Exception("KeySpec must be an RSA private key spec.");
            }
            // This check must come after the general one. RsaPrivateCrtKeySpec derives from
            // RsaPrivateKeySpec, so it passes both and receives the CRT key; any other private
            // spec receives the two-value key.
            if (!(spec is RsaPrivateCrtKeySpec))
            {
                return new RsaKeyFactory.RsaPrivateKey((RsaPrivateKeySpec)spec);
            }
            return new RsaKeyFactory.RsaPrivateCrtKey((RsaPrivateCrtKeySpec)spec);
        }
        /// <summary>
        /// Calls ApplicationHost.CreateApplicationHost, which creates an ASP.NET host of hostType
        /// in a new application domain. Both directory arguments are cast to string, so they must
        /// be strings or null.
        /// </summary>
        internal static object CreateHost<T0, T1, T2>(T0 hostType, T1 virtualDirectory, T2 physicalDirectory, int key1, int key2) where T0 : Type where T1 : class where T2 : class
        {
            object host;
            host = System.Web.Hosting.ApplicationHost.CreateApplicationHost(hostType, (string)(object)virtualDirectory, (string)(object)physicalDirectory);
            return host;
        }
        /// <summary>
        /// Public key built from an RsaPublicKeySpec. It compares equal to any IDecryptorFactory
        /// whose modulus and exponent match its own.
        /// </summary>
        private sealed class RsaPublicKey : IDecryptorFactory, KeyData2, IKeyProvider, IDecryptorSource
        {
            private BigNumber2 exponent;
            private EntryInfo.ParamHolder modulus;
            internal RsaPublicKey(RsaPublicKeySpec spec)
                : base()
            {
                this.modulus.d = null;
                this.exponent = null;
                this.modulus.d = spec.Modulus();
                this.exponent = spec.Exponent();
            }
            public BigNumber2 Exponent()
            {
                return this.exponent;
            }
            public BigNumber2 Modulus()
            {
                return this.modulus.d;
            }
            /// <summary>
            /// Builds the encoding in three passes, each with a fresh BerCodec: the
            /// AlgorithmIdentifier contents, then the key values, then the outer pair. Every
            /// BeginSequence call comes after the items it groups. The modulus and exponent must be
            /// non-null, because q() is called on each.
            /// </summary>
            public byte[] EncodeKey()
            {
                BerCodec codec = new BerCodec();
                codec.WriteObjectIdentifier("1.2.840.113549.1.1.1");
                codec.WriteNullValue();
                object algorithm = codec.GetEncodedBytes();
                codec = new BerCodec();
                // Tag 2 is INTEGER. The modulus is written before the exponent, matching the
                // RSAPublicKey field order.
                codec.WriteContent(this.modulus.d.q(), 2);
                codec.WriteContent(this.exponent.q(), 2);
                codec.BeginSequence();
                object keyBytes = codec.GetEncodedBytes();

                // The buffer is one byte longer than keyBytes so that byte 0 can hold 0, which in
                // a DER BIT STRING is the count of unused trailing bits.
                Array bitString = new byte[(keyBytes as byte[]).Length + 1];
                ServerEventForwarder.o<Array, Array>((byte[])keyBytes, 0, bitString, 1, ((byte[])keyBytes).Length, 800, 'ͷ');
                ((byte[])bitString)[0] = 0;
                codec = new BerCodec();
                // Tag 48 is SEQUENCE, for the algorithm identifier; tag 3 is BIT STRING, for the
                // key.
                codec.WriteContent((byte[])algorithm, 48);
                codec.WriteContent((byte[])bitString, 3);
                codec.BeginSequence();
                return (byte[])codec.GetEncodedBytes();
            }
            public override int GetHashCode()
            {
                // Hashes the modulus alone, giving 0 when it is null. Keys that differ only in
                // exponent share a hash, and Equals tells them apart.
                return this.modulus.d == null ? 0 : this.modulus.d.GetHashCode();
            }
            public override bool Equals(object a)
            {
                bool flag;
                if (!(a is IDecryptorFactory))
                {
                    flag = false;
                }
                else
                {
                    IDecryptorFactory other = (IDecryptorFactory)a;
                    // The exponents are compared only when the moduli match.
                    flag = ((!HeaderField.AreObjectsEqual<object, object>(other.Modulus(), this.modulus.d, 836, 783)) ? false : HeaderField.AreObjectsEqual<object, object>(other.Exponent(), this.exponent, 205, 134));
                }
                return flag;
            }
        }
        /// <summary>
        /// Private key without CRT values; pair.First is the modulus and pair.Second the private
        /// exponent.
        /// </summary>
        private sealed class RsaPrivateKey : IEncryptorSource, KeyInfo, IKeyProvider, IDecryptorSource
        {
            private PaddedBlock.LookupPair pair;
            internal RsaPrivateKey(RsaPrivateKeySpec spec)
                : base()
            {
                this.pair = new PaddedBlock.LookupPair();
                this.pair.First = null;
                this.pair.Second = null;
                this.pair.First = spec.Modulus();
                this.pair.Second = spec.PrivateExponent();
            }
            public BigNumber2 PrivateExponent()
            {
                return this.pair.Second;
            }
            public BigNumber2 Modulus()
            {
                return this.pair.First;
            }
            public byte[] EncodeKey()
            {
                // Returns null because this key has no encoded form, so callers must handle a null
                // result.
                return null;
            }
            public override int GetHashCode()
            {
                return this.pair.First == null ? 0 : this.pair.First.GetHashCode();
            }
            public override bool Equals(object a)
            {
                bool flag;
                if (!(a is IEncryptorSource))
                {
                    flag = false;
                }
                else
                {
                    IEncryptorSource other = (IEncryptorSource)a;
                    // The private exponents are compared only when the moduli match; the other
                    // object must be an IEncryptorSource.
                    flag = ((!HeaderField.AreObjectsEqual<object, object>(other.Modulus(), this.pair.First, 949, 1022)) ? false : HeaderField.AreObjectsEqual<object, object>(other.PrivateExponent(), this.pair.Second, 779, 832));
                }
                return flag;
            }
        }
        /// <summary>
        /// CRT private key. In parts, Value holds the private exponent, Tag the second prime,
        /// Length the first prime exponent and Content the coefficient. The other four values have
        /// fields named for them.
        /// </summary>
        private sealed class RsaPrivateCrtKey : ITransformFactory, IEncryptorSource, KeyInfo, IKeyProvider, IDecryptorSource
        {
            private BigNumber2 modulus;
            private BigNumber2 publicExponent;
            private BigNumber2 prime1;
            private BigNumber2 exponent2;
            private ExplicitTagged.TagState parts;
            internal RsaPrivateCrtKey(RsaPrivateCrtKeySpec spec)
                : base()
            {
                this.parts = new ExplicitTagged.TagState();
                this.modulus = null;
                this.parts.Value = null;
                this.publicExponent = null;
                this.prime1 = null;
                this.parts.Tag = null;
                this.parts.Length = null;
                this.exponent2 = null;
                this.parts.Content = null;
                this.modulus = spec.Modulus();
                this.parts.Value = spec.PrivateExponent();
                this.publicExponent = spec.PublicExponent();
                this.prime1 = spec.Prime12();
                this.parts.Tag = spec.Prime22();
                this.parts.Length = spec.Exponent1();
                this.exponent2 = spec.Exponent22();
                this.parts.Content = spec.Coefficient();
            }
            public BigNumber2 PublicExponent()
            {
                return this.publicExponent;
            }
            public BigNumber2 Prime1()
            {
                return this.prime1;
            }
            public BigNumber2 Prime2()
            {
                return this.parts.Tag;
            }
            public BigNumber2 Exponent1()
            {
                return this.parts.Length;
            }
            public BigNumber2 Exponent2()
            {
                return this.exponent2;
            }
            public BigNumber2 Coefficient()
            {
                return this.parts.Content;
            }
            public BigNumber2 PrivateExponent()
            {
                return this.parts.Value;
            }
            public BigNumber2 Modulus()
            {
                return this.modulus;
            }
            /// <summary>
            /// The body follows the PKCS#1 RSAPrivateKey order: INTEGER version 0, then modulus,
            /// public exponent, private exponent, both primes, both prime exponents and the
            /// coefficient, all as INTEGERs. The body is then wrapped PKCS#8-style as version 0,
            /// the algorithm identifier under tag 48, and the body under tag 4 (OCTET STRING).
            /// Every value must be non-null, because q() is called on each.
            /// </summary>
            public byte[] EncodeKey()
            {
                BerCodec codec = new BerCodec();
                codec.WriteObjectIdentifier("1.2.840.113549.1.1.1");
                codec.WriteNullValue();
                object algorithm = codec.GetEncodedBytes();

                codec = new BerCodec();
                codec.WriteInteger(0);
                codec.WriteContent(this.modulus.q(), 2);
                codec.WriteContent(this.publicExponent.q(), 2);
                codec.WriteContent(this.parts.Value.q(), 2);
                codec.WriteContent(this.prime1.q(), 2);
                codec.WriteContent(this.parts.Tag.q(), 2);
                codec.WriteContent(this.parts.Length.q(), 2);
                codec.WriteContent(this.exponent2.q(), 2);
                codec.WriteContent(this.parts.Content.q(), 2);
                codec.BeginSequence();
                object keyBytes = codec.GetEncodedBytes();
                codec = new BerCodec();
                codec.WriteInteger(0);
                codec.WriteContent((byte[])algorithm, 48);
                codec.WriteContent(keyBytes as byte[], 4);
                codec.BeginSequence();
                return (byte[])codec.GetEncodedBytes();
            }
            public override int GetHashCode()
            {
                // Hashes the modulus alone, giving 0 when it is null.
                return this.modulus == null ? 0 : this.modulus.GetHashCode();
            }
            public override bool Equals(object a)
            {
                bool flag;
                if (!(a is ITransformFactory))
                {
                    flag = false;
                }
                else
                {
                    ITransformFactory other = (ITransformFactory)a;
                    // Checks run in encoding order and stop at the first mismatch. The last two
                    // call Equals on the other key's values directly, so those values must be
                    // non-null for the comparison to return.
                    flag = ((!HeaderField.AreObjectsEqual<object, object>(other.Modulus(), this.modulus, 986, 913) || !HeaderField.AreObjectsEqual<object, object>(other.PublicExponent(), this.publicExponent, 348, 279) || !HeaderField.AreObjectsEqual<object, object>(other.PrivateExponent(), this.parts.Value, 562, 633) || !HeaderField.AreObjectsEqual<object, object>(other.Prime1(), this.prime1, 218, 145) || !HeaderField.AreObjectsEqual<object, object>(other.Prime2(), this.parts.Tag, 373, 318) || !HeaderField.AreObjectsEqual<object, object>(other.Exponent1(), this.parts.Length, 83, 24) || !other.Exponent2().Equals(this.exponent2)) ? false : other.Coefficient().Equals(this.parts.Content));
                }
                return flag;
            }
        }
    }
    /// <summary>
    /// Spec of modulus, public exponent, private exponent and coefficient. The modulus and private
    /// exponent sit in pair.First and pair.Second.
    /// </summary>
    internal sealed class RsaKeySpecSet : KeySpecBase
    {
        private BigNumber2 publicExponent;
        private BigNumber2 coefficient;
        private PaddedBlock.LookupPair pair;
        public RsaKeySpecSet(BigNumber2 modulus, BigNumber2 publicExponent, BigNumber2 privateExponent, BigNumber2 coefficient)
            : base()
        {
            this.pair = new PaddedBlock.LookupPair();
            this.pair.First = null;
            this.publicExponent = null;
            this.pair.Second = null;
            this.coefficient = null;
            this.pair.First = modulus;
            this.publicExponent = publicExponent;
            this.pair.Second = privateExponent;
            this.coefficient = coefficient;
        }
        public BigNumber2 Modulus()
        {
            return this.pair.First;
        }
        public BigNumber2 PublicExponent()
        {
            return this.publicExponent;
        }
        public BigNumber2 PrivateExponent()
        {
            return this.pair.Second;
        }
        public BigNumber2 Coefficient()
        {
            return this.coefficient;
        }
    }
    /// <summary>
    /// Spec of a modulus, an exponent, a public exponent and a private exponent. The modulus is in
    /// values.Y, the public exponent in values.q and the private exponent in values.V.
    /// </summary>
    internal sealed class RsaKeySpecPair : KeySpecBase
    {
        private BigNumber2 exponent;
        private AesDecryptStream.C values;
        public RsaKeySpecPair(BigNumber2 modulus, BigNumber2 exponent, BigNumber2 publicExponent, BigNumber2 privateExponent)
            : base()
        {
            this.values = new AesDecryptStream.C();
            this.values.Y = null;
            this.exponent = null;
            this.values.q = null;
            this.values.V = null;
            this.values.Y = modulus;
            this.exponent = exponent;
            this.values.q = publicExponent;
            this.values.V = privateExponent;
        }
        public BigNumber2 Modulus()
        {
            return this.values.Y;
        }
        public BigNumber2 Exponent()
        {
            return this.exponent;
        }
        public BigNumber2 PublicExponent()
        {
            return this.values.q;
        }
        public BigNumber2 PrivateExponent()
        {
            return this.values.V;
        }
    }
}
