namespace Asn1Codec
{
    internal static partial class XPathTreeBuilderHolders
    {
        /// <summary>What an XPathTreeBuilder builds: its paths (Y) and the JSON element tree (B).</summary>
        internal struct XPathTreeState
        {
            internal ObjectStack2 Y;
            internal JsonElement B;
        }
    }
}
