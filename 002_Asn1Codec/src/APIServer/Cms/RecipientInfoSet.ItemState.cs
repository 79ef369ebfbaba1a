using kwo170n;
namespace APIServer.Cms
{
    internal sealed partial class RecipientInfoSet
    {
        internal sealed class ItemState
        {
            internal ItemState()
            {
            }

            internal int Start;

            internal int Count;

            internal Asn1Codec.IItemSource Item;
        }
    }
}
