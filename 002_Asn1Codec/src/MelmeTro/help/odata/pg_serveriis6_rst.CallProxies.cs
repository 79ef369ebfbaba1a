namespace MelmeTro.help.odata
{
    partial class pg_serveriis6_rst
    {
        internal static System.DateTime GetLastAccessTime<T0>(object info, int key1, int key2) {
            return ((System.IO.FileSystemInfo)info).LastAccessTime;
        }
    }
}
