using Asn1Codec;

namespace MelmeTro.OdataOps
{
    public partial class ReadSchema
    {
        /// <summary>
        /// What an item collector of a db operation keeps: the items it collected, the context
        /// that makes its items and the connection prefix it strips.
        /// </summary>
        internal sealed class ReadState
        {
            internal ObjectStack2 Handler;
            internal MIRORELContext Context;
            internal string Name;
        }
    }
}
