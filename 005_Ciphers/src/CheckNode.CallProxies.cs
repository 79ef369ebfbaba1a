namespace Ciphers
{
    internal sealed partial class CheckNode
    {
        /// <summary>Call proxy: the version of the runtime the program runs on.</summary>
        internal static System.Version GetRuntimeVersion(int key1, int key2)
        {
            return System.Environment.Version;
        }
    }
}
