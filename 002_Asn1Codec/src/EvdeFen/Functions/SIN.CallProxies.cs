namespace EvdeFen.Functions
{
    public partial class SIN
    {
        internal static object h<T0, T1>(object cache, object key, int key1, int key2) {
            return ((System.Web.Caching.Cache)cache).Get((string)key);
        }
    }
}
