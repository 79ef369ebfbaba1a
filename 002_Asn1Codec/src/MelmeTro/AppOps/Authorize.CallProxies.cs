namespace MelmeTro.AppOps
{
    public partial class Authorize
    {
        internal static System.Type[] b<T0>(object assembly, int key1, int key2) {
            return ((System.Reflection.Assembly)assembly).GetTypes();
        }
    }
}
