using System;
using System.Text;

namespace Asn1Codec
{
    /// <summary>
    /// Growable byte buffer for key, tag and frame bytes: bytes [0, Length) are the content.
    /// </summary>
    public partial class ByteBuffer4
    {
        private byte[] data = new byte[64];
        private int count;

        public ByteBuffer4()
        {
        }

        public ByteBuffer4(byte[] bytes)
        {
            this.d(bytes);
        }

        private void Ensure(int extra)
        {
            if (this.count + extra > this.data.Length)
            {
                byte[] grown = new byte[Math.Max(this.data.Length * 2, this.count + extra)];
                Buffer.BlockCopy(this.data, 0, grown, 0, this.count);
                this.data = grown;
            }
        }

        public int F() { return this.count; }
        public int GetLength() { return this.count; }
        public int Length { get { return this.count; } }

        public byte[] i()
        {
            byte[] result = new byte[this.count];
            Buffer.BlockCopy(this.data, 0, result, 0, this.count);
            return result;
        }
        public byte[] GetBytes() { return this.i(); }
        public byte[] ToArray() { return this.i(); }
        public byte[] GetBytesFrom(int start)
        {
            byte[] result = new byte[Math.Max(this.count - start, 0)];
            Buffer.BlockCopy(this.data, start, result, 0, result.Length);
            return result;
        }
        public byte ByteAt(int index) { return this.data[index]; }

        public void e() { this.count = 0; }
        public void Clear() { this.e(); }
        public void Reset() { this.e(); }

        public void d(byte[] bytes)
        {
            this.count = 0;
            this.v(bytes);
        }
        public void d(byte[] bytes, int length) { this.SetBytes(bytes, length); }
        public void SetBytes(byte[] bytes) { this.d(bytes); }
        public void SetData(byte[] bytes) { this.d(bytes); }
        public void CopyFrom(byte[] bytes) { this.d(bytes); }
        public void SetBytes(byte[] bytes, int length)
        {
            this.count = 0;
            this.h(bytes, length);
        }
        public void CopyFrom(byte[] bytes, int length) { this.SetBytes(bytes, length); }
        public void SetText(string text) { this.d(Encoding.UTF8.GetBytes(text)); }

        public void h(byte[] bytes, int length) { this.WriteBytesRange(bytes, 0, length); }
        public void v(byte[] bytes) { this.h(bytes, bytes.Length); }
        public void Append(byte[] bytes) { this.v(bytes); }
        public void Append(byte[] bytes, int length) { this.h(bytes, length); }
        public void AppendBytes(byte[] bytes, int length) { this.h(bytes, length); }
        public void AppendRange(byte[] bytes, int length) { this.h(bytes, length); }
        public void WriteBytes(byte[] bytes) { this.v(bytes); }
        public void WriteBytesRange(byte[] bytes, int offset, int length)
        {
            if (length <= 0) return;
            this.Ensure(length);
            Buffer.BlockCopy(bytes, offset, this.data, this.count, length);
            this.count += length;
        }
        public void Q(byte value)
        {
            this.Ensure(1);
            this.data[this.count++] = value;
        }
        public void WriteByte(byte value) { this.Q(value); }

        /// <summary>The first length bytes.</summary>
        public byte[] vv(int length)
        {
            byte[] result = new byte[length];
            Buffer.BlockCopy(this.data, 0, result, 0, length);
            return result;
        }
        /// <summary>Drops the first length bytes.</summary>
        public void vw(int length)
        {
            length = Math.Min(length, this.count);
            Buffer.BlockCopy(this.data, length, this.data, 0, this.count - length);
            this.count -= length;
        }
        public void RemoveLeading(int length) { this.vw(length); }
    }
}
