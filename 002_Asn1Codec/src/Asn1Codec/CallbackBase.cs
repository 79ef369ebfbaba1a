namespace Asn1Codec
{
    /// <summary>
    /// The event sink a connection or request reports its field events to (headers, status,
    /// progress, certificates); its members are IFieldSink's.
    /// </summary>
    public interface CallbackBase : IFieldSink
    {
    }
}
