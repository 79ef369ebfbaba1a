/*
 * Implements DSA over the values that Gp and Gn map to DSAParameters: P in state.t, Q in base.h, G
 * in generator, Y in e and X in I. Parameters are made lazily. Gp runs GenerateParameters when no
 * generator exists, while GetParameters can run the seed-based GenerateSeededParameters first. GW
 * signs a hash and Yl verifies one, and both throw until a generator is set. SignData, SignHash,
 * VerifyData and VerifyHash either hash with state.u or check the hash name, then call them.
 * SetSignatureFormat chooses whether signatures are r followed by s or a DER SEQUENCE.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace kwo170n
{
    internal sealed class EZa : EZY
    {
        /// <summary>
        /// These are the values SetSignatureFormat is meant to take. GW throws for any other value,
        /// while Yl ignores this setting and detects the format from the bytes.
        /// </summary>
        public const int FormatConcatenated = 0;
        public const int FormatDer = 1;
        /// <summary>
        /// This is the bit width of the private value drawn in GenerateSeededParameters. It is
        /// fixed there instead of following the key size as qBits does.
        /// </summary>
        private const int SeedBits = 160;

        /// <summary>
        /// Stays null until parameters are generated or imported. GW, Yl and Gp all use the null
        /// state to tell whether parameters exist.
        /// </summary>
        private Asn1Codec.BigNumber generator;
        /// <summary>
        /// Set only by GenerateSeededParameters, to the last 20-byte seed it tried; Reset clears
        /// it.
        /// </summary>
        private Asn1Codec.BigNumber seed;
        private int signatureFormat;
        /// <summary>
        /// Holds the hash engine in u and the P value in t.
        /// </summary>
        private Qn.abf state;

        public EZa() : this(false)
        {

        }

        /// <summary>
        /// base.y is cleared and then set from useFips186_3, and Gn later uses it to decide whether
        /// to check the imported key size. Legal sizes run from 512 to 4096 bits in steps of 64,
        /// and the default is 1024.
        /// </summary>
        public EZa(bool useFips186_3)
        {
            this.state = new Qn.abf();
            base.D = 0;
            this.state.u = new REH();
            this.state.t = null;
            base.h = null;
            this.generator = null;
            e = null;
            I = null;
            this.seed = null;
            base.y = false;
            this.signatureFormat = 0;
            base.y = useFips186_3;
            KeySizes[] legalSizes = new KeySizes[1];
            legalSizes[0] = new KeySizes(512, 4096, 64);
            LegalKeySizesValue = legalSizes;
            KeySizeValue = 1024;
        }

        /// <summary>
        /// Nothing is checked here, so an unknown value only fails later, when GW throws.
        /// </summary>
        public void SetSignatureFormat(int format)
        {
            this.signatureFormat = format;
        }

        public int GetSignatureFormat()
        {
            int num = this.signatureFormat;
            return num;
        }

        /// <summary>
        /// Each pass draws k and derives r and s from it. The pass is retried until both encode to
        /// exactly numSize bytes.
        /// </summary>
        public override byte[] GW(byte[] rgbHash)
        {
            if (rgbHash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (this.generator == null)
            {
                throw new CryptographicException("DSA parameters not set.");
            }
            if (I == null)
            {
                throw new CryptographicException("Cannot sign without a private key.");
            }
            // If yk returns 160 for base.h, numSize is 20, so a concatenated signature is 40
            // bytes.
            int numSize = base.h.yk() / 8;
            while (true)
            {
                Asn1Codec.BigNumber k;
                // The nonce is redrawn until it passes both bounds checks against Asn1Codec.BigNumber.gdh and
                // base.h. It is freshly drawn for every signature.
                do
                {
                    k = new Asn1Codec.BigNumber(1, (byte[])EZd.yR(numSize));
                }
                while (k.vh(Asn1Codec.BigNumber.gdh) <= 0 || k.vh(base.h) >= 0);

                // The hash bytes are read as a positive number at their full length, with no cut
                // to the width of base.h.
                Asn1Codec.BigNumber hashValue = new Asn1Codec.BigNumber(1, rgbHash);
                // r depends only on k and the public values. s also mixes in the hash and the
                // private value I.
                Asn1Codec.BigNumber r = this.generator.C(k, this.state.t).u(base.h);
                Asn1Codec.BigNumber kInverse = k.Q(base.h);
                Asn1Codec.BigNumber sum = hashValue.T(I.P(r));
                Asn1Codec.BigNumber s = kInverse.P(sum).u(base.h);
                byte[] numR = EZd.yI(r);
                byte[] numS = EZd.yI(s);
                // The components are not padded, so a short r or s makes the whole attempt start
                // over with a new nonce. This keeps the concatenated form at a fixed width that Yl
                // can split in half.
                if (numR.Length != numSize || numS.Length != numSize)
                {
                    continue;
                }

                byte[] numSignature;
                if (this.signatureFormat == FormatConcatenated)
                {
                    numSignature = new byte[numR.Length + numS.Length];
                    Buffer.BlockCopy(numR, 0, numSignature, 0, numR.Length);
                    Buffer.BlockCopy(numS, 0, numSignature, numR.Length, numS.Length);
                }
                else if (this.signatureFormat == FormatDer)
                {
                    // The six extra bytes are the SEQUENCE tag and length plus a tag and length
                    // for each INTEGER. For example, 20-byte r and s give 46 bytes with an outer
                    // length of 44. Single length bytes assume the content stays under 128 bytes.
                    // An r or s whose top bit is set gets a leading zero byte, so it stays positive.
                    numR = Asn1Codec.ManagedDsa.ToAsn1Integer(numR);
                    numS = Asn1Codec.ManagedDsa.ToAsn1Integer(numS);
                    numSignature = new byte[numR.Length + numS.Length + 6];
                    int index = 0;
                    numSignature[index++] = 48;
                    numSignature[index++] = (byte)((numR.Length + numS.Length + 4) & 0xFF);
                    numSignature[index++] = 2;
                    numSignature[index++] = (byte)(numR.Length & 0xFF);
                    Buffer.BlockCopy(numR, 0, numSignature, index, numR.Length);
                    index += numR.Length;
                    numSignature[index++] = 2;
                    numSignature[index++] = (byte)(numS.Length & 0xFF);
                    Buffer.BlockCopy(numS, 0, numSignature, index, numS.Length);
                }
                else
                {
                    throw new CryptographicException("Unknown signature format");
                }
                return numSignature;
            }
        }

        /// <summary>
        /// Picks the width of Q from the key size and uses EZd.y until it finds a P for that Q. It
        /// then derives the generator, then I, then e, in that order because each step uses the one
        /// before.
        /// </summary>
        private void GenerateParameters()
        {
            int qBits = 0;
            Random random = new CryptoRandom();
            if (!(KeySizeValue < 512 || KeySizeValue > 4096 || KeySizeValue % 64 != 0))
            {
                // The default 1024-bit key gives 160, 2048 gives 224, and 3072 or more gives 256.
                if (KeySizeValue < 2048)
                {
                    qBits = 160;
                }
                else if (KeySizeValue < 3072)
                {
                    qBits = 224;
                }
                else
                {
                    qBits = 256;
                }
            }
            Asn1Codec.BigNumber minQ = Two.i(qBits - 1);
            Asn1Codec.BigNumber maxQ = Two.i(qBits).L(Asn1Codec.BigNumber.gdi);
            Asn1Codec.BigNumber minP = Two.i(KeySizeValue - 1);
            Asn1Codec.BigNumber maxP = Two.i(KeySizeValue).L(Asn1Codec.BigNumber.gdi);
            do
            {
                // Q and P are drawn again together whenever EZd.y returns null for P, so each
                // retry uses a fresh Q.
                base.h = EZd.y(minQ, maxQ, Asn1Codec.BigNumber.gdh, Asn1Codec.BigNumber.gdi, random);
                this.state.t = EZd.y(minP, maxP, Asn1Codec.BigNumber.gdi, base.h, random);
            }
            while (this.state.t == null);

            // Candidates count up from 2 and stop at the first result that passes the check
            // against Asn1Codec.BigNumber.gdi. If none does before the bound, the last computed value is kept.
            Asn1Codec.BigNumber candidate = Two;
            // The exponent is the same for every candidate, so it is computed once before the
            // search.
            Asn1Codec.BigNumber exponent = this.state.t.L(Asn1Codec.BigNumber.gdi).D(base.h);
            while (candidate.vh(this.state.t.L(Asn1Codec.BigNumber.gdi)) < 0)
            {
                this.generator = candidate.C(exponent, this.state.t);
                if (this.generator.vh(Asn1Codec.BigNumber.gdi) > 0)
                {
                    break;
                }
                candidate = candidate.T(Asn1Codec.BigNumber.gdi);
            }

            do
            {
                I = new Asn1Codec.BigNumber(qBits, random);
            }
            while (I.vh(Asn1Codec.BigNumber.gdh) <= 0 || I.vh(base.h) >= 0);
            // e needs both the final generator and I, so it must come last.
            e = this.generator.C(I, this.state.t);
        }

        /// <summary>
        /// Derives Q and P from a random 20-byte seed by hashing with state.u. A new seed is drawn
        /// whenever Q fails vP(20), or when no P is found within 4096 counter values.
        /// </summary>
        private void GenerateSeededParameters()
        {
            Random random = new CryptoRandom();
            byte[] seedBytes = new byte[20];
            bool found = false;
            while (!found)
            {
                do
                {
                    random.NextBytes(seedBytes);
                    this.seed = new Asn1Codec.BigNumber(1, seedBytes);
                    // The second hash input is the seed combined with gdi through T and then
                    // reduced with u against SeedModulus.
                    byte[] nextSeed = EZd.yI(this.seed.T(Asn1Codec.BigNumber.gdi).u(SeedModulus));
                    byte[] firstHash = this.state.u.ComputeHash(seedBytes);
                    byte[] secondHash = this.state.u.ComputeHash(nextSeed);
                    byte[] qBytes = new byte[20];
                    for (int i = 0; i < qBytes.Length; i++)
                    {
                        qBytes[i] = (byte)(firstHash[i] ^ secondHash[i]);
                    }
                    // Sets the high bit of the first byte and the low bit of the last byte of
                    // every Q candidate before vP tests it.
                    qBytes[0] |= 128;
                    qBytes[19] |= 1;
                    base.h = new Asn1Codec.BigNumber(1, qBytes);
                }
                while (!base.h.vP(20));

                // offset starts at 2 and grows by blocks + 1 after each failed counter value. As a
                // result, each attempt hashes a seed offset range that does not overlap the ones
                // before it.
                int offset = 2;
                // For the default 1024 bits, blocks is 1023 / 160 = 6 and remainder is 63. Each
                // attempt therefore hashes seven blocks, and only the last goes through u with
                // Two.i(63).
                int blocks = (KeySizeValue - 1) / 160;
                int remainder = (KeySizeValue - 1) % 160;
                Asn1Codec.BigNumber w = null;
                // base.D serves as the counter, so after a success it holds the counter value that
                // produced P. If all 4096 values fail, found stays false and the outer loop draws
                // a new seed.
                for (base.D = 0; base.D < 4096; base.D++)
                {
                    for (int k = 0; k <= blocks; k++)
                    {
                        byte[] block = EZd.yI(this.seed.T(Asn1Codec.BigNumber.v((long)offset)).T(Asn1Codec.BigNumber.v((long)k)).u(SeedModulus));
                        Asn1Codec.BigNumber v = new Asn1Codec.BigNumber(1, this.state.u.ComputeHash(block));
                        // Block 0 starts w. Each later block is combined with Two.i(k * 160)
                        // through P before being added, and the last block is first cut with u to
                        // the remainder width.
                        if (k == 0)
                        {
                            w = v;
                        }
                        else if (k == blocks)
                        {
                            w = w.T(v.u(Two.i(remainder)).P(Two.i(k * 160)));
                        }
                        else
                        {
                            w = w.T(v.P(Two.i(k * 160)));
                        }
                    }
                    // The candidate P is kept only if it is at least Two.i(KeySizeValue - 1) and
                    // passes vP(10). Otherwise the next counter value is tried.
                    Asn1Codec.BigNumber x = w.T(Two.i(KeySizeValue - 1));
                    Asn1Codec.BigNumber c = x.u(Two.P(base.h));
                    this.state.t = x.L(c.L(Asn1Codec.BigNumber.gdi));
                    if (this.state.t.vh(Two.i(KeySizeValue - 1)) >= 0 && this.state.t.vP(10))
                    {
                        found = true;
                        break;
                    }
                    offset = offset + blocks + 1;
                }
            }

            Asn1Codec.BigNumber candidate = Two;
            Asn1Codec.BigNumber exponent = this.state.t.L(Asn1Codec.BigNumber.gdi).D(base.h);
            while (candidate.vh(this.state.t.L(Asn1Codec.BigNumber.gdi)) < 0)
            {
                this.generator = candidate.C(exponent, this.state.t);
                if (this.generator.vh(Asn1Codec.BigNumber.gdi) > 0)
                {
                    break;
                }
                candidate = candidate.T(Asn1Codec.BigNumber.gdi);
            }

            do
            {
                I = new Asn1Codec.BigNumber(SeedBits, random);
            }
            while (I.vh(Asn1Codec.BigNumber.gdh) <= 0 || I.vh(base.h) >= 0);
            e = this.generator.C(I, this.state.t);
        }

        /// <summary>
        /// Reading parameters creates them if none exist, using the unseeded path. To get the
        /// seeded form, call GetParameters with generateWithSeed before any other read.
        /// </summary>
        public override DSAParameters Gp(bool includePrivateParameters)
        {
            if (this.generator == null)
            {
                this.GenerateParameters();
            }
            DSAParameters parameters = new DSAParameters();
            parameters.P = EZd.yI(this.state.t);
            parameters.Q = EZd.yI(base.h);
            parameters.G = EZd.yI(this.generator);
            // Y stays null in the result while e has not been set.
            if (e != null)
            {
                parameters.Y = EZd.yI(e);
            }
            if (includePrivateParameters)
            {
                parameters.X = EZd.yI(I);
            }
            return parameters;
        }

        /// <summary>
        /// The seeded path runs only while no generator exists. Once parameters exist, the flag has
        /// no effect and the current values are returned.
        /// </summary>
        public DSAParameters GetParameters(bool includePrivateParameters, bool generateWithSeed)
        {
            if (this.generator == null && generateWithSeed)
            {
                this.GenerateSeededParameters();
            }
            DSAParameters w = this.Gp(includePrivateParameters);
            return w;
        }

        /// <summary>
        /// Throws before changing any field unless P and Q are present and pass the yP test, G is
        /// present, and at least one of Y or X is present.
        /// </summary>
        public override void Gn(DSAParameters parameters)
        {
            Asn1Codec.BigNumber num = null;
            Asn1Codec.BigNumber num2 = null;
            bool valid = false;
            if (parameters.P != null)
            {
                num = new Asn1Codec.BigNumber(1, parameters.P);
                if (num.yP() != 0 && parameters.Q != null)
                {
                    num2 = new Asn1Codec.BigNumber(1, parameters.Q);
                    if (num2.yP() != 0 && parameters.G != null)
                    {
                        valid = parameters.Y != null || parameters.X != null;
                    }
                }
            }
            if (!valid)
            {
                throw new CryptographicException("Specified DSA parameters are invalid.");
            }
            // The legal-size check runs only when base.y was set by the constructor. Otherwise any
            // width of P is accepted and becomes the key size.
            if (base.y && !EZd.yW(LegalKeySizesValue, num.yk()))
            {
                EZd.ym(LegalKeySizesValue);
            }
            KeySizeValue = num.yk();
            this.state.t = num;
            base.h = num2;
            this.generator = new Asn1Codec.BigNumber(1, parameters.G);
            // Y is replaced only when supplied, while a missing X clears the private key.
            if (parameters.Y != null)
            {
                e = new Asn1Codec.BigNumber(1, parameters.Y);
            }
            if (parameters.X != null)
            {
                I = new Asn1Codec.BigNumber(1, parameters.X);
            }
            else
            {
                I = null;
            }
        }

        /// <summary>
        /// Each SignData overload hashes its input with state.u and passes the result to GW.
        /// </summary>
        public byte[] SignData(Stream input)
        {
            return this.GW(this.state.u.ComputeHash(input));
        }

        public byte[] SignData(byte[] input)
        {
            return this.SignData(input, 0, input.Length);
        }

        public byte[] SignData(byte[] buffer, int offset, int count)
        {
            return this.GW(this.state.u.ComputeHash(buffer, offset, count));
        }

        /// <summary>
        /// Only the algorithm name or dotted identifier is checked; the hash length is not compared
        /// with it. A null name throws the same exception as an unknown one.
        /// </summary>
        public byte[] SignHash(byte[] rgbHash, string str)
        {
            if (rgbHash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (((str == null) || (!str.Equals("SHA1") && !str.Equals("1.3.14.3.2.26") && (!str.Equals("SHA256") && !str.Equals("2.16.840.1.101.3.4.2.1") && (!str.Equals("SHA384") && !str.Equals("2.16.840.1.101.3.4.2.2") && (!str.Equals("SHA512") && !str.Equals("2.16.840.1.101.3.4.2.3") && (!str.Equals("SHA224") && (!str.Equals("2.16.840.1.101.3.4.2.4") && !str.Equals("RIPEMD160")))))))))
            {
                throw new CryptographicException("DSA signatures require SHA1, SHA256, SHA384, SHA512, SHA224, or RIPEMD160.");
            }
            return this.GW(rgbHash);
        }

        /// <summary>
        /// Hashes the data with state.u; Yl then detects the signature format itself.
        /// </summary>
        public bool VerifyData(byte[] data, byte[] sig)
        {
            bool flag = this.Yl(this.state.u.ComputeHash(data), sig);
            return flag;
        }

        public bool VerifyHash(byte[] rgbHash, string str, byte[] rgbSignature)
        {
            if (rgbHash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (((str == null) || (!str.Equals("SHA1") && !str.Equals("1.3.14.3.2.26") && (!str.Equals("SHA256") && !str.Equals("2.16.840.1.101.3.4.2.1") && (!str.Equals("SHA384") && !str.Equals("2.16.840.1.101.3.4.2.2") && (!str.Equals("SHA512") && !str.Equals("2.16.840.1.101.3.4.2.3") && (!str.Equals("SHA224") && (!str.Equals("2.16.840.1.101.3.4.2.4") && !str.Equals("RIPEMD160")))))))))
            {
                throw new CryptographicException("DSA signatures require SHA1, SHA256, SHA384, SHA512, SHA224, or RIPEMD160.");
            }
            return this.Yl(rgbHash, rgbSignature);
        }

        /// <summary>
        /// Splits the signature into r and s and rejects either one if it is out of range. It then
        /// rebuilds a value from the hash, r, s, the generator and e, and accepts only if that
        /// value equals r.
        /// </summary>
        public override bool Yl(byte[] rgbHash, byte[] rgbSignature)
        {
            if (rgbHash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (rgbSignature == null)
            {
                throw new ArgumentNullException("rgbSignature");
            }
            if (this.generator == null)
            {
                throw new CryptographicException("DSA parameters not set.");
            }
            // A signature shorter than the hash is rejected at once. With a 20-byte hash, 20 bytes
            // is the shortest input that goes on.
            if (rgbSignature.Length < rgbHash.Length)
            {
                return false;
            }
            byte[] numR;
            byte[] numS;
            // DER is detected by its structure. Anything else is treated as r||s, with r taking
            // the first half.
            if (IsDerSignature(rgbSignature))
            {
                // Take a 46-byte signature with 20-byte r and s: it has 44 at index 1 and 20 at
                // index 3. r is copied from 4 to 23, then index skips r and the second tag to land
                // on 25. The length 20 is read there, and s is copied from 26 to 45. The check
                // passes because 44 equals 20 + 20 + 4.
                int totalLength = rgbSignature[1];
                int index = 3;
                numR = new byte[rgbSignature[index++]];
                Buffer.BlockCopy(rgbSignature, index, numR, 0, numR.Length);
                index += numR.Length + 1;
                int sLength = rgbSignature[index++];
                if (sLength <= 0)
                {
                    return false;
                }
                numS = new byte[sLength];
                Buffer.BlockCopy(rgbSignature, index, numS, 0, numS.Length);
                if (totalLength != numS.Length + numR.Length + 4)
                {
                    return false;
                }
            }
            else
            {
                // For an odd length, s gets the extra byte, so 41 bytes give a 20-byte r and a
                // 21-byte s.
                numR = new byte[rgbSignature.Length / 2];
                Buffer.BlockCopy(rgbSignature, 0, numR, 0, numR.Length);
                int sLength = rgbSignature.Length - numR.Length;
                if (sLength <= 0)
                {
                    return false;
                }
                numS = new byte[sLength];
                Buffer.BlockCopy(rgbSignature, numR.Length, numS, 0, sLength);
            }
            Asn1Codec.BigNumber r = new Asn1Codec.BigNumber(1, numR);
            Asn1Codec.BigNumber s = new Asn1Codec.BigNumber(1, numS);
            // r and s must each lie strictly inside the bounds set by Asn1Codec.BigNumber.gdh and base.h before
            // any further work is done.
            if (!(Asn1Codec.BigNumber.gdh.vh(r) < 0 && base.h.vh(r) > 0))
            {
                return false;
            }
            if (!(Asn1Codec.BigNumber.gdh.vh(s) < 0 && base.h.vh(s) > 0))
            {
                return false;
            }
            // This step and the ones after it use e through C, so they need a public value to have
            // been set.
            Asn1Codec.BigNumber hashValue = new Asn1Codec.BigNumber(1, rgbHash);
            Asn1Codec.BigNumber w = s.Q(base.h);
            Asn1Codec.BigNumber u1 = hashValue.P(w).u(base.h);
            Asn1Codec.BigNumber u2 = r.P(w).u(base.h);
            Asn1Codec.BigNumber first = this.generator.C(u1, this.state.t);
            Asn1Codec.BigNumber second = e.C(u2, this.state.t);
            Asn1Codec.BigNumber v = first.P(second).u(this.state.t).u(base.h);
            return v.Equals(r);
        }

        /// <summary>
        /// Clears the parameters and key values back to the constructor state, so the next Gp
        /// generates new ones. The signature format, base.y and the key size are kept.
        /// </summary>
        public void Reset()
        {
            base.D = 0;
            this.state.u = new REH();
            this.state.t = null;
            base.h = null;
            this.generator = null;
            e = null;
            I = null;
            this.seed = null;
        }

        public override string N
        {
            get
            {
                string name = null;
                return name;
            }
        }

        public override string J
        {
            get
            {
                string str = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
                return str;
            }
        }

        ~EZa()
        {
            this.Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Checks only the shape: at least 6 bytes, a 48 tag, an outer length that fits, a 2 tag, a
        /// second 2 tag after r, and an s that ends inside the array. Yl later compares the outer
        /// length with the two lengths it parses.
        /// </summary>
        private static bool IsDerSignature(byte[] signature)
        {
            if (signature == null || signature.Length < 6)
            {
                return false;
            }
            int index = 0;
            if (signature[index++] != 48)
            {
                return false;
            }
            if (index + (signature[index++] & 0xFF) > signature.Length)
            {
                return false;
            }
            if (signature[index++] != 2)
            {
                return false;
            }
            index += (signature[index] & 0xFF) + 1;
            if (index >= signature.Length)
            {
                return false;
            }
            if (signature[index++] != 2)
            {
                return false;
            }
            // index is at the length byte of s, so the last byte of s is at index + length, and
            // that position must be inside the array.
            return index + (signature[index] & 0xFF) < signature.Length;
        }

        /// <summary>
        /// Random subclass backed by RandomNumberGenerator, so every value drawn through it comes
        /// from that generator's bytes.
        /// </summary>
        private sealed class CryptoRandom : Random
        {
            private readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();

            protected override double Sample()
            {
                byte[] buffer = new byte[8];
                this.rng.GetBytes(buffer);
                // Keeps the top 53 bits of a random 64-bit value and divides them by 2^53. The
                // result is a double in [0, 1), and every possible value is exactly representable.
                return (BitConverter.ToUInt64(buffer, 0) >> 11) / (double)(1UL << 53);
            }

            public override int Next()
            {
                return (int)(this.Sample() * int.MaxValue);
            }

            public override int Next(int minValue, int maxValue)
            {
                // The width is computed as a long so that a range such as int.MinValue to
                // int.MaxValue does not overflow.
                return minValue + (int)(this.Sample() * ((long)maxValue - minValue));
            }

            public override void NextBytes(byte[] buffer)
            {
                this.rng.GetBytes(buffer);
            }
        }

        /// <summary>
        /// Static initializers run in textual order, so Two is set before SeedModulus uses it.
        /// Moving SeedModulus above Two would make it read a null Two.
        /// </summary>
        private static Asn1Codec.BigNumber Two = Asn1Codec.BigNumber.v(2L);
        private static Asn1Codec.BigNumber SeedModulus = Two.i(160);

    }
}
