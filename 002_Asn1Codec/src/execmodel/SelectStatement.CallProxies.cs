namespace execmodel
{
    public partial class SelectStatement
    {
        internal static bool ParseBoolFlag<T0>(object value, int key1, int key2) {
            return System.Convert.ToBoolean((string)value);
        }

        /// <summary>The same call as its callers write it without a type argument (and without the keys).</summary>
        internal static bool ParseBoolFlag(object value, int key1 = 0, int key2 = 0) {
            return System.Convert.ToBoolean((string)value);
        }
    }
}
