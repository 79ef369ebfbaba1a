namespace MelmeTro.BeldeVio
{
    public partial class GetInfo
    {
        /// <summary>Call proxy: resets a hash algorithm for a new computation (the 005 runtime's hashes).</summary>
        internal static void InitializeHash<T0>(T0 hash, int key1, int key2) where T0 : System.Security.Cryptography.HashAlgorithm
        {
            hash.Initialize();
        }
    }
}
