namespace Asn1Codec
{
public abstract partial class RecordListenerBase2
{
        internal sealed class HandlerTable
        {
                internal TypedHashtable<string, ResultTable> handlers;

                internal HandlerTable() {}
        }
}
}
