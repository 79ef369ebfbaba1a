using kwo170n;
namespace APIServer.Cms
{
    internal sealed class ExplicitTaggedContent : BerElement
    {
        internal BerElement inner = null;

        public ExplicitTaggedContent()
        {
            x = 160;
        }

        public ExplicitTaggedContent(int tag)
        {
            x = tag;
        }

        public override void GF(BerEncodingBuffer output)
        {
            object encoder = new BerEncodingBuffer();
            inner.GF(encoder as BerEncodingBuffer);
            (encoder as BerEncodingBuffer).Hc(x);
            output.HY((encoder as BerEncodingBuffer).Jt());
        }

        public override int Ye(byte[] data, int offset)
        {
            int result;
            if (P)
            {
                result = offset;
            }
            else
            {
                offset = base.Ye(data, offset);
                if (inner == null)
                {
                    inner = new BerElement();
                }
                offset = inner.Ye(data, offset);
                if (!inner.P)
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

        public int ReadInner(byte[] data, int offset, BerElement content)
        {
            offset = base.Ye(data, offset);
            int result;
            if (inner == null)
            {
                inner = content;
            }
            offset = inner.Ye(data, offset);
            if (!inner.P)
            {
                result = offset;
            }
            else
            {
                offset = E(data, offset);
                result = offset;
            }
            return result;
        }

        protected internal override int Yc(byte[] data, int offset)
        {
            int result = offset;
            return result;
        }
    }
}
