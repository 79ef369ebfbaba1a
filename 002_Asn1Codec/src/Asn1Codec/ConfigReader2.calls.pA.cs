namespace Asn1Codec
{
    internal static partial class ConfigReader2
    {
        internal static object GetConnectionString<T0, T1>(T1 settings, T0 name, int key1, int key2) where T0 : class {
            return ((System.Configuration.ConnectionStringSettingsCollection)(object)settings)[(string)(object)name];
        }
    }
}
