namespace execmodel
{
    public partial class StatementCompiler
    {
        internal static int l<T0>(object sizes, int key1, int key2) {
            return ((System.Security.Cryptography.KeySizes)sizes).SkipSize;
        }

        internal static int ReadMaxSize<T0>(object sizes, int key1, int key2) {
            return ((System.Security.Cryptography.KeySizes)sizes).MaxSize;
        }
    }
}
