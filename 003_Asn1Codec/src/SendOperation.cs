/*
 * Holds one asynchronous MailSocket call: state for the base class, the completion callback, and
 * the caller's buffer window from startOffset to endOffset, which position advances through as
 * bytes are copied in.
 */
namespace Asn1Codec
{
    internal sealed class SendOperation : zA
    {
        internal System.AsyncCallback completion;
        internal byte[] data;
        internal int startOffset;
        internal int position;
        internal int endOffset;

        internal SendOperation(object state) : base(state)
        {
        }
        internal SendOperation(System.AsyncCallback callback, object state, byte[] buffer, int offset, int size) : base(state)
        {
            this.completion = callback;
            this.data = buffer;
            this.startOffset = (this.position = offset);
            this.endOffset = offset + size;
        }
    }
}
