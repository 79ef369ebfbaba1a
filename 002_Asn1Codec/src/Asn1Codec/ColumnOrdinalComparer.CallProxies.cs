namespace Asn1Codec
{
    internal sealed partial class ColumnOrdinalComparer
    {
        /// <summary>Whether the two texts differ.</summary>
        internal static bool IsDifferentText<T0, T1>(T0 first, T1 second, int key1, int key2)
        {
            return !string.Equals((string)(object)first, (string)(object)second);
        }
    }
}
