namespace MelmeTro.Formatters
{
    public partial class SingleValueFormatter
    {
        internal static System.Net.Sockets.AddressFamily GetAddressFamily<T0>(T0 address, int key1, int key2) {
            return ((System.Net.IPAddress)(object)address).AddressFamily;
        }

        internal static bool CheckExists<T0>(object info, int key1, int key2) {
            return ((System.IO.FileSystemInfo)info).Exists;
        }
    }
}
