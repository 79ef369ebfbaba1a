/*
 * Provides RC2 and triple DES helpers that build a fresh transform on each call and then either
 * process a whole buffer at once, stream data through it, or report its input block size; the RC4
 * methods only throw. Every RC2 method throws when Asn1Codec.SessionBase.FipsCompliant is set,
 * while the triple DES methods have no such check and get their algorithm from CryptoBridge by the
 * name "3des". The streaming methods fill a buffer of 1000 input blocks, transform each full
 * buffer, and pass the last partial fill to TransformFinalBlock. They can also feed the same input
 * bytes to a list of hash algorithms. SecureRandom takes its bytes from an
 * RNGCryptoServiceProvider kept in a nested holder, and small generic helpers wrap parse and read
 * calls from the base library.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using CryptoBridge = Asn1Codec.CryptoHelper3;

namespace Ciphers
{
    /// <summary>
    /// Static RC2 helpers. Each call creates its own IntKeySchedule and transform, so calls share
    /// no cipher state.
    /// </summary>
    internal sealed class Rc2Crypto
    {
        /// <summary>
        /// Sets the key size and PKCS7 padding on a new IntKeySchedule and gets a transform from
        /// KeyParser.CreateEncryptorTransform with key and iv. It then passes all of data through
        /// one TransformFinalBlock, so the whole input and result are held in memory at once.
        /// </summary>
        public static byte[] DecryptRc2(byte[] data, byte[] key, byte[] iv, int keySize)
        {
            object transform = null;
            // The FIPS check comes first, so nothing is allocated or configured when the mode
            // forbids RC2.
            if (Asn1Codec.SessionBase.FipsCompliant)
            {
                throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
            }
            SymmetricAlgorithm rc2 = new IntKeySchedule();
            // Key size and padding are set before the transform is built, so the transform is
            // created from the configured algorithm.
            CipherModeBase.ConfigureKeySize<SymmetricAlgorithm>(rc2, keySize, 537, 634);
            EncryptedContentCodec.ApplyPadding<SymmetricAlgorithm>(rc2, PaddingMode.PKCS7, 896, 'ξ');
            transform = KeyParser.CreateEncryptorTransform<SymmetricAlgorithm>(rc2, key, iv, 'ǻ', 479);
            object result = ((ICryptoTransform) transform).TransformFinalBlock(data, 0, data.Length);
            // TransformFinalBlock returns a byte array, so this conversion never yields null for a
            // returned result.
            return result as byte[];
        }

        /// <summary>
        /// Set up the same way as DecryptRc2, except that the transform comes from
        /// AsnPublicKeyAlgorithm.i. The caller must pass the same key, iv and keySize to both
        /// methods for the two to pair.
        /// </summary>
        public static byte[] EncryptRc2(byte[] data, byte[] key, byte[] iv, int keySize)
        {
            object transform = null;
            if (Asn1Codec.SessionBase.FipsCompliant)
            {
                throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
            }
            SymmetricAlgorithm rc2 = new IntKeySchedule();
            CipherModeBase.ConfigureKeySize<SymmetricAlgorithm>(rc2, keySize, 193, 162);
            EncryptedContentCodec.ApplyPadding<SymmetricAlgorithm>(rc2, PaddingMode.PKCS7, 410, 'Ƥ');
            transform = AsnPublicKeyAlgorithm.i<SymmetricAlgorithm>(rc2, key, iv, 757, 739);
            object result = ((ICryptoTransform) transform).TransformFinalBlock(data, 0, data.Length);
            return result as byte[];
        }

        /// <summary>
        /// Streams source into target through the transform, with prefix placed ahead of the first
        /// source bytes. Every non-null entry of hashes sees exactly the input bytes the transform
        /// consumes. Both prefix and hashes must be non-null, because their Length is read without
        /// a check.
        /// </summary>
        public static void TransformRc2Stream(byte[] prefix, StreamWrapper source, StreamWrapper target, byte[] key, byte[] iv, int keySize, HashAlgorithm[] hashes)
        {
            object transform = null;
            if (Asn1Codec.SessionBase.FipsCompliant)
            {
                throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
            }
            SymmetricAlgorithm rc2 = new IntKeySchedule();
            CipherModeBase.ConfigureKeySize<SymmetricAlgorithm>(rc2, keySize, 839, 804);
            EncryptedContentCodec.ApplyPadding<SymmetricAlgorithm>(rc2, PaddingMode.PKCS7, 96, '^');
            transform = KeyParser.CreateEncryptorTransform<SymmetricAlgorithm>(rc2, key, iv, '\u0364', 832);
            // The buffers are sized at 1000 blocks; with an 8-byte input block, input holds 8000
            // bytes.
            byte[] input = new byte[((ICryptoTransform) transform).InputBlockSize * 1000];
            byte[] output = new byte[((ICryptoTransform) transform).OutputBlockSize * 1000];
            int count = 0;
            int written = 0;
            // The prefix sits at the start of input and is counted, so the first read only fills
            // the space after it.
            if (prefix.Length > 0)
            {
                MelmeTro.BeldeVio.ListOperations.s<Array, Array>(prefix, input, prefix.Length, 937, 'Δ');
                count = prefix.Length;
            }
            // Null slots in hashes are skipped here and in both later loops, so a caller can leave
            // entries empty.
            for (int i = 0; i < hashes.Length; i++)
            {
                if (hashes[i] == null) { continue; }
                MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(hashes[i], 786, '\u033B');
            }
            // Reads keep appending after any bytes already in input, including the prefix, until
            // the buffer holds exactly 1000 blocks. A short read ends the loop, so the leftover
            // bytes go only to the final block. A -1 from the source adds nothing.
            while ((count = count + Math.Max(0, source.ReadBlock(input, count, input.Length - count))) > 0)
            {
                // With an 8000-byte buffer and 20000 source bytes, two full passes run and the
                // third read leaves count at 4000. The loop then breaks with those 4000 bytes
                // still in input.
                if (count != input.Length)
                {
                    break;
                }
                // TransformBlock returns how many bytes it wrote, which can differ from count, so
                // only that many output bytes are written.
                written = ((ICryptoTransform) transform).TransformBlock(input, 0, count, output, 0);
                for (int i = 0; i < hashes.Length; i++)
                {
                    if (hashes[i] == null) { continue; }
                    // The hashes receive input, the bytes given to the transform, and not output.
                    HashBlockWriter.Q<HashAlgorithm>(hashes[i], input, 0, count, input, 0, 688, 720);
                }
                target.WriteRange(output, 0, written);
                // Resetting count makes the next read start again at offset 0, overwriting the
                // bytes just processed.
                count = 0;
            }
            // The leftover partial buffer, or nothing when count is 0, goes through
            // TransformFinalBlock, which also applies the PKCS7 padding step.
            target.Write(((ICryptoTransform) transform).TransformFinalBlock(input, 0, (count == -1) ? 0 : count));
            for (int i = 0; i < hashes.Length; i++)
            {
                if (hashes[i] == null) { continue; }
                // Each hash is finished with the same leftover bytes, so it covers the prefix plus
                // every source byte, in the same order the transform saw them.
                hashes[i].TransformFinalBlock(input, 0, (count == -1) ? 0 : count);
            }
        }

        /// <summary>
        /// Streams source to target with no prefix and no hashes. Each Read is expected to fill
        /// input; a short read, 0 or -1 ends the loop and is sent to TransformFinalBlock.
        /// </summary>
        public static void CopyRc2Stream(StreamWrapper source, StreamWrapper target, byte[] key, byte[] iv, int keySize)
        {
            object transform = null;
            if (Asn1Codec.SessionBase.FipsCompliant)
            {
                throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
            }
            SymmetricAlgorithm rc2 = new IntKeySchedule();
            CipherModeBase.ConfigureKeySize<SymmetricAlgorithm>(rc2, keySize, 474, 441);
            EncryptedContentCodec.ApplyPadding<SymmetricAlgorithm>(rc2, PaddingMode.PKCS7, 386, 'Ƽ');
            transform = AsnPublicKeyAlgorithm.i<SymmetricAlgorithm>(rc2, key, iv, 812, 826);
            byte[] input = new byte[((ICryptoTransform) transform).InputBlockSize * 1000];
            int count = 0;
            // A full read transforms immediately, while any smaller positive count breaks out so
            // those bytes become the final block.
            while ((count = source.Read(input)) > 0)
            {
                // A new output buffer is allocated on every pass rather than once before the loop.
                byte[] output = new byte[((ICryptoTransform) transform).OutputBlockSize * 1000];
                if (count == input.Length)
                {
                    int written = ((ICryptoTransform) transform).TransformBlock(input, 0, count, output, 0);
                    target.WriteRange(output, 0, written);
                }
                else
                {
                    break;
                }
            }
            // A count of -1 from the last Read is mapped to 0, so the final call gets an empty
            // range instead of a negative length.
            target.Write(((ICryptoTransform) transform).TransformFinalBlock(input, 0, (count == -1) ? 0 : count));
        }

        /// <summary>
        /// Builds the same RC2 transform as DecryptRc2 and returns only its InputBlockSize without
        /// processing any data. Callers can use it to size buffers before streaming.
        /// </summary>
        public static int GetRc2BlockSize(byte[] key, byte[] iv, int keySize)
        {
            if (Asn1Codec.SessionBase.FipsCompliant)
            {
                throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
            }
            SymmetricAlgorithm rc2 = new IntKeySchedule();
            CipherModeBase.ConfigureKeySize<SymmetricAlgorithm>(rc2, keySize, 447, 476);
            EncryptedContentCodec.ApplyPadding<SymmetricAlgorithm>(rc2, PaddingMode.PKCS7, 689, 'ʏ');
            object transform = 
                KeyParser.CreateEncryptorTransform<SymmetricAlgorithm>(rc2, key, iv, '{', 95);
            return ((ICryptoTransform) transform).InputBlockSize;
        }

        public Rc2Crypto()
        {
        }

        /// <summary>
        /// The generic value is converted to string, so any non-string argument fails the
        /// conversion. DateTime.ParseExact succeeds if value matches any entry in formats and
        /// throws FormatException otherwise.
        /// </summary>
        internal static DateTime ParseExactDate<TProvider, TFormat>(TFormat value, string[] formats, TProvider provider, DateTimeStyles styles, int key, char check)
        where TProvider: IFormatProvider
        where TFormat: class
        {
            return DateTime.ParseExact((string) (object) value, formats, provider, styles);
        }

        /// <summary>
        /// ReadElementContentAsString returns the text of the current element and moves the reader
        /// past its end tag.
        /// </summary>
        internal static string ReadXmlString<TReader>(TReader reader, char key, short check)
        where TReader: XmlReader
        {
            return reader.ReadElementContentAsString();
        }
    }

    /// <summary>
    /// Every method of this class throws the same exception whatever its arguments, so it provides
    /// RC4 members that can be called but never produce output.
    /// </summary>
    internal sealed class Rc4Stub
    {
        internal static char[] ScratchChars;

        public static byte[] EncryptRc4(byte[] data, byte[] key)
        {
            throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
        }

        public static byte[] DecryptRc4(byte[] data, byte[] key)
        {
            throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
        }

        public static void TransformRc4Stream(byte[] prefix, StreamWrapper source, StreamWrapper target, byte[] key, HashAlgorithm[] hashes)
        {
            throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
        }

        public static void CopyRc4Stream(StreamWrapper source, StreamWrapper target, byte[] key)
        {
            throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
        }

        public static int GetRc4BlockSize(byte[] data, byte[] key)
        {
            throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
        }

        public Rc4Stub()
        {
        }
    }
    
    internal sealed partial class SecureRandom
    {
        /// <summary>
        /// Created with the instance and given its generator in the constructor, so FillRandom can
        /// rely on Rng being set.
        /// </summary>
        private RandomSource holder = new RandomSource();

        public SecureRandom()
        {
            this.holder.Rng = new RNGCryptoServiceProvider();
        }

        /// <summary>
        /// Delegates to NamedValue.FillRandom with the held generator and the caller's buffer; the
        /// buffer length decides how many bytes are requested.
        /// </summary>
        public void FillRandom(byte[] buffer)
        {
            NamedValue.FillRandom<RandomNumberGenerator>(this.holder.Rng, buffer, 863, 874);
        }

        /// <summary>
        /// Draws 4 random bytes, keeps their low 28 bits and reduces them modulo max. For a
        /// positive max the result lies from 0 to max - 1, and a max of 0 throws
        /// DivideByZeroException.
        /// </summary>
        public int NextInt(int max)
        {
            byte[] bytes = new byte[4];
            FillRandom(bytes);
            // The bytes are joined big-endian; the mask clears the top 4 bits, so value is never
            // negative. For bytes FF FF FF FF the joined int is -1, and the mask turns it into
            // 268435455.
            long value = ((bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3]) & 268435455;
            // Because value is non-negative, the remainder is also non-negative even when max is
            // negative. With value 268435455 and max 10, the result is 5.
            int result = (int) (value % max);
            return result;
        }

        /// <summary>
        /// The name argument is converted to string before the lookup, and Encoding.GetEncoding
        /// throws when no encoding has that name.
        /// </summary>
        internal static Encoding GetEncodingByName<T0>(T0 name, char key, int check)
        where T0: class
        {
            return Encoding.GetEncoding((string) (object) name);
        }


        /// <summary>
        /// Reads column ordinal of the current row as an Int32 through the reader's own GetInt32.
        /// </summary>
        internal static int GetReaderInt32<T0>(T0 reader, int ordinal, short key, char check)
        where T0: DbDataReader
        {
            return reader.GetInt32(ordinal);
        }

        internal sealed class ParseState
        {
            internal char Delimiter;
            internal char Escape;
            internal TextBuilder Start;
            internal TextBuilder End;
            internal string Name;
            internal string Value;
            internal bool IsQuoted;
            internal bool IsEmpty;
            internal bool IsOpen;
            internal NamespaceDeclaration Owner;
            internal string Text;
            internal bool IsValid;
            internal bool IsComplete;

            internal ParseState()
            {
            }
        }

        /// <summary>The random number generator the bytes are drawn from.</summary>
        private sealed class RandomSource
        {
            internal RNGCryptoServiceProvider Rng;
        }
    }

    /// <summary>
    /// Static triple DES helpers that mirror the RC2 ones, except that they do not set a key size
    /// and do not check FIPS mode.
    /// </summary>
    internal sealed class TripleDesCrypto
    {
        public static byte[] DecryptTripleDes(byte[] data, byte[] key, byte[] iv)
        {
            object transform = null;
            // The algorithm comes from CryptoBridge by name and is cast straight to
            // SymmetricAlgorithm.
            SymmetricAlgorithm tripleDes = (SymmetricAlgorithm) CryptoBridge.CreateSymmetricAlgorithm("3des");
            EncryptedContentCodec.ApplyPadding<SymmetricAlgorithm>(tripleDes, PaddingMode.PKCS7, 271, 'ı');
            // ivCopy has the same length as iv and is filled by SettingsParser.O from iv. The
            // transform is given ivCopy, not the caller's array.
            byte[] ivCopy = new byte[iv.Length];
            SettingsParser.O<Array, Array>(iv, 0, ivCopy, 0, iv.Length, 'Ţ', 292);
            transform = KeyParser.CreateEncryptorTransform<SymmetricAlgorithm>(tripleDes, key, ivCopy, 'ˈ', 748);
            object result = ((ICryptoTransform) transform).TransformFinalBlock(data, 0, data.Length);
            return result as byte[];
        }

        /// <summary>
        /// Same setup as DecryptTripleDes, except that the transform comes from
        /// AsnPublicKeyAlgorithm.i.
        /// </summary>
        public static byte[] EncryptTripleDes(byte[] data, byte[] key, byte[] iv)
        {
            object transform = null;
            SymmetricAlgorithm tripleDes = (SymmetricAlgorithm) CryptoBridge.CreateSymmetricAlgorithm("3des");
            EncryptedContentCodec.ApplyPadding<SymmetricAlgorithm>(tripleDes, PaddingMode.PKCS7, 462, 'ǰ');
            byte[] ivCopy = new byte[iv.Length];
            SettingsParser.O<Array, Array>(iv, 0, ivCopy, 0, iv.Length, 'Ȅ', 578);
            transform = AsnPublicKeyAlgorithm.i<SymmetricAlgorithm>(tripleDes, key, ivCopy, 375, 353);
            object result = ((ICryptoTransform) transform).TransformFinalBlock(data, 0, data.Length);
            return result as byte[];
        }

        /// <summary>
        /// Follows the same read, transform, hash and finalize steps as TransformRc2Stream, with
        /// the same non-null requirements for prefix and hashes.
        /// </summary>
        public static void TransformTripleDesStream(byte[] prefix, StreamWrapper source, StreamWrapper target, byte[] key, byte[] iv, HashAlgorithm[] hashes)
        {
            object transform = null;
            SymmetricAlgorithm tripleDes = (SymmetricAlgorithm) CryptoBridge.CreateSymmetricAlgorithm("3des");
            EncryptedContentCodec.ApplyPadding<SymmetricAlgorithm>(tripleDes, PaddingMode.PKCS7, 730, 'ˤ');
            byte[] ivCopy = new byte[iv.Length];
            SettingsParser.O<Array, Array>(iv, 0, ivCopy, 0, iv.Length, '1', 119);
            transform = KeyParser.CreateEncryptorTransform<SymmetricAlgorithm>(tripleDes, key, ivCopy, 'Ϛ', 1022);
            byte[] input = new byte[((ICryptoTransform) transform).InputBlockSize * 1000];
            byte[] output = new byte[((ICryptoTransform) transform).OutputBlockSize * 1000];
            int count = 0;
            int written = 0;
            if (prefix.Length > 0)
            {
                MelmeTro.BeldeVio.ListOperations.s<Array, Array>(prefix, input, prefix.Length, 115, 'N');
                count = prefix.Length;
            }
            for (int index = 0; index < hashes.Length; index++)
            {
                if (hashes[index] == null) { continue; }
                MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(hashes[index], 357, 'Ō');
            }
            // The count accumulates across reads, so a read shorter than the space left ends the
            // loop and leaves that partial buffer for the final block.
            while ((count = count + Math.Max(0, source.ReadBlock(input, count, input.Length - count))) > 0)
            {
                if (count != input.Length)
                {
                    break;
                }
                written = ((ICryptoTransform) transform).TransformBlock(input, 0, count, output, 0);
                for (int index = 0; index < hashes.Length; index++)
                {
                    if (hashes[index] == null) { continue; }
                    HashBlockWriter.Q<HashAlgorithm>(hashes[index], input, 0, count, input, 0, 910, 1006);
                }
                target.WriteRange(output, 0, written);
                count = 0;
            }
            target.Write(((ICryptoTransform) transform).TransformFinalBlock(input, 0, (count == -1) ? 0 : count));
            for (int index = 0; index < hashes.Length; index++)
            {
                if (hashes[index] == null) { continue; }
                hashes[index].TransformFinalBlock(input, 0, (count == -1) ? 0 : count);
            }
        }

        /// <summary>
        /// Same full-buffer loop as CopyRc2Stream, using the triple DES transform built from
        /// ivCopy.
        /// </summary>
        public static void CopyTripleDesStream(StreamWrapper source, StreamWrapper target, byte[] key, byte[] iv)
        {
            object transform = null;
            SymmetricAlgorithm tripleDes = (SymmetricAlgorithm) CryptoBridge.CreateSymmetricAlgorithm("3des");
            EncryptedContentCodec.ApplyPadding<SymmetricAlgorithm>(tripleDes, PaddingMode.PKCS7, 473, 'ǧ');
            byte[] ivCopy = new byte[iv.Length];
            SettingsParser.O<Array, Array>(iv, 0, ivCopy, 0, iv.Length, '˶', 688);
            transform = AsnPublicKeyAlgorithm.i<SymmetricAlgorithm>(tripleDes, key, ivCopy, 537, 527);
            byte[] input = new byte[((ICryptoTransform) transform).InputBlockSize * 1000];
            int count = 0;
            while ((count = source.Read(input)) > 0)
            {
                byte[] output = new byte[((ICryptoTransform) transform).OutputBlockSize * 1000];
                if (count == input.Length)
                {
                    int written = ((ICryptoTransform) transform).TransformBlock(input, 0, count, output, 0);
                    target.WriteRange(output, 0, written);
                }
                else
                {
                    break;
                }
            }
            target.Write(((ICryptoTransform) transform).TransformFinalBlock(input, 0, (count == -1) ? 0 : count));
        }

        /// <summary>
        /// Builds the full triple DES transform just to read its InputBlockSize; no data is
        /// processed.
        /// </summary>
        public static int GetTripleDesBlockSize(byte[] key, byte[] iv)
        {
            object transform = null;
            SymmetricAlgorithm tripleDes = (SymmetricAlgorithm) CryptoBridge.CreateSymmetricAlgorithm("3des");
            EncryptedContentCodec.ApplyPadding<SymmetricAlgorithm>(tripleDes, PaddingMode.PKCS7, 94, '`');
            byte[] ivCopy = new byte[iv.Length];
            SettingsParser.O<Array, Array>(iv, 0, ivCopy, 0, iv.Length, 'ą', 323);
            transform = KeyParser.CreateEncryptorTransform<SymmetricAlgorithm>(tripleDes, key, ivCopy, 'Ϊ', 910);
            int blockSize = ((ICryptoTransform) transform).InputBlockSize;
            return blockSize;
        }

        public TripleDesCrypto()
        {
        }

        /// <summary>
        /// Convert.ToInt32 on an object returns 0 for null and throws when the value cannot be
        /// converted to an Int32.
        /// </summary>
        internal static int ToInt32Value<T0>(T0 value, short key, short check)
        {
            return Convert.ToInt32((object) value);
        }
    }
}
