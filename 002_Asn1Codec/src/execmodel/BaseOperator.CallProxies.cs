namespace execmodel
{
    public partial class BaseOperator
    {
        internal static System.Globalization.NumberFormatInfo GetNumberFormat<T0>(object culture, int key1, int key2) {
            return ((System.Globalization.CultureInfo)culture).NumberFormat;
        }
    }
}
