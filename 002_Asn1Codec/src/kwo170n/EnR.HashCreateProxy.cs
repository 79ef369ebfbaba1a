namespace kwo170n
{
    public partial class EnR
    {
        internal static System.Security.Cryptography.HashAlgorithm Q<T0>(T0 name, int key, int check)
        {
            return System.Security.Cryptography.HashAlgorithm.Create((string)(object)name);
        }
    }
}
