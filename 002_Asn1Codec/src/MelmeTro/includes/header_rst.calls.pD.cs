namespace MelmeTro.includes
{
    partial class header_rst
    {
        internal static System.IO.DirectoryInfo CreateDirectory(string path) {
            return System.IO.Directory.CreateDirectory(path);
        }
    }
}
