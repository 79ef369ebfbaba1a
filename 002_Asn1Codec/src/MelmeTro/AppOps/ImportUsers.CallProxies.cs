namespace MelmeTro.AppOps
{
    public partial class ImportUsers
    {
        internal static int GetPort<T0>(object endPoint, int key1, int key2) {
            return ((System.Net.IPEndPoint)endPoint).Port;
        }
    }
}
