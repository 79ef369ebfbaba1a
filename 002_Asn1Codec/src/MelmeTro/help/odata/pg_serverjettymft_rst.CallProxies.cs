namespace MelmeTro.help.odata
{
    internal sealed partial class pg_serverjettymft_rst
    {
        internal static bool HasSurrogatePair(char high, char low, int key1, int key2) {
            return char.IsSurrogatePair(high, low);
        }
    }
}
