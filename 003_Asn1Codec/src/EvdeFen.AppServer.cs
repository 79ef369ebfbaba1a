/*
 * Collects several crypto building blocks that share only this namespace. PrimeStepper sieves
 * windows of a big-number progression and yields entries that small-prime division did not strike
 * out. CbcCipher, TeaCipher, TripleDesCipher and CryptoHelpers set key, block and mode sizes for
 * 64-bit blocks and run block rounds. KeyDerivation stretches a secret and seed to a requested
 * byte count. PrimeStepper must build its small-prime table before it fills its first sieve, and
 * callers then pull candidates through Next until it returns null.
 */
namespace Asn1Codec
{
    using System;
    using System.Security.Cryptography;
    using nsoftware.Sys.Internal.Public;
    using MelmeTro;
    using System.IO;
    using System.Threading;
    using System.Timers;
    using System.Web;
    using System.Web.UI;
    using System.Windows.Forms;
    using System.Xml.Schema;

    internal sealed partial class PrimeStepper
    {
        /// <summary>
        /// Number of slots in the small-prime table; slot 0 holds 1, and FillSieve visits every
        /// slot.
        /// </summary>
        private const int PrimeCount = 3511;

        /// <summary>
        /// Largest odd number BuildSmallPrimes tests; the table is filled from 3 up to this bound.
        /// </summary>
        private const int MaxSmallPrime = 32719;

        /// <summary>
        /// Upper bound on the sieve window length, so one window never has more than 32768 entries.
        /// </summary>
        private const int MaxSieveSize = 32768;

        /// <summary>
        /// Base of the current window; entry n of the sieve stands for the value Next builds from
        /// current, step and n.
        /// </summary>
        private BigNumber2 current;

        private BigNumber2 limit;

        private BigNumber2 step;

        /// <summary>
        /// Index into sieve where Next resumes scanning; set to 0 whenever a new window is filled.
        /// </summary>
        private int position;

        /// <summary>
        /// An entry set to true was struck out by MarkMultiples; Next returns values only for
        /// unmarked indexes.
        /// </summary>
        private bool[] sieve;

        public PrimeStepper(BigNumber2 start, BigNumber2 limit, BigNumber2 step) 
        {
            // The table must exist before BuildSmallPrimes writes it, and BuildSmallPrimes must
            // run before FillSieve, which reads every table entry to mark the first window.
            this.alu = new IdeaTransform.PlaceholderDa();
            System.Array table = new int[PrimeCount];
            this.alu.l = (int[])table;
            this.current = start;
            this.limit = limit;
            this.step = step;
            this.position = 0;
            BuildSmallPrimes();
            FillSieve();
        }

        /// <summary>
        /// Fills the table by trial division of each odd number from 3 to MaxSmallPrime against
        /// primes already stored. num is the exclusive upper index of divisors tried, num2 is the
        /// next free slot, and num3 is the divisor index reached.
        /// </summary>
        private void BuildSmallPrimes()
        {
            int num = 1;
            int num2 = 0;
            int num3 = 0;
            // Slot 0 gets 1, and the divisor loop starts at index 1, so 1 is never used as a
            // divisor.
            this.alu.l[num2++] = 1;
            for (int i = 3; i <= MaxSmallPrime; i += 2)
            {
                for (num3 = 1; num3 < num; num3++)
                {
                    if (i % this.alu.l[num3] == 0)
                    {
                        break;
                    }
                }
                // num3 equals num only when no stored divisor broke the loop. Trace: 7 is tried
                // only against slot 1 (3), reaches num3 = 2 = num, and is stored in slot 3; 9
                // breaks at slot 1 and is skipped.
                if (num3 == num)
                {
                    this.alu.l[num2] = i;
                    // Caps the divisors tried at slots 1 through 53; slot 53 holds 251, and 251
                    // squared is 63001, above MaxSmallPrime.
                    num = ((54 < num2) ? 54 : num2);
                    num2++;
                }
            }
        }

        /// <summary>
        /// Returns the next unmarked value of the progression, moving to a new window when the
        /// current one is used up, or null once the rebuilt base passes limit. Each call consumes
        /// one index, so calls walk the progression in increasing index order.
        /// </summary>
        public BigNumber2 Next()
        {
            int num = this.position;
            // Skips marked entries and stops at the first unmarked index or at sieve.Length.
            while (num < this.sieve.Length && this.sieve[num])
            {
                num++;
            }
            this.position = num;
            // The window is exhausted; current is rebuilt from step and the window length before
            // the limit check.
            if (this.position == this.sieve.Length)
            {
                this.current = this.current.P(this.step.r(BigNumber2.i((long)this.sieve.Length)));
                // A positive qF result ends the walk with null. Otherwise the fresh window is
                // sieved and the search restarts through a recursive call, which recurses again if
                // the new window has no unmarked entry.
                if (this.current.qF(this.limit) > 0)
                {
                    return null;
                }
                this.position = 0;
                FillSieve();
                return Next();
            }
            else
            {
                // position moves past the returned index so the next call does not yield it again,
                // while the value is built from the index before the increment. Example: unmarked
                // index 5 sets position to 6 and returns the value for 5.
                this.position++;
                return this.current.P(this.step.r(BigNumber2.i((long)(this.position - 1))));
            }
        }

        /// <summary>
        /// Allocates a new sieve for the window starting at current and marks, for every table
        /// entry, the indexes MarkMultiples computes. A step that HeaderField.AreObjectsEqual
        /// matches with 0 raises CryptographicException before any allocation.
        /// </summary>
        private void FillSieve()
        {
            if (HeaderField.AreObjectsEqual<object, object>(this.step, (object)0, 85, 30))
            {
                throw new System.Security.Cryptography.CryptographicException("m_Step should not be ZERO.");
            }
            // Window length comes from limit, current and step, then is capped at MaxSieveSize; a
            // result of 0 gives an empty sieve, which Next treats as an exhausted window.
            int num = this.limit.N(this.current).W(this.step).P(BigNumber2.amp).a();
            num = ((num < MaxSieveSize) ? num : MaxSieveSize);
            this.sieve = new bool[num];
            for (int i = 0; i < PrimeCount; i++)
            {
                // valA combines step with the table entry, and its integer value is passed as
                // strideMod.
                BigNumber2 valA = this.step.u(BigNumber2.i((long)alu.l[i]));
                MarkMultiples(this.sieve, alu.l[i], this.current, this.step, valA.a());
            }
        }

        /// <summary>
        /// Marks every index from a computed start to the end of the sieve, spaced prime apart.
        /// Nothing is marked when strideMod is 0 or negative.
        /// </summary>
        private void MarkMultiples(bool[] marks, int prime, BigNumber2 start, BigNumber2 stride, int strideMod)
        {
            if (strideMod > 0)
            {
                BigNumber2 valA = start.O(BigNumber2.i((long)prime));
                // First index to mark. Example: prime 7, valA.a() = 3 and strideMod 4 give (7 - 3)
                // * 4 % 7 = 16 % 7 = 2, so indexes 2, 9, 16 and onward are marked.
                int num = (prime - valA.a()) * strideMod % prime;
                // When (start.O() + 31) / 32 is at most 1 and the integer from
                // start.P(stride.r(num)) equals prime, the start moves one prime further so that
                // entry stays unmarked.
                if ((start.O() + 31) / 32 <= 1 && start.P(stride.r(BigNumber2.i((long)num))).a() == prime)
                {
                    num += prime;
                }
                // The bound uses this.sieve rather than marks; FillSieve passes this.sieve as
                // marks, so both lengths agree.
                while (num < this.sieve.Length)
                {
                    marks[num] = true;
                    num += prime;
                }
            }
        }

        /// <summary>
        /// Only UseVisualStyleBackColor is set from the arguments.
        /// </summary>
        internal static void ApplyButtonStyle<T0>(T0 button, bool useVisualStyle, short code, char mark) where T0 : System.Windows.Forms.ButtonBase
        {
            button.UseVisualStyleBackColor = useVisualStyle;
        }

        internal static nint GetBufferPointer(nsoftware.Sys.Internal.Public.SecBuffer buffer, char code, short mark)
        {
            nint result = nsoftware.Sys.Internal.Public.SSLSockFilter.GetPVBuffer(buffer);
            return result;
        }
    }

    internal partial class CbcCipher : SymmetricAlgorithmBase
    {
        /// <summary>
        /// Fixes a single legal key size of 128 bits and a single block size of 64 bits, with CBC
        /// mode and no padding. abx is the effective key size forwarded to both transform types; it
        /// ends at 64 here, and SetEffectiveKeySize can change it later.
        /// </summary>
        public CbcCipher() 
        {
            this.abx = 0;
            System.Array keySizes = new System.Security.Cryptography.KeySizes[1];
            ((System.Security.Cryptography.KeySizes[])keySizes)[0] = new System.Security.Cryptography.KeySizes(128, 128, 0);
            this.LegalKeySizesValue = ((object)keySizes as System.Security.Cryptography.KeySizes[]);
            System.Array blockSizes = new System.Security.Cryptography.KeySizes[1];
            ((System.Security.Cryptography.KeySizes[])blockSizes)[0] = new System.Security.Cryptography.KeySizes(64, 64, 0);
            this.LegalBlockSizesValue = ((System.Array)blockSizes as System.Security.Cryptography.KeySizes[]);
            this.abx = 64;
            this.BlockSizeValue = 64;
            this.FeedbackSizeValue = 64;
            this.KeySizeValue = 128;
            this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
            this.PaddingValue = System.Security.Cryptography.PaddingMode.None;
        }

        public override void GenerateKey()
        {
            // KeySizeValue is 128 by default, so 16 random bytes are handed to D.
            this.D(CryptoHelper.GenerateRandomBytes(this.KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // FeedbackSizeValue is 64, so 8 random bytes, one block, are handed to v.
            this.v(CryptoHelper.GenerateRandomBytes(this.FeedbackSizeValue / 8));
        }

        /// <summary>
        /// abx is not checked here against LegalKeySizes and applies only to transforms created
        /// afterwards.
        /// </summary>
        public void SetEffectiveKeySize(int size)
        {
            this.abx = size;
        }

        /// <summary>
        /// Decryption uses Key128ModeTransform; encryption uses Key128Transform. Both receive mode,
        /// padding and abx as values at creation time.
        /// </summary>
        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            System.IDisposable transform = new Key128ModeTransform(key, iv, this.ModeValue, this.PaddingValue, this.abx);
            return transform as System.Security.Cryptography.ICryptoTransform;
        }

        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            object transform = new Key128Transform(key, iv, this.ModeValue, this.PaddingValue, this.abx);
            return (System.Security.Cryptography.ICryptoTransform)transform;
        }

        /// <summary>
        /// Returns the byte count from HashAlgorithm.TransformBlock. When output is the input
        /// array, as in DeriveKeyPkcs12, the bytes land back on themselves.
        /// </summary>
        internal static int TransformHashBlock<T0>(T0 hash, byte[] input, int inputOffset, int count, byte[] output, int outputOffset, char code, short mark) where T0 : System.Security.Cryptography.HashAlgorithm
        {
            int result = hash.TransformBlock(input, inputOffset, count, output, outputOffset);
            return result;
        }
    }

    internal sealed class TeaCipher : CbcCipher
    {
        /// <summary>
        /// Reads four bytes big-endian. Example: 01 02 03 04 gives 0x01020304.
        /// </summary>
        private static uint ReadUInt32(byte[] buffer, int offset)
        {
            uint value = ((((uint)buffer[offset] << 24) & 4278190080u) | (((uint)buffer[offset + 1] << 16) & 16711680u) | (((uint)buffer[offset + 2] << 8) & 65280u) | ((uint)buffer[offset + 3] & 255u));
            return value;
        }

        /// <summary>
        /// Writes value most significant byte first, the inverse of ReadUInt32.
        /// </summary>
        private static void WriteUInt32(uint value, byte[] buffer, int offset)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        /// <summary>
        /// Splits the first 16 bytes of key into four big-endian words; key needs at least 16 bytes
        /// and schedule at least four slots.
        /// </summary>
        internal static void CreateKeySchedule(byte[] key, uint[] schedule)
        {
            for (int i = 0; i < 4; i++)
            {
                schedule[i] = ReadUInt32(key, i * 4);
            }
        }

        /// <summary>
        /// Runs the given number of TEA rounds on an 8-byte block held as two big-endian words. sum
        /// grows by the constant before each round. The first half is updated from the second with
        /// schedule[0] and schedule[1], then the second from the new first half with schedule[2]
        /// and schedule[3], all wrapping modulo 2^32.
        /// </summary>
        internal static void EncryptBlock(byte[] block, uint[] schedule, int rounds)
        {
            uint num = 2654435769u;
            uint num2 = 0u;
            uint num3 = ReadUInt32(block, 0);
            uint num4 = ReadUInt32(block, 4);
            for (int i = 0; i < rounds; i++)
            {
                num2 += num;
                num3 += ((num4 << 4) + schedule[0]) ^ (num4 + num2) ^ ((num4 >> 5) + schedule[1]);
                num4 += ((num3 << 4) + schedule[2]) ^ (num3 + num2) ^ ((num3 >> 5) + schedule[3]);
            }
            WriteUInt32(num3, block, 0);
            WriteUInt32(num4, block, 4);
        }

        /// <summary>
        /// Undoes EncryptBlock with the same schedule and round count by running the rounds
        /// backwards: the second half is restored first, then the first, and then the sum drops by
        /// the constant.
        /// </summary>
        internal static void DecryptBlock(byte[] block, uint[] schedule, int rounds)
        {
            uint num = 2654435769u;
            // The sum starts at its value after the last encryption round. For 32 rounds the
            // literal, read as uint, is 3337565984, the same as 2654435769 * 32 modulo 2^32 from
            // the general branch.
            uint num2 = (uint)((rounds == 32) ? (-957401312) : (num * rounds));
            uint num3 = ReadUInt32(block, 0);
            uint num4 = ReadUInt32(block, 4);
            for (int i = 0; i < rounds; i++)
            {
                num4 -= ((num3 << 4) + schedule[2]) ^ (num3 + num2) ^ ((num3 >> 5) + schedule[3]);
                num3 -= ((num4 << 4) + schedule[0]) ^ (num4 + num2) ^ ((num4 >> 5) + schedule[1]);
                num2 -= num;
            }
            WriteUInt32(num3, block, 0);
            WriteUInt32(num4, block, 4);
        }

        /// <summary>
        /// Passes store and flags to WinSSL.CertCloseStore and returns its result.
        /// </summary>
        internal static bool CloseCertificateStore(nint store, int flags, char code, char mark)
        {
            bool result = nsoftware.Sys.Internal.Public.WinSSL.CertCloseStore(store, flags);
            return result;
        }
    }

    internal sealed class KeyDerivation
    {
        /// <summary>
        /// Expands secret and seed to length bytes with PHash, keyed through Sha256Hash.
        /// </summary>
        public static byte[] ComputeHmacPrf(byte[] secret, byte[] seed, int length)
        {
            System.Security.Cryptography.KeyedHashAlgorithm hmac = new Sha256Hash(secret);
            System.Array result = PHash((HashProvider)(object)hmac, seed, length);
            return result as byte[];
        }

        /// <summary>
        /// Same expansion as ComputeHmacPrf but keyed through Sha384Hash, so each block has the
        /// size that hash reports.
        /// </summary>
        public static byte[] ComputeHmacPrfAlt(byte[] secret, byte[] seed, int length)
        {
            System.Security.Cryptography.KeyedHashAlgorithm hmac = new Sha384Hash(secret);
            System.Array result = PHash(hmac as HashProvider, seed, length);
            return result as byte[];
        }

        /// <summary>
        /// Splits secret into two parts of num bytes, runs PHash over seed with HmacMd5 keyed by
        /// the first part and ByteCodes keyed by the second, and XORs the two outputs byte by byte.
        /// </summary>
        public static byte[] ComputeCombinedPrf(byte[] secret, byte[] seed, int length)
        {
            int secretLength = secret.Length;
            int num = (int)RoundingHelper.k(secretLength / 2.0, 'U', 89);
            object firstHalf = new byte[num];
            System.Array secondHalf = new byte[num];
            ServerEventForwarder.o<System.Array, System.Array>(secret, 0, (byte[])firstHalf, 0, num, 444, 'ǫ');
            // The second part is taken from the end of secret, so if num rounds up on an odd
            // length the parts share the middle byte. Example: 5 bytes with num = 3 use bytes 0 to
            // 2 and 2 to 4.
            ServerEventForwarder.o<System.Array, System.Array>(secret, secretLength - num, secondHalf as byte[], 0, num, 957, 'Ϫ');
            object md5Hmac = new HmacMd5((byte[])firstHalf);
            System.Security.Cryptography.KeyedHashAlgorithm sha1Hmac = new ByteCodes(secondHalf as byte[]);
            System.Array md5Output = PHash((HashProvider)md5Hmac, seed, length);
            object sha1Output = PHash(sha1Hmac as HashProvider, seed, length);
            System.Array combined = new byte[((byte[])md5Output).Length];
            // Both PHash outputs have length bytes, so the XOR covers the whole result.
            for (int m = 0; m < ((byte[])combined).Length; m++)
            {
                (combined as byte[])[m] = (byte)(((byte[])md5Output)[m] ^ ((byte[])sha1Output)[m]);
            }
            System.Array result = (byte[])combined;
            return (byte[])result;
        }

        /// <summary>
        /// Builds output in rounds. Each round hashes a label of i copies of byte g, then secret,
        /// then seed with the SHA1 instance, and then hashes secret followed by that inner digest
        /// with the MD5 instance. The label starts as one byte 65 and grows by one byte and one
        /// value per round.
        /// </summary>
        public static byte[] DeriveKeyPkcs12(byte[] secret, byte[] seed, int length)
        {
            object md5 = ProxySettings2.CreateHashAlgorithm<string>("MD5", 'ȅ', 604);
            System.IDisposable sha1 = ProxySettings2.CreateHashAlgorithm<string>("SHA1", 'ĸ', 353);
            byte g = 65;
            object output = new byte[length];
            // label holds 100 bytes, so at most 100 rounds fit; i equals the round number.
            System.Array label = new byte[100];
            int i = 1;
            int j = ((byte[])output).Length;
            int k = 0;
            while (j > 0)
            {
                for (int l = 0; l < i; l++)
                {
                    ((byte[])(object)label)[l] = g;
                }
                HashInitializer.InitializeHash<System.Security.Cryptography.HashAlgorithm>(sha1 as System.Security.Cryptography.HashAlgorithm, 824, 836);
                CbcCipher.TransformHashBlock<System.Security.Cryptography.HashAlgorithm>(sha1 as System.Security.Cryptography.HashAlgorithm, label as byte[], 0, i, label as byte[], 0, '̗', 871);
                CbcCipher.TransformHashBlock<System.Security.Cryptography.HashAlgorithm>(sha1 as System.Security.Cryptography.HashAlgorithm, secret, 0, secret.Length, secret, 0, 'Ȇ', 630);
                ReadWriteBuffer.TransformData<System.Security.Cryptography.HashAlgorithm>(sha1 as System.Security.Cryptography.HashAlgorithm, seed, 0, seed.Length, 168, 153);
                object inner = CryptoHelper.GetHashValue(sha1 as System.Security.Cryptography.HashAlgorithm);
                HashInitializer.InitializeHash<System.Security.Cryptography.HashAlgorithm>(md5 as System.Security.Cryptography.HashAlgorithm, 261, 377);
                CbcCipher.TransformHashBlock<System.Security.Cryptography.HashAlgorithm>(md5 as System.Security.Cryptography.HashAlgorithm, secret, 0, secret.Length, secret, 0, 'l', 28);
                ReadWriteBuffer.TransformData<System.Security.Cryptography.HashAlgorithm>(md5 as System.Security.Cryptography.HashAlgorithm, inner as byte[], 0, (inner as byte[]).Length, 839, 886);
                object outer = CryptoHelper.GetHashValue(md5 as System.Security.Cryptography.HashAlgorithm);
                // At most j bytes are copied, so the last round truncates. Example: if the MD5
                // digest is 16 bytes and length is 40, the rounds copy 16, 16 and 8 bytes with
                // labels of one, two and three bytes.
                ServerEventForwarder.o<System.Array, System.Array>((byte[])outer, 0, output as byte[], k, System.Math.Min((outer as byte[]).Length, j), 51, 'd');
                j -= ((byte[])outer).Length;
                k += ((byte[])outer).Length;
                i++;
                g++;
            }
            object result = output as byte[];
            return (byte[])result;
        }

        /// <summary>
        /// Chains keyed digests. previous starts as seed, and each round digests previous to get
        /// the next chain value, places it ahead of seed in block, and digests block to get output
        /// bytes.
        /// </summary>
        private static byte[] PHash(HashProvider hmac, byte[] seed, int length)
        {
            object output = new byte[length];
            System.Array previous = seed;
            // GetHashSize gives bits, so num is the size in bytes; block reserves num bytes ahead
            // of the seed for the chain value.
            int num = (int)RdnSequenceWriter.GetHashSize<System.Security.Cryptography.HashAlgorithm>(hmac, 75, 4) / 8;
            System.Array block = new byte[num + seed.Length];
            ServerEventForwarder.o<System.Array, System.Array>(seed, 0, block, num, seed.Length, 181, 'â');
            int offset = 0;
            while (length > 0)
            {
                byte[] i = (byte[])ValueCloner.CloneValue<System.Array>(Asn1DigestReader.ComputeDigest<System.Security.Cryptography.HashAlgorithm>(hmac, previous as byte[], 652, 747), 829, 852);
                ServerEventForwarder.o<System.Array, System.Array>(i as byte[], 0, block as byte[], 0, (i as byte[]).Length, 341, 'Ă');
                byte[] j = (byte[])ValueCloner.CloneValue<System.Array>(Asn1DigestReader.ComputeDigest<System.Security.Cryptography.HashAlgorithm>(hmac, block as byte[], 929, 966), 709, 684);
                // k comes from ClampHelper.d of the digest length and the bytes still needed; the
                // loop ends when length reaches 0.
                int k = ClampHelper.d(((byte[])j).Length, length, 'Ɔ', 431);
                System.Array.Copy(j, 0, output as byte[], offset, k);
                offset += k;
                length -= k;
                // The chain advances from the chain digest i, not from the output digest j.
                previous = i as byte[];
            }
            System.Array result = (byte[])output;
            return (byte[])result;
        }
    }

    internal sealed class HmacMd5 : HashProvider
    {
        public HmacMd5(byte[] key)
        : base("MD5", key)
        {
        }

        /// <summary>
        /// The as cast yields null when the object from CryptoHelper.CreateHashAlgorithmOrNull is
        /// not a HashAlgorithm.
        /// </summary>
        protected override System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm(string name)
        {
            object hash = CryptoHelper.CreateHashAlgorithmOrNull(name);
            return hash as System.Security.Cryptography.HashAlgorithm;
        }

        /// <summary>
        /// Enters target's monitor, which stays held when the method returns, and then asks the GC
        /// not to run target's finalizer.
        /// </summary>
        internal static void ReleaseResources<T0>(T0 target, int code, char mark) 
        {
            System.Threading.Monitor.Enter((object)target);
            System.GC.SuppressFinalize((object)target);
        }

        internal static System.Windows.Forms.ListView.ListViewItemCollection GetListViewItems<T0>(T0 listView, int code, short mark) where T0 : System.Windows.Forms.ListView
        {
            return listView.Items;
        }
    }

    internal class TripleDesCipher : DesCipher
    {
        /// <summary>
        /// Legal key sizes run from 128 to 192 bits in 64-bit steps, so keys are 16 or 24 bytes;
        /// the default stays 128 bits.
        /// </summary>
        public TripleDesCipher()
        {
            object self = this;
            System.Array keySizes = new System.Security.Cryptography.KeySizes[1];
            ((System.Security.Cryptography.KeySizes[])(object)keySizes)[0] = new System.Security.Cryptography.KeySizes(128, 192, 64);
            ((TripleDesCipher)self).LegalKeySizesValue = ((System.Array)keySizes as System.Security.Cryptography.KeySizes[]);
            this.KeySizeValue = 128;
        }

        /// <summary>
        /// Decryption uses Key256ModeTransform and encryption uses Key256Transform, each with the
        /// current mode and padding.
        /// </summary>
        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            object transform = new Key256ModeTransform(key, iv, this.ModeValue, this.PaddingValue);
            return (System.Security.Cryptography.ICryptoTransform)transform;
        }

        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            System.IDisposable transform = new Key256Transform(key, iv, this.ModeValue, this.PaddingValue);
            return (System.Security.Cryptography.ICryptoTransform)transform;
        }

        /// <summary>
        /// After base.SetKey, each 8-byte part of KeyValue goes through ThrowIfWeakKey: offsets 0
        /// and 8 always, and offset 16 only for a 24-byte key.
        /// </summary>
        public override void SetKey(byte[] key)
        {
            base.SetKey(key);
            DesCipher.ThrowIfWeakKey(this.KeyValue, 0);
            DesCipher.ThrowIfWeakKey(this.KeyValue, 8);
            if (this.KeyValue.Length == 24)
            {
                DesCipher.ThrowIfWeakKey(this.KeyValue, 16);
            }
        }
    }

    internal sealed class CryptoHelpers : TripleDesCipher
    {
        /// <summary>
        /// Reads the 8-byte block as two little-endian words, unlike TeaCipher, runs W, J and W
        /// with key1, key2 and key3 in turn, and writes the words back little-endian in place.
        /// </summary>
        internal static void EncryptBlockTriple(byte[] block, uint[] key1, uint[] key2, uint[] key3)
        {
            System.Array words = new uint[2];
            int index;
            int pos;
            index = pos = 0;
            // Example: bytes 01 02 03 04 give the word 0x04030201.
            for (; index < 2; )
            {
                ((uint[])words)[index] = (uint)((uint)(((uint)block[pos++] & 255U) | ((uint)block[pos++] << 8 & 65280U) | ((uint)block[pos++] << 16 & 16711680U)) | ((uint)block[pos++] << 24 & 4278190080U));
                index++;
            }
            Block8Engine.W((uint[])words, key1);
            Block8Engine.J(words as uint[], key2);
            Block8Engine.W(words as uint[], key3);
            for (index = pos = 0; index < 2; index++)
            {
                block[pos++] = (byte)(words as uint[])[index];
                block[pos++] = (byte)((words as uint[])[index] >> 8);
                block[pos++] = (byte)((words as uint[])[index] >> 16);
                block[pos++] = (byte)((words as uint[])[index] >> 24);
            }
        }

        /// <summary>
        /// Mirrors EncryptBlockTriple: the keys run in reverse as key3, key2, key1, with J and W
        /// swapped, so the encryption steps are met in opposite order.
        /// </summary>
        internal static void DecryptBlockTriple(byte[] block, uint[] key1, uint[] key2, uint[] key3)
        {
            System.Array words = new uint[2];
            int index;
            int pos;
            index = pos = 0;
            for (; index < 2; )
            {
                ((uint[])words)[index] = (uint)((uint)(((uint)block[pos++] & 255U) | ((uint)block[pos++] << 8 & 65280U) | ((uint)block[pos++] << 16 & 16711680U)) | ((uint)block[pos++] << 24 & 4278190080U));
                index++;
            }
            Block8Engine.J(words as uint[], key3);
            Block8Engine.W(words as uint[], key2);
            Block8Engine.J(words as uint[], key1);
            for (index = pos = 0; index < 2; index++)
            {
                block[pos++] = (byte)(words as uint[])[index];
                block[pos++] = (byte)((words as uint[])[index] >> 8);
                block[pos++] = (byte)((words as uint[])[index] >> 16);
                block[pos++] = (byte)((words as uint[])[index] >> 24);
            }
        }

        internal sealed class FileRecord
        {
            internal string Name;

            internal int Id;

            internal FileRecord()
            {
            }
        }

        internal static string GetPathPart<T0>(T0 info, int code, short mark) where T0 : System.IO.FileSystemInfo
        {
            // FullName is chosen only when mark ^ code equals 43, and Extension otherwise.
            // Example: code 40 and mark 3 give 43, so FullName is returned.
            object result = ((mark ^ code) - 43 == 0) ? info.FullName : info.Extension;
            return result as string;
        }

        internal static char GetCharAt<T0>(T0 text, int index, int code, short mark) where T0 : class
        {
            // text must be a string at run time, or the cast throws InvalidCastException; an index
            // outside the string throws IndexOutOfRangeException.
            char result = ((string)(object)text)[index];
            return result;
        }

        internal static bool FocusControl<T0>(T0 control, char code, int mark) where T0 : System.Windows.Forms.Control
        {
            // Control.Focus returns true only when the control received input focus.
            bool result = control.Focus();
            return result;
        }
    }
}
