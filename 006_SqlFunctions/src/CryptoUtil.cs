/*
 * Collects static crypto helpers used across the library: unsigned shifts, random byte generation
 * through the default provider, leading-zero trimming, key-size checks against KeySizes tables and
 * a BigNumber search. Random bytes flow from GenerateRandomBytes to FillRandomBytes, which asks
 * the current default provider for an "RNG" generator and fills the buffer through
 * FillNonZeroRandom. FindRandomSquareRoot drives the private SearchInRange, first from random
 * starting points and then once over the whole range.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal sealed class CryptoUtil
    {
        /// <summary>
        /// Shifts as uint so zeros, not sign bits, fill from the left: -8 shifted by 1 gives
        /// 2147483644 rather than -4.
        /// </summary>
        public static int UnsignedShiftRight(int value, int bits)
        {
            int result = (int)((uint)value >> bits);
            return result;
        }
        /// <summary>
        /// Same as the int overload, for 64-bit values.
        /// </summary>
        public static long UnsignedShiftRight(long value, int bits)
        {
            long result = (long)((ulong)value >> bits);
            return result;
        }
        public static int GetHashSize(HashAlgorithm algorithm)
        {
            int hashSize = algorithm.HashSize;
            return hashSize;
        }
        public static byte[] GetHashBytes(HashAlgorithm algorithm)
        {
            byte[] hash = algorithm.Hash;
            return hash;
        }
        public static RandomNumberGenerator CreateRandomNumberGenerator(string name)
        {
            RandomNumberGenerator result = CryptoProvider.GetDefaultProvider().CreateRandomNumberGenerator(name);
            return result;
        }
        /// <summary>
        /// Returns null instead of throwing when the provider rejects the name with a
        /// CryptographicException; other exceptions still propagate.
        /// </summary>
        public static RandomNumberGenerator TryCreateRandomNumberGenerator(string name)
        {
            RandomNumberGenerator result = null;
            try
            {
                result = CryptoProvider.GetDefaultProvider().CreateRandomNumberGenerator(name);
            }
            catch (CryptographicException)
            {
            }
            return result;
        }
        public static HashAlgorithm CreateHashAlgorithm(string name)
        {
            HashAlgorithm result = CryptoProvider.GetDefaultProvider().CreateHashAlgorithm(name);
            return result;
        }
        /// <summary>
        /// Returns length bytes, for example 32 when ChaCha20Cipher.GenerateKey asks for a 256-bit
        /// key.
        /// </summary>
        public static byte[] GenerateRandomBytes(int length)
        {
            byte[] buffer = new byte[length];
            CryptoUtil.FillRandomBytes(buffer, 0, length);
            byte[] result = buffer;
            return result;
        }
        public static void FillRandom(RandomNumberGenerator generator, byte[] buffer)
        {
            CryptoUtil.FillNonZeroRandom(generator, buffer, 0, buffer.Length);
        }
        /// <summary>
        /// "RNG" works with DefaultCryptoProvider because that provider lowercases the name before
        /// matching "rng".
        /// </summary>
        public static void FillRandomBytes(byte[] buffer, int offset, int count)
        {
            CryptoUtil.FillNonZeroRandom(CryptoUtil.TryCreateRandomNumberGenerator("RNG"), buffer, offset, count);
        }
        public static void FillNonZeroRandom(RandomNumberGenerator generator, byte[] buffer, int offset, int count)
        {
            // Clamps count to the room after offset: a 10-byte buffer with offset 4 and count 10
            // gets only 6 bytes filled.
            count = Math.Min(count, buffer.Length - offset);
            byte[] randomBytes = new byte[count];
            generator.GetNonZeroBytes(randomBytes);
            SystemHelper.CopyArray(randomBytes, 0, buffer, offset, count);
        }
        public static byte[] ToUnsignedBytes(BigNumber value)
        {
            byte[] bytes = CryptoUtil.StripLeadingZero(value.I());
            return bytes;
        }
        /// <summary>
        /// Drops at most one leading zero byte, so 00 00 7F becomes 00 7F. The array must not be
        /// empty, since bytes[0] is read first.
        /// </summary>
        public static byte[] StripLeadingZero(byte[] bytes)
        {
            if (bytes[0] == 0)
            {
                byte[] trimmed = new byte[bytes.Length - 1];
                SystemHelper.CopyArray(bytes, 1, trimmed, 0, trimmed.Length);
                bytes = trimmed;
            }
            byte[] result = bytes;
            return result;
        }
        public static int GetMinSize(KeySizes keySizes)
        {
            int minSize = keySizes.MinSize;
            return minSize;
        }
        public static int GetMaxSize(KeySizes keySizes)
        {
            int maxSize = keySizes.MaxSize;
            return maxSize;
        }
        public static int GetSkipSize(KeySizes keySizes)
        {
            int skipSize = keySizes.SkipSize;
            return skipSize;
        }
        /// <summary>
        /// An entry matches when size lies within its min and max and its distance from min is a
        /// whole number of skips; a skip of 0 allows only min. With 128-256 in steps of 64, 192
        /// passes (offset 64) and 160 fails (offset 32).
        /// </summary>
        public static bool IsValidKeySize(KeySizes[] legalSizes, int size)
        {
            for (int i = 0; i < legalSizes.Length; i++)
            {
                KeySizes keySizes = legalSizes[i];
                if (size >= CryptoUtil.GetMinSize(keySizes) && size <= CryptoUtil.GetMaxSize(keySizes))
                {
                    int offset = size - CryptoUtil.GetMinSize(keySizes);
                    int skipSize = CryptoUtil.GetSkipSize(keySizes);
                    if (skipSize == 0 ? offset == 0 : offset % skipSize == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Always throws. The message joins the smallest minimum and largest maximum across all
        /// entries with the first non-zero skip; a single 128-256 entry in steps of 64 reads
        /// "multiple of 64 bits between 128 and 256".
        /// </summary>
        public static void ThrowInvalidKeySize(KeySizes[] legalSizes)
        {
            int minSize = 0;
            int maxSize = 0;
            int skipSize = 0;
            for (int i = 0; i < legalSizes.Length; i++)
            {
                KeySizes keySizes = legalSizes[i];
                // A value of 0 marks min and max as not yet set, so the first entry always seeds
                // them.
                if (minSize == 0 || CryptoUtil.GetMinSize(keySizes) < minSize)
                {
                    minSize = CryptoUtil.GetMinSize(keySizes);
                }
                if (maxSize == 0 || CryptoUtil.GetMaxSize(keySizes) > maxSize)
                {
                    maxSize = CryptoUtil.GetMaxSize(keySizes);
                }
                if (skipSize == 0)
                {
                    skipSize = CryptoUtil.GetSkipSize(keySizes);
                }
            }
            throw new CryptographicException(string.Concat(new object[]
            {
                "Invalid key size: must be a multiple of ",
                skipSize,
                " bits between ",
                minSize,
                " and ",
                maxSize,
                "."
            }));
        }
        /// <summary>
        /// Recursive, with three cases chosen from result, which starts as target.l(modulus). A
        /// result other than BigNumber.bnu is kept only when DA places it within both bounds.
        /// Otherwise, when modulus.DS(0) holds, the search repeats with a derived target and
        /// modulus.S(two). In any other case the lower bound is moved and PrimeSearcher candidates
        /// are walked. Returns null whenever nothing qualifies.
        /// </summary>
        private static BigNumber SearchInRange(BigNumber lowerBound, BigNumber upperBound, BigNumber target, BigNumber modulus)
        {
            BigNumber result = target.l(modulus);
            BigNumber two = BigNumber.D(2L);
            PrimeSearcher searcher;
            if (!result.Equals(BigNumber.bnu))
            {
                if (!(lowerBound.DA(result) <= 0 && result.DA(upperBound) <= 0))
                {
                    result = null;
                }
            }
            else if (modulus.DS(0))
            {
                result = CryptoUtil.SearchInRange(lowerBound, upperBound, BigNumber.bnu.g(target).S(modulus).DF(two).m(target), modulus.S(two));
            }
            else
            {
                lowerBound = target.g(lowerBound).DF(modulus).m(lowerBound);
                if (lowerBound.DA(upperBound) == 1)
                {
                    result = null;
                }
                else
                {
                    // Returns the first candidate from the searcher that passes Dc(20), or null
                    // once S() runs out.
                    searcher = new PrimeSearcher(lowerBound, upperBound, modulus);
                    lowerBound = searcher.S();
                    while (lowerBound != null)
                    {
                        if (lowerBound.Dc(20))
                        {
                            return lowerBound;
                        }
                        lowerBound = searcher.S();
                    }
                    result = null;
                }
            }
            return result;
        }
        /// <summary>
        /// Tries random starting points inside the range until SearchInRange finds something. On
        /// the sixteenth pass it also searches the whole range: if that finds nothing, null is
        /// returned, and if it finds a candidate and a second search starting from that candidate
        /// finds nothing, the candidate is returned; otherwise the random tries continue. The loop
        /// has no other exit.
        /// </summary>
        public static BigNumber FindRandomSquareRoot(BigNumber lowerBound, BigNumber upperBound, BigNumber target, BigNumber modulus, Random random)
        {
            BigNumber candidate;
            int attempts = 0;
            while (true)
            {
                // attempts keeps growing past 16, so the full-range check runs only once.
                if (++attempts == 16)
                {
                    candidate = CryptoUtil.SearchInRange(lowerBound, upperBound, target, modulus);
                    if (candidate == null)
                    {
                        return null;
                    }
                    if (CryptoUtil.SearchInRange(candidate, upperBound, target, modulus) == null)
                    {
                        return candidate;
                    }
                }
                BigNumber range = upperBound.g(lowerBound);
                // Draws with range.m() as the size argument, and draws again while DA against
                // range is positive.
                do
                {
                    candidate = new BigNumber(range.m(), random);
                }
                while (candidate.DA(range) > 0);
                candidate = candidate.m(lowerBound);
                BigNumber limit = candidate.m(modulus.S(BigNumber.D(upperBound.m())));
                // When DA puts limit above upperBound, the narrowed search stops at upperBound
                // instead.
                if (limit.DA(upperBound) > 0)
                {
                    limit = upperBound;
                }
                candidate = CryptoUtil.SearchInRange(candidate, limit, target, modulus);
                if (candidate != null)
                {
                    return candidate;
                }
            }
        }
        /// <summary>
        /// The pattern text matches a cipher family name, then an optional 128, 192 or 256 suffix
        /// only directly after aes, an -ede suffix only after the triple-des forms, and an optional
        /// -cbc or -ecb mode. For example, aes256-cbc captures aes, 256 and cbc, while aes-gcm
        /// matches only at the end of the text.
        /// </summary>
        private static AlgorithmNamePattern AlgorithmPattern = new AlgorithmNamePattern("((?:3|triple)?des|aes-gcm$|aes|rijndael|rc2|cast5|cast128|(?:blow|two)fish|rc4|chacha20|idea|arcfour|(?:xx|x)?tea)((?<=aes)128|192|256)?((?<=arcfour)[128|256])?(?:(?<=(?:3|triple)des)-ede)?(?:-(cbc|ecb))?", 4);
    }
}
