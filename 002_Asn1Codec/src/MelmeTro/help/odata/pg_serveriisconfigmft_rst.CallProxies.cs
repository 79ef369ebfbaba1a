namespace MelmeTro.help.odata
{
    partial class pg_serveriisconfigmft_rst
    {
        internal static int GetKeySize<T0>(object algorithm, int key1, int key2) {
            return ((System.Security.Cryptography.AsymmetricAlgorithm)algorithm).KeySize;
        }

        internal static System.Collections.ICollection GetHashtableValues<T0>(object table, int key1, int key2) {
            return ((System.Collections.Hashtable)table).Values;
        }
    }
}
