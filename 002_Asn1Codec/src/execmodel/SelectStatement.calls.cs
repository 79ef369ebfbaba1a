namespace execmodel
{
    public partial class SelectStatement
    {
        internal static bool ParseBoolFlag<T0>(object value, int key1, int key2) {
            return System.Convert.ToBoolean((string)value);
        }
    }
}
