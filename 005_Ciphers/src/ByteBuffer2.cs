/*
 * Keeps a growable byte array with a logical length, so callers can fill it, append to it, cut
 * ranges out, search and replace byte patterns, and turn its bytes back into text. The live bytes
 * are the first count bytes of storage.w, and the array is usually longer. EnsureCapacity swaps in
 * a larger array whenever an append or a replace needs more room. Static helpers such as FindFrom,
 * LastIndexOfFrom and CopyRange work on plain arrays and also back the instance search and copy
 * methods. Text goes in and out through the encoding field, except in PopLastString, which passes
 * "utf-8" itself.
 */
using System.Text;

namespace Ciphers
{
    internal class ByteBuffer2
    {
        public static byte[] EmptyBytes = new byte[0];

        /// <summary>
        /// Top-bit patterns of UTF-8 lead bytes for sequences of 2 to 6 bytes. PopLastString tests
        /// them from longest to shortest, so a match at index m-1 means m continuation bytes should
        /// follow.
        /// </summary>
        private static byte[] leadByteMasks = new byte[] {(byte) 192, (byte) 224, (byte) 240, (byte) 248, (byte) 252};

        /// <summary>
        /// storage.w holds the bytes. storage.u is the size Reset restores, or -1 for none.
        /// </summary>
        private ByteStorage storage = new ByteStorage();

        /// <summary>
        /// Number of valid bytes at the start of storage.w. Anything past it is leftover and
        /// ignored.
        /// </summary>
        private int count;

        private string encoding = "utf-8";

        /// <summary>
        /// Read only by EnsureCapacity, after it has grown the array.
        /// </summary>
        private bool fixedSize = false;

        public void SetFixedSize(bool e)
        {
            this.fixedSize = e;
        }

        public ByteBuffer2()
        {
            this.storage.w = new byte[256];
            this.storage.u = -1;
        }

        public ByteBuffer2(string e) : this(ExpressionEvaluator.xh(e))
        {
        }

        public ByteBuffer2(byte[] e) : this(e, 0, e.Length)
        {
        }

        public ByteBuffer2(byte[] e, int i, int k)
        {
            this.storage.w = new byte[256];
            this.storage.u = -1;
            this.SetContents(e, i, k);
        }

        /// <summary>
        /// Sets u to this size, so Reset shrinks back to exactly this capacity after any growth.
        /// The other constructors set -1 and keep whatever array they end up with.
        /// </summary>
        public ByteBuffer2(int e)
        {
            this.storage.w = new byte[e];
            this.storage.u = e;
        }

        public ByteBuffer2 SetEncoding(string e)
        {
            this.encoding = e;
            return this;
        }

        /// <summary>
        /// Empties the buffer. A fresh array is made only for a buffer built with an explicit size,
        /// and only if growth changed its length. Otherwise the old bytes stay in the array and
        /// count 0 hides them.
        /// </summary>
        public void Reset()
        {
            this.count = 0;
            var e = this.storage.u == -1 || this.storage.w.Length == this.storage.u;
            if (!e)
            {
                this.storage.w = new byte[this.storage.u];
            }
        }

        /// <summary>
        /// Copies k bytes of e from offset i to the start of the buffer, dropping what was there.
        /// The existing array is reused only when it is strictly longer than k. When k is equal to
        /// its length or larger, CopyRange makes an exact-size array, so the next append must grow.
        /// </summary>
        public ByteBuffer2 SetContents(byte[] e, int i, int k)
        {
            if (this.storage.w.Length > k)
            {
                ArrayUtil.m(e, i, this.storage.w, 0, k);
            }
            else
            {
                this.storage.w = ByteBuffer2.CopyRange(e, i, k);
            }
            this.count = k;
            return this;
        }

        public ByteBuffer2 AssignPrefix(byte[] e, int i)
        {
            return this.SetContents(e, 0, i);
        }

        public ByteBuffer2 SetBytes(byte[] e)
        {
            return this.AssignPrefix(e, e.Length);
        }

        public ByteBuffer2 SetText(string e)
        {
            return this.SetBytes(ExpressionEvaluator.JJ(e, this.encoding));
        }

        /// <summary>
        /// Either path leaves the old contents followed by e. On an empty buffer SetBytes takes e
        /// in place of the contents, and otherwise e is appended.
        /// </summary>
        public ByteBuffer2 Replace(byte[] e)
        {
            return this.count == 0 ? this.SetBytes(e) : this.Assign(e);
        }

        /// <summary>
        /// k is a length here, but Append takes an end index, hence i + k.
        /// </summary>
        public ByteBuffer2 Put(byte[] e, int i, int k)
        {
            return this.count == 0 ? this.SetContents(e, i, k) : this.Append(e, i, i + k);
        }

        public ByteBuffer2 SetFrom(ByteBuffer2 e)
        {
            this.Assign(e.ToArray());
            return this;
        }

        public ByteBuffer2 AssignText(string e)
        {
            return this.Assign(ExpressionEvaluator.JJ(e, this.encoding));
        }

        public ByteBuffer2 Assign(byte[] e)
        {
            return this.Append(e, 0, e.Length);
        }

        /// <summary>
        /// i and k are the start and exclusive end in e, so k - i bytes are added after count. A
        /// null e is ignored.
        /// </summary>
        public ByteBuffer2 Append(byte[] e, int i, int k)
        {
            if (e != null)
            {
                var length = k - i;
                this.EnsureCapacity(length);
                ArrayUtil.m(e, i, this.storage.w, this.count, length);
                this.count += length;
            }
            return this;
        }

        public ByteBuffer2 AppendByte(byte e)
        {
            this.EnsureCapacity(1);
            this.storage.w[this.count++] = e;
            return this;
        }

        /// <summary>
        /// Drops bytes [e, i) and closes the gap with the tail, so count 10 with (2, 5) leaves 7
        /// bytes. A range that is empty, reversed or past count leaves the buffer unchanged.
        /// </summary>
        public ByteBuffer2 RemoveRange(int e, int i)
        {
            if (0 <= e && e < i && i <= this.count)
            {
                ArrayUtil.m(this.storage.w, i, this.storage.w, e, this.count - i);
                this.count -= i - e;
            }
            return this;
        }

        public ByteBuffer2 RemoveFrom(int e)
        {
            return this.RemoveRange(e, this.count);
        }

        /// <summary>
        /// Replaces each occurrence of e at or after offset k with i, and does so only when k lies
        /// inside [0, count).
        /// </summary>
        public ByteBuffer2 ReplaceFrom(byte[] e, byte[] i, int k)
        {
            if (0 <= k && k < this.count)
            {
                while (true)
                {
                    var l = this.IndexOfAt(e, k);
                    if (l == -1)
                    {
                        break;
                    }
                    // m is where the bytes after the match start, o is where they must start once
                    // the replacement is in, and q is the size change. A 2-byte pattern, a 5-byte
                    // replacement and a match at 4 give m 6, o 9 and q 3. A negative q shrinks the
                    // content, and EnsureCapacity then does not grow.
                    var m = l + e.Length;
                    var o = l + i.Length;
                    var q = o - m;
                    this.EnsureCapacity(q);
                    ArrayUtil.m(this.storage.w, m, this.storage.w, o, this.count - m);
                    ArrayUtil.m(i, 0, this.storage.w, l, i.Length);
                    // Resuming after the inserted bytes stops a replacement that contains the
                    // pattern from being matched again without end. An empty pattern never matches
                    // in FindFrom, so the loop ends at once.
                    k = l + i.Length;
                    this.count += q;
                }
            }
            return this;
        }

        public ByteBuffer2 ReplaceAll(byte[] e, byte[] i)
        {
            return this.ReplaceFrom(e, i, 0);
        }

        /// <summary>
        /// Grows only when count + e exceeds the array, to that need plus a quarter: count 256 and
        /// e 1 give 257 + 64 = 321. Only the first count bytes are carried over. A reference taken
        /// earlier through GetBuffer still points at the old array.
        /// </summary>
        private void EnsureCapacity(int e)
        {
            var i = this.count + e;
            if (this.storage.w.Length < i)
            {
                var k = new byte[i + i / 4];
                ArrayUtil.m(this.storage.w, 0, k, 0, this.count);
                this.storage.w = k;
                if (this.fixedSize)
                {
                    CompositeEncoder.CollectGarbage(836, 789);
                }
            }
        }

        /// <summary>
        /// An empty prefix matches any array.
        /// </summary>
        public static bool StartsWith(byte[] e, byte[] i)
        {
            if (e.Length < i.Length)
            {
                return false;
            }
            for (var k = 0; k < i.Length; k++)
            {
                if (e[k] != i[k])
                {
                    return false;
                }
            }
            return true;
        }

        public static bool EndsWith(byte[] e, byte[] i)
        {
            if (e.Length < i.Length)
            {
                return false;
            }
            // k counts back from the end, so both arrays are compared from their last byte.
            for (var k = 1; k <= i.Length; k++)
            {
                if (e[e.Length - k] != i[i.Length - k])
                {
                    return false;
                }
            }
            return true;
        }

        public static int IndexOf(byte[] e, byte[] i, int k)
        {
            return ByteBuffer2.FindFrom(e, i, k, e.Length);
        }

        /// <summary>
        /// Searches e in [k, l) for i. m is one past the last start at which i still fits, so l 10
        /// and a 3-byte i try starts up to 7. An empty i, or one longer than the range, gives -1.
        /// Each candidate start is checked on the first byte before the rest.
        /// </summary>
        public static int FindFrom(byte[] e, byte[] i, int k, int l)
        {
            var m = l - i.Length + 1;
            if (i.Length != 0 && 0 <= m)
            {
                var o = i[0];
                for (var q = k; q < m; q++)
                {
                    if (e[q] == o)
                    {
                        var r = 1;
                        for (; r < i.Length; r++)
                        {
                            if (e[q + r] != i[r])
                            {
                                break;
                            }
                        }
                        if (r == i.Length)
                        {
                            return q;
                        }
                    }
                }
            }
            return -1;
        }

        public static int IndexOf(byte[] e, byte[] i)
        {
            return ByteBuffer2.FindFrom(e, i, 0, e.Length);
        }

        public int IndexOfAt(byte[] e, int i)
        {
            return ByteBuffer2.FindFrom(this.storage.w, e, i, this.count);
        }

        /// <summary>
        /// i and k are passed through as start and exclusive end, unlike IndexOfAt, which stops at
        /// count.
        /// </summary>
        public int IndexOfIn(byte[] e, int i, int k)
        {
            return ByteBuffer2.FindFrom(this.storage.w, e, i, k);
        }

        public int IndexOfBytes(byte[] e)
        {
            return ByteBuffer2.FindFrom(this.storage.w, e, 0, this.count);
        }

        /// <summary>
        /// k is the last index a match may end at and becomes the last possible start. l is an
        /// exclusive lower bound, so -1 lets the scan reach index 0. A 10-byte e and a 3-byte i
        /// from LastIndexOf make k 7 and try starts 7 down to 0, returning the highest match.
        /// </summary>
        public static int LastIndexOfFrom(byte[] e, byte[] i, int k, int l)
        {
            k -= i.Length - 1;
            if (k >= 0)
            {
                byte m = i[0];
                for (int o = k; o > l; o--)
                {
                    if (e[o] == m)
                    {
                        int q;
                        for (q = 1; q < i.Length; q++)
                        {
                            if (e[o + q] != i[q])
                            {
                                break;
                            }
                        }
                        if (q == i.Length)
                        {
                            return o;
                        }
                    }
                }
            }
            return -1;
        }

        public static int LastIndexOf(byte[] e, byte[] i)
        {
            return ByteBuffer2.LastIndexOfFrom(e, i, e.Length - 1, -1);
        }

        /// <summary>
        /// i is the last index a match may end at, not a start position.
        /// </summary>
        public int LastIndexOfAt(byte[] e, int i)
        {
            return ByteBuffer2.LastIndexOfFrom(this.storage.w, e, i, -1);
        }

        public int LastIndexOfBytes(byte[] e)
        {
            return ByteBuffer2.LastIndexOfFrom(this.storage.w, e, this.count - 1, -1);
        }

        public byte ByteAt(int e)
        {
            return this.storage.w[e];
        }

        public byte[] ToArray()
        {
            byte[] e = new byte[this.count];
            ArrayUtil.m(this.storage.w, 0, e, 0, this.count);
            return e;
        }

        /// <summary>
        /// i is an exclusive end, so the result holds i - e bytes.
        /// </summary>
        public byte[] Slice(int e, int i)
        {
            byte[] result = new byte[i - e];
            ArrayUtil.m(this.storage.w, e, result, 0, i - e);
            return result;
        }

        public byte[] SliceFrom(int e)
        {
            return this.Slice(e, this.count);
        }

        public int GetLength()
        {
            return this.count;
        }

        /// <summary>
        /// Returns the backing array itself, which is usually longer than the content. Pair it with
        /// GetLength, and expect it to be replaced once the buffer grows.
        /// </summary>
        public byte[] GetBuffer()
        {
            return this.storage.w;
        }

        /// <summary>
        /// A null on either side gives false, even when both are null.
        /// </summary>
        public static bool ContentEquals(byte[] e, byte[] i)
        {
            if (e == null || i == null || e.Length != i.Length)
            {
                return false;
            }
            for (var k = 0; k < e.Length; k++)
            {
                if (e[k] != i[k])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Negative offsets count as 0. Both arrays must have the same number of bytes left after
        /// their offsets before m bytes are compared: length 8 at offset 2 and length 6 at offset 0
        /// both leave 6.
        /// </summary>
        public static bool RegionEquals(byte[] e, int i, byte[] k, int l, int m)
        {
            if (e == null || k == null)
            {
                return false;
            }
            if (i < 0)
            {
                i = 0;
            }
            if (l < 0)
            {
                l = 0;
            }
            if (e.Length - i != k.Length - l)
            {
                return false;
            }
            for (var o = 0; o < m; o++)
            {
                if (e[i + o] != k[l + o])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gives the index of the first candidate equal to e, or -1. A null e never matches.
        /// </summary>
        public static int FindFirstMatch(byte[] e, byte[][] i)
        {
            for (var k = 0; k < i.Length; k++)
            {
                if (ByteBuffer2.ContentEquals(e, i[k]))
                {
                    return k;
                }
            }
            return -1;
        }

        /// <summary>
        /// Clamps the range into e, with the start kept in [0, Length] and the count cut to what
        /// remains. Length 5, start 3 and count 10 give 2 bytes. A null e returns the shared
        /// EmptyBytes array.
        /// </summary>
        public static byte[] CopyRange(byte[] e, int i, int k)
        {
            if (e == null)
            {
                return ByteBuffer2.EmptyBytes;
            }
            if (i < 0)
            {
                i = 0;
            }
            else if (i > e.Length)
            {
                i = e.Length;
            }
            if (k < 0)
            {
                k = 0;
            }
            if (i + k > e.Length)
            {
                k = e.Length - i;
            }
            return ByteBuffer2.CopyBytes(e, i, k);
        }

        private static byte[] CopyBytes(byte[] e, int i, int k)
        {
            byte[] result = new byte[k];
            ArrayUtil.m(e, i, result, 0, k);
            return result;
        }

        /// <summary>
        /// Returns the text for all bytes up to any unfinished UTF-8 character at the end, and
        /// keeps that character's trailing bytes for a later append. An empty buffer returns "" and
        /// stays unchanged.
        /// </summary>
        public string PopLastString()
        {
            var e = 0;
            var i = 0;

            if (this.count == 0)
            {
                return "";
            }

            // Walks back from the last byte, with e counting the continuation bytes passed so far,
            // and an ASCII byte ends the walk with i 0. A lead byte that needs m continuation
            // bytes sets i to 0 if exactly m follow it, and otherwise to e + 1 so the lead and its
            // followers stay. Ending E2 82: 82 is skipped, then E2 matches 224 with m 2 and e 1,
            // so i is 2. Ending E2 82 AC gives e 2 and i 0.
            do
            {
                var k = this.storage.w[this.count - 1 - e];
                if ((k & 128) == 0)
                {
                    break;
                }

                var found = false;
                for (var m = leadByteMasks.Length; m > 0; m--)
                {
                    if ((k & leadByteMasks[m - 1]) == leadByteMasks[m - 1])
                    {
                        i = m - e == 0 ? 0 : e + 1;
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    break;
                }
            }
            while (++e < this.count);

            // Only the first count - i bytes are passed, with "utf-8", and then removed from the
            // front, so the kept i bytes become the whole content.
            var o = ExpressionEvaluator.Q(this.storage.w, 0, this.count - i, "utf-8");
            this.RemoveRange(0, this.count - i);
            return o;
        }

        public string ToStringValue()
        {
            // Passes only the first count bytes, and does not use the encoding field.
            return FrameDecoder.DecodeText<Encoding>(Md5Hasher.SelectEncoding(340, 'ų'),
                this.storage.w, 0, this.count, 856, 796);
        }

        /// <summary>
        /// e and i are the start and exclusive end in the backing array, passed with the encoding
        /// field.
        /// </summary>
        public string GetTextRange(int e, int i)
        {
            return ExpressionEvaluator.Q(this.storage.w, e, i - e, this.encoding);
        }

        public string GetText()
        {
            return ExpressionEvaluator.Q(this.storage.w, 0, this.count, this.encoding);
        }
    }
}
