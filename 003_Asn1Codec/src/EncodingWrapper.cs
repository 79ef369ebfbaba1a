/*
 * Adapts a wrapped Encoding to the Encoding base class. Each override passes the stored encoding
 * and its own arguments to a static helper and returns that helper's result. The preamble is
 * either produced the same way or left empty, depending on a flag fixed at construction. The class
 * also holds two small generic helpers for a control and a web response, and a nested struct of
 * cipher fields.
 */
using System;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Net;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
    internal sealed class EncodingWrapper : Encoding
    {
        private bool emitPreamble;
        private EntryCache.EncodingHolder holder;
        /// <summary>
        /// The encoding is stored as passed, with no null check here, and withPreamble alone
        /// decides whether GetPreamble returns any bytes.
        /// </summary>
        public EncodingWrapper(Encoding encoding, bool withPreamble)
        {
            holder = new EntryCache.EncodingHolder();
            holder.Encoding = null;
            emitPreamble = false;
            holder.Encoding = encoding;
            emitPreamble = withPreamble;
        }
        /// <summary>
        /// Shorthand that never emits a preamble.
        /// </summary>
        internal EncodingWrapper(Encoding encoding)
            : this(encoding, false)
        {
        }
        /// <summary>
        /// With the flag off this returns Defaults.EmptyBytes; otherwise it returns the helper's
        /// result for the wrapped encoding, and because of the as cast a result that is not a byte
        /// array comes back as null.
        /// </summary>
        public override byte[] GetPreamble()
        {
            object preamble;
            bool skipPreamble = !emitPreamble;
            if (!skipPreamble)
            {
                preamble = SignaturePacket.GetEncodingPreamble<Encoding>(holder.Encoding, 'Ϲ', 926);
            }
            else
            {
                preamble = Defaults.EmptyBytes;
            }
            return preamble as byte[];
        }
        /// <summary>
        /// This and the five overrides below are the abstract members of Encoding, so the base
        /// class's other overloads, such as those taking strings, reach the wrapped encoding
        /// through these same calls.
        /// </summary>
        public override int GetByteCount(char[] chars, int index, int count)
        {
            int result = ByteCounter.Count<Encoding>(holder.Encoding, chars, index, count, 898, 'ΰ');
            return result;
        }
        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
        {
            int result = NntpSession.EncodeBytes<Encoding>(holder.Encoding, chars, charIndex, charCount, bytes, byteIndex, 'ɣ', 536);
            return result;
        }
        public override int GetCharCount(byte[] bytes, int index, int count)
        {
            int result = StateCipherTransform.CountChars<Encoding>(holder.Encoding, bytes, index, count, 'Ů', 299);
            return result;
        }
        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            int result = VersionHelper.GetCharsFromEncoding<Encoding>(holder.Encoding, bytes, byteIndex, byteCount, chars, charIndex, 'Ż', 314);
            return result;
        }
        public override int GetMaxByteCount(int charCount)
        {
            int result = ArticleInfo.GetByteLimit<Encoding>(holder.Encoding, charCount, 981, 938);
            return result;
        }
        public override int GetMaxCharCount(int byteCount)
        {
            int result = CreationTimePacket.MaxCharCount<Encoding>(holder.Encoding, byteCount, 315, 290);
            return result;
        }
        /// <summary>
        /// Generic over any Control subclass, so callers need no cast; assigns the flag to
        /// AutoSize.
        /// </summary>
        internal static void SetAutoSize<T0>(T0 control, bool autoSize, char tag, int check) where T0 : Control
        {
            control.AutoSize = autoSize;
        }
        internal static WebHeaderCollection GetHeaders<T0>(T0 response, short tag, int check) where T0 : WebResponse
        {
            return response.Headers;
        }
        /// <summary>
        /// Auto layout lets the runtime order these fields as it chooses, so code must not rely on
        /// a fixed memory layout of this struct.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        internal struct CipherState
        {
            internal string Name;
            internal int Mode;
            internal int Rounds;
            internal int Padding;
            internal string Label;
            internal HmacAlgorithmBase Config;
            internal byte[] Key;
            internal System.Security.Cryptography.SymmetricAlgorithm Algorithm;
            internal System.Security.Cryptography.ICryptoTransform Transform;
            internal byte[] Iv;
            internal int Length;
        }
    }
}
