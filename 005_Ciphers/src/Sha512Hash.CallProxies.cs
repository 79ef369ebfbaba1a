namespace Ciphers
{
    internal sealed partial class Sha512Hash
    {
        /// <summary>
        /// Reloads cached file-system state so later property reads reflect the disk.
        /// </summary>
        internal static void RefreshInfo<TInfo>(TInfo info, char key1, int key2) where TInfo : System.IO.FileSystemInfo
        {
            info.Refresh();
        }
    }
}
