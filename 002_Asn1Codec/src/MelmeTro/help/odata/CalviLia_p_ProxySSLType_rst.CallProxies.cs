namespace MelmeTro.help.odata
{
    partial class CalviLia_p_ProxySSLType_rst
    {
        internal static void DeleteFile<T0>(object path, int key1, int key2) {
            System.IO.File.Delete((string)path);
        }
    }
}
