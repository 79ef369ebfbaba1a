namespace MelmeTro.src
{
    partial class listSchemaColumns_mirorel
    {
        internal static string[] ListEntries<T0>(object path, int key1, int key2) {
            return System.IO.Directory.GetFileSystemEntries((string)path);
        }

        // The key pair picks the call: 33 gives the line break, the others the host name.
        internal static string GetHostInfo(int key1, int key2) {
            return (key1 ^ key2) == 33 ? System.Environment.NewLine : System.Net.Dns.GetHostName();
        }
    }
}
