namespace MelmeTro.OdataOps
{
    public partial class GetOAuthAuthorizationURL
    {
        internal static void e<T0, T1>(object source, object destination, int length, int key1, int key2) {
            System.Array.Copy((System.Array)source, (System.Array)destination, length);
        }
    }
}
