namespace MelmeTro.src
{
    partial class listSchemaColumns_mirorel
    {
        internal static string[] ListEntries<T0>(object path, int key1, int key2) {
            return System.IO.Directory.GetFileSystemEntries((string)path);
        }

        internal static string GetHostInfo(int key1, int key2) {
            return System.Net.Dns.GetHostName();
        }
    }
}
