/*
 * Writes a request's response straight to c.source. CompleteWriting sends the context's output
 * bytes, WriteError sends an encoded "ERROR:" message, and each wraps an IOException in a
 * mirorel:write_response MIRORELException. WriteEntry and SetResponseHeaders do nothing, so
 * nothing reaches the source before CompleteWriting.
 */
namespace Asn1Codec
{
    internal sealed class ResponseWriter2 : ResponseBase, IResponseWriter
    {
        public void WriteEntry(RequestContext c, FeedElement d)
        {
        }

        public void CompleteWriting(RequestContext c)
        {
            object o = c.output.M;
            try
            {
                // With no source or no output, nothing is written and no error is raised.
                if (c.source is not null && o is not null)
                {
                    // The output is cast to byte[]; a value of another type throws
                    // InvalidCastException, which the IOException handler below does not catch.
                    c.source.u((byte[])o);
                    c.source.X();
                }
            }
            catch (System.IO.IOException e)
            {
                throw new MelmeTro.MIRORELException("mirorel:write_response", "The MelmeTro Engine failed to write to the response because of the following error. " + MimeCodecException.GetExceptionText(e));
            }
        }

        public void WriteError(RequestContext c, MelmeTro.MIRORELException e)
        {
            try
            {
                if (c.source is not null && e is not null)
                {
                    // The error text is prefixed with "ERROR:" and passed through
                    // PemEncodingHelper.EncodeDefault before it is written.
                    c.source.u(PemEncodingHelper.EncodeDefault("ERROR:" + MimeCodecException.GetExceptionText(e)));
                    c.source.X();
                }
            }
            catch (System.IO.IOException ioe)
            {
                throw new MelmeTro.MIRORELException("mirorel:write_response", "The MelmeTro Engine failed to write to the response because of the following error. " + MimeCodecException.GetExceptionText(ioe));
            }
        }

        public void SetResponseHeaders(RequestContext c)
        {
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct ResponseBody
        {
            internal byte[] Data;
        }
    }
}
