namespace MelmeTro
{
    public partial class MIRORELDataCollection
    {
        internal static bool ValuesEqual<T0, T1>(T0 first, T1 second, int key1, int key2) {
            return object.Equals(first, second);
        }
    }
}
