namespace MelmeTro.Formatters
{
    public partial class nchar
    {
        internal static byte[] TransformFinal(object hash, byte[] buffer, int offset, int count, int key1, int key2) {
            return TransformFinal<object>(hash, buffer, offset, count, key1, key2);
        }
    }
}
