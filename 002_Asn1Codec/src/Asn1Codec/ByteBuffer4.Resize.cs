using System;

namespace Asn1Codec
{
    public partial class ByteBuffer4
    {
        /// <summary>Sets the content's length: cut, or grown with zero bytes.</summary>
        public void vT(int length)
        {
            if (length > this.count)
            {
                this.Ensure(length - this.count);
                Array.Clear(this.data, this.count, length - this.count);
            }
            this.count = Math.Max(length, 0);
        }
    }
}
