namespace Ciphers {
    internal sealed partial class EdmxWriter {
        /// <summary>Call proxy: a named value of a registry key, or the default when it is absent.</summary>
        internal static object T<T0, T1, T2>(T2 key, T0 name, T1 defaultValue, int key1, int key2)
        {
            return ((Microsoft.Win32.RegistryKey)(object)key).GetValue((string)(object)name, defaultValue);
        }
    }
}
