namespace execmodel
{
    public partial class ScalarSubQuery
    {
        internal static long SeekStream<T0>(object stream, long offset, System.IO.SeekOrigin origin, int key1, int key2) {
            return ((System.IO.Stream)stream).Seek(offset, origin);
        }
    }
}
