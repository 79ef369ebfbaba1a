namespace EvdeFen.Functions
{
    public partial class SOUNDEX
    {
        internal static string ReadUriPath<T0>(object builder, int key1, int key2) {
            return ((System.UriBuilder)builder).Path;
        }
    }
}
