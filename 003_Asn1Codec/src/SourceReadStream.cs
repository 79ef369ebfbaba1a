/*
 * Adapts a bit buffer into a byte stream: each ReadByte asks the refiller for more input when the
 * buffer is empty, then returns the next 8 bits as one value.
 */
namespace Asn1Codec
{
    internal sealed class SourceReadStream : StreamAdapter
    {
        private BitInputBuffer bits = null;
        private InputRefiller refiller = null;

        public SourceReadStream(BitInputBuffer bits, InputRefiller refiller)
        {
            this.bits = bits;
            this.refiller = refiller;
        }

        public override int ReadByte()
        {
            int value;
            if (this.bits.IsEmpty())
            {
                this.refiller.Refill();
            }
            value = this.bits.ReadBits(8);
            return value;
        }
    }
}
