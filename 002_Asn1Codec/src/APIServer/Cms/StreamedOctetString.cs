using kwo170n;
namespace APIServer.Cms
{
    internal sealed class StreamedOctetString : OctetString
    {
        internal IContentSink outputStream = null;

        internal int bytesWritten = 0;

        public StreamedOctetString()
        {
            x = 4;
        }

        public StreamedOctetString(IContentSink stream)
        {
            x = 4;
            outputStream = stream;
            bytesWritten = 0;
        }

        public override void GF(BerEncodingBuffer output)
        {
            if (base.t.Length == 0)
            {
                object encoder = new BerEncodingBuffer();
                (encoder as BerEncodingBuffer).Hu(false);
                (encoder as BerEncodingBuffer).Hc(x | 32);
                output.HY((encoder as BerEncodingBuffer).Jt());
            }
            else
            {
                base.GF(output);
            }
        }

        protected internal override int Yc(byte[] data, int offset)
        {
            if (M)
            {
                while (!P)
                {
                    gdz = false;
                    int contentStart = S(data, offset);
                    M = true;
                    if (P)
                    {
                        break;
                    }
                    if (!gdz)
                    {
                        gdz = true;
                        return offset;
                    }
                    if (P)
                    {
                        break;
                    }
                    if (h > 0 && contentStart + m < data.Length)
                    {
                        if (outputStream != null)
                        {
                            outputStream.Ix(data, contentStart, m);
                        }
                        else
                        {
                            byte[] previous = TextByteUtil.J(base.t);
                            base.t = new byte[previous.Length + m];
                            RMO.y(previous, 0, base.t, 0, previous.Length);
                            RMO.y(data, contentStart, base.t, previous.Length, m);
                        }
                        offset = contentStart + m;
                    }
                    else
                    {
                        return offset;
                    }
                }
            }
            else if (gdz && offset + m <= data.Length)
            {
                if ((h & 32) == 32)
                {
                    int end = offset + m;
                    while (!P && offset < end)
                    {
                        gdz = false;
                        int contentStart = S(data, offset);
                        if (P || contentStart > end)
                        {
                            break;
                        }
                        if (!gdz)
                        {
                            gdz = true;
                            break;
                        }
                        if (h > 0 && contentStart + m <= data.Length)
                        {
                            if (outputStream != null)
                            {
                                outputStream.Ix(data, contentStart, m);
                            }
                            else
                            {
                                byte[] previous = TextByteUtil.J(base.t);
                                base.t = new byte[previous.Length + m];
                                RMO.y(previous, 0, base.t, 0, previous.Length);
                                RMO.y(data, contentStart, base.t, previous.Length, m);
                            }
                            offset = contentStart + m;
                        }
                        else
                        {
                            break;
                        }
                    }
                    P = true;
                    return end;
                }
                if (outputStream != null)
                {
                    outputStream.Ix(data, offset, m);
                }
                else
                {
                    base.t = TextByteUtil.S(data, offset, m);
                }
                offset += m;
            }
            else
            {
                if (!gdz || outputStream == null)
                {
                    return offset;
                }
                int count = MathMinProxy.j(m - bytesWritten, data.Length - offset, 782, 892);
                outputStream.Ix(data, offset, count);
                offset += count;
                bytesWritten += count;
                if (bytesWritten < m)
                {
                    return offset;
                }
            }
            offset = E(data, offset);
            return offset;
        }
    }
}
