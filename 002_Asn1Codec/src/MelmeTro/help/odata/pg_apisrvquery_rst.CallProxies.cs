namespace MelmeTro.help.odata
{
    partial class pg_apisrvquery_rst
    {
        internal static string W<T0>(object info, int key1, int key2) {
            return ((System.IO.FileInfo)info).FullName;
        }

        /// <summary>The folder a file is in: its callers (FileItem.GetFullName) create or test that folder.</summary>
        internal static string GetFileFullName<T0>(object info, int key1, int key2) {
            return ((System.IO.FileInfo)info).DirectoryName;
        }

        internal static string GetParentDirectory<T0>(object path, int key1, int key2) {
            return System.IO.Path.GetDirectoryName((string)path);
        }
    }
}
