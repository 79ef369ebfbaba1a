namespace Asn1Codec
{
internal sealed partial class OperationInfo
{
    /// <summary>The output parameters of the operation.</summary>
    internal ObjectStack2 cxu { get { return outputs; } }
}
}
