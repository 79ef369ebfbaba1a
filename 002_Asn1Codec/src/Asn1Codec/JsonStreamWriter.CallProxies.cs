namespace Asn1Codec
{
	internal sealed partial class JsonStreamWriter
	{
		/// <summary>Call proxy: the registry value stored under the name, or null.</summary>
		internal static object O<T0, T1>(T0 key, T1 name, int key1, char key2)
		{
			return ((Microsoft.Win32.RegistryKey)(object)key).GetValue((string)(object)name);
		}
	}
}
