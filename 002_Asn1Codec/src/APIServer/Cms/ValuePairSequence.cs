using kwo170n;
namespace APIServer.Cms
{
    internal sealed class ValuePairSequence : BerElement
    {
        public ValuePairSequence()
        {
            x = 48;
        }

        public override void GF(BerEncodingBuffer output)
        {
            object encoder = new BerEncodingBuffer();
            first.GF(encoder as BerEncodingBuffer);
            second.GF(encoder as BerEncodingBuffer);
            (encoder as BerEncodingBuffer).Hc(x);
            output.HY((encoder as BerEncodingBuffer).Jt());
        }

        protected internal override int Yc(byte[] data, int offset)
        {
            offset = first.Ye(data, offset);
            int result;
            if (!first.P)
            {
                result = offset;
            }
            else
            {
                offset = second.Ye(data, offset);
                if (!second.P)
                {
                    result = offset;
                }
                else
                {
                    offset = E(data, offset);
                    result = offset;
                }
            }
            return result;
        }

        internal IntegerBytesElement first = new IntegerBytesElement();

        internal IntegerBytesElement second = new IntegerBytesElement();
    }
}
