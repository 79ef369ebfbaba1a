using kwo170n;
namespace APIServer.Cms
{
    internal sealed class ElementPairSequence : BerElement
    {
        internal TimeElement first = new TimeElement();

        internal TimeElement second = new TimeElement();

        public ElementPairSequence()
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
    }
}
