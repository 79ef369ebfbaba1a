/*
 * Produces random bytes and bounded integers from one of five sources chosen by the algorithm
 * field: an IsaacByteRandom seeded from the seed buffer, a generator named "RNG", System.Random,
 * RNGCryptoServiceProvider, or an Rc4Generator keyed with the seed. InitializeGenerator builds the
 * source lazily on the first draw after state drops to 0. That happens on construction, Reset, a
 * new seed or a different algorithm. FillBuffer writes randBytesLength bytes into context.Writer,
 * which GenerateBytes converts with outputEncoding. GenerateValue draws one int and folds it into
 * the configured range.
 */
using System;
using System.Security.Cryptography;
using MelmeTro;

namespace Asn1Codec
{
    internal sealed class RandomGenerator2 : SessionBase
    {
        public const int Default = 0;
        public const int Rng = 1;
        public const int SystemRandom = 2;
        public const int CryptoRng = 3;
        public const int ArrayRng = 4;
        /// <summary>
        /// State 0 means the source must be rebuilt before its next use, and 1 means the current
        /// source is valid.
        /// </summary>
        private const int StateReset = 0;
        private const int StateReady = 1;
        private int algorithm;
        private int randBytesLength;
        private ByteBuffer4 outputBuffer;
        private int state;
        private kwo170n.IsaacByteRandom seedSource;
        private Rc4Generator arrayRandomizer;
        private RandomNumberGenerator rng;
        internal System.Random systemRandom;
        private RNGCryptoServiceProvider cryptoProvider;
        private IRandomSource randomSource;
        private int outputEncoding;
        /// <summary>
        /// Reader holds the seed, Writer the last generated bytes and Depth the last integer. Start
        /// and Limit are the range bounds.
        /// </summary>
        private SubjectPublicKeyCoder.DecodeContext context;

        public RandomGenerator2(object source, object parent)
            : base(parent)
        {
            this.context = new SubjectPublicKeyCoder.DecodeContext();
            object obj1 = new ByteBuffer3();
            this.context.Reader = obj1 as ByteBuffer3;
            object obj2 = new ByteBuffer4();
            this.context.Writer = (ByteBuffer4)obj2;
            this.outputBuffer = new ByteBuffer4();
            this.randomSource = (IRandomSource)null;
            if (source is IRandomSource)
                this.randomSource = (IRandomSource)source;
            this.ResetState();
            this.outputEncoding = 0;
        }

        public void SetAlgorithm(int value)
        {
            // Setting the same algorithm keeps the running generator, while a new value forces a
            // rebuild.
            if (this.algorithm != value)
            {
                this.Invalidate();
                this.algorithm = value;
            }
        }

        public int GetAlgorithm()
        {
            return this.algorithm;
        }

        public void SetMinValue(int value)
        {
            // Start is passed to ClampToRange as the exclusive upper bound, and
            // InitializeGenerator requires Limit to be less than Start.
            this.context.Start = value;
        }

        public int ThrowPendingErrors()
        {
            return this.context.Start;
        }

        public void SetMaxValue(int value)
        {
            // Limit becomes ClampToRange's inclusive lower bound.
            this.context.Limit = value;
        }

        public int GetMaxValue()
        {
            return this.context.Limit;
        }

        public void SetRandBytesLength(int value)
        {
            this.randBytesLength = value;
        }

        public int GetTimeout2()
        {
            return this.randBytesLength;
        }

        public void FeedSeed(byte[] seed)
        {
            // New seed bytes invalidate the generator, so the next draw rebuilds or reseeds it
            // from the seed buffer.
            this.Invalidate();
            this.context.Reader.F(seed);
        }

        public byte[] GetSeedBytes()
        {
            return this.context.Reader.r();
        }

        public int GetOutputValue()
        {
            return this.context.Depth;
        }

        public byte[] GenerateBytes()
        {
            this.outputBuffer.e();
            // Converts the bytes from the last FillBuffer into outputBuffer according to
            // outputEncoding. The encoding is 0 by default and set through the OutputEncoding
            // property.
            SignatureCryptoHelper.DecodeBuffer(this.context.Writer, this.outputEncoding, this.outputBuffer);
            return this.outputBuffer.i();
        }

        public void FillBuffer()
        {
            byte[] data;
            // A length of zero is allowed, and only negative values are rejected with code 105.
            if (this.randBytesLength < 0)
            {
                throw new OpmlException(105, "RandBytesLength must not be negative.");
            }

            // This is the lazy setup: the first call after an invalidation checks the range and
            // builds the source.
            if (this.state == 0)
            {
                this.InitializeGenerator();
                this.state = 1;
            }

            if (this.context.Writer.F() != this.randBytesLength)
                this.context.Writer.vT(this.randBytesLength);
            data = this.context.Writer.i();
            // Each source fills the array in place and the result is written back to Writer. An
            // algorithm value outside 0 to 4 throws code 101.
            switch (this.algorithm)
            {
                case Rng:
                    CryptoHelper.FillRandomFromGenerator(this.rng, data, 0, data.Length);
                    this.context.Writer.d(data, data.Length);
                    break;
                case Default:
                    this.seedSource.NextBytes(ref data);
                    this.context.Writer.d(data);
                    break;
                case SystemRandom:
                    LicenseWriter.FillRandomBytes<System.Random>(this.systemRandom, data, 892, 786);
                    this.context.Writer.d(data);
                    break;
                case CryptoRng:
                    MelmeTro.OdataOps.GetTables.FillRandomBytes<RandomNumberGenerator>(this.cryptoProvider, data, 21, 'k');
                    this.context.Writer.d(data);
                    break;
                case ArrayRng:
                    MelmeTro.OdataOps.GetTables.FillRandomBytes<RandomNumberGenerator>(this.arrayRandomizer, data, 79, '1');
                    this.context.Writer.d(data);
                    break;
                default:
                    throw new OpmlException(101, "Unsupported algorithm.");
            }
        }

        public void GenerateValue()
        {
            if (this.state == 0)
            {
                this.InitializeGenerator();
                this.state = 1;
            }

            // The byte-based sources read four bytes as an Int32, while Default and SystemRandom
            // return an int directly.
            byte[] data = new byte[4];
            switch (this.algorithm)
            {
                case Rng:
                {
                    CryptoHelper.FillRandomFromGenerator(this.rng, data, 0, data.Length);
                    this.context.Depth = SignatureCryptoHelper.ReadInt32(data, 0, data.Length);
                }

                break;
                case Default:
                {
                    this.context.Depth = this.seedSource.Next();
                }

                break;
                case SystemRandom:
                {
                    this.context.Depth = Tokenizer.NextRandomInt<System.Random>(this.systemRandom, 652, 720);
                }

                break;
                case CryptoRng:
                {
                    MelmeTro.OdataOps.GetTables.FillRandomBytes<RandomNumberGenerator>(this.cryptoProvider, data, 771, '\u037D');
                    this.context.Depth = SignatureCryptoHelper.ReadInt32(data, 0, data.Length);
                }

                break;
                case ArrayRng:
                {
                    MelmeTro.OdataOps.GetTables.FillRandomBytes<RandomNumberGenerator>(this.arrayRandomizer, data, 735, '\u02A1');
                    this.context.Depth = SignatureCryptoHelper.ReadInt32(data, 0, data.Length);
                }

                break;
                default:
                    {
                        throw new OpmlException(101, "Unsupported algorithm.");
                    }
            }

            // apply the min & max to the random number we just generated:
            this.context.Depth = this.ClampToRange(this.context.Depth, this.context.Limit, this.context.Start);
        }

        public void Reset()
        {
            this.ResetState();
        }

        protected internal override string ApplyConfigProperty(IConfigReader reader)
        {
            // RC4SArray has no setting branch, so when reader.i() is false the method returns an
            // empty string.
            if (reader.r("RC4SArray"))
            {
                if (reader.i())
                {
                    ByteBuffer3 sArray = new ByteBuffer3();
                    this.FillSArray(sArray);
                    return (string)MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", sArray.o(), 29, '$');
                }
            }
            else if (reader.r("OutputEncoding"))
            {
                if (reader.i())
                {
                    return ColumnVisitor.ConcatToString<object, object>("", (object)this.outputEncoding, 542, 594);
                }
                else
                {
                    // The new encoding applies at the next GenerateBytes, including to bytes
                    // already in Writer.
                    this.outputEncoding = reader.c();
                }
            }
            else
            {
                return base.ApplyConfigProperty(reader);
            }

            return "";
        }

        protected internal void ResetState()
        {
            this.Invalidate();
            // The defaults give ClampToRange the range Limit 0 to Start 100, so GenerateValue
            // yields 0 to 99, and each FillBuffer produces 16 bytes.
            this.context.Start = 100;
            this.context.Limit = 0;
            this.context.Reader.l();
            this.randBytesLength = 16;
            this.context.Depth = 0;
            this.context.Writer.e();
        }

        private void EnsureSeed()
        {
            // When Reader.Q() is not positive, AppendInt puts 256 into the seed buffer, so the
            // seeded sources start from that value.
            if (this.context.Reader.Q() <= 0)
                SignatureCryptoHelper.AppendInt(this.context.Reader, 256);
        }

        private void InitializeGenerator()
        {
            // Failing here stops the source from being built, and state stays 0 because the
            // exception comes before it is set.
            if (this.context.Limit >= this.context.Start)
            {
                throw new OpmlException(105, "Min must be less than max.");
            }

            this.EnsureSeed();
            if (this.algorithm == Default)
            {
                if (this.seedSource == null)
                    this.seedSource = new kwo170n.IsaacByteRandom();
                this.seedSource.AddSeed(this.context.Reader.r());
            }
            else if (this.algorithm == SystemRandom)
            {
                // System.Random is seeded with Reader.F() when that is non-zero, and otherwise
                // with BufferHelper.a applied to the seed bytes.
                this.systemRandom = new System.Random(this.context.Reader.F() != 0 ? this.context.Reader.F() : BufferHelper.a(this.context.Reader.r(), 0, this.context.Reader.Q()));
            }
            else if (this.algorithm == CryptoRng)
            {
                // RNGCryptoServiceProvider takes no seed, so fed seed bytes do not affect this
                // source.
                this.cryptoProvider = new RNGCryptoServiceProvider();
            }
            else if (this.algorithm == ArrayRng)
            {
                this.arrayRandomizer = new Rc4Generator();
                this.arrayRandomizer.SetKey(this.context.Reader.r());
            }
            else if (this.algorithm == Rng)
            {
                this.rng = CryptoHelper.TryCreateRandomNumberGenerator("RNG");
            }
        }

        /// <summary>
        /// Maps a value into the range from min (inclusive) to max (exclusive).
        /// </summary>
        private int ClampToRange(int value, int min, int max)
        {
            if (min >= max)
            {
                throw new OpmlException(105, "Min must be less than max.");
            }

            // Example with min 0 and max 100: 42 is returned as is, 250 gives 250 % 100 + 0 = 50,
            // and -7 gives 7 % 100 + 0 = 7.
            if (value < max && value >= min)
                return value;

            return (value < 0 ? -value : value) % (max - min) + min;
        }

        private void Invalidate()
        {
            this.state = 0;
        }

        private void FillSArray(ByteBuffer3 target)
        {
            // Only ArrayRng exposes a state array; for the other algorithms target is left
            // untouched.
            if (this.algorithm == ArrayRng)
            {
                object values = null;
                RandomNumberGenerator generator = new Rc4Generator();
                // Before the source is built, a temporary Rc4Generator keyed with the current seed
                // supplies the state, so reading the property does not start the live generator.
                if (this.state == 0)
                {
                    ((Rc4Generator)generator).SetKey(this.context.Reader.r());
                    values = ((Rc4Generator)generator).GetState();
                }
                else
                {
                    values = this.arrayRandomizer.GetState();
                }

                // Each of the 256 state entries keeps only its low byte before the array is passed
                // to AppendBase64.
                if (values as int[] != null)
                {
                    Array bytes = new byte[256];
                    for (int index = 0; index < 256; index++)
                    {
                        ((byte[])bytes)[index] = (byte)(((int[])values)[index] & 0xFF);
                    }

                    SignatureCryptoHelper.AppendBase64((byte[])bytes, 0x100, target);
                }
            }
        }
    }
}
