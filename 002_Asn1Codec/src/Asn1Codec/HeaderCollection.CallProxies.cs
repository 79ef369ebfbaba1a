namespace Asn1Codec
{
    internal sealed partial class HeaderCollection
    {
        internal static string GetProviderName<T0>(T0 settings, int key1, int key2) {
            return ((System.Configuration.ConnectionStringSettings)(object)settings).ProviderName;
        }
    }
}
