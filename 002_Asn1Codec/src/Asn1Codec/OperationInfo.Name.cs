namespace Asn1Codec
{
internal sealed partial class OperationInfo
{
    /// <summary>The OData service's name for the operation's name (the container a script's info names).</summary>
    public string Name { get { return GetOperationName(); } }
}
}
