namespace EvdeFen.Functions
{
    public partial class LTRIM
    {
        internal static decimal ParseDecimal<T0>(object text, int key1, int key2) {
            return decimal.Parse((string)text);
        }
    }
}
