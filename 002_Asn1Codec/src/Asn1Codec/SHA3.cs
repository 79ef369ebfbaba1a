using System;
using System.Security.Cryptography;
using System.Xml;

namespace Asn1Codec
{
    /*! @class KeccakBase
     *  @brief This class provides an implementation of the Keccak
     *  (Secure Hash Algorithm 3) or SHA3 hash. It is the base class of the
     *  fixed-length SHA3 classes, which select the digest size and the rate.
     */
    internal class KeccakBase : HashAlgorithm
    {
        // applies padding 0x01 at the termination to implement the Keccak algorithm rather than SHA3
        protected const int VersionOne = 1;
        // applies padding 0x06 at the termination to implement the SHA3 standard
        protected const int VersionTwo = 2;

        // number of bits in one lane of the state
        public const int LaneBitWidth = 64;

        /// <summary>The padding byte used for the Keccak variant.</summary>
        protected static byte PadVersionOne = 0x01;
        protected static byte PadVersionTwo = 0x02;
        protected static byte PadFour = 0x04;
        protected static byte PadFive = 0x05;
        /// <summary>SHA3 padding byte.</summary>
        protected static byte PadSix = 0x06;
        protected static byte PadSeven = 0x07;

        /// <summary>The round constants of the Keccak-f permutation.</summary>
        public static ulong[] RoundConstants = { 0x0000000000000001UL, 0x0000000000008082UL, 0x800000000000808AUL,
            0x8000000080008000UL, 0x000000000000808BUL, 0x0000000080000001UL, 0x8000000080008081UL,
            0x8000000000008009UL, 0x000000000000008AUL, 0x0000000000000088UL, 0x0000000080008009UL,
            0x000000008000000AUL, 0x000000008000808BUL, 0x800000000000008BUL, 0x8000000000008089UL,
            0x8000000000008003UL, 0x8000000000008002UL, 0x8000000000000080UL, 0x000000000000800AUL,
            0x800000008000000AUL, 0x8000000080008081UL, 0x8000000000008080UL, 0x0000000080000001UL,
            0x8000000080008008UL };
        /// <summary>The rotation offsets of the Keccak-f permutation.</summary>
        public static ulong[][] RotationOffsets = new ulong[][] {
            new ulong[] { 0,36, 3,41,18},
            new ulong[] { 1,44,10,45, 2},
            new ulong[] { 62,6,43,15,61},
            new ulong[] {28,55,25,21,56}, new ulong[] {27,20,39,8,14} };

        /// <summary>The rate in bytes, the size of one block absorbed into the state.</summary>
        protected int BlockSize;
        /// <summary>This specifies the SHA3 variation to run.</summary>
        protected int Version = VersionOne;
        ///<summary>This is the internal state of the hasher.</summary>
        protected ulong[][] State = null;
        /// <summary>This rotating block of data stores up partial blocks until the block is filled or the hash is finalized.</summary>
        protected byte[] Buffer = null;
        /// <summary>This tracks the position within the block buffer.</summary>
        protected int BufferLength = 0;

        /*! @fn KeccakBase()
         *  @brief The standard object constructor, for a 512-bit digest.
         */
        public KeccakBase() : base()
        {
            // Rate is 1600 minus twice the digest bits, in bytes: a 512-bit digest gives (1600 -
            // 1024) / 8 = 72 bytes per block.
            HashSizeValue = 512;
            BlockSize = (1600 - 2 * HashSizeValue) / 8;
            Version = KeccakBase.VersionOne;
            try
            {
                HashDigestField.InitializeHash<HashAlgorithm>(this, 853, '\u0308');
            }
            catch (Exception) { }
        }

        /*! @fn void SetVersion(int value)
         *  @brief Set the type of padding applied at the termination.
         *  @param value VersionOne for Keccak or VersionTwo for SHA3.
         */
        public void SetVersion(int c)
        {
            // Only the two padding versions are accepted; any other value throws and leaves
            // Version unchanged.
            bool d = (c == KeccakBase.VersionOne) || (c == KeccakBase.VersionTwo);
            if (!d)
                throw new OpmlException("Invalid version.");
            Version = c;
        }

        /*! @fn void CopyStateTo(KeccakBase dest)
         *  @brief This maintains the current working state in dest.
         *  @param dest - The destination for a copy of the current calculations.
         *  An object of the proper size must already be allocated.
         */
        protected void CopyStateTo(KeccakBase c)
        {
            int d, e;
            for (d = 0; d < 5; d++)
                for (e = 0; e < 5; e++)
                    c.State[d][e] = State[d][e];
            // The destination buffer must be at least as long as this one, since the whole buffer
            // is copied, not just BufferLength bytes.
            ArrayCopier.s<System.Array, System.Array>(Buffer, 0, c.Buffer, 0, Buffer.Length, '\u00BE', 178);
            c.BufferLength = BufferLength;
            // Rate and digest size are copied too, so the copy keeps hashing with this object's
            // parameters even if its own constructor chose others.
            c.BlockSize = this.BlockSize;
            c.HashSizeValue = HashSizeValue;
            c.Version = Version;
        }

        /*! @fn Object Clone()
         *  @brief Return an Object containing a copy of the current state.
         */
        public virtual object Clone()
        {
            // Built as a plain KeccakBase, so a derived type's Clone has to override this to keep
            // its own type.
            HashAlgorithm c = new KeccakBase();
            CopyStateTo(c as KeccakBase);
            return (c as KeccakBase);
        }

        /*! @fn byte [] HashFinal()
         *  @brief This specific override is required for \ref HashAlgorithm.  This returns the finalized
         *  hash result from the state and any pending input data.
         */
        protected override byte[] HashFinal()
        {

            // Padding always yields at least one whole block, even with no pending input, so the
            // final absorb always runs.
            byte[] c = Pad(Buffer, BufferLength);
            Absorb(c as byte[], BlockSize);
            HashValue = new byte[HashSizeValue / 8];
            int d = 0;

            for (int e = 0; e < 5; e++)
            {
                for (int f = 0; f < 5; f++)
                {
                    // Only lanes inside the rate are squeezed; the capacity lanes never reach the
                    // output.
                    if ((f + 5 * e) < ((BlockSize) / 8))
                    {
                        ulong j = State[f][e];
                        // Lanes are written little-endian and output stops mid-lane once the
                        // digest is full: 224 bits end after 3.5 lanes.
                        for (int n = 0; (n < 8) && (d < (HashSizeValue / 8)); n++)
                        {
                            HashValue[d++] = (byte)j;
                            j >>= 8;
                        }
                    }
                }
            }

            return HashValue;
        }

        /*! @fn void HashCore(byte [] data, int off, int len)
         *  @brief This specific override is required for \ref HashAlgorithm.  It is called repeatedly by the class to
         *  process each block of data, eventually completing the hash.
         *  @param data - An array of elements containing the data to appy to the hash calculation.
         *  @param off - The offset into the array where valid data begins.
         *  @param len - The length of valid data in the array.
         */
        protected override void HashCore(byte[] c, int d, int e)
        {
            if (c == null)
                throw new ArgumentNullException("data");
            // Taken when the input fills the pending partial block; otherwise the bytes are only
            // buffered.
            if (e >= (BlockSize - BufferLength))
            {
                int f = 0;
                if (BufferLength > 0)
                {
                    f = BlockSize - BufferLength; // we can accommodate f bytes more in the left over buffer partial
                    ArrayCopier.s<System.Array, System.Array>(c, d, Buffer, BufferLength, f, '\u014F', 323);
                    Absorb(Buffer, BlockSize);
                }

                // Whole blocks are copied from the caller's array once and absorbed together; the
                // remainder below one block is kept.
                if ((e - f) >= BlockSize)
                {
                    // Length rounded down to a multiple of the rate: 300 bytes at a 136-byte rate
                    // absorbs 272.
                    System.Array j = new byte[e - f - (e - f) % BlockSize];
                    ArrayCopier.s<System.Array, System.Array>(c, d + f, (object)j as byte[], 0, (j as byte[]).Length, '\u00A2', 174);
                    Absorb(j as byte[], (j as byte[]).Length);
                }

                // The tail that did not fill a block moves to the start of the buffer for the next
                // call.
                BufferLength = (e - f) % BlockSize;
                if (BufferLength > 0)
                {
                    // The tail is taken from the end of the input range, just after the last whole
                    // block absorbed.
                    Array.Copy(c, d + e - BufferLength, Buffer, 0, BufferLength);
                }
            }
            else
            {
                ArrayCopier.s<System.Array, System.Array>(c, d, Buffer, BufferLength, e, '\u00CC', 192);
                BufferLength += e;
            }
        }

        /*! @fn void Initialize()
         *  @brief This specific override is required for \ref HashAlgorithm.  It is called to
         *  initialize variables at the start of the hashing calculation.
         */
        public override void Initialize()
        {
            // Resets the state to all zero lanes, so one object can hash several messages after
            // calling Initialize.
            BufferLength = 0;
            State = new ulong[5][];
            for (int c = 0; c < State.Length; ++c)
                State[c] = new ulong[5];
            // 144 bytes is the largest rate used here (the 224-bit digest), so every subclass's
            // partial block fits.
            Buffer = new byte[144];
        }

        /*! @fn byte [] Pad( byte [] m, int M_lenb )
         *  @brief This method handles the pad10*1 padding, using the padding byte
         *  of the selected version.
         *  @param m - A block of data to be padded, if required.
         *  @param M_lenb - The length of the block of data to be padded.
         *  @return Returns a new array of bytes which has the proper terminating bits filled.
         */
        private byte[] Pad(byte[] c, int d)
        {
            // Rounds up to the next whole block; an exact multiple still gains a full extra block:
            // 72 bytes at rate 72 pads to 144.
            int e = d + BlockSize - (d % BlockSize);
            System.Array f = new byte[e];
            ArrayCopier.s<System.Array, System.Array>(c, 0, (byte[])f, 0, d, '\u015D', 337);

            // With one byte of room left, the start and end padding bits share that byte, hence
            // 0x81 for Keccak and 0x86 for SHA3.
            if ((d % BlockSize) > (BlockSize - 2))
            {
                ((byte[])f)[d] = (byte)((Version == KeccakBase.VersionTwo ? PadSix : PadVersionOne) | 0x80);
            }
            else if (Version == KeccakBase.VersionTwo)
            {
                ((byte[])f)[d] = PadSix;
                ((byte[])f)[e - 1] = (byte)0x80;
            }
            else
            {
                ((byte[])f)[d] = PadVersionOne;
                ((byte[])f)[e - 1] = (byte)0x80;
            }

            return (object)f as byte[];
        }

        /*! @fn void Absorb( byte [] data, int len )
         *  @brief This core method absorbs whole blocks of 'data' into the class state variable.
         *  @param data - An array of elements containing the data to appy to the hash calculation.
         *  @param len - The length of valid data in the array.
         */
        protected void Absorb(byte[] c, int d)
        {
            // Only whole blocks are absorbed; callers must buffer partial input first.
            if ((d % BlockSize) != 0)
                throw new OpmlException("The message size must be an integral multiple of the block size.");

            // Lanes per block: a 136-byte rate holds 17 lanes.
            int e = (BlockSize / 8);

            for (int f = 0; (f < (d / BlockSize)); f++)
            {
                for (int j = 0; (j < 5); j++)
                {
                    for (int n = 0; (n < 5); n++)
                    {
                        // Input lanes fill the state in x-major order within each row of y,
                        // matching the squeeze order in HashFinal.
                        if ((n + 5 * j) < ((BlockSize) / 8))
                            State[n][j] ^= LoadLane(c, (((n + f * e + 5 * j)) * 8));
                    }
                }

                Permute(State);
            }
        }

        /*! @fn static ulong LoadLane( byte [] data, int off )
         *  @brief Reads eight bytes at 'off' as a little-endian 64-bit lane.
         */
        private static ulong LoadLane(byte[] c, int d)
        {
            ulong e = 0;
            for (int f = 7; f >= 0; f--)
                e = (e << 8) | c[d + f];
            return e;
        }

        /*! @fn static void Permute( ulong [][] Input )
         *  @brief This function runs all rounds of the Keccak-f permutation on the state.
         */
        private static void Permute(ulong[][] c)
        {
            // One round per round constant, 24 in all.
            for (int d = 0; d < RoundConstants.Length; ++d)
            {
                Round(c, RoundConstants[d]);
            }
        }

        /*! @fn static void Round( ulong [][] A, ulong RC )
         * @brief This function performs one round of the Keccak-f permutation.
         */
        private static void Round(ulong[][] c, ulong d)
        {
            System.Array e = new ulong[5];
            System.Array f = new ulong[5];
            System.Array j = new ulong[5][];
            for (int n = 0; (n < 5); n++) ((ulong[][])(object)j)[n] = new ulong[5];
            int o, p;

            // Theta: column parities.
            for (o = 0; (o < 5); o++)
                ((ulong[])(object)e)[o] = c[o][0] ^ c[o][1] ^ c[o][2] ^ c[o][3] ^ c[o][4];

            // Each column mixes in the parity of its left neighbour and the rotated parity of its
            // right one.
            for (o = 0; (o < 5); o++)
                ((ulong[])f)[o] = ((ulong[])(object)e)[(o + 4) % 5]
                    ^ (((ulong[])(object)e)[(o + 1) % 5] << 1 | ((ulong[])(object)e)[(o + 1) % 5] >> (64 - 1));

            for (o = 0; (o < 5); o++)
                for (p = 0; (p < 5); p++)
                    c[o][p] ^= ((ulong[])f)[o];

            // Rho and pi together: rotate each lane by its offset and move it to position (y, 2x +
            // 3y mod 5).
            for (o = 0; (o < 5); o++)
                for (p = 0; (p < 5); p++)
                    ((ulong[][])(object)j)[p][Mod(2 * o + 3 * p, 5)] =
                        c[o][p] << (int)RotationOffsets[o][p] | c[o][p] >> (int)(64 - RotationOffsets[o][p]);

            // Chi: the only non-linear step, combining each lane with the next two in its row.
            for (o = 0; (o < 5); o++)
                for (p = 0; (p < 5); p++)
                    c[o][p] = ((ulong[][])(object)j)[o][p]
                        ^ (((~((ulong[][])(object)j)[Mod(o + 1, 5)][p])) & ((ulong[][])(object)j)[Mod(o + 2, 5)][p]);

            // Iota: the round constant touches lane (0,0) only.
            c[0][0] ^= d;
        }

        /*! @fn static int Mod( int a, int n )
         *  @brief Returns the non-negative remainder of a divided by n.
         */
        private static int Mod(int c, int d)
        {
            int e, f;
            // A negative divisor is handled by negating both operands; the result stays in 0 to n
            // - 1.
            if (d < 0)
                f = Mod(-c, -d);
            else
            {
                e = c % d;
                if (e < 0)
                    e += d;
                f = e;
            }
            return f;
        }
    }


    /*! @class Keccak224Hash
     *  @brief The SHA3 hash with a 224-bit digest.
     */
    internal sealed partial class Keccak224Hash : KeccakBase
    {
        /*! @fn Keccak224Hash()
         *  @brief This is the standard SHA3-224 object constructor.
         */
        public Keccak224Hash()
        {
            HashSizeValue = 224;
            // SHA3-224 rate: (1600 - 448) / 8 = 144 bytes.
            BlockSize = (1600 - 2 * HashSizeValue) / 8;
            try
            {
                HashDigestField.InitializeHash<HashAlgorithm>(this, 183, '\u00EA');
            }
            catch (Exception) { }
        }

        /*! @fn Object Clone()
         *  @brief Return an Object containing a copy of the current state.
         */
        public override object Clone()
        {
            KeccakBase c = new Keccak224Hash();
            CopyStateTo((object)c as Keccak224Hash);
            return (Keccak224Hash)c;
        }

        internal static double Compute(double c, double d, short e, int j)
        {
            // Returns c unchanged unless e XOR j equals 113.
            if ((e ^ j) != 113)
                return c;
            return Math.Max(c, d);
        }

        internal static void LoadXmlText<T0, T1>(T1 c, T0 d, short e, short j)
            where T0 : class
            where T1 : XmlDocument
        {
            // The XML is loaded only when e XOR j equals 104; otherwise the document is left as
            // is.
            if ((e ^ j) == 104)
                c.LoadXml((string)(object)d);
        }
    }


    /*! @class Keccak256Hash
     *  @brief The SHA3 hash with a 256-bit digest.
     */
    internal sealed partial class Keccak256Hash : KeccakBase
    {
        /*! @fn Keccak256Hash()
         *  @brief This is the standard SHA3-256 object constructor.
         */
        public Keccak256Hash()
        {
            HashSizeValue = 256;
            // SHA3-256 rate: (1600 - 512) / 8 = 136 bytes.
            BlockSize = (1600 - 2 * HashSizeValue) / 8;
            try
            {
                HashDigestField.InitializeHash<HashAlgorithm>(this, 569, '\u0264');
            }
            catch (Exception) { }
        }

        /*! @fn Object Clone()
         *  @brief Return an Object containing a copy of the current state.
         */
        public override object Clone()
        {
            KeccakBase c = new Keccak256Hash();
            CopyStateTo((object)c as Keccak256Hash);
            return (c as Keccak256Hash);
        }
        internal sealed class CipherSession
        {
            internal OutputStream Key;
            internal System.Security.Cryptography.SymmetricAlgorithm Algorithm;
            internal long Offset;
            internal int Count;
            internal CipherSession() { }
        }
    }


    /*! @class Keccak384Hash
     *  @brief The SHA3 hash with a 384-bit digest.
     */
    internal sealed class Keccak384Hash : KeccakBase
    {
        /*! @fn Keccak384Hash()
         *  @brief This is the standard SHA3-384 object constructor.
         */
        public Keccak384Hash()
        {
            HashSizeValue = 384;
            // SHA3-384 rate: (1600 - 768) / 8 = 104 bytes.
            BlockSize = (1600 - 2 * HashSizeValue) / 8;
            try
            {
                HashDigestField.InitializeHash<HashAlgorithm>(this, 414, '\u01C3');
            }
            catch (Exception) { }
        }

        /*! @fn Object Clone()
         *  @brief Return an Object containing a copy of the current state.
         */
        public override object Clone()
        {
            KeccakBase c = new Keccak384Hash();
            CopyStateTo((Keccak384Hash)c);
            return(c as Keccak384Hash);
        }
    }


    /*! @class WideHash224
     *  @brief The SHA-512 hash truncated to a 224-bit digest.
     */
    internal sealed class WideHash224 : Sha512Hash
    {
        /*! @fn WideHash224()
         *  @brief This is the standard object constructor.
         */
        public WideHash224()
        {
            // Same compression as the base class; only the initial state and the output length
            // differ.
            HashSizeValue =  224;
            try
            {
                HashDigestField.InitializeHash<HashAlgorithm>(this, 491, '\u01B6');
            }
            catch (Exception) { }
        }

        /*! @fn Object Clone()
         *  @brief Return an Object containing a copy of the current state.
         */
        public override object Clone()
        {
            Sha512Hash c = new WideHash224();
            CopyStateTo(c as WideHash224);
            return (c as WideHash224);
        }

        /*! @fn void Initialize()
         *  @brief This is a required override for the \ref HashAlgorithm base class which
         *  initializes the class state to reflect an empty hash.
         */
        public override void Initialize()
        {	// declared in Security.Cryptography.HashAlgorithm, overridden here
            // Base initialization runs first so the initial values below overwrite its defaults
            // and not the reverse.
            base.Initialize();            // Call the base class method
            // initial hash value
            State[0] = 10105294471447203234UL;
            State[1] = 8350123849800275158UL;
            State[2] = 2160240930085379202UL;
            State[3] = 7466358040605728719UL;
            State[4] = 1111592415079452072UL;
            State[5] = 8638871050018654530UL;
            State[6] = 4583966954114332360UL;
            State[7] = 1230299281376055969UL;
        }

        internal sealed class ChunkState
        {
            internal int Limit;
            internal int Index;
            internal byte[] Block;
            internal byte[] Pending;
            internal ChunkState() { }
        }

    }


    /*! @class WideHash256
     *  @brief The SHA-512 hash truncated to a 256-bit digest.
     */
    internal sealed class WideHash256 : Sha512Hash
    {
        /*! @fn WideHash256()
        *  @brief This is the standard class constructor.
        */
        public WideHash256()
        {
            HashSizeValue = 256;
            try
            {
                HashDigestField.InitializeHash<HashAlgorithm>(this, 1013, '\u03A8');
            }
            catch (Exception) { }
        }

        /*! @fn Object Clone()
        *  @brief Return an Object containing a copy of the current state.
        */
        public override object Clone()
        {
            Sha512Hash c = new WideHash256();
            CopyStateTo(c as WideHash256);
            return (c as WideHash256);
        }

        /*! @fn void Initialize()
        *  @brief This is a required override for the \ref HashAlgorithm base class which
        *  initializes the class state to reflect an empty hash.
        */
        public override void Initialize()
        {   // declared in Security.Cryptography.HashAlgorithm,
            // overridden here
            base.Initialize();            // Call the base class method
            // SHA-512/256 initial hash value
            State[0] = 0x22312194FC2BF72CUL;
            State[1] = 0x9F555FA3C84C64C2UL;
            State[2] = 0x2393B86B6F53B151UL;
            State[3] = 0x963877195940EABDUL;
            State[4] = 0x96283EE2A88EFFE3UL;
            State[5] = 0xBE5E1E2553863992UL;
            State[6] = 0x2B0199FC2C85B8AAUL;
            State[7] = 0x0EB72DDC81C52CA2UL;
        }
    }
}
