namespace dbops
{
    public partial class RealDbModifier
    {
        internal static bool IsDefaultPortUri<T0>(object uri, int key1, int key2) {
            return ((System.Uri)uri).IsDefaultPort;
        }
    }
}
