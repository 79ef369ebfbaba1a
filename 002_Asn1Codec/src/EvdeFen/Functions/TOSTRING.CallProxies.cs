namespace EvdeFen.Functions
{
    public partial class TOSTRING
    {
        internal static long ParseLong<T0>(object text, int key1, int key2) {
            return long.Parse((string)text);
        }
    }
}
