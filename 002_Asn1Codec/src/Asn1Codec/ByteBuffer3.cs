using System;
using System.Text;

namespace Asn1Codec
{
    /// <summary>
    /// Growable byte buffer that is also used as a text builder: bytes [0, length) are the content,
    /// text goes in and out as UTF-8, and every index and length counts bytes.
    /// </summary>
    public partial class ByteBuffer3
    {
        private byte[] data;
        private int length;

        public ByteBuffer3()
        {
            this.data = new byte[256];
        }

        public ByteBuffer3(string text) : this()
        {
            this.x(text);
        }

        public ByteBuffer3(byte[] bytes) : this()
        {
            this.F(bytes);
        }

        public ByteBuffer3(byte[] bytes, int count) : this()
        {
            this.B(bytes, count);
        }

        private static byte[] Encode(string text)
        {
            return text == null ? new byte[0] : Encoding.UTF8.GetBytes(text);
        }

        private void Ensure(int extra)
        {
            if (this.length + extra > this.data.Length)
            {
                byte[] grown = new byte[Math.Max(this.data.Length * 2, this.length + extra)];
                Buffer.BlockCopy(this.data, 0, grown, 0, this.length);
                this.data = grown;
            }
        }

        // Length and content.
        public int Q() { return this.length; }
        public int GetLength() { return this.length; }
        public int Length() { return this.length; }
        public int Size() { return this.length; }

        public byte[] r()
        {
            byte[] result = new byte[this.length];
            Buffer.BlockCopy(this.data, 0, result, 0, this.length);
            return result;
        }
        public byte[] GetBytes() { return this.r(); }
        public byte[] ToArray() { return this.r(); }
        public byte[] ToBytes() { return this.r(); }

        public string o() { return Encoding.UTF8.GetString(this.data, 0, this.length); }
        public string GetText() { return this.o(); }
        public string GetString() { return this.o(); }
        public string ToText() { return this.o(); }
        public override string ToString() { return this.o(); }

        /// <summary>The bytes from start to the end.</summary>
        public byte[] hT(int start)
        {
            if (start > this.length) start = this.length;
            byte[] result = new byte[this.length - start];
            Buffer.BlockCopy(this.data, start, result, 0, result.Length);
            return result;
        }
        public byte[] hs(int start) { return this.hT(start); }
        public byte[] GetBytesFrom(int start) { return this.hT(start); }

        public char hx(int index) { return (char)this.data[index]; }
        public char CharAt(int index) { return this.hx(index); }
        public byte ByteAt(int index) { return this.data[index]; }

        public void N(int index, char value) { this.data[index] = (byte)value; }

        // Clearing and assigning.
        public ByteBuffer3 l() { this.length = 0; return this; }
        public ByteBuffer3 Clear() { return this.l(); }
        public ByteBuffer3 Reset() { return this.l(); }

        public ByteBuffer3 B(byte[] bytes, int count)
        {
            this.length = 0;
            return this.S(bytes, count);
        }
        public ByteBuffer3 Q(byte[] bytes, int count) { return this.B(bytes, count); }
        public ByteBuffer3 F(byte[] bytes) { return this.B(bytes, bytes == null ? 0 : bytes.Length); }
        public ByteBuffer3 SetBytes(byte[] bytes) { return this.F(bytes); }
        public ByteBuffer3 SetBytes(byte[] bytes, int count) { return this.B(bytes, count); }
        public ByteBuffer3 SetData(byte[] bytes) { return this.F(bytes); }
        public ByteBuffer3 SetData(byte[] bytes, int count) { return this.B(bytes, count); }
        public ByteBuffer3 x(string text) { return this.F(Encode(text)); }
        public ByteBuffer3 SetText(string text) { return this.x(text); }
        public ByteBuffer3 Assign(string text) { return this.x(text); }
        public ByteBuffer3 LoadText(string text) { return this.x(text); }
        public ByteBuffer3 hB(ByteBuffer3 other) { return this.B(other.data, other.length); }
        public ByteBuffer3 SetFrom(ByteBuffer3 other) { return this.hB(other); }
        public ByteBuffer3 CopyFrom(ByteBuffer3 other) { return this.hB(other); }
        public ByteBuffer3 Assign(ByteBuffer3 other) { return this.hB(other); }

        // Appending.
        public ByteBuffer3 S(byte[] bytes, int count)
        {
            if (count <= 0) return this;
            this.Ensure(count);
            Buffer.BlockCopy(bytes, 0, this.data, this.length, count);
            this.length += count;
            return this;
        }
        public ByteBuffer3 h(byte[] bytes) { return this.S(bytes, bytes.Length); }
        public ByteBuffer3 AppendBytes(byte[] bytes, int count) { return this.S(bytes, count); }
        public ByteBuffer3 AppendData(byte[] bytes, int count) { return this.S(bytes, count); }
        public ByteBuffer3 AppendData(byte[] bytes) { return this.h(bytes); }
        public ByteBuffer3 Append(byte[] bytes) { return this.h(bytes); }
        /// <summary>Appends the first count characters of text.</summary>
        public ByteBuffer3 h(string text, int count)
        {
            return this.l(text.Substring(0, Math.Min(count, text.Length)));
        }
        public ByteBuffer3 l(string text) { return this.h(Encode(text)); }
        public ByteBuffer3 Append(string text) { return this.l(text); }
        public ByteBuffer3 AppendText(string text) { return this.l(text); }
        public ByteBuffer3 Append(ByteBuffer3 other) { return this.S(other.data, other.length); }
        public ByteBuffer3 AppendBuffer(ByteBuffer3 other) { return this.Append(other); }
        public ByteBuffer3 P(byte value)
        {
            this.Ensure(1);
            this.data[this.length++] = value;
            return this;
        }
        public ByteBuffer3 AppendByte(byte value) { return this.P(value); }
        public ByteBuffer3 Y(char value) { return this.l(value.ToString()); }
        public ByteBuffer3 Append(char value) { return this.Y(value); }
        public ByteBuffer3 AppendChar(char value) { return this.Y(value); }
        public ByteBuffer3 d(long value) { return this.l(value.ToString()); }
        public ByteBuffer3 AppendNumber(long value) { return this.d(value); }
        public ByteBuffer3 AppendInt(long value) { return this.d(value); }
        public ByteBuffer3 AppendRepeated(int count, char value) { return this.l(new string(value, Math.Max(count, 0))); }
        /// <summary>Appends text in URL encoding.</summary>
        public ByteBuffer3 hc(string text) { return this.l(Uri.EscapeDataString(text ?? "")); }

        /// <summary>Puts count copies of value in front of the content.</summary>
        public ByteBuffer3 pk(int count, char value)
        {
            byte[] rest = this.r();
            this.x(new string(value, count));
            return this.h(rest);
        }

        /// <summary>Appends the Base64 form of the first count bytes.</summary>
        public ByteBuffer3 pG(byte[] bytes, int count) { return this.l(Convert.ToBase64String(bytes, 0, count)); }

        /// <summary>Decodes the Base64 content in place (white space is skipped).</summary>
        public ByteBuffer3 B()
        {
            StringBuilder text = new StringBuilder();
            foreach (char c in this.o())
            {
                if (!char.IsWhiteSpace(c)) text.Append(c);
            }
            return this.F(Convert.FromBase64String(text.ToString()));
        }

        // Cutting.
        /// <summary>Keeps the bytes [start, end).</summary>
        public ByteBuffer3 e(int start, int end)
        {
            Buffer.BlockCopy(this.data, start, this.data, 0, end - start);
            this.length = end - start;
            return this;
        }
        /// <summary>Drops the first start bytes.</summary>
        public ByteBuffer3 Q(int start) { return this.e(Math.Min(start, this.length), this.length); }
        public ByteBuffer3 hw(int count) { return this.Q(count); }
        public ByteBuffer3 RemoveLeading(int count) { return this.Q(count); }
        public ByteBuffer3 RemoveStart(int count) { return this.Q(count); }
        /// <summary>Keeps the first count bytes.</summary>
        public ByteBuffer3 hF(int count)
        {
            if (count < this.length) this.length = Math.Max(count, 0);
            return this;
        }
        /// <summary>Drops count bytes from the end, or keeps -count bytes from the end when count is negative.</summary>
        public ByteBuffer3 RemoveChars(int count)
        {
            return count >= 0 ? this.hF(this.length - count) : this.Q(this.length + count);
        }
        /// <summary>Drops trailing copies of value.</summary>
        public ByteBuffer3 hV(char value)
        {
            while (this.length > 0 && this.data[this.length - 1] == (byte)value) this.length--;
            return this;
        }
        public ByteBuffer3 e() { return this.x(this.o().Trim()); }
        public ByteBuffer3 i() { return this.e(); }
        public ByteBuffer3 Trim() { return this.e(); }
        public ByteBuffer3 v() { return this.x(this.o().ToLowerInvariant()); }
        public ByteBuffer3 ToUpper() { return this.x(this.o().ToUpperInvariant()); }
        public ByteBuffer3 ToUpperCase() { return this.ToUpper(); }
        public ByteBuffer3 pi(string search, string replacement) { return this.x(this.o().Replace(search, replacement)); }
        public ByteBuffer3 Replace(string search, string replacement) { return this.pi(search, replacement); }

        // Searching and comparing.
        private int Find(byte[] pattern, int start)
        {
            for (int i = Math.Max(start, 0); i + pattern.Length <= this.length; i++)
            {
                int j = 0;
                while (j < pattern.Length && this.data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }
        public int ph(string text, int start) { return this.Find(Encode(text), start); }
        public int hi(string text) { return this.ph(text, 0); }
        public int IndexOf(string text) { return this.hi(text); }
        public int IndexOfFrom(string text, int start) { return this.ph(text, start); }
        public int hk(char value) { return this.hi(value.ToString()); }
        public bool hr(string text) { return this.hi(text) >= 0; }
        public bool Contains(string text) { return this.hr(text); }
        public bool hl(string text)
        {
            byte[] prefix = Encode(text);
            return prefix.Length <= this.length && this.Find(prefix, 0) == 0;
        }
        public bool StartsWith(string text) { return this.hl(text); }
        public int hd(char value)
        {
            int count = 0;
            for (int i = 0; i < this.length; i++)
            {
                if (this.data[i] == (byte)value) count++;
            }
            return count;
        }
        public bool z(byte[] bytes, int count)
        {
            if (count != this.length) return false;
            for (int i = 0; i < count; i++)
            {
                if (this.data[i] != bytes[i]) return false;
            }
            return true;
        }
        public bool hh(byte[] bytes) { return this.z(bytes, bytes.Length); }
        public bool EqualsBytes(byte[] bytes, int count) { return this.z(bytes, count); }
        public bool c(string text) { return this.o() == (text ?? ""); }
        public bool EqualsText(string text) { return this.c(text); }
        public bool J(string text) { return string.Equals(this.o(), text, StringComparison.OrdinalIgnoreCase); }

        /// <summary>Ordinal comparison of two strings: below, at or above zero.</summary>
        public static int pQ(string first, string second) { return string.CompareOrdinal(first, second); }

        public static bool AreEqual(byte[] first, byte[] second)
        {
            if (first.Length != second.Length) return false;
            for (int i = 0; i < first.Length; i++)
            {
                if (first[i] != second[i]) return false;
            }
            return true;
        }

        public static bool EndsWith(byte[] bytes, byte[] suffix)
        {
            if (suffix.Length > bytes.Length) return false;
            for (int i = 0; i < suffix.Length; i++)
            {
                if (bytes[bytes.Length - suffix.Length + i] != suffix[i]) return false;
            }
            return true;
        }

        /// <summary>Whether the content ends with the text's bytes.</summary>
        public bool z(string text)
        {
            byte[] suffix = Encode(text);
            if (suffix.Length > this.length) return false;
            for (int i = 0; i < suffix.Length; i++)
            {
                if (this.data[this.length - suffix.Length + i] != suffix[i]) return false;
            }
            return true;
        }
        /// <summary>Makes the content upper case, in place.</summary>
        public ByteBuffer3 P() { return this.x(this.o().ToUpperInvariant()); }

        // The names the XML signature classes (DigestPipe, TransformPipe, KeyInfoBuilder) call them by.
        public string GetValue() { return this.o(); }
        public ByteBuffer3 Set(string text) { return this.x(text); }
        public bool Matches(string text) { return this.J(text); }
        /// <summary>Keeps the first count bytes.</summary>
        public ByteBuffer3 Truncate(int count) { return this.e(0, System.Math.Min(count, this.length)); }
    }
}
