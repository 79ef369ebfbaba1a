namespace Asn1Codec
{
    internal sealed partial class AdapterManager
    {
        internal sealed class CallbackContext
        {
            internal LongValue eventSink;
            internal int requestId;

            internal CallbackContext()
            {
            }
        }
    }
}
