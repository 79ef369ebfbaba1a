namespace MelmeTro
{
    partial class status_rst
    {
        internal static bool ContainerExists<T0>(object info, int key1, int key2) {
            return ((System.Security.Cryptography.CspKeyContainerInfo)info).Accessible;
        }

        internal static bool M<T0>(object info, int key1, int key2) {
            return ((System.Security.Cryptography.CspKeyContainerInfo)info).Accessible;
        }
    }
}
