namespace MelmeTro.FileOps
{
    public partial class ListDir
    {
        /// <summary>Call proxy: the run-time type of a value (the 005 runtime's reflection calls).</summary>
        internal static System.Type ResolveType<T0>(T0 value, int key1, int key2)
        {
            return value.GetType();
        }
    }
}
