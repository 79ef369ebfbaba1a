using System.Collections;

namespace Asn1Codec
{
    internal sealed partial class XmlPrettyWriter
    {
        /// <summary>The tar component's padding size and the temporary files it deletes when released.</summary>
        internal sealed class ItemList
        {
            internal int Count;
            internal ArrayList Items;
        }
    }
}
