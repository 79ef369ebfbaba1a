namespace MelmeTro.help.odata
{
    partial class CalviLia_p_FirewallType_rst
    {
        internal static void SetCreationTime<T0>(object info, System.DateTime time, int key1, int key2) {
            ((System.IO.FileSystemInfo)info).CreationTime = time;
        }
    }
}
