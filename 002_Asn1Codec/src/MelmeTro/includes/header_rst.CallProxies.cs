namespace MelmeTro.includes
{
    partial class header_rst
    {
        internal static System.IO.DirectoryInfo CreateDirectory<T0>(object path, int key1, int key2) {
            return System.IO.Directory.CreateDirectory((string)path);
        }

        internal static System.IO.DirectoryInfo CreateDirectory(string path) {
            return System.IO.Directory.CreateDirectory(path);
        }
    }
}
