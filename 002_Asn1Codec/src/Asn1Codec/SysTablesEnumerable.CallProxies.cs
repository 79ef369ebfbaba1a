using Microsoft.Win32;

namespace Asn1Codec
{
	internal sealed partial class SysTablesEnumerable
	{
		/// <summary>The value of the name under the registry key, or the default when absent.</summary>
		internal static T0 t<T0, T1, T2>(T1 key, T2 name, T0 defaultValue, int key1, char key2) where T1 : class where T2 : class
		{
			return (T0)((RegistryKey)(object)key).GetValue((string)(object)name, defaultValue);
		}
	}
}
