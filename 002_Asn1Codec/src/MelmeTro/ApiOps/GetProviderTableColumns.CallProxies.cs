namespace MelmeTro.ApiOps
{
    public partial class GetProviderTableColumns
    {
        internal static System.Text.StringBuilder s<T0>(object builder, char[] chars, int offset, int count, int key1, int key2) {
            return ((System.Text.StringBuilder)builder).Append(chars, offset, count);
        }
    }
}
