namespace MelmeTro.OdataOps
{
    public partial class CheckLicense
    {
        internal static System.Type ResolveObjectType<T0>(object value, int key1, int key2) {
            return value.GetType();
        }
    }
}
