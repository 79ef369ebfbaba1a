/*
 * Adapts a provider object, located by name at construction, to the CryptoProviderBase2 interface
 * by calling its methods through reflection, and defines a 64-bit block cipher that refuses listed
 * keys. Each list and factory member of ReflectiveCryptoConfig funnels into CallMethod, which
 * derives the method name with ToMethodName, picks the overload from the runtime types of the
 * arguments and turns any failure into a CryptographicException. The factory members go through
 * CreateInstance, which passes the algorithm name as the only argument, and the two legacy-hash
 * members retry the ordinary hash member when the TLS variant fails. A static helper either reads
 * from a stream or yields 0, depending on its key and mask. DesCipher fixes its key, block and
 * feedback sizes at 64 bits and checks each key passed to SetKey, generated ones included, against
 * two static tables of 8-byte patterns.
 */
namespace Asn1Codec
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Reflection;
    using System.Security;
    using System.Security.Cryptography;

    internal sealed class ReflectiveCryptoConfig :
        CryptoProviderBase2
    {
        /// <summary>
        /// Rewrites only the first character: when IsUpperLetter returns false for it, that
        /// character is replaced by the result of CharConverter.X and the rest of the name is kept
        /// as is. An empty name makes the first-character read fail, which CallMethod reports as a
        /// missing method.
        /// </summary>
        static string ToMethodName(string name)
        {
            char first;

            first = TripleDesCore.GetCharAt(name, 0, 442, 401);
            switch (StatusException.IsUpperLetter(first, 596, 582))
            {
                case false:
                    name = string.Concat(
                        CharConverter.X(first, 1015, 903),
                        name.Substring(1));
                    break;
                default:
                    break;
            }
            return name;
        }

        /// <summary>
        /// Every failure on this path, whether a bad name, no matching overload, a null argument or
        /// an exception thrown by the invoked method itself, ends as the same
        /// CryptographicException. The method name in its message is the converted one unless the
        /// conversion itself failed.
        /// </summary>
        static object CallMethod(object target, string methodName, object[] args)
        {
            Type[] types;
            int index;
            Type type;
            MethodInfo method;

            object ret;

            try
            {
                methodName = ToMethodName(methodName);
                types = new Type[0];
                // A null args array yields an empty type list, so only a parameterless overload
                // can match; the list calls below rely on this.
                switch (args == null)
                {
                    case false:
                        types = new Type[args.Length];
                        index = 0;
                        for (; index < args.Length; index++)
                        {
                            // Overloads are matched on the exact runtime types, so a null element
                            // throws here and is reported as a missing method.
                            types[index] = args[index].GetType();
                        }
                        break;
                    default:
                        break;
                }
                type = target.GetType();
                // GetMethod returns null when no public overload fits, and the Invoke on the next
                // line then throws inside this try.
                method = type.GetMethod(methodName, types);
                ret = method.Invoke(target, args);
            }
            catch (Exception)
            {
                throw new CryptographicException("Could not call method \"" + methodName + "\": method does not exist.");
            }
            return ret;
        }

        /// <summary>
        /// Asks the provider to build one algorithm by calling the named method with the algorithm
        /// name as its single string argument. The kind text is used only to word the error, which
        /// JoinStrings builds from the kind, the algorithm name and GetErrorText of the inner
        /// exception.
        /// </summary>
        static object CreateInstance(object target, string methodName, string algorithmName, string kind)
        {
            try
            {
                object obj = target;
                string name = methodName;
                object[] args = new object[1];
                args[0] = algorithmName;
                return CallMethod(obj, name, args);
            }
            catch (Exception ex)
            {
                throw new CryptographicException(NamespaceXmlWriter.JoinStrings(
                    new string[] { "Could not create instance of ", kind, " \"", algorithmName, "\": ", OpmlException.GetErrorText(ex) }, 587, 'ș'));
            }
        }

        /// <summary>
        /// The provider object is built from the type resolved from name; if resolution or creation
        /// throws, no instance is produced, so providerName is assigned only after providerState
        /// exists.
        /// </summary>
        public ReflectiveCryptoConfig(string name)
        {
            string empty = "";
            this.providerName = empty;
            this.providerState = null;
            this.providerState = CryptoProviderBase2.CreateFromType(UdpRequestBase.ResolveType(name, 58, 'v'));
            this.providerName = name;
        }
        public override string ProviderName()
        {
            string result = this.providerName;

            return result;
        }

        public override IList AsymmetricNames()
        {
            IList result = (IList)CallMethod(this.providerState, "getAsymmetricAlgorithms", null);

            return result;
        }

        public override IList HashNames()
        {
           IList names = (IList)CallMethod(this.providerState, "getHashAlgorithms", null);
            IList result = names;
            return result;
        }

        /// <summary>
        /// CallMethod reports a provider with no TLS list method as a CryptographicException, so
        /// such a provider still answers with the ordinary hash list.
        /// </summary>
        public override IList LegacyHashNames()
        {
            IList result;
            try
            {
                result =
                    (IList)CallMethod(this.providerState, "getTLSHashAlgorithms", null);
            }
            catch (CryptographicException)
            {
                result = this.HashNames();
            }
            return result;
        }

        public override IList KeyedHashNames()
        {
            IList result = (IList)CallMethod(this.providerState, "getKeyedHashAlgorithms", null);

            return result;
        }

        public override IList RandomNames()
        {
            IList result = (IList)CallMethod(this.providerState, "getRandomNumberGenerators", null);

            return result;
        }

        public override IList SymmetricNames()
        {
            IList result = (IList)CallMethod(this.providerState, "getSymmetricAlgorithms", null);

            return result;
        }
        public override AsymmetricAlgorithm CreateAsymmetric(string name)
        {
            AsymmetricAlgorithm result = (AsymmetricAlgorithm)CreateInstance(
                this.providerState, "getAsymmetricAlgorithm", name, "asymmetric algorithm");

            return result;
        }
        public override HashAlgorithm CreateHash(string name)
        {
            // The cast runs outside CreateInstance's try, so a provider that returns a non-hash
            // object raises InvalidCastException rather than CryptographicException.
            object instance = (HashAlgorithm)CreateInstance(this.providerState, "getHashAlgorithm", name, "hash algorithm");
            HashAlgorithm result = instance as HashAlgorithm;
            return result;
        }
        /// <summary>
        /// This tries the TLS hash factory first and falls back to CreateHash. If both
        /// fail, the caller sees the error worded as "hash algorithm".
        /// </summary>
        public override HashAlgorithm CreateLegacyHash(string name)
        {
            HashAlgorithm result;
            try
            {
                result = (HashAlgorithm)CreateInstance(this.providerState, "getTLSHashAlgorithm", name, "tls hash algorithm");
            }
            catch (CryptographicException)
            {
                // Only CryptographicException triggers the retry; an InvalidCastException from the
                // cast above propagates without it.
                result = this.CreateHash(name);
            }
            return result;
        }
        public override KeyedHashAlgorithm CreateKeyedHash(string name)
        {
            KeyedHashAlgorithm result = (KeyedHashAlgorithm)CreateInstance(this.providerState, "getKeyedHashAlgorithm", name, "keyed hash algorithm");

            return result;
        }

        public override RandomNumberGenerator CreateRandom(string name)
        {
            RandomNumberGenerator result = (RandomNumberGenerator)CreateInstance(this.providerState, "getRandomNumberGenerator", name, "random number generator");

            return result;
        }

        public override SymmetricAlgorithm CreateSymmetric(string name)
        {
            SymmetricAlgorithm result = (SymmetricAlgorithm)CreateInstance(this.providerState, "getSymmetricAlgorithm", name, "symmetric algorithm");

            return result;
        }

        /// <summary>
        /// Either fills buffer through stream.Read and returns the byte count, or returns 0 without
        /// touching the stream, decided in state 10. Some next states are read from shared tables,
        /// so only the transitions written out here can be traced.
        /// </summary>
        internal static int ReadFromStream<T0>(T0 stream, byte[] buffer, int offset, int count, short key, char mask) where T0 : Stream
        {
            int result = 0;
            int square = 0;
            int pass = 0;
            int state = 1;
            char[] table1 = ArrayCopier.Ht;
            byte[] table2 = HmacSha12.m;
            int[] table3 = CimdMessage.ErrorTextTable;
            char[] table4 = Key128Transform.E;
            char[] table5 = TokenBuilder.CharTable;

            while (true)
            {
                // The walk begins at state 1, which has no case of its own, so the default case
                // clears pass and moves to state 10.
                switch (state)
                {
                    case 0:
                        if (square % 2 != 0)
                        {
                            state = table5[294] - 4963;
                        }
                        else
                        {
                            state = table4[194] - 29248;
                        }
                        break;
                    // key*key+key is key*(key+1), a product of two consecutive integers, so square
                    // is always even and state 0 takes its else branch. A short squared is at most
                    // 2^30, so the int does not overflow.
                    case 2:
                    case 6:
                    case 7:
                        pass++;
                        square = key * key;
                        square = key + square;
                        state = table3[214] - 55723;
                        break;
                    case 3:
                        result = 0;
                        state = table1[556] - 2993;
                        break;
                    case 4:
                        return result;
                    // Two case labels lead to the same read; the count Read returns becomes the
                    // result unless state 3 later clears it.
                    case 5:
                    case 11:
                        result = stream.Read(buffer, offset, count);
                        state = table2[311] - table2[110];
                        break;
                    case 8:
                        state = 10;
                        break;
                    case 10:
                        // On the first visit pass is 0, so the read happens exactly when (mask ^
                        // key) equals 25. For example, mask 'A' (65) and key 88 give 65 ^ 88 = 25,
                        // then 25 - 25 = 0 and 0 ^ 0 = 0, so state 5 is chosen; any other pair
                        // leads to state 3, which sets the result to 0.
                        state = (((mask ^ key) - 25) ^ pass) == 0 ? 5 : 3;
                        break;
                    default:
                        pass = 0;
                        state = 10;
                        break;
                }
            }
        }

    }

    /// <summary>
    /// Key, block and feedback size all stay at 64 bits; encryption and decryption are done by two
    /// different transform classes built from the current mode and padding.
    /// </summary>
    internal class DesCipher :
        SymmetricAlgorithmBase
    {
        protected const int WeakKeyByteLength = 8;
        /// <summary>
        /// Filled once by the static constructor, with four 8-byte patterns in the first table and
        /// twelve in the second; the matchers compare keys against them.
        /// </summary>
        static byte[][] weakKeys;
        static byte[][] semiWeakKeys;

        /// <summary>
        /// Each legal-size range allows only 64 bits (minimum = maximum, skip 0). CBC with no
        /// padding means input to the transforms must already be a whole number of 8-byte blocks.
        /// </summary>
        public DesCipher() : base()
        {
            this.LegalKeySizesValue = new KeySizes[1];
            this.LegalKeySizesValue[0] = new KeySizes(64, 64, 0);

            this.LegalBlockSizesValue = new KeySizes[1];
            this.LegalBlockSizesValue[0] = new KeySizes
                (64, 64, 0);

            this.BlockSizeValue = 64;
            this.FeedbackSizeValue = 64;
            this.KeySizeValue = 64;

            this.ModeValue = CipherMode.CBC;
            this.PaddingValue = PaddingMode.None;
        }

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            object transform = new Block8ModeTransform(rgbKey, rgbIV, this.ModeValue, this.PaddingValue);
            return transform as ICryptoTransform;
        }
        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            object transform = new Block8KeyedTransform(rgbKey, rgbIV, this.ModeValue, this.PaddingValue);
            return transform as ICryptoTransform;
        }
        /// <summary>
        /// KeySizeValue / 8 = 8 random bytes. Because they go through SetKey, a random key that
        /// equals a listed pattern throws instead of being stored.
        /// </summary>
        public override void GenerateKey()
        {
             SetKey(CryptoHelper.GenerateRandomBytes(KeySizeValue / 8));
        }

        /// <summary>
        /// FeedbackSizeValue / 8 = 64 / 8 = 8 random bytes are handed to v.
        /// </summary>
        public override void GenerateIV()
        {
            v(CryptoHelper.GenerateRandomBytes(FeedbackSizeValue / 8));
        }

        /// <summary>
        /// The check comes first, so a rejected key never reaches the base class and the previous
        /// key is left in place.
        /// </summary>
        public override void SetKey(byte[] key)
        {
            ThrowIfWeakKey(key, 0);
            base.SetKey(key);
        }
        /// <summary>
        /// Both lists are checked against bytes 0 to 7 of key.
        /// </summary>
        protected static void ThrowIfWeakKey(byte[] key, int offset)
        {
            bool flag = MatchesWeakKey(key, 0) || MatchesSemiWeakKey(key, 0);
            if (flag)
            {
                throw new CryptographicException("Invalid key: too weak.");
            }
        }
        public static bool IsSemiWeakKey(byte[] key)
        {
            bool result = MatchesSemiWeakKey(key, 0);

            return result;
        }

        /// <summary>
        /// For each pattern the inner loop stops at the first differing byte, so k reaches 8 only
        /// on a full 8-byte match. The key needs at least offset + 8 bytes; a shorter key whose
        /// leading bytes match a pattern runs out of range.
        /// </summary>
        public static bool MatchesSemiWeakKey(byte[] key, int offset)
        {
            for (int i = 0; i < semiWeakKeys.Length; i++)
            {
                int k = 0;
                while (k < 8 && semiWeakKeys[i][k] == key[k + offset])
                {
                    k++;
                }
                if (k == 8)
                {
                    return true;
                }
            }
            return false;
        }
        public static bool IsWeakKey(byte[] key)
        {
            bool result = MatchesWeakKey(key, 0);

            return result;
        }
        public static bool MatchesWeakKey(byte[] key, int offset)
        {
            for (int i = 0; i < weakKeys.Length; i++)
            {
                int k = 0;
                while (k < 8 && weakKeys[i][k] == key[k + offset])
                {
                    k++;
                }
                if (k == 8)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Static constructors run before the first use of a static member, so the matchers never
        /// see the tables unset. Each second entry in the second table is its predecessor with
        /// every adjacent byte pair swapped, for example 1,254,... paired with 254,1,...
        /// </summary>
        static DesCipher()
        {
            byte[][] array = new byte[4][];
            array[0] = new byte[]
			{
				1,
				1,
				1,
				1,
				1,
				1,
				1,
				1
			};
            array[1] = new byte[]
			{
				254,
				254,
				254,
				254,
				254,
				254,
				254,
				254
			};
            array[2] = new byte[]
			{
				31,
				31,
				31,
				31,
				14,
				14,
				14,
				14
			};
            array[3] = new byte[]
			{
				224,
				224,
				224,
				224,
				241,
				241,
				241,
				241
			};
            weakKeys = array;
            array = new byte[12][];
            array[0] = new byte[]
			{
				1,
				254,
				1,
				254,
				1,
				254,
				1,
				254
			};
            array[1] = new byte[]
			{
				254,
				1,
				254,
				1,
				254,
				1,
				254,
				1
			};
            array[2] = new byte[]
			{
				31,
				224,
				31,
				224,
				14,
				241,
				14,
				241
			};
            array[3] = new byte[]
			{
				224,
				31,
				224,
				31,
				241,
				14,
				241,
				14
			};
            array[4] = new byte[]
			{
				1,
				224,
				1,
				224,
				1,
				241,
				1,
				241
			};
            array[5] = new byte[]
			{
				224,
				1,
				224,
				1,
				241,
				1,
				241,
				1
			};
            array[6] = new byte[]
			{
				31,
				254,
				31,
				254,
				14,
				254,
				14,
				254
			};
            array[7] = new byte[]
			{
				254,
				31,
				254,
				31,
				254,
				14,
				254,
				14
			};
            array[8] = new byte[]
			{
				1,
				31,
				1,
				31,
				1,
				14,
				1,
				14
			};
            array[9] = new byte[]
			{
				31,
				1,
				31,
				1,
				14,
				1,
				14,
				1
			};
            array[10] = new byte[]
			{
				224,
				254,
				224,
				254,
				241,
				254,
				241,
				254
			};
            array[11] = new byte[]
			{
				254,
				224,
				254,
				224,
				254,
				241,
				254,
				241
			};
            semiWeakKeys = array;
        }
    }
}
