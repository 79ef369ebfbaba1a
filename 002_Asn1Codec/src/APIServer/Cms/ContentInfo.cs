using kwo170n;

namespace APIServer.Cms
{
    internal sealed class ContentInfo : BerElement
    {
        public ContentInfo()
        {
            x = 48;
        }

        public ContentInfo(IContentSink stream)
        {
            contentStream = stream;
            x = 48;
        }

        public override void GF(BerEncodingBuffer output)
        {
            object encoder = new BerEncodingBuffer();
            contentType.GF(encoder as BerEncodingBuffer);
            if (content.K())
            {
                content.GF(encoder as BerEncodingBuffer);
            }
            (encoder as BerEncodingBuffer).Hc(x);
            output.HY((encoder as BerEncodingBuffer).Jt());
        }

        protected internal override int Yc(byte[] data, int offset)
        {
            offset = contentType.Ye(data, offset);
            int result;
            if (!contentType.P)
            {
                result = offset;
            }
            else
            {
                int end = contentType.q + contentType.m;
                if (M)
                {
                    if (offset + 1 >= data.Length)
                    {
                        result = offset;
                        return result;
                    }
                    if (B(data, offset) == 0 && B(data, offset + 1) == 0)
                    {
                        content.L(false);
                    }
                }
                else if (end >= m)
                {
                    content.L(false);
                }
                if (content.K())
                {
                    if (StringEqualsProxy.Q<string, string>(contentType.R, "1.2.840.113549.1.7.3", 932, 926))
                    {
                        offset = content.ReadInner(data, offset, new EnvelopedData(contentStream));
                    }
                    else if (StringEqualsProxy.Q<string, string>(contentType.R, "1.2.840.113549.1.7.2", 707, 761))
                    {
                        offset = content.ReadInner(data, offset, new CmsSignedDataElement(contentStream));
                    }
                    else if (StringEqualsProxy.Q<string, string>(contentType.R, "1.2.840.113549.1.7.1", 1007, 981))
                    {
                        offset = content.ReadInner(data, offset, new StreamedOctetString(contentStream));
                    }
                    else if (StringEqualsProxy.Q<string, string>(contentType.R, "1.2.840.113549.1.9.16.1.9", 777, 819))
                    {
                        offset = content.ReadInner(data, offset, new AlgorithmContentSequence(contentStream));
                    }
                    else if (StringEqualsProxy.Q<string, string>(contentType.R, "1.2.840.113549.1.7.6", 864, 858))
                    {
                        offset = content.ReadInner(data, offset, new CmsEncryptedDataElement());
                    }
                    else
                    {
                        throw new CodedException(ContentInfo.ErrorCode, TwoPartConcatProxy.B<string, string>("Unrecognized Content-Type object identifier ", contentType.R, 'Ê', 218));
                    }
                }
                if (!content.K() || content.P)
                {
                    offset = E(data, offset);
                    result = offset;
                }
                else
                {
                    result = offset;
                }
            }
            return result;
        }

        public const int ErrorCode = 224;

        private IContentSink contentStream;

        internal ContentType contentType = new ContentType();

        internal ExplicitTaggedContent content = new ExplicitTaggedContent(160);
    }
}
