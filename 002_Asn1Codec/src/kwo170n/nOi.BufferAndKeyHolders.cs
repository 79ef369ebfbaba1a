namespace kwo170n
{
    public partial class nOi
    {
        /// <summary>
        /// The five buffers of RZu.
        /// </summary>
        internal sealed class acm
        {
            internal GrowableByteBuffer L;

            internal GrowableByteBuffer a;

            internal GrowableByteBuffer b;

            internal GrowableByteBuffer h;

            internal GrowableByteBuffer i;
        }

        /// <summary>
        /// A public value, a symmetric key and a time, held by TlsSessionEntry (a struct: TlsSessionEntry never creates it).
        /// </summary>
        internal struct Q
        {
            internal long H;

            internal byte[] N;

            internal byte[] T;
        }
    }
}
