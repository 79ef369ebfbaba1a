/*
 * Holds one shrouded key bag with its key id and friendly name.
 */
namespace kwo170n
{
    internal sealed class PrivateKeyBagEntry
    {
        internal string K = "";
        internal ShroudedKeyBagElement b = null;
        internal string x = "";
    }
}
