namespace MelmeTro.help.odata
{
    partial class CalviLia_p_FirewallPort_rst
    {
        internal static System.IO.FileAttributes ReadAttributes<T0>(object info, int key1, int key2) {
            return ((System.IO.FileSystemInfo)info).Attributes;
        }

        internal static System.IntPtr AllocUnicodeString<T0>(object value, int key1, int key2) {
            return System.Runtime.InteropServices.Marshal.StringToHGlobalUni((string)value);
        }
    }
}
