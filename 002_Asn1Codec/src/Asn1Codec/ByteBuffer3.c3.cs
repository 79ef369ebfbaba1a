using System;

namespace Asn1Codec
{
    public partial class ByteBuffer3
    {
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
    }
}
