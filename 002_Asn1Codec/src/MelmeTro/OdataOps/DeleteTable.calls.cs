namespace MelmeTro.OdataOps
{
    public partial class DeleteTable
    {
        internal static int t<T0, T1>(object value, object part, int key1, int key2) {
            return ((string)value).IndexOf((string)part);
        }
    }
}
